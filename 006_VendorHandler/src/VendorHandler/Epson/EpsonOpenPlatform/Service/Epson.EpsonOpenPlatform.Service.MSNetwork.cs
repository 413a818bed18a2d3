/*
 * Network sharing settings: share switch, authentication switch, user name, password and
 * workgroup.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Service
{
    public class MSNetwork
    {
        public int UseMSNWShare { get; set; }
        public int EnableAuth { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string WorkGroup { get; set; }
    }
}
