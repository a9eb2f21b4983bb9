using System;
using System.Collections.Generic;
using System.IO;

namespace Xmpp {
  /// <summary>
  /// SMS client (Smpp): an ESME over SMPP 3.3/3.4/5.0 PDUs, or over CIMD2 (Protocol 1). Requests
  /// wait for the reply with their sequence number; the reader thread answers the SMSC's own
  /// requests (deliver_sm, enquire_link, unbind).
  /// </summary>
  internal class ComponentEngine : IReplyProvider {
    /// <summary>
    /// Indexed by serviceType; a value outside 0-7 throws IndexOutOfRangeException when a submit or
    /// cancel builds its PDU. Entry 0 sends an empty service_type.
    /// </summary>
    private static readonly string[] serviceTypes = { "", "CMT", "CPT", "VMN", "VMA", "WAP", "USSD", "CBS" };
    private IImMessageEvents events;
    private string expiration = "", scheduled = "", sender = "", systemType = "", userId = "", password = "", messageId = "";
    /// <summary>
    /// version 0 binds as SMPP 5.0, 2 as 3.3, and any other value as 3.4; protocol 1 selects CIMD2.
    /// busy counts the actions running in Run.
    /// </summary>
    private int priority = 1, protocol = 0, serviceType = 0, version = 1, sequence = 0, busy = 0;
    private bool bound = false;
    private ObjectList recipients = new ObjectList();
    private MemoryStream input = new MemoryStream();
    private Dictionary<int, byte[]> replies = new Dictionary<int, byte[]>();

    public ComponentEngine(object owner, object syncRoot) : base(owner, syncRoot) {}

    public override void SetEventSink(object sink) {
      if (sink is IImMessageEvents) events = (IImMessageEvents) sink;
      base.SetEventSink(sink);
    }

    #region properties
    public string GetMessageExpiration() { return expiration; }
    public void SetMessageExpiration(string value) { expiration = value; }
    public int GetMessagePriority() { return priority; }
    public void SetMessagePriority(int value) { priority = value; }
    public string GetPassword() { return password; }
    public void SetPassword(string value) { password = value; }
    public int GetProtocol() { return protocol; }
    public void SetProtocol(int value) { protocol = value; }
    public string GetScheduledDelivery() { return scheduled; }
    public void SetScheduledDelivery(string value) { scheduled = value; }
    public string GetSenderAddress() { return sender; }
    public void SetSenderAddress(string value) { sender = value; }
    public int GetServiceType() { return serviceType; }
    public void SetServiceType(int value) { serviceType = value; }
    public int GetSMPPPort() { return Nr(); }
    public void SetSMPPPort(int value) { eb(value); }
    public string GetSMPPServer() { return Nw(); }
    public void SetSMPPServer(string value) { ef(value); }
    public int GetSMPPVersion() { return version; }
    public void SetSMPPVersion(int value) { version = value; }
    public string GetSystemType() { return systemType; }
    public void SetSystemType(string value) { systemType = value; }
    public int GetTimeout() { return q(); }
    public void SetTimeout(int value) { W(value); }
    public string GetUserId() { return userId; }
    public void SetUserId(string value) { userId = value; }
    public ObjectList GetRecipients() { return recipients; }
    /// <summary>
    /// Connected needs both a finished bind and an open connection.
    /// </summary>
    public bool GetConnected() { return bound && NA(); }
    public bool GetIdle() { return busy == 0; }
    public string GetMessageId() { return messageId; }
    #endregion

    #region events
    public override void OnConnected(int statusCode, string description) {
      // A connect that succeeds is reported once the bind succeeds.
      if (statusCode != 0 && events != null) events.FireConnected(statusCode, description);
    }
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    public override void OnDisconnected(int statusCode, string description) {
      // Any disconnect drops the bind, so the next Connect binds again.
      bound = false;
      if (events != null) events.FireDisconnected(statusCode, description);
    }
    public override void OnReadyToSend() {
      if (events != null) events.FireReadyToSend();
    }
    public override void FireError(int errorCode, string description) {
      if (events != null) events.FireError(errorCode, description);
    }
    #endregion

    #region actions
    public void AddRecipient(int recipientType, string recipientAddress) {
      recipients.Add(new NativeSmppRecipient(recipientAddress, recipientType));
    }

