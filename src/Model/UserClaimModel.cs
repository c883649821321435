/*
 * Holds identity values for a user: a string id, an integer type, an email and a role name.
 */
using System;

namespace FenreVel.Model
{
    public class UserClaimModel
    {
        public String UserId { get; set; }
        public int UserType { get; set; }
        public String Email { get; set; }
        public String RoleName { get; set; }
    }
}
