/*
 * Holds a user's full profile: identity, type and role codes, password, account state, name,
 * address, contact details, birth date, gender, photo and profile text, plus audit fields.
 * Salutation, Gender, UserType and RoleId are stored as integer codes, not enums.
 */
using System;

namespace FenreVel.DAL.Projections
{
    public class UserProfileDetails
    {
        public Guid UserId { get; set; }
        public Int64 UserPublicId { get; set; }
        public Int32 UserType { get; set; }
        public Int32 RoleId { get; set; }
        public String Password { get; set; }

        public Boolean IsActive { get; set; }
        public Int32 Salutation { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }

        public String Street { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        /// <summary>
        /// PinCode is a 32-bit int, so leading zeros are lost.
        /// </summary>
        public Int32 PinCode { get; set; }

        public String Email { get; set; }
        public String PhoneNo { get; set; }

        public DateTime DOB { get; set; }
        public Int32 Gender { get; set; }

        public String ProfilePhotoUrl { get; set; }
        public String ProfDetails { get; set; }
        public String RegisterReason { get; set; }

        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// The modification fields are nullable while CreatedOn and CreatedBy are not, so only the
        /// modification pair can be absent.
        /// </summary>
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
