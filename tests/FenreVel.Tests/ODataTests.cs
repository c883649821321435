/*
 * Calls the odataAPI/v1 functions with tokens for freshly made educators, patients and visitors,
 * and for the seeded doctor. It checks what each caller may see and how the rows are shaped. All
 * tests share one database, so rows are picked out by the test's own ids through Row. Single or
 * exact counts are used only for results scoped to a brand-new caller. A second, unmapped educator
 * plays the caller with no link to the patient; for these list functions, refusal shows up as an
 * empty result rather than an error.
 */
using FenreVel.Common;
using FenreVel.DAL.Entites;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace FenreVel.Tests
{
    [Collection("api")]
    public class ODataTests
    {
        private readonly ApiFixture _api;

        public ODataTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Puts the OData route in front of the function call, including any arguments in
        /// parentheses.
        /// </summary>
        private Task<Reply> OData(string function, string token)
        {
            return _api.Get("odataAPI/v1/" + function, token);
        }

        /// <summary>
        /// Finds the one row whose property, read as a string, equals value.ToString(), so Guids
        /// and subscription codes compare as text. It returns null when no row matches, which the
        /// tests use to show a row is hidden, and it throws if more than one row matches.
        /// </summary>
        private static JToken Row(Reply reply, string property, object value)
        {
            return reply.Value.SingleOrDefault(r => (string)r[property] == value.ToString());
        }

        [Fact]
        public async Task DailyLogAndLabReportAreListedForThePatient()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            // Dinner is logged first but has the later date. The expected order below therefore
            // shows the listing is sorted by log date, not by insert order: lunch on 10-12 comes
            // before dinner on 12-12.
            await _api.DailyLog(patient, (int)DailyLogType.Food, "dinner", "12-12-2026");
            await _api.DailyLog(patient, (int)DailyLogType.Food, "lunch", "10-12-2026");
            await _api.Post("api/Patient/v1/LabReport", new { PatientId = patient.Id, TestName = "Lipids", TestDate = "02-12-2026", Value = "190", LabTestStatusIndicator = 59 }, educator.Token);

            var logs = await OData($"GetDailyLog(patientId={patient.Id})", educator.Token);
            var labs = await OData($"GetLabReport(patientId={patient.Id})", educator.Token);
            var stranger = await _api.NewEducator();

            Assert.Equal(new[] { "lunch", "dinner" }, logs.Value.Select(l => (string)l["Details"]));
            Assert.Equal("Lipids", (string)labs.Value.Single()["TestName"]);
            Assert.Equal(2, (await OData($"GetDailyLog(patientId={patient.Id})", patient.Token)).Value.Count);
            // The patient may read their own log, while an unmapped educator gets an empty list
            // for both the log and the lab report.
            Assert.Empty((await OData($"GetDailyLog(patientId={patient.Id})", stranger.Token)).Value);
            Assert.Empty((await OData($"GetLabReport(patientId={patient.Id})", stranger.Token)).Value);
        }

        [Fact]
        public async Task SubscriptionsAreTheCallersOwnWithRenewalDueInsideTheReminderWindow()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            var due = await _api.NewPatient(educator);
            var otherPatient = await _api.NewPatient(await _api.NewEducator());
            _api.Db(db =>
            {
                var subscription = db.SubscriptionDtls.Single(s => s.SubsCode == due.SubsCode);
                // An end date three days ahead falls inside the reminder window, while a new
                // subscription's end date does not, so only the due patient reports RenewalActive
                // as true.
                subscription.EndDate = DateTime.UtcNow.AddDays(3);
                return db.SaveChanges();
            });

            var reply = await OData("GetSubscriptions", educator.Token);

            var row = Row(reply, "SubsCode", patient.SubsCode);
            Assert.Equal("Test Q Patients", (string)row["PatientName"]);
            Assert.StartsWith("Test Q Educator - EDU", (string)row["EducatorDisplayName"]);
            Assert.False((bool)row["RenewalActive"]);
            Assert.True((bool)Row(reply, "SubsCode", due.SubsCode)["RenewalActive"]);
            // A patient who belongs to another educator is absent from this educator's listing.
            Assert.Null(Row(reply, "SubsCode", otherPatient.SubsCode));
            // A patient's own call returns only their own subscription.
            Assert.Single((await OData("GetSubscriptions", patient.Token)).Value);
        }

        [Fact]
        public async Task PatientEducatorAndVisitorListsCarryTheirMappings()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            var visitor = await _api.NewVisitor(patient);
            await _api.Post("api/Patient/v1/MedicalLog", ApiFixture.CaseHistory(patient), patient.Token);
            string doctor = await _api.DoctorToken();

            var patients = await OData("PatientList", educator.Token);
            var doctorsPatients = await OData("PatientList", doctor);
            var educators = await OData("GetEducatorList", doctor);
            var visitors = await OData("GetVisitorsList", doctor);

            var listed = patients.Value.Single();
            Assert.Equal(patient.Email, (string)listed["PatientEmail"]);
            // diseaseType holds JSON array text listing the disease type recorded by the case
            // history.
            Assert.Equal("[24]", (string)listed["diseaseType"]);
            Assert.Equal(educator.Email, (string)listed["EducatorEmail"]);
            Assert.NotNull(Row(doctorsPatients, "PatientId", patient.Id));
            // The new educator has exactly one mapped patient.
            Assert.Equal(1, (int)Row(educators, "UserId", educator.Id)["NumberOfPatientsMapped"]);
            var visitorRow = Row(visitors, "VisitorId", visitor.Id);
            Assert.Equal("MR Test Q Patients", (string)visitorRow["PatientName"]);
            Assert.Equal("MRS Vera Visitor", (string)visitorRow["VisitorName"]);
        }

        [Fact]
        public async Task SubscriptionReportKeepsUnusedCodesAndFormatsThePartiesOfUsedOnes()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            // This subscription code is issued but never used by a patient. The report still lists
            // it, with empty patient fields.
            string unused = await _api.NewSubsCode(educator);

            var reply = await OData("GetSubscriptionReport", await _api.DoctorToken());

            var row = Row(reply, "SubsCode", patient.SubsCode);
            Assert.StartsWith("USR", (string)row["PatientPublicId"]);
            Assert.Equal("Male", (string)row["PatientGender"]);
            Assert.Equal("17-05-1990", (string)row["PatientDOB"]);
            Assert.Equal("DOC0001", (string)row["DoctorPublicId"]);
            Assert.Equal("2 Main Street, Pune, Maharashtra, 411001, India", (string)row["PatientAddress"]);
            // The start date is today's UTC date, formatted as dd-MM-yyyy.
            Assert.Equal(DateTime.UtcNow.ToString("dd-MM-yyyy"), (string)row["SubsStartDate"]);
            Assert.Equal("", (string)Row(reply, "SubsCode", unused)["PatientPublicId"]);
        }

        [Fact]
        public async Task CaseHistoryDailyLogAndLabReportsGatherEachPatientsRecords()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            await _api.NewSubsCode(educator);
            await _api.Post("api/Patient/v1/MedicalLog", ApiFixture.CaseHistory(patient), patient.Token);
            await _api.DailyLog(patient, (int)DailyLogType.BloodPressure, "80/150");
            await _api.Post("api/Patient/v1/LabReport", new { PatientId = patient.Id, TestName = "HbA1c", TestDate = "01-12-2026", Value = "6.9", LabTestStatusIndicator = 61 }, educator.Token);
            string doctor = await _api.DoctorToken();

            var caseHistory = Row(await OData("GetCaseHistoryReport", doctor), "SubsCode", patient.SubsCode);
            var dailyLog = Row(await OData("GetPatientDailyLogReport", doctor), "SubsCode", patient.SubsCode);
            var labReport = Row(await OData("GetPatientLabReport", doctor), "SubsCode", patient.SubsCode);

            Assert.Equal(patient.Email, (string)caseHistory["PatientEmailId"]);
            Assert.Equal(24, (int)caseHistory["MedicalHistory"].Single()["DiseaseType"]);
            // Each report row nests the patient's records. The daily-log entry keeps the
            // criticality set when it was logged, so 80/150 comes back as Danger, matching the
            // grading checked in the patient tests.
            var log = dailyLog["dailyLog"].Single();
            Assert.Equal("BloodPressure", (string)log["Log Type"]);
            Assert.Equal("Danger", (string)log["Criticality Status"]);
            Assert.Equal("Severe", (string)labReport["LabReport"].Single()["Lab Test Status"]);
        }

        [Fact]
        public async Task EducatorWiseCountsOnlyCodesWithAPatientAndDiseaseCountsFollowTheCaller()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            // The unused code checks that EducatorWisePatient counts only codes that have a
            // patient: the educator holds two codes but gets a count of 1.
            await _api.NewSubsCode(educator);
            await _api.Post("api/Patient/v1/MedicalLog", ApiFixture.CaseHistory(patient), patient.Token);

            var perEducator = await OData("EducatorWisePatient", await _api.DoctorToken());
            // With the educator's token, the disease counts cover only that educator's patients,
            // so Single holds.
            var diseases = await OData("DiseaseTypeWisePatientCount", educator.Token);

            Assert.Equal(1, (int)Row(perEducator, "EducatorId", educator.Id)["PatientCount"]);
            var disease = diseases.Value.Single();
            Assert.Equal("Diabetes", (string)disease["DiseaseTypeVal"]);
            Assert.Equal(1, (int)disease["PatientCount"]);
        }

        [Fact]
        public async Task DashboardCountsTheCallersPatientsVisitorsAndForDoctorsEducators()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            await _api.NewPatient(educator);
            await _api.NewVisitor(patient);

            var forEducator = (await OData("GetDashboardReport", educator.Token)).Value.Single();
            var forDoctor = (await OData("GetDashboardReport", await _api.DoctorToken())).Value.Single();

            // This fresh educator has two patients and one visitor, and an educator caller is
            // given an educator count of zero.
            Assert.Equal(2, (int)forEducator["PatientCount"]);
            Assert.Equal(1, (int)forEducator["VisitorCount"]);
            Assert.Equal(0, (int)forEducator["EducatorCount"]);
            // The doctor's count is compared with the live table count because other tests keep
            // adding educators.
            int educators = _api.Db(db => db.UserProfile.Count(u => u.UserType == (int)UserTypeEnum.Educator));
            Assert.Equal(educators, (int)forDoctor["EducatorCount"]);
        }

        [Fact]
        public async Task CriticalityTrendFillsTheDaysBetweenEntriesForThoseWithAccess()
        {
            var educator = await _api.NewEducator();
            var patient = await _api.NewPatient(educator);
            var stranger = await _api.NewEducator();
            DateTime today = DateTime.UtcNow.Date;
            _api.Db(db =>
            {
                // Two entries are added, five days and two days back, and the query window runs
                // from day -6 to day -1.
                db.PatientCriticalityLog.Add(new PatientCriticalityLog { UserId = patient.Id, CriticalityStatus = 46, CreatedAt = today.AddDays(-5).AddHours(9) });
                db.PatientCriticalityLog.Add(new PatientCriticalityLog { UserId = patient.Id, CriticalityStatus = 47, CreatedAt = today.AddDays(-2).AddHours(7) });
                return db.SaveChanges();
            });
            string query = $"GetPatientCriticalityTrend(PatientId={patient.Id},FromDate='{today.AddDays(-6):dd-MM-yyyy}',ToDate='{today.AddDays(-1):dd-MM-yyyy}')";

            var trend = await OData(query, educator.Token);
            var own = await OData(query, patient.Token);
            var refused = await OData(query, stranger.Token);

            // The trend starts on the day of the first entry and repeats its status for days -5,
            // -4 and -3, then switches on day -2. Day -6, before any entry, and day -1, after the
            // last one, get no row, which gives four rows.
            Assert.Equal(new[] { "Normal", "Normal", "Normal", "Moderate" }, trend.Value.Select(t => (string)t["CriticalityStatusStr"]));
            Assert.Equal(Enumerable.Range(0, 4).Select(d => today.AddDays(d - 5)), trend.Value.Select(t => ((DateTime)t["CreatedAt"]).Date));
            // The patient can read their own trend, and a stranger educator gets an empty result.
            Assert.Equal(4, own.Value.Count);
            Assert.Empty(refused.Value);
            // Date arguments that don't parse as dd-MM-yyyy make the call fail outright.
            await Assert.ThrowsAnyAsync<Exception>(() => OData($"GetPatientCriticalityTrend(PatientId={patient.Id},FromDate='1 March',ToDate='')", educator.Token));
        }
    }
}
