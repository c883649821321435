using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    /// <summary>
    /// Master list of code types; the ids are the numbers of FenreVel.Common.CodeType.
    /// </summary>
    [Table("Code_Type")]
    public class CodeType
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64 CodeTypeId { get; set; }
        public String CodeTypeDesc { get; set; }
    }
}
