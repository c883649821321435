/*
 * Handles account and subscription flows: registering users and visitors, capturing payments,
 * logging in, resetting and recovering passwords, uploading a profile image, managing subscription
 * codes, accepting terms and fetching a role menu. Each action wraps one or two IAuthService calls
 * in a ServiceResponse envelope, and each decides whether to expose the exception message or a
 * fixed error key. Actions that act for the signed-in user read the user id claim through
 * BaseController.GetClaimByClaimType, which depends on claim data stored in HttpContext.Items for
 * the request. Login is the only action that issues a token; it stores the token in ITokencache
 * together with the claims and the expiry.
 */
using FenreVel.Authentication;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.Filters;
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.Controllers
{
    /// <summary>
    /// Routes resolve under api/Auth/, except the upload action, which overrides the prefix.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class AuthController : BaseController
    {
        private readonly ILogger<AuthController> _logger;
        private readonly IAuthService _AuthService;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        /// <summary>
        /// Token issuing through _tokenHelper and token storage through _tokencache are used only
        /// by Login.
        /// </summary>
        private readonly ITokenHelper _tokenHelper;
        private readonly ITokencache _tokencache;

        public AuthController(ILogger<AuthController> logger, IAuthService AuthService, IEvmebexUtilityService evmebexUtilityService,
                                ITokenHelper tokenHelper, ITokencache tokencache)
        {
            _logger = logger;
            _AuthService = AuthService;
            _evmebexUtilityService = evmebexUtilityService;
            _tokenHelper = tokenHelper;
            _tokencache = tokencache;
        }
        /// <summary>
        /// Limited to the Admin, User and Assistant roles. The caller's own id, taken from its
        /// claims, is passed to the service along with the visitor data.
        /// </summary>
        [Authorize("Admin,User,Assistant")]
        [HttpPost("v1/RegisterVisitor")]
        public async Task<ServiceResponse<Guid>> RegisterVisitor([FromBody] VisitorModel userProfModel)
        {
            ServiceResponse<Guid> serviceResponse = new ServiceResponse<Guid>();

            try
            {
                // Guid.Parse throws on a malformed claim, and the helper throws on a missing one.
                // Both happen inside the try, so they become an Error response carrying the
                // exception message.
                var userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                Guid resultData = await _AuthService.RegisterVisitor(userId, userProfModel);
                serviceResponse.result = resultData;
                serviceResponse.apiResponseStatus = APIResponseStatus.Created;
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
        /// Unlike visitor registration, this action carries no Authorize attribute and takes no
        /// claim from the caller.
        /// </summary>
        [HttpPost("v1/RegisterUser")]
        public async Task<ServiceResponse<RegisterReturnModel>> RegisterUser([FromBody] RegisterUserProfileModel userProfModel)
        {
            ServiceResponse<RegisterReturnModel> serviceResponse = new ServiceResponse<RegisterReturnModel>();

            try
            {
                RegisterReturnModel returnModel = new RegisterReturnModel();
                // The user is created before the order is generated, because GenerateOrder needs
                // the new user id.
                Guid resultData = await _AuthService.RegisterUser(userProfModel);
                
                // Only patient registrations get an order. The integer UserType is compared with
                // the GetHashCode value of UserTypeEnum.Patients; for any other type, orderDetail
                // stays null in the returned model.
                if (userProfModel.UserType == UserTypeEnum.Patients.GetHashCode())
                {
                    // GenerateOrder is synchronous and takes the subscription code supplied at
                    // registration.
                    OrderModel orderDetail = _AuthService.GenerateOrder(resultData, userProfModel.SubsCode);
                    returnModel.orderDetail = orderDetail;
                }

                returnModel.userID = resultData;

                serviceResponse.result = returnModel;

                serviceResponse.apiResponseStatus = APIResponseStatus.Created;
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
        /// The user id, payment id and order id are read from the body as strings and passed to
        /// CapturePayment. A false result is still sent with Created status, so it is not reported
        /// as an error.
        /// </summary>
        [HttpPost("v1/Payment/Capture")]
        public async Task<ServiceResponse<bool>> PaymentCapture([FromBody] PaymentCaptureModel data)
        {
            string userID = data.userid;
            string razorPaymentId = data.razorPaymentId;
            string razorOrderId = data.razorOrderId;
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();

            try
            {
                bool resultData = await _AuthService.CapturePayment(userID, razorPaymentId, razorOrderId);
                serviceResponse.result = resultData;
                serviceResponse.apiResponseStatus = APIResponseStatus.Created;
            }
            catch (Exception ex)
            {
                // Failures are reported with a fixed key rather than the exception text.
                serviceResponse.ErrorMessage = "User_Registration_Failed";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// LoginModel has no source attribute, so ApiController infers that this complex parameter
        /// comes from the request body.
        /// </summary>
        [HttpPost("v1/Login")]
        public async Task<ServiceResponse<LoginReturnModel>> Login(LoginModel data)
        {
            string userId = data.userId;
            string password = data.password;
            ServiceResponse<LoginReturnModel> serviceResponse = new ServiceResponse<LoginReturnModel>();
            try
            {
                LoginReturnModel user = await _AuthService.LoginUser(userId, password);
                // A null user is handled as a failed match. That path returns Error without
                // throwing, so nothing is logged for it.
                if (user != null)
                {
                    DateTime validTo;
                    // Only the user id, type, email and role name go into the claim model that is
                    // used for both the token and the cache entry.
                    UserClaimModel userClaimModel = new UserClaimModel();
                    userClaimModel.UserId = user.UserId;
                    userClaimModel.UserType = user.UserType;
                    userClaimModel.Email = user.Email;
                    userClaimModel.RoleName = user.RoleName;
                    // GenerateToken reports the token's expiry through its out parameter, and the
                    // cache entry below needs that value.
                    string access_token = _tokenHelper.GenerateToken(userClaimModel, TokenType.AccessToken, out validTo);

                    // The token is stored in HttpContext.Items for later stages of this request.
                    // This code does not add it to the returned LoginReturnModel.
                    HttpContext.Items["AccessToken"] = access_token;
                    // The cache is keyed by the token string itself and holds the token's expiry
                    // and its claims.
                    _tokencache.PutItem(
                                    access_token,
                                    new TokenChachedItems()
                                    {
                                        tokenValidTo = validTo,
                                        userClaimModel = userClaimModel
                                    }
                                );

                    serviceResponse.result = user;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.ErrorMessage = "User_Login_Failed_UserId_PassWord_Any_MissMatch";
                    serviceResponse.result = null;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are masked with a generic key, unlike the specific key used for a
                // mismatch.
                serviceResponse.ErrorMessage = "User_Login_Failed";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        /// <summary>
        /// The user id comes from the body, not from the caller's claims. The old and new passwords
        /// both go to the service, and a false result becomes Error with a fixed key.
        /// </summary>
        [Authorize("")]
        [HttpPost("v1/ResetPassword")]
        public async Task<ServiceResponse<bool>> ResetPassword([FromBody] LoginModel data)
        {
            string userId = data.userId;
            string password = data.password;
            string newPassword = data.newPassword;
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                bool user = await _AuthService.ResetPassword(userId, password, newPassword);
                serviceResponse.result = user;
                if (user)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Password_Reset_Unsuccessful";
                }
            }
            catch (Exception ex)
            {
                // Exceptions here reuse the login-failure key.
                serviceResponse.ErrorMessage = "User_Login_Failed";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }
        /// <summary>
        /// No Authorize attribute. Only userId is read from the LoginModel, and a false result from
        /// the service is reported as Error.
        /// </summary>
        [HttpPost("v1/ForgotPassword")]
        public async Task<ServiceResponse<bool>> ForgotPassword([FromBody] LoginModel data)
        {
            string userId = data.userId;
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                bool user = await _AuthService.ForgotPassword(userId);
                serviceResponse.result = user;
                if (user)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Password_Reset_Unsuccessful";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "User_Login_Failed";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }

            return serviceResponse;
        }

        /// <summary>
        /// The leading ~ makes this route ignore the controller prefix, so it resolves to
        /// upload/Auth/v1/ProfileImageUpload; the [controller] token is still replaced.
        /// </summary>
        [Authorize("")]
        [HttpPost("~/upload/[controller]/v1/ProfileImageUpload")]
        public async Task<ServiceResponse<string>> ProfileImageUpload([FromForm] IFormFile file)
        {
            ServiceResponse<string> serviceResponse = new ServiceResponse<string>();
            // This parse sits before the try, so a missing or malformed user id claim escapes as
            // an unhandled exception instead of an Error envelope.
            var userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
            try
            {
                // The service builds the whole envelope, including its status, and this action
                // passes it back unchanged on success.
                serviceResponse = await _AuthService.ProfileImageUpload(userId, file);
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
        /// Limited to the Admin and Assistant roles. The creator and educator ids come from the
        /// body, not from claims.
        /// </summary>
        [Authorize("Admin,Assistant")]
        [HttpPost("v1/GenerateSubsCode")]
        public async Task<ServiceResponse<string>> GenerateSubsCode([FromBody] SubscriptionModel createSubscription)
        {
            ServiceResponse<string> serviceResponse = new ServiceResponse<string>();
            string createdby = createSubscription.createdby;
            string educatorId = createSubscription.educatorId;
            try
            {
                string subsid = await _AuthService.GenerateSubsCode(createdby, educatorId);

                // Only an empty string counts as failure. A null code does not equal "", so it
                // would be sent as Created with a null result.
                if (subsid != "")
                {
                    serviceResponse.result = subsid;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Created;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Subscription_Code_Generation_Error";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }
        /// <summary>
        /// Limited to the User role. The renewal is tied to the caller's own id, and the order
        /// detail returned by the service goes back with Created status.
        /// </summary>
        [Authorize("User")]
        [HttpPost("v1/RenewalSubsCode")]
        public async Task<ServiceResponse<OrderModel>> RenewalSubsCode([FromBody] SubscriptionModel subscription)
        {
            ServiceResponse<OrderModel> serviceResponse = new ServiceResponse<OrderModel>();
            // Parsed outside the try, so a claim failure is not turned into an Error envelope.
            Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
            try
            {

                OrderModel orderDetail = await _AuthService.RenewSubsCode(userId , subscription.subsCode);

                serviceResponse.result = orderDetail;
                serviceResponse.apiResponseStatus = APIResponseStatus.Created;
                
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
        /// Synchronous, with no Authorize attribute. A false result is sent as Error with
        /// Record_Not_Found, while result still holds false.
        /// </summary>
        [HttpPost("v1/ValidateSubscriptions")]
        public ServiceResponse<bool> validateSubscription([FromBody] SubscriptionModel subscription)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                bool isValid = _AuthService.validateSubsCode(subscription.subsCode);

                serviceResponse.result = isValid;
                if (isValid)
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    serviceResponse.ErrorMessage = "Record_Not_Found";
                }
            }
            catch (Exception ex)
            {
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                _logger.LogError(ex, ex.Message);
            }

            return serviceResponse;
        }

        /// <summary>
        /// Limited to the Admin role. The admin's own id is passed to the service next to the
        /// update data.
        /// </summary>
        [Authorize("Admin")]
        [HttpPost("v1/UpdateSubsCode")]
        public async Task<ServiceResponse<bool>> UpdateSubsCode([FromBody] SubscriptionUpdateModel updateSubscription)
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();

            try
            {
                var userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                bool resultData = await _AuthService.UpdateSubsCode(updateSubscription, userId);
                serviceResponse.result = resultData;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // Only these two exact service messages reach the client; any other exception text
                // is replaced by Error_In_Update. If the wording changes in the service, clients
                // get the generic key instead.
                if (ex.Message == "Record not found to update" || ex.Message == "Nothing to update")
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
        /// Acts only for the caller's own id from its claims, and uses the same message filter as
        /// the subscription update.
        /// </summary>
        [Authorize("")]
        [HttpPost("v1/AcceptTermsCondition")]
        public async Task<ServiceResponse<bool>> AcceptTermsCondition()
        {
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();

            try
            {
                var userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                var resultData = await _AuthService.AcceptTermsCondition(userId);
                serviceResponse.result = resultData;
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Record not found to update" || ex.Message == "Nothing to update")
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
        /// Synchronous. The role id comes from the route, not from the caller's claims.
        /// </summary>
        [Authorize("")]
        [HttpGet("v1/GetMenu/{roleId}")]
        public ServiceResponse<List<RoleBasedMenu>> GetMenu(int roleId)
        {
            ServiceResponse<List<RoleBasedMenu>> serviceResponse = new ServiceResponse<List<RoleBasedMenu>>();

            try
            {
                var resultData = _AuthService.generateMenu(roleId);

                // Null and empty lists both go to the else branch. They still report Success, with
                // Record_Not_Found as ErrorMessage and the null or empty list as result.
                if (resultData != null && resultData.Any())
                {
                    serviceResponse.result = resultData;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.result = resultData;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                    serviceResponse.ErrorMessage = "Record_Not_Found";
                }
            }
            catch (Exception ex)
            {
                // Unlike the other actions, the exception is rethrown rather than returned in the
                // envelope, and it is not logged here.
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                throw ex;
            }

            return serviceResponse;
        }
    }
}
