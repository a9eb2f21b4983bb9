/*
 * Declares an error callback and a packet callback that carries a sequence number, source and
 * port, type, code and flag strings, a truncation flag, payload bytes, details and a length.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IPacketEvents {
        void FireError(int code, string description);
        void FirePacketIn(int sequence, string source, int port, string type, string code, string flags, string payloadType, bool truncated, byte[] payload, string details, int length);
    }
}
