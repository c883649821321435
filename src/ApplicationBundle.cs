using System;
using Microsoft.OData.Edm;
using FenreVel.DAL.Projections;
using FenreVel.Model;

namespace FenreVel
{
    public class ApplicationBundle
    {
        /// <summary>
        /// Builds the model served under the OData route mapped in Startup. Each function's name,
        /// return type and parameter names form its public call signature, so renaming one changes
        /// the URL clients call.
        /// </summary>
        public static IEdmModel GetEntityDataModel()
        {
            var scEdmBuilder = new Microsoft.AspNet.OData.Builder.ODataConventionModelBuilder();
            // The Guid parameter becomes part of the call, e.g. GetDailyLog(patientId=...).
            scEdmBuilder.Function("GetDailyLog").Returns<PatientDailyLogOdataModel>().Parameter<Guid>("patientId");
            scEdmBuilder.Function("GetSubscriptions").Returns<SubscriptionDtlsModel>();
            scEdmBuilder.Function("GetAllNotifications").Returns<NotificationDetailsModel>();
            scEdmBuilder.Function("PatientList").Returns<PatientModel>();
            scEdmBuilder.Function("GetEducatorList").Returns<EducatorModel>();
            scEdmBuilder.Function("GetVisitorsList").Returns<VisitorReturnModel>();
            scEdmBuilder.Function("GetLabReport").Returns<PatientLabReportOdataModel>().Parameter<Guid>("patientId");
            scEdmBuilder.Function("GetChatHistory").Returns<ChatMessageModel>().Parameter<string>("groupName");
            scEdmBuilder.Function("GetSubscriptionReport").Returns<Model.Report.SubscriptionRprtModel>();
            scEdmBuilder.Function("GetCaseHistoryReport").Returns<Model.Report.CaseHistoryReportModel>();
            scEdmBuilder.Function("GetPatientDailyLogReport").Returns<Model.Report.PatientDailyLogReportWithDetailModel>();
            scEdmBuilder.Function("GetPatientLabReport").Returns<Model.Report.PatientLabRepReportWithDetailModel>();
            scEdmBuilder.Function("EducatorWisePatient").Returns<Model.Report.EducatorWisePatientCount>();
            scEdmBuilder.Function("DiseaseTypeWisePatientCount").Returns<Model.Report.DiseaseTypeWisePatientCount>();
            scEdmBuilder.Function("GetDashboardReport").Returns<DashboardReportProjection>();
            // This function takes three parameters, so its builder is kept in a variable. The
            // dates arrive as strings, not DateTime values.
            var criticalityTrendFunction = scEdmBuilder.Function("GetPatientCriticalityTrend");
            criticalityTrendFunction.Returns<PatientCriticalityTrendProjection>();
            criticalityTrendFunction.Parameter<Guid>("PatientId");
            criticalityTrendFunction.Parameter<string>("FromDate");
            criticalityTrendFunction.Parameter<string>("ToDate");
            return scEdmBuilder.GetEdmModel();
        }
    }
}
