using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// POP3 client engine (RFC 1939): logs on (USER/PASS, CRAM-MD5, APOP, SASL PLAIN, DIGEST-MD5),
  /// reads the mailbox size (STAT), lists (LIST, UIDL), fetches (RETR, TOP), deletes (DELE, RSET)
  /// and logs off with QUIT, which commits the deletions. Actions run one at a time.
  /// </summary>
  internal class ProtocolEngine : IReplyProvider {
    private IMailListEvents events;
    private string user = "", password = "", mailServer = "", uid = "", headersString = "";
    private int authMechanism = 0, mailPort = 110, maxLines = 0, messageNumber = 1, messageCount = 0, messageSize = 0;
    private long totalSize = 0;
    private bool includeHeaders = false;
    // The retrieved text: the body, after the headers when IncludeHeaders is set.
    private byte[] message = new byte[0];
    private MessageStream messageStream = null;
    private ObjectList headers = new ObjectList(), recipients = new ObjectList();

    public ProtocolEngine(object owner, object syncRoot) : base(owner, syncRoot) {
      events = owner as IMailListEvents;
      eY(IEngineAccess.l);
      D(true);
      // Message lines of any length stay whole.
      er(0);
    }

    #region events
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
    }
    public override void OnStartTransfer(int direction) { if (events != null) events.FireStartTransfer(direction); }
    public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      if (events != null) events.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred), text, true);
    }
    public override void OnEndTransfer(int direction) { if (events != null) events.FireEndTransfer(direction); }
    public override void FireError(int errorCode, string description) { if (events != null) events.FireError(errorCode, description); }
    private void Trail(int direction, string text) { if (events != null) events.FirePITrail(direction, text); }
    #endregion

    #region properties
    public new int R() { return authMechanism; }
    public void oG(int value) { authMechanism = value; }
    public bool Pv() { return includeHeaders; }
    public void OO(bool value) { includeHeaders = value; }
    public new string C() { return localFile; }
    public string PH() { return mailServer; }
    public void S(string value) { mailServer = BufferUtil.NotNull(value); }
    public int PA() { return mailPort; }
    public void J(int value) { mailPort = value; }
    public int PU() { return maxLines; }
    public void OX(int value) { maxLines = value; }
    public int Pn() { return messageNumber; }
    public void b(int value) { messageNumber = value; }
    public string PB() { return password; }
    public new void Q(string value) { password = BufferUtil.NotNull(value); }
    public string PM() { return user; }
    public void T(string value) { user = BufferUtil.NotNull(value); }
    public string d() { return GetLocalHost(); }
    public void Z(string value) { SetLocalHost(value); }
    public new void es(bool value) { if (value) x(); else T(); }
    public bool Pd() { return !running; }

    public int PO() { return messageCount; }
    public long Pj() { return totalSize; }
    public int PI() { return messageSize; }
    public string Pw() { return uid; }
    public byte[] PE() { return message; }
    public string PK() { return Decode(message); }
    public string Pq() { return headersString; }
    public ObjectList Pl() { return headers; }
    public ObjectList PT() { return recipients; }
    public string PZ() { return Header("From"); }
    public string Yd() { return Header("To"); }
    public string YP() { return Header("Cc"); }
    public string PG() { return Header("Subject"); }
    public string Ys() { return Header("Date"); }
    public string YY() { return Header("Reply-To"); }

    private string Header(string name) {
      HeaderEntry h = HeaderLineParser.FindEntry(headers, name);
      return h == null ? "" : h.y();
    }

    /// <summary>The stream Retrieve writes the message to instead of MessageText or LocalFile (null none).</summary>
    public void w(MessageStream value) { messageStream = value; }
    #endregion

    #region actions
    /// <summary>Connect: connects, logs on and reads MessageCount and TotalSize.</summary>
    public new void x() { RunAction(Open); }

    /// <summary>Disconnect: QUIT commits the deletions and ends the session.</summary>
    public void T() {
      RunAction(delegate {
        if (!NA()) return;
        try { Command("QUIT"); } finally { a(false, false); }
      });
    }

    /// <summary>Delete: marks MessageNumber deleted.</summary>
    public new void f() { RunAction(delegate { Command("DELE " + messageNumber); }); }

    /// <summary>Reset: undoes the deletions of this session.</summary>
    public new void A() { RunAction(delegate { Command("RSET"); }); }

    /// <summary>ListMessageSizes: one MessageList event per message with its size.</summary>
    public void O() { List("LIST", false); }

    /// <summary>ListMessageUIDs: one MessageList event per message with its unique id.</summary>
    public void I() { List("UIDL", true); }

    /// <summary>Retrieve: MessageNumber, whole (RETR) or with MaxLines body lines (TOP).</summary>
    public new void M() { RunAction(delegate { Fetch(false); }); }

    /// <summary>RetrieveHeaders: the headers of MessageNumber only (TOP n 0).</summary>
    public new void w() { RunAction(delegate { Fetch(true); }); }

    /// <summary>Command: sends a raw command; its status line is read into LastReply.</summary>
    public void Ow(string command) { RunAction(delegate { Send(command); }); }

    #endregion

    #region protocol
    private void Open() {
      if (NA()) return;
      if (mailServer.Length == 0) throw new EngineException(118, "MailServer is not set.");
      ef(mailServer);
      eb(mailPort);
      base.w();
      try {
        Login(Command(null));
        string[] stat = Command("STAT").Split(' ');
        messageCount = int.Parse(stat[1]);
        totalSize = long.Parse(stat[2]);
      } catch (EngineException) {
        a(false, false);
        throw;
      }
    }

    private void Login(string greeting) {
      if (authMechanism == 0) {
        Command("USER " + user);
        Command("PASS " + password);
      } else if (authMechanism == 1) {
        byte[] challenge = Convert.FromBase64String(Command("AUTH CRAM-MD5").Substring(1).Trim());
        Command(Convert.ToBase64String(Encode(user + " " + Hex(new HMACMD5(Encode(password)).ComputeHash(challenge)))));
      } else if (authMechanism == 3) {
        // The digest covers the greeting's "<...>" timestamp followed by the password.
        int i = greeting.IndexOf('<'), j = greeting.IndexOf('>', i + 1);
        if (i < 0 || j < 0) throw new EngineException(118, "The server does not support APOP.");
        Command("APOP " + user + " " + Hex(MD5.Create().ComputeHash(Encode(greeting.Substring(i, j - i + 1) + password))));
      } else if (authMechanism == 4) {
        AuthHeaderBuilder plain = new SaslPlainAuth();
        plain.SetWrapWidth(1);
        Command("AUTH PLAIN");
        Command(plain.BuildCredential(user, password, ""));
      } else if (authMechanism == 5) {
        DigestAuth digest = new DigestAuth();
        digest.SetWrapWidth(1);
        digest.SetDigestUri("pop/" + mailServer);
        digest.ParseChallenge(Command("AUTH DIGEST-MD5").Substring(1).Trim());
        digest.ParseChallenge(Command(digest.BuildCredential(user, password, "")).Substring(1).Trim());
        Command("");
      } else {
        throw new EngineException(118, "Authentication mechanism not supported.");
      }
    }

    private static string Hex(byte[] hash) { return BitConverter.ToString(hash).Replace("-", "").ToLower(); }

    /// <summary>Sends command (null sends nothing and reads the greeting) and reads its status line into LastReply.</summary>
    private string Send(string command) {
      if (command != null) Trail(0, command);
      P(command, "\r\n");
      Trail(1, it);
      return it;
    }

    /// <summary>Send, where a reply other than "+OK" or a "+" continuation throws it as an error.</summary>
    private string Command(string command) {
      if (!Send(command).StartsWith("+")) throw new EngineException(118, "POP protocol error: " + it);
      return it;
    }

    /// <summary>The next line of a multi-line reply with its dot-stuffing undone; null at the closing ".".</summary>
    private byte[] NextLine() {
      byte[] line = ReadLine();
      if (line.Length == 0 || line[0] != '.') return line;
      return line.Length == 1 ? null : BufferUtil.CopyRange(line, 1, line.Length - 1);
    }

    private void List(string command, bool uids) {
      RunAction(delegate {
        Command(command);
        for (byte[] line; (line = NextLine()) != null;) {
          string[] f = Decode(line).Split(' ');
          if (events != null) events.FireMessageList(int.Parse(f[0]), uids ? f[1] : "", uids ? 0 : int.Parse(f[1]));
        }
      });
    }

    /// <summary>
    /// Fetches MessageNumber: its size (LIST n), unique id (UIDL n) and the message, which goes to
    /// the message stream, LocalFile or MessageText; headersOnly reads the headers alone.
    /// </summary>
    private void Fetch(bool headersOnly) {
      int n = messageNumber;
      messageSize = int.Parse(Command("LIST " + n).Split(' ')[2]);
      string[] u = Send("UIDL " + n).Split(' ');
      uid = u[0] == "+OK" && u.Length > 2 ? u[2] : "";
      Stream output = null;
      MemoryStream text = null;
      FileStream file = null;
      if (!headersOnly) {
        if (messageStream != null) output = messageStream;
        else if (localFile.Length > 0) {
          try {
            output = file = new FileStream(localFile, FileMode.Create);
          } catch (Exception e) {
            throw new EngineException(e, 3, "Cannot create file \"" + localFile + "\".");
          }
        } else output = text = new MemoryStream();
      }
      try {
        Command(headersOnly ? "TOP " + n + " 0" : maxLines > 0 ? "TOP " + n + " " + maxLines : "RETR " + n);
        headers.Clear();
        recipients.Clear();
        headersString = "";
        StringBuilder head = new StringBuilder();
        bool inHeaders = true;
        long done = 0;
        je[1].u = messageSize;
        if (!headersOnly) OnStartTransfer(1);
        for (byte[] line; (line = NextLine()) != null;) {
          bool header = inHeaders;
          if (inHeaders && line.Length == 0) {
            inHeaders = false;
            Headers(head.ToString());
          } else if (inHeaders) {
            head.Append(Decode(line)).Append("\r\n");
          }
          if (output == null) continue;
          if (!header || includeHeaders) {
            output.Write(line, 0, line.Length);
            output.Write(IEngineAccess.l, 0, 2);
          }
          done += line.Length + 2;
          OnTransfer(1, done, line);
        }
        if (inHeaders) Headers(head.ToString());
        if (!headersOnly) OnEndTransfer(1);
      } finally {
        if (file != null) file.Close();
      }
      if (text != null) message = text.ToArray();
      else if (!headersOnly) message = new byte[0];
    }

    /// <summary>Keeps the received headers, reports each through the Header event and reads the recipients.</summary>
    private void Headers(string s) {
      headersString = s;
      HeaderLineParser.ParseLines(headers, s);
      foreach (HeaderEntry h in headers) if (events != null) events.FireHeader(h.GetName(), h.y());
      ValueListParser.AddParsedEntries(recipients, Yd(), 0);
      ValueListParser.AddParsedEntries(recipients, YP(), 1);
      ValueListParser.AddParsedEntries(recipients, Header("Bcc"), 2);
    }
    #endregion

    private static readonly string[] Months = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };
    // US zone names; EDT is -4 hours and each next pair is one hour further west.
    private static readonly string[] Zones = { "EDT", "EST", "CDT", "CST", "MDT", "MST", "PDT", "PST" };

    /// <summary>
    /// LocalizeDate: an RFC 822 date ("Tue, 1 Jan 2019 10:00:00 +0200") turned into local time, in
    /// the same form ("Tue, 01 Jan 2019 09:00:00 +0100").
    /// </summary>
    public string O(string date) {
      string s = date;
      if (s.IndexOf('(') >= 0) s = s.Substring(0, s.IndexOf('('));
      string[] t = s.Replace(",", " ").Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
      try {
        int i = char.IsDigit(t[0][0]) ? 0 : 1;
        int year = int.Parse(t[i + 2]);
        if (year < 50) year += 2000; else if (year < 1000) year += 1900;
        string[] hms = t[i + 3].Split(':');
        DateTime time = new DateTime(year, Array.IndexOf(Months, t[i + 1].Substring(0, 3).ToLower()) + 1, int.Parse(t[i]),
          int.Parse(hms[0]), int.Parse(hms[1]), hms.Length > 2 ? int.Parse(hms[2]) : 0, DateTimeKind.Utc);
        string zone = t.Length > i + 4 ? t[i + 4] : "";
        int minutes = 0, k = Array.IndexOf(Zones, zone.ToUpper());
        if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-'))
          minutes = (zone[0] == '-' ? -1 : 1) * (int.Parse(zone.Substring(1, 2)) * 60 + int.Parse(zone.Substring(3, 2)));
        else if (k >= 0) minutes = -60 * (4 + (k + 1) / 2);
        DateTime local = time.AddMinutes(-minutes).ToLocalTime();
        return local.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + local.ToString("zzz", CultureInfo.InvariantCulture).Replace(":", "");
      } catch (Exception e) {
        throw new EngineException(e, 118, "Invalid date: " + date);
      }
    }
  }
}
