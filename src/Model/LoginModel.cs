/*
 * Carries a user id with password and new password strings.
 */
namespace FenreVel.Model
{
    public class LoginModel
    {
        public string userId { get; set; }
        public string password { get; set; }
        public string newPassword { get; set; }

    }
}
