using System.Collections.Generic;
using System.Threading;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  public class IpinfoTests {
    [Fact]
    public void ResolvesNamesBothWays() {
      // Ipinfo's own code passes the licence check under Mono: no rtk_pass is set here.
      var ipinfo = new Ipinfo();
      // Both directions rely on the localhost entry in /etc/hosts.
      Assert.Equal("127.0.0.1", ipinfo.ResolveName("localhost"));
      Assert.Equal("localhost", ipinfo.ResolveAddress("127.0.0.1"));
    }

    // Lookups stay on this machine: only /etc/hosts names, and 0.0.0.0, which the resolver
    // refuses before any query.
    [Theory]
    [InlineData(false, "localhost", "127.0.0.1", "localhost")]
    [InlineData(true, "127.0.0.1", "127.0.0.1", "localhost")]
    public void ResolvesAsynchronouslyThroughTheEvent(bool byAddress, string target, string address, string name) {
      var ipinfo = Licensed.Pass(new Ipinfo());
      var done = new ManualResetEvent(false);
      IpinfoRequestCompleteEventArgs completed = null;
      ipinfo.OnRequestComplete += (s, e) => { completed = e; done.Set(); };
      // Setting either property starts an asynchronous lookup, and its completion fills in the
      // other property.
      if (byAddress) ipinfo.HostAddress = target; else ipinfo.HostName = target;
      Assert.True(done.WaitOne(5000));
      // RequestId still names the request that just completed.
      Assert.Equal(ipinfo.RequestId, completed.RequestId);
      Assert.Equal(0, completed.StatusCode);
      Assert.Equal(0, ipinfo.PendingRequests);
      Assert.Equal(address, ipinfo.HostAddress);
      Assert.Equal(name, ipinfo.HostName);
    }

    [Fact]
    public void FailedLookupThrowsOrCompletesWithError() {
      var ipinfo = Licensed.Pass(new Ipinfo());
      var errors = new List<int>();
      var completed = new List<int>();
      var done = new ManualResetEvent(false);
      ipinfo.OnError += (s, e) => errors.Add(e.ErrorCode);
      // The failed synchronous ResolveName also fires RequestComplete and Error, so the
      // asynchronous lookup brings each list to two.
      ipinfo.OnRequestComplete += (s, e) => { completed.Add(e.StatusCode); if (completed.Count == 2) done.Set(); };
      Assert.Equal(102, Assert.Throws<IPWorksIpinfoException>(() => ipinfo.ResolveName("0.0.0.0")).Code);
      ipinfo.HostName = "0.0.0.0";
      Assert.True(done.WaitOne(5000));
      Assert.Equal(new[] { 102, 102 }, completed);
      Assert.Equal(new[] { 102, 102 }, errors);
      // After both failures the component still resolves names.
      Assert.Equal("127.0.0.1", ipinfo.ResolveName("localhost"));
    }

    [Fact]
    public void FindsServicesByNameAndPort() {
      var ipinfo = Licensed.Pass(new Ipinfo());
      ipinfo.ServiceName = "smtp";
      Assert.Equal(25, ipinfo.ServicePort);
      Assert.Equal("tcp", ipinfo.ServiceProtocol);
      Assert.Equal("mail", ipinfo.ServiceAliases);
      // The protocol is set before the port so that the port lookup is made for udp.
      ipinfo.ServiceProtocol = "udp";
      ipinfo.ServicePort = 53;
      Assert.Equal("domain", ipinfo.ServiceName);
      Assert.Equal("udp", ipinfo.ServiceProtocol);
    }
  }
}
