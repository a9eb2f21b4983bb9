/*
 * Declares callbacks for incoming bytes with their source and length, for errors, and for
 * readiness to send.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IBinaryDataEvents {
        void FireDataIn(byte[] data, string source, int length);
        void FireError(int code, string description);
        void FireReadyToSend();
    }
}
