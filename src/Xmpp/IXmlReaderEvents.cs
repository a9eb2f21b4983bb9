/*
 * Declares the HTTP-style connection, header, redirect, cookie and status callbacks together with
 * every parser callback of IXmlContentEvents, with identical signatures. It declares no transfer
 * callbacks.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IXmlReaderEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        /// <summary>
        /// accept is a bool array, so a handler's write to one of its elements reaches the caller
        /// after the call returns.
        /// </summary>
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireCharacters(byte[] text);
        void FireComment(string text);
        void FireEndElement(string ns, string element, string qName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireError(int code, string description);
        /// <summary>
        /// value is a string array, so text a handler stores in one of its elements can be read by
        /// the caller after the call.
        /// </summary>
        void FireEvalEntity(string entity, string[] value);
        void FireIgnorableWhitespace(string text);
        void FireMeta(string text);
        void FirePI(string text);
        void FireSpecialSection(string sectionId, string text);
        void FireStartElement(string ns, string element, string qName, bool isEmpty);
        void FireStartPrefixMapping(string prefix, string uri);
    }
}
