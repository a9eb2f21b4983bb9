/*
 * Declares the same HTTP-style callbacks as IHttpEvents, with the same signatures and order. It
 * adds two callbacks for an OPML document: one for its header fields and one for a single outline
 * entry at a time.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IOpmlHttpEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
        void FireOPMLHeader(string field, string value);
        /// <summary>
        /// Each outline entry carries its nesting level as an int, its named attributes as strings,
        /// and an otherAttributes string.
        /// </summary>
        void FireOPMLOutline(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttributes);
    }
}
