using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  public class NetcodeTests {
    // Strings stand for bytes one to one, so each vector is exact whatever the charset.
    static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    [Theory]
    [InlineData(NetcodeFormats.fmtUUEncode, "hello", "begin 0755 \r\n%:&5L;&\\`\r\n`\r\nend\r\n")]
    [InlineData(NetcodeFormats.fmtBase64, "hello", "aGVsbG8=")]
    [InlineData(NetcodeFormats.fmtQP, "a=b \u00e9", "a=3Db =E9")]
    [InlineData(NetcodeFormats.fmtURL, "a b&c/", "a+b%26c%2F")]
    [InlineData(NetcodeFormats.fmtJIS, "\u0093\u00fa\u0096\u007ba", "\u001b$BF|K\\\u001b(Ba")]
    [InlineData(NetcodeFormats.fmtYEncode, "hello", "=ybegin line=128 size=5 name=\r\n\u0092\u008f\u0096\u0096\u0099\r\n=yend size=5 crc32=3610a686\r\n")]
    [InlineData(NetcodeFormats.fmtMD5Hash, "hello", "5d41402abc4b2a76b9719d911017c592")]
    [InlineData(NetcodeFormats.fmtSHA1Hash, "hello", "aaf4c61ddcc5e8a2dabede0f3b482cd9aea9434d")]
    [InlineData(NetcodeFormats.fmtHex, "hello", "68656c6c6f")]
    [InlineData(NetcodeFormats.fmtHTML, "<a&b>", "&lt;a&amp;b&gt;")]
    [InlineData(NetcodeFormats.fmtHMAC, "The quick brown fox jumps over the lazy dog", "de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9")]
    [InlineData(NetcodeFormats.fmtUTF8, "hello", "hello")]
    [InlineData(NetcodeFormats.fmtUTF7, "a+b", "a+-b")]
    [InlineData(NetcodeFormats.fmtBase32, "hi", "NBUQ====")]
    [InlineData(NetcodeFormats.fmtBase64URL, "\u00fb\u00ff", "-_8")]
    public void EncodesAndDecodesEachFormat(NetcodeFormats format, string input, string expected) {
      var nc = Licensed.Pass(new Netcode());
      nc.Format = format;
      nc.Config("HMACKey=key");
      nc.DecodedDataB = Latin1.GetBytes(input);
      nc.Encode();
      bool hash = format == NetcodeFormats.fmtMD5Hash || format == NetcodeFormats.fmtSHA1Hash || format == NetcodeFormats.fmtHMAC;
      Assert.Equal(expected, hash ? BitConverter.ToString(nc.EncodedDataB).Replace("-", "").ToLower() : Latin1.GetString(nc.EncodedDataB));
      if (hash) return;
      nc.DecodedDataB = new byte[0];
      nc.Decode();
      Assert.Equal(input, Latin1.GetString(nc.DecodedDataB));
    }

    [Fact]
    public void EncodesAndDecodesFiles() {
      string dir = Path.Combine(Path.GetTempPath(), "netcode-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      byte[] data = new byte[5000];
      new Random(7).NextBytes(data);
      File.WriteAllBytes(Path.Combine(dir, "in.bin"), data);
      var nc = Licensed.Pass(new Netcode());
      nc.Format = NetcodeFormats.fmtUUEncode;
      nc.FileName = "in.bin";
      nc.Mode = "0644";
      nc.DecodedFile = Path.Combine(dir, "in.bin");
      nc.EncodedFile = Path.Combine(dir, "in.uue");
      nc.Encode();
      Assert.StartsWith("begin 0644 in.bin", File.ReadAllText(nc.EncodedFile));
      Assert.Throws<IPWorksNetcodeException>(() => nc.Encode()); // Overwrite is false

      nc.ResetData();
      nc.EncodedFile = Path.Combine(dir, "in.uue");
      nc.DecodedFile = Path.Combine(dir, "out.bin");
      nc.Decode();
      Assert.Equal(data, File.ReadAllBytes(nc.DecodedFile));
      Assert.Equal("in.bin", nc.FileName);
      Assert.Equal(1, nc.FileCnt);
      Directory.Delete(dir, true);
    }

    [Fact]
    public void DecodesNumberedPartsAndNeedsTheFirst() {
      string dir = Path.Combine(Path.GetTempPath(), "netcode-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      byte[] data = new byte[3000];
      new Random(5).NextBytes(data);
      var nc = Licensed.Pass(new Netcode());
      nc.Format = NetcodeFormats.fmtUUEncode;
      nc.FileName = "whole.bin";
      nc.DecodedDataB = data;
      nc.Encode();
      string text = Encoding.ASCII.GetString(nc.EncodedDataB);
      int a = text.IndexOf("\r\n", text.Length / 3) + 2, b = text.IndexOf("\r\n", 2 * text.Length / 3) + 2;
      File.WriteAllText(Path.Combine(dir, "p00.uue"), text.Substring(0, a));
      File.WriteAllText(Path.Combine(dir, "p01.uue"), text.Substring(a, b - a));
      File.WriteAllText(Path.Combine(dir, "p02.uue"), text.Substring(b));

      nc.ResetData();
      nc.EncodedFile = Path.Combine(dir, "p??.uue");
      nc.Decode();
      Assert.Equal(data, nc.DecodedDataB);
      Assert.Equal(3, nc.FileCnt);
      Assert.Equal("whole.bin", nc.FileName);

      nc.EncodedFile = Path.Combine(dir, "q??.uue");
      var ex = Assert.Throws<IPWorksNetcodeException>(() => nc.Decode());
      Assert.Equal(4, ex.Code);
      Assert.Contains("q00.uue\" does not exist.", ex.Message);
      Directory.Delete(dir, true);
    }

    [Fact]
    public void EncodesAndDecodesStreamsWithProgress() {
      byte[] data = new byte[100000];
      new Random(3).NextBytes(data);
      var nc = Licensed.Pass(new Netcode());
      var progress = new List<int>();
      nc.OnProgress += (s, e) => progress.Add(e.PercentDone);
      nc.Format = NetcodeFormats.fmtBase64;
      nc.ProgressStep = 10;
      var encoded = new MemoryStream();
      nc.SetInputStream(new MemoryStream(data));
      nc.SetOutputStream(encoded);
      nc.Encode();
      Assert.Equal(Convert.ToBase64String(data), Encoding.ASCII.GetString(encoded.ToArray()));
      Assert.True(progress.Count > 2);
      Assert.Equal(100, progress[progress.Count - 1]);

      var decoded = new MemoryStream();
      nc.SetInputStream(new MemoryStream(encoded.ToArray()));
      nc.SetOutputStream(decoded);
      nc.Decode();
      Assert.Equal(data, decoded.ToArray());
    }

    [Fact]
    public void BadInputTakesTheErrorPath() {
      var nc = Licensed.Pass(new Netcode());
      nc.Format = NetcodeFormats.fmtBase64;
      nc.EncodedData = "!!!";
      Assert.NotEqual(0, Assert.Throws<IPWorksNetcodeException>(() => nc.Decode()).Code);

      // A yEnc CRC that does not match is reported through OnError.
      int code = 0;
      nc.OnError += (s, e) => code = e.ErrorCode;
      nc.Format = NetcodeFormats.fmtYEncode;
      nc.EncodedDataB = Latin1.GetBytes("=ybegin line=128 size=1 name=x\r\n\u0092\r\n=yend size=1 crc32=00000000\r\n");
      nc.Decode();
      Assert.NotEqual(0, code);
      Assert.Equal("h", nc.DecodedData);
    }
  }
}
