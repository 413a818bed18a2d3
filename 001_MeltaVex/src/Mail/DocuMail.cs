using MeltaVex.Domain;
using MimeKit;
using System;
using System.Linq;

namespace MeltaVex.Mail
{
    /// <summary>
    /// One incoming mail from a known user carrying documents to scan.
    /// </summary>
    public class DocuMail
    {
        public MimeMessage Message { get; private set; }

        public AdUser User { get; private set; }

        public string[] AllowedAttachments { get; private set; }

        public DocuMail(MimeMessage message, AdUser user, string[] allowedAttachments)
        {
            Message = message;
            User = user;
            AllowedAttachments = allowedAttachments;
        }

        /// <summary>
        /// True when every attachment is of an allowed MIME type (also for a mail without attachments).
        /// </summary>
        public bool VerifyAttachments()
        {
            return Message.Attachments.All(a => AllowedAttachments.Contains(a.ContentType.MimeType, StringComparer.OrdinalIgnoreCase));
        }
    }
}
