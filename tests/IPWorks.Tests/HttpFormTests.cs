using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Webform and Webupload, apart from HttpTests because they need WebUtils.cs (FormVarList,
  // FileVarList). Peer from tests/peers/http.sh on 127.0.0.1:18580: /echo answers "METHOD path",
  // a "name=value" line per form field and "file name filename size content" per upload;
  // /redirect is a 302 to /echo; /auth/ wants Basic user:secret; /cookie sets two cookies.
  public class HttpFormTests {
    const string Base = "http://127.0.0.1:18580";

    /// <summary>
    /// Empty lines, including the one after the final newline, are dropped.
    /// </summary>
    static string[] Lines(string text) { return text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries); }

    static Webform NewWebform(string path) {
      var form = Licensed.Pass(new Webform());
      form.URL = Base + path;
      form.Timeout = 10;
      return form;
    }

    // --- Webform ---

    [Theory]
    [InlineData(WebformEncodings.encURLEncoding, "POST")]
    [InlineData(WebformEncodings.encMultipartFormData, "POST")]
    [InlineData(WebformEncodings.encQueryString, "GET")]
    public void WebformSubmitsItsVariablesInEachEncoding(WebformEncodings encoding, string verb) {
      var form = NewWebform("/echo");
      form.Encoding = encoding;
      form.AddFormVar("name", "Ann Lee");
      form.AddFormVar("expr", "a&b=c+d");
      form.Submit();
      // Space, '&', '=' and '+' in a value must come back unchanged in every encoding. Only the
      // query-string encoding sends a GET.
      Assert.Equal(new[] { verb + " /echo", "name=Ann Lee", "expr=a&b=c+d" }, Lines(form.TransferredData));
      Assert.StartsWith("HTTP/1.1 200", form.StatusLine);
    }

    [Fact]
    public void WebformPostRedirectedBy302IsFollowedAsAGet() {
      var form = NewWebform("/redirect");
      // A 302 turns the POST into a GET without the form data, so the echo shows no field lines.
      form.FollowRedirects = WebformFollowRedirects.frAlways;
      form.AddFormVar("x", "1");
      form.Submit();
      Assert.Equal(new[] { "GET /echo" }, Lines(form.TransferredData));
    }

    [Fact]
    public void WebformReportsCookiesHeadersAndSendsCookies() {
      var form = NewWebform("/cookie");
      var cookies = new List<string>();
      var headers = new List<string>();
      form.OnSetCookie += (s, e) => cookies.Add(string.Join("|", e.Name, e.Value, e.Expires, e.Domain, e.Path, e.Secure));
      form.OnHeader += (s, e) => headers.Add(e.Field + ": " + e.Value);
      form.Submit();
      // Fields the server does not set come through as empty strings, and Secure comes through as
      // False.
      Assert.Equal(new[] { "session|abc123||127.0.0.1|/|False", "theme|dark|Wed, 01 Jan 2031 00:00:00 GMT|||True" }, cookies);
      // The /cookie response body is 12 bytes long, and the same header appears in
      // TransferredHeaders.
      Assert.Contains("Content-Length: 12", headers);
      Assert.Contains("Content-Length: 12", form.TransferredHeaders);

      form.URL = Base + "/echo";
      form.AddCookie("session", "abc123");
      form.AddCookie("theme", "dark");
      form.Submit();
      // Both cookies go in one Cookie header, joined by "; ".
      Assert.Contains("cookie=session=abc123; theme=dark", Lines(form.TransferredData));
    }

    // --- Webupload ---

    [Fact]
    public void WebuploadSendsFilesAndVariablesAsMultipartWithProgress() {
      string dir = Path.Combine(Path.GetTempPath(), "http18b-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      try {
        string big = Path.Combine(dir, "big.txt"), small = Path.Combine(dir, "small.txt");
        File.WriteAllText(big, new string('x', 100000));
        File.WriteAllText(small, "hello upload");
        var up = Licensed.Pass(new Webupload());
        up.URL = Base + "/echo";
        up.Timeout = 10;
        var progress = new List<int>();
        var received = new List<long>();
        up.OnUploadProgress += (s, e) => progress.Add(e.PercentDone);
        up.OnTransfer += (s, e) => received.Add(e.BytesTransferred);
        up.AddFormVar("title", "two files");
        up.AddFileVar("note", small);
        up.AddFileVar("doc", big);
        up.Upload();
        string[] lines = Lines(up.TransferredData);
        Assert.Equal("POST /echo", lines[0]);
        Assert.Equal("title=two files", lines[1]);
        Assert.Equal("file note small.txt 12 hello upload", lines[2]);
        // The echo repeats the 100000-byte file, which makes the response larger than the cap
        // checked below.
        Assert.StartsWith("file doc big.txt 100000 xxxx", lines[3]);
        Assert.Equal(0, progress.First());
        Assert.Equal(100, progress.Last());
        // More than three events in non-decreasing order show the upload reported in steps, not
        // just at the start and the end.
        Assert.True(progress.Count > 3 && progress.SequenceEqual(progress.OrderBy(p => p)));
        // The whole response arrives; TransferredData keeps its first 64 KB.
        Assert.True(received.Last() > 100000);
        // Transfer events count the whole body, while TransferredDataB stops at 65536 bytes.
        Assert.Equal(65536, up.TransferredDataB.Length);
      } finally {
        Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void WebuploadToAMissingPageEndsInAProtocolError() {
      var up = Licensed.Pass(new Webupload());
      up.Timeout = 10;
      up.AddFormVar("a", "b");
      // UploadTo takes the URL itself, so URL is never set on this instance.
      var ex = Assert.Throws<IPWorksWebuploadException>(() => up.UploadTo(Base + "/nosuch"));
      Assert.Equal(151, ex.Code);
      Assert.Contains("404", ex.Message);
    }
  }
}
