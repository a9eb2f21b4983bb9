/*
 * Declares connection lifecycle and error callbacks, plus one callback each for the standard
 * output and standard error streams, delivered as bytes with an end-of-line flag.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IProcessOutputEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int code, string description);
        void FireStderr(byte[] text, bool endOfLine);
        void FireStdout(byte[] text, bool endOfLine);
    }
}
