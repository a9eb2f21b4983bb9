/*
 * Declares callbacks for connection status, for errors, and for protocol trail messages tagged
 * with an int direction.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IPiTrailEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int code, string description);
        void FirePITrail(int direction, string message);
    }
}
