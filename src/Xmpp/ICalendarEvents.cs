/*
 * Declares the event callbacks a calendar component exposes: one carrying each resource's URI,
 * response status, ETag and calendar data, and one per free/busy range. It also declares
 * HTTP-level notifications for connection, headers, redirects, cookies, status line, transfer
 * progress and errors.
 */
namespace Xmpp {
	internal interface ICalendarEvents {
		void FireEventDetails(string resourceUri, string responseStatus, string etag, string calendarData);
		void FireFreeBusy(string busyType, string busyRange);
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string field, string value);
		/// <summary>
		/// accept is an array, so a handler can set an element and the caller sees the change after
		/// the call returns.
		/// </summary>
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
}
