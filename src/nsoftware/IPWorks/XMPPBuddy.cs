using System;
using System.ComponentModel;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Holds a buddy (a person other than the user).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XMPPBuddy: ICloneable, IDisposable, ISerializableProps {
		/// <summary>
		/// Wrapped engine object; every property reads from or writes to it directly.
		/// </summary>
		private PresenceInfo obj = null;

		public XMPPBuddy() {
			obj = new PresenceInfo();
		}

		internal XMPPBuddy(PresenceInfo obj) {
			this.obj = obj;
		}

		internal PresenceInfo Unwrap() {
			return obj;
		}

		/// <summary>
		///  The buddy's group.
		/// </summary>
		[DefaultValue("")]
		public string Group {
			get {
				try {
					return obj.GetStatus();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
			set {
				try {
					obj.SetStatus(value);
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
		}

		/// <summary>
		///  The buddy's ID.
		/// </summary>
		[DefaultValue("")]
		public string Id {
			get {
				try {
					return obj.GetFullJid();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
		}

		/// <summary>
		///  The buddy's nickname.
		/// </summary>
		[DefaultValue("")]
		public string NickName {
			get {
				try {
					return obj.GetShow();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
			set {
				try {
					obj.SetShow(value);
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
		}

		/// <summary>
		///  the buddy's real name. 
		/// </summary>
		[DefaultValue("")]
		public string RealName {
			get {
				try {
					return obj.GetDescription();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
		}

		/// <summary>
		///  The buddy's subscription.
		/// </summary>
		[DefaultValue(XMPPBuddySubscriptions.stNone)]
		public XMPPBuddySubscriptions Subscription {
			get {
				try {
					return (XMPPBuddySubscriptions) obj.GetPriority();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
		}
		/// <summary>
		/// Dispose the object, freeing the resources it holds.
		/// </summary>
		public void Dispose() {
			// The wrapped object is released and cleared, so any later property call or Clone
			// fails with a null reference.
			if (obj != null && obj is IDisposable) {
				obj.Dispose();
			}
			obj = null;
		}

		/// <summary>
		/// Creates a copy of this instance.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		public object Clone() {
			// Deep copy: the new wrapper owns a cloned PresenceInfo, not a shared one.
			return new XMPPBuddy((PresenceInfo) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Reports no properties and no serialization when the wrapped object does not
			// implement ISerializableProps.
			if (obj is ISerializableProps) {
				return obj.GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is ISerializableProps) {
				return obj.GetShouldSerialize();
			}
			return false;
		}
	}
}
