/*
 * Copies tokens that later pipeline stages leave in HttpContext.Items into response headers.
 * Invoke registers an OnStarting callback before calling the next middleware, so the callback
 * reads Items only when headers are about to be sent, after downstream code has filled them. An
 * access token goes out as "cat". A refreshed token from the claim model goes out as "crt" when
 * the RefreshedAccessTokenRecieved flag is true.
 */
using System;
using Microsoft.AspNetCore.Http;
using Serilog.Events;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using FenreVel.Model;
using System.Security.Claims;
using Microsoft.Extensions.Logging;

namespace FenreVel.Middlewares
{
    public class ResponseIntercepter
    {
        private readonly RequestDelegate _next;
        private readonly IConfiguration _Configuration;
        private readonly ILogger<ResponseIntercepter> _logger;

        public ResponseIntercepter(RequestDelegate next, ILogger<ResponseIntercepter> logger, IConfiguration Configuration)
        {
            _next = next;
            _Configuration = Configuration;
            _logger = logger;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                // Registration must come before _next, because headers can't change once the
                // response has begun, and OnStarting is the last point to set them.
                context.Response.OnStarting(state =>
                {
                    var ctx = (HttpContext)state;
                    if (ctx.Items["AccessToken"] != null)
                    {
                       var accessToken = Convert.ToString(ctx.Items["AccessToken"]);
                       if (!string.IsNullOrWhiteSpace(accessToken)) {
                           ctx.Response.Headers.Add("cat", accessToken);
                       }
                     }
                     // The null checks come first so that unboxing the flag and casting the model
                     // never run on a missing key.
                     if (ctx.Items["userclaimmodel"] != null && ctx.Items["RefreshedAccessTokenRecieved"] != null && (bool)ctx.Items["RefreshedAccessTokenRecieved"]==true) 
                     {
                         ctx.Response.Headers.Add("crt",((AuthClaimModel)ctx.Items["userclaimmodel"]).RefreshedAccessToken);
                    }
                    return Task.CompletedTask;
                }, context);
                await _next(context);
            }
            catch (Exception ex)
            {
                // Logs, then rethrows with throw; so outer handlers still see the exception with
                // its original stack trace.
                _logger.LogError(ex,ex.Message);
                throw;
            }
        }
    }

    // Extension method used to add the middleware to the HTTP request pipeline.
    public static class ResponseIntercepterExtensions
    {
        public static IApplicationBuilder UseResponseIntercepterMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ResponseIntercepter>();
        }
    }
}
