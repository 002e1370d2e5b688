namespace Rendator
{
    /// <summary>
    /// A failed call: the HTTP status, or 599 for a network error and 500 for a timeout or any
    /// other exception, and the text to show.
    /// </summary>
    public class Error
    {
        public string Message { get; set; }

        public int Code { get; set; }
    }
}
