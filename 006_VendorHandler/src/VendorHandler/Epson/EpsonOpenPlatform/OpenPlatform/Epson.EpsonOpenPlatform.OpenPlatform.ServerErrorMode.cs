/*
 * Holds the cached card login switch and the cached card lifetime value.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform
{
    public class ServerErrorMode
    {
        public int CachedCardLogin { get; set; }
        public int CachedCardLifetime { get; set; }
    }
}
