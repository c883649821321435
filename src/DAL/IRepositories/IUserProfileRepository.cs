using FenreVel.DAL.Entites;
using FenreVel.DAL.Projections;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreVel.DAL.IRepositories
{
    public interface IUserProfileRepository : IRepository<UserProfile>
    {
        Task<long> GetMaxUserPublicId();
        IEnumerable<VisitorModelProjection> GetVisitors();
        /// <summary>
        /// Patients on latest subscriptions, counted per educator.
        /// </summary>
        IEnumerable<EducatorMappedPatientsCountProjection> GetMappedPatientCountForEducators();
        /// <summary>
        /// One row: the patients on the caller's latest active subscriptions and the visitors
        /// mapped to them. EducatorCount is left to the caller.
        /// </summary>
        IEnumerable<DashboardReportProjection> GetDashboardReport(int utype, Guid uid);
    }
}
