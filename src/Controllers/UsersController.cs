/*
 * Exposes HTTP endpoints that change educator, visitor and patient status, read and update
 * profiles, record and read feedback, and fetch terms and conditions, each forwarding to one
 * injected user service. Each action wraps its service call in try/catch and returns a
 * ServiceResponse envelope: Success with the service's result, or Error after logging the
 * exception. Most catch blocks pass a few known service messages through to the client, matched by
 * exact string. Anything else is replaced by a fixed key such as Error_In_Update, so those message
 * texts act as a contract with the service layer. Where an action acts as the caller, the id comes
 * from the token's claims, not from the request body.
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
using System.Threading.Tasks;

namespace FenreVel.Controllers
{
    /// <summary>
    /// Controllers for Update User
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class UsersController : BaseController
    {
        /// <summary>
        /// Both dependencies are set once in the constructor and only read afterwards.
        /// </summary>
        private readonly ILogger<UsersController> _logger;
        private readonly IUserService _UserService;

        public UsersController(ILogger<UsersController> logger,
            IUserService UserService)
        {
            _logger = logger;
            _UserService = UserService;
        }

        /// <summary>
        /// Restricted to Admin by its attribute. The body's UserStatusModel is passed on as given,
        /// with the caller recorded as the acting user.
        /// </summary>
        [Authorize(roles: "Admin")]
        [HttpPost("v1/UpdateEducatorStatus")]
        public async Task<ServiceResponse<bool>> UpdateEducatorStatus([FromBody] UserStatusModel _userStatusModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                // The caller's id from the token is passed as the acting user. A value that is not
                // a Guid throws and ends in the generic Error_In_Update branch.
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                bool hasUpdated = await _UserService.UpdateEducatorStatus(_userStatusModel, currentUser);
                serviceResponse.result = hasUpdated;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // Only these two exact service messages reach the client. For example, an
                // exception whose message is "Record not found to update" is returned word for
                // word. One saying "record not found to update" in different case, or any database
                // error, becomes Error_In_Update. If the wording in the service changes, that case
                // silently falls to the generic key.
                if (ex.Message == "No valid data found to update" ||
                    ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant,User")]
        [HttpPost("v1/UpdateVisitor")]
        public async Task<ServiceResponse<bool>> UpdateVisitor([FromBody] VisitorModel visitorModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // Same flow as UpdateEducatorStatus but open to all three signed-in roles. The
                // caller id goes to the service alongside the visitor data.
                var hasUpdated = await _UserService.UpdateVisitor(visitorModel, currentUser);
                serviceResponse.result = hasUpdated;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                if (ex.Message == "No valid data found to update" ||
                    ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant,User")]
        [HttpPost("v1/UpdateVisitorStatus")]
        public async Task<ServiceResponse<bool>> UpdateVisitorStatus([FromBody] UserStatusModel _userStatusModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var hasUpdated = await _UserService.UpdateVisitorStatus(_userStatusModel, currentUser);
                serviceResponse.result = hasUpdated;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // Only the not-found message is passed through here. The "No valid data found to
                // update" text that UpdateEducatorStatus and UpdateVisitor accept would become
                // Error_In_Update.
                if (ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant")]
        [HttpPost("v1/UpdatePatientStatus")]
        public async Task<ServiceResponse<bool>> UpdatePatientStatus([FromBody] UserStatusModel _userStatusModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // The service's bool is returned as the result, and any value that comes back
                // without an exception, including false, is reported with Success status.
                bool hasUpdated = await _UserService.UpdatePatientStatus(_userStatusModel, currentUser);
                serviceResponse.result = hasUpdated;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant")]
        [HttpPost("v1/UpdatePatientCriticalityStatus")]
        public async Task<ServiceResponse<bool>> UpdatePatientCriticalityStatus([FromBody] UserStatusModel _userStatusModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // Same envelope and error mapping as UpdatePatientStatus, limited to Admin and
                // Assistant by the attribute.
                var hasUpdated = await _UserService.UpdatePatientCriticalityStatus(_userStatusModel, currentUser);
                serviceResponse.result = hasUpdated;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant,User")]
        [HttpGet("v1/GetUserProfile")]
        public async Task<ServiceResponse<UserProfileModel>> GetUserProfile()
        {
            ServiceResponse<UserProfileModel> serviceResponse = new ServiceResponse<UserProfileModel>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // The service returns a complete envelope that replaces the local one, and the
                // status is then forced to Success, overriding whatever status the service set. If
                // the call throws, the replacement never happens and the catch works on the
                // original empty envelope.
                serviceResponse = await _UserService.getUserProfile(currentUser);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception e)
            {
                // Two service messages pass through word for word: the not-found text and the
                // missing-subscription text. Any other failure becomes Error_In_Record_Found.
                if (e.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = e.Message;
                }
                else if (e.Message == "No Active Subscription Found For this User")
                {
                    serviceResponse.ErrorMessage = e.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Record_Found";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(e, e.Message);
            }
            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant")]
        [HttpGet("v1/GetUserProfileById/{userId}")]
        public async Task<ServiceResponse<UserProfileModel>> GetUserProfileById(Guid userId)
        {
            ServiceResponse<UserProfileModel> serviceResponse = new ServiceResponse<UserProfileModel>();
            try
            {
                // Unlike GetUserProfile, this looks up the profile named in the route rather than
                // the caller's. The attribute limits the action to Admin and Assistant. The same
                // replace-then-force-Success handling applies.
                serviceResponse = await _UserService.getUserProfile(userId);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception e)
            {
                if (e.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = e.Message;
                }
                else if (e.Message == "No Active Subscription Found For this User")
                {
                    serviceResponse.ErrorMessage = e.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Record_Found";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(e, e.Message);
            }
            return serviceResponse;
        }

        [Authorize(roles: "Assistant")]
        [HttpPost("v1/UpdateEducatorDetails")]
        public async Task<ServiceResponse<bool>> UpdateEducatorDetails(EducatorDetailsUpdate detailsUpdate)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();

            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // The user type claim is parsed as an int and handed to the service with the
                // update type and payload from the request. Under [ApiController], this complex
                // parameter without a source attribute is bound from the request body.
                int userType = int.Parse(GetClaimByClaimType(ClaimType.UserType));
                serviceResponse.result = await _UserService.UpdateEducatorDetails(currentUser, userType, detailsUpdate.UpdateType, detailsUpdate.UpdateInfo);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception e)
            {
                // Every failure returns its raw exception message; this action has no mapping to
                // fixed keys.
                serviceResponse.ErrorMessage = e.Message;
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(e, e.Message);
            }

            return serviceResponse;
        }

        [Authorize(roles: "Admin,Assistant,User")]
        [HttpPost("v1/UpdateUserProfile")]
        public async Task<ServiceResponse<bool>> UpdateUserProfile(UpdateUserProfileModel userProfileModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();

            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // The id passed to the service is the caller's own, taken from the token, and the
                // service's bool becomes the result.
                serviceResponse.result = await _UserService.UpdateUserProfile(userProfileModel, currentUser);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception e)
            {
                // Same pass-through list as GetUserProfile, but other failures map to
                // Error_In_Update instead of Error_In_Record_Found.
                if (e.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = e.Message;
                }
                else if (e.Message == "No Active Subscription Found For this User")
                {
                    serviceResponse.ErrorMessage = e.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(e, e.Message);
            }

            return serviceResponse;
        }

        /// <summary>
        /// Also open to the Visitor role, the widest role list in this controller.
        /// </summary>
        [Authorize(roles: "Admin,Assistant,User,Visitor")]
        [HttpPost("v1/UserFeedback")]
        public ServiceResponse<bool> UserFeedback([FromBody] UserFeedbackModel userFeedbackModel)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // The service call is synchronous and its bool is passed back as the result. A
                // false value still goes out with Success status.
                bool hasUpdated = _UserService.UpdateUserFeedback(userFeedbackModel, currentUser);
                serviceResponse.result = hasUpdated;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/UserFeedback")]
        public ServiceResponse<UserFeedbackModel> GetUserFeedback()
        {
            ServiceResponse<UserFeedbackModel> serviceResponse = new ServiceResponse<UserFeedbackModel>();
            try
            {
                Guid currentUser = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                 // Returns the calling user's feedback. A null from the service would go out as
                 // Success with a null result.
                 UserFeedbackModel feedback = _UserService.GetUserFeedback(currentUser);
                serviceResponse.result = feedback;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // The catch reuses the update-style mapping, so any read failure other than the
                // not-found text reports Error_In_Update.
                if (ex.Message == "Record not found to update")
                {
                    serviceResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    serviceResponse.ErrorMessage = "Error_In_Update";
                }
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);

            }
            return serviceResponse;
        }




        /// <summary>
        /// No Authorize attribute is applied to this action itself, unlike the other actions in
        /// this controller.
        /// </summary>
        [HttpGet("v1/TNC")]
        public async Task<ServiceResponse<string>> GetTermsAndCondition()
        {
            ServiceResponse<string> serviceResponse = new ServiceResponse<string>();

            try
            {
                // The service returns the terms as a string, which becomes the result directly.
                serviceResponse.result = await _UserService.GetTermsAndCondition();
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // On failure the response carries Error status but no ErrorMessage, so the
                // exception details are only in the log.
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

    }
}
