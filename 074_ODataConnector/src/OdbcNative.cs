/*
 * Reads ODBC configuration directly from the registry and writes it through the ODBC installer API
 * in ODBCCP32.DLL. ReadRegistryValues looks under HKLM SOFTWARE\ODBC and falls back to the
 * Wow6432Node view; it returns the text and its UTF-16 byte count. WritePrivateProfileString
 * copies its strings to unmanaged memory for SQLWritePrivateProfileStringW and frees them
 * afterwards. GetConfigMode and SetConfigMode pass straight to the matching installer calls, and
 * GetConfigMode has a fallback when the read fails.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Win32;

namespace ODataConnector {
    internal static class OdbcNative {
        /// <summary>
        /// When passed as fileName and section, these names form the registry path: OdbcIniFileName
        /// with DataSourcesKeyName opens SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources.
        /// </summary>
        public static readonly string DataSourcesKeyName = "ODBC Data Sources";

        public static readonly string OdbcIniFileName = "ODBC.INI";

        public static readonly string DriversKeyName = "ODBC Drivers";

        public static readonly string DriversIniFileName = "ODBCINST.INI";

        /// <summary>
        /// With a null entry the result lists every value name of the key, each followed by a NUL,
        /// with one more NUL at the end: names "A" and "BC" give "A\0BC\0\0". Otherwise the result
        /// is the value's text, or defaultValue if the value is absent. If neither key path exists,
        /// the result is empty and 0 is returned.
        /// </summary>
        public static int ReadRegistryValues(string section, string entry, string defaultValue, out string result, string fileName) {
            StringBuilder buffer = new StringBuilder();
            RegistryKey registryKey = null;

            try {
                registryKey = Registry.LocalMachine.OpenSubKey(
                    string.Format(@"SOFTWARE\ODBC\{0}\{1}", fileName, section)); // dsnKeyPath
                if (registryKey == null) {
                    // try WOW6432Node
                    registryKey = Registry.LocalMachine.OpenSubKey(
                        string.Format(@"SOFTWARE\Wow6432Node\ODBC\{0}\{1}", fileName, section)); // dsnKeyPath
                }
                if (registryKey != null) {
                    if (null == entry) {
                        string[] valueNames = registryKey.GetValueNames();
                        foreach (string valueName in valueNames) {
                            buffer.Append(valueName).Append('\0');
                        }
                        buffer.Append('\0');
                    } else {
                        object value = registryKey.GetValue(entry, defaultValue);
                        if (value != null) {
                            buffer.Append(value.ToString());
                        }
                    }
                    registryKey.Close();
                }
            } finally {
                if (registryKey != null) {
                    registryKey.Close();
                }

                result = buffer.ToString();
            }

            // Counts UTF-16 bytes, two per char, so the "A\0BC\0\0" list above gives 12.
            return Encoding.Unicode.GetByteCount(result);
        }

        public static bool WritePrivateProfileString(string section, string entry, string value, string fileName) {
            // A null argument becomes a null pointer. Every other string is copied to unmanaged
            // UTF-16 memory, which the finally block frees once the native call returns or throws.
            IntPtr sectionPtr = (section == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(section));
            IntPtr entryPtr = (entry == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(entry));
            IntPtr valuePtr = (value == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(value));
            IntPtr fileNamePtr = (fileName == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(fileName));

            try {
                return NativeMethods.SQLWritePrivateProfileStringW(sectionPtr, entryPtr, valuePtr, fileNamePtr);
            } finally {
                if (sectionPtr != IntPtr.Zero) {
                    Marshal.FreeHGlobal(sectionPtr);
                }

                if (entryPtr != IntPtr.Zero) {
                    Marshal.FreeHGlobal(entryPtr);
                }

                if (valuePtr != IntPtr.Zero) {
                    Marshal.FreeHGlobal(valuePtr);
                }

                if (fileNamePtr != IntPtr.Zero) {
                    Marshal.FreeHGlobal(fileNamePtr);
                }
            }
        }

        public static short GetConfigMode() {
            // If SQLGetConfigMode reports failure, the -1 start value is dropped and 1 is returned
            // instead.
            short configMode = -1;
            if (NativeMethods.SQLGetConfigMode(ref configMode)) {
                return configMode;
            } else {
                return 1; /*ODBC_USER_DSN*/
            }
        }

        public static bool SetConfigMode(short mode) {
            return NativeMethods.SQLSetConfigMode(mode);
        }
        /// <summary>
        /// These are P/Invoke declarations. A Boolean return marshals by default as the Win32
        /// 4-byte BOOL.
        /// </summary>
        private sealed class NativeMethods {
            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW")]
            public static extern Boolean SQLWritePrivateProfileStringW(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);

            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode")]
            public static extern Boolean SQLSetConfigMode(Int16 p0);

            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
            public static extern Boolean SQLGetConfigMode(ref Int16 p0);
        }
    }
}
