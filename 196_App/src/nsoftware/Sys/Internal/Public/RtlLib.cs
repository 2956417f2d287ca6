/*
 * Static facade over RuntimeNativeMethods for last-error text, system time, time conversion and OS
 * version checks. Each member forwards its arguments and returns the result unchanged.
 */
using App.Networking;

namespace nsoftware.Sys.Internal.Public
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class RtlLib
    {

        public static string FormatLastError()
        {
            return RuntimeNativeMethods.FormatLastError();
        }

        public static int GetLastError()
        {
            return RuntimeNativeMethods.GetLastError();
        }

        public static bool GetSystemTime(ref SYSTEMTIME lpSystemTime)
        {
            return RuntimeNativeMethods.GetSystemTime(ref lpSystemTime);
        }

        /// <summary>
        /// Both structures are by ref: the converted value is written into lpFileTime, and the bool
        /// is the native call's result.
        /// </summary>
        public static bool SystemTimeToFileTime(ref SYSTEMTIME lpSystemTime, ref MYFILETIME lpFileTime)
        {
            return RuntimeNativeMethods.SystemTimeToFileTime(ref lpSystemTime, ref lpFileTime);
        }

        public static int GetWin32NTVersion()
        {
            return RuntimeNativeMethods.GetWin32NTVersion();
        }

        public static bool IsServerOS()
        {
            return RuntimeNativeMethods.IsServerOS();
        }

    }
}
