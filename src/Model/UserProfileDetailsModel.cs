/*
 * Holds a full user profile with account fields, split name and address parts, contact data, birth
 * date and audit stamps. Unlike UserProfileModel, it keeps DOB as a DateTime and carries Password
 * and RoleId. It has no computed properties, so it offers no assembled name or address text.
 */
using System;

namespace FenreVel.Model
{
    public class UserProfileDetailsModel
    {
        #region Properities

        public Guid UserId { get; set; }
        public long UserPublicId { get; set; }
        public int UserType { get; set; }       
        public int RoleId { get; set; }
        public String Password { get; set; }
        public Boolean IsActive { get; set; }
        public int Salutation { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }

        public String Street { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        public int PinCode { get; set; }

       
        public String Email { get; set; }
        public String PhoneNo { get; set; }
        public DateTime DOB { get; set; }
        public int Gender { get; set; }
        public String ProfilePhotoUrl { get; set; }
        /// <summary>
        /// A single string here, where the registration model splits qualification, certification
        /// and work experience into separate fields.
        /// </summary>
        public String ProfDetails { get; set; }
        public String RegisterReason { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }

        #endregion
    }
}
