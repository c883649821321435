using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class SurgeryRepository : Repository<Surgery, EvmebexDbContext>, ISurgeryRepository
    {
        public SurgeryRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
