/*
 * Declares callbacks for connection status, for headers, and for one entry per listed message with
 * its number, UID and size. It also covers protocol trail lines, transfer progress and errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IMailListEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireHeader(string field, string value);
        void FireMessageList(int messageNumber, string messageUid, int messageSize);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        /// <summary>
        /// An endOfLine flag travels with the text bytes here, which the HTTP-style transfer
        /// callbacks do not have.
        /// </summary>
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
