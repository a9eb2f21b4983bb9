/*
 * Sends a list of name/value form fields over HTTP in one of three ways chosen by SetEncoding:
 * URL-encoded in the body, as multipart/form-data assembled by a MimeBuilder, or as a query string
 * added to the URL. Each send goes through StartPost and DoPost. Actions other than 0 refuse to
 * start while another is busy and clear the busy flag when done. Base-class connection and
 * transfer callbacks go to the owner when it implements IHttpEvents.
 */
using System.Text;
namespace Xmpp {
  internal sealed class HttpFormPoster : WebDavBase {
    /// <summary>
    /// Non-zero while a post runs; read and written under the fc lock.
    /// </summary>
    private int busyAction = 0;
    /// <summary>
    /// Body format used by DoPost: 0 URL-encoded, 1 multipart, 2 query string.
    /// </summary>
    private int encoding = 0;
    private ObjectList formVars = new ObjectList();
    private MimeBuilder mimeBuilder = null;
    /// <summary>
    /// Null when the owner does not implement IHttpEvents; then every event below is dropped.
    /// </summary>
    private IHttpEvents events = null;

    public HttpFormPoster(object owner, object syncRoot) : base (owner, syncRoot) {
      if (owner is IHttpEvents) {
        events = (IHttpEvents)owner;
      }
      mimeBuilder = new MimeBuilder(null, syncRoot);
      mimeBuilder.SetLineLength(-1);
    }

    public override void Dispose(bool disposing) {
      if (mimeBuilder != null) mimeBuilder.Dispose();
      base.Dispose(disposing);
    }

    public void AddVariable(string name, string value)
    {
      formVars.Add(new NamedFormField(name, value));
    }

    public void SendUrlEncoded()
    {
      StartPost(0);
    }

    public void SendRaw()
    {
      StartPost(2);
    }

    public void SendMultipart()
    {
      StartPost(1);
    }

    public void SendMultipartTo(string url)
    {
      SetUrl(url);
      StartPost(1);
    }

    /// <summary>
    /// Joins the fields as name=value pairs separated by "&amp;", each side passed through
    /// BufferUtil.EncodeText mode 3. No fields give an empty string, and the last pair gets no
    /// trailing "&amp;".
    /// </summary>
    private string BuildQuery()
    {
      StringBuilder query = new StringBuilder();
      for (int i = 0; i < GetFormVarCount(); i++) {
        NamedFormField field = GetFormVar(i);
        query.Append(BufferUtil.EncodeText(3, field.GetName()));
        query.Append('=');
        query.Append(BufferUtil.EncodeText(3, field.GetFieldValue()));
        if (i < GetFormVarCount() - 1) {
          query.Append('&');
        }
      }
      return query.ToString();
    }

    public void StartPost(int action)
    {
      DoPost(action);
    }

    /// <summary>
    /// The usePlatformURLEncoder option is handled here: a query reports "false", and a setting is
    /// accepted but has no effect. Every other option goes to the base class.
    /// </summary>
    protected internal override string GetConfigValue(ClientOptions option) {
      if (!option.Is("usePlatformURLEncoder")) {
        return base.GetConfigValue(option);
      }
      if (option.IsQuery()) {
        return "false";
      }
      return "";
    }

