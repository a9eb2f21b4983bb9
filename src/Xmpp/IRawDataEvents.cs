/*
 * Declares a callback for incoming data tagged with a connection id, remote port and remote host,
 * plus error and ready-to-send callbacks.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IRawDataEvents {
        void FireDataIn(int connectionId, int remotePort, byte[] data, int length, string remoteHost);
        void FireError(int code, string description);
        void FireReadyToSend();
    }
}
