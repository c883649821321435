/*
 * Holds one patient lab-test result in two shapes that share every field, and both are keyed on
 * LabReportId through the data-annotations Key attribute. They differ only in TestDate: the first
 * class keeps it as a string, so any text passes through unchecked, while the second holds a
 * DateTime.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace FenreVel.Model
{
    public class PatientLabReportModel
    {
        #region Constructor
        #endregion

        #region  Properties 

        [Key]
        public Guid LabReportId { get; set; }
        public Guid PatientId { get; set; }
        public string TestName { get; set; }
        /// <summary>
        /// Kept as text; nothing in this class parses it or checks its format.
        /// </summary>
        public string TestDate { get; set; }
        public string Value { get; set; }
        public string Comments { get; set; }
        public Int32 LabTestStatusIndicator { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid? ModifiedBy { get; set; }
        #endregion

        #region Methods         

        #endregion Methods         
    }

    public class PatientLabReportOdataModel
    {
        #region Constructor
        #endregion

        #region  Properties 

        [Key]
        public Guid LabReportId { get; set; }
        public Guid PatientId { get; set; }
        public string TestName { get; set; }
        /// <summary>
        /// A DateTime here, unlike the string in PatientLabReportModel, so the value is always a
        /// real date.
        /// </summary>
        public DateTime TestDate { get; set; }
        public string Value { get; set; }
        public string Comments { get; set; }
        public Int32 LabTestStatusIndicator { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid? ModifiedBy { get; set; }
        #endregion

        #region Methods         

        #endregion Methods         
    }
    
}
