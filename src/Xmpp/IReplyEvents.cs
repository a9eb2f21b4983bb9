/*
 * Declares an error callback and a response callback with a request id, a source, a status string
 * and an int response time.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IReplyEvents {
        void FireError(int code, string description);
        void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime);
    }
}
