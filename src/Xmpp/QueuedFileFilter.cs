/*
 * Accepts an entry only when its name ends with ".queued", ignoring the file handle; the check is
 * case-sensitive.
 */
using System;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
namespace Xmpp {
	/* Queued file filter - helper class */
	internal sealed class QueuedFileFilter : IRequestFilter {
		public bool Accept(FileHandle file, string name) {
			return (name.EndsWith(".queued"));
		}
	}
}
