/*
 * Forwards EditValue's context, provider and value, with a fixed code, to an inherited helper and
 * returns its result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Xmpp;

namespace nsoftware.IPWorks {
	[ComVisible(false)]
	public class AboutSmtpTypeEditor : TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(23, context, provider, value);
		}
	}
}
