/*
 * Declares an error callback and a completion callback keyed by request id.
 */
namespace Xmpp {
	internal interface IRequestEvents {
		void FireError(int errorCode, string description);
		void FireRequestComplete(int requestId, int statusCode, string description);
	}
}
