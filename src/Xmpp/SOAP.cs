/*
 * Builds SOAP request envelopes from a method name, namespace, header bindings and parameters,
 * sends them through the inherited HTTP methods, and parses the reply back into the same parameter
 * list. Every public operation goes through RunOperation into ExecuteOperation, which lets only
 * one non-zero operation run at a time. The outgoing packet lives in the post data buffer. The
 * reply is loaded into the XmlDoc held in sender, and the result and fault getters all read and
 * move that document's current XPath selection. SoapParameter holds one name, one attribute string
 * and one value stored as UTF-8 bytes.
 */
using System;
using System.Text;

namespace Xmpp {
  internal sealed class SoapClient : WebDavBase {
    /// <summary>
    /// Code of the operation now running, or 0 when idle. It is read and written only inside
    /// lock(fc) in ExecuteOperation.
    /// </summary>
    private int _CurrentOperation = 0;
    /// <summary>
    /// 0 escapes outgoing parameter text and incoming result text. 1 and 2 send values as raw
    /// bytes. 1 also escapes outgoing attributes, and 2 returns results as a rebuilt element (see
    /// GetResponseContent). The default is 2.
    /// </summary>
    private int _MethodStyle = 2;
    private string _EncodingStyleNamespace = "http://schemas.xmlsoap.org/soap/encoding/";
    private string _SOAPHeader = "";
    private string _MethodName = "";
    private string _MethodNamespace = "";
    private string _MethodURI = "";
    /// <summary>
    /// 0 selects the older envelope namespace, text/xml and a SOAPAction header. 1 selects the 2003
    /// envelope namespace and puts the action inside the content type instead.
    /// </summary>
    private int _SOAPVersion = 0;
    /// <summary>
    /// Holds the outgoing parameters before a request. After ParseResponseParameters it holds the
    /// reply's child elements, because parsing clears and refills this same list.
    /// </summary>
    private ObjectList _SOAPParams = new ObjectList();
    private string _MethodNamespacePrefix = "m";
    private string _EncodingStyleNamespacePrefix = "encodingStyle";
    private string _MethodAttributes = "";
    private XmlDoc sender = null;
    private IHttpDownloadEvents asyncobj = null;
    /// <summary>
    /// When true, SendRequest parses the reply into the parameter list as soon as the request
    /// returns. The ParseResponse config option reads and sets it.
    /// </summary>
    protected internal bool AutoReadResponse = true;

    // Config Constructor
    public SoapClient(object asyncobj, object callbackobj) : base(asyncobj, callbackobj) {
      // The event sink is optional. Every On... override below checks asyncobj for null before
      // forwarding.
      if(asyncobj is IHttpDownloadEvents) {
        this.asyncobj = (IHttpDownloadEvents)asyncobj;
      }
      SetMaxBodyLength(0);
      this.sender = new XmlDoc(null, callbackobj);

      // An EngineException from configuring the parser or clearing the parameter list is
      // swallowed, so construction still completes.
      try {
        this.sender.SetValidate(true);
        this.sender.SetBuildDom(true);
        SetParamCount(0);
      } catch(EngineException) {}
      E(false);
    }

    public override void Dispose(bool disposing) {
      // sender is created and owned by this client, so it is disposed before the base class cleans
      // up.
      if (this.sender != null) this.sender.Dispose();
      base.Dispose(disposing);
    }

    public string GetResponseString() {
      // Decodes whatever the post data currently holds. After BuildRequest that is the built
      // envelope; after a failed request with an xml reply it is the copied reply body.
      return BufferUtil.ToText(GetPostData());
    }

