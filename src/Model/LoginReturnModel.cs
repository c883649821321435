/*
 * Login result carrying identity, role, linked doctor and patient ids and two flags, plus a public
 * id display string derived from UserType and UserPublicId.
 */
using FenreVel.Common;
using System;

namespace FenreVel.Model
{
    public class LoginReturnModel
    {
        public string UserId { get; set; }
        public int UserType { get; set; }
        public string Email { get; set; }
        public string ProfilePhotoUrl { get; set; }
        public string RoleName { get; set; }
        public int RoleId { get; set; }
        public string DoctorName { get; set; }
        public string DoctorUserId { get; set; }
        public string PatientUserId { get; set; }
        public string LoginUserName { get; set; }
        public long UserPublicId { get; set; }
        public string UserPublicIdMasked
        {
            get
            {
                // UserType is parsed into UserTypeEnum: Doctor gives the prefix DOC, Educator
                // gives EDU, and any other value, including a number with no named member, gives
                // USR; for example, a Doctor with UserPublicId 42 yields "DOC0042".
                var userTypeValue = System.Enum.Parse(typeof(UserTypeEnum), UserType.ToString());
                if (userTypeValue.Equals(UserTypeEnum.Doctor))
                {
                    return "DOC" + UserPublicId.ToString().PadLeft(4, '0');
                }
                else if (userTypeValue.Equals(UserTypeEnum.Educator))
                {
                    return "EDU" + UserPublicId.ToString().PadLeft(4, '0');
                }
                else
                {
                    return "USR" + UserPublicId.ToString().PadLeft(4, '0');
                }
            }
            // Assigned values are discarded, and the masked id is recomputed on each read.
            set
            {

            }
        }
        public bool IsTermsConditionNeedToAgree { get; set; }
        public bool IsSuperAdmin { get; set; }
    }
}
