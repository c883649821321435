/*
 * Flat chat message record that combines sender name, type and picture with message type, text,
 * image link, preformatted time and date strings, and a CreatedOn value.
 */
using System;

namespace FenreVel.Model
{
    public class ChatMessageModel
    {
        public string UserName { get; set; }
        public int UserType { get; set; }
        public string ProfilePicUrl { get; set; }
        public string TimeStamp { get; set; }
        public string MessageDate { get; set; }
        public int MessageType { get; set; }
        public string Message { get; set; }
        public string ImageUrl { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
