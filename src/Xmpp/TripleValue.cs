/*
 * Holds three strings fixed at construction, all empty by default, read through GetFirst,
 * GetSecond and GetThird. Clone returns a shallow MemberwiseClone copy.
 */
namespace Xmpp {
using System;

internal sealed class TripleValue : SettingsBase {
  private String third;
  private String first;
  private String second;

  public TripleValue() {
    first = "";
    second = "";
    third = "";
  }

  public TripleValue(String first, String second, String third) {
    this.first = first;
    this.second = second;
    this.third = third;
  }

  public String GetFirst() {
    return first;
  }

  public String GetSecond() {
    return second;
  }

  public String GetThird() {
    return third;
  }

  public override Object Clone() {
    return MemberwiseClone();
  }
}
}
