/*
 * Declares one method that returns a position as a 64-bit long.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IPositionProvider {
        long GetPosition();
    }
}
