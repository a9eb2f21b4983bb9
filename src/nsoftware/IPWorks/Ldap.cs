/*
 * Exposes an LDAP client as an ASP.NET control: it holds one LdapEngine in obj, forwards every
 * property and operation to it, and turns each EngineException into a public exception type. The
 * constructor first loads engine defaults and then settles licensing along one of three routes.
 * The rtk_pass flag it leaves behind decides whether each operation method must still call
 * LicenseHelper.L before reaching the engine. The public Fire methods run the other way: each
 * takes raw values, wraps them in an event-args object that carries the engine's charset, and
 * raises the matching event. Any exception a handler throws is routed to OnError and obj.d.
 * RuntimeLicense, lob and MyDispose manage the license key and license object over the component's
 * life, and Render draws a placeholder box only when no HTTP request is active.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

using System.Drawing.Design;


using System.Web.UI;

using Xmpp;

namespace nsoftware.IPWorks {
	/// <summary>
	/// LicenseManager.Validate reads this attribute to pick LdapExtraValues as the provider for
	/// Ldap, so both Validate calls in the constructor go through that type.
	/// </summary>
	[LicenseProvider(typeof(LdapExtraValues))]
	[DefaultEvent("OnSearchResultReference")]
	public class Ldap : System.Web.UI.Control, ISearchEvents {
		/// <summary>
		/// Reads the live request context, which is null outside an ASP.NET request; because the
		/// System.Web access sits in this separate method, an exception raised while reaching it
		/// occurs at the call inside GetHttpContext's try block and becomes null there.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return System.Web.HttpContext.Current;
		}

		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the current request context; any
		/// exception on either path yields null, which the constructor treats as not running under
		/// a web request.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Key object for LicenseManager.LockContext and UnlockContext; both calls must pass this
		/// same instance, since UnlockContext rejects a different object and the context would then
		/// stay locked.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Takes precedence over the live request context in GetHttpContext when non-null; the
		/// initializer leaves it null, so the lookup falls through to HttpContext.Current.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Composite format for the design-surface box: {0} receives the component itself through
		/// its ToString, {1} its ID and {2} a fixed text line; Render is its only user.
		/// </summary>
		private static String aspxRenderTemplate = "<div style='display:inline-block;padding:4px;font:messagebox;color:buttontext;background-color:buttonface;border:solid 1px;border-color:buttonhighlight buttonshadow buttonshadow buttonhighlight;white-space:nowrap;'><b>{0}</b> - {1}<br/>{2}</div>";
		/// <summary>
		/// The engine behind every property, method and event; created once in the constructor and
		/// disposed by MyDispose, so members called after Dispose reach a disposed engine.
		/// </summary>
		private LdapEngine obj;
		/// <summary>
		/// Lock object handed to the LdapEngine constructor together with this component; the
		/// SyncRoot property reads and replaces the engine's sync root, not this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key: null until supplied by the constructor or the RuntimeLicense
		/// setter, or derived by its getter; operation methods pass its current value to
		/// LicenseHelper.L.
		/// </summary>
		private string rtk;

		/// <summary>
		/// License returned by LicenseManager.Validate on the non-web route only; it stays null on
		/// the other two routes, and MyDispose disposes and clears it.
		/// </summary>
		private License lob;

		/*
         * The default constructors.
         */
		public Ldap() : this(null, null) { }
		/// <summary>
		/// Each convenience constructor forwards to the two-argument one, passing null for
		/// whichever of container and key is omitted.
		/// </summary>
		public Ldap(string rtk) : this(null, rtk) { }
		public Ldap(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// True once licensing needs no further check; while false, the first operation method to
		/// run calls LicenseHelper.L with the key current at that moment and then sets it.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Engine defaults are applied before licensing, so a license failure on the non-web route
		/// throws after the engine already exists but before the caller receives the instance.
		/// </summary>
		public Ldap(System.ComponentModel.IContainer container, string rtk)
		{
			// Adding to the container means the container's own disposal will call Dispose on this
			// component.
			if (container != null)
			{
				container.Add(this);
			}
			// Only EngineException is swallowed; if one setter fails, the defaults after it are
			// skipped and construction continues with whatever the engine already holds.
			try
			{
				syncObj = new object();
				obj = new LdapEngine(this, syncObj);
				// Several of these values mirror the DefaultValue attributes below, for example ""
				// for DN and ServerName, 0 for PageSize and 60 for Timeout; changing one here
				// without its attribute makes the designer treat the initial value as modified.
				obj.SetAuthMechanism(0);
				obj.SetDN("");
				obj.SetPageSize(0);
				obj.SetSearchDerefAliases(0);
				obj.SetSearchReturnValues(true);
				obj.SetSearchScope(2);
				obj.SetSearchSizeLimit(0);
				obj.SetSearchTimeLimit(0);
				obj.SetServerName("");
				obj.SetSortAttributes("");
				obj.SetTimeout(60);
			}
			catch (EngineException)
			{
			}
			// Three licensing routes, tried in order: IEngineAccess.R() returning true settles it
			// at once; otherwise an explicit key is checked now; otherwise LicenseManager
			// validation runs.
			if (IEngineAccess.R())
			{
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// The key is stored before LicenseHelper.L runs, so the RuntimeLicense getter
				// returns it without deriving one; rtk_pass is set only after L returns.
				this.rtk = rtk;
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			else
			{
				// Web runtime route: taken only when a request context is obtainable and the
				// current license context reports Runtime usage; design-time hosts and non-web
				// processes use the plain Validate call instead.
				if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
				{
					Type licenseManagerType = typeof(System.ComponentModel.LicenseManager);
					// LicenseManager.CurrentContext is process-wide, so locking on the
					// LicenseManager type object makes threads take turns at the swap below.
					Monitor.Enter(licenseManagerType);
					try
					{
						// Saved so the finally block can put the caller's context back whatever
						// happens during validation.
						System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
						// Any validation failure on this path is swallowed, so rtk_pass stays
						// false and the first method call falls back to LicenseHelper.L with
						// whatever key is then set.
						try
						{
							// Validation runs under a RuntimeLicenseContext, and LockContext
							// blocks any other change to CurrentContext until the matching
							// UnlockContext.
							System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							// The returned license is discarded rather than stored in lob, and
							// rtk_pass stays false even on success, so the first operation method
							// still calls LicenseHelper.L.
							System.ComponentModel.LicenseManager.Validate(typeof(Ldap), this);
						}
						catch (Exception)
						{
						}
						finally
						{
							// Unlocking must come before restoring, because assigning
							// CurrentContext while the context is locked throws
							// InvalidOperationException.
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = currentContext;
						}
					}
					finally
					{
						// Released in its own finally, so the monitor is freed even if unlocking
						// or restoring the context throws.
						Monitor.Exit(licenseManagerType);
					}
				}
				else
				{
					// On failure Validate throws LicenseException, which escapes the constructor;
					// on success the license is kept for MyDispose and rtk_pass stays false,
					// deferring LicenseHelper.L to the first operation call.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(Ldap), this);
				}
			}
		}

		/// <summary>
		/// Releases the license object and the engine; lob is nulled so a repeated call skips it,
		/// while obj keeps its reference.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		[Category("LDAP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key wins, so once a key is set or derived the getter returns
				// it without calling LicenseHelper.b again.
				if (rtk != null && rtk.Length > 0) return rtk;

				// type receives an output value from LicenseHelper.b that goes unused; any
				// exception is swallowed, leaving rtk as it was.
				try {
					int type = 0;
					rtk = LicenseHelper.b(33, typeof(Ldap), ref type);
				} catch (Exception) {
				}
				// A missing key comes back as "", so callers never see null; for example, when
				// derivation throws and rtk is still null, the getter returns "".
				return (rtk == null) ? "" : rtk;
			}
			set {
				// Null or empty input leaves the current key unchanged, so "" cannot clear it; "-"
				// clears it instead: it is stored first and then replaced by null on the next
				// line.
				if (value != null && value.Length > 0) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}

		// Dispose frees the resources held by the component
		public override void Dispose()
		{
			// The finally block makes the base Control disposal run even if disposing the license
			// or engine throws.
			try {
				MyDispose();
			} finally {
				base.Dispose();
			}
		}

		/// <summary>
		/// During a live request HttpContext.Current is non-null and the control writes nothing at
		/// all.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
			// show block in design mode only
			if (System.Web.HttpContext.Current == null)
			{
				// Fills the template's three slots in order: the component object, its ID, and the
				// fixed text.
				output.Write(String.Format(aspxRenderTemplate, this, ID, "IP*Works! V9 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}

		[DefaultValue("IP*Works! V9 - www.vendor.example")]
		[Editor(typeof(AboutLdapTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a constant whatever the state; the empty setter discards any assigned value,
			// so designer-serialized values have no effect.
			get { return "IP*Works! V9 [Build 6083]"; }
			set { }
		}

		/*
         * LDAP Component Events
         */
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		/// <summary>
		/// Each event has its own delegate type, and its args object is filled by the Fire method
		/// of the same name below.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, LdapConnectedEventArgs e);

		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, LdapConnectionStatusEventArgs e);

		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		public delegate void OnDisconnectedHandler(object sender, LdapDisconnectedEventArgs e);

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, LdapErrorEventArgs e);

		[Description("Fired for LDAP V3 Extended Responses.")]
		public event OnExtendedResponseHandler OnExtendedResponse;
		public delegate void OnExtendedResponseHandler(object sender, LdapExtendedResponseEventArgs e);

		[Description("Fired for every server response, except search responses.")]
		public event OnResultHandler OnResult;
		public delegate void OnResultHandler(object sender, LdapResultEventArgs e);

		[Description("Fired upon completion of a search operation.")]
		public event OnSearchCompleteHandler OnSearchComplete;
		public delegate void OnSearchCompleteHandler(object sender, LdapSearchCompleteEventArgs e);

		[Description("Fired for every page returned from a search operation.")]
		public event OnSearchPageHandler OnSearchPage;
		public delegate void OnSearchPageHandler(object sender, LdapSearchPageEventArgs e);

		[Description("Fired for every entry returned from a search operation.")]
		public event OnSearchResultHandler OnSearchResult;
		public delegate void OnSearchResultHandler(object sender, LdapSearchResultEventArgs e);

		[Description("Fired for every result reference returned from a search operation.")]
		public event OnSearchResultReferenceHandler OnSearchResultReference;
		public delegate void OnSearchResultReferenceHandler(object sender, LdapSearchResultReferenceEventArgs e);

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors go straight to the engine; the syncObj field passed at construction
			// is not read here.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		/// Public yet hidden from editor completion by the attribute; the other Fire methods share
		/// this shape.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			// Args are built only when a handler is attached, so an event with no subscribers
			// costs just the null check.
			if (OnConnected != null)
			{
				LdapConnectedEventArgs e = new LdapConnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				// A handler's exception is wrapped as an EngineException with code -1 and its
				// message prefixed "External application error: ", reported to OnError using
				// ex_intl.e() and ex_intl.f(), then passed to obj.d.
				try {
					OnConnected(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					// OnError is invoked directly, not through FireError, so an exception thrown
					// by the OnError handler here escapes this catch block before obj.d is
					// reached.
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			// Same raise-and-report shape as FireConnected, with connectionEvent passed through
			// unchanged as a string.
			if (OnConnectionStatus != null)
			{
				LdapConnectionStatusEventArgs e = new LdapConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					OnConnectionStatus(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (OnDisconnected != null)
			{
				LdapDisconnectedEventArgs e = new LdapDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					OnDisconnected(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// A handler's exception is not reported back through OnError, which would call the
			// same failing handler again; it goes only to obj.d.
			if (OnError != null)
			{
				LdapErrorEventArgs e = new LdapErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExtendedResponse(int messageId, string DN, int resultCode, string description, string responseName, byte[] responseValue)
		{
			if (OnExtendedResponse != null)
			{
				LdapExtendedResponseEventArgs e = new LdapExtendedResponseEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._Description = description;
				e._ResponseName = responseName;
				// The caller's array reference is assigned directly, with no copy made at this
				// point.
				e._ResponseValueB = responseValue;
				try {
					OnExtendedResponse(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResult(int messageId, string DN, int resultCode, string description)
		{
			if (OnResult != null)
			{
				LdapResultEventArgs e = new LdapResultEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._Description = description;
				try {
					OnResult(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSearchComplete(int messageId, string DN, int resultCode, string description)
		{
			// Carries the same four values as FireResult, raised on the search-complete event
			// instead.
			if (OnSearchComplete != null)
			{
				LdapSearchCompleteEventArgs e = new LdapSearchCompleteEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._Description = description;
				try {
					OnSearchComplete(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSearchPage(int messageId, string DN, int resultCode, string description, bool[] cancelSearch)
		{
			// cancelSearch works as an in/out slot: element 0 seeds the handler's CancelSearch and
			// receives it back, so it must be non-null with at least one element; with no
			// subscribers it is left untouched.
			if (OnSearchPage != null)
			{
				LdapSearchPageEventArgs e = new LdapSearchPageEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._Description = description;
				e._CancelSearch = cancelSearch[0];
				try {
					OnSearchPage(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
				// Written back after the try/catch, so a value the handler set before throwing
				// still reaches the caller; for example, a handler that sets CancelSearch to true
				// and then throws still leaves cancelSearch[0] true.
				cancelSearch[0] = e._CancelSearch;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSearchResult(int messageId, string DN)
		{
			if (OnSearchResult != null)
			{
				// Only the message id and DN are placed in the args for each entry.
				LdapSearchResultEventArgs e = new LdapSearchResultEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._DN = DN;
				try {
					OnSearchResult(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSearchResultReference(int messageId, string ldapUrl)
		{
			if (OnSearchResultReference != null)
			{
				LdapSearchResultReferenceEventArgs e = new LdapSearchResultReferenceEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._LdapUrl = ldapUrl;
				try {
					OnSearchResultReference(this, e);
				} catch (Exception ex) {
					EngineException ex_intl = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						LdapErrorEventArgs err_args = new LdapErrorEventArgs();
						err_args._ErrorCode = ex_intl.e();
						err_args._Description = ex_intl.f();
						OnError(this, err_args);
					}
					obj.d(ex_intl);
				}
			}
		}


		/* Component Design-Time Properties */
    
		[Category("LDAP")]
		[Description("Attributes for the current entry.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LDAPAttributeList Attributes {
			get {
				try {
					// A new wrapper is built around the engine's list on every read, with false as
					// its second argument; failures surface as IPWorksException rather than
					// IPWorksLdapException.
					return new LDAPAttributeList(obj.GetAttributes(), false);
				} catch (EngineException __ex__) {
					throw new IPWorksException(__ex__);
				}
			}
		}

		[Category("LDAP")]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					nsoftware.IPWorks.Firewall val;
					// A null from the engine maps to null; otherwise each read builds a fresh
					// Firewall wrapper, so two reads return different objects.
					FirewallSettings val2 = obj.GetFirewall();
					if (val2 == null)
					{
						val = null;
					}
					else
					{
						val = new nsoftware.IPWorks.Firewall(val2);
					}

					return val;
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					// Null passes through to the engine as null; otherwise the wrapper's Unwrap
					// result is handed over.
					obj.SetFirewall((value != null) ? value.Unwrap() : null);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}
		/// <summary>
		/// The designer finds this by the ShouldSerialize naming convention; it goes through the
		/// Firewall getter, so it returns true whenever the engine reports non-null settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			// determines whether to persist property at design time
			return !(this.Firewall == null);
		}

		[Category("LDAP")]
		[Description("Collection of references returned from the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LDAPReferenceList References {
			get {
				try {
					// As with Attributes, a new wrapper is built on each read, here with true as
					// the second argument, and errors surface as IPWorksException.
					return new LDAPReferenceList(obj.GetReferences(), true);
				} catch (EngineException __ex__) {
					throw new IPWorksException(__ex__);
				}
			}
		}

		[Category("LDAP")]
		[Description("Enables or disables data reception from the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool AcceptData {
			get {
				try {
					return obj.GetAcceptData();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetAcceptData(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The authentication mechanism to be used when connecting to the LDAP server.")]
		[Browsable(true)]
		[DefaultValue(LdapAuthMechanisms.amSimple)]
		public LdapAuthMechanisms AuthMechanism {
			get {
				try {
					// The value is cast to and from Int32 with no range check, so any integer the
					// engine holds comes back as an enum value, named or not.
					return (LdapAuthMechanisms)(obj.GetAuthMechanism());
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetAuthMechanism((Int32) value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("Shows whether the component is connected.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool Connected {
			get {
				try {
					return obj.GetConnected();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					// Assignment is forwarded straight to the engine; this wrapper adds no connect
					// or disconnect logic of its own.
					obj.SetConnected(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("Controls whether the old RDN (Relative Distinguished Name) should be deleted.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool DeleteOldRDN {
			get {
				try {
					return obj.GetDeleteOldRDN();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetDeleteOldRDN(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The Distinguished Name used as the base for LDAP operations.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DN {
			get {
				try {
					return obj.GetDN();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					// Null is forwarded unchanged; the constructor seeds the engine with "".
					obj.SetDN(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The current status of the component.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool Idle {
			get {
				try {
					// Read-only; it calls the engine's IsIdle rather than a Get accessor.
					return obj.IsIdle();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The version of LDAP used.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(2)]
		public int LDAPVersion {
			get {
				try {
					return obj.GetLDAPVersion();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetLDAPVersion(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The message identifier for the next LDAP request.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(1)]
		public int MessageId {
			get {
				try {
					return obj.GetMessageId();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetMessageId(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The maximum number of results per page for the Search method.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int PageSize {
			get {
				try {
					return obj.GetPageSize();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					// 0 is the constructor's default and matches DefaultValue(0).
					obj.SetPageSize(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The password used to authenticate to the LDAP server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetPassword(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The result code returned in the last server response.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		public int ResultCode {
			get {
				try {
					return obj.GetResultCode();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The descriptive text returned in the last server response (if any).")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string ResultDescription {
			get {
				try {
					return obj.GetResultDescription();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The Distinguished Name returned in the last server response (if any).")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string ResultDN {
			get {
				try {
					return obj.GetResultDN();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("Search")]
		[Description("Controls alias dereferencing during searching.")]
		[Browsable(true)]
		[DefaultValue(LdapSearchDerefAliases.sdaNever)]
		public LdapSearchDerefAliases SearchDerefAliases {
			get {
				try {
					return (LdapSearchDerefAliases)(obj.GetSearchDerefAliases());
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetSearchDerefAliases((Int32) value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("Search")]
		[Description("Controls whether the search operation returns values of  attributes, or only types.")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool SearchReturnValues {
			get {
				try {
					return obj.GetSearchReturnValues();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetSearchReturnValues(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("Search")]
		[Description("Controls the scope of LDAP search operations.")]
		[Browsable(true)]
		[DefaultValue(LdapSearchScopes.ssWholeSubtree)]
		public LdapSearchScopes SearchScope {
			get {
				try {
					return (LdapSearchScopes)(obj.GetSearchScope());
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					// Same unchecked Int32 cast as AuthMechanism.
					obj.SetSearchScope((Int32) value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("Search")]
		[Description("Maximum number of entries that can be returned by the next search  operation.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int SearchSizeLimit {
			get {
				try {
					return obj.GetSearchSizeLimit();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetSearchSizeLimit(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("Search")]
		[Description("A time limit for the next search operation (in seconds).")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int SearchTimeLimit {
			get {
				try {
					return obj.GetSearchTimeLimit();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetSearchTimeLimit(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The name or address of the LDAP server.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ServerName {
			get {
				try {
					return obj.GetServerName();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetServerName(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("The server port for the LDAP connection (default is 389).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(389)]
		public int ServerPort {
			get {
				try {
					return obj.GetServerPort();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetServerPort(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("A string of attribute names to sort on with optional relative matching rules.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string SortAttributes {
			get {
				try {
					return obj.GetSortAttributes();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetSortAttributes(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		[Category("LDAP")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// The getter reads through obj.q while the setter calls SetTimeout, so the two
					// accessors use different engine entry points.
					return obj.q();
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				} catch (EngineException a) {
					throw new IPWorksLdapException(a);
				}
			}
		}

		/*
		 * This method is used to ask the server to abandon an operation.
		 */
		public void Abandon(int messageId)
		{
			// Deferred license check shared by every operation method: rtk_pass is set only after
			// LicenseHelper.L returns, so if L throws, nothing reaches the engine and the next
			// call tries again with the rtk current then.
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				// Engine failures become IPWorksLdapException; exceptions of any other type pass
				// through unwrapped.
				obj.Abandon(messageId);
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to add a new entry to the server's directory.
		 */
		public void Add()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.Add();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to return the values of a given attribute type.
		 */
		public string Attr(string attrType)
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				// The engine's string is returned as is, with no further processing in this
				// wrapper.
				return obj.Attr(attrType);
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to authenticate to the server.
		 */
		public void Bind()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.Bind();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to test whether a specific attribute from the server's  directory contains a specific value, where the attribute, value, and distinguished  name are all clear text.
		 */
		public void Compare()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.Compare();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to set or retrieve a configuration setting.
		 */
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			// The match is exact and case-sensitive: only "NodeID" is answered by NodeIdProvider
			// without the engine, and the license check above still runs first; "nodeid", for
			// example, goes to obj.Config.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			} else {
				try {
					return obj.Config(configurationString);
				} catch (EngineException ex) {
					throw new IPWorksLdapException(ex); 
				}
			}
		}

		/*
		 * This method is used to delete an entry from the server's directory.
		 */
		public void Delete()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.Delete();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method processes events from the internal message queue.
		 */
		public void DoEvents()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.DoEvents();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to send an LDAP extended request.
		 */
		public void ExtendedRequest(string requestName, byte[] requestValue)
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				// The public name differs from the engine's: both arguments are forwarded to
				// SendExtendedRequest unchanged, including a null requestValue.
				obj.SendExtendedRequest(requestName, requestValue);
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to perform a local interrupt.
		 */
		public void Interrupt()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.Interrupt();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to modify the attributes of a directory entry.
		 */
		public void Modify()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.Modify();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to change the RDN of an entry in the server's  directory.
		 */
		public void ModifyRDN(string newRDN)
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.ModifyRDN(newRDN);
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to move an entry in the server's directory.
		 */
		public void MoveToDN(string newSuperior)
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				obj.MoveToDN(newSuperior);
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to search the server's directory.
		 */
		public void Search(string searchFilter)
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				// The filter string is forwarded unchanged; this wrapper does not check its
				// syntax.
				obj.Search(searchFilter);
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

		/*
		 * This method is used to disconnect and unbind from the server.
		 */
		public void Unbind()
		{
			if (!rtk_pass) {
				LicenseHelper.L(33, typeof(Ldap), rtk);
				rtk_pass = true;
			}
			try {
				// Runs the same deferred license check as every other operation, even though this
				// call ends the session.
				obj.Unbind();
			} catch(EngineException ex) { 
				throw new IPWorksLdapException(ex); 
			}
		}

	}
}
