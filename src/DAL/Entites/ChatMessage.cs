/*
 * Maps one row of the Chat_History table: a chat text or image, with the sender's id, name, type
 * code, profile picture and group name, plus its creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    [Table("Chat_History")]
    public class ChatMessage
    {
        /// <summary>
        /// The database assigns ChatId on insert, so leave it unset on new messages.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int64 ChatId { get; set; }

        public Int32 MessageType { get; set; }
        public String Message { get; set; }
        public String ImageUrl { get; set; }

        public Guid UserId { get; set; }
        public String UserName { get; set; }
        public Int32 UserType { get; set; }

        public String GroupName { get; set; }
        public String ProfilePicUrl { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
