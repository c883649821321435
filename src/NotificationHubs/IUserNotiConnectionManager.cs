/*
 * Contract for tracking notification connections per user id: adding one, removing one by
 * connection id, and listing a user's connection ids.
 */
using System;
using System.Collections.Generic;

namespace FenreVel.NotificationHubs
{
    public interface IUserNotiConnectionManager
    {
        void KeepUserConnection(Guid userId, string connectionId);
        void RemoveUserConnection(string connectionId);
        List<string> GetUserConnections(Guid userId);
    }
}
