/*
 * Maps the running OS platform to Windows, Unix or Mac, or an empty string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
  internal class PlatformInfo {
    #region Methods

    public static string GetPlatformName() {
      PlatformID plat = Environment.OSVersion.Platform;
      if (plat == PlatformID.Win32NT ||
        plat == PlatformID.Win32S ||
        plat == PlatformID.Win32Windows ||
        plat == PlatformID.WinCE) {
        return "Windows";
      }
      if (plat == PlatformID.Unix) {
        return "Unix";
      }
      if (plat == PlatformID.MacOSX) {
        return "Mac";
      }
      // Other PlatformID values, such as Xbox, fall through to the empty string.
      return "";
    }

    #endregion
  }
}
