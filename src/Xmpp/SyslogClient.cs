using System;

namespace Xmpp {
  internal sealed class SyslogClient : DnsClientBase {
    private static RegexReplacer _ParsePacket;
    private static string[] _FacilityNames;
    private static string[] _SeverityNames;

    // Config options
    private bool _UseHostname = true;
    private bool _UseLocalTime = false;

    static SyslogClient() {
      // Groups: 1 priority, 2 whole timestamp, 3 day, 4 optional year, 5 optional fraction, 6 host
      // name, 7 message text.
      _ParsePacket = new RegexReplacer("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?) ([^ ]+) (.*)", 5);
      // Indexed by facility code 0-23, the priority value shifted right by three.
      _FacilityNames = new string[] {"Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal", "Line Printer Subsystem", "Network News Subsystem", "UUCP Subsystem", "Clock Daemon", "Security/Authorization", "FTP", "NTP Subsystem", "Log Audit", "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1", "Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7"};
      // Indexed by severity 0-7, the low three bits of the priority value.
      _SeverityNames = new string[] {"Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition", "Error Condition", "Warning Condition", "Notice: Normal But Significant Condition", "Informational Message", "Debug-level Messages"};
    }
    private IPacketEvents asyncobj = null;

    // Config Constructor
    public SyslogClient(object asyncobj, object callbackobj) : base(asyncobj, callbackobj) {
      // Only an owner implementing IPacketEvents receives parsed packets; otherwise incoming
      // packets are dropped.
      if(asyncobj is IPacketEvents) {
        this.asyncobj = (IPacketEvents)asyncobj;
      }

      // An EngineException from this setup is swallowed, so the client is still created with
      // whatever settings took effect.
      try {
        W(0);
        SetLocalPort(514);
        eC(514);
        eb("255.255.255.255");
      } catch(EngineException) {}
    }

    /// <summary>
    /// A query returns the current value as "True" or "False"; a set returns "". Any other option
    /// goes to the base class.
    /// </summary>
    protected internal override string GetConfigValue(ClientOptions c) {
      if(c.Is("UseHostname")) {
        if(c.IsQuery()) {
          return "" + _UseHostname;
        }
        _UseHostname = c.GetBoolValue();
      } else if(c.Is("UseLocalTime")) {
        if(c.IsQuery()) {
          return "" + _UseLocalTime;
        }
        _UseLocalTime = c.GetBoolValue();
      } else {
        return base.GetConfigValue(c);
      }
      return "";
    }

    public void SendMessage(int facility, int severity, string message) {
      // Priority is facility times 8 plus severity, with facility held to 0-31 and severity to
      // 0-7. For example, facility 4 and severity 2 give 34.
      byte priorityValue = (byte)((facility << 3) & 0xF8 | (severity & 0x07));
      
      TextCodec curtime = new TextCodec();
      string format = "";
      // Days below 10 are padded with a space rather than a zero, as in "Jan  5 13:04:07", as BSD
      // syslog (RFC 3164) expects.
      if(curtime.x() >= 10) { format = "MMM dd HH:mm:ss"; } else { format = "MMM  d HH:mm:ss"; }
      
	  string timestamp = "";
      if(_UseLocalTime) {
        timestamp = curtime.Q(format); 
      } else { 
		timestamp = curtime.k(format); 
      }
      
      string hostname = "";
      // A failed host lookup leaves the field empty so the message is still sent.
      try {
        if(_UseHostname) {
          hostname = SyncHelper.S(); 
        } else {
          hostname = SyncHelper.k();
        }
      } catch(Exception) {
        hostname = "";
      }

      // For example "<34>Jan  5 13:04:07 myhost disk full".
      string packet = "<" + priorityValue + ">" + timestamp + " " + hostname + " " + message;
      
      lock(fc) {
        if(!b()) {
          C(true);
        }
        O(BufferUtil.ToBytes(packet, CharsetInfo.N()));
      }
	}

    public override void ParseResponse(byte[] data, string remote, int remotePort) {
      // Text that does not match is still reported, with facility and severity 0 and empty fields.
      PatternMatch packet = _ParsePacket.Match(BufferUtil.ToText(data, CharsetInfo.C()));
      if(packet.A()) {
        int value = int.Parse(packet.w(1));
        // From 34 this gives facility 4 and severity 2.
        int facilityIndex = (value >> 3) & 0x1F;
        int severityIndex = value & 0x07;
        string timestamp = packet.w(2);
        bool isLocalTime = (packet.w(3).Length > 0) && packet.O(4) && packet.O(5);
        string hostname = packet.w(6);
        string message = packet.w(7);
        
        RaisePacketIn(facilityIndex, severityIndex, timestamp, hostname, message, isLocalTime, data, remote, remotePort);
      } else {
        RaisePacketIn(0, 0, "", "", "", false, data, remote, remotePort);
      }
    }

    public void RaisePacketIn(int facilityIndex, int severityIndex, string timestamp, string hostname, string message, bool isLocalTime, byte[] packet, string remote, int remotePort) {
      if(asyncobj != null) {
        string facility = "<unknown facility>";
        // Codes 24-31 fit the five-bit mask but not the table, so they are reported as "<unknown
        // facility>".
        if(facilityIndex > -1 && facilityIndex < _FacilityNames.Length) {
          facility = _FacilityNames[facilityIndex];
        }

        string severity = "<unknown severity>";
        if(severityIndex > -1 && severityIndex < _SeverityNames.Length) {
          severity = _SeverityNames[severityIndex];
        }

        asyncobj.FirePacketIn(facilityIndex, facility, severityIndex, severity, timestamp, hostname, message, isLocalTime, packet, remote, remotePort);
      }
    }
  }
}
