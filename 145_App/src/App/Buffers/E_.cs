/*
 * Holds the driver's fixed identity strings, the connection-setting keys treated as secrets, and
 * the query keywords and filter operators it supports. GetSettingValue answers a setting name by
 * testing it against a chain of known names and returning the first match's value. FindProvider
 * hands an alias to ProviderLookup, which resolves it through two parallel arrays to a catalog
 * instance and wraps that in a ProviderHandle. Keywords are built lazily under a lock, while
 * operators are built lazily without one.
 */
namespace App.Buffers {
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;

    internal sealed class DriverSettings {
        public static string BuildNumber = "9175";
        public static string ProductName = "Oracle Fusion Cloud Financials";
        public static string ProductCode = "KEDKA";
        public static string DriverName = "EvdeFen.ODBC.OracleERP";
        public static string EditionName = "odbc";
        public static string DriverVersion = "24.0.9175.0";
        public static string DisplayName = "EvdeFen ODBC Driver for Oracle Fusion Cloud Financials 2024";
        public static string[] ConnectionPrefixes = new string[]{"_odbc"};
        /// <summary>
        /// GetPasswordKeys returns this array itself, and GetAllSecretKeys places these entries
        /// after the encrypt keys.
        /// </summary>
        private static string[] passwordKeys = new string[]{"FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD"};
        private static string[] encryptKeys = new string[]{"OAuthEncryptKey", "OEMKey", "PLI", "SSLCert", "SSLServerCert"};
        private static string[] extraKeys = new string[]{};
        private static string[] ignoredKeys = new string[]{};
        /// <summary>
        /// Stays null until the first GetOperators call fills it.
        /// </summary>
        private static string[] operators;
        /// <summary>
        /// Guards only the lazy build of keywords; GetOperators does not take it.
        /// </summary>
        private static object syncRoot = new object();
        private static string keywords = null;
        public static bool FipsCompliant = true;
        
        /// <summary>
        /// Monitor.Enter sets lockTaken only once the lock is held, so the finally block releases
        /// it only when it was actually acquired. Every caller gets the same cached comma-separated
        /// string, which ends with a trailing comma.
        /// </summary>
        public static string GetKeywords() {
            bool lockTaken = false;
            try {
                Monitor.Enter(DriverSettings.syncRoot, ref lockTaken);
                if (DriverSettings.keywords == null) {
                    DriverSettings.keywords = "select,orderby,like,limit,count,insert,update,delete,";
                }
                return DriverSettings.keywords;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(DriverSettings.syncRoot);
                }
            }
        }


        /// <summary>
        /// The array is built on the first call and cached, so every later caller receives that
        /// same shared array.
        /// </summary>
        public static string[] GetOperators() {
            if (DriverSettings.operators == null) {
                List<string> supportedOperators = new List<string>();
                supportedOperators.Add("=");
                supportedOperators.Add("AND");
                supportedOperators.Add("<>");
                supportedOperators.Add("LIKE");
                supportedOperators.Add("NOT");
                supportedOperators.Add("IS NULL");
                supportedOperators.Add("IS NOT NULL");
                supportedOperators.Add("IN");
                supportedOperators.Add("NOT IN");
                supportedOperators.Add("OR");
                supportedOperators.Add("<");
                supportedOperators.Add(">");
                supportedOperators.Add("<=");
                supportedOperators.Add(">=");
                DriverSettings.operators = supportedOperators.ToArray();
            }
            return DriverSettings.operators;
        }


        /// <summary>
        /// Returns null when the alias is unknown or when no catalog resolves for it.
        /// </summary>
        public static ProviderHandle FindProvider(String b) {
            ProviderHandle k = ProviderLookup.Find(b);
            return k;
        }
        
        /// <summary>
        /// Returns the static array itself, so a change made by a caller is seen by every later
        /// caller.
        /// </summary>
        public static string[] GetEncryptKeys() {
            return DriverSettings.encryptKeys;
        }
        
        public static string[] GetPasswordKeys() {
            return DriverSettings.passwordKeys;
        }
        
        /// <summary>
        /// Encrypt keys come first, then password keys. With five of each, the result has ten
        /// entries: encrypt keys at indexes 0 to 4 and password keys at indexes 5 to 9.
        /// </summary>
        public static string[] GetAllSecretKeys() {
            String[] p = new string[DriverSettings.encryptKeys.Length + DriverSettings.passwordKeys.Length];
            Array.Copy(DriverSettings.encryptKeys, 0, p, 0, DriverSettings.encryptKeys.Length);
            Array.Copy(DriverSettings.passwordKeys, 0, p, DriverSettings.encryptKeys.Length, DriverSettings.passwordKeys.Length);
            return p;
        }
        
        public static string[] GetExtraKeys() {
            return DriverSettings.extraKeys;
        }
        
        public static string[] GetIgnoredKeys() {
            return DriverSettings.ignoredKeys;
        }
        
