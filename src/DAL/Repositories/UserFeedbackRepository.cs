using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class UserFeedbackRepository : Repository<UserFeedback, EvmebexDbContext>, IUserFeedbackRepository
    {
        public UserFeedbackRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
