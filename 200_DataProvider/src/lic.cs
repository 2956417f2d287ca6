/*
 * Holds fixed identity strings and connection-key lists for an ODBC driver for Amazon S3, and maps
 * host names to connection-property catalogs. DriverConfig's static constructor fills every field
 * before any member is used, and GetProperty answers named queries from those values and from a
 * few runtime lookups. FindProvider passes a name to ProviderRegistry.Lookup. Lookup finds the
 * name's position in ProviderKeys, reads catalogKeys at the same position, and wraps the matching
 * catalog singleton in a RecordReader2. The two key arrays are parallel, eight entries each, so an
 * entry added or moved in one must be matched in the other.
 */
namespace DataProvider
{
  using System;

internal sealed class DriverConfig
{
    public static string BuildNumber;
    public static string ProviderName;
    public static string ProductCode;
    public static string OdbcClassName;
    public static string DriverProtocol;
    public static string DriverVersion;
    public static string DriverDisplayName;
    /// <summary>
    /// Shared array handed out as-is; writing into it changes it for every caller.
    /// </summary>
    public static string[] ConnectionTags;
    private static string[] passwordKeys;
    private static string[] sensitiveKeys;
    private static string[] hiddenKeys;
    private static string[] reservedKeys;
    private static string[] operators;
    private static object syncRoot;
    private static string selectPrefix;
    public static bool Initialized;

    static DriverConfig()
    {
        BuildNumber = "9175";
        ProviderName = "Amazon S3";
        ProductCode = "SXDKA";
        OdbcClassName = "EvdeFen.ODBC.AmazonS3";
        DriverProtocol = "odbc";
        DriverVersion = "24.0.9175.0";
        DriverDisplayName = "EvdeFen ODBC Driver for Amazon S3 2024";
        ConnectionTags = new string[] { "_odbc" };
        // Password-style connection keys, kept apart from sensitiveKeys so callers can ask for
        // either set alone or both through GetAllSensitiveKeys.
        passwordKeys = new string[]
        {
            "FirewallPassword",
            "OdaPassword",
            "Password",
            "ProxyPassword",
            "PWD"
        };
        sensitiveKeys = new string[]
        {
            "AccessKey",
            "AWSAccessKey",
            "AWSSecretKey",
            "AWSSessionToken",
            "AWSUserPoolClientAppSecret",
            "AWSWebIdentityToken",
            "MFAToken",
            "OAuthEncryptKey",
            "OEMKey",
            "PLI",
            "PrincipalARN",
            "RoleARN",
            "SecretKey",
            "SSLCert",
            "SSLServerCert"
        };
        // Zero-length rather than null, so callers can loop over GetHiddenKeys and GetReservedKeys
        // without a null check.
        hiddenKeys = new string[0];
        reservedKeys = new string[0];
        syncRoot = new object();
        // Set last, so it becomes true only after every field above has been assigned.
        Initialized = true;
    }

    public static string GetSelectPrefix()
    {
        // lockTaken lets the finally block release the monitor only if Enter actually acquired it.
        bool lockTaken = false;
        try
        {
            System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
            // Lazy fill under the lock: the first caller stores the prefix, and later callers get
            // the same instance.
            if (selectPrefix == null)
            {
                selectPrefix = "select,";
            }
            return selectPrefix;
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
    }

    public static string[] GetOperators()
    {
        // Built on first call and cached. Unlike GetSelectPrefix this takes no lock, and each call
        // returns the same three-entry array.
        if (operators == null)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            list.Add("=");
            list.Add("AND");
            list.Add("LIKE");
            operators = list.ToArray();
        }

        return operators;
    }

    /// <summary>
    /// Returns null when Lookup finds no matching name or no catalog.
    /// </summary>
    public static RecordReader2 FindProvider(string name)
    {
        RecordReader2 result = ProviderRegistry.Lookup(name);
        return result;
    }
    public static string[] GetSensitiveKeys()
    {
        return sensitiveKeys;
    }
    public static string[] GetPasswordKeys()
    {
        return passwordKeys;
    }
    public static string[] GetAllSensitiveKeys()
    {
        // Returns a new array on each call, with the sensitive keys first. With 15 sensitive and 5
        // password keys it holds 20 entries: indexes 0 to 14 from sensitiveKeys and 15 to 19 from
        // passwordKeys.
        string[] n = new string[sensitiveKeys.Length + passwordKeys.Length];
        System.Array.Copy(sensitiveKeys, 0, n, 0, sensitiveKeys.Length);
        System.Array.Copy(passwordKeys, 0, n, sensitiveKeys.Length, passwordKeys.Length);
        return n;
    }
    public static string[] GetHiddenKeys()
    {
        return hiddenKeys;
    }
    public static string[] GetReservedKeys()
    {
        return reservedKeys;
    }
    public static void EnableFipsMode()
    {
        // The builder is local and is discarded once J returns.
        ConfigBuilder builder = new ConfigBuilder();
        builder.J("UseFIPSCompliantAPI=true");
    }

