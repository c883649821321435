/*
 * Carries the editable fields of a user profile, grouping name, address, birth and contact data
 * with professional details, the subscription code and audit stamps. UpdateType and UserType are
 * bare integers whose meaning rests with the caller. Unlike the registration model, it has no
 * computed name or address and no account fields such as Email, Password or IsActive.
 */
using System;

namespace FenreVel.Model
{
    public class UpdateUserProfileModel
    {
        public int UpdateType { get; set; }
        public int UserType { get; set; }
        public int Salutation { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }

        public String Street { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        public int PinCode { get; set; }

        public DateTime DOB { get; set; }
        public int Gender { get; set; }
        public String PhoneNo { get; set; }
        public int CriticalityStatus { get; set; }
        public string QualifDetails { get; set; }
        public string CertDetails { get; set; }
        public string WorkExpDetails { get; set; }
        public String SubsCode { get; set; }
        public String RegisterReason { get; set; }
        public String ProfilePhotoUrl { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }

    }
}
