using System;

namespace Xmpp {
  /// <summary>Base of the engine value classes (records, pairs, elements) the public lists wrap.</summary>
  internal class SettingsBase : ISerializableProps, IDisposable {
    public virtual object Clone() { return MemberwiseClone(); }

    /// <summary>Charset of the value's text; empty means the system default.</summary>
    public virtual string GetCharset() { return ""; }

    /// <summary>Designer serialization: the base value describes no properties and is not saved.</summary>
    public string[] GetDescriptiveProps() { return new string[0]; }
    public bool GetShouldSerialize() { return false; }

    public void Dispose() {}
  }
}
