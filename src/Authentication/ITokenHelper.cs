using Microsoft.IdentityModel.Tokens;
using FenreVel.Model;
using System;
using System.Collections.Generic;
using FenreVel.Common;
using Microsoft.AspNetCore.Http;

namespace FenreVel.Authentication
{
    /// <summary>
    /// Issues, checks and revokes sign-in tokens. Expiry and result flags come back through out
    /// parameters.
    /// </summary>
    public interface ITokenHelper
    {
        string GenerateToken(UserClaimModel user, TokenType _tokenType, out DateTime ValidTo);
        SecurityToken ValidateToken(string token, out int LifetimeExpirtedFlag);
        AuthClaimModel ValidateAndGetTokenClaims(string token, out bool RefreshedAccessTokenRecieved);
        void InvalidateUserLogin(List<Guid> UserIds);
        /// <summary>
        /// The user of the accepted access token in the request header "cat", or null.
        /// </summary>
        Guid? GetUserId(HttpContext context);
    }
}
