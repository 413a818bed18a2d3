/*
 * Connect reply: a non-empty tempid starts the password round, and connectionId is then stored.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Response
{
    public class ConnectResponse : CanonResponse
    {
        public string connectionId { get; set; }
        public string  tempid { get; set; }
    }
}