    protected internal override string GetConfigValue(ClientOptions c) {
      // These four options belong to the XML parser and are passed to sender unchanged.
      if(c.Is("IgnoreBadAttributePrefixes") || c.Is("IgnoreBadElementPrefixes") || c.Is("CacheContent") || c.Is("PreserveWhitespace")) {
        return this.sender.c(c);
      }

      // The options below share one pattern: a query returns the current value, while a set stores
      // c.GetValue() and returns an empty string.
      if(c.Is("MethodNamespacePrefix")) {
        if(c.IsQuery())
          return _MethodNamespacePrefix;
        _MethodNamespacePrefix = c.GetValue();
      } else if(c.Is("EncodingStyleNamespacePrefix")) {
        if(c.IsQuery()) {
          return _EncodingStyleNamespacePrefix;
        }
        _EncodingStyleNamespacePrefix = c.GetValue();
      } else if(c.Is("XSubTree") && c.IsQuery()) {
        return GetEnvelopeNamespacePrefix();
      } else if(c.Is("RequestPacket") && c.IsQuery()) {
        return GetResponseString();
      } else if(c.Is("MethodAttributes")) {
        if(c.IsQuery()) {
          return _MethodAttributes;
        }
        _MethodAttributes = c.GetValue();
      } else if(c.Is("ParseResponse")) {
        if(c.IsQuery()) {
          // Concatenating the bool produces "True" or "False".
          return "" + AutoReadResponse;
        }
        AutoReadResponse = c.GetBoolValue();
      } else {
        return base.GetConfigValue(c);
      }
      return "";
    }

    /// <summary>
    /// Each public wrapper only picks an operation code: 3 builds, 5 parses, 0 pumps events, 2
    /// resets state and calls DoRequest(4), 4 receives, and 1 builds, sends and optionally parses.
    /// </summary>
    public void BuildRequest() {
      RunOperation(3);
    }

    public void ParseResponse() {
      RunOperation(5);
    }

    public void ResetOperation() {
      RunOperation(0);
    }

    public void AbortRequest() {
      RunOperation(2);
    }

    public void ReceiveResponse() {
      RunOperation(4);
    }

    public void SendRequest() {
      RunOperation(1);
    }

    /// <summary>
    /// Returns the first parameter whose name matches exactly, case-sensitive. It throws 174 when
    /// none matches, so use GetParameters when a missing name is a normal case.
    /// </summary>
    public string GetParameterValue(string name) {
      for (int i = 0; i < _SOAPParams.Size(); i++) {
        SoapParameter param = (SoapParameter) _SOAPParams.GetItem(i);
        if (param.GetName().Equals(name)) return param.GetValue();
      }
      throw new EngineException(174, "The requested parameter was not found.");
    }

    public void AddHeader(string aName, string idref) {
      // Headers are namespace bindings kept in sender. BuildSoapEnvelope writes each one as an
      // xmlns declaration on the Envelope, and FindEnvelopePrefix searches them for the envelope
      // prefix.
      sender.GetNamespaces().Add(new NamespaceBinding(idref, aName));
    }

    public void AddParameter(string aName, string aValue) {
      _SOAPParams.Add(new SoapParameter( aName, aValue ) );
    }

    public string GetSoapAction() {
      return _MethodURI;
    }

    /// <summary>
    /// This writes _MethodURI directly, so a later SetMethodName or SetMethodNamespace call
    /// overwrites it.
    /// </summary>
    public void SetSoapAction(string methodURI) { _MethodURI = (object) methodURI != null ? methodURI : ""; }

    public string GetMethodName() {
      return _MethodName;
    }

    public void SetMethodName(string aMethodName) {
      // Null is stored as an empty string, so the Length checks elsewhere never see null.
      _MethodName = (object)aMethodName != null ? aMethodName : "";
      // _MethodURI is rebuilt as namespace#name unless both are empty. Namespace "urn:calc" with
      // name "Add" gives "urn:calc#Add"; with only the name set it gives "#Add".
      if ( !(_MethodNamespace.Length <= 0 && _MethodName.Length <= 0) ) {
        _MethodURI = _MethodNamespace + "#" + _MethodName;
      }
    }

    public string GetMethodNamespace() {
      return _MethodNamespace;
    }

