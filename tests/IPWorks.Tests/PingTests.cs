using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Ping and Ipmonitor against this machine's own IP stack on 127.0.0.1 (raw sockets; run as root).
  public class PingTests {
    [Fact]
    public void PingHostEchoesLoopback() {
      Ping ping = Licensed.Pass(new Ping());
      var responses = new List<PingResponseEventArgs>();
      ping.OnResponse += (s, e) => responses.Add(e);
      ping.PacketSize = 100;
      ping.TimeToLive = 32;
      ping.TypeOfService = 16;
      ping.Timeout = 5;
      ping.PingHost("127.0.0.1");
      ping.PingHost("127.0.0.1");
      Assert.Equal(2, responses.Count);
      Assert.Equal(2, ping.RequestId);
      Assert.Equal(ping.RequestId, responses[1].RequestId);
      Assert.Equal("127.0.0.1", ping.ResponseSource);
      Assert.Equal("127.0.0.1", responses[1].ResponseSource);
      Assert.InRange(ping.ResponseTime, 0, 5000);
      Assert.False(ping.Active);
    }

    [Fact]
    public void SilentHostTimesOutThroughOnError() {
      // 239.255.0.9 leaves through lo (the interface of LocalHost 127.0.0.1), and the kernel
      // does not answer echo requests to a multicast address.
      Ping ping = Licensed.Pass(new Ping());
      var errors = new List<PingErrorEventArgs>();
      int responses = 0;
      ping.OnError += (s, e) => errors.Add(e);
      ping.OnResponse += (s, e) => responses++;
      ping.LocalHost = "127.0.0.1";
      ping.Timeout = 1;
      ping.PingHost("239.255.0.9");
      Assert.Equal(0, responses);
      Assert.Single(errors);
      Assert.Equal(201, errors[0].ErrorCode);
      Assert.Equal("", ping.ResponseSource);
    }

    [Fact]
    public void WakeOnLANSendsMagicPacket() {
      using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9))) {
        listener.Client.ReceiveTimeout = 5000;
        Ping ping = Licensed.Pass(new Ping());
        ping.WakeOnLAN("127.0.0.1", "00:1A-2b:3C:4d:5E");
        IPEndPoint from = null;
        byte[] got = listener.Receive(ref from);
        Assert.Equal(102, got.Length);
        for (int i = 0; i < 6; i++) Assert.Equal(0xFF, got[i]);
        byte[] mac = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
        for (int i = 6; i < 102; i++) Assert.Equal(mac[i % 6], got[i]);
        Assert.Throws<IPWorksPingException>(() => ping.WakeOnLAN("127.0.0.1", "00:1A:2B:3C:4D"));
      }
    }

    [Fact]
    public void IpmonitorListsLocalAddresses() {
      Ipmonitor mon = Licensed.Pass(new Ipmonitor());
      var addresses = new List<string>();
      mon.OnIPAddress += (s, e) => addresses.Add(e.IpAddress);
      mon.ListIPAddresses();
      Assert.Contains("127.0.0.1", addresses);
    }

    [Fact]
    public void IpmonitorCaptureNeedsReceiveAll() {
      // Capture switches the raw socket to SIO_RCVALL, a Winsock-only control: the Linux kernel
      // has no such ioctl (ENOTTY), so Active=true fails with 202 and the monitor stays inactive.
      Ipmonitor mon = Licensed.Pass(new Ipmonitor());
      mon.LocalHost = "127.0.0.1";
      IPWorksIpmonitorException e = Assert.Throws<IPWorksIpmonitorException>(() => mon.Active = true);
      Assert.Equal(202, e.Code);
      Assert.False(mon.Active);
    }
  }
}
