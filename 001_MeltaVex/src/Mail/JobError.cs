/*
 * Builds the error notification for a scan job; LinkMail chooses the recipient and sends it, while
 * this class adds its own subject and body text.
 */
using MeltaVex.Domain;

namespace MeltaVex.Mail
{
    /// <summary>
    /// Mail with notification about scan error.
    /// </summary>
    public class JobError : LinkMail
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(JobError));

        public JobError(AdJob job, MailExp mailer) : base(job, mailer)
        {
            this.Subject = " #" + Job.Id + " - Error";
            // Lets LinkMail.Export fall back to the admin address when the job has no user or the
            // user has no email.
            SendToDefault = true;
        }

        protected override string GetBody()
        {
            return string.Format("<p>Scan job error.</p>" +
                                               "<p>User: {0}</p>" +
                                               "<p>Reason: {1}</p>{2}",
                                               Job.User != null ? Job.User.Login : "unknown",
                                               Job.Information, base.GetBody());
        }
    }
}
