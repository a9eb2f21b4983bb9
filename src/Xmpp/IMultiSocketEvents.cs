/*
 * Declares callbacks for a component holding several connections at once; each per-connection
 * callback carries a connection id. Incoming connection requests pass an accept array the handler
 * can write to.
 */
namespace Xmpp {
	internal interface IMultiSocketEvents {
		void FireConnected(string connectionId, int statusCode, string description);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireDataIn(string connectionId, byte[] text, bool endOfLine);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireError(string connectionId, int errorCode, string description);
		void FireReadyToSend(string connectionId);
	}
}
