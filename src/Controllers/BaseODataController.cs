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
            string claimValue = string.Empty;
            var userclaim = (AuthClaimModel)HttpContext.Items["userclaimmodel"];
            var authclaims = userclaim.claims;
            claimValue = authclaims.Where(c => c.Type == claimType.ToString()).Select(v => v.Value).First().ToString();

            return claimValue;
        }
    }
}
