/*
 * Declares callbacks for an HTTP-style exchange: connection events, headers, redirects, cookies,
 * the status line, the start, progress and end of a transfer, and errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IHttpEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        /// <summary>
        /// accept is an array, so a value a handler writes into an element is visible to the caller
        /// after the call returns.
        /// </summary>
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        /// <summary>
        /// The text bytes come with the long byte count and the percentage; IHttpDownloadEvents
        /// declares the same callback without them.
        /// </summary>
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
