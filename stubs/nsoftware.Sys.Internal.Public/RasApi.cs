// Linux replacement for the Windows API layer nsoftware.Sys.Internal.Public (outside code): the
// rasapi32/rasdlg dial-up layer. RAS is Windows-only, so this is a plain stand-in: the phonebook
// is empty, there are no devices or connections, dialing and writing entries fail with a RAS
// error. It never touches the network.
using System;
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
    private const int ERROR_DEVICE_DOES_NOT_EXIST = 608;
    private const int ERROR_CANNOT_OPEN_PHONEBOOK = 621;
    private const int ERROR_CANNOT_FIND_PHONEBOOK_ENTRY = 623;

    /// <summary>No device can dial: fails at once, no handle and no callback.</summary>
    public static int RasDial(RASDIALEXTENSIONS extensions, string phonebook, RASDIALPARAMS dialParams, int notifierType, RasDialFunc notifier, ref IntPtr handle) {
      handle = IntPtr.Zero;
      return ERROR_DEVICE_DOES_NOT_EXIST;
    }

    /// <summary>Returns FALSE (0) with the error in dwError, as the dialog does when dialing fails.</summary>
    public static int RasDialDlg(string phonebook, string entryName, string phoneNumber, ref MY_RASDIALDLG info) {
      info.dwError = ERROR_DEVICE_DOES_NOT_EXIST;
      return 0;
    }

    /// <summary>No connection exists, so every handle is invalid.</summary>
    public static int RasHangUp(IntPtr handle) {
      return ERROR_INVALID_HANDLE;
    }

    public static int RasGetConnectStatus(IntPtr handle, RASCONNSTATUS status) {
      return ERROR_INVALID_HANDLE;
    }

    public static int RasGetEntryProperties(string phonebook, string entryName, RASENTRY entry, ref int size, int deviceInfo, int deviceInfoSize) {
      return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
    }

    public static int RasGetCredentials(string phonebook, string entryName, RASCREDENTIALS credentials) {
      return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
    }

    public static int RasGetEntryDialParams(string phonebook, RASDIALPARAMS dialParams, ref bool passwordSaved) {
      passwordSaved = false;
      return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
    }

    public static int RasGetAutodialAddress(string address, int reserved, RASAUTODIALENTRY entries, ref int size, out int count) {
      count = 0;
      return ERROR_FILE_NOT_FOUND;
    }

    /// <summary>The phonebook cannot be written.</summary>
    public static int RasSetEntryProperties(string phonebook, string entryName, RASENTRY entry, int entrySize, IntPtr deviceInfo, int deviceInfoSize) {
      return ERROR_CANNOT_OPEN_PHONEBOOK;
    }

    public static int RasSetEntryDialParams(string phonebook, RASDIALPARAMS dialParams, bool removePassword) {
      return ERROR_CANNOT_OPEN_PHONEBOOK;
    }

    public static int RasDeleteEntry(string phonebook, string entryName) {
      return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
    }

    /// <summary>The phonebook is empty.</summary>
    public static int RasEnumEntries(string reserved, string phonebook, IntPtr entries, ref int size, out int count) {
      size = 0;
      count = 0;
      return 0;
    }

    public static int RasEnumConnections(IntPtr connections, ref int size, out int count) {
      size = 0;
      count = 0;
      return 0;
    }

    public static int RasEnumDevices(IntPtr devices, ref int size, out int count) {
      size = 0;
      count = 0;
      return 0;
    }
  }
}
