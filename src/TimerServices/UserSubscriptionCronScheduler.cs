using FenreVel.BAL.IService;
using FenreVel.NotificationHubs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace FenreVel.TimerServices
{
    /// <summary>
    /// Scheduler service used for ending expired user subscriptions and processing pending renewals.
    /// </summary>
    public class UserSubscriptionCronScheduler : IHostedService, IAsyncDisposable
    {
        private readonly ILogger<UserSubscriptionCronScheduler> _logger;
        private Timer _timer;
        private readonly IServiceScope _scope;
        private EvmebexNotificationHub _evmebexNotificationHub;
        private readonly IConfiguration _Configuration;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        private readonly Task _completedTask = Task.CompletedTask;
        private double UserSubscription_Scheduler_Interval_in_Second;
        private double interval = 10; // initial trigger to start after 10 seconds, if there is issue reading interval from configuration

        public UserSubscriptionCronScheduler(ILogger<UserSubscriptionCronScheduler> logger, IConfiguration Configuration, EvmebexNotificationHub evmebexNotificationHub, IServiceScopeFactory factory)
        {
            _logger = logger;
            _evmebexNotificationHub = evmebexNotificationHub;
            _Configuration = Configuration;

            // Parsed once at construction. A missing or non-numeric value throws here, before the
            // try block in StartAsync can apply its fallback.
            UserSubscription_Scheduler_Interval_in_Second = Double.Parse(_Configuration.GetValue<string>("System:UserSubscription_Scheduler_Interval_in_Second"));
            // The one resolved instance is reused on every tick for the life of this service, and
            // its scope is disposed with the service.
            _scope = factory.CreateScope();
            _evmebexUtilityService = _scope.ServiceProvider.GetRequiredService<IEvmebexUtilityService>();
        }

        public async ValueTask DisposeAsync()
        {

            // DisposeAsync waits for callbacks already queued before it completes.
            if (_timer is IAsyncDisposable timer)
            {
                await timer.DisposeAsync();
            }

            _timer = null;
            _scope.Dispose();
        }

        /// <summary>
        /// This function ends expired user subscriptions and processes pending renewals
        /// </summary>
        /// <param name="state"></param>
        private async void MaintainUserSubscription(object state)
        {
            // end the subscripton for users, whose subscription has expured.
            try
            {

                // Each step has its own try block, so a failure ending expired subscriptions does
                // not skip renewals. The callback is async void, so any exception that escaped
                // would go unobserved by the timer and could end the process.
                await _evmebexUtilityService.ProcessExpiredSubscription();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            // make renewal requests for users whose renewal is pending
            try
            {
                await _evmebexUtilityService.ProcessRenewalPending();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return;

        }

        /// <summary>
        /// This function represent the start of Schedular which will initialize the Cron Timer to target the MaintainUserSubscription function 
        /// at defined time interval
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            ///specifying the interval of the Cron timer in seconds if error occured 300 seconds or 5 minutes will be set automatically

            try
            {
                // A value of 0 or less falls back to 86400 seconds, which is one day.
                interval = UserSubscription_Scheduler_Interval_in_Second;

                /// defult 1 day if not specified
                if (interval <= 0)
                    interval = 1 * 24 * 60 * 60;
            }
            catch
            {
                interval = 5 * 60;
            }



            // int.Parse throws on a missing or non-numeric value. Nothing here catches it, so
            // StartAsync fails and the host does not start.
            int START_HH = int.Parse(_Configuration.GetValue<string>("System:UserSubscription_SchedulerStart_HH"));
            int START_MIN = int.Parse(_Configuration.GetValue<string>("System:UserSubscription_SchedulerStart_MIN"));
            int START_SEC = int.Parse(_Configuration.GetValue<string>("System:UserSubscription_SchedulerStart_SEC"));

            // to start second day from now
            var nextDay = DateTime.UtcNow.AddDays(1);

            // Built from the current UTC date plus one day and the configured time. Hour must be
            // 0–23 and minute and second 0–59, or the constructor throws. For example, 2, 30 and 0
            // give 02:30:00 on that next day.
            DateTime StartOn = new DateTime(nextDay.Year, nextDay.Month, nextDay.Day, START_HH, START_MIN, START_SEC);

            // delegating the function which will execute at every interval of timer 
            // here function name is MaintainUserSubscription
            _timer = new Timer(MaintainUserSubscription, null, StartOn - DateTime.UtcNow, TimeSpan.FromSeconds(interval));
            return _completedTask;
        }

        /// <summary>
        /// This function will stop the timer scehduler by disabling it
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            // This stops only future ticks. A callback already running finishes on its own.
            _timer?.Change(Timeout.Infinite, 0);

            return _completedTask;
        }

    }
}
