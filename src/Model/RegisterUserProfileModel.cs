/*
 * Holds a full user profile for registration, with the name and address split into parts and two
 * read-only properties that build display text from those parts. FullName and FullAddress are
 * worked out on every read and never stored, so they always follow the current part values.
 * Account data such as Password, RoleId and IsActive sit in the same flat object as personal and
 * professional details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using FenreVel.Common;

namespace FenreVel.Model
{
    public class RegisterUserProfileModel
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
        public string FullName
        {
            get
            {
                // Enum.Parse on the integer's text maps Salutation to a SalutationEnum; a number
                // with no named member still parses and prints as its digits, and that text leads
                // the name.
                SalutationEnum SalVal = (SalutationEnum)Enum.Parse(typeof(SalutationEnum), Salutation.ToString());
                string val = "";
                if (!string.IsNullOrEmpty(SalVal.ToString()))
                {
                    val = val + SalVal.ToString();
                }
                // Each non-empty part is appended after one space, so missing parts leave no
                // double spaces; with FirstName and LastName set and MiddleName empty the result
                // is the salutation, FirstName and LastName, separated by single spaces.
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
        public String Street { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        public int PinCode { get; set; }
        public string FullAddress
        {
            get
            {
                // Parts join in the fixed order Street, City, State, PinCode, Country, each behind
                // its label; for example Street "S", City "C", PinCode 123456 and the rest empty
                // give "S, City-C, PinCode-123456".
                string strFullAddress = "";
                if (!string.IsNullOrEmpty(Street))
                {
                    strFullAddress = strFullAddress + Street;
                }
                if (!string.IsNullOrEmpty(City))
                {
                    strFullAddress = strFullAddress + ", City-" + City;
                }
                if (!string.IsNullOrEmpty(State))
                {
                    strFullAddress = strFullAddress + ", State-" + State;
                }
                // A PinCode of 0 is not set and is left out.
                if (PinCode != 0)
                {
                    strFullAddress = strFullAddress + ", PinCode-" + PinCode.ToString();
                }
                if (!string.IsNullOrEmpty(Country))
                {
                    strFullAddress = strFullAddress + ", Country-" + Country;
                }
                // Trim removes only whitespace, so with Street empty the text still begins with
                // the ", " of the first labelled part.
                return strFullAddress.Trim();
            }
        }
        public String Email { get; set; }
        public String PhoneNo { get; set; }
        public DateTime DOB { get; set; }
        public int Gender { get; set; }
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

        #endregion
    }
}
