/*
 * One medication entry: name, dose text and start date string.
 */
namespace FenreVel.Model
{
    public class MedicationsModel
    {
        public string MedicationName { get; set; }
        public string Doses { get; set; }
        public string StartDate { get; set; }
    }
}
