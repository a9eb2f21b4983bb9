/*
 * Wraps a StringPair as a public field/value pair. Field and Value read and write the pair's name
 * and value, rethrowing any EngineException as IPWorksException built from it. The internal
 * constructor keeps the given pair itself and Unwrap returns it, so the list and map wrappers can
 * hand pairs out and take them back without copying.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorks;
using Xmpp;

namespace nsoftware.IPWorks {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XMPPUserInfo: ICloneable, IDisposable, ISerializableProps {
		private StringPair obj = null;

		public XMPPUserInfo() {
			obj = new StringPair();
		}

		public XMPPUserInfo(string field, string value) {
			obj = new StringPair(field, value);
		}

		internal XMPPUserInfo(StringPair obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the same pair this wrapper reads and writes, so changes through either are seen
		/// by both.
		/// </summary>
		internal StringPair Unwrap() {
			return obj;
		}

		/// <summary>
		///  The field name.
		/// </summary>
		[DefaultValue("")]
		public string Field {
			get {
				try {
					return obj.GetName();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
			set {
				try {
					obj.SetName(value);
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
		}

		/// <summary>
		///  The corresponding field value.
		/// </summary>
		[DefaultValue("")]
		public string Value {
			get {
				try {
					return obj.GetValue();
				}
				catch (EngineException t1) {
					throw new IPWorksException(t1);
				}
			}
			set {
				try {
					obj.SetValue(value);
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
			// After Dispose obj is null, so reading or setting Field or Value then throws
			// NullReferenceException, which the EngineException handlers do not catch.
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
			// Wraps whatever the pair's Clone returns, not this instance's pair.
			return new XMPPUserInfo((StringPair) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// A null obj after Dispose fails the is test, so these two methods return an empty
			// array and false instead of throwing.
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
