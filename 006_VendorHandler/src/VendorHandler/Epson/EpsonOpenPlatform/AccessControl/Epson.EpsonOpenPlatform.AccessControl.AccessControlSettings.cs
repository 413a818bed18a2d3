/*
 * Access-control section of the configuration: a basic mode value, function flags and per-user
 * entries.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.AccessControl
{
    public class AccessControlSettings
    {
        public int AccessControlBasic { get; set; }
        public string[] FuncControlFlag { get; set; }
        public AccessControlUserSetting[] AccessControlUserSetting { get; set; }
    }
}