    public void SetMethodNamespace(string methodNamespace) {
      _MethodNamespace = (object)methodNamespace != null ? methodNamespace : "";
      if ( !(_MethodNamespace.Length <= 0 && _MethodName.Length <= 0) ) {
        _MethodURI = _MethodNamespace + "#" + _MethodName;
      }
    }

    public int GetSoapVersion() {
      return _SOAPVersion;
    }

    public string GetEnvelopeNamespacePrefix() {
      return sender.GetElementXml();
    }

    public ObjectList GetHeaders() {
      return sender.GetNamespaces();
    }

    public ObjectList GetParameters() {
      return _SOAPParams;
    }

    /// <summary>
    /// Negative counts throw 202. SetParamCount(0) is how the list is emptied before parsing and on
    /// AbortRequest.
    /// </summary>
    private void SetParamCount(int count) {
      if (count < 0) {
        throw new EngineException(202, "SOAPParamCount must be greater than or equal to 0.");
      }
      _SOAPParams.SetLength(count);
    }

    public string GetOptionValue(string prefix) {
      return sender.N(prefix);
    }

    public bool HasOption(string prefix) {
      return sender.HasXPath(prefix);
    }

    public string GetFirstParameterValue() {
      // Returns an empty string both for an empty list and for a null first slot.
      if (_SOAPParams.Size() == 0) return "";
      SoapParameter param = (SoapParameter) _SOAPParams.GetItem(0);
      return param != null ? param.GetValue() : "";
    }

    public string GetEncodingStyleUri() {
      return _EncodingStyleNamespace;
    }

    public void SetEncodingStyleUri(string aEncodingStyleNamespace) {
      _EncodingStyleNamespace = (object)aEncodingStyleNamespace != null ? aEncodingStyleNamespace : "";
    }

    public string GetHeaderXml() {
      return _SOAPHeader;
    }

    public void SetHeaderXml(string aSOAPHeader) {
      _SOAPHeader = (object)aSOAPHeader != null ? aSOAPHeader : "";
    }

    public string GetResponseBodyText() {
      byte[] content = GetResponseBody();
      // The received body wins. When it is empty, the post data is used instead, so text loaded
      // with SetRequestText can be parsed without any network reply.
      return BufferUtil.ToText(content.Length != 0 ? content : GetPostData());
    }

    public void SetRequestText(string responsePacket) {
      // Null stores IEngineAccess.X, the same value ExecuteOperation writes when it resets the
      // post data.
      SetPostData((object)responsePacket != null ? BufferUtil.ToBytes(responsePacket) : IEngineAccess.X);
    }

    public int GetOutputMode() {
      return _MethodStyle;
    }

    public void SetOutputMode(int sOAPMethodStyle) { _MethodStyle = sOAPMethodStyle; }

    public ObjectList GetEnvelopeElements() {
      return sender.D;
    }

    public int GetEnvelopeElementCount() {
      return sender.b().Size();
    }

    public string GetResultElementName() {
      return sender.GetElementName();
    }

    public string GetResultNamespace() {
      return sender.GetElementNamespace();
    }

    public string GetResultEncodingStyle() {
      return sender.GetParentXPath();
    }

    public string GetResultType() {
      return sender.GetXPath();
    }

    public void SelectEnvelopeNode(string aXSubTree) {
      sender.SetXPath(aXSubTree);
    }

    public string GetResultPrefix() {
      return sender.GetElementPrefix();
    }

    public string GetResponseContent() {
      string result = "";
      // Any style other than 0, 1 or 2 returns an empty string.
      switch (_MethodStyle) {
      case 0 /* SOAPMethodStyles.RPCEncoded */:
        // Style 0 returns the element text XML-escaped, so "a<b" comes out as "a&lt;b". Double
        // quotes are left as they are.
        result = EscapeXml(sender.GetElementText(), false);
        break;
      case 1 /* SOAPMethodStyles.RPCLiteral */:
        result = sender.GetElementText();
        break;
      case 2 /* SOAPMethodStyles.DocLiteral */:
        result = BuildResultXml();
        break;
      }
      return result;
    }

