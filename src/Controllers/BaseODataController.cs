/*
 * Returns the first value of the given claim type from the auth model stored in HttpContext.Items,
 * throwing when none matches.
 */
using Microsoft.AspNet.OData;
using FenreVel.Common;
using FenreVel.Model;
using System.Linq;

namespace FenreVel.Controllers
{
    public class BaseOdataController : ODataController
    {
        public string GetClaimByClaimType(ClaimType claimType)
        {
            var userclaim = (AuthClaimModel)HttpContext.Items["userclaimmodel"];
            return userclaim.claims.Where(c => c.Type == claimType.ToString()).Select(v => v.Value).First();
        }
    }
}
