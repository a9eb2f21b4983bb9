/*
 * Every constructor defers to IPWorksException, and GetObjectData adds no fields, so serialization
 * carries only base state.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Xmpp;
namespace nsoftware.IPWorks  {
    [Serializable]
    public class IPWorksMimeException : IPWorksException {
	    public IPWorksMimeException(): base() {
	    }

        public IPWorksMimeException(string msg) : base(msg) {
        }

        public IPWorksMimeException(string msg, Exception e) : base(msg, e) {
        }

        protected IPWorksMimeException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        /// <summary>
        /// Callers without serialization-formatter permission fail here before any base data is
        /// written.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Internal, so outside code can build this type only from a message, an inner exception or
        /// serialized data.
        /// </summary>
        internal IPWorksMimeException(EngineException e) : base(e) { }
    }
}
