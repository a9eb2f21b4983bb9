/*
 * Lists the machine's local IPv4 or IPv6 addresses as IPAddress objects in an ArrayList. Under
 * Mono it walks the network interfaces; otherwise it asks a socket of the chosen family for an
 * address list through IOControl and parses the returned native buffer.
 */
namespace Xmpp {
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Collections;
// Used to figure out the local IP address.
internal sealed class LocalAddressList {
internal static ArrayList GetLocalAddresses(bool ipv6) {
		// SIO_ADDRESS_LIST_QUERY is Winsock only: under Mono the interfaces give the addresses.
		if (IEngineAccess.IsMono()) {
			ArrayList list = new ArrayList();
			foreach (System.Net.NetworkInformation.NetworkInterface n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
				foreach (System.Net.NetworkInformation.UnicastIPAddressInformation u in n.GetIPProperties().UnicastAddresses)
					if ((u.Address.AddressFamily == AddressFamily.InterNetworkV6) == ipv6) list.Add(u.Address);
			return list;
		}
		IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2048);
		ArrayList addresses = new ArrayList();
		var socket = default(Socket);
		if (ipv6 == true) {
			socket = new Socket(System.Net.Sockets.AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.IP);
		}
		else {
			socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
		}
		byte[] data = new byte[2048];
		GCHandle dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
		socket.IOControl(1207959574, new byte[] { }, data);
		System.Runtime.InteropServices.Marshal.Copy(data, 0, buffer, data.Length);
		// The first 32-bit value in the buffer is the entry count, and the entries start one
		// pointer size in.
		int count = System.Runtime.InteropServices.Marshal.ReadInt32(buffer, 0);
		int index = 0;
		int offset = System.IntPtr.Size;
		while (index < count) {
			// The first pointer-sized slot of each entry points to the address data. Each entry
			// spans two pointer sizes, which is why offset steps by that amount at the end of the
			// loop.
			IntPtr addrinfoPointer = System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(buffer.ToInt64() + offset));
			IPAddress ipAddr;
			if (ipv6 == true) {
				byte[] bytes = new byte[16];
				for (int i = 0; i < bytes.Length; i++) {
					// IPv6 uses 16 address bytes read from offset 8 of the pointed data, with the
					// scope id read as a 32-bit value at offset 24.
					bytes[i] = System.Runtime.InteropServices.Marshal.ReadByte(addrinfoPointer, 8 + i);
				}
				ipAddr = new IPAddress(bytes);
				ipAddr.ScopeId = System.Runtime.InteropServices.Marshal.ReadInt32(addrinfoPointer, 24);
			}
			else {
				byte[] bytes = new byte[4];
				for (int i = 0; i < bytes.Length; i++) {
					bytes[i] = System.Runtime.InteropServices.Marshal.ReadByte(addrinfoPointer, 4 + i);
				}
				ipAddr = new IPAddress(bytes);
			}
			addresses.Add(ipAddr);
			index++;
			offset += IntPtr.Size * 2;
		}
		// The pinned array handle and the unmanaged buffer are both released before returning.
		dataHandle.Free();
		System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
		return addresses;
	}
}
}
