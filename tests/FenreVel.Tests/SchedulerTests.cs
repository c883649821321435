/*
 * Runs the two timer-driven background jobs directly and checks their effects. Tick finds the
 * registered hosted service and calls its private timer callback by reflection, so the test
 * doesn't wait for the timer. The job's effects may land after Tick returns, so assertions first
 * poll with ApiFixture.Eventually. SetEndDate moves a patient's subscription end date in the
 * database, placing it before or after the points the job checks.
 */
using FenreVel.Common;
using FenreVel.TimerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    [Collection("api")]
    public class SchedulerTests
    {
        private readonly ApiFixture _api;

        public SchedulerTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Runs the timer callback of the hosted service the program registered, as its timer does.
        /// </summary>
        private void Tick<T>(string callback) where T : IHostedService
        {
            // Single requires exactly one hosted service of type T to be registered; zero or
            // several would throw.
            var service = _api.Services.GetServices<IHostedService>().OfType<T>().Single();
            // The callback must be a non-public instance method that takes one parameter, and null
            // is passed for it.
            typeof(T).GetMethod(callback, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { null });
        }

        private void SetEndDate(User patient, DateTime endDate)
        {
            _api.Db(db =>
            {
                db.SubscriptionDtls.Single(s => s.SubsCode == patient.SubsCode).EndDate = endDate;
                return db.SaveChanges();
            });
        }

        [Fact]
        public async Task SubscriptionJobEndsExpiredSubscriptionsAndRemindsThoseDueForRenewal()
        {
            var educator = await _api.NewEducator();
            var expired = await _api.NewPatient(educator);
            var visitor = await _api.NewVisitor(expired);
            var due = await _api.NewPatient(educator);
            // An end date of yesterday makes the subscription expired, and one three days ahead
            // makes it due for renewal.
            SetEndDate(expired, DateTime.UtcNow.AddDays(-1));
            SetEndDate(due, DateTime.UtcNow.AddDays(3));

            Tick<UserSubscriptionCronScheduler>("MaintainUserSubscription");

            // Polls until the reminder mail appears, because the job's work may finish after Tick
            // returns.
            await ApiFixture.Eventually(() => ApiFixture.LastMailTo(due.Email) != null);
            var subscription = _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == expired.SubsCode));
            Assert.Equal((int)SubscriptionStatus.Deactivated, subscription.State);
            Assert.False(subscription.IsLatest);
            Assert.False(_api.Db(db => db.UserProfile.Single(u => u.UserId == visitor.Id).IsActive));
            Assert.False(_api.Db(db => db.VistorPatientMap.Single(v => v.VisitorId == visitor.Id).IsActive));
            // Expiry also deactivates the expired patient's visitor and its mapping, and makes the
            // patient's existing token get 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Get("api/Users/v1/GetUserProfile", expired.Token)).Status);
            Assert.Null(await _api.Login(visitor.Email, visitor.Password));
            Assert.Contains("due for renewal", ApiFixture.LastMailTo(due.Email));
            Assert.True(_api.Db(db => db.NotificationDetails.Any(n => n.NotifyUser == due.Id && n.NotificationMessage.StartsWith("Renewal of Subscription with code " + due.SubsCode))));
            Assert.NotNull(await _api.Login(due.Email, due.Password));
        }

        [Fact]
        public async Task ReconciliationJobSettlesCapturedPayments()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());

            Tick<PaymentReconcilationScheduler>("PaymentReconcilation");

            // Waits until the new patient's captured payment is marked settled.
            await ApiFixture.Eventually(() => _api.Db(db => db.TransactionDtls.Single(t => t.OrderId == patient.OrderId).IsSettled));
            var transaction = _api.Db(db => db.TransactionDtls.Single(t => t.OrderId == patient.OrderId));
            Assert.Equal("setl_" + patient.OrderId, transaction.SettlementId);
            Assert.Equal(1000, transaction.SettlementAmount);
            Assert.Equal("card", transaction.PaymentMethod);
            Assert.NotNull(transaction.SettledAt);
        }
    }
}
