/*
 * Exposes OData functions for patient logs, lab reports, subscriptions, notifications, user lists,
 * chat history and several reports, each delegating to an injected service or repository. Many
 * actions first read the caller's user id and user type through GetClaimByClaimType and pass them
 * to the service. The two per-patient actions instead check HasPatientAccess and answer with an
 * empty set when it fails. EnableQuery applies the client's OData query options to whatever
 * sequence an action returns. Each action wraps its service call in a try that logs the original
 * exception and throws a generic one with a fixed message.
 */
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL.IRepositories;
using FenreVel.DAL.Projections;
using FenreVel.Filters;
using FenreVel.Model;
using FenreVel.Model.Report;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.Controllers
{    
    public class EvmebexOdataController : BaseOdataController
    {
        private readonly ILogger<EvmebexOdataController> _logger;
        private readonly IPatientDailyLogService _patientDailyLogService;
        private readonly IAuthService _AuthService;
        private readonly INotificationService _notificationService;
        private readonly IUserService _UserService;
        private readonly IReportService _reportService;
        private readonly IUserProfileRepository _userProfileRepo;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// All dependencies are only stored here; _configuration is read solely by
        /// GetPatientCriticalityTrend and _userProfileRepo solely by GetDashboardReport.
        /// </summary>
        public EvmebexOdataController(ILogger<EvmebexOdataController> logger, IPatientDailyLogService patientDailyLogService, IAuthService AuthService, INotificationService notificationService, IUserService UserService, IReportService reportService, IUserProfileRepository userProfileRepo, IConfiguration configuration)
        {
            _logger = logger;
            _patientDailyLogService = patientDailyLogService;
            _AuthService = AuthService;
            _notificationService = notificationService;
            _UserService = UserService;
            _reportService = reportService;
            _userProfileRepo = userProfileRepo;
            _configuration = configuration;
        }

        /// <summary>
        /// Returns the patient's daily logs as a query that OData can filter, sort and page. A
        /// caller without access to the patient gets an empty queryable rather than an error, so
        /// the response looks the same as for a patient with no logs.
        /// </summary>
        [HttpGet]
        [Authorize]
        [ODataRoute("GetDailyLog(patientId={patientId})")]
        [EnableQuery]
        public IQueryable<PatientDailyLogOdataModel> GetDailyLogODATA([FromODataUri] Guid patientId)
        {
            try
            {
                // The UserType claim must parse as an int and UserId as a Guid; a missing or
                // malformed claim throws here and ends in the catch below.
                if (!_UserService.HasPatientAccess(int.Parse(GetClaimByClaimType(ClaimType.UserType)), Guid.Parse(GetClaimByClaimType(ClaimType.UserId)), patientId))
                {
                    return Enumerable.Empty<PatientDailyLogOdataModel>().AsQueryable();
                }
                // If the returned query runs lazily, errors raised while EnableQuery enumerates it
                // occur after this method returns and do not pass through this catch.
                return _patientDailyLogService.GetDailyLogODATA(patientId);
            }
            catch (Exception ex)
            {
                // The client sees only the generic message thrown next; the original exception and
                // its stack trace are kept only in this log entry.
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// Same access check and empty-result rule as GetDailyLogODATA, applied to the patient's
        /// lab reports.
        /// </summary>
        [HttpGet]
        [Authorize]
        [ODataRoute("GetLabReport(patientId={patientId})")]        
        [EnableQuery]
        public IQueryable<PatientLabReportOdataModel> GetLabReportODATA([FromODataUri] Guid patientId)
        {
            try
            {
                if (!_UserService.HasPatientAccess(int.Parse(GetClaimByClaimType(ClaimType.UserType)), Guid.Parse(GetClaimByClaimType(ClaimType.UserId)), patientId))
                {
                    return Enumerable.Empty<PatientLabReportOdataModel>().AsQueryable();
                }
                return _patientDailyLogService.GetLabReportODATA(patientId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// Takes no parameters, so which subscriptions come back depends only on the caller's user
        /// type and id.
        /// </summary>
        [HttpGet]
        [Authorize("Admin,User,Assistant")]
        [ODataRoute("GetSubscriptions")]
        [EnableQuery]
        public IQueryable<SubscriptionDtlsModel> GetSubscriptions()
        {
            try
            {
                Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var userType = int.Parse(GetClaimByClaimType(ClaimType.UserType));
                return _AuthService.getAllSubscription(userType, userId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        
        /// <summary>
        /// Reads no claims and passes nothing to the service, so the result does not depend on who
        /// calls.
        /// </summary>
        [Authorize]
        [HttpGet()]
        [ODataRoute("GetAllNotifications")]
        [EnableQuery]
        public IQueryable<NotificationDetailsModel> GetAllNotifications()        {

            try
            {
                return _notificationService.GetAllNotifications();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// The patient list is chosen by the service from the caller's id and user type, which are
        /// passed in that order.
        /// </summary>
        [Authorize("Admin,Assistant")]
        [HttpGet]
        [ODataRoute("PatientList")]
        [EnableQuery]
        public IEnumerable<PatientModel> OdataGetPatientsInfo()
        {
            try
            {
                Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var userType = int.Parse(GetClaimByClaimType(ClaimType.UserType));
                return _UserService.GetPatientsList(userId, userType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// Returns whatever GetAllEducators yields, with no filter based on the caller.
        /// </summary>
        [Authorize("Admin")]
        [HttpGet]
        [ODataRoute("GetEducatorList")]
        [EnableQuery]
        public IEnumerable<EducatorModel> OdataGetEducatorsInfo()
        {
            try
            {
                return _UserService.GetAllEducators();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// Like the educator list, reads no claims and returns all visitors the service yields.
        /// </summary>
        [Authorize]
        [HttpGet]
        [ODataRoute("GetVisitorsList")]
        [EnableQuery]
        public IEnumerable<VisitorReturnModel> OdataGetVisitorsInfo()
        {
            try
            {
                return _UserService.GetAllVisitors();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }


        /// <summary>
        /// The caller's id is the only claim this action reads; it goes to ChatHistory together
        /// with the group name.
        /// </summary>
        [Authorize]
        [HttpGet]
        [ODataRoute("GetChatHistory(groupName={groupName})")]
        [EnableQuery]
        public IEnumerable<ChatMessageModel> GetChatHistoryODATA(string groupName)
        {
            try
            {
                return _patientDailyLogService.ChatHistory(groupName, Guid.Parse(GetClaimByClaimType(ClaimType.UserId)));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }


        /// <summary>
        /// No claims are read; every caller who passes the attribute check gets the same report.
        /// </summary>
        [Authorize("Admin")]
        [HttpGet]
        [ODataRoute("GetSubscriptionReport")]
        [EnableQuery]
        public IQueryable<SubscriptionRprtModel>GetSubscriptionReport()
        {
            try
            {
                 return _reportService.GetSubscriptionReport();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }


        /// <summary>
        /// Awaiting inside the try means a fault in the service's task is also logged and replaced
        /// here.
        /// </summary>
        [Authorize]
        [HttpGet]
        [ODataRoute("GetCaseHistoryReport")]        
        [EnableQuery]
        public async Task< IQueryable<CaseHistoryReportModel>> GetCaseHistoryReport()
        {
            try
            {
                return await _reportService.getCaseHistoryReport();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// Not async: the service's task is returned as is, so this catch only sees exceptions
        /// thrown while obtaining the task, and a task that faults later reaches the framework
        /// without this log entry.
        /// </summary>
        [Authorize]
        [HttpGet]
        [ODataRoute("GetPatientDailyLogReport")]
        [EnableQuery]
        public Task<IQueryable<PatientDailyLogReportWithDetailModel>> GetPatientDailyLogReport()
        {
            try
            {
                return _reportService.GetPatientDailyLogReport();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

        /// <summary>
        /// Awaited like GetCaseHistoryReport, so faults inside the task are caught and logged here.
        /// </summary>
        [Authorize]
        [HttpGet]
        [ODataRoute("GetPatientLabReport")]
        [EnableQuery]
        public async Task<IQueryable<PatientLabRepReportWithDetailModel>> GetPatientLabReport()
        {
            try
            {
                return await _reportService.GetPatientLabReport();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }


        /// <summary>
        /// Reads no claims; the counts come straight from the awaited service call.
        /// </summary>
        [Authorize("Admin")]
        [HttpGet]
        [ODataRoute("EducatorWisePatient")]
        [EnableQuery]
        public async Task<IQueryable<EducatorWisePatientCount>> EducatorWisePatient()
        {
            try
            {
                return await _reportService.EducatorWisePatient();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }


        /// <summary>
        /// The counts depend on the caller's user type and id, both passed to the service.
        /// </summary>
        [Authorize("Admin,Assistant")]
        [HttpGet]
        [ODataRoute("DiseaseTypeWisePatientCount")]
        [EnableQuery]
        public async Task<IQueryable<DiseaseTypeWisePatientCount>> DiseaseTypeWisePatientCount()
        {
            try
            {
                Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var userType = int.Parse(GetClaimByClaimType(ClaimType.UserType));
                
                
                return await _reportService.DiseaseTypeWisePatientCount(userType,userId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }
        


        /// <summary>
        /// For callers of Doctor type, every row's EducatorCount is replaced by a count taken from
        /// the user profile repository.
        /// </summary>
        [Authorize("Admin,User,Assistant")]
        [HttpGet]
        [ODataRoute("GetDashboardReport")]
        [EnableQuery]
        public IEnumerable<DashboardReportProjection>
        GetDashboardReport()
        {
            try
            {
                Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var userType = int.Parse(GetClaimByClaimType(ClaimType.UserType));
                // ToList materializes the rows, so the EducatorCount values set below stay on the
                // objects that are returned.
                var retVal = _reportService.GetDashboardReport(userType, userId).ToList();
                // For an int-backed enum, GetHashCode gives the member's integer value, so this
                // compares the claim number with the Doctor value.
                if (userType == UserTypeEnum.Doctor.GetHashCode())
                {
                    // Counts every profile of educator type, not only those linked to the caller,
                    // and runs even when the report has no rows.
                    var educatorCount = _userProfileRepo.GetAllByCondition(u => u.UserType == UserTypeEnum.Educator.GetHashCode()).Count();

                    // Each row gets the same number; for example, with 4 educator profiles and 2
                    // rows, both rows end with EducatorCount 4.
                    foreach (var reportProjection in retVal)
                    {
                        reportProjection.EducatorCount = educatorCount;
                    }
                }
                
                return retVal;
            }           
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }


        /// <summary>
        /// Blank dates are filled from today's UTC date before the try, so a missing or unparsable
        /// configuration value throws here without being logged or replaced by the generic error.
        /// </summary>
        [Authorize("Admin,User,Assistant")]
        [HttpGet]
        [ODataRoute("GetPatientCriticalityTrend(PatientId={PatientId}, FromDate={FromDate}, ToDate={ToDate})")]
        [EnableQuery]
        public IEnumerable<PatientCriticalityTrendProjection>
       
        GetPatientCriticalityTrend([FromODataUri] Guid PatientId, [FromODataUri] string FromDate , [FromODataUri] string ToDate)
        {

            var parms = new PatientCriticalityQueryModel()
            {
               PatientId = PatientId,
               FromDate = FromDate ,
               ToDate = ToDate
            };

            // The setting is a signed day offset added to today, parsed with the current culture.
            // With -30 the default range starts 30 days before today's UTC date, while a positive
            // value would put the start after the end.
            double days = double.Parse(_configuration.GetValue<string>("System:PatientCriticalityReportDefaultRange"));
            if (FromDate == null || FromDate.Length==0)
            {
                // Defaults are passed as dd-MM-yyyy strings; client-supplied values are passed as
                // given, in whatever format they arrive.
                parms.FromDate = DateTime.UtcNow.Date.AddDays(days).ToString("dd-MM-yyyy");
            }
            if (ToDate == null || ToDate.Length == 0)
            {
                parms.ToDate = DateTime.UtcNow.Date.ToString("dd-MM-yyyy");
            }
            try
            {
                Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var userType = int.Parse(GetClaimByClaimType(ClaimType.UserType));
                var retVal = _reportService.GetPatientCriticalityTrend(userType, userId,parms);
                // Null means no access, which is answered with no rows.
                return retVal ?? Enumerable.Empty<PatientCriticalityTrendProjection>();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw new Exception($"Exception while data retrieval");
            }
        }

    }
}
