/*
 * Thrown by NetworkAddress when resolving a host yields no addresses.
 */
namespace Xmpp {
using System;
internal sealed class HostUnknownException : Exception {
internal HostUnknownException() : base("Host unknown.") {
	}
}
}