        /// <summary>
        /// Creates a new FipsConfigurator on each call and passes it this single setting string.
        /// </summary>
        public static void EnableFips() {
            new FipsConfigurator().L("UseFIPSCompliantAPI=true");
        }

        /// <summary>
        /// Names are tested in order, and the first one for which StringHelper.si returns true
        /// decides the result. The Version branch returns its own literal rather than
        /// DriverVersion, so editing one does not change the other.
        /// </summary>
        public static string GetSettingValue(string b) {
            if (StringHelper.si("Product", b)) {
                return DriverSettings.DisplayName;
            }
            if (StringHelper.si("Edition", b)) {
                return DriverSettings.EditionName;
            }
            if (StringHelper.si("Version", b)) {
                return "24.0.9175.0";
            }
            if (StringHelper.si("Datasource", b)) {
                return DriverSettings.ProductName;
            }
            if (StringHelper.si("NodeId", b)) {
                return LicenseUtilities.n();
            }
            if (StringHelper.si("HelpURL", b)) {
                return "https://cdn.vendor.example/help/KEK/odbc/default.htm";
            }
            if (StringHelper.si("SKU", b)) {
                return "KEK";
            }
            if (StringHelper.si("Lang", b)) {
                return "en";
            }
            if (StringHelper.si("License", b)) {
                return "";
            }
            if (StringHelper.si("Location", b)) {
                return Assembly.GetExecutingAssembly().Location;
            }
            if (StringHelper.si("Environment", b)) {
                return Environment.Version.ToString();
            }
            if (StringHelper.si("DataSyncVersion", b)) {
                return "Standard";
            }
            if (StringHelper.si("DataSyncCategory", b)) {
                return "Source";
            }
            if (StringHelper.si("AppCfg", b)) {
                return "";
            }
            if (StringHelper.si("DefaultLocation", b)) {
                return DriverSettings.GetDefaultLocation();
            }
            if (StringHelper.si("RealDB", b)) {
                return "false";
            }
            if (StringHelper.si("MarketingCategory", b)) {
                return "Other";
            }
            if (StringHelper.si("WhiteLabel", b)) {
                return "false";
            }
            // Any name not matched above and not equal to SNO ends here with null.
            if (!StringHelper.si("SNO", b)) {
                return null;
            }
            // A failure while getting the serial number is turned into null, the same answer an
            // unknown name gets.
            try {
                return LicenseValidator.GetSerialNumber(null, null, null);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Despite its name, this returns the license object from LicenseValidator rather than
        /// building any settings.
        /// </summary>
        public static LicenseInfo CreateSettings() {
            return LicenseValidator.GetCurrentLicense();
        }

        /// <summary>
        /// The environment variable in the path is returned unexpanded, so expanding it is left to
        /// callers.
        /// </summary>
        private static string GetDefaultLocation() {
            return "%APPDATA%\\EvdeFen\\OracleERP Data Provider\\Schema";
        }
        
    }

    /// <summary>
    /// Maps a public alias to a catalog instance in two steps: alias to internal key by position,
    /// then key to instance.
    /// </summary>
    internal class ProviderLookup {
        /// <summary>
        /// Parallel to providerKeys: AliasNames[i] resolves through providerKeys[i]. A new alias
        /// needs a key at the same index, or later aliases shift onto the wrong catalog.
        /// </summary>
        public static readonly string[] AliasNames = new string[] {"ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
        private static readonly string[] providerKeys = new string[] {"ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};

        /// <summary>
        /// Performs a linear search that ignores case under the current culture and keeps the first
        /// match. For example, "SYNC" matches index 3, maps to "synch", and resolves to
        /// PropertyCatalog.Default.
        /// </summary>
        public static ProviderHandle Find(string b) {
            int num = -1;
            int num2 = 0;
            while (num2 < AliasNames.Length) {
                if (AliasNames[num2].Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                    num = num2;
                    break;
                }
                num2++;
            }
            // The value -1 means no alias matched.
            if (num == -1) {
                return null;
            }
            CatalogBase f = ResolveCatalog(providerKeys[num]);
            if (f == null) {
                return null;
            }
            return new ProviderHandle(f);
        }

        /// <summary>
        /// Returns existing static instances rather than new ones, and null for any key not listed.
        /// </summary>
        private static CatalogBase ResolveCatalog(string b) {
            if ("ado".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return AdoProvider.F;
            }
            if ("datahubh".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return DataHubProvider.F;
            }
            if ("odatah".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return OdataProvider.F;
            }
            if ("synch".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return PropertyCatalog.Default;
            }
            if ("connector".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectorProvider.F;
            }
            if ("xls".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return XlsProvider.a;
            }
            if ("rssis".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog.Instance;
            }
            if ("bt".Equals(b, StringComparison.CurrentCultureIgnoreCase)) {
                return BtProvider.F;
            }
            return null;
        }
    }
}
