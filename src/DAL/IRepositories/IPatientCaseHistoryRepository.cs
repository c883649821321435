/*
 * Repository for PatientCaseHistory rows, with only the shared IRepository operations.
 */
using FenreVel.DAL.Entites;

namespace FenreVel.DAL.IRepositories
{
    public interface IPatientCaseHistoryRepository : IRepository<PatientCaseHistory>
    {
    }
}
