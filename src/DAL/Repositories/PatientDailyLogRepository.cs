/*
 * Repository for PatientDailyLog rows. It passes its EvmebexDbContext to the base class and adds
 * no members of its own.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class PatientDailyLogRepository : Repository<PatientDailyLog, EvmebexDbContext>, IPatientDailyLogRepository
    {
        public PatientDailyLogRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
