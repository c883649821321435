/*
 * Maps one Transaction_Dtls payment record: order and payment ids, amounts, capture status, the
 * paying user and subscription code, and settlement details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Transaction_Dtls")]
    public class TransactionDtls
    {
        /// <summary>
        /// By EF Core convention an int key with no attribute is generated by the database on
        /// insert, so it stays 0 when adding.
        /// </summary>
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Computed means EF never writes this column and reads it back from the database after
        /// insert and update, so values set in code are ignored.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string TransactionId { get; set; }
        public string OrderId { get; set; }
        /// <summary>
        /// The order and captured amounts are int while SettlementAmount is double, so comparisons
        /// across them need an explicit conversion.
        /// </summary>
        public int OrderAmount { get; set; }
        public string PaymentId { get; set; }
        public int CapturedAmount { get; set; }
        public string CaptureStatus { get; set; }
        public Guid UserId { get; set; }
        public string SubsCode { get; set; }
        public bool IsSuccess { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid? ModifiedBy { get; set; }
        public string SettlementType { get; set; }
        public string SettlementId { get; set; }
        public string SettlementUtr { get; set; }
        public string PaymentMethod { get; set; }
        public string CardType { get; set; }
        public double SettlementAmount { get; set; }
        public bool IsSettled { get; set; }
        public bool SettlementOnHold { get; set; }
        public DateTime? SettledAt { get; set; }
    }
}
