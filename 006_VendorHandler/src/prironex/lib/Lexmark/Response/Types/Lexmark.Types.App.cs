/*
 * App description: id, name, description, framework, icon and state, plus a nested AppBuild with
 * its build details.
 */
namespace prironex.lib.Lexmark.Response.Types
{
    public class App
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string framework { get; set; }
        public string icon { get; set; }
        public string state { get; set; }
        public AppBuild build { get; set; }
    }
}
