/*
 * Carries one global setting: a numeric id, entity key and value.
 */
namespace FenreVel.Model
{
    public class AppGlobalSettingsModels
    {
        public long AppGlobalSettingsId { get; set; }
        public string EntityId { get; set; }
        public string EntityValue { get; set; }
    }
}
