/*
 * Declares callbacks for a local address, for errors, and for one IP packet with its addresses,
 * ports, header fields and payload bytes.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IIPPacketEvents {
        void FireIPAddress(string address);
        void FireError(int code, string description);
        /// <summary>
        /// Each header field arrives as its own int parameter, and the payload comes last as a byte
        /// array.
        /// </summary>
        void FireIPPacket(string sourceAddress, int sourcePort, string destinationAddress, int destinationPort, int ipVersion, int typeOfService, int packetId, int flags, int fragmentOffset, int timeToLive, int checksum, int ipProtocol, byte[] payload);
    }
}
