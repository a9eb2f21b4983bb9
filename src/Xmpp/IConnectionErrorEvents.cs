/*
 * Declares connect, disconnect and connection-status callbacks, each carrying a status code and
 * text, plus an error callback with a code and a description.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IConnectionErrorEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int code, string description);
    }
}
