namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System;
  using System.ComponentModel;

  /// <summary><para>Represents a recipient of email used by the <see cref="nsoftware.IPWorks.iMail.IMail">IMail</see> component.</para>
  /// <para>The MessageRecipient type represents a Recipient for an outgoing message.</para></summary>
 #region MessageRecipient
 [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
 public  class MessageRecipient: ICloneable, IDisposable, ISerializableProps {


    /// <summary>
    /// Engine identity being wrapped; it is null after Dispose.
    /// </summary>
    private Identity obj = null;

    public MessageRecipient() {
      obj = new Identity();
    }

    public MessageRecipient(string address) {
      obj = new Identity(address);
    }

    public MessageRecipient(string address, int recipientType) {
      // recipientType is passed through as a raw int; RecipientType exposes it as
      // EmailRecipientTypes.
      obj = new Identity(address, recipientType);
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal MessageRecipient(Identity obj) {
      // Shares the given identity rather than copying it.
      this.obj = obj;
    }
    
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal Identity Unwrap() {
      return obj;
    }
    

    /// <summary><para>Mail Address of Recipient.</para></summary>
    /// 	<remarks><para>Mail Address of Recipient.</para>
    /// <para>Address of recipient.</para></remarks>
    [DefaultValue("")]
    public string Address {
      get {
        try {
          return obj.GetAddress();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetAddress(value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>Full Name of Recipient.</para></summary>
    /// 	<remarks><para>Full Name of Recipient.</para>
    /// <para>Full Name of recipient.</para></remarks>
    [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetLabel();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetLabel(value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>Reserved.</para></summary>
    /// 	<remarks><para>Reserved.</para>
    /// <para>Reserved.</para></remarks>
    [DefaultValue("")]
    public string Options {
      get {
        try {
          // Options is stored in the identity's domain slot, through GetDomain and SetDomain.
          return obj.GetDomain();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetDomain(value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>Specifies whether the recipient is a "To:", "Cc:" or "Bcc:" recipient (default is rtTo).</para></summary>
    /// 	<remarks><para>Specifies whether the recipient is a &quot;To:&quot;, &quot;Cc:&quot; or &quot;Bcc:&quot; recipient (default is rtTo).</para>
    ///  Recipient Type of recipient. Indicates whether this is a 'To:', 'Cc:' or 'Bcc:' recipient. 
    /// </remarks>
    [DefaultValue(EmailRecipientTypes.rtTo)]
    public EmailRecipientTypes RecipientType {
      get {
        try {
          // The raw kind value is cast without checking, so unknown values still come back as that
          // number.
          return (EmailRecipientTypes)obj.GetKind();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          // The enum is stored as its int value; the engine may reject unknown values with an
          // EngineException, which is rethrown as IPWorksException.
          obj.SetKind((int)value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }
 
     public void Dispose() {
       // Disposes the identity when possible; any later property access throws because obj is
       // null.
       if (obj != null && obj is IDisposable) { obj.Dispose();}
       obj = null;
     }

    public object Clone() {
      // Clones the identity so the copy is independent of this recipient.
      return new MessageRecipient((Identity)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Designer support; falls back to an empty array or false when the identity cannot report
      // them.
      if (obj is ISerializableProps) {
        return obj.GetDescriptiveProps();
      } else return new string[]{};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is ISerializableProps) {
        return obj.GetShouldSerialize();
      } else return false;
    }
 }
 
 #endregion

}
