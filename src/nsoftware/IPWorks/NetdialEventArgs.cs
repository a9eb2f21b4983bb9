/*
 * Event argument types for Netdial's connection, device, error, phonebook and status events:
 * read-only public properties over internal fields, so only library code can fill them.
 */
using System;

namespace nsoftware.IPWorks {
  /// <summary>The Netdial connected entry event.</summary>
  public class NetdialConnectedEntryEventArgs : System.EventArgs {
    /// <summary>
    /// Internal and not exposed; none of these classes reads it.
    /// </summary>
    internal string Charset = null;
    public Object Handle {
      get { return _Handle; }
    }
    /// <summary>
    /// The int literal is boxed, so Handle is a boxed 0 rather than null until it is set.
    /// </summary>
    internal Object _Handle = 0;
    public string Entry {
      get { return _Entry; }
    }
    internal string _Entry = null;
    public string DeviceName {
      get { return _DeviceName; }
    }
    internal string _DeviceName = null;
    public string DeviceType {
      get { return _DeviceType; }
    }
    internal string _DeviceType = null;
    public string StatusDescription {
      get { return _StatusDescription; }
    }
    internal string _StatusDescription = null;
  }

  /// <summary>The Netdial device event.</summary>
  public class NetdialDeviceEventArgs : System.EventArgs {
    /// <summary>
    /// Internal and not exposed.
    /// </summary>
    internal string Charset = null;
    public string DeviceName {
      get { return _DeviceName; }
    }
    internal string _DeviceName = null;
    public string DeviceType {
      get { return _DeviceType; }
    }
    internal string _DeviceType = null;
  }

  /// <summary>The Netdial error event.</summary>
  public class NetdialErrorEventArgs : System.EventArgs {
    /// <summary>
    /// Internal and not exposed.
    /// </summary>
    internal string Charset = null;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode = 0;
    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;
  }

  /// <summary>The Netdial phonebook entry event.</summary>
  public class NetdialPhonebookEntryEventArgs : System.EventArgs {
    /// <summary>
    /// Internal and not exposed.
    /// </summary>
    internal string Charset = null;
    public string Entry {
      get { return _Entry; }
    }
    internal string _Entry = null;
  }

  /// <summary>The Netdial status event.</summary>
  public class NetdialStatusEventArgs : System.EventArgs {
    /// <summary>
    /// Internal and not exposed.
    /// </summary>
    internal string Charset = null;
    public int Operation {
      get { return _Operation; }
    }
    /// <summary>
    /// Each numeric code comes with a matching text description; both fields stay 0 or null until
    /// library code sets them.
    /// </summary>
    internal int _Operation = 0;
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode = 0;
    public string OperationDescription {
      get { return _OperationDescription; }
    }
    internal string _OperationDescription = null;
    public string StatusDescription {
      get { return _StatusDescription; }
    }
    internal string _StatusDescription = null;
  }
}
