/*
 * Gives doctor profiles their own type; it adds no members to UserProfileModel.
 */
namespace FenreVel.Model
{
    public class UserProfileDoctor : UserProfileModel
    {
    }
}
