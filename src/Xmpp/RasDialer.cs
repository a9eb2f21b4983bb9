/*
 * Drives Windows Remote Access Service (RAS) dial-up through the Ras interop class. It dials and
 * hangs up connections, adds and deletes phonebook entries, and lists entries, active connections
 * and devices, reporting results through an optional IPhonebookEvents sink. Setters and
 * GetConfigValue fill plain fields and the RASENTRY held in entry. Every public action passes a
 * code to RunAction, which runs the operation inline and, in its finally block, turns a nonzero
 * RAS code into a ProtocolException. A dial blocks in a polling loop while OnRasEvent, the
 * callback given to RasDial, reports progress and can end the loop by setting dialComplete or
 * clearing dialHandle.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Xmpp {
	/// <summary>
	/// Keeps one set of dial settings and one RASENTRY at a time, and overrides the base class's
	/// GetConfigValue to expose its extra options by name.
	/// </summary>
	internal sealed class RasDialer : ConfigurableBase{
		/// <summary>
		/// After RasHangUp, RasGetConnectStatus returns this once the handle no longer refers to a
		/// connection, and both hang-up loops in RunAction poll until they see it.
		/// </summary>
		private const int ERROR_INVALID_HANDLE = 6;
		/// <summary>
		/// The delete action treats this return from RasDeleteEntry as success.
		/// </summary>
		private const int ERROR_INVALID_NAME = 123;
		/// <summary>
		/// Returned when a buffer is smaller than a RAS call needs. The callers then retry with the
		/// byte count the call wrote back.
		/// </summary>
		private const int ERROR_BUFFER_TOO_SMALL = 603;
		/// <summary>
		/// In AddEntry's probe, this code means no entry has the name, so the add may go on.
		/// </summary>
		private const int ERROR_CANNOT_FIND_PHONEBOOK_ENTRY = 623;
		/// <summary>
		/// OnRasEvent ignores any callback whose message differs from this value.
		/// </summary>
		private const int WM_RASDIALEVENT = 52429;

		/// <summary>
		/// 0 when idle. The dial action sets it to 1, and RunAction's finally block sets it back to
		/// 0. No other action changes it, so only a running dial makes RunAction reject a new call.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// These strings start null, but Reset, called from the constructor, sets each one to
		/// empty, and their setters map null to empty. RunAction can therefore read .Length on them
		/// without a null check.
		/// </summary>
		private string callbackNumber = null;
		private string domain = null;
		private string password = null;
		private string phonebookPath = null;
		private string entryName = null;
		private string phoneNumber = null;
		private string userName = null;
		/// <summary>
		/// SetVpnType keeps this in 0..4. It is read only through VpnStrategy, when an added entry
		/// is of VPN type.
		/// </summary>
		private int vpnType = 0;
		/// <summary>
		/// Handle of the established connection, used by Disconnect and its hang-up wait loop.
		/// It is copied from dialHandle once a non-interactive dial returns.
		/// </summary>
		private IntPtr connectionHandle = IntPtr.Zero;
		/// <summary>
		/// Handle returned by RasDial. Hangup replaces it with zero, and so does OnRasEvent when the dial
		/// fails asynchronously, which ends the wait loop in Dial.
		/// </summary>
		private IntPtr dialHandle = IntPtr.Zero;
		/// <summary>
		/// Unmanaged copy of deviceInfo passed to RasSetEntryProperties. It is allocated only in
		/// the add action and freed by RunAction's catch or finally block.
		/// </summary>
		private IntPtr deviceConfig = IntPtr.Zero;
		/// <summary>
		/// Bit set built by OptionFlag. When it is nonzero, Dial sends it inside RASDIALEXTENSIONS.
		/// Reset sets it to 1, the UsePrefixSuffix bit.
		/// </summary>
		private uint dialOptions = 0;
		/// <summary>
		/// Raw device configuration bytes set through the DeviceInfo option. They are copied to
		/// deviceConfig only when an entry is added.
		/// </summary>
		private byte[] deviceInfo = null;
		private bool interactiveDial = false;
		/// <summary>
		/// Delegate for OnRasEvent, created once by Reset. It is kept in a field so the instance
		/// passed to RasDial stays reachable while this object lives.
		/// </summary>
		private RasDialFunc dialCallback = null;
		/// <summary>
		/// Set by Hangup after it ends a dial in progress. Dial clears it at the start, and Dial's
		/// wait loop stops once it is true.
		/// </summary>
		private bool cancelled = false;
		/// <summary>
		/// True when no dial is waiting. Dial sets it false, and Dial's poll, OnRasEvent and
		/// Disconnect set it back to true.
		/// </summary>
		private bool dialComplete = true;
		/// <summary>
		/// When false, AddEntry refuses a name that already exists in the phonebook.
		/// </summary>
		private bool allowEntryOverride = false;
		/// <summary>
		/// When true, Dial replaces the stored entry's credentials and numbers with any nonempty
		/// values set on this object.
		/// </summary>
		private bool overrideEntrySetting = false;
		private bool useRemoteDefaultGateway = true;
		/// <summary>
		/// Properties buffer for the current entry. EntryName fills it, the device and address
		/// setters and config values edit it, and AddEntry writes it out.
		/// </summary>
		private RASENTRY entry = null;
		/// <summary>
		/// A nonzero value replaces the option bits EntryOptions would otherwise compute.
		/// </summary>
		private int createEntryOptions = 0;
		/// <summary>
		/// Null unless the constructor's first argument implements IPhonebookEvents. While it is
		/// null, every Raise method and FireError does nothing.
		/// </summary>
		private IPhonebookEvents events = null;
		private bool outputDebug = false;
		
		/// <summary>
		/// Reset runs here so every string field is empty and the RAS callback exists before any
		/// action can run.
		/// </summary>
		internal RasDialer(Object q, Object r) : base(r) {
			if (q is IPhonebookEvents) {
				events = (IPhonebookEvents) q;
			}
			Reset();
		}
		
		/// <summary>
		/// Reads or changes one bit of dialOptions. A query returns "True" or "False" from bool
		/// formatting, and a set returns "". Example: from the default 1, setting SetModemSpeaker
		/// (bit 8) true gives 9, and setting it false gives 1 again.
		/// </summary>
		private String OptionFlag(ClientOptions q, uint r) {
			String retval = "";
			if (q.IsQuery()) {
				retval = "" + ((dialOptions & r) == r);
			}
			else if (q.GetBoolValue()) {
				dialOptions |= r;
			}
			else {
				dialOptions &= ~r;
			}
			return retval;
		}
		
		/// <summary>
		/// Handles one named option per call. A query returns the current value as text, while a
		/// set changes the field and falls through to return "". Names not listed here go to the
		/// base class.
		/// </summary>
		protected internal override String GetConfigValue(ClientOptions q) {
			if (q.Is("InteractiveDial")) {
				if (q.IsQuery()) {
					return "" + (interactiveDial ? "True" : "False");
				}
				interactiveDial = q.GetBoolValue();
			}
			else if (q.Is("VPNType")) {
				if (q.IsQuery()) {
					return "" + (VpnType());
				}
				SetVpnType(q.GetIntValue());
			}
			else if (q.Is("AllowEntryOverride")) {
				if (q.IsQuery()) {
					return "" + (allowEntryOverride);
				}
				allowEntryOverride = q.GetBoolValue();
			}
			else if (q.Is("UseCountryAndAreaCodes")) {
				// The country and area options live in entry. With no entry, a query and a set
				// both return at once and change nothing.
				if (entry == null) {
					return "" + (false);
				}
				if (q.IsQuery()) {
					// This option reads and flips only bit 1 of the entry's option word, leaving
					// the other bits as they are.
					return "" + ((entry.dwfOptions & 1) != 0);
				}
				else if (q.GetBoolValue()) {
					entry.dwfOptions |= 1;
				}
				else {
					entry.dwfOptions &= ~1;
				}
			}
			else if (q.Is("CountryCode")) {
				if (entry == null) {
					return "";
				}
				if (q.IsQuery()) {
					return "" + (entry.dwCountryCode);
				}
				entry.dwCountryCode = q.GetIntValue();
			}
			else if (q.Is("AreaCode")) {
				if (entry == null) {
					return "";
				}
				if (q.IsQuery()) {
					return "" + (entry.dwAreaCode);
				}
				// The area code is stored as the raw text value, not parsed as a number.
				entry.dwAreaCode = q.GetValue();
			}
			else if (q.Is("OverrideEntrySetting")) {
				if (q.IsQuery()) {
					return "" + (overrideEntrySetting);
				}
				overrideEntrySetting = q.GetBoolValue();
			}
			else if (q.Is("UseRemoteDefaultGateway")) {
				if (q.IsQuery()) {
					return "" + (useRemoteDefaultGateway);
				}
				useRemoteDefaultGateway = q.GetBoolValue();
			}
			else if (q.Is("UsePrefixSuffix")) {
				return OptionFlag(q, 1u);
			}
			else if (q.Is("PausedStates")) {
				return OptionFlag(q, 2u);
			}
			else if (q.Is("IgnoreModemSpeaker")) {
				return OptionFlag(q, 4u);
			}
			else if (q.Is("SetModemSpeaker")) {
				return OptionFlag(q, 8u);
			}
			else if (q.Is("IgnoreSoftwareCompression")) {
				return OptionFlag(q, 16u);
			}
			else if (q.Is("SetSoftwareCompression")) {
				return OptionFlag(q, 32u);
			}
			else if (q.Is("PauseOnScript")) {
				return OptionFlag(q, 1024u);
			}
			else if (q.Is("UseCustomScripting")) {
				return OptionFlag(q, 8192u);
			}
			else if (q.Is("Reset")) {
				Reset();
			}
			else if (q.Is("OutputDebug")) {
				if (q.IsQuery()) return outputDebug ? "True" : "False";
				outputDebug = q.GetBoolValue();
			}
			else if (q.Is("CreateEntryOptions")) {
				// While no explicit value is set, a query reports the computed options, so it
				// shows the bits AddEntry would write.
				if (q.IsQuery()) return "" + (EntryOptions());
				createEntryOptions = q.GetIntValue();
			}
			else if (q.Is("DeviceInfo")) {
				// DeviceInfo goes through BufferUtil with mode 8 both ways: a set decodes the text
				// into deviceInfo, and a query re-encodes it. An unset value reads as empty.
				if (q.IsQuery()) return deviceInfo == null ? "" : BufferUtil.ToText(BufferUtil.Encode(8, deviceInfo));
				deviceInfo = BufferUtil.Decode(8, BufferUtil.ToBytes(q.GetValue()));
			}
			else return base.GetConfigValue(q);
			return "";
		}
		
		/// <summary>
		/// Every action method goes through here, and the int selects the case in RunAction.
		/// </summary>
		internal void StartAction(int q) {
			RunAction(q);
		}
		
		internal String CallbackNumber() {
			return callbackNumber;
		}
		
		internal void CallbackNumber(String q) {
			callbackNumber = q == null ? "" : q;
		}
		
		internal String Domain() {
			return domain;
		}
		
		internal void Domain(String q) {
			domain = q == null ? "" : q;
		}
		
		/// <summary>
		/// The entry-backed getters below return empty text, and their setters do nothing, while
		/// entry is null.
		/// </summary>
		internal String DeviceName() {
			if (entry == null) { return "";  }
return 			entry.szDeviceName;
		}
		
		internal void DeviceName(String q) {
			if (entry == null) {return;} 			entry.szDeviceName = q;
		}
		
		internal String DeviceType() {
			if (entry == null) { return "";  }
return 			entry.szDeviceType;
		}
		
		/// <summary>
		/// Only the exact text "vpn", on OS major version 5 or later, also marks the entry as VPN
		/// (dwType 2), which EntryOptions and AddEntry test. Any other value leaves dwType
		/// unchanged.
		/// </summary>
		internal void DeviceType(String q) {
			if (entry != null)
			{
				entry.szDeviceType = q;
				if (q == "vpn" && System.Environment.OSVersion.Version.Major >= 5)
				{
					entry.dwType = 2; // VPN
				}
			}
		}
		
		/// <summary>
		/// Addresses are stored as an int and shown as dotted text, and an all-zero value reads as
		/// empty.
		/// </summary>
		internal String DnsAddress() {
			if (entry == null) { return "";  }
return 			FormatIpAddress(entry.ipaddrDns);
		}
		
		/// <summary>
		/// ParseIpAddress throws on null or on a part that is not a byte value, and text without
		/// four parts stores 0.
		/// </summary>
		internal void DnsAddress(String q) {
			if (entry == null) {return;} 			entry.ipaddrDns = ParseIpAddress(q);
		}
		
		internal String IpAddress() {
			if (entry == null) { return "";  }
return 			FormatIpAddress(entry.ipaddr);
		}
		
		internal void IpAddress(String q) {
			if (entry == null) {return;} 			entry.ipaddr = ParseIpAddress(q);
		}
		
		internal String LocalPhoneNumber() {
			if (entry == null) { return "";  }
return 			entry.szLocalPhoneNumber;
		}
		
		internal void LocalPhoneNumber(String q) {
			if (entry == null) {return;} 			entry.szLocalPhoneNumber = q;
		}
		
		internal String WinsAddress() {
			if (entry == null) { return "";  }
return 			FormatIpAddress(entry.ipaddrWins);
		}
		
		internal void WinsAddress(String q) {
			if (entry == null) {return;} 			entry.ipaddrWins = ParseIpAddress(q);
		}
		
		internal Object ConnectionHandle() {
			return connectionHandle;
		}
		
		/// <summary>
		/// Unboxes to IntPtr, so the argument must be a boxed IntPtr. Anything else, including
		/// null, throws.
		/// </summary>
		internal void ConnectionHandle(Object q) {
			connectionHandle = (IntPtr) q;
		}
		
		/// <summary>
		/// True whenever no dial is running, because the other actions never change state.
		/// </summary>
		internal bool IsReady() {
			return state == 0;
		}
		
		internal String Password() {
			return password;
		}
		
		internal void Password(String q) {
			password = q == null ? "" : q;
		}
		
		internal String PhonebookPath() {
			return phonebookPath;
		}
		
		/// <summary>
		/// An empty path makes PhonebookOrNull pass null, which selects the system's default
		/// phonebook on NT.
		/// </summary>
		internal void PhonebookPath(String q) {
			phonebookPath = q == null ? "" : q;
		}
		
		internal int VpnType() {
			return vpnType;
		}
		
		/// <summary>
		/// Maps vpnType to the value AddEntry writes into dwVpnStrategy: 1 gives 1, 2 gives 3, 3
		/// gives 5, and 0 or 4 give 0.
		/// </summary>
		internal int VpnStrategy() {
			switch (vpnType) {
				case 1:
					return 1;
				case 2:
					return 3;
				case 3:
					return 5;
				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Values outside 0..4 are stored as 0, so 7 becomes 0 and -1 becomes 0.
		/// </summary>
		internal void SetVpnType(int q) {
			vpnType = q;
			if (!(q >= 0 && q <= 4))
			{
				vpnType = 0;
			}
		}

		internal String EntryName() {
			return entryName;
		}
		
		/// <summary>
		/// Stores the name cut to 255 characters (a 300-character name keeps its first 255) and
		/// loads that entry's properties into entry.
		/// </summary>
		internal void EntryName(String q) {
			entryName = q == null ? "" : q.Substring(0, Math.Min(255, q.Length));
			DebugLog("SetPhonebookEntry:{0}", entryName);
			// An empty name takes the entry that RasGetAutodialAddress returns for a null address,
			// then reads that entry from the default phonebook. None of the return codes on this
			// path are checked.
			if (entryName.Length == 0)
			{
				DebugLog("value.Length = 0");
				entry = new RASENTRY();
				int rasEntrySize = entry.dwSize;
				RASAUTODIALENTRY autodialEntry = new RASAUTODIALENTRY();
				int autodialEntrySize = autodialEntry.dwSize;
				int nLastDial = 0;
				int retCode = Ras.RasGetAutodialAddress(null, 0, autodialEntry, ref autodialEntrySize, out nLastDial);
				entryName = autodialEntry.szEntry;
				
				// The second read uses the size the first call wrote back into rasEntrySize.
				retCode = Ras.RasGetEntryProperties(null, entryName, entry, ref rasEntrySize, 0, 0);
				if (retCode == ERROR_BUFFER_TOO_SMALL)
				{
					retCode = Ras.RasGetEntryProperties(null, entryName, entry, ref rasEntrySize, 0, 0);
				}
			}
			else
			{
				// A throwaway buffer probes the entry first. entry is replaced only if the probe
				// succeeds or asks for more room, so an unknown name leaves the previous entry in
				// place.
				RASENTRY rtE = new RASENTRY();
				int cbRtE = rtE.dwSize;
				int retCode = Ras.RasGetEntryProperties(PhonebookOrNull(), entryName, rtE, ref cbRtE, 0, 0);
				DebugLog("GetEP={0} size:{1}", retCode, cbRtE);
				
				if (retCode == ERROR_BUFFER_TOO_SMALL || retCode == 0)
				{ 
					// Get the entry to a buffer of proper length
					entry = new RASENTRY();
					retCode = Ras.RasGetEntryProperties(PhonebookOrNull(), entryName, entry, ref cbRtE, 0, 0);
					DebugLog("1GetEP={0} size:{1}", retCode, cbRtE);
					// cbRtE now holds the size the system asked for, so the retry uses it.
					if (retCode == ERROR_BUFFER_TOO_SMALL)
					{
						retCode = Ras.RasGetEntryProperties(PhonebookOrNull(), entryName, entry, ref cbRtE, 0, 0);
						DebugLog("2GetEP={0} size:{1}", retCode, cbRtE);
					}
				}
			}
		}
		
		internal String PhoneNumber() {
			return phoneNumber;
		}
		
		internal void PhoneNumber(String q) {
			phoneNumber = q == null ? "" : q;
		}
		
		/// <summary>
		/// Always true, with no condition checked.
		/// </summary>
		internal bool CanConnect() {return true;}
		
		internal String UserName() {
			return userName;
		}
		
		internal void UserName(String q) {
			userName = q == null ? "" : q;
		}
		
		/// <summary>
		/// Runs one action code: 0 hangs up a dial in progress, 1 dials, 2 disconnects
		/// connectionHandle, 3 lists entries, 4 lists connections, 5 lists devices, 6 adds an entry
		/// and 7 deletes it. Each case leaves its RAS return in rasError for the finally block to
		/// report.
		/// </summary>
		private void RunAction(int p) {
			// While idle, any action may run. During a dial (state 1), only action 0 gets through,
			// so Hangup can cancel the dial but a second Dial throws 143.
			if (state != 0 && (state != 1 || p != 0))
			{
				throw new ProtocolException(143, "Busy performing current action.");
			}
			bool msgInvoked;
			int rasError = 0;
			RASCONNSTATUS connStatus = new RASCONNSTATUS();
			bool storedPassword = false;
			RASDIALPARAMS dialParams = new RASDIALPARAMS();
			// o is cleared before each action, and the Raise methods fire only while it is null.
			o = null;
			try {
				U();
				switch (p) {
					case 0: {
						// Action 0 acts only on a dial in progress; when idle it does nothing.
						if (state == 1)
						{
							// The handle stays valid while RAS tears the link down, so the loop
							// keeps polling and raises a Status event for each state it sees until
							// the final Disconnected.
							Ras.RasHangUp(dialHandle);
							do {
								// let pending events process
								eG();
								msgInvoked = (Ras.RasGetConnectStatus(dialHandle, connStatus) == ERROR_INVALID_HANDLE);
								if (msgInvoked)
								{
									RaiseStatus((int) RASCONNSTATE.Disconnected, 0, "Disconnected", "OK");
								}
								else
								{
									// Each intermediate poll reports the current state and error
									// code together with their descriptions.
									String err = DescribeError(connStatus.dwError);
									String state = StateDescription(connStatus.RasConnState);
									RaiseStatus((int) connStatus.RasConnState, connStatus.dwError, state, err);
								}
							} while (!msgInvoked);
							// Setting cancelled gives Dial's wait loop a second reason to stop,
							// besides the cleared handle.
							dialHandle = IntPtr.Zero;
							cancelled = true;
						}
					}
					break;
					
					case 1: {
						state = 1;
						cancelled = false;
						// A named entry takes credentials and numbers from the phonebook, while an
						// unnamed dial uses this object's fields as they are.
						if (entryName.Length > 0)
						{
							dialParams.szEntryName = entryName;
							// Retrieve the credentials from the stored entry
							{
								// On Windows CE, the object's own user name, password and domain
								// go straight into the dial parameters instead of being fetched
								// with RasGetCredentials.
								if (System.Environment.OSVersion.Platform == System.PlatformID.WinCE) {
									DebugLog("UserName: " + userName);
									DebugLog("Password: " + MaskSecret(password));
									DebugLog("Domain: " + domain);
									dialParams.szUserName = userName;
									dialParams.szPassword = password;
									dialParams.szDomain = domain;
								}
								else {
									// Asks for user name (1), password (2) and domain (4), a mask
									// of 7. Only fields whose bit is still set in dwMask after the
									// call are copied.
									RASCREDENTIALS credentials = new RASCREDENTIALS();
									credentials.dwMask = 1;
									credentials.dwMask += 2;
									credentials.dwMask += 4;
									rasError = Ras.RasGetCredentials(PhonebookOrNull(), entryName, credentials);
									if (rasError == 0)
									{
										if ((credentials.dwMask & 1) != 0)
										{
											dialParams.szUserName = credentials.szUserName;
										}
										if ((credentials.dwMask & 2) != 0)
										{
											dialParams.szPassword = credentials.szPassword;
										}
										if ((credentials.dwMask & 4) != 0)
										{
											dialParams.szDomain = credentials.szDomain;
										}
									}
								}
								
								// Get credential dial params from the stored entry
								rasError = Ras.RasGetEntryDialParams(PhonebookOrNull(), dialParams, ref storedPassword);
								// The result of RasGetEntryDialParams, just above, replaces
								// rasError, and that value alone decides whether the dial below
								// runs.
								DebugLog("RasGetEDParams return {0}", rasError);
								DebugLog("RasGetEDParams bGetPass: {0}", storedPassword);
								
								DebugLog("szEntryName = {0}", dialParams.szEntryName);
								DebugLog("szPhoneNumber = {0}", dialParams.szPhoneNumber);
								DebugLog("szCallbackNumber = {0}", dialParams.szCallbackNumber);
								DebugLog("szUserName = {0}", dialParams.szUserName);
								// Passwords reach the debug log only through MaskSecret.
								DebugLog("szPassword = {0}", MaskSecret(dialParams.szPassword));
								DebugLog("szDomain = {0}", dialParams.szDomain);
								
								// check for overrides
								DebugLog("overrideEntrySettings = {0}", overrideEntrySetting);
								// Each override replaces the stored value only when it is
								// nonempty, so an empty field keeps what the entry had.
								if (overrideEntrySetting)
								{
									
									if (phoneNumber.Length > 0) {
										dialParams.szPhoneNumber = phoneNumber;
									}
									if (callbackNumber.Length > 0) {
										dialParams.szCallbackNumber = callbackNumber;
									}
									if (userName.Length > 0) {
										dialParams.szUserName = userName;
									}
									if (password.Length > 0) {
										dialParams.szPassword = password;
									}
									if (domain.Length > 0) {
										dialParams.szDomain = domain;
									}
								}
							}
						}
						else
						{
							// rasError is still 0 on this path, so the dial always goes ahead.
							dialParams.szPhoneNumber = phoneNumber;
							dialParams.szCallbackNumber = callbackNumber;
							dialParams.szUserName = userName;
							dialParams.szPassword = password;
							dialParams.szDomain = domain;
						}
						// dial this entry
						if (rasError == 0)
						{
							// Marks the dial as pending and clears any old handle before RasDial
							// writes a new one.
							dialComplete = false;
							dialHandle = IntPtr.Zero;
							RASDIALEXTENSIONS rexts = null;
							// Extensions are sent only when some option bit is set, and bit 1 is
							// always added to them. With the default dialOptions of 1 they carry
							// 1, and adding PausedStates (2) makes it 3.
							if (dialOptions != 0)
							{
								rexts = new RASDIALEXTENSIONS();
								rexts.dwfOptions = 1 | (int) dialOptions;
							}
							if (!interactiveDial)
							{
								DebugLog("rex = " + (rexts == null ? "NULL" : rexts.ToString()));
								DebugLog("szEntryName = {0}", dialParams.szEntryName);
								DebugLog("szPhoneNumber = {0}", dialParams.szPhoneNumber);
								DebugLog("szCallbackNumber = {0}", dialParams.szCallbackNumber);
								DebugLog("szUserName = {0}", dialParams.szUserName);
								DebugLog("szPassword = {0}", MaskSecret(dialParams.szPassword));
								DebugLog("szDomain = {0}", dialParams.szDomain);
								// RasDial is given dialCallback, so progress arrives in OnRasEvent
								// while this thread waits below.
								rasError = Ras.RasDial(rexts, PhonebookOrNull(), dialParams, 0, dialCallback, ref dialHandle);
								if (rasError == 0)
								{
									int status = 0;
									// Polls until the status reports Connected, Hangup sets
									// cancelled, or OnRasEvent or Hangup clears dialHandle. eG is
									// called on each pass.
									while (!dialComplete && !cancelled && dialHandle != IntPtr.Zero)
									{
										status = Ras.RasGetConnectStatus(dialHandle, connStatus);
										if (status == 0 && connStatus.RasConnState == RASCONNSTATE.Connected)
										{
											dialComplete = true;
										}
										// let pending events process
										eG();
									}
									// The handle copied here is zero when the dial ended through
									// OnRasEvent's failure path or through Hangup.
									connectionHandle = dialHandle;
								}
								else
								{
									// RasDial can hand back a handle even when it fails, so that
									// handle is hung up before being dropped.
									if (dialHandle != IntPtr.Zero)
									{
										Ras.RasHangUp(dialHandle);
									}
									dialHandle = IntPtr.Zero;
								}
							}
							else
							{
								// The interactive path shows the system dial dialog instead, so no
								// handle is stored here and OnRasEvent is not involved.
								MY_RASDIALDLG dlgParams = new MY_RASDIALDLG();
								dlgParams.dwSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MY_RASDIALDLG));
								rasError = Ras.RasDialDlg(PhonebookOrNull(), entryName, (phoneNumber.Length > 0 ? phoneNumber : null), ref dlgParams);
								// RasDialDlg returns a BOOL. Zero means the dialog did not
								// connect, and the code is read from dlgParams.dwError. Nonzero
								// means success, so rasError is cleared.
								if (rasError == 0)
								{
									rasError = dlgParams.dwError;
								}
								else
								{
									rasError = 0;
								}
							}
						}
					}
					break;
					
					case 6: {
						RASENTRY rtE = new RASENTRY();
						int cbRtE = rtE.dwSize;
						// A probe for an existing entry. Success, or "buffer too small" (the entry
						// holds more than the probe's buffer), means the name is taken. "Not found"
						// lets the add go on. Any other code is thrown.
						rasError = Ras.RasGetEntryProperties(PhonebookOrNull(), entryName, rtE, ref cbRtE, 0, 0);
						if (rasError == 0 || rasError == ERROR_BUFFER_TOO_SMALL)
						{
							if (!(allowEntryOverride))
							{
								// Error 302 stops the add before anything is written. With
								// AllowEntryOverride on, the existing entry is overwritten by the
								// write below.
								throw new ProtocolException(302, "Entry already exists.");
							}
						}
						else if (!(rasError == ERROR_CANNOT_FIND_PHONEBOOK_ENTRY))
						{
							throw new ProtocolException(rasError, DescribeError(rasError));
						}
						// Options are recomputed on every add, which replaces any dwfOptions bits
						// set earlier through UseCountryAndAreaCodes.
						entry.dwfOptions = EntryOptions();
						// Only VPN entries get a strategy; VpnStrategy gives the mapping.
						if (entry.dwType == 2)
						{
							entry.dwVpnStrategy = VpnStrategy();
						}
						entry.dwfNetProtocols	= 4; // IP
						entry.dwFramingProtocol	= 1; // PPP
						deviceConfig = IntPtr.Zero ;
						int cbDeviceConfig = 0;
						// Device configuration is passed only when bytes were given; otherwise a
						// zero pointer and zero length go through.
						if (deviceInfo != null && deviceInfo.Length > 0)
						{
							cbDeviceConfig = deviceInfo.Length;
							deviceConfig = System.Runtime.InteropServices.Marshal.AllocHGlobal(cbDeviceConfig);
							System.Runtime.InteropServices.Marshal.Copy(deviceInfo, 0, deviceConfig, cbDeviceConfig);
						}
						rasError = Ras.RasSetEntryProperties(PhonebookOrNull(), entryName, entry, entry.dwSize, deviceConfig, cbDeviceConfig);
						// A failed write skips saving the dial parameters, and the finally block
						// reports the code.
						if (rasError != 0)
						{
							break;
						}
						dialParams.szEntryName = entryName;
						dialParams.szPhoneNumber = phoneNumber;
						dialParams.szCallbackNumber = callbackNumber;
						dialParams.szUserName = userName;
						dialParams.szPassword = password;
						dialParams.szDomain = domain;
						// With false as the last argument, the password is saved rather than
						// removed, so the object's user name, password, domain and numbers become
						// the entry's stored dial parameters.
						rasError = Ras.RasSetEntryDialParams(PhonebookOrNull(), dialParams, false);
						
						// The exception is built here only when o is still null, the same test the
						// finally block makes.
						if (rasError != 0 && o == null) {
							o = new ProtocolException(rasError, DescribeError(rasError));
						}
					}
					break;
					
					case 7: {
						rasError = Ras.RasDeleteEntry(PhonebookOrNull(), entryName);
						// A 123 return from RasDeleteEntry is cleared to 0, so that delete reports
						// no error.
						if (rasError == ERROR_INVALID_NAME)
						{
							rasError = 0;
						}
					}
					break;
					
					case 2: {
						// Disconnect works on connectionHandle rather than dialHandle and does
						// nothing when it is zero. Its wait loop matches the one in case 0.
						if (connectionHandle != IntPtr.Zero)
						{
							Ras.RasHangUp(connectionHandle);
							do {
								// let pending events process
								eG();
								msgInvoked = (Ras.RasGetConnectStatus(connectionHandle, connStatus) == ERROR_INVALID_HANDLE);
								if (msgInvoked)
								{
									RaiseStatus((int) RASCONNSTATE.Disconnected, 0, "Disconnected", "OK");
								}
								else
								{
									String err = DescribeError(connStatus.dwError);
									String state = StateDescription(connStatus.RasConnState);
									RaiseStatus((int) connStatus.RasConnState, connStatus.dwError, state, err);
								}
							} while (!msgInvoked);
							connectionHandle = IntPtr.Zero;
							// dialComplete goes back to true so the object no longer reads as
							// dialing.
							dialComplete = true;
						}
					}
					break;
					
					case 3: {
						// The first element's dwSize is written into the buffer before the call.
						// On a too-small reply, eCount holds the bytes needed (for example 3 *
						// dwSize for three entries), and the buffer is reallocated to that size
						// and the call made again.
						RASENTRYNAME rasentry = new RASENTRYNAME();
						int eCount = rasentry.dwSize;
						
						IntPtr rasentries = NSSystem.AllocHLocal(rasentry.dwSize);
						System.Runtime.InteropServices.Marshal.WriteInt32(rasentries, 0, rasentry.dwSize);
						int count = 0;
						rasError = Ras.RasEnumEntries(null, PhonebookOrNull(), rasentries, ref eCount, out count);
						if (rasError == ERROR_BUFFER_TOO_SMALL)
						{
							NSSystem.FreeHLocal(ref rasentries);
							rasentries = NSSystem.AllocHLocal(eCount);
							System.Runtime.InteropServices.Marshal.WriteInt32(rasentries, 0, rasentry.dwSize);
							rasError = Ras.RasEnumEntries(null, PhonebookOrNull(), rasentries, ref eCount, out count);
						}
						if (rasError == 0)
						{
							for (int i = 0;  i < count;  i++)
							{
								// Entry i sits at base + dwSize * i. rasentry is pointed at each
								// entry in turn and read through its properties.
								rasentry.ptr = new IntPtr((long) rasentries + rasentry.dwSize * i);
								RaisePhonebookEntry(rasentry.szEntryName);
							}
						}
						else
						{
							// A listing failure goes to d as error 202. rasError stays nonzero, so
							// the finally block also sees it.
							String msg = "Cannot list phonebook (" + rasError + ").";
							d(new ProtocolException(202, msg));
						}
						// The view's pointer is cleared before the buffer is freed, so it never
						// refers to released memory.
						rasentry.ptr = IntPtr.Zero;
						NSSystem.FreeHLocal(ref rasentries);
					}
					break;
					
					case 4: {
						RASCONN rasconn = new RASCONN();
						int eCount = rasconn.dwSize;
						IntPtr rasconns = NSSystem.AllocHLocal(rasconn.dwSize);
						System.Runtime.InteropServices.Marshal.WriteInt32(rasconns, 0, rasconn.dwSize);
						int count = 0;
						rasError = Ras.RasEnumConnections(rasconns, ref eCount, out count);
						if (rasError == ERROR_BUFFER_TOO_SMALL)
						{
							NSSystem.FreeHLocal(ref rasconns);
							rasconns = NSSystem.AllocHLocal(eCount);
							System.Runtime.InteropServices.Marshal.WriteInt32(rasconns, 0, rasconn.dwSize);
							rasError = Ras.RasEnumConnections(rasconns, ref eCount, out count);
						}
						if (rasError == 0)
						{
							for (int i = 0;  i < count;  i++)
							{
								rasconn.ptr = new IntPtr((long) rasconns + rasconn.dwSize * i);
								System.Runtime.InteropServices.Marshal.WriteInt32(rasconn, 0, rasconn.dwSize);
								// The return of RasGetConnectStatus is not checked, so the device
								// and state fields come from whatever connStatus holds after the
								// call.
								Ras.RasGetConnectStatus(rasconn.hrasConn, connStatus);
								RaiseConnected(rasconn.hrasConn, rasconn.szEntryName, connStatus.szDeviceName, connStatus.szDeviceType, StateDescription(connStatus.RasConnState));
							}
							rasconn.ptr = IntPtr.Zero;
						}
						NSSystem.FreeHLocal(ref rasconns);
					}
					break;
					
					case 5: {
						RASDEVINFO rasdev = new RASDEVINFO();
						int eCount = rasdev.dwSize;
						IntPtr rasdevs = NSSystem.AllocHLocal(eCount);
						System.Runtime.InteropServices.Marshal.WriteInt32(rasdevs, 0, rasdev.dwSize);
						int count = 0;
						rasError = Ras.RasEnumDevices(rasdevs, ref eCount, out count);
						// RasEnumDevices is retried on a too-small code, and also whenever the
						// returned size is larger than one structure.
						if (rasError == ERROR_BUFFER_TOO_SMALL || eCount > rasdev.dwSize)
						{
							NSSystem.FreeHLocal(ref rasdevs);
							rasdevs = NSSystem.AllocHLocal(eCount);
							System.Runtime.InteropServices.Marshal.WriteInt32(rasdevs, 0, rasdev.dwSize);
							rasError = Ras.RasEnumDevices(rasdevs, ref eCount, out count);
						}
						if (rasError == 0)
						{
							for (int i = 0;  i < count;  i++)
							{
								rasdev.ptr = new IntPtr((long) rasdevs + rasdev.dwSize * i);
								RaiseDevice(rasdev.szDeviceName, rasdev.szDeviceType);
							}
							rasdev.ptr = IntPtr.Zero;
						}
						NSSystem.FreeHLocal(ref rasdevs);
					}
					break;
				}
			}
			catch (Exception ex) {
				// Any exception goes to d. A dial's partial handle is hung up, and deviceConfig is
				// freed and zeroed so the finally block does not free it a second time.
				d(ex);
				if (p == 1 && dialHandle != IntPtr.Zero) {
					Ras.RasHangUp(dialHandle);
					dialHandle = IntPtr.Zero;
				}
				if (deviceConfig != IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal(deviceConfig);
					deviceConfig = IntPtr.Zero;
				}
			}
			finally {
				// Runs after every action. It frees deviceConfig, returns to idle, turns a nonzero
				// rasError into a ProtocolException when o is null, and then calls C and base.A.
				if (deviceConfig != IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal(deviceConfig);
					deviceConfig = IntPtr.Zero;
				}
				state = 0;
				if (rasError != 0 && o == null) {
					o = new ProtocolException(rasError, DescribeError(rasError));
				}
				C();
				base.A();
			}
		}
		
		////////
		// actions
		////////
		internal override void Hangup() {StartAction(0);}
		/// <summary>
		/// Each action method only forwards its code to StartAction, and the codes match the cases
		/// in RunAction.
		/// </summary>
		public void Dial() {StartAction(1);}
		public void AddEntry() {StartAction(6);}
		public void DeleteEntry() {StartAction(7);}
		public void Disconnect() {StartAction(2);}
		public void ListConnections() {StartAction(4);}
		public void ListDevices() {StartAction(5);}
		public void ListEntries() {StartAction(3);}
		/// <summary>
		/// Forces the dialog path for one dial and restores the previous InteractiveDial setting
		/// afterwards, even when the action throws, as it does while busy.
		/// </summary>
		public void DialInteractive() {
			bool oldInteractiveDial = interactiveDial;
			try {
				interactiveDial = true;
				StartAction(1);
			}
			finally {
				interactiveDial = oldInteractiveDial;
			}
		}
		
		////////
		// initialization
		////////
		private void Reset() {
			state = 0;
			callbackNumber = "";
			domain = "";
			password = "";
			phonebookPath = "";
			entryName = "";
			phoneNumber = "";
			userName = "";
			dialOptions = 1; // UsePrefixSuffix
			interactiveDial = false;
			entry = new RASENTRY();
			// The callback is created only once, so every dial uses the same delegate.
			if (dialCallback == null) {
				dialCallback = new RasDialFunc(OnRasEvent);
			}
		}
		
		////////
		// callbacks
		////////
		
		internal void OnRasEvent(int message, int nMsg, int nError) {
			lock (fc) {
				if (message == WM_RASDIALEVENT) {
					String state = StateDescription((RASCONNSTATE) nMsg);
					String err = DescribeError(nError);
					RaiseStatus(nMsg, nError, state, err);
					
					bool signal = false;
					// Only states past WaitForModemCallback are inspected. The paused states that
					// need input stop the dial, Connected and Disconnected only mark it complete,
					// and other values from 601 to 801 count as errors.
					if (nMsg > (int) RASCONNSTATE.WaitForModemCallback) {
						switch (nMsg) {
							case (int) RASCONNSTATE.InteractiveUi:
							case (int) RASCONNSTATE.RetryAuthentication:
							case (int) RASCONNSTATE.CallbackSetByCaller:
							case (int) RASCONNSTATE.PasswordExpired:
								signal = true;
								break;
							case (int) RASCONNSTATE.Connected:
							case (int) RASCONNSTATE.Disconnected:
								dialComplete = true;
								break;
							default:
								if (nMsg > 600 && nMsg <= 801) {
									signal = true;
								}
								break;
						}
					}
			
					// On a stop or any error code, the dial is failed through d with error 303,
					// hung up and its handle cleared, which ends Dial's wait loop.
					if (signal || nError != 0) {
						String msg = "Error dialing phonebook entry ({0}): {1}";
						// When nMsg is in 601..801, the message uses nMsg and its state text;
						// otherwise it uses nError and its error text.
						if (nMsg > 600 && nMsg <= 801) {
							msg = string.Format(msg, nMsg, state);
						}
						else {
							msg = string.Format(msg, nError, err);
						}
						d(new ProtocolException(303, msg));
						Ras.RasHangUp(dialHandle);
						dialHandle = IntPtr.Zero;
						dialComplete = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Non-NT platforms always get null, and on NT an empty path also gives null.
		/// </summary>
		private String PhonebookOrNull() {
			if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
			{
				return null;
			}
			return phonebookPath.Length > 0 ? phonebookPath : null;
		}
		
		////////
		// other
		////////
		private String StateDescription(RASCONNSTATE rs) {
			switch (rs) {
				case RASCONNSTATE.OpenPort:
					return "open port";
				case RASCONNSTATE.PortOpened:
					return "port opened";
				case RASCONNSTATE.ConnectDevice:
					return "connect device";
				case RASCONNSTATE.DeviceConnected:
					return "device connected";
				case RASCONNSTATE.AllDevicesConnected:
					return "all devices connected";
				case RASCONNSTATE.Authenticate:
					return "authenticate";
				case RASCONNSTATE.AuthNotify:
					return "authenticate: notify";
				case RASCONNSTATE.AuthRetry:
					return "authentication: retry";
				case RASCONNSTATE.AuthCallback:
					return "authentication: callback";
				case RASCONNSTATE.AuthChangePassword:
					return "authentication: change password";
				case RASCONNSTATE.AuthProject:
					return "authentication: project";
				case RASCONNSTATE.AuthLinkSpeed:
					return "authentication: link speed";
				case RASCONNSTATE.AuthAck:
					return "authentication: acknowledge";
				case RASCONNSTATE.ReAuthenticate:
					return "reauthentication";
				case RASCONNSTATE.Authenticated:
					return "authenticated";
				case RASCONNSTATE.PrepareForCallback:
					return "prepare for callback";
				case RASCONNSTATE.WaitForModemReset:
					return "wait for modem reset";
				case RASCONNSTATE.WaitForModemCallback:
					return "wait for modem callback";
				case RASCONNSTATE.Projected:
					return "projected";
				case RASCONNSTATE.StartAuthentication:
					return "start authentication";
				case RASCONNSTATE.CallbackComplete:
					return "callback complete";
				case RASCONNSTATE.LogonNetwork:
					return "logon network";
				case RASCONNSTATE.InteractiveUi:
					return "interactive";
				case RASCONNSTATE.RetryAuthentication:
					return "retry authentication";
				case RASCONNSTATE.CallbackSetByCaller:
					return "callback set by Caller";
				case RASCONNSTATE.PasswordExpired:
					return "password expired";
				case RASCONNSTATE.Connected:
					return "connected";
				case RASCONNSTATE.Disconnected:
					return "disconnected";
				default:
					return "no description available";
			}
		}
		
		private String FormatIpAddress(int ip) {
			byte[] byteArray = System.BitConverter.GetBytes(ip);
			if (byteArray[0] == 0 && byteArray[1] == 0 && byteArray[2] == 0 && byteArray[3] == 0)
			{
				return "";
			}
			return "" + (byteArray[0] + "" + "." + "" + byteArray[1] + "" + "." + "" + byteArray[2] + "" + "." + "" + byteArray[3]);
		}
		
		/// <summary>
		/// Text that does not split into exactly four parts gives 0, which FormatIpAddress shows as
		/// empty. A part above 255, or one that is not a number, makes Byte.Parse throw.
		/// </summary>
		private int ParseIpAddress(String ipstr) {
			String[] str = ipstr.Split('.');
			byte[] byteArray = new byte[4];
			if (str.Length == 4)
			{
				byteArray[0] = Byte.Parse(str[0]);
				byteArray[1] = Byte.Parse(str[1]);
				byteArray[2] = Byte.Parse(str[2]);
				byteArray[3] = Byte.Parse(str[3]);
			}
			return System.BitConverter.ToInt32(byteArray, 0);
		}
		
		/// <summary>
		/// An explicit CreateEntryOptions value wins; otherwise the bits come from current
		/// settings. Example: gateway on, an IP set, no DNS and not VPN gives 16 | 512 | 2 = 530.
		/// With DNS set, no IP and VPN type, it gives 16 | 512 | 4 | 4096 = 4628.
		/// </summary>
		private int EntryOptions() {
			if (createEntryOptions != 0)
			{
				return createEntryOptions;
			}
			int dwfOptions = 0;
			if (useRemoteDefaultGateway)
			{
				dwfOptions |= 16; // remote default gateway
			}
			dwfOptions |= 512; // software compression
			if (DnsAddress().Length > 0)
			{
				dwfOptions |= 4; // specific name servers
			}
			if (IpAddress().Length > 0)
			{
				dwfOptions |= 2; // specific IP address
			}
			if (entry.dwType == 2)
			{
				dwfOptions |= 4096; // require data encryption
			}
			return dwfOptions;
		}
		
		/// <summary>
		/// Any nonempty secret prints as the same eight asterisks, so its length does not show in
		/// the log.
		/// </summary>
		private static String MaskSecret(String s) {
			return (s == null || s.Length == 0) ? "" : "********";
		}
		
		/// <summary>
		/// Codes 600 to 805, 900 to 946 and 948 to 955 have fixed text, and 0 reads as "Success.".
		/// Any other code, such as 947, goes to NSSystem.FormatMessage.
		/// </summary>
		public static String DescribeError(int rasErr) {
			switch (rasErr) {
				case 0:
					return "Success.";
				case 600:
					return "An operation is pending.";
				case 601:
					return "The port handle is invalid.";
				case 602:
					return "The port is already open.";
				case 603:
					return "Caller's buffer is too small.";
				case 604:
					return "Wrong information specified.";
				case 605:
					return "Cannot set port information.";
				case 606:
					return "The port is not connected.";
				case 607:
					return "The event is invalid.";
				case 608:
					return "The device does not exist.";
				case 609:
					return "The device type does not exist.";
				case 610:
					return "The buffer is invalid.";
				case 611:
					return "The route is not available.";
				case 612:
					return "The route is not allocated.";
				case 613:
					return "Invalid compression specified.";
				case 614:
					return "Out of buffers.";
				case 615:
					return "The port was not found.";
				case 616:
					return "An asynchronous request is pending.";
				case 617:
					return "The port or device is already disconnecting.";
				case 618:
					return "The port is not open.";
				case 619:
					return "The port is disconnected.";
				case 620:
					return "There are no endpoints.";
				case 621:
					return "Cannot open the phone book file.";
				case 622:
					return "Cannot load the phone book file.";
				case 623:
					return "Cannot find the phone book entry.";
				case 624:
					return "Cannot write the phone book file.";
				case 625:
					return "Invalid information found in the phone book.";
				case 626:
					return "Cannot load a string.";
				case 627:
					return "Cannot find key.";
				case 628:
					return "The port was disconnected.";
				case 629:
					return "The port was disconnected by the remote machine.";
				case 630:
					return "The port was disconnected due to hardware failure.";
				case 631:
					return "The port was disconnected by the user.";
				case 632:
					return "The structure size is incorrect.";
				case 633:
					return "The port is already in use or is not configured for Remote Access dialout.";
				case 634:
					return "Cannot register your computer on the remote network.";
				case 635:
					return "Unknown error.";
				case 636:
					return "The wrong device is attached to the port.";
				case 637:
					return "The string could not be converted.";
				case 638:
					return "The request has timed out.";
				case 639:
					return "No asynchronous net available.";
				case 640:
					return "A NetBIOS error has occurred.";
				case 641:
					return "The server cannot allocate NetBIOS resources needed to support the client.";
				case 642:
					return "One of your NetBIOS names is already registered on the remote network.";
				case 643:
					return "A network adapter at the server failed.";
				case 644:
					return "You will not receive network message popups.";
				case 645:
					return "Internal authentication error.";
				case 646:
					return "The account is not permitted to log on at this time of day.";
				case 647:
					return "The account is disabled.";
				case 648:
					return "The password has expired.";
				case 649:
					return "The account does not have Remote Access permission.";
				case 650:
					return "The Remote Access server is not responding.";
				case 651:
					return "Your modem (or other connecting device) has reported an error.";
				case 652:
					return "Unrecognized response from the device.";
				case 653:
					return "A macro required by the device was not found in the device .INF file section.";
				case 654:
					return "A command or response in the device .INF file section refers to an undefined macro";
				case 655:
					return "The <message> macro was not found in the device .INF file section.";
				case 656:
					return "The <defaultoff> macro in the device .INF file section contains an undefined macro";
				case 657:
					return "The device .INF file could not be opened.";
				case 658:
					return "The device name in the device .INF or media .INI file is too long.";
				case 659:
					return "The media .INI file refers to an unknown device name.";
				case 660:
					return "The device .INF file contains no responses for the command.";
				case 661:
					return "The device .INF file is missing a command.";
				case 662:
					return "Attempted to set a macro not listed in device .INF file section.";
				case 663:
					return "The media .INI file refers to an unknown device type.";
				case 664:
					return "Cannot allocate memory.";
				case 665:
					return "The port is not configured for Remote Access.";
				case 666:
					return "Your modem (or other connecting device) is not functioning.";
				case 667:
					return "Cannot read the media .INI file.";
				case 668:
					return "The connection dropped.";
				case 669:
					return "The usage parameter in the media .INI file is invalid.";
				case 670:
					return "Cannot read the section name from the media .INI file.";
				case 671:
					return "Cannot read the device type from the media .INI file.";
				case 672:
					return "Cannot read the device name from the media .INI file.";
				case 673:
					return "Cannot read the usage from the media .INI file.";
				case 674:
					return "Cannot read the maximum connection BPS rate from the media .INI file.";
				case 675:
					return "Cannot read the maximum carrier BPS rate from the media .INI file.";
				case 676:
					return "The line is busy.";
				case 677:
					return "A person answered instead of a modem.";
				case 678:
					return "There is no answer.";
				case 679:
					return "Cannot detect carrier.";
				case 680:
					return "There is no dial tone.";
				case 681:
					return "General error reported by device.";
				case 682:
					return "ERROR WRITING SECTIONNAME";
				case 683:
					return "ERROR WRITING DEVICETYPE";
				case 684:
					return "ERROR WRITING DEVICENAME";
				case 685:
					return "ERROR WRITING MAXCONNECTBPS";
				case 686:
					return "ERROR WRITING MAXCARRIERBPS";
				case 687:
					return "ERROR WRITING USAGE";
				case 688:
					return "ERROR WRITING DEFAULTOFF";
				case 689:
					return "ERROR READING DEFAULTOFF";
				case 690:
					return "ERROR EMPTY INI FILE";
				case 691:
					return "Access denied because username and/or password is invalid on the domain.";
				case 692:
					return "Hardware failure in port or attached device.";
				case 693:
					return "ERROR NOT BINARY MACRO";
				case 694:
					return "ERROR DCB NOT FOUND";
				case 695:
					return "ERROR STATE MACHINES NOT STARTED";
				case 696:
					return "ERROR STATE MACHINES ALREADY STARTED";
				case 697:
					return "ERROR PARTIAL RESPONSE LOOPING";
				case 698:
					return "A response keyname in the device .INF file is not in the expected format.";
				case 699:
					return "The device response caused buffer overflow.";
				case 700:
					return "The expanded command in the device .INF file is too long.";
				case 701:
					return "The device moved to a BPS rate not supported by the COM driver.";
				case 702:
					return "Device response received when none expected.";
				case 703:
					return "ERROR INTERACTIVE MODE";
				case 704:
					return "ERROR BAD CALLBACK NUMBER";
				case 705:
					return "ERROR INVALID AUTH STATE";
				case 706:
					return "ERROR WRITING INITBPS";
				case 707:
					return "X.25 diagnostic indication.";
				case 708:
					return "The account has expired.";
				case 709:
					return "Error changing password on domain.";
				case 710:
					return "Serial overrun errors were detected while communicating with your modem.";
				case 711:
					return "RasMan initialization failure. Check the event log.";
				case 712:
					return "Biplex port is initializing. Wait a few seconds and redial.";
				case 713:
					return "No active ISDN lines are available.";
				case 714:
					return "Not enough ISDN channels are available to make the call.";
				case 715:
					return "Too many errors occurred because of poor phone line quality.";
				case 716:
					return "The Remote Access IP configuration is unusable.";
				case 717:
					return "No IP addresses are available in the static pool of Remote Access IP addresses.";
				case 718:
					return "PPP timeout.";
				case 719:
					return "PPP terminated by remote machine.";
				case 720:
					return "No PPP control protocols configured.";
				case 721:
					return "Remote PPP peer is not responding.";
				case 722:
					return "The PPP packet is invalid.";
				case 723:
					return "The phone number, including prefix and suffix, is too long.";
				case 724:
					return "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
				case 725:
					return "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
				case 726:
					return "The IPX protocol cannot be used for dial-out on more than one port at a time.";
				case 727:
					return "Cannot access TCPCFG.DLL.";
				case 728:
					return "Cannot find an IP adapter bound to Remote Access.";
				case 729:
					return "SLIP cannot be used unless the IP protocol is installed.";
				case 730:
					return "Computer registration is not complete.";
				case 731:
					return "The protocol is not configured.";
				case 732:
					return "The PPP negotiation is not converging.";
				case 733:
					return "The PPP control protocol for this network protocol is not available on the server.";
				case 734:
					return "The PPP link control protocol terminated..";
				case 735:
					return "The requested address was rejected by the server..";
				case 736:
					return "The remote computer terminated the control protocol.";
				case 737:
					return "Loopback detected..";
				case 738:
					return "The server did not assign an address.";
				case 739:
					return "The remote server cannot use the Windows NT encrypted password.";
				case 740:
					return "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
				case 741:
					return "The local computer does not support encryption.";
				case 742:
					return "The remote server does not support encryption.";
				case 743:
					return "The remote server requires encryption.";
				case 744:
					return "Cannot use the IPX net number assigned by the remote server. Check the event log.";
				case 745:
					return "ERROR_INVALID_SMM";
				case 746:
					return "ERROR_SMM_UNINITIALIZED";
				case 747:
					return "ERROR_NO_MAC_FOR_PORT";
				case 748:
					return "ERROR_SMM_TIMEOUT";
				case 749:
					return "ERROR_BAD_PHONE_NUMBER";
				case 750:
					return "ERROR_WRONG_MODULE";
				case 751:
					return "The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
				case 752:
					return "A syntax error was encountered while processing a script.";
				case 753:
					return "The connection could not be disconnected because it was created by the multi-protocol router.";
				case 754:
					return "The system could not find the multi-link bundle.";
				case 755:
					return "The system cannot perform automated dial because this connection has a custom dialer specified.";
				case 756:
					return "This connection is already being dialed.";
				case 757:
					return "Remote Access Services could not be started automatically. Additional information is provided in the event log.";
				case 758:
					return "Internet Connection Sharing is already enabled on the connection.";
				case 759:
					return "An error occurred while the existing Internet Connection Sharing settings were being changed.";
				case 760:
					return "An error occurred while routing capabilities were being enabled.";
				case 761:
					return "An error occurred while Internet Connection Sharing was being enabled for the connection.";
				case 762:
					return "An error occurred while the local network was being configured for sharing.";
				case 763:
					return "Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
				case 764:
					return "No smart card reader is installed.";
				case 765:
					return "Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
				case 766:
					return "A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
				case 767:
					return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
				case 768:
					return "The connection attempt failed because of failure to encrypt data.";
				case 769:
					return "The specified destination is not reachable.";
				case 770:
					return "The remote computer rejected the connection attempt.";
				case 771:
					return "The connection attempt failed because the network is busy.";
				case 772:
					return "The remote computer's network hardware is incompatible with the type of call requested.";
				case 773:
					return "The connection attempt failed because the destination number has changed.";
				case 774:
					return "The connection attempt failed because of a temporary failure. Try connecting again.";
				case 775:
					return "The call was blocked by the remote computer.";
				case 776:
					return "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
				case 777:
					return "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
				case 778:
					return "It was not possible to verify the identity of the server.";
				case 779:
					return "To dial out using this connection you must use a smart card.";
				case 780:
					return "An attempted function is not valid for this connection.";
				case 781:
					return "The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
				case 782:
					return "Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
				case 783:
					return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
				case 784:
					return "You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
				case 785:
					return "You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
				case 786:
					return "The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
				case 787:
					return "The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
				case 788:
					return "The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
				case 789:
					return "The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
				case 790:
					return "The L2TP connection attempt failed because certificate validation on the remote computer failed.";
				case 791:
					return "The L2TP connection attempt failed because security policy for the connection was not found.";
				case 792:
					return "The L2TP connection attempt failed because security negotiation timed out.";
				case 793:
					return "The L2TP connection attempt failed because an error occurred while negotiating security.";
				case 794:
					return "The Framed Protocol RADIUS attribute for this user is not PPP.";
				case 795:
					return "The Tunnel Type RADIUS attribute for this user is not correct.";
				case 796:
					return "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
				case 797:
					return "A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
				case 798:
					return "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
				case 799:
					return "Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
				case 800:
					return "Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
				case 801:
					return "This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
				case 802:
					return "The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
				case 803:
					return "The PEAP configuration stored in the session cookie does not match the current session configuration.";
				case 804:
					return "The PEAP identity stored in the session cookie does not match the current identity.";
				case 805:
					return "You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
				case 900:
					return "The router is not running.";
				case 901:
					return "The interface is already connected.";
				case 902:
					return "The specified protocol identifier is not known to the router.";
				case 903:
					return "The Demand-dial Interface Manager is not running.";
				case 904:
					return "An interface with this name is already registered with the router.";
				case 905:
					return "An interface with this name is not registered with the router.";
				case 906:
					return "The interface is not connected.";
				case 907:
					return "The specified protocol is stopping.";
				case 908:
					return "The interface is connected and hence cannot be deleted.";
				case 909:
					return "The interface credentials have not been set.";
				case 910:
					return "This interface is already in the process of connecting.";
				case 911:
					return "An update of routing information on this interface is already in progress.";
				case 912:
					return "The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
				case 913:
					return "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
				case 914:
					return "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
				case 915:
					return "The client interface with this name already exists and is currently connected.";
				case 916:
					return "The interface is in a disabled state.";
				case 917:
					return "The authentication protocol was rejected by the remote peer.";
				case 918:
					return "There are no authentication protocols available for use.";
				case 919:
					return "The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
				case 920:
					return "The remote account does not have Remote Access permission.";
				case 921:
					return "The remote account has expired.";
				case 922:
					return "The remote account is disabled.";
				case 923:
					return "The remote account is not permitted to logon at this time of day.";
				case 924:
					return "Access was denied to the remote peer because username and/or password is invalid on the domain.";
				case 925:
					return "There are no routing enabled ports available for use by this demand dial interface.";
				case 926:
					return "The port has been disconnected due to inactivity.";
				case 927:
					return "The interface is not reachable at this time.";
				case 928:
					return "The Demand Dial service is in a paused state.";
				case 929:
					return "The interface has been disconnected by the administrator.";
				case 930:
					return "The authentication server did not respond to authentication requests in a timely fashion.";
				case 931:
					return "The maximum number of ports allowed for use in the multilinked connection has been reached.";
				case 932:
					return "The connection time limit for the user has been reached.";
				case 933:
					return "The maximum limit on the number of LAN interfaces supported has been reached.";
				case 934:
					return "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
				case 935:
					return "The maximum limit on the number of Remote Access clients supported has been reached.";
				case 936:
					return "The port has been disconnected due to the BAP policy.";
				case 937:
					return "Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
				case 938:
					return "No RADIUS servers were located on the network.";
				case 939:
					return "An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
				case 940:
					return "You do not have permission to connect at this time.";
				case 941:
					return "You do not have permission to connect using the current device type.";
				case 942:
					return "You do not have permission to connect using the selected authentication protocol.";
				case 943:
					return "BAP is required for this user.";
				case 944:
					return "The interface is not allowed to connect at this time.";
				case 945:
					return "The saved router configuration is incompatible with the current router.";
				case 946:
					return "RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
				case 948:
					return "The transport is already installed with the router.";
				case 949:
					return "Received invalid signature length in packet from RADIUS server.";
				case 950:
					return "Received invalid signature in packet from RADIUS server.";
				case 951:
					return "Did not receive signature along with EAPMessage from RADIUS server.";
				case 952:
					return "Received packet with invalid length or Id from RADIUS server.";
				case 953:
					return "Received packet with attribute with invalid length from RADIUS server.";
				case 954:
					return "Received invalid packet from RADIUS server.";
				case 955:
					return "Authenticator does not match in packet from RADIUS server.";
				default:
					return NSSystem.FormatMessage(rasErr);
			}
		}
		
		/// <summary>
		/// These Raise methods and FireError fire only when a sink exists and o is null; otherwise
		/// the event is dropped.
		/// </summary>
		public void RaiseConnected(Object hRasConn, String szEntryName, String szDeviceName, String szDeviceType, String state) {
			if (events != null && o == null) {
				events.FireConnectedEntry(hRasConn, szEntryName, szDeviceName, szDeviceType, state);
			}
		}
		
		public void RaiseDevice(String szDeviceName, String szDeviceType) {
			if (events != null && o == null) {
				events.FireDevice(szDeviceName, szDeviceType);
			}
		}
		
		public override void FireError(int errorCode, String description) {
			if (events != null && o == null) {
				events.FireError(errorCode, description);
			}
		}
		
		public void RaisePhonebookEntry(String szPhonebookEntry) {
			if (events != null && o == null) {
				events.FirePhonebookEntry(szPhonebookEntry);
			}
		}
		
		public void RaiseStatus(int connState,  int errorCode, String state, String err) {
			if (events != null && o == null) {
				events.FireStatus(connState, errorCode, state, err);
			}
		}
		
		/// <summary>
		/// Debug lines go out only when OutputDebug is on, as Status events with state "[Debug]"
		/// and zero codes. string.Format runs only when arguments are given, so a message with
		/// braces and no arguments passes through unchanged.
		/// </summary>
		private void DebugLog(String s, params object[] a) {
			if (!(outputDebug))
				return;
			if (a != null && a.Length > 0) {
				s = string.Format(s, a);
			}
			RaiseStatus(0, 0, "[Debug]", s);
		}
	}
}
