using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    /// <summary>
    /// One lookup value under a code type; the ids are the enum values in AppEnums.
    /// </summary>
    [Table("Code_Value")]
    public class CodeValue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64 CodeValueId { get; set; }
        public Int64 CodeTypeId { get; set; }
        public String CodeValueDesc { get; set; }
    }
}
