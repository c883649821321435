/*
 * Runs account, login and subscription workflows on top of the repositories, each change saved by
 * its own SaveChangesManaged call, so a multi-step operation writes in several separate saves. A
 * subscription starts when GenerateSubsCode stores a code in the Created state, and RegisterUser
 * claims it for a new patient, who stays inactive. GenerateOrder or RenewSubsCode places a gateway
 * order, records it as a transaction and marks the subscription Processing or ProcessingRenewed.
 * CapturePayment then captures the payment, activates or renews the subscription, activates the
 * patient and notifies educator and doctor, while ProcessSettlement later copies settlement lines
 * onto matching transactions.
 */
using AutoMapper;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.Model;
using FenreVel.ModelValidators;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MlkPwgen;
using Newtonsoft.Json;
using Razorpay.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace FenreVel.BAL
{
    /// <summary>
    /// Registration, log-in, passwords, subscriptions and their payments, menus and terms.
    /// Payments go through the payment gateway client with the PaymentGateway:* settings.
    /// </summary>
    public class AuthService : BaseService, IAuthService
    {
        private readonly ILogger<AuthService> _logger;
        private readonly IMapper _mapper;
        private readonly IConfiguration _configuration;
        private readonly IUserProfileRepository _userProfileRepository;
        private readonly ISubscriptionDtlsRepository _subscriptionDtlsRepository;
        private readonly ITransactionDtlsRepository _transactionDtlsRepository;
        private readonly IVistorPatientMapRepository _vistorPatientMapRepository;
        private readonly IPatientCaseHistoryRepository _patientCaseRepo;
        private readonly IMenuItemRepository _menuItemRepository;
        private readonly IMenuIRoleMapRepository _menuIRoleMapRepository;
        private readonly ITermsConditionMstRepository _termsConditionMstRepository;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        private readonly INotificationService _notificationService;
        private readonly IAppMDataService _appMDataService;

        public AuthService(ILogger<AuthService> logger, IMapper mapper, IConfiguration configuration,
            IUserProfileRepository userProfileRepository, ISubscriptionDtlsRepository subscriptionDtlsRepository,
            ITransactionDtlsRepository transactionDtlsRepository, IVistorPatientMapRepository vistorPatientMapRepository,
            IPatientCaseHistoryRepository patientCaseRepo, IMenuItemRepository menuItemRepository,
            IMenuIRoleMapRepository menuIRoleMapRepository, ITermsConditionMstRepository termsConditionMstRepository,
            IEvmebexUtilityService evmebexUtilityService, INotificationService notificationService, IAppMDataService appMDataService)
        {
            _logger = logger;
            _mapper = mapper;
            _configuration = configuration;
            _userProfileRepository = userProfileRepository;
            _subscriptionDtlsRepository = subscriptionDtlsRepository;
            _transactionDtlsRepository = transactionDtlsRepository;
            _vistorPatientMapRepository = vistorPatientMapRepository;
            _patientCaseRepo = patientCaseRepo;
            _menuItemRepository = menuItemRepository;
            _menuIRoleMapRepository = menuIRoleMapRepository;
            _termsConditionMstRepository = termsConditionMstRepository;
            _evmebexUtilityService = evmebexUtilityService;
            _notificationService = notificationService;
            _appMDataService = appMDataService;
        }

        #region Registration

        public async Task<Guid> RegisterUser(RegisterUserProfileModel userProfModel)
        {
            // Only the RegisterAll rule set runs, and every failing message is passed on in the
            // exception.
            var validationResult = new RegisterUserProfileModelValidator().Validate(userProfModel, options => options.IncludeRuleSets("RegisterAll"));
            if (!validationResult.IsValid)
            {
                throw new EvmebexException(ErrorMessages.Validation_Failed, validationResult.Errors.Select(e => e.ErrorMessage).ToList());
            }
            // An email already on any profile, active or not, blocks registration before anything
            // is written.
            if (await _userProfileRepository.GetSingleAysnc(u => u.Email == userProfModel.Email) != null)
            {
                throw new EvmebexException(ErrorMessages.Error_Duplicate_Email);
            }

            // GetHashCode on an int-backed enum returns its numeric value, which is how enum
            // members are compared with the int columns throughout.
            bool isPatient = userProfModel.UserType == UserTypeEnum.Patients.GetHashCode();
            SubscriptionDtls subscription = null;
            if (isPatient)
            {
                // The code must be unclaimed and still Created; otherwise nothing is saved and
                // Record_Not_Found is thrown.
                subscription = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.SubsCode == userProfModel.SubsCode
                    && s.State == SubscriptionStatus.Created.GetHashCode() && s.PatientId == null);
                if (subscription == null)
                {
                    throw new EvmebexException(ErrorMessages.Record_Not_Found);
                }
            }

            DateTime ctime = DateTime.UtcNow;
            UserProfile userProfile = _mapper.Map<UserProfile>(userProfModel);
            userProfile.UserId = Guid.NewGuid();
            // The next public id is the current maximum plus one, e.g. 1041 gives 1042.
            userProfile.UserPublicId = await _userProfileRepository.GetMaxUserPublicId() + 1;
            // A patient stays inactive until the payment for the subscription is captured.
            userProfile.IsActive = !isPatient;
            // Keeps the criticality given at registration alongside the current one.
            userProfile.CriticalityStatusInitial = userProfile.CriticalityStatus;
            userProfile.CreatedOn = ctime;
            // Self-registration, so the creator is the new user.
            userProfile.CreatedBy = userProfile.UserId;
            _userProfileRepository.Add(userProfile);
            _userProfileRepository.SaveChangesManaged();

            if (isPatient)
            {
                // Setting PatientId claims the code, so validateSubsCode and later RegisterUser
                // calls no longer accept it.
                subscription.PatientId = userProfile.UserId;
                subscription.ModifiedBy = userProfile.UserId;
                subscription.ModifiedOn = ctime;
                _subscriptionDtlsRepository.Update(subscription);
                _subscriptionDtlsRepository.SaveChangesManaged();
            }
            else if (userProfile.UserType == UserTypeEnum.Educator.GetHashCode())
            {
                // An educator's registration is announced to the account at
                // AppConstants.Doctor_User_GUID, with the educator as creator.
                await Notify(Guid.Parse(AppConstants.Doctor_User_GUID), userProfile.UserId,
                    string.Format(NotificationMessages.Educator_Registration_Notification_Doctor, userProfile.Email));
            }
            return userProfile.UserId;
        }

        public async Task<Guid> RegisterVisitor(Guid createdBy, VisitorModel userProfModel)
        {
            if (await _userProfileRepository.GetSingleAysnc(u => u.Email == userProfModel.Email) != null)
            {
                throw new EvmebexException(ErrorMessages.Error_Duplicate_Email);
            }
            // Only active links count; with Maximum_Visitor_Count at 10 (also the fallback), a
            // patient with 10 active visitors gets no more.
            int activeVisitors = _vistorPatientMapRepository.GetAllByCondition(v => v.PatientId == userProfModel.PatientId && v.IsActive == true).Count();
            if (activeVisitors >= await GetSettingAsync(AppConstants.Maximum_Visitor_Count, 10))
            {
                throw new EvmebexException(ErrorMessages.Max_Visitor_Exceeded);
            }

            DateTime ctime = DateTime.UtcNow;
            // A 10-character generated password is stored on the profile and sent in the welcome
            // mail, the only place the visitor is told it.
            string password = PasswordGenerator.Generate(10);
            UserProfile visitor = _mapper.Map<UserProfile>(userProfModel);
            visitor.UserId = Guid.NewGuid();
            visitor.UserPublicId = await _userProfileRepository.GetMaxUserPublicId() + 1;
            visitor.UserType = UserTypeEnum.Visitor.GetHashCode();
            visitor.RoleId = RoleEnum.Visitor.GetHashCode();
            visitor.Password = password;
            visitor.IsActive = true;
            visitor.CreatedOn = ctime;
            visitor.CreatedBy = createdBy;
            _userProfileRepository.Add(visitor);
            _userProfileRepository.SaveChangesManaged();

            // This link to the patient is what LoginUser reads to fill the visitor's
            // PatientUserId.
            _vistorPatientMapRepository.Add(new VistorPatientMap
            {
                VisitorId = visitor.UserId,
                PatientId = userProfModel.PatientId,
                IsActive = true,
                CreatedOn = ctime,
                CreatedBy = createdBy
            });
            _vistorPatientMapRepository.SaveChangesManaged();

            // The template gets the email as {0} and the password as {1}.
            string body = string.Format(_configuration.GetValue<string>("MailBody:visitorRegistration"), visitor.Email, password);
            await _evmebexUtilityService.SendMailAsync("Evmebex_Visitor Registration", body, visitor.Email);
            return visitor.UserId;
        }

        #endregion Registration

        #region Log-in and passwords

        public async Task<LoginReturnModel> LoginUser(string userid, string password)
        {
            // Only active users match, so a patient cannot log in until CapturePayment activates
            // them; any mismatch returns null without saying why.
            var user = await _userProfileRepository.GetSingleAysnc(u => u.Email == userid && u.Password == password && u.IsActive == true);
            if (user == null)
            {
                return null;
            }

            bool isPatient = user.UserType == UserTypeEnum.Patients.GetHashCode();
            // Patients get the subtype carrying the form flags, cast back further down.
            LoginReturnModel loginReturn = isPatient ? new PatientLoginReturnModel() : new LoginReturnModel();
            loginReturn.UserId = user.UserId.ToString();
            loginReturn.UserType = user.UserType;
            loginReturn.Email = user.Email;
            loginReturn.RoleId = user.RoleId;
            // The role name is the RoleEnum member name; an id with no member gives its number as
            // text.
            loginReturn.RoleName = ((RoleEnum)user.RoleId).ToString();
            loginReturn.UserPublicId = user.UserPublicId;
            loginReturn.LoginUserName = _mapper.Map<RegisterUserProfileModel>(user).FullName;
            var rootDoctor = await _userProfileRepository.GetSingleAysnc(u => u.UserId == Guid.Parse(AppConstants.Doctor_User_GUID));
            loginReturn.DoctorUserId = AppConstants.Doctor_User_GUID;
            // A missing doctor account leaves the name empty while DoctorUserId is still set.
            loginReturn.DoctorName = rootDoctor == null ? "" : _mapper.Map<RegisterUserProfileModel>(rootDoctor).FullName;
            if (user.UserType == UserTypeEnum.Visitor.GetHashCode())
            {
                var visitorPatientMap = await _vistorPatientMapRepository.GetSingleAysnc(v => v.VisitorId == user.UserId);
                // Null when the visitor has no link.
                loginReturn.PatientUserId = visitorPatientMap?.PatientId.ToString();
            }
            var latestTerms = LatestTerms();
            // With no terms stored nothing needs agreeing; otherwise any version other than the
            // latest asks again.
            loginReturn.IsTermsConditionNeedToAgree = latestTerms != null && latestTerms.Version != user.TermConditionVersion;
            loginReturn.IsSuperAdmin = user.UserId == Guid.Parse(AppConstants.Super_Admin_User_GUID);
            // Only the object key is stored; a presigned URL is made on every login.
            loginReturn.ProfilePhotoUrl = user.ProfilePhotoUrl != null
                ? _evmebexUtilityService.GeneratePreSignedURL(_configuration.GetValue<string>("AWS:ProfileBucket"), user.ProfilePhotoUrl) : "";

            if (isPatient)
            {
                var patientLogin = (PatientLoginReturnModel)loginReturn;
                var subscription = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.PatientId == user.UserId && s.IsLatest == true);
                patientLogin.SubsCode = subscription?.SubsCode;
                // The forms still to fill, worked out as RegisterMedicalLog works them out.
                var caseHistory = await _patientCaseRepo.GetSingleAysnc(p => p.PatientId == user.UserId);
                patientLogin.ShowMedicalLogForm = caseHistory == null;
                // Without a case history every form is shown; with one, each form shows while its
                // log is missing and it applies: erectile unless the gender is Female, smoking
                // only if DoSmoke, alcohol only if DoDrink.
                patientLogin.ShowDepressionForm = caseHistory == null || caseHistory.DepressionLog == null;
                patientLogin.ShowErectileForm = caseHistory == null || (caseHistory.ErectileLog == null && caseHistory.Gender != (int)GenderEnum.Female);
                patientLogin.ShowSmokingForm = caseHistory == null || (caseHistory.SmokeLog == null && caseHistory.DoSmoke);
                patientLogin.ShowAlcoholForm = caseHistory == null || (caseHistory.AlcoholLog == null && caseHistory.DoDrink);
            }
            return loginReturn;
        }

        public async Task<bool> ResetPassword(string userid, string oldpassword, string newpassword)
        {
            var user = await _userProfileRepository.GetSingleAysnc(u => u.Email == userid && u.Password == oldpassword);
            // Email and old password must match; a null or empty new password also gives false,
            // and nothing is changed.
            if (user == null || string.IsNullOrEmpty(newpassword))
            {
                return false;
            }
            user.Password = newpassword;
            user.ModifiedBy = user.UserId;
            user.ModifiedOn = DateTime.UtcNow;
            _userProfileRepository.Update(user);
            _userProfileRepository.SaveChangesManaged();
            return true;
        }

        public async Task<bool> ForgotPassword(string userid)
        {
            var user = await _userProfileRepository.GetSingleAysnc(u => u.Email == userid);
            if (user == null)
            {
                return false;
            }
            // The new password is saved before the mail is sent, so if sending throws, the old
            // password no longer works.
            user.Password = PasswordGenerator.Generate(10);
            user.ModifiedBy = user.UserId;
            user.ModifiedOn = DateTime.UtcNow;
            _userProfileRepository.Update(user);
            _userProfileRepository.SaveChangesManaged();

            string body = string.Format(_configuration.GetValue<string>("MailBody:forgotPassword"), user.Email, user.Password);
            await _evmebexUtilityService.SendMailAsync("Evmebex_Password Reset", body, user.Email);
            return true;
        }

        public async Task<Common.ServiceResponse<string>> ProfileImageUpload(Guid userId, IFormFile file)
        {
            var serviceResponse = new Common.ServiceResponse<string>();
            string bucketName = _configuration.GetValue<string>("AWS:ProfileBucket");
            using (var memoryStream = new MemoryStream())
            {
                // The whole file is read into memory first, so its size is known only after
                // reading.
                await file.CopyToAsync(memoryStream);
                // Files under 2,097,152 bytes are accepted; larger ones get an Error response and
                // nothing is uploaded or saved.
                if (memoryStream.Length < 2097152)
                {
                    var user = await _userProfileRepository.GetSingleAysnc(u => u.UserId == userId);
                    // The key is the user id followed by the original extension, e.g. .png, so the
                    // same user and extension always give the same key.
                    string key = userId + new FileInfo(file.FileName).Extension;
                    await _evmebexUtilityService.UploadFileS3Async(memoryStream, bucketName, key);

                    // Only the key is stored; URLs are presigned from it when needed, as here and
                    // in LoginUser.
                    user.ProfilePhotoUrl = key;
                    user.ModifiedBy = userId;
                    user.ModifiedOn = DateTime.UtcNow;
                    _userProfileRepository.Update(user);
                    _userProfileRepository.SaveChangesManaged();

                    serviceResponse.result = _evmebexUtilityService.GeneratePreSignedURL(bucketName, key);
                    serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                }
                else
                {
                    serviceResponse.ErrorMessage = ErrorMessages.File_Size_Limit_Exceeded;
                    serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                }
            }
            return serviceResponse;
        }

        public async Task<bool> AcceptTermsCondition(Guid userid)
        {
            var user = await _userProfileRepository.GetSingleAysnc(u => u.UserId == userid);
            var latestTerms = LatestTerms();
            // A missing user or no terms at all throws instead of returning false.
            if (user == null || latestTerms == null)
            {
                throw new Exception(ErrorMessages.Record_not_found_to_update);
            }
            // LoginUser compares this version with the latest terms to decide whether agreement is
            // needed again.
            user.TermConditionVersion = latestTerms.Version;
            user.ModifiedBy = userid;
            user.ModifiedOn = DateTime.UtcNow;
            _userProfileRepository.Update(user);
            _userProfileRepository.SaveChangesManaged();
            return true;
        }

        public List<RoleBasedMenu> generateMenu(int RoleId)
        {
            // Ids of the menu items mapped to the role.
            var menuIds = _menuIRoleMapRepository.GetAllByCondition(m => m.role_id == RoleId).Select(m => m.menu_item_id).ToList();
            // Items are materialized before projection, then ordered by rank, so each child list
            // built below also keeps rank order.
            var menus = _menuItemRepository.GetAllByCondition(m => menuIds.Contains(m.id)).ToList()
                .Select(m => new RoleBasedMenu { id = m.id, menu_name = m.menu_name, link_url = m.link_url, rank = m.rank, parent_id = m.parent_id })
                .OrderBy(m => m.rank).ToList();
            foreach (var menu in menus)
            {
                // Children are the same objects as entries in the list, so the tree nests to any
                // depth; an item whose parent is not mapped to the role appears nowhere in the
                // result.
                menu.child_menu = menus.Where(m => m.parent_id == menu.id).ToList();
            }
            // Only top-level items are returned; children are reached through child_menu.
            return menus.Where(m => m.parent_id == null).ToList();
        }

        #endregion Log-in and passwords

        #region Subscriptions and payments

        public async Task<string> GenerateSubsCode(string createdby, string educatorId)
        {
            // Numbered by the count of all subscriptions plus one: with 41 stored, the code is the
            // prefix followed by 0042; padding only ensures four digits, so the ten-thousandth has
            // five.
            int subscriptionNumber = _subscriptionDtlsRepository.GetAllByCondition(s => true).Count() + 1;
            // Guid.Parse throws a FormatException if createdby or educatorId is not a Guid string.
            var subscription = new SubscriptionDtls
            {
                SubscriptionId = Guid.NewGuid(),
                SubsCode = AppConstants.Subscription_Prefix + subscriptionNumber.ToString().PadLeft(4, '0'),
                DoctorId = Guid.Parse(AppConstants.Doctor_User_GUID),
                EducatorId = Guid.Parse(educatorId),
                IsLatest = true,
                State = SubscriptionStatus.Created.GetHashCode(),
                SubsAmount = await GetSettingAsync(AppConstants.Subscription_Amount, 0),
                SubsDays = (int)await GetSettingAsync(AppConstants.Subscription_ActiveDays, 0),
                CreatedOn = DateTime.UtcNow,
                CreatedBy = Guid.Parse(createdby)
            };
            _subscriptionDtlsRepository.Add(subscription);
            _subscriptionDtlsRepository.SaveChangesManaged();
            return subscription.SubsCode;
        }

        public bool validateSubsCode(string subsCode)
        {
            // The same condition RegisterUser uses for patients, so true means that check would
            // pass.
            return _subscriptionDtlsRepository.GetSingle(s => s.SubsCode == subsCode
                && s.State == SubscriptionStatus.Created.GetHashCode() && s.PatientId == null) != null;
        }

        public async Task<bool> UpdateSubsCode(SubscriptionUpdateModel updateSubscription, Guid modifiedBy)
        {
            var subscription = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.SubscriptionId == updateSubscription.SubscriptionId);
            if (subscription == null)
            {
                throw new Exception(ErrorMessages.Record_not_found_to_update);
            }
            // An educator change needs a value that differs from the stored one; a State of 0
            // means leave the state alone.
            bool educatorChanged = updateSubscription.EducatorId.HasValue && updateSubscription.EducatorId != subscription.EducatorId;
            bool stateChanged = updateSubscription.State != 0 && updateSubscription.State != subscription.State;
            // Resending values already stored throws rather than saving an unchanged row.
            if (!educatorChanged && !stateChanged)
            {
                throw new Exception("Nothing to update");
            }
            if (educatorChanged)
            {
                subscription.EducatorId = updateSubscription.EducatorId;
            }
            if (stateChanged)
            {
                subscription.State = updateSubscription.State;
            }
            subscription.ModifiedBy = modifiedBy;
            subscription.ModifiedOn = DateTime.UtcNow;
            _subscriptionDtlsRepository.Update(subscription);
            _subscriptionDtlsRepository.SaveChangesManaged();
            return true;
        }

        public IQueryable<SubscriptionDtlsModel> getAllSubscription(int userType, Guid? userId)
        {
            Expression<Func<SubscriptionDtls, bool>> condition;
            if (userType == UserTypeEnum.Doctor.GetHashCode())
            {
                // userId must be given for doctors; Value throws on null.
                Guid? doctorId = EvmebexCommonUtility.GetImpersonatedDoctorId(userId.Value);
                condition = s => s.DoctorId == doctorId;
            }
            else if (userType == UserTypeEnum.Educator.GetHashCode())
            {
                // Educators see the subscriptions assigned to them; every other user type is
                // filtered by PatientId.
                condition = s => s.EducatorId == userId;
            }
            else
            {
                condition = s => s.PatientId == userId;
            }
            // Blocks on the async setting lookup; the reminder window falls back to 7 days.
            double remindDays = GetSettingAsync(AppConstants.Subscription_Due_In_Notification, 7).GetAwaiter().GetResult();
            DateTime renewalFrom = DateTime.UtcNow.AddDays(remindDays);
            var subscriptions = _mapper.Map<List<SubscriptionDtlsModel>>(_subscriptionDtlsRepository.GetSubscriptionDtls(condition));
            foreach (var subscription in subscriptions)
            {
                // With a 7-day window, a subscription ending in 5 days or already ended can be
                // renewed, one ending in 20 days cannot, and one without an end date never can.
                subscription.RenewalActive = subscription.EndDate.HasValue && subscription.EndDate <= renewalFrom;
            }
            // The list is already loaded, so further queries on the result run in memory.
            return subscriptions.AsQueryable();
        }

        public OrderModel GenerateOrder(Guid userId, string SubsCode)
        {
            var subscription = _subscriptionDtlsRepository.GetSingle(s => s.PatientId == userId && s.SubsCode == SubsCode && s.IsLatest == true);
            // Moves the patient's latest subscription with this code to Processing through
            // CreateOrder.
            return CreateOrder(userId, subscription, SubscriptionStatus.Processing);
        }

        public async Task<OrderModel> RenewSubsCode(Guid createdby, string subsCode)
        {
            var subscription = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.PatientId == createdby && s.SubsCode == subsCode && s.IsLatest == true);
            if (subscription == null)
            {
                throw new EvmebexException(ErrorMessages.No_Active_Subscription_Found);
            }
            // ProcessingRenewed is what later makes CapturePayment mark the subscription Renewed
            // instead of Activated.
            return CreateOrder(createdby, subscription, SubscriptionStatus.ProcessingRenewed);
        }

        /// <summary>
        /// Orders the subscription's amount at the gateway, records the order as a transaction and
        /// moves the subscription to the given processing state.
        /// </summary>
        private OrderModel CreateOrder(Guid userId, SubscriptionDtls subscription, SubscriptionStatus processingState)
        {
            var user = _mapper.Map<RegisterUserProfileModel>(_userProfileRepository.GetSingle(u => u.UserId == userId));
            string keyId = _configuration.GetValue<string>("PaymentGateway:KeyId");
            string currency = _configuration.GetValue<string>("PaymentGateway:Currency");
            // The gateway order is placed first, passing the subscription code; if that call
            // throws, no transaction or state change is saved.
            string orderId = GatewayClient().CreateOrder(subscription.SubsAmount, currency, subscription.SubsCode);
            DateTime ctime = DateTime.UtcNow;

            _transactionDtlsRepository.Add(new TransactionDtls
            {
                OrderId = orderId,
                OrderAmount = (int)subscription.SubsAmount,
                UserId = userId,
                SubsCode = subscription.SubsCode,
                CreatedOn = ctime,
                CreatedBy = userId
            });
            _transactionDtlsRepository.SaveChangesManaged();

            // The state changes only after the transaction row is saved.
            subscription.State = processingState.GetHashCode();
            subscription.ModifiedBy = userId;
            subscription.ModifiedOn = ctime;
            _subscriptionDtlsRepository.Update(subscription);
            _subscriptionDtlsRepository.SaveChangesManaged();

            // The client gets the key id for checkout, not the secret, along with the payer
            // details and the full amount.
            return new OrderModel
            {
                orderId = orderId,
                razorpayKey = keyId,
                amount = subscription.SubsAmount,
                currency = currency,
                name = user.FullName,
                email = user.Email,
                contactNumber = user.PhoneNo,
                address = user.FullAddress,
                description = "Subscription " + subscription.SubsCode
            };
        }

        public async Task<bool> CapturePayment(string userId, string paymentId, string orderId)
        {
            // Guid.Parse throws a FormatException for a malformed user id.
            Guid patientId = Guid.Parse(userId);
            // The lookup only finds an order recorded for this same user.
            var transaction = await _transactionDtlsRepository.GetSingleAysnc(t => t.OrderId == orderId && t.UserId == patientId);
            if (transaction == null)
            {
                throw new EvmebexException(ErrorMessages.Record_Not_Found);
            }
            string captureStatus = GatewayClient().CapturePayment(paymentId, orderId);
            // Only the exact status "captured" counts as success.
            bool captured = captureStatus == "captured";
            DateTime ctime = DateTime.UtcNow;

            transaction.PaymentId = paymentId;
            transaction.CaptureStatus = captureStatus;
            // A failed capture is still recorded, with its status and a captured amount of 0, and
            // the subscription and user are left as they were.
            transaction.CapturedAmount = captured ? transaction.OrderAmount : 0;
            transaction.IsSuccess = captured;
            transaction.ModifiedBy = patientId;
            transaction.ModifiedOn = ctime;
            _transactionDtlsRepository.Update(transaction);
            _transactionDtlsRepository.SaveChangesManaged();
            if (!captured)
            {
                return false;
            }

            var subscription = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.PatientId == patientId && s.SubsCode == transaction.SubsCode && s.IsLatest == true);
            // Renewal is recognised by the ProcessingRenewed state that RenewSubsCode set through
            // CreateOrder.
            bool isRenewal = subscription.State == SubscriptionStatus.ProcessingRenewed.GetHashCode();
            // The current ActiveDays setting wins; the days stored on the subscription are only
            // the fallback.
            int days = (int)await GetSettingAsync(AppConstants.Subscription_ActiveDays, subscription.SubsDays);
            subscription.State = (isRenewal ? SubscriptionStatus.Renewed : SubscriptionStatus.Activated).GetHashCode();
            subscription.StartDate = ctime;
            // The period counts from capture time, e.g. 30 days runs to 30 days after capture, so
            // a renewal does not add onto the old end date.
            subscription.EndDate = ctime.AddDays(days);
            subscription.SubsDays = days;
            subscription.IsLatest = true;
            subscription.ModifiedBy = patientId;
            subscription.ModifiedOn = ctime;
            _subscriptionDtlsRepository.Update(subscription);
            _subscriptionDtlsRepository.SaveChangesManaged();

            var patient = await _userProfileRepository.GetSingleAysnc(u => u.UserId == patientId);
            // Activating the profile is what lets a newly registered patient log in.
            patient.IsActive = true;
            patient.ModifiedBy = patientId;
            patient.ModifiedOn = ctime;
            _userProfileRepository.Update(patient);
            _userProfileRepository.SaveChangesManaged();

            // The patient's email and the code are passed as the first and second format
            // arguments, and educator and doctor get the same text.
            string message = string.Format(isRenewal ? NotificationMessages.Patient_Renewal_Notification_Educator_Doctor
                : NotificationMessages.Patient_Registration_Notification_Educator_Doctor, patient.Email, subscription.SubsCode);
            // Value throws if either id is null; by then the activation is already saved.
            await Notify(subscription.EducatorId.Value, patientId, message);
            await Notify(subscription.DoctorId.Value, patientId, message);
            return true;
        }

        public async Task<string> ProcessSettlement()
        {
            // Parses the gateway's settlement list; only lines with a payment id are considered.
            var settlements = JsonConvert.DeserializeObject<SettlementResponseModel>(GatewayClient().FetchSettlements());
            int settled = 0;
            foreach (var item in settlements.items.Where(i => i.payment_id != null))
            {
                // Lines are matched on the payment id CapturePayment stored; unmatched lines are
                // skipped and not counted.
                var transaction = await _transactionDtlsRepository.GetSingleAysnc(t => t.PaymentId == item.payment_id);
                if (transaction == null)
                {
                    continue;
                }
                transaction.SettlementType = item.type;
                transaction.SettlementId = item.settlement_id;
                transaction.SettlementUtr = item.settlement_utr;
                transaction.PaymentMethod = item.method;
                transaction.CardType = item.card_type;
                transaction.SettlementAmount = item.amount;
                transaction.IsSettled = item.settled;
                transaction.SettlementOnHold = item.on_hold;
                // settled_at is Unix seconds, converted to UTC; any fraction is dropped by the
                // cast.
                transaction.SettledAt = item.settled_at.HasValue ? DateTimeOffset.FromUnixTimeSeconds((long)item.settled_at.Value).UtcDateTime : (DateTime?)null;
                // Changes here are attributed to the account at AppConstants.System_User_GUID.
                transaction.ModifiedBy = Guid.Parse(AppConstants.System_User_GUID);
                transaction.ModifiedOn = DateTime.UtcNow;
                _transactionDtlsRepository.Update(transaction);
                // Each line is saved on its own, so a failure part-way keeps the lines already
                // written.
                _transactionDtlsRepository.SaveChangesManaged();
                settled++;
            }
            // count is the gateway's total, which can exceed the recorded number, e.g. "3 of 5
            // settlement lines recorded".
            return string.Format("{0} of {1} settlement lines recorded", settled, settlements.count);
        }

        #endregion Subscriptions and payments

        private TermsConditionMst LatestTerms()
        {
            // Latest means the highest Id, not the highest Version.
            return _termsConditionMstRepository.GetAllByCondition(t => true).OrderByDescending(t => t.Id).FirstOrDefault();
        }

        private RazorpayClient GatewayClient()
        {
            // A new gateway client is built from the configured key id and secret on every call.
            return new RazorpayClient(_configuration.GetValue<string>("PaymentGateway:KeyId"), _configuration.GetValue<string>("PaymentGateway:KeySecret"));
        }

        /// <summary>
        /// A global setting as a number; a missing or non-numeric one gives the fallback.
        /// </summary>
        private async Task<double> GetSettingAsync(long appGlobalSettingsId, double fallback)
        {
            var setting = await _appMDataService.GetAppGlobalSettingsById(appGlobalSettingsId);
            // Uses double.TryParse with the current culture: "7" gives 7, while a missing setting
            // or "abc" gives the fallback.
            return double.TryParse(setting?.EntityValue, out double value) ? value : fallback;
        }

        private async Task Notify(Guid notifyUser, Guid createdBy, string message)
        {
            // Every notification is of the System type, with the acting user as creator.
            await _notificationService.AddUpdateNotification(new NotificationDetailsModel
            {
                NotificationType = NotificationTypeEnum.System.GetHashCode(),
                NotificationMessage = message,
                NotifyUser = notifyUser,
                CreatedBy = createdBy
            });
        }
    }
}
