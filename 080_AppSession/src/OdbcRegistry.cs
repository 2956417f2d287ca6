/*
 * Reads and writes ODBC data source settings. Writes go through the ODBC installer API in
 * ODBCCP32.DLL. Reads go straight to HKEY_LOCAL_MACHINE under SOFTWARE\ODBC, falling back to the
 * Wow6432Node view. The config-mode pair wraps the installer's get and set calls, and the public
 * names below supply the section and file arguments.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;


namespace App.Session
{
    internal static class OdbcRegistry
    {
        /// <summary>
        /// Copies each non-null argument to unmanaged UTF-16 memory and passes null arguments as
        /// null pointers; the result is the native call's bool.
        /// </summary>
        public static bool WriteDsnEntry(String section, String entry, String value, String fileName)
        {
            IntPtr ptr = ((section == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(section));
            IntPtr ptr2 = ((entry == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(entry));
            IntPtr ptr3 = ((value == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(value));
            IntPtr ptr4 = ((fileName == null) ? IntPtr.Zero : Marshal.StringToHGlobalUni(fileName));
            try
            {
                return OdbcRegistry.NativeMethods.SQLWritePrivateProfileStringW(ptr, ptr2, ptr3, ptr4);
            }
            finally
            {
                // This runs even if the native call throws, so each allocated copy is freed once;
                // pointers left at zero for null arguments are skipped.
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }

                if (ptr2 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr2);
                }

                if (ptr3 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr3);
                }

                if (ptr4 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr4);
                }
            }
        }

        /// <summary>
        /// Starts at -1 and returns the native value only when the call succeeds; on failure it
        /// falls back to 1.
        /// </summary>
        public static Int16 GetConfigMode()
        {
            Int16 mode = -1;
            if (OdbcRegistry.NativeMethods.SQLGetConfigMode(ref mode))
            {
                return mode;
            }
            return 1;
        }

        public static bool SetConfigMode(Int16 mode)
        {
            return OdbcRegistry.NativeMethods.SQLSetConfigMode(mode);
        }

        /// <summary>
        /// Opens SOFTWARE\ODBC\{fileName}\{section} under HKLM, then the Wow6432Node path if the
        /// first is absent. With a null entry, text is every value name, each followed by a NUL,
        /// plus a closing NUL: names "A" and "B" give "A\0B\0\0". Otherwise text is the named value
        /// or defaultValue. If neither key opens, text is empty and the result is 0.
        /// </summary>
        public static Int32 ReadDsnEntries(String section, String entry, String defaultValue, out String text, String fileName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            RegistryKey registryKey = null;
            
            try
            {
                registryKey = (Registry.LocalMachine.OpenSubKey(String.Format("SOFTWARE\\ODBC\\{0}\\{1}", fileName, section)));
                if (registryKey == null)
                {
                    registryKey = Registry.LocalMachine.OpenSubKey(String.Format("SOFTWARE\\Wow6432Node\\ODBC\\{0}\\{1}", fileName, section));
                }
                if (registryKey != null)
                {
                    if (entry == null)
                    {
                        string[] valueNames = registryKey.GetValueNames();
                        foreach (string text2 in valueNames)
                        {
                            stringBuilder.Append(text2).Append('\0');
                        }

                        stringBuilder.Append('\0');
                    }
                    else
                    {
                        object value = registryKey.GetValue(entry, defaultValue);
                        if (value != null)
                        {
                            stringBuilder.Append(value.ToString());
                        }
                    }

                    registryKey.Close();
                }
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Close();
                }

                // Set here so text holds whatever was gathered, an empty string when no key
                // opened.
                text = stringBuilder.ToString();
            }

            // Returns the UTF-16 byte count, two per character, so "A\0B\0\0" (5 chars) gives 10.
            return Encoding.Unicode.GetByteCount(text);
        }

        public static readonly string DataSourcesSection = "ODBC Data Sources";
        public static readonly string OdbcIniFileName = "ODBC.INI";
        public static readonly string DriversSection = "ODBC Drivers";
        public static readonly string OdbcInstIniFileName = "ODBCINST.INI";
        /// <summary>
        /// ODBC Configuration Dll wrapper
        /// </summary>
        private sealed class NativeMethods
        {
            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW")]
            public static extern bool SQLWritePrivateProfileStringW(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);

            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode")]
            public static extern bool SQLSetConfigMode(short p0);

            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
            public static extern bool SQLGetConfigMode(ref short p0);
        }
    }
}
