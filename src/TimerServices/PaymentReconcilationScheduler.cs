/*
 * Runs settlement processing through the auth service on a timer whose first run is set to a
 * configured UTC time of day on the next day. The constructor reads the repeat interval and
 * resolves the service from a scope kept open until DisposeAsync. StartAsync computes the first
 * due time and creates the timer, and StopAsync halts further ticks.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using FenreVel.BAL.IService;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenreVel.TimerServices
{
    public class PaymentReconcilationScheduler : IHostedService, IAsyncDisposable
    {
        private readonly ILogger<PaymentReconcilationScheduler> _logger;
        private Timer _timer;
        private readonly IServiceScope _scope;
        private readonly Task _completedTask = Task.CompletedTask;
        private readonly IConfiguration _Configuration;
        private readonly IAuthService _authService;
        double interval = 10;
        double PaymentsReconcilation_Scheduler_Interval_in_Second = 0;
        public PaymentReconcilationScheduler(ILogger<PaymentReconcilationScheduler> logger, IConfiguration Configuration, IServiceScopeFactory factory)
        {
            _logger = logger;
            _Configuration = Configuration;
            // A missing or non-numeric setting makes double.Parse throw during construction.
            PaymentsReconcilation_Scheduler_Interval_in_Second = double.Parse(_Configuration.GetValue<string>("System:PaymentsReconcilation_Scheduler_Interval_in_Second"));
            _scope = factory.CreateScope();
            _authService = _scope.ServiceProvider.GetRequiredService<IAuthService>();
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

        /// <summary>
        /// Async void timer callback; exceptions from ProcessSettlement are caught and logged so
        /// none leave the callback.
        /// </summary>
        private async void PaymentReconcilation(object state)
        {
            try
            {
                await _authService.ProcessSettlement();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                interval = PaymentsReconcilation_Scheduler_Interval_in_Second;
                // A zero or negative interval falls back to 86400 seconds, one run per day.
                if (interval <= 0)
                    interval = 86400;
            }
            catch
            {
                interval = 300;
            }

            // Each start component must parse as an int and form a valid time, hours 0 to 23 and
            // minutes and seconds 0 to 59, or the DateTime constructor throws.
            int PaymentReconcilationStart_HH = int.Parse(_Configuration.GetValue<string>("System:PaymentReconcilationStart_HH"));
            int PaymentReconcilationStart_MIN = int.Parse(_Configuration.GetValue<string>("System:PaymentReconcilationStart_MIN"));
            int PaymentReconcilationStart_SEC = int.Parse(_Configuration.GetValue<string>("System:PaymentReconcilationStart_SEC"));

            // The first run always lands on the next UTC day, even when today's start time is
            // still ahead; at 22:00 UTC with a start of 01:30:00 the due time is 3.5 hours, and at
            // 00:30 it is 25 hours.
            DateTime tommorrow = DateTime.UtcNow.AddDays(1.0);
            DateTime paymentReconcilationStart = new DateTime(tommorrow.Year,tommorrow.Month, tommorrow.Day, PaymentReconcilationStart_HH, PaymentReconcilationStart_MIN, PaymentReconcilationStart_SEC);

            _timer = new Timer(PaymentReconcilation, null, paymentReconcilationStart - DateTime.UtcNow, TimeSpan.FromSeconds(interval));
            return _completedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _timer?.Change(Timeout.Infinite, 0);
            return _completedTask;
        }
    }
}
