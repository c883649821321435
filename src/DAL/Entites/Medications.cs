/*
 * Entity mapped to the Medications table. Each row is one medicine of a patient: a
 * database-assigned id, name, doses text, start date, and the creating user and time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Medications")]
    public class Medications
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long MedicationId { get; set; }
        public Guid PatientId { get; set; }
        public string MedicationName { get; set; }
        public string Doses { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
    }
}
