/*
 * Repository for MenuItem rows. It passes its EvmebexDbContext to the base class and adds nothing.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class MenuItemRepository : Repository<MenuItem, EvmebexDbContext>, IMenuItemRepository
    {
        public MenuItemRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
