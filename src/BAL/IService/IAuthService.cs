/*
 * Declares account and subscription operations: registering visitors and users, login, password
 * reset and recovery, profile image upload, payment orders and capture, subscription codes and
 * menus by role. Most members are asynchronous. GenerateOrder, getAllSubscription,
 * validateSubsCode and generateMenu are synchronous. getAllSubscription returns an IQueryable, so
 * callers can still add filters before the query runs.
 */
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.BAL.IService
{
    public interface IAuthService
    {
        public Task<Guid> RegisterVisitor(Guid createdBy, VisitorModel userProfModel);
        public Task<Guid> RegisterUser(RegisterUserProfileModel userProfModel);
        public Task<LoginReturnModel> LoginUser(string userid, string password);
        public Task<bool> ResetPassword(string userid, string oldpassword, string newpassword);
        public Task<bool> ForgotPassword(string userid);
        public Task<Common.ServiceResponse<string>> ProfileImageUpload(Guid userId, IFormFile file);

        public OrderModel GenerateOrder(Guid userId, string SubsCode);
        /// <summary>
        /// The user id comes in here as a string, while GenerateOrder takes it as a Guid, so
        /// callers must convert it.
        /// </summary>
        public Task<bool> CapturePayment(string userId, string paymentId, string orderId);

        public Task<string> GenerateSubsCode(string createdby, string educatorId);
        public Task<OrderModel> RenewSubsCode(Guid createdby, string subsCode);
        public IQueryable<SubscriptionDtlsModel> getAllSubscription(int userType, Guid? userId);
        public bool validateSubsCode(string subsCode);
        public Task<bool> UpdateSubsCode(SubscriptionUpdateModel updateSubscription, Guid modifiedBy);
        public List<RoleBasedMenu> generateMenu(int RoleId);
        public Task<bool> AcceptTermsCondition(Guid userid);
        public Task<string> ProcessSettlement();

    }
}
