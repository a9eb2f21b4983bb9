/*
 * Defines the exception type for Netdial errors, with the usual constructors of a serializable
 * exception plus one that wraps an internal engine exception.
 */
using System;
using Xmpp;

namespace nsoftware.IPWorks {

/// <summary>
///   <para>This exception is raised when an error occurs in the IPWorks Netdial component.</para>
/// </summary>
[Serializable]
public class IPWorksNetdialException : IPWorksException {
 public IPWorksNetdialException() { }
 public IPWorksNetdialException(String msg) : base(msg) { }
 public IPWorksNetdialException(String msg, Exception e) : base(msg, e) { }
 /// <summary>
 /// Used when a serialized instance is rebuilt; it hands the stored state to the base class.
 /// </summary>
 protected IPWorksNetdialException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
 [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
 public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
  base.GetObjectData(info, context);
 }
 /// <summary>
 /// Wraps an engine exception so callers see only the public exception type; being internal, only
 /// library code can create one this way.
 /// </summary>
 internal IPWorksNetdialException(global::Xmpp.EngineException e) : base(e) {}
}
}
