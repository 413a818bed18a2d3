/*
 * Groups the product key, server connection and server error mode settings.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform
{
    public class OpenPlatformSettings
    {
        public ProductKey ProductKey { get; set; }
        public ServerConnection ServerConnection { get; set; }
        public ServerErrorMode ServerErrorMode { get; set; }
    }
}
