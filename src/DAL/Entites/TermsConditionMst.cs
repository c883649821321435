using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    /// <summary>
    /// Versions of the terms and conditions; the highest id is the latest.
    /// </summary>
    [Table("Terms_Condition_Mst")]
    public class TermsConditionMst
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public string Version { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
