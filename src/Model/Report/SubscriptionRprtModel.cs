/*
 * Flattens one subscription into a single report row that places patient, doctor and educator side
 * by side. Each party has a public id, name, birth date, gender, address and contact fields.
 * Dates, genders and addresses are already text, and the nullable party ids let any of the three
 * be absent.
 */
using System;

namespace FenreVel.Model.Report
{
    public class SubscriptionRprtModel
    {
        public Guid SubscriptionId { get; set; }
        public String SubsCode { get; set; }
        public Guid? PatientId { get; set; }
        public string PatientPublicId { get; set; }
        public String PatientName { get; set; }
        public String PatientDOB { get; set; }
        public String PatientGender { get; set; }
        public String PatientAddress { get; set; }
        public String PatientEmail { get; set; }
        public String PatientPhoneNo { get; set; }

        public Guid? DoctorId { get; set; }
        public string DoctorPublicId { get; set; }
        public String DoctorName { get; set; }
        public String DoctorDOB { get; set; }
        public String DoctorGender { get; set; }
        public String DoctorAddress { get; set; }
        public String DoctorEmail { get; set; }
        public String DoctorPhoneNo { get; set; }

        public Guid? EducatorId { get; set; }
        public string EducatorPublicId { get; set; }
        public String EducatorName { get; set; }
        public String EducatorDOB { get; set; }
        public String EducatorGender { get; set; }
        public String EducatorAddress { get; set; }
        public String EducatorEmail { get; set; }
        public String EducatorPhoneNo { get; set; }

        public String SubsStartDate { get; set; }
        public String SubsEndDate { get; set; }
        /// <summary>
        /// State and the two criticality codes are raw integers; the Str properties hold their
        /// display text and are set separately, not derived here.
        /// </summary>
        public int State { get; set; }
        public int CriticalityStatusInitial { get; set; }
        public int CriticalityStatusFinal { get; set; }
        public string CriticalityStatusInitialStr { get; set; }
        public string CriticalityStatusFinalStr { get; set; }
    }
}
