/*
 * Declares connection, error, protocol-trail and transfer callbacks. Transfer progress carries a
 * byte count and a percentage but no transferred data.
 */
namespace Xmpp {
	internal interface IFtpClientEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone);
		void FireEndTransfer(int direction);
	}
}
