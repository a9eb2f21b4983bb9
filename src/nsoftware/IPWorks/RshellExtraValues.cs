/*
 * Provides the license lookup for the Rshell component, a design-time editor for its About
 * property, and the argument classes for its RSS events. At runtime the provider first reads a
 * saved key from the license context, wraps it in a license and copies it onto the component.
 * Otherwise it asks a helper for a key, saves any key it gets in the context, and returns a
 * license with no data. Each event-argument class stores its values in internal fields, which are
 * filled inside the assembly and exposed through read-only properties.
 */
using System;
using System.Drawing; using System.Text; using System.ComponentModel; using System.ComponentModel.Design; using System.Security.Permissions; using Xmpp; namespace nsoftware.IPWorks {
	using Branding = global::Xmpp.LicenseHelper;
    sealed class RshellExtraValues : System.ComponentModel.LicenseProvider {
    	public override System.ComponentModel.License GetLicense (System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
            int trophyCode = 0;
            ComponentLicense license = null;
    		// A null context returns null at once, and no key is looked up.
    		if (null == context) return null;
    		// Only runtime mode reads a saved key; design-time use goes straight to the helper
    		// path below.
    		if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                string key = null;
                // Security and URI-format exceptions from the lookup are swallowed, so key stays
                // null and control falls through to the helper path. Any other exception
                // propagates to the caller.
                try {key =  context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { } catch (System.UriFormatException) { }
                if (key != null) {
                    // The key gets a NUL character appended and is then encoded with the system
                    // default code page. For example, "ABC" becomes four bytes, and the last one
                    // is 0.
                    license = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key+((char)0x00)));
                    ((nsoftware.IPWorks.Rshell)instance).RuntimeLicense = key;
                }
                // A found saved key ends the method here, so the helper is not consulted.
                if (license != null) return license;
    		}
    		// This is reached in design-time mode or when no key was saved. license is always null
    		// at this point, because any non-null license was already returned.
    		if (license == null) {
                string key = null;
                // Any exception from the helper is swallowed, which leaves key null so that
                // nothing is saved.
                try {key =  Branding.b(21, type, ref trophyCode); } catch (System.Exception) {  }
    			// Storing the key in the context lets a later GetSavedLicenseKey call on that
    			// context return it.
    			if (key != null) context.SetSavedLicenseKey(type, key);
    		}
    		// Both the helper path and the design-time path return a license with null data rather
    		// than null.
    		return new ComponentLicense(null);
    	}
    }
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutRshellTypeEditor:TypeEditorBase { public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) { return p(21, context, provider, value); } }
	public class RssConnectedEventArgs:EventArgs
	{
		/// <summary>
		/// Each argument class carries its own Charset, which is set alongside the other internal
		/// fields.
		/// </summary>
		internal string Charset = null;
		public int StatusCode { get {return _StatusCode;} }internal int _StatusCode = 0;
		public string Description { get {return _Description;} }internal string _Description = null;
	}
	public class RssConnectionStatusEventArgs:EventArgs
	{
		internal string Charset = null;
		public string ConnectionEvent { get {return _ConnectionEvent;} }internal string _ConnectionEvent = null;
		public int StatusCode { get {return _StatusCode;} }internal int _StatusCode = 0;
		public string Description { get {return _Description;} }internal string _Description = null;
	}
	public class RssDisconnectedEventArgs:EventArgs
	{
		internal string Charset = null;
		public int StatusCode { get {return _StatusCode;} }internal int _StatusCode = 0;
		public string Description { get {return _Description;} }internal string _Description = null;
	}
	public class RssEndTransferEventArgs:EventArgs
	{
		internal string Charset = null;
		public int Direction { get {return _Direction;} }internal int _Direction = 0;
	}
	public class RssErrorEventArgs:EventArgs
	{
		internal string Charset = null;
		public int ErrorCode { get {return _ErrorCode;} }internal int _ErrorCode = 0;
		public string Description { get {return _Description;} }internal string _Description = null;
	}
	public class RssHeaderEventArgs:EventArgs
	{
		internal string Charset = null;
		public string Field { get {return _Field;} }internal string _Field = null;
		public string Value { get {return _Value;} }internal string _Value = null;
	}
	public class RssOPMLHeaderEventArgs:EventArgs
	{
		internal string Charset = null;
		public string Field { get {return _Field;} }internal string _Field = null;
		public string Value { get {return _Value;} }internal string _Value = null;
	}
	public class RssOPMLOutlineEventArgs:EventArgs
	{
		internal string Charset = null;
		public int Level { get {return _Level;} }internal int _Level = 0;
		public string Text { get {return _Text;} }internal string _Text = null;
		public string TypeName { get {return _TypeName;} }internal string _TypeName = null;
		public string Title { get {return _Title;} }internal string _Title = null;
		public string URL { get {return _URL;} }internal string _URL = null;
		public string XMLURL { get {return _XMLURL;} }internal string _XMLURL = null;
		public string HTMLURL { get {return _HTMLURL;} }internal string _HTMLURL = null;
		public string Created { get {return _Created;} }internal string _Created = null;
		public string Description { get {return _Description;} }internal string _Description = null;
		public string OtherAttrs { get {return _OtherAttrs;} }internal string _OtherAttrs = null;
	}
	public class RssRedirectEventArgs:EventArgs
	{
		internal string Charset = null;
		public string Location { get {return _Location;} }internal string _Location = null;
		/// <summary>
		/// Accept is the only settable property in these classes, so a handler can change it. It
		/// starts as false.
		/// </summary>
		public bool Accept { get {return _Accept;} set {_Accept = value;} }internal bool _Accept = false;
	}
	public class RssSetCookieEventArgs:EventArgs
	{
		internal string Charset = null;
		public string Name { get {return _Name;} }internal string _Name = null;
		public string Value { get {return _Value;} }internal string _Value = null;
		public string Expires { get {return _Expires;} }internal string _Expires = null;
		public string Domain { get {return _Domain;} }internal string _Domain = null;
		public string Path { get {return _Path;} }internal string _Path = null;
		public bool Secure { get {return _Secure;} }internal bool _Secure = false;
	}
	public class RssStartTransferEventArgs:EventArgs
	{
		internal string Charset = null;
		public int Direction { get {return _Direction;} }internal int _Direction = 0;
	}
	public class RssStatusEventArgs : EventArgs
	{
		internal string Charset = null;
		public string HTTPVersion { get {return _HTTPVersion;} }internal string _HTTPVersion = null;
		public int StatusCode { get {return _StatusCode;} }internal int _StatusCode = 0;
		public string Description { get {return _Description;} }internal string _Description = null;
	}
	public class RssTransferEventArgs:EventArgs
	{
		internal string Charset = null;
		public int Direction { get {return _Direction;} }internal int _Direction = 0;
		/// <summary>
		/// BytesTransferred is a long, so counts above int range are kept.
		/// </summary>
		public long BytesTransferred { get {return _BytesTransferred;} }internal long _BytesTransferred = 0;
		public int PercentDone { get {return _PercentDone;} }internal int _PercentDone = 0;
		/// <summary>
		/// Text decodes TextB again on every read, using this event's Charset. A null TextB or
		/// Charset is passed to the decoder unchanged.
		/// </summary>
		public string Text { get {return TextDecoder.Decode(TextB, Charset);}}
		/// <summary>
		/// TextB returns the stored array reference itself, so changes made to it are visible
		/// through Text.
		/// </summary>
		public byte[] TextB { get {return _TextB;} }internal byte[] _TextB = null;
	}
}
