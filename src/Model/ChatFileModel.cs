/*
 * Carries an uploaded form file together with user id and group name strings.
 */
using Microsoft.AspNetCore.Http;

namespace FenreVel.Model
{
    public class ChatFileModel
    {
        public string userId { get; set; }
        public string groupName { get; set; }
        public IFormFile FormFile { get; set; }
    }
}
