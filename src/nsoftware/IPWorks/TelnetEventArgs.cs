namespace nsoftware.IPWorks {
    using System;
    using System.ComponentModel;


    using System.Drawing.Design;
    using global::Xmpp;
    using System.Web.UI;

    #region IPWorksTelnetException

    /// <summary>
    /// Wraps engine failures for the telnet control, so callers catch one exception type.
    /// </summary>
    [Serializable]
    public class IPWorksTelnetException : IPWorksException {
        public IPWorksTelnetException() : base() {
        }

        public IPWorksTelnetException(string msg) : base(msg) {
        }

        public IPWorksTelnetException(string msg, Exception e) : base(msg, e) {
        }

        protected IPWorksTelnetException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Converts an EngineException at the public boundary, the same way the Syslog exception
        /// does.
        /// </summary>
        internal IPWorksTelnetException(EngineException e) : base(e) {
        }
    }

    #endregion

    #region EventArg Classes

    /// <summary>
    /// Each of these event argument types holds values set internally before its event is raised.
    /// Public members are read-only.
    /// </summary>
    public class TelnetCommandEventArgs : System.EventArgs {
        public int CommandCode {
            get { return _CommandCode; }
        }

        /// <summary>
        /// Charset is captured when the event fires and is used only by the Text or SubOption
        /// decoders.
        /// </summary>
        internal string Charset = null;

        // member variables
        internal int _CommandCode = 0;

    }

    public class TelnetConnectedEventArgs : System.EventArgs {
        public int StatusCode {
            get { return _StatusCode; }
        }
        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;

        // member variables
        internal int _StatusCode = 0;
        internal string _Description = null;
    }

    public class TelnetConnectionStatusEventArgs : System.EventArgs {
        public string ConnectionEvent {
            get { return _ConnectionEvent; }
        }
        public int StatusCode {
            get { return _StatusCode; }
        }
        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;

        // member variables
        internal string _ConnectionEvent = null;
        internal int _StatusCode = 0;
        internal string _Description = null;
    }

    /// <summary>
    /// Raw received bytes. Text decodes them again on each read, using the captured charset.
    /// </summary>
    public class TelnetDataInEventArgs : System.EventArgs {
        public byte[] TextB {
            get { return _TextB; }
        }
        /// <summary>
        /// The decode follows Charset. If Charset is null, the outcome is decided by TextDecoder.
        /// </summary>
        public string Text {
            get { return TextDecoder.Decode(TextB, Charset); }
        }

        internal string Charset = null;

        // member variables
        internal byte[] _TextB = null;

    }

    public class TelnetDisconnectedEventArgs : System.EventArgs {
        public int StatusCode {
            get { return _StatusCode; }
        }
        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;

        // member variables
        internal int _StatusCode = 0;
        internal string _Description = null;
    }

    /// <summary>
    /// OptionCode carries the telnet option number from the negotiation command.
    /// </summary>
    public class TelnetDoEventArgs : System.EventArgs {
        public int OptionCode {
            get { return _OptionCode; }
        }

        internal string Charset = null;

        // member variables
        internal int _OptionCode = 0;

    }

    public class TelnetDontEventArgs : System.EventArgs {
        public int OptionCode {
            get { return _OptionCode; }
        }

        internal string Charset = null;

        // member variables
        internal int _OptionCode = 0;

    }

    public class TelnetErrorEventArgs : System.EventArgs {
        public int ErrorCode {
            get { return _ErrorCode; }
        }
        public string Description {
            get { return _Description; }
        }

        internal string Charset = null;

        // member variables
        internal int _ErrorCode = 0;
        internal string _Description = null;
    }

    /// <summary>
    /// This event carries no data beyond the charset.
    /// </summary>
    public class TelnetReadyToSendEventArgs : System.EventArgs {
        internal string Charset = null;
    }

    /// <summary>
    /// Raw subnegotiation bytes. SubOption decodes them with the captured charset on each read.
    /// </summary>
    public class TelnetSubOptionEventArgs : System.EventArgs {
        public byte[] SubOptionB {
            get { return _SubOptionB; }
        }
        public string SubOption {
            get { return TextDecoder.Decode(SubOptionB, Charset); }
        }

        internal string Charset = null;

        // member variables
        internal byte[] _SubOptionB = null;

    }

    public class TelnetWillEventArgs : System.EventArgs {
        public int OptionCode {
            get { return _OptionCode; }
        }

        internal string Charset = null;

        // member variables
        internal int _OptionCode = 0;

    }

    public class TelnetWontEventArgs : System.EventArgs {
        public int OptionCode {
            get { return _OptionCode; }
        }

        internal string Charset = null;

        // member variables
        internal int _OptionCode = 0;

    }

    #endregion
}
