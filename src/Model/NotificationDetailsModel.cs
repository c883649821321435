/*
 * Full notification record: id, type code, recipient, message text, read and delete flags, and
 * audit fields, of which only the modification pair is nullable.
 */
using System;

namespace FenreVel.Model
{
    public class NotificationDetailsModel
    {
        public Guid NotificationId { get; set; }
        public int NotificationType { get; set; }
        public Guid NotifyUser { get; set; }
        public string NotificationMessage { get; set; }
        public bool IsRead { get; set; }
        public bool IsDelete { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
