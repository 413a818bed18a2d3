/*
 * Groups the Protocol, MSNetwork, NetworkScan and WiFiDirect settings of the Services section.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Service
{
    public class Services
    {
        public Protocol Protocol { get; set; }
        public MSNetwork MSNetwork { get; set; }
        public NetworkScan NetworkScan { get; set; }
        public WiFiDirect WiFiDirect { get; set; }
    }
}
