/*
 * Message half of a chat broadcast; EvmebexChatHub maps stored messages into it and sets ImageUrl
 * to a presigned link or an empty string.
 */
namespace FenreVel.Model
{
    public class ChatResponseModel
    {
        public string TimeStamp { get; set; }
        public string MessageDate { get; set; }
        public int MessageType { get; set; }
        public string Message { get; set; }
        public string ImageUrl { get; set; }

    }
}
