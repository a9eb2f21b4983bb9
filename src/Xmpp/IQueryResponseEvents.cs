/*
 * Declares an error callback and a query response keyed by a request id, carrying a return code, a
 * record count, flags and an authoritative flag.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IQueryResponseEvents {
        void FireError(int code, string description);
        void FireResponse(int requestId, string domain, string remoteAddress, int returnCode, int recordCount, int flags, string description, bool authoritative);
    }
}