    public string BuildResultXml() {
      // Rebuilds the selected element from its name and text only, dropping its attributes. Name
      // "sum" with text "5" gives "<sum>5</sum>", and empty text gives "<sum/>".
      if (sender.GetElementText().Length > 0) {
        return 
          "<" 
          + sender.GetElementName()
          + ">"
          + sender.GetElementText()
          + "</"
          + sender.GetElementName()
          + ">";
      } else {
        return "<" + sender.GetElementName() + "/>";
      }
    }

    public string GetEnvelopeNamespace() {
      switch (GetSoapVersion()) {
      case 1:
        return "http://www.w3.org/2003/05/soap-envelope";
      default:
        return "http://schemas.xmlsoap.org/soap/envelope/";
      }
    }

    public string GetContentType() {
      // Version 1 carries the action inside the content type, which is why WriteSoapActionHeader
      // writes a SOAPAction header only for version 0.
      switch (GetSoapVersion()) {
      case 1:
        return "application/soap+xml; action=\"" + _MethodURI + "\";charset=UTF-8";
      default:
        return "text/xml;charset=UTF-8";
      }
    }

    public void RunOperation(int soapRPCMethod) {
      ExecuteOperation(soapRPCMethod);
    }

    /// <summary>
    /// Replaces &amp;, &lt; and &gt; always, and the double quote only when displayQuotes is true.
    /// Whitespace and every other character pass through unchanged.
    /// </summary>
    private static string EscapeXml(string s, bool displayQuotes) {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < s.Length; i++) {
        char c = s[i];
        switch (c) {
          case '&':
            sb.Append("&amp;");
            break;
          case '<':
            sb.Append("&lt;");
            break;
          case '>':
            sb.Append("&gt;");
            break;
          case '"':
            if (displayQuotes) {
              sb.Append("&quot;");
            } else {
              sb.Append(c);
            }
            break;
          case '\t':
          case '\n':
          case '\r':
          case ' ':
            sb.Append(c);
            break;
          default:
            sb.Append(c);
            break;
        }
      }
      return sb.ToString();
    }

    private void ExecuteOperation(int soapRPCMethod) {
      // Operation 0 skips the busy check and the finally block, so it can run while another
      // operation is in progress.
      if (soapRPCMethod == 0) {
        DoEvents();
        return;
      }
      // The busy check and the claim on _CurrentOperation happen under one lock, so two threads
      // cannot both start. The second caller gets error 168.
      lock(fc) {
        if(this._CurrentOperation != 0) {
          throw new EngineException(168, "Busy performing current operation.");
        }

      x();
      this._CurrentOperation = soapRPCMethod;
      }

      try {
        switch (soapRPCMethod) {
          case 1: /* RPC */
            // The envelope is built first, so the post data and content type are set before
            // DoRequest runs.
            BuildSoapEnvelope();
            try {
              DoRequest(2 /* SOAP Namespace */);
            } catch(EngineException e) {
              // On error 151 with an xml content type, the reply body is copied into the post data
              // and parsed so a server fault can be decoded. If that body holds a Fault,
              // ParseResponseParameters throws 173, and that exception replaces the original one.
              if (e.e() == 151 /* Input Data Error */) {
                if (GetResponseContentType().IndexOf("xml") >= 0) {
                  SetPostData(GetResponseBody());
                  ParseResponseParameters();
                }
              }
              throw e;
            }

            if (AutoReadResponse) {
              ParseResponseParameters();
            }
            break;
          case 2: /* Marshal */
            // The post data, sender and parameter list are all reset before DoRequest(4), so
            // nothing from an earlier exchange is carried into it.
            SetPostData(IEngineAccess.X);
            sender.Reset();
            SetParamCount(0);
            DoRequest(4 /* Marshal Namespace */);
            break;
          case 3: /* Send */
            BuildSoapEnvelope();
            break;
          case 4: /* Handle Response */
            try {
              DoRequest(2  /* SOAP Namespace */);
            } catch(EngineException e) {
              if (e.e() == 151 /* Input Data Error */) {
                if (GetResponseContentType().IndexOf("xml") >= 0) {
                  SetPostData(GetResponseBody());
                  ParseResponseParameters();
                }
              }
              throw e;
            }
            // After a successful receive the post data is emptied. A later ParseResponse then
            // reads the received body through GetResponseBodyText.
            SetPostData(IEngineAccess.X);
            break;
          case 5: /* SOAP Fault */
            ParseResponseParameters();
            break;
        }
      } catch (EngineException e) {
        // Any EngineException from the steps above leaves the post data reset.
        SetPostData(IEngineAccess.X);
        d(e);
      } finally {
        // _CurrentOperation returns to 0 under the same lock even when the operation failed, so a
        // failure does not leave the client busy.
        lock(fc) {
          this._CurrentOperation = 0;
          if(this.o != null) {
            if(this.o.e() == 201) {
              a(false, false);
            }
            this.A();
          }
        }
      }
    }

