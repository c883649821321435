namespace FenreVel.Utilities
{
    /// <summary>
    /// Body of a refused request; it carries only the message it is given.
    /// </summary>
    public class ApiResponse<T>
    {
        public ApiResponse(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
