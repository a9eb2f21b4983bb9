namespace Xmpp {
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Engine of the Ldap component: LDAP (RFC 4511) over the TCP client. Requests are BER-encoded
/// FilterNode trees; responses are parsed on the reader thread, where they fire the component's
/// events and end the operation that waits for them. With a positive timeout each operation
/// waits for its response; with 0 it returns at once.
/// </summary>
internal class LdapEngine : ISyncRootSetter {
  private ISearchEvents events;
  private string dn = "", password = "", sortAttributes = "";
  private int authMechanism, ldapVersion = 2, messageId = 1, pageSize, derefAliases, scope = 2, sizeLimit, timeLimit;
  private bool deleteOldRDN = true, returnValues = true, stopped;
  private int resultCode;
  private string resultDescription = "", resultDN = "";
  private ObjectList attributes = new ObjectList(), references = new ObjectList();
  private MemoryStream received = new MemoryStream();
  private byte[] saslCredentials = new byte[0];
  // The message id awaited, 0 when idle; the last one abandoned, whose answers are dropped; the
  // search request, resent with each page's cookie.
  private int pending, abandoned;
  private FilterNode search;

  private const string PagedOid = "1.2.840.113556.1.4.319", SortOid = "1.2.840.113556.1.4.473";

  public LdapEngine(object owner, object syncRoot) : base(owner, syncRoot) {
    eb(389);
  }

  public override void SetEventSink(object sink) { events = sink as ISearchEvents; }

  public override void OnConnected(int statusCode, string description) {
    if (events != null) events.FireConnected(statusCode, description);
  }
  public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
    if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
  }
  public override void OnDisconnected(int statusCode, string description) {
    received.SetLength(0);
    if (events != null) events.FireDisconnected(statusCode, description);
  }
  public override void FireError(int errorCode, string description) {
    if (events != null) events.FireError(errorCode, description);
  }

  #region properties
  public string GetServerName() { return Nw(); }
  public void SetServerName(string value) { ef(value); }
  public int GetServerPort() { return Nr(); }
  public void SetServerPort(int value) { eb(value); }
  public void SetTimeout(int value) { W(value); }
  public bool GetConnected() { return NA(); }
  public void SetConnected(bool value) { es(value); }
  public string GetDN() { return dn; }
  public void SetDN(string value) { dn = value == null ? "" : value; }
  public string GetPassword() { return password; }
  public void SetPassword(string value) { password = value == null ? "" : value; }
  public int GetAuthMechanism() { return authMechanism; }
  public void SetAuthMechanism(int value) { authMechanism = value; }
  public int GetLDAPVersion() { return ldapVersion; }
  public void SetLDAPVersion(int value) { ldapVersion = value; }
  /// <summary>The LDAP version, which sets the charset of attribute values (UTF-8 from 3 on).</summary>
  public new int f() { return ldapVersion; }
  public int GetMessageId() { return messageId; }
  public void SetMessageId(int value) { messageId = value; }
  public int GetPageSize() { return pageSize; }
  public void SetPageSize(int value) { pageSize = value; }
  public string GetSortAttributes() { return sortAttributes; }
  public void SetSortAttributes(string value) { sortAttributes = value == null ? "" : value; }
  public bool GetDeleteOldRDN() { return deleteOldRDN; }
  public void SetDeleteOldRDN(bool value) { deleteOldRDN = value; }
  public int GetSearchDerefAliases() { return derefAliases; }
  public void SetSearchDerefAliases(int value) { derefAliases = value; }
  public bool GetSearchReturnValues() { return returnValues; }
  public void SetSearchReturnValues(bool value) { returnValues = value; }
  public int GetSearchScope() { return scope; }
  public void SetSearchScope(int value) { scope = value; }
  public int GetSearchSizeLimit() { return sizeLimit; }
  public void SetSearchSizeLimit(int value) { sizeLimit = value; }
  public int GetSearchTimeLimit() { return timeLimit; }
  public void SetSearchTimeLimit(int value) { timeLimit = value; }
  public int GetResultCode() { return resultCode; }
  public string GetResultDescription() { return resultDescription; }
  public string GetResultDN() { return resultDN; }
  public IList GetAttributes() { return attributes; }
  public IList GetReferences() { return references; }
  public bool IsIdle() { return pending == 0; }
  /// <summary>Whether GUID and SID values are shown as text; no setting turns them on.</summary>
  public bool lY() { return false; }
  public bool lm() { return false; }
  #endregion

  #region operations
  /// <summary>Binds with DN and Password; with DIGEST-MD5, DN is the SASL user name, and each
  /// challenge (result 14) is answered until the server's result.</summary>
  public void Bind() {
    if (authMechanism > 1) throw new EngineException(-1, "Only simple and DIGEST-MD5 authentication are supported.");
    if (!NA()) w();
    DigestAuth digest = new DigestAuth();
    digest.SetDigestUri("ldap/" + Nw());
    byte[] credentials = null;
    while (true) {
      FilterNode op = new FilterNode(), sasl = new FilterNode();
      op.I(ldapVersion, 2);
      op.N(BufferUtil.ToBytes(authMechanism == 0 ? dn : ""));
      if (authMechanism == 0) op.d(BufferUtil.ToBytes(password), 128);
      else {
        sasl.N(BufferUtil.ToBytes("DIGEST-MD5"));
        if (credentials != null) sasl.N(credentials);
        sasl.y(0xA3);
        op.k(sasl);
      }
      op.y(0x60);
      Run(op, null);
      if (authMechanism == 0 || resultCode != 14) return;
      digest.ParseChallenge(BufferUtil.ToText(saslCredentials));
      // The first challenge is answered with the digest, a later one (rspauth) with nothing.
      credentials = BufferUtil.ToBytes(credentials == null ? digest.BuildCredential(dn, password, "") : "");
    }
  }

  public void Unbind() {
    FilterNode op = new FilterNode();
    op.d(new byte[0], 0x42);
    // Under the sync root, so the close that the server answers with cannot overtake this one.
    lock (fc) {
      if (!NA()) return;
      Send(op, null, false);
      pending = 0;
      a(false, false);
    }
  }

  public void Search(string filter) {
    filter = BufferUtil.NotNull(filter).Trim();
    if (!filter.StartsWith("(")) filter = "(" + filter + ")";
    FilterNode op = new FilterNode();
    op.N(BufferUtil.ToBytes(dn));
    op.I(scope, 10);
    op.I(derefAliases, 10);
    op.I(sizeLimit, 2);
    op.I(timeLimit, 2);
    op.a(!returnValues, 1);
    op.k(new FilterParser(BufferUtil.ToBytes(filter), 0).GetFilter());
    FilterNode list = new FilterNode();
    ArrayList names = new ArrayList();
    foreach (BinaryValue v in attributes)
      if (!BufferUtil.IsNullOrEmpty(v.GetName()) && !names.Contains(v.GetName().ToLower())) {
        names.Add(v.GetName().ToLower());
        list.N(BufferUtil.ToBytes(v.GetName()));
      }
    list.v();
    op.k(list);
    op.y(0x63);
    lock (fc) {
      references.Clear();
      search = op;
    }
    Run(op, SearchControls(new byte[0]));
  }

  /// <summary>The paged-results and sort controls of a search, or null when neither is asked for.</summary>
  private FilterNode SearchControls(byte[] cookie) {
    FilterNode controls = new FilterNode();
    if (pageSize > 0) {
      FilterNode value = new FilterNode();
      value.I(pageSize, 2);
      value.N(cookie);
      value.v();
      controls.k(Control(PagedOid, value));
    }
    if (sortAttributes.Trim().Length > 0) {
      // Each key is [-]type[:orderingRule]; a leading '-' sorts in reverse order.
      FilterNode keys = new FilterNode();
      foreach (string item in sortAttributes.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)) {
        string type = item.TrimStart('-');
        FilterNode key = new FilterNode();
        int colon = type.IndexOf(':');
        key.N(BufferUtil.ToBytes(colon < 0 ? type : type.Substring(0, colon)));
        if (colon >= 0) key.d(BufferUtil.ToBytes(type.Substring(colon + 1)), 128);
        if (item.StartsWith("-")) key.a(true, 129);
        key.v();
        keys.k(key);
      }
      keys.v();
      controls.k(Control(SortOid, keys));
    }
    if (controls.C.Count == 0) return null;
    controls.y(0xA0);
    return controls;
  }

  private static FilterNode Control(string oid, FilterNode value) {
    FilterNode c = new FilterNode();
    c.N(BufferUtil.ToBytes(oid));
    c.N(value.e());
    c.v();
    return c;
  }

  public void Add() {
    FilterNode op = new FilterNode();
    op.N(BufferUtil.ToBytes(dn));
    FilterNode list = new FilterNode();
    ArrayList names = new ArrayList();
    foreach (BinaryValue v in attributes) {
      if (names.Contains(v.GetName().ToLower())) continue;
      names.Add(v.GetName().ToLower());
      list.k(Attribute(v.GetName(), -1));
    }
    list.v();
    op.k(list);
    op.y(0x68);
    Run(op, null);
  }

  /// <summary>
  /// A SEQUENCE of the type and the SET of its non-empty values in Attributes: with from below 0
  /// all of them, else those of the run of that type and mod-op starting at index from.
  /// </summary>
  private FilterNode Attribute(string name, int from) {
    FilterNode a = new FilterNode(), values = new FilterNode();
    a.N(BufferUtil.ToBytes(name));
    for (int i = Math.Max(from, 0); i < attributes.Count; i++) {
      BinaryValue v = (BinaryValue) attributes[i];
      bool same = string.Equals(v.GetName(), name, StringComparison.OrdinalIgnoreCase);
      if (from >= 0 && (!same || v.GetModOp() != ((BinaryValue) attributes[from]).GetModOp())) break;
      if (same && v.GetRawValue() != null && v.GetRawValue().Length > 0)
        values.N(v.GetRawValue());
    }
    values.y(0x31);
    a.k(values);
    a.v();
    return a;
  }

  public void Modify() {
    FilterNode op = new FilterNode(), changes = new FilterNode();
    op.N(BufferUtil.ToBytes(dn));
    for (int i = 0; i < attributes.Count; i++) {
      BinaryValue v = (BinaryValue) attributes[i];
      FilterNode change = new FilterNode();
      change.I(v.GetModOp(), 10);
      change.k(Attribute(v.GetName(), i));
      change.v();
      changes.k(change);
      // Later attributes of the same type and mod-op went into this change.
      while (i + 1 < attributes.Count && string.Equals(((BinaryValue) attributes[i + 1]).GetName(), v.GetName(), StringComparison.OrdinalIgnoreCase)
          && ((BinaryValue) attributes[i + 1]).GetModOp() == v.GetModOp()) i++;
    }
    changes.v();
    op.k(changes);
    op.y(0x66);
    Run(op, null);
  }

  public void Delete() {
    FilterNode op = new FilterNode();
    op.d(BufferUtil.ToBytes(dn), 0x4A);
    Run(op, null);
  }

  public void ModifyRDN(string newRDN) { ModifyDN(newRDN, null); }

  /// <summary>Moves the entry DN under newSuperior, keeping its RDN.</summary>
  public void MoveToDN(string newSuperior) {
    int i = 0;
    while (i < dn.Length && dn[i] != ',') i += dn[i] == '\\' ? 2 : 1;
    ModifyDN(dn.Substring(0, Math.Min(i, dn.Length)), newSuperior);
  }

  private void ModifyDN(string newRDN, string newSuperior) {
    FilterNode op = new FilterNode();
    op.N(BufferUtil.ToBytes(dn));
    op.N(BufferUtil.ToBytes(BufferUtil.NotNull(newRDN)));
    op.a(deleteOldRDN, 1);
    if (newSuperior != null) op.d(BufferUtil.ToBytes(newSuperior), 128);
    op.y(0x6C);
    Run(op, null);
  }

  /// <summary>Compares the first attribute's value with the entry DN's.</summary>
  public void Compare() {
    if (attributes.Count == 0) throw new EngineException(-1, "No attribute to compare.");
    BinaryValue v = (BinaryValue) attributes[0];
    FilterNode op = new FilterNode(), ava = new FilterNode();
    op.N(BufferUtil.ToBytes(dn));
    ava.N(BufferUtil.ToBytes(v.GetName()));
    ava.N(v.GetRawValue() == null ? new byte[0] : v.GetRawValue());
    ava.v();
    op.k(ava);
    op.y(0x6E);
    Run(op, null);
  }

  public void SendExtendedRequest(string requestName, byte[] requestValue) {
    FilterNode op = new FilterNode();
    op.d(BufferUtil.ToBytes(BufferUtil.NotNull(requestName)), 128);
    if (requestValue != null && requestValue.Length > 0) op.d(requestValue, 129);
    op.y(0x77);
    Run(op, null);
  }

  /// <summary>Asks the server to abandon an operation; an operation waiting for it ends and what
  /// the server still sends for it fires no events.</summary>
  public void Abandon(int id) {
    FilterNode op = new FilterNode();
    op.I(id, 0x50);
    Send(op, null, false);
    lock (fc) { abandoned = id; if (pending == id) pending = 0; }
  }

  /// <summary>The values of the attributes of that type in Attributes, one a line.</summary>
  public string Attr(string type) {
    string result = null;
    foreach (BinaryValue v in attributes)
      if (string.Equals(v.GetName(), type, StringComparison.OrdinalIgnoreCase)) {
        string text = TextDecoder.Decode(v.GetConvertedValue() == null ? new byte[0] : v.GetConvertedValue(), v.GetCharset());
        result = result == null ? text : result + "\r\n" + text;
      }
    return result == null ? "" : result;
  }

  internal override void Hangup() {
    lock (fc) stopped = true;
    base.Hangup();
  }
  #endregion

  #region messages
  /// <summary>Sends the request (connecting first if need be) and, with a timeout, waits for its response.</summary>
  private void Run(FilterNode op, FilterNode controls) {
    if (!NA()) w();
    lock (fc) {
      stopped = false;
      Z();
      Send(op, controls, true);
      try {
        if (q() > 0) WaitFor(delegate { return pending == 0 || stopped || !NA(); });
      } catch (EngineException) {
        pending = 0;
        throw;
      }
      if (stopped || pending != 0 && q() > 0) {
        pending = 0;
        if (stopped) throw new EngineException(302, "Interrupted.");
        throw new EngineException(32000, "Connection closed.");
      }
    }
    A();
  }

  private int Send(FilterNode op, FilterNode controls, bool awaited) {
    FilterNode m = new FilterNode();
    byte[] data;
    int id;
    lock (fc) {
      id = messageId++;
      m.I(id, 2);
      m.k(op);
      if (controls != null) m.k(controls);
      m.v();
      data = m.e();
      if (awaited) pending = id;
    }
    w(data, 0, data.Length);
    return id;
  }

  /// <summary>Collects received bytes and handles each complete message (under the sync root).</summary>
  public override void OnData(byte[] data, bool endOfLine) {
    received.Write(data, 0, data.Length);
    byte[] buffer = received.ToArray();
    int offset = 0, header, size;
    while (!stopped && (size = FilterNode.Size(buffer, offset, buffer.Length, out header)) > 0) {
      try {
        Handle(FilterNode.P(buffer, offset));
      } catch (Exception e) {
        d(e);
      }
      offset += size;
    }
    received.SetLength(0);
    // An interrupt or unbind in a handler closed the connection: its unread rest is dropped.
    if (NA()) received.Write(buffer, offset, buffer.Length - offset);
  }

  private void Handle(FilterNode m) {
    int id = m.C[0].i();
    if (id == abandoned) return;
    FilterNode op = m.C[1];
    switch (op.T) {
    case 0x64: // SearchResultEntry
      attributes.Clear();
      foreach (FilterNode a in op.C[1].C) {
        string type = a.C[0].s();
        if (a.C[1].C.Count == 0) attributes.Add(new BinaryValue(this, type, new byte[0], 0));
        foreach (FilterNode v in a.C[1].C) attributes.Add(new BinaryValue(this, type, v.B, 0));
      }
      if (events != null) events.FireSearchResult(id, op.C[0].s());
      return;
    case 0x73: // SearchResultReference
      foreach (FilterNode uri in op.C) {
        references.Add(new TextValue(uri.s()));
        if (events != null) events.FireSearchResultReference(id, uri.s());
      }
      return;
    case 0x79: // IntermediateResponse
      return;
    }
    resultCode = op.C[0].i();
    resultDN = op.C[1].s();
    resultDescription = op.C[2].s();
    foreach (FilterNode c in op.C)
      if (c.T == 0xA3) foreach (FilterNode uri in c.C) references.Add(new TextValue(uri.s()));
      else if (c.T == 0x87) saslCredentials = c.B;
    if (op.T == 0x65) { // SearchResultDone
      if (pageSize > 0 && search != null) {
        byte[] cookie = Cookie(m);
        bool[] cancel = { false };
        if (events != null) events.FireSearchPage(id, resultDN, resultCode, resultDescription, cancel);
        if (cookie.Length > 0 && !cancel[0] && resultCode == 0) {
          Send(search, SearchControls(cookie), id == pending);
          return;
        }
      }
      if (events != null) events.FireSearchComplete(id, resultDN, resultCode, resultDescription);
    } else {
      if (events != null) events.FireResult(id, resultDN, resultCode, resultDescription);
      if (op.T == 0x78) { // ExtendedResponse
        string name = "";
        byte[] value = new byte[0];
        foreach (FilterNode c in op.C) {
          if (c.T == 0x8A) name = c.s();
          if (c.T == 0x8B) value = c.B;
        }
        if (events != null) events.FireExtendedResponse(id, resultDN, resultCode, resultDescription, name, value);
      }
    }
    if (id == pending) pending = 0;
  }

  /// <summary>The cookie of the paged-results control of a message (empty when there is none).</summary>
  private static byte[] Cookie(FilterNode m) {
    if (m.C.Count > 2)
      foreach (FilterNode c in m.C[2].C)
        if (c.C.Count > 1 && c.C[0].s() == PagedOid && c.C[c.C.Count - 1].T == 4)
          return FilterNode.P(c.C[c.C.Count - 1].B, 0).C[1].B;
    return new byte[0];
  }
  #endregion
}
}
