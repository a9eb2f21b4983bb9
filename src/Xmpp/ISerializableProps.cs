/*
 * Declares a method that returns an array of descriptive property names and a method that returns
 * a serialization flag.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface ISerializableProps {
        string[] GetDescriptiveProps();
        bool GetShouldSerialize();
    }
}
