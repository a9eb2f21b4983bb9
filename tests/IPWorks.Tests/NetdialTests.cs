using System;
using System.Collections.Generic;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Remote access is Windows-only: the engine runs against the in-memory RAS stand-in in stubs/
  // (a process-wide phonebook, a modem and a VPN port; dials step through to connected). No peer.
  public class NetdialTests {
    const int Connected = 0x2000, Disconnected = 0x2001;

    static string NewName() { return "test-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

    static Netdial Create(string name, string number, bool allowOverride = false) {
      var nd = Licensed.Pass(new Netdial());
      if (allowOverride) nd.Config("AllowEntryOverride=true");
      nd.PhonebookEntry = name;
      nd.EntryPhoneNumber = number;
      nd.EntryDeviceName = "Standard Modem";
      nd.EntryIPAddress = "10.1.2.3";
      nd.EntryDNSServer = "10.0.0.53";
      nd.User = "joe";
      nd.Password = "secret";
      nd.CreateEntry();
      return nd;
    }

    static List<string> Phonebook(Netdial nd) {
      var names = new List<string>();
      Netdial.OnPhonebookEntryHandler h = (s, e) => names.Add(e.Entry);
      nd.OnPhonebookEntry += h;
      nd.ListPhonebook();
      nd.OnPhonebookEntry -= h;
      return names;
    }

    static List<NetdialConnectedEntryEventArgs> Connections(Netdial nd) {
      var list = new List<NetdialConnectedEntryEventArgs>();
      Netdial.OnConnectedEntryHandler h = (s, e) => list.Add(e);
      nd.OnConnectedEntry += h;
      nd.ListConnections();
      nd.OnConnectedEntry -= h;
      return list;
    }

    [Fact]
    public void CreatesListsReadsAndDeletesAnEntry() {
      string name = NewName();
      Create(name, "5551234");
      var nd = Licensed.Pass(new Netdial());
      Assert.Contains(name, Phonebook(nd));
      nd.PhonebookEntry = name;
      Assert.Equal("5551234", nd.EntryPhoneNumber);
      Assert.Equal("Standard Modem", nd.EntryDeviceName);
      Assert.Equal("10.1.2.3", nd.EntryIPAddress);
      Assert.Equal("10.0.0.53", nd.EntryDNSServer);
      Assert.Equal("", nd.EntryWINSServer);
      nd.DeleteEntry();
      Assert.DoesNotContain(name, Phonebook(nd));
    }

    [Fact]
    public void ExistingEntryIsReplacedOnlyWithAllowEntryOverride() {
      string name = NewName();
      var nd = Create(name, "111");
      nd.EntryPhoneNumber = "222";
      var ex = Assert.Throws<IPWorksNetdialException>(() => nd.CreateEntry());
      Assert.Equal(302, ex.Code);
      Create(name, "333", true);
      nd.PhonebookEntry = name;
      Assert.Equal("333", nd.EntryPhoneNumber);
      nd.DeleteEntry();
    }

    [Fact]
    public void ListsDevices() {
      var nd = Licensed.Pass(new Netdial());
      var devices = new List<string>();
      nd.OnDevice += (s, e) => devices.Add(e.DeviceName + "|" + e.DeviceType);
      nd.ListDevices();
      Assert.Equal(new[] { "Standard Modem|modem", "WAN Miniport (PPTP)|vpn" }, devices);
    }

    [Fact]
    public void ConnectsListsAndDisconnects() {
      string name = NewName();
      Create(name, "5551234");
      var nd = Licensed.Pass(new Netdial());
      var status = new List<NetdialStatusEventArgs>();
      nd.OnStatus += (s, e) => status.Add(e);
      nd.PhonebookEntry = name;
      nd.Connect();
      Assert.Equal(0, status[0].Operation);
      Assert.Equal(Connected, status[status.Count - 1].Operation);
      Assert.Equal("connected", status[status.Count - 1].OperationDescription);
      Assert.All(status, e => Assert.Equal(0, e.StatusCode));
      Assert.NotEqual(IntPtr.Zero, (IntPtr) nd.Handle);

      var mine = Connections(nd).FindAll(c => c.Entry == name);
      Assert.Single(mine);
      Assert.Equal(nd.Handle, mine[0].Handle);
      Assert.Equal("Standard Modem", mine[0].DeviceName);
      Assert.Equal("connected", mine[0].StatusDescription);

      status.Clear();
      nd.Disconnect();
      Assert.Equal(Disconnected, status[status.Count - 1].Operation);
      Assert.Equal(IntPtr.Zero, (IntPtr) nd.Handle);
      Assert.DoesNotContain(Connections(nd), c => c.Entry == name);
      nd.DeleteEntry();
    }

    [Fact]
    public void DialsANumberWithoutAnEntry() {
      var nd = Licensed.Pass(new Netdial());
      nd.PhoneNumber = "5559876";
      nd.Connect();
      Assert.Contains(Connections(nd), c => c.Entry == ".5559876" && c.Handle.Equals(nd.Handle));
      nd.Disconnect();
      Assert.DoesNotContain(Connections(nd), c => c.Entry == ".5559876");
    }

    [Fact]
    public void MissingEntryFailsToConnectAndToDelete() {
      var nd = Licensed.Pass(new Netdial());
      nd.PhonebookEntry = NewName();
      var ex = Assert.Throws<IPWorksNetdialException>(() => nd.Connect());
      Assert.Equal(623, ex.Code);
      Assert.Equal(IntPtr.Zero, (IntPtr) nd.Handle);
      Assert.True(nd.Idle);
      Assert.Equal(623, Assert.Throws<IPWorksNetdialException>(() => nd.DeleteEntry()).Code);
      Assert.Equal(623, Assert.Throws<IPWorksNetdialException>(() => nd.ShowDialDialog()).Code);
    }

    // An entry with no number fails while dialing (reported through the callback), unless
    // OverrideEntrySetting lets the component's PhoneNumber stand in.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EntryWithoutNumberDialsOnlyWithOverride(bool overrideEntry) {
      string name = NewName();
      var nd = Create(name, "");
      nd.Config("OverrideEntrySetting=" + overrideEntry);
      nd.PhoneNumber = "5550000";
      var status = new List<int>();
      nd.OnStatus += (s, e) => status.Add(e.Operation);
      if (overrideEntry) {
        nd.Connect();
        Assert.Equal(Connected, status[status.Count - 1]);
        nd.Disconnect();
      } else {
        var ex = Assert.Throws<IPWorksNetdialException>(() => nd.Connect());
        Assert.Equal(303, ex.Code);
        Assert.Contains("749", ex.Message);
        Assert.DoesNotContain(Connected, status);
        Assert.Equal(IntPtr.Zero, (IntPtr) nd.Handle);
      }
      Assert.DoesNotContain(Connections(nd), c => c.Entry == name);
      nd.DeleteEntry();
    }

    // Interrupt from OnStatus hangs the dial up before it connects: no error, no connection left.
    [Fact]
    public void InterruptStopsTheDial() {
      string name = NewName();
      var nd = Create(name, "5551234");
      var status = new List<int>();
      nd.OnStatus += (s, e) => { status.Add(e.Operation); if (e.Operation == 2) nd.Interrupt(); };
      nd.Connect();
      Assert.DoesNotContain(Connected, status);
      Assert.Equal(Disconnected, status[status.Count - 1]);
      Assert.Equal(IntPtr.Zero, (IntPtr) nd.Handle);
      Assert.DoesNotContain(Connections(nd), c => c.Entry == name);
      nd.DeleteEntry();
    }

    // The dialog gives no handle back: the connection is found through ListConnections.
    [Fact]
    public void DialDialogConnectsWithoutAHandle() {
      string name = NewName();
      var nd = Create(name, "5551234");
      nd.ShowDialDialog();
      Assert.Equal(IntPtr.Zero, (IntPtr) nd.Handle);
      var mine = Connections(nd).Find(c => c.Entry == name);
      nd.Handle = mine.Handle;
      nd.Disconnect();
      Assert.DoesNotContain(Connections(nd), c => c.Entry == name);
      nd.DeleteEntry();
    }
  }
}
