/*
 * Declares callbacks for the connection lifecycle, readiness to send, errors and a protocol trail.
 * Others cover inbound messages with sender parts, type, subject, thread, text and HTML, along
 * with presence, subscription requests, IQ stanzas, sync and buddy updates. The last group covers
 * the start, progress and end of file transfers.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IXmppEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireReadyToSend();
        void FireError(int code, string description);
        void FirePITrail(int direction, string message);
        void FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHtml, string other);
        void FirePresence(string user, string domain, string resource, int availability, string status);
        /// <summary>
        /// accept, and later ignore, fileName and cancel, are arrays, so a handler can write into
        /// an element and the caller sees that value after the call returns.
        /// </summary>
        void FireSubscriptionRequest(string from, string domain, bool[] accept);
        void FireIQ(string iq, string id, string from, string iqType, bool[] ignore);
        void FireSync();
        void FireBuddyUpdate(int buddyIndex);
        /// <summary>
        /// fileName is a string array, so the name can be changed through it as well as read.
        /// </summary>
        void FireStartTransfer(int direction, string from, string to, string transferId, string name, string[] fileName, string description, long size, bool[] accept);
        void FireTransfer(int direction, string from, string to, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
        /// <summary>
        /// The end callback reports its outcome through a plain bool success flag rather than an
        /// error code.
        /// </summary>
        void FireEndTransfer(int direction, string from, string to, bool success);
    }
}
