/*
 * Declares writing a byte-array slice, reading bytes back, and a length reported as a 64-bit long.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IByteStream {
        void WriteBytes(byte[] buffer, int offset, int count);
        byte[] ReadBytes();
        long GetLength();
    }
}
