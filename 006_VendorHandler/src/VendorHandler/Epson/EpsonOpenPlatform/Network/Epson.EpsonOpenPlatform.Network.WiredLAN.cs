/*
 * Wired LAN section, holding only a link speed value.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Network
{
    public class WiredLAN
    {
        public int LinkSpeed { get; set; }
    }
}
