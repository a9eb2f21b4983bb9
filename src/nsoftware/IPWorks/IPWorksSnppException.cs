/*
 * Exception type for SNPP failures that adds nothing to IPWorksException. Every constructor passes
 * its arguments straight to the base, including the serialization constructor and the internal one
 * that wraps an engine exception, and GetObjectData only defers to the base.
 */
using System;

namespace nsoftware.IPWorks {
  
	[Serializable()]
	public class IPWorksSnppException : IPWorksException {
  
    public IPWorksSnppException() {}
  
    public IPWorksSnppException(string msg) : base(msg) {}
  
    public IPWorksSnppException(string msg, Exception e) : base(msg, e) {}
  
    protected IPWorksSnppException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context) {}
  
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    
    /// <summary>
    /// Snpp's members catch EngineException and rethrow it through this constructor.
    /// </summary>
    internal IPWorksSnppException(global::Xmpp.EngineException e) : base(e) {}

	}
}
