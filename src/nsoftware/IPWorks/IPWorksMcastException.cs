/*
 * Exception that Mcast's properties and methods throw when its socket raises an EngineException.
 * Every constructor defers to IPWorksException, and GetObjectData adds no fields, so serialization
 * carries only base state.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Xmpp;
namespace nsoftware.IPWorks  {
    [Serializable]
    public class IPWorksMcastException : IPWorksException {
	    public IPWorksMcastException(): base() {
	    }

        public IPWorksMcastException(string msg) : base(msg) {
        }

        public IPWorksMcastException(string msg, Exception e) : base(msg, e) {
        }

        protected IPWorksMcastException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Mcast's catch blocks use this to rethrow an engine failure as this type.
        /// </summary>
        internal IPWorksMcastException(EngineException e) : base(e) { }
    }
}