    public void Connect(string userId, string password) {
      // While already bound, the new credentials are ignored.
      if (GetConnected()) return;
      this.userId = userId;
      this.password = password;
      Run(delegate {
        // The sequence restarts and old bytes and stored replies are dropped, so nothing from an
        // earlier session is taken as a reply here. The first request gets sequence 1.
        sequence = 0;
        input.SetLength(0);
        replies.Clear();
        w();
        try {
          if (protocol == 1) {
            CimdMessage m = Op(1);
            m.WriteTextField(10, userId);
            m.WriteTextField(11, password);
            Cimd(m);
          } else {
            // SMPP 3.3 has no transceiver bind.
            Pdu b = new Pdu().S(userId).S(password).S(systemType).B(version == 0 ? 0x50 : version == 2 ? 0x33 : 0x34).B(0).B(0).S("");
            // Binds as transmitter (2) for 3.3 and as transceiver (9) otherwise.
            Request(version == 2 ? 2 : 9, b);
          }
        } catch (EngineException e) {
          // A failed bind is reported through Connected with the error code and the connection is
          // closed. The exception still reaches the caller.
          if (events != null) events.FireConnected(e.e(), e.Message);
          a(false, false);
          throw;
        }
        // Set only after the bind reply came back with status 0.
        bound = true;
        if (events != null) events.FireConnected(0, "OK");
      });
    }

    public void Disconnect() {
      Run(delegate {
        try {
          // unbind is sent only over a live bind. The finally closes the connection even when
          // unbind fails or times out.
          if (bound && NA()) {
            if (protocol == 1) Cimd(Op(2)); else Request(6, new Pdu());
          }
        } finally {
          a(false, false);
        }
      });
    }

    public void CheckLink() {
      // Uses CIMD2 operation 40 or SMPP enquire_link; a missing or failed reply throws.
      Run(delegate { if (protocol == 1) Cimd(Op(40)); else Request(0x15, new Pdu()); });
    }

    public string SendMessage(string message) { return Submit(Encode(message), 0); }

    public string SendData(byte[] data) { return Submit(data, 4); }

    public void CheckMessageStatus(string messageId) {
      Run(delegate {
        // The query_sm reply holds message_id, final_date, message_state and error_code, in that
        // order. CIMD2 fails here with 602.
        Pdu r = new Pdu(Request(3, Source(new Pdu().S(messageId))));
        string id = r.S(), date = r.S();
        int state = r.B();
        if (events != null) events.FireMessageStatus(id, state, r.B(), date);
      });
    }

    public void CancelMessage(string messageId) {
      // Fields are service_type, message_id, source TON/NPI/address, then destination TON/NPI with
      // an empty address.
      Run(delegate { Request(8, new Pdu().S(serviceTypes[serviceType]).S(messageId).B(0).B(0).S(sender).B(0).B(0).S("")); });
    }

    public void ReplaceMessage(string messageId, string newMessage) {
      // Encoded before taking the lock; its length goes in one byte ahead of the text.
      byte[] text = Encode(newMessage);
      Run(delegate { Request(7, Source(new Pdu().S(messageId)).S(scheduled).S(expiration).B(0).B(0).B(text.Length).Add(text)); });
    }

    public byte[] SendCommand(int commandId, byte[] payload) {
      byte[] r = null;
      Run(delegate { r = Request(commandId, new Pdu().Add(payload)); });
      // Returns the reply body without its 16-byte header.
      return BufferUtil.CopyRange(r, 16, r.Length - 16);
    }

