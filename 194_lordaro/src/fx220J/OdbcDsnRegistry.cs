/*
 * Adds, removes and edits ODBC data source names directly in the registry, for user or machine
 * scope and for 32- or 64-bit views. The static methods take a combination of Asp flags. They
 * build one instance per selected flag, each bound to a single mode. Each instance method opens
 * its key through the Open*Key helpers. These pick HKCU or HKLM and, for 32-bit machine entries,
 * the Wow6432Node path when that node exists. A helper that cannot map its mode to a key throws
 * instead of returning null, so a combined mode such as User32 | User64 fails on an instance.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace fx220J
{
    internal class OdbcDsnRegistry
    {
        /// <summary>
        /// Paths are relative to HKCU or HKLM; the Wow6432Node variants are used only when
        /// HasWow6432Node reports that node under HKLM.
        /// </summary>
        private static readonly string OdbcIniPath = "SOFTWARE\\ODBC\\ODBC.INI";

        private static readonly string OdbcIniWowPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";

        private static readonly string OdbcInstIniPath = "SOFTWARE\\ODBC\\ODBCINST.INI";

        private static readonly string OdbcInstIniWowPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";

        /// <summary>
        /// IsValidDsnName checks names against this limit before anything is written.
        /// </summary>
        private static readonly int MaxDsnLength = 32;

        /// <summary>
        /// Filled lazily by HasWow6432Node; null means the registry has not been probed yet.
        /// </summary>
        private static bool? hasWow6432Node;

        /// <summary>
        /// Holds one mode per instance; the helpers map only single modes to keys and throw for
        /// User32 | User64 or any unmatched value.
        /// </summary>
        private readonly Asp dsnMode;

        private sealed class NativeMethods
        {
            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
            public static extern bool SQLGetConfigMode(ref short p0);
        }

        public OdbcDsnRegistry(Asp a)
        {
            this.dsnMode = a;
        }

        public static Asp GetConfigMode()
        {
            // SQLGetConfigMode reports 0 for both scopes, 1 for user only and 2 for system only;
            // num starts at 0, so if the call leaves it unset, the both-scopes branch is taken.
            short num = 0;
            OdbcDsnRegistry.NativeMethods.SQLGetConfigMode(ref num);
            Asp result = default(Asp);
            // An 8-byte pointer means a 64-bit process, which gets the 64 flags; a 32-bit process
            // gets the 32 flags. Codes outside 0 to 2 return default(Asp).
            if (IntPtr.Size == 8)
            {
                short num2 = num;
                if (num2 != 0)
                {
                    if (num2 == 1)
                    {
                        result = Asp.User64;
                    }
                    else
                    {
                        if (num2 == 2)
                        {
                            result = Asp.System64;
                        }
                    }
                }
                else
                {
                    result = Asp.User64 | Asp.System64;
                }
            }
            else
            {
                short num3 = num;
                if (num3 != 0)
                {
                    if (num3 == 1)
                    {
                        result = Asp.User32;
                    }
                    else
                    {
                        if (num3 == 2)
                        {
                            result = Asp.System32;
                        }
                    }
                }
                else
                {
                    result = Asp.User32 | Asp.System32;
                }
            }
            return result;
        }

        public static bool IsValidDsnName(string a)
        {
            // Null fails; a name of 32 characters passes and one of 33 fails.
            return a != null && a.Length <= OdbcDsnRegistry.MaxDsnLength;
        }

        public static void AddDataSource(Asp a, string b, string c)
        {
            // The check runs first, so an overlong name leaves the registry untouched.
            bool flag = !OdbcDsnRegistry.IsValidDsnName(b);
            if (flag)
            {
                string a2 = "Registry";
                string b2 = "The Data Source Name '{0}' is longer than {1} characters.";
                object[] c2 = new object[]
				{
					b,
					OdbcDsnRegistry.MaxDsnLength
				};
                throw pp.T(a2, b2, c2);
            }
            // Each set flag gets its own single-mode instance, user modes first. For example,
            // User32 | System64 writes under HKCU and then under HKLM's native path.
            flag = !((a & Asp.User32) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.User32).AddDataSource(b, c);
            }
            flag = !((a & Asp.User64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.User64).AddDataSource(b, c);
            }
            flag = !((a & Asp.System32) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System32).AddDataSource(b, c);
            }
            flag = !((a & Asp.System64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System64).AddDataSource(b, c);
            }
        }

        public static void RemoveDataSource(Asp a, string b)
        {
            // Both user flags map to one User32 instance. The helpers open the same HKCU keys for
            // User32 and User64, so one call covers both without removing twice.
            bool flag = !((a & Asp.User32) == 0 && (a & Asp.User64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.User32).RemoveDataSource(b);
            }
            flag = !((a & Asp.System32) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System32).RemoveDataSource(b);
            }
            flag = !((a & Asp.System64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System64).RemoveDataSource(b);
            }
        }

        public static void ClearValues(Asp a, string b)
        {
            bool flag = !((a & Asp.User32) == 0 && (a & Asp.User64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.User32).ClearValues(b);
            }
            flag = !((a & Asp.System32) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System32).ClearValues(b);
            }
            flag = !((a & Asp.System64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System64).ClearValues(b);
            }
        }

        public static void SetValue(Asp a, string b, string c, string d)
        {
            bool flag = !((a & Asp.User32) == 0 && (a & Asp.User64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.User32).SetValue(b, c, d);
            }
            flag = !((a & Asp.System32) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System32).SetValue(b, c, d);
            }
            flag = !((a & Asp.System64) == 0);
            if (flag)
            {
                new OdbcDsnRegistry(Asp.System64).SetValue(b, c, d);
            }
        }

        public void AddDataSource(string a, string b)
        {
            // The name is registered in the ODBC Data Sources list first, with the driver name as
            // its value, replacing any earlier entry.
            using (RegistryKey key = OdbcDsnRegistry.OpenDataSourcesKey(this.dsnMode, true))
            {
                key.SetValue(a, b);
            }
            using (RegistryKey key2 = OdbcDsnRegistry.OpenOdbcIniKey(this.dsnMode, true))
            {
                string[] subKeyNames = key2.GetSubKeyNames();
                // The per-DSN key is created only when absent, so an existing DSN keeps its
                // settings.
                bool flag = Array.IndexOf(subKeyNames, a) == -1;
                if (flag)
                {
                    // Reads the Driver value from the driver's ODBCINST.INI key. When that gives
                    // null, no DSN key is made and only the list entry remains.
                    string a2 = this.GetDriverValue(b, "Driver");
                    flag = (a2 != null);
                    if (flag)
                    {
                        // ReadWriteSubTree gives a writable handle, so the Driver value can be set
                        // on it.
                        using (RegistryKey registryKey = key2.CreateSubKey(a, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            registryKey.SetValue("Driver", a2);
                        }
                    }
                }
            }
        }

        public void RemoveDataSourceEntry(string a)
        {
            using (RegistryKey registryKey = OdbcDsnRegistry.OpenDataSourcesKey(this.dsnMode, true))
            {
                // Passing false makes a name that is not there be ignored instead of throwing.
                registryKey.DeleteValue(a, false);
            }
        }

        public void RemoveDataSource(string a)
        {
            // The list entry is removed before the DSN subkey. DeleteSubKey with false ignores a
            // missing key but throws if the key still has subkeys.
            this.RemoveDataSourceEntry(a);
            using (RegistryKey registryKey = OdbcDsnRegistry.OpenOdbcIniKey(this.dsnMode, true))
            {
                registryKey.DeleteSubKey(a, false);
            }
        }

        public string[] GetValueNames(string a)
        {
            string[] valueNames;
            // The key is opened read-only, but OpenDataSourceKey still creates a missing DSN key,
            // so an unknown name yields an empty array rather than an error.
            using (RegistryKey registryKey = OdbcDsnRegistry.OpenDataSourceKey(this.dsnMode, a, false))
            {
                valueNames = registryKey.GetValueNames();
            }
            return valueNames;
        }

        public string GetDriverValue(string a, string b)
        {
            string result;
            // A value that is not a string becomes null through the as cast. Any exception while
            // opening the driver key also becomes null, which AddDataSource treats as driver not
            // found.
            try
            {
                using (RegistryKey registryKey = OdbcDsnRegistry.OpenDriverKey(this.dsnMode, a, false))
                {
                    result = (registryKey.GetValue(b) as string);
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        public void ClearValues(string a)
        {
            // Names are read before the writable key is opened. Every value except DRIVER,
            // compared case-insensitively, is then deleted: with Driver, Server and Database
            // present, only Driver remains.
            string[] array = this.GetValueNames(a);
            using (RegistryKey registryKey = OdbcDsnRegistry.OpenDataSourceKey(this.dsnMode, a, true))
            {
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string text = array2[i];
                    bool flag = text.Equals("DRIVER", StringComparison.InvariantCultureIgnoreCase);
                    if (!flag)
                    {
                        registryKey.DeleteValue(text, false);
                    }
                }
            }
        }

        public void SetValue(string a, string b, string c)
        {
            using (RegistryKey registryKey = OdbcDsnRegistry.OpenDataSourceKey(this.dsnMode, a, true))
            {
                // A null value deletes the entry, ignoring a missing one; anything else is stored
                // as a REG_SZ string over the previous value.
                bool flag = c == null;
                if (flag)
                {
                    registryKey.DeleteValue(b, false);
                }
                else
                {
                    registryKey.SetValue(b, c, RegistryValueKind.String);
                }
            }
        }

        private static RegistryKey OpenOrCreateSubKey(RegistryKey a, string b, bool c, bool d)
        {
            // Tries a plain open first. When the key is absent and d is true, it creates the key
            // and reopens it, so the returned key has the writability c asks for. Every caller
            // here passes true for d.
            RegistryKey registryKey = a.OpenSubKey(b, c);
            bool flag = registryKey == null && d;
            if (flag)
            {
                a.CreateSubKey(b);
                registryKey = a.OpenSubKey(b, c);
            }
            return registryKey;
        }

        private static RegistryKey OpenDataSourcesKey(Asp a, bool b)
        {
            RegistryKey registryKey = null;
            Asp asp = a;
            // User modes share HKCU whatever their bitness. System32 uses the Wow6432Node path
            // when that node exists, and System64 the native path. User32 | User64 and unmatched
            // values leave null and reach the throw.
            switch (asp)
            {
                case Asp.User32:
                case Asp.User64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.CurrentUser, OdbcDsnRegistry.OdbcIniPath + "\\ODBC Data Sources", b, true);
                    break;
                case Asp.User32 | Asp.User64:
                    break;
                case Asp.System32:
                    {
                        bool flag = OdbcDsnRegistry.HasWow6432Node();
                        if (flag)
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniWowPath + "\\ODBC Data Sources", b, true);
                        }
                        else
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniPath + "\\ODBC Data Sources", b, true);
                        }
                        break;
                    }
                case Asp.System64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniPath + "\\ODBC Data Sources", b, true);
                    break;
            }
            bool flag2 = registryKey == null;
            if (flag2)
            {
                string a2 = "Registry";
                string b2 = "Error reading registry: {0}";
                object[] c = new object[]
				{
					"ODBC.INI\\ODBC Data Sources"
				};
                throw pp.T(a2, b2, c);
            }
            return registryKey;
        }

        private static RegistryKey OpenOdbcIniKey(Asp a, bool b)
        {
            RegistryKey registryKey = null;
            Asp asp = a;
            // Same mapping as OpenDataSourcesKey, but returns the ODBC.INI root that holds one
            // subkey per DSN; AddDataSource lists and creates those subkeys.
            switch (asp)
            {
                case Asp.User32:
                case Asp.User64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.CurrentUser, OdbcDsnRegistry.OdbcIniPath, b, true);
                    break;
                case Asp.User32 | Asp.User64:
                    break;
                case Asp.System32:
                    {
                        bool flag = OdbcDsnRegistry.HasWow6432Node();
                        if (flag)
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniWowPath, b, true);
                        }
                        else
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniPath, b, true);
                        }
                        break;
                    }
                case Asp.System64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniPath, b, true);
                    break;
            }
            bool flag2 = registryKey == null;
            if (flag2)
            {
                string a2 = "Registry";
                string b2 = "Error reading registry: {0}";
                object[] c = new object[]
				{
					"ODBC.INI"
				};
                throw pp.T(a2, b2, c);
            }
            return registryKey;
        }

        private static RegistryKey OpenDataSourceKey(Asp a, string b, bool c)
        {
            RegistryKey registryKey = null;
            Asp asp = a;
            // Same mapping again, opening ODBC.INI\b for DSN b. The error names both the DSN and
            // the mode, for example "Sales(System32)".
            switch (asp)
            {
                case Asp.User32:
                case Asp.User64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.CurrentUser, OdbcDsnRegistry.OdbcIniPath + "\\" + b, c, true);
                    break;
                case Asp.User32 | Asp.User64:
                    break;
                case Asp.System32:
                    {
                        bool flag = OdbcDsnRegistry.HasWow6432Node();
                        if (flag)
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniWowPath + "\\" + b, c, true);
                        }
                        else
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniPath + "\\" + b, c, true);
                        }
                        break;
                    }
                case Asp.System64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcIniPath + "\\" + b, c, true);
                    break;
            }
            bool flag2 = registryKey == null;
            if (flag2)
            {
                string a2 = "Registry";
                string b2 = "Error reading registry: {0}";
                object[] c2 = new object[]
				{
					b + "(" + a.ToString() + ")"
				};
                throw pp.T(a2, b2, c2);
            }
            return registryKey;
        }

        private static RegistryKey OpenDriverKey(Asp a, string b, bool c)
        {
            RegistryKey registryKey = null;
            Asp asp = a;
            // Driver keys are always read from HKLM. Both 32-bit modes use ODBCINST.INI under
            // Wow6432Node when it exists, and both 64-bit modes use the native path.
            switch (asp)
            {
                case Asp.User32:
                case Asp.System32:
                    {
                        bool flag = OdbcDsnRegistry.HasWow6432Node();
                        if (flag)
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcInstIniWowPath + "\\" + b, c, true);
                        }
                        else
                        {
                            registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcInstIniPath + "\\" + b, c, true);
                        }
                        break;
                    }
                case Asp.User64:
                case Asp.System64:
                    registryKey = OdbcDsnRegistry.OpenOrCreateSubKey(Registry.LocalMachine, OdbcDsnRegistry.OdbcInstIniPath + "\\" + b, c, true);
                    break;
                case Asp.User32 | Asp.User64:
                    break;
            }
            bool flag2 = registryKey == null;
            if (flag2)
            {
                string a2 = "Registry";
                string b2 = "Error reading registry: {0}";
                object[] c2 = new object[]
				{
					b + "(" + a.ToString() + ")"
				};
                throw pp.T(a2, b2, c2);
            }
            return registryKey;
        }

        public static bool HasWow6432Node()
        {
            // The probe runs only on the first call and its result is kept for the process
            // lifetime. The node counts as present when the Wow ODBCINST.INI key can be opened.
            bool value = OdbcDsnRegistry.hasWow6432Node.HasValue;
            if (!value)
            {
                OdbcDsnRegistry.hasWow6432Node = new bool?(Registry.LocalMachine.OpenSubKey(OdbcDsnRegistry.OdbcInstIniWowPath) != null);
            }
            return OdbcDsnRegistry.hasWow6432Node.Value;
        }
    }
}
