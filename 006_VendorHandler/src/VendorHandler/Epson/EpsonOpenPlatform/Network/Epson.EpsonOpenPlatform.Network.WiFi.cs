/*
 * Wireless settings: enable switch, connection mode, SSID, and a security setting with its key.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Network
{
    public class WiFi
    {
        public int WiFiEnable { get; set; }
        public int ConnectionMode { get; set; }
        public string SSID { get; set; }
        public int SecuritySetting { get; set; }
        public string SecurityKey { get; set; }
    }
}
