using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class TermsConditionMstRepository : Repository<TermsConditionMst, EvmebexDbContext>, ITermsConditionMstRepository
    {
        public TermsConditionMstRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
