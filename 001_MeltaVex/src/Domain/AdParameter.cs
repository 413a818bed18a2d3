/*
 * A named, typed setting value. The constants are Name keys for the e-mail sending settings and
 * the hotemail settings. AdRelationToShareTemplate links this parameter to a share template.
 */
using NHibernate;
using NHibernate.Linq;

namespace MeltaVex.Domain
{
    public class AdParameter : Model<AdParameter>
    {
        public const string EmailSendMethod = "email_send_method";
        public const string EmailSender = "email_sender";
        public const string EmailReceiver = "email_receiver";
        public const string EmailStaticAddress = "email_static_address";
        public const string EmailSubject = "email_subject";
        public const string HotEmailServer = "hotemail_server";
        public const string HotEmailPort = "hotemail_port";
        public const string HotEmailSsl = "hotemail_ssl";
        public const string HotEmailLogin = "hotemail_login";
        public const string HotEmailPassword = "hotemail_password";
        public const string HotEmailLeaveMessage = "hotemail_leave_message";
        public const string HotEmailLastDate = "hotemail_last_date";

        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
        public virtual AdParameterType Type { get; set; }

        /// <summary>
        /// Inserts a link row with raw SQL using this parameter's Id, so the parameter must already
        /// be saved.
        /// </summary>
        public virtual void AdRelationToShareTemplate(int shareTemplateId)
        {
            // The lock on session keeps callers that share it from running queries on it at the
            // same time.
            lock (session)
            {
                session.CreateSQLQuery("insert into ad_share_template_parameter (id_share_template, id_parameter) values (:shareTempalateId, :id)")
                .SetParameter("shareTempalateId", shareTemplateId)
                .SetParameter("id", Id).ExecuteUpdate();
            }
        }
    }
}
