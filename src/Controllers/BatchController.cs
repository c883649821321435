/*
 * Declares an API controller routed at api/Batch that has no actions.
 */
using Microsoft.AspNetCore.Mvc;

namespace FenreVel.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class BatchController : BaseController
    {
    }
}
