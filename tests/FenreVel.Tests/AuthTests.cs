/*
 * Integration tests of the authentication and subscription endpoints, run against the shared
 * fixture. Each test builds its own users through the fixture helpers with unique emails, so no
 * test depends on another's data even though all share one database. Each checks the HTTP reply
 * and also what is left behind in database rows, mails or bucket objects. Together they cover
 * login and the token filter, registration, subscription codes with their payment and renewal
 * states, visitor limits, password changes, profile uploads and the role menu.
 */
using FenreVel.Common;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    /// <summary>
    /// Joins the "api" collection, so xunit injects the one shared ApiFixture through the
    /// constructor.
    /// </summary>
    [Collection("api")]
    public class AuthTests
    {
        private readonly ApiFixture _api;

        public AuthTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task SeededDoctorLogsInAndReadsCodeTypesWithTheToken()
        {
            var login = await _api.Post("api/Auth/v1/Login", new { userId = "doctor@fenrevel.local", password = "Doctor@123" });
            Assert.Equal("Admin", (string)login.Result["roleName"]);
            Assert.Equal("DOC0001", (string)login.Result["userPublicIdMasked"]);
            // The token is read only from the response header; GetValues throws if the header is
            // missing, and Single fails if it appears twice.
            string token = login.Headers.GetValues(AppConstants.HeadrKeyAccessToken).Single();

            var codeTypes = await _api.Get("api/AppMData/v1/GetCodeTypes", token);
            Assert.Equal(HttpStatusCode.OK, codeTypes.Status);
            Assert.Equal("SubscriptionStatusCT", (string)codeTypes.Result.Single(c => (int)c["codeTypeId"] == 13)["codeTypeDesc"]);

            // A raw request with an Origin header checks the CORS policy: the reply must allow any
            // origin with "*".
            var crossOrigin = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "api/AppMData/v1/GetCodeTypes");
            crossOrigin.Headers.Add("Origin", "http://app.test");
            crossOrigin.Headers.Add(AppConstants.HeadrKeyAccessToken, token);
            var cors = await _api.Http.SendAsync(crossOrigin);
            Assert.Equal("*", cors.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        [Fact]
        public async Task PatientRegistersOnAFreshCodeAndGetsAnOrderButStaysInactive()
        {
            var educator = await _api.NewEducator();
            string code = await _api.NewSubsCode(educator);
            string email = ApiFixture.NewEmail("patient");

            var reply = await _api.Post("api/Auth/v1/RegisterUser", ApiFixture.Profile(UserTypeEnum.Patients, RoleEnum.User, email, code));

            // The order amount of 1000 is the same as the SubsAmount stored for generated codes,
            // and the order carries the registering email.
            var order = reply.Result["orderDetail"];
            Assert.Equal(1000, (double)order["amount"]);
            Assert.Equal(email, (string)order["email"]);
            Assert.StartsWith("order_", (string)order["orderId"]);
            // The code is now linked to the new patient, but its state stays Processing until the
            // order is paid.
            var subscription = _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == code));
            Assert.Equal((Guid)reply.Result["userID"], subscription.PatientId);
            Assert.Equal((int)SubscriptionStatus.Processing, subscription.State);
            // Login gives no token because the patient cannot log in until the order is captured.
            Assert.Null(await _api.Login(email, "Pass@1234"));
        }

        [Fact]
        public async Task EducatorRegistrationIsActiveAndNotifiesTheRootDoctor()
        {
            var educator = await _api.NewEducator();

            Assert.NotNull(educator.Token);
            string message = string.Format(NotificationMessages.Educator_Registration_Notification_Doctor, educator.Email);
            // Registration writes a notification row for the seeded doctor whose text is the
            // formatted message containing the educator's email.
            Assert.True(_api.Db(db => db.NotificationDetails.Any(n => n.NotifyUser == ApiFixture.DoctorId && n.NotificationMessage == message)));
        }

        [Fact]
        public async Task RegistrationRefusesAnInvalidProfileATakenEmailAndAUsedCode()
        {
            var educator = await _api.NewEducator();
            // An unpaid patient is enough here; only the code that patient consumed is needed.
            var patient = await _api.NewPatient(educator, pay: false);

            // Three refused registrations: a patient with no code fails validation, and a second
            // educator reuses a taken email. A code already taken by another patient is reported
            // as not found rather than as a duplicate.
            var invalid = await _api.Post("api/Auth/v1/RegisterUser", ApiFixture.Profile(UserTypeEnum.Patients, RoleEnum.User, ApiFixture.NewEmail("p"), null));
            var taken = await _api.Post("api/Auth/v1/RegisterUser", ApiFixture.Profile(UserTypeEnum.Educator, RoleEnum.Assistant, educator.Email));
            var usedCode = await _api.Post("api/Auth/v1/RegisterUser", ApiFixture.Profile(UserTypeEnum.Patients, RoleEnum.User, ApiFixture.NewEmail("p"), patient.SubsCode));

            Assert.Equal(ErrorMessages.Validation_Failed, invalid.Error);
            Assert.Equal(ErrorMessages.Error_Duplicate_Email, taken.Error);
            Assert.Equal(ErrorMessages.Record_Not_Found, usedCode.Error);
        }

        [Fact]
        public async Task PatientRegistersAVisitorWhoLogsInWithTheMailedPassword()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());

            var visitor = await _api.NewVisitor(patient);

            var login = await _api.Post("api/Auth/v1/Login", new { userId = visitor.Email, password = visitor.Password });
            Assert.Equal("Visitor", (string)login.Result["roleName"]);
            // The visitor's login reply links the visitor to the patient through patientUserId.
            Assert.Equal(patient.Id.ToString(), (string)login.Result["patientUserId"]);
        }

        [Fact]
        public async Task VisitorRegistrationStopsAtTheLimitOfSetting10()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());
            // Three visitors register successfully, and the fourth attempt is refused, so the
            // limit is reached after three visitors for one patient.
            for (int i = 0; i < 3; i++)
            {
                await _api.NewVisitor(patient);
            }

            var fourth = await _api.Post("api/Auth/v1/RegisterVisitor", new { PatientId = patient.Id, Salutation = 12, FirstName = "Fourth", LastName = "Visitor", Email = ApiFixture.NewEmail("visitor"), PhoneNo = "91234567" }, patient.Token);

            Assert.Equal(ErrorMessages.Max_Visitor_Exceeded, fourth.Error);
        }

        [Fact]
        public async Task ResetPasswordReplacesTheOldOneOnlyWhenItMatches()
        {
            var educator = await _api.NewEducator();

            // A wrong old password returns false in Result rather than an error and leaves the
            // password unchanged, which is why the second call with the real one still succeeds.
            var wrongOld = await _api.Post("api/Auth/v1/ResetPassword", new { userId = educator.Email, password = "wrong", newPassword = "New@1234" }, educator.Token);
            var reset = await _api.Post("api/Auth/v1/ResetPassword", new { userId = educator.Email, password = educator.Password, newPassword = "New@1234" }, educator.Token);

            Assert.False((bool)wrongOld.Result);
            Assert.True((bool)reset.Result);
            Assert.Null(await _api.Login(educator.Email, educator.Password));
            Assert.NotNull(await _api.Login(educator.Email, "New@1234"));
        }

        [Fact]
        public async Task ForgotPasswordMailsANewPasswordThatLogsIn()
        {
            var educator = await _api.NewEducator();

            // ForgotPassword needs no token. An unknown email returns false rather than an error;
            // a known one mails a new password that differs from the registered one and replaces
            // it for login.
            var reply = await _api.Post("api/Auth/v1/ForgotPassword", new { userId = educator.Email });
            var unknown = await _api.Post("api/Auth/v1/ForgotPassword", new { userId = ApiFixture.NewEmail("nobody") });

            Assert.True((bool)reply.Result);
            Assert.False((bool)unknown.Result);
            string mailed = ApiFixture.MailedPassword(educator.Email);
            Assert.NotEqual(educator.Password, mailed);
            Assert.NotNull(await _api.Login(educator.Email, mailed));
        }

        [Fact]
        public async Task ProfilePhotoLandsInTheProfileBucketUnderTheUsersKey()
        {
            var educator = await _api.NewEducator();
            byte[] photo = { 137, 80, 78, 71, 1, 2, 3, 4 };

            // Uploads use the upload/ route prefix, not api/. The stored key is the user's id
            // followed by .png, checked three ways: in the returned URL, in the bucket object's
            // bytes, and in the profile's ProfilePhotoUrl column.
            var reply = await _api.Upload("upload/Auth/v1/ProfileImageUpload", educator.Token, "file", "me.png", photo);

            Assert.Contains(educator.Id + ".png", (string)reply.Result);
            Assert.Equal(photo, await _api.S3Object("AWS:ProfileBucket", educator.Id + ".png"));
            Assert.Equal(educator.Id + ".png", _api.Db(db => db.UserProfile.Single(u => u.UserId == educator.Id).ProfilePhotoUrl));
        }

        [Fact]
        public async Task UploadsOf2MBOrMoreAreRefused()
        {
            var educator = await _api.NewEducator();

            // 2097152 bytes is exactly 2 × 1024 × 1024, the size named in the test. The refusal
            // leaves ProfilePhotoUrl null, so the profile is not changed.
            var reply = await _api.Upload("upload/Auth/v1/ProfileImageUpload", educator.Token, "file", "big.png", new byte[2097152]);

            Assert.Equal(ErrorMessages.File_Size_Limit_Exceeded, reply.Error);
            Assert.Null(_api.Db(db => db.UserProfile.Single(u => u.UserId == educator.Id).ProfilePhotoUrl));
        }

        [Fact]
        public async Task UnpaidCaptureIsRecordedAndAPaidOneActivatesThePatient()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator, pay: false);

            // A capture whose payment id was never marked paid returns false and stores the
            // transaction with CaptureStatus "failed", and the patient still cannot log in.
            var unpaid = await _api.Post("api/Auth/v1/Payment/Capture", new { userid = patient.Id.ToString(), razorPaymentId = "pay_unpaid" + patient.Id.ToString("N"), razorOrderId = patient.OrderId });
            Assert.False((bool)unpaid.Result);
            Assert.Equal("failed", _api.Db(db => db.TransactionDtls.Single(t => t.OrderId == patient.OrderId).CaptureStatus));
            Assert.Null(await _api.Login(patient.Email, patient.Password));

            // The same order can still be paid after the failed capture. The patient is then
            // activated for 30 days (compared to 3 decimal places), and the educator and the
            // doctor each get one registration notification, so exactly 2 rows match.
            Assert.True(await _api.Pay(patient, patient.OrderId));

            Assert.NotNull(await _api.Login(patient.Email, patient.Password));
            var subscription = _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == patient.SubsCode));
            Assert.Equal((int)SubscriptionStatus.Activated, subscription.State);
            Assert.Equal(30, (subscription.EndDate.Value - subscription.StartDate.Value).TotalDays, 3);
            string message = string.Format(NotificationMessages.Patient_Registration_Notification_Educator_Doctor, patient.Email, patient.SubsCode);
            Assert.Equal(2, _api.Db(db => db.NotificationDetails.Count(n => n.NotificationMessage == message && (n.NotifyUser == educator.Id || n.NotifyUser == ApiFixture.DoctorId))));
        }

        [Fact]
        public async Task GeneratedCodeIsValidUntilAPatientTakesIt()
        {
            var educator = await _api.NewEducator();

            // The educator here generates the code with its own id as creator, yet the stored row
            // records the seeded doctor as DoctorId and an amount of 1000.
            var generated = await _api.Post("api/Auth/v1/GenerateSubsCode", new { createdby = educator.Id.ToString(), educatorId = educator.Id.ToString() }, educator.Token);
            string code = (string)generated.Result;
            // ValidateSubscriptions is called without a token. It returns true for a free code and
            // false once a patient has registered on it, and an unknown code gives a not-found
            // error instead of false.
            var fresh = await _api.Post("api/Auth/v1/ValidateSubscriptions", new { subsCode = code });
            await _api.Post("api/Auth/v1/RegisterUser", ApiFixture.Profile(UserTypeEnum.Patients, RoleEnum.User, ApiFixture.NewEmail("patient"), code));
            var taken = await _api.Post("api/Auth/v1/ValidateSubscriptions", new { subsCode = code });
            var unknown = await _api.Post("api/Auth/v1/ValidateSubscriptions", new { subsCode = "MSC-none" });

            Assert.StartsWith(AppConstants.Subscription_Prefix, code);
            var subscription = _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == code));
            Assert.Equal(1000, subscription.SubsAmount);
            Assert.Equal(ApiFixture.DoctorId, subscription.DoctorId);
            Assert.True((bool)fresh.Result);
            Assert.False((bool)taken.Result);
            Assert.Equal(ErrorMessages.Record_Not_Found, unknown.Error);
        }

        [Fact]
        public async Task RenewalOrdersTheLatestSubscriptionAndItsPaymentRenewsIt()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);

            // Renewing returns a new order id and moves the state to ProcessingRenewed. Paying
            // that order through the same Capture endpoint sets Renewed and notifies the educator
            // with the renewal message.
            var renewal = await _api.Post("api/Auth/v1/RenewalSubsCode", new { subsCode = patient.SubsCode }, patient.Token);
            string orderId = (string)renewal.Result["orderId"];
            Assert.Equal((int)SubscriptionStatus.ProcessingRenewed, _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == patient.SubsCode).State));

            Assert.True(await _api.Pay(patient, orderId));

            Assert.Equal((int)SubscriptionStatus.Renewed, _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == patient.SubsCode).State));
            string message = string.Format(NotificationMessages.Patient_Renewal_Notification_Educator_Doctor, patient.Email, patient.SubsCode);
            Assert.True(_api.Db(db => db.NotificationDetails.Any(n => n.NotifyUser == educator.Id && n.NotificationMessage == message)));
        }

        [Fact]
        public async Task UpdateSubsCodeMovesTheEducatorAndRefusesEmptyOrUnknownUpdates()
        {
            var educator = await _api.NewEducator();
            var other = await _api.NewEducator();
            string code = await _api.NewSubsCode(educator);
            // The subscription id comes from the database, because GenerateSubsCode returns only
            // the code string.
            Guid subscriptionId = _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == code).SubscriptionId);
            string doctor = await _api.DoctorToken();

            var moved = await _api.Post("api/Auth/v1/UpdateSubsCode", new { SubscriptionId = subscriptionId, EducatorId = other.Id }, doctor);
            // Repeating the same move reports "Nothing to update", so a change equal to the stored
            // value counts as no change; an id with no row gives the not-found-to-update error
            // instead.
            var again = await _api.Post("api/Auth/v1/UpdateSubsCode", new { SubscriptionId = subscriptionId, EducatorId = other.Id }, doctor);
            var unknown = await _api.Post("api/Auth/v1/UpdateSubsCode", new { SubscriptionId = Guid.NewGuid(), State = 56 }, doctor);

            Assert.True((bool)moved.Result);
            Assert.Equal(other.Id, _api.Db(db => db.SubscriptionDtls.Single(s => s.SubsCode == code).EducatorId));
            Assert.Equal("Nothing to update", again.Error);
            Assert.Equal(ErrorMessages.Record_not_found_to_update, unknown.Error);
        }

        [Fact]
        public async Task AcceptingTheTermsClearsTheAgreementFlag()
        {
            var educator = await _api.NewEducator();
            var before = await _api.Post("api/Auth/v1/Login", new { userId = educator.Email, password = educator.Password });

            // The user is identified by the token alone, and the body is empty. The flag is read
            // from logins before and after the call, because the accept reply carries only true.
            var accepted = await _api.Post("api/Auth/v1/AcceptTermsCondition", new { }, educator.Token);

            var after = await _api.Post("api/Auth/v1/Login", new { userId = educator.Email, password = educator.Password });
            Assert.True((bool)before.Result["isTermsConditionNeedToAgree"]);
            Assert.True((bool)accepted.Result);
            Assert.False((bool)after.Result["isTermsConditionNeedToAgree"]);
        }

        [Fact]
        public async Task MenuIsTheRolesItemsAsATreeByRank()
        {
            // Role id 3 is requested with the doctor's token. Result lists the top-level items in
            // rank order, with each item's children under child_menu.
            var reply = await _api.Get("api/Auth/v1/GetMenu/3", await _api.DoctorToken());

            var top = reply.Result.ToList();
            Assert.Equal(new[] { "Dashboard", "Patients", "Subscriptions", "Diet Plan", "Chat", "Reports", "Profile" }, top.Select(m => (string)m["menu_name"]));
            var reports = top.Single(m => (string)m["menu_name"] == "Reports");
            Assert.Equal(new[] { "Case History Report", "Daily Log Report", "Lab Report" }, reports["child_menu"].Select(m => (string)m["menu_name"]));
        }

        [Fact]
        public async Task RoleFilterRefusesAMissingTokenAndARoleNotListed()
        {
            var patient = await _api.NewPatient(await _api.NewEducator());

            var noToken = await _api.Get("api/AppMData/v1/GetCodeTypes");
            var wrongRole = await _api.Post("api/Auth/v1/UpdateSubsCode", new { SubscriptionId = Guid.NewGuid() }, patient.Token);

            // Both refusals are 401, with the text under "message" rather than "errorMessage": no
            // token gives UnAuthenticated, and a patient's token on an endpoint not open to that
            // role gives Unauthorized_Acess.
            Assert.Equal(HttpStatusCode.Unauthorized, noToken.Status);
            Assert.Equal(ErrorMessages.UnAuthenticated, (string)noToken.Body["message"]);
            Assert.Equal(HttpStatusCode.Unauthorized, wrongRole.Status);
            Assert.Equal(ErrorMessages.Unauthorized_Acess, (string)wrongRole.Body["message"]);
        }

        [Fact]
        public async Task ExpiredCachedTokenIsAnsweredWithAFreshOneInCrt()
        {
            // WithWebHostBuilder makes a separate factory with a 1 second token lifetime. The
            // using disposes it at the end of the test and leaves the shared fixture's host
            // unchanged.
            using var shortLived = _api.WithWebHostBuilder(b => b.ConfigureAppConfiguration(c =>
                c.AddInMemoryCollection(new Dictionary<string, string> { ["Jwt:AccessTokenLifetimeSeconds"] = "1" })));
            var client = shortLived.CreateClient();
            var login = await client.PostAsync("api/Auth/v1/Login", new System.Net.Http.StringContent(
                "{\"userId\":\"doctor@fenrevel.local\",\"password\":\"Doctor@123\"}", System.Text.Encoding.UTF8, "application/json"));
            string token = login.Headers.GetValues(AppConstants.HeadrKeyAccessToken).Single();
            // Waits 2.1 seconds so the token is past its 1 second lifetime before it is sent.
            await Task.Delay(2100);

            client.DefaultRequestHeaders.Add(AppConstants.HeadrKeyAccessToken, token);
            var expired = await client.GetAsync("api/AppMData/v1/GetCodeTypes");

            // The expired token is still answered with OK, and a different token comes back in the
            // refresh-token header. Replacing the default header with that token lets the next
            // request through as well.
            Assert.Equal(HttpStatusCode.OK, expired.StatusCode);
            string refreshed = expired.Headers.GetValues(AppConstants.HeadrKeyRefreshToken).Single();
            Assert.NotEqual(token, refreshed);
            client.DefaultRequestHeaders.Remove(AppConstants.HeadrKeyAccessToken);
            client.DefaultRequestHeaders.Add(AppConstants.HeadrKeyAccessToken, refreshed);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("api/AppMData/v1/GetCodeTypes")).StatusCode);
        }
    }
}
