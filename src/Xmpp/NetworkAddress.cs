namespace Xmpp {
using System.Net;
using System.Net.Sockets;
/// <summary>
/// Name resolution helpers that prefer IPv4 results.
/// </summary>
internal sealed class NetworkAddress {
/**
 * Resolve a host string into a valid IPAddress.
 */
internal static IPAddress ResolveHost(string host) {
		// resolves to localhost
		if (host == null || host.Length == 0) {
			host = System.Net.Dns.GetHostName();
		}
		return Resolve(host, false);
	}
/**
 * Resolve the host and return the IP address.
 */
private static IPAddress Resolve(string host, bool preferIPv6) {
		IPAddress parsed = null;
		if (IPAddress.TryParse(host, out parsed)) {
			return parsed;
		}
		// Takes the first address of the preferred family, otherwise the first address of any
		// family. An empty list throws HostUnknownException.
		IPHostEntry entry = System.Net.Dns.Resolve(host);
		if (entry.AddressList.Length > 0) {
			foreach (IPAddress candidate in entry.AddressList) {
				if (candidate.AddressFamily == (preferIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
					return candidate;
				}
			}
			
			return entry.AddressList[0];
		}
		throw new HostUnknownException();
	}
/**
 * Returns the local ip address for the "" hostname.
 */
internal static IPAddress GetLocalAddress() {
		return ResolveHost("");
	}
/** Turns an IPAddress into a 4 byte array */
internal static byte[] GetAddressBytes(IPAddress address) {
		byte[] bytes = new byte [4];
		// For an IPv4 address a.b.c.d, Address holds d<<24|c<<16|b<<8|a, so taking the low byte
		// first yields a, b, c, d. Only IPv4 fits in four bytes.
		uint value = (uint) address.Address;
		for (int index = 0; index < 4; index ++) {
			bytes[index] = (byte) (value); 
			value >>= 8;
		}
		return bytes;
	}
}
}
