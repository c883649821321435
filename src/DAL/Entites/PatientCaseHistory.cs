/*
 * Maps one Patient_Case_History row: a patient's baseline demographics, body measurements, blood
 * pressure as text, smoking and drinking flags, several JSON logs and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Patient_Case_History")]
    public class PatientCaseHistory
    {
        /// <summary>
        /// With DatabaseGeneratedOption.None, neither EF nor the database supplies the key, so
        /// callers must assign a unique Guid before inserting.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid CaseHistoryId { get; set; }
        public Guid PatientId { get; set; }
        public DateTime DOB { get; set; }
        public int Gender { get; set; }
        public string FamilyHistoryIds { get; set; }
        public string AddictionIds { get; set; }
        public float HeightInMeter { get; set; }
        public float WeightInKgs { get; set; }
        public int WaistCurInCms { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from height and weight. For 1.75 m and 70 kg,
        /// weight over height squared gives 70 / 3.0625 ≈ 22.9.
        /// </summary>
        public float BMI { get; set; }
        public string BPInMmhg { get; set; }
        public bool DoSmoke { get; set; }
        public bool DoDrink { get; set; }
        /// <summary>
        /// The json column type holds raw JSON text, and EF passes the string through unparsed, so
        /// callers serialize and deserialize it themselves.
        /// </summary>
        [Column(TypeName = "json")]
        public string SmokeLog { get; set; }
        [Column(TypeName = "json")]
        public string AlcoholLog { get; set; }
        [Column(TypeName = "json")]
        public string DepressionLog { get; set; }
        [Column(TypeName = "json")]
        public string ErectileLog { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
