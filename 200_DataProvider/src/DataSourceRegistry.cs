/*
 * Reads and writes ODBC data source entries in the Windows registry for one or more of four
 * scopes: user or system, each 32- or 64-bit. The static methods take a DsnScope flag set and
 * create one instance per chosen scope. Each instance routes through the Open* helpers, which
 * choose HKCU or HKLM and, for 32-bit system entries, the Wow6432Node branch. Registering lists
 * the name under "ODBC Data Sources" and copies the Driver value from the driver's ODBCINST.INI
 * key into the data source's own subkey. Whether Wow6432Node exists is probed once and cached for
 * the whole process.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
namespace DataProvider
{
internal class DataSourceRegistry
{
    /// <summary>
    /// Stays null until HasWow6432Node first runs, then holds the probe result for the life of the
    /// process. It is never reset.
    /// </summary>
    private static bool? wow6432NodeExists;
    /// <summary>
    /// Holds exactly one scope flag. The helper switches match single values only, so a combined
    /// value such as User32|System32 leaves the key null and makes the helpers throw.
    /// </summary>
    private DsnScope scope;
    public DataSourceRegistry(DsnScope a)
    {
        scope = a;
    }
    
    /// <summary>
    /// The native call's return value is ignored, so a failed call returns 0. In ODBC, 0 means both
    /// user and system DSNs, 1 user only, and 2 system only.
    /// </summary>
    public static short GetConfigMode()
    {
        short c = 0;
        DataSourceRegistry.ConfigModeNative.SQLGetConfigMode(ref c);
        return c;
    }
    
    /// <summary>
    /// The pointer size picks the 64- or 32-bit flags. For example, mode 2 in an 8-byte-pointer
    /// process gives System64, and mode 0 gives User64|System64. Any other mode value returns the
    /// enum's zero value.
    /// </summary>
    public static DsnScope GetCurrentScope()
    {
        short c = 0;
        DataSourceRegistry.ConfigModeNative.SQLGetConfigMode(ref c);
        DsnScope result = default(DsnScope);
        if (IntPtr.Size == 8)
        {
            switch (c)
            {
                case 1:
                    result = DsnScope.User64;
                    break;
                case 2:
                    result = DsnScope.System64;
                    break;
                case 0:
                    result = DsnScope.User64 | DsnScope.System64;
                    break;
            }
        }
        else
        {
            switch (c)
            {
                case 1:
                    result = DsnScope.User32;
                    break;
                case 2:
                    result = DsnScope.System32;
                    break;
                case 0:
                    result = DsnScope.User32 | DsnScope.System32;
                    break;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Null fails, and the empty string passes. A 33-character name fails because the limit is 32.
    /// </summary>
    public static bool IsValidDsnName(string a)
    {
        bool result = a != null && a.Length <= DataSourceRegistry.MaxDsnLength;
        return result;
    }
    
    /// <summary>
    /// The name is checked before anything is written. User32 and User64 both map to the same HKCU
    /// keys, so passing both writes the same entry twice.
    /// </summary>
    public static void WriteDataSource(DsnScope a, string c, string d)
    {
        bool f = DataSourceRegistry.IsValidDsnName(c);
        if (!f)
        {
            throw ErrorFactory5.d("Registry", "The Data Source Name '{0}' is longer than {1} characters.", new object[] { c, DataSourceRegistry.MaxDsnLength });
        }
        
        f = (a & DsnScope.User32) != 0;
        if (f)
        {
            new DataSourceRegistry(DsnScope.User32).RegisterDataSource(c, d);
        }
        
        f = (a & DsnScope.User64) != 0;
        if (f)
        {
            new DataSourceRegistry(DsnScope.User64).RegisterDataSource(c, d);
        }
        
        f = (a & DsnScope.System32) != 0;
        if (f)
        {
            new DataSourceRegistry(DsnScope.System32).RegisterDataSource(c, d);
        }
        
        f = (a & DsnScope.System64) != 0;
        if (f)
        {
            new DataSourceRegistry(DsnScope.System64).RegisterDataSource(c, d);
        }
        
    }
    
    public static void RemoveDataSource(DsnScope a, string c)
    {
        // User32 and User64 are folded into a single pass because both resolve to the same HKCU
        // keys.
        bool d = (a & DsnScope.User32) != 0 || (a & DsnScope.User64) != 0;
        if (d)
        {
            new DataSourceRegistry(DsnScope.User32).RemoveSubKey(c);
        }
        
        d = (a & DsnScope.System32) != 0;
        if (d)
        {
            new DataSourceRegistry(DsnScope.System32).RemoveSubKey(c);
        }
        
        d = (a & DsnScope.System64) != 0;
        if (d)
        {
            new DataSourceRegistry(DsnScope.System64).RemoveSubKey(c);
        }
        
    }
    
    public static void ClearDataSourceValues(DsnScope a, string c)
    {
        // The folding of user scopes is the same as in RemoveDataSource. A missing DSN key in a
        // chosen scope is created, because GetValueNames opens it with creation enabled.
        bool d = (a & DsnScope.User32) != 0 || (a & DsnScope.User64) != 0;
        if (d)
        {
            new DataSourceRegistry(DsnScope.User32).ClearValues(c);
        }
        
        d = (a & DsnScope.System32) != 0;
        if (d)
        {
            new DataSourceRegistry(DsnScope.System32).ClearValues(c);
        }
        
        d = (a & DsnScope.System64) != 0;
        if (d)
        {
            new DataSourceRegistry(DsnScope.System64).ClearValues(c);
        }
        
    }
    
    /// <summary>
    /// Creates the DSN key in each chosen scope when it is missing.
    /// </summary>
    public static void SetDataSourceValue(DsnScope a, string c, string d, string f)
    {
        DataSourceRegistry.SetDataSourceValueInScope(a, c, d, f, true);
    }
    
    /// <summary>
    /// When g is false, a scope whose DSN key does not exist is skipped silently rather than
    /// created. A null value f deletes the value name d instead of writing it.
    /// </summary>
    public static void SetDataSourceValueInScope(DsnScope a, string c, string d, string f, bool g)
    {
        bool i = (a & DsnScope.User32) != 0 || (a & DsnScope.User64) != 0;
        if (i)
        {
            new DataSourceRegistry(DsnScope.User32).SetValue(c, d, f, g);
        }
        
        i = (a & DsnScope.System32) != 0;
        if (i)
        {
            new DataSourceRegistry(DsnScope.System32).SetValue(c, d, f, g);
        }
        
        i = (a & DsnScope.System64) != 0;
        if (i)
        {
            new DataSourceRegistry(DsnScope.System64).SetValue(c, d, f, g);
        }
        
    }
    
    /// <summary>
    /// Scopes are tried in order: user, then System32, then System64. The first non-null string
    /// wins. For example, a value present in both the user and System64 keys returns the user copy.
    /// Missing keys are never created here.
    /// </summary>
    public static string GetDataSourceValue(DsnScope a, string c, string d)
    {
        string text = null;
        bool flag = (a & DsnScope.User32) != 0 || (a & DsnScope.User64) != 0;
        if (flag)
        {
            text = new DataSourceRegistry(DsnScope.User32).ReadValue(c, d);
        }
        
        flag = (text != null || (a & DsnScope.System32) == 0);
        if (!flag)
        {
            text = new DataSourceRegistry(DsnScope.System32).ReadValue(c, d);
        }
        
        flag = (text != null || (a & DsnScope.System64) == 0);
        if (!flag)
        {
            text = new DataSourceRegistry(DsnScope.System64).ReadValue(c, d);
        }
        
        string result = text;
        return result;
    }
    
    /// <summary>
    /// The key is opened read-only and is not created. The result is a two-element array only when
    /// both "name" and "email" are non-empty strings. Otherwise it is null.
    /// </summary>
    public static string[] GetRegisteredUser()
    {
        string[] result = null;
        using (RegistryKey registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, DataSourceRegistry.RegInfoPath, false, false))
        {
            bool flag = registryKey == null;
            if (flag)
            {
                result = null;
                return result;
            }
            string text = (registryKey.GetValue("name", null) as string) ?? "";
            string text2 = (registryKey.GetValue("email", null) as string) ?? "";
            flag = (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text2));
            if (flag)
            {
                result = new string[]
                {
                    text,
                    text2
                };
            }
            
        }
        return result;
    }
    
    public void RegisterDataSource(string a, string c)
    {
        // Lists the data source name a under "ODBC Data Sources", with the driver name c as its
        // data.
        using (RegistryKey registryKey = DataSourceRegistry.OpenDataSourcesKey(this.scope, true))
        {
            registryKey.SetValue(a, c);
        }
        
        using (RegistryKey registryKey2 = DataSourceRegistry.OpenOdbcIniKey(this.scope, true))
        {
            // Reads the driver's own Driver value from ODBCINST.INI\c. When that yields null, no
            // DSN subkey is created or touched.
            string text = this.TryReadValue(c, "Driver");
            bool flag = text == null;
            if (!flag)
            {
                using (RegistryKey registryKey3 = registryKey2.CreateSubKey(a, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // An existing non-empty Driver value in the DSN subkey is kept, and only a
                    // missing or empty one is filled in.
                    flag = !string.IsNullOrEmpty(registryKey3.GetValue("Driver") as string);
                    if (!flag)
                    {
                        registryKey3.SetValue("Driver", text);
                    }
                    
                }
            }
            
        }
        
    }
    
    /// <summary>
    /// Passing false means a missing value is ignored instead of raising an exception.
    /// </summary>
    public void RemoveValue(string a)
    {
        using (RegistryKey registryKey = DataSourceRegistry.OpenDataSourcesKey(this.scope, true))
        {
            registryKey.DeleteValue(a, false);
        }
        
    }
    
    /// <summary>
    /// Removes both the listing entry and the DSN's own subkey. A missing subkey is ignored.
    /// </summary>
    public void RemoveSubKey(string a)
    {
        this.RemoveValue(a);
        using (RegistryKey registryKey = DataSourceRegistry.OpenOdbcIniKey(this.scope, true))
        {
            registryKey.DeleteSubKey(a, false);
        }
        
    }
    
    /// <summary>
    /// Uses the three-argument overload, so a missing DSN key is created and yields an empty array.
    /// </summary>
    public string[] GetValueNames(string a)
    {
        string[] valueNames;
        using (RegistryKey registryKey = DataSourceRegistry.OpenDataSourceKey(this.scope, a, false))
        {
            valueNames = registryKey.GetValueNames();
        }
        
        return valueNames;
    }
    
    /// <summary>
    /// Never creates the key, and returns null when it is missing. A value stored as a non-string
    /// type also yields null because of the as cast.
    /// </summary>
    public string ReadValue(string a, string c)
    {
        using (RegistryKey registryKey = DataSourceRegistry.OpenDataSourceKey(this.scope, a, false, false))
        {
            bool flag = registryKey == null;
            if (flag)
            {
                return null;
            }
            
            return registryKey.GetValue(c, null) as string;
        }
        
    }
    
    /// <summary>
    /// Here a names a driver under ODBCINST.INI, not a DSN. Any exception from opening or reading
    /// is swallowed and becomes null.
    /// </summary>
    public string TryReadValue(string a, string c)
    {
        try
        {
            using (RegistryKey registryKey = DataSourceRegistry.OpenDriverKey(this.scope, a, false))
            {
                return registryKey.GetValue(c, null) as string;
            }
            
        }
        catch
        {
        }
        
        return null;
    }
    
    public void ClearValues(string a)
    {
        // Names are read before the key is reopened for writing. The loop then deletes from that
        // fixed list.
        string[] array = this.GetValueNames(a);
        using (RegistryKey registryKey = DataSourceRegistry.OpenDataSourceKey(this.scope, a, true))
        {
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                string text = array2[i];
                // DRIVER and _persist_ survive, compared case-insensitively, so "Driver" is also
                // kept.
                bool flag = text.Equals("DRIVER", StringComparison.InvariantCultureIgnoreCase);
                if (!flag)
                {
                    flag = text.Equals("_persist_", StringComparison.InvariantCultureIgnoreCase);
                    if (!flag)
                    {
                        registryKey.DeleteValue(text, false);
                    }
                    
                }
                
            }
        }
        
    }
    
    /// <summary>
    /// The f argument decides whether a missing DSN key is created. When it is false and the key is
    /// absent, nothing happens.
    /// </summary>
    public void SetValue(string a, string c, string d, bool f)
    {
        using (RegistryKey registryKey = DataSourceRegistry.OpenDataSourceKey(this.scope, a, true, f))
        {
            bool flag = registryKey == null;
            if (!flag)
            {
                flag = (d == null);
                if (flag)
                {
                    registryKey.DeleteValue(c, false);
                }
                else
                {
                    registryKey.SetValue(c, d, RegistryValueKind.String);
                }
                
            }
            
        }
        
    }
    
    /// <summary>
    /// Here d requests write access and f allows creation on a miss. With f false, a missing key
    /// returns null.
    /// </summary>
    private static RegistryKey OpenKey(RegistryKey a, string c, bool d, bool f)
    {
        RegistryKey registryKey = a.OpenSubKey(c, d);
        bool flag = registryKey == null && f;
        if (flag)
        {
            // The key is reopened after creation so the returned handle has exactly the access d
            // asks for.
            a.CreateSubKey(c);
            registryKey = a.OpenSubKey(c, d);
        }
        
        return registryKey;
    }
    
    /// <summary>
    /// Always creates the key if needed. On machines with Wow6432Node, System32 uses that branch,
    /// while both user scopes share the HKCU path. The method throws when no single-scope case
    /// matched or the key could not be opened.
    /// </summary>
    private static RegistryKey OpenDataSourcesKey(DsnScope a, bool c)
    {
        RegistryKey registryKey = null;
        switch (a)
        {
            case DsnScope.User32:
            case DsnScope.User64:
                registryKey = DataSourceRegistry.OpenKey(Registry.CurrentUser, "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources", c, true);
                break;
            case DsnScope.System32:
                if (DataSourceRegistry.HasWow6432Node())
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\ODBC Data Sources", c, true);
                }
                else
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources", c, true);
                }
                
                break;
            case DsnScope.System64:
                registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources", c, true);
                break;
        }
        
        bool flag = registryKey == null;
        if (flag)
        {
            throw ErrorFactory5.d("Registry", "Error reading registry: {0}", new object[] { "ODBC.INI\\ODBC Data Sources" });
        }
        
        return registryKey;
    }
    
    /// <summary>
    /// Scope routing and creation work the same as in OpenDataSourcesKey, but for the ODBC.INI root
    /// that holds one subkey per DSN.
    /// </summary>
    private static RegistryKey OpenOdbcIniKey(DsnScope a, bool c)
    {
        RegistryKey registryKey = null;
        switch (a)
        {
            case DsnScope.User32:
            case DsnScope.User64:
                registryKey = DataSourceRegistry.OpenKey(Registry.CurrentUser, "SOFTWARE\\ODBC\\ODBC.INI", c, true);
                break;
            case DsnScope.System32:
                if (DataSourceRegistry.HasWow6432Node())
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI", c, true);
                }
                else
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI", c, true);
                }
                
                break;
            case DsnScope.System64:
                registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI", c, true);
                break;
        }
        
        bool flag = registryKey == null;
        if (flag)
        {
            throw ErrorFactory5.d("Registry", "Error reading registry: {0}", new object[] { "ODBC.INI" });
        }
        
        return registryKey;
    }
    
    private static RegistryKey OpenDataSourceKey(DsnScope a, string c, bool d)
    {
        return DataSourceRegistry.OpenDataSourceKey(a, c, d, true);
    }
    
    /// <summary>
    /// Builds the path to the DSN named c under the scope's ODBC.INI root, with f passed through as
    /// the create flag.
    /// </summary>
    private static RegistryKey OpenDataSourceKey(DsnScope a, string c, bool d, bool f)
    {
        RegistryKey registryKey = null;
        switch (a)
        {
            case DsnScope.User32:
            case DsnScope.User64:
                registryKey = DataSourceRegistry.OpenKey(Registry.CurrentUser, "SOFTWARE\\ODBC\\ODBC.INI\\" + c, d, f);
                break;
            case DsnScope.System32:
                if (DataSourceRegistry.HasWow6432Node())
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\" + c, d, f);
                }
                else
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI\\" + c, d, f);
                }
                
                break;
            case DsnScope.System64:
                registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI\\" + c, d, f);
                break;
        }
        
        // Throws only when creation was requested. With f false, a null key is returned so callers
        // can treat the DSN as absent.
        bool flag = f && registryKey == null;
        if (flag)
        {
            throw ErrorFactory5.d("Registry", "Error reading registry: {0}", new object[] { c + "(" + a.ToString() + ")" });
        }
        
        return registryKey;
    }
    
    /// <summary>
    /// Driver entries always live under HKLM, even for user scopes. Both 32-bit scopes use
    /// Wow6432Node when it is present, and both 64-bit scopes use the native path.
    /// </summary>
    private static RegistryKey OpenDriverKey(DsnScope a, string c, bool d)
    {
        RegistryKey registryKey = null;
        switch (a)
        {
            case DsnScope.User32:
            case DsnScope.System32:
                if (DataSourceRegistry.HasWow6432Node())
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI\\" + c, d, true);
                }
                else
                {
                    registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBCINST.INI\\" + c, d, true);
                }
                
                break;
            case DsnScope.User64:
            case DsnScope.System64:
                registryKey = DataSourceRegistry.OpenKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBCINST.INI\\" + c, d, true);
                break;
        }
        
        bool flag = registryKey == null;
        if (flag)
        {
            throw ErrorFactory5.d("Registry", "Error reading registry: {0}", new object[] { c + "(" + a.ToString() + ")" });
        }
        
        return registryKey;
    }
    
    /// <summary>
    /// The check probes for the Wow6432Node ODBCINST.INI key on the first call only. Later calls
    /// return the cached answer, even if the registry has changed since.
    /// </summary>
    public static bool HasWow6432Node()
    {
        bool value;
        if (!DataSourceRegistry.wow6432NodeExists.HasValue)
        {
            DataSourceRegistry.wow6432NodeExists = new bool?(Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI") != null);
        }
        
        value = DataSourceRegistry.wow6432NodeExists.Value;
        return value;
    }
    
    private static readonly string OdbcIniPath = "SOFTWARE\\ODBC\\ODBC.INI";
    private static readonly string Wow6432OdbcIniPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";
    private static readonly string OdbcInstPath = "SOFTWARE\\ODBC\\ODBCINST.INI";
    private static readonly string Wow6432OdbcInstPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";
    /// <summary>
    /// Read-only by GetRegisteredUser, and opened under HKLM without creation.
    /// </summary>
    private static readonly string RegInfoPath = "SOFTWARE\\WOW6432Node\\EvdeFen\\RegInfo";
    /// <summary>
    /// The maximum DSN name length enforced by IsValidDsnName.
    /// </summary>
    private static readonly int MaxDsnLength = 32;
    /// <summary>
    /// Wraps the ODBC installer function that reports the current configuration mode into a short
    /// passed by reference.
    /// </summary>
    private sealed class ConfigModeNative
    {
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
        public static extern bool SQLGetConfigMode(ref short mode);
    }
}
}
