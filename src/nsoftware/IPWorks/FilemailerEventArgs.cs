/*
 * Argument types for Filemailer connection-status, transfer start, progress and end, error and
 * PITrail events; each keeps its data in internal fields, defaulted to zero or null, behind
 * read-only public properties.
 */
using System;

namespace nsoftware.IPWorks {
  public class FilemailerConnectionStatusEventArgs : EventArgs {
    public string ConnectionEvent {
      get {
        return _ConnectionEvent;
      }
    }
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    public string Description {
      get {
        return _Description;
      }
    }

    /// <summary>
    /// Charset has no public property on any of these classes, so only code in this assembly can
    /// read it.
    /// </summary>
    internal string Charset = null;
    internal string _ConnectionEvent = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

  }

  public class FilemailerEndTransferEventArgs : EventArgs {
    public int Direction {
      get {
        return _Direction;
      }
    }

    internal string Charset = null;
    /// <summary>
    /// Direction is a plain int here and in the other transfer and PITrail args; no values for it
    /// are defined in these classes.
    /// </summary>
    internal int _Direction = 0;

  }

  public class FilemailerErrorEventArgs : EventArgs {
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    public string Description {
      get {
        return _Description;
      }
    }

    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

  }

  public class FilemailerPITrailEventArgs : EventArgs {
    public int Direction {
      get {
        return _Direction;
      }
    }
    public string Message {
      get {
        return _Message;
      }
    }

    internal string Charset = null;
    internal int _Direction = 0;
    internal string _Message = null;

  }

  public class FilemailerStartTransferEventArgs : EventArgs {
    public int Direction {
      get {
        return _Direction;
      }
    }

    internal string Charset = null;
    internal int _Direction = 0;

  }

  public class FilemailerTransferEventArgs : EventArgs {
    public int Direction {
      get {
        return _Direction;
      }
    }
    /// <summary>
    /// BytesTransferred is a long, unlike the other numeric fields, so counts beyond the int range
    /// fit.
    /// </summary>
    public long BytesTransferred {
      get {
        return _BytesTransferred;
      }
    }
    public int PercentDone {
      get {
        return _PercentDone;
      }
    }

    internal string Charset = null;
    internal int _Direction = 0;
    internal long _BytesTransferred = 0;
    internal int _PercentDone = 0;

  }

}
