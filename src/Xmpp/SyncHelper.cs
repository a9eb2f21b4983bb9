using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Xmpp {
  /// <summary>Small shared helpers: waking waiters, table access, array copy and local host names.</summary>
  internal static class SyncHelper {
    /// <summary>Wakes every thread waiting on the lock.</summary>
    public static void p(object syncRoot) {
      lock (syncRoot) Monitor.PulseAll(syncRoot);
    }

    public static object O(Hashtable table, object key) { return table[key]; }
    public static void Put(Hashtable table, object key, object value) { table[key] = value; }
    public static IEnumerator T(Hashtable table) { return table.Keys.GetEnumerator(); }

    public static void d(byte[] source, int sourceIndex, byte[] target, int targetIndex, int count) {
      Array.Copy(source, sourceIndex, target, targetIndex, count);
    }

    /// <summary>Name of this host.</summary>
    public static string S() { return Dns.GetHostName(); }

    /// <summary>First IPv4 address of this host.</summary>
    public static string k() {
      foreach (IPAddress a in Dns.GetHostAddresses(Dns.GetHostName()))
        if (a.AddressFamily == AddressFamily.InterNetwork) return a.ToString();
      return "";
    }
  }
}
