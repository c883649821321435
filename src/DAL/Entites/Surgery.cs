/*
 * Entity mapped to the Surgery table. Each row is one surgery of a patient: a database-assigned
 * id, name, OtherType text, date, and the creating user and time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Surgery")]
    public class Surgery
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long SurgeryId { get; set; }
        public Guid PatientId { get; set; }
        public string SurgeryName { get; set; }
        public string OtherType { get; set; }
        public DateTime SurgeryDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
    }
}
