/*
 * Declares callbacks for a single connection: connect, status changes, incoming data with an
 * end-of-line flag, readiness to send, disconnect and errors.
 */
namespace Xmpp {
	internal interface ISocketEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDataIn(byte[] text, bool endOfLine);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}
}
