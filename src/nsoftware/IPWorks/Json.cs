// The Json component's engine is not part of this code: this type holds only what its
// licence provider (JsonExtraValues) sets.
namespace nsoftware.IPWorks {
  public class Json {
    public string RuntimeLicense { get; set; }
  }
}
