/*
 * Groups the Basic, WiredLAN, WiFi and EmailServer sections of the network configuration.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Network
{
    public class NetworkSettings
    {
        public Basic Basic { get; set; }
        public WiredLAN WiredLAN { get; set; }
        public WiFi WiFi { get; set; }
        public EmailServer EmailServer { get; set; }
    }
}
