/*
 * Declares callbacks for an HTTP-style exchange: connection events, headers, redirects, cookies,
 * the status line, the start, progress and end of a transfer, and errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IHttpDownloadEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        /// <summary>
        /// accept is an array, so a handler can write into one of its elements and the caller can
        /// read that value after the call returns.
        /// </summary>
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        /// <summary>
        /// Unlike the IHttpEvents version, this transfer callback carries no byte array, only the
        /// count and the percentage.
        /// </summary>
        void FireTransfer(int direction, long bytesTransferred, int percentDone);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
