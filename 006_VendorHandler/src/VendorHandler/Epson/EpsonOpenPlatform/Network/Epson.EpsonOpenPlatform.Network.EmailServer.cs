/*
 * Mail server settings: SMTP authentication, sender address, SMTP and POP3 servers with their
 * ports.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.Network
{
    public class EmailServer
    {
        public int AuthMethod { get; set; }
        public string AuthAccount { get; set; }
        public string AuthPassowrd { get; set; }
        public string SenderAddr { get; set; }
        public string SMTPServerAddr { get; set; }
        /// <summary>
        /// This port is a string and is omitted when null, while POP3ServerPort is an int and is
        /// always sent.
        /// </summary>
        public string SMTPServerPort { get; set; }
        public int SMTPSecureConnect { get; set; }
        public int EnableCertValidate { get; set; }
        public string POP3ServerAddr { get; set; }
        public int POP3ServerPort { get; set; }
    }
}
