/*
 * Declares adding or updating one notification, reading notification views as a list, and exposing
 * all notification details as a composable query.
 */
using FenreVel.Model;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreVel.BAL.IService
{
    public interface INotificationService
    {
        Task<bool> AddUpdateNotification(NotificationDetailsModel notification);
        Task<List<NotificationViewModel>> GetNotification();
        IQueryable<NotificationDetailsModel> GetAllNotifications();
    }
}
