using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Xmpp
{
  /// <summary>
  /// Retrieves network and adapter information and performs DNS lookups.
  /// </summary>
  internal sealed class NetworkInfoProvider : ConfigurableBase
  {
    /// <summary>
    /// Request type for a lookup whose result is the host name of the target; _resolve_async stores
    /// the target itself as the resolved address.
    /// </summary>
    private const int QueryHostName = 1;
    /// <summary>
    /// Request type for a lookup whose result is the first address found for the target;
    /// _resolve_async stores the target itself as the host name.
    /// </summary>
    private const int QueryAddress = 2;

    /// <summary>
    /// Incremented for every queued request and never decremented, so it serves as the request id
    /// and the total count rather than the number still pending.
    /// </summary>
    private int _PendingRequests = 0;
    private int _MaxRequests = 1000;
    private ArrayList _QueryQueue = new ArrayList();
    protected string hostName = "";
    protected string resolvedAddress = "";
    protected string aliases = "";
    protected string ipAddresses = "";
    private string _ARPAddress = "";
    private string _Protocol = "";
    private string _Service = "";
    private string _ServiceName = "";
    private int _ServicePort = 0;
    private nsoftware.Sys.Internal.Public.NetworkParameters _NetworkParameters = null;
    private int _AdapterId = 0;
    private AdapterDetails _CurrentAdapter = null;
    private ObjectList _Adapters = new ObjectList();
    private System.Threading.WaitCallback _resolve_async_callback = null;
    private IRequestEvents _myDns = null;
    /// <summary>
    /// The older adapter API is chosen by default on OS major version 5 or lower and on Windows CE;
    /// the UseOldAPI setting can override it.
    /// </summary>
    private bool _UseOldAPI = Environment.OSVersion.Version.Major <= 5 || Environment.OSVersion.Platform == PlatformID.WinCE;

    internal NetworkInfoProvider(object CastParent, object callback) : base(callback)
    {
      if (CastParent is IRequestEvents)
      {
        _myDns = (IRequestEvents)CastParent;
      }

      _resolve_async_callback = new System.Threading.WaitCallback(_resolve_async);

      // load the adapter information unless running on Mono
      try
      {
        // Adapter loading is skipped when IEngineAccess.IsMono() is true, because RefreshAdapters and
        // GetNetworkParameters throw error 702 in that case.
        if (!IEngineAccess.IsMono())
        {
          ResetState();
        }
      }
      catch (ProtocolException)
      {
        // ignore initialization failures.
      }
    }

    #region Implementation
    protected internal override string GetConfigValue(ClientOptions setting)
    {
      if (setting.Is("MaxRequests"))
      {
        if (setting.IsQuery())
        {
          // Concatenating with an empty string turns the integer into its decimal text, for
          // example 1000 becomes "1000".
          return string.Concat("", GetMaxRequests());
        }
        else
        {
          SetMaxRequests(setting.GetIntValue());
        }
      }
      else if (setting.Is("UseOldAPI"))
      {
        if (setting.IsQuery())
        {
          return string.Concat("", _UseOldAPI);
        }
        else
        {
          _UseOldAPI = setting.GetBoolValue();
          // The adapter list depends on which API is used, so it is reloaded as soon as the
          // setting changes.
          RefreshAdapters();
        }
      }
      else if (setting.Is("ARPAddress"))
      {
        if (setting.IsQuery())
        {
          return _ARPAddress;
        }
        else
        {
          _ARPAddress = setting.GetValue();
        }
      }
      else if (setting.Is("FlushDNS"))
      {
        // SideEffect: program will flush the DNS cache.
        return string.Concat("", nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsFlushResolverCache());
      }
      else if (setting.Is("DisplayDNS") && setting.IsQuery())
      {
        // SideEffect: will return list of hosts currently in DNS cache.
        return nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsGetCacheDataTable();
      }
      else if (setting.Is("AdapterDadState") && setting.IsQuery())
      {
        return GetCurrentAdapter().dadState;
      }
      else if (setting.Is("AdapterIPv6DadState") && setting.IsQuery())
      {
        return GetCurrentAdapter().ipV6DadState;
      }
      else if (setting.Is("AdapterOtherDadStates") && setting.IsQuery())
      {
        return GetCurrentAdapter().otherDadStates;
      }
      else
      {
        return base.GetConfigValue(setting);
      }
      // Only reached after a setter branch, because every getter branch returns earlier.
      return "";
    }

    /// <summary>
    /// Whether this machine is configured to use a WINS proxy.
    /// </summary>
    public bool IsProxyEnabled()
    {
      return GetNetworkParameters().proxyEnabled;
    }

    /// <summary>
    /// Whether routing is enabled on this machine.
    /// </summary>
    public bool IsRoutingEnabled()
    {
      return GetNetworkParameters().routingEnabled;
    }

    /// <summary>
    /// The NetBIOS scope identifier for this node.
    /// </summary>
    public string GetScopeId()
    {
      return GetNetworkParameters().scopeId;
    }

    /// <summary>
    /// The system DNS domain for the machine.
    /// </summary>
    public string GetDomainName()
    {
      return GetNetworkParameters().domainName;
    }

    /// <summary>
    /// The node type of this machine.
    /// </summary>
    public string GetNodeTypeName()
    {
      switch (GetNetworkParameters().nodeType)
      {
        case 1:
          return "BROADCAST";
        case 2:
          return "PEERTOPEER";
        case 4:
          return "MIXED";
        case 8:
          return "HYBRID";
      }
      // Any node type other than 1, 2, 4 or 8 is reported with its number, for example 16 gives
      // "OTHER (16)". The field is already loaded here because the switch above called
      // GetNetworkParameters.
      return "OTHER (" + _NetworkParameters.nodeType + ")";
    }

    /// <summary>
    /// The IP address of the machine's default DNS server.
    /// </summary>
    public string GetDnsServer()
    {
      return GetNetworkParameters().dnsServer;
    }

    /// <summary>
    /// The IP addresses of the other known DNS servers.
    /// </summary>
    public string GetOtherDnsServers()
    {
      return GetNetworkParameters().otherDNSServers;
    }

    /// <summary>
    /// Whether this machine is configured to use DNS.
    /// </summary>
    public bool IsDnsEnabled()
    {
      return GetNetworkParameters().dnsEnabled;
    }

    /// <summary>
    /// The number of network adapters found.
    /// </summary>
    public int GetAdapterCount()
    {
      // Counts the adapters loaded by the last RefreshAdapters call; it does not load them itself.
      return _Adapters.Size();
    }

    /// <summary>
    /// Selects the network adapter whose information is returned.
    /// </summary>
    public void SelectAdapter(int index)
    {
      // Also fails when no adapters were found, since then Size() is 0 and index 0 is out of
      // range.
      if (index < 0 || index >= _Adapters.Size())
      {
        throw new ProtocolException(310, "Adapter index out of range.");
      }
      _AdapterId = index;
      _CurrentAdapter = (AdapterDetails)_Adapters.GetItem(index);
    }

    /// <summary>
    /// The index of the current network adapter.
    /// </summary>
    public int GetSelectedAdapterIndex()
    {
      return _AdapterId;
    }

    /// <summary>
    /// The type of network adapter.
    /// </summary>
    public string GetAdapterType()
    {
      return GetCurrentAdapter().adapterType;
    }

    /// <summary>
    /// The name of this network adapter.
    /// </summary>
    public string GetAdapterName()
    {
      return GetCurrentAdapter().adapterName;
    }

    /// <summary>
    /// A description of this adapter.
    /// </summary>
    public string GetDescription()
    {
      return GetCurrentAdapter().description;
    }

    /// <summary>
    /// The MAC address of this adapter.
    /// </summary>
    public string GetPhysicalAddress()
    {
      return GetCurrentAdapter().physicalAddress;
    }

    /// <summary>
    /// The index of this network adapter.
    /// </summary>
    public int GetAdapterIndex()
    {
      return GetCurrentAdapter().index;
    }

    /// <summary>
    /// Whether this adapter has DHCP enabled.
    /// </summary>
    public bool IsDhcpEnabled()
    {
      return GetCurrentAdapter().dhcpEnabled;
    }

    /// <summary>
    /// The address of the DHCP server.
    /// </summary>
    public string GetDhcpServers()
    {
      return GetCurrentAdapter().dhcpServers;
    }

    /// <summary>
    /// The IPv4 address of this adapter.
    /// </summary>
    public string GetIpAddress()
    {
      return GetCurrentAdapter().ipAddress;
    }

    /// <summary>
    /// The IPv6 address of this adapter.
    /// </summary>
    public string GetIpV6Address()
    {
      return GetCurrentAdapter().ipV6Address;
    }

    /// <summary>
    /// The Subnet Mask of the current adapter.
    /// </summary>
    public string GetSubnetMask()
    {
      return GetCurrentAdapter().subnetMask;
    }

    /// <summary>
    /// The other IP addresses of this network adapter.
    /// </summary>
    public string GetOtherIpAddresses()
    {
      return GetCurrentAdapter().otherIpAddresses;
    }

    /// <summary>
    /// The gateways of this adapter.
    /// </summary>
    public string GetGateways()
    {
      return GetCurrentAdapter().gateways;
    }

    /// <summary>
    /// Whether adapter is using WINS server
    /// </summary>
    public bool UsesWins()
    {
      return GetCurrentAdapter().usesWins;
    }

    /// <summary>
    /// The primary WINS Server
    /// </summary>
    public string GetPrimaryWinsServer()
    {
      return GetCurrentAdapter().primaryWinsServer;
    }

    /// <summary>
    /// The secondary WINS Server
    /// </summary>
    public string GetSecondaryWinsServer()
    {
      return GetCurrentAdapter().secondaryWinsServer;
    }

    /// <summary>
    /// The Lease Obtained DateTime
    /// </summary>
    public string GetLeaseObtained()
    {
      return GetCurrentAdapter().leaseObtained.ToString();
    }

    /// <summary>
    /// The Lease Expires DateTime
    /// </summary>
    public string GetLeaseExpires()
    {
      return GetCurrentAdapter().leaseExpires.ToString();
    }

    /// <summary>
    /// The Adapter Zone Id
    /// </summary>
    public int GetZoneId()
    {
      return GetCurrentAdapter().zoneId;
    }

    /// <summary>
    /// The DNS Server(s) of this adapter.
    /// </summary>
    public string GetDnsServers()
    {
      return GetCurrentAdapter().dnsServers;
    }

    /// <summary>
    /// Returns the selected adapter, loading the adapters first if needed.
    /// </summary>
    private AdapterDetails GetCurrentAdapter()
    {
      // The first adapter read loads the list and selects adapter 0. It throws if loading fails or
      // if no adapter exists.
      if (_CurrentAdapter == null)
      {
        RefreshAdapters();
      }
      return _CurrentAdapter;
    }

    /// <summary>
    /// Retrieves the current network parameters via the IP Helper API.
    /// </summary>
    /// <returns></returns>
    private nsoftware.Sys.Internal.Public.NetworkParameters GetNetworkParameters()
    {
      if (IEngineAccess.IsMono())
      {
        string msg = "This functionality is not available on Mono.";
        throw new ProtocolException(702, msg);
      }

      // Loaded once and cached; ResetState clears the cache so the next call reads fresh values.
      if (_NetworkParameters == null)
      {
        _NetworkParameters = nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetNetworkParams();
      }
      return _NetworkParameters;
    }

    /// <summary>
    /// Sets up the _Adapters list to contain all Adapters.
    /// </summary>
    internal void RefreshAdapters()
    {
      if (IEngineAccess.IsMono())
      {
        string msg = "This functionality is not available on Mono.";
        throw new ProtocolException(702, msg);
      }

      // The list is cleared before the query, so a failed query leaves it empty rather than stale.
      _Adapters.Clear();
      IList adapterInfoEx = new ArrayList();
      try
      {
        nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetAdapterInfo(adapterInfoEx, _UseOldAPI);
      }
      catch (nsoftware.Sys.Internal.Public.CSystemException e)
      {
        throw new ProtocolException(310, "Adapter information is unavailable. Error: " + e.Message);
      }
      foreach (nsoftware.Sys.Internal.Public.AdapterInfo adapter in adapterInfoEx)
      {
        _Adapters.Add(new AdapterDetails(adapter));
      }
      // By default the first adapter is chosen.
      SelectAdapter(0);
    }

    /// <summary>
    /// Makes sure the same adapter stays selected after
    /// a DHCP release or renew.
    /// </summary>
    internal void ReselectAdapter()
    {
      // The name is captured before the refresh, because RefreshAdapters replaces _CurrentAdapter
      // with adapter 0.
      string CurrentAdapterName = _CurrentAdapter.adapterName;
      RefreshAdapters();

      // If no adapter with the old name remains after the refresh, adapter 0 stays selected.
      for (int i = 0; i < _Adapters.Count; i++)
      {
        if (((AdapterDetails)_Adapters[i]).adapterName.Equals(CurrentAdapterName))
        {
          SelectAdapter(i);
          return;
        }
      }
    }

    /// <summary>
    /// Clears the lookup results and reloads the adapters.
    /// </summary>
    internal void ResetState()
    {
      ipAddresses = hostName = resolvedAddress = "";
      _NetworkParameters = null;
      // Passing 0 removes every queued request, so pool threads that have not yet started see them
      // as cancelled and return.
      TrimRequests(0);
      RefreshAdapters();
    }

    /// <summary> 
    /// Sets the maximum number of queued DNS requests allowed.
    /// </summary>
    public void SetMaxRequests(int value)
    {
      object syncLock;
      System.Threading.Monitor.Enter(syncLock = fc);
      try
      {
        // The limit can only change while no requests are queued.
        if (_QueryQueue.Count > 0)
        {
          throw new ProtocolException(132, "Request queue must be empty for this operation.");
        }
        _MaxRequests = value;
      }
      finally
      {
        System.Threading.Monitor.Exit(syncLock);
      }
    }

    /// <summary> 
    /// Gets the maximum number of queued DNS requests allowed.
    /// </summary>
    public int GetMaxRequests()
    {
      return _MaxRequests;
    }

    /// <summary>
    /// Releases the lease on the Adapter from the DHCP Server.
    /// </summary>
    public void ReleaseDhcp()
    {
      if (_CurrentAdapter == null)
      {
        throw new ProtocolException(202, "You must select an adapter before calling DHCPRelease.");
      }
      if (!_CurrentAdapter.dhcpEnabled)
      {
        throw new ProtocolException(202, "The selected adapter does not support DHCP.");
      }
      _CurrentAdapter.ReleaseDhcpLease();
      // The lease change alters the adapter's addresses and lease times, so the list is reloaded
      // while the same adapter, matched by name, stays selected.
      ReselectAdapter();
    }

    /// <summary>
    /// Renews the lease on the Adapter from the DHCP Server.
    /// </summary>
    public void RenewDhcp()
    {
      if (_CurrentAdapter == null)
      {
        throw new ProtocolException(202, "You must select an adapter before calling DHCPRenew.");
      }
      if (!_CurrentAdapter.dhcpEnabled)
      {
        throw new ProtocolException(202, "This adapter does not support DHCP.");
      }
      _CurrentAdapter.RenewDhcpLease();
      ReselectAdapter();
    }

    /// <summary>
    /// Returns the MAC address of a remote host.
    /// </summary>
    public string GetMacAddress(string remoteAddress)
    {
      try
      {
        if (IEngineAccess.IsMono())
        {
          string msg = "This functionality is not available on Mono.";
          throw new ProtocolException(702, msg);
        }
        return nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetMacAddress(remoteAddress, _ARPAddress);
      }
      catch (nsoftware.Sys.Internal.Public.CSystemException e)
      {
        throw new ProtocolException(700, e.Message);
      }
    }
 
    /// <summary>
    /// Looks up the host name for the address specified and waits for the result.
    /// </summary>
    internal string ResolveHostName(string target)
    {
      return _Resolve(target, QueryHostName, true);
    }
    
    /// <summary>
    /// Looks up the address for the host specified and waits for the result.
    /// </summary>
    internal string ReverseLookup(string target)
    {
      return _Resolve(target, QueryAddress, true);
    }

    /// <summary>
    /// Queues a DNS lookup and, when sync is set, waits for it to complete.
    /// </summary>
    private string _Resolve(string hostname, int queryType, bool sync)
    {
      lock (fc)
      {
        // The check uses == rather than >=, so it relies on the queue never growing past
        // _MaxRequests.
        if (_QueryQueue.Count == _MaxRequests)
        {          
          throw new ProtocolException(131, "Request queue is full.");
        }
        // populate a request object to contain the inputs of the query.
        DnsRequest ri = new DnsRequest(hostname, queryType, ++_PendingRequests, sync);

        // put ri on the QueryQueue
        _QueryQueue.Add(ri);

        // dispatch a thread to perform the query
        ThreadPool.QueueUserWorkItem(_resolve_async_callback, ri);

        // block and wait for the query to complete if we are a sync query.
        if (sync)
        {
          // The lock on fc is held during this wait. The pool thread also takes fc before it sets
          // completed, so events are pumped on each pass while waiting.
          while (!ri.completed)
          {
            eG();  // still handle events while waiting.
          }
          A();
        }
        return ri.result;
      }
    }

    /// <summary>
    /// Strips the scope suffix that IPAddress.ToString adds to IPv6 addresses; for example
    /// "fe80::1%12" becomes "fe80::1".
    /// </summary>
    private static string _ToString(IPAddress addr)
    {
      string s = addr.ToString();
      int i = s.IndexOf("%");
      // The condition i > 0 leaves a string that starts with "%" unchanged.
      if (i > 0)
        s = s.Substring(0, i);
      return s;
    }

    /// <summary>
    /// Performs a queued DNS request on a pool thread.
    /// </summary>
    /// <param name="requestInfo"></param>
    private void _resolve_async(object requestInfo)
    {
      DnsRequest requestInfoObj = (DnsRequest)requestInfo;
      // check to see if the request wasn't cancelled.
      if (!_QueryQueue.Contains(requestInfoObj))
      {
        return; // this request has been cancelled.
      }

      // Perform the DNS query.
      IPHostEntry hostEntry = null;
      try
      {
        hostEntry = System.Net.Dns.GetHostEntry(requestInfoObj.target);
      }
      catch (Exception e)
      {
        string eDesc = "Could not resolve remote host: " + ProtocolException.T(e);
        ProtocolException ex = new ProtocolException(102, eDesc);
        _DnsQueryComplete(requestInfoObj, ex);
        return;
      }

      // IPv4 addresses are scanned first, so the primary resolved address is an IPv4 address when
      // one exists. Every address after the first goes into the space-separated list.
      IPAddress[] addressList = hostEntry.AddressList;
      string hostname = hostEntry.HostName;
      string ipAddress = "";
      StringBuilder ipAddressList = new StringBuilder();
      int i;
      for (i = 0; i < addressList.Length; i++)
      {
        if (addressList[i].AddressFamily == AddressFamily.InterNetwork)
        {
          if (BufferUtil.IsNullOrEmpty(ipAddress))
          {
            ipAddress = _ToString(addressList[i]);
          }
          else
          {
            if (ipAddressList.Length > 0)
            {
              ipAddressList.Append(" ");
            }
            ipAddressList.Append(_ToString(addressList[i]));
          }
        }
      }
      // The second pass adds the non-IPv4 addresses after all IPv4 ones. An IPv6 address becomes
      // the primary one only when no IPv4 address was found.
      for (i = 0; i < addressList.Length; i++)
      {
        if (addressList[i].AddressFamily != AddressFamily.InterNetwork)
        {
          if (BufferUtil.IsNullOrEmpty(ipAddress))
          {
            ipAddress = _ToString(addressList[i]);
          }
          else
          {
            if (ipAddressList.Length > 0)
            {
              ipAddressList.Append(" ");
            }
            ipAddressList.Append(_ToString(addressList[i]));
          }
        }
      }

      string ipAddressList2 = ipAddressList.ToString();
      string aliases2 = String.Join(" ", hostEntry.Aliases);
      
      // The shared results are replaced together under the lock, so the getters never see a mix of
      // two lookups.
      lock (fc)
      {
        this.hostName = hostname;
        this.resolvedAddress = ipAddress;
        this.aliases = aliases2;
        this.ipAddresses = ipAddressList2;
        switch (requestInfoObj.requestType)
        {
          // For a host name lookup the target is kept as the address and the looked-up name is the
          // result.
          case QueryHostName:
            this.resolvedAddress = requestInfoObj.target;
            requestInfoObj.result = this.hostName;
            break;
          // For an address lookup the target is kept as the host name and the first address is the
          // result.
          case QueryAddress:
            this.hostName = requestInfoObj.target;
            requestInfoObj.result = this.resolvedAddress;
            break;
        }
        _DnsQueryComplete(requestInfoObj, null);
      }
    }

    /// <summary>
    /// Finishes the request from the Query Queue.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="exception"></param>
    private void _DnsQueryComplete(DnsRequest request, ProtocolException exception)
    {
      // The error is passed to J before the request leaves the queue and before completion is
      // reported.
      if (exception != null) J(exception);
      lock (fc)
      {
        _QueryQueue.Remove(request);
      }
      // report that the request number has completed.
      NotifyCompletion(request.id, exception);
      // The isAsync flag holds the sync argument passed to _Resolve, so d runs for failed requests
      // that were waited on.
      if (exception != null && request.isAsync)
      {
        d(exception);
      }
      // This flag is set last because the waiting caller returns as soon as it sees it. On success
      // it runs while the pool thread holds fc.
      request.completed = true;
    }
    
    /// <summary>
    /// Queues a host name lookup for the address specified without waiting.
    /// </summary>
    internal void ResolveHostAsync(string target)
    {
      _Resolve(target, QueryHostName, false);
    }

    /// <summary>
    /// The address from the last completed lookup.
    /// </summary>
    internal string GetResolvedAddress()
    {
      lock (fc)
      {
        return resolvedAddress;
      }
    }

    /// <summary>
    /// A space delimited list of the aliases from the last completed lookup.
    /// </summary>
    internal string GetAliases()
    {
      lock (fc)
      {
        return aliases;
      }
    }

    /// <summary>
    /// Queues an address lookup for the host specified without waiting.
    /// </summary>
    internal void ReverseLookupAsync(string target)
    {
      _Resolve(target, QueryAddress, false);
    }

    /// <summary>
    /// The host name from the last completed lookup.
    /// </summary>
    internal string GetHostName()
    {
      lock (fc)
      {
        return hostName;
      }
    }

    /// <summary>
    /// Returns the hostname of the system. Retrieved by calling System.Net.Dns.GetHostName.
    /// </summary>
    internal string GetLocalHostName()
    {
      try
      {
        return System.Net.Dns.GetHostName();
      }
      catch (System.IO.IOException)
      {
        return "";
      }
    }

    /// <summary>
    /// A space delimited list of the other addresses from the last completed lookup.
    /// </summary>
    internal string GetIpAddresses()
    {
      lock (fc)
      {
        return ipAddresses;
      }
    }
    
    internal void TrimRequests(int aValue)
    {
      // A negative value clears the whole queue, the same as 0.
      bool remove = aValue >= 0;
      if (!remove) aValue = 0;
      object syncLock;
      System.Threading.Monitor.Enter(syncLock = fc);
      try
      {
        // The oldest requests are removed first, so the newest aValue requests stay queued.
        while (_QueryQueue.Count > aValue)
          _QueryQueue.RemoveAt(0);
      }
      finally
      {
          System.Threading.Monitor.Exit(syncLock);
      }
    }
    
    /// <summary>
    /// Number of pending DNS requests.
    /// </summary>
    /// <returns></returns>
    internal int GetPendingCount()
    {
      object syncLock;
      System.Threading.Monitor.Enter(syncLock = fc);
      try
      {
        return _QueryQueue.Count;
      }
      finally
      {
        System.Threading.Monitor.Exit(syncLock);
      }
    }
 
    /// <summary>
    /// Number of DNS requests made so far.
    /// </summary>
    /// <returns></returns>
    internal int GetRequestCount()
    {
      object syncLock;
      System.Threading.Monitor.Enter(syncLock = fc);
      try
      {
        return _PendingRequests;
      }
      finally
      {
        System.Threading.Monitor.Exit(syncLock);
      }
    }

    /// <summary>
    /// Gets the aliases of the current service.
    /// </summary>
    internal string GetServiceAliases()
    {
      return _Service;
    }

    /// <summary>
    /// Gets the name of the current service associated with the ServicePort.
    /// </summary>
    internal string GetServiceName()
    {
      return _ServiceName;
    }

    /// <summary>
    /// Sets the name of the current service associated with the ServicePort.  
    /// </summary>
    internal void SetServiceName(string lpszValue)
    {
      _ServiceName = lpszValue;
      nsoftware.Sys.Internal.Public.servent service = nsoftware.Sys.Internal.Public.Ws2_32.GetServiceByName(lpszValue, _Protocol);
      _Service = nsoftware.Sys.Internal.Public.Ws2_32.GetAliases(service);
      // The port, aliases and protocol are all taken from the service entry found for the name.
      // The protocol set beforehand narrows the search.
      _ServicePort = service.port;
      _Protocol = (service.protocol == null) ? "" : service.protocol;
    }

    /// <summary>
    /// Gets the Port of the current service associated with the associated name. 
    /// </summary>
    internal int GetServicePort()
    {
      return _ServicePort;
    }

    /// <summary>
    /// Sets the Port of the current service associated with the associated name. 
    /// </summary>
    internal void SetServicePort(int anInt)
    {
      _ServicePort = anInt;
      nsoftware.Sys.Internal.Public.servent service = nsoftware.Sys.Internal.Public.Ws2_32.GetServiceByPort(anInt, _Protocol);
      _Service = nsoftware.Sys.Internal.Public.Ws2_32.GetAliases(service);
      // A null name or protocol from the lookup is stored as an empty string.
      _ServiceName = (service.name == null) ? "" : service.name;
      _Protocol = (service.protocol == null) ? "" : service.protocol;
    }

    /// <summary>
    /// The 'Protocol' applied to the current service (name, or port number).
    /// </summary>
    internal string GetProtocolName()
    {
      return _Protocol;
    }

    /// <summary>
    /// The 'Protocol' applied to the current service via associated port or name.
    /// </summary>
    internal void SetProtocolName(string lpszValue)
    {
      _Protocol = lpszValue;
    }
    #endregion

    internal void NotifyCompletion(int requestNumber, ProtocolException dT)
    {
      if (_myDns != null)
      {
        // Completion is reported only when base.o is null, which is the same condition the packet
        // receiver checks before it fires events.
        if (base.o == null)
        {
          if (dT != null)
          {
            _myDns.FireRequestComplete(requestNumber, dT.e(), dT.f());
          }
          else
          {
            _myDns.FireRequestComplete(requestNumber, 0, "OK");
          }
        }
      }
    }

    #region Base class call-throughs
    public override void FireError(int ErrorCode, string Description)
    {
      if (_myDns != null)
      {
        _myDns.FireError(ErrorCode, Description);
      }
    }
    #endregion
  }

  internal sealed class DnsRequest
  {
    public int requestType;
    public string target;
    public int id;
    public bool completed = false;
    public bool isAsync;
    public string result;

    /// <summary>
    /// The last argument is stored as isAsync. The lookups that are waited on pass true for it.
    /// </summary>
    public DnsRequest(string lpszRequestString, int nQueryType, int aRequestNumber, bool isThrowable)
    {
      target = lpszRequestString;
      requestType = nQueryType;
      id = aRequestNumber;
      isAsync = isThrowable;
    }
  }
}
