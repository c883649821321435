/*
 * Entity mapped to the Medical_History table. Each row is one disease entry for a patient: a
 * database-assigned MedHistoryId, the DiseaseType number, OtherType text, a FromDate to ToDate
 * span, and who created it and when.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Medical_History")]
    public class MedicalHistory
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long MedHistoryId { get; set; }
        public Guid PatientId { get; set; }
        public int DiseaseType { get; set; }
        public string OtherType { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
    }
}
