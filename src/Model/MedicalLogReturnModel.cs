/*
 * Five flags that say which log forms to show: medical, depression, erectile, smoking and alcohol.
 */
namespace FenreVel.Model
{
    public class MedicalLogReturnModel
    {
        public bool ShowMedicalLogForm { get; set; }
        public bool ShowDepressionForm { get; set; }
        public bool ShowErectileForm { get; set; }
        public bool ShowSmokingForm { get; set; }
        public bool ShowAlcoholForm { get; set; }
    }
}
