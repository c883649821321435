/*
 * Maps one lab test result in Patient_Lab_Report, tied to a patient by PatientId, with an
 * EF-generated Guid key and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Patient_Lab_Report")]
    public class PatientLabReport
    {
        [Key]
        public Guid LabReportId { get; set; }
        public Guid PatientId { get; set; }
        public string TestName { get; set; }
        public DateTime TestDate { get; set; }
        /// <summary>
        /// The result is text, so it is stored exactly as entered, and any numeric comparison needs
        /// the caller to parse it first.
        /// </summary>
        public string Value { get; set; }
        public string Comments { get; set; }
        public int LabTestStatusIndicator { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
