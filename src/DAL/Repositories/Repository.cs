/*
 * Generic EF Core data access over one context. Reads query the DbSet of TEntity, while Add and
 * Update only stage changes in that context's tracker, and SaveChangesManaged sends them.
 * Transactions and execution strategies come from the same context. To share a transaction, the
 * staging, the save and the commit must all go through one repository instance.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.IRepositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace FenreVel.DAL.Repositories
{
    /// <summary>
    /// Base of every repository. Each repository gets its own transient context, so a transaction
    /// begun here covers only what this repository saves.
    /// </summary>
    public class Repository<TEntity, TContext> : IRepository<TEntity>
        where TEntity : class
        where TContext : EvmebexDbContext
    {
        protected readonly TContext evmebexDbContext;

        public Repository(TContext context)
        {
            evmebexDbContext = context;
        }

        public async Task<ICollection<TEntity>> GetAllAsync()
        {
            return await evmebexDbContext.Set<TEntity>().ToListAsync();
        }

        /// <summary>
        /// Returns a query that has not run yet. It executes when enumerated, and this context must
        /// still be alive at that point.
        /// </summary>
        public IQueryable<TEntity> GetAllByCondition(Expression<Func<TEntity, bool>> condition)
        {
            return evmebexDbContext.Set<TEntity>().Where(condition);
        }

        public async Task<ICollection<TEntity>> GetAllByConditionAsync(Expression<Func<TEntity, bool>> condition)
        {
            return await evmebexDbContext.Set<TEntity>().Where(condition).ToListAsync();
        }

        /// <summary>
        /// When several rows match, no ordering is applied, so the database decides which row comes
        /// first.
        /// </summary>
        public TEntity GetSingle(Expression<Func<TEntity, bool>> condition)
        {
            return evmebexDbContext.Set<TEntity>().FirstOrDefault(condition);
        }

        public async Task<TEntity> GetSingleAysnc(Expression<Func<TEntity, bool>> condition)
        {
            return await evmebexDbContext.Set<TEntity>().FirstOrDefaultAsync(condition);
        }

        public void Add(TEntity entity)
        {
            evmebexDbContext.Set<TEntity>().Add(entity);
        }

        public void Update(TEntity entity)
        {
            // Update marks the entity and everything it reaches as Modified, so every column is
            // written on save.
            evmebexDbContext.Set<TEntity>().Update(entity);
        }

        public int SaveChangesManaged()
        {
            return evmebexDbContext.SaveChanges();
        }

        public IExecutionStrategy GetExecutionStrategy()
        {
            // With a retrying provider, a manually begun transaction must run inside this
            // strategy's Execute so that the whole unit is retried together.
            return evmebexDbContext.Database.CreateExecutionStrategy();
        }

        public IEvmebexDbTransactionManager BeginTransactionManaged()
        {
            return new EvmebexDbTransactionManager().Initilize(evmebexDbContext.Database.BeginTransaction());
        }
    }
}
