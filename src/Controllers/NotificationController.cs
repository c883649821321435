/*
 * Accepts a notification in the request body, stamps the caller's id as its creator and modifier,
 * and saves it through the notification service, reporting success or failure inside a
 * ServiceResponse instead of throwing.
 */
using System;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.Filters;
using FenreVel.Model;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace FenreVel.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class NotificationController : BaseController
    {
        private readonly ILogger<NotificationController> _logger;
        private readonly INotificationService _notificationService;

        public NotificationController(ILogger<NotificationController> logger, INotificationService notificationService)
        {
            _logger = logger;
            _notificationService = notificationService;
        }

        [Authorize("Admin,User,Assistant")]
        [HttpPost("v1/Notify")]
        public async System.Threading.Tasks.Task<ServiceResponse<bool>>
            AddUpdateNotification([FromBody] NotificationDetailsModel notification)
        {
            var serviceResponse = new ServiceResponse<bool>();
            try
            {
                Guid userId = Guid.Parse(GetClaimByClaimType(ClaimType.UserId));
                // Both audit fields are overwritten with the caller's id, so values the client
                // sends for them are ignored.
                notification.CreatedBy = userId;
                notification.ModifiedBy = userId;
                var result = await _notificationService.AddUpdateNotification(notification);
                serviceResponse.result = result;
                // The status is Created whenever the service call completes, even when the result
                // it returns is false.
                serviceResponse.apiResponseStatus = APIResponseStatus.Created;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing claim, yields this same fixed message key; the
                // details exist only in the log.
                serviceResponse.ErrorMessage = "User_Registration_Failed";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }

            return serviceResponse;
        }
    }
}
