namespace Xmpp {
using System;
internal sealed class Jid {
/**
 *  Represents an XMPP address.
 */
	// The bare address (address@domain).
internal string BareJid = "";
	// The entire xmppAddress string.
internal string FullJid = "";
	// The username part of the xmppAddress (address@domain -> "address").
internal string User = "";
	// The domain name.
internal string Domain = "";
	// The resource (everything after the first '/' in xmppAddress - address@domain/resource -> "resource")
internal string Resource = "";
public void Reset() {
		Resource = "";
		Domain = User = "";
		FullJid = "";
		BareJid = "";
	}
/// <summary>
/// The split is at the first '/', then at the first '@' before it. For example, "u@d/r/x" gives
/// User "u", Domain "d", Resource "r/x", BareJid "u@d" and FullJid "u@d/r/x". A null address
/// throws.
/// </summary>
public void Parse(string address, string defaultDomain, string defaultResource) {
		// Clears fields left over from an earlier parse.
		Reset();
		// Parse out the resource
		// Find the index of the first "/", allow for nested resources in resource.
		int index = address.IndexOf("/");
		if (index >= 0) {
			Resource = BufferUtil.Substring(address, index +1);
			User = BufferUtil.Substring(address, 0, index);
		}
		else {
			Resource = defaultResource;
			User = address;
		}
		// Parse out the address and domain.
		// Find the index of the first "@", allow for nested @'s in xmppAddress.
		index = User.IndexOf("@");
		if (index >= 0) {
			Domain = BufferUtil.Substring(User, index +1);
			User = BufferUtil.Substring(User, 0, index);
		}
		else {
			Domain = defaultDomain;
		}
		// "@d" has an empty user, so BareJid is just "d" with no leading '@'.
		if (User.Length == 0) {
			BareJid = Domain;
		}
		else if (Domain.Length == 0) {
			BareJid = User;
		}
		else {
			BareJid = User + "@" + Domain;
		}
		if (Resource.Length == 0) {
			FullJid = BareJid;
		}
		else {
			FullJid = BareJid + "/" + Resource;
		}
	}
internal Jid(string address) {
		Parse(address, "", "");
	}
internal Jid(string address, string defaultDomain) {
		Parse(address, defaultDomain, "");
	}
internal Jid(string address, string defaultDomain, string defaultResource) {
		Parse(address, defaultDomain, defaultResource);
	}
/// <summary>
/// Compares only BareJid ignoring case, so the same address with different resources is equal. A
/// plain string is compared the same way.
/// </summary>
public override bool Equals(object obj) {
		if (obj is Jid) {
			return BufferUtil.EqualsIgnoreCase(this.BareJid, ((Jid)obj).BareJid);
		}
		else if (obj is string) {
			return BufferUtil.EqualsIgnoreCase(this.BareJid, (string) obj);
		}
		return false;
	}
public override int GetHashCode() {
		// Case-insensitive on BareJid so that hashing stays consistent with Equals.
		return StringComparer.OrdinalIgnoreCase.GetHashCode(BareJid);
	}
}
}
