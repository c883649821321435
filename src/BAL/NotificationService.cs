/*
 * Stores and reads in-app notifications through the notification-details repository and maps
 * between model and entity with AutoMapper. AddUpdateNotification changes the read and delete
 * flags of an existing row found by id, or inserts a new row with a fresh id.
 * EvmebexUtilityService calls it to post renewal notices. GetNotification counts unread, undeleted
 * notifications per user and type, and GetAllNotifications returns every undeleted notification as
 * a model.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using FenreVel.Common;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenreVel.BAL.IService;

namespace FenreVel.BAL
{
    public class NotificationService : BaseService, INotificationService
    {
        private readonly ILogger<NotificationService> _logger;
        private readonly INotificationDetailsRepository _notificationDetailsRepo;
        private readonly IMapper _mapper;

        public NotificationService(ILogger<NotificationService> logger, IMapper mapper, INotificationDetailsRepository notificationDetailsRepo)
        {
            _logger = logger;
            _mapper = mapper;
            _notificationDetailsRepo = notificationDetailsRepo;
        }

        /// <summary>
        /// With the inherited Validate, which always returns IsValid true, the EvmebexException
        /// branch is not reached. The method either returns true or throws.
        /// </summary>
        public async Task<bool> AddUpdateNotification(NotificationDetailsModel notification)
        {
            bool retVal = false;
            ValidatorResponseModel validatorResponseModel = Validate();
            if (validatorResponseModel.IsValid)
            {
                try
                {
                    DateTime ctime = DateTime.UtcNow;
                    Guid createduser = notification.CreatedBy;
                    Guid? modifieduser = notification.ModifiedBy;
                    NotificationDetails notificationDetailsm = null;
                    // An empty NotificationId means a new notification, so no lookup is made. A
                    // non-empty id with no matching row also inserts, but under a newly generated
                    // id rather than the one supplied.
                    if (notification.NotificationId != Guid.Empty)
                    {
                        notificationDetailsm = _notificationDetailsRepo.GetSingle(p => p.NotificationId == notification.NotificationId);
                    }
                    if(notificationDetailsm !=null)
                    { 
                           
                        // Only the modifier fields and the read and delete flags change; the
                        // message, type and recipient stay as stored.
                        notificationDetailsm.ModifiedBy = modifieduser;
                        notificationDetailsm.ModifiedOn = ctime;
                        notificationDetailsm.IsRead = notification.IsRead;
                        notificationDetailsm.IsDelete = notification.IsDelete;
                        _notificationDetailsRepo.Update(notificationDetailsm);
                        _notificationDetailsRepo.SaveChangesManaged();
                        retVal= true;
                    }
                    else
                    {
                        NotificationDetails notificationDetails = _mapper.Map<NotificationDetailsModel, NotificationDetails>(notification);
                        // The creator, creation time and id are set after mapping, so they
                        // override whatever the model carried.
                        notificationDetails.CreatedBy = createduser;
                        notificationDetails.CreatedOn = ctime;
                        notificationDetails.NotificationId = Guid.NewGuid();
                        // The add and save run on a thread-pool thread and are awaited, so retVal
                        // is already true when it is returned.
                        await Task.Run(() =>
                        {
                            _notificationDetailsRepo.Add(notificationDetails);
                            _notificationDetailsRepo.SaveChangesManaged();
                            retVal = true;
                        });
                    }
                    
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message);
                    retVal = false;
                    // The error is logged and then rethrown, so callers receive the exception
                    // rather than false.
                    throw e;
                }
            }
            else
            {
                throw new EvmebexException("The custom mesages or the list of messages from validation object");
            }
            
            return retVal;
        }
        
        public async Task<List<NotificationViewModel>> GetNotification()
        {
            List<NotificationViewModel> notificationViewModelList = null;
            try
            {
                var notifications = await _notificationDetailsRepo.GetAllByConditionAsync(x => x.IsDelete == false && x.IsRead == false);
                if(notifications!= null && notifications.Count >0 )
                {
                    // Each recipient and type pair gives one entry: three unread system notices
                    // plus one notice of another type for the same user give two entries, with
                    // counts 3 and 1.
                    notificationViewModelList = notifications.GroupBy(c => new { c.NotifyUser, c.NotificationType })
                    .Select(gcs => new NotificationViewModel { NotifyUser = gcs.Key.NotifyUser, NotificationType = gcs.Key.NotificationType, Count = gcs.Count() }).ToList();
                }
                else
                {
                    notificationViewModelList = new List<NotificationViewModel>();
                }
            }
            catch (Exception e)
            {
                // After an error the list stays null, so callers get null here, whereas a query
                // with no rows gives an empty list.
                _logger.LogError(e, e.Message);
            }
            return notificationViewModelList;
        }

        public IQueryable<NotificationDetailsModel> GetAllNotifications()
        {
            var notifications =  _notificationDetailsRepo.GetAllByCondition(x => x.IsDelete == false);
            // AutoMapper enumerates every undeleted row into models, so operators applied to the
            // returned IQueryable run in memory, not in the database.
            var retVal = _mapper.Map<IEnumerable<NotificationDetails>, IEnumerable<NotificationDetailsModel>>(notifications); ;
            return retVal.AsQueryable();
        }
    }
}
