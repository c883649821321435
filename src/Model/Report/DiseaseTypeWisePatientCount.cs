/*
 * One row of a patient count per disease type, giving the type both as an integer code and as
 * display text.
 */
namespace FenreVel.Model.Report
{
    public class DiseaseTypeWisePatientCount
    {
        public int DiseaseType { get; set; }
        public string DiseaseTypeVal { get; set; }
        public int PatientCount { get; set; }
     
    }
}
