/*
 * Builds the OData entity data model served under the odataAPI/v1 route in Startup. Each call
 * declares an unbound function by name, the type it returns and any parameters it takes. The
 * convention builder adds every returned type to the model, so their shapes become part of the
 * published metadata. Clients must use these exact function and parameter names, including case,
 * in request URLs.
 */
using System;
using Microsoft.OData.Edm;
using FenreVel.DAL.Projections;
using FenreVel.Model;

namespace FenreVel
{
    public class ApplicationBundle
    {
        public static IEdmModel GetEntityDataModel()
        {
            var edmBuilder = new Microsoft.AspNet.OData.Builder.ODataConventionModelBuilder();
            // Functions declared without Parameter take no arguments; here patientId is a Guid
            // that callers pass inside the function call itself.
            edmBuilder.Function("GetDailyLog").Returns<PatientDailyLogOdataModel>().Parameter<Guid>("patientId");
            edmBuilder.Function("GetSubscriptions").Returns<SubscriptionDtlsModel>();
            edmBuilder.Function("GetAllNotifications").Returns<NotificationDetailsModel>();
            edmBuilder.Function("PatientList").Returns<PatientModel>();
            edmBuilder.Function("GetEducatorList").Returns<EducatorModel>();
            edmBuilder.Function("GetVisitorsList").Returns<VisitorReturnModel>();
            edmBuilder.Function("GetLabReport").Returns<PatientLabReportOdataModel>().Parameter<Guid>("patientId");
            edmBuilder.Function("GetChatHistory").Returns<ChatMessageModel>().Parameter<string>("groupName");
            edmBuilder.Function("GetSubscriptionReport").Returns<Model.Report.SubscriptionRprtModel>();
            edmBuilder.Function("GetCaseHistoryReport").Returns<Model.Report.CaseHistoryReportModel>();
            edmBuilder.Function("GetPatientDailyLogReport").Returns<Model.Report.PatientDailyLogReportWithDetailModel>();
            edmBuilder.Function("GetPatientLabReport").Returns<Model.Report.PatientLabRepReportWithDetailModel>();
            edmBuilder.Function("EducatorWisePatient").Returns<Model.Report.EducatorWisePatientCount>();
            edmBuilder.Function("DiseaseTypeWisePatientCount").Returns<Model.Report.DiseaseTypeWisePatientCount>();
            edmBuilder.Function("GetDashboardReport").Returns<DashboardReportProjection>();
            // Kept in a variable so three parameters can be added; the dates are declared as
            // strings, so the model does not check them as dates.
            var criticalityTrendFunction = edmBuilder.Function("GetPatientCriticalityTrend");
            criticalityTrendFunction.Returns<PatientCriticalityTrendProjection>();
            criticalityTrendFunction.Parameter<Guid>("PatientId");
            criticalityTrendFunction.Parameter<string>("FromDate");
            criticalityTrendFunction.Parameter<string>("ToDate");
            return edmBuilder.GetEdmModel();
        }
    }
}
