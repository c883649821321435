/*
 * SignalR hub that delivers notifications to every open connection of each recipient user. Clients
 * call GetConnectionId with a userId query parameter to register their connection in
 * UserNotiConnectionManager, and a disconnect removes it. PushNotification groups a batch by
 * recipient and sends each user's items to all of that user's connections.
 */
using AutoMapper;
using FenreVel.Authentication;
using FenreVel.BAL.IService;
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.NotificationHubs
{
    public class EvmebexNotificationHub:Hub
    {
        private readonly IUserNotiConnectionManager _userNotiConnectionManager;
        private readonly ILogger<EvmebexNotificationHub> _logger;
        private readonly IHubContext<EvmebexNotificationHub> _hubContext;
        private readonly ITokenHelper _tokenHelper;

        public EvmebexNotificationHub(IServiceProvider provider, ILogger<EvmebexNotificationHub> logger, IHubContext<EvmebexNotificationHub> hubContext)
        {
            _userNotiConnectionManager = provider.GetRequiredService<IUserNotiConnectionManager>();
            _tokenHelper = provider.GetRequiredService<ITokenHelper>();
            _logger = logger;
            _hubContext = hubContext;
        }

        /// <summary>
        /// Registers the current connection for the userId query value and returns its id, or
        /// returns null without registering when that id differs from the token's user id.
        /// </summary>
        public string GetConnectionId()
        {
            var context = Context.GetHttpContext();
            // Guid.Parse throws when the userId query parameter is missing or malformed.
            var userId = Guid.Parse((string)context.Request.Query["userId"]);
            if (_tokenHelper.GetUserId(context) != userId)
            {
                return null;
            }
            _userNotiConnectionManager.KeepUserConnection(userId, Context.ConnectionId);
            return Context.ConnectionId;
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {

            var connectionId = Context.ConnectionId;
            _userNotiConnectionManager.RemoveUserConnection(connectionId);
            await base.OnDisconnectedAsync(exception);
        }

        public async Task PushNotification(List<NotificationViewModel> notificationViewModel)
        {
            try
            {

                // For example, items for users A, B and A give A one send holding both A items and
                // give B one send holding its single item, on each of their connections.
                var notifyUsers = notificationViewModel.Select(x => x.NotifyUser).Distinct().ToList();

                foreach (var userItem in notifyUsers)
                {
                    var notification = notificationViewModel.Where(x => x.NotifyUser == userItem).ToList();
                    var connections = _userNotiConnectionManager.GetUserConnections(userItem);
                    // Users with no registered connection are skipped, and their items are
                    // dropped.
                    if (connections != null && connections.Count > 0)
                    {
                        // Sends to one user's connections run concurrently, and WhenAll waits for
                        // all of them before the next user is handled.
                        IEnumerable<Task> sendTask = connections.Select(async connectionId =>
                        {
                            await _hubContext.Clients.Client(connectionId).SendAsync("ReceiveEvmebexNotification", notification);
                        });
                        await Task.WhenAll(sendTask);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception, including the ArgumentNullException from a null list, is logged
                // and not rethrown, which also ends delivery to users not yet reached.
                _logger.LogError(ex, ex.Message);
            }
        }
        
    }
}
