/*
 * Counts, per disease type, the distinct patients who hold a current Activated or Renewed
 * subscription with the calling doctor or educator. The caller's user type decides which
 * subscription column is matched. Medical history rows are left-joined to those subscriptions by
 * patient id, grouped by disease type, and groups with a zero count are dropped. The result is a
 * deferred query that runs only when the caller enumerates it.
 */
using FenreVel.Common;
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.Model.Report;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenreVel.DAL.Repositories
{
    /// <summary>
    /// Repository for medical history entities
    /// </summary>
    public class MedicalHistoryRepository : Repository<MedicalHistory, EvmebexDbContext>, IMedicalHistoryRepository
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">Database context</param>
        public MedicalHistoryRepository(EvmebexDbContext context) : base(context) { }

        /// <summary>
        /// Function to get DiseaseType wise patient count based on the user type of the caller
        /// </summary>
        /// <param name="utype">User type</param>
        /// <param name="uid">User id</param>
        /// <returns>Patient count per disease type, or null for other user types</returns>
        public IEnumerable<DiseaseTypeWisePatientCount> DiseaseTypeWisePatientCount(int utype, Guid uid)
        {
            // Doctor callers filter subscriptions on DoctorId. The user type is compared with the
            // GetHashCode value of the enum member.
            if (utype == UserTypeEnum.Doctor.GetHashCode())
            {

                // The caller's id is not used directly: the DoctorId filter uses whichever doctor
                // id the impersonation helper returns for it.
                Guid doctorid = EvmebexCommonUtility.GetImpersonatedDoctorId(uid);
                // Only subscriptions flagged IsLatest and in Activated or Renewed state are
                // joined. Distinct on PatientId means a patient with three history rows of one
                // disease type adds 1, not 3, to that type's count.
                return evmebexDbContext.MedicalHistory.GroupJoin(evmebexDbContext.SubscriptionDtls.Where(data => data.IsLatest == true && (data.State == SubscriptionStatus.Activated.GetHashCode() || data.State == SubscriptionStatus.Renewed.GetHashCode())
                && data.DoctorId == doctorid),
                mapp => mapp.PatientId, e => e.PatientId,
                (mapp, tempMapp) => new { mapp, tempMapp })
                .SelectMany(
                    x => x.tempMapp.DefaultIfEmpty(),
                    (mapp, detailed) => new { DoctorId = detailed.DoctorId, PatientId = detailed.PatientId, diseaseType = mapp.mapp.DiseaseType })
                .GroupBy(detailed => new { detailed.diseaseType })
                .Select(grp => new DiseaseTypeWisePatientCount
                {
                    DiseaseType = grp.Key.diseaseType,
                    PatientCount = grp.Select(x => x.PatientId).Distinct().Count()
                })
                .Where(d => d.PatientCount > 0);
            }
            // Educator callers match EducatorId against the caller's id exactly as passed in, with
            // no impersonation lookup.
            if (utype == UserTypeEnum.Educator.GetHashCode())
            {
                return evmebexDbContext.MedicalHistory.GroupJoin(evmebexDbContext.SubscriptionDtls.Where(data => data.IsLatest == true && (data.State == SubscriptionStatus.Activated.GetHashCode() || data.State == SubscriptionStatus.Renewed.GetHashCode())
                 && data.EducatorId == uid),
                mapp => mapp.PatientId, e => e.PatientId,
                (mapp, tempMapp) => new { mapp, tempMapp })
                .SelectMany(
                    x => x.tempMapp.DefaultIfEmpty(),
                    (mapp, detailed) => new { EducatorId = detailed.EducatorId, PatientId = detailed.PatientId, diseaseType = mapp.mapp.DiseaseType })
                .GroupBy(detailed => new { detailed.diseaseType })
                .Select(grp => new DiseaseTypeWisePatientCount
                {
                    DiseaseType = grp.Key.diseaseType,
                    PatientCount = grp.Select(x => x.PatientId).Distinct().Count()
                })
                .Where(d => d.PatientCount > 0);
            }
            // Any other user type gets null rather than an empty sequence, so callers must check
            // for null before enumerating.
            return null;
        }
    }
}
