/*
 * Base for Lexmark replies; error stays null when the reply has none.
 */
using prironex.lib.Lexmark.Response.Types;

namespace prironex.lib.Lexmark.Response
{
    public class ErrorResponse
    {
        public Error error { get; set; }
    }

    
}
