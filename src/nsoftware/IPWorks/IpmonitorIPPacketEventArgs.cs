/*
 * Carries one packet's addresses, ports, IP header fields and payload to OnIPPacket handlers.
 * Ipmonitor.FireIPPacket sets every internal field from its own arguments and copies in the
 * receiver's charset.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;

public class IpmonitorIPPacketEventArgs : EventArgs {
#region Properties
  internal string Charset = null;

  internal string _SourceAddress = null;
  public string SourceAddress {
    get {
      return _SourceAddress;
    }
  }

  internal int _SourcePort = 0;
  public int SourcePort {
    get {
      return _SourcePort;
    }
  }

  internal string _DestinationAddress = null;
  public string DestinationAddress {
    get {
      return _DestinationAddress;
    }
  }

  internal int _DestinationPort = 0;
  public int DestinationPort {
    get {
      return _DestinationPort;
    }
  }

  internal int _IPVersion = 0;
  public int IPVersion {
    get {
      return _IPVersion;
    }
  }

  internal int _TOS = 0;
  public int TOS {
    get {
      return _TOS;
    }
  }

  internal int _Id = 0;
  public int Id {
    get {
      return _Id;
    }
  }

  internal int _Flags = 0;
  public int Flags {
    get {
      return _Flags;
    }
  }

  internal int _Offset = 0;
  public int Offset {
    get {
      return _Offset;
    }
  }

  internal int _TTL = 0;
  public int TTL {
    get {
      return _TTL;
    }
  }

  internal int _Checksum = 0;
  public int Checksum {
    get {
      return _Checksum;
    }
  }

  internal int _IPProtocol = 0;
  public int IPProtocol {
    get {
      return _IPProtocol;
    }
  }

  /// <summary>
  /// Returns the array given to FireIPPacket, so a handler's changes are visible to later handlers
  /// of the same event.
  /// </summary>
  internal byte[] _PayloadB = null;
  public byte[] PayloadB {
    get {
      return _PayloadB;
    }
  }
  /// <summary>
  /// Decodes PayloadB with the Charset captured when the event was raised, decoding again on every
  /// read.
  /// </summary>
  public string Payload {
    get {
      return TextDecoder.Decode(PayloadB, Charset);
    }
  }
#endregion

}

}
