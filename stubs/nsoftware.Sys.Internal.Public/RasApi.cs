// Linux replacement for the Windows API layer nsoftware.Sys.Internal.Public (outside code): the
// rasapi32/rasdlg dial-up layer. RAS is Windows-only, so this is a plain in-memory stand-in: a
// process-wide phonebook per phonebook path (null is the default one) holds entries and their dial
// parameters, two fixed devices are listed (a modem and a VPN port), a dial steps RasDialFunc
// through the connection states to Connected and keeps the connection until it is hung up. It
// touches no network and no system file.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>Dial progress callback: message number, connection state (or RAS error) and error code.</summary>
  public delegate void RasDialFunc(int message, int nMsg, int nError);

  public enum RASCONNSTATE {
    OpenPort = 0, PortOpened, ConnectDevice, DeviceConnected, AllDevicesConnected, Authenticate,
    AuthNotify, AuthRetry, AuthCallback, AuthChangePassword, AuthProject, AuthLinkSpeed, AuthAck,
    ReAuthenticate, Authenticated, PrepareForCallback, WaitForModemReset, WaitForModemCallback,
    Projected, StartAuthentication, CallbackComplete, LogonNetwork,
    InteractiveUi = 0x1000, RetryAuthentication, CallbackSetByCaller, PasswordExpired,
    Connected = 0x2000, Disconnected
  }

  /// <summary>
  /// A phonebook entry; IP addresses are 4 bytes packed into an int. No native record stands
  /// behind it, so dwSize is only handed back to this layer.
  /// </summary>
  public class RASENTRY {
    public int dwSize = 4;
    public int dwType, dwfOptions, dwCountryCode, dwVpnStrategy, dwfNetProtocols, dwFramingProtocol;
    public int ipaddr, ipaddrDns, ipaddrWins;
    public string dwAreaCode = "", szLocalPhoneNumber = "", szDeviceName = "", szDeviceType = "";
  }

  public class RASDIALEXTENSIONS {
    public int dwfOptions;
  }

  public class RASDIALPARAMS {
    public string szEntryName, szPhoneNumber, szCallbackNumber, szUserName, szPassword, szDomain;
  }

  public class RASCREDENTIALS {
    public int dwMask;
    public string szUserName, szPassword, szDomain;
  }

  public class RASCONNSTATUS {
    public RASCONNSTATE RasConnState;
    public int dwError;
    public string szDeviceName = "", szDeviceType = "";
  }

  public class RASAUTODIALENTRY {
    public int dwSize = 4;
    public string szEntry = "";
  }

  public struct MY_RASDIALDLG {
    public int dwSize, dwError;
  }

  /// <summary>
  /// Views one record of an enumeration buffer at ptr. Records are dwSize bytes and hold UTF-16
  /// strings at fixed offsets; the first int of each record is its size.
  /// </summary>
  public class RASENTRYNAME {
    public int dwSize = 520;
    public IntPtr ptr;
    public string szEntryName { get { return Marshal.PtrToStringUni(ptr + 4); } }
  }

  public class RASCONN {
    public int dwSize = 536;
    public IntPtr ptr;
    public IntPtr hrasConn { get { return Marshal.ReadIntPtr(ptr, 8); } }
    public string szEntryName { get { return Marshal.PtrToStringUni(ptr + 16); } }
    /// <summary>The record the view points at.</summary>
    public static implicit operator IntPtr(RASCONN c) { return c.ptr; }
  }

  public class RASDEVINFO {
    public int dwSize = 296;
    public IntPtr ptr;
    public string szDeviceType { get { return Marshal.PtrToStringUni(ptr + 4); } }
    public string szDeviceName { get { return Marshal.PtrToStringUni(ptr + 38); } }
  }

  public static class Ras {
    private const int ERROR_FILE_NOT_FOUND = 2;
    private const int ERROR_INVALID_HANDLE = 6;
    private const int ERROR_INVALID_NAME = 123;
    private const int ERROR_BUFFER_TOO_SMALL = 603;
    private const int ERROR_DEVICE_DOES_NOT_EXIST = 608;
    private const int ERROR_CANNOT_FIND_PHONEBOOK_ENTRY = 623;
    private const int ERROR_BAD_PHONE_NUMBER = 749;
    private const int WM_RASDIALEVENT = 52429;

    private class Entry { public RASENTRY props; public RASDIALPARAMS dial = new RASDIALPARAMS(); }
    private class Conn { public IntPtr h; public string entry, dev, type; public RASCONNSTATE state; }

    private static readonly Dictionary<string, Dictionary<string, Entry>> books = new Dictionary<string, Dictionary<string, Entry>>(StringComparer.OrdinalIgnoreCase);
    private static readonly List<Conn> conns = new List<Conn>();
    private static readonly string[][] devices = { new[] { "Standard Modem", "modem" }, new[] { "WAN Miniport (PPTP)", "vpn" } };
    private static readonly RASCONNSTATE[] steps = { RASCONNSTATE.OpenPort, RASCONNSTATE.PortOpened, RASCONNSTATE.ConnectDevice, RASCONNSTATE.DeviceConnected, RASCONNSTATE.AllDevicesConnected, RASCONNSTATE.Authenticate, RASCONNSTATE.Authenticated, RASCONNSTATE.Connected };
    private static int lastHandle = 0x100;

    /// <summary>The entry called name in phonebook pb, or null.</summary>
    private static Entry Find(string pb, string name) {
      Dictionary<string, Entry> book;
      Entry e = null;
      if (name != null && books.TryGetValue(pb ?? "", out book)) book.TryGetValue(name, out e);
      return e;
    }

    private static Conn FindConn(IntPtr h) { return conns.Find(c => c.h == h); }

    /// <summary>Copies every field of a RAS record onto another of its kind.</summary>
    private static T Copy<T>(T from, T to) {
      foreach (var f in typeof(T).GetFields()) f.SetValue(to, f.GetValue(from));
      return to;
    }

    /// <summary>Writes a NUL-ended UTF-16 string of at most max-1 characters at p+off.</summary>
    private static void Put(IntPtr p, int off, string s, int max) {
      char[] c = (s ?? "").ToCharArray(0, Math.Min((s ?? "").Length, max - 1));
      Marshal.Copy(c, 0, p + off, c.Length);
      Marshal.WriteInt16(p, off + 2 * c.Length, 0);
    }

    /// <summary>Fills buf with one record of rec bytes per item (first int the record size).</summary>
    private static int Enum<T>(IntPtr buf, ref int size, out int count, int rec, List<T> items, Action<IntPtr, T> write) {
      count = items.Count;
      if (count * rec > size) { size = count * rec; return ERROR_BUFFER_TOO_SMALL; }
      size = count * rec;
      for (int i = 0; i < count; i++) {
        IntPtr p = buf + i * rec;
        Marshal.WriteInt32(p, rec);
        write(p, items[i]);
      }
      return 0;
    }

    /// <summary>
    /// Dials an entry (or, with no entry name, the number in dialParams on the modem): the
    /// connection gets a handle at once, then each state is passed to notifier; with no number to
    /// dial, ConnectDevice comes with ERROR_BAD_PHONE_NUMBER. Stepping stops once the connection
    /// is hung up. Without a notifier an error is returned instead and the connection dropped.
    /// </summary>
    public static int RasDial(RASDIALEXTENSIONS extensions, string phonebook, RASDIALPARAMS dialParams, int notifierType, RasDialFunc notifier, ref IntPtr handle) {
      lock (conns) {
        string name = dialParams.szEntryName ?? "";
        Entry e = Find(phonebook, name);
        if (name.Length > 0 && e == null) return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
        string dev = e == null ? "" : e.props.szDeviceName ?? "";
        string[] d = dev.Length == 0 ? devices[0] : Array.Find(devices, x => x[0] == dev);
        if (d == null) return ERROR_DEVICE_DOES_NOT_EXIST;
        string number = string.IsNullOrEmpty(dialParams.szPhoneNumber) ? (e == null ? "" : e.props.szLocalPhoneNumber ?? "") : dialParams.szPhoneNumber;
        Conn c = new Conn { h = new IntPtr(++lastHandle), entry = name.Length > 0 ? name : "." + number, dev = d[0], type = d[1] };
        conns.Add(c);
        handle = c.h;
        foreach (RASCONNSTATE s in steps) {
          if (!conns.Contains(c)) break;
          c.state = s;
          int err = s == RASCONNSTATE.ConnectDevice && number.Length == 0 ? ERROR_BAD_PHONE_NUMBER : 0;
          if (notifier != null) notifier(WM_RASDIALEVENT, (int) s, err);
          else if (err != 0) { conns.Remove(c); return err; }
          if (err != 0) break;
        }
        return 0;
      }
    }

    /// <summary>
    /// No dialog can be shown: it answers as if the user pressed Dial. Returns TRUE (1) once
    /// connected, else FALSE (0) with the error in dwError.
    /// </summary>
    public static int RasDialDlg(string phonebook, string entryName, string phoneNumber, ref MY_RASDIALDLG info) {
      IntPtr h = IntPtr.Zero;
      info.dwError = RasDial(null, phonebook, new RASDIALPARAMS { szEntryName = entryName, szPhoneNumber = phoneNumber }, 0, null, ref h);
      return info.dwError == 0 ? 1 : 0;
    }

    public static int RasHangUp(IntPtr handle) {
      lock (conns) return conns.Remove(FindConn(handle)) ? 0 : ERROR_INVALID_HANDLE;
    }

    public static int RasGetConnectStatus(IntPtr handle, RASCONNSTATUS status) {
      lock (conns) {
        Conn c = FindConn(handle);
        if (c == null) return ERROR_INVALID_HANDLE;
        status.RasConnState = c.state;
        status.dwError = 0;
        status.szDeviceName = c.dev;
        status.szDeviceType = c.type;
        return 0;
      }
    }

    public static int RasGetEntryProperties(string phonebook, string entryName, RASENTRY entry, ref int size, int deviceInfo, int deviceInfoSize) {
      lock (conns) {
        Entry e = Find(phonebook, entryName);
        if (e == null) return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
        Copy(e.props, entry);
        return 0;
      }
    }

    /// <summary>Gives the user name, password and domain stored with the entry's dial parameters.</summary>
    public static int RasGetCredentials(string phonebook, string entryName, RASCREDENTIALS credentials) {
      lock (conns) {
        Entry e = Find(phonebook, entryName);
        if (e == null) return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
        credentials.szUserName = e.dial.szUserName;
        credentials.szPassword = e.dial.szPassword;
        credentials.szDomain = e.dial.szDomain;
        return 0;
      }
    }

    public static int RasGetEntryDialParams(string phonebook, RASDIALPARAMS dialParams, ref bool passwordSaved) {
      lock (conns) {
        Entry e = Find(phonebook, dialParams.szEntryName);
        if (e == null) return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
        Copy(e.dial, dialParams);
        passwordSaved = !string.IsNullOrEmpty(e.dial.szPassword);
        return 0;
      }
    }

    /// <summary>No autodial addresses are kept.</summary>
    public static int RasGetAutodialAddress(string address, int reserved, RASAUTODIALENTRY entries, ref int size, out int count) {
      count = 0;
      return ERROR_FILE_NOT_FOUND;
    }

    /// <summary>Writes (adds or replaces) the entry; the device configuration is not kept.</summary>
    public static int RasSetEntryProperties(string phonebook, string entryName, RASENTRY entry, int entrySize, IntPtr deviceInfo, int deviceInfoSize) {
      lock (conns) {
        if (string.IsNullOrEmpty(entryName)) return ERROR_INVALID_NAME;
        Dictionary<string, Entry> book;
        if (!books.TryGetValue(phonebook ?? "", out book)) books[phonebook ?? ""] = book = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
        Entry e = Find(phonebook, entryName) ?? (book[entryName] = new Entry());
        e.props = Copy(entry, new RASENTRY());
        return 0;
      }
    }

    public static int RasSetEntryDialParams(string phonebook, RASDIALPARAMS dialParams, bool removePassword) {
      lock (conns) {
        Entry e = Find(phonebook, dialParams.szEntryName);
        if (e == null) return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
        Copy(dialParams, e.dial);
        if (removePassword) e.dial.szPassword = "";
        return 0;
      }
    }

    public static int RasDeleteEntry(string phonebook, string entryName) {
      lock (conns) {
        if (string.IsNullOrEmpty(entryName)) return ERROR_INVALID_NAME;
        return Find(phonebook, entryName) != null && books[phonebook ?? ""].Remove(entryName) ? 0 : ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
      }
    }

    public static int RasEnumEntries(string reserved, string phonebook, IntPtr entries, ref int size, out int count) {
      lock (conns) {
        Dictionary<string, Entry> book;
        List<string> names = books.TryGetValue(phonebook ?? "", out book) ? new List<string>(book.Keys) : new List<string>();
        return Enum(entries, ref size, out count, 520, names, (p, n) => Put(p, 4, n, 257));
      }
    }

    public static int RasEnumConnections(IntPtr connections, ref int size, out int count) {
      lock (conns) return Enum(connections, ref size, out count, 536, conns, (p, c) => { Marshal.WriteIntPtr(p, 8, c.h); Put(p, 16, c.entry, 257); });
    }

    public static int RasEnumDevices(IntPtr devices, ref int size, out int count) {
      return Enum(devices, ref size, out count, 296, new List<string[]>(Ras.devices), (p, d) => { Put(p, 4, d[1], 17); Put(p, 38, d[0], 129); });
    }
  }
}