    /// <summary>
    /// Submits data (dataCoding 0 text, 4 binary) to the recipients: submit_sm for one address,
    /// submit_multi otherwise; in CIMD2 one submit per recipient. Returns the message id.
    /// </summary>
    private string Submit(byte[] data, int dataCoding) {
      // Checked before Run, so no PDU is sent.
      if (recipients.Count == 0) throw new EngineException(601, "No recipients specified.");
      Run(delegate {
        if (protocol == 1) {
          foreach (NativeSmppRecipient n in recipients) {
            CimdMessage m = Op(3);
            m.WriteTextField(21, n.GetAddress());
            if (sender.Length > 0) m.WriteTextField(23, sender);
            if (dataCoding == 0) m.WriteField(33, data); else m.WriteField(34, BufferUtil.Encode(8, data));
            m = Cimd(m);
            while (m.HasValidEnvelope()) {
              // Field 60 of each reply holds the id; with several recipients messageId keeps the
              // last one.
              if (m.ReadCommandCode() == 60) messageId = m.ReadString(); else m.SkipField();
            }
          }
          return;
        }
        NativeSmppRecipient first = (NativeSmppRecipient) recipients[0];
        // A lone recipient of type 1 is written as dest_flag 2, which only submit_multi carries.
        bool multi = recipients.Count > 1 || first.GetRecipientType() == 1;
        Pdu p = Source(new Pdu().S(serviceTypes[serviceType]));
        if (multi) {
          p.B(recipients.Count);
          foreach (NativeSmppRecipient n in recipients) {
            // dest_flag 2 carries only a name; dest_flag 1 carries an SME address with TON and NPI
            // 0.
            if (n.GetRecipientType() == 1) p.B(2).S(n.GetAddress()); else p.B(1).B(0).B(0).S(n.GetAddress());
          }
        } else p.B(0).B(0).S(first.GetAddress());
        // Fields are esm_class, protocol_id, priority_flag, schedule, validity,
        // registered_delivery, replace_if_present, data_coding and sm_default_msg_id.
        p.B(0).B(0).B(priority).S(scheduled).S(expiration).B(0).B(0).B(dataCoding).B(0);
        // A longer message goes in the message_payload parameter (SMPP 3.4 and later).
        if (data.Length > 254 && version != 2) p.B(0).N(0x0424, 2).N(data.Length, 2).Add(data);
        else p.B(data.Length).Add(data);
        // 0x21 is submit_multi and 4 is submit_sm.
        Pdu r = new Pdu(Request(multi ? 0x21 : 4, p));
        messageId = r.S();
        if (multi) {
          // Addresses the SMSC refused; the message went to the others.
          for (int i = r.B(); i > 0; i--) {
            // Each entry holds dest TON and NPI (skipped), the address and a 4-byte error status.
            // Each one fires Error, but the call still returns the id.
            r.B(); r.B();
            string address = r.S();
            int status = r.N(4);
            FireError(status, address + ": " + StatusName(status));
          }
        }
      });
      // Read after Run returns; an exception inside Run propagates before this line.
      return messageId;
    }

    /// <summary>
    /// Source TON and NPI 0, then the sender address.
    /// </summary>
    private Pdu Source(Pdu p) { return p.B(0).B(0).S(sender); }

    private void Run(Action action) {
      lock (fc) {
        // Monitor is reentrant, so an action calling another Run nests. busy stays above 0 until
        // the outer one ends, keeping Idle false.
        busy++;
        try {
          action();
        } finally {
          busy--;
        }
      }
    }
    #endregion

    #region transport
    /// <summary>Sends an SMPP request and returns the reply PDU; a reply status other than 0 fails.</summary>
    private byte[] Request(int commandId, Pdu body) {
      if (protocol == 1) throw new EngineException(602, "Not supported in CIMD2.");
      // Incremented before sending, so the first request after Connect uses 1.
      int seq = ++sequence;
      Send(commandId, 0, seq, body.M());
      byte[] r = Reply(seq);
      int status = BufferUtil.ReadInt(r, 8, 4);
      // The SMPP status becomes the exception's code.
      if (status != 0) throw new EngineException(status, "SMPP error " + status + ": " + StatusName(status) + ".");
      return r;
    }

    /// <summary>Starts a CIMD2 operation with the next odd sequence number (1-255).</summary>
    private CimdMessage Op(int command) {
      // For example, 0 gives 1, 1 gives 3 and 253 gives 255. 255 wraps to 2, which is bumped to 3,
      // so 1 appears only after a reset.
      sequence = sequence % 254 + 1;
      if (sequence % 2 == 0) sequence++;
      return new CimdMessage(command, sequence);
    }

    /// <summary>Sends a CIMD2 operation and returns the reply.</summary>
    private CimdMessage Cimd(CimdMessage m) {
      // The checksum must go in before M() takes the bytes.
      m.WriteChecksum();
      byte[] data = m.M();
      Trace(0, data);
      w(data, 0, data.Length);
      CimdMessage r = new CimdMessage(Reply(m.GetSequence()));
      // A reply that does not answer this operation fails with 627.
      if (r.HasError() || !m.IsResponseTo(r))
        throw new EngineException(r.HasError() ? r.GetErrorCode() : 627, "CIMD2 error: " + r.GetErrorText() + ".");
      return r;
    }

    private byte[] Reply(int seq) {
      byte[] r = null;
      Z();
      // The wait stops once the reply for seq is stored or the connection is gone. A reply that
      // arrived first is still returned.
      WaitFor(delegate { return replies.TryGetValue(seq, out r) || !NA(); });
      if (r == null) throw new EngineException(32000, "Connection closed.");
      // Removed so that a later reuse of the number, such as CIMD2 wrapping at 255, cannot pick up
      // this reply.
      replies.Remove(seq);
      return r;
    }

