/*
 * Extends the shared profile for educators with the linked doctor's name and id, a criticality
 * code, the professional detail texts and the registration reason.
 */
using System;

namespace FenreVel.Model
{
    public class UserProfileEducator : UserProfileModel
    {
        public String DoctorName { get; set; }
        public String DoctorUserId { get; set; }
        public int CriticalityStatus { get; set; }
        public string QualifDetails { get; set; }
        public string CertDetails { get; set; }
        public string WorkExpDetails { get; set; }
        public string RegisterReason { get; set; }
    }
}
