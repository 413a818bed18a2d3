/*
 * Sends HTML e-mail through MailKit over a connection opened once in the constructor and kept for
 * the life of the instance. If no host is set, or connecting or authenticating throws, the error
 * is logged and Export returns false with lastError set. Export builds a MimeMessage with subject,
 * sender, HTML body, attachments and recipients, checks the size limit, and sends. Success and
 * failure update the MAIL_SERVICE error the same way MailExporter does, and Dispose disconnects
 * and releases the client.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MeltaVex.Domain;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace MeltaVex.Mail
{
    class NewMailExporter : MailExp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NewMailExporter));
        private SmtpClient smtp;

        internal NewMailExporter()
        {
            try
            {
                Configure();

                if (!string.IsNullOrEmpty(_host))
                {
                    smtp = new SmtpClient();
                    // Accepts the server certificate only when there are no SSL policy errors; it
                    // is set on this client before Connect.
                    smtp.ServerCertificateValidationCallback = delegate (object s, X509Certificate c, X509Chain h, SslPolicyErrors e) { return e == SslPolicyErrors.None; };
                    // Milliseconds, half the 20000 used by MailExporter.
                    smtp.Timeout = 10000;
                    // smtp is assigned before this call, so a failed connect leaves a non-null
                    // client that is not connected; Export checks IsConnected for that case.
                    smtp.Connect(_host, _port, _ssl);

                    if (!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                    {
                        smtp.Authenticate(this._username, this._password);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public override bool Export(List<string> address, string msg, Dictionary<string, string> attachments = null, string subject = null)
        {
            lastError = String.Empty;

            if (address.Count == 0)
            {
                lastError = "Empty email list";
                log.Warn(lastError);
                return false;
            }

            // Catches both a missing client and a connection that failed or has dropped.
            if (smtp == null || !smtp.IsConnected)
            {
                lastError = "SMTP connection error";
                log.Warn(lastError);
                return false;
            }

            try
            {
                MimeMessage message = new MimeMessage();

                string msgsubject = !string.IsNullOrEmpty(subject) ? subject : this.subject;
                msgsubject += subjectSuffix;
                message.Subject = msgsubject;

                // The sender is FromAddress when set, else _from; SendFromSelf is not consulted
                // here.
                MailboxAddress fromAddress = !string.IsNullOrEmpty(this.FromAddress) ? new MailboxAddress(FromAddress, FromAddress) : new MailboxAddress(_from, _from);
                message.From.Add(fromAddress);

                BodyBuilder bodyBuilder = new BodyBuilder();
                bodyBuilder.HtmlBody = msg;

                if (attachments != null)
                {
                    long size = 0;

                    foreach (KeyValuePair<string, string> f in attachments)
                    {
                        FileInfo fi = new FileInfo(f.Value);
                        size += fi.Length;

                        // Each file is opened, added and closed inside the loop.
                        using (FileStream stream = File.Open(f.Value, FileMode.Open))
                        {
                            bodyBuilder.Attachments.Add(f.Key, stream);
                        }
                    }

                    // Same MB computation as MailExporter: integer KB, then float MB. Example:
                    // 5,500,000 bytes is about 5.25 MB.
                    if (size / 1024 / 1024f > _limit)
                    {
                        string s = string.Format("Exceed message length limit {0} MB ({1})", _limit, size / 1024 / 1024f);
                        this.lastError = s;
                        log.Error(s);
                        return false;
                    }
                }

                message.Body = bodyBuilder.ToMessageBody();

                foreach (string m in address)
                {
                    message.To.Add(new MailboxAddress(m, m));
                }

                smtp.Send(message);

                // The address list is non-empty here (checked above), so Aggregate has items to
                // join with commas.
                log.Info("E-mail has been successfully sent to " + address.Aggregate((i, j) => i + "," + j));
                AdError.Deactivate((int)ERROR_TYPE.MAIL_SERVICE, 0);
                return true;
            }
            catch (System.Exception ex)
            {
                log.Error(ex);
                AdError.CreatePersistentError((int)ERROR_TYPE.MAIL_SERVICE, 0, ex.Message);
                this.lastError = ex.Message;
            }

            // Reached only after a caught exception.
            return false;
        }

        public override void Dispose()
        {
            if (smtp != null)
            {
                if (smtp.IsConnected)
                {
                    // Disconnect(true) ends the session before the client is disposed; setting
                    // smtp to null afterwards makes later Export calls fail early.
                    smtp.Disconnect(true);
                }

                smtp.Dispose();
                smtp = null;
            }
        }
    }
}
