/*
 * Supplies a license provider for the Nntp component, a design-time editor hook and a set of
 * read-only event-argument classes. The provider looks up a saved runtime license key, wraps it in
 * a license object and copies it onto the component instance. When no key is found, it asks a
 * helper for one and saves it into the license context. Each event-args class exposes internal
 * backing fields through getter-only properties, so code inside the assembly fills the values
 * before the event is raised. Each class also carries an internal Charset.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using nsoftware.IPWorks;
namespace nsoftware.IPWorks {
/// <summary>
/// License provider for the Nntp component; it returns null only when no context is given, and
/// otherwise always returns a license object.
/// </summary>
internal sealed class NntpExtraValues : LicenseProvider
{
  public override License GetLicense(LicenseContext context, Type type , object instance , bool allowExceptions)
  {
    int ret_code = 0;
    global::Xmpp.ComponentLicense lic_obj = null;
    // Without a context there is nowhere to read or save a key, so no license is produced.
    if (null == context)
      return null;
    // A saved key is looked up only at runtime; at design time control falls through to the helper
    // path below.
    if (context.UsageMode == LicenseUsageMode.Runtime)
    {
      string license_key = null;
      // Security or URI format errors while reading the saved key are swallowed, which leaves
      // license_key null so the helper path is used instead.
      try 
      {
       license_key = context.GetSavedLicenseKey(type , null);
      }
      catch (System.Security.SecurityException) { } 
      catch (UriFormatException) {}
      if (null != license_key)
      {
        // The key is passed as bytes with a trailing NUL appended, so a three-character key
        // becomes four bytes ending in 0.
        lic_obj = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(license_key.ToString() + "\0"));
        // The instance is cast to Nntp, so this provider expects to be attached to that component;
        // the same key is then copied onto its RuntimeLicense.
        Nntp lic_control = (Nntp)instance;
        lic_control.RuntimeLicense = license_key;
      }
      if (lic_obj != null)
          return lic_obj;
    }
    // Reached at design time, or at runtime when no saved key was found.
    if (lic_obj == null)
    {
      string lic = null;
      // Any exception from the helper is treated the same as getting no key.
      try
      {
        lic = global::Xmpp.LicenseHelper.b(25,type, ref ret_code);
      }
      catch (System.Exception)
      {
        lic = null;
      }
      if (null != lic)
      {
        // A non-null result is stored in the context, where a later runtime call can read it back
        // through GetSavedLicenseKey.
        context.SetSavedLicenseKey(type, lic);
      }
    }
    // Returns a license object built from null rather than failing, whether or not a key was
    // saved.
    return new global::Xmpp.ComponentLicense(null);
  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutNntpTypeEditor : global::Xmpp.TypeEditorBase
{
  /// <summary>
  /// Passes 25 together with the context, provider and value to the base helper p and returns its
  /// result unchanged.
  /// </summary>
  public override object EditValue(System.ComponentModel.ITypeDescriptorContext context
    , System.IServiceProvider provider, object value)
  {
    return this.p(25,context,provider,value);
  }

}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataConnectedEventArgs : EventArgs
{
  internal String Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode { get {return _StatusCode;}  }
  internal String _Description = null;
  public String Description { get {return _Description;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataDisconnectedEventArgs : EventArgs
{
  internal static int[] KnownStatusCodes;
  internal String Charset = null;
  internal int _StatusCode = 0;
  public int StatusCode { get {return _StatusCode;}  }
  internal String _Description = null;
  public String Description { get {return _Description;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataEndTransferEventArgs : EventArgs
{
  internal String Charset = null;
  internal int _Direction = 0;
  public int Direction { get {return _Direction;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataEntityEventArgs : EventArgs
{
  internal String Charset = null;
  internal String _Name = null;
  public String Name { get {return _Name;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataEntryEventArgs : EventArgs
{
  internal String Charset = null;
  internal String _Id = null;
  public String Id { get {return _Id;}  }
  internal String _Title = null;
  public String Title { get {return _Title;}  }
  internal String _Summary = null;
  public String Summary { get {return _Summary;}  }
  internal String _ETag = null;
  public String ETag { get {return _ETag;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataErrorEventArgs : EventArgs
{
  internal String Charset = null;
  internal int _ErrorCode = 0;
  public int ErrorCode { get {return _ErrorCode;}  }
  internal String _Description = null;
  public String Description { get {return _Description;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataHeaderEventArgs : EventArgs
{
  internal String Charset = null;
  internal String _Field = null;
  public String Field { get {return _Field;}  }
  internal String _Value = null;
  public String Value { get {return _Value;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataPropertyEventArgs : EventArgs
{
  internal String Charset = null;
  internal String _Name = null;
  public String Name { get {return _Name;}  }
  internal String _TypeName = null;
  public String TypeName { get {return _TypeName;}  }
  internal bool _Nullable = false;
  public bool Nullable { get {return _Nullable;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataSetCookieEventArgs : EventArgs
{
  internal String Charset = null;
  internal String _Name = null;
  public String Name { get {return _Name;}  }
  internal String _Value = null;
  public String Value { get {return _Value;}  }
  internal String _Expires = null;
  public String Expires { get {return _Expires;}  }
  internal String _Domain = null;
  public String Domain { get {return _Domain;}  }
  internal String _Path = null;
  public String Path { get {return _Path;}  }
  internal bool _Secure = false;
  public bool Secure { get {return _Secure;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataStartTransferEventArgs : EventArgs
{
  internal String Charset = null;
  internal int _Direction = 0;
  public int Direction { get {return _Direction;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataStatusEventArgs : EventArgs
{
  internal String Charset = null;
  internal String _HTTPVersion = null;
  public String HTTPVersion { get {return _HTTPVersion;}  }
  internal int _StatusCode = 0;
  public int StatusCode { get {return _StatusCode;}  }
  internal String _Description = null;
  public String Description { get {return _Description;}  }
}

}  // end of namespace
namespace nsoftware.IPWorks {
public class OdataTransferEventArgs : EventArgs
{
  /// <summary>
  /// Charset is read by the Text property below to turn the raw bytes into a string.
  /// </summary>
  internal String Charset = null;
  internal int _Direction = 0;
  public int Direction { get {return _Direction;}  }
  internal long _BytesTransferred = 0L;
  public long BytesTransferred { get {return _BytesTransferred;}  }
  internal int _PercentDone = 0;
  public int PercentDone { get {return _PercentDone;}  }
  /// <summary>
  /// Raw bytes of the transferred data; the Text property decodes them again on each read.
  /// </summary>
  internal byte[] _TextB;
  public byte[] TextB { get { return _TextB; } }
  /// <summary>
  /// Text is recomputed on every access by decoding TextB with this instance's Charset, so the same
  /// bytes can yield different text under a different charset.
  /// </summary>
  public string Text { get {
    return global::Xmpp.TextDecoder.Decode(TextB, Charset);	}}
}

}  // end of namespace
