/*
 * Process-wide registry that maps each user id to that user's open notification connection ids,
 * kept in a static dictionary under one lock and shared by every instance; one user may hold
 * several connections.
 */
using System;
using System.Collections.Generic;

namespace FenreVel.NotificationHubs
{
    public class UserNotiConnectionManager : IUserNotiConnectionManager
    {
        //<UserId>,<ConnectionIds>
        private static Dictionary<Guid, List<string>> userConnectionMap = new Dictionary<Guid, List<string>>();
        private static string userConnectionMapLocker = string.Empty;

        /// <summary>
        /// Creates the user's list on first use and appends without checking for duplicates.
        /// </summary>
        public void KeepUserConnection(Guid userId, string connectionId)
        {
            lock (userConnectionMapLocker)
            {
                if (!userConnectionMap.ContainsKey(userId))
                {
                    userConnectionMap[userId] = new List<string>();
                }

                userConnectionMap[userId].Add(connectionId);
            }
        }

        /// <summary>
        /// Removes the connection from the first user found holding it; a user whose list becomes
        /// empty stays as a key with no connections.
        /// </summary>
        public void RemoveUserConnection(string connectionId)
        {
            lock (userConnectionMapLocker)
            {

                var users = userConnectionMap.Keys;
                foreach (var user in users)
                {
                    if (userConnectionMap.ContainsKey(user) && userConnectionMap[user].Contains(connectionId))
                    {
                        userConnectionMap[user].Remove(connectionId);
                        break;
                    }
                }
            }
        }

        public List<string> GetUserConnections(Guid userId)
        {
            List<string> connections = new List<string>();
            lock (userConnectionMapLocker)
            {
                if (userConnectionMap.ContainsKey(userId))
                {
                    // Returns a copy, or an empty list for an unknown user, so PushNotification
                    // can iterate it without holding the lock.
                    connections = new List<string>(userConnectionMap[userId]);
                }
            }

            return connections;
        }

       
    }
}
