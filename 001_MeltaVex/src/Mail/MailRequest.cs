/*
 * Holds one outgoing mail and tracks its outcome. AsyncMailer calls OnComplete after each attempt
 * and queues the request again while Retries stays above zero.
 */
using System.Collections.Generic;

namespace MeltaVex.Mail
{
    public class MailRequest
    {
        public int JobID { get; set; }
        internal List<string> Recipents;
        internal string Body;
        internal Dictionary<string, string> Attachments = new Dictionary<string, string>();

        public bool HasAttachments { get { return _hasAttachments; } }

        private bool _hasAttachments = false;

        private MailRequestState _state;

        public MailRequestState State { get { return _state; } }

        /// <summary>
        /// With the default of 1, the first OnComplete lowers it to 0, so a failed request is tried
        /// once; a value of 3 allows up to three attempts.
        /// </summary>
        public byte Retries = 1;

        public MailRequestCompleted Completed;

        // single recipent
        public MailRequest(string recipent, string body)
        {
            Recipents = new List<string>();
            Recipents.Add(recipent);
            Body = body;
        }

        // multiple recipents
        public MailRequest(List<string> recipents, string body)
        {
            // Copies the list, so later changes to the caller's list do not change the recipients.
            Recipents = new List<string>(recipents);
            Body = body;
        }

        // attachments pairs
        public void AddAttachment(string name, string path)
        {
            _hasAttachments = true;
            // A name that was already added makes Dictionary.Add throw.
            Attachments.Add(name, path);
        }

        internal void OnComplete(bool success)
        {
            Retries--;
            _state = success ? MailRequestState.Sent : MailRequestState.Error;
            if (Completed != null) Completed(this, _state);
        }
    }
}
