/*
 * Keeps each issued token string with its cached expiry, user claims and last use in a concurrent
 * dictionary, which TokenHelper checks on every validation.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Concurrent;

namespace FenreVel.Authentication
{
    /// <summary>
    /// In-memory token cache, safe for concurrent requests. An item may be refreshed until
    /// Jwt:RefreshWindowSeconds after its token's expiry; after that RemoveExpiredItem drops it.
    /// </summary>
    public class Tokencache : ITokencache
    {
        private readonly ConcurrentDictionary<string, TokenChachedItems> _items = new ConcurrentDictionary<string, TokenChachedItems>();
        private readonly double _refreshWindowSeconds;

        public Tokencache(IConfiguration configuration)
        {
            _refreshWindowSeconds = configuration.GetValue<double>("Jwt:RefreshWindowSeconds");
        }

        public void PutItem(string token, TokenChachedItems tokenChachedItems)
        {
            // Indexer assignment replaces any entry already held for the same token.
            _items[token] = tokenChachedItems;
        }

        public TokenChachedItems GetItem(string token)
        {
            return _items.TryGetValue(token, out var item) ? item : null;
        }

        public void RemoveItem(string token)
        {
            _items.TryRemove(token, out _);
        }

        public void RemoveExpiredItem()
        {
            // Example: with a 3600-second window, an entry whose token expired more than an hour
            // ago is dropped.
            var refreshableAfter = DateTime.UtcNow.AddSeconds(-_refreshWindowSeconds);
            foreach (var item in _items)
            {
                if (item.Value.tokenValidTo < refreshableAfter)
                {
                    // ConcurrentDictionary allows removal while it is being enumerated.
                    _items.TryRemove(item.Key, out _);
                }
            }
        }

        public void InvalidateUserToken(Guid userId)
        {
            foreach (var item in _items)
            {
                // Entries without claims, or with a UserId that is not a Guid, never match.
                if (Guid.TryParse(item.Value.userClaimModel?.UserId, out Guid cachedUserId) && cachedUserId == userId)
                {
                    _items.TryRemove(item.Key, out _);
                }
            }
        }
    }
}
