using Microsoft.AspNetCore.Builder;

namespace FenreVel.Middlewares
{
    /// <summary>
    /// extension to the middleware for validating token
    /// </summary>
    public static class AuthTokenMiddlewareExtensions
    {
        /// <summary>
        /// Middleware runs in registration order; call this before whatever the token check should
        /// guard.
        /// </summary>
        public static IApplicationBuilder UseAuthTokenMiddleware(
            this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<AuthTokenMiddleware>();
        }
    }
}
