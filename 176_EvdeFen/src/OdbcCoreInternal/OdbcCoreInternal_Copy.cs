/*
 * Reads and edits ODBC data source and driver registrations stored in the Windows registry. Each
 * ODBCRegistry instance is bound to one single-bit ODBCDSNTypes scope, which it maps to a key.
 * Both user scopes share HKEY_CURRENT_USER\SOFTWARE\ODBC\ODBC.INI; LocalMachine32 uses the
 * Wow6432Node path and LocalMachine64 the plain path; driver lookups always go to the matching
 * ODBCINST.INI under HKEY_LOCAL_MACHINE. The static methods take a combined flag value and fan out
 * to one instance per distinct key. A DSN lives in two places, a name-to-driver value under ODBC
 * Data Sources and a settings subkey named after the DSN, and the create, upgrade and delete
 * operations write to both.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MelmeTro.core;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.Permissions;

namespace OdbcCoreInternal
{
    /// <summary>
    /// These are bit flags, so User is 3, LocalMachine is 12 and All is 15. ODBCRegistry instances
    /// work only with the four single-bit values, while the static helpers accept any combination.
    /// </summary>
    public enum ODBCDSNTypes
    {
        None = 0x00,
        User32 = 0x01,
        User64 = 0x02,
        LocalMachine32 = 0x04,
        LocalMachine64 = 0x08,
        User = User32 | User64,
        LocalMachine = LocalMachine32 | LocalMachine64,
        All = User | LocalMachine
    }

    public class ODBCRegistry
    {
        static readonly string KEY_ODBC_INI = "SOFTWARE\\ODBC\\ODBC.INI";
        static readonly string KEY_ODBC_INI_WOW6432 = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";
        static readonly string KEY_ODBCINST_INI = "SOFTWARE\\ODBC\\ODBCINST.INI";
        static readonly string KEY_ODBCINST_INI_WOW6432 = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";

        /// <summary>
        /// This is the longest name IsValidDSNLength accepts: a 32-character name passes and a
        /// 33-character one fails.
        /// </summary>
        static readonly int DSN_MAX_LEN = 32;

        /// <summary>
        /// This should hold one scope only. A combined value such as User (3) matches no case in
        /// the key-opening helpers, so most calls on that instance throw; ListDSNs and
        /// GetDriverSetting instead return an empty array or null.
        /// </summary>
        private ODBCDSNTypes _registryType;

        public ODBCRegistry(ODBCDSNTypes registryType)
        {
            _registryType = registryType;
        }

        /// <summary>
        /// The constants follow the configuration modes the ODBC installer API reports through
        /// SQLGetConfigMode.
        /// </summary>
        private class NativeMethods
        {
            public const short ODBC_BOTH_DSN = 0;
            public const short ODBC_USER_DSN = 1;
            public const short ODBC_SYSTEM_DSN = 2;

            /// Return Type: BOOL->int
            ///pwConfigMode: WORD*
            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
            public static extern bool SQLGetConfigMode(ref short pwConfigMode);
        }

        /// <summary>
        /// Maps the ODBC installer's current configuration mode to scopes of the running process's
        /// bitness, which is judged by IntPtr.Size. The call's result is not checked, so mode keeps
        /// its starting 0 (both) if nothing is written. For example, in a 64-bit process mode 2
        /// gives LocalMachine64 (8), mode 0 gives User64 | LocalMachine64 (10), and any other mode
        /// gives None.
        /// </summary>
        public static ODBCDSNTypes GetPreferredDSNType()
        {
            short mode = 0;
            NativeMethods.SQLGetConfigMode(ref mode);

            ODBCDSNTypes type = ODBCDSNTypes.None;
            if (IntPtr.Size == 8)
            {
                switch (mode)
                {
                    case NativeMethods.ODBC_USER_DSN:
                        type = ODBCDSNTypes.User64;
                        break;
                    case NativeMethods.ODBC_SYSTEM_DSN:
                        type = ODBCDSNTypes.LocalMachine64;
                        break;
                    case NativeMethods.ODBC_BOTH_DSN:
                        type = (ODBCDSNTypes.User64 | ODBCDSNTypes.LocalMachine64) ;
                        break;
                }
            }
            else
            {
                switch (mode)
                {
                    case NativeMethods.ODBC_USER_DSN:
                        type = ODBCDSNTypes.User32;
                        break;
                    case NativeMethods.ODBC_SYSTEM_DSN:
                        type = ODBCDSNTypes.LocalMachine32;
                        break;
                    case NativeMethods.ODBC_BOTH_DSN:
                        type = (ODBCDSNTypes.User32 | ODBCDSNTypes.LocalMachine32);
                        break;
                }
            }
            return type;
        }

        public static bool IsValidDSNLength(string dsn)
        {
            // Null counts as invalid, so CreateDSN rejects it before touching the registry.
            return (dsn != null && dsn.Length <= DSN_MAX_LEN);
        }

        public static void CreateDSN(ODBCDSNTypes type, string dsn, string driver)
        {
            if (!IsValidDSNLength(dsn))
            {
                throw CoreProviderExceptions.Exception("Registry", CoreProviderExceptions.DSN_TOO_LONG, new object[] { dsn, DSN_MAX_LEN });
            }

            // Both user bits map to one HKEY_CURRENT_USER key, so a single write covers either;
            // User64 alone picks the 64-bit driver list. The machine scopes use separate 32- and
            // 64-bit keys, so All (15) makes three writes.
            if ((type & ODBCDSNTypes.User) > 0)
            {
                new ODBCRegistry((type & ODBCDSNTypes.User) == ODBCDSNTypes.User64
                    ? ODBCDSNTypes.User64 : ODBCDSNTypes.User32).CreateDSN(dsn, driver);
            }

            if ((type & ODBCDSNTypes.LocalMachine32) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine32).CreateDSN(dsn, driver);
            }

            if ((type & ODBCDSNTypes.LocalMachine64) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine64).CreateDSN(dsn, driver);
            }
        }

        /// <summary>
        /// Any user bit maps to a User32 instance, which opens the same HKEY_CURRENT_USER key as
        /// User64. For example, User64 | LocalMachine64 (10) touches the user key and the 64-bit
        /// machine key, so at most three keys are visited.
        /// </summary>
        public static void UnregisterDSN(ODBCDSNTypes type, string dsn)
        {
            if ((type & ODBCDSNTypes.User) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.User32).UnregisterDSN(dsn);
            }

            if ((type & ODBCDSNTypes.LocalMachine32) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine32).UnregisterDSN(dsn);
            }

            if ((type & ODBCDSNTypes.LocalMachine64) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine64).UnregisterDSN(dsn);
            }
        }

        /// <summary>
        /// Uses the same fan-out as UnregisterDSN: one pass for any user bit, plus one pass per
        /// machine bit.
        /// </summary>
        public static void DeleteDSN(ODBCDSNTypes type, string dsn)
        {
            if ((type & ODBCDSNTypes.User) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.User32).DeleteDSN(dsn);
            }

            if ((type & ODBCDSNTypes.LocalMachine32) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine32).DeleteDSN(dsn);
            }

            if ((type & ODBCDSNTypes.LocalMachine64) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine64).DeleteDSN(dsn);
            }
        }

        /// <summary>
        /// Uses the same fan-out as UnregisterDSN; the Driver value survives in every scope
        /// visited.
        /// </summary>
        public static void ClearDSNSettings(ODBCDSNTypes type, string dsn)
        {
            if ((type & ODBCDSNTypes.User) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.User32).ClearDSNSettings(dsn);
            }

            if ((type & ODBCDSNTypes.LocalMachine32) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine32).ClearDSNSettings(dsn);
            }

            if ((type & ODBCDSNTypes.LocalMachine64) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine64).ClearDSNSettings(dsn);
            }
        }

        /// <summary>
        /// Uses the same fan-out as UnregisterDSN, and a null value deletes the setting in each
        /// scope.
        /// </summary>
        public static void PutDSNSetting(ODBCDSNTypes type, string dsn, string name, string value)
        {
            if ((type & ODBCDSNTypes.User) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.User32).PutDSNSetting(dsn, name, value);
            }

            if ((type & ODBCDSNTypes.LocalMachine32) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine32).PutDSNSetting(dsn, name, value);
            }

            if ((type & ODBCDSNTypes.LocalMachine64) > 0)
            {
                new ODBCRegistry(ODBCDSNTypes.LocalMachine64).PutDSNSetting(dsn, name, value);
            }
        }

        /// <summary>
        /// Repoints every DSN that names driverOld to driverNew within this instance's scope. The
        /// new driver's file path is looked up in this scope's bitness-matched ODBCINST.INI before
        /// anything is written.
        /// </summary>
        public string[] UpgradeDSN(string driverOld, string driverNew)
        {
            string[] dsns = ListDSNs(driverOld);
            string driverSystemFileName = GetDriverSetting(driverNew, "Driver");
            if (dsns != null && dsns.Length > 0 && driverSystemFileName != null)
            {
                // Each matched DSN gets its data-source value set to the new driver name and its
                // Driver setting set to the new driver's file. PutDSNSetting throws if a DSN has
                // no settings key, and DSNs handled before it stay changed.
                using (var key = OpenSubKey_ODBCDataSources(_registryType, true))
                {
                    foreach (var dsn in dsns)
                    {
                        key.SetValue(dsn, driverNew);
                        PutDSNSetting(dsn, "Driver", driverSystemFileName);
                    }
                }
            }
            // The matched names are returned even when nothing was written because the new driver
            // is not registered for this bitness.
            return dsns;
        }

        /// <summary>
        /// Collects the names whose data-source value equals driver, ignoring case; values that are
        /// not strings are skipped.
        /// </summary>
        public string[] ListDSNs(string driver)
        {
            List<string> dsns = new List<string>();
            // Any failure, including a missing ODBC Data Sources key, is swallowed, so the result
            // is an empty array and never null.
            try
            {
                using (var key = OpenSubKey_ODBCDataSources(_registryType, false))
                {
                    foreach (var name in key.GetValueNames())
                    {
                        string drv = key.GetValue(name) as string;
                        if (drv != null && (drv.Equals(driver, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            dsns.Add(name);
                        }
                    }
                }
            }
            catch
            {
            }
            return dsns.ToArray();
        }

        /// <summary>
        /// Registers the name first, overwriting any existing driver for that name, and then makes
        /// sure a settings key exists.
        /// </summary>
        public void CreateDSN(string dsn, string driver)
        {
            using (var key = OpenSubKey_ODBCDataSources(_registryType, true))
            {
                key.SetValue(dsn, driver);
            }
            using (var key = OpenSubKey_ODBCINI(_registryType, true))
            {
                var subKeyNames = key.GetSubKeyNames();
                // An existing settings key is left as it is. A new one is created with only the
                // Driver file, and only when the driver is registered for this bitness.
                if (Array.IndexOf<string>(subKeyNames, dsn) == -1)
                {
                    string driverFile = GetDriverSetting(driver, "Driver");
                    if (driverFile != null)
                    {
                        using (var subKey = key.CreateSubKey(dsn, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            subKey.SetValue("Driver", driverFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing value is ignored, but the ODBC Data Sources key itself must exist or the
        /// helper throws.
        /// </summary>
        public void UnregisterDSN(string dsn)
        {
            using (var key = OpenSubKey_ODBCDataSources(_registryType, true))
            {
                key.DeleteValue(dsn, false);
            }
        }

        public void DeleteDSN(string dsn)
        {
            // The data-source entry is removed before the settings key. If the ODBC.INI key cannot
            // be opened afterwards, the DSN is left unregistered but its settings remain.
            UnregisterDSN(dsn);
            using (var key = OpenSubKey_ODBCINI(_registryType, true))
            {
                // A missing subkey is ignored; DeleteSubKey throws if the DSN key has subkeys of
                // its own.
                key.DeleteSubKey(dsn, false);
            }
        }

        /// <summary>
        /// Throws through OpenSubKey_DSN when the DSN has no settings key.
        /// </summary>
        public string[] ListDSNSettingNames(string dsn)
        {
            using (var key = OpenSubKey_DSN(_registryType, dsn, false))
            {
                return key.GetValueNames();
            }
        }

        public string[] ListDriverSettingNames(string driver)
        {
            using (var key = OpenSubKey_Driver(_registryType, driver, false))
            {
                return key.GetValueNames();
            }
        }

        /// <summary>
        /// Returns null when the value is absent or is not a string, and throws when the DSN key is
        /// missing.
        /// </summary>
        public string GetDSNSetting(string dsn, string name)
        {
            using (var key = OpenSubKey_DSN(_registryType, dsn, false))
            {
                return key.GetValue(name, null) as string;
            }
        }

        /// <summary>
        /// Unlike the DSN readers, any failure here, including an unknown driver, becomes null;
        /// UpgradeDSN and CreateDSN rely on that null to skip their writes.
        /// </summary>
        public string GetDriverSetting(string driver, string name)
        {
            try
            {
                using (var key = OpenSubKey_Driver(_registryType, driver, false))
                {
                    return key.GetValue(name, null) as string;
                }
            }
            catch
            {
                return null;
            }
        }

        public void ClearDSNSettings(string dsn)
        {
            // The names are read through a separate read-only handle before the writable one is
            // opened.
            var valueNames = ListDSNSettingNames(dsn);
            using (var key = OpenSubKey_DSN(_registryType, dsn, true))
            {
                foreach (string name in valueNames)
                {
                    // Driver is kept, so the DSN still points at its driver file after the other
                    // settings are cleared.
                    if (name.Equals("DRIVER", StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    key.DeleteValue(name, false);
                }
            }
        }

        public void DeleteDSNSetting(string dsn, string name)
        {
            using (var key = OpenSubKey_DSN(_registryType, dsn, true))
            {
                key.DeleteValue(name, false);
            }
        }

        public void PutDSNSetting(string dsn, string name, string value)
        {
            using (var key = OpenSubKey_DSN(_registryType, dsn, true))
            {
                // A null value deletes the setting, and an absent setting is ignored; any other
                // value is stored as REG_SZ.
                if (value == null)
                {
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, value, RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// Opens the per-scope ODBC Data Sources key. Both user types share one key, and a null
        /// result (missing key or a non-single-bit type) becomes an exception, so callers never get
        /// null.
        /// </summary>
        private static RegistryKey OpenSubKey_ODBCDataSources(ODBCDSNTypes type, bool writable)
        {
            RegistryKey key = null;
            switch (type)
            {
                case ODBCDSNTypes.User32:
                case ODBCDSNTypes.User64:
                    key = Registry.CurrentUser.OpenSubKey($"{KEY_ODBC_INI}\\ODBC Data Sources", writable);
                    break;
                case ODBCDSNTypes.LocalMachine32:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBC_INI_WOW6432}\\ODBC Data Sources", writable);
                    break;
                case ODBCDSNTypes.LocalMachine64:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBC_INI}\\ODBC Data Sources", writable);
                    break;
            }

            if (key == null)
            {
                throw CoreProviderExceptions.Exception("Registry", CoreProviderExceptions.ERROR_READ_REGISTRY, "ODBC.INI\\ODBC Data Sources");
            }
            return key;
        }

        /// <summary>
        /// Opens the ODBC.INI parent key that holds one settings subkey per DSN, with the same
        /// scope mapping and null handling as OpenSubKey_ODBCDataSources.
        /// </summary>
        private static RegistryKey OpenSubKey_ODBCINI(ODBCDSNTypes type, bool writable)
        {
            RegistryKey key = null;
            switch (type)
            {
                case ODBCDSNTypes.User32:
                case ODBCDSNTypes.User64:
                    key = Registry.CurrentUser.OpenSubKey($"{KEY_ODBC_INI}", writable);
                    break;
                case ODBCDSNTypes.LocalMachine32:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBC_INI_WOW6432}", writable);
                    break;
                case ODBCDSNTypes.LocalMachine64:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBC_INI}", writable);
                    break;
            }

            if (key == null)
            {
                throw CoreProviderExceptions.Exception("Registry", CoreProviderExceptions.ERROR_READ_REGISTRY, "ODBC.INI");
            }
            return key;
        }

        /// <summary>
        /// Opens one DSN's settings key. The error text names the DSN and the scope, for example
        /// MyDsn(User32).
        /// </summary>
        private static RegistryKey OpenSubKey_DSN(ODBCDSNTypes type, string dsn, bool writable)
        {
            RegistryKey key = null;
            switch (type)
            {
                case ODBCDSNTypes.User32:
                case ODBCDSNTypes.User64:
                    key = Registry.CurrentUser.OpenSubKey($"{KEY_ODBC_INI}\\{dsn}", writable);
                    break;
                case ODBCDSNTypes.LocalMachine32:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBC_INI_WOW6432}\\{dsn}", writable);
                    break;
                case ODBCDSNTypes.LocalMachine64:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBC_INI}\\{dsn}", writable);
                    break;
            }

            if (key == null)
            {
                throw CoreProviderExceptions.Exception("Registry", CoreProviderExceptions.ERROR_READ_REGISTRY, dsn + "(" + type.ToString() + ")");
            }
            return key;
        }

        /// <summary>
        /// Driver registrations are always read from HKEY_LOCAL_MACHINE, and the key is chosen by
        /// bitness alone: User32 and LocalMachine32 share the Wow6432Node list, while User64 and
        /// LocalMachine64 share the plain list.
        /// </summary>
        private static RegistryKey OpenSubKey_Driver(ODBCDSNTypes type, string driver, bool writable)
        {
            RegistryKey key = null;
            switch (type)
            {
                case ODBCDSNTypes.User32:
                case ODBCDSNTypes.LocalMachine32:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBCINST_INI_WOW6432}\\{driver}", writable);
                    break;
                case ODBCDSNTypes.User64:
                case ODBCDSNTypes.LocalMachine64:
                    key = Registry.LocalMachine.OpenSubKey($"{KEY_ODBCINST_INI}\\{driver}", writable);
                    break;
            }

            if (key == null)
            {
                throw CoreProviderExceptions.Exception("Registry", CoreProviderExceptions.ERROR_READ_REGISTRY, driver + "(" + type.ToString() + ")");
            }
            return key;
        }
    }
}
