/*
 * Holds one shared string-to-int dictionary; the field has no initializer, so it stays null until
 * some code assigns it.
 */
using System.Collections.Generic;
using nsoftware.IPWorks;
namespace Xmpp {
    internal sealed class NameIndex {
        internal static System.Collections.Generic.Dictionary<string, int> Entries;
    }
}
