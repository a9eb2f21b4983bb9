/*
 * Declares every HTTP-style callback of IHttpEvents, with the same signatures. It adds one
 * callback per listed resource, carrying its display name, language, length, type and modification
 * time. It also adds a callback that carries a resource's properties as a single string.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IWebDavEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        /// <summary>
        /// contentLength arrives as a string rather than a number, so handlers must parse it
        /// themselves.
        /// </summary>
        void FireDirList(string resourceUri, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified);
        void FireResourceProperties(string resourceUri, string resourceProperties);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
