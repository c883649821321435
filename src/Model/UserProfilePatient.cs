/*
 * Extends the shared profile for patients with the linked doctor and educator names and ids, an
 * array of visitor strings and the registration reason.
 */
using System;

namespace FenreVel.Model
{
    public class UserProfilePatient : UserProfileModel
    {
        public String DoctorName { get; set; }
        public String DoctorUserId { get; set; }
        public String EducatorName { get; set; }
        public String EducatorUserId { get; set; }

        public String[] Visitors { get; set; }

        public string RegisterReason { get; set; }
    }
}
