/*
 * Holds one group's directory fields as a record set by a constructor and read through getters,
 * with Clone returning a shallow MemberwiseClone copy. The empty constructor sets every string to
 * "" and groupType to 0.
 */
namespace Xmpp {
using System;

internal sealed class GroupRecord : SettingsBase {
  private String displayName;
  private String description;
  private String comment;
  private String groupName;
  private String distinguishedName;
  private String managedBy;
  private long groupType;
  private String members;
  private String sid;

  /// <summary>
  /// Parameters are assigned by name, and their order differs from the field order: it starts with
  /// groupName and groupType and ends with distinguishedName, members and sid. Callers must follow
  /// this list.
  /// </summary>
  public GroupRecord(String groupName, long groupType, String description, String comment, String displayName, String managedBy, String distinguishedName, String members, String sid) {
    this.displayName = displayName;
    this.description = description;
    this.comment = comment;
    this.groupName = groupName;
    this.distinguishedName = distinguishedName;
    this.managedBy = managedBy;
    this.groupType = groupType;
    this.members = members;
    this.sid = sid;
  }

  public GroupRecord() {
    displayName = "";
    description = "";
    comment = "";
    groupName = "";
    distinguishedName = "";
    managedBy = "";
    groupType = 0;
    members = "";
    sid = "";
  }

  public String GetDisplayName() {
    return displayName;
  }

  public String GetDescription() {
    return description;
  }

  public String GetComment() {
    return comment;
  }

  public String GetGroupName() {
    return groupName;
  }

  public String GetDistinguishedName() {
    return distinguishedName;
  }

  public String GetManagedBy() {
    return managedBy;
  }

  public long GetGroupType() {
    return groupType;
  }

  public String GetMembers() {
    return members;
  }

  public String GetSid() {
    return sid;
  }

  public override Object Clone() {
    return MemberwiseClone();
  }
}
}
