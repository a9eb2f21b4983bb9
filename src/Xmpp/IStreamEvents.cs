/*
 * Declares the same three callbacks, with the same signatures, as IBinaryDataEvents, but as a
 * separate interface type.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IStreamEvents {
        void FireDataIn(byte[] data, string source, int length);
        void FireError(int code, string description);
        void FireReadyToSend();
    }
}
