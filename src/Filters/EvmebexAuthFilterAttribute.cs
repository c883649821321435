/*
 * Checks requests that reach actions marked with the Authorize attribute against a claim model
 * stored in HttpContext.Items under "userclaimmodel". When that model is absent, or its Role claim
 * is not in the allowed list, the filter answers 401 with an ApiResponse body. The attribute
 * carries the comma-separated role list, and TypeFilterAttribute creates the filter and passes
 * that list to its constructor.
 */
using FenreVel.Model;
using FenreVel.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace FenreVel.Filters
{
    public class EvmebexAuthFilterAttribute : IAuthorizationFilter
    {
        private readonly string[] _roles;

        public EvmebexAuthFilterAttribute(string roles)
        {
            // Splitting "" gives one empty entry, which OnAuthorization treats as "any signed-in user".
            _roles = roles.Split(',');
        }

        
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            if (context.HttpContext.Items["userclaimmodel"] != null)
            {
                AuthClaimModel userclaimmodel=(AuthClaimModel)context.HttpContext.Items["userclaimmodel"];
                // The claim list must hold at least one claim of type "Role"; when several exist,
                // First takes the earliest.
                var userRole= userclaimmodel.claims.Where(c=>c.Type=="Role").Select(v=>v.Value).First();
                
                // Matching is exact and case-sensitive with no trimming: for roles "Admin, User",
                // a user whose role is "User" fails because the entry is " User".
                if (!(_roles.Length==1 && String.IsNullOrEmpty(_roles[0])) && !_roles.Contains(userRole))
                {
                    context.Result = new JsonResult(new ApiResponse<string>("Unauthorized Acess"))
                    {
                        StatusCode = 401
                    };
                    return;
                }
            }
            else
            {
                 context.Result = new JsonResult(new ApiResponse<string>("UnAuthenticated"))
                    {
                        StatusCode = 401
                    };
                    return;
            }
            
        }
    }

    /// <summary>
    /// Wraps the filter so that dependency injection builds it, and the roles string becomes its
    /// constructor argument.
    /// </summary>
    public class AuthorizeAttribute : TypeFilterAttribute
    {
        public AuthorizeAttribute(string roles = "") : base(typeof(EvmebexAuthFilterAttribute))
        {
             Arguments = new object[] { roles };
        }
    }
}
