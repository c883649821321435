/*
 * Gives Medications entities the generic repository's behaviour over the shared database context,
 * adding no queries of its own.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class MedicationsRepository : Repository<Medications, EvmebexDbContext>, IMedicationsRepository
    {
        public MedicationsRepository(EvmebexDbContext context) : base(context)
        { 
        }

    }
}
