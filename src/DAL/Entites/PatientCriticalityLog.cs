using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    /// <summary>
    /// One row each time a patient's criticality status is set; the database writes these rows.
    /// </summary>
    [Table("Patient_Criticality_Log")]
    public class PatientCriticalityLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Logid { get; set; }
        public Guid UserId { get; set; }
        public int CriticalityStatus { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
