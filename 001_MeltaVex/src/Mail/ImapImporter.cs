using Domain = MeltaVex.Domain;

using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MimeKit;
using MeltaVex.Utils;

namespace MeltaVex.Mail
{
    /// <summary>
    /// Imaps client to receive mails containing documents to scan.
    /// Creates list of DocuMail objects with contained ScanDocuments to scan.
    /// </summary>
    public class ImapImporter
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ImapImporter));

        /// <summary>
        /// Imaps server URL
        /// </summary>
        private string Url;

        /// <summary>
        /// Imaps server Port
        /// </summary>
        private int Port;

        /// <summary>
        /// Imaps should use SSL
        /// </summary>
        private bool UseSsl;

        /// <summary>
        /// Imaps Authentication
        /// </summary>
        private string AuthName, AuthPass;

        /// <summary>
        /// Imaps read folder
        /// </summary>
        private bool IsSpecialFolder;
        private string FolderPath;
        private SpecialFolder SpecialFolder;

        /// <summary>
        /// Imaps leave message on server
        /// </summary>
        public bool LeaveMessagesOnServer = true;

        /// <summary>
        /// Allowed attachments file extensions
        /// </summary>
        public string[] AllowedAttachments;

        /// <summary>
        /// Imaps read start date
        /// </summary>
        public DateTime StartDate;

        /// <summary>
        /// Imaps read end date (message with latest date)
        /// </summary>
        public DateTime EndDate { get; private set; }

        /// <summary>
        /// Ignore mails without any attachments
        /// </summary>
        public bool IgnoreNoAttachments = true;

        /// <summary>
        /// Specifies how the user intends to access messages in the message folder.
        /// </summary>
        public FolderAccess ReadMode = FolderAccess.ReadWrite;

        public ImapImporter(string Url, int Port, bool UseSsl)
        {
            this.Url = Url;
            this.Port = Port;
            this.UseSsl = UseSsl;
            AllowedAttachments = FileTypes.GetMimeType(FileTypes.Extension.PDF);
        }

        public ImapImporter(string Url, int Port, bool UseSsl, string AuthName, string AuthPass) : this(Url, Port, UseSsl)
        {
            this.AuthName = AuthName;
            this.AuthPass = AuthPass;
        }

        /// <summary>
        /// Set Imap client to read from specified folder
        /// </summary>
        /// <param name="path"></param>
        public void SetFolder(string path)
        {
            IsSpecialFolder = false;
            FolderPath = path;
        }

        /// <summary>
        /// Set Imap client to read from system folder (Inbox, Junk, Drafts...)
        /// </summary>
        /// <param name="specialFolder"></param>
        public void SetFolder(SpecialFolder specialFolder)
        {
            IsSpecialFolder = true;
            SpecialFolder = specialFolder;
        }

        /// <summary>
        /// Set to read from default (Incoming) folder
        /// </summary>
        public void SetDefaultFolder()
        {
            SetFolder(string.Empty);
        }

        /// <summary>
        /// Get Folder instance based on read options
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private IMailFolder GetFolder(ImapClient client)
        {
            if (IsSpecialFolder)
                return client.GetFolder(SpecialFolder);
            else if (string.IsNullOrEmpty(FolderPath))
                return client.Inbox;
            else
                return client.GetFolder(FolderPath);
        }

        /// <summary>
        /// Get folder name based on read options
        /// </summary>
        /// <returns></returns>
        private string GetFolderName()
        {
            if (IsSpecialFolder)
                return SpecialFolder.ToString();
            else if (string.IsNullOrEmpty(FolderPath))
                return "INBOX";
            else
                return FolderPath;
        }

        /// <summary>
        /// Imaps client to retrieve all message from configured parameters
        /// </summary>
        /// <returns></returns>
        public List<DocuMail> GetMessages()
        {
            DateTime LastDate = StartDate;

            var retList = new List<DocuMail>();
            log.Debug($"Creating client and connecting to {Url}:{Port} using credentials {AuthName}");
            using (var client = new ImapClient())
            {
                // The server certificate is accepted only when validation reports no policy
                // errors.
                client.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;
                client.Connect(Url, Port, UseSsl);
                // Both name and password must be non-empty for authentication. Otherwise the
                // folder is opened unauthenticated.
                if (!string.IsNullOrEmpty(AuthName) && !string.IsNullOrEmpty(AuthPass))
                    client.Authenticate(AuthName, AuthPass);

                var folder = GetFolder(client);
                // A missing folder returns an empty list and leaves StartDate and EndDate
                // unchanged.
                if (folder == null)
                {
                    log.Warn($"Folder {GetFolderName()} does not exist");
                    return retList;
                }

                log.Debug($"Accessing folder {folder.FullName} in {ReadMode.ToString()} mode");
                folder.Open(ReadMode);

                // The server search only narrows the set by delivery date. Each message is then
                // checked again below against StartDate, using its own Date header.
                var todaysMessages = folder.Search(SearchQuery.DeliveredAfter(LastDate));
                var collected = todaysMessages.Count;
                log.Debug($"Found {collected} today messages, filtering messages after {LastDate}");
                // This tracks the newest parsed Date header seen so far. It starts at StartDate,
                // so it never moves backwards.
                DateTime lastDate = StartDate;
                foreach (var message in folder.Fetch(todaysMessages, MessageSummaryItems.Headers | MessageSummaryItems.UniqueId))
                {
                    bool startDateMatch = false;
                    if (message.Headers.Contains(HeaderId.Date))
                    {

                        string date = message.Headers[HeaderId.Date];
                        DateTimeOffset res = DateTimeOffset.MinValue;
                        if (MimeKit.Utils.DateUtils.TryParse(date, out res))
                        {
                            // Dates are compared in local time, whatever offset the header gives.
                            // The comparison is strict. A message dated exactly at StartDate is
                            // skipped, so the last message of the previous run is not collected
                            // twice.
                            if (res.LocalDateTime > StartDate)
                            {
                                startDateMatch = true;
                            }
                            // Unparsable or missing dates do not move this value.
                            if (lastDate < res.LocalDateTime)
                                lastDate = res.LocalDateTime;
                        }
                        else
                            log.Debug("Cannot parse date in format " + date);
                    }
                    else
                    {
                        log.Debug("Header don't contains DATE");
                    }
                    if (startDateMatch)
                    {
                        if (message.Headers.Contains(HeaderId.From))
                        {
                            MailboxAddress mailAddress;
                            // Only senders whose address matches a known user are collected. An
                            // unparsable From header is dropped without logging.
                            if (MailboxAddress.TryParse(message.Headers[HeaderId.From], out mailAddress))
                            {
                                var user = GetUser(mailAddress.Address);
                                if (user != null)
                                {
                                    var comingMessage = folder.GetMessage(message.UniqueId);
                                    // The full message is downloaded only after the sender is
                                    // matched, so mail from unknown senders costs only a header
                                    // fetch.
                                    if (comingMessage.Attachments.Count() > 0 || !IgnoreNoAttachments)
                                    {
                                        var msg = new DocuMail(comingMessage, user, AllowedAttachments);
                                        // The mail is kept only when its attachments pass
                                        // VerifyAttachments against AllowedAttachments.
                                        if (msg.VerifyAttachments())
                                            retList.Add(msg);
                                    }
                                    else
                                    {
                                        log.Debug($"No attachments in mail {(message.Headers[HeaderId.MessageId] ?? "null")}");
                                    }
                                }
                                else
                                {
                                    log.Info($"User with mail {mailAddress.Address} not found");
                                }
                            }
                        }
                        else
                        {
                            log.Warn($"Header does not contain From field!");
                        }

                    }
                    // Every fetched message is flagged in ReadWrite mode, including those that
                    // were skipped. Messages are marked Seen when they stay on the server, and
                    // marked Deleted otherwise.
                    if (ReadMode == FolderAccess.ReadWrite)
                    {
                        if (LeaveMessagesOnServer)
                            folder.AddFlags(message.UniqueId, MessageFlags.Seen, false);
                        else
                            folder.AddFlags(message.UniqueId, MessageFlags.Deleted, false);
                    }
                }
                // The next call resumes after the newest Date header seen. If no message carried a
                // parsable date, StartDate stays as it was.
                StartDate = EndDate = lastDate;
                // Ignored counts every searched message that was not returned, whatever the
                // reason.
                log.Debug($"Retrieved {retList.Count} messages. {(collected - retList.Count)} messages were ignored");
                client.Disconnect(true);
            }
            return retList;
        }

        private Domain.AdUser GetUser(string email)
        {
            return Domain.AdUser.GetByEmail(email);
        }

        /// <summary>
        /// Check if email exist in DocuPro users list
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private bool VerifyAddress(string email)
        {
            var result = GetUser(email) != null;
            if (!result) log.Debug($"Email address {email} not found");
            return result;
        }
    }
}
