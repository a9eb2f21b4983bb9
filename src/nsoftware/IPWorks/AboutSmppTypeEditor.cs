using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace nsoftware.IPWorks {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSmppTypeEditor : global::Xmpp.TypeEditorBase {
		/// <summary>
		/// Opens the about box for product 71 and returns whatever p returns.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(71, context, provider, value);
		}
	}
}
