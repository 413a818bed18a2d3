/*
 * One server entry: initial and representative web page URLs, an access token, and a notification
 * URL with its timeout.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform
{
    public class ServerSettings
    {
        public string InitialWebPageURL { get; set; }
        public string RepresentativeWebPageURL { get; set; }
        public string AccessToken { get; set; }
        public string NotificationURL { get; set; }
        public int NotificationTimeout { get; set; }
    }
}
