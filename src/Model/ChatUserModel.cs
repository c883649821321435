/*
 * Sender half of a chat broadcast: name, user type code and profile picture link.
 */
namespace FenreVel.Model
{
    public class ChatUserModel
    {
        public string UserName { get; set; }
        public int UserType { get; set; }
        public string ProfilePicUrl { get; set; }
    }
}
