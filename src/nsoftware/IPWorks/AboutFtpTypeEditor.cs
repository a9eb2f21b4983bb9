/*
 * Type editor whose EditValue passes the descriptor context, service provider and current value,
 * together with 17, to the inherited p.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Runtime.InteropServices;
using Xmpp;

namespace nsoftware.IPWorks {
	[ComVisible(false)]
	public class AboutFtpTypeEditor: TypeEditorBase {
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			return p(17, context, provider, value);
		}
	}
}
