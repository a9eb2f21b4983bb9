/*
 * Declares every callback of IHttpEvents, with the same signatures, plus an upload progress
 * callback that carries an int percentage.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IUploadEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        /// <summary>
        /// accept is a bool array, so a value a handler writes into one of its elements is visible
        /// to the caller after the call returns.
        /// </summary>
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireUploadProgress(int percentDone);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
