/*
 * Handles a patient's health data in five areas: daily log entries checked against thresholds, log
 * photos and chat images stored in buckets, chat history with signed links, and lab reports.
 * RegisterDailyLog reads blood pressure or sugar limits from app global settings. A reading
 * outside those limits raises health-status notifications to the patient and to the subscription's
 * educator and doctor, and the log is saved as Danger. Uploads and reads find bucket names through
 * the configuration keys "AWS:AppBucket", "AWS:ChatBucket" and "AWS:ProfileBucket". Stored rows
 * hold bucket keys, and the read methods swap those keys for pre-signed URLs before returning
 * them. Each method logs a caught exception and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL.Entites;
using FenreVel.Model;
using FenreVel.DAL.IRepositories;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using System.IO;
using Microsoft.AspNetCore.SignalR;
using FenreVel.NotificationHubs;

namespace FenreVel.BAL
{
    /// <summary>
    /// Each public method stands alone and shares no mutable state with the others, apart from the
    /// injected repositories and services.
    /// </summary>
    public class PatientDailyLogService : BaseService, IPatientDailyLogService
    {
        private readonly ILogger<PatientDailyLogService> _logger;
        private readonly IPatientDailyLogRepository _patientDailyLogRepository;
        private readonly IPatientLabReportRepository _patientLabReportRepository;
        /// <summary>
        /// Handles bucket uploads and pre-signed URL generation for log photos, chat images and
        /// profile pictures.
        /// </summary>
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        /// <summary>
        /// Finds the patient's subscription marked IsLatest, which supplies the educator and doctor
        /// ids for notifications and the SubsCode used as the folder in photo keys.
        /// </summary>
        private readonly ISubscriptionDtlsRepository _subscriptionDtlsRepository;
        private readonly IUserProfileRepository _userProfileRepo;
        private readonly INotificationService _notificationService;
        private readonly IAppMDataService _appMDataService;
        private readonly IChatHistoryRepository _chatHistoryRepository;
        /// <summary>
        /// Pushes a newly uploaded chat image to the SignalR group named by the upload, so
        /// connected clients get it without polling.
        /// </summary>
        private readonly IHubContext<EvmebexChatHub> _hubContext;
        /// <summary>
        /// Read on every call for the bucket names, so a configuration change takes effect on the
        /// next call.
        /// </summary>
        private readonly IConfiguration _Configuration;
        private readonly IMapper _mapper;

        public PatientDailyLogService(ILogger<PatientDailyLogService> logger, IMapper mapper,
            IPatientDailyLogRepository patientDailyLogRepository, IPatientLabReportRepository patientLabReportRepository,
            IEvmebexUtilityService evmebexUtilityService, ISubscriptionDtlsRepository subscriptionDtlsRepository,
            INotificationService notificationService, IUserProfileRepository userProfileRepo,
            IChatHistoryRepository chatHistoryRepository, IUserProfileRepository userProfileRepository,
            IAppMDataService appMDataService, IHubContext<EvmebexChatHub> hubContext,
            IConfiguration Configuration)
        {
             _patientDailyLogRepository = patientDailyLogRepository;
            _patientLabReportRepository = patientLabReportRepository;
            _subscriptionDtlsRepository = subscriptionDtlsRepository;
            _evmebexUtilityService = evmebexUtilityService;
            _notificationService = notificationService;
            _chatHistoryRepository = chatHistoryRepository;
            _appMDataService = appMDataService;
            _userProfileRepo = userProfileRepo;
            _Configuration = Configuration;
            _mapper = mapper;
            _logger = logger;
            _hubContext = hubContext;
        }
        /// <summary>
        /// Checks a blood pressure or sugar reading against the global thresholds, sends
        /// notifications when it is out of range, then saves the log. Returns the new log id.
        /// Notifications are sent before the save, so a failure while saving can leave
        /// notifications with no matching log.
        /// </summary>
        public async Task<Guid?> RegisterDailyLog(PatientDailyLogModel dailyLogModel)
        {
            Guid? registerDailyLogId = null;
            try
            {

                Guid createduser = dailyLogModel.CreatedBy;
                DateTime ctime = DateTime.UtcNow;
                //send notification if aby of the log type exceeds/below threshold
                //get the subscription to which the patient is associated with
                UserProfile patientProfile = await _userProfileRepo.GetSingleAysnc(p => p.UserId == dailyLogModel.PatientId);
                // Uses the patient's latest subscription. When there is none, subscriptionDtl is
                // null and the educator and doctor ids below become null, so only the patient is
                // notified.
                SubscriptionDtls subscriptionDtl = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.PatientId == patientProfile.UserId && s.IsLatest == true);
                //Get the doctor and educator id of the subscription, if any
                Guid? educatorId = subscriptionDtl?.EducatorId;
                Guid? doctorId = subscriptionDtl?.DoctorId;

                //Generate notification if the daily log value exceeds/below the threshold
                //Compare the blood pressure systolic and diastolic values with threshold
                string notification_message = "";
                int systolicHigh;
                int diastolicLow;

                //Compare the blood pressure systolic and diastolic values with threshold
                if (dailyLogModel.LogType== DailyLogType.BloodPressure.GetHashCode())
                {
                    string InputText = dailyLogModel.Details;
                    // Accepts one to three digits, a slash, then one to three digits, with only
                    // trailing whitespace allowed. Leading whitespace fails the match and leads to
                    // the exception below.
                    string pattern = "^[0-9]{1,3}/[0-9]{1,3}\\s*$";
                    Match m = Regex.Match(InputText, pattern, RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        // Trim removes any trailing whitespace the pattern allowed, so both parts
                        // parse as integers. Because the pattern matched, the split always gives
                        // two parts.
                        string[] bp = InputText.Trim().Split('/');

                        if (bp.Length == 2)
                        {
                            // The second number is read as systolic and the first as diastolic,
                            // which matches the "80/120" format in the error message. For
                            // "80/120", diastolic is 80 and systolic is 120.
                            int systolicValue = int.Parse(bp[1]);
                            int diastolicValue = int.Parse(bp[0]);

                            // Each threshold is a setting stored as a string and parsed with
                            // int.Parse. A missing or non-numeric setting throws here, and the log
                            // is not saved.
                            AppGlobalSettingsModels systolicLowS = await _appMDataService.GetAppGlobalSettingsById(AppConstants.BP_Systolic_low);
                            int systolicLow = int.Parse(systolicLowS.EntityValue);

                            AppGlobalSettingsModels systolicHighS = await _appMDataService.GetAppGlobalSettingsById(AppConstants.BP_Systolic_High);
                            systolicHigh = int.Parse(systolicHighS.EntityValue);

                            AppGlobalSettingsModels diastolicLowS = await _appMDataService.GetAppGlobalSettingsById(AppConstants.BP_Diastolic_low);
                            diastolicLow = int.Parse(diastolicLowS.EntityValue);

                            AppGlobalSettingsModels diastolicHighS = await _appMDataService.GetAppGlobalSettingsById(AppConstants.BP_Diastolic_High);
                            int diastolicHigh = int.Parse(diastolicHighS.EntityValue);

                            if (systolicValue > systolicHigh || diastolicValue > diastolicHigh)
                            {
                                notification_message = $"{DailyLogType.BloodPressure.ToString()} Value of Patient {patientProfile.Email} exceeded over threshold value";
                            }

                            // This check runs after the high check and overwrites its message. A
                            // reading that is high on one value and low on the other, such as
                            // "50/200" with diastolic low 60 and systolic high 140, is therefore
                            // reported as below threshold.
                            if (systolicValue < systolicLow || diastolicValue < diastolicLow)
                            {
                                notification_message = $"{DailyLogType.BloodPressure.ToString()} Value of Patient {patientProfile.Email} below threshold value";
                            }
                        }
                    }
                    else  
                    {
                        throw new EvmebexException("Value Type for Blood Pressure Value must be of format 80/120");
                    }
                }

                //Compare the sugar value with the threshold
                if (dailyLogModel.LogType == DailyLogType.SugarValue.GetHashCode())
                {
                    string bloodSugar = dailyLogModel.Details;
                    // A sugar value that is not an integer, such as "95.5", is saved without any
                    // threshold check or notification, and no error is raised.
                    if (int.TryParse(bloodSugar, out int sugarValue))
                    {

                        AppGlobalSettingsModels sugarLowS = await _appMDataService.GetAppGlobalSettingsById(AppConstants.BloodSugar_Low);
                        int sugarLow = int.Parse(sugarLowS.EntityValue);

                        AppGlobalSettingsModels sugarHighS = await _appMDataService.GetAppGlobalSettingsById(AppConstants.BloodSugar_High);
                        int sugarHigh = int.Parse(sugarHighS.EntityValue);

                        if (sugarValue > sugarHigh)
                        {
                            notification_message = $"{DailyLogType.SugarValue.ToString()} Value of Patient {patientProfile.Email} exceeded over threshold value";
                        }

                        // If sugarLow is greater than sugarHigh, a value can pass both checks. In
                        // that case the low message wins.
                        if (sugarValue < sugarLow)
                        {
                            notification_message = $"{DailyLogType.SugarValue.ToString()} Value of Patient {patientProfile.Email} below threshold value";
                        }
                    }
                }

                //Build the notification if the daily value of the patient is exceeded over the threshold of educator/doctor
                if (notification_message != "")
                {

                    NotificationDetailsModel notificationDetailsModelForPatient = new NotificationDetailsModel();
                    notificationDetailsModelForPatient.NotificationType = (int)NotificationTypeEnum.HealthStatus;
                    notificationDetailsModelForPatient.NotificationMessage = notification_message;
                    notificationDetailsModelForPatient.NotifyUser = dailyLogModel.PatientId;
                    notificationDetailsModelForPatient.CreatedBy = createduser;

                    await _notificationService.AddUpdateNotification(notificationDetailsModelForPatient);

                    //Build the notification to educator if the daily value of the patient is exceeded over the threshold
                    NotificationDetailsModel notificationDetailsModelForEducator = new NotificationDetailsModel();
                    notificationDetailsModelForEducator.NotificationType = (int)NotificationTypeEnum.HealthStatus;
                    notificationDetailsModelForEducator.NotificationMessage = notification_message;
                    notificationDetailsModelForEducator.NotifyUser = educatorId.GetValueOrDefault();
                    notificationDetailsModelForEducator.CreatedBy = createduser;

                    if (educatorId != null)
                    {
                        await _notificationService.AddUpdateNotification(notificationDetailsModelForEducator);
                    }

                    //Build the notification to doctor if the daily value of the patient is exceeded over the threshold
                    NotificationDetailsModel notificationDetailsModelForDoctor = new NotificationDetailsModel();
                    notificationDetailsModelForDoctor.NotificationType = (int)NotificationTypeEnum.HealthStatus;
                    notificationDetailsModelForDoctor.NotificationMessage = notification_message;
                    notificationDetailsModelForDoctor.NotifyUser = doctorId.GetValueOrDefault();
                    notificationDetailsModelForDoctor.CreatedBy = createduser;

                    if (doctorId != null)
                    {
                        await _notificationService.AddUpdateNotification(notificationDetailsModelForDoctor);
                    }
                }

                //add the daily log of the patient
                PatientDailyLog patientDailyLog = _mapper.Map<PatientDailyLogModel, PatientDailyLog>(dailyLogModel);
                patientDailyLog.DailylogId = Guid.NewGuid();
                patientDailyLog.CreatedBy = createduser;
                patientDailyLog.CreatedOn = ctime;
                // Enum.Parse on the number's own text gives back the same integer, so LogType
                // keeps its numeric value.
                patientDailyLog.LogType = (int)Enum.Parse(typeof(DailyLogType), patientDailyLog.LogType.ToString());
                if (notification_message != "") {
                    patientDailyLog.CriticalityStatus = CriticalityStatus.Danger.GetHashCode();
                }
                else { patientDailyLog.CriticalityStatus = CriticalityStatus.Normal.GetHashCode(); }
                
                _patientDailyLogRepository.Add(patientDailyLog);
                _patientDailyLogRepository.SaveChangesManaged();
                
                // The id is only set after SaveChangesManaged returns, so a caller never gets an
                // id for a log that failed to save.
                registerDailyLogId= patientDailyLog.DailylogId;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
            return registerDailyLogId;
        }
        /// <summary>
        /// Stores a photo for an existing daily log under the key
        /// "&lt;SubsCode&gt;/&lt;LogId&gt;&lt;extension&gt;" and records that key on the log. The
        /// response reports a missing log, a missing subscription or an oversized file.
        /// </summary>
        public async Task<ServiceResponse<bool>> DailyLogImageUpload(LogFileModel file, Guid userid)
        {
            Guid createduser = userid;
            DateTime ctime = DateTime.UtcNow;
            //get the bucket name from config
            string bucketName = _Configuration.GetValue<string>("AWS:AppBucket");
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The whole upload is buffered in memory before the size check, so the limit
                    // is checked against the bytes actually received.
                    await file.FormFile.CopyToAsync(memoryStream);
                    // The limit is 2097152 bytes (2 × 1024 × 1024). A file of exactly that size is
                    // rejected.
                    if (memoryStream.Length < 2097152)
                    {
                        //Get the daily log and based on the subscription id upload the file
                        PatientDailyLog patientDailyLog = await _patientDailyLogRepository.GetSingleAysnc(p => p.DailylogId == Guid.Parse(file.LogId));

                        if(patientDailyLog == null)
                        {
                            serviceResponse.result = false;
                            serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                            serviceResponse.ErrorMessage = "Daily_Log_File_Upload_Id_Not_Found";
                            return serviceResponse;
                        }
                        else
                        {

                        Guid patientId= patientDailyLog.PatientId;

                        //fetch the subscription id
                        SubscriptionDtls subscriptionDtl = await _subscriptionDtlsRepository.GetSingleAysnc(s => s.PatientId == patientId && s.IsLatest == true);
                        //If subscription key is available proceed with file upload  
                        if (subscriptionDtl != null)
                        {
                            //Get the extension for the file uploaded
                            System.IO.FileInfo fi = new System.IO.FileInfo(file.FormFile.FileName);
                            //rename the filename as log id
                            string fileName = file.LogId + fi.Extension;

                            //<SUBSCRIPTION CODE>/FileName/EXTENSION
                            string key = subscriptionDtl.SubsCode + "/" + fileName;

                            await _evmebexUtilityService.UploadFileS3Async(memoryStream, bucketName, key);

                            // The bucket key is stored, not a URL. GetDailyLogODATA turns it into
                            // a pre-signed URL when the log is read.
                            patientDailyLog.photo_uploaded = key;
                            patientDailyLog.ModifiedBy = createduser;
                            patientDailyLog.ModifiedOn = ctime;

                            _patientDailyLogRepository.Update(patientDailyLog);
                            _patientDailyLogRepository.SaveChangesManaged();

                            serviceResponse.result = true;
                            serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                        }
                        else
                        {
                            // A patient with no latest subscription gets the same error text as a
                            // missing log id.
                            serviceResponse.result = false;
                            serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                            serviceResponse.ErrorMessage = "Daily_Log_File_Upload_Id_Not_Found";
                          }
                        }
                    }
                    else
                    {
                        serviceResponse.ErrorMessage = "File_Size_Limit_Exceeded";
                        serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                    }
                }

            }


            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }

            return serviceResponse;
        }
        /// <summary>
        /// Returns a patient's logs ordered by LogDate, then LogTime. Stored photo keys are
        /// replaced with pre-signed URLs, and a log without a photo gets an empty string. The
        /// result is an in-memory collection wrapped as IQueryable, so any further OData filtering
        /// or paging runs in memory after every log has been loaded and signed.
        /// </summary>
        public IQueryable<PatientDailyLogOdataModel> GetDailyLogODATA(Guid patientId)
        {
            //get the bucket name from config
            string bucketName = _Configuration.GetValue<string>("AWS:AppBucket");
            IEnumerable<PatientDailyLog> patientDailyLog = _patientDailyLogRepository.GetAllByCondition(p => p.PatientId == patientId).OrderBy(d => d.LogDate).ThenBy(t => t.LogTime)
                ;
            IEnumerable<PatientDailyLogOdataModel> patientDailyLogModel = _mapper.Map<IEnumerable<PatientDailyLogOdataModel>>(patientDailyLog);
            foreach (PatientDailyLogOdataModel patientDailyLogOdataModel in patientDailyLogModel)
            {
                // The loop changes the mapped models in place. The repository entities keep the
                // raw bucket key.
                patientDailyLogOdataModel.photo_uploaded = patientDailyLogOdataModel.photo_uploaded != null ? _evmebexUtilityService.GeneratePreSignedURL(bucketName, patientDailyLogOdataModel.photo_uploaded) : "";
            }
                
            return patientDailyLogModel.AsQueryable();
        }
        /// <summary>
        /// Maps all of a patient's lab reports as they are, with no ordering and no URL signing,
        /// and exposes them as an in-memory IQueryable.
        /// </summary>
        public IQueryable<PatientLabReportOdataModel> GetLabReportODATA(Guid patientId)
        {
            IEnumerable<PatientLabReport> patientLabReports = _patientLabReportRepository.GetAllByCondition(p => p.PatientId == patientId);
            IEnumerable<PatientLabReportOdataModel> patientLabReportModel = _mapper.Map<IEnumerable<PatientLabReportOdataModel>>(patientLabReports);           
            return patientLabReportModel.AsQueryable();
        }
        /// <summary>
        /// Returns every message in a group, with image and profile keys swapped for pre-signed
        /// URLs. The caller must have at least one message in that group, or the result is empty.
        /// </summary>
        public IEnumerable<ChatMessageModel> ChatHistory(string groupName, Guid userId)
        {
            IEnumerable<ChatMessageModel> chatMessageModels=null;

            //get the bucket name from config
            string chatBucketName = _Configuration.GetValue<string>("AWS:ChatBucket");
            string profileBucketName = _Configuration.GetValue<string>("AWS:ProfileBucket");
            try
            {
                // Only a user who has joined the group may read its history.
                if (!_chatHistoryRepository.GetAllByCondition(c => c.GroupName == groupName && c.UserId == userId).Any())
                {
                    // Returns an empty sequence rather than null, so callers can enumerate the
                    // result without a null check.
                    return Enumerable.Empty<ChatMessageModel>();
                }
                IEnumerable<ChatMessage> chatMessages = _chatHistoryRepository.GetAllByCondition(c => c.GroupName == groupName);
                chatMessageModels = _mapper.Map<IEnumerable<ChatMessageModel>>(chatMessages);

                foreach(ChatMessageModel chatMessageModel in chatMessageModels)
                {
                    // Only image messages have their ImageUrl signed, and a null key becomes an
                    // empty string. The profile picture key is signed for every message, and
                    // unlike ImageUrl it gets no null check.
                    if (chatMessageModel.MessageType == ChatMessageType.Image.GetHashCode())
                    {
                        chatMessageModel.ImageUrl = chatMessageModel.ImageUrl != null ? _evmebexUtilityService.GeneratePreSignedURL(chatBucketName, chatMessageModel.ImageUrl) : "";
                        chatMessageModel.ProfilePicUrl = _evmebexUtilityService.GeneratePreSignedURL(profileBucketName, chatMessageModel.ProfilePicUrl);
                    }
                    else
                    {
                        chatMessageModel.ProfilePicUrl = _evmebexUtilityService.GeneratePreSignedURL(profileBucketName, chatMessageModel.ProfilePicUrl);
                    }
                }
            }
             
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
            return chatMessageModels;

        }
        /// <summary>
        /// Uploads a chat image under "&lt;groupName&gt;/&lt;new GUID&gt;&lt;extension&gt;", saves
        /// it as an image message for the sending user, and broadcasts it to the group over
        /// SignalR. A null file returns an empty response that is not marked as success or error.
        /// </summary>
        public async Task<ServiceResponse<bool>> ChatImageUpload(ChatFileModel file)
        {
            //get the bucket name from config
            string bucketName = _Configuration.GetValue<string>("AWS:ChatBucket");
            string profileBucketName = _Configuration.GetValue<string>("AWS:ProfileBucket");
            DateTime ctime = DateTime.UtcNow;
            ServiceResponse<bool> serviceResponse = new ServiceResponse<bool>();
            try
            {
                if (file != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        await file.FormFile.CopyToAsync(memoryStream);

                        //Fetch the username and profileurl
                        UserProfile user = _userProfileRepo.GetSingle(p => p.UserId == Guid.Parse(file.userId));
                        RegisterUserProfileModel userProfile = _mapper.Map<RegisterUserProfileModel>(user);

                        //Get the extension for the file uploaded
                        System.IO.FileInfo fi = new System.IO.FileInfo(file.FormFile.FileName);
                        //generate guid and rename
                        string fileName = Guid.NewGuid().ToString() + fi.Extension;

                        //<GROUPNAME>/FileName/EXTENSION
                        string key = file.groupName + "/" + fileName;

                        // The upload runs before the user check, so the object stays in the bucket
                        // even when the lookup found no user and the response reports
                        // Record_Not_Found.
                        await _evmebexUtilityService.UploadFileS3Async(memoryStream, bucketName, key);

                        if (user != null)
                        {
                            ChatMessage chatMessage = new ChatMessage();
                            chatMessage.ImageUrl = key;
                            chatMessage.CreatedOn = ctime;
                            chatMessage.MessageType = ChatMessageType.Image.GetHashCode();
                            chatMessage.UserName = userProfile.FullName;
                            chatMessage.ProfilePicUrl = userProfile.ProfilePhotoUrl;
                            chatMessage.UserId = userProfile.UserId;
                            chatMessage.UserType = userProfile.UserType;
                            chatMessage.GroupName = file.groupName;

                            _chatHistoryRepository.Add(chatMessage);
                            // The message is saved before the broadcast, so group members who
                            // later call ChatHistory see it even if the SignalR send fails.
                            _chatHistoryRepository.SaveChangesManaged();

                            ChatResponseModel chatResponseModel = _mapper.Map<ChatResponseModel>(chatMessage);
                            // The broadcast carries signed URLs, while the saved row keeps only
                            // the raw bucket keys.
                            chatResponseModel.ImageUrl = key != null ? _evmebexUtilityService.GeneratePreSignedURL(bucketName, key) : "";

                            ChatUserModel chatUserModel = _mapper.Map<ChatUserModel>(chatMessage);
                            chatUserModel.ProfilePicUrl = chatMessage.ProfilePicUrl != null ? _evmebexUtilityService.GeneratePreSignedURL(profileBucketName, chatMessage.ProfilePicUrl) : "";
                            // Clients must handle a "ReceiveChatMessage" method that takes two
                            // arguments: the user details, then the message with its signed image
                            // URL.
                            await _hubContext.Clients.Group(file.groupName).SendAsync("ReceiveChatMessage", chatUserModel, chatResponseModel);
                            serviceResponse.result = true;
                            serviceResponse.apiResponseStatus = APIResponseStatus.Success;
                        }

                        else
                        {
                            serviceResponse.ErrorMessage = "Record_Not_Found";
                            serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }

            return serviceResponse;
        }
        /// <summary>
        /// Saves a lab report with a new id and a UTC creation time, and returns the id. When no
        /// PatientId is given, the report is filed under the calling user.
        /// </summary>
        public Guid? RegisterLabReport(PatientLabReportModel labReportModel,Guid userId)
        {
            Guid? registerLabReportId = null;
            labReportModel.LabReportId = Guid.NewGuid();
            if (labReportModel.PatientId == Guid.Empty)
            {
                labReportModel.PatientId = userId;
            }
            labReportModel.CreatedBy = userId;
            labReportModel.CreatedOn = DateTime.UtcNow;
            // Parsing the number's text through SalutationEnum gives back the same integer. This
            // runs outside the try block, so an exception here is not logged.
            labReportModel.LabTestStatusIndicator = (int)Enum.Parse(typeof(SalutationEnum), (labReportModel.LabTestStatusIndicator).ToString());
            try
            {
                PatientLabReport patientLabReport = _mapper.Map<PatientLabReportModel, PatientLabReport>(labReportModel);
                _patientLabReportRepository.Add(patientLabReport);
                _patientLabReportRepository.SaveChangesManaged();
             
                registerLabReportId = patientLabReport.LabReportId;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
            return registerLabReportId;
        }
    }
}
