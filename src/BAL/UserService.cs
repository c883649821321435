/*
 * Handles user records for each role: it lists educators, patients and visitors, changes active
 * and criticality status, edits profile and educator detail fields, builds role-specific profile
 * views, stores one feedback row per user, loads the terms text and decides whether a user may see
 * a patient. Most methods read an entity through a repository, change the tracked object, then
 * call Update and SaveChangesManaged. Writes that touch more than one row, or that send
 * notifications, run inside the repository's execution strategy with a managed transaction that is
 * committed or rolled back as one unit. When a status change turns a user inactive, the token
 * helper is asked to invalidate that user's logins after the save, so deactivation also ends
 * existing sessions. Patient and doctor links come from the latest subscription rows (IsLatest),
 * and visitor links come from the visitor–patient map.
 */
using AutoMapper;
using FenreVel.Authentication;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.DAL.Projections;
using FenreVel.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MlkPwgen;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace FenreVel.BAL
{
    /// <summary>
    /// The fields are set once in the constructor and shared by every call; no per-request data is
    /// kept between calls.
    /// </summary>
    public class UserService : BaseService, IUserService
    {
        private readonly ILogger<UserService> _logger;
        private readonly IUserProfileRepository _userProfileRepository;
        private readonly IPatientCaseHistoryRepository _patientCaseRepo;
        private readonly ISubscriptionDtlsRepository _subscriptionDtlsRepository;
        private readonly IVistorPatientMapRepository _vistorPatientMapRepository;
        private readonly IMedicalHistoryRepository _medicalHistoryRepository;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        private readonly IUserFeedbackRepository _userFeedbackRepository;
        private readonly INotificationService _notificationService;
        private readonly IConfiguration _configuration;
        private readonly ITokenHelper _tokenHelper;
        private readonly IAppMDataService _appMDataService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Each dependency is stored without a null check, so a missing registration only fails on
        /// the first method that uses it.
        /// </summary>
        public UserService(ILogger<UserService> logger, IMapper mapper, IUserProfileRepository userProfileRepository, IPatientCaseHistoryRepository patientCaseRepo,
            IVistorPatientMapRepository vistorPatientMapRepository, IMedicalHistoryRepository medicalHistoryRepository, ISubscriptionDtlsRepository subscriptionDtlsRepository,
            IUserFeedbackRepository userFeedbackRepository, IEvmebexUtilityService evmebexUtilityService, INotificationService notificationService, IConfiguration configuration,
            ITokenHelper tokenHelper, IAppMDataService appMDataService)
        {
            _userProfileRepository = userProfileRepository;
            _patientCaseRepo = patientCaseRepo;
            _subscriptionDtlsRepository = subscriptionDtlsRepository;
            _vistorPatientMapRepository = vistorPatientMapRepository;
            _medicalHistoryRepository = medicalHistoryRepository;
            _userFeedbackRepository = userFeedbackRepository;
            _evmebexUtilityService = evmebexUtilityService;
            _notificationService = notificationService;
            _mapper = mapper;
            _configuration = configuration;
            _tokenHelper = tokenHelper;
            _appMDataService = appMDataService;
            _logger = logger;
        }

        /// <summary>
        /// Returns List of All Educators.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<EducatorModel> GetAllEducators()
        {
            List<EducatorModel> educators = null;

            // Enum values are compared through GetHashCode, which for an int-backed enum yields
            // its numeric value, so this matches the stored integer user type.
            var retValue = _userProfileRepository.GetAllByCondition(u => u.UserType == UserTypeEnum.Educator.GetHashCode()).ToList();
            educators = _mapper.Map<List<UserProfile>, List<EducatorModel>>(retValue);

            // One projection row per educator that has mapped patients; its UserId is a nullable
            // Guid, which is why the join below casts e.UserId to Guid?.
            List<EducatorMappedPatientsCountProjection> educatorMappedPatientsCount = _userProfileRepository.GetMappedPatientCountForEducators().ToList();

            if (educators != null && educatorMappedPatientsCount != null)
            {
                // Left outer join: every educator is kept, and an educator with no count row gets
                // 0. For example, educators A and B with counts {A: 5} give A = 5 and B = 0. If
                // the projection held two rows for one UserId, that educator would appear twice.
                educators =
                (from e in educators
                 join x in educatorMappedPatientsCount
                   on (Guid?)e.UserId equals x.UserId into temp
                 from y in temp.DefaultIfEmpty()
                 select new EducatorModel()
                 {
                     // Each field is copied by hand, so a property added to EducatorModel must
                     // also be added here or it comes back empty after the join.
                     UserId = e.UserId
                        ,
                     Salutation = e.Salutation
                        ,
                     FirstName = e.FirstName
                        ,
                     MiddleName = e.MiddleName
                        ,
                     LastName = e.LastName
                        ,
                     EducatorName = e.EducatorName
                        ,
                     EducatorPublicId = e.EducatorPublicId
                        ,
                     UserPublicId = e.UserPublicId
                        ,
                     PhoneNo = e.PhoneNo
                        ,
                     Email = e.Email
                        ,
                     Status = e.Status
                        ,
                     IsActive = e.IsActive
                        ,
                     NumberOfPatientsMapped = y == null ? 0 : y.Count
                 }).ToList();
            }

            return educators;
        }

        /// <summary>
        /// Returns List of All Patients Mapped with Doctor/Educator.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<PatientModel> GetPatientsList(Guid userId, int userType)
        {
            // Stays null for any userType other than Doctor or Educator, and that null is what the
            // caller receives.
            IEnumerable<PatientModel> patients = null;

            if (userType == UserTypeEnum.Doctor.GetHashCode())
            {
                //Fetching pateints from subscriptionDtls where doctorId = impersonateId or doctorId
                Guid doctorUserId = EvmebexCommonUtility.GetImpersonatedDoctorId(userId);

                // Held as PatientModelDoctor items and later returned as
                // IEnumerable<PatientModel>, which the language allows because PatientModelDoctor
                // is used as a PatientModel.
                List<PatientModelDoctor> doctorPatients = new List<PatientModelDoctor>();

                // Only the latest subscription row per patient that has a patient attached is
                // used; a patient appears once for each such row.
                var subscriptions = _subscriptionDtlsRepository.GetAllByCondition(s => s.DoctorId == doctorUserId && s.IsLatest == true && s.PatientId != null).ToList();

                // Each subscription costs three more queries (patient, educator, medical history),
                // so the time grows with the number of patients.
                foreach (var subscription in subscriptions)
                {
                    PatientModelDoctor patientModel = new PatientModelDoctor();

                    //patient Stuff
                    var patientProfile = _userProfileRepository.GetSingle(u => u.UserId == subscription.PatientId);
                    RegisterUserProfileModel patient = _mapper.Map<UserProfile, RegisterUserProfileModel>(patientProfile);

                    //educator Stuff
                    var educatorProfile = _userProfileRepository.GetSingle(u => u.UserId == subscription.EducatorId);
                    RegisterUserProfileModel educator = _mapper.Map<UserProfile, RegisterUserProfileModel>(educatorProfile);

                    //diseaseType
                    int[] diseaseTypes = _medicalHistoryRepository.GetAllByCondition(h => h.PatientId == patient.UserId)
                        .Select(a => a.DiseaseType)
                        .ToArray();

                    patientModel.SubsCode = subscription.SubsCode;
                    // Any IsActive value other than true is shown as "Inactive".
                    patientModel.StatusStr = patient.IsActive == true ? "Active" : "Inactive";
                    patientModel.Status = patient.IsActive;
                    patientModel.CriticalityStatus = patient.CriticalityStatus;
                    patientModel.PatientId = patient.UserId.ToString();
                    patientModel.PatientName = patient.FullName;
                    patientModel.PatientContact = patient.PhoneNo;
                    patientModel.PatientEmail = patient.Email;
                    patientModel.diseaseType = JsonConvert.SerializeObject(diseaseTypes);
                    patientModel.EducatorName = educator.FullName;
                    patientModel.EducatorContact = educator.PhoneNo;
                    patientModel.EducatorEmail = educator.Email;

                    doctorPatients.Add(patientModel);
                }
                patients = doctorPatients;
            }
            else if (userType == UserTypeEnum.Educator.GetHashCode())
            { //Fetching pateints from subscriptionDtls where educatorId = userId

                // Same record building as the doctor branch. The educator is matched on EducatorId
                // == userId directly, with no impersonation lookup. A change to one branch's field
                // mapping must be copied to the other.
                List<PatientModel> educatorPatients = new List<PatientModel>();

                var subscriptions = _subscriptionDtlsRepository.GetAllByCondition(s => s.EducatorId == userId && s.IsLatest == true && s.PatientId != null).ToList();

                foreach (var subscription in subscriptions)
                {
                    PatientModel patientModel = new PatientModel();

                    //patient Stuff
                    var patientProfile = _userProfileRepository.GetSingle(u => u.UserId == subscription.PatientId);
                    RegisterUserProfileModel patient = _mapper.Map<UserProfile, RegisterUserProfileModel>(patientProfile);

                    //educator Stuff
                    var educatorProfile = _userProfileRepository.GetSingle(u => u.UserId == subscription.EducatorId);
                    RegisterUserProfileModel educator = _mapper.Map<UserProfile, RegisterUserProfileModel>(educatorProfile);

                    //diseaseType
                    int[] diseaseTypes = _medicalHistoryRepository.GetAllByCondition(h => h.PatientId == patient.UserId)
                        .Select(a => a.DiseaseType)
                        .ToArray();

                    patientModel.SubsCode = subscription.SubsCode;
                    patientModel.StatusStr = patient.IsActive == true ? "Active" : "Inactive";
                    patientModel.Status = patient.IsActive;
                    patientModel.CriticalityStatus = patient.CriticalityStatus;
                    patientModel.PatientId = patient.UserId.ToString();
                    patientModel.PatientName = patient.FullName;
                    patientModel.PatientContact = patient.PhoneNo;
                    patientModel.PatientEmail = patient.Email;
                    patientModel.diseaseType = JsonConvert.SerializeObject(diseaseTypes);
                    patientModel.EducatorName = educator.FullName;
                    patientModel.EducatorContact = educator.PhoneNo;
                    patientModel.EducatorEmail = educator.Email;

                    educatorPatients.Add(patientModel);
                }
                patients = educatorPatients;
            }




            return patients;
        }

        /// <summary>
        /// Returns List of All Active Visitors.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<VisitorReturnModel> GetAllVisitors()
        {
            List<VisitorReturnModel> visitors = null;

            // The repository supplies a ready-made visitor projection, and the mapper only
            // reshapes it into the return model.
            var visitorsFromDb = _userProfileRepository.GetVisitors().ToList();
            visitors = _mapper.Map<List<VisitorModelProjection>, List<VisitorReturnModel>>(visitorsFromDb);

            return visitors;
        }

        /// <summary>
        /// Update UserStatus.
        /// </summary>
        /// <param name="_userStatusModel"></param>
        /// <returns></returns>
        public async Task<bool> UpdateEducatorStatus(UserStatusModel _userStatusModel, Guid modifiedBy)
        {
            bool retValue = false;
            DateTime modifiedOn = DateTime.UtcNow;
            // Activation is always allowed. Deactivation is allowed only when none of the
            // educator's latest subscriptions is in a state other than Deactivated.
            bool IsUpdateAllowed = false;

            // The lookup does not filter on user type, so any user id found here is updated.
            var existingUserProf = await _userProfileRepository.GetSingleAysnc(u => u.UserId == _userStatusModel.UserId);

            if (existingUserProf != null)
            {
                if (!_userStatusModel.IsActive)
                {
                    //If There are any active patients assigned to Educator,Block user from updating status
                    var patientSubsList = await _subscriptionDtlsRepository.GetAllByConditionAsync(u => u.EducatorId == _userStatusModel.UserId && u.IsLatest == true);
                    // An educator with no latest subscriptions can be deactivated at once.
                    if (patientSubsList == null || patientSubsList.Count == 0)
                    {
                        IsUpdateAllowed = true;
                    }
                    else
                    {
                        // For example, latest subscriptions in states Deactivated and Active leave
                        // one active row, so the update is refused with the exception below.
                        var activeSubsList = patientSubsList.Where(u => u.State != SubscriptionStatus.Deactivated.GetHashCode());
                        if (activeSubsList == null || activeSubsList.Count() == 0)
                        {
                            IsUpdateAllowed = true;
                        }
                    }
                }
                else
                {
                    IsUpdateAllowed = true;
                }
                if (IsUpdateAllowed)
                {
                    existingUserProf.IsActive = _userStatusModel.IsActive;
                    existingUserProf.ModifiedBy = modifiedBy;
                    existingUserProf.ModifiedOn = modifiedOn;
                    _userProfileRepository.Update(existingUserProf);
                    _userProfileRepository.SaveChangesManaged();
                    // Logins are invalidated only after the save, so a failed save leaves sessions
                    // intact.
                    if (!_userStatusModel.IsActive)
                    {
                        _tokenHelper.InvalidateUserLogin(new List<Guid> { _userStatusModel.UserId });
                    }
                    retValue = true;
                }
                else
                {
                    // The method never returns false: it either returns true or throws.
                    throw new Exception("No valid data found to update");
                }

            }
            else
            {
                throw new Exception("Record not found to update");
            }

            return retValue;
        }

        /// <summary>
        /// Update Visitor details.
        /// </summary>
        /// <param name="visitorModel"></param>
        /// <returns></returns>
        public async Task<bool> UpdateVisitor(VisitorModel visitorModel, Guid modifiedBy)
        {
            bool retValue = false;
            DateTime modifiedOn = DateTime.UtcNow;

            // The id is matched without a user-type filter, unlike UpdateVisitorStatus.
            var existingUserProf = await _userProfileRepository.GetSingleAysnc(u => u.UserId == visitorModel.VisitorId);

            if (existingUserProf != null)
            {
                // The salutation goes through its string form into SalutationEnum. Enum.Parse
                // accepts a member name or a numeric string, and throws ArgumentException for a
                // name it does not know.
                existingUserProf.Salutation = (int)Enum.Parse(typeof(SalutationEnum), visitorModel.Salutation.ToString());
                existingUserProf.FirstName = visitorModel.FirstName;
                existingUserProf.MiddleName = visitorModel.MiddleName;
                existingUserProf.LastName = visitorModel.LastName;
                // Trim throws NullReferenceException on a null phone number, so the caller must
                // supply one.
                existingUserProf.PhoneNo = visitorModel.PhoneNo.Trim();
                existingUserProf.Email = visitorModel.Email;
                existingUserProf.ModifiedBy = modifiedBy;
                existingUserProf.ModifiedOn = modifiedOn;
                _userProfileRepository.Update(existingUserProf);
                _userProfileRepository.SaveChangesManaged();
                retValue = true;
            }
            else
            {
                throw new Exception("Record not found to update");
            }

            return retValue;
        }

        public async Task<bool> UpdateVisitorStatus(UserStatusModel _userStatusModel, Guid modifiedBy)
        {
            bool retValue = false;
            DateTime modifiedOn = DateTime.UtcNow;

            // Only a profile whose type is Visitor matches; any other id ends in "Record not found
            // to update".
            var existingUserProf = await _userProfileRepository.GetSingleAysnc(u => u.UserId == _userStatusModel.UserId && u.UserType == UserTypeEnum.Visitor.GetHashCode());

            if (existingUserProf != null)
            {
                // The first map row for this visitor. A visitor with no map row leaves this null,
                // and the reads of visitorPatientMap below then throw.
                var visitorPatientMap = await _vistorPatientMapRepository.GetSingleAysnc(v => v.VisitorId == existingUserProf.UserId);
                // Counts the patient's currently active visitors, including this visitor if it is
                // active now.
                int visitorLimitCount = _vistorPatientMapRepository.GetAllByCondition(v => v.PatientId == visitorPatientMap.PatientId && v.IsActive == true).Count();
                int? visitorMaxLimit = 3;
                try
                {
                    // The limit comes from global setting Maximum_Visitor_Count. A missing setting
                    // or a non-numeric value falls back to 3.
                    var appGlobalSettingsModel = await _appMDataService.GetAppGlobalSettingsById(AppConstants.Maximum_Visitor_Count);
                    // int.Parse throws on a non-numeric value, and the catch below turns that into
                    // the default.
                    visitorMaxLimit = int.Parse(appGlobalSettingsModel.EntityValue);
                }
                catch (Exception)
                {
                    visitorMaxLimit = 3;
                }
                // Only re-activating an inactive visitor is checked, and it fails once the patient
                // has as many active visitors as the limit, or more.
                if ((visitorLimitCount >= visitorMaxLimit) && _userStatusModel.IsActive && !existingUserProf.IsActive)
                {
                    // For example, with the limit at 3, reactivating a visitor is refused when
                    // three visitors are already active, and allowed when two are, which makes it
                    // the third.
                    throw new Exception("Maximum number of Visitors Exceeded for Patient So failed to update");
                }

                // The profile and its map row are changed together before the transaction, so both
                // carry the same IsActive flag and modification stamp.
                existingUserProf.IsActive = _userStatusModel.IsActive;
                existingUserProf.ModifiedBy = modifiedBy;
                existingUserProf.ModifiedOn = modifiedOn;
                visitorPatientMap.IsActive = _userStatusModel.IsActive;
                visitorPatientMap.ModifiedBy = modifiedBy;
                visitorPatientMap.ModifiedOn = modifiedOn;

                //Using ExecutionStrategy because of RetryOnFailure used in AddDbContext-Startup
                //ExecuteAsync used rather than ExecuteAsyncWithRetry as it will lead to error- Using ExecutionStrategy along with explicit transactions
                await _userProfileRepository.GetExecutionStrategy().ExecuteAsync(async () =>
                    {
                        using (var dbTransactionManager = _userProfileRepository.BeginTransactionManaged())
                        {
                            try
                            {
                                // The synchronous saves run on a thread-pool thread. Both saves
                                // share one transaction, so the profile and the map row either
                                // change together or, after rollback, stay as they were.
                                await Task.Run(() =>
                                {
                                    _userProfileRepository.Update(existingUserProf);
                                    _userProfileRepository.SaveChangesManaged();
                                    _vistorPatientMapRepository.Update(visitorPatientMap);
                                    _vistorPatientMapRepository.SaveChangesManaged();
                                });
                                dbTransactionManager.CommitTransaction();
                                // Sessions are ended only after the commit succeeds.
                                if (!_userStatusModel.IsActive)
                                {
                                    _tokenHelper.InvalidateUserLogin(new List<Guid> { _userStatusModel.UserId });
                                }
                                retValue = true;
                            }
                            catch (Exception ex)
                            {
                                // After rollback the error is logged and rethrown to the caller,
                                // so nothing partial is kept.
                                dbTransactionManager.RollBackTransaction();
                                _logger.LogError(ex, ex.Message);
                                throw ex;
                            }
                        }
                    });
            }
            else
            {
                throw new Exception("Record not found to update");
            }

            return retValue;
        }

        public async Task<bool> UpdatePatientCriticalityStatus(UserStatusModel _userStatusModel, Guid modifiedBy)
        {
            bool retValue = false;
            DateTime modifiedOn = DateTime.UtcNow;
            string notification_message = "";

            // Only a profile of type Patients matches.
            var existingUserProf = await _userProfileRepository.GetSingleAysnc(u => u.UserId == _userStatusModel.UserId && u.UserType == UserTypeEnum.Patients.GetHashCode());

            if (existingUserProf != null)
            {
                // A patient with no latest subscription leaves this null. The educator
                // notification below then throws inside the transaction, and the change is rolled
                // back.
                var subscription = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.PatientId == existingUserProf.UserId && s.IsLatest == true);

                existingUserProf.CriticalityStatus = _userStatusModel.CriticalityStatus;
                existingUserProf.ModifiedBy = modifiedBy;
                existingUserProf.ModifiedOn = modifiedOn;
                // The message is built before the transaction, outside its try block, so a parse
                // failure here throws before anything is saved. The stored status is shown by its
                // PatientStatus member name.
                notification_message = String.Format("Criticality Status of Patient {0} updated successfully with current status {1}", existingUserProf.Email, Enum.Parse(typeof(PatientStatus), existingUserProf.CriticalityStatus.ToString()).ToString());

                //Using ExecutionStrategy because of RetryOnFailure used in AddDbContext-Startup
                //ExecuteAsync used rather than ExecuteAsyncWithRetry as it will lead to error- Using ExecutionStrategy along with explicit transactions
                await _userProfileRepository.GetExecutionStrategy().ExecuteAsync(async () =>
                {
                    using (var dbTransactionManager = _userProfileRepository.BeginTransactionManaged())
                    {
                        try
                        {
                            await Task.Run(() =>
                            {
                                _userProfileRepository.Update(existingUserProf);
                                _userProfileRepository.SaveChangesManaged();
                            });
                            // All three notifications share the message, the system notification
                            // type and the modifying user; only the recipient differs.
                            NotificationDetailsModel notification_cs = new NotificationDetailsModel();
                            notification_cs.NotificationType = NotificationTypeEnum.System.GetHashCode();
                            notification_cs.NotificationMessage = notification_message;
                            notification_cs.NotifyUser = existingUserProf.UserId;
                            notification_cs.CreatedBy = modifiedBy;
                            // Three notifications go out: one to the patient, one to the fixed doctor
                            // id, and one to the educator. They are sent before commit, and a
                            // failure in any of them rolls back the status change.
                            await _notificationService.AddUpdateNotification(notification_cs);
                            NotificationDetailsModel notification_csa = new NotificationDetailsModel();
                            notification_csa.NotificationType = NotificationTypeEnum.System.GetHashCode();
                            notification_csa.NotificationMessage = notification_message;
                            // Guid.Parse throws FormatException if the constant is not a GUID,
                            // which rolls the status change back.
                            notification_csa.NotifyUser = Guid.Parse(AppConstants.Doctor_User_GUID);
                            notification_csa.CreatedBy = modifiedBy;
                            await _notificationService.AddUpdateNotification(notification_csa);
                            NotificationDetailsModel notification_ed = new NotificationDetailsModel();
                            notification_ed.NotificationType = NotificationTypeEnum.System.GetHashCode();
                            notification_ed.NotificationMessage = notification_message;
                            // The cast of a nullable EducatorId throws InvalidOperationException
                            // when it has no value.
                            notification_ed.NotifyUser = (Guid)subscription.EducatorId;
                            notification_ed.CreatedBy = modifiedBy;
                            await _notificationService.AddUpdateNotification(notification_ed);
                            dbTransactionManager.CommitTransaction();
                            retValue = true;
                        }
                        catch (Exception ex)
                        {
                            dbTransactionManager.RollBackTransaction();
                            _logger.LogError(ex, ex.Message);
                            throw ex;
                        }
                    }
                });
            }
            else
            {
                throw new Exception("Record not found to update");
            }

            return retValue;
        }

        public async Task<bool> UpdatePatientStatus(UserStatusModel _userStatusModel, Guid modifiedBy)
        {
            bool retValue = false;
            DateTime modifiedOn = DateTime.UtcNow;

            // Only a profile of type Patients matches.
            var existingUserProf = await _userProfileRepository.GetSingleAysnc(u => u.UserId == _userStatusModel.UserId && u.UserType == UserTypeEnum.Patients.GetHashCode());

            if (existingUserProf != null)
            {
                existingUserProf.IsActive = _userStatusModel.IsActive;
                existingUserProf.ModifiedBy = modifiedBy;
                existingUserProf.ModifiedOn = modifiedOn;

                //Using ExecutionStrategy because of RetryOnFailure used in AddDbContext-Startup
                //ExecuteAsync used rather than ExecuteAsyncWithRetry as it will lead to error- Using ExecutionStrategy along with explicit transactions
                await _userProfileRepository.GetExecutionStrategy().ExecuteAsync(async () =>
                {
                    using (var dbTransactionManager = _userProfileRepository.BeginTransactionManaged())
                    {
                        try
                        {
                            await Task.Run(() =>
                            {
                                _userProfileRepository.Update(existingUserProf);
                                _userProfileRepository.SaveChangesManaged();
                            });
                            dbTransactionManager.CommitTransaction();
                            // Deactivation ends the patient's sessions, but only after the commit.
                            if (!_userStatusModel.IsActive)
                            {
                                _tokenHelper.InvalidateUserLogin(new List<Guid> { _userStatusModel.UserId });
                            }
                            retValue = true;
                        }
                        catch (Exception ex)
                        {
                            dbTransactionManager.RollBackTransaction();
                            _logger.LogError(ex, ex.Message);
                            throw ex;
                        }
                    }
                });
            }
            else
            {
                throw new Exception("Record not found to update");
            }

            return retValue;
        }

        /// <summary>
        /// Update Educator Details.
        /// </summary>
        public async Task<bool> UpdateEducatorDetails(Guid userId, int userType, int updateType, string updateInfo)
        {
            bool isUpdated = false;
            try
            {
                // The user who is edited is also recorded as the modifier.
                Guid createduser = userId;
                DateTime ctime = DateTime.UtcNow;
                // Only an active profile is found. For an inactive or unknown user this is null,
                // and the first assignment below throws NullReferenceException, which the outer
                // catch logs and rethrows.
                var userProfile = _userProfileRepository.GetSingle(u => u.UserId == userId && u.IsActive == true);

                // The check uses the caller-supplied userType, not the stored profile's type, and
                // any non-educator value ends in "User not found".
                if ((UserTypeEnum)userType == UserTypeEnum.Educator)
                {
                    await Task.Run(() =>
                    {
                        // updateType selects exactly one column to overwrite with updateInfo as
                        // given. An unknown updateType throws inside Task.Run, and awaiting the
                        // task surfaces that exception to the catch below.
                        if (updateType == EducatorProfileUpdateType.CertDetails.GetHashCode())
                        {
                            userProfile.CertDetails = updateInfo;
                            userProfile.ModifiedBy = createduser;
                            userProfile.ModifiedOn = ctime;
                            _userProfileRepository.Update(userProfile);
                            _userProfileRepository.SaveChangesManaged();
                            isUpdated = true;
                        }
                        else if (updateType == EducatorProfileUpdateType.QualifDetails.GetHashCode())
                        {
                            userProfile.QualifDetails = updateInfo;
                            userProfile.ModifiedBy = createduser;
                            userProfile.ModifiedOn = ctime;
                            _userProfileRepository.Update(userProfile);
                            _userProfileRepository.SaveChangesManaged();
                            isUpdated = true;
                        }
                        else if (updateType == EducatorProfileUpdateType.WorkExpDetails.GetHashCode())
                        {
                            userProfile.WorkExpDetails = updateInfo;
                            userProfile.ModifiedBy = createduser;
                            userProfile.ModifiedOn = ctime;
                            _userProfileRepository.Update(userProfile);
                            _userProfileRepository.SaveChangesManaged();
                            isUpdated = true;
                        }
                        else
                        {
                            isUpdated = false;
                            throw new EvmebexException("Record not found to update", null);
                        }
                    });
                }
                else
                {
                    isUpdated = false;
                    throw new EvmebexException("User not found", null);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }

            // Returns true on success; every other path throws.
            return isUpdated;
        }

        /// <summary>
        /// Update the User Profile.
        /// </summary>
        public async Task<bool> UpdateUserProfile(UpdateUserProfileModel userProfModel, Guid userId)
        {
            bool isUpdated = false;
            // UpdateType goes through its string form into UserProfileUpdateType; a value that is
            // not a member name or number makes Enum.Parse throw.
            UserProfileUpdateType updatedFor = (UserProfileUpdateType)Enum.Parse(typeof(UserProfileUpdateType), userProfModel.UpdateType.ToString());
            Guid createduser = userId;
            DateTime ctime = DateTime.UtcNow;
            // Only an active profile is found. For a missing or inactive user this is null, and
            // the assignments below throw at the latest when the modification stamp is set.
            var userProfile = _userProfileRepository.GetSingle(u => u.UserId == userId && u.IsActive == true);
            // Only one update type is given, so at most one field group changes per call.
            if (updatedFor == UserProfileUpdateType.PersonalDetails)
            {
                userProfile.Salutation = userProfModel.Salutation;
                userProfile.FirstName = userProfModel.FirstName;
                userProfile.MiddleName = userProfModel.MiddleName;
                userProfile.LastName = userProfModel.LastName;
                userProfile.DOB = userProfModel.DOB;
                userProfile.Gender = userProfModel.Gender;
                // Trim throws on a null phone number.
                userProfile.PhoneNo = userProfModel.PhoneNo.Trim();
            }
            if (updatedFor == UserProfileUpdateType.AddressDetails)
            {
                userProfile.Street = userProfModel.Street;
                userProfile.City = userProfModel.City;
                userProfile.State = userProfModel.State;
                userProfile.Country = userProfModel.Country;
                userProfile.PinCode = userProfModel.PinCode;
            }
            // OtherDetails applies only when the model says Educator. For example, a patient
            // sending OtherDetails gets only the modification stamp saved.
            if (userProfModel.UserType == UserTypeEnum.Educator.GetHashCode())
            {
                if (updatedFor == UserProfileUpdateType.OtherDetails)
                {
                    userProfile.QualifDetails = userProfModel.QualifDetails;
                    userProfile.WorkExpDetails = userProfModel.WorkExpDetails;
                    userProfile.CertDetails = userProfModel.CertDetails;
                }
            }
            userProfile.ModifiedBy = createduser;
            userProfile.ModifiedOn = ctime;

            // A case history row for this user keeps DOB and Gender in step with the profile. Its
            // modification stamp is set whenever the row exists, even when no personal details
            // changed.
            var patientCaseHistory = _patientCaseRepo.GetSingle(p => p.PatientId == userProfile.UserId);
            if (patientCaseHistory != null)
            {
                if (updatedFor == UserProfileUpdateType.PersonalDetails)
                {
                    //Update the changed details to patient case history.
                    patientCaseHistory.DOB = userProfile.DOB;
                    patientCaseHistory.Gender = userProfile.Gender;
                }
            }

            //Using ExecutionStrategy because of RetryOnFailure used in AddDbContext-Startup
            //ExecuteAsync used rather than ExecuteAsyncWithRetry as it will lead to error- Using ExecutionStrategy along with explicit transactions
            await _userProfileRepository.GetExecutionStrategy().ExecuteAsync(async () =>
             {
                 using (var dbTransactionManager = _userProfileRepository.BeginTransactionManaged())
                 {
                     try
                     {
                         // The case history is saved before the profile inside one transaction, so
                         // a failure in either rolls both back.
                         await Task.Run(() =>
                         {
                             if (patientCaseHistory != null)
                             {
                                 patientCaseHistory.ModifiedBy = createduser;
                                 patientCaseHistory.ModifiedOn = ctime;
                                 _patientCaseRepo.Update(patientCaseHistory);
                                 _patientCaseRepo.SaveChangesManaged();
                             }
                             _userProfileRepository.Update(userProfile);
                             _userProfileRepository.SaveChangesManaged();
                             isUpdated = true;
                         });
                         dbTransactionManager.CommitTransaction();
                     }
                     catch (Exception ex)
                     {
                         dbTransactionManager.RollBackTransaction();
                         _logger.LogError(ex, ex.Message);
                         throw ex;
                     }
                 }
             });

            // Returns true after a committed save; a failure is rethrown rather than returned as
            // false.
            return isUpdated;
        }

        /// <summary>
        /// Get the User Profile details.
        /// </summary>
        public async Task<ServiceResponse<UserProfileModel>> getUserProfile(Guid userId)
        {

            ServiceResponse<UserProfileModel> response = new ServiceResponse<UserProfileModel>();
            // The profile is found by id regardless of type or active flag.
            var existingUserProf = await _userProfileRepository.GetSingleAysnc(u => u.UserId == userId);
            // The profile bucket name is read from configuration and is used below to sign the
            // photo link.
            string bucket = _configuration.GetValue<string>("AWS:ProfileBucket");
            if (existingUserProf != null)
            {
                UserProfileModel returnObj;
                if (existingUserProf.UserType == UserTypeEnum.Doctor.GetHashCode())
                {
                    // Doctors get only the mapped profile, with no doctor, educator or visitor
                    // fields added.
                    UserProfileDoctor returnObjd = _mapper.Map<UserProfileDoctor>(existingUserProf);
                    returnObj = returnObjd;
                }
                else
                {
                    // The first Doctor profile found is reported as every non-doctor's doctor. If
                    // no doctor exists, rootDoctor is null and this throws.
                    var rootDoctor = _userProfileRepository.GetSingle(d => d.UserType == UserTypeEnum.Doctor.GetHashCode());
                    // Builds "Salutation First Middle Last", one space between the parts present.
                    string root_doctor_name = (!string.IsNullOrWhiteSpace(Enum.Parse(typeof(SalutationEnum), rootDoctor.Salutation.ToString()).ToString()) ? Enum.Parse(typeof(SalutationEnum), rootDoctor.Salutation.ToString()).ToString() + " " : "") +
                                      (!string.IsNullOrWhiteSpace(rootDoctor.FirstName) ? rootDoctor.FirstName + " " : "") +
                                      (!string.IsNullOrWhiteSpace(rootDoctor.MiddleName) ? rootDoctor.MiddleName + " " : "") +
                                      rootDoctor.LastName;
                    // The same doctor id and name are attached to both educator and patient views.
                    string root_doctor_id = rootDoctor.UserId.ToString();
                    if (existingUserProf.UserType == UserTypeEnum.Educator.GetHashCode())
                    {
                        UserProfileEducator educatorProfileModel = _mapper.Map<UserProfileEducator>(existingUserProf);
                        educatorProfileModel.DoctorName = root_doctor_name;
                        educatorProfileModel.DoctorUserId = root_doctor_id;
                        returnObj = educatorProfileModel;
                    }
                    else if (existingUserProf.UserType == UserTypeEnum.Patients.GetHashCode())
                    {
                        // A patient must have a latest subscription; otherwise the method throws
                        // instead of returning a partial profile.
                        var subscription = _subscriptionDtlsRepository.GetSingle(x => x.PatientId == existingUserProf.UserId && x.IsLatest == true);
                        if (subscription == null) { throw new Exception("No Active Subscription Found For this User"); }
                        string educatorId = subscription.EducatorId.ToString();
                        var educator = _userProfileRepository.GetSingle(d => d.UserId == Guid.Parse(educatorId));
                        // The educator's display name is built the same way as the doctor's name
                        // above.
                        string educator_doctor_name = (!string.IsNullOrWhiteSpace(Enum.Parse(typeof(SalutationEnum), educator.Salutation.ToString()).ToString()) ? Enum.Parse(typeof(SalutationEnum), educator.Salutation.ToString()).ToString() + " " : "") +
                                      (!string.IsNullOrWhiteSpace(educator.FirstName) ? educator.FirstName + " " : "") +
                                      (!string.IsNullOrWhiteSpace(educator.MiddleName) ? educator.MiddleName + " " : "") +
                                      educator.LastName;


                        List<string> visitors = new List<string>();
                        // Every map row is listed, active or not. For example, a patient with one
                        // active and one deactivated visitor gets both names.
                        var visitorPatientList = _vistorPatientMapRepository.GetAllByCondition(p => p.PatientId == existingUserProf.UserId).ToList();
                        foreach (var visitorPatient in visitorPatientList)
                        {
                            // Each visitor costs one more profile query.
                            var visitor = _userProfileRepository.GetSingle(d => d.UserId == visitorPatient.VisitorId);
                            visitors.Add((!string.IsNullOrWhiteSpace(Enum.Parse(typeof(SalutationEnum), visitor.Salutation.ToString()).ToString()) ? Enum.Parse(typeof(SalutationEnum), visitor.Salutation.ToString()).ToString() + " " : "") +
                                      (!string.IsNullOrWhiteSpace(visitor.FirstName) ? visitor.FirstName + " " : "") +
                                      (!string.IsNullOrWhiteSpace(visitor.MiddleName) ? visitor.MiddleName + " " : "") +
                                      visitor.LastName);
                        }

                        UserProfilePatient patientProfileModel = _mapper.Map<UserProfilePatient>(existingUserProf);
                        patientProfileModel.DoctorName = root_doctor_name;
                        patientProfileModel.DoctorUserId = root_doctor_id;
                        patientProfileModel.EducatorName = educator_doctor_name;
                        patientProfileModel.EducatorUserId = educatorId;
                        patientProfileModel.Visitors = visitors.ToArray();
                        returnObj = patientProfileModel;
                    }
                    else
                    {
                        // A user type other than Doctor, Educator or Patients gets the base
                        // profile model.
                        returnObj = _mapper.Map<UserProfileModel>(existingUserProf);
                    }

                }
                // A stored photo value is passed with the profile bucket to GeneratePreSignedURL
                // and replaced by its result; no photo becomes an empty string.
                returnObj.ProfilePhotoUrl = returnObj.ProfilePhotoUrl != null ? _evmebexUtilityService.GeneratePreSignedURL(bucket, returnObj.ProfilePhotoUrl) : "";
                response.result = returnObj;
            }
            else
            {
                // A missing user throws rather than returning an empty response.
                throw new Exception("Record_Not_Found");
            }

            return response;
        }

        /// <summary>
        /// update the User feed back.
        /// </summary>
        public bool UpdateUserFeedback(UserFeedbackModel userFeedbackModel, Guid userId)
        {
            // Each user has at most one feedback row: none means insert, and an existing row is
            // overwritten. This lookup runs outside the try block, so its failure is not logged
            // here.
            var userFeedback = _userFeedbackRepository.GetSingle(f => f.UserId == userId);
            var cTime = DateTime.UtcNow;
            try
            {
                if (userFeedback == null)
                {
                    userFeedback = _mapper.Map<UserFeedback>(userFeedbackModel);
                    userFeedback.UserId = userId;
                    userFeedback.CreatedBy = userId;
                    userFeedback.CreatedOn = cTime;
                    _userFeedbackRepository.Add(userFeedback);
                    _userFeedbackRepository.SaveChangesManaged();
                }
                else
                {
                    // Only the star count and comments change on an update; the created fields are
                    // kept.
                    userFeedback.StarCount = userFeedbackModel.StarCount;
                    userFeedback.UserComments = userFeedbackModel.UserComments;
                    userFeedback.ModifiedBy = userId;
                    userFeedback.ModifiedOn = cTime;
                    _userFeedbackRepository.Update(userFeedback);
                    _userFeedbackRepository.SaveChangesManaged();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }

            // Returns true on every successful path; failures are rethrown.
            return true;
        }

        /// <summary>
        /// Get the User feed back.
        /// </summary>
        public UserFeedbackModel GetUserFeedback(Guid userId)
        {
            UserFeedbackModel userFeedbackModel = null;
            try
            {
                // The feedback row is looked up by user id only, and whatever the mapper makes of
                // the result, including a missing row, is returned.
                var userFeedback = _userFeedbackRepository.GetSingle(f => f.UserId == userId);
                userFeedbackModel = _mapper.Map<UserFeedbackModel>(userFeedback);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }

            return userFeedbackModel;
        }

        public async Task<String> GetTermsAndCondition()
        {
            string tncTxtString = "";
            // The terms are read as the object with key "tnc" in the app bucket named in
            // configuration.
            string bucket = _configuration.GetValue<string>("AWS:AppBucket");
            try
            {
                var tncTxt = await _evmebexUtilityService.GetFileS3Async(bucket, "tnc");
                // The text is encoded as UTF-8 and then Base64; for example, "Hi" becomes bytes
                // 0x48 0x69 and then "SGk=".
                byte[] b = System.Text.Encoding.UTF8.GetBytes(tncTxt);
                tncTxtString = System.Convert.ToBase64String(b);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }

            return tncTxtString;
        }

        public bool HasPatientAccess(int userType, Guid userId, Guid patientId)
        {
            // A user always has access to their own record, whatever their type.
            if (userId == patientId)
            {
                return true;
            }
            // A visitor needs an active map row to this patient; an inactive row gives no access.
            if (userType == UserTypeEnum.Visitor.GetHashCode())
            {
                return _vistorPatientMapRepository.GetAllByCondition(v => v.VisitorId == userId && v.PatientId == patientId && v.IsActive).Any();
            }
            // The impersonated doctor id is worked out for every non-visitor but is used only in
            // the Doctor clause.
            Guid doctorId = EvmebexCommonUtility.GetImpersonatedDoctorId(userId);
            // Needs a latest subscription for the patient that names this doctor or this educator.
            // For example, educator E has access to patient P only if P's latest subscription has
            // EducatorId = E, and an older row does not count. Any other user type gets false,
            // because both role clauses fail.
            return _subscriptionDtlsRepository.GetAllByCondition(s => s.PatientId == patientId && s.IsLatest == true &&
                ((userType == UserTypeEnum.Doctor.GetHashCode() && s.DoctorId == doctorId) || (userType == UserTypeEnum.Educator.GetHashCode() && s.EducatorId == userId))).Any();
        }
    }


}
