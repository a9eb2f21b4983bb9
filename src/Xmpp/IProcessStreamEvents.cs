/*
 * Declares the same six callbacks, with the same signatures, as IProcessOutputEvents; because the
 * two are separate types, a class that implements one does not satisfy the other.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IProcessStreamEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int code, string description);
        void FireStderr(byte[] text, bool endOfLine);
        void FireStdout(byte[] text, bool endOfLine);
    }
}
