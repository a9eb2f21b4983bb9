// Linux replacement for the Windows API layer nsoftware.Sys.Internal.Public (outside code):
// icmp.dll / iphlpapi ICMP echo (through System.Net.NetworkInformation.Ping), the NSSystem
// helpers (memory, last error, QoS) and SetSystemTime, which only records the time it was given:
// this machine's clock is never changed.
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>IP options of an echo request; Flags bit 2 is "don't fragment".</summary>
  public struct ip_option_information {
    public byte Ttl, Tos, Flags, OptionsSize;
    public IntPtr OptionsData;
  }

  /// <summary>One echo reply as written into the reply buffer; Data points at the echoed bytes.</summary>
  public struct icmp_echo_reply {
    public int Address, Status, RoundTripTime;
    public short DataSize, Reserved;
    public IntPtr Data;
    public ip_option_information Options;
  }

  /// <summary>iphlpapi ICMP echo functions.</summary>
  public static class CIPHLPDLL {
    public static IntPtr IcmpCreateFile() {
      return new IntPtr(1);
    }

    public static bool IcmpCloseHandle(IntPtr handle) {
      return handle != IntPtr.Zero;
    }

    /// <summary>
    /// Sends one echo request to destAddress (IPv4, network byte order) and writes the reply
    /// (an icmp_echo_reply followed by its data) to replyBuffer. Returns the number of replies:
    /// 0 on failure, with the IP_* status or error code as the last error (11010 on timeout).
    /// </summary>
    public static int IcmpSendEcho(IntPtr handle, int destAddress, byte[] data, short size, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout) {
      int rsize = Marshal.SizeOf(typeof(icmp_echo_reply));
      if (handle == IntPtr.Zero) return NSSystem.Fail(6);
      if (replySize < rsize + size) return NSSystem.Fail(11001);
      byte[] payload = new byte[size];
      Array.Copy(data, payload, size);
      PingReply r;
      try {
        using (Ping ping = new Ping()) {
          r = ping.Send(new IPAddress((uint)destAddress), timeout, payload, new PingOptions(options.Ttl, (options.Flags & 2) != 0));
        }
      } catch (Exception) {
        return NSSystem.Fail(11050);
      }
      if (r.Status == IPStatus.TimedOut) return NSSystem.Fail(11010);
      byte[] echoed = r.Buffer ?? new byte[0];
      int n = Math.Min(echoed.Length, replySize - rsize);
      icmp_echo_reply reply = new icmp_echo_reply();
      reply.Address = r.Address == null ? 0 : BitConverter.ToInt32(r.Address.GetAddressBytes(), 0);
      reply.Status = (int)r.Status;
      reply.RoundTripTime = (int)r.RoundtripTime;
      reply.DataSize = (short)n;
      reply.Data = new IntPtr(replyBuffer.ToInt64() + rsize);
      reply.Options = options;
      Marshal.StructureToPtr(reply, replyBuffer, false);
      Marshal.Copy(echoed, 0, reply.Data, n);
      return 1;
    }
  }

  /// <summary>icmp.dll: the same echo functions.</summary>
  public static class CICMPDLL {
    public static IntPtr IcmpCreateFile() {
      return CIPHLPDLL.IcmpCreateFile();
    }

    public static bool IcmpCloseHandle(IntPtr handle) {
      return CIPHLPDLL.IcmpCloseHandle(handle);
    }

    public static int IcmpSendEcho(IntPtr handle, int destAddress, byte[] data, short size, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout) {
      return CIPHLPDLL.IcmpSendEcho(handle, destAddress, data, size, ref options, replyBuffer, replySize, timeout);
    }
  }

  public static class NSSystem {
    /// <summary>Last error set by this layer, per thread.</summary>
    [ThreadStatic]
    private static int lastError;

    internal static int Fail(int error) {
      lastError = error;
      return 0;
    }

    public static int GetLastError() {
      return lastError;
    }

    public static void ClearLastError() {
      lastError = 0;
    }

    public static string FormatLastError() {
      return FormatMessage(lastError);
    }

    /// <summary>The system text for an error code; IP_* codes (11000..11050) by their status name.</summary>
    public static string FormatMessage(int error) {
      if (error >= 11000 && error <= 11050) return ((IPStatus)error).ToString();
      return new System.ComponentModel.Win32Exception(error).Message;
    }

    public static IntPtr AllocHLocal(int size) {
      return Marshal.AllocHGlobal(size);
    }

    public static void FreeHLocal(ref IntPtr p) {
      if (p != IntPtr.Zero) Marshal.FreeHGlobal(p);
      p = IntPtr.Zero;
    }

    public static byte[] PtrToByteArray(IntPtr p, int length) {
      byte[] b = new byte[length];
      if (length > 0) Marshal.Copy(p, b, 0, length);
      return b;
    }

    /// <summary>
    /// Adds a started socket to a QoS flow: its packets get the DSCP value dscp or, if 0, the
    /// default one of the traffic type (0 best effort, 1 background, 2 excellent effort,
    /// 3 audio/video, 4 voice, 5 control). Only this socket's IP_TOS is set; QoS is advisory,
    /// so a socket that refuses the option sends unmarked.
    /// </summary>
    public static void UpdateQOS(Socket oldSocket, Socket newSocket, EndPoint destination, ref IntPtr qosHandle, int trafficType, ref int flowId, int dscp) {
      int[] defaults = { 0, 8, 40, 40, 56, 56 };
      if (dscp == 0 && trafficType > 0 && trafficType < defaults.Length) dscp = defaults[trafficType];
      SetTos(newSocket, dscp << 2);
      qosHandle = new IntPtr(1);
      flowId = 1;
    }

    /// <summary>Removes the socket from its QoS flow (its packets are sent unmarked again).</summary>
    public static void UpdateQOS(Socket oldSocket, Socket newSocket, ref IntPtr qosHandle, int trafficType, ref int flowId) {
      if (flowId != 0) SetTos(oldSocket, 0);
      qosHandle = IntPtr.Zero;
      flowId = 0;
    }

    private static void SetTos(Socket s, int tos) {
      try {
        if (s != null && s.AddressFamily == AddressFamily.InterNetwork)
          s.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService, tos);
      } catch (SocketException) {}
    }
  }

  public static class CSystemTime {
    /// <summary>The last time SetSystemTime was given; the machine's clock itself is never changed.</summary>
    public static DateTime LastSet { get; private set; }

    public static void SetSystemTime(DateTime time) {
      LastSet = time;
    }
  }
}
