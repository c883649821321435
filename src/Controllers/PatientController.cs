/*
 * Exposes HTTP endpoints for a patient's medical history, daily logs, image uploads, lab reports
 * and diet plans, each handing the real work to an injected service. Every action builds a
 * ServiceResponse envelope and fills its result and apiResponseStatus from the service call. On an
 * exception it logs the error and returns the envelope with Error status instead of letting it
 * escape. The exception is the claim parsing that LabReport, DietPlan and ToggleDietPlan do before
 * their try blocks. The caller's identity comes from claims read through GetClaimByClaimType.
 * Creating actions stamp that identity onto the incoming model, and actions that read a given
 * patient's data first ask the user service whether the caller may see that patient.
 */
using AutoMapper;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.Filters;
using FenreVel.Model;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreVel.Controllers
{
    /// <summary>
    /// Controller for Patient
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class PatientController : BaseController
    {
        private readonly ILogger<PatientController> _logger;
        private readonly IPatientCaseService _patientCaseService;
        private readonly IPatientDailyLogService _patientDailyLogService;
        private readonly IPatientDietPlanService _patientDietPlanService;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        private readonly IUserService _userService;
        /// <summary>
        /// Every service comes from dependency injection. Each field is readonly, so it is set only
        /// here and then read by the actions.
        /// </summary>
        public PatientController(ILogger<PatientController> logger,
            IPatientCaseService patientCaseService,
            IPatientDailyLogService patientDailyLogService,
            IPatientDietPlanService patientDietPlanService,
            IEvmebexUtilityService evmebexUtilityService,
            IUserService userService)
        {
            _userService = userService;
            _logger = logger;
            _patientCaseService = patientCaseService;
            _patientDietPlanService = patientDietPlanService;
            _evmebexUtilityService = evmebexUtilityService;
            _patientDailyLogService = patientDailyLogService;
        }

        /// <summary>
        /// Creates a MedicalLog.
        /// </summary>
        /// <param name="medicalLog"></param>
        /// <returns></returns>
        [Authorize("User")]
        [HttpPost("v1/MedicalLog")]
        public async Task<ServiceResponse<MedicalLogReturnModel>> MedicalLog([FromBody] PatientCaseHistoryModel medicalLog)
        {
            // The envelope is created before the try so that the catch block can still fill in an
            // error and return it.
            ServiceResponse<MedicalLogReturnModel> serviceResponse = new ServiceResponse<MedicalLogReturnModel>();
            try
            {
                // The user id claim is parsed as a Guid. A value that is not a Guid makes
                // Guid.Parse throw, and the catch turns that into an Error response carrying the
                // parse message.
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // CreatedBy comes from the token, not the body, so whatever the client sent in
                // that field is overwritten before the model reaches the service.
                medicalLog.CreatedBy = currentUser;
                MedicalLogReturnModel medicalDeatils = await _patientCaseService.RegisterMedicalLog(medicalLog);
                serviceResponse.result = medicalDeatils;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // The raw exception message is sent to the client here. GetMedicalLog instead
                // replaces it with a fixed key.
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Get Medical Log
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        [Authorize("")]
        [HttpGet("v1/{patientId}/GetMedicalLog")]
        public async Task<ServiceResponse<PatientCaseHistoryReturnModel>> GetMedicalLog(Guid patientId)
        {
            ServiceResponse<PatientCaseHistoryReturnModel> serviceResponse = new ServiceResponse<PatientCaseHistoryReturnModel>();
            try
            {
                // The access check runs before any data is loaded. The numeric user type claim,
                // the caller's id and the requested patient id go to HasPatientAccess. A false
                // answer ends the request with an Unauthorized_Acess error and no result.
                if (!_userService.HasPatientAccess(int.Parse(GetClaimByClaimType(ClaimType.UserType)), Guid.Parse(GetClaimByClaimType(ClaimType.UserId)), patientId))
                {
                    serviceResponse.ErrorMessage = ErrorMessages.Unauthorized_Acess;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    return serviceResponse;
                }
                PatientCaseHistoryReturnModel medicalDeatils = await _patientCaseService.GetMedicalHistory(patientId);
                serviceResponse.result = medicalDeatils;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                // A missing record is not treated as a failure. Status stays Success with a null
                // result and ErrorMessage set to Record_Not_Found, so clients must check result,
                // not status alone.
                if (medicalDeatils == null)
                {
                    serviceResponse.ErrorMessage = "Record_Not_Found";
                }
            }
            catch (Exception ex)
            {
                // Failures return the fixed key Medical_Log_Failed instead of ex.Message, so the
                // details reach only the log.
                serviceResponse.ErrorMessage = "Medical_Log_Failed";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Creates a DailyLog.
        /// </summary>
        /// <param name="dailyLogModel"></param>
        /// <returns></returns>
        [Authorize("User")]
        [HttpPost("v1/DailyLog")]
        public async Task<ServiceResponse<Guid?>> DailyLog([FromBody] PatientDailyLogModel dailyLogModel)
        {
            ServiceResponse<Guid?> serviceResponse = new ServiceResponse<Guid?>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // CreatedBy and ModifiedBy are both set to the caller, so a new entry starts out
                // as last modified by its creator.
                dailyLogModel.CreatedBy = currentUser;
                dailyLogModel.ModifiedBy = currentUser;
                Guid? PatientLogId = await _patientDailyLogService.RegisterDailyLog(dailyLogModel);
                serviceResponse.result = PatientLogId;
                // RegisterDailyLog signals failure by returning null rather than throwing. That
                // case becomes an Error response with the Daily_Logging_Failed key and a null
                // result.
                if (PatientLogId != null)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Daily_Logging_Failed";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Upload Daily Log Image.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        [Authorize("User")]
        [HttpPost("~/upload/[controller]/v1/DailyLogImageUpload")]
        public async Task<ServiceResponse<bool> >DailyLogImageUpload([FromForm] LogFileModel file)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));

                // The service builds the whole response, which replaces the local one, so its
                // status and message go back unchanged. If the call throws, the assignment never
                // happens and the catch fills in the original empty envelope.
                serviceResponse = await _patientDailyLogService.DailyLogImageUpload(file, currentUser);
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Upload Chat Image.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        [Authorize("Admin,User,Assistant")]
        [HttpPost("~/upload/[controller]/v1/ChatImageUpload")]
        public async Task<ServiceResponse<bool>> ChatImageUpload([FromForm] ChatFileModel file)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                // The userId in the form must match the caller's token. Both sides are parsed to
                // Guid before comparing, so the hyphenated and the bare 32-digit forms of one id
                // compare equal. A form userId that is not a Guid throws and comes back as an
                // Error with the parse message.
                if (Guid.Parse(file.userId) != Guid.Parse(GetClaimByClaimType(ClaimType.UserId)))
                {
                    serviceResponse.ErrorMessage = ErrorMessages.Unauthorized_Acess;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    return serviceResponse;
                }
                serviceResponse = await _patientDailyLogService.ChatImageUpload(file);
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Creates a lab-report.
        /// </summary>
        /// <param name="labReportModel"></param>
        /// <returns></returns>
        [Authorize("Admin,User,Assistant")]
        [HttpPost("v1/LabReport")]
        public ServiceResponse<Guid?> LabReport([FromBody] PatientLabReportModel labReportModel)
        {
            ServiceResponse<Guid?> serviceResponse = new ServiceResponse<Guid?>();
            // The claim is read before the try, so an exception from reading or parsing it leaves
            // the action instead of becoming an Error response. DietPlan and ToggleDietPlan do the
            // same.
            Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
            try
            {
                // The caller id is passed to the service as a separate argument instead of being
                // stamped on the model, and the call is synchronous.
                Guid? PatientLabReportId = _patientDailyLogService.RegisterLabReport(labReportModel, currentUser);
                serviceResponse.result = PatientLabReportId;
                // A null id is the service's failure signal. It maps to Error with the
                // Daily_Logging_Failed key, the same key the daily-log endpoint uses.
                if (PatientLabReportId != null)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Daily_Logging_Failed";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Creates a DietPlan.
        /// </summary>
        /// <param name="patientDietPlanModel"></param>
        /// <returns></returns>
        [Authorize("Admin,Assistant")]
        [HttpPost("v1/DietPlan")]
        public ServiceResponse<Guid?> DietPlan([FromBody] PatientDietPlanModel patientDietPlanModel)
        {
            ServiceResponse<Guid?> serviceResponse = new ServiceResponse<Guid?>();
            Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
            try
            {
                // Only CreatedBy is stamped from the token; the rest of the plan is taken from the
                // request body as sent.
                patientDietPlanModel.CreatedBy = currentUser;
                Guid? dietPlanId = _patientDietPlanService.RegisterDietPlan(patientDietPlanModel);
                serviceResponse.result = dietPlanId;
                if (dietPlanId != null)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Daily_Logging_Failed";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Asks the service to toggle the diet plan named in the route, passing the caller as the
        /// acting user. A true result gives Success, and false gives Error with the
        /// Daily_Logging_Failed key. The action is bound to HTTP GET, so the route id is its only
        /// input.
        /// </summary>
        [Authorize(roles: "Admin,Assistant")]
        [HttpGet("v1/toggleDietPlan/{dietPlanId}")]
        public ServiceResponse<bool> ToggleDietPlan(Guid dietPlanId)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
            try
            {
                bool isToggled = _patientDietPlanService.ActiveToggleDietPlan(dietPlanId, currentUser);
                serviceResponse.result = isToggled;
                if (isToggled)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Daily_Logging_Failed";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant,User")]
        [HttpGet("v1/getDietPlan/{patientId}")]
        public async Task<ServiceResponse<List<PatientDietPlanModel>>> GetDietPlan(Guid patientId)
        {
            ServiceResponse<List<PatientDietPlanModel>> serviceResponse = new ServiceResponse<List<PatientDietPlanModel>>();

            try
            {
                // Same access check as GetMedicalLog, done before the plans are loaded, so a
                // caller without access never reaches the service query.
                if (!_userService.HasPatientAccess(int.Parse(GetClaimByClaimType(ClaimType.UserType)), Guid.Parse(GetClaimByClaimType(ClaimType.UserId)), patientId))
                {
                    serviceResponse.ErrorMessage = ErrorMessages.Unauthorized_Acess;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    return serviceResponse;
                }
                List<PatientDietPlanModel> dietPlans = await _patientDietPlanService.GetDietPlan(patientId);
                // Any list the service returns, empty or not, counts as Success. Unlike
                // GetMedicalLog, there is no not-found message for an empty or null result.
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                serviceResponse.result = dietPlans;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }
    }
}
