/*
 * Repository for MenuIRoleMap rows, with only the shared IRepository operations.
 */
using FenreVel.DAL.Entites;

namespace FenreVel.DAL.IRepositories
{
    public interface IMenuIRoleMapRepository : IRepository<MenuIRoleMap>
    {
    }
}
