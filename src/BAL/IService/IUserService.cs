/*
 * Declares user administration: listing patients, educators and visitors, and changing the status
 * of educators, visitors and patients, including patient criticality. It also covers profiles,
 * feedback, educator details, the terms and conditions text, and the check for access to a
 * patient's records.
 */
using FenreVel.Common;
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreVel.BAL.IService
{
    public interface IUserService
    {
        /// <summary>
        /// The patient list depends on both the caller's id and the caller's user type.
        /// </summary>
        IEnumerable<PatientModel> GetPatientsList(Guid userId, int userType);
        IEnumerable<EducatorModel> GetAllEducators();
        IEnumerable<VisitorReturnModel> GetAllVisitors();
        /// <summary>
        /// Each status update takes a UserStatusModel together with the id of the user making the
        /// change.
        /// </summary>
        Task<bool> UpdateEducatorStatus(UserStatusModel _userStatusModel , Guid modifiedBy);

        Task<bool> UpdateVisitor(VisitorModel visitorModel, Guid modifiedBy);
        Task<bool> UpdateVisitorStatus(UserStatusModel _userStatusModel, Guid modifiedBy);
        Task<bool> UpdatePatientStatus(UserStatusModel _userStatusModel, Guid modifiedBy);
        Task<bool> UpdatePatientCriticalityStatus(UserStatusModel _userStatusModel, Guid modifiedBy);
        /// <summary>
        /// This is the only member here that wraps its result in a ServiceResponse.
        /// </summary>
        Task<ServiceResponse<UserProfileModel>> getUserProfile(Guid userId);
        Task<bool> UpdateUserProfile(UpdateUserProfileModel userProfModel, Guid userId);
        bool UpdateUserFeedback(UserFeedbackModel userFeedback, Guid userId);
        UserFeedbackModel GetUserFeedback(Guid userId);
        Task<bool> UpdateEducatorDetails(Guid userId, int userType, int updateType, string updateInfo);
        Task<string> GetTermsAndCondition();
        /// <summary>
        /// The patient, an active visitor of the patient, and the doctor and educator of the
        /// patient's latest subscription may read the patient's records.
        /// </summary>
        bool HasPatientAccess(int userType, Guid userId, Guid patientId);
    }
}
