using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>Socket and connection-table helpers of the TCP server.</summary>
  internal static class HostInfo {
    /// <summary>The remote address of a socket.</summary>
    public static string U(Socket s) { return ((IPEndPoint) s.RemoteEndPoint).Address.ToString(); }
    /// <summary>The remote port of a socket.</summary>
    public static int C(Socket s) { return ((IPEndPoint) s.RemoteEndPoint).Port; }
    public static void B(IDictionary table, object key, object value) { lock (table.SyncRoot) table[key] = value; }
    public static object O(IDictionary table, object key) { lock (table.SyncRoot) return table[key]; }
    public static int R(IDictionary table) { return table.Count; }
    public static IEnumerator T(IDictionary table) { return table.Keys.GetEnumerator(); }
    /// <summary>Wakes every thread waiting on the lock object.</summary>
    public static void p(object syncRoot) { lock (syncRoot) Monitor.PulseAll(syncRoot); }
  }
}
