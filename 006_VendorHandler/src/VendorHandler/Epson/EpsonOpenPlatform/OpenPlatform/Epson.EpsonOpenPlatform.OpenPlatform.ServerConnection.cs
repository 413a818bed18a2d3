/*
 * Server connection settings: an array of ServerSettings entries plus certificate check, quota,
 * redundancy, config tag, log limit and platform version values.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform
{
    public class ServerConnection
    {
        public ServerSettings[] ServerSettings { get; set; }
        public int VerifyCertForBrowser { get; set; }
        public int EnableQuotaManagement { get; set; }
        public int RedundantConnections { get; set; }
        public string DeviceConfigTag { get; set; }
        public int LogLimitOperation { get; set; }
        public string PlatformVersion { get; set; }
    }
}
