/*
 * Holds a named attribute value as raw bytes, together with a modification operation, and converts
 * between that raw form and a text form for names ending in "GUID" or "Sid". Conversion runs only
 * when an LdapEngine was passed to the four-argument constructor and engine.lY() (for GUID) or
 * engine.lm() (for Sid) returns true. The other constructors pass null, so their values pass
 * through unchanged. GetConvertedValue applies ToDisplayValue to the stored bytes, while SetValue
 * and SetValueRange apply FromDisplayValue before storing.
 */
namespace Xmpp {
using System;

internal sealed class BinaryValue : SettingsBase {
  private int modOp;
  private String name;
  private byte[] value;
  private LdapEngine engine;

  public BinaryValue() : this("", "", 0) {
  }

  public BinaryValue(String name) : this(name, Defaults.B, 0) {
  }

  public BinaryValue(String name, String value) : this(name, value, 0) {
  }

  public BinaryValue(String name, String value, int modOp) : this(name, BufferUtil.ToBytes(value), modOp) {
  }

  public BinaryValue(String name, byte[] value, int modOp) : this(null, name, value, modOp) {
  }

  public BinaryValue(LdapEngine engine, String name, byte[] value, int modOp) {
    this.engine = engine;
    this.modOp = modOp;
    this.name = name;
    this.value = value;
  }

  public int GetModOp() {
    return modOp;
  }

  public String GetName() {
    return name;
  }

  public byte[] GetRawValue() {
    return value;
  }

  public byte[] GetConvertedValue() {
    return ToDisplayValue(GetRawValue());
  }

  /// <summary>
  /// Only 0, 1 and 2 are accepted here; the constructors store modOp without this check.
  /// </summary>
  public void SetModOp(int op) {
    if (op < 0 || op > 2) throw new EngineException(202, "Invalid ModOp value.");
    modOp = op;
  }

  public void SetName(String newName) {
    name = newName;
  }

  public void SetRawValue(byte[] newValue) {
    value = newValue;
  }

  public void SetValue(byte[] newValue) {
    SetRawValue(FromDisplayValue(newValue));
  }

  public void SetValueRange(byte[] buffer, int offset, int length) {
    SetValue(BufferUtil.CopyRange(buffer, offset, length));
  }

  /// <summary>
  /// Any exception is swallowed, and the raw bytes come back as given, because result is only
  /// replaced at the end of a branch.
  /// </summary>
  private byte[] ToDisplayValue(byte[] raw) {
    byte[] result = raw;
    try {
      if (engine != null && !BufferUtil.IsNullOrEmpty(name) && raw != null && raw.Length > 0) {
        if (engine.lY() && name.EndsWith("GUID"))
          result = BufferUtil.ToBytes(BufferUtil.GuidString(raw));
        else if (engine.lm() && name.EndsWith("Sid") && raw.Length >= 28) {
          int offset = 0;

          String sid = "S";
          sid += "-" + raw[offset++];
          sid += "-" + raw[offset++]; offset += 6;
          sid += "-" + BufferUtil.ReadLittleEndian(raw, offset, 4); offset += 4;
          sid += "-" + BufferUtil.ReadLittleEndian(raw, offset, 4); offset += 4;
          sid += "-" + BufferUtil.ReadLittleEndian(raw, offset, 4); offset += 4;
          sid += "-" + BufferUtil.ReadLittleEndian(raw, offset, 4); offset += 4;
          sid += "-" + BufferUtil.ReadLittleEndian(raw, offset, 4);
          result = BufferUtil.ToBytes(sid);
        }
      }
    }
    catch (System.Exception) {}
    return result;
  }

  private byte[] FromDisplayValue(byte[] text) {
    byte[] result = text;
    try {
      if (engine != null && !BufferUtil.IsNullOrEmpty(name) && text != null && text.Length > 0) {
        if (engine.lY() && name.EndsWith("GUID"))
          result = BufferUtil.GuidBytes(BufferUtil.ToText(text));
        else if (engine.lm() && name.EndsWith("Sid")) {
          String[] parts = BufferUtil.Split(BufferUtil.ToText(text), "-", true, true);
          // Eight parts are needed, "S" plus seven numbers; any further parts are ignored.
          if (parts != null && parts.Length >= 8 && parts[0].Equals("S")) {
            int offset = 0;
            result = new byte[28];
            for (int i = 1; i < 8; i++) {
              if (i == 1)
                result[offset++] = (byte)(int.Parse(parts[i]) & 255);
              else if (i == 2) {
                // The second number is written twice: at index 1, then at index 7 after offset
                // skips five bytes. The five 4-byte fields that follow therefore land at 8, 12,
                // 16, 20 and 24 and fill the 28-byte array, while bytes 2 to 6 stay zero.
                result[offset++] = (byte)(int.Parse(parts[i]) & 255); offset += 5;
                result[offset++] = (byte)(int.Parse(parts[i]) & 255);
              }
              else {
                BufferUtil.WriteLittleEndian(long.Parse(parts[i]), result, offset, 4); offset += 4;
              }
            }
          }
        }
      }
    }
    catch (System.Exception) {}
    return result;
  }

  /// <summary>
  /// MemberwiseClone is shallow, so a clone shares the same byte array and engine as the original.
  /// </summary>
  public override Object Clone() {
    return MemberwiseClone();
  }

  /// <summary>
  /// UTF-8 is reported only with an engine whose f() is at least 3; otherwise the base class
  /// decides.
  /// </summary>
  public override String GetCharset() {
    if (engine != null && engine.f() >= 3)
      return "UTF-8";
    else
      return base.GetCharset();
  }
}
}