    private void DoPost(int action)
    {
      // Action 0 only runs DoEvents and returns, before the busy check.
      if (action == 0) {
        DoEvents();
        return;
      }
      // The check and the marking share one lock, so two callers cannot both start a post.
      lock (fc) {
        if (busyAction != 0) {
          throw new EngineException(143, "Busy performing other action.");
        }
        x();
        busyAction = action;
      }
      try {
        // Action 2 clears the fields, runs builder action 5, sends request 4 and then puts the
        // poster back in URL-encoded mode with its content type.
        if (action == 2) {
          formVars.Clear();
          mimeBuilder.RunAction(5);
          DoRequest(4);
          SetEncoding(0);
          return;
        }
        switch (encoding) {
          case 0:
            SetPostData(BufferUtil.ToBytes(BuildQuery()));
            DoRequest(2);
            break;
          case 1:
            // Each field becomes a MIME part whose body is its value's bytes under a form-data
            // Content-Disposition header. The builder's boundary goes into the content type so the
            // receiver can split the parts.
            mimeBuilder.RunAction(5);
            ObjectList parts = mimeBuilder.GetParts();
            for (int i = 0; i < GetFormVarCount(); i++) {
              NamedFormField field = GetFormVar(i);
              field.SetContentBytes(BufferUtil.ToBytes(field.GetFieldValue()));
              field.SetEncoding(0);
              field.SetPartHeaders("Content-Disposition: form-data; name=\"" + field.GetName() + "\"\r\n");
              parts.Add(field);
            }
            mimeBuilder.RunAction(4);
            SetRequestContentType("multipart/form-data; boundary=\"" + mimeBuilder.GetBoundary() + "\"");
            SetPostData(mimeBuilder.GetResult());
            DoRequest(2);
            break;
          case 2:
            // Query mode adds "?" and the encoded fields to the current URL value before sending
            // request 1.
            SetUrl(base.S() + "?" + BuildQuery());
            DoRequest(1);
            break;
        }
      }
      finally {
        // Cleared in finally, so a failed request does not leave the poster busy.
        lock (fc) {
          busyAction = 0;
        }
      }
    }

    /// <summary>
    /// Also sets the matching request content type; query mode clears it. Values outside 0 to 2
    /// change only the stored mode.
    /// </summary>
    public void SetEncoding(int value)
    {
      encoding = value;
      switch (encoding) {
        case 0:
          SetRequestContentType("application/x-www-form-urlencoded");
          break;
        case 1:
          SetRequestContentType("multipart/form-data");
          break;
        case 2:
          SetRequestContentType("");
          break;
      }
    }

    public int GetEncoding()
    {
      return encoding;
    }

    public NamedFormField GetFormVar(int index)
    {
      EnsureFormVar(index);
      return (NamedFormField)formVars.GetItem(index);
    }

    /// <summary>
    /// Throws for an index outside the list and fills a null slot with an empty field, so
    /// GetFormVar never returns null for a valid index.
    /// </summary>
    internal void EnsureFormVar(int index)
    {
      if (index < 0 || index >= formVars.Size()) {
        throw new EngineException(202, "Invalid FormVarIndex.");
      }
      if (formVars.GetItem(index) == null) {
        formVars.SetItem(new NamedFormField(), index);
      }
    }

    public ObjectList GetFormVars()
    {
      return formVars;
    }

    public int GetFormVarCount()
    {
      return formVars.Size();
    }

    public override void OnConnected(int statusCode, string description) {
      if (events != null) {
        events.FireConnected(statusCode, description);
      }
    }

    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) {
        events.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void OnRedirect(string location, bool[] accept) {
      if (events != null) events.FireRedirect(location, accept);
    }

    public override void OnDisconnected(int statusCode, string description)
    {
      base.OnDisconnected(statusCode, description);
      if (events != null) {
        events.FireDisconnected(statusCode, description);
      }
    }

    public override void OnStatus(string httpVersion, int statusCode, string description) {
      if (events != null) events.FireStatus(httpVersion, statusCode, description);
    }

    public override void OnHeader(string field, string value) {
      // Header and cookie events are forwarded only while o is null.
      if (events != null && this.o == null) events.FireHeader(field, value);
    }

    public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (events != null && this.o == null) events.FireSetCookie(name, value, expires, domain, path, secure);
    }

    public override void OnStartTransfer(int direction) {
      if (events != null) events.FireStartTransfer(direction);
    }

    public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      if (events != null) events.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred), text);
    }

    public override void OnEndTransfer(int direction) {
      if (events != null) events.FireEndTransfer(direction);
    }

    public override void FireError(int errorCode, string description) {
      if (events != null) events.FireError(errorCode, description);
    }
  }
}