    protected internal override void WriteSoapActionHeader(StringBuilder aSB) {
      /* Set SOAPAction header if SOAP 1.1 is in use */
      if (GetSoapVersion() == 0 /* SOAPVersions.SOAP1_1 */) {
        aSB.Append("SOAPAction: " + _MethodURI + "\r\n");
      }
    }

    /// <summary>
    /// Returns the prefix of the first header binding whose URI equals the envelope namespace,
    /// ignoring case, which lets a caller choose the envelope prefix. Otherwise it returns
    /// SOAP-ENV.
    /// </summary>
    private string FindEnvelopePrefix() {
      string envelopeNamespace = GetEnvelopeNamespace();
      for (int i = 0; i < GetHeaders().Size(); i++) {
        NamespaceBinding ns = (NamespaceBinding) GetHeaders().ItemAt(i);
        if (BufferUtil.EqualsIgnoreCase(envelopeNamespace, ns.GetUri())) {
          return ns.GetPrefix();
        }
      }
      return "SOAP-ENV";
    }

    protected internal void BuildSoapEnvelope() {
      // Both method name and namespace are required. Errors 171 and 172 stop the build before
      // anything is written to the post data.
      if (_MethodName.Length == 0) {
        throw new EngineException(171 /* No Method Name */, "No method name. Please specify a valid MethodName.");
      }
      if (_MethodNamespace.Length == 0) {
        throw new EngineException(172 /* No Method Namespace URI */, "No method URI. Please specify a valid MethodURI.");
      }

      /* Set the HTTP content-type header */
      if (BufferUtil.IsNullOrEmpty(GetRequestContentType())) SetRequestContentType(GetContentType());

      string prefix = FindEnvelopePrefix();
      string eNamespace = GetEnvelopeNamespace();
      ByteBuffer sbSOAPPacket = new ByteBuffer();

      sbSOAPPacket.SetCharset("UTF-8");
      sbSOAPPacket.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      sbSOAPPacket.AppendText("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + eNamespace + "\"");
      // The encoding style attribute uses the envelope prefix, for example
      // SOAP-ENV:encodingStyle="..." with the default settings. It is left out when the URI is
      // empty.
      if ( !(_EncodingStyleNamespace.Length <= 0) ) {
        sbSOAPPacket.AppendText(" " + prefix + ":" + _EncodingStyleNamespacePrefix + "=\"" + _EncodingStyleNamespace + "\"");
      }

      for (int i = 0; i < sender.GetNamespaceCount(); i++) {
        NamespaceBinding ns = sender.GetNamespaceAt(i);
        // The envelope namespace is already declared on the Envelope, so a header binding for it
        // is skipped rather than declared twice.
        if (!ns.MatchesUri(eNamespace)) {
          sbSOAPPacket.AppendText(" xmlns:" + ns.GetPrefix() + "=\"" + ns.GetUri() + "\"");
        }
      }
      sbSOAPPacket.AppendText(">");

      if ( !(_SOAPHeader.Length <= 0) ) {
        sbSOAPPacket.AppendText("<" + prefix + ":Header>" + _SOAPHeader + "</" + prefix + ":Header>");
      }
      // The method element opens as prefix:Name, or as a bare Name when _MethodNamespacePrefix is
      // empty. With the default prefix and namespace urn:calc this gives <m:Add
      // xmlns:m="urn:calc">.
      sbSOAPPacket.AppendText("<" + prefix + ":Body><");
      if (_MethodNamespacePrefix.Length > 0) {
        sbSOAPPacket.AppendText(_MethodNamespacePrefix + ":");
      }
      sbSOAPPacket.AppendText(_MethodName);
      
      if ( !(_MethodNamespace.Length <= 0) ) {
        sbSOAPPacket.AppendText(" xmlns");
        if (_MethodNamespacePrefix.Length > 0) {
          sbSOAPPacket.AppendText(":" + _MethodNamespacePrefix);
        }
        sbSOAPPacket.AppendText("=\"" + _MethodNamespace + "\"");
      }

      if (!(_MethodAttributes == null) && _MethodAttributes.Length > 0) {
        // A separating space is added only when the attribute text does not already start with
        // one.
        if (!_MethodAttributes.StartsWith(" ")) {
          sbSOAPPacket.AppendText(" ");
        }
        sbSOAPPacket.AppendText(_MethodAttributes);
      }

      sbSOAPPacket.AppendText(">");
      for (int i = 0; i < _SOAPParams.Size(); i++) {
        SoapParameter parameter = (SoapParameter) _SOAPParams.GetItem(i);
        
        // Null slots are skipped entirely, and a null name becomes an empty tag name.
        if (parameter == null) {
          continue;
        }
      
        string name = parameter.GetName();
        if (name == null) {
          name = "";
        }
        
        string attrs = parameter.GetAttrs();
        if (attrs == null) {
          attrs = "";
        } else if(attrs.Length > 0) {
          if (_MethodStyle == 1 /* SOAPMethodStyles.RPCLiteral */) {
            attrs = EscapeXml(attrs, true);
          }
          // Non-empty attributes are separated from the tag name by one space.
          attrs = " " + attrs;
        }

        sbSOAPPacket.AppendText("<" + name + attrs + ">");
        int size = parameter.GetValueLength();
        // An empty value produces an empty element such as <x></x>.
        if (size == 0) {
          sbSOAPPacket.AppendText("");
        } else if (_MethodStyle == 0 /* SOAPMethodStyles.RPCEncoded */) {
          string str = parameter.GetValue();
          str = EscapeXml(str, false);
          sbSOAPPacket.AppendText(str);
        } else {
          // Raw bytes are copied in pieces of at most 65536, so a 150000-byte value goes as 65536,
          // 65536 and 18928 bytes. The pieces are appended in order, so a character split across a
          // boundary is whole again in the packet.
          int pos = 0, remaining = size;
          while (remaining > 0) {
            int fragment = remaining > 65536 ? 65536 : remaining;
            sbSOAPPacket.Append(parameter.GetValueChunk(pos, fragment));
            remaining -= fragment;
            pos += fragment;
          }
        }
        sbSOAPPacket.AppendText("</" + name + ">");
      }

      // The closing tag repeats the opening tag's prefix choice, so the method element stays
      // balanced.
      if (_MethodNamespacePrefix.Length > 0) {
        sbSOAPPacket.AppendText("</" + _MethodNamespacePrefix + ":");
      }
      else {
        sbSOAPPacket.AppendText("</");
      }

      sbSOAPPacket.AppendText(_MethodName + "></" + prefix + ":Body>");
      sbSOAPPacket.AppendText("</" + prefix + ":Envelope>");
      // The finished packet replaces the post data, which is what GetResponseString and the
      // RequestPacket option return.
      SetPostData(sbSOAPPacket.ToArray());
    }

