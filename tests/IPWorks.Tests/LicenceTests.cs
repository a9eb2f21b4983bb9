using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  public class LicenceTests {
    [Fact]
    public void ComponentWithoutKeyRefuses() {
      var netcode = new Netcode();
      netcode.DecodedData = "x";
      Assert.Throws<System.ComponentModel.LicenseException>(() => netcode.Encode());
      Assert.Equal("", netcode.RuntimeLicense);
    }
  }
}
