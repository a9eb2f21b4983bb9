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
  public class IPWorksIpmonitorException : IPWorksException
  {
#region Constructors
    public IPWorksIpmonitorException() : base() { }
    public IPWorksIpmonitorException(string msg) : base(msg) { }
    public IPWorksIpmonitorException(string msg, Exception e) : base(msg, e) { }
#if !NETWORKS_LITE
    protected IPWorksIpmonitorException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) 
    {
      base.GetObjectData(info,context);
    }
#endif
     internal IPWorksIpmonitorException(EngineException e) : base(e) { }
#endregion
}

}
