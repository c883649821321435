/*
 * Describes a visitor joined to one patient they are mapped to, with both people's names and the
 * visitor's email, phone and active flag. Two computed properties turn each salutation code into
 * its SalutationEnum name and join it with the non-empty name parts.
 */
using FenreVel.Common;
using System;

namespace FenreVel.DAL.Projections
{
    public class VisitorModelProjection
    {
        public Guid VisitorId { get; set; }
        public Guid PatientId { get; set; }

        public int Salutation { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }

        public int PatientSalutation { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientMiddleName { get; set; }
        public string PatientLastName { get; set; }

        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public bool IsActive { get; set; }

        public string VisitorName
        {
            get
            {
                // Enum.Parse accepts the numeric string, so a code with no matching member yields
                // its digits, such as "9", instead of failing.
                string salutationStr = Enum.Parse(typeof(SalutationEnum), Salutation.ToString()).ToString();
                string strName = "";
                if (!string.IsNullOrEmpty(salutationStr))
                    strName += salutationStr;
                // Each part is added after a space, so salutation S, first name A, no middle name
                // and last name B give "S A B"; the final Trim removes the leading space when the
                // salutation text is empty.
                if (!string.IsNullOrEmpty(FirstName))
                    strName = strName + " " + FirstName;
                if (!string.IsNullOrEmpty(MiddleName))
                    strName = strName + " " + MiddleName;
                if (!string.IsNullOrEmpty(LastName))
                    strName = strName + " " + LastName;

                return strName.Trim();
            }
        }

        public string PatientName
        {
            get
            {
                string salutationStr = Enum.Parse(typeof(SalutationEnum), PatientSalutation.ToString()).ToString();
                string strName = "";
                if (!string.IsNullOrEmpty(salutationStr))
                    strName += salutationStr;
                if (!string.IsNullOrEmpty(PatientFirstName))
                    strName = strName + " " + PatientFirstName;
                if (!string.IsNullOrEmpty(PatientMiddleName))
                    strName = strName + " " + PatientMiddleName;
                if (!string.IsNullOrEmpty(PatientLastName))
                    strName = strName + " " + PatientLastName;

                return strName.Trim();
            }
        }
    }
}
