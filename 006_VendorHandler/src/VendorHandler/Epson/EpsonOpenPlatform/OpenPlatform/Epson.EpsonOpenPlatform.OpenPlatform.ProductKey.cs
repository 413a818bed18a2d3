/*
 * Wraps the product key string used in OpenPlatformSettings.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform
{
    public class ProductKey
    {
        public string Key { get; set; }
    }
}
