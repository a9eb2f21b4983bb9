/*
 * Static helpers for a Unix-millisecond clock and a guarded array copy.
 */
namespace Xmpp {
using System;
internal sealed class TimeHelper {
internal static long GetUnixTimeMillis() {
		// A tick is 100 ns, so after a fixed tick offset is removed, dividing by 10000 gives
		// milliseconds.
		return (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000;
	}
internal static void SafeCopy(Array source, int sourceIndex, Array destination, int destinationIndex, int length) {
		// A length of zero or less returns without copying.
		if (length <= 0) return;
		System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
	}
}
}
