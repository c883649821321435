using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class TransactionDtlsRepository : Repository<TransactionDtls, EvmebexDbContext>, ITransactionDtlsRepository
    {
        public TransactionDtlsRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
