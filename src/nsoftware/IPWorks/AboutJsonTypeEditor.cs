/*
 * Design-time property editor whose EditValue passes the context, service provider and current
 * value to the inherited p, and returns whatever p gives back.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace nsoftware.IPWorks {
	/**
	 * About property editor. 
	 */
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutJsonTypeEditor : global::Xmpp.TypeEditorBase {
		public override Object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, Object value) {
			return p(68, context, provider, value);
		}
	}
}
