/*
 * A static constructor assigns 0, 1 and 2 to three static members that are reached through
 * ConfigurableBase.
 */
namespace Xmpp {
    internal sealed class StatusCodes : ConfigurableBase {
        /// <summary>
        /// Runs once, before StatusCodes is first used; reading those members only through
        /// ConfigurableBase does not run it.
        /// </summary>
        static StatusCodes() {
            v = 0;
            D = 1;
            E = 2;
        }
    }
}
