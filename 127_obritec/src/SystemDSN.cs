/*
 * Static helpers for ODBC configuration. Profile reads go straight to the HKLM registry keys,
 * while writes and config-mode calls go through ODBCCP32.DLL by P/Invoke. Nothing is cached, so
 * each call reaches the registry or the native library.
 */
namespace obritec {
    using System.Text;
    using WinRegistry = Microsoft.Win32.Registry;
    using RegistryKey = Microsoft.Win32.RegistryKey;
    using RegistryValueKind = Microsoft.Win32.RegistryValueKind;

    internal static class SystemDSN {
        public static readonly string DataSourcesSection = "ODBC Data Sources";
        public static readonly string OdbcIni = "ODBC.INI";
        public static readonly string DriversSection = "ODBC Drivers";
        public static readonly string OdbcInstIni = "ODBCINST.INI";
        /// <summary>
        /// Looks under SOFTWARE\ODBC\{section}\{name}, then under the Wow6432Node copy. A null key
        /// fills buffer with every value name, each followed by '\0', plus one final '\0';
        /// otherwise buffer gets the value, or defValue, or an empty string. The result is buffer's
        /// UTF-16 byte count, so "abc" gives 6, and 0 when neither key exists.
        /// </summary>
        public static int GetPrivateProfileString(
           string name,
            string key,
            string defValue,
            out string buffer,
            string section) {
            StringBuilder sb = new StringBuilder();
            RegistryKey mykey = null;
            buffer = null;
            try {
                mykey = WinRegistry.LocalMachine.OpenSubKey(
                    string.Format(@"SOFTWARE\ODBC\{0}\{1}", section, name));
                if (null == mykey)
                    mykey = WinRegistry.LocalMachine.OpenSubKey(
                        string.Format(@"SOFTWARE\Wow6432Node\ODBC\{0}\{1}", section, name));
                if (null != mykey) {
                    if (null == key) {
                        string[] valueNames = mykey.GetValueNames();
                        foreach (string vname in valueNames) {
                            sb.Append(vname).Append('\0');
                        }
                        sb.Append('\0');
                    } else {
                        object value = mykey.GetValue(key, defValue);
                        if (null != value) {
                            sb.Append(value.ToString());
                        }
                    }
                    mykey.Close();
                }
            } finally {
                if (null != mykey) {
                    mykey.Close();
                }
                // Runs in finally, so buffer is assigned even when opening the key throws, before
                // the exception propagates.
                buffer = sb.ToString();
            }
            return Encoding.Unicode.GetByteCount(buffer);
        }
        /// <summary>
        /// Each non-null argument is copied to unmanaged UTF-16 memory, and IntPtr.Zero stands for
        /// null. Every allocation is freed in finally, even if the native call throws.
        /// </summary>
        public static bool WritePrivateProfileString(
            string section,
            string key,
            string value,
            string file
            ) {
            System.IntPtr ptrSection = System.IntPtr.Zero;
            System.IntPtr ptrKey = System.IntPtr.Zero;
            System.IntPtr ptrValue = System.IntPtr.Zero;
            System.IntPtr ptrFile = System.IntPtr.Zero;
            try {
                if (section != null)
                    ptrSection = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(section);
                if (key != null)
                    ptrKey = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(key);
                if (value != null)
                    ptrValue = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(value);
                if (file != null)
                    ptrFile = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(file);
                return SQLWritePrivateProfileStringW(ptrSection, ptrKey, ptrValue, ptrFile);
            } finally {
                if (ptrSection != System.IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrSection);
                if (ptrKey != System.IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrKey);
                if (ptrValue != System.IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrValue);
                if (ptrFile != System.IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrFile);
            }
        }
        public static short GetConfigMode() {
            short buffer = -1;
            // Returns the mode the native call reports, or 1 when the call returns false.
            return SQLGetConfigMode(ref buffer) ? buffer : (short)1;
        }
        public static bool SetConfigMode(short buffer) {
            return SQLSetConfigMode(buffer);
        }

        /// <summary>
        /// The W entry point takes UTF-16 strings, which is what StringToHGlobalUni produces.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL")]
        private static extern bool SQLWritePrivateProfileStringW(
            System.IntPtr section,
            System.IntPtr key,
            System.IntPtr value,
            System.IntPtr file
            );
        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL")]
        private static extern bool SQLSetConfigMode(short configMode);
        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL")]
        private static extern bool SQLGetConfigMode(ref short pbuf);
    }
}
