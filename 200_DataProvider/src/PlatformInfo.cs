/*
 * Reduces Environment.OSVersion.Platform to "Windows", "Unix" or "Mac", or to an empty string for
 * any other value.
 */
using System;

namespace DataProvider
{
    internal class PlatformInfo
    {
        public static string GetPlatformName()
        {
	        PlatformID platform = Environment.OSVersion.Platform;
      
            // All four Windows PlatformID values give the same name.
            if(platform == PlatformID.Win32NT || platform == PlatformID.Win32S || platform == PlatformID.Win32Windows || platform == PlatformID.WinCE) {
                return "Windows";
            } else if(platform == PlatformID.Unix) {
                return "Unix";
            } else if(platform == PlatformID.MacOSX) {
                return "Mac";
            } else {
                return "";
            }
        }
    }
}
