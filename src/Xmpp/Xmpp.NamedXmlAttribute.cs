/*
 * Holds one XML attribute as name, namespace, prefix and value strings. Equality compares
 * namespace and name with another attribute, or an optionally prefixed name with a string.
 */
namespace Xmpp {
  using System;
  using System.Text;

internal sealed class NamedXmlAttribute : SettingsBase {

    internal string Name;
    internal string Namespace;
    internal string Prefix;
    internal string Value;

    internal static byte[] Buffer;

    public NamedXmlAttribute(string name, string ns, string prefix, string value) {
      Name = name;
      this.Namespace = ns;
      this.Prefix = prefix;
      this.Value = value;
    }

    /// <summary>
    /// Empty strings rather than null, so the methods below can be called on a default instance.
    /// </summary>
    public NamedXmlAttribute() {
      Name = "";
      this.Namespace = "";
      this.Prefix = "";
      this.Value = "";
    }

    public string GetName()
    {
      return Name;
    }

    public string GetNamespace()
    {
      return this.Namespace;
    }

    public string GetPrefix()
    {
      return this.Prefix;
    }

    public string GetValue()
    {
      return this.Value;
    }

    /// <summary>
    /// A name with a colon after its first character is compared with "prefix:name", e.g. "D:href"
    /// matches prefix D and name href; otherwise only the local name is compared.
    /// </summary>
    public bool MatchesName(string name)
    {
      if (name.IndexOf(":") > 0) {
        return name.Equals(this.Prefix + ":" + Name);
      }
      else return name.Equals(Name);
    }

    public override bool Equals(object other)
    {
      if (other is string) {
        return MatchesName((string)other);
      }
      if (other is NamedXmlAttribute) {
        NamedXmlAttribute attribute = (NamedXmlAttribute)other;
        // Prefix is ignored, so two attributes bound to the same namespace under different
        // prefixes are equal.
        return this.Namespace.Equals(attribute.Namespace) && Name.Equals(attribute.Name);
      }
      return base.Equals(other);
    }

    /// <summary>
    /// Hashes on the name only, so attributes equal by namespace and name also hash alike.
    /// </summary>
    public override int GetHashCode() {
      return Name.GetHashCode();
    }

    public override string ToString() {
      StringBuilder result = new StringBuilder();
      if (this.Prefix.Length > 0) {
        result.Append(this.Prefix + ":");
      }
      // A value containing a double quote is wrapped in single quotes, e.g. say "x" gives a='say
      // "x"'; the value itself is not escaped.
      char quote = this.Value.IndexOf("\"") >= 0 ? '\'' : '"';
      result.Append(Name + "=" + quote + this.Value + quote);
      return result.ToString();
    }

    public override object Clone() {
      return MemberwiseClone();
    }
  }
}
