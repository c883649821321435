/*
 * Collects three groups of helpers behind one service: Amazon S3 upload, download and presigned
 * links, mail sent over SMTP or through SendGrid, and batch subscription processing. Each S3 call
 * builds its own client from credentials in configuration for the fixed ap-south-1 region and
 * disposes it before returning. ProcessRenewalPending finds latest subscriptions ending within a
 * configured reminder window. For each patient profile it finds, it sends a renewal email through
 * SendMailAsync and posts an in-app notice through the notification service.
 * ProcessExpiredSubscription deactivates each patient whose latest subscription has ended, plus
 * that patient's visitor maps and visitor profiles, and retires the subscription, all inside one
 * managed transaction run under the repository's execution strategy. After the commit it
 * invalidates the logins of every affected user.
 */
using System;
using Microsoft.Extensions.Configuration;
using System.IO;
using Amazon.S3;
using Amazon.S3.Transfer;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Net.Mail;
using System.Net;
using SendGrid;
using SendGrid.Helpers.Mail;
using Amazon;
using Amazon.S3.Model;
using FenreVel.Common;
using FenreVel.DAL.IRepositories;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using FenreVel.Authentication;
using System.Linq;
using FenreVel.BAL.IService;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using FenreVel.DAL.Entites;
using FenreVel.DAL.DBContext;
using FenreVel.Model;

namespace FenreVel.BAL
{
    /// <summary>
    /// Inherits BaseService's Validate without overriding it, and no method here calls it.
    /// </summary>
    public class EvmebexUtilityService : BaseService, IEvmebexUtilityService
    {
        private readonly IConfiguration _Configuration;
        private readonly ILogger<EvmebexUtilityService> _logger;

        private readonly ISubscriptionDtlsRepository _subscriptionDtlsRepository;
        private readonly IUserProfileRepository _userProfileRepository;
        private readonly IVistorPatientMapRepository _vistorPatientMapRepository;
        private readonly INotificationService _notificationService;
        private readonly ITokenHelper _tokenHelper;
        private readonly IAppMDataService _appMDataService;
        /// <summary>
        /// All collaborators arrive through dependency injection; the constructor only stores them
        /// and does no other work.
        /// </summary>
        public EvmebexUtilityService(ILogger<EvmebexUtilityService> logger, IConfiguration Configuration,
            ISubscriptionDtlsRepository subscriptionDtlsRepository, IUserProfileRepository userProfileRepository, IVistorPatientMapRepository vistorPatientMapRepository,
            INotificationService notificationService, ITokenHelper tokenHelper,IAppMDataService appMDataService)
        {
            _logger = logger;
            _Configuration = Configuration;
            _subscriptionDtlsRepository = subscriptionDtlsRepository;
            _userProfileRepository = userProfileRepository;
            _vistorPatientMapRepository = vistorPatientMapRepository;
            _notificationService = notificationService;
            _tokenHelper = tokenHelper;
            _appMDataService = appMDataService;
        }

        #region Amazon S3

        /// <summary>
        /// TransferUtility uploads FileStream to bucketName under keyName, choosing a single or
        /// multipart upload by size, and the method completes when the upload does.
        /// </summary>
        public async Task UploadFileS3Async(Stream FileStream, string bucketName, string keyName)
        {
            // The region is fixed here rather than read from configuration, so every bucket named
            // by a caller is addressed in ap-south-1.
            RegionEndpoint bucketRegion = RegionEndpoint.APSouth1;

            // The access key and secret are read from configuration on every call, so a changed
            // setting takes effect on the next call.
            var key = _Configuration.GetValue<string>("AWS:AccessKey");
            var secret = _Configuration.GetValue<string>("AWS:SecretKey");
            using IAmazonS3 client = new AmazonS3Client(key, secret, bucketRegion);

            using var fileTransferUtility = new TransferUtility(client);

            await fileTransferUtility.UploadAsync(FileStream, bucketName, keyName);
        }

