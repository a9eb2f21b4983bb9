/*
 * Declares an error callback and a progress callback that reports an int percentage.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IProgressErrorEvents {
        void FireError(int code, string description);
        void FireProgress(int percentDone);
    }
}
