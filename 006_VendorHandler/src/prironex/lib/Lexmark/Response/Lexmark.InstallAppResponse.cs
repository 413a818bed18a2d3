/*
 * Install reply carrying the installed App's description plus the inherited error.
 */
using prironex.lib.Lexmark.Response.Types;

namespace prironex.lib.Lexmark.Response
{
    public class InstallAppResponse : ErrorResponse
    {
        public App app { get; set; }
    }
}
