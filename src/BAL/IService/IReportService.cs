/*
 * Declares reports over subscriptions, case histories, daily logs, lab reports and patient counts
 * by educator or disease type, plus dashboard and criticality-trend projections. Several reports
 * return an IQueryable, some wrapped in a Task, so filters added later still run in the query
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenreVel.DAL.Projections;
using FenreVel.Model.Report;

namespace FenreVel.BAL.IService
{
    public interface IReportService
    {
        IQueryable<SubscriptionRprtModel> GetSubscriptionReport();
        Task<IQueryable<CaseHistoryReportModel>> getCaseHistoryReport();
        Task<IQueryable<PatientDailyLogReportWithDetailModel>> GetPatientDailyLogReport();
        Task<IQueryable<PatientLabRepReportWithDetailModel>> GetPatientLabReport();
        Task<IQueryable<EducatorWisePatientCount>> EducatorWisePatient();
        /// <summary>
        /// This method, GetDashboardReport and GetPatientCriticalityTrend also take a user type and
        /// user id. The trend additionally takes a PatientCriticalityQueryModel.
        /// </summary>
        Task<IQueryable<DiseaseTypeWisePatientCount>> DiseaseTypeWisePatientCount(int utype, Guid uid);
        IEnumerable<DashboardReportProjection> GetDashboardReport(int utype, Guid uid);
        IEnumerable<PatientCriticalityTrendProjection> GetPatientCriticalityTrend(int utype, Guid uid, PatientCriticalityQueryModel queryModel);
    }
}
