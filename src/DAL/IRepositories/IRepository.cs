using FenreVel.DAL.DBContext;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace FenreVel.DAL.IRepositories
{
    /// <summary>
    /// Data access shared by every repository. Changes are written only by SaveChangesManaged.
    /// </summary>
    public interface IRepository<TEntity> where TEntity : class
    {
        Task<ICollection<TEntity>> GetAllAsync();
        IQueryable<TEntity> GetAllByCondition(Expression<Func<TEntity, bool>> condition);
        Task<ICollection<TEntity>> GetAllByConditionAsync(Expression<Func<TEntity, bool>> condition);
        /// <summary>
        /// The first match, or null when nothing matches.
        /// </summary>
        TEntity GetSingle(Expression<Func<TEntity, bool>> condition);
        Task<TEntity> GetSingleAysnc(Expression<Func<TEntity, bool>> condition);
        void Add(TEntity entity);
        void Update(TEntity entity);
        int SaveChangesManaged();
        IExecutionStrategy GetExecutionStrategy();
        /// <summary>
        /// Starts a transaction on this repository's own context.
        /// </summary>
        IEvmebexDbTransactionManager BeginTransactionManaged();
    }
}
