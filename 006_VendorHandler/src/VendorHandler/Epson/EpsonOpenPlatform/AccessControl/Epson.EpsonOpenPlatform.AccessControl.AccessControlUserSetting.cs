/*
 * One access-control user entry, with a name, a password and its own function flags.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.AccessControl
{
    public class AccessControlUserSetting
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string[] FuncControlFlag { get; set; }
    }
}
