// Linux replacement for the Windows API layer nsoftware.Sys.Internal.Public (outside code):
// iphlpapi (adapters, network parameters, ARP, DHCP), dnsapi and ws2_32 service lookups.
// It reads System.Net.NetworkInformation, /etc/resolv.conf, /etc/services, /proc/net/arp and
// /proc/net/if_inet6, and never changes this machine's network, DHCP state or ARP table.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>A failure reported by the system layer.</summary>
  public class CSystemException : Exception {
    public CSystemException(string message) : base(message) {}
  }

  /// <summary>Host-wide network parameters (the iphlpapi FIXED_INFO record).</summary>
  public class NetworkParameters {
    public bool proxyEnabled, routingEnabled, dnsEnabled;
    public string scopeId = "", domainName = "", dnsServer = "", otherDNSServers = "";
    /// <summary>NetBIOS node type: 1 broadcast, 2 peer-to-peer, 4 mixed, 8 hybrid, 0 unknown.</summary>
    public int nodeType;
  }

  /// <summary>One network adapter. Address lists are space-separated.</summary>
  public class AdapterInfo {
    public string AdapterName = "", AdapterType = "", Description = "", PhysicalAddress = "";
    public string IpAddress = "", IpV6Address = "", SubnetMask = "", OtherIPAddresses = "";
    public string Gateways = "", DhcpServers = "", DnsServers = "";
    public string PrimaryWINSServer = "", SecondaryWINSServer = "";
    public string LeaseObtained, LeaseExpires;
    public string DadState = "", IpV6DadState = "", OtherDadStates = "";
    public int ComboIndex, Index, ZoneId;
    public bool DhcpEnabled, UsesWINS;
  }

  public static class SystemIPHlpAPI {
    /// <summary>
    /// Lists the adapters. The old API (GetAdaptersInfo) lists only adapters with an IPv4 address
    /// and no IPv6 data.
    /// </summary>
    public static void GetAdapterInfo(IList list, bool useOldAPI) {
      try {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
          AdapterInfo a = new AdapterInfo();
          IPInterfaceProperties p = ni.GetIPProperties();
          a.AdapterName = ni.Id;
          a.Description = ni.Description;
          a.AdapterType = ni.NetworkInterfaceType.ToString().ToUpper();
          a.PhysicalAddress = Mac(ni.GetPhysicalAddress().GetAddressBytes());
          try {
            IPv4InterfaceProperties v4 = p.GetIPv4Properties();
            a.ComboIndex = a.Index = v4.Index;
            a.DhcpEnabled = v4.IsDhcpEnabled;
          } catch (NetworkInformationException) {}
          // No lease is known on Linux: both times are time_t 0, as for an adapter without DHCP.
          a.LeaseObtained = a.LeaseExpires = new DateTime(621355968000000000).ToString();
          foreach (UnicastIPAddressInformation u in p.UnicastAddresses) {
            IPAddress ip = u.Address;
            bool v6 = ip.AddressFamily == AddressFamily.InterNetworkV6;
            if (v6 && useOldAPI) continue;
            string dad = v6 ? DadState(ip) : "Preferred";
            if (!v6 && a.IpAddress.Length == 0) {
              a.IpAddress = Str(ip);
              a.SubnetMask = u.IPv4Mask.ToString();
              a.DadState = dad;
            } else if (v6 && a.IpV6Address.Length == 0) {
              a.IpV6Address = Str(ip);
              a.IpV6DadState = dad;
            } else {
              a.OtherIPAddresses = Join(a.OtherIPAddresses, Str(ip));
              a.OtherDadStates = Join(a.OtherDadStates, dad);
            }
            if (v6 && ip.IsIPv6LinkLocal && a.ZoneId == 0) a.ZoneId = (int)ip.ScopeId;
          }
          if (useOldAPI && a.IpAddress.Length == 0) continue;
          foreach (GatewayIPAddressInformation g in p.GatewayAddresses) a.Gateways = Join(a.Gateways, Str(g.Address));
          foreach (IPAddress d in p.DhcpServerAddresses) a.DhcpServers = Join(a.DhcpServers, Str(d));
          foreach (IPAddress d in p.DnsAddresses) a.DnsServers = Join(a.DnsServers, Str(d));
          IPAddressCollection wins = p.WinsServersAddresses;
          a.UsesWINS = wins.Count > 0;
          if (wins.Count > 0) a.PrimaryWINSServer = Str(wins[0]);
          if (wins.Count > 1) a.SecondaryWINSServer = Str(wins[1]);
          list.Add(a);
        }
      } catch (Exception e) {
        if (e is CSystemException) throw;
        throw new CSystemException(e.Message);
      }
    }

    public static NetworkParameters GetNetworkParams() {
      NetworkParameters n = new NetworkParameters();
      ArrayList dns = ReadResolvConf(n);
      n.dnsEnabled = dns.Count > 0;
      if (dns.Count > 0) n.dnsServer = (string)dns[0];
      for (int i = 1; i < dns.Count; i++) n.otherDNSServers = Join(n.otherDNSServers, (string)dns[i]);
      try {
        IPGlobalProperties g = IPGlobalProperties.GetIPGlobalProperties();
        n.nodeType = (int)g.NodeType;
        n.scopeId = g.DhcpScopeName;
        n.proxyEnabled = g.IsWinsProxy;
        n.routingEnabled = File.Exists("/proc/sys/net/ipv4/ip_forward") && File.ReadAllText("/proc/sys/net/ipv4/ip_forward").Trim() == "1";
      } catch (Exception e) {
        throw new CSystemException(e.Message);
      }
      return n;
    }

    /// <summary>The first DNS server of the system, or null if none is configured.</summary>
    public static string GetDnsServer() {
      ArrayList dns = ReadResolvConf(new NetworkParameters());
      return dns.Count > 0 ? (string)dns[0] : null;
    }

    /// <summary>
    /// The MAC address of a neighbour, read from the kernel's ARP cache (no ARP request is sent,
    /// so the source address that would pick the sending interface is not needed). A local
    /// address gives its own adapter's MAC.
    /// </summary>
    public static string GetMacAddress(string remoteAddress, string sourceAddress) {
      IPAddress ip;
      if (!IPAddress.TryParse(remoteAddress, out ip)) throw new CSystemException("Invalid IP address: " + remoteAddress);
      foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        foreach (UnicastIPAddressInformation u in ni.GetIPProperties().UnicastAddresses)
          if (u.Address.Equals(ip)) return Mac(ni.GetPhysicalAddress().GetAddressBytes());
      if (File.Exists("/proc/net/arp")) {
        foreach (string line in File.ReadAllLines("/proc/net/arp")) {
          // IP address, HW type, Flags, HW address, Mask, Device; flags 0x0 marks an incomplete entry.
          string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
          if (f.Length >= 4 && f[0] == ip.ToString() && f[2] != "0x0")
            return f[3].Replace(':', '-').ToUpper();
        }
      }
      throw new CSystemException("The MAC address of " + remoteAddress + " is not known (not in the ARP cache).");
    }

    /// <summary>DHCP release (release true) or renew: refused, the lease is never touched.</summary>
    public static void DHCPReleaseRenew(string adapterName, bool release) {
      throw new CSystemException("DHCP " + (release ? "release" : "renew") + " of adapter " + adapterName + " is not permitted on this system.");
    }

    /// <summary>Name servers in /etc/resolv.conf; also fills domainName (domain, else first search).</summary>
    private static ArrayList ReadResolvConf(NetworkParameters n) {
      ArrayList dns = new ArrayList();
      if (!File.Exists("/etc/resolv.conf")) return dns;
      string search = "";
      foreach (string line in File.ReadAllLines("/etc/resolv.conf")) {
        string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (f.Length < 2) continue;
        if (f[0] == "nameserver") dns.Add(f[1]);
        else if (f[0] == "domain") n.domainName = f[1];
        else if (f[0] == "search" && search.Length == 0) search = f[1];
      }
      if (n.domainName.Length == 0) n.domainName = search;
      return dns;
    }

    /// <summary>IPv6 DAD state from the flags in /proc/net/if_inet6.</summary>
    private static string DadState(IPAddress ip) {
      string hex = BitConverter.ToString(ip.GetAddressBytes()).Replace("-", "").ToLower();
      if (File.Exists("/proc/net/if_inet6")) {
        foreach (string line in File.ReadAllLines("/proc/net/if_inet6")) {
          string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
          if (f.Length < 5 || f[0] != hex) continue;
          int flags = Convert.ToInt32(f[4], 16);
          if ((flags & 0x08) != 0) return "Duplicate";
          if ((flags & 0x40) != 0) return "Tentative";
          if ((flags & 0x20) != 0) return "Deprecated";
          return "Preferred";
        }
      }
      return "Invalid";
    }

    private static string Mac(byte[] b) {
      return BitConverter.ToString(b);
    }

    /// <summary>Address text without the IPv6 scope suffix ("fe80::1%2" gives "fe80::1").</summary>
    private static string Str(IPAddress ip) {
      string s = ip.ToString();
      int i = s.IndexOf('%');
      return i > 0 ? s.Substring(0, i) : s;
    }

    internal static string Join(string list, string item) {
      return list.Length == 0 ? item : list + " " + item;
    }
  }

  /// <summary>dnsapi: the resolver cache.</summary>
  public static class CDNSAPIDLL {
    /// <summary>
    /// Linux gives no process a resolver cache to flush (nscd or systemd-resolved, if present,
    /// are system services and are not touched), so this reports that nothing was flushed.
    /// </summary>
    public static bool DnsFlushResolverCache() {
      return false;
    }

    /// <summary>The names in the resolver cache: none can be read on Linux.</summary>
    public static string DnsGetCacheDataTable() {
      return "";
    }
  }

  /// <summary>A services database entry. All fields are null (port 0) when nothing was found.</summary>
  public class servent {
    public string name, protocol;
    public int port;
    internal string[] aliases;
  }

  /// <summary>ws2_32 getservbyname/getservbyport over /etc/services.</summary>
  public static class Ws2_32 {
    public static servent GetServiceByName(string name, string protocol) {
      return Find(name, 0, protocol);
    }

    public static servent GetServiceByPort(int port, string protocol) {
      return Find(null, port, protocol);
    }

    /// <summary>The aliases of the entry, space-separated.</summary>
    public static string GetAliases(servent s) {
      return s.aliases == null ? "" : string.Join(" ", s.aliases);
    }

    /// <summary>Lines read "name port/protocol alias... # comment". An empty protocol matches any.</summary>
    private static servent Find(string name, int port, string protocol) {
      servent s = new servent();
      if (!File.Exists("/etc/services")) return s;
      foreach (string line in File.ReadAllLines("/etc/services")) {
        int h = line.IndexOf('#');
        string[] f = (h >= 0 ? line.Substring(0, h) : line).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        int slash = f.Length < 2 ? -1 : f[1].IndexOf('/');
        int p;
        if (slash < 0 || !int.TryParse(f[1].Substring(0, slash), out p)) continue;
        string proto = f[1].Substring(slash + 1);
        if (!string.IsNullOrEmpty(protocol) && !proto.Equals(protocol, StringComparison.OrdinalIgnoreCase)) continue;
        bool match = name == null && p == port;
        for (int i = 0; i < f.Length && name != null; i++)
          if (i != 1 && f[i].Equals(name, StringComparison.OrdinalIgnoreCase)) match = true;
        if (!match) continue;
        s.name = f[0];
        s.port = p;
        s.protocol = proto;
        s.aliases = new string[f.Length - 2];
        Array.Copy(f, 2, s.aliases, 0, s.aliases.Length);
        return s;
      }
      return s;
    }
  }
}