    protected internal void StoreResponseBody() {
      sender.g(GetResponseBodyText(), false);
    }

    protected internal void ParseResponseParameters() {
		// The reply is loaded before anything else so a Fault is detected before the list is
		// touched. On a fault the list keeps its previous contents and the selection stays on the
		// Fault element.
		StoreResponseBody();
      if(sender.HasXPath("/Envelope/Body/Fault")) {
        sender.SetXPath("/Envelope/Body/Fault");
        throw new EngineException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
      }

      // The list is cleared and refilled from the first element inside Body. XPath positions start
      // at 1, so the loop runs from 1 to nodeCount inclusive.
      SetParamCount(0);
      sender.SetXPath("/Envelope/Body/[1]");
      int nodeCount = sender.b().Size();
      for (int i = 1; i <= nodeCount; i++) {
        sender.SetXPath("/Envelope/Body/[1]/[" + i + "]");
        StringBuilder attributeText = new StringBuilder();
      
        // Attributes are joined as name="value" pairs separated by single spaces, for example
        // a="1" b="2", with values copied as read.
        bool first = true;
        for (int j = 0; j < sender.D.Size(); j++) {
          NamedXmlAttribute ns = (NamedXmlAttribute) sender.D.GetItem(j);
          if (!first) attributeText.Append(' ');
          attributeText.Append(ns.GetName()).Append("=\"").Append(ns.GetValue()).Append("\"");
          first = false;
        }

        _SOAPParams.Add(new SoapParameter(sender.GetElementName(), sender.GetElementText(), attributeText.ToString()));
      }
    }

