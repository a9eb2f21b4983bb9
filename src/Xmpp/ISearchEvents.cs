/*
 * Declares callbacks for the connection lifecycle, for errors, and for individual results and
 * references. It also covers search completion, paged results with a cancelSearch slot, and
 * extended responses that carry a name and a raw byte value.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface ISearchEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int code, string description);
        void FireResult(int messageId, string dn, int resultCode, string description);
        void FireSearchComplete(int messageId, string dn, int resultCode, string description);
        /// <summary>
        /// cancelSearch is a bool array, so a handler can set one of its elements and the caller
        /// can read that value once the callback returns.
        /// </summary>
        void FireSearchPage(int messageId, string dn, int resultCode, string description, bool[] cancelSearch);
        void FireSearchResult(int messageId, string dn);
        void FireSearchResultReference(int messageId, string referenceUrl);
        void FireExtendedResponse(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue);
    }
}
