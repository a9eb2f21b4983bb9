using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer from tests/peers/smpp.sh: the SMSC stand-in stubs/servers/smsc_server.py, SMPP on TCP 18400
  // and CIMD2 on TCP 18401, account smppuser/secret; accepted messages are logged to
  // /tmp/ipworks-smsc.log as "id|source|dest|data_coding|hex(text)".
  public class SmppTests {
    const string Log = "/tmp/ipworks-smsc.log";

    /// <summary>
    /// Lowercase hex with no separators, matching the SMSC log; { 0, 1, 2, 255 } gives "000102ff".
    /// </summary>
    static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", "").ToLower(); }
    static string Hex(string s) { return Hex(Encoding.UTF8.GetBytes(s)); }

    /// <summary>
    /// Polls 50 times at 100 ms, about 5 s. It returns null on timeout so the caller's Assert.Equal
    /// fails rather than hangs. The log is shared by every test, so lines are matched by their
    /// unique message id prefix.
    /// </summary>
    static string WaitForLine(string start) {
      for (int i = 0; i < 50; i++) {
        if (File.Exists(Log)) {
          string line = File.ReadAllLines(Log).FirstOrDefault(l => l.StartsWith(start));
          if (line != null) return line;
        }
        Thread.Sleep(100);
      }
      return null;
    }

    /// <summary>
    /// Same bounded wait, but it never fails itself; the assertion that follows reports a timeout.
    /// </summary>
    static void WaitFor(Func<bool> done) {
      for (int i = 0; i < 50 && !done(); i++) Thread.Sleep(100);
    }

    static Smpp NewSmpp(SmppProtocols protocol = SmppProtocols.smppSMPP) {
      var smpp = Licensed.Pass(new Smpp());
      smpp.SMPPServer = "127.0.0.1";
      smpp.SMPPPort = protocol == SmppProtocols.smppSMPP ? 18400 : 18401;
      smpp.Protocol = protocol;
      smpp.Timeout = 10;
      return smpp;
    }

    [Theory]
    [InlineData(SmppSMPPVersions.smppVersion50, 9)]
    [InlineData(SmppSMPPVersions.smppVersion34, 9)] // bind_transceiver
    [InlineData(SmppSMPPVersions.smppVersion33, 2)] // 3.3 has no transceiver: bind_transmitter
    public void BindsSendsAndUnbinds(SmppSMPPVersions version, int bindId) {
      var smpp = NewSmpp();
      smpp.SMPPVersion = version;
      var events = new List<string>();
      var trail = new List<string>();
      smpp.OnConnected += (s, e) => { lock (events) events.Add("connected " + e.StatusCode); };
      smpp.OnConnectionStatus += (s, e) => { lock (events) events.Add(e.ConnectionEvent); };
      smpp.OnDisconnected += (s, e) => { lock (events) events.Add("disconnected"); };
      // Direction 0 is a PDU sent and 1 a PDU received, as the expected trail below shows.
      smpp.OnPITrail += (s, e) => trail.Add(e.Direction + " " + e.CommandDescription + " " + e.CommandStatus);
      smpp.Connect("smppuser", "secret");
      Assert.True(smpp.Connected);
      smpp.SenderAddress = "5550001";
      smpp.AddRecipient(0, "5551234");
      string id = smpp.SendMessage("Hello " + version);
      Assert.Equal(id, smpp.MessageId);
      Assert.Equal(id + "|5550001|5551234|0|" + Hex("Hello " + version), WaitForLine(id + "|"));
      smpp.Disconnect();
      Assert.False(smpp.Connected);
      string[] seen;
      lock (events) seen = events.ToArray();
      Assert.Equal(new[] { "RemoteHostConnected", "connected 0", "RemoteHostDisconnected", "disconnected" }, seen);
      // The bind, submit and unbind must each be answered with ESME_ROK, in exactly this order.
      Assert.Equal(new[] { "0 " + (bindId == 9 ? "bind_transceiver" : "bind_transmitter") + " ESME_ROK", "1 " + (bindId == 9 ? "bind_transceiver" : "bind_transmitter") + "_resp ESME_ROK",
        "0 submit_sm ESME_ROK", "1 submit_sm_resp ESME_ROK", "0 unbind ESME_ROK", "1 unbind_resp ESME_ROK" }, trail.ToArray());
    }

    [Theory]
    [InlineData("smppuser", "wrong", 14)] // ESME_RINVPASWD
    [InlineData("nobody", "secret", 15)]  // ESME_RINVSYSID
    public void RefusedBindFailsAndDisconnects(string user, string password, int code) {
      var smpp = NewSmpp();
      var events = new List<string>();
      smpp.OnConnected += (s, e) => { lock (events) events.Add("connected " + e.StatusCode); };
      smpp.OnDisconnected += (s, e) => { lock (events) events.Add("disconnected"); };
      var ex = Assert.Throws<IPWorksSmppException>(() => smpp.Connect(user, password));
      Assert.Equal(code, ex.Code);
      Assert.False(smpp.Connected);
      string[] seen;
      lock (events) seen = events.ToArray();
      // A refused bind still raises OnConnected, carrying the bind's error status as StatusCode,
      // and then OnDisconnected.
      Assert.Equal(new[] { "connected " + code, "disconnected" }, seen);
      // Nothing is sent without a bind.
      smpp.AddRecipient(0, "5551234");
      Assert.Throws<IPWorksSmppException>(() => smpp.SendMessage("x"));
    }

    [Fact]
    public void SendsDataLongTextAndToSeveralRecipients() {
      var smpp = NewSmpp();
      var errors = new List<string>();
      smpp.OnError += (s, e) => errors.Add(e.ErrorCode + " " + e.Description);
      // With no recipients, sending throws even before any connection exists.
      Assert.Throws<IPWorksSmppException>(() => smpp.SendMessage("no recipients"));
      smpp.Connect("smppuser", "secret");
      smpp.AddRecipient(0, "5551234");
      byte[] data = { 0, 1, 2, 255 };
      string id = smpp.SendData(data);
      // The source field is empty because SenderAddress was never set. Binary data is logged with
      // data_coding 4.
      Assert.Equal(id + "||5551234|4|000102ff", WaitForLine(id + "|"));
      string text = new string('x', 300); // past short_message: sent as message_payload
      id = smpp.SendMessage(text);
      Assert.Equal(id + "||5551234|0|" + Hex(text), WaitForLine(id + "|"));
      // submit_multi: a list and an address the SMSC refuses, reported through OnError.
      smpp.AddRecipient(1, "friends");
      smpp.AddRecipient(0, "bad-address");
      // The first recipient is still in the list, so there are three.
      Assert.Equal(3, smpp.Recipients.Count);
      id = smpp.SendMessage("to all");
      // Type 1 is a distribution list, logged with a "dl:" prefix. The refused address is left out
      // of the log and reported as error 11.
      Assert.Equal(id + "||5551234,dl:friends|0|" + Hex("to all"), WaitForLine(id + "|"));
      Assert.Equal(new[] { "11 bad-address: ESME_RINVDSTADR" }, errors.ToArray());
      smpp.Disconnect();
    }

    [Fact]
    public void TracksCancelsAndReplacesMessages() {
      var smpp = NewSmpp();
      var status = new List<string>();
      smpp.OnMessageStatus += (s, e) => status.Add(e.MessageId + " " + e.MessageState + " " + e.MessageError + " " + (e.FinalDate.Length > 0));
      smpp.Connect("smppuser", "secret");
      smpp.AddRecipient(0, "5551234");
      string delivered = smpp.SendMessage("now");
      // A delivery time ahead keeps the second message pending, so it can still be replaced and
      // cancelled.
      smpp.ScheduledDelivery = "301231235959000+";
      string scheduled = smpp.SendMessage("later");
      smpp.CheckMessageStatus(delivered);
      smpp.CheckMessageStatus(scheduled);
      smpp.ReplaceMessage(scheduled, "sooner");
      Assert.Equal("replace|" + scheduled + "|" + Hex("sooner"), WaitForLine("replace|" + scheduled));
      smpp.CancelMessage(scheduled);
      smpp.CheckMessageStatus(scheduled);
      // SMPP message_state values: 2 delivered, 1 enroute, 4 deleted. Only a message in a final
      // state has a FinalDate.
      Assert.Equal(new[] { delivered + " 2 0 True", scheduled + " 1 0 False", scheduled + " 4 0 True" }, status.ToArray());
      // A delivered or cancelled message can no longer be altered; an unknown one is not found.
      Assert.Equal(17, Assert.Throws<IPWorksSmppException>(() => smpp.CancelMessage(delivered)).Code);     // ESME_RCANCELFAIL
      Assert.Equal(19, Assert.Throws<IPWorksSmppException>(() => smpp.ReplaceMessage(scheduled, "x")).Code); // ESME_RREPLACEFAIL
      Assert.Equal(0x67, Assert.Throws<IPWorksSmppException>(() => smpp.CheckMessageStatus("nosuchid")).Code); // ESME_RQUERYFAIL
      // Refused operations do not drop the bind.
      Assert.True(smpp.Connected);
      smpp.Disconnect();
    }

    [Fact]
    public void ReceivesDeliveredMessages() {
      var smpp = NewSmpp();
      var got = new List<string>();
      smpp.OnMessageIn += (s, e) => {
        lock (got) got.Add(e.SourceAddress + ">" + e.DestinationAddress + " " + e.Message + " " + e.MessagePart + "/" + e.MessagePartCount + "/" + e.MessagePartReference);
        // Only messages from 999 are accepted. Both parts from 998 get status 8, which shows up in
        // the log below.
        e.ResponseErrorCode = e.SourceAddress == "999" ? 0 : 8;
      };
      smpp.Connect("smppuser", "secret");
      // A sender address unique to this run; the SMSC replies to it, so old log lines can be told
      // apart.
      string me = DateTime.Now.Ticks.ToString().Substring(6);
      smpp.SenderAddress = me;
      smpp.AddRecipient(0, "999");
      smpp.SendMessage("ping");
      WaitFor(() => got.Count == 1);
      // Cleared so the second message goes to 998 alone.
      smpp.Recipients.Clear();
      smpp.AddRecipient(0, "998"); // comes back in two parts
      smpp.SendMessage("abcdef");
      WaitFor(() => got.Count == 3);
      string[] seen;
      lock (got) seen = got.ToArray();
      // A single message reports parts 0/0/0. Both parts of the split message share the reference
      // 77.
      Assert.Equal(new[] { "999>" + me + " echo: ping 0/0/0", "998>" + me + " echo:  1/2/77", "998>" + me + " abcdef 2/2/77" }, seen);
      // The handler's ResponseErrorCode goes back in deliver_sm_resp.
      WaitFor(() => File.ReadAllLines(Log).Count(l => l.StartsWith("deliver_resp|")) >= 3);
      Assert.Equal(new[] { "deliver_resp|999|" + me + "|0", "deliver_resp|998|" + me + "|8", "deliver_resp|998|" + me + "|8" },
        File.ReadAllLines(Log).Where(l => l.StartsWith("deliver_resp|") && l.Contains("|" + me + "|")).ToArray());
      smpp.Disconnect();
    }

    [Fact]
    public void ChecksLinkAndSendsRawCommands() {
      var smpp = NewSmpp();
      var trail = new List<string>();
      smpp.OnPITrail += (s, e) => trail.Add(e.Direction + " " + e.CommandId.ToString("x") + " " + e.CommandLength + " " + e.SequenceNumber + " " + e.PDUB.Length);
      smpp.Connect("smppuser", "secret");
      smpp.CheckLink();
      // Skip(2) drops the bind pair. enquire_link (0x15) and its response (0x80000015) are
      // header-only 16-byte PDUs with sequence 2, after the bind's 1.
      Assert.Equal(new[] { "0 15 16 2 16", "1 80000015 16 2 16" }, trail.Skip(2).ToArray());
      // SendCommand returns the response body, which is empty for enquire_link_resp.
      Assert.Empty(smpp.SendCommand(0x15, new byte[0])); // enquire_link by hand
      // An unknown command is refused with generic_nack (ESME_RINVCMDID).
      Assert.Equal(3, Assert.Throws<IPWorksSmppException>(() => smpp.SendCommand(0x77, new byte[] { 1 })).Code);
      // generic_nack has command id 0x80000000. Its sequence 4 follows CheckLink's 2 and the
      // manual enquire_link's 3.
      Assert.Equal("1 80000000 16 4 16", trail.Last());
      smpp.Disconnect();
      // With no connection, CheckLink throws instead of reconnecting.
      Assert.Throws<IPWorksSmppException>(() => smpp.CheckLink());
    }

    [Fact]
    public void Cimd2LogsInSubmitsAndLogsOut() {
      var smpp = NewSmpp(SmppProtocols.smppCIMD2);
      var trail = new List<string>();
      smpp.OnPITrail += (s, e) => trail.Add(e.Direction + " " + e.CommandId + " " + e.CommandDescription + " " + e.SequenceNumber);
      Assert.Equal(100, Assert.Throws<IPWorksSmppException>(() => smpp.Connect("smppuser", "wrong")).Code); // Invalid login
      Assert.False(smpp.Connected);
      // Cleared so only the successful session is compared at the end.
      trail.Clear();
      smpp.Connect("smppuser", "secret");
      Assert.True(smpp.Connected);
      smpp.SenderAddress = "5550003";
      smpp.AddRecipient(0, "5554321");
      string id = smpp.SendMessage("over cimd");
      Assert.Matches("^[0-9]{12}$", id);
      Assert.Equal(id + "|5550003|5554321|0|" + Hex("over cimd"), WaitForLine(id + "|"));
      id = smpp.SendData(new byte[] { 0xde, 0xad });
      Assert.Equal(id + "|5550003|5554321|4|dead", WaitForLine(id + "|"));
      smpp.CheckLink();
      // Status queries exist only for SMPP, so a CIMD2 session refuses them with 602.
      Assert.Equal(602, Assert.Throws<IPWorksSmppException>(() => smpp.CheckMessageStatus(id)).Code); // SMPP only
      smpp.Disconnect();
      Assert.False(smpp.Connected);
      // Each CIMD2 response id is its request id plus 50, and sequence numbers go up by two per
      // exchange.
      Assert.Equal(new[] { "0 1 Login 1", "1 51 Login Response 1", "0 3 Submit message 3", "1 53 Submit message Response 3",
        "0 3 Submit message 5", "1 53 Submit message Response 5", "0 40 Alive 7", "1 90 Alive Response 7", "0 2 Logout 9", "1 52 Logout Response 9" }, trail.ToArray());
    }
  }
}
