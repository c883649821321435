/*
 * Carries an uploaded form file along with the log id string.
 */
using Microsoft.AspNetCore.Http;

namespace FenreVel.Model
{
    public class LogFileModel
    {
        public string LogId { get; set; }
        public IFormFile FormFile { get; set; }
    }
}
