namespace nsoftware.IPWorks {
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using global::Xmpp;

#if !NETWORKS_LITE
  [Serializable]
#endif
  public class IPWorksIpportException : IPWorksException
  {
#region Constructors
    public IPWorksIpportException() : base() { }
    public IPWorksIpportException(string msg) : base(msg) { }
    public IPWorksIpportException(string msg, Exception e) : base(msg, e) { }
#if !NETWORKS_LITE
    protected IPWorksIpportException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) 
    {
      base.GetObjectData(info,context);
    }
#endif
     internal IPWorksIpportException(EngineException e) : base(e) { }
#endregion
}

}
