/*
 * Configure reply: access token, config tag, no_reboot as a string, plus the inherited error
 * fields.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Response
{
    public class ConfigureResponse: ErrorResponse
    {
        public string access_token { get; set; }
        public string config_tag { get; set; }
        public string no_reboot { get; set; }
    }
}
