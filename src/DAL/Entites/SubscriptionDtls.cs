/*
 * Maps one Subscription_Dtls row linking optional doctor, educator and patient ids to a
 * subscription code, period, amount, day count and state. The key is assigned by the application.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Subscription_Dtls")]
    public class SubscriptionDtls
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid SubscriptionId { get; set; }
        public string SubsCode { get; set; }
        public Guid? DoctorId { get; set; }
        public Guid? EducatorId { get; set; }
        public Guid? PatientId { get; set; }
        /// <summary>
        /// Both dates are nullable, and nothing here ties EndDate to StartDate plus SubsDays, so
        /// callers keep them consistent.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// A plain flag; this mapping sets no index or rule limiting how many rows hold it.
        /// </summary>
        public bool IsLatest { get; set; }
        public int State { get; set; }
        public double SubsAmount { get; set; }
        public int SubsDays { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
