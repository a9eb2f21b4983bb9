/*
 * Exception type for SOAP failures that adds nothing to IPWorksException. Every constructor passes
 * its arguments straight to the base, including the serialization constructor and the internal one
 * that wraps an engine exception, and GetObjectData only defers to the base.
 */
using System;

namespace nsoftware.IPWorks {
  
	[Serializable()]
	public class IPWorksSoapException : IPWorksException {
  
    public IPWorksSoapException() {}
  
    public IPWorksSoapException(string msg) : base(msg) {}
  
    public IPWorksSoapException(string msg, Exception e) : base(msg, e) {}
  
    /// <summary>
    /// Lets serialized instances be rebuilt, which the Serializable attribute requires.
    /// </summary>
    protected IPWorksSoapException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context) {}
  
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    
    internal IPWorksSoapException(global::Xmpp.EngineException e) : base(e) {}

	}
}
