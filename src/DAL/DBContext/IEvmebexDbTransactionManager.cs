/*
 * Declares a disposable wrapper around an EF Core transaction. Initilize takes the transaction and
 * returns a manager, which then commits or rolls back the transaction.
 */
using Microsoft.EntityFrameworkCore.Storage;
using System;

namespace FenreVel.DAL.DBContext
{
    public interface IEvmebexDbTransactionManager : IDisposable
    {
        IEvmebexDbTransactionManager Initilize(IDbContextTransaction dbContextTransaction);
        void CommitTransaction();
        void RollBackTransaction();

        bool OwnTrandsaction { get; }
    }
}
