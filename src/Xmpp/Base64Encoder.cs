using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Xmpp {
  /// <summary>
  /// Netcode engine: Encode (f) turns the decoded data (DecodedData, DecodedFile or the input
  /// stream) into encoded data (EncodedData, EncodedFile or the output stream) in the format ajr,
  /// and Decode (b) goes back. Formats: 0 UUEncode, 1 Base64, 2 quoted-printable, 3 URL, 4 JIS
  /// (Shift_JIS to ISO-2022-JP), 5 yEnc, 6 MD5, 7 SHA1, 8 hex, 9 HTML, 10 HMAC, 11 UTF-8,
  /// 12 UTF-7, 13 Base32, 14 Base64URL. Hashes give raw digest bytes and cannot be decoded.
  /// Errors: 101 bad property value, 102 bad input data, 103 hash cannot be decoded,
  /// 104 yEnc CRC mismatch (reported through the Error event).
  /// </summary>
  internal class Base64Encoder : ConfigurableBase {
    private IProgressErrorEvents events;
    private byte[] decoded = new byte[0], encoded = new byte[0];
    private string decodedFile = "", encodedFile = "", fileName = "", mode = "0755", hmacKey = "";
    private bool overwrite;
    private int step = 1, fileCnt, last;
    private MessageStream input, output;

    /// <summary>Format (a NetcodeFormats value).</summary>
    internal int ajr;

    public Base64Encoder(object owner, object syncRoot) : base(syncRoot) { events = owner as IProgressErrorEvents; }

    public new byte[] l() { return decoded; }
    public void y(byte[] value) { decoded = value ?? new byte[0]; }
    public byte[] S() { return encoded; }
    public void k(byte[] value) { encoded = value ?? new byte[0]; }
    public string e() { return decodedFile; }
    public void C(string value) { decodedFile = value ?? ""; }
    public string M() { return encodedFile; }
    public void h(string value) { encodedFile = value ?? ""; }
    public string g() { return fileName; }
    public void V(string value) { fileName = value ?? ""; }
    public int TK() { return ajr; }
    public void g(int value) {
      if (value < 0 || value > 14) throw new EngineException(101, "Invalid Format.");
      ajr = value;
    }
    public string TH() { return mode; }
    public void uV(string value) { mode = value ?? ""; }
    public bool z() { return overwrite; }
    public void T(bool value) { overwrite = value; }
    public int N() { return step; }
    public void A(int value) {
      // A step of 0 turns Progress events off entirely.
      if (value < 0 || value > 100) throw new EngineException(101, "ProgressStep must be between 0 and 100.");
      step = value;
    }
    public int Tu() { return fileCnt; }
    public object k() { return GetSyncRoot(); }
    public new void D(object value) { SetSyncRoot(value); }
    public void O(MessageStream stream) { input = stream; }
    public void b(MessageStream stream) { output = stream; }

    /// <summary>ResetData: clears the data, files, file name, streams and file count.</summary>
    public void T() {
      decoded = new byte[0]; encoded = new byte[0];
      decodedFile = encodedFile = fileName = "";
      input = output = null;
      fileCnt = 0;
    }

    public void f() { Run(true); }
    public void b() { Run(false); }
    /// <summary>Runs an action: 2 encodes, anything else decodes.</summary>
    internal void uk(int action) { Run(action == 2); }

    /// <summary>The byte written as the two hex digits at data[position].</summary>
    internal static byte h(byte[] data, int position) { return (byte) (Hex(data[position]) << 4 | Hex(data[position + 1])); }

    public override void FireError(int code, string description) {
      if (events != null) events.FireError(code, description);
    }

    protected internal override string GetConfigValue(ClientOptions option) {
      if (option.Is("HMACKey")) {
        if (option.IsQuery()) return hmacKey;
        hmacKey = option.GetValue();
      } else
        return base.GetConfigValue(option);
      return "";
    }

    // Fires Progress when the percent read has moved by ProgressStep (and always at 0 and 100).
    private void Progress(long done, long total) {
      // Done at or past total, or a total of 0, counts as 100. For example, 2048 of 8192 gives 25.
      int p = total > 0 && done < total ? (int) (done * 100 / total) : 100;
      // The p > last test keeps each percent from firing twice, so 100 fires only once per run.
      if (step > 0 && p > last && (last < 0 || p == 100 || p - last >= step)) {
        last = p;
        if (events != null) events.FireProgress(p);
        A();
      }
    }

    private void Run(bool encode) {
      MessageStream source = input, target = output;
      // Streams set with O and b serve one run only. They are cleared before the work starts, even
      // if the run fails.
      input = output = null;
      string inFile = encode ? decodedFile : encodedFile, outFile = encode ? encodedFile : decodedFile;
      NumberedFileReader reader = null;
      SplitFileWriter writer = null;
      try {
        if (inFile.Length > 0) source = reader = new NumberedFileReader(inFile);
        byte[] data = encode ? decoded : encoded;
        long total = source != null ? source.Available() : data.Length;
        // With last at -1, the first Progress call always fires, so every run reports its starting
        // percent.
        last = -1;
        Progress(0, total);
        if (source != null) {
          MemoryStream ms = new MemoryStream();
          byte[] buf = new byte[4096];
          int n;
          while ((n = source.Read(buf, 0, buf.Length)) > 0) {
            ms.Write(buf, 0, n);
            Progress(ms.Length, total);
          }
          data = ms.ToArray();
          // The file count comes from the reader when decoding and from the writer when encoding,
          // and it is at least 1.
          if (!encode && reader != null) fileCnt = Math.Max(1, reader.GetFileIndex());
        }
        // This reports 100 once all input is read, before the conversion itself.
        Progress(1, 1);
        byte[] result = encode ? Encode(data) : Decode(data);
        // The output file is opened only after the conversion succeeds, so bad input does not
        // create or overwrite it.
        if (outFile.Length > 0) target = writer = new SplitFileWriter(outFile, 0, overwrite);
        if (target != null) {
          target.Write(result, 0, result.Length);
          target.Flush();
          if (encode && writer != null) fileCnt = Math.Max(1, writer.GetFileIndex());
        } else if (encode) encoded = result; else decoded = result;
      } catch (EngineException) {
        throw;
      } catch (Exception ex) {
        // Any other failure, such as an I/O or format error, becomes error 102 with the original
        // message.
        throw new EngineException(ex, 102, "Invalid data: " + ex.Message);
      } finally {
        if (reader != null) reader.Close();
        if (writer != null) writer.Close();
      }
    }

    private Encoding Charset() { return TextDecoder.Get(GetCharset()); }

    private static EngineException Bad(string what) { return new EngineException(102, "Invalid " + what + " data."); }

    private static int Hex(int c) {
      if (c >= '0' && c <= '9') return c - '0';
      // Setting bit 0x20 folds ASCII upper case to lower case. For example, 'A' (0x41) becomes 'a'
      // and gives 10.
      c |= 0x20;
      return c >= 'a' && c <= 'f' ? c - 'a' + 10 : -1;
    }

    private static void Put(MemoryStream o, string s) {
      foreach (char c in s) o.WriteByte((byte) c);
    }

    private static void Crlf(MemoryStream o) { o.WriteByte(13); o.WriteByte(10); }

    // The lines of data, without their CR LF or LF.
    private static System.Collections.Generic.List<byte[]> Lines(byte[] d) {
      var lines = new System.Collections.Generic.List<byte[]>();
      // A bare CR is not a line break, and a final LF adds no empty line. For example, "a\r\nb\n"
      // gives "a" and "b".
      for (int i = 0; i < d.Length;) {
        int j = Array.IndexOf(d, (byte) 10, i);
        if (j < 0) j = d.Length;
        int end = j > i && d[j - 1] == 13 ? j - 1 : j;
        byte[] line = new byte[end - i];
        Array.Copy(d, i, line, 0, line.Length);
        lines.Add(line);
        i = j + 1;
      }
      return lines;
    }

    private static string Text(byte[] line) { return Encoding.GetEncoding(28591).GetString(line); }

    private HashAlgorithm Mac() {
      return new HMACSHA1(Charset().GetBytes(hmacKey));
    }

    private byte[] Encode(byte[] d) {
      MemoryStream o = new MemoryStream();
      switch (ajr) {
        case 0: // UUEncode: header, lines of 45 bytes, then the empty line and end.
          Put(o, "begin " + mode + " " + fileName); Crlf(o);
          for (int i = 0; i < d.Length; i += 45) {
            int n = Math.Min(45, d.Length - i);
            o.WriteByte(Uu(n));
            for (int j = i; j < i + n; j += 3) {
              // Bytes past the end of the line are taken as 0, so a short last group still writes
              // four chars.
              int v = d[j] << 16 | (j + 1 < i + n ? d[j + 1] << 8 : 0) | (j + 2 < i + n ? d[j + 2] : 0);
              for (int s = 18; s >= 0; s -= 6) o.WriteByte(Uu(v >> s & 63));
            }
            Crlf(o);
          }
          Put(o, "`"); Crlf(o); Put(o, "end"); Crlf(o);
          break;
        case 1:
          Put(o, Convert.ToBase64String(d));
          break;
        case 2: { // Quoted-printable (RFC 2045): CR LF stays a line break, lines at most 76.
          int col = 0;
          for (int i = 0; i < d.Length; i++) {
            int c = d[i];
            if (c == 13 && i + 1 < d.Length && d[i + 1] == 10) { Crlf(o); col = 0; i++; continue; }
            // A space or tab before a CR LF, or at the end of the data, is written as =20 or =09
            // and not left bare.
            bool lineEnd = i + 1 == d.Length || d[i + 1] == 13 && i + 2 < d.Length && d[i + 2] == 10;
            string t = c == '=' || c < 32 && c != 9 || c > 126 || (c == 32 || c == 9) && lineEnd ? "=" + c.ToString("X2") : ((char) c).ToString();
            // Breaking at 75 leaves room for the '=' of the soft break, so no line is longer than
            // 76 chars.
            if (col + t.Length > 75) { Put(o, "="); Crlf(o); col = 0; }
            Put(o, t);
            col += t.Length;
          }
          break;
        }
        case 3: // URL (form) encoding.
          foreach (byte c in d) {
            if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '-' || c == '_' || c == '.' || c == '*') o.WriteByte(c);
            else if (c == ' ') o.WriteByte((byte) '+');
            else Put(o, "%" + c.ToString("X2"));
          }
          break;
        case 4: { // JIS: Shift_JIS bytes to ISO-2022-JP.
          int set = 0; // 0 ASCII, 1 JIS X 0208, 2 JIS X 0201 katakana
          for (int i = 0; i < d.Length; i++) {
            int c = d[i];
            // Half-width katakana bytes 0xA1 to 0xDF are written as 0x21 to 0x5F under ESC ( I.
            if (c >= 0xA1 && c <= 0xDF) {
              if (set != 2) { Put(o, "\x1b(I"); set = 2; }
              o.WriteByte((byte) (c - 0x80));
            } else if ((c >= 0x81 && c <= 0x9F || c >= 0xE0 && c <= 0xFC) && i + 1 < d.Length) {
              if (set != 1) { Put(o, "\x1b$B"); set = 1; }
              int c2 = d[++i];
              if (c >= 0xE0) c -= 0x40;
              // For example, Shift_JIS 0x82 0xA0 gives j1 0x23, which becomes 0x24 with c2 0x22,
              // so the JIS pair is 0x24 0x22.
              int j1 = (c - 0x81) * 2 + 0x21;
              if (c2 >= 0x9F) { j1++; c2 -= 0x7E; } else c2 -= c2 > 0x7F ? 0x20 : 0x1F;
              o.WriteByte((byte) j1); o.WriteByte((byte) c2);
            } else {
              if (set != 0) { Put(o, "\x1b(B"); set = 0; }
              o.WriteByte((byte) c);
            }
          }
          if (set != 0) Put(o, "\x1b(B");
          break;
        }
        case 5: { // yEnc: header, lines of 128, trailer with size and CRC-32.
          Put(o, "=ybegin line=128 size=" + d.Length + " name=" + fileName); Crlf(o);
          int col = 0;
          for (int i = 0; i < d.Length; i++) {
            int c = (d[i] + 42) & 255;
            // NUL, LF, CR and '=' are always escaped. Tab or space at a line's edge or at the
            // data's end is escaped too, as is '.' at a line start. For example, byte 214 becomes
            // 0 and is written as "=@".
            if (c == 0 || c == 10 || c == 13 || c == '=' || (c == 9 || c == 32) && (col == 0 || col >= 126 || i + 1 == d.Length) || c == '.' && col == 0) {
              o.WriteByte((byte) '='); c = (c + 64) & 255; col++;
            }
            o.WriteByte((byte) c);
            if (++col >= 128) { Crlf(o); col = 0; }
          }
          if (col > 0) Crlf(o);
          // The CRC is written as eight lowercase hex digits. For example, "123456789" gives
          // cbf43926.
          Put(o, "=yend size=" + d.Length + " crc32=" + Crc32(d).ToString("x8")); Crlf(o);
          break;
        }
        // Hash formats return the raw digest with no text encoding: 16 bytes for MD5, and 20 for
        // SHA1 and HMAC-SHA1.
        case 6: return MD5.Create().ComputeHash(d);
        case 7: return SHA1.Create().ComputeHash(d);
        case 8:
          foreach (byte c in d) Put(o, c.ToString("x2"));
          break;
        case 9: return Charset().GetBytes(WebUtility.HtmlEncode(Charset().GetString(d)));
        case 10: return Mac().ComputeHash(d);
        case 11: return Encoding.UTF8.GetBytes(Charset().GetString(d));
        case 12: return Encoding.UTF7.GetBytes(Charset().GetString(d));
        case 13: { // Base32 (RFC 4648) with '=' padding.
          const string a = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
          for (int i = 0; i < d.Length; i += 5) {
            int n = Math.Min(5, d.Length - i);
            long v = 0;
            for (int j = 0; j < 5; j++) v = v << 8 | (uint) (j < n ? d[i + j] : 0);
            int chars = (n * 8 + 4) / 5;
            // The chars count is the number of 5-bit groups that hold data. For example, 1 byte
            // gives 2 chars and 6 '=', and 4 bytes give 7 chars and 1 '='.
            for (int j = 0; j < 8; j++) o.WriteByte((byte) (j < chars ? a[(int) (v >> (35 - j * 5)) & 31] : '='));
          }
          break;
        }
        case 14:
          Put(o, Convert.ToBase64String(d).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
          break;
      }
      return o.ToArray();
    }

    private static byte Uu(int c) { return (byte) (c == 0 ? '`' : c + 32); }

    private static uint Crc32(byte[] d) {
      uint crc = 0xFFFFFFFF;
      foreach (byte c in d) {
        crc ^= c;
        for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? crc >> 1 ^ 0xEDB88320 : crc >> 1;
      }
      return ~crc;
    }

    private byte[] Decode(byte[] d) {
      MemoryStream o = new MemoryStream();
      switch (ajr) {
        case 0: { // UUEncode: begin line gives Mode and FileName; data lines up to end.
          // The begun flag starts true, so data with no begin line is decoded from its first line.
          // When a begin line exists, the lines before it are skipped.
          bool begun = true;
          foreach (byte[] line in Lines(d)) if (Text(line).StartsWith("begin ")) begun = false;
          foreach (byte[] line in Lines(d)) {
            string t = Text(line);
            if (!begun) {
              if (!t.StartsWith("begin ")) continue;
              string[] p = t.Split(new char[] { ' ' }, 3);
              if (p.Length > 1) mode = p[1];
              fileName = p.Length > 2 ? p[2] : "";
              begun = true;
              continue;
            }
            if (t.TrimEnd() == "end") break;
            if (line.Length == 0) continue;
            int n = (line[0] - 32) & 63, pos = 1;
            for (int k = 0; k < n; k += 3, pos += 4) {
              int v = 0;
              for (int s = 0; s < 4; s++) {
                int c = pos + s < line.Length ? line[pos + s] : 96;
                if (c < 32 || c > 96) throw Bad("UUEncode");
                v = v << 6 | (c - 32) & 63;
              }
              // Only n bytes are written, which drops the fill bytes of the last group.
              for (int s = 0; s < 3 && k + s < n; s++) o.WriteByte((byte) (v >> (16 - s * 8)));
            }
          }
          break;
        }
        case 1:
        case 14: {
          string s = Text(d);
          if (ajr == 14) {
            s = s.Trim().Replace('-', '+').Replace('_', '/');
            // For example, 6 chars get 2 '=' to reach a multiple of 4.
            s += new string('=', (4 - s.Length % 4) % 4);
          }
          try {
            return Convert.FromBase64String(s);
          } catch (FormatException) {
            throw Bad(ajr == 1 ? "Base64" : "Base64URL");
          }
        }
        case 2: // Quoted-printable: soft breaks dropped, =XX to bytes.
          for (int i = 0; i < d.Length; i++) {
            if (d[i] != '=') { o.WriteByte(d[i]); continue; }
            // An '=' before LF or CR LF is a soft break and is dropped. An '=' as the very last
            // byte is dropped with no error.
            if (i + 1 < d.Length && d[i + 1] == 10) i++;
            else if (i + 2 < d.Length && d[i + 1] == 13 && d[i + 2] == 10) i += 2;
            else if (i + 2 < d.Length && Hex(d[i + 1]) >= 0 && Hex(d[i + 2]) >= 0) { o.WriteByte(h(d, i + 1)); i += 2; }
            else if (i + 1 < d.Length) throw Bad("quoted-printable");
          }
          break;
        case 3:
          for (int i = 0; i < d.Length; i++) {
            if (d[i] == '+') o.WriteByte(32);
            else if (d[i] != '%') o.WriteByte(d[i]);
            else if (i + 2 < d.Length && Hex(d[i + 1]) >= 0 && Hex(d[i + 2]) >= 0) { o.WriteByte(h(d, i + 1)); i += 2; }
            else throw Bad("URL");
          }
          break;
        case 4: { // JIS: ISO-2022-JP to Shift_JIS.
          int set = 0;
          for (int i = 0; i < d.Length; i++) {
            int c = d[i];
            if (c == 27 && i + 2 < d.Length) {
              string esc = Text(new byte[] { d[i + 1], d[i + 2] });
              set = esc == "$B" || esc == "$@" ? 1 : esc == "(I" ? 2 : 0;
              i += 2;
            } else if (set == 1 && c > 32 && c < 127 && i + 1 < d.Length) {
              int c2 = d[++i];
              // For example, JIS 0x24 0x22 gives s1 0x82 and c2 0xA0, which reverses the encoder.
              int s1 = ((c - 0x21) >> 1) + 0x81;
              if (s1 > 0x9F) s1 += 0x40;
              if ((c & 1) != 0) { c2 += 0x1F; if (c2 >= 0x7F) c2++; } else c2 += 0x7E;
              o.WriteByte((byte) s1); o.WriteByte((byte) c2);
            } else o.WriteByte((byte) (set == 2 && c > 32 && c < 96 ? c + 0x80 : c));
          }
          break;
        }
        case 5: { // yEnc: header gives FileName; the trailer CRC-32 is checked.
          string crc = null;
          foreach (byte[] line in Lines(d)) {
            string t = Text(line);
            if (t.StartsWith("=ybegin ")) {
              int at = t.IndexOf(" name=");
              if (at >= 0) fileName = t.Substring(at + 6);
            } else if (t.StartsWith("=yend")) {
              int at = t.IndexOf(" crc32=");
              if (at >= 0) crc = t.Substring(at + 7).Split(' ')[0];
              break;
            } else if (!t.StartsWith("=ypart ")) {
              for (int i = 0; i < line.Length; i++) {
                int c = line[i];
                if (c == '=') {
                  if (++i == line.Length) throw Bad("yEnc");
                  c = line[i] - 64;
                }
                o.WriteByte((byte) (c - 42));
              }
            }
          }
          // A mismatch only fires error 104, and the decoded data is still returned. Data with no
          // crc32 field is not checked.
          if (crc != null && !crc.Equals(Crc32(o.ToArray()).ToString("x8"), StringComparison.OrdinalIgnoreCase)) {
            FireError(104, "CRC mismatch in yEnc data.");
            A();
          }
          break;
        }
        case 6:
        case 7:
        case 10:
          throw new EngineException(103, "A hash cannot be decoded.");
        case 8:
          for (int i = 0; i < d.Length; i++) {
            // Bytes up to 32, such as spaces and line breaks, may separate hex pairs but may not
            // split one.
            if (d[i] <= 32) continue;
            if (i + 1 >= d.Length || Hex(d[i]) < 0 || Hex(d[i + 1]) < 0) throw Bad("hex");
            o.WriteByte(h(d, i++));
          }
          break;
        case 9: return Charset().GetBytes(WebUtility.HtmlDecode(Charset().GetString(d)));
        case 11:
          try {
            // The throwing UTF8Encoding rejects invalid bytes instead of replacing them.
            return Charset().GetBytes(new UTF8Encoding(false, true).GetString(d));
          } catch (ArgumentException) {
            throw Bad("UTF-8");
          }
        case 12: return Charset().GetBytes(Encoding.UTF7.GetString(d));
        case 13: { // Base32: padding and white space skipped, letters in either case.
          const string a = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
          int v = 0, bits = 0;
          foreach (byte c in d) {
            if (c == '=' || c <= 32) continue;
            int x = a.IndexOf(char.ToUpperInvariant((char) c));
            if (x < 0) throw Bad("Base32");
            // Fewer than 8 bits are ever pending, so 16 bits are enough. For example, "MY======"
            // gives 0x66 with 2 bits left over, which are dropped.
            v = (v << 5 | x) & 0xFFFF;
            bits += 5;
            if (bits >= 8) { bits -= 8; o.WriteByte((byte) (v >> bits)); }
          }
          break;
        }
      }
      return o.ToArray();
    }
  }
}
