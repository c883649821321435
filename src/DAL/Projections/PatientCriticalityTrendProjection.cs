/*
 * Carries one criticality code with its text and timestamp; the three private properties are
 * reachable only inside the class.
 */
using System;

namespace FenreVel.DAL.Projections
{
    public class PatientCriticalityTrendProjection
    {
        public int CriticalityStatus { get; set; }
        public string CriticalityStatusStr { get; set; }
        public DateTime CreatedAt { get; set; }

        private Guid PatientId { get; set; }
        private string FromDate { get; set; }
        private string ToDate { get; set; }
    }

}
