namespace Xmpp {
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A BER element (X.690) of an LDAP message: a tag with either content bytes (B) or child elements
/// (C). A node with tag 0 has no header of its own; its children are written one after another.
/// Also parses received elements back into such a tree.
/// </summary>
internal sealed class FilterNode {
  internal int T;
  internal byte[] B;
  internal List<FilterNode> C = new List<FilterNode>();

  internal void k(FilterNode child) { C.Add(child); }

  /// <summary>Adds a primitive element with the given tag and content.</summary>
  internal void d(byte[] value, int tag) {
    FilterNode n = new FilterNode();
    n.T = tag;
    n.B = value;
    C.Add(n);
  }

  /// <summary>Adds an OCTET STRING.</summary>
  internal void N(byte[] value) { d(value, 4); }

  /// <summary>Adds a BOOLEAN with the given tag.</summary>
  internal void a(bool value, int tag) { d(new byte[] { (byte) (value ? 255 : 0) }, tag); }

  /// <summary>Adds an INTEGER (2) or ENUMERATED (10) with the given tag.</summary>
  internal void I(long value, int tag) {
    int n = 1;
    while (n < 8 && (value >> (8 * n - 1)) != 0 && (value >> (8 * n - 1)) != -1) n++;
    byte[] b = new byte[n];
    for (int i = 0; i < n; i++) b[i] = (byte) (value >> (8 * (n - 1 - i)));
    d(b, tag);
  }

  internal void y(int tag) { T = tag; }

  /// <summary>Makes the node a SEQUENCE.</summary>
  internal void v() { y(48); }

  internal byte[] e() {
    MemoryStream s = new MemoryStream();
    Write(s);
    return s.ToArray();
  }

  private void Write(MemoryStream s) {
    byte[] content = B;
    if (content == null) {
      MemoryStream inner = new MemoryStream();
      foreach (FilterNode c in C) c.Write(inner);
      content = inner.ToArray();
      if (T == 0) { s.Write(content, 0, content.Length); return; }
    }
    s.WriteByte((byte) T);
    int len = content.Length;
    if (len < 128) s.WriteByte((byte) len);
    else {
      int n = len > 0xFFFFFF ? 4 : len > 0xFFFF ? 3 : len > 0xFF ? 2 : 1;
      s.WriteByte((byte) (128 + n));
      for (int i = n - 1; i >= 0; i--) s.WriteByte((byte) (len >> (8 * i)));
    }
    s.Write(content, 0, len);
  }

  /// <summary>
  /// Length of the whole element at offset in data[..end], or -1 while it is not complete yet.
  /// </summary>
  internal static int Size(byte[] data, int offset, int end, out int header) {
    header = 2;
    if (end - offset < 2) return -1;
    int len = data[offset + 1];
    if (len >= 128) {
      header += len - 128;
      if (len > 132) throw new EngineException(-1, "Malformed BER element.");
      if (end - offset < header) return -1;
      len = 0;
      for (int i = offset + 2; i < offset + header; i++) len = len << 8 | data[i];
    }
    return end - offset < header + len ? -1 : header + len;
  }

  /// <summary>Parses the element at offset; constructed elements get their children parsed.</summary>
  internal static FilterNode P(byte[] data, int offset) {
    int header;
    int size = Size(data, offset, data.Length, out header);
    if (size < 0) throw new EngineException(-1, "Truncated BER element.");
    FilterNode n = new FilterNode();
    n.T = data[offset];
    if ((n.T & 32) == 0) {
      n.B = new byte[size - header];
      Array.Copy(data, offset + header, n.B, 0, n.B.Length);
    } else {
      for (int i = offset + header; i < offset + size; i += Size(data, i, data.Length, out header))
        n.C.Add(P(data, i));
    }
    return n;
  }

  /// <summary>The content as a signed integer.</summary>
  internal int i() {
    int v = B.Length > 0 && B[0] >= 128 ? -1 : 0;
    foreach (byte b in B) v = v << 8 | b;
    return v;
  }

  internal string s() { return B == null ? "" : BufferUtil.ToText(B); }
}
}
