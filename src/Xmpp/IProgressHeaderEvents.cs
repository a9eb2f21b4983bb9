/*
 * Declares progress and error callbacks, plus a header callback whose value arrives as raw bytes
 * tagged with a part index.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IProgressHeaderEvents {
        void FireProgress(int percentDone);
        void FireError(int code, string description);
        void FireHeader(int partIndex, string field, byte[] value);
    }
}