    private void Send(int commandId, int status, int seq, byte[] body) {
      // The header is four big-endian 4-byte fields: length, id, status and sequence. enquire_link
      // with an empty body gives length 16.
      Pdu p = new Pdu().N(16 + body.Length, 4).N(commandId, 4).N(status, 4).N(seq, 4).Add(body);
      byte[] pdu = p.M();
      Trace(0, pdu);
      w(pdu, 0, pdu.Length);
    }

    private void Trace(int direction, byte[] pdu) {
      if (events == null) return;
      if (protocol == 1) {
        CimdMessage m = new CimdMessage(pdu);
        events.FirePITrail(direction, pdu, pdu.Length, m.GetCommand(), m.DescribeCommand(), m.GetErrorText(), m.GetSequence());
      } else {
        int id = BufferUtil.ReadInt(pdu, 4, 4);
        events.FirePITrail(direction, pdu, pdu.Length, id, CommandName(id), StatusName(BufferUtil.ReadInt(pdu, 8, 4)), BufferUtil.ReadInt(pdu, 12, 4));
      }
    }

    /// <summary>Collects the received bytes into PDUs (SMPP: length first; CIMD2: STX to ETX).</summary>
    public override void OnData(byte[] data, bool endOfLine) {
      input.Write(data, 0, data.Length);
      while (true) {
        // GetBuffer returns the whole backing array, which can be longer than the data; n bounds
        // every search.
        byte[] buf = input.GetBuffer();
        int n = (int) input.Length, start = 0, end;
        if (protocol == 1) {
          start = Array.IndexOf(buf, (byte) 2, 0, n);
          // With no ETX, IndexOf returns -1, which makes end 0, so the code waits for more bytes.
          // Bytes before STX are dropped with the frame.
          end = start < 0 ? -1 : Array.IndexOf(buf, (byte) 3, start, n - start) + 1;
          // With no STX, nothing buffered can start a frame, so all of it is discarded.
          if (start < 0) { input.SetLength(0); return; }
          if (end <= 0) return;
        } else {
          if (n < 4) return;
          end = BufferUtil.ReadInt(buf, 0, 4);
          // A length under 16 cannot hold a header, so the whole buffer is dropped. A shorter
          // buffer waits for the rest.
          if (end < 16 || n < end) { if (end < 16) input.SetLength(0); return; }
        }
        byte[] pdu = BufferUtil.CopyRange(buf, start, end - start);
        // Bytes after this PDU stay buffered, and the loop goes on, so one chunk can yield several
        // PDUs.
        byte[] rest = BufferUtil.CopyRange(buf, end, n - end);
        input.SetLength(0);
        input.Write(rest, 0, rest.Length);
        try {
          Receive(pdu);
        } catch (EngineException e) {
          // A failing PDU goes to J, and the loop continues with the remaining bytes.
          J(e);
        }
      }
    }

    private void Receive(byte[] pdu) {
      Trace(1, pdu);
      if (protocol == 1) {
        // In CIMD2 every message is stored by its sequence number for Reply; no answer is sent
        // here.
        replies[new CimdMessage(pdu).GetSequence()] = pdu;
        return;
      }
      int id = BufferUtil.ReadInt(pdu, 4, 4), seq = BufferUtil.ReadInt(pdu, 12, 4);
      // The high bit marks a response, which is kept for the request waiting on seq.
      if ((id & 0x80000000) != 0) {
        replies[seq] = pdu;
        return;
      }
      Pdu p = new Pdu(pdu);
      if (id == 5) {
        // deliver_sm: the handler's response code goes back in deliver_sm_resp.
        p.S(); p.B(); p.B();
        string source = p.S();
        p.B(); p.B();
        string destination = p.S();
        p.B(); p.B(); p.B();
        string schedule = p.S(), validity = p.S();
        p.B(); p.B(); p.B(); p.B();
        byte[] text = p.Bytes(p.B());
        int[] part = new int[3];
        while (p.More()) {
          int tag = p.N(2);
          byte[] value = p.Bytes(p.N(2));
          // TLV values are big-endian; an empty value reads as 0.
          int v = value.Length == 0 ? 0 : (int) BufferUtil.ReadBigEndian(value, 0, value.Length);
          // message_payload replaces short_message. 0x020C, 0x020E and 0x020F are sar_msg_ref_num,
          // sar_total_segments and sar_segment_seqnum.
          if (tag == 0x0424) text = value;
          else if (tag == 0x020C) part[2] = v;
          else if (tag == 0x020E) part[1] = v;
          else if (tag == 0x020F) part[0] = v;
        }
        // A one-element array lets the handler set the status; without a handler it stays 0.
        int[] code = { 0 };
        if (events != null) events.FireMessageIn(source, schedule, validity, Decode(text), part[0], part[1], part[2], destination, code);
        // The single zero byte is an empty message_id.
        Send(id | unchecked((int) 0x80000000), code[0], seq, new byte[1]);
      } else if (id == 0x15) {
        Send(id | unchecked((int) 0x80000000), 0, seq, new byte[0]);
      } else if (id == 6) {
        // unbind_resp goes out before the connection closes.
        Send(id | unchecked((int) 0x80000000), 0, seq, new byte[0]);
        bound = false;
        a(false, false);
      } else {
        // generic_nack with ESME_RINVCMDID.
        Send(unchecked((int) 0x80000000), 3, seq, new byte[0]);
      }
    }

