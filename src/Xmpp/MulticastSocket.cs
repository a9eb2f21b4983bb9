/*
 * Adds multicast controls to SocketBase: loopback, outgoing interface, group join and leave, and
 * time-to-live. Each value is stored in a field and also applied to wb whenever wb is non-null.
 * Most accessors run under a Monitor on fc. A send interface set earlier is reapplied in
 * OnSocketOpen. Incoming data, readiness and errors go to the parent only when the parent
 * implements IBinaryDataEvents; otherwise they are dropped.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Xmpp
{
 /// <summary>
 /// Multicast socket with group membership, loopback, send interface and time-to-live settings.
 /// </summary>
 internal sealed class MulticastSocket : SocketBase
 {
  /// <summary>
  /// This is a cached value. IsLoopbackEnabled overwrites it with the live option whenever a read
  /// succeeds.
  /// </summary>
  private bool _LoopbackEnabled = false;
  private string _SendInterface = "";
  private string _ReceiveInterface = "";
  /// <summary>
  /// Holds the group from the last successful ChangeMembership, stored without its leading '+' or
  /// '-'.
  /// </summary>
  private string _MembershipString = "";
  private IBinaryDataEvents _myDNSMcast = null;

  internal MulticastSocket(object CastParent, object callback) : base(callback)
  {
   if (CastParent is IBinaryDataEvents)
   {
    _myDNSMcast = (IBinaryDataEvents)CastParent;
   }
   W(10);
  }
  #region Implementation

  internal bool IsLoopbackEnabled()
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    if (wb != null)
    {
     try
     {
      // vo selects the IPv6 option level instead of IP. Any nonzero option value counts as
      // enabled. If the read fails, the cached value is returned unchanged.
      _LoopbackEnabled = (int)wb.GetSocketOption(vo ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback) != 0;
     }
     catch {}
    }
    return _LoopbackEnabled;
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }

  internal void SetLoopbackEnabled(bool bValue)
  {
    object syncLock;
    System.Threading.Monitor.Enter(syncLock = fc);
    try
    {
      // The field is updated before the socket call. If the call fails, the cache still holds
      // bValue while ProtocolException 700 is thrown.
      _LoopbackEnabled = bValue;
      if (wb != null)
      {
        try
        {
          wb.SetSocketOption(vo ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, bValue);
        }
        catch (Exception exc)
        {
          string eDesc = "Could not set Loopback: " + ProtocolException.T(exc);
          throw new ProtocolException(700, eDesc);
        }
      }
    }
    finally
    {
      System.Threading.Monitor.Exit(syncLock);
    }
  }
  
  protected override void OnSocketOpen()
  {
   try
   {
    // Errors are swallowed so that an interface that cannot be resolved does not stop the socket
    // from opening. The text stays stored.
    SetSendInterface(_SendInterface);
   }
   catch {}
   base.OnSocketOpen();
  }

  internal void SetMembershipHost(string newReceiveInterface)
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    // This only stores the value. ChangeMembership resolves it each time a group is joined or
    // left.
    _ReceiveInterface = newReceiveInterface;
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }
  
  internal string GetMembershipHost()
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    return _ReceiveInterface;
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }

  internal void SetSendInterface(string newSendInterface)
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    _SendInterface = newSendInterface;
    if (wb != null)
    {
     try
     {
      // When vo is set, an empty interface is replaced by "0" before resolution. The stored
      // _SendInterface keeps the original text.
      if (vo) newSendInterface = newSendInterface.Length == 0 ? "0" : newSendInterface;
      // Only the first resolved address is used, as bytes, for the option value. Any failure,
      // including an empty list, becomes ProtocolException 700.
      byte[] optionValue1 = NetworkAddress.GetAddressBytes(System.Net.Dns.Resolve(newSendInterface).AddressList[0]);
      wb.SetSocketOption(vo ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface, optionValue1);
     }
     catch (Exception exc)
     {
      string eDesc = "Could not set SendInterface: " + ProtocolException.T(exc);
      throw new ProtocolException(700, eDesc);
     }
    }
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }

  internal string GetSendInterface()
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    if (wb != null)
    {
     try
     {
      // If reading the option or casting it to string throws, the last stored text is returned
      // instead.
      _SendInterface = (string)wb.GetSocketOption(vo ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface);
     }
     catch {}
    }
    return _SendInterface;
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }

  internal void ChangeMembership(string newMembershipString)
  {
   object syncLock;
   System.Threading.Monitor.Enter(syncLock = fc);
   try
   {
    // A null or empty string only clears the stored group. No membership is dropped on the socket.
    if (newMembershipString == null || newMembershipString.Length == 0)
    {
     _MembershipString = "";
     return;
    }
    if (wb == null)
    {
     throw new ProtocolException(109, "Control must be Active for this operation.");
    }
    int startindex = 0;
    SocketOptionName option = SocketOptionName.AddMembership;
    // A leading '+' joins and a leading '-' leaves. With no prefix the whole string is the group
    // and it is joined.
    if (newMembershipString[0] == '+')
    {
     startindex = 1;
    }
    else if (newMembershipString[0] == '-')
    {
     startindex = 1;
     option = SocketOptionName.DropMembership;
    }
    object optionValue = null;
    // _ReceiveInterface is resolved on every call. The first address of the family matching vo
    // picks the local interface, and none may match.
    IPAddress[] receiveIntf = System.Net.Dns.Resolve(_ReceiveInterface).AddressList;
    // Text that is not a literal address makes Parse throw here, outside the try block, so that
    // exception is not wrapped as a ProtocolException.
    IPAddress ipaddr = IPAddress.Parse(newMembershipString.Substring(startindex));
    IPAddress localaddr = null;
    SocketOptionLevel level;
    if (!vo)
    {
     level = SocketOptionLevel.IP;
     foreach (IPAddress addr in receiveIntf)
     {
      if (addr.AddressFamily == AddressFamily.InterNetwork)
      {
       localaddr = addr;
       break;
      }
     }
     optionValue = new MulticastOption(ipaddr);
     if (localaddr != null)
     {
      ((MulticastOption)optionValue).LocalAddress = localaddr;
     }
    }
    else
    {
     level = SocketOptionLevel.IPv6;
     foreach (IPAddress addr in receiveIntf)
     {
      if (addr.AddressFamily == AddressFamily.InterNetworkV6)
      {
       localaddr = addr;
       break;
      }
     }
     optionValue = new IPv6MulticastOption(ipaddr);
     // For IPv6 the interface is given by the local address's ScopeId, not by the address itself.
     if (localaddr != null)
     {
      ((IPv6MulticastOption)optionValue).InterfaceIndex = localaddr.ScopeId;
     }
    }
    try
    {
     try
     {
      wb.SetSocketOption(level, option, optionValue);
     }
     catch
     {
      // If the first attempt fails, it is retried without an interface: a fresh IPv6 option, or
      // the IPv4 option with LocalAddress cleared.
      if (vo)
      {
       optionValue = new IPv6MulticastOption(ipaddr);
      }
      else
      {
       ((MulticastOption)optionValue).LocalAddress = null;
      }
      wb.SetSocketOption(level, option, optionValue);
      if (option == SocketOptionName.AddMembership)
      {
       // The stored receive interface is cleared after a join works only without it. A drop that
       // succeeds on retry leaves it as it was.
       _ReceiveInterface = "";
      }
     }
    }
    catch (Exception exc)
    {
     // Reached when the retry also fails. _MembershipString keeps its previous value.
     string eDesc = "Could not not modify Membership socket option: " + ProtocolException.T(exc);
     throw new ProtocolException(700, eDesc);
    }
    _MembershipString = newMembershipString.Substring(startindex);
   }
   finally
   {
    System.Threading.Monitor.Exit(syncLock);
   }
  }

  internal string GetMembershipGroup()
  {
   return _MembershipString;
  }

  internal override int GetTimeToLive()
  {
   if (wb != null)
   {
    try
    {
     vp = (int)wb.GetSocketOption(vo ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
    }
    catch {}
   }
   return vp;
  }

  internal override void SetTimeToLive(int anInt)
  {
    // A negative value stores 255 in vp and skips the socket call. For example, -1 leaves the
    // socket's TTL as it was, while GetTimeToLive returns 255 until a socket read succeeds.
    vp = (anInt < 0) ? 255 : anInt;
    if (wb != null && anInt >= 0)
    {
      try
      {
        wb.SetSocketOption(vo ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, anInt);
      }
      catch (Exception exc)
      {
        string eDesc = "Could not set TimeToLive: " + ProtocolException.T(exc);
        throw new ProtocolException(700, eDesc);
      }
    }
  }

  protected override void OnStarted()
  {
    base.OnStarted();
    if (_myDNSMcast != null) _myDNSMcast.FireReadyToSend();
    // The QOS update runs only when vw or vx is nonzero.
    if (!(vw == 0 && vx == 0))
    {
      oH();
      nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(null, wb, wi, ref vy, vw, ref G, vx);
    }
  }

  protected override void OnStopping()
  {
    // QOS is updated before the base stopping step runs.
    nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(wb, null, ref vy, vw, ref G);
    base.OnStopping();
  }

  #endregion // Implementation

  public override void OnDataIn(byte[] receiveBuffer, string sourceAddress, int sourcePort)
  {
   if (_myDNSMcast != null)
   {
    _myDNSMcast.FireDataIn(receiveBuffer, sourceAddress, sourcePort);
   }
  }

  #region Base class call-throughs
  public override void FireError(int ErrorCode, string Description)
  {
   if (_myDNSMcast != null)
    _myDNSMcast.FireError(ErrorCode, Description);
  }

  #endregion // Base class call-throughs
 }
}
