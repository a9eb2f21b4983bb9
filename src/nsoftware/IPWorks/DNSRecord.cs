namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System;
  using System.ComponentModel;

  /// <summary><para>Represents a record as returned by the DNSQ component.</para>
  /// <para>This type represents the DNS records returned by the component as a result of the queries performed.</para></summary>
 #region DNSRecord
 [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
 public  class DNSRecord: ICloneable, IDisposable, ISerializableProps {


    /// <summary>
    /// Engine record being wrapped; all properties read it directly, and it is null after Dispose.
    /// </summary>
    private DnsRecord obj = null;

    public DNSRecord() {
      obj = new DnsRecord();
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal DNSRecord(DnsRecord obj) {
      // Shares the given record instead of copying it, so this wrapper and the list see the same
      // data.
      this.obj = obj;
    }
    
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal DnsRecord Unwrap() {
      return obj;
    }
    

    /// <summary><para>The domain queried.</para>
    /// 	<para>The following properties will be populated from the response.</para></summary>
    /// 	<remarks><para>The following properties will be populated from the response.</para>
    /// <para>This field contains the domain name that was queried.</para></remarks>
    [DefaultValue("")]
    public string Domain {
      get {
        try {
          // Every accessor converts EngineException into IPWorksException so callers see one
          // exception type.
          return obj.GetName();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>The number of fields is in the record.</para>
    /// 	<para>This is useful for enumerating TXT response types.</para></summary>
    /// 	<remarks><para>This is useful for enumerating TXT response types.</para>
    /// <para>Queries for TXT records can result in multiple strings being returned.</para>
    /// <para>This property will be set to the number of strings returned.</para>
    /// <para>Subsequent strings can be iterated and retrieved by using <see cref="nsoftware.IPWorks.DNSRecord.FieldIndex">FieldIndex</see>.</para></remarks>
    [DefaultValue(0)]
    public int FieldCount {
      get {
        try {
          return obj.GetFieldCount();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>The index of the current field.</para>
    /// 	<para>This is useful for enumerating TXT response types.</para></summary>
    /// 	<remarks><para>This is useful for enumerating TXT response types.</para>
    /// 	<para>Queries for TXT records can return multiple strings. This property can be used to iterate over the strings.</para>
    /// 	<para>Subsequent strings can be iterated by using the <see cref="nsoftware.IPWorks.DNSQ.GetRecord">GetRecord</see> event
    /// 	while incrementing <see cref="nsoftware.IPWorks.DNSRecord.FieldIndex">FieldIndex</see> and accessing its <see cref="nsoftware.IPWorks.DNSRecord.FieldValueB">FieldValueB</see>.</para></remarks>
    [DefaultValue(1)]
    public int FieldIndex {
      get {
        try {
          return obj.GetFieldIndex();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          // FieldIndex selects which field FieldName, FieldValue and FieldValueB return; change it
          // before reading those.
          obj.SetFieldIndex(value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }
    
    /// <summary><para>The name of the current field.</para>
    /// 	<para>This is useful for enumerating TXT response types.</para></summary>
    /// 	<remarks><para>This is useful for enumerating TXT response types.</para>
    /// <para>Queries for TXT records can result in multiple strings being returned.</para>
    /// <para>This property contains the name of the current field.</para>
    /// <para>Subsequent strings can be iterated and retrieved by using <see cref="nsoftware.IPWorks.DNSRecord.FieldIndex">FieldIndex</see>.</para></remarks>
    [DefaultValue("0")]
    public string FieldName {
      get {
        try {
          return obj.GetFieldName();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }


    /// <summary><para>The value of the current TXT field.</para>
    /// 	<para>Reserved.</para></summary>
    /// 	<remarks><para>Reserved.</para>
    /// <para>This property contains the value of the current field being enumerated.</para></remarks>
    public byte[] FieldValueB {
      
      get {
        try {
          return obj.GetCurrentField();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      
    }
    public string FieldValue {
      
      get {
        try {
          // Decoded with the record's own charset; use FieldValueB for the raw bytes.
          return TextDecoder.Decode(obj.GetCurrentField(), obj.GetCharset());
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      
    }
    

    /// <summary><para>The value returned by the request.</para>
    /// 	<para>This is useful for identifying the <see cref="nsoftware.IPWorks.DNSQ.RecordType">RecordType</see> returned and implementing appropriate code to parse them.</para></summary>
    /// 	<remarks><para>This is useful for identifying the <see cref="nsoftware.IPWorks.DNSQ.RecordType">RecordType</see> returned and implementing appropriate code to parse them.</para>
    /// <para>This property returns the content of the corresponding field in the response.</para></remarks>
    public byte[] RecordDataB {
      
      get {
        try {
          return obj.GetData();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      
    }
    public string RecordData {
      
      get {
        try {
          // Same bytes as RecordDataB, decoded with the record's charset.
          return TextDecoder.Decode(obj.GetData(), obj.GetCharset());
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      
    }
    

    /// <summary><para>Returns the type of the current record.</para>
    /// 	<para>This value will be the constant value of the <see cref="nsoftware.IPWorks.DNSRecordTypes">DNSRecordTypes</see> enumeration that corresponds to the type of the current field being returned (through the <see cref="nsoftware.IPWorks.DNSQ.GetRecord">GetRecord</see> event), as determined by the class constant RecordType.</para></summary>
    /// 	<remarks><para>This value will be the constant value of the <see cref="nsoftware.IPWorks.DNSRecordTypes">DNSRecordTypes</see> enumeration that corresponds to the type of the current field being returned (through the <see cref="nsoftware.IPWorks.DNSQ.GetRecord">GetRecord</see> event), as determined by the class constant RecordType.
    /// To determine the type of record, read the value of the RecordType property from the <see cref="nsoftware.IPWorks.DNSQ.GetRecord">GetRecord</see> event.</para>
    /// <para>This property contains the type for the response.</para></remarks>
    [DefaultValue(DNSRecordTypes.rtAddress)]
    public  DNSRecordTypes RecordType {
      get {
        try {
          // Casts the raw type code directly; a code with no matching DNSRecordTypes member still
          // yields that number.
          return (DNSRecordTypes)obj.GetTypeCode();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }
    
    /// <summary><para>A description of the type of record returned.</para>
    /// 	<para>This resolves the value of the <see cref="nsoftware.IPWorks.DNSRecordTypes">DNSRecordTypes</see> of the current <see cref="nsoftware.IPWorks.DNSQ.GetRecord">GetRecord</see> event, and returns a string version of its value (ex: 'AAAA').</para></summary>
    /// 	<remarks><para>This resolves the value of the <see cref="nsoftware.IPWorks.DNSRecordTypes">DNSRecordTypes</see> of the current <see cref="nsoftware.IPWorks.DNSQ.GetRecord">GetRecord</see> event, and returns a string version of its value (ex: 'AAAA').
    /// <para>This property contains a string representation of the type of the response.</para></para></remarks>
    [DefaultValue("")]
    public  string RecordTypeName {
      get {
        try {
          return obj.GetTypeName();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>The TTL for this record.</para>
    /// 	<para>The following properties will be populated from the response.</para></summary>
    /// 	<remarks><para>The following properties will be populated from the response.</para>
    /// <para>This field contains the time to live of the record.</para></remarks>
    [DefaultValue(0)]
    public int TTL {
      get {
        try {
          // TTL is read from GetRecordClass.
          return obj.GetRecordClass();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }
 
     public void Dispose() {
       // Disposes the engine record only if it supports IDisposable; setting obj to null
       // afterwards makes every later property access throw.
       if (obj != null && obj is IDisposable) { obj.Dispose();}
       obj = null;
     }

    public object Clone() {
      // Clones the engine record so the copy does not share state with this one.
      return new DNSRecord((DnsRecord)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Designer serialization support; falls back to no properties when the engine record does
      // not implement ISerializableProps.
      if (obj is ISerializableProps) {
        return obj.GetDescriptiveProps();
      } else return new string[]{};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false when the engine record cannot report serialization state.
      if (obj is ISerializableProps) {
        return obj.GetShouldSerialize();
      } else return false;
    }
 }
 
 #endregion

}
