/*
 * Opens a raw IP socket and sets its receive-all mode through IOControl with SIO_RCVALL. Each
 * received IPv4 packet becomes one FireIPPacket call on the parent's IIPPacketEvents. OnDataIn
 * puts the incoming bytes in _ReceiveBuffer, ParsePacket reads them, and the field is then reset
 * to ClientState.X. Headers that cannot be read raise ProtocolException 650, and packets of any
 * other version are ignored. Events fire only when the parent implements the interface and o is
 * null.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace Xmpp
{
 /// <summary>
 /// Receives raw IP packets and reports their parsed headers.
 /// </summary>
 internal sealed class RawPacketReceiver : SocketBase
 {
  /// <summary>
  /// This IOControl code is used only in SetReceiveAllMode.
  /// </summary>
  private const int SIO_RCVALL = -1744830463;
  private byte[] _ReceiveBuffer = ClientState.X;
  /// <summary>
  /// OnSocketOpen reapplies this stored mode, so a mode set before the socket opens takes effect
  /// then.
  /// </summary>
  private int _recMode = 1;
  private IIPPacketEvents _myDNSRaw = null;

  public RawPacketReceiver(object CastParent, object callback) : base(callback)
  {
   if (CastParent is IIPPacketEvents)
   {
     _myDNSRaw = (IIPPacketEvents) CastParent;
   }
   W(1000);
  }

  #region Implementation

  protected internal override string GetConfigValue(ClientOptions setting)
  {
   if (setting.Is("ReceiveAllMode"))
   {
    if (setting.IsQuery())
    {// prop get
     return string.Concat("", GetReceiveAllModeValue());
    }
    else
    {// prop set
     SetReceiveAllMode(setting.GetIntValue());
    }
   }
   else
   {
    return base.GetConfigValue(setting);
   }
   return "";
  }

  internal byte[] GetReceiveBuffer()
  {
   return _ReceiveBuffer;
  }

  internal int GetReceiveAllModeValue()
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    return _recMode;
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }

  internal void SetReceiveAllMode(int newRecMode)
  {
    object syncLock;
    System.Threading.Monitor.Enter(syncLock = fc);
    try
    {
      // Set the ReceiveAll mode on the socket.
      if (wb != null)
      {
        // The mode is passed to IOControl below as a 4-byte integer.
        byte[] RCVALL_ON = BitConverter.GetBytes(newRecMode);

        // configure the TCP stack on the operating system.
        int SOCKET_ERROR = wb.IOControl(SIO_RCVALL, RCVALL_ON, ClientState.X);
      }
      // Assigned only after IOControl succeeds. If IOControl throws, the old mode remains and the
      // error becomes ProtocolException 202.
      _recMode = newRecMode;
    }
    catch (Exception exc)
    {
      string error = "Could not set ReceiveAllMode: " + ProtocolException.T(exc);
      throw new ProtocolException(202, error);
    }
    finally
    {
      System.Threading.Monitor.Exit(syncLock);
    }
   }
  
  /// <summary>
  /// Reports each local address and then calls the base completion step.
  /// </summary>
  public void NotifyLocalAddresses()
  {
   // Each address is reported as a string, in list order, and A is called after the last one.
   ArrayList addresses = LocalAddressList.GetLocalAddresses(vo);
   for (int i = 0; i < addresses.Count; i++)
   {
    _FireIPAddress(addresses[i].ToString());
   }

   this.A();
  }

  protected override SocketType GetSocketType()
  {
    return SocketType.Raw;
  }

  protected override ProtocolType GetProtocolType()
  {
    return ProtocolType.IP;
  }

  protected override bool UsesRawSocket()
  {
    return true;
  }

  protected override void OnSocketOpen()
  {
    SetReceiveAllMode(_recMode);
    // Broadcast is enabled after the receive mode is applied. Neither call is caught here, so a
    // failure escapes OnSocketOpen.
    wb.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

    try
    {
      ei(eY());
    }
    catch {}
  }

  public override void OnDataIn(byte[] ReceiveBuffer, string SrcAddress, int SrcPort)
  {
   // expose the caller's data to the packet parser.
   this._ReceiveBuffer = ReceiveBuffer;
   // ParsePacket reads only _ReceiveBuffer, so the assignment must come first. If parsing throws,
   // the reset below does not run.
   this.ParsePacket();
   this._ReceiveBuffer = ClientState.X;
  }

  private string _ReadIPAddress(int p)
  {
   // Needs four bytes starting at p. For example, p = 12 on a 20-byte buffer reads bytes 12 to 15.
   if ((p + 4) > _ReceiveBuffer.Length)
   {
    throw new ProtocolException(650, "Can't read packet.");
   }
   IPAddress ipAddr = new IPAddress(BufferUtil.CopyRange(_ReceiveBuffer, p, 4));
   return ipAddr.ToString();
  }

  private void _FireIPAddress(string address)
  {
   if (_myDNSRaw != null && o == null)
   {
    _myDNSRaw.FireIPAddress(address);
   }
  }

  #endregion

  private void ParsePacket()
  {
   if (_myDNSRaw != null && o == null)
   {
    int pos = 0;

    // 20 bytes is the smallest IPv4 header. Both addresses, at offsets 12 and 16, are read before
    // the header length itself is checked.
    if (_ReceiveBuffer.Length < 20)
    {
     throw new ProtocolException(650, "Can't read packet.");
    }

    int version = (_ReceiveBuffer[pos] >> 4) & 0x0F;
    if (version == 4)
    {
     // The low nibble counts 4-byte words. For example, a first byte of 0x45 gives version 4 and a
     // header length of 20.
     int headerLength = (_ReceiveBuffer[pos++] & 0x0F) * 4; // header length
     int tos = _ReceiveBuffer[pos++]; // type of service.
     int totalLength = (_ReceiveBuffer[pos++] << 8) + _ReceiveBuffer[pos++];
     int fragmentID = (_ReceiveBuffer[pos++] << 8) + _ReceiveBuffer[pos++];
     // Flags are the top three bits of byte 6, and the offset is the low 13 bits of bytes 6 and 7.
     // For example, 0x40 0x00 gives flags 2 and offset 0.
     int flags = (_ReceiveBuffer[pos] >> 5);
     int fragmentOffset = ((_ReceiveBuffer[pos++] << 8) + _ReceiveBuffer[pos++]) & 0x1fff;
     int timeToLive = _ReceiveBuffer[pos++];
     int protocol = _ReceiveBuffer[pos++];
     int checksum = (_ReceiveBuffer[pos++] << 8) + _ReceiveBuffer[pos++];
     string srcAddr = _ReadIPAddress(pos);
     string dstAddr = _ReadIPAddress(pos+4);

     // The declared lengths must fit the buffer and the header must fit inside the total, so the
     // payload copy below stays in range.
     if (headerLength < 20 || headerLength > _ReceiveBuffer.Length ||
         totalLength < headerLength || totalLength > _ReceiveBuffer.Length)
     {
      throw new ProtocolException(650, "Can't read packet.");
     }

     int srcPort = 0;
     int dstPort = 0;
     pos = headerLength; // jump past remaining header info.
     // For TCP (6) and UDP (17) the first four bytes after the header are the source and
     // destination ports, read big-endian. Other protocols report port 0.
     if (protocol==6 || protocol==17)
     {
      if (pos + 4 > _ReceiveBuffer.Length)
      {
       throw new ProtocolException(650, "Can't read packet.");
      }
      // this is a TCP or UDP packet.
      srcPort = (_ReceiveBuffer[pos++] << 8) + _ReceiveBuffer[pos++];
      dstPort = (_ReceiveBuffer[pos++] << 8) + _ReceiveBuffer[pos++];
     }
     // The payload runs to totalLength only. For example, totalLength 60 with a 20-byte header
     // copies 40 bytes from offset 20, and any bytes after offset 60 are ignored.
     byte[] data = new byte[totalLength - headerLength];
     Array.Copy(_ReceiveBuffer, headerLength, data, 0, data.Length);

     _myDNSRaw.FireIPPacket(
      srcAddr,
      srcPort,
      dstAddr,
      dstPort,
      version,
      tos,
      fragmentID,
      flags,
      fragmentOffset,
      timeToLive,
      checksum,
      protocol,
      data);
    }
   }
  }

  #region Base class call-throughs

  public override void FireError(int errorCode, string description)
  {
   if (_myDNSRaw != null)
    _myDNSRaw.FireError(errorCode, description);
  }

  #endregion
 }
}
