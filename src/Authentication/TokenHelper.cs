/*
 * Signs JWTs carrying the user's id, type, email, role and token type, and validates them with
 * Jwt:Issuer as both issuer and audience and no clock skew. ValidateAndGetTokenClaims first needs
 * the token in the cache. If only its lifetime failed and the cached expiry plus
 * Jwt:RefreshWindowSeconds has not passed, it issues, caches and returns a new access token with
 * its claims. GenerateToken itself caches nothing; only that refresh path calls PutItem, and
 * GetUserId goes through the same path.
 */
using FenreVel.Common;
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;

namespace FenreVel.Authentication
{
    /// <summary>
    /// Signs and checks JWT access tokens with the Jwt:* settings. A token is accepted only while
    /// it is in the token cache, so dropping it from the cache ends the login at once.
    /// </summary>
    public class TokenHelper : ITokenHelper
    {
        private readonly IConfiguration _configuration;
        private readonly ITokencache _tokencache;

        public TokenHelper(IConfiguration configuration, ITokencache tokencache)
        {
            _configuration = configuration;
            _tokencache = tokencache;
        }

        /// <summary>
        /// Rebuilt from the UTF-8 bytes of Jwt:Key on each use; changing that setting makes every
        /// issued token fail validation.
        /// </summary>
        private SymmetricSecurityKey SigningKey
        {
            get { return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration.GetValue<string>("Jwt:Key"))); }
        }

        public string GenerateToken(UserClaimModel user, TokenType _tokenType, out DateTime ValidTo)
        {
            // Purging rides on token issue, refreshes included, so the cache only sheds expired
            // entries when a token is generated.
            _tokencache.RemoveExpiredItem();
            // Claim types are the enum member names; a null email or role becomes an empty string
            // because Claim rejects a null value.
            var claims = new List<Claim>
            {
                new Claim(ClaimType.UserId.ToString(), user.UserId),
                new Claim(ClaimType.UserType.ToString(), user.UserType.ToString()),
                new Claim(ClaimType.Email.ToString(), user.Email ?? string.Empty),
                new Claim(ClaimType.Role.ToString(), user.RoleName ?? string.Empty),
                new Claim(ClaimType.TokenType.ToString(), _tokenType.ToString())
            };
            string issuer = _configuration.GetValue<string>("Jwt:Issuer");
            DateTime now = DateTime.UtcNow;
            // For example, a Jwt:AccessTokenLifetimeSeconds of 900 makes the token valid for 15
            // minutes from now.
            ValidTo = now.AddSeconds(_configuration.GetValue<double>("Jwt:AccessTokenLifetimeSeconds"));
            var token = new JwtSecurityToken(issuer, issuer, claims, now, ValidTo, new SigningCredentials(SigningKey, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// Flag 1 means expired but otherwise valid; any other failure returns null with the flag
        /// left at 0.
        /// </summary>
        public SecurityToken ValidateToken(string token, out int LifetimeExpirtedFlag)
        {
            LifetimeExpirtedFlag = 0;
            string issuer = _configuration.GetValue<string>("Jwt:Issuer");
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = issuer,
                ValidAudience = issuer,
                IssuerSigningKey = SigningKey,
                ClockSkew = TimeSpan.Zero
            };
            try
            {
                // Turning MapInboundClaims off keeps claim types exactly as written, so callers
                // can match them by the ClaimType names.
                new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token, parameters, out SecurityToken validatedToken);
                return validatedToken;
            }
            catch (SecurityTokenExpiredException)
            {
                // The signature is checked before the lifetime, so only a genuine token gets here.
                LifetimeExpirtedFlag = 1;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public AuthClaimModel ValidateAndGetTokenClaims(string token, out bool RefreshedAccessTokenRecieved)
        {
            RefreshedAccessTokenRecieved = false;
            TokenChachedItems cachedItem = _tokencache.GetItem(token);
            // A well-signed, unexpired token that is not cached is refused here, before any
            // validation runs.
            if (cachedItem == null)
            {
                return null;
            }
            var validatedToken = ValidateToken(token, out int lifetimeExpired) as JwtSecurityToken;
            if (validatedToken != null)
            {
                cachedItem.lastUsed = DateTime.UtcNow;
                return new AuthClaimModel { claims = validatedToken.Claims.ToList() };
            }
            // The window runs from the cached expiry: with tokenValidTo at 10:00 and a window of
            // 3600, refresh is possible until 11:00.
            if (lifetimeExpired == 1 && cachedItem.tokenValidTo.AddSeconds(_configuration.GetValue<double>("Jwt:RefreshWindowSeconds")) >= DateTime.UtcNow)
            {
                string refreshedToken = GenerateToken(cachedItem.userClaimModel, TokenType.AccessToken, out DateTime validTo);
                _tokencache.PutItem(refreshedToken, new TokenChachedItems { tokenValidTo = validTo, userClaimModel = cachedItem.userClaimModel, lastUsed = DateTime.UtcNow });
                RefreshedAccessTokenRecieved = true;
                return new AuthClaimModel
                {
                    claims = new JwtSecurityTokenHandler().ReadJwtToken(refreshedToken).Claims.ToList(),
                    RefreshedAccessToken = refreshedToken
                };
            }
            return null;
        }

        public void InvalidateUserLogin(List<Guid> UserIds)
        {
            foreach (Guid userId in UserIds)
            {
                _tokencache.InvalidateUserToken(userId);
            }
        }

        public Guid? GetUserId(HttpContext context)
        {
            string token = context.Request.Headers[AppConstants.HeadrKeyAccessToken];
            AuthClaimModel userClaimModel = string.IsNullOrWhiteSpace(token) ? null : ValidateAndGetTokenClaims(token, out _);
            string userId = userClaimModel?.claims.Where(c => c.Type == ClaimType.UserId.ToString()).Select(c => c.Value).FirstOrDefault();
            // Null when the header is blank, the token is refused or UserId is not a Guid; a token
            // refreshed on the way is cached but dropped here.
            return Guid.TryParse(userId, out Guid id) ? id : (Guid?)null;
        }
    }
}
