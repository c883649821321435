/*
 * Pairs a list of security claims with a refreshed access token string.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace FenreVel.Model
{
    public class AuthClaimModel
    {
        public List<Claim> claims { get; set; }
        public string RefreshedAccessToken { get; set; }
    }
}
