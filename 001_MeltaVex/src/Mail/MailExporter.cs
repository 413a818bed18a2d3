/*
 * Sends HTML e-mail through System.Net.Mail using settings from the MailExp base. The constructor
 * builds an SmtpClient only when a host is set. Without one, or if setup throws, smtp stays null
 * and every Export returns false with lastError set. Export builds one message for all addresses,
 * attaches files, enforces a size limit and sends. Success clears the shared MAIL_SERVICE error;
 * failure records or refreshes it through AdError. Dispose releases the client.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MeltaVex.Domain;

namespace MeltaVex.Mail
{
    class MailExporter : MailExp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MailExporter));
        private SmtpClient smtp;

        public MailExporter()
        {
            try
            {
                // Runs before the fields below are read, since they come from this configuration
                // step.
                Configure();

                if (!String.IsNullOrEmpty(_host))
                {
                    // No credentials are set, so the client logs in only when an explicit user
                    // name and password are configured below.
                    smtp = new SmtpClient()
                    {
                        Host = _host,
                        EnableSsl = _ssl,
                        DeliveryMethod = SmtpDeliveryMethod.Network,
                        Timeout = 20000
                    };
                    // An empty port setting (0) keeps the client's default port.
                    if (_port > 0)
                        smtp.Port = _port;

                    if (!string.IsNullOrEmpty(this._username) && !string.IsNullOrEmpty(this._password))
                    {
                        smtp.Credentials = new NetworkCredential(this._username, this._password);
                    }
                }
            }
            catch (Exception ex)
            {
                // Setup errors are only logged; Export then reports a null connection.
                log.Error(ex);
            }
        }

        /// <summary>
        /// Returns false instead of throwing and leaves the reason in lastError.
        /// </summary>
        public override bool Export(List<string> address, string msg, Dictionary<string, string> attachments = null, string subject = null)
        {
            lastError = String.Empty;

            if (address.Count == 0)
            {
                lastError = "Empty email list";
                log.Warn(lastError);
                return false;
            }

            if (smtp == null)
            {
                lastError = "SMTP connection is null";
                log.Warn(lastError);
                return false;
            }

            try
            {
                // With SendFromSelf, the first recipient is also the sender; else FromAddress, when
                // set, takes precedence over the configured sender.
                MailAddress from = SendFromSelf ? new MailAddress(address[0], address[0]) : !string.IsNullOrEmpty(FromAddress) ? new MailAddress(FromAddress, FromAddress) : new MailAddress(_from, _from);

                // An explicit subject takes precedence over the configured one; subjectSuffix is
                // always appended.
                string msgsubject = !String.IsNullOrEmpty(subject) ? subject : this.subject;
                msgsubject += subjectSuffix;

                using (MailMessage message = new MailMessage()
                {
                    Subject = msgsubject,
                    Body = msg
                }
                )
                {
                    message.From = from;

                    foreach (String ad in address)
                    {
                        // Each address also serves as its own display name; a malformed address
                        // throws into the catch below.
                        MailAddress to = new MailAddress(ad, ad);
                        message.To.Add(to);
                    }

                    if (attachments != null)
                    {
                        // File sizes are read from disk and summed for the limit check.
                        long size = 0;

                        foreach (KeyValuePair<string, string> f in attachments)
                        {
                            FileInfo fi = new FileInfo(f.Value);
                            size += fi.Length;
                            Attachment a = new Attachment(new FileStream(f.Value, FileMode.Open, FileAccess.Read), f.Key, "application/octet-stream");
                            message.Attachments.Add(a);
                        }

                        // size / 1024 is integer division to KB, then / 1024f gives MB. Example:
                        // 5,500,000 bytes is 5371 KB, about 5.25 MB, which exceeds a _limit of 5.
                        // The check runs after the attachments are added, and the message is
                        // disposed on return.
                        if (size / 1024 / 1024f > _limit)
                        {
                            string s = string.Format("Exceed message length limit {0} MB ({1})", _limit, size / 1024 / 1024f);
                            this.lastError = s;
                            log.Error(s);
                            return false;
                        }
                    }

                    // Sets a process-wide callback that accepts a certificate only when there are
                    // no SSL policy errors.
                    ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

                    message.BodyEncoding = System.Text.Encoding.UTF8;
                    message.IsBodyHtml = true;

                    smtp.Send(message);
                }

                // Link 0 is the one shared mail-service error, cleared by any successful send.
                AdError.Deactivate((int)ERROR_TYPE.MAIL_SERVICE, 0);
                return true;
            }
            catch (System.Exception ex)
            {
                log.Error(ex);
                // Creates or refreshes the single active mail-service error with this exception
                // message.
                AdError.CreatePersistentError((int)ERROR_TYPE.MAIL_SERVICE, 0, ex.Message);
                this.lastError = ex.Message;
                return false;
            }
        }

        public override void Dispose()
        {
            // Setting smtp to null makes later Export calls fail with the null-connection message
            // instead of using a disposed client.
            if (smtp != null)
            {
                smtp.Dispose();
                smtp = null;
            }
        }
    }
}
