/*
 * Wraps a patient's daily-log rows together with the subscription, patient, educator and doctor
 * they belong to. Unlike its rows, it carries no data-contract attributes, and dailyLog stays null
 * until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace FenreVel.Model.Report
{
    public class PatientDailyLogReportWithDetailModel
    {
        public Guid SubscriptionId { get; set; }
        public String SubsCode { get; set; }
        public Guid PatientId { get; set; }
        public String PatientName { get; set; }
        public String PatientEmail { get; set; }
        public String PatientAddress { get; set; }
        public Guid? EducatorId { get; set; }
        public String EducatorName { get; set; }
        public Guid? DoctorId { get; set; }
        public String DoctorName { get; set; }

        public List<PatientDailyLogReportModel> dailyLog { get; set; }
    }
}
