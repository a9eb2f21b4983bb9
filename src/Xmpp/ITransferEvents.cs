/*
 * Declares an error callback plus the start, progress-with-data and end transfer callbacks.
 */
namespace Xmpp {
	internal interface ITransferEvents {
		void FireError(int errorCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}
}
