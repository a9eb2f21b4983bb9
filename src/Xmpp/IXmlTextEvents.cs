/*
 * Declares callbacks for character bytes, ignorable whitespace and errors, plus two emit methods,
 * one taking a tag string and one taking an entity string.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IXmlTextEvents {
        void FireCharacters(byte[] text);
        void EmitTag(string tag);
        void FireError(int code, string description);
        void FireIgnorableWhitespace(string text);
        void EmitEntity(string entity);
    }
}
