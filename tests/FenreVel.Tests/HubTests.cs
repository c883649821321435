/*
 * SignalR tests of the chat hub and the notification hub, each connecting through the fixture's
 * in-memory long-polling connection with a user's access token. The chat test checks that join,
 * send and leave events reach a group member in order and are kept as chat history readable over
 * OData. The notification test relies on the fixture's 1 second scheduler interval to see unread
 * counts pushed to the connected patient.
 */
using FenreVel.Common;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    [Collection("api")]
    public class HubTests
    {
        private readonly ApiFixture _api;

        public HubTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task GroupChatJoinsSendsAndLeavesAndKeepsTheHistory()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            string group = "chat-" + patient.Id.ToString("N");
            // Handlers run on the connection's own threads, so messages are collected in a
            // concurrent queue, keeping only the message text.
            var seenByEducator = new ConcurrentQueue<string>();
            await using var educatorHub = await _api.Hub("api/EvmebexChatHub", educator.Token);
            educatorHub.On<JsonElement, JsonElement>("ReceiveChatMessage", (user, message) => seenByEducator.Enqueue(message.GetProperty("message").GetString()));
            var patientHub = await _api.Hub("api/EvmebexChatHub", patient.Token);

            await educatorHub.InvokeAsync<string>("RegisterGroupChat", group, educator.Id.ToString());
            // Registering from the patient's connection under the educator's id returns null, and
            // the expected list has no extra join message for it.
            Assert.Null(await patientHub.InvokeAsync<string>("RegisterGroupChat", group, educator.Id.ToString()));
            await patientHub.InvokeAsync<string>("RegisterGroupChat", group, patient.Id.ToString());
            // Sending as the educator from the patient's connection is not delivered: "sent as the
            // educator" appears neither in the pushed messages nor in the history.
            await patientHub.InvokeAsync("SendChatMessage", group, educator.Id.ToString(), "sent as the educator");
            await patientHub.InvokeAsync("SendChatMessage", group, patient.Id.ToString(), "hello educator");
            // Disposing the patient's connection produces the leave message, the fourth event
            // expected by the educator.
            await patientHub.DisposeAsync();

            var expected = new[]
            {
                "MR Test Q Educator has just joined the group",
                "MR Test Q Patients has just joined the group",
                "hello educator",
                "MR Test Q Patients has just left the group"
            };
            // Waits up to 10 seconds for all four events, then compares them in order with what
            // was received.
            await ApiFixture.Eventually(() => seenByEducator.Count == 4);
            Assert.Equal(expected, seenByEducator);
            // The history returns the same four messages in order, and the third, the patient's
            // own text, has MessageType Text. An educator who never joined gets an empty history
            // for the group.
            var history = await _api.Get($"odataAPI/v1/GetChatHistory(groupName='{group}')", educator.Token);
            Assert.Equal(expected, history.Value.Select(m => (string)m["Message"]));
            Assert.Equal((int)ChatMessageType.Text, (int)history.Value[2]["MessageType"]);
            var outsider = await _api.NewEducator();
            Assert.Empty((await _api.Get($"odataAPI/v1/GetChatHistory(groupName='{group}')", outsider.Token)).Value);
        }

        [Fact]
        public async Task NotificationSchedulerPushesUnreadCountsToTheConnectedUser()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            var pushed = new TaskCompletionSource<JsonElement>();
            await using var hub = await _api.Hub("api/EvmebexNotificationHub?userId=" + patient.Id, patient.Token);
            hub.On<JsonElement>("ReceiveEvmebexNotification", counts => pushed.TrySetResult(counts));
            await hub.InvokeAsync<string>("GetConnectionId");
            // The userId in the query string must belong to the token's user, so an educator
            // connecting under the patient's id gets null from GetConnectionId.
            await using var impostor = await _api.Hub("api/EvmebexNotificationHub?userId=" + patient.Id, educator.Token);
            Assert.Null(await impostor.InvokeAsync<string>("GetConnectionId"));

            // Setting the patient to Severe creates a system notification for the patient. The
            // scheduler then pushes counts grouped by notification type, all for the patient, with
            // a count of 1 for System.
            await _api.Post("api/Users/v1/UpdatePatientCriticalityStatus", new { UserId = patient.Id, CriticalityStatus = (int)PatientStatus.Severe }, educator.Token);

            // Waits up to 10 seconds for the first push only; later pushes are ignored because
            // TrySetResult leaves an already completed task unchanged.
            var counts = (await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10))).EnumerateArray().ToList();
            Assert.All(counts, c => Assert.Equal(patient.Id, c.GetProperty("notifyUser").GetGuid()));
            Assert.Equal(1, counts.Single(c => c.GetProperty("notificationType").GetInt32() == (int)NotificationTypeEnum.System).GetProperty("count").GetInt32());
        }
    }
}
