/*
 * Flattens a subscription with its doctor, educator and patient into one record and builds a
 * labelled display name for each party. Each display name joins the person's name, a role prefix
 * and the public id left-padded with zeros to four characters. It is empty when the name is blank
 * or the matching id is null. Dates, state, amount, day count and renewal flag are passed through
 * as given.
 */
using FenreVel.Common;
using System;

namespace FenreVel.DAL.Projections
{
    public class SubscriptionDtlsProjection
    {
        public Guid SubscriptionId { get; set; }
        public string SubsCode { get; set; }

        public Guid? DoctorId { get; set; }
        public Guid? EducatorId { get; set; }
        public Guid? PatientId { get; set; }

        public string DoctorName { get; set; }
        public string EducatorName { get; set; }
        public string PatientName { get; set; }

        /// <summary>
        /// Example: DoctorName "A", DoctorId set and DoctorPublicId "7" give "A - DOC0007"; an id
        /// already four or more characters long is neither padded nor cut.
        /// </summary>
        public string DoctorDisplayName
        {
            get
            {
                string strTemp = string.Empty;
                if (!string.IsNullOrWhiteSpace(DoctorName))
                {
                    if (DoctorId.HasValue)
                    {
                        strTemp = DoctorName + " - DOC" + DoctorPublicId.ToString().PadLeft(4, '0');
                    }
                }

                return strTemp;
            }
        }

        public string EducatorDisplayName
        {
            get
            {
                string strTemp = string.Empty;
                if (!string.IsNullOrWhiteSpace(EducatorName))
                {
                    if (EducatorId.HasValue)
                    {
                        strTemp = EducatorName + " - EDU" + EducatorPublicId.ToString().PadLeft(4, '0');
                    }
                }

                return strTemp;
            }
        }

        /// <summary>
        /// Uses the USR prefix for patients, so public id "42" becomes "USR0042".
        /// </summary>
        public string PatientDisplayName
        {
            get
            {
                string strTemp = string.Empty;
                if (!string.IsNullOrWhiteSpace(PatientName))
                {
                    if (PatientId.HasValue)
                    {
                        strTemp = PatientName + " - USR" + PatientPublicId.ToString().PadLeft(4, '0');
                    }
                }

                return strTemp;
            }
        }

        public string DoctorPublicId { get; set; }
        public string EducatorPublicId { get; set; }
        public string PatientPublicId { get; set; }


        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int State { get; set; }
        public double SubsAmount { get; set; }
        public int SubsDays { get; set; }
        public bool RenewalActive { get; set; }
    }
}
