using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Dns and MxLookup against dnsmasq on 127.0.0.1:15353 (tests/peers/dns.sh), authoritative for
  // example.test; port 15399 has no listener and stands for a silent server.
  public class DnsTests {
    /// <summary>
    /// Silent must stay a port nothing listens on, so a query sent there gets no reply and can only
    /// end through Timeout.
    /// </summary>
    const int Port = 15353, Silent = 15399;

    /// <summary>
    /// Timeout 5 keeps a test from hanging when the peer is down. When a list is given, it collects
    /// every OnResponse event, so a test can count the answers.
    /// </summary>
    static Dns NewDns(DnsQueryTypes type, List<DnsResponseEventArgs> responses = null) {
      var dns = Licensed.Pass(new Dns());
      dns.DNSServer = "127.0.0.1";
      dns.DNSPort = Port;
      dns.QueryType = type;
      dns.Timeout = 5;
      if (responses != null) dns.OnResponse += (s, e) => responses.Add(e);
      return dns;
    }

    static MxLookup NewMx(List<MxResponseEventArgs> responses) {
      var mx = Licensed.Pass(new MxLookup());
      mx.DNSServer = "127.0.0.1";
      mx.DNSPort = Port;
      mx.Timeout = 5;
      mx.OnResponse += (s, e) => responses.Add(e);
      return mx;
    }

    [Theory]
    [InlineData(DnsQueryTypes.qtAddress, "www.example.test", "ADDRESS", "127.0.0.10")]
    [InlineData(DnsQueryTypes.qtAAAA, "www.example.test", "ADDRESS", "fd00::10")]
    [InlineData(DnsQueryTypes.qtAAAA, "v6.example.test", "ADDRESS", "fd00::7:0:0:0:21")]   // fd00:0:0:7::21
    [InlineData(DnsQueryTypes.qtMX, "example.test", "EXCHANGE", "mail1.example.test")]
    [InlineData(DnsQueryTypes.qtText, "example.test", "TXT", "v=spf1 -all")]
    [InlineData(DnsQueryTypes.qtSRV, "_sip._udp.example.test", "PORT", "5060")]
    [InlineData(DnsQueryTypes.qtCName, "alias.example.test", "CNAME", "www.example.test")]
    [InlineData(DnsQueryTypes.qtSOA, "example.test", "MNAME", "ns.example.test")]
    [InlineData(DnsQueryTypes.qtNS, "example.test", "DNAME", "ns.example.test")]
    [InlineData(DnsQueryTypes.qtPointer, "10.0.0.127.in-addr.arpa", "PTRDNAME", "www.example.test")]
    [InlineData(DnsQueryTypes.qtRevLookup, "127.0.0.10", "PTRDNAME", "www.example.test")]
    [InlineData(DnsQueryTypes.qtRevLookup, "fd00::10", "PTRDNAME", "www.example.test")]
    public void QueriesEachRecordType(DnsQueryTypes type, string domain, string field, string expected) {
      var responses = new List<DnsResponseEventArgs>();
      var dns = NewDns(type, responses);
      dns.Query(domain);
      var e = Assert.Single(responses);
      // The first query of a new component carries request id 1. Afterwards the component's
      // RequestId already holds 2, the id of the next query.
      Assert.Equal(1, e.RequestId);
      Assert.Equal(0, e.StatusCode);
      Assert.True(e.Authoritative);
      Assert.Equal(0, dns.StatusCode);
      Assert.Equal("OK", dns.Status);
      Assert.Equal(2, dns.RequestId);
      var record = dns.Records[0];
      // A reverse lookup takes a plain address and answers with a PTR record. For every other
      // type, the query type is cast straight to the record type, so the test relies on both enums
      // sharing their numbers.
      Assert.Equal(type == DnsQueryTypes.qtRevLookup ? DNSRecordTypes.rtPointer : (DNSRecordTypes)type, record.RecordType);
      // Every record the peer serves for example.test is expected to carry a TTL of 600.
      Assert.Equal(600, record.TTL);
      Assert.Equal(expected, dns.GetFieldValue(0, field));
    }

    [Fact]
    public void NaptrFieldsAreCharacterStringsAndAName() {
      var dns = NewDns(DnsQueryTypes.qtNAPTR);
      dns.Query("desk.example.test");
      Assert.Equal("10", dns.GetFieldValue(0, "ORDER"));
      Assert.Equal("20", dns.GetFieldValue(0, "PRIORITY"));
      Assert.Equal("U", dns.GetFieldValue(0, "FLAGS"));
      Assert.Equal("E2U+sip", dns.GetFieldValue(0, "SERVICES"));
      Assert.Equal("!^.*$!sip:desk@example.test!", dns.GetFieldValue(0, "REGEXP"));
      // This record rewrites through REGEXP, so its REPLACEMENT name reads as empty.
      Assert.Equal("", dns.GetFieldValue(0, "REPLACEMENT"));
    }

    [Fact]
    public void ReadsAnswerAndAuthoritySectionsByField() {
      var dns = NewDns(DnsQueryTypes.qtMX);
      dns.Query("example.test");
      Assert.Equal(2, dns.Records.Count);
      // Two fields of one record read by name, then the record's own bytes.
      Assert.Equal("20", dns.GetFieldValue(1, "PREFERENCE"));
      // Field names match without regard to case.
      Assert.Equal("mail2.example.test", dns.GetFieldValue(1, "exchange"));
      dns.QueryType = DnsQueryTypes.qtAddress;
      dns.Query("www.example.test");
      Assert.Equal(new byte[] { 127, 0, 0, 10 }, dns.Records[0].RecordDataB);
      // Changing RecordSource shows another section of the same answer without a new query.
      dns.RecordSource = DnsRecordSources.rsNameServerSection;
      Assert.Equal(DNSRecordTypes.rtNS, dns.Records[0].RecordType);
      Assert.Equal("ns.example.test", dns.GetFieldValue(0, "DNAME"));
      dns.RecordSource = DnsRecordSources.rsAdditionalRecordsSection;
      // This answer carries nothing in the additional section.
      Assert.Empty(dns.Records);
    }

    [Theory]
    [InlineData(2, DnsQueryTypes.qtMX, "example.test", 2)]   // always TCP
    [InlineData(0, DnsQueryTypes.qtText, "big.example.test", 3)]   // UDP, truncated, asked again over TCP
    public void QueriesOverTcp(int connectionMode, DnsQueryTypes type, string domain, int count) {
      var dns = NewDns(type);
      // Config takes "name=value". ConnectionMode 0 is UDP with a TCP retry on truncation; 2 is
      // TCP only.
      dns.Config("ConnectionMode=" + connectionMode);
      dns.Query(domain);
      Assert.Equal(0, dns.StatusCode);
      Assert.Equal(count, dns.Records.Count);
    }

    [Fact]
    public void NonexistentNameGivesNameError() {
      var responses = new List<DnsResponseEventArgs>();
      var dns = NewDns(DnsQueryTypes.qtAddress, responses);
      dns.Query("nosuch.example.test");
      // Status 3 is the DNS name-error response code. It reaches the event and the component
      // alike.
      Assert.Equal(3, Assert.Single(responses).StatusCode);
      Assert.Equal(3, dns.StatusCode);
      Assert.Equal("Name error", dns.Status);
      Assert.Empty(dns.Records);
      dns.RecordSource = DnsRecordSources.rsNameServerSection;
      // With no answer records, the authority section still carries the zone's SOA.
      Assert.Equal(DNSRecordTypes.rtSOA, dns.Records[0].RecordType);
    }

    [Fact]
    public void SilentServerTimesOutAndNextQueryWorks() {
      var dns = NewDns(DnsQueryTypes.qtAddress);
      dns.DNSPort = Silent;
      dns.Timeout = 1;
      var ex = Assert.Throws<IPWorksDnsException>(() => dns.Query("www.example.test"));
      // 201 is the timeout error. The component must stay usable afterwards, as the next query
      // shows.
      Assert.Equal(201, ex.Code);
      dns.DNSPort = Port;
      dns.Query("www.example.test");
      Assert.Equal("127.0.0.10", dns.GetFieldValue(0, "ADDRESS"));
    }

    [Fact]
    public void ZeroTimeoutAnswersThroughTheEvent() {
      var dns = NewDns(DnsQueryTypes.qtAddress);
      // With Timeout 0, Query does not wait for the answer. The result arrives through OnResponse,
      // so the test blocks on the event for up to 5 s.
      dns.Timeout = 0;
      var done = new ManualResetEvent(false);
      string domain = null;
      dns.OnResponse += (s, e) => { domain = e.Domain; done.Set(); };
      dns.Query("www.example.test");
      Assert.True(done.WaitOne(5000));
      Assert.Equal("www.example.test", domain);
      Assert.Equal("127.0.0.10", dns.GetFieldValue(0, "ADDRESS"));
    }

    // Interrupt from another thread ends a call that waits for an answer with error 302, long before
    // its timeout. Dns and Netclock ask a UDP socket of the test that never answers; Ping asks
    // 239.255.0.9 through lo, which the kernel does not answer (as in PingTests).
    [Theory]
    [InlineData("Dns")]
    [InlineData("Netclock")]
    [InlineData("Ping")]
    public void InterruptEndsWaitingCall(string component) {
      // Binding to port 0 lets the system choose a free port. The socket is never read, so a query
      // sent there is never answered.
      using (var silent = new UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0))) {
        int port = ((System.Net.IPEndPoint) silent.Client.LocalEndPoint).Port;
        Action call, interrupt;
        if (component == "Dns") {
          var dns = NewDns(DnsQueryTypes.qtAddress);
          dns.DNSPort = port;
          // Timeout 30 is far above the 10 s bound checked below, so only Interrupt can end the
          // call in time.
          dns.Timeout = 30;
          call = () => dns.Query("www.example.test");
          interrupt = dns.Interrupt;
        } else if (component == "Netclock") {
          var n = Licensed.Pass(new Netclock());
          n.TimeServer = "127.0.0.1";
          n.TimePort = port;
          n.Timeout = 30;
          call = n.GetTime;
          interrupt = n.Interrupt;
        } else {
          var p = Licensed.Pass(new Ping());
          p.LocalHost = "127.0.0.1";
          p.Timeout = 30;
          call = () => p.PingHost("239.255.0.9");
          interrupt = p.Interrupt;
        }
        var watch = Stopwatch.StartNew();
        // The timer fires once after 500 ms, because its period is Timeout.Infinite. Disposing it
        // afterwards stops any late firing.
        using (new Timer(_ => interrupt(), null, 500, Timeout.Infinite)) {
          Assert.Equal(302, Assert.ThrowsAny<IPWorksException>(call).Code);
        }
        Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
      }
    }

    [Fact]
    public void RejectsBadServerIndexFieldAndSource() {
      var dns = Licensed.Pass(new Dns());
      // A component with none of NewDns's settings refuses to query and raises 224.
      Assert.Equal(224, Assert.Throws<IPWorksDnsException>(() => dns.Query("example.test")).Code);
      dns = NewDns(DnsQueryTypes.qtAddress);
      dns.Query("www.example.test");
      // The answer holds one record, so index 1 is out of range (220). An A record has no TXT
      // field (221).
      Assert.Equal(220, Assert.Throws<IPWorksDnsException>(() => dns.GetFieldValue(1, "ADDRESS")).Code);
      Assert.Equal(221, Assert.Throws<IPWorksDnsException>(() => dns.GetFieldValue(0, "TXT")).Code);
      // A value outside the named sources is refused when set (222).
      Assert.Equal(222, Assert.Throws<IPWorksDnsException>(() => dns.RecordSource = (DnsRecordSources)3).Code);
    }

    [Fact]
    public void MxLookupResolvesMailServers() {
      var responses = new List<MxResponseEventArgs>();
      var mx = NewMx(responses);
      // Resolve takes a mail address and looks up the MX records of its domain. MailServer is the
      // first exchange the server returns.
      mx.Resolve("user@example.test");
      Assert.Equal("mail1.example.test", mx.MailServer);
      Assert.Equal("OK", mx.Status);
      // One event fires per MX record, here two.
      Assert.Equal(2, responses.Count);
      foreach (var e in responses) {
        Assert.Equal("example.test", e.Domain);
        Assert.Equal(600, e.TimeToLive);
        Assert.True(e.Authoritative);
      }
      Assert.Equal("mail2.example.test", responses[1].MailServer);
      Assert.Equal(20, responses[1].Precedence);
    }

    [Theory]
    [InlineData("user@nosuch.example.test", 3, "Name error")]
    [InlineData("user@www.example.test", 100, "No mail servers were found.")]
    public void MxLookupReportsNoMailServer(string address, int status, string description) {
      var responses = new List<MxResponseEventArgs>();
      var mx = NewMx(responses);
      mx.Resolve(address);
      var e = Assert.Single(responses);
      // Substring(5) drops "user@", leaving the domain that was queried.
      Assert.Equal(address.Substring(5), e.Domain);
      Assert.Equal(status, e.StatusCode);
      Assert.Equal(description, mx.Status);
      // An existing name without MX records gives status 100. Both failure cases leave MailServer
      // empty.
      Assert.Equal("", mx.MailServer);
    }

    [Fact]
    public void MxLookupTimesOutOnSilentServer() {
      var mx = NewMx(new List<MxResponseEventArgs>());
      mx.DNSPort = Silent;
      mx.Timeout = 1;
      // MxLookup reports the timeout with the same 201 code, through its own exception type.
      Assert.Equal(201, Assert.Throws<IPWorksMxException>(() => mx.Resolve("user@example.test")).Code);
    }
  }
}
