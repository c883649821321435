/*
 * Declares a cache, keyed by token string, that stores each token's expiry time, user claims and
 * last-use time, and removes entries by token, by expiry or by user id.
 */
using FenreVel.Common;
using FenreVel.Model;
using System;

namespace FenreVel.Authentication
{
    public class TokenChachedItems
    {
        public DateTime tokenValidTo { get; set; }        
        public UserClaimModel userClaimModel { get; set; }        
        public DateTime lastUsed { get; set; }
    }

    public interface ITokencache
    {
        void PutItem(string token, TokenChachedItems tokenChachedItems);
        TokenChachedItems GetItem(string token);
        void RemoveItem(string token);        
        void RemoveExpiredItem();
        void InvalidateUserToken(Guid userId);
    }
}
