// The Imap component's engine is not part of this code: this type holds only what its
// licence provider (ImapExtraValues, Imap_Ex.cs) sets.
namespace nsoftware.IPWorks {
  public class Imap {
    public string RuntimeLicense { get; set; }
  }
}
