/*
 * Recipient, notification type code and count; PushNotification groups these by NotifyUser.
 */
using System;

namespace FenreVel.Model
{
    public class NotificationViewModel
    {
        public Guid NotifyUser { get; set; }
        public int NotificationType { get; set; }
        public int Count { get; set; }
    }
}
