/*
 * Declares an error callback, a per-hop callback with an address and a duration, and a
 * name-resolution callback keyed by the same hop number.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface ITraceEvents {
        void FireError(int code, string description);
        void FireHop(int hopNumber, string hostAddress, int duration);
        void FireHopResolved(int hopNumber, int statusCode, string hostName);
    }
}
