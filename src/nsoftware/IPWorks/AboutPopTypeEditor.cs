/*
 * A designer property editor whose EditValue passes code 24, the descriptor context, the service
 * provider and the current value to the inherited p and returns its result.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using global::Xmpp;

	[ComVisible(false)]
	public class AboutPopTypeEditor : global::Xmpp.TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(24, context, provider, value);
		}
	}

}
