using System;

namespace Xmpp {
  /// <summary>
  /// Runtime licence checks. This build holds no licence: every key is refused and no key is
  /// ever found.
  /// </summary>
  internal static class LicenseHelper {
    internal const int LicenseError = 1;

    /// <summary>Checks runtime key <paramref name="rtk"/> for product <paramref name="id"/>; always refuses.</summary>
    public static void L(int id, Type t, string rtk) {
      throw new System.ComponentModel.LicenseException(t, null, "No valid license for " + (t == null ? "product " + id : t.Name) + ".");
    }

    /// <summary>Finds the licence key for product <paramref name="id"/>; there is none, so it returns null.</summary>
    public static string b(int id, Type t, ref int err) {
      err = LicenseError;
      return null;
    }
  }
}
