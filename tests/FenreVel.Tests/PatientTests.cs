/*
 * Drives the patient routes end to end: case history, daily logs, lab reports, diet plans and the
 * two upload routes. Each test checks the API reply along with the rows, notifications, S3 objects
 * and SignalR messages the call produces. A caller without access is refused through an
 * Unauthorized_Acess error inside the reply, not through an HTTP status. The daily-log tests cover
 * how a logged value is graded against thresholds and who gets notified, including for a patient
 * whose subscription is no longer the latest.
 */
using FenreVel.Common;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    [Collection("api")]
    public class PatientTests
    {
        private readonly ApiFixture _api;

        public PatientTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task MedicalLogIsRecordedReadBackAndShapesTheLoginForms()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());

            // Posting the case history also returns the form flags that tell the app which forms
            // to show next, and the login reply repeats those flags.
            var recorded = await _api.Post("api/Patient/v1/MedicalLog", ApiFixture.CaseHistory(patient), patient.Token);
            var read = await _api.Get($"api/Patient/v1/{patient.Id}/GetMedicalLog", patient.Token);
            var otherPatient = await _api.NewPatient(await _api.NewEducator());
            var refused = await _api.Get($"api/Patient/v1/{patient.Id}/GetMedicalLog", otherPatient.Token);
            var login = await _api.Post("api/Auth/v1/Login", new { userId = patient.Email, password = patient.Password });

            Assert.False((bool)recorded.Result["showMedicalLogForm"]);
            Assert.True((bool)recorded.Result["showSmokingForm"]);
            Assert.False((bool)recorded.Result["showDepressionForm"]);
            // Dates in the medical log come back as dd-MM-yyyy text.
            Assert.Equal("17-05-1990", (string)read.Result["dob"]);
            // Family history comes back as a list of ids holding the one value the case history
            // set.
            Assert.Equal(new[] { (int)FamilyHistoryCTEnum.Diabetes }, read.Result["familyHistoryIdsMasked"].Select(t => (int)t));
            Assert.True((bool)read.Result["doSmoke"]);
            Assert.Equal("01-01-2025", (string)read.Result["medicalHistory"].Single()["toDate"]);
            Assert.Equal("Metformin", (string)read.Result["medications"].Single()["medicationName"]);
            Assert.Equal("03-03-2010", (string)read.Result["surgeryDetails"].Single()["surgeryDate"]);
            // Another patient is refused, with the error carried in the reply body.
            Assert.Equal(ErrorMessages.Unauthorized_Acess, refused.Error);
            Assert.Equal(patient.SubsCode, (string)login.Result["subsCode"]);
            Assert.False((bool)login.Result["showMedicalLogForm"]);
            Assert.True((bool)login.Result["showSmokingForm"]);
        }

        [Fact]
        public async Task BloodPressureOverTheThresholdNotifiesAndMarksTheLogDanger()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);

            // The test expects 80/150 to be over the blood pressure threshold.
            var reply = await _api.DailyLog(patient, (int)DailyLogType.BloodPressure, "80/150");

            // The daily-log route returns the new log's id as its result.
            Guid logId = (Guid)reply.Result;
            Assert.Equal((int)CriticalityStatus.Danger, _api.Db(db => db.PatientDailyLog.Single(l => l.DailylogId == logId).CriticalityStatus));
            string message = string.Format(NotificationMessages.Patient_DailyLog_Exceed_Notification, "BloodPressure", patient.Email);
            var notified = _api.Db(db => db.NotificationDetails.Where(n => n.NotificationMessage == message).Select(n => n.NotifyUser).ToList());
            // An over-threshold value notifies the patient, their educator and the doctor with the
            // same formatted message. Both lists are sorted so that order doesn't matter.
            Assert.Equal(new[] { patient.Id, educator.Id, ApiFixture.DoctorId }.OrderBy(g => g), notified.OrderBy(g => g));

            var unsubscribed = await _api.NewPatient(educator);
            _api.Db(db =>
            {
                // Clearing IsLatest leaves this patient without a current subscription.
                db.SubscriptionDtls.Single(s => s.SubsCode == unsubscribed.SubsCode).IsLatest = false;
                return db.SaveChanges();
            });
            // Both readings are stored, but the exceed message for 80/150 reaches only the
            // patient, not the educator or the doctor.
            await _api.DailyLog(unsubscribed, (int)DailyLogType.BloodPressure, "80/120");
            await _api.DailyLog(unsubscribed, (int)DailyLogType.BloodPressure, "80/150");
            Assert.Equal(2, _api.Db(db => db.PatientDailyLog.Count(l => l.PatientId == unsubscribed.Id)));
            string unsubscribedMessage = string.Format(NotificationMessages.Patient_DailyLog_Exceed_Notification, "BloodPressure", unsubscribed.Email);
            var notifiedUnsubscribed = _api.Db(db => db.NotificationDetails.Where(n => n.NotificationMessage == unsubscribedMessage).Select(n => n.NotifyUser).ToList());
            Assert.Equal(new[] { unsubscribed.Id }, notifiedUnsubscribed);
        }

        [Fact]
        public async Task DailyLogThresholdsTellBelowFromInsideAndRefuseAMalformedPressure()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());

            // 50/100 is graded below threshold and notifies the patient with the below message.
            var below = await _api.DailyLog(patient, (int)DailyLogType.BloodPressure, "50/100");
            var inside = await _api.DailyLog(patient, (int)DailyLogType.SugarValue, "120");
            var malformed = await _api.DailyLog(patient, (int)DailyLogType.BloodPressure, "high");

            string belowMessage = string.Format(NotificationMessages.Patient_DailyLog_Below_Notification, "BloodPressure", patient.Email);
            Assert.True(_api.Db(db => db.NotificationDetails.Any(n => n.NotifyUser == patient.Id && n.NotificationMessage == belowMessage)));
            Guid insideId = (Guid)inside.Result;
            Assert.Equal((int)CriticalityStatus.Normal, _api.Db(db => db.PatientDailyLog.Single(l => l.DailylogId == insideId).CriticalityStatus));
            // A single HealthStatus notification for the patient shows that the in-range sugar
            // value of 120 added none.
            Assert.Equal(1, _api.Db(db => db.NotificationDetails.Count(n => n.NotifyUser == patient.Id && n.NotificationType == (int)NotificationTypeEnum.HealthStatus)));
            // A reading not in the form 80/120 is rejected with this message and not stored, so
            // only two logs exist.
            Assert.Equal("Value Type for Blood Pressure Value must be of format 80/120", malformed.Error);
            Assert.Equal(2, _api.Db(db => db.PatientDailyLog.Count(l => l.PatientId == patient.Id)));
        }

        [Fact]
        public async Task DailyLogPhotoLandsInTheAppBucketUnderTheSubscriptionCode()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());
            // The log id is read here as text because it is sent as a form field.
            string logId = (string)(await _api.DailyLog(patient, (int)DailyLogType.Food, "rice")).Result;
            // These bytes are arbitrary; the test only needs them to come back unchanged from the
            // bucket.
            byte[] photo = { 255, 216, 255, 224, 9, 8, 7 };

            var reply = await _api.Upload("upload/Patient/v1/DailyLogImageUpload", patient.Token, "FormFile", "meal.jpg", photo, new Dictionary<string, string> { ["LogId"] = logId });

            Assert.True((bool)reply.Result);
            // The expected key joins the subscription code, the log id and .jpg, and the same key
            // is saved on the log row.
            string key = patient.SubsCode + "/" + logId + ".jpg";
            Assert.Equal(key, _api.Db(db => db.PatientDailyLog.Single(l => l.DailylogId == Guid.Parse(logId)).photo_uploaded));
            Assert.Equal(photo, await _api.S3Object("AWS:AppBucket", key));
        }

        [Fact]
        public async Task ChatImageIsStoredAndSentToTheGroup()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            // The group name is built from the patient id in "N" format, which is 32 hex digits
            // with no hyphens.
            string group = "group-" + patient.Id.ToString("N");
            // Completes when the hub delivers an image message; messages of any other type are
            // ignored.
            var received = new TaskCompletionSource<JsonElement>();
            await using var hub = await _api.Hub("api/EvmebexChatHub", educator.Token);
            hub.On<JsonElement, JsonElement>("ReceiveChatMessage", (user, message) =>
            {
                if (message.GetProperty("messageType").GetInt32() == (int)ChatMessageType.Image) received.TrySetResult(message);
            });
            // The educator joins the group before any upload, so the broadcast can't arrive before
            // the handler is listening.
            await hub.InvokeAsync<string>("RegisterGroupChat", group, educator.Id.ToString());
            byte[] image = { 71, 73, 70, 56, 1 };

            // An upload from the patient's token that names the educator as userId is refused. The
            // next call names the patient and succeeds.
            var forged = await _api.Upload("upload/Patient/v1/ChatImageUpload", patient.Token, "FormFile", "x.gif", image, new Dictionary<string, string> { ["userId"] = educator.Id.ToString(), ["groupName"] = group });
            var reply = await _api.Upload("upload/Patient/v1/ChatImageUpload", patient.Token, "FormFile", "x.gif", image, new Dictionary<string, string> { ["userId"] = patient.Id.ToString(), ["groupName"] = group });

            Assert.True((bool)reply.Result);
            Assert.Equal((int)APIResponseStatus.Success, (int)reply.Body["apiResponseStatus"]);

            Assert.Equal(ErrorMessages.Unauthorized_Acess, forged.Error);
            // Waits at most ten seconds for the broadcast before the test fails.
            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The saved chat row's ImageUrl is an object key under the group's folder, and the
            // broadcast imageUrl contains that key.
            string key = _api.Db(db => db.ChatMessage.Single(c => c.GroupName == group && c.MessageType == (int)ChatMessageType.Image).ImageUrl);
            Assert.StartsWith(group + "/", key);
            Assert.Contains(key, message.GetProperty("imageUrl").GetString());
            Assert.Equal(image, await _api.S3Object("AWS:ChatBucket", key));
        }

        [Fact]
        public async Task LabReportIsRecordedForThePatient()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);

            var reply = await _api.Post("api/Patient/v1/LabReport", new { PatientId = patient.Id, TestName = "HbA1c", TestDate = "01-12-2026", Value = "6.9", LabTestStatusIndicator = (int)LabTestStatusIndicator.Moderate }, educator.Token);

            Guid reportId = (Guid)reply.Result;
            var report = _api.Db(db => db.PatientLabReport.Single(r => r.LabReportId == reportId));
            Assert.Equal(patient.Id, report.PatientId);
            // The test date is read as day-month-year, so 01-12-2026 is 1 December.
            Assert.Equal(new DateTime(2026, 12, 1), report.TestDate);
            Assert.Equal((int)LabTestStatusIndicator.Moderate, report.LabTestStatusIndicator);
        }

        [Fact]
        public async Task DietPlanIsListedUntilToggledOff()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);

            // The request dates are dd-MM-yyyy, and ModifiedOn is stored as given: 15 December
            // 2026.
            var created = await _api.Post("api/Patient/v1/DietPlan", new { PatientId = patient.Id, DietPlan = "{\"breakfast\":\"oats\"}", CreatedOn = "14-12-2026", ModifiedOn = "15-12-2026" }, educator.Token);
            var modifiedOn = _api.Db(db => db.PatientDietPlans.Single(p => p.PatientId == patient.Id).ModifiedOn);
            var listed = await _api.Get("api/Patient/v1/getDietPlan/" + patient.Id, patient.Token);
            var otherPatient = await _api.NewPatient(educator);
            var refused = await _api.Get("api/Patient/v1/getDietPlan/" + patient.Id, otherPatient.Token);
            // The create call returned the plan id, which is what the toggle route takes.
            var toggled = await _api.Get("api/Patient/v1/toggleDietPlan/" + (string)created.Result, educator.Token);
            // Toggling an id that doesn't exist returns false rather than an error.
            var unknown = await _api.Get("api/Patient/v1/toggleDietPlan/" + Guid.NewGuid(), educator.Token);
            var afterToggle = await _api.Get("api/Patient/v1/getDietPlan/" + patient.Id, patient.Token);

            Assert.Equal(new DateTime(2026, 12, 15), modifiedOn);
            Assert.Equal("{\"breakfast\":\"oats\"}", (string)listed.Result.Single()["dietPlan"]);
            Assert.Equal(ErrorMessages.Unauthorized_Acess, refused.Error);
            Assert.True((bool)toggled.Result);
            Assert.Equal((int)APIResponseStatus.Success, (int)toggled.Body["apiResponseStatus"]);
            // Once toggled off, the plan is no longer listed.
            Assert.Empty(afterToggle.Result);
            Assert.False((bool)unknown.Result);
        }
    }
}
