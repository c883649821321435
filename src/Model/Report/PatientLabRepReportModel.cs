/*
 * One row of a patient's lab-report export for data-contract serialization, keyed by spaced
 * display names, with the test status given only as text.
 */
using System.Runtime.Serialization;
namespace FenreVel.Model.Report
{
    [DataContract]
    public class PatientLabRepReportModel
    {
        [DataMember(Name = "Patient Name")]
        public string PatientName { get; set; }
        [DataMember(Name = "Educator Name")]
        public string EducatorName { get; set; }
        [DataMember(Name = "Test Name")]
        public string TestName { get; set; }
        /// <summary>
        /// The name announces day-month-year order, unlike the year-first daily-log date; TestDate
        /// is a string and this class does no conversion.
        /// </summary>
        [DataMember(Name = "Test Date (DD-MM-YYYY)")]
        public string TestDate { get; set; }
        [DataMember(Name = "Value")]
        public string Value { get; set; }

        [DataMember(Name = "Comments")]
        public string Comments { get; set; }

        [DataMember(Name = "Lab Test Status")]
        public string LabTestStatusIndicatorVal { get; set; }
    }
}
