/*
 * Describes one row of a patient's daily-log report for data-contract serialization, where each
 * property is written under a readable, spaced name instead of its C# name. Log type and
 * criticality each appear twice, once as display text and once as an integer code.
 */
using System;
using System.Runtime.Serialization;

namespace FenreVel.Model.Report
{
    [DataContract]
    public class PatientDailyLogReportModel
    {
        [DataMember(Name = "Patient Name")]
        public string PatientName { get; set; }
        [DataMember(Name = "Educator Name")]
        public string EducatorName { get; set; }
        /// <summary>
        /// The date format lives only in the member name; LogDate is a string and nothing here
        /// formats or checks it.
        /// </summary>
        [DataMember(Name = "Log Date (YYYY-MM-DD)")]
        public string LogDate { get; set; }
        [DataMember(Name = "Log Time (24HRS)")]
        public string LogTime { get; set; }
        [DataMember(Name = "Log Type")]
        public string LogType { get; set; }
        [DataMember(Name = "Log Type Code")]
        public Int32 LogTypeCode { get; set; }
        [DataMember(Name = "Details")]
        public string Details { get; set; }
       
        [DataMember(Name = "Comments")]
        public string Comments { get; set; }
        [DataMember(Name = "Criticality Status")]
        public string CriticalityStatus { get; set; }
        [DataMember(Name = "Criticality Status Code")]
        public Int32 CriticalityStatusCode { get; set; }
    }
}
