/*
 * Declares the two callbacks of IProgressErrorEvents, plus connect, connection-status and
 * disconnect callbacks.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IProgressEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int code, string description);
        void FireProgress(int percentDone);
    }
}
