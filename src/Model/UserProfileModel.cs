/*
 * Describes a user profile for display and builds two texts on every read. One is a public id
 * masked with a prefix chosen by user type; the other is a full name built from the salutation and
 * name parts. Both texts come from integer codes parsed into enums from FenreVel.Common, and the
 * doctor, educator and patient profile classes extend this shape.
 */
using System;
using FenreVel.Common;

namespace FenreVel.Model
{
    public class UserProfileModel
    {
        public Guid UserId { get; set; }
        public long UserPublicId { get; set; }
        public string UserPublicIdMasked
        {
            get
            {
                // UserType is parsed to UserTypeEnum and the boxed result is compared with each
                // case: Doctor gets DOC, Educator gets EDU, and every other value gets USR.
                var userTypeValue = Enum.Parse(typeof(UserTypeEnum), this.UserType.ToString());
                if (userTypeValue.Equals(UserTypeEnum.Doctor))
                {
                    // PadLeft pads to at least four digits and never truncates: id 7 gives
                    // DOC0007, and id 12345 gives DOC12345.
                    return "DOC" + this.UserPublicId.ToString().PadLeft(4, '0');
                }
                else if (userTypeValue.Equals(UserTypeEnum.Educator))
                {
                    return "EDU" + this.UserPublicId.ToString().PadLeft(4, '0');
                }
                else
                {
                    return "USR" + this.UserPublicId.ToString().PadLeft(4, '0');
                }
            }
        }
        public int UserType { get; set; }
        public Boolean IsActive { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public int Salutation { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }
        public string FullName
        {
            get
            {
                // Same assembly as the registration model: the salutation name first, then each
                // non-empty name part after one space, trimmed at the end.
                SalutationEnum SalVal = (SalutationEnum)Enum.Parse(typeof(SalutationEnum), this.Salutation.ToString());
                string val = "";
                if (!string.IsNullOrEmpty(SalVal.ToString()))
                {
                    val = val + SalVal.ToString();
                }
                if (!string.IsNullOrEmpty(FirstName))
                {
                    val = val + " " + FirstName;
                }
                if (!string.IsNullOrEmpty(MiddleName))
                {
                    val = val + " " + MiddleName;
                }
                if (!string.IsNullOrEmpty(LastName))
                {
                    val = val + " " + LastName;    
                }
                return val.Trim();
            }
        }

        /// <summary>
        /// DOB is text here, and GenderVal is display text kept beside the Gender code; nothing in
        /// the class ties the two together.
        /// </summary>
        public string DOB { get; set; }
        public int Gender { get; set; }
        public string GenderVal { get; set; }
        public String Street { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        public int PinCode { get; set; }
        public string ProfilePhotoUrl { get; set; }
        
    }
}
