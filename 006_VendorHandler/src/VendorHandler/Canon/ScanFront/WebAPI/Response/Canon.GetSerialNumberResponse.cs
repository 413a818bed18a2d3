/*
 * Serial number reply; GetSerialNumber returns serialnumber only when Result is Success.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Response
{
    public class GetSerialNumberResponse : CanonResponse
    {
        public string serialnumber { get; set; }
    }
}
