/*
 * Base for Epson replies; error and reason stay null when the reply omits them.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Response
{
    public class ErrorResponse
    {
        public string error { get; set; }
        public string reason { get; set; } 
    }
}
