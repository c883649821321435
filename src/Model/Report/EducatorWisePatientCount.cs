/*
 * One row of a patient count per educator; EducatorId is nullable, so a row's id may be null.
 */
using System;

namespace FenreVel.Model.Report
{
    public class EducatorWisePatientCount
    {
        public Guid? EducatorId { get; set; }
        public string EducatorName { get; set; }
        public int PatientCount { get; set; }
    }
}
