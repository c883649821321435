/*
 * A generic envelope pairing a service result with its API status, an error message and a
 * refreshed access token.
 */
namespace FenreVel.Common
{
    public class ServiceResponse<T>
    {
        public T result { get; set; }
        public APIResponseStatus apiResponseStatus { get; set; }
        public string ErrorMessage { get; set; }
        public string RefreshedAccessToken { get; set; }
    }
}
