/*
 * Entity mapped to the User_Feedback table. It holds a user's star count and comments under a
 * database-assigned int id; creation fields are required, while the modified time and user are
 * nullable and may stay unset.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("User_Feedback")]
    public class UserFeedback
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int FeedbackId { get; set; }
        public Guid UserId { get; set; }
        public int StarCount { get; set; }
        public string UserComments { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
