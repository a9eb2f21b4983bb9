using System;
using System.Collections.Generic;
using System.Linq;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Soap. Peer from tests/peers/http.sh: the stand-in stubs/servers/http_server.py on
  // 127.0.0.1:18580, whose /soap adds a and b for method Add and faults for any other method.
  public class HttpTests {
    const string Base = "http://127.0.0.1:18580";

    static Soap NewSoap(string method) {
      var soap = Licensed.Pass(new Soap());
      soap.URL = Base + "/soap";
      soap.Timeout = 10;
      soap.Method = method;
      soap.MethodURI = "urn:calc";
      soap.AddParam("a", "2");
      soap.AddParam("b", "40");
      return soap;
    }

    [Fact]
    public void SoapCallsAMethodAndReadsTheResponseParameters() {
      var soap = NewSoap("Add");
      var status = new List<int>();
      soap.OnStatus += (s, e) => status.Add(e.StatusCode);
      soap.SendRequest();
      Assert.Equal("42", soap.ReturnValue);
      Assert.Equal("42", soap.Value("Result"));
      Assert.Equal("urn:calc#Add", soap.Value("Echo")); // the SOAPAction header the server got
      // After the call, Params holds the response parameters only; a and b are gone.
      Assert.Equal(new[] { "Result", "Echo" }, soap.Params.Select(p => p.Name).ToArray());
      Assert.Equal(new[] { 200 }, status);
      // A successful call leaves FaultCode empty.
      Assert.Equal(0, soap.FaultCode.Length);
    }

    // The stand-in parses the request as XML: another method, a method in another namespace and
    // a body that is not XML are faults.
    [Theory]
    [InlineData("Subtract", "urn:calc", null, "Unknown method Subtract")]
    [InlineData("Add", "urn:other", null, "No method in urn:calc")]
    [InlineData("Add", "urn:calc", "<Envelope><Body>", "Not XML")]
    public void SoapFaultEndsInAnErrorWithTheFaultDetails(string method, string uri, string packet, string fault) {
      var soap = NewSoap(method);
      soap.MethodURI = uri;
      // SendPacket sends SOAPPacket as it stands, while SendRequest builds the envelope from
      // Method, MethodURI and the parameters.
      if (packet != null) soap.SOAPPacket = packet;
      var ex = Assert.Throws<IPWorksSoapException>(() => { if (packet == null) soap.SendRequest(); else soap.SendPacket(); });
      Assert.Equal(173, ex.Code);
      Assert.Equal("soap:Client", soap.FaultCode);
      Assert.StartsWith(fault, soap.FaultString);
      // All three faults come from the same endpoint, so the actor is urn:calc whatever namespace
      // was sent.
      Assert.Equal("urn:calc", soap.FaultActor);
    }

    [Fact]
    public void SoapNotFoundEndsInAProtocolError() {
      var soap = NewSoap("Add");
      soap.URL = Base + "/nosuch";
      var ex = Assert.Throws<IPWorksSoapException>(() => soap.SendRequest());
      Assert.Equal(151, ex.Code);
      Assert.Contains("404", ex.Message);
    }

    [Theory]
    [InlineData(SoapFollowRedirects.frNever, false, false)]
    [InlineData(SoapFollowRedirects.frAlways, false, true)]
    [InlineData(SoapFollowRedirects.frSameScheme, false, true)]
    [InlineData(SoapFollowRedirects.frNever, true, true)] // the Redirect event accepts it
    public void RedirectIsFollowedAsFollowRedirectsAndTheEventSay(SoapFollowRedirects follow, bool accept, bool followed) {
      var soap = NewSoap("Add");
      soap.URL = Base + "/redirect307"; // a 307 to /soap: the POST is sent again
      soap.FollowRedirects = follow;
      var seen = new List<string>();
      // Location is reported as the server sent it, which here is a relative path.
      soap.OnRedirect += (s, e) => { seen.Add(e.Location); if (accept) e.Accept = true; };
      if (followed) {
        soap.SendRequest();
        Assert.Equal("42", soap.ReturnValue);
      } else {
        // Without following, the 307 itself ends the call and StatusLine keeps it.
        Assert.Equal(151, Assert.Throws<IPWorksSoapException>(() => soap.SendRequest()).Code);
        Assert.StartsWith("HTTP/1.1 307", soap.StatusLine);
      }
      // The event fires exactly once in every case, even under frNever. frSameScheme follows
      // because the target is http as well.
      Assert.Equal(new[] { "/soap" }, seen);
    }

    [Theory]
    [InlineData(SoapAuthSchemes.authBasic, "", "", false)]
    [InlineData(SoapAuthSchemes.authBasic, "user", "wrong", false)]
    [InlineData(SoapAuthSchemes.authBasic, "user", "secret", true)]
    [InlineData(SoapAuthSchemes.authDigest, "user", "wrong", false)]
    [InlineData(SoapAuthSchemes.authDigest, "user", "secret", true)]
    public void Authentication(SoapAuthSchemes scheme, string user, string password, bool ok) {
      var soap = NewSoap("Add");
      // Basic and Digest are guarded by different paths on the same server.
      soap.URL = Base + (scheme == SoapAuthSchemes.authBasic ? "/auth/soap" : "/digest/soap");
      soap.AuthScheme = scheme;
      soap.User = user;
      soap.Password = password;
      if (ok) {
        soap.SendRequest();
        Assert.Equal("42", soap.ReturnValue);
      } else {
        var ex = Assert.Throws<IPWorksSoapException>(() => soap.SendRequest());
        Assert.Equal(151, ex.Code);
        Assert.Contains("401", ex.Message);
      }
    }
  }
}
