/*
 * Maps a patient's diet plan in Patient_Diet_Plan, storing the plan as a JSON string that EF
 * passes through unparsed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Patient_Diet_Plan")]
    public class PatientDietPlan
    {
        /// <summary>
        /// The key is not generated, so it must be set before insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid DietPlanId { get; set; }
        public Guid PatientId { get; set; }
        [Column(TypeName = "json")]
        public string DietPlan { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
