/*
 * Wraps an EF Core IDbContextTransaction so callers commit, roll back and dispose it through
 * IEvmebexDbTransactionManager. An instance built with the parameterless constructor holds no
 * transaction and acts only as a factory. Initilize returns a new manager around the given
 * transaction and leaves the instance it was called on unchanged. Commit and rollback throw
 * InvalidOperationException when no transaction is held, and disposal releases the wrapped
 * transaction once.
 */
using Microsoft.EntityFrameworkCore.Storage;
using System;

namespace FenreVel.DAL.DBContext
{
    public class EvmebexDbTransactionManager : IEvmebexDbTransactionManager, IDisposable
    {
        private bool disposedValue;

        public EvmebexDbTransactionManager() { }
        public EvmebexDbTransactionManager(IDbContextTransaction dbContextTransaction) {
            _dbContextTransaction = dbContextTransaction;
        }
        private IDbContextTransaction _dbContextTransaction { get; set; }
        public bool OwnTrandsaction { get { return _dbContextTransaction != null; } }

        public void CommitTransaction()
        {
            if (OwnTrandsaction)
                _dbContextTransaction.Commit();
            else
                throw new InvalidOperationException("Transaction_Not_Started");
        }

        public void RollBackTransaction()
        {
            if (OwnTrandsaction)
                _dbContextTransaction.Rollback();
            else
                throw new InvalidOperationException("Transaction_Not_Started");
        }
        public IEvmebexDbTransactionManager Initilize(IDbContextTransaction dbContextTransaction)
        {
            return new EvmebexDbTransactionManager(dbContextTransaction);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (OwnTrandsaction)
                        _dbContextTransaction.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Implemented explicitly, so Dispose is reached only through an IDisposable reference or a
        /// using statement, not on a variable typed as the class.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
