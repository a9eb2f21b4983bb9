using System;
using System.Net;
using System.Net.Sockets;

namespace Xmpp {
  /// <summary>
  /// Ping engine: ICMP echo requests through IcmpSocket, reported by FireResponse, and the
  /// wake-on-LAN magic packet (UDP port 9).
  /// </summary>
  internal class PingEngine : IcmpSocket {
    private IReplyEvents events;
    private int packetSize, typeOfService, requestId, responseTime;
    private string responseSource = "";
    private bool busy, replied;
    private byte[] sent;
    private int sentAt;

    public PingEngine(object events, object syncRoot) : base(events, syncRoot) {
      this.events = events as IReplyEvents;
    }

    public int GetPacketSize() { return packetSize; }
    public void SetPacketSize(int value) { packetSize = value; }
    public int GetTimeout() { return q(); }
    public void SetTimeout(int value) { W(value); }
    public bool GetIdle() { return !busy; }
    public int GetRequestId() { return requestId; }
    public string GetResponseSource() { return responseSource; }
    public int GetResponseTime() { return responseTime; }
    public int GetTypeOfService() { return typeOfService; }

    public void SetTypeOfService(int value) {
      typeOfService = value;
      // When wb is null, the value is only stored.
      if (wb != null) ApplyOptions();
    }

    protected override void ApplyOptions() {
      // The type of service is set only when vo is false.
      if (!vo) wb.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService, typeOfService);
      base.ApplyOptions();
    }

    /// <summary>
    /// Sends one echo request (identifier, sequence number RequestId, PacketSize data bytes) to
    /// host and waits for its reply; a timeout is reported through FireError.
    /// </summary>
    public void PingHost(string host) {
      lock (fc) {
        SetRemoteHost(host);
        wi = null;
        // The socket is opened for this ping only if it was not already active, and then it is
        // closed again in finally.
        bool wasActive = b();
        busy = true;
        replied = false;
        responseTime = 0;
        responseSource = "";
        try {
          if (!wasActive) SetActive(true);
          // Wraps to 0 after 65535 to fit the 16-bit sequence field.
          requestId = (requestId + 1) & 0xFFFF;
          sent = new byte[4 + packetSize];
          // The identifier is the low 16 bits of this object's hash code. Replies are matched on
          // identifier and sequence, the first 4 bytes.
          BufferUtil.WriteBigEndian(GetHashCode() & 0xFFFF, sent, 0, 2);
          BufferUtil.WriteBigEndian(requestId, sent, 2, 2);
          // The payload cycles through 'a'..'w' by position; because i starts at 4, the first data
          // byte is 'e'.
          for (int i = 4; i < sent.Length; i++) sent[i] = (byte)('a' + i % 23);
          // 8 is the ICMPv4 echo request type and 128 the ICMPv6 one.
          SetMessageType(vo ? 128 : 8);
          SetMessageCode(0);
          // Taken just before sending, so ResponseTime covers the round trip.
          sentAt = Environment.TickCount;
          U();
          SendPacket(sent, 0, sent.Length);
          while (!replied) eG();
        } catch (EngineException e) {
          // Only code 201 goes to FireError; every other engine error propagates to the caller.
          if (e.e() != 201) throw;
          FireError(e.e(), e.f());
        } finally {
          busy = false;
          if (!wasActive) SetActive(false);
        }
        A();
      }
    }

    public override void RaiseDataIn(int type, int code, byte[] data, bool checksumValid, String remoteAddress) {
      // 0 and 129 are the ICMPv4 and ICMPv6 echo reply types. Extra replies after the first,
      // replies shorter than 4 bytes, and replies arriving before anything was sent are ignored.
      if (replied || sent == null || (type != 0 && type != 129) || data.Length < 4) return;
      for (int i = 0; i < 4; i++) if (data[i] != sent[i]) return;
      replied = true;
      // TickCount wraps, and unchecked subtraction still yields the elapsed milliseconds across
      // the wrap.
      responseTime = unchecked(Environment.TickCount - sentAt);
      responseSource = remoteAddress;
      if (events != null && o == null) events.FireResponse(requestId, remoteAddress, "OK", responseTime);
    }

    public override void FireError(int code, String description) {
      if (events != null) events.FireError(code, description);
    }

    /// <summary>Sends the magic packet for MAC (6 x 0xFF, then the 6 MAC bytes 16 times) to host.</summary>
    public void WakeOnLAN(string host, string mac) {
      // Separators are removed, so 00:11:22:33:44:55, 00-11-22-33-44-55 and 0011.2233.4455 all
      // give 12 hex digits.
      string hex = (mac ?? "").Replace(":", "").Replace("-", "").Replace(".", "").Replace(" ", "");
      byte[] packet = new byte[102];
      try {
        if (hex.Length != 12) throw new FormatException();
        for (int i = 0; i < 6; i++) packet[i] = 0xFF;
        // (i % 6) * 2 picks the digit pair. Bytes 6, 12, 18 and so on get the first MAC byte,
        // because they are multiples of 6.
        for (int i = 6; i < 102; i++) packet[i] = Convert.ToByte(hex.Substring((i % 6) * 2, 2), 16);
      } catch (FormatException) {
        throw new EngineException(102, "Invalid MAC address: " + mac + ".");
      }
      IPAddress address = ClientState.Resolve(host);
      using (Socket s = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp)) {
        try {
          s.EnableBroadcast = true;
          IPEndPoint local = LocalEndPoint();
          // Binds only when a local endpoint is set; otherwise the system picks one.
          if (local != null) s.Bind(local);
          s.SendTo(packet, new IPEndPoint(address, 9));
        } catch (SocketException e) {
          throw ISyncRootSetter.Wrap(e);
        }
      }
    }
  }
}
