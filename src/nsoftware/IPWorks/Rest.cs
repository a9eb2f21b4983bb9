/*
 * Defines the argument objects for the Rest events. Each class derives from EventArgs and exposes
 * its data as public read-only properties backed by internal fields, so only code in the same
 * assembly can fill them and handlers can only read them. RestEvalEntityEventArgs.Value and
 * RestRedirectEventArgs.Accept are the only properties with setters, which lets a handler hand a
 * result back through the same object. Every class also carries an internal Charset string that
 * handlers cannot see.
 */
using System;
using System.IO;
using System.ComponentModel;

using nsoftware.IPWorks;


namespace nsoftware.IPWorks {
  /// <summary>
  /// ErrorCode stays 0 and Description stays null until assembly code assigns the backing fields.
  /// </summary>
  public class RestErrorEventArgs : EventArgs {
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

  public class RestEvalEntityEventArgs : EventArgs {
    internal string Charset = null;

    public string Entity {
      get { return _Entity; }
    }
    internal string _Entity = null;

    /// <summary>
    /// Value is the one writable member here: a handler can assign it so that whoever raised the
    /// event can read the handler's answer from this object afterwards; if no handler assigns it,
    /// it remains null.
    /// </summary>
    public string Value {
      get { return _Value; }
      set { _Value = value; }
    }
    internal string _Value = null;

  }

  public class RestHeaderEventArgs : EventArgs {
    internal string Charset = null;

    public string Field {
      get { return _Field; }
    }
    internal string _Field = null;

    public string Value {
      get { return _Value; }
    }
    internal string _Value = null;

  }

  public class RestIgnorableWhitespaceEventArgs : EventArgs {
    internal string Charset = null;

    public string Text {
      get { return _Text; }
    }
    internal string _Text = null;

  }

  public class RestMetaEventArgs : EventArgs {
    internal string Charset = null;

    public string Text {
      get { return _Text; }
    }
    internal string _Text = null;

  }

  public class RestPIEventArgs : EventArgs {
    internal string Charset = null;

    public string Text {
      get { return _Text; }
    }
    internal string _Text = null;

  }

  public class RestRedirectEventArgs : EventArgs {
    internal string Charset = null;

    public string Location {
      get { return _Location; }
    }
    internal string _Location = null;

    /// <summary>
    /// Accept starts false, so a handler must set it to true to signal acceptance of Location;
    /// leaving it untouched keeps false.
    /// </summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    internal bool _Accept = false;

  }

  public class RestSetCookieEventArgs : EventArgs {
    internal string Charset = null;

    public string Name {
      get { return _Name; }
    }
    internal string _Name = null;

    public string Value {
      get { return _Value; }
    }
    internal string _Value = null;

    public string Expires {
      get { return _Expires; }
    }
    internal string _Expires = null;

    public string Domain {
      get { return _Domain; }
    }
    internal string _Domain = null;

    public string Path {
      get { return _Path; }
    }
    internal string _Path = null;

    /// <summary>
    /// Secure reads false unless the assembly sets _Secure, so a missing flag and an explicit false
    /// look the same to a handler.
    /// </summary>
    public bool Secure {
      get { return _Secure; }
    }
    internal bool _Secure = false;

  }

  public class RestSpecialSectionEventArgs : EventArgs {
    internal string Charset = null;

    public string SectionId {
      get { return _SectionId; }
    }
    internal string _SectionId = null;

    public string Text {
      get { return _Text; }
    }
    internal string _Text = null;

  }

  public class RestStartElementEventArgs : EventArgs {
    internal string Charset = null;

    public string Namespace {
      get { return _Namespace; }
    }
    internal string _Namespace = null;

    public string Element {
      get { return _Element; }
    }
    internal string _Element = null;

    public string QName {
      get { return _QName; }
    }
    internal string _QName = null;

    /// <summary>
    /// IsEmpty defaults to false when _IsEmpty is never set.
    /// </summary>
    public bool IsEmpty {
      get { return _IsEmpty; }
    }
    internal bool _IsEmpty = false;

  }

  public class RestStartPrefixMappingEventArgs : EventArgs {
    internal string Charset = null;

    public string Prefix {
      get { return _Prefix; }
    }
    internal string _Prefix = null;

    public string URI {
      get { return _URI; }
    }
    internal string _URI = null;

  }

  public class RestStatusEventArgs : EventArgs {
    internal string Charset = null;

    public string HTTPVersion {
      get { return _HTTPVersion; }
    }
    internal string _HTTPVersion = null;

    /// <summary>
    /// StatusCode reads 0 until assembly code assigns _StatusCode, and 0 is not a valid HTTP
    /// status, so a handler can tell the field was never filled.
    /// </summary>
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;

  }
}
