// The Rest component's engine is not part of this code: this type holds only what its
// licence provider (RestExtraValues) sets.
namespace nsoftware.IPWorks {
  public class Rest {
    public string RuntimeLicense { get; set; }
  }
}
