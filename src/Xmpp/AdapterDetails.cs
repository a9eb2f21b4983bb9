/*
 * Holds a copy of one network adapter's settings, taken field by field from an AdapterInfo in the
 * constructor. It can also ask the system to release or renew that adapter's DHCP lease,
 * identifying the adapter by its adapterName.
 */
using System;

namespace Xmpp
{
  internal sealed class AdapterDetails
  {
    public int comboIndex = 0;
    public string adapterName = "";
    public string adapterType = "";
    public string description = "";
    public int index = 0;
    public string physicalAddress = "";
    public bool dhcpEnabled = false;
    public string ipAddress = "";
    public string ipV6Address = "";
    public string subnetMask = "";
    public string otherIpAddresses = "";
    public string gateways = "";
    public string dhcpServers = "";
    public string dnsServers = "";
    public bool usesWins = false;
    public string primaryWinsServer = "";
    public string secondaryWinsServer = "";
    /// <summary>
    /// The constructor always replaces both lease initializers with the adapter's own values. The
    /// initial text comes from DateTime.ToString, so it depends on the current culture.
    /// </summary>
    public string leaseObtained = new DateTime(621355968000000000).ToString();
    public string leaseExpires = new DateTime(621355968000000000).ToString();
    public int zoneId = 0;
    public string dadState = "";
    public string ipV6DadState = "";
    public string otherDadStates = "";

    /// <summary>
    /// DHCP Release
    /// </summary>
    public void ReleaseDhcpLease()
    {
      // Passing true asks for a release; RenewDhcpLease makes the same call with false. The
      // adapter is chosen only by adapterName, so that name must match the one reported by the
      // system.
      nsoftware.Sys.Internal.Public.SystemIPHlpAPI.DHCPReleaseRenew(this.adapterName, true);
    }

    /// <summary>
    /// DHCP Renew
    /// </summary>
    public void RenewDhcpLease()
    {
      nsoftware.Sys.Internal.Public.SystemIPHlpAPI.DHCPReleaseRenew(this.adapterName, false);
    }
    
    /// <summary>
    /// Copies the information of the adapter given.
    /// </summary>
    public AdapterDetails(nsoftware.Sys.Internal.Public.AdapterInfo adapter)
    {
      this.adapterName = adapter.AdapterName;
      this.comboIndex = adapter.ComboIndex;
      this.adapterType = adapter.AdapterType;
      this.description = adapter.Description;
      this.physicalAddress = adapter.PhysicalAddress;
      this.index = adapter.Index;
      this.dhcpEnabled = adapter.DhcpEnabled;
      this.ipAddress = adapter.IpAddress;
      this.ipV6Address = adapter.IpV6Address;
      this.subnetMask = adapter.SubnetMask;
      this.otherIpAddresses = adapter.OtherIPAddresses;
      this.gateways = adapter.Gateways;
      this.dhcpServers = adapter.DhcpServers;
      this.dnsServers = adapter.DnsServers;
      this.usesWins = adapter.UsesWINS;
      // The WINS server strings are copied only when UsesWINS is set. Otherwise both keep their
      // empty-string initializers, even if the source object holds values.
      if (adapter.UsesWINS)
      {
        this.primaryWinsServer = adapter.PrimaryWINSServer;
        this.secondaryWinsServer = adapter.SecondaryWINSServer;
      }
      this.leaseObtained = adapter.LeaseObtained;
      this.leaseExpires = adapter.LeaseExpires;
      this.zoneId = adapter.ZoneId;
      this.dadState = adapter.DadState;
      this.ipV6DadState = adapter.IpV6DadState;
      this.otherDadStates = adapter.OtherDadStates;
    }
  }
}
