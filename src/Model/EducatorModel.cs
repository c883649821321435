/*
 * Educator view record whose display fields are computed from stored ones: a padded public id, a
 * full name built from salutation and name parts, and an Active/InActive label from IsActive. The
 * computed properties have empty setters, so values assigned to them are discarded and every read
 * reflects the source fields.
 */
using FenreVel.Common;
using System;

namespace FenreVel.Model
{
    public class EducatorModel
    {
        public Guid UserId { get; set; }
        public int Salutation { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public long UserPublicId { get; set; }
        public string EducatorPublicId
        {
            get
            {
                // Pads to at least four digits: UserPublicId 7 gives "EDU0007", while 12345 is
                // left as "EDU12345".
                return "EDU" + UserPublicId.ToString().PadLeft(4, '0');
            }
            set
            {

            }
        }
        public string EducatorName
        {
            get
            {

                // Enum.Parse accepts the numeric text, and a number with no named member still
                // parses and prints as its digits.
                string titleMasked = System.Enum.Parse(typeof(SalutationEnum), this.Salutation.ToString()).ToString();
                string nameMasked = "";
                if (!string.IsNullOrEmpty(titleMasked))
                {
                    nameMasked += titleMasked;
                }
                if (!string.IsNullOrEmpty(this.FirstName))
                {
                    nameMasked = nameMasked + " " + this.FirstName;
                }
                if (!string.IsNullOrEmpty(this.MiddleName))
                {
                    nameMasked = nameMasked + " " + this.MiddleName;
                }

                if (!string.IsNullOrEmpty(this.LastName))
                {
                    nameMasked = nameMasked + " " + this.LastName;
                }

                // Parts are joined by single spaces and null or empty parts are skipped, so
                // FirstName "Ann", no middle name and LastName "Lee" give the salutation text
                // followed by " Ann Lee".
                return nameMasked.Trim();
            }
            set
            {

            }
        }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public int NumberOfPatientsMapped { get; set; }
        public string Status
        {
            get
            {

                
                if (IsActive)
                {
                    return "Active";
                }
                return "InActive";

            }
            set
            {

            }
        }
        public bool IsActive { get; set; }
    }
}
