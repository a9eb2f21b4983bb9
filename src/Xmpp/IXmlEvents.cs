/*
 * Declares callbacks that combine HTTP connection events (connect, status, headers, cookies,
 * redirects, disconnect, errors) with streaming parse events. The parse events are element start
 * and end, character data as bytes, and ignorable whitespace as a string.
 */
namespace Xmpp {
	internal interface IXmlEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireCharacters(byte[] text);
		void FireEndElement(string element);
		void FireIgnorableWhitespace(string text);
		void FireStartElement(string element);
	}
}
