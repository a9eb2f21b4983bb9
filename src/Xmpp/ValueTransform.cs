/*
 * Declares a delegate that maps one value to another, with both typed as object.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal delegate object ValueTransform(object value);
}
