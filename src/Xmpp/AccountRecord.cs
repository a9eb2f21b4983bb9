/*
 * Holds one account's directory fields as a record whose values are set by a constructor and only
 * read back through getters. Clone returns a shallow MemberwiseClone copy.
 */
namespace Xmpp {
using System;

internal sealed class AccountRecord : SettingsBase {
  private String accountName;
  private String description;
  private String mail;
  private String distinguishedName;
  private long flags;
  private String displayName;
  private String value7;
  private String value8;
  private String value9;

  /// <summary>
  /// Arguments are assigned by name, not in field order, so callers must pass them in this
  /// parameter order. The empty constructor instead sets every string to "" and flags to 0.
  /// </summary>
  public AccountRecord(String distinguishedName, String displayName, String accountName, String mail, String description, long flags, String value7, String value8, String value9) {
    this.distinguishedName = distinguishedName;
    this.displayName = displayName;
    this.accountName = accountName;
    this.mail = mail;
    this.description = description;
    this.flags = flags;
    this.value7 = value7;
    this.value8 = value8;
    this.value9 = value9;
  }

  public AccountRecord() {
    distinguishedName = "";
    displayName = "";
    accountName = "";
    mail = "";
    description = "";
    flags = 0;
    value7 = "";
    value8 = "";
    value9 = "";
  }

  public String GetDistinguishedName() {
    return distinguishedName;
  }

  public String GetDisplayName() {
    return displayName;
  }

  public String GetAccountName() {
    return accountName;
  }

  public String GetMail() {
    return mail;
  }

  public String GetDescription() {
    return description;
  }

  public long GetFlags() {
    return flags;
  }

  public override Object Clone() {
    return MemberwiseClone();
  }
}
}
