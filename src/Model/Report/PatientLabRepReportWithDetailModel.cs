/*
 * Wraps a patient's lab-report rows with the subscription, patient, educator and doctor details
 * for data-contract serialization. Most members use their C# names as contract names, but
 * labReport is written as LabReport, and its rows keep their own spaced names. Because the class
 * is a data contract, only members marked DataMember are serialized, so a new property without the
 * attribute is left out.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace FenreVel.Model.Report
{
    [DataContract]
    public class PatientLabRepReportWithDetailModel
    {
        [DataMember(Name = "SubscriptionId")]
        public Guid SubscriptionId { get; set; }
        [DataMember(Name = "SubsCode")]
        public String SubsCode { get; set; }
        [DataMember(Name = "PatientId")]
        public Guid PatientId { get; set; }
        [DataMember(Name = "PatientName")]
        public String PatientName { get; set; }
        [DataMember(Name = "PatientEmail")]
        public String PatientEmail { get; set; }
        [DataMember(Name = "PatientAddress")]
        public String PatientAddress { get; set; }
        [DataMember(Name = "EducatorId")]
        public Guid? EducatorId { get; set; }
        [DataMember(Name = "EducatorName")]
        public String EducatorName { get; set; }
        [DataMember(Name = "DoctorId")]
        public Guid? DoctorId { get; set; }
        [DataMember(Name = "DoctorName")]
        public String DoctorName { get; set; }

        [DataMember(Name = "LabReport")]
        public List<PatientLabRepReportModel> labReport { get; set; }
    }
}
