/*
 * Declares one method that takes a slice of a byte array, given by an offset and a count.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IBufferWriter {
        void WriteChunk(byte[] buffer, int offset, int count);
    }
}
