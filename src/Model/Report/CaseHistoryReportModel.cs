/*
 * Extends the case-history return shape with the subscription id and code and the ids, names and
 * contact details of patient, doctor and educator; DoctorId and EducatorId are nullable, so either
 * may be absent.
 */
using System;

namespace FenreVel.Model.Report
{
    public class CaseHistoryReportModel : PatientCaseHistoryReturnModel
    {
        public Guid SubscriptionId { get; set; }
        public String SubsCode { get; set; }

        public Guid? DoctorId { get; set; }
        public Guid? EducatorId { get; set; }
        public String PatientName { get; set; }
        public String DoctorName { get; set; }
        public String EducatorName { get; set; }
        public String PatientAddress { get; set; }
        public String PatientContactNo { get; set; }
        public String PatientEmailId { get; set; }
    }
}
