/*
 * Reads user profiles and builds visitor and report queries over the profile, visitor–patient map
 * and subscription tables, using the context held by the generic base repository. The visitor
 * listing returns an unexecuted query, so it runs against the database each time it is enumerated.
 * The report methods materialize their results before returning. Enum codes are compared with
 * stored integers through GetHashCode.
 */
using FenreVel.Common;
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.DAL.Projections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.DAL.Repositories.Repositories
{
    public class UserProfileRepository : Repository<UserProfile, EvmebexDbContext>, IUserProfileRepository
    {
        public UserProfileRepository(EvmebexDbContext context) : base(context)
        { }

        #region general repository methods
        /// <summary>
        /// Loads every profile and returns the highest UserPublicId, or 0 when there are none; ids
        /// 3, 12 and 7 give 12.
        /// </summary>
        public async Task<long> GetMaxUserPublicId()
        {
            long retVal = 0;
            var profiles = await GetAllAsync();
            if (profiles != null && profiles.Count > 0)
                retVal = profiles.OrderByDescending(u => u.UserPublicId).First().UserPublicId;
            return retVal;
        }
        #endregion

        #region visitor specific methods
        /// <summary>
        /// The inner joins keep only visitors that have a mapping to an existing profile, and a
        /// visitor mapped to two patients appears twice, once for each patient. Phone numbers are
        /// trimmed inside the query.
        /// </summary>
        public IEnumerable<VisitorModelProjection> GetVisitors()
        {
            var visitorProfiles = evmebexDbContext.UserProfile.Where(p => p.UserType == UserTypeEnum.Visitor.GetHashCode())
                .Select(p => new { p.UserId, p.Salutation, p.FirstName, p.MiddleName, p.LastName, PhoneNo = p.PhoneNo.Trim(), p.Email, p.IsActive });

            var visitorPatientMaps = evmebexDbContext.VistorPatientMap.Select(q => new { q.PatientId, q.VisitorId });

            var mappedVisitors = visitorProfiles.Join(visitorPatientMaps, v => v.UserId, vp => vp.VisitorId, (v, vp) => new
            {
                v.UserId,
                vp.PatientId,
                v.Salutation,
                v.FirstName,
                v.MiddleName,
                v.LastName,
                v.PhoneNo,
                v.Email,
                v.IsActive
            });

            var visitorsWithPatients = mappedVisitors.Join(evmebexDbContext.UserProfile,
                x => x.PatientId,
                y => y.UserId,
                (x, y) => new VisitorModelProjection
                {
                    VisitorId = x.UserId,
                    PatientId = x.PatientId,

                    Salutation = x.Salutation,
                    FirstName = x.FirstName,
                    MiddleName = x.MiddleName,
                    LastName = x.LastName,

                    PatientSalutation = y.Salutation,
                    PatientFirstName = y.FirstName,
                    PatientMiddleName = y.MiddleName,
                    PatientLastName = y.LastName,

                    PhoneNo = x.PhoneNo,
                    Email = x.Email,
                    IsActive = x.IsActive
                });

            return visitorsWithPatients;
        }

        #endregion

        #region report methods
        /// <summary>
        /// Counts latest subscriptions that have a patient, grouped by educator id. Subscriptions
        /// without an educator form one group whose UserId is null, and the count is of
        /// subscription rows, not distinct patients.
        /// </summary>
        public IEnumerable<EducatorMappedPatientsCountProjection> GetMappedPatientCountForEducators()
        {
            return evmebexDbContext.SubscriptionDtls.Where(s => s.IsLatest == true && s.PatientId != null)
                .GroupBy(s => s.EducatorId)
                .Select(g => new EducatorMappedPatientsCountProjection { UserId = g.Key, Count = g.Count() })
                .ToList();
        }

        /// <summary>
        /// Keeps latest subscriptions that have a patient and are Activated or Renewed, then
        /// narrows them by role. A doctor matches on the id GetImpersonatedDoctorId returns for
        /// uid, an educator on EducatorId, and any other type on PatientId. The result is a
        /// one-element list with the distinct patient count, the number of visitor–patient map rows
        /// for those patients, and EducatorCount left at 0.
        /// </summary>
        public IEnumerable<DashboardReportProjection> GetDashboardReport(int utype, Guid uid)
        {
            var subscriptions = evmebexDbContext.SubscriptionDtls.Where(s => s.IsLatest == true && s.PatientId != null
                && (s.State == SubscriptionStatus.Activated.GetHashCode() || s.State == SubscriptionStatus.Renewed.GetHashCode()));
            if (utype == UserTypeEnum.Doctor.GetHashCode())
            {
                Guid doctorId = EvmebexCommonUtility.GetImpersonatedDoctorId(uid);
                subscriptions = subscriptions.Where(s => s.DoctorId == doctorId);
            }
            else if (utype == UserTypeEnum.Educator.GetHashCode())
            {
                subscriptions = subscriptions.Where(s => s.EducatorId == uid);
            }
            else
            {
                subscriptions = subscriptions.Where(s => s.PatientId == uid);
            }
            // The id list is materialized first so the visitor count can use it in a Contains
            // filter.
            var patientIds = subscriptions.Select(s => s.PatientId.Value).Distinct().ToList();
            var visitorCount = evmebexDbContext.VistorPatientMap.Count(v => patientIds.Contains(v.PatientId));
            return new List<DashboardReportProjection> { new DashboardReportProjection { PatientCount = patientIds.Count, VisitorCount = visitorCount } };
        }
        #endregion
    }
}
