/*
 * Declares a single error callback that carries a numeric code and a description.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IErrorEvents {
        void FireError(int code, string description);
    }
}
