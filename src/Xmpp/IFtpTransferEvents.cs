/*
 * Declares the same six callbacks as the FTP client set, with progress reporting counts and
 * percent and no data chunk.
 */
namespace Xmpp {
	internal interface IFtpTransferEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone);
		void FireEndTransfer(int direction);
	}
}
