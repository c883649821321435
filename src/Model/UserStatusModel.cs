/*
 * Pairs a user id with an active flag and a criticality code for one status record.
 */
using System;

namespace FenreVel.Model
{
    public class UserStatusModel
    {
        public Guid UserId { get; set; }
        public Boolean IsActive { get; set; }
        public int CriticalityStatus { get; set; }
    }
}
