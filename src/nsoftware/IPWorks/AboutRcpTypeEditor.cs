/*
 * A designer property editor for Rcp's About property; EditValue passes code 45 with the context,
 * provider and value to the inherited p and returns its result.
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
	public class AboutRcpTypeEditor : global::Xmpp.TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(45, context, provider, value);
		}
	}

}
