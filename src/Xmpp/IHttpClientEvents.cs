/*
 * Declares the callbacks of an HTTP client: connect and disconnect, the status line, each response
 * header, each cookie the server sets, redirects, and transfer start, progress and end. An error
 * callback is also declared. Progress passes the received bytes along with the counts.
 */
namespace Xmpp {
	internal interface IHttpClientEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		/// <summary>
		/// The handler decides by writing into accept; the array is shared with the caller, so the
		/// choice travels back.
		/// </summary>
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
}
