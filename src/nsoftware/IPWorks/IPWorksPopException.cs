/*
 * Pop's properties and methods throw this exception in place of the EngineException its engine
 * raised. The public and protected constructors only forward to IPWorksException, and the internal
 * one wraps an EngineException. GetObjectData demands the serialization-formatter permission
 * before deferring to the base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using global::Xmpp;

namespace nsoftware.IPWorks {

    [Serializable()]
    public class IPWorksPopException : IPWorksException {
        public IPWorksPopException() {}

        public IPWorksPopException(string msg) : base(msg) {}

        public IPWorksPopException(string msg, Exception e) : base(msg, e) {}

        protected IPWorksPopException( SerializationInfo info, StreamingContext context ) : base(info, context) {}

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
            base.GetObjectData(info, context);
        }

        internal IPWorksPopException(EngineException e) : base(e) {}
    }
}
