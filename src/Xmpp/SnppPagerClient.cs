/*
 * Drives an SNPP paging session over the connection its base class provides. Connect, Disconnect,
 * Send, Reset and SetPendingText map to actions 1 to 5 in RunAction, which lets one action run at
 * a time through the action field guarded by fc and always resets that field to 0. Send connects
 * if needed, issues PAGE, then MESS or DATA, then SEND, and disconnects only when it made the
 * connection itself. SendCommand judges each reply by its first digit, and trace, error and status
 * events go to an IPiTrailEvents listener taken from the owner or from SetEventSink.
 */
using System;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;

namespace Xmpp {
	/* SNPP client */
	internal sealed class SnppPagerClient : IReplyProvider {
		private int action = 0;
		private string pendingText = "";
		private string callNumber = "";
		private string loginId = "";
		private string messageText = "";
		private string pagerId = "";
		private bool singleLineMessage = false;
		private IPiTrailEvents listener = null;

		/// <summary>
		/// The owner doubles as the listener when it implements IPiTrailEvents; 444 goes to eb, the
		/// same call SetTimeout makes, and an error from it is ignored so construction still
		/// succeeds.
		/// </summary>
		public SnppPagerClient(object owner, object state) : base(owner, state) {
			if (owner is IPiTrailEvents) {
				listener = (IPiTrailEvents) owner;
			}

			base.eY(IEngineAccess.l);
			base.D(true);

			try {
				base.eb(444);
			}
			catch (EngineException exc) {
			}

			ClearFields();
		}

		public override void SetEventSink(object EF) {
			if (EF is IPiTrailEvents) {
				listener = (IPiTrailEvents) EF;
			}

			base.SetEventSink(EF);
		}

		/// <summary>
		/// A query returns the current value, e.g. "True" for SingleLineMessage; a set stores the
		/// value and returns an empty string; other names go to the base.
		/// </summary>
		protected internal override string GetConfigValue(ClientOptions r) {
			if (r.Is("SingleLineMessage")) {
				if (r.IsQuery()) return singleLineMessage + "";

				singleLineMessage = r.GetBoolValue();
			}
			else if (r.Is("LoginId")) {
				if (r.IsQuery()) return loginId;
				loginId = r.GetValue();
			}
			else return base.GetConfigValue(r);

			return "";
		}

		public void Connect() {
			RunAction(1);
		}

		public void Disconnect() {
			RunAction(2);
		}

		public void Reset() {
			RunAction(4);
		}

		public void Send() {
			RunAction(3);
		}

		/// <summary>
		/// Judges the reply in it by its first digit: 1xx and 214 read another line through r(),
		/// other 2xx replies and 3, 8 and 9 return, and anything else or an empty reply throws 321,
		/// e.g. "421 busy".
		/// </summary>
		internal void SendCommand(string i) {
			if (i != null) this.OnTrace(0, i);

			P(i, "\r\n"); /* SNPP is CR/LF */
			bool co = false;
			while (true) {
				this.OnTrace(1, it);

				int len = it.Length;
				if (len > 0) {
					switch (it[0]) {
						case '1' :
							break;
						case '2' :
							/* 214 is the only 2 code we care about */
							if (it.StartsWith("214")) break;
							return;
						case '3' :
						case '8' :
						case '9' :
							return;
						default :
							co = true;
							break;
					}
				}
				else co = true;
				if (co) throw new EngineException(321, "SNPP protocol error. " + it + ".");
				r();
			}
		}

		private void SendPage() {
			if (pagerId.Length == 0) {
				throw new EngineException(324, "Please specify a pagerId.");
			}

			SendCommand("PAGE " + pagerId);
			// MESS carries a single line; otherwise DATA is followed by the text and a lone "."
			// line that ends it.
			if (singleLineMessage) SendCommand("MESS " + messageText);
			else {
				SendCommand("DATA");
				SendCommand(messageText + "\r\n.");
			}
			SendCommand("SEND");
		}
		
		private void ClearFields() {
			pagerId = messageText = callNumber = pendingText = "";
		}
		
