/*
 * Declares callbacks for connection status and for group list entries with their article range and
 * posting flag. It also covers per-article overview and search hits, headers, protocol trail
 * lines, transfer progress with an end-of-line flag, and errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface INewsGroupEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireGroupList(string group, int firstArticle, int lastArticle, bool canPost);
        /// <summary>
        /// Overview entries pass the article's fields as separate parameters, plus one otherHeaders
        /// string.
        /// </summary>
        void FireGroupOverview(int articleNumber, string subject, string from, string articleDate, string messageId, string references, int articleSize, int articleLines, string otherHeaders);
        void FireGroupSearch(int articleNumber, string header);
        void FireHeader(string field, string value);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
