// The Rshell component's engine is not part of this code: this type holds only what its
// licence provider (RshellExtraValues) sets.
namespace nsoftware.IPWorks {
  public class Rshell {
    public string RuntimeLicense { get; set; }
  }
}