		/// <summary>
		/// Connects only when NA() is false; the null command evaluates the opening reply before
		/// LOGI and CALL, each sent only when set. Any failure tears the connection down, ignores
		/// errors from that, and rethrows the original error.
		/// </summary>
		private void EnsureConnected() {
			if (!NA()) {
				this.OnTrace(2, "Connecting to SNPP server.");
				w();

				try {
					SendCommand(null);
					if (loginId.Length > 0) {
						SendCommand("LOGI " + loginId);
					}
					if (callNumber.Length > 0) {
						SendCommand("CALL " + callNumber);
					}
				}
				catch (EngineException exc) {
					try {
						ForceDisconnect();
					}
					catch (EngineException exc2) {
					}

					throw exc;
				}
			}
		}

		private void ForceDisconnect() {
			if (NA()) {
				try {
					this.OnTrace(2, "Forcing disconnection from SNPP server.");
					SendCommand("QUIT");
				}
				finally {
					// In finally so es(false) runs even when QUIT fails.
					es(false);
				}
			}
		}

		public bool IsIdle() {
			return action == 0;
		}

		public void BeginAction(int i) {
			RunAction(i);
		}

		private void RunAction(int i) {
			// Action 0 interrupts without taking the lock or touching action.
			if (i == 0) {
				Interrupt();
				return;
			}

			// A second caller gets error 323 instead of waiting for the running action.
			lock (fc) {
				if (action != 0) throw new EngineException(323, "Busy performing current action.");
				p();
				action = i;
			}
			
			try {
				switch (i) {
					case 3:
						// Send connects and disconnects by itself unless already connected.
						bool wasConnected = NA();
						EnsureConnected();
						SendPage();
						if (!wasConnected) ForceDisconnect();
						break;
					case 1:
						EnsureConnected();
						break;
					case 2:
						ForceDisconnect();
						break;
					case 4:
						ClearFields();
						break;
					case 5:
						if (pendingText.Length > 0) SendCommand(pendingText);
						break;
				}
			}
			finally {
				lock (fc) {
					try {
						if (this.o != null) {
							if (this.o.e() == 201) {
								try {
									a(false, false);
								}
								catch (EngineException exc) {
								}
							}

							this.A();
						}
					}
					finally {
						// The inner finally clears action even if cleanup throws, so later calls
						// are not refused as busy.
						action = 0;
						Q();
					}
				}
			}
		}

		public string GetLastResponse() {
			return Nw();
		}

		public void SendRaw(string localhost) {
			try {
				ef(localhost);
			}
			catch (EngineException rr) {
				throw rr;
			}
		}

		public int GetResponseCode() {
			return Nr();
		}

		public void SetTimeout(int i) {
			eb(i);
		}
		
		public string GetPagerId() {
			return pagerId;
		}
		
		public void SetPagerId(string EI) {
			// Null becomes empty so the Length checks in SendPage and EnsureConnected never see
			// null.
			pagerId = (EI != null) ? EI : "";
		}
		
		public string GetMessageText() {
			return messageText;
		}
		
		public void SetMessageText(string i) {
			messageText = (i != null) ? i : "";
		}
		
		public string GetCallNumber() {
			return callNumber;
		}
		
		public void SetCallNumber(string i) {
			callNumber = (i != null) ? i : "";
		}

		/// <summary>
		/// Sends the text at once through action 5, so it fails with 323 while another action runs;
		/// empty text sends nothing.
		/// </summary>
		public void SetPendingText(string i) {
			pendingText = (i != null) ? i : "";
			RunAction(5);
		}

		/* Events -- delegate to the listener if set. */
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string va) {
			if (listener != null) {
				listener.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		public override void OnConnected(int qc, string qc2) {
			if (qc == 0) {
				this.OnTrace(2, "Connected.");
			}
			else {
				// A nonzero code is treated as a failure and passed to J as error 322.
				J(new EngineException(322, "Error communicating with server."));
			}
		}
		public override void OnDisconnected(int qc, string vb) {
			if (qc == 0) {
				this.OnTrace(2, "Disconnected.");
			}
			else {
				J(new EngineException(322, "Error communicating with server."));
			}
		}
		public override void OnTrace(int dX, string message) {
			if (listener != null) listener.FirePITrail(dX, message);
		}
		public override void FireError(int errorCode, string description) {
			if (listener != null) listener.FireError(errorCode, description);
		}
	}
}
