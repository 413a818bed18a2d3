/*
 * Two int switches for network scanning, both sent even when unset.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Service
{
    public class NetworkScan
    {
        public int UseNWScan { get; set; }
        public int UseESCL { get; set; }
    }
}
