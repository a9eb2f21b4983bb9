/*
 * Holds a label, address, domain and kind for one identity, with a setter for each, a display form
 * and value equality. Two identities are equal when address and kind match, and label and domain
 * are ignored. As a result, identities that differ only in those two fields count as one key in
 * hashed collections.
 */
namespace Xmpp {
using System;

internal sealed class Identity : SettingsBase {
  private String label = "";
  private String address = "";
  private String domain = "";
  private int kind = 0;

  public Identity() : this("", "", "", 0) {
  }

  public Identity(String address) : this("", address, "", 0) {
  }

  public Identity(String address, int kind) : this("", address, "", kind) {
  }

  public Identity(String label, String address, String domain, int kind) {
    this.label = label;
    this.address = address;
    this.domain = domain;
    this.kind = kind;
  }

  public String GetLabel() {
    return label;
  }

  public String GetAddress() {
    return address;
  }

  public String GetDomain() {
    return domain;
  }

  public int GetKind() {
    return kind;
  }

  public void SetLabel(String value) {
    label = value;
  }

  public void SetAddress(String value) {
    address = value;
  }

  public void SetDomain(String value) {
    domain = value;
  }

  public void SetKind(int value) {
    kind = value;
  }

  /// <summary>
  /// With a label, the result is the label in double quotes followed by the address in angle
  /// brackets. An empty label yields the bare address.
  /// </summary>
  public String ToDisplayString() {
    if (label.Length > 0)
      return "\"" + label + "\" <" + address + ">";
    else
      return address;
  }

  public override bool Equals(Object obj) {
    if (obj is Identity) {
      Identity other = (Identity)obj;
      return address.Equals(other.GetAddress()) && kind == other.GetKind();
    }
    else
      return false;
  }

  public override int GetHashCode() {
    // The hash is derived from address and kind, the same fields that Equals compares.
    return address.GetHashCode() * 31 + kind;
  }

  public override Object Clone() {
    return MemberwiseClone();
  }
}
}
