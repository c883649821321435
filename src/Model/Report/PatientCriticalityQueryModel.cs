/*
 * Query input naming one patient and a date range whose bounds arrive as unparsed strings.
 */
using System;

namespace FenreVel.Model.Report
{
    public class PatientCriticalityQueryModel
    {
        public Guid PatientId { get; set; }
        public String FromDate { get; set; }
        public String ToDate { get; set; }
    }
}
