/*
 * One code value, linked by CodeTypeId to its code type, with a description.
 */
namespace FenreVel.Model
{
    public class CodeValuesModel
    {
        public long CodeValueId { get; set; }
        public long CodeTypeId { get; set; }
        public string CodeValueDesc { get; set; }
    }
}
