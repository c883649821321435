/*
 * Repository for Medications rows, with only the shared IRepository operations.
 */
using FenreVel.DAL.Entites;

namespace FenreVel.DAL.IRepositories
{
    public interface IMedicationsRepository : IRepository<Medications>
    {
    }
}
