/*
 * Repository for PatientCriticalityLog rows. It passes its EvmebexDbContext to the base class and
 * adds no further members of its own.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class PatientCriticalityLogRepository : Repository<PatientCriticalityLog, EvmebexDbContext>, IPatientCriticalityLogRepository
    {
        public PatientCriticalityLogRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
