/*
 * Holds one string, empty by default, read through GetText; Clone makes a shallow MemberwiseClone
 * copy.
 */
namespace Xmpp {
using System;

internal sealed class TextValue : SettingsBase {
  private String text;

  public TextValue(String text) {
    this.text = text;
  }

  public TextValue() {
    text = "";
  }

  public String GetText() {
    return text;
  }

  public override Object Clone() {
    return MemberwiseClone();
  }
}
}
