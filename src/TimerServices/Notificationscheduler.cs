/*
 * Runs a timer that polls the notification service and hands any results to the notification hub.
 * The constructor reads the interval setting and resolves the service from a scope it keeps open.
 * StartAsync creates the timer, StopAsync halts its ticks, and DisposeAsync releases the timer and
 * then the scope.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using FenreVel.BAL.IService;
using FenreVel.NotificationHubs;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenreVel.TimerServices
{
    /// <summary>
    /// Pushes pending notifications through the notification hub on a fixed interval set by
    /// System:Notification_Scheduler_Interval_in_Second. A zero or negative value falls back to 300
    /// seconds.
    /// </summary>
    public class Notificationscheduler : IHostedService, IAsyncDisposable
    {
        private readonly ILogger<Notificationscheduler> _logger;
        private Timer _timer;
        private readonly IServiceScope _scope;
        private EvmebexNotificationHub _evmebexNotificationHub;
        private readonly Task _completedTask = Task.CompletedTask;
        private readonly INotificationService _notificationService;
        private readonly IConfiguration _Configuration;
        double interval = 10;
        double Notification_Scheduler_Interval_in_Second = 0;
        public Notificationscheduler(ILogger<Notificationscheduler> logger, IConfiguration Configuration, EvmebexNotificationHub evmebexNotificationHub, IServiceScopeFactory factory)
        {
            _logger = logger;
            _evmebexNotificationHub = evmebexNotificationHub;
            _Configuration = Configuration;
            // A missing or non-numeric interval setting makes double.Parse throw here, which stops
            // the scheduler from being constructed.
            Notification_Scheduler_Interval_in_Second = double.Parse(_Configuration.GetValue<string>("System:Notification_Scheduler_Interval_in_Second"));
            // The scope outlives the constructor so the transient service and its dependencies
            // stay usable across ticks until DisposeAsync.
            _scope = factory.CreateScope();
            _notificationService = _scope.ServiceProvider.GetRequiredService<INotificationService>();
        }

        public Task StartAsync(CancellationToken stoppingToken)
        {
            try
            {
                interval = Notification_Scheduler_Interval_in_Second;
                if (interval <= 0)
                    interval = 300;
            }
            catch
            {
                interval = 300;
            }
            // A due time of zero fires the first run immediately; later runs follow every interval
            // seconds, such as every 300 seconds with the fallback.
            _timer = new Timer(SendNotification, null, TimeSpan.Zero,TimeSpan.FromSeconds(interval));
            return _completedTask;
        }

        /// <summary>
        /// Runs on a thread-pool thread for each tick; because it is async void, every exception is
        /// caught and logged here so none escapes the callback.
        /// </summary>
        private async void SendNotification(object state)
        {
            try
            {
                var allnotiLst = await _notificationService.GetNotification();
                if (allnotiLst != null && allnotiLst.Any())
                {
                    _evmebexNotificationHub.PushNotification(allnotiLst);
                }
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, e.Message);
            }
        }
        public Task StopAsync(CancellationToken stoppingToken)
        {
            // Stops future ticks without disposing the timer; a run already in progress finishes
            // on its own.
            _timer?.Change(Timeout.Infinite, 0);
            return _completedTask;
        }

        public async ValueTask DisposeAsync()
        {
            if (_timer is IAsyncDisposable timer)
            {
                await timer.DisposeAsync();
            }
            _timer = null;
            _scope.Dispose();
        }
    }
}
