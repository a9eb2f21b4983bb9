namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System;
  using System.IO;
  using System.ComponentModel;

  /// <summary><para>Represents a FileAttachment to be sent to Internet users.</para>
  /// <para>Objects of the FileAttachment class each represent a file to be sent along with the <see cref="nsoftware.IPWorks.iMail.IMail">IMail</see> component.</para>
  /// <para>Typically each file is identified by the path and filename of the file.</para></summary>
 #region FileAttachment
 [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
 public  class FileAttachment: ICloneable, IDisposable, ISerializableProps {


    /// <summary>
    /// Engine MIME part being wrapped; it is null after Dispose.
    /// </summary>
    private MimePart obj = null;

    public FileAttachment() {
      obj = new MimePart();
    }

    public FileAttachment(string file) {
      obj = new MimePart(file);
    }

    public FileAttachment(string name, string file) {
      obj = new MimePart(name, file);
    }

    public FileAttachment(string name, Stream inputStream) {
      // Any Stream converts to the engine's MessageStream, which reads through it.
      obj = new MimePart(name, (MessageStream)inputStream);
    }

    public FileAttachment(string name, Stream inputStream, string encoding) {
      obj = new MimePart(name, (MessageStream)inputStream, encoding);
    }
    

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal FileAttachment(MimePart obj) {
      // Shares the given part instead of copying it.
      this.obj = obj;
    }
    
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal MimePart Unwrap() {
      return obj;
    }
    

    /// <summary><para>Returns or sets the location of the file to be attached (default is "").</para></summary>
    /// 	<remarks><para>Returns or sets the location of the file to be attached (default is "").</para>
    ///  Returns or sets the location of the file to be attached. 
    /// </remarks>
    [DefaultValue("")]
    public string File {
      get {
        try {
          return obj.GetFile();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          // Engine errors are rethrown as IPWorksException, as in every accessor here.
          obj.SetFile(value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>The input stream of the file to be attached.</para>
    /// 	<para>Reserved.</para></summary>
    /// 	<remarks><para>Reserved.</para>
    /// <para>Reserved.</para></remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Stream InputStream {
      get {
        try {
          return (Stream)obj.GetStream();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          // Any Stream converts to the engine's MessageStream, as in the constructors.
          obj.SetStream((MessageStream)value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }

    /// <summary><para>Returns or sets the name to be used for encoding attachment.</para></summary>
    /// 	<remarks><para>Returns or sets the name to be used for encoding attachment.</para>
    /// <para>This property is used to set the name of the attachment as it will appear in the message.
    /// By default the name of the file is used to name the attachment, if File is used; while Name is used with both File and InputStream. </para></remarks>
    [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
      set {
        try {
          obj.SetName(value);
        }catch(EngineException e) {
          throw new IPWorksException(e);
        }
      }
    }
 
     public void Dispose() {
       // Disposes the engine part when possible; later property access throws because obj is null.
       if (obj != null && obj is IDisposable) {((IDisposable)obj).Dispose();}
       obj = null;
     }

    public object Clone() {
      // Clones the part so the copy is independent of this attachment.
      return new FileAttachment((MimePart)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Designer support; returns an empty array when the part cannot describe its properties.
      if (obj is ISerializableProps) {
        return ((ISerializableProps)obj).GetDescriptiveProps();
      } else return new string[]{};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is ISerializableProps) {
        return ((ISerializableProps)obj).GetShouldSerialize();
      } else return false;
    }
 }
 
 #endregion

}
