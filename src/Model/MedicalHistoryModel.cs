/*
 * One past illness: a disease type code, free-text other type, and from and to date strings.
 */
namespace FenreVel.Model
{
    public class MedicalHistoryModel
    {
        public int DiseaseType { get; set; }
        public string OtherType { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
    }
}
