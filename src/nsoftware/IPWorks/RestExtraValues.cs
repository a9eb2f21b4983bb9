/*
 * Provides license lookup for the Rest component, a type editor, and event-argument classes for
 * connection, error and output events. The event-argument classes set their values through
 * internal fields and expose them only through read-only properties.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Timers;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

using w = nsoftware.IPWorks;

namespace nsoftware.IPWorks {
    internal sealed class RestExtraValues : System.ComponentModel.LicenseProvider {        
        /// <summary>
        /// A null context yields no license. At runtime, a saved key comes first. Its bytes, with a
        /// trailing null character added, become the license, and the key is copied onto the
        /// instance, so the instance must be a Rest. If there is no saved key, or outside runtime,
        /// a key from the helper is saved into the context. A license built from null is then
        /// returned.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int scc = 0;
            global::Xmpp.ComponentLicense licenseStream = null;
            if (context == null) {
                return null;
            }
            if (context.UsageMode == LicenseUsageMode.Runtime) 
            {
                String key = null;
                try {
                    // Security and URI-format exceptions are swallowed, which leaves key null so
                    // the helper path below runs.
                    key = context.GetSavedLicenseKey(type, null);
                } catch (System.Security.SecurityException) {
                } catch (UriFormatException) {
                }

                if (key != null) {
                    licenseStream = new global::Xmpp.ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));

                    Rest comp = (Rest)instance;
                    comp.RuntimeLicense = key;
                }

                if (licenseStream != null) {
                    return licenseStream;
                }
            }
            // This is always true here, because the runtime branch returns whenever it built a
            // license.
            if (licenseStream == null) {
                String key = null;
                try {
                    // Any exception leaves key null, so nothing is saved. scc is passed by
                    // reference but never read afterwards.
                    key = global::Xmpp.LicenseHelper.b(34, type, ref scc);
                } catch (Exception) {
                }

                if (key != null) {
                    context.SetSavedLicenseKey(type, key);
                }
            }
            return new global::Xmpp.ComponentLicense(null);
        }        
    }

    [ComVisible(false)]
	public class AboutRestTypeEditor : global::Xmpp.TypeEditorBase
    {
        public override System.Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // Passes the fixed value 34, the same one GetLicense hands to the license helper,
            // along with the editor's own arguments.
            return p(34, context, provider, value);
        }
    }

    public class RexecConnectedEventArgs : System.EventArgs {        
        internal string Charset = null;
        internal int _StatusCode = 0;
        public int StatusCode { get { return _StatusCode; }  }
        internal string _Description = null;
        public string Description { get { return _Description; }  }
    }

    public class RexecConnectionStatusEventArgs : System.EventArgs {        
        internal string Charset = null;
        internal string _ConnectionEvent = null;
        public string ConnectionEvent { get { return _ConnectionEvent; }  }
        internal int _StatusCode = 0;
        public int StatusCode { get { return _StatusCode; }  }
        internal string _Description = null;
        public string Description { get { return _Description; }  }
    }

    public class RexecDisconnectedEventArgs : System.EventArgs {        
        internal string Charset = null;
        internal int _StatusCode = 0;
        public int StatusCode { get { return _StatusCode; }  }
        internal string _Description = null;
        public string Description { get { return _Description; }  }
    }

    public class RexecErrorEventArgs : System.EventArgs {        
        internal string Charset = null;
        internal int _ErrorCode = 0;
        public int ErrorCode { get { return _ErrorCode; }  }
        internal string _Description = null;
        public string Description { get { return _Description; }  }
    }

    public class RexecStderrEventArgs : System.EventArgs {        
        internal string Charset = null;
        internal byte [] _TextB = null;
        /// <summary>
        /// Decodes _TextB with Charset on every read rather than caching, so each access returns a
        /// freshly decoded string. TextB gives the undecoded bytes.
        /// </summary>
        public string Text { get { return global::Xmpp.TextDecoder.Decode(_TextB, Charset); } }
        public byte[] TextB { get { return _TextB; }  }
        internal bool _EOL = false;
        public bool EOL { get { return _EOL; }  }
    }

    public class RexecStdoutEventArgs : System.EventArgs {        
        internal string Charset = null;
        internal byte [] _TextB = null;
        /// <summary>
        /// Decodes the same way as the stderr arguments: _TextB with Charset on each read, with
        /// TextB for the raw bytes.
        /// </summary>
        public string Text { get { return global::Xmpp.TextDecoder.Decode(_TextB, Charset); } }
        public byte[] TextB { get { return _TextB; }  }
        internal bool _EOL = false;
        public bool EOL { get { return _EOL; }  }
    }


}
