/*
 * Pairs a numeric code type id with its description text.
 */
namespace FenreVel.Model
{
    public class CodeTypesModel
    {
        public long CodeTypeId { get; set; }
        public string CodeTypeDesc { get; set; }
    }
}
