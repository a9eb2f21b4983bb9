/*
 * Declares callbacks for entity names, for entries with an id, title, summary and ETag, and for
 * name/value properties. Alongside these sit HTTP-style connection, header, cookie, status,
 * transfer and error callbacks.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IFeedEntryEvents {
        void FireEntity(string name);
        void FireEntry(string id, string title, string summary, string eTag);
        /// <summary>
        /// isNull is passed separately from value, so a null marker does not depend on what the
        /// value string holds.
        /// </summary>
        void FireProperty(string name, string value, bool isNull);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
        void FireHeader(string field, string value);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStartTransfer(int direction);
        void FireStatus(string httpVersion, int statusCode, string description);
        /// <summary>
        /// Besides the long running byte count and the int percentage, this callback carries a byte
        /// array named text.
        /// </summary>
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}
