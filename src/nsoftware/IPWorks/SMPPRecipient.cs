/*
 * Wraps one Xmpp.NativeSmppRecipient and exposes its address and recipient type, turning each
 * Xmpp.EngineException raised by the wrapped object into an IPWorksException. The internal
 * constructor adopts an existing native recipient and Unwrap hands it back, which lets the list
 * class store native objects and rebuild wrappers around them. Dispose releases the native object
 * and leaves obj null.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SMPPRecipient : ICloneable, IDisposable, global::Xmpp.ISerializableProps {
    private global::Xmpp.NativeSmppRecipient obj = null;

    public SMPPRecipient() {
      obj = new global::Xmpp.NativeSmppRecipient();
    }
    public SMPPRecipient(string address) {
      obj = new global::Xmpp.NativeSmppRecipient(address);
    }
    public SMPPRecipient(string address, int recipientType) {
      obj = new global::Xmpp.NativeSmppRecipient(address, recipientType);
    }

    /// <summary>
    /// Takes the native object as is, without copying, so setters on this wrapper change the object
    /// that every other holder sees.
    /// </summary>
    internal SMPPRecipient(global::Xmpp.NativeSmppRecipient obj) {
      this.obj = obj;
    }
    internal global::Xmpp.NativeSmppRecipient Unwrap() {
      return obj;
    }

#region Properties
    /// <summary>
    /// The recipient's address.
    /// </summary>
    [DefaultValue("")]
    public string Address { 
      get {
        try {
          return obj.GetAddress();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetAddress(value);
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// The type of recipient.
    /// </summary>
    [DefaultValue(SMPPRecipientTypes.smppRecipientTypeNormal)]
    public SMPPRecipientTypes RecipientType { 
      get {
        try {
          // The int is cast to the enum without a range check, so a number with no named
          // SMPPRecipientTypes member comes back as that value, not as an error.
          return (SMPPRecipientTypes) obj.GetRecipientType();
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetRecipientType((int) value);
        }
        catch(global::Xmpp.EngineException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
#endregion

#region Methods
    public void Dispose() {
      if(obj!=null && obj is IDisposable) {
        obj.Dispose();
      }

      // Afterwards every property and Clone throws NullReferenceException, which the
      // EngineException handlers do not convert.
      obj = null;
    }

    /// <summary>
    /// This operation clones a SMPPRecipient object
    /// </summary> 
    public object Clone() {
      return new SMPPRecipient((global::Xmpp.NativeSmppRecipient) obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // A null obj after Dispose fails the type test, so an empty array is returned;
      // GetShouldSerialize returns false in the same way.
      if(obj is global::Xmpp.ISerializableProps)
        return obj.GetDescriptiveProps();

      return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if(obj is global::Xmpp.ISerializableProps)
        return obj.GetShouldSerialize();
      return false;
    }
#endregion
  }
}
