/*
 * Base reply holding the device ErrorCode, which MakeRequest copies into LastError.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Response
{
    public class CanonResponse : ICanonResponse
    {
        public ErrorCode Result { get; set; }
    }
}
