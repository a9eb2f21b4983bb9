using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// HTTP/1.1 client over the TCP client: DoRequest(action) sends the request (1 GET, 2 POST,
  /// 3 HEAD, 5 PUT, 6 DELETE; SetVerb overrides the verb; 4 resets) and reads the status line,
  /// headers and body (chunked, Content-Length or up to close), firing the hooks below as it goes.
  /// A status other than 2xx fails with error 151 once the body has been read.
  /// </summary>
  internal class WebDavBase : IReplyProvider {
    /// <summary>
    /// These start as "", and the request code tests their Length, so they must never be null.
    /// </summary>
    private string url = "", contentType = "", otherHeaders = "", verb = "", attachedFile = "";
    private string user = "", password = "", cookies = "";
    private byte[] postData = X;
    /// <summary>
    /// By default only the first 65536 bytes of a body are kept.
    /// </summary>
    private long limit = 65536;
    /// <summary>
    /// Only 0 sends Basic credentials up front. Only 1 answers a Digest challenge. Any other value
    /// sends no Authorization header.
    /// </summary>
    private int authScheme = 0; // 0 Basic, 1 Digest, 3 none
    /// <summary>
    /// With 2, a redirect from http to https is not followed unless OnRedirect accepts it.
    /// </summary>
    private int follow = 0; // FollowRedirects: 0 never, 1 always, 2 same scheme
    private bool keepAlive = true;
    private string statusLine = "", headerText = "", responseType = "";
    private MemoryStream body = new MemoryStream();
    private MemoryStream inbuf = new MemoryStream();
    private int inpos = 0;
    private MessageStream download = null;
    private ConnectionSettings settings = new ConnectionSettings();
    // Response headers (HeaderEntry) of the last request.
    protected internal ObjectList nn = new ObjectList();
    // Request line and headers, and the body, of the last request.
    protected internal byte[] ne = X;
    protected internal ByteBuffer nf = new ByteBuffer();

    public WebDavBase(object owner, object syncRoot) : base(owner, syncRoot) {}

    public virtual void OnStatus(string httpVersion, int statusCode, string description) {}
    public virtual void OnHeader(string field, string value) {}
    public virtual void OnRedirect(string location, bool[] accept) {}
    public virtual void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {}
    /// <summary>Adds headers of the subclass to the request being built.</summary>
    protected internal virtual void WriteSoapActionHeader(StringBuilder headers) {}

    public string S() { return url; }
    public void SetUrl(string value) { url = BufferUtil.NotNull(value); }
    public string GetRequestContentType() { return contentType; }
    public void SetRequestContentType(string value) { contentType = BufferUtil.NotNull(value); }
    public byte[] GetPostData() { return postData; }
    public void SetPostData(byte[] value) { postData = value == null ? X : value; }
    public string GetOtherHeaders() { return otherHeaders; }
    public void SetOtherHeaders(string value) { otherHeaders = BufferUtil.HeaderLine(value); }
    public void SetVerb(string value) { verb = BufferUtil.NotNull(value); }
    public void T(string value) { attachedFile = BufferUtil.NotNull(value); }
    public string GetUser() { return user; }
    public void yZ(string value) { user = BufferUtil.NotNull(value); }
    public string GetPassword() { return password; }
    public void KB(string value) { password = BufferUtil.NotNull(value); }
    /// <summary>Whether a redirect is followed before the Redirect hook may change it.</summary>
    public int GetFollowRedirects() { return follow; }
    public void SetFollowRedirects(int value) { follow = value; }
    public int GetAuthScheme() { return authScheme; }
    public void SetAuthScheme(int value) { authScheme = value; }
    /// <summary>Most bytes of a response body kept in GetResponseBody(); 0 keeps all.</summary>
    public void SetMaxBodyLength(long value) { limit = value; }
    public ConnectionSettings GetConnectionSettings() { return settings; }
    public void SetConnectionSettings(ConnectionSettings value) { settings = value; }
    /// <summary>Download stream: the response body is written to it instead of GetResponseBody().</summary>
    public void e(MessageStream value) { download = value; }
    public void I(MessageStream value) { ix = value; }
    /// <summary>Whether the connection stays open between requests.</summary>
    public void SetHttpKeepAlive(bool value) { keepAlive = value; }

    /// <summary>Clears the request of the last call (URL, verb, headers, body, file, credentials, settings).</summary>
    public new void l() {
      // Cookies, the auth scheme and the redirect mode are kept here; DoRequest(4) clears them as
      // well.
      url = contentType = otherHeaders = verb = attachedFile = user = password = "";
      postData = X;
      settings = new ConnectionSettings();
      ClearResponse();
    }

    /// <summary>Adds a cookie sent with every request until reset.</summary>
    public void E(string name, string value) {
      // Cookies only accumulate. Adding the same name twice sends both pairs.
      cookies += (cookies.Length > 0 ? "; " : "") + name + "=" + value;
    }

    /// <summary>Body, status line, header block and Content-Type of the last response.</summary>
    public byte[] GetResponseBody() { return body.ToArray(); }
    public string GetStatusLine() { return statusLine; }
    public string GetResponseHeaders() { return headerText; }
    public string GetResponseContentType() { return responseType; }

    /// <summary>The status code of a status line, e.g. "200".</summary>
    internal static string StatusCodeOf(string line) {
      // "HTTP/1.1 200 OK" gives "200"; a line with no space gives "".
      string[] parts = line.Split(' ');
      return parts.Length > 1 ? parts[1] : "";
    }

    public void SendGet(string url) { SetUrl(url); DoRequest(1); }
    public void SendPost(string url) { SetUrl(url); DoRequest(2); }
    public void SendPut(string url) { SetUrl(url); DoRequest(5); }
    public void J(string url) { SetUrl(url); DoRequest(6); }

    public override void OnData(byte[] data, bool endOfLine) {
      // Bytes are only appended here; Line and Body consume them from inpos.
      inbuf.Write(data, 0, data.Length);
    }

    public void DoRequest(int action) {
      if (action == 4) {
        url = contentType = otherHeaders = verb = attachedFile = user = password = cookies = "";
        postData = X;
        authScheme = follow = 0;
        ClearResponse();
        a(false, false);
        return;
      }
      // A verb set by SetVerb overrides the action, but only actions 2 and 5 send a body. For
      // example, SetVerb("PATCH") with action 1 sends none.
      string method = verb.Length > 0 ? verb : action == 2 ? "POST" : action == 3 ? "HEAD" : action == 5 ? "PUT" : action == 6 ? "DELETE" : "GET";
      bool send = action == 2 || action == 5;
      // Uri throws UriFormatException for a relative or malformed URL.
      Uri target = new Uri(url);
      string digest = null;
      Z();
      // Each pass sends one request. Passes repeat for at most one Digest retry and up to 20
      // redirects.
      for (int hops = 0; ; hops++) {
        ClearResponse();
        Request(method, target, send, digest);
        int code = ReadResponse(method);
        string location = null, challenge = null;
        // HTTP/1.0 closes by default, but any Connection header overrides that: only "close"
        // closes, and "keep-alive" keeps the connection open.
        bool close = statusLine.StartsWith("HTTP/1.0");
        foreach (HeaderEntry h in nn) {
          if (h.Matches("Location")) location = h.y();
          if (h.Matches("WWW-Authenticate") && h.y().StartsWith("Digest")) challenge = h.y();
          if (h.Matches("Connection")) close = BufferUtil.EqualsIgnoreCase(h.y(), "close");
        }
        if (close || !keepAlive) a(false, false);
        // A Digest challenge is answered once. A second 401 with a digest already set ends in
        // error 151 below.
        if (code == 401 && authScheme == 1 && digest == null && challenge != null && user.Length > 0) {
          digest = Digest(challenge, method, target.PathAndQuery);
          continue;
        }
        // Once 20 redirects have been followed, a further 3xx falls through to the error below.
        if (code >= 300 && code < 400 && location != null && hops < 20) {
          // A relative Location is resolved against the current target.
          Uri next = new Uri(target, location);
          // The follow mode presets the answer, and OnRedirect may change accept[0].
          bool[] accept = { follow == 1 || follow == 2 && next.Scheme == target.Scheme };
          OnRedirect(location, accept);
          if (accept[0]) {
            target = next;
            url = target.ToString();
            // 303 always becomes GET without a body. 300-302 change only POST. 307 and 308 keep
            // the method and body.
            if (code == 303 || (code < 303 && method == "POST")) { method = "GET"; send = false; }
            // The digest covers the old URI, so the next host must challenge again.
            digest = null;
            continue;
          }
        }
        // The body has already been read when this throws. "HTTP/1.1 404 Not Found" gives the
        // message text "404 Not Found".
        if (code < 200 || code > 299) throw new EngineException(151, "HTTP protocol error. " + statusLine.Substring(statusLine.IndexOf(' ') + 1));
        return;
      }
    }

    private void ClearResponse() {
      statusLine = headerText = responseType = "";
      nn.Clear();
      body.SetLength(0);
    }

    private void Request(string method, Uri target, bool send, string digest) {
      if (NA() && (!BufferUtil.EqualsIgnoreCase(Nw(), target.Host) || Nr() != target.Port)) a(false, false);
      if (!NA()) {
        ef(target.Host);
        eb(target.Port);
        a(true, true);
      }
      // Input left over from an earlier response is discarded, so this response is read from
      // offset 0.
      lock (fc) { inbuf.SetLength(0); inpos = 0; }
      byte[] data = X;
      Stream input = null;
      bool own = false;
      if (send) {
        // The body source, in order: the stream set by I(), then the attached file, then the post
        // data.
        if (ix != null) input = ix;
        else if (own = attachedFile.Length > 0) input = File.OpenRead(attachedFile);
        else data = postData;
      }
      try {
        // A stream is sent from its current position to its end. Stream.Length throws
        // NotSupportedException on streams that cannot seek.
        long length = input != null ? input.Length - input.Position : data.Length;
        // Uri.Authority carries the port only when it is not the scheme's default.
        StringBuilder head = new StringBuilder(method + " " + target.PathAndQuery + " HTTP/1.1\r\nHost: " + target.Authority + "\r\n");
        if (digest != null) head.Append("Authorization: Digest " + digest + "\r\n");
        else if (user.Length > 0 && authScheme == 0)
          head.Append("Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)) + "\r\n");
        if (cookies.Length > 0) head.Append("Cookie: " + cookies + "\r\n");
        if (send) {
          if (contentType.Length > 0) head.Append("Content-Type: " + contentType + "\r\n");
          head.Append("Content-Length: " + length + "\r\n");
        }
        if (!keepAlive) head.Append("Connection: close\r\n");
        WriteSoapActionHeader(head);
        // The last CRLF ends the header block, so otherHeaders goes just before it.
        head.Append(otherHeaders).Append("\r\n");
        ne = BufferUtil.ToBytes(head.ToString());
        nf.Clear();
        w(ne, 0, ne.Length);
        // A zero-length body fires no transfer events.
        if (!send || length == 0) return;
        je[0].u = length;
        OnStartTransfer(0);
        long sent = 0;
        byte[] chunk = new byte[16384];
        while (sent < length) {
          int n = input != null ? input.Read(chunk, 0, chunk.Length) : (int) Math.Min(chunk.Length, length - sent);
          if (n <= 0) break;
          // Post data is copied into the chunk starting from the offset already sent.
          if (input == null) Buffer.BlockCopy(data, (int) sent, chunk, 0, n);
          w(chunk, 0, n);
          nf.AppendRange(chunk, 0, n);
          sent += n;
          OnTransfer(0, sent, BufferUtil.CopyRange(chunk, 0, n));
        }
        OnEndTransfer(0);
      } finally {
        // Only a file opened here is closed; a stream set by I() stays open.
        if (own) input.Close();
      }
    }

    private int ReadResponse(string method) {
      int code;
      // Interim 1xx responses such as 100 Continue are read and their headers dropped until a
      // final status arrives.
      do {
        statusLine = Line();
        string[] parts = statusLine.Split(new char[] { ' ' }, 3);
        if (parts.Length < 2 || !int.TryParse(parts[1], out code)) throw new EngineException(151, "Bad HTTP status line: " + statusLine);
        // "HTTP/1.1" gives the version "1.1".
        OnStatus(parts[0].Substring(parts[0].IndexOf('/') + 1), code, parts.Length > 2 ? parts[2] : "");
        ReadHeaders(code >= 200);
      } while (code < 200);
      long size = -1;
      bool chunked = false;
      foreach (HeaderEntry h in nn) {
        // long.Parse throws FormatException on a non-numeric Content-Length.
        if (h.Matches("Content-Length")) size = long.Parse(h.y());
        if (h.Matches("Transfer-Encoding")) chunked = h.y().IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
        if (h.Matches("Content-Type")) responseType = h.y();
      }
      // HEAD, 204 and 304 responses never have a body read.
      if (method == "HEAD" || code == 204 || code == 304) return code;
      // An unknown size is stored as 0, so progress percentages stay at 0.
      je[1].u = size < 0 ? 0 : size;
      // A successful body goes to the local file when one is set and no download stream is.
      FileStream file = null;
      // Error and redirect bodies are not written to the local file.
      if (download == null && localFile.Length > 0 && code < 300) download = file = new FileStream(localFile, FileMode.Create);
      try {
        OnStartTransfer(1);
        long got = 0;
        if (chunked) {
          long n;
          // Chunk sizes are hexadecimal and extensions after ';' are ignored, so "1a;x=y" gives
          // 26. Size 0 ends the body, and the trailer lines that follow are read and dropped.
          while ((n = Convert.ToInt64(Line().Split(';')[0].Trim(), 16)) > 0) {
            got = Body(n, got);
            // This consumes the CRLF that follows each chunk's data.
            Line();
          }
          ReadHeaders(false);
        } else {
          // With neither chunking nor a length, size is -1 and the body is read until the
          // connection closes.
          Body(size, 0);
        }
      } finally {
        // The stream is cleared so the next request does not write to the closed file.
        if (file != null) { file.Close(); download = null; }
      }
      OnEndTransfer(1);
      return code;
    }

    private void ReadHeaders(bool keep) {
      string line;
      while ((line = Line()).Length > 0) {
        int colon = line.IndexOf(':');
        // Lines without a colon, and all lines when keep is false (interim responses, trailers),
        // are consumed but not stored.
        if (colon < 0 || !keep) continue;
        string name = line.Substring(0, colon), value = line.Substring(colon + 1).Trim();
        nn.Add(new HeaderEntry(name, value));
        headerText += line + "\r\n";
        OnHeader(name, value);
        if (BufferUtil.EqualsIgnoreCase(name, "Set-Cookie")) SetCookie(value);
      }
    }

    private void SetCookie(string value) {
      string[] parts = value.Split(';');
      // A cookie without '=' is reported as a name with an empty value.
      int eq = parts[0].IndexOf('=');
      string expires = "", domain = "", path = "";
      bool secure = false;
      for (int i = 1; i < parts.Length; i++) {
        string p = parts[i].Trim();
        int pe = p.IndexOf('=');
        string k = pe < 0 ? p : p.Substring(0, pe), v = pe < 0 ? "" : p.Substring(pe + 1);
        if (BufferUtil.EqualsIgnoreCase(k, "expires")) expires = v;
        else if (BufferUtil.EqualsIgnoreCase(k, "domain")) domain = v;
        else if (BufferUtil.EqualsIgnoreCase(k, "path")) path = v;
        else if (BufferUtil.EqualsIgnoreCase(k, "secure")) secure = true;
      }
      OnSetCookie(eq < 0 ? parts[0].Trim() : parts[0].Substring(0, eq).Trim(), eq < 0 ? "" : parts[0].Substring(eq + 1), expires, domain, path, secure);
    }

    // Reads count body bytes (all until the server closes when count < 0); returns the running total.
    private long Body(long count, long total) {
      while (count != 0) {
        int n;
        byte[] piece;
        lock (fc) {
          if (!More()) {
            if (count > 0) throw new EngineException(32000, "Connection closed.");
            break;
          }
          // With count below 0, all buffered bytes are taken; otherwise at most count.
          n = (int) Math.Min(inbuf.Length - inpos, count < 0 ? int.MaxValue : count);
          piece = BufferUtil.CopyRange(inbuf.GetBuffer(), inpos, n);
          inpos += n;
        }
        // A negative count never decreases, so only the connection closing ends that loop.
        if (count > 0) count -= n;
        total += n;
        if (download != null) download.Write(piece, 0, n);
        else if (limit <= 0 || body.Length < limit) body.Write(piece, 0, (int) (limit <= 0 ? n : Math.Min(n, limit - body.Length)));
        OnTransfer(1, total, piece);
      }
      return total;
    }

    // Waits for unread input; false once the connection closed with nothing left.
    private bool More() {
      WaitFor(delegate { return inpos < inbuf.Length || !NA(); });
      return inpos < inbuf.Length;
    }

    private string Line() {
      StringBuilder line = new StringBuilder();
      lock (fc) {
        while (true) {
          if (!More()) throw new EngineException(32000, "Connection closed.");
          // Each byte becomes one char, so header lines are read as Latin-1. A bare LF ends a
          // line, and CR is dropped wherever it appears.
          int b = inbuf.GetBuffer()[inpos++];
          if (b == '\n') break;
          if (b != '\r') line.Append((char) b);
        }
      }
      return line.ToString();
    }

    private string Digest(string challenge, string method, string uri) {
      string realm = Param(challenge, "realm"), nonce = Param(challenge, "nonce"), qop = Param(challenge, "qop");
      // The cnonce is 16 hex characters from a fresh GUID.
      string cnonce = Guid.NewGuid().ToString("N").Substring(0, 16);
      string ha1 = Md5(user + ":" + realm + ":" + password), ha2 = Md5(method + ":" + uri);
      string result = "username=\"" + user + "\", realm=\"" + realm + "\", nonce=\"" + nonce + "\", uri=\"" + uri + "\"";
      // RFC 2617 qop=auth form. nc stays 00000001 because each challenge is answered only once.
      if (qop.Length > 0) result += ", qop=auth, nc=00000001, cnonce=\"" + cnonce + "\", response=\"" + Md5(ha1 + ":" + nonce + ":00000001:" + cnonce + ":auth:" + ha2) + "\"";
      else result += ", response=\"" + Md5(ha1 + ":" + nonce + ":" + ha2) + "\"";
      string opaque = Param(challenge, "opaque");
      return opaque.Length > 0 ? result + ", opaque=\"" + opaque + "\"" : result;
    }

    private static string Param(string challenge, string name) {
      // This finds the first "name=" anywhere in the challenge, ignoring case. The value ends at a
      // quote or comma, so realm="a b", gives "a b".
      int i = challenge.IndexOf(name + "=", StringComparison.OrdinalIgnoreCase);
      if (i < 0) return "";
      string rest = challenge.Substring(i + name.Length + 1).TrimStart('"');
      int end = rest.IndexOfAny(new char[] { '"', ',' });
      return end < 0 ? rest : rest.Substring(0, end);
    }

    private static string Md5(string text) {
      using (MD5 md5 = MD5.Create())
        return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
    }
  }
}
