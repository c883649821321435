/*
 * Has the same daily log shape as PatientDailyLogModel, except that LogDate is a DateTime, so the
 * date can be compared and ordered as a date rather than as text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenreVel.Model
{
    public class PatientDailyLogOdataModel
    {
        /// <summary>
        /// [Key] marks DailylogId as the entity key for annotation-based frameworks.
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
