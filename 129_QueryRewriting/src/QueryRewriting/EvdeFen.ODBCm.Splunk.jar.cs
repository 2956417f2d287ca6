/*
 * Holds fixed product identity strings, the field names treated as secrets, SQL keyword and
 * operator lists, and a string-keyed lookup that answers driver information queries. Most values
 * are static fields or arrays returned as they are, while the keyword string and operator array
 * are built on first request and then reused. Provider lookups go to ProviderRegistry, and license
 * details come from LicenseManager. Every member is static and initializes itself, so no call
 * order is required.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QueryRewriting {
/// <summary>
/// Product information and driver configuration values.
/// </summary>
internal sealed class DriverConfig {

    /// <summary>
    /// Initializes a new instance of the <see cref="DriverConfig" /> class.
    /// </summary>
    public DriverConfig() {
        
    }

    public static string BuildNumber = "9175";

    public static string DataSourceName = "Splunk";

    public static string ProductCode = "FUDKA";

    public static string ComponentName = "EvdeFen.ODBC.Splunk";

    public static string EditionName = "odbc";

    public static string FullVersion = "24.0.9175.0";

    public static string ProductTitle = "EvdeFen ODBC Driver for Splunk 2024";

    private static readonly object SyncRoot = new object();

    /// <summary>
    /// Null until GetSqlKeywords first runs; only that method writes it, and only while holding
    /// SyncRoot.
    /// </summary>
    private static string sqlKeywords;

    private static string[] sqlOperators;

    /// <summary>
    /// Builds the comma-separated keyword list on the first call and returns the same string
    /// afterwards; the list ends with a comma, so splitting on commas yields an empty last entry.
    /// </summary>
    public static string GetSqlKeywords() {
        lock (SyncRoot) {
            if (sqlKeywords == null) {
                sqlKeywords = "select,insert,update,delete,orderby,groupby,count,aggs,having,limit,offset,distinct,";
            }

            return sqlKeywords;
        }
    }

    public static string[] SchemaPrefixes = new string[] {
        "_odbc"
    };

    /// <summary>
    /// Fills the cache with 15 entries in insertion order on the first call; later calls return
    /// that same array, so a change made through it is seen by every caller.
    /// </summary>
    public static string[] GetSqlOperators() {
        if (sqlOperators == null) {
            List<string> args = new List<string>();
            args.Add("=");
            args.Add("<");
            args.Add(">");
            args.Add(">=");
            args.Add("<=");
            args.Add("!=");
            args.Add("AND");
            args.Add("OR");
            args.Add("NOT");
            args.Add("IN");
            args.Add("IS");
            args.Add("NULL");
            args.Add("IS");
            args.Add("NOT");
            args.Add("NULL");
            sqlOperators = args.ToArray();
        }

        return sqlOperators;
    }

    /// <summary>
    /// Returns null when the name is not a listed provider or its definition cannot be resolved.
    /// </summary>
    public static ProviderHandle FindProvider(string name) {
        ProviderHandle provider = ProviderRegistry.LookupProvider(name);
        return provider;
    }

    private static string[] PasswordFieldNames = new string[] {
        "FirewallPassword",
        "OdaPassword",
        "Password",
        "ProxyPassword",
        "PWD"
    };

    private static string[] TokenFieldNames = new string[] {
        "AccessToken",
        "HTTPEventCollectorToken",
        "OAuthEncryptKey",
        "OEMKey",
        "PLI",
        "SSLCert",
        "SSLServerCert"
    };

    /// <summary>
    /// Returns the backing array itself, not a copy; the same holds for GetPasswordFields,
    /// DataHubProvider and GetSecondaryOptions.
    /// </summary>
    public static string[] GetTokenFields() {
        string[] result = TokenFieldNames;
        return result;
    }

    public static string[] GetPasswordFields() {
        string[] result = PasswordFieldNames;
        return result;
    }

    /// <summary>
    /// Allocates a new 12-element array on each call: the 7 token names at indexes 0–6, then the 5
    /// password names at 7–11.
    /// </summary>
    public static string[] GetAllSecretFields() {
        string[] result = new string[TokenFieldNames.Length + PasswordFieldNames.Length];
        Array.Copy(TokenFieldNames, 0, result, 0, TokenFieldNames.Length);
        Array.Copy(PasswordFieldNames, 0, result, TokenFieldNames.Length, PasswordFieldNames.Length);
        return result;
    }

    /// <summary>
    /// Both arrays are empty, so DataHubProvider and GetSecondaryOptions return zero-length arrays
    /// rather than null.
    /// </summary>
    private static string[] dataHubProviders = new string[0];

    public static string[] DataHubProvider() {
        string[] result = dataHubProviders;
        return result;
    }

    private static string[] secondaryOptions = new string[0];

    public static string[] GetSecondaryOptions() {
        string[] result = secondaryOptions;
        return result;
    }

    public static bool IsEnabled = true;

    /// <summary>
    /// Passes the option string to a new ConnectionOptions instance through its i method; the
    /// instance is not kept after the call.
    /// </summary>
    public static void EnableFipsMode() {
        new global::QueryRewriting.ConnectionOptions().i("UseFIPSCompliantAPI=true");
    }

    /// <summary>
    /// Tests name against each key with Compare.sm in the order below and returns the value of the
    /// first match; a name matching no key gets null. Some keys return an empty string, so callers
    /// must tell "" apart from null.
    /// </summary>
    public static string GetDriverInfo(string name) {
        if (QueryRewriting.Compare.sm("Product", name)) {
            return DriverConfig.ProductTitle;
        }

        if (QueryRewriting.Compare.sm("Edition", name)) {
            return DriverConfig.EditionName;
        }

        if (QueryRewriting.Compare.sm("Version", name)) {
            return "24.0.9175.0";
        }

        if (QueryRewriting.Compare.sm("Datasource", name)) {
            return DriverConfig.DataSourceName;
        }

        if (QueryRewriting.Compare.sm("NodeId", name)) {
            return QueryRewriting.NativeLicenseHelper.i();
        }

        if (QueryRewriting.Compare.sm("HelpURL", name)) {
            return "https://docs.example/help/FUK/odbc/default.htm";
        }

        if (QueryRewriting.Compare.sm("SKU", name)) {
            return "FUK";
        }

        if (QueryRewriting.Compare.sm("Lang", name)) {
            return "en";
        }

        if (QueryRewriting.Compare.sm("License", name)) {
            return "";
        }

        if (QueryRewriting.Compare.sm("Location", name)) {
            // File path of the assembly that contains this code.
            return Assembly.GetExecutingAssembly().Location;
        }

        if (QueryRewriting.Compare.sm("Environment", name)) {
            // Version of the runtime the process is running on.
            return System.Environment.Version.ToString();
        }

        if (QueryRewriting.Compare.sm("DataSyncVersion", name)) {
            return "Standard";
        }

        if (QueryRewriting.Compare.sm("DataSyncCategory", name)) {
            return "Source";
        }

        if (QueryRewriting.Compare.sm("AppCfg", name)) {
            return "";
        }

        // The returned path keeps %APPDATA% unexpanded; nothing here resolves the variable.
        if (QueryRewriting.Compare.sm("DefaultLocation", name)) {
            return DriverConfig.GetDefaultLocation();
        }

        if (QueryRewriting.Compare.sm("RealDB", name)) {
            return "false";
        }

        if (QueryRewriting.Compare.sm("MarketingCategory", name)) {
            return "marketing";
        }

        if (QueryRewriting.Compare.sm("WhiteLabel", name)) {
            return "false";
        }

        if (QueryRewriting.Compare.sm("SNO", name)) {
            // Any exception while fetching the cached serial is swallowed and reported as null,
            // the same result as an unknown key.
            try {
                return global::QueryRewriting.LicenseManager.GetCachedSerial(null, null, null);
            } catch (Exception) {
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns whatever LicenseManager.GetLicenseInfo gives, with no caching here.
    /// </summary>
    public static LicenseInfo GetSchemaDefinition() {
        LicenseInfo info = global::QueryRewriting.LicenseManager.GetLicenseInfo();
        return info;
    }

    private static string GetDefaultLocation() {
        string location = "%APPDATA%\\EvdeFen\\Splunk Data Provider\\Schema";
        return location;
    }
}}
