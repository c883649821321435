/*
 * Carries a patient summary row with contact details for both the patient and the educator. Status
 * and StatusStr are separate settable properties that the class does not keep in step.
 * PatientModelDoctor adds no members and only gives the same shape its own type.
 */
namespace FenreVel.Model
{
    public class PatientModel
    {
        public string PatientId { get; set; }
        public string SubsCode { get; set; }
        public bool Status { get; set; }
        public string StatusStr { get; set; }
        public int CriticalityStatus { get; set; }
        public string diseaseType { get; set; }
        public string PatientName { get; set; }
        public string EducatorName { get; set; }
        public string PatientContact { get; set; }
        public string PatientEmail { get; set; }
        public string EducatorContact { get; set; }
        public string EducatorEmail { get; set; }
    }

    public class PatientModelDoctor: PatientModel
    {
    }

}
