/*
 * Declares parser callbacks for element start and end with namespace and qualified name, and for
 * the start and end of prefix mappings. It also covers character data as bytes, comments,
 * processing instructions, whitespace, meta text, special sections and errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IXmlContentEvents {
        void FireCharacters(byte[] text);
        void FireComment(string text);
        /// <summary>
        /// isEmpty is passed to both the start and the end callback, so the end callback for an
        /// element can be matched to its start.
        /// </summary>
        void FireEndElement(string ns, string element, string qName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireError(int code, string description);
        /// <summary>
        /// value is a string array, so a handler can place text for the entity in an element that
        /// the caller reads back after the call.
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