    private static string CommandName(int id) {
      string[] names = { "generic_nack", "bind_receiver", "bind_transmitter", "query_sm", "submit_sm", "deliver_sm", "unbind", "replace_sm", "cancel_sm", "bind_transceiver", "", "outbind" };
      // Indexed by the id without the response bit; entry 10 is blank.
      int c = id & 0x7FFFFFFF;
      string name = c < names.Length ? names[c] : c == 0x15 ? "enquire_link" : c == 0x21 ? "submit_multi" : c == 0x102 ? "alert_notification" : c == 0x103 ? "data_sm" : "unknown";
      // generic_nack keeps its name even with the response bit set.
      return (id & 0x80000000) != 0 && c != 0 ? name + "_resp" : name;
    }

    private static string StatusName(int status) {
      string[] names = { "ROK", "RINVMSGLEN", "RINVCMDLEN", "RINVCMDID", "RINVBNDSTS", "RALYBND", "RINVPRTFLG", "RINVREGDLVFLG", "RSYSERR", "", "RINVSRCADR", "RINVDSTADR", "RINVMSGID", "RBINDFAIL", "RINVPASWD", "RINVSYSID", "", "RCANCELFAIL", "", "RREPLACEFAIL", "RMSGQFUL", "RINVSERTYP" };
      string name = status >= 0 && status < names.Length ? names[status] : status == 0x45 ? "RSUBMITFAIL" : status == 0x58 ? "RTHROTTLED" : status == 0x67 ? "RQUERYFAIL" : "";
      // Unknown codes show as hex; 0x400 gives "0x00000400".
      return name.Length > 0 ? "ESME_" + name : "0x" + status.ToString("X8");
    }
    #endregion

    /// <summary>An SMPP PDU body: written with B (byte), N (big-endian), S (C-string), Add; read back with the same names.</summary>
    private sealed class Pdu : MessageBuffer {
      public Pdu() {}
      /// <summary>
      /// Reading starts after the 16-byte header.
      /// </summary>
      public Pdu(byte[] pdu) : base(pdu) { ua = 16; }
      public Pdu B(int value) { l(value); return this; }
      /// <summary>
      /// Keeps the low size bytes of the big-endian int, so N(0x0424, 2) writes 04 24.
      /// </summary>
      public Pdu N(int value, int size) { y(BufferUtil.CopyRange(BufferUtil.IntBytes(value), 4 - size, size)); return this; }
      public Pdu S(string value) { y(BufferUtil.ToBytes(value + "\0")); return this; }
      public Pdu Add(byte[] data) { y(data); return this; }
      /// <summary>
      /// A TLV needs at least 4 bytes for its tag and length.
      /// </summary>
      public bool More() { return ua + 4 <= tq; }
      /// <summary>
      /// Reading past the end gives 0 instead of throwing.
      /// </summary>
      public int B() { return ua < tq ? V() : 0; }
      public int N(int size) { return BufferUtil.ReadInt(C(size), 0, size); }
      public byte[] Bytes(int count) { return C(count); }
      public string S() {
        int end = ua;
        while (end < tq && O(end) != 0) end++;
        string s = BufferUtil.ToText(M(), ua, end - ua);
        // Skips the terminating zero; an unterminated string ends at the end of the data.
        ua = Math.Min(end + 1, tq);
        return s;
      }
    }
  }
}
