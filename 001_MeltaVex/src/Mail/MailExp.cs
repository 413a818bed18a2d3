/*
 * Base for mail senders. GetMailExp picks a concrete exporter from the email.sender app setting.
 * Configure loads SMTP settings from AdConfig into the protected fields. The Export overloads turn
 * a request, a single address or a user list into a call to the abstract list-based Export.
 * Subject and sender options are set through plain setters before exporting, and callers dispose
 * the instance, as AsyncMailer does with a using block.
 */
using MeltaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeltaVex.Mail
{
    public abstract class MailExp : IDisposable
    {
        protected string lastError;

        protected string _from = "";
        protected string _host = "";
        protected int _port = 587;
        protected string _username = "";
        protected string _password = "";
        public string subject = "Mail z DocuProfessional";
        public string subjectSuffix = "";
        protected float _limit = 10;
        protected bool _ssl = true;
        protected string _admin = "";

        protected bool SendFromSelf = false;

        protected string FromAddress = null;

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(MailExp));

        public abstract bool Export(List<string> address, string msg, Dictionary<string, string> attachments = null, string Subject = null);

        public abstract void Dispose();

        public static MailExp GetMailExp()
        {
            // Only the exact string 1 selects NewMailExporter; any other value selects
            // MailExporter.
            if (Config.AppConfig.GetAppSetting("email.sender").Equals("1"))
                return new NewMailExporter();
            else
                return new MailExporter();
        }

        protected void Configure()
        {
            try
            {
                _from = Domain.AdConfig.Get("smtp_from");
                _host = Domain.AdConfig.Get("smtp_host");
                string tmpPort = Domain.AdConfig.Get("smtp_port");
                // An empty smtp_port gives 0. A non-numeric one throws, and the catch below then
                // leaves the settings after it at their earlier values.
                _port = string.IsNullOrEmpty(tmpPort) ? 0 : Convert.ToInt32(tmpPort);
                _username = Domain.AdConfig.Get("smtp_username");
                _password = Domain.AdConfig.Get("smtp_password");
                string limit = Domain.AdConfig.Get("smtp_limit");
                // An empty smtp_limit keeps the current value, which is 10 by default; a non-empty
                // value that does not parse sets it to 0.
                if (!string.IsNullOrEmpty(limit))
                    float.TryParse(limit, out _limit);
                _admin = Domain.AdConfig.Get("smtp_admin");
                string encryption = Domain.AdConfig.Get("smtp_ssl_droplist");
                // Only the value tls turns SSL on; any other value, or no value, turns it off.
                _ssl = encryption == "tls" ? true : false;
                subject = Domain.AdConfig.Get("smtp_subject");
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
            }
        }

        public void AddToSubject(string v)
        {
            subjectSuffix = v;
        }

        public void SetSubject(string v)
        {
            subject = v;
        }

        public string getAdminMail()
        {
            return _admin;
        }

        public string GetLastError()
        {
            return lastError;
        }

        public bool Export(MailRequest request)
        {
            return Export(request.Recipents, request.Body, request.Attachments);
        }

        public void SetSendFromSelf(bool b)
        {
            SendFromSelf = b;
        }

        public void SetSendFrom(string from)
        {
            FromAddress = from;
        }

        public bool Export(string address, string msg, Dictionary<string, string> attachments = null)
        {
            return Export(new List<string> { address }, msg, attachments);
        }

        public bool Export(List<Domain.AdUser> users, string msg, Dictionary<string, string> attachments = null)
        {
            // DefaultIfEmpty keeps Aggregate from failing when nothing is selected. With user A
            // (email set) and user B (no email), these two lines log A and B.
            log.Info("Email set for users: " + users.Where(x => !string.IsNullOrEmpty(x.Email)).Select(y => y.Login).DefaultIfEmpty(string.Empty).Aggregate((a, b) => a + ", " + b));
            log.Warn("Email not set for users: " + users.Where(x => string.IsNullOrEmpty(x.Email)).Select(y => y.Login).DefaultIfEmpty(string.Empty).Aggregate((a, b) => a + ", " + b));
            // Users without an email are dropped, so the mail goes only to the addresses that
            // remain.
            return Export(users.Where(y => !string.IsNullOrEmpty(y.Email)).Select(x => x.Email).ToList(), msg, attachments);
        }
    }
}
