/*
 * Declares writes of byte-array slices, together with a limit, a name, a flag, a key lookup, and
 * reset, flush and close operations with an open check.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IBufferedStream {
        void SetFlag(bool value);
        void WriteBuffer(byte[] buffer, int offset, int count);
        void SetLimit(int limit);
        void Reset();
        void Flush();
        void SetName(string name);
        bool HasKey(string key);
        void Close();
        bool IsOpen();
    }
}
