/*
 * Repository for NotificationDetails rows. It passes its EvmebexDbContext to the base class and
 * adds no members of its own.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;

namespace FenreVel.DAL.Repositories
{
    public class NotificationDetailsRepository : Repository<NotificationDetails, EvmebexDbContext>, INotificationDetailsRepository
    {
        public NotificationDetailsRepository(EvmebexDbContext context) : base(context)
        {
        }
    }
}
