/*
 * Maps one Patient_Daily_Log_Dtls entry: a patient's log for a date, with the time kept as text,
 * numeric type and criticality codes, and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Patient_Daily_Log_Dtls")]
    public class PatientDailyLog
    {
        /// <summary>
        /// With no DatabaseGenerated attribute, EF Core treats a Guid key as generated on add and
        /// fills an unset value client-side.
        /// </summary>
        [Key]
        public Guid DailylogId { get; set; }
        public Guid PatientId { get; set; }
        public DateTime LogDate { get; set; }
        public string LogTime { get; set; }
        public int LogType { get; set; }
        public string Details { get; set; }
        public string Comments { get; set; }
        public string photo_uploaded { get; set; }
        public int CriticalityStatus { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
