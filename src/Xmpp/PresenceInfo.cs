/*
 * Holds one contact's presence (show, status, priority) keyed by its Jid. Equality and hashing
 * follow the Jid's case-insensitive bare address, and status changes are pushed to the owning
 * client.
 */
namespace Xmpp {
using System;
internal sealed class PresenceInfo : SettingsBase {
	// The xmpp address of the buddy.
internal Jid Jid = null;
	// The description.
internal string Description = "";
internal string Show = "";
internal int Priority = 0;
internal string Status = "";
internal string Hint = "";
internal int Flags = 0;
internal string DefaultStatus = "Available.";
internal XmppClient Owner = null;
public PresenceInfo(XmppClient owner) {
		Status = "";
		Jid = null;
		Show = "";
		Description = "";
		Priority = 0;
		Owner = owner;
	}
public PresenceInfo() : this(null) {
	}
/// <summary>
/// Requires Jid to be set. A full address with a resource equals one without, because only BareJid
/// is compared.
/// </summary>
public override bool Equals(object obj) {
		if (obj is PresenceInfo) {
			return this.Jid.Equals(((PresenceInfo)obj).Jid);
		}
		else if (obj is Jid) {
			return this.Jid.Equals(obj);
		}
		return false;
	}
public override int GetHashCode() {
		return Jid == null ? 0 : Jid.GetHashCode();
	}
public string GetStatus() {
		return Status;
	}
public string GetFullJid() {
		return Jid.FullJid;
	}
public string GetShow() {
		return Show;
	}
public string GetDescription() {
		return Description;
	}
public int GetPriority() {
		return Priority;
	}
/// <summary>
/// Only a status change triggers SendRosterItem; SetShow just stores its value.
/// </summary>
public void SetStatus(string status) {
		Status = status;
		if (Owner != null) {
			Owner.SendRosterItem(this);
		}
	}
public void SetShow(string show) {
		Show = show;
	}
public override object Clone() {
		return this.MemberwiseClone();
	}
}
}
