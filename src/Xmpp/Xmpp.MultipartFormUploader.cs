/*
 * Uploads form fields and files as one HTTP multipart/form-data request. Fields and files are
 * added to two lists. Transmit then turns each into a part of a MimeBuilder, writes the body to a
 * temporary file, sends it, and deletes the file afterwards. A busy flag guarded by fc allows one
 * transfer at a time. Callbacks go to an IUploadEvents owner, with upload-direction transfers
 * reported as percentage progress.
 */
namespace Xmpp {
  using System;
  internal sealed class MultipartFormUploader : WebDavBase {

    protected internal MimeBuilder bodyBuilder;

    private IUploadEvents events;
    /// <summary>
    /// Non-zero while a transfer runs; checked and set under the fc lock.
    /// </summary>
    private int busyAction = 0;
    private ObjectList files = new ObjectList();
    private ObjectList formVars = new ObjectList();

    public MultipartFormUploader(object owner, object syncRoot) : base (owner, syncRoot) {
      if (owner is IUploadEvents) {
        events = (IUploadEvents)owner;
      }
      bodyBuilder = new MimeBuilder(null, syncRoot);
      bodyBuilder.SetWriteEncoding(false);
      bodyBuilder.SetLineLength(-1);
    }

    public override void Dispose(bool disposing) {
      if (bodyBuilder != null) bodyBuilder.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// DontFoldHeaders is answered by the body builder. FormVarContentType and
    /// FileVarContentTransferEncoding read or set a value on the entry at the option's index and
    /// return an empty string after a set; a bad index throws from EnsureFormVar or EnsureFile.
    /// Anything else goes to the base class.
    /// </summary>
    protected internal override string GetConfigValue(ClientOptions option) {
      int index;
      if (option.Is("DontFoldHeaders")) {
        return bodyBuilder.c(option);
      }
      if (option.Is("FormVarContentType")) {
        index = option.GetIndex();
        if (option.IsQuery()) {
          return GetFormVar(index).GetFormVarContentType();
        }
        GetFormVar(index).SetFormVarContentType(option.GetValue());
      }
      else if (option.Is("FileVarContentTransferEncoding")) {
        index = option.GetIndex();
        if (option.IsQuery()) {
          return GetFile(index).GetContentId();
        }
        GetFile(index).SetContentId(option.GetValue());
      }
      else {
        return base.GetConfigValue(option);
      }
      return "";
    }

    /// <summary>
    /// Only the field and file names are given; Transmit fills in a default content type if none is
    /// set later.
    /// </summary>
    public void AddFile(string name, string fileName)
    {
      files.Add(new FormDataPart(name, fileName, null, null));
    }

    public void AddFormVar(string name, string value)
    {
      formVars.Add(new NamedFormField(name, value));
    }

    public void SendUrlEncoded()
    {
      Transmit(0);
    }

    public void SendRaw()
    {
      Transmit(2);
    }

    public void SendMultipart()
    {
      Transmit(1);
    }

    public void SendMultipartTo(string url)
    {
      SetUrl(url);
      Transmit(1);
    }

    public NamedFormField GetFormVar(int index)
    {
      EnsureFormVar(index);
      return (NamedFormField)formVars.GetItem(index);
    }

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

    /// <summary>
    /// Negative counts throw; raw sends use 0 to drop every field.
    /// </summary>
    private void SetFormVarCount(int count)
    {
      if (count < 0) {
        throw new EngineException(202, "Invalid FormVarCount.");
      }
      formVars.SetLength(count);
    }

    public FormDataPart GetFile(int index)
    {
      EnsureFile(index);
      return (FormDataPart)files.GetItem(index);
    }

    internal void EnsureFile(int index)
    {
      if (index < 0 || index >= files.Size()) {
        throw new EngineException(202, "Invalid FileVarIndex.");
      }
      if (files.GetItem(index) == null) {
        files.SetItem(new FormDataPart(), index);
      }
    }

    public ObjectList GetFiles()
    {
      return files;
    }

    public int GetFileCount()
    {
      return files.Size();
    }

    /// <summary>
    /// Trims from the end or pads with empty parts until the list has exactly count entries, e.g. 3
    /// files and count 1 removes the last two.
    /// </summary>
    private void SetFileCount(int count)
    {
      if (count < 0) {
        throw new EngineException(202, "Invalid FileVarCount.");
      }
      while (files.Size() > count) {
        files.RemoveAtIndex(files.Size() - 1);
      }
      for (int i = files.Size(); i < count; i++) {
        files.Add(new FormDataPart());
      }
    }

    public void Transmit(int action)
    {
      DoTransmit(action);
    }

    private void DoTransmit(int action)
    {
      // Action 0 only runs DoEvents and returns, before the busy check.
      if (action == 0) {
        DoEvents();
        return;
      }
      // The check and the marking share one lock, so two callers cannot both start.
      lock (fc) {
        if (busyAction != 0) throw new EngineException(532, "Busy performing current action.");
        x();
        busyAction = action;
      }
      FileHandle tempFile = null;
      try {
        switch (action) {
          case 2:
            // Action 2 empties both lists before sending request 4.
            SetFormVarCount(0);
            SetFileCount(0);
            DoRequest(4);
            break;
          case 1:
            bodyBuilder.RunAction(5);
            int formVarCount = GetFormVarCount();
            int fileCount = GetFileCount();
            ObjectList parts = bodyBuilder.GetParts();
            for (int i = 0; i < formVarCount; i++) {
              NamedFormField field = GetFormVar(i);
              // Each field's value becomes its part body with encoding 0; a field for which
              // IsQuoted is true gets an empty content type.
              field.SetContentBytes(BufferUtil.ToBytes(field.GetFieldValue()));
              if (field.IsQuoted()) {
                field.SetContentType("");
              }
              field.SetEncoding(0);
              field.C("");
              parts.Add(field);
            }
            for (int i = 0; i < fileCount; i++) {
              FormDataPart file = GetFile(i);
              // Files with no content type default to application/octet-stream, and those with no
              // content id are switched to encoding 4.
              if (file.GetContentType().Length == 0) {
                file.SetContentType("application/octet-stream");
              }
              if (file.GetContentId().Length == 0) {
                file.SetEncoding(4);
                file.C("");
              }
              else {
                file.C(file.GetContentId());
              }
              parts.Add(file);
            }
            // Only when at least one part exists is the body written to a temporary file and its
            // boundary put into the content type. With no fields and no files the request goes out
            // without that setup.
            if (formVarCount + fileCount > 0) {
              tempFile = FileHandle.CreateTemp("ipw", "tmp");
              bodyBuilder.SetOutputFile(BufferUtil.ToBytes(tempFile.GetFullName()));
              bodyBuilder.RunAction(3);
              SetRequestContentType("multipart/form-data; boundary=\"" + bodyBuilder.GetBoundary() + "\"");
              base.T(tempFile.GetFullName());
            }
            DoRequest(2);
            break;
        }
      }
      finally {
        // The temporary file is removed whether or not the send succeeded. A delete failure is
        // passed to J rather than thrown, so it does not replace the send's own exception.
        if (tempFile != null) {
          try {
            tempFile.Delete();
          }
          catch (Exception) {
            J(new EngineException(304, "Could not delete temporary file \"" + tempFile.GetName() + "\"."));
          }
        }
        // The busy flag is cleared in an inner finally, so a failure in the cleanup above still
        // leaves the uploader ready for the next transfer.
        lock (fc) {
          try {
            if (this.o != null) {
              if (this.o.e() == 201) {
                try {
                  a(false, false);
                }
                catch (EngineException) {
                }
              }
              this.A();
            }
          }
          finally {
            busyAction = 0;
            this.Q();
          }
        }
      }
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

    public override void FireError(int errorCode, string description) {
      if (events != null) events.FireError(errorCode, description);
    }

    public override void OnStatus(string httpVersion, int statusCode, string description) {
      if (events != null) events.FireStatus(httpVersion, statusCode, description);
    }

    public override void OnHeader(string field, string value) {
      if (events != null && this.o == null) events.FireHeader(field, value);
    }

    public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (events != null && this.o == null) events.FireSetCookie(name, value, expires, domain, path, secure);
    }

    /// <summary>
    /// Direction 0 is reported as upload progress: 0 at the start, the computed percent during
    /// transfer and 100 at the end. Other directions use the plain transfer events.
    /// </summary>
    public override void OnStartTransfer(int direction) {
      if (events != null) {
        if (direction == 0) events.FireUploadProgress(0);
        else events.FireStartTransfer(direction);
      }
    }

    public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
      if (events != null) {
        int percent = je[direction].M(bytesTransferred);
        if (direction == 0) events.FireUploadProgress(percent);
        else events.FireTransfer(direction, bytesTransferred, percent, text);
      }
    }

    public override void OnEndTransfer(int direction) {
      if (events != null) {
        if (direction == 0) events.FireUploadProgress(100);
        else events.FireEndTransfer(direction);
      }
    }
  }
}
