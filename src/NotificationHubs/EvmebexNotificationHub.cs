using AutoMapper;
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

        public EvmebexNotificationHub(IServiceScopeFactory factory, ILogger<EvmebexNotificationHub> logger)
        {
            _userNotiConnectionManager = factory.CreateScope().ServiceProvider.GetRequiredService<IUserNotiConnectionManager>();
            _logger = logger;
        }

        public string GetConnectionId()
        {
            var context = Context.GetHttpContext();
            var userId = Guid.Parse((string)context.Request.Query["userId"]);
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

                var notifyUsers = notificationViewModel.Select(x => x.NotifyUser).Distinct().ToList();

                foreach (var userItem in notifyUsers)
                {
                    var notification = notificationViewModel.Where(x => x.NotifyUser == userItem).ToList();
                    var connections = _userNotiConnectionManager.GetUserConnections(userItem);
                    if (connections != null && connections.Count > 0)
                    {
                        IEnumerable<Task> sendTask = connections.Select(async connectionId =>
                        {
                            await Clients.Client(connectionId).SendAsync("ReceiveEvmebexNotification", notification);
                        });
                        await Task.WhenAll(sendTask);
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
        }
        
    }
}
