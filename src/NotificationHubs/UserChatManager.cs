/*
 * Process-wide registry of chat connections: static maps from group name to connection ids and
 * from connection id to user id, shared by every instance and guarded by one lock. EvmebexChatHub
 * adds entries on registration and removes them on disconnect, and the getters return copies so
 * callers can use the results outside the lock.
 */
using System;
using System.Collections.Generic;

namespace FenreVel.NotificationHubs
{
    public class UserChatManager: IUserChatManager
    {

        //<GroupName>,<ConnectionIds>
        private static Dictionary<string, List<string>> userConnectionMap = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a connection id to one user id; registering the same connection again overwrites
        /// the earlier user.
        /// </summary>
        private static Dictionary<string, string> userConnectionDetail = new Dictionary<string, string>();
        private static string userConnectionMapLocker = string.Empty;

        /// <summary>
        /// Creates the group's list on first use and appends the connection; the same id added
        /// twice appears twice.
        /// </summary>
        public void KeepUserChatConnection(string groupName, string userId, string connectionId)
        {
            lock (userConnectionMapLocker)
            {
                if (!userConnectionMap.ContainsKey(groupName))
                {
                    userConnectionMap[groupName] = new List<string>();
                }

                userConnectionMap[groupName].Add(connectionId);
                userConnectionDetail[connectionId] = userId;
            }
        }

        public string GetUserIdByConnection(string connectionId)
        {
            // Returns "" when the connection is unknown.
            string userId = "";
            lock (userConnectionMapLocker)
            {
                if (userConnectionDetail.ContainsKey(connectionId))
                {
                    userId = userConnectionDetail[connectionId];
                }
            }
            return userId;
        }
        /// <summary>
        /// Scans groups in dictionary order and removes one occurrence of the connection from the
        /// first group that holds it, along with the connection's user entry. It returns that
        /// group's name, or "" if no group holds it. A group whose list becomes empty stays in the
        /// map.
        /// </summary>
        public string RemoveUserChatConnection(string connectionId)
        {
            string removedGroupName = "";
            lock (userConnectionMapLocker)
            {

                var chatGroups = userConnectionMap.Keys;
                foreach(var chatGroup in chatGroups)
                {
                    if(userConnectionMap.ContainsKey(chatGroup) && userConnectionMap[chatGroup].Contains(connectionId))
                    {
                        removedGroupName = chatGroup;
                        userConnectionMap[chatGroup].Remove(connectionId);
                        userConnectionDetail.Remove(connectionId);
                        break;
                    }
                }
                
                return removedGroupName;
            }
        }

        public List<string> GetGroupChatConnections(string groupName)
        {
            List<string> connections = new List<string>();
            lock (userConnectionMapLocker)
            {
                if (groupName != null && userConnectionMap.ContainsKey(groupName))
                {
                    // A copy is returned so later changes made under the lock do not alter the
                    // caller's list.
                    connections = new List<string>(userConnectionMap[groupName]);
                }
            }

            return connections;
        }


    }
}
