/*
 * One diet plan text for a patient, with an active flag and audit fields whose dates are kept as
 * strings.
 */
using System;

namespace FenreVel.Model
{
    public class PatientDietPlanModel
    {
        public Guid DietPlanId { get; set; }
        public Guid PatientId { get; set; }
        public string DietPlan { get; set; }
        public bool IsActive { get; set; }
        public string CreatedOn { get; set; }
        public string ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
