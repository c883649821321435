using FenreVel.Authentication;
using FenreVel.Common;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace FenreVel.Middlewares
{
    /// <summary>
    /// Reads the access token from the "cat" header. An accepted token leaves its claims in
    /// HttpContext.Items["userclaimmodel"] and the refresh flag in
    /// Items["RefreshedAccessTokenRecieved"]; otherwise the request goes on without them and the
    /// authorization filter answers 401.
    /// </summary>
    public class AuthTokenMiddleware
    {
        private readonly RequestDelegate _next;

        public AuthTokenMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context, ITokenHelper tokenHelper)
        {
            string token = context.Request.Headers[AppConstants.HeadrKeyAccessToken];
            if (!string.IsNullOrWhiteSpace(token))
            {
                var userClaimModel = tokenHelper.ValidateAndGetTokenClaims(token, out bool refreshedAccessTokenRecieved);
                if (userClaimModel != null)
                {
                    context.Items["userclaimmodel"] = userClaimModel;
                    context.Items["RefreshedAccessTokenRecieved"] = refreshedAccessTokenRecieved;
                }
            }
            await _next(context);
        }
    }
}
