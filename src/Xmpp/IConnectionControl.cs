using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// SMTP client engine (RFC 5321): the message fields, the session (EHLO/HELO, AUTH), sending
  /// with MAIL FROM, RCPT TO and DATA, address checks (VRFY, EXPN) and the offline queue.
  /// Actions run one at a time through yy: 1 connect, 2 disconnect, 3 send.
  /// </summary>
  internal class IConnectionControl : IReplyProvider {
    private IDirectoryEvents dirEvents;
    private IFtpClientEvents ftpEvents;
    private string from = "", sendTo = "", cc = "", bcc = "", subject = "", otherHeaders = "", readReceiptTo = "",
      replyTo = "", returnPath = "", deliveryNotificationTo = "", messageDate = "*", messageId = "*", mailServer = "",
      user = "", password = "", messageFile = "";
    private int importance = 0, priority = 0, sensitivity = 0, authMechanism = 0, mailPort = 25;
    private bool allowExtensions = true;
    private byte[] message = new byte[0];
    private MessageStream messageStream = null;
    // EHLO reply lines of the current session.
    private string extensions = "";
    private ObjectList headers = new ObjectList(), recipients = new ObjectList();

    public IConnectionControl(object owner, object syncRoot) : base(owner, syncRoot) {
      // Lines end in CR LF, and single-line mode splits on a bare CR or LF as well and drops the
      // LF after a CR, so replies arrive as lines without terminators.
      eY(IEngineAccess.l);
      D(true);
    }

    public override void SetEventSink(object sink) {
      base.SetEventSink(sink);
      dirEvents = sink as IDirectoryEvents;
      ftpEvents = sink as IFtpClientEvents;
    }

    #region events
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string eventID) {
      if (dirEvents != null) dirEvents.FireConnectionStatus(connectionEvent, statusCode, description);
      if (ftpEvents != null) ftpEvents.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    public virtual void OnPITrail(int direction, string message) {
      if (dirEvents != null) dirEvents.FirePITrail(direction, message);
      if (ftpEvents != null) ftpEvents.FirePITrail(direction, message);
    }
    public override void OnStartTransfer(int direction) {
      if (dirEvents != null) dirEvents.FireStartTransfer(direction);
      if (ftpEvents != null) ftpEvents.FireStartTransfer(direction);
    }
    public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      int percent = je[direction].M(bytesTransferred);
      if (dirEvents != null) dirEvents.FireTransfer(direction, bytesTransferred, percent);
      if (ftpEvents != null) ftpEvents.FireTransfer(direction, bytesTransferred, percent);
    }
    public override void OnEndTransfer(int direction) {
      if (dirEvents != null) dirEvents.FireEndTransfer(direction);
      if (ftpEvents != null) ftpEvents.FireEndTransfer(direction);
    }
    public override void FireError(int errorCode, string description) {
      if (dirEvents != null) dirEvents.FireError(errorCode, description);
      if (ftpEvents != null) ftpEvents.FireError(errorCode, description);
    }
    #endregion

    #region properties
    public string GetFrom() { return from; }
    public void SetFrom(string value) { from = BufferUtil.NotNull(value); }
    public string GetSendTo() { return sendTo; }
    public void SetSendTo(string value) { sendTo = BufferUtil.NotNull(value); }
    public string GetCc() { return cc; }
    public void SetCc(string value) { cc = BufferUtil.NotNull(value); }
    public string GetBCc() { return bcc; }
    public void SetBCc(string value) { bcc = BufferUtil.NotNull(value); }
    public string GetSubject() { return subject; }
    public void SetSubject(string value) { subject = BufferUtil.NotNull(value); }
    public string GetOtherHeaders() { return otherHeaders; }
    public void SetOtherHeaders(string value) { otherHeaders = BufferUtil.NotNull(value); }
    public string GetReadReceiptTo() { return readReceiptTo; }
    public void SetReadReceiptTo(string value) { readReceiptTo = BufferUtil.NotNull(value); }
    public string GetReplyTo() { return replyTo; }
    public void SetReplyTo(string value) { replyTo = BufferUtil.NotNull(value); }
    public string GetReturnPath() { return returnPath; }
    public void SetReturnPath(string value) { returnPath = BufferUtil.NotNull(value); }
    public string GetDeliveryNotificationTo() { return deliveryNotificationTo; }
    public void SetDeliveryNotificationTo(string value) { deliveryNotificationTo = BufferUtil.NotNull(value); }
    public string GetMessageDate() { return messageDate; }
    public void SetMessageDate(string value) { messageDate = BufferUtil.NotNull(value); }
    public string GetMessageId() { return messageId; }
    public void SetMessageId(string value) { messageId = BufferUtil.NotNull(value); }
    public string GetMailServer() { return mailServer; }
    public void SetMailServer(string value) { mailServer = BufferUtil.NotNull(value); }
    public int GetMailPort() { return mailPort; }
    public void SetMailPort(int value) { mailPort = value; }
    public string GetUser() { return user; }
    public void SetUser(string value) { user = BufferUtil.NotNull(value); }
    public string GetPassword() { return password; }
    public void SetPassword(string value) { password = BufferUtil.NotNull(value); }
    public int GetImportance() { return importance; }
    public void SetImportance(int value) { importance = value; }
    public int GetPriority() { return priority; }
    public void SetPriority(int value) { priority = value; }
    public int GetSensitivity() { return sensitivity; }
    public void SetSensitivity(int value) { sensitivity = value; }
    public int GetAuthMechanism() { return authMechanism; }
    public void SetAuthMechanism(int value) { authMechanism = value; }
    public bool GetAllowExtensions() { return allowExtensions; }
    public void SetAllowExtensions(bool value) { allowExtensions = value; }

    /// <summary>The message body; MessageText is its text in the engine charset.</summary>
    public byte[] GetMessage() { return message; }
    public void SetMessage(byte[] value) { message = value == null ? new byte[0] : value; }
    public string GetMessageText() { return Decode(message); }
    public void SetMessageText(string value) { message = Encode(BufferUtil.NotNull(value)); }
    /// <summary>A file whose content follows the message text ("" none).</summary>
    public void T(string file) { messageFile = BufferUtil.NotNull(file); }
    /// <summary>A stream that replaces the message body on the next send.</summary>
    public void SetMessageStream(MessageStream value) { messageStream = value; }

    /// <summary>The extra header lines to send, each ended with CRLF.</summary>
    public virtual string GetEncodedContent() { return BufferUtil.HeaderLine(otherHeaders); }

    public bool GetConnected() { return NA(); }
    public void SetConnected(bool value) { yy(value ? 1 : 2); }
    public virtual bool IsIdle() { return !running; }

    /// <summary>
    /// The list is rebuilt on every call and is the same shared object each time, so a list
    /// returned earlier changes too; kind 0 is To, 1 Cc and 2 Bcc.
    /// </summary>
    public ObjectList GetMessageRecipients() {
      recipients.Clear();
      AddRecipients(sendTo, 0);
      AddRecipients(cc, 1);
      AddRecipients(bcc, 2);
      return recipients;
    }

    private void AddRecipients(string list, int kind) {
      foreach (string a in BufferUtil.Split(list, ",", true, false)) recipients.Add(new Identity(a, kind));
    }

    /// <summary>The message headers as they are sent.</summary>
    public ObjectList GetMessageHeaders() {
      HeaderLineParser.ParseLines(headers, GetMessageHeadersString());
      return headers;
    }

    public string GetMessageHeadersString() {
      // Index 0 is empty, so only values 1 to 3 produce a header; any other value omits it.
      string[] importances = { "", "High", "Normal", "Low" };
      string[] priorities = { "", "normal", "urgent", "non-urgent" };
      string[] sensitivities = { "", "Personal", "Private", "Company-Confidential" };
      DateTime now = DateTime.Now;
      // Bcc is never written as a header. A Date or Message-ID of "*" is generated anew on each
      // call, so two calls give different IDs; the zone "+02:00" becomes "+0200".
      string s = Header("From", from) + Header("Reply-To", replyTo) + Header("To", sendTo) + Header("Cc", cc)
        + Header("Subject", subject)
        + Header("Date", messageDate != "*" ? messageDate : now.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture) + now.ToString("zzz").Replace(":", ""))
        + Header("Message-ID", messageId != "*" ? messageId : "<" + Guid.NewGuid().ToString("N") + "@" + System.Net.Dns.GetHostName() + ">") + Header("Return-Path", returnPath)
        + Header("Disposition-Notification-To", readReceiptTo) + Header("Return-Receipt-To", deliveryNotificationTo);
      if (importance > 0 && importance < 4) s += Header("Importance", importances[importance]);
      if (priority > 0 && priority < 4) s += Header("Priority", priorities[priority]);
      if (sensitivity > 0 && sensitivity < 4) s += Header("Sensitivity", sensitivities[sensitivity]);
      return s + GetEncodedContent();
    }

    private static string Header(string name, string value) {
      // An empty value omits the whole header line.
      return value.Length == 0 ? "" : name + ": " + value + "\r\n";
    }
    #endregion

    #region actions
    public void Connect() { yy(1); }
    public new void Disconnect() { yy(2); }
    public virtual void Send() { yy(3); }
    public void ResetHeaders() { Reset(); }
    /// <summary>
    /// These verbs bypass yy and call Transmit directly, with the same recipient and session
    /// handling as MAIL.
    /// </summary>
    public void SendToTerminalOnly() { RunAction(delegate { Transmit("SEND"); }); }
    public void SendToTerminalOrEmail() { RunAction(delegate { Transmit("SOML"); }); }
    public void SendToTerminalAndEmail() { RunAction(delegate { Transmit("SAML"); }); }

    /// <summary>Clears the message fields.</summary>
    protected internal virtual void Reset() {
      // Only the message is cleared; server, port, credentials, AuthMechanism and AllowExtensions
      // are kept.
      from = sendTo = cc = bcc = subject = otherHeaders = readReceiptTo = replyTo = returnPath = deliveryNotificationTo = messageFile = "";
      messageDate = messageId = "*";
      importance = priority = sensitivity = 0;
      message = new byte[0];
      messageStream = null;
    }

    /// <summary>
    /// Any other value still runs as an empty action.
    /// </summary>
    public void yy(int a) {
      RunAction(delegate {
        if (a == 1) Open();
        else if (a == 2) Quit();
        else if (a == 3) Transmit("MAIL");
      });
    }


    /// <summary>Checks an address with VRFY.</summary>
    public void Verify(string address) { RunAction(delegate { Open(); Command("VRFY " + address, 250, 252); }); }

    /// <summary>Expands a list with EXPN; each address is reported through the Expand event.</summary>
    public void Expand(string address) {
      RunAction(delegate {
        Open();
        // Each reply line is "250-address" or "250 address", and Substring(4) drops the code and
        // its separator: "250-x" gives "x".
        foreach (string line in Command("EXPN " + address, 250, 250).Split('\n'))
          if (line.Length > 4 && dirEvents != null) dirEvents.FireExpand(line.Substring(4));
      });
    }

    /// <summary>Sends a raw command; its reply is read into LastReply.</summary>
    public void SetCommand(string command) { RunAction(delegate { Open(); Command(command, 0, 999); }); }

    /// <summary>Writes the message to a new ".queued" file in dir and returns its path.</summary>
    public string Queue(string dir) {
      // The queue file is X-Sender, then one X-Receiver per recipient, then the message;
      // ProcessQueue reads the X- lines back until the first line without that prefix.
      string env = "X-Sender: " + Address(from) + "\r\n";
      foreach (Identity r in GetMessageRecipients()) env += "X-Receiver: " + Address(r.GetAddress()) + "\r\n";
      // CreateNew throws rather than overwrite an existing file.
      string path = Path.Combine(dir, "ipw" + Guid.NewGuid().ToString("N") + ".queued");
      // Content reads MessageStream to its end, so queuing consumes it.
      byte[] head = Encode(env), data = Content();
      using (FileStream f = new FileStream(path, FileMode.CreateNew)) {
        f.Write(head, 0, head.Length);
        f.Write(data, 0, data.Length);
      }
      return path;
    }

    /// <summary>Sends each ".queued" file in dir and deletes it once sent; failures go to the Error event.</summary>
    public void ProcessQueue(string dir) {
      RunAction(delegate {
        foreach (string name in new FileHandle(dir).ListNames(new QueuedFileFilter())) {
          string path = Path.Combine(dir, name);
          try {
            byte[] data = File.ReadAllBytes(path);
            // Latin-1 maps each byte to one char, so the char offset pos is also the byte offset
            // used to cut the data below.
            string text = Encoding.GetEncoding(28591).GetString(data);
            int pos = 0;
            string sender = "";
            ObjectList to = new ObjectList();
            while (string.CompareOrdinal(text, pos, "X-", 0, 2) == 0) {
              int end = text.IndexOf("\r\n", pos), colon = text.IndexOf(": ", pos);
              string v = text.Substring(colon + 2, end - colon - 2);
              // The third char tells X-Sender ('S') from X-Receiver.
              if (text[pos + 2] == 'S') sender = v; else to.Add(v);
              pos = end + 2;
            }
            // Open does nothing when already connected, so one session serves every file.
            Open();
            Deliver("MAIL", sender, to, BufferUtil.CopyRange(data, pos, data.Length - pos));
            // The file goes only after the server accepted the final ".", so a failed file stays
            // for the next run.
            File.Delete(path);
          } catch (EngineException e) {
            // The error is reported and the loop goes on with the next file; exceptions that are
            // not EngineExceptions end the action.
            J(e);
          }
        }
      });
    }
    #endregion

    #region protocol
    /// <summary>Connects, reads the greeting, says hello and logs in, unless already connected.</summary>
    private void Open() {
      // A changed MailServer or MailPort takes effect only after a disconnect.
      if (NA()) return;
      if (mailServer.Length == 0) throw new EngineException(118, "MailServer is not set.");
      ef(mailServer);
      eb(mailPort);
      w();
      // A null command sends nothing and only reads the greeting, which must be 220.
      Command(null, 220, 220);
      string host = GetLocalHost();
      System.Net.IPAddress ip;
      if (System.Net.IPAddress.TryParse(host, out ip)) host = "[" + host + "]";
      extensions = "";
      // Any non-2xx EHLO reply falls back to HELO; the range 0 to 999 keeps the EHLO reply from
      // throwing. it then holds the joined EHLO reply lines.
      if (!allowExtensions || Command("EHLO " + host, 0, 999)[0] != '2') Command("HELO " + host, 250, 250);
      else extensions = it;
      // Authentication runs only when User is set.
      if (user.Length > 0) Login();
    }

    /// <summary>
    /// Each line is "250-" or "250 " plus a keyword. Replacing '=' also accepts the "AUTH=..."
    /// form: "250-AUTH=PLAIN LOGIN" is read as " AUTH PLAIN LOGIN ", which matches PLAIN and LOGIN
    /// as whole words.
    /// </summary>
    private bool Offers(string mechanism) {
      foreach (string line in extensions.ToUpper().Split('\n'))
        if (line.Length > 4 && line.Substring(4).StartsWith("AUTH") && (" " + line.Substring(4).Replace('=', ' ') + " ").Contains(" " + mechanism + " ")) return true;
      return false;
    }

    private void Login() {
      // AuthMechanism 0 is automatic, 1 CRAM-MD5, 4 PLAIN and 7 XOAUTH2; any other value throws.
      if (authMechanism == 1) {
        // Substring(4) drops "334 ", leaving the base64 challenge. The reply is the user, a space,
        // and the 16-byte HMAC-MD5 digest keyed with the password as 32 lowercase hex digits.
        string challenge = Command("AUTH CRAM-MD5", 334, 334).Substring(4);
        byte[] hash = new HMACMD5(Encode(password)).ComputeHash(Convert.FromBase64String(challenge.Trim()));
        Command(B64(user + " " + BitConverter.ToString(hash).Replace("-", "").ToLower()), 235, 235);
      } else if (authMechanism == 4 || (authMechanism == 0 && !Offers("LOGIN") && Offers("PLAIN"))) {
        // In automatic mode PLAIN is used only when the server lists PLAIN but not LOGIN. The
        // authorization identity is empty, and NULs separate the fields.
        Command("AUTH PLAIN " + B64("\0" + user + "\0" + password), 235, 235);
      } else if (authMechanism == 0) {
        Command("AUTH LOGIN", 334, 334);
        Command(B64(user), 334, 334);
        Command(B64(password), 235, 235);
      } else if (authMechanism == 7) {
        Command("AUTH XOAUTH2 " + B64("user=" + user + "\u0001auth=Bearer " + password + "\u0001\u0001"), 235, 235);
      } else {
        throw new EngineException(118, "Authentication mechanism not supported.");
      }
    }

    private string B64(string s) { return Convert.ToBase64String(Encode(s)); }

    /// <summary>
    /// Sends command (null sends nothing and reads a greeting) and reads the whole reply, lines
    /// joined with "\n", into LastReply. A reply code outside [min, max] throws it as an error.
    /// </summary>
    private string Command(string command, int min, int max) {
      // A line with '-' after the 3-digit code continues the reply, so lines are read until one
      // with a space there. The code comes from the first line and the error text from the last.
      if (command != null) OnPITrail(0, command);
      P(command, "\r\n");
      string reply = it;
      OnPITrail(1, it);
      while (it.Length > 3 && it[3] == '-') {
        r();
        OnPITrail(1, it);
        reply += "\n" + it;
      }
      // LastReply shows every line of a multi-line reply, not only the last one read.
      it = reply;
      int code;
      // With min 0 and max 999 any numeric code passes, but a reply with no 3-digit code still
      // throws, as 118.
      if (!int.TryParse(reply.Length < 3 ? "" : reply.Substring(0, 3), out code) || code < min || code > max)
        throw new EngineException(code > 0 ? code : 118, "SMTP protocol error: " + it.Substring(it.LastIndexOf('\n') + 1));
      return reply;
    }

    private void Quit() {
      if (!NA()) return;
      // The connection is closed even when QUIT fails or gets a code other than 221.
      try { Command("QUIT", 221, 221); } finally { a(false, false); }
    }

    /// <summary>The address inside "Name &lt;address&gt;", else the text itself.</summary>
    private static string Address(string s) {
      // The last angle-bracket pair wins: "Ann <a@x>" gives "a@x".
      int i = s.LastIndexOf('<'), j = s.LastIndexOf('>');
      return (i >= 0 && j > i ? s.Substring(i + 1, j - i - 1) : s).Trim();
    }

    /// <summary>The message as sent after DATA: headers, a blank line, the body.</summary>
    private byte[] Content() {
      MemoryStream m = new MemoryStream();
      byte[] h = Encode(GetMessageHeadersString() + "\r\n");
      m.Write(h, 0, h.Length);
      // A stream replaces both the message and MessageFile. It is read from its current position
      // to its end and is not closed here.
      if (messageStream != null) {
        byte[] buf = new byte[8192];
        int n;
        while ((n = messageStream.Read(buf, 0, buf.Length)) > 0) m.Write(buf, 0, n);
      } else {
        m.Write(message, 0, message.Length);
        if (messageFile.Length > 0) {
          // MessageFile is read at send time, so changes to it up to then are included.
          byte[] f = File.ReadAllBytes(messageFile);
          m.Write(f, 0, f.Length);
        }
      }
      return m.ToArray();
    }

    /// <summary>Sends the message with the given verb (MAIL, SEND, SOML or SAML).</summary>
    private void Transmit(string verb) {
      ObjectList to = new ObjectList();
      foreach (Identity r in GetMessageRecipients()) to.Add(Address(r.GetAddress()));
      // This is checked before any connection is made.
      if (to.Size() == 0) throw new EngineException(118, "No recipients specified.");
      // A session opened here is closed after the send; one the caller opened is kept.
      bool wasConnected = NA();
      // The content is built before connecting, so a file or stream error fails before any command
      // is sent.
      byte[] data = Content();
      try {
        Open();
        Deliver(verb, Address(from), to, data);
      } catch (EngineException) {
        // A failed send leaves no session it opened, and no open transaction in a kept session.
        if (!wasConnected) a(false, false); else if (NA()) Command("RSET", 250, 250);
        throw;
      }
      if (!wasConnected) Quit();
    }

    private void Deliver(string verb, string sender, ObjectList to, byte[] data) {
      // DSN parameters go out only when DeliveryNotificationTo is set and the EHLO reply lists
      // DSN; a HELO session never has them.
      bool dsn = deliveryNotificationTo.Length > 0 && extensions.Contains("DSN");
      Command(verb + " FROM:<" + sender + ">" + (dsn ? " RET=HDRS" : ""), 250, 250);
      // 251 (not local, will forward) counts as accepted.
      foreach (string r in to) Command("RCPT TO:<" + r + ">" + (dsn ? " NOTIFY=SUCCESS,FAILURE" : ""), 250, 251);
      Command("DATA", 354, 354);
      // Dot-stuffing: a line that starts with "." gets a second one.
      MemoryStream m = new MemoryStream();
      bool lineStart = true;
      foreach (byte b in data) {
        if (lineStart && b == '.') m.WriteByte((byte) '.');
        m.WriteByte(b);
        lineStart = b == '\n';
      }
      // Data that does not end in LF gets CR LF, so the closing "." goes on a line of its own.
      if (!lineStart) m.Write(IEngineAccess.l, 0, 2);
      byte[] body = m.ToArray();
      je[0].u = body.Length;
      OnStartTransfer(0);
      // Sent in 16384-byte chunks: 40000 bytes go as 16384, 16384 and 7232, with progress reported
      // at 16384, 32768 and 40000.
      for (int off = 0; off < body.Length; off += 16384) {
        int n = Math.Min(16384, body.Length - off);
        w(body, off, n);
        OnTransfer(0, off + n, BufferUtil.CopyRange(body, off, n));
      }
      OnEndTransfer(0);
      // Command adds CR LF, so this sends the "." line that ends DATA; 250 means the message was
      // accepted.
      Command(".", 250, 250);
    }
    #endregion

    public virtual void ReleaseResources(bool detach) { base.Dispose(detach); }
    /// <summary>
    /// Dispose goes through ReleaseResources, so an override of it must call the base to release
    /// the connection.
    /// </summary>
    public override void Dispose(bool disposing) { ReleaseResources(disposing); }
  }
}
