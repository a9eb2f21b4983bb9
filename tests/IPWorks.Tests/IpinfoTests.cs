using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  public class IpinfoTests {
    [Fact]
    public void ResolvesNamesBothWays() {
      // Ipinfo's own code passes the licence check under Mono: no rtk_pass is set here.
      var ipinfo = new Ipinfo();
      Assert.Equal("127.0.0.1", ipinfo.ResolveName("localhost"));
      Assert.Equal("localhost", ipinfo.ResolveAddress("127.0.0.1"));
    }
  }
}
