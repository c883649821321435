/*
 * Hosts the application in memory for the xunit integration tests and gives them helpers that
 * drive it over HTTP and SignalR. ApiCollection shares one ApiFixture across every test class in
 * the "api" collection, and the assembly attribute turns off parallel runs, so all tests share one
 * host, one database and one lazily made HttpClient. Send is the single path that every HTTP
 * helper goes through: it attaches the access token header and wraps the response in a Reply. The
 * user builders chain these calls (NewEducator, NewSubsCode as the doctor, NewPatient with Pay,
 * then NewVisitor), while Db, LastMailTo and S3Object read back what the program left in the
 * database, the mail outbox folder and the bucket.
 */
using Amazon;
using Amazon.S3;
using FenreVel.Common;
using FenreVel.DAL.DBContext;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Razorpay.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenreVel.Tests
{
    /// <summary>
    /// Binds the "api" collection name used by the test classes to one ApiFixture instance, created
    /// before the first test in the collection and disposed after the last.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    /// <summary>
    /// Snapshot of one HTTP response. Body is parsed only when the text starts with "{", so the
    /// accessors below give null for any other body, and Value throws an InvalidCastException if
    /// "value" exists but is not an array.
    /// </summary>
    public class Reply
    {
        public HttpStatusCode Status;
        public HttpResponseHeaders Headers;
        public JObject Body;
        public string Text;
        /// <summary>
        /// Envelope fields of the API's JSON reply: the payload under "result", the failure text
        /// under "errorMessage", and OData lists under "value".
        /// </summary>
        public JToken Result => Body?["result"];
        public string Error => (string)Body?["errorMessage"];
        public JArray Value => (JArray)Body?["value"];
    }

    /// <summary>
    /// Mutable record that the builder helpers fill step by step. Password starts as the value
    /// Profile registers with, NewVisitor overwrites it with the mailed one, and Token stays null
    /// for a patient who has not paid.
    /// </summary>
    public class User
    {
        public Guid Id;
        public string Email;
        public string Password = "Pass@1234";
        public string Token;
        public string SubsCode;
        public string OrderId;
    }

    /// <summary>
    /// The program as scripts/run.sh starts it (Program.CreateHostBuilder with the real Startup,
    /// PostgreSQL, the S3 server and the stand-ins), with the notification push every second.
    /// </summary>
    public class ApiFixture : WebApplicationFactory<Startup>
    {
        /// <summary>
        /// Parsed from the application's constant so tests can compare it directly with Guid
        /// columns such as NotifyUser and DoctorId.
        /// </summary>
        public static readonly Guid DoctorId = Guid.Parse(AppConstants.Doctor_User_GUID);
        private HttpClient _http;
        /// <summary>
        /// Caches the doctor's login so that only the first DoctorToken call reaches the Login
        /// endpoint.
        /// </summary>
        private string _doctorToken;

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // The in-memory entry sets the notification scheduler interval to 1 second, so pushes
            // arrive well within the 10 second wait in the notification hub test.
            builder.UseEnvironment("Production");
            builder.ConfigureAppConfiguration(c => c.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["System:Notification_Scheduler_Interval_in_Second"] = "1"
            }));
        }

        /// <summary>
        /// Created on first access and then reused. CreateClient routes requests to the in-memory
        /// test server, so no network port is opened.
        /// </summary>
        public HttpClient Http => _http ??= CreateClient();

        /// <summary>
        /// Adds the token under the app's access-token header only when one is given, then reads
        /// the whole body as text before any parsing.
        /// </summary>
        public async Task<Reply> Send(HttpMethod method, string url, string token = null, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            if (token != null)
            {
                request.Headers.Add(AppConstants.HeadrKeyAccessToken, token);
            }
            var response = await Http.SendAsync(request);
            var reply = new Reply { Status = response.StatusCode, Headers = response.Headers, Text = await response.Content.ReadAsStringAsync() };
            // Only text starting with "{" is parsed, so arrays, empty bodies and plain text leave
            // Body null; text that starts with "{" but is not valid JSON makes JObject.Parse
            // throw.
            reply.Body = reply.Text.StartsWith("{") ? JObject.Parse(reply.Text) : null;
            return reply;
        }

        /// <summary>
        /// Serializes the anonymous object with Newtonsoft defaults, so property names keep their
        /// C# casing (userId, PatientId) exactly as written by the callers.
        /// </summary>
        public Task<Reply> Post(string url, object body, string token = null)
        {
            return Send(HttpMethod.Post, url, token, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public Task<Reply> Get(string url, string token = null)
        {
            return Send(HttpMethod.Get, url, token);
        }

        /// <summary>
        /// Builds one multipart form with the file bytes under the given field and file name, plus
        /// one string part per extra field; a null dictionary adds no extra parts.
        /// </summary>
        public Task<Reply> Upload(string url, string token, string field, string fileName, byte[] data, Dictionary<string, string> fields = null)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(data), field, fileName } };
            foreach (var pair in fields ?? new Dictionary<string, string>())
            {
                form.Add(new StringContent(pair.Value), pair.Key);
            }
            return Send(HttpMethod.Post, url, token, form);
        }

        /// <summary>
        /// Returns the token that the login endpoint puts in the response header, or null when that
        /// header is absent. The tests treat null as the sign that a login was refused, as for an
        /// unpaid patient.
        /// </summary>
        public async Task<string> Login(string email, string password)
        {
            var reply = await Post("api/Auth/v1/Login", new { userId = email, password });
            return reply.Headers.TryGetValues(AppConstants.HeadrKeyAccessToken, out var values) ? values.First() : null;
        }

        /// <summary>
        /// A failed login stores null, and ??= tries again on the next call, so only a successful
        /// token is kept.
        /// </summary>
        public async Task<string> DoctorToken()
        {
            return _doctorToken ??= await Login("doctor@fenrevel.local", "Doctor@123");
        }

        /// <summary>
        /// Builds a unique address from the first 10 hex digits of a new Guid after the given kind.
        /// Repeated registrations in the shared database therefore never hit the duplicate-email
        /// check.
        /// </summary>
        public static string NewEmail(string kind)
        {
            return kind + "." + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.local";
        }

        /// <summary>
        /// Anonymous registration body with enum values sent as ints and the detail lists as the
        /// JSON text "[]". LastName is the enum name, which is why the chat test expects display
        /// names ending in Educator or Patients. A patient registered with a null subsCode fails
        /// validation.
        /// </summary>
        public static object Profile(UserTypeEnum userType, RoleEnum role, string email, string subsCode = null)
        {
            return new
            {
                UserType = (int)userType,
                RoleId = (int)role,
                Password = "Pass@1234",
                Salutation = (int)SalutationEnum.MR,
                FirstName = "Test",
                MiddleName = "Q",
                LastName = userType.ToString(),
                Street = "2 Main Street",
                City = "Pune",
                State = "Maharashtra",
                Country = "India",
                PinCode = 411001,
                Email = email,
                PhoneNo = "98765432",
                DOB = "1990-05-17",
                Gender = (int)GenderEnum.Male,
                QualifDetails = "[]",
                CertDetails = "[]",
                WorkExpDetails = "[]",
                SubsCode = subsCode,
                RegisterReason = "Diabetes care"
            };
        }

        /// <summary>
        /// Registers an educator with the Assistant role and logs in straight away; unlike a
        /// patient, an educator can log in without paying.
        /// </summary>
        public async Task<User> NewEducator()
        {
            var user = new User { Email = NewEmail("educator") };
            var reply = await Post("api/Auth/v1/RegisterUser", Profile(UserTypeEnum.Educator, RoleEnum.Assistant, user.Email));
            user.Id = (Guid)reply.Result["userID"];
            user.Token = await Login(user.Email, user.Password);
            return user;
        }

        public async Task<string> NewSubsCode(User educator)
        {
            // The seeded doctor, using the doctor's token, generates a code assigned to this
            // educator; Result holds the bare code string.
            var reply = await Post("api/Auth/v1/GenerateSubsCode", new { createdby = DoctorId.ToString(), educatorId = educator.Id.ToString() }, await DoctorToken());
            return (string)reply.Result;
        }

        /// <summary>
        /// Registers a patient on a new code of the educator; paid, the patient is logged in.
        /// </summary>
        public async Task<User> NewPatient(User educator, bool pay = true)
        {
            // Each patient consumes a fresh code, because a code already taken by a patient is
            // refused.
            var user = new User { Email = NewEmail("patient"), SubsCode = await NewSubsCode(educator) };
            var reply = await Post("api/Auth/v1/RegisterUser", Profile(UserTypeEnum.Patients, RoleEnum.User, user.Email, user.SubsCode));
            user.Id = (Guid)reply.Result["userID"];
            // Registration returns a payment order. Until that order is captured, the account
            // cannot log in, so Token is left null when pay is false.
            user.OrderId = (string)reply.Result["orderDetail"]["orderId"];
            if (pay)
            {
                // Asserting inside the helper makes a failed capture stop the calling test at this
                // point instead of at a later null-token failure.
                Assert.True(await Pay(user, user.OrderId));
                user.Token = await Login(user.Email, user.Password);
            }
            return user;
        }

        /// <summary>
        /// The customer pays the order at the gateway stand-in and the program captures it.
        /// </summary>
        public async Task<bool> Pay(User patient, string orderId)
        {
            // Each call gets a unique payment id: "pay_" followed by 14 hex digits of a new Guid.
            string paymentId = "pay_" + Guid.NewGuid().ToString("N").Substring(0, 14);
            // The order is marked as paid under this id through RazorpayClient before the capture
            // is posted. The Capture endpoint's Result is then returned as the bool.
            RazorpayClient.MarkPaid(paymentId, orderId);
            var reply = await Post("api/Auth/v1/Payment/Capture", new { userid = patient.Id.ToString(), razorPaymentId = paymentId, razorOrderId = orderId });
            return (bool)reply.Result;
        }

        public async Task<User> NewVisitor(User patient)
        {
            var user = new User { Email = NewEmail("visitor") };
            // Registered by the patient, using the patient's token. The phone number is sent with
            // surrounding spaces, and the tests still expect the visitor to log in afterwards.
            var reply = await Post("api/Auth/v1/RegisterVisitor", new { PatientId = patient.Id, Salutation = (int)SalutationEnum.MRS, FirstName = "Vera", LastName = "Visitor", Email = user.Email, PhoneNo = " 91234567 " }, patient.Token);
            user.Id = (Guid)reply.Result;
            // The caller does not choose the visitor's password. It is read from the last mail
            // sent to the visitor's address, so the login below depends on that mail having been
            // written.
            user.Password = MailedPassword(user.Email);
            user.Token = await Login(user.Email, user.Password);
            return user;
        }

        /// <summary>
        /// Case-history body for a patient, with dates as day-month-year text (unlike the
        /// year-first DOB in Profile) and history and addiction choices as enum ints.
        /// </summary>
        public static object CaseHistory(User patient)
        {
            return new
            {
                PatientId = patient.Id,
                DOB = "17-05-1990",
                Gender = (int)GenderEnum.Male,
                FamilyHistoryIds = new[] { (int)FamilyHistoryCTEnum.Diabetes },
                AddictionIds = new[] { (int)AddictionCTEnum.Smoking },
                MedicalHistory = new[] { new { DiseaseType = (int)MedicalHistoryCTEnum.Diabetes, FromDate = "01-01-2015", ToDate = "01-01-2025" } },
                Medications = new[] { new { MedicationName = "Metformin", Doses = "500mg", StartDate = "02-01-2015" } },
                SurgeryDetails = new[] { new { SurgeryName = "Appendix", SurgeryDate = "03-03-2010" } },
                HeightInMeter = 1.75,
                WeightInKgs = 80,
                DepressionLog = "{\"score\":2}"
            };
        }

        /// <summary>
        /// Posts one daily-log entry on the patient's own token; logDate defaults to a fixed day in
        /// the same day-month-year form.
        /// </summary>
        public async Task<Reply> DailyLog(User patient, int logType, string details, string logDate = "10-12-2026")
        {
            return await Post("api/Patient/v1/DailyLog", new { PatientId = patient.Id, LogDate = logDate, LogTime = "08:30", LogType = logType, Details = details }, patient.Token);
        }

        /// <summary>
        /// Runs a query against the application's own DbContext from a fresh DI scope. The context
        /// is disposed with the scope when this returns, so the query must produce its result
        /// (Single, Any, Count) rather than return an IQueryable.
        /// </summary>
        public T Db<T>(Func<EvmebexDbContext, T> query)
        {
            using var scope = Services.CreateScope();
            return query(scope.ServiceProvider.GetRequiredService<EvmebexDbContext>());
        }

        /// <summary>
        /// The text of the last mail the SendGrid stand-in kept for that address.
        /// </summary>
        public static string LastMailTo(string email)
        {
            // Reads every .json file in the folder named by MAIL_OUTBOX in file-name order and
            // keeps those whose first recipient matches. It returns the value of the last content
            // part of the last match, or null if there is none. This relies on file names sorting
            // in send order, and Directory.GetFiles throws if the variable is unset.
            return Directory.GetFiles(Environment.GetEnvironmentVariable("MAIL_OUTBOX"), "*.json").OrderBy(f => f)
                .Select(f => JObject.Parse(File.ReadAllText(f)))
                .Where(m => (string)m["personalizations"][0]["to"][0]["email"] == email)
                .Select(m => (string)m["content"].Last["value"]).LastOrDefault();
        }

        public static string MailedPassword(string email)
        {
            // Takes the word that follows "password is" in that mail. With no mail, the empty
            // fallback fails the match, and the result is an empty string rather than null.
            return Regex.Match(LastMailTo(email) ?? "", @"password is (\w+)").Groups[1].Value;
        }

        public async Task<byte[]> S3Object(string bucketSetting, string key)
        {
            var config = Services.GetRequiredService<IConfiguration>();
            // Uses a separate S3 client built from the app's own AWS settings in a fixed region.
            // bucketSetting is a configuration key whose value is the bucket name, for example
            // "AWS:ProfileBucket".
            using var s3 = new AmazonS3Client(config["AWS:AccessKey"], config["AWS:SecretKey"], RegionEndpoint.APSouth1);
            using var response = await s3.GetObjectAsync(config[bucketSetting], key);
            using var data = new MemoryStream();
            await response.ResponseStream.CopyToAsync(data);
            return data.ToArray();
        }

        public async Task<HubConnection> Hub(string path, string token)
        {
            // Long polling over the test server's handler keeps every hub request inside the
            // in-memory server. The token goes in the same header as HTTP calls, and the
            // connection is started before it is returned, so callers can invoke methods at once.
            var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(Server.BaseAddress, path), HttpTransportType.LongPolling, o =>
                {
                    o.HttpMessageHandlerFactory = _ => Server.CreateHandler();
                    o.Headers.Add(AppConstants.HeadrKeyAccessToken, token);
                })
                .Build();
            await connection.StartAsync();
            return connection;
        }

        public static async Task Eventually(Func<bool> done, int seconds = 10)
        {
            // Polls every 100 ms, up to seconds × 10 times (100 polls for the default 10 seconds),
            // and stops early once done is true. The final assert makes a timeout fail the test.
            for (int i = 0; i < seconds * 10 && !done(); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(done());
        }
    }
}
