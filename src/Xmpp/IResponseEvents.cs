/*
 * Declares an error callback and a per-request response callback with URL, status and completion
 * flag.
 */
namespace Xmpp {
	internal interface IResponseEvents {
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string url, int statusCode, string description, bool isComplete);
	}
}
