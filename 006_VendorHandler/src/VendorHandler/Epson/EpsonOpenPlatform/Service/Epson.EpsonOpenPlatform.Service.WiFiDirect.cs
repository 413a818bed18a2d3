/*
 * Holds one int switch, DisableWiFiD, which is always serialized.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Service
{
    public class WiFiDirect
    {
        public int DisableWiFiD { get; set; }
    }
}
