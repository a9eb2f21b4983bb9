/*
 * Declares the callbacks of a mail client: mailbox listings and access rights, a summary per
 * message and a structure record per message part. It also covers headers, a protocol trail,
 * transfer progress and errors.
 */
namespace Xmpp {
	internal interface IMailEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string field, string value);
		void FireMailboxACL(string mailbox, string user, string rights);
		void FireMailboxList(string mailbox, string separator, string flags);
		void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
		void FireMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		/// <summary>
		/// Unlike the other transfer callbacks here, the transferred data arrives as a string
		/// rather than a byte array.
		/// </summary>
		void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
}
