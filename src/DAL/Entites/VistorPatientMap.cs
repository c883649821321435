/*
 * Maps one link between a visitor and a patient in Vistor_Patient_Map, with an IsActive flag and
 * audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Vistor_Patient_Map")]
    public class VistorPatientMap
    {
        public VistorPatientMap()
        {}
        /// <summary>
        /// Identity means the database assigns id on insert and EF writes it back to the entity
        /// after SaveChanges, so leave it at 0 when adding.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long id { get; set; }
        public Guid VisitorId { get; set; }
        public Guid PatientId { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
