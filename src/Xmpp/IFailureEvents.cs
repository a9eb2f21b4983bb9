/*
 * Declares the same single error callback as IErrorEvents, but as a separate interface type.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IFailureEvents {
        void FireError(int code, string description);
    }
}