        /// <summary>
        /// Returns the whole object body as text decoded by StreamReader, which reads UTF-8 unless
        /// a byte-order mark says otherwise, so it suits text objects. A missing bucket or key
        /// surfaces as an exception from GetObjectAsync.
        /// </summary>
        public async Task<string> GetFileS3Async(string bucketName, string keyName)
        {
            RegionEndpoint bucketRegion = RegionEndpoint.APSouth1;
            var key = _Configuration.GetValue<string>("AWS:AccessKey");
            var secret = _Configuration.GetValue<string>("AWS:SecretKey");
            using IAmazonS3 client = new AmazonS3Client(key, secret, bucketRegion);

            GetObjectRequest objectRequest = new GetObjectRequest();
            objectRequest.BucketName = bucketName;
            objectRequest.Key = keyName;

            using GetObjectResponse response = await client.GetObjectAsync(objectRequest);
            using var reader = new StreamReader(response.ResponseStream);
            // The body is read fully into memory before the reader and the response are disposed
            // at method exit.
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Signs the URL locally with the configured credentials without contacting S3, so the
        /// object need not exist when the link is made.
        /// </summary>
        public string GeneratePreSignedURL(string bucketName, string objectKey)
        {
            RegionEndpoint bucketRegion = RegionEndpoint.APSouth1;
            var key = _Configuration.GetValue<string>("AWS:AccessKey");
            var secret = _Configuration.GetValue<string>("AWS:SecretKey");
            using IAmazonS3 client = new AmazonS3Client(key, secret, bucketRegion);
            GetPreSignedUrlRequest request = new GetPreSignedUrlRequest
            {
                BucketName = bucketName,
                Key = objectKey,
                Verb = HttpVerb.GET,
                Expires = DateTime.UtcNow.AddHours(1)
            };
            return client.GetPreSignedURL(request);
        }

        #endregion Amazon S3

        #region SendMail

        /// <summary>
        /// Sends one HTML message synchronously over SMTP, using the host, port, sender and login
        /// from the MailSetting configuration section. It returns true only when the first Send
        /// succeeds, and false after any caught failure, even if a resend inside the recipient
        /// handler then delivers the message.
        /// </summary>
        public bool SendMail(string subject, string body, string to)
        {
            bool rvalue = false;
            MailMessage mailMessage = new MailMessage();
            mailMessage.From = new MailAddress(_Configuration.GetValue<string>("MailSetting:fromAddress"));
            mailMessage.Subject = subject;
            mailMessage.Body = body;
            mailMessage.IsBodyHtml = true;
            // Add accepts a comma-separated list of addresses. A null, empty or malformed value
            // throws here, before the try block, so the exception reaches the caller instead of
            // producing false.
            mailMessage.To.Add(to);
            using (SmtpClient smtpClient = new SmtpClient(_Configuration.GetValue<string>("MailSetting:smtpHost"), _Configuration.GetValue<int>("MailSetting:smtpPort")))
            {
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = new NetworkCredential(_Configuration.GetValue<string>("MailSetting:mailid"), _Configuration.GetValue<string>("MailSetting:mailpasswd"));
                // With EnableSsl, SmtpClient upgrades the connection with STARTTLS, so the
                // configured port must accept that.
                smtpClient.EnableSsl = true;
                try
                {
                    smtpClient.Send(mailMessage);
                    rvalue = true;
                }
                catch (SmtpFailedRecipientsException ex)
                {
                    _logger.LogError(ex, ex.Message);

                    // Failed recipients are handled in turn. A busy or unavailable mailbox blocks
                    // the thread for five seconds and then resends the whole message to every
                    // address in To; any other status is only written to the console.
                    for (int i = 0; i < ex.InnerExceptions.Length; i++)
                    {
                        SmtpStatusCode status = ex.InnerExceptions[i].StatusCode;
                        if (status == SmtpStatusCode.MailboxBusy ||
                            status == SmtpStatusCode.MailboxUnavailable)
                        {
                            System.Console.WriteLine("Delivery failed - retrying in 5 seconds.");
                            System.Threading.Thread.Sleep(5000);
                            smtpClient.Send(mailMessage);
                        }
                        else
                        {
                            System.Console.WriteLine("Failed to deliver message to {0}",
                                ex.InnerExceptions[i].FailedRecipient);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any other failure, such as an unreachable host or a rejected login, is
                    // logged and printed, and the method returns false.
                    _logger.LogError(e, e.Message);
                    System.Console.WriteLine("Exception caught in RetryIfBusy(): {0}",
                              e.ToString());
                }
            }
            return rvalue;
        }

        /// <summary>
        /// Sends one HTML-only message with an empty plain-text part, with the body wrapped in a
        /// strong element and MailSetting:mailid used as the sender. It returns false only when an
        /// exception is caught.
        /// </summary>
        public async Task<bool> SendMailAsync(string subject, string body, string to)
        {
            bool sendStatus = false;
            try
            {
                _logger.LogDebug("Email Sent process started - for mailid : " + to);
                string apiKey = _Configuration.GetValue<string>("MailSetting:sendgridapikey");
                // MailSetting:sendgridhost points the client at another mail host; unset, SendGrid's own.
                var client = new SendGridClient(apiKey, _Configuration.GetValue<string>("MailSetting:sendgridhost"));
                var from = new EmailAddress(_Configuration.GetValue<string>("MailSetting:mailid"));
                var mailTo = new EmailAddress(to);
                var plainTextContent = string.Empty;
                var htmlContent = "<strong>" + body + "</strong>";
                var msg = MailHelper.CreateSingleEmail(from, mailTo, subject, plainTextContent, htmlContent);
                // sendStatus records only that no exception was thrown; the response status is
                // serialized into the debug log and not otherwise checked.
                var response = await client.SendEmailAsync(msg);
                var resultstring = System.Text.Json.JsonSerializer.Serialize(response);
                _logger.LogDebug("Email Sent process ended - for mailid : " + to + " -  Response : " + resultstring);
                sendStatus = true;
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return sendStatus;
        }

        #endregion SendMail

        #region subscription rekated

        /// <summary>
        /// Reminds the patient of each latest subscription ending on or before now plus the
        /// reminder window, which includes subscriptions already past their end date. It returns
        /// true in every case; errors are only logged.
        /// </summary>
        public async Task<bool> ProcessRenewalPending()
        {
            Guid createduser = Guid.Parse(AppConstants.System_User_GUID);
            DateTime ctime = DateTime.UtcNow;
            DateTime pendingFrom = DateTime.UtcNow.AddDays(3);
            try
            {
                // Setting Subscription_Due_In_Notification holds the reminder window in days; an
                // unparsable value falls back to 7 days.
                var appGlobal = await _appMDataService.GetAppGlobalSettingsById(AppConstants.Subscription_Due_In_Notification);
                double reminddays = 7;
                try
                {
                    // Fractions count: a setting of 2.5 moves the cut-off 60 hours ahead. Parsing
                    // uses the current culture, and a null setting object also lands in this catch
                    // and gives 7.
                    reminddays = double.Parse(appGlobal.EntityValue);
                }
                catch
                {
                    reminddays = 7;
                }
                pendingFrom = DateTime.UtcNow.AddDays(reminddays);
                // With 7 days, both a subscription ending in three days and one that ended
                // yesterday match. Nothing here changes the subscription, so it is reminded again
                // on every run while it stays latest.
                var subscriptionDtlsList = await _subscriptionDtlsRepository.GetAllByConditionAsync(
            s => s.IsLatest == true && s.EndDate <= pendingFrom);

                foreach(var subscription in subscriptionDtlsList)
                {
                    // A subscription whose PatientId has no profile is skipped without an email or
                    // a notice.
                    var userProfile = _userProfileRepository.GetSingle(u => u.UserId == subscription.PatientId);
                    if(userProfile!=null)
                    {
                        //send email

                        var mailTemplate = _Configuration.GetSection("MailBody").GetSection("renewalPending").Value;
                        // The renewalPending template gets the email as placeholders 0 and 1 and
                        // an empty string as 2. A template that is missing or uses a higher
                        // placeholder throws, and the outer catch then ends the loop for every
                        // remaining patient.
                        var mailBody = string.Format(mailTemplate, userProfile.Email, userProfile.Email, string.Empty);
                        // The send result is ignored, so a failed email still leads to the in-app
                        // notification below.
                        await SendMailAsync("Evmebex_Renewal of Subscription", mailBody, userProfile.Email);
                        //in app notification renewal pending
                        NotificationDetailsModel notification = new NotificationDetailsModel();
                        notification.NotificationType = (int)NotificationTypeEnum.System;
                        // The subscription code and end date fill the message template, and the
                        // date is formatted with the current culture.
                        notification.NotificationMessage = string.Format(NotificationMessages.Patient_Subscription_Renewal_Due_In, subscription.SubsCode, subscription.EndDate);
                        notification.NotifyUser = userProfile.UserId;
                        notification.CreatedBy = createduser;
                        await _notificationService.AddUpdateNotification(notification);

                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return true;
        }
        
        /// <summary>
        /// Errors inside the transaction are rolled back and logged, and rethrown so the execution
        /// strategy can retry; false when the work failed.
        /// </summary>
        public async Task<bool> ProcessExpiredSubscription()
        {
            try
            {
                var today = DateTime.UtcNow;
                // GetHashCode on an int-backed enum gives its numeric value, which is what State
                // is compared against. So the query selects latest subscriptions that are not yet
                // deactivated and whose EndDate has passed.
                ICollection<SubscriptionDtls> subscriptionDtlsList = await _subscriptionDtlsRepository.GetAllByConditionAsync(
            s => s.IsLatest == true
            && s.State != SubscriptionStatus.Deactivated.GetHashCode()
            && s.EndDate <= today);
                Guid createduser = Guid.Parse(AppConstants.System_User_GUID);
                DateTime ctime = DateTime.UtcNow;
                // A null or empty result skips the transaction entirely, and the method returns
                // true.
                if(subscriptionDtlsList!=null && subscriptionDtlsList.Count > 0)
                {
                    // The execution strategy can run the delegate again after a transient failure.
                    // The subscription list is fetched once, outside the delegate, and the same
                    // objects are reused on each attempt.
                    var strategy = _subscriptionDtlsRepository.GetExecutionStrategy();
                    strategy.Execute(() =>
                    {
                        // Every SaveChangesManaged call below runs before the single
                        // CommitTransaction, and the catch calls RollBackTransaction, so the
                        // per-entity saves are committed or rolled back as one unit.
                        using (IEvmebexDbTransactionManager transaction = _subscriptionDtlsRepository.BeginTransactionManaged())
                        {
                            try
                            {
                                // Collects the patient and visitor ids whose logins are
                                // invalidated after the commit; a visitor mapped to two expiring
                                // patients appears twice.
                                List<Guid> expirelist = new List<Guid>();
                                foreach (var subscriptionDtls in subscriptionDtlsList)
                                {
                                    //make patient is active =false
                                    var userProfile = _userProfileRepository.GetSingle(u => u.UserId == subscriptionDtls.PatientId);
                                    // A patient without a profile still has the subscription
                                    // retired below, but adds no ids to expirelist.
                                    if(userProfile!=null)
                                    {
                                        userProfile.IsActive = false;
                                        userProfile.ModifiedBy = createduser;
                                        userProfile.ModifiedOn = ctime;
                                        _userProfileRepository.Update(userProfile);
                                        _userProfileRepository.SaveChangesManaged();
                                        expirelist.Add(userProfile.UserId);
                                        //make vistor isactive=false
                                        var vistorPatientMaps = _vistorPatientMapRepository.GetAllByCondition(v=> v.PatientId==subscriptionDtls.PatientId).ToList();
                                        foreach (var vistorPatientMap in vistorPatientMaps)
                                        {
                                            vistorPatientMap.IsActive = false;
                                            vistorPatientMap.ModifiedBy = createduser;
                                            vistorPatientMap.ModifiedOn = ctime;
                                            _vistorPatientMapRepository.Update(vistorPatientMap);
                                            _vistorPatientMapRepository.SaveChangesManaged();
                                            var visitorProfile = _userProfileRepository.GetSingle(u => u.UserId == vistorPatientMap.VisitorId);
                                            if (visitorProfile != null)
                                            {
                                                visitorProfile.IsActive = false;
                                                visitorProfile.ModifiedBy = createduser;
                                                visitorProfile.ModifiedOn = ctime;
                                                _userProfileRepository.Update(visitorProfile);
                                                _userProfileRepository.SaveChangesManaged();
                                            }
                                            // VisitorId is added even when no visitor profile was
                                            // found.
                                            expirelist.Add(vistorPatientMap.VisitorId);
                                        }
                                    }
                                    // Clearing IsLatest along with setting the deactivated state
                                    // keeps the next run's query from selecting this subscription
                                    // again.
                                    subscriptionDtls.IsLatest = false;
                                    subscriptionDtls.State = SubscriptionStatus.Deactivated.GetHashCode();
                                    subscriptionDtls.ModifiedBy = createduser;
                                    subscriptionDtls.ModifiedOn = ctime;
                                    _subscriptionDtlsRepository.Update(subscriptionDtls);
                                    _subscriptionDtlsRepository.SaveChangesManaged();


                                }
                                transaction.CommitTransaction();
                                // Logins are invalidated only after the commit returns, so a
                                // failure before or during the commit leaves every session
                                // untouched.
                                _tokenHelper.InvalidateUserLogin(expirelist);
                            }
                            catch (Exception e)
                            {
                                transaction.RollBackTransaction();
                                _logger.LogError(e, e.Message);
                                throw;
                            }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // Once the strategy stops retrying, or the error is not transient, the exception
                // is logged here and the method returns false.
                _logger.LogError(e, e.Message);
                return false;
            }
            return true;
        }

        #endregion subscription rekated
    }
}
