/*
 * Builds subscription reports in two steps. First the matching SubscriptionDtls rows are loaded;
 * then every doctor, educator and patient they name is fetched in one UserProfile query and looked
 * up in memory. Both report methods share GetParties, Find, Name and Address. A party whose id is
 * null or has no profile yields null fields, so a subscription is never dropped for a missing
 * user.
 */
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.DAL.Projections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace FenreVel.DAL.Repositories
{
    public class SubscriptionDtlsRepository : Repository<SubscriptionDtls, EvmebexDbContext>, ISubscriptionDtlsRepository
    {
        public SubscriptionDtlsRepository(EvmebexDbContext context) : base(context)
        {
        }

        public IEnumerable<SubscriptionReportProjection> getSubscriptionsReport(bool includeWithoutPatient)
        {
            // ToList runs the filter in the database. The mapping below calls private methods, so
            // it needs in-memory objects.
            var subscriptions = evmebexDbContext.SubscriptionDtls.Where(s => includeWithoutPatient || s.PatientId != null).ToList();
            // Loading all parties at once avoids one query per subscription.
            var users = GetParties(subscriptions);

            return subscriptions.Select(s =>
            {
                var doctor = Find(users, s.DoctorId);
                var educator = Find(users, s.EducatorId);
                // Find returns null when there is no patient. The ?. and ?? operators below then
                // yield null text and a criticality of 0.
                var patient = Find(users, s.PatientId);
                return new SubscriptionReportProjection
                {
                    SubscriptionId = s.SubscriptionId,
                    SubsCode = s.SubsCode,
                    PatientId = s.PatientId,
                    PatientPublicId = patient?.UserPublicId.ToString(),
                    PatientName = Name(patient),
                    PatientDOB = patient?.DOB.ToString("dd-MM-yyyy"),
                    PatientGender = patient?.Gender.ToString(),
                    PatientAddress = Address(patient),
                    PatientEmail = patient?.Email,
                    PatientPhoneNo = patient?.PhoneNo,
                    DoctorId = s.DoctorId,
                    DoctorPublicId = doctor?.UserPublicId.ToString(),
                    DoctorName = Name(doctor),
                    DoctorDOB = doctor?.DOB.ToString("dd-MM-yyyy"),
                    DoctorGender = doctor?.Gender.ToString(),
                    DoctorAddress = Address(doctor),
                    DoctorEmail = doctor?.Email,
                    DoctorPhoneNo = doctor?.PhoneNo,
                    EducatorId = s.EducatorId,
                    EducatorPublicId = educator?.UserPublicId.ToString(),
                    EducatorName = Name(educator),
                    EducatorDOB = educator?.DOB.ToString("dd-MM-yyyy"),
                    EducatorGender = educator?.Gender.ToString(),
                    EducatorAddress = Address(educator),
                    EducatorEmail = educator?.Email,
                    EducatorPhoneNo = educator?.PhoneNo,
                    SubsStartDate = s.StartDate,
                    SubsEndDate = s.EndDate,
                    State = s.State,
                    CriticalityStatusInitial = patient?.CriticalityStatusInitial ?? 0,
                    CriticalityStatusFinal = patient?.CriticalityStatusFinal ?? 0
                };
            }).ToList();
        }

        public IEnumerable<SubscriptionDtlsProjection> GetSubscriptionDtls(Expression<Func<SubscriptionDtls, bool>> condition)
        {
            // The caller's condition is translated and applied in the database before mapping.
            var subscriptions = evmebexDbContext.SubscriptionDtls.Where(condition).ToList();
            var users = GetParties(subscriptions);

            return subscriptions.Select(s =>
            {
                var doctor = Find(users, s.DoctorId);
                var educator = Find(users, s.EducatorId);
                var patient = Find(users, s.PatientId);
                return new SubscriptionDtlsProjection
                {
                    SubscriptionId = s.SubscriptionId,
                    SubsCode = s.SubsCode,
                    DoctorId = s.DoctorId,
                    EducatorId = s.EducatorId,
                    PatientId = s.PatientId,
                    DoctorName = Name(doctor),
                    EducatorName = Name(educator),
                    PatientName = Name(patient),
                    DoctorPublicId = doctor?.UserPublicId.ToString(),
                    EducatorPublicId = educator?.UserPublicId.ToString(),
                    PatientPublicId = patient?.UserPublicId.ToString(),
                    StartDate = s.StartDate,
                    EndDate = s.EndDate,
                    State = s.State,
                    SubsAmount = s.SubsAmount,
                    SubsDays = s.SubsDays
                };
            }).ToList();
        }

        private Dictionary<Guid, UserProfile> GetParties(List<SubscriptionDtls> subscriptions)
        {
            // Each subscription gives up to three ids. Nulls are dropped and Distinct keeps each
            // user once. Example: two subscriptions share doctor D, have educators E1 and E2, and
            // only one has patient P; the list is D, E1, E2, P.
            var userIds = subscriptions.SelectMany(s => new[] { s.DoctorId, s.EducatorId, s.PatientId })
                .Where(id => id.HasValue).Select(id => id.Value).Distinct().ToList();
            // Contains becomes an IN list in SQL. Profiles are keyed by UserId for the Find
            // lookups, and an empty id list gives an empty dictionary.
            return evmebexDbContext.UserProfile.Where(u => userIds.Contains(u.UserId)).ToDictionary(u => u.UserId);
        }

        private static UserProfile Find(Dictionary<Guid, UserProfile> users, Guid? userId)
        {
            // TryGetValue runs only when an id is present. An id with no profile also gives null.
            return userId.HasValue && users.TryGetValue(userId.Value, out var user) ? user : null;
        }

        private static string Name(UserProfile user)
        {
            // Blank parts are skipped, so no double spaces appear. Example: first "X", middle null
            // and last "Y" give "X Y". If every part is blank the result is an empty string, not
            // null.
            return user == null ? null : string.Join(" ", new[] { user.FirstName, user.MiddleName, user.LastName }.Where(p => !string.IsNullOrWhiteSpace(p)));
        }

        private static string Address(UserProfile user)
        {
            // Same rule, joined with ", ". PinCode is turned to text first so it is filtered like
            // the other parts. Example: Street "1 Road", City "Town", State blank, PinCode 100 and
            // Country "Land" give "1 Road, Town, 100, Land".
            return user == null ? null : string.Join(", ", new[] { user.Street, user.City, user.State, user.PinCode.ToString(), user.Country }.Where(p => !string.IsNullOrWhiteSpace(p)));
        }
    }
}
