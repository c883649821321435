/*
 * Holds one subscription with its key, its code, and the ids, names and display names of the
 * linked doctor, educator and patient. All three ids and both dates are nullable, so a
 * subscription can lack a party or a date. State is a bare integer code, and RenewalActive is a
 * plain flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace FenreVel.Model
{
    public class SubscriptionDtlsModel
    {
        [Key]
        public Guid SubscriptionId { get; set; }
        public String SubsCode { get; set; }
        public Guid? DoctorId { get; set; }
        public Guid? EducatorId { get; set; }
        public Guid? PatientId { get; set; }
        public String DoctorName { get; set; }
        public String EducatorName { get; set; }
        public String PatientName { get; set; }
        public String DoctorDisplayName { get; set; }
        public String EducatorDisplayName { get; set; }
        public String PatientDisplayName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int State { get; set; }
        public double SubsAmount { get; set; }
        public int SubsDays { get; set; }

        public bool RenewalActive { get; set; }

    }
}
