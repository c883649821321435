/*
 * Carries an update type code and the update's text payload.
 */
namespace FenreVel.Model
{
    public class EducatorDetailsUpdate
    {
        public int UpdateType { get; set; }
        public string UpdateInfo { get; set; }
    }
}
