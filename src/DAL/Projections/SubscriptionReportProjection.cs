/*
 * Flattens one subscription for reporting, with the personal and contact details of its patient,
 * doctor and educator side by side. Each party's id is nullable, and dates of birth are held as
 * strings, so whoever fills the record decides their format. The initial and final criticality
 * codes let a report set two criticality values for the subscription against each other.
 */
using System;

namespace FenreVel.DAL.Projections
{
    public class SubscriptionReportProjection
    {
        public Guid SubscriptionId { get; set; }
        public string SubsCode { get; set; }

        public Guid? PatientId { get; set; }
        public string PatientPublicId { get; set; }
        public string PatientName { get; set; }
        public string PatientDOB { get; set; }
        public string PatientGender { get; set; }
        public string PatientAddress { get; set; }
        public string PatientEmail { get; set; }
        public string PatientPhoneNo { get; set; }

        public Guid? DoctorId { get; set; }
        public string DoctorPublicId { get; set; }
        public string DoctorName { get; set; }
        public string DoctorDOB { get; set; }
        public string DoctorGender { get; set; }
        public string DoctorAddress { get; set; }
        public string DoctorEmail { get; set; }
        public string DoctorPhoneNo { get; set; }

        public Guid? EducatorId { get; set; }
        public string EducatorPublicId { get; set; }
        public string EducatorName { get; set; }
        public string EducatorDOB { get; set; }
        public string EducatorGender { get; set; }
        public string EducatorAddress { get; set; }
        public string EducatorEmail { get; set; }
        public string EducatorPhoneNo { get; set; }

        /// <summary>
        /// Start and end dates are nullable, so a subscription may lack either one.
        /// </summary>
        public DateTime? SubsStartDate { get; set; }
        public DateTime? SubsEndDate { get; set; }
        public int State { get; set; }

        public int CriticalityStatusInitial { get; set; }
        public int CriticalityStatusFinal { get; set; }

    }
}