    public static string GetProperty(string p)
    {
        string retVal = null;

        // Branches are tried in order and the first match wins. A name matching none leaves retVal
        // null, while License and AppCfg match and return an empty string.
        if (StringUtil.tA("Product", p))
        {
            retVal = DriverDisplayName;
        }
        else if (StringUtil.tA("Edition", p))
        {
            retVal = DriverProtocol;
        }
        else if (StringUtil.tA("Version", p))
        {
            retVal = "24.0.9175.0";
        }
        else if (StringUtil.tA("Datasource", p))
        {
            retVal = ProviderName;
        }
        else if (StringUtil.tA("NodeId", p))
        {
            retVal = NodeIdentity.l();
        }
        else if (StringUtil.tA("HelpURL", p))
        {
            retVal = "https://cdn.docs.example/help/SXK/odbc/default.htm";
        }
        else if (StringUtil.tA("SKU", p))
        {
            retVal = "SXK";
        }
        else if (StringUtil.tA("Lang", p))
        {
            retVal = "en";
        }
        else if (StringUtil.tA("License", p))
        {
            retVal = "";
        }
        else if (StringUtil.tA("Location", p))
        {
            // File path of the assembly that holds this code.
            retVal = System.Reflection.Assembly.GetExecutingAssembly().Location;
        }
        else if (StringUtil.tA("Environment", p))
        {
            // Version of the common language runtime the process is running on.
            retVal = System.Environment.Version.ToString();
        }
        else if (StringUtil.tA("DataSyncVersion", p))
        {
            retVal = "Enterprise";
        }
        else if (StringUtil.tA("DataSyncCategory", p))
        {
            retVal = "Source";
        }
        else if (StringUtil.tA("AppCfg", p))
        {
            retVal = "";
        } else if (StringUtil.tA("DefaultLocation", p)) {
            // The %APPDATA% token is returned unexpanded.
            retVal = GetDefaultLocation();
        } else if (StringUtil.tA("RealDB", p)) {
            retVal = "false";
        } else if (StringUtil.tA("MarketingCategory", p)) {
            retVal = "file";
        } else if (StringUtil.tA("WhiteLabel", p)) {
            retVal = "false";
        }
        else if (StringUtil.tA("SNO", p))
        {
            // Any exception from the license read is swallowed, and the property then returns
            // null, the same as an unknown name.
            try
            {
                retVal = LicenseManager.ReadLicenseState((bool[])null, (bool[])null, (int[])null);
            }
            catch
            {
                retVal = null;
            }
        }
        return retVal;
    }

    public static VersionCheckReporter GetProductInfo()
    {
        VersionCheckReporter m0 = LicenseManager.GetCurrentLicense();
        return m0;
    }
    private static string GetDefaultLocation()
    {
        return "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\Schema";
    }
}

/// <summary>
/// For internal use only.
/// </summary>
internal class ProviderRegistry
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    public static readonly string[] ProviderKeys;

    private static readonly string[] catalogKeys;

    static ProviderRegistry()
    {
        // Position matters: the entry at index i here selects catalogKeys[i] in Lookup.
        ProviderKeys = new string[]
        {
            "ado",
            "cloudhub",
            "apiserver",
            "sync",
            "arcesb",
            "xls",
            "rssis",
            "bt"
        };
        catalogKeys = new string[]
        {
            "ado",
            "datahubh",
            "odatah",
            "synch",
            "connector",
            "xls",
            "rssis",
            "bt"
        };
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public static RecordReader2 Lookup(string name)
    {
        RecordReader2 c;
        int num = -1;
        int i;
        // The match uses the current culture and ignores case, so "CloudHub" matches "cloudhub" at
        // index 1. That selects catalogKeys[1], "datahubh", which resolves to
        // ConnectionPropertyCatalog4.Default. A null name equals no entry and gives a null result.
        for (i = 0; i < ProviderRegistry.ProviderKeys.Length; i++)
        {
            if (ProviderRegistry.ProviderKeys[i].Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
            {
                num = i;
                break;
            }
        }

        if (num == -1)
        {
            c = null;
        }
        else
        {
            // num is an index into ProviderKeys, so it is within range here only while catalogKeys
            // is at least as long.
            INameList catalog = GetCatalog(catalogKeys[num]);

            // Each of the eight catalogKeys has a branch in GetCatalog, so this is null only if
            // the chosen singleton itself is null.
            if (catalog == null)
            {
                c = null;
            }
            else
            {
                c = new RecordReader2(catalog);
            }
        }
        return c;
    }

    private static INameList GetCatalog(string key)
    {
        INameList result;
        // Same culture-aware, case-ignoring comparison as Lookup. A key with no branch falls
        // through to null.
        if ("ado".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = PropertyCatalog2.Instance;
        }
        else if ("datahubh".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = ConnectionPropertyCatalog4.Default;
        }
        else if ("odatah".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = ConnectionPropertyCatalog.Default;
        }
        else if ("synch".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = ConnectionPropertyCatalog2.Instance;
        }
        else if ("connector".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = ConnectionPropertyCatalog3.Instance;
        }
        else if ("xls".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = ConnectionPropertyTable.Instance;
        }
        else if ("rssis".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = PropertyCatalog.Instance;
        }
        else if ("bt".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
        {
            result = PropertyMetadata.Instance;
        }
        else
        {
            result = null;
        }
        return result;
    }
}
}
