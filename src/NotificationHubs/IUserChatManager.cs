/*
 * Contract for tracking chat connections. Each connection is kept under a group name and a user
 * id; connections can be looked up, removed, or listed per group.
 */
using System.Collections.Generic;

namespace FenreVel.NotificationHubs
{
    public interface IUserChatManager
    {
        void KeepUserChatConnection(string groupName, string userId, string connectionId);
        string GetUserIdByConnection(string connectionId);
        string RemoveUserChatConnection(string connectionId);
        List<string> GetGroupChatConnections(string groupName);
    }
}
