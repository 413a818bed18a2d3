/*
 * List reply holding the device's apps, plus the inherited error.
 */
using System.Collections.Generic;
using prironex.lib.Lexmark.Response.Types;

namespace prironex.lib.Lexmark.Response
{
    public class ListAppsResponse : ErrorResponse
    {
        public List<App> apps { get; set; }
    }
}