    /// <summary>
    /// Each fault getter moves sender's selection, so result getters called afterwards read the
    /// fault element.
    /// </summary>
    public string GetFaultCode() {
      string result = "";
      switch(GetSoapVersion()) {
        case 1:
          /* Faultcode is actually faultcode -> faultvalue */
          if(sender.HasXPath("/Envelope/Body/Fault/Code/Value")) {
            sender.SetXPath("/Envelope/Body/Fault/Code/Value");
            result = sender.GetElementText();
            if(sender.HasXPath("../Subcode/Value")) {
              sender.SetXPath("../Subcode/Value");
              result += " " + sender.GetElementText();
            }
          }
        break;
        default:
          if(sender.HasXPath("/Envelope/Body/Fault/faultcode")) {
            sender.SetXPath("/Envelope/Body/Fault/faultcode");
            result = sender.GetElementText();
          }
        break;
      }
      return result;
    }

    public string GetFaultString() {
      switch(GetSoapVersion()) {
        case 1:
          if(sender.HasXPath("/Envelope/Body/Fault/Reason/Text")) {
            sender.SetXPath("/Envelope/Body/Fault/Reason/Text");
            return sender.GetElementText();
          }
        break;
        default:
          if(sender.HasXPath("/Envelope/Body/Fault/faultstring")) {
            sender.SetXPath("/Envelope/Body/Fault/faultstring");
            return sender.GetElementText();
          }
        break;
      }
      return "";
    }

    /// <summary>
    /// Version 1 reads Role and the other versions read faultactor. A missing element gives an
    /// empty string rather than an exception.
    /// </summary>
    public string GetFaultActor() {
      switch(GetSoapVersion()) {
        case 1:
          if(sender.HasXPath("/Envelope/Body/Fault/Role")) {
            sender.SetXPath("/Envelope/Body/Fault/Role");
            return sender.GetElementText();
          }
        break;
        default:
          if(sender.HasXPath("/Envelope/Body/Fault/faultactor")) {
            sender.SetXPath("/Envelope/Body/Fault/faultactor");
            return sender.GetElementText();
          }
        break;
      }
      return "";
    }

