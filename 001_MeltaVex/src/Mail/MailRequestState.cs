/*
 * Byte-sized mail request states: Pending 0, Sent 1 and Error 2.
 */
namespace MeltaVex.Mail {
	public enum MailRequestState : byte {
		Pending, Sent, Error
	}
}
