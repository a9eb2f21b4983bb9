/*
 * Declares callbacks for a directory listing: one per entry with name, directory flag, size and
 * time, plus connection status, a protocol trail, transfer progress and errors.
 */
namespace Xmpp {
	internal interface IDirectoryListEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
}
