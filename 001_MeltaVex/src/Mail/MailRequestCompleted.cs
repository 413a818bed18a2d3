/*
 * Callback signature that receives a mail request together with its resulting MailRequestState.
 */
using MeltaVex.Mail;


namespace MeltaVex.Mail {
	public delegate void MailRequestCompleted(MailRequest request, MailRequestState state);
}
