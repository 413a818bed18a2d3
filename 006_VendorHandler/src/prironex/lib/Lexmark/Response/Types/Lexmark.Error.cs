/*
 * Error details: a numeric code, message text and reason.
 */
namespace prironex.lib.Lexmark.Response.Types
{
    public class Error
    {
        public int code { get; set; }
        public string message { get; set; }
        public string reason { get; set; }
    }
}
