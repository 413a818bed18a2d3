/*
 * GetDeviceData reply carrying the device_capabilities block alongside the error fields.
 */
using VendorHandler.Epson.EpsonOpenPlatform.DeviceData;

namespace VendorHandler.Epson.EpsonOpenPlatform.Response
{
    public class GetDeviceDataResponse: ErrorResponse
    {
        public DeviceCapabilities device_capabilities { get; set; }
    }
}
