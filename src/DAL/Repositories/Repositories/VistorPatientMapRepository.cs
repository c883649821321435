/*
 * Gives data access to visitor–patient map rows through the generic base repository, adding no
 * members of its own.
 */
using FenreVel.Common;
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.DAL.Projections;

namespace FenreVel.DAL.Repositories.Repositories
{
    public class VistorPatientMapRepository : Repository<VistorPatientMap, EvmebexDbContext>, IVistorPatientMapRepository
    {
        public VistorPatientMapRepository(EvmebexDbContext context) : base(context)
        { }

    }

}