    public override void OnConnected(int iConnectionId, string sDescription) {
      if (asyncobj != null) asyncobj.FireConnected(iConnectionId, sDescription);
    }

    public override void OnConnectionStatus(string sLocalHost, int iLocalPort, string sRemoteHost, string sRemoteHostIP) {
      // The remote IP address is not forwarded; the sink receives only the host names and the
      // local port.
      if (asyncobj != null) asyncobj.FireConnectionStatus(sLocalHost, iLocalPort, sRemoteHost);
    }

    
    public override void OnRedirect(string location, bool[] accept) {
      if (asyncobj != null) asyncobj.FireRedirect(location, accept);
    }

    public override void OnDisconnected(int iConnectionId, string sDescription) {
      // The base class handles the disconnect before the sink is told about it.
      base.OnDisconnected(iConnectionId, sDescription);
      if (asyncobj != null) {
        asyncobj.FireDisconnected(iConnectionId, sDescription);
      }
    }

    public override void OnStatus(string httpVersion, int statusCode, string description) {
      if (asyncobj != null) asyncobj.FireStatus(httpVersion, statusCode, description);
    }

    public override void OnHeader(string field, string value) {
      if (asyncobj != null) asyncobj.FireHeader(field, value);
    }

    public override void OnSetCookie(string cookie, string value, string name, string domain, string expires, bool secure) {
      if (asyncobj != null) asyncobj.FireSetCookie(cookie, value, name, domain, expires, secure);
    }

    public override void OnStartTransfer(int direction) {
      // Transfer start, progress and end are forwarded only for direction 1. Events for other
      // directions are dropped.
      if (direction == 1) {
        if(asyncobj != null) asyncobj.FireStartTransfer(direction);
      }
    }

    public override void OnTransfer(int direction, long progress, byte[] bytes) {
      if (direction == 1) {
        if(asyncobj != null) asyncobj.FireTransfer(direction, progress, je[direction].M(progress));
      }
    }

    public override void OnEndTransfer(int direction) {
      if (direction == 1) {
        if(asyncobj != null) asyncobj.FireEndTransfer(direction);
      }
    }

    public override void FireError(int errorCode, string description) {
      if (asyncobj != null) asyncobj.FireError(errorCode, description);
    }
  }

  /// <summary>
  /// Stores one parameter as a name, an attribute string and a value kept as UTF-8 bytes in _Data,
  /// so GetValueLength counts bytes rather than characters.
  /// </summary>
  internal sealed class SoapParameter : SettingsBase {
    
    private string _Name;
    private string _Attrs;

    // Constructors
    public SoapParameter() : this("", "", "") {}

    public SoapParameter(string aName, string aValue) : this(aName, aValue, "") {}

    /// <summary>
    /// Although it is declared after the constructors, this initializer runs before any constructor
    /// body, so _Data already exists when SetCharset is called.
    /// </summary>
    private ByteBuffer _Data = new ByteBuffer();

    public SoapParameter(string aName, string aValue, string aXmlAttributes) {
      _Name = aName;
      _Data.SetCharset( "UTF-8" );
      _Data.SetText( aValue );
      _Attrs = aXmlAttributes;
    }

    // Instance Methods
    public string GetName() {
      return _Name;
    }

    public string GetValue() {
      return _Data.GetText();
    }

    public byte[] GetValueChunk(int position, int size) {
      return _Data.GetRange( position, position + size );
    }

    public int GetValueLength() {
      return _Data.GetLength();
    }

    public string GetAttrs() {
      return _Attrs;
    }

    public void SetName(string aName) {
      _Name = aName;
    }

    public void SetValue(string aValue) {
      _Data.SetText( aValue );
    }

    public void SetAttrs(string aXmlAttributes) {
      _Attrs = aXmlAttributes;
    }

    public override object Clone() {
      // MemberwiseClone is shallow, so a clone shares the same _Data buffer object as the
      // original.
      return MemberwiseClone();
    }
  }

}
