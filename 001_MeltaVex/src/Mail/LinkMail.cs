/*
 * Composes an HTML mail with a download link for a scan job and sends it through a MailExp.
 * GetBody builds the text and calls GetLink, which gives the job a hash the first time; Export
 * picks the recipient, sends, and keeps the mailer's error for GetLastError. Subclasses override
 * GetBody and set Subject and SendToDefault.
 */
using MeltaVex.Domain;
using MeltaVex.Utils;
using System.Collections.Generic;

namespace MeltaVex.Mail
{
    /// <summary>
    /// Link mail containing email address, subject and body with link to download result.
    /// </summary>
    public class LinkMail
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(LinkMail));

        /// <summary>
        /// Destination email address.
        /// </summary>
        public string ToAddress { get; set; }

        /// <summary>
        /// Mail subject.
        /// </summary>
        public string Subject { get; set; }

        protected string LastError = string.Empty;

        protected AdJob Job;

        protected MailExp Mailer;

        protected bool SendToDefault;

        // Init Member with params.
        public LinkMail(AdJob adJob, MailExp mailer)
        {
            Job = adJob;
            Mailer = mailer;
        }

        /// <summary>
        /// Get mail body.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetBody()
        {
            int scanTimeoutDays;
            // A missing or non-numeric scan_timeout leaves the count at 0, so the body then says 0
            // days.
            int.TryParse(AdConfig.Get("scan_timeout"), out scanTimeoutDays);
            return string.Format("<p>You can download scan from <a href = \"{0}\" >HERE</a></p>" +
                "<p>Scan will be deleted after {1} days</p>", GetLink(), scanTimeoutDays);
        }

        /// <summary>
        /// Create link to result.
        /// </summary>
        protected string GetLink()
        {
            // The hash is made and saved only once, so later links for the job reuse it; for job
            // 42 it is 42_ followed by 30 random characters.
            if (string.IsNullOrEmpty(Job.Hash))
            {
                Job.Hash = Job.Id + "_" + Text.RandomString(30);
                Job.Save();
            }
            return $"https://{AdConfig.Get("ip_server")}:{AdConfig.Get("ssl_port")}/docupro/site/downloadJob?id={Job.Hash}";
        }

        /// <summary>
        /// Send mail.
        /// </summary>
        /// <returns></returns>
        public bool Export()
        {
            string msg = GetBody();
            log.Info("Send Link Message: " + msg);
            string mailAddress = ToAddress;
            // Order of choice: ToAddress, then the job user's email, then the admin address if
            // SendToDefault is set, else an empty string, which is still passed to the mailer.
            if (string.IsNullOrEmpty(mailAddress))
                mailAddress = Job.User != null && !string.IsNullOrEmpty(Job.User.Email) ? Job.User.Email :
                    (SendToDefault && !string.IsNullOrEmpty(Mailer.getAdminMail()) ?
                    Mailer.getAdminMail() : string.Empty);
            if (!Mailer.Export(new List<string> { mailAddress}, msg, null, Subject))
            {
                LastError = Mailer.GetLastError();
                return false;
            }
            return true;
        }

        public string GetLastError()
        {
            return LastError;
        }
    }
}
