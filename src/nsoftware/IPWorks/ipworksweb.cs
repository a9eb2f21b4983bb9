/*
 * Supplies a license provider, a design-time editor hook and event argument types for the
 * Filemailer component. At runtime the provider reads a saved key from the license context, wraps
 * it as a license and copies it onto the Filemailer instance. If no key is found, or at design
 * time, it asks a helper for a key and saves that in the context. The event argument classes
 * expose read-only properties over internal fields, which the component fills before raising each
 * event.
 */
namespace nsoftware.IPWorks {
using global::Xmpp;
using System;
using System.Web;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

internal sealed class FilemailerExtraValues : LicenseProvider
{
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      int rtvalue = 0;
      License license = null;

      if (context == null)
        return null;

      // At runtime a saved key returns at once; without one, control falls through to the helper
      // lookup below.
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
          string key = null;
          // Security and URI format errors while reading the saved key are swallowed, leaving key
          // null so the fallback path runs.
          try
          {
            key = context.GetSavedLicenseKey(type, null);
          }
          catch (SecurityException)
          {}
          catch (UriFormatException)
          {}

          if (key != null)
          {
            // The key gets a trailing null character before conversion with the system default
            // encoding, so the license bytes end in a zero byte.
            byte[] rkey = Encoding.Default.GetBytes(key + "\0");
            license = new ComponentLicense(rkey);
            // Precondition: instance must be a non-null Filemailer, or the cast or the assignment
            // throws.
            Filemailer c = (Filemailer)instance;
            c.RuntimeLicense = key;
          }

        if (license != null)
          return license;
      }

      if (license == null)
      {
        string key = null;

        // Any exception from the helper is ignored, so a failed lookup saves nothing.
        try {
          key = LicenseHelper.b(41, type, ref rtvalue);
        }
        catch (Exception) {
        }

        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }

      // Reached whenever no runtime license was returned; this license carries no key bytes,
      // whether or not a key was saved above.
      return new ComponentLicense(null);
    }
}

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutFilemailerTypeEditor : TypeEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
      // Passes every argument through unchanged to the inherited p, along with the same number
      // given to the license helper.
      return p(41, context, provider, value);
  }
}

public class FtpConnectionStatusEventArgs : EventArgs {
  internal String Charset = null;
  internal String _ConnectionEvent = null;
  public String ConnectionEvent { get { return _ConnectionEvent; }}
internal Int32 _StatusCode = 0;
  public Int32 StatusCode { get { return _StatusCode; }}
internal String _Description = null;
  public String Description { get { return _Description; }}


}

public class FtpDirListEventArgs : EventArgs {
  internal String Charset = null;
  internal String _DirEntry = null;
  public String DirEntry { get { return _DirEntry; }}
internal String _FileName = null;
  public String FileName { get { return _FileName; }}
internal Boolean _IsDir = false;
  public Boolean IsDir { get { return _IsDir; }}
internal Int64 _FileSize = 0;
  public Int64 FileSize { get { return _FileSize; }}
internal String _FileTime = null;
  public String FileTime { get { return _FileTime; }}


}

public class FtpEndTransferEventArgs : EventArgs {
  internal String Charset = null;
  internal Int32 _Direction = 0;
  public Int32 Direction { get { return _Direction; }}


}

public class FtpErrorEventArgs : EventArgs {
  internal String Charset = null;
  internal Int32 _ErrorCode = 0;
  public Int32 ErrorCode { get { return _ErrorCode; }}
internal String _Description = null;
  public String Description { get { return _Description; }}


}

public class FtpPITrailEventArgs : EventArgs {
  internal String Charset = null;
  internal Int32 _Direction = 0;
  public Int32 Direction { get { return _Direction; }}
internal String _Message = null;
  public String Message { get { return _Message; }}


}

public class FtpStartTransferEventArgs : EventArgs {
  internal String Charset = null;
  internal Int32 _Direction = 0;
  public Int32 Direction { get { return _Direction; }}


}

public class FtpTransferEventArgs : EventArgs {
  internal String Charset = null;
  internal Int32 _Direction = 0;
  public Int32 Direction { get { return _Direction; }}
internal Int64 _BytesTransferred = 0;
  public Int64 BytesTransferred { get { return _BytesTransferred; }}
internal Int32 _PercentDone = 0;
  public Int32 PercentDone { get { return _PercentDone; }}
internal Byte[] _TextB = null;
  public Byte[] TextB { get { return _TextB; }}

  /// <summary>
  /// Decodes TextB with Charset on each read, so repeated reads decode again.
  /// </summary>
  public String Text { get { return TextDecoder.Decode(TextB, Charset); }}
}


}
