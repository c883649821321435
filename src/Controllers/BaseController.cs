/*
 * Lets derived controllers read the first claim value whose type matches a ClaimType name. It
 * throws if HttpContext.Items has no AuthClaimModel under "userclaimmodel" or if no claim matches.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using FenreVel.Common;
using System.Web;
using FenreVel.Model;

namespace FenreVel.Controllers
{
    public class BaseController : ControllerBase
    {
        public string GetClaimByClaimType(ClaimType claimType)
        {
            var userClaimModel = (AuthClaimModel)HttpContext.Items["userclaimmodel"];
            return userClaimModel.claims.Where(c => c.Type == claimType.ToString()).Select(v => v.Value).First();
        }
    }
}
