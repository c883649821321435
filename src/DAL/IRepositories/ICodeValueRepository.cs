/*
 * Repository for CodeValue rows, with only the shared IRepository operations.
 */
using FenreVel.DAL.Entites;

namespace FenreVel.DAL.IRepositories
{
    public interface ICodeValueRepository : IRepository<CodeValue>
    {
    }
}
