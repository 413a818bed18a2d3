/*
 * Build details of an app: date, info, type and version, all as strings.
 */
namespace prironex.lib.Lexmark.Response.Types
{
    public class AppBuild
    {
        public string date { get; set; }
        public string info { get; set; }
        public string type { get; set; }
        public string version { get; set; }
    }
}
