/*
 * Declares the callbacks of a single HTTP request. They cover connection and disconnection, status
 * line and headers, cookies the server sets, redirects, errors, and transfer start, progress with
 * data, and end.
 */
namespace Xmpp {
	internal interface IHttpRequestEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		/// <summary>
		/// Because accept is an array reference, a handler can record whether to follow the
		/// redirect and the caller reads it afterwards.
		/// </summary>
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStartTransfer(int direction);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
}
