namespace Xmpp {
  // Element behind JSONElement. The Json engine that fills elements is not part of this code.
  internal class NativeJsonElement {
    private string name = "", text = "";
    public string GetName() { return name; }
    public string GetText() { return text; }
    public object Clone() { return MemberwiseClone(); }
  }
}
