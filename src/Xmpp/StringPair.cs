/*
 * Name and value pair with getters and setters. Clone returns a shallow memberwise copy, and the
 * parameterless constructor starts both as empty strings.
 */
namespace Xmpp {
internal sealed class StringPair : SettingsBase {
internal string Name;
internal string Value;
public StringPair() : this("", "") {
	}
public StringPair(string name, string value) {
		this.Name = name;
		this.Value = value;
	}
public string GetName() {
		return Name;
	}
public string GetValue() {
		return Value;
	}
public void SetName(string name) {
		Name = name;
	}
public void SetValue(string value) {
		this.Value = value;
	}
public override object Clone() {
		return this.MemberwiseClone();
	}
}
}
