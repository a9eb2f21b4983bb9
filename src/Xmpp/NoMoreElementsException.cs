/*
 * Exception with a fixed message, raised when no further elements remain.
 */
namespace Xmpp {
using System;
internal sealed class NoMoreElementsException : Exception {
internal NoMoreElementsException() : base("No more elements.") {
	}
}
}
