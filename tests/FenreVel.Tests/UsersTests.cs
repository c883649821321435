/*
 * Covers the user-management routes: status changes for educators, visitors and patients, visitor
 * edits, criticality updates, profile reads and edits, feedback and the terms text. Deactivation
 * is checked two ways: the existing token gets 401, and Login returns null. Together these show
 * that both token checks and login refuse the user. Each test builds fresh users, and the seeded
 * doctor's token is used for routes that act on educators.
 */
using FenreVel.Common;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    [Collection("api")]
    public class UsersTests
    {
        private readonly ApiFixture _api;

        public UsersTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task DeactivatedEducatorIsLoggedOutAndReactivatedCanLogIn()
        {
            var educator = await _api.NewEducator();
            string doctor = await _api.DoctorToken();

            // Deactivation takes effect on the educator's existing token, not only on new logins.
            await _api.Post("api/Users/v1/UpdateEducatorStatus", new { UserId = educator.Id, IsActive = false }, doctor);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Get("api/Users/v1/GetUserProfile", educator.Token)).Status);
            Assert.Null(await _api.Login(educator.Email, educator.Password));

            // Reactivation returns true and lets the same credentials log in again.
            var reactivated = await _api.Post("api/Users/v1/UpdateEducatorStatus", new { UserId = educator.Id, IsActive = true }, doctor);
            Assert.True((bool)reactivated.Result);
            Assert.NotNull(await _api.Login(educator.Email, educator.Password));
        }

        [Fact]
        public async Task EducatorWithAPatientOnALiveSubscriptionCannotBeDeactivated()
        {
            var educator = await _api.NewEducator();
            // The new patient's subscription is live, so the status change below is refused and
            // the educator can still log in.
            await _api.NewPatient(educator);

            var reply = await _api.Post("api/Users/v1/UpdateEducatorStatus", new { UserId = educator.Id, IsActive = false }, await _api.DoctorToken());

            Assert.Equal(ErrorMessages.No_valid_data_found_to_update, reply.Error);
            Assert.NotNull(await _api.Login(educator.Email, educator.Password));
        }

        [Fact]
        public async Task PatientEditsAVisitorsDetails()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());
            var visitor = await _api.NewVisitor(patient);

            // The phone number is sent padded with spaces, and the stored value is trimmed.
            var reply = await _api.Post("api/Users/v1/UpdateVisitor", new { VisitorId = visitor.Id, Salutation = 12, FirstName = "Victor", LastName = "Guest", Email = visitor.Email, PhoneNo = " 90000001 " }, patient.Token);

            Assert.True((bool)reply.Result);

            var stored = _api.Db(db => db.UserProfile.Single(u => u.UserId == visitor.Id));
            Assert.Equal("Victor", stored.FirstName);
            Assert.Equal("90000001", stored.PhoneNo);
        }

        [Fact]
        public async Task DeactivatedVisitorIsLoggedOutAndReactivationRespectsTheLimit()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());
            var visitor = await _api.NewVisitor(patient);

            var deactivated = await _api.Post("api/Users/v1/UpdateVisitorStatus", new { UserId = visitor.Id, IsActive = false }, patient.Token);
            Assert.True((bool)deactivated.Result);
            // A deactivated visitor's token is refused even on the feedback route.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Get("api/Users/v1/UserFeedback", visitor.Token)).Status);
            Assert.Null(await _api.Login(visitor.Email, visitor.Password));

            // With three more active visitors added, reactivating the first one is refused with
            // Error_In_Update, and its mapping stays inactive.
            for (int i = 0; i < 3; i++)
            {
                await _api.NewVisitor(patient);
            }
            var overLimit = await _api.Post("api/Users/v1/UpdateVisitorStatus", new { UserId = visitor.Id, IsActive = true }, patient.Token);
            Assert.Equal("Error_In_Update", overLimit.Error);
            Assert.False(_api.Db(db => db.VistorPatientMap.Single(v => v.VisitorId == visitor.Id).IsActive));
        }

        [Fact]
        public async Task CriticalityStatusIsSavedAndNotifiedToPatientDoctorAndEducator()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);

            // The educator sets the status. The update is stored on the profile, logged in
            // PatientCriticalityLog, and sent to the patient, the doctor and the educator with one
            // formatted message.
            var reply = await _api.Post("api/Users/v1/UpdatePatientCriticalityStatus", new { UserId = patient.Id, CriticalityStatus = (int)PatientStatus.Moderate }, educator.Token);

            Assert.True((bool)reply.Result);

            Assert.Equal((int)PatientStatus.Moderate, _api.Db(db => db.UserProfile.Single(u => u.UserId == patient.Id).CriticalityStatus));
            string message = string.Format(NotificationMessages.Patient_CriticalityStatus_Update_Notification, patient.Email, "Moderate");
            var notified = _api.Db(db => db.NotificationDetails.Where(n => n.NotificationMessage == message).Select(n => n.NotifyUser).ToList());
            Assert.Equal(new[] { patient.Id, ApiFixture.DoctorId, educator.Id }.OrderBy(g => g), notified.OrderBy(g => g));
            Assert.True(_api.Db(db => db.PatientCriticalityLog.Any(l => l.UserId == patient.Id && l.CriticalityStatus == (int)PatientStatus.Moderate)));
        }

        [Fact]
        public async Task PatientDeactivatedThroughTheStatusRouteIsLoggedOut()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);

            // The educator deactivates their own patient through this route.
            var reply = await _api.Post("api/Users/v1/UpdatePatientStatus", new { UserId = patient.Id, IsActive = false }, educator.Token);

            Assert.True((bool)reply.Result);

            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Get("api/Users/v1/GetUserProfile", patient.Token)).Status);
            Assert.Null(await _api.Login(patient.Email, patient.Password));
        }

        [Fact]
        public async Task PatientProfileNamesItsDoctorEducatorAndVisitors()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            await _api.NewVisitor(patient);

            var own = await _api.Get("api/Users/v1/GetUserProfile", patient.Token);
            // The same fields are checked in the patient's own view and in the educator's view by
            // id.
            var byId = await _api.Get("api/Users/v1/GetUserProfileById/" + patient.Id, educator.Token);

            foreach (var profile in new[] { own.Result, byId.Result })
            {
                Assert.Equal(patient.Email, (string)profile["email"]);
                Assert.Equal("17-05-1990", (string)profile["dob"]);
                Assert.Equal(educator.Id.ToString(), (string)profile["educatorUserId"]);
                Assert.Equal(ApiFixture.DoctorId.ToString(), (string)profile["doctorUserId"]);
                // The visitor is listed by salutation and full name.
                Assert.Equal("MRS Vera Visitor", (string)profile["visitors"].Single());
            }
        }

        [Fact]
        public async Task ProfileEditsPersonalDetailsAndEducatorDetails()
        {
            var educator = await _api.NewEducator();

            // DOB is sent as yyyy-MM-dd here. The salutation and gender codes come back as their
            // descriptions in the profile, and the padded phone number is stored trimmed.
            await _api.Post("api/Users/v1/UpdateUserProfile", new { UpdateType = (int)UserProfileUpdateType.PersonalDetails, UserType = (int)UserTypeEnum.Educator, Salutation = 14, FirstName = "Edna", LastName = "Coach", DOB = "1985-02-03", Gender = 10, PhoneNo = " 95555555 " }, educator.Token);
            // UpdateInfo carries the qualification list as JSON text, which is returned verbatim
            // in qualifDetails.
            await _api.Post("api/Users/v1/UpdateEducatorDetails", new { UpdateType = (int)EducatorProfileUpdateType.QualifDetails, UpdateInfo = "[\"MSc Nutrition\"]" }, educator.Token);

            var profile = (await _api.Get("api/Users/v1/GetUserProfile", educator.Token)).Result;
            Assert.Equal("DR Edna Coach", (string)profile["fullName"]);
            Assert.Equal("Female", (string)profile["genderVal"]);
            Assert.Equal("95555555", (string)profile["phoneNo"]);
            Assert.Equal("[\"MSc Nutrition\"]", (string)profile["qualifDetails"]);
        }

        [Fact]
        public async Task FeedbackIsKeptOncePerUserAndOverwritten()
        {
            var educator = await _api.NewEducator();

            await _api.Post("api/Users/v1/UserFeedback", new { StarCount = 3, UserComments = "fine" }, educator.Token);
            // The second post overwrites the first rather than adding a row, leaving one row with
            // the later values.
            await _api.Post("api/Users/v1/UserFeedback", new { StarCount = 5, UserComments = "great" }, educator.Token);
            var feedback = await _api.Get("api/Users/v1/UserFeedback", educator.Token);

            Assert.Equal(5, (int)feedback.Result["starCount"]);
            Assert.Equal("great", (string)feedback.Result["userComments"]);
            Assert.Equal(1, _api.Db(db => db.UserFeedback.Count(f => f.UserId == educator.Id)));
        }

        [Fact]
        public async Task TermsTextComesFromTheAppBucketBase64Encoded()
        {
            // The terms route is called without a token, and its result is Base64 text, decoded
            // here as UTF-8.
            var reply = await _api.Get("api/Users/v1/TNC");

            string text = Encoding.UTF8.GetString(Convert.FromBase64String((string)reply.Result));
            Assert.StartsWith("Terms and Conditions", text);
        }
    }
}
