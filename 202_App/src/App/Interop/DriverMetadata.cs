/*
 * Supplies the driver's descriptive metadata: product identity strings, groups of setting names
 * (hidden secrets, passwords, connection-only OAuth values), the supported filter operators and a
 * feature list. GetProductInfo maps a requested key name to one of these values by testing
 * candidates in a fixed order and returning on the first match. The feature list and the operator
 * array are each built once and cached in static fields, and only the feature list is guarded by
 * STATIC_LOCK. Provider lookup is passed on to ProviderRegistry, and licence and serial-number
 * queries go to RuntimeHelper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace App.Interop
{
  internal sealed class DriverMetadata
  {
    public static string BuildNumber = "9175";
    public static string DataSourceName = "Microsoft Dynamics 365 Business Central";
    public static string ProductCode = "FBDKA";
    public static string ProductId = "EvdeFen.ODBC.D365BusinessCentral";
    public static string ProtocolName = "odbc";
    /// <summary>
    /// For 'Version', GetProductInfo returns a literal equal to this value rather than reading this
    /// field, so the two need to change together.
    /// </summary>
    public static string FullVersion = "24.0.9175.0";
    public static string ProductFullName = "EvdeFen ODBC Driver for Microsoft Dynamics 365 Business Central 2024";

    public static string[] SupportedPrefixes = { "_odbc" };

    /// <summary>
    /// These six password-type names are appended by GetAllSecretSettings after the hidden names.
    /// </summary>
    private static string[] PWD_NAMES = { "FirewallPassword",
                                          "OAuthJWTCertPassword",
                                          "OdaPassword",
                                          "Password",
                                          "ProxyPassword",
                                          "PWD",
                                        };

    /// <summary>
    /// These eleven names are returned by GetSecretSettings, and GetAllSecretSettings places them
    /// first.
    /// </summary>
    private static string[] HIDDEN_NAMES = { "AccessKey",
                                             "OAuthAccessToken",
                                             "OAuthClientSecret",
                                             "OAuthEncryptKey",
                                             "OAuthJWTCert",
                                             "OAuthRefreshToken",
                                             "OAuthVerifier",
                                             "OEMKey",
                                             "PLI",
                                             "SSLCert",
                                             "SSLServerCert",
    };

    /// <summary>
    /// This list also holds OAuthExpiresIn, OAuthRefreshContext and OAuthTokenTimestamp, which
    /// appear in neither list above.
    /// </summary>
    private static string[] CONNECTION_ONLY_NAMES = { "OAuthAccessToken", "OAuthExpiresIn",
                                                      "OAuthRefreshContext", "OAuthRefreshToken",
                                                      "OAuthTokenTimestamp" };

    /// <summary>
    /// Because this array is empty, GetEmptySettings returns a zero-length array rather than null.
    /// </summary>
    private static string[] DERIVED_NAMES = { };

    private static string[] operators;

    private static object STATIC_LOCK = new object();

    private static string featureList;

    public static bool IsEnabled = true;

    /// <summary>
    /// The string is assigned once under STATIC_LOCK and the same instance is returned afterwards.
    /// Every call still takes the lock.
    /// </summary>
    public static string GetFeatureList()
    {
      lock (STATIC_LOCK)
      {
        if (featureList == null)
        {
          // This holds the same thirteen tokens as DriverConstants.IsReservedKeyword, in the same
          // order. Because of the trailing comma, splitting on ',' gives fourteen parts, the last
          // one empty, unless empty entries are removed.
          featureList = "oauth,assignedid,like,select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,limit,offset,orderby,";
        }
        return featureList;
      }
    }

    /// <summary>
    /// Builds a twelve-entry array on the first call and returns that same array each time after,
    /// so an element changed by one caller is seen by every later caller.
    /// </summary>
    public static string[] GetOperators()
    {
      if (operators == null)
      {
        List<string> list = new List<string>();
        list.Add("=");
        list.Add("!=");
        list.Add("<>");
        list.Add(">");
        list.Add("<");
        list.Add(">=");
        list.Add("<=");
        list.Add("LIKE");
        list.Add("IS NOT NULL");
        list.Add("IS NULL");
        list.Add("AND");
        list.Add("OR");
        operators = list.ToArray();
      }
      return operators;
    }

    public static ProviderDescriptor FindProvider(string name)
    {
      return ProviderRegistry.FindDescriptor(name);
    }

    /// <summary>
    /// This method, GetPasswordSettings, GetOAuthSettings and GetEmptySettings each return the
    /// backing array itself, not a copy.
    /// </summary>
    public static string[] GetSecretSettings()
    {
      return HIDDEN_NAMES;
    }

    public static string[] GetPasswordSettings()
    {
      return PWD_NAMES;
    }

    /// <summary>
    /// A new 17-element array is allocated on each call. The 11 hidden names fill indexes 0 to 10,
    /// then the 6 password names fill 11 to 16.
    /// </summary>
    public static string[] GetAllSecretSettings()
    {
      string[] all = new string[HIDDEN_NAMES.Length + PWD_NAMES.Length];
      Array.Copy(HIDDEN_NAMES, 0, all, 0, HIDDEN_NAMES.Length);
      Array.Copy(PWD_NAMES, 0, all, HIDDEN_NAMES.Length, PWD_NAMES.Length);
      return all;
    }

    public static string[] GetOAuthSettings()
    {
      return CONNECTION_ONLY_NAMES;
    }

    public static string[] GetEmptySettings()
    {
      return DERIVED_NAMES;
    }

    /// <summary>
    /// Passes a single setting string to a newly created FipsModeConfigurator; nothing is returned
    /// or kept.
    /// </summary>
    public static void ApplyFipsMode()
    {
      new FipsModeConfigurator().Apply("UseFIPSCompliantAPI=true");
    }

    /// <summary>
    /// Tests the name against each known key in turn and returns on the first match, and a name
    /// matching none of them gives null. Most answers are fields or literals; NodeId, Location,
    /// Environment, DefaultLocation and SNO are computed at call time.
    /// </summary>
    public static string GetProductInfo(string name)
    {
      if (ConnectionStringParser.Matches("Product", name)) return ProductFullName;
      // The 'Edition' key returns ProtocolName, not DriverConstants.DefaultEdition.
      if (ConnectionStringParser.Matches("Edition", name)) return ProtocolName;
      if (ConnectionStringParser.Matches("Version", name)) return "24.0.9175.0";
      if (ConnectionStringParser.Matches("Datasource", name)) return DataSourceName;
      if (ConnectionStringParser.Matches("NodeId", name)) return NodeIdProvider.GetNodeId();
      if (ConnectionStringParser.Matches("HelpURL", name)) return "https://docs.vendor.example/FBK/odbc/default.htm";
      if (ConnectionStringParser.Matches("SKU", name)) return "FBK";
      if (ConnectionStringParser.Matches("Lang", name)) return "en";
      if (ConnectionStringParser.Matches("License", name)) return "";
      // Returns the path of the assembly file holding this code. For an assembly loaded from a
      // byte array this is an empty string.
      if (ConnectionStringParser.Matches("Location", name)) return Assembly.GetExecutingAssembly().Location;
      // Returns the version of the common language runtime running the code, not the product
      // version.
      if (ConnectionStringParser.Matches("Environment", name)) return System.Environment.Version.ToString();
      if (ConnectionStringParser.Matches("DataSyncVersion", name)) return "Standard";
      if (ConnectionStringParser.Matches("DataSyncCategory", name)) return "Source";
      if (ConnectionStringParser.Matches("AppCfg", name)) return "OAUTH_WEB";
      if (ConnectionStringParser.Matches("DefaultLocation", name)) return GetDefaultMetadataLocation();
      if (ConnectionStringParser.Matches("RealDB", name)) return "false";
      if (ConnectionStringParser.Matches("MarketingCategory", name)) return "crmerp";
      if (ConnectionStringParser.Matches("WhiteLabel", name)) return "false";
      // A failure while reading the serial number is turned into null, the same value an unknown
      // name gives, so callers cannot tell the two apart.
      if (ConnectionStringParser.Matches("SNO", name))
      {
        try
        {
          return RuntimeHelper.GetSerialNumber(null, null, null);
        }
        catch (Exception)
        {
          return null;
        }
      }
      return null;
    }

    public static ProductLicense GetProductLicense()
    {
      return RuntimeHelper.GetLicense();
    }

    /// <summary>
    /// The path is returned with %APPDATA% unexpanded; a caller needs something like
    /// Environment.ExpandEnvironmentVariables to get a real directory.
    /// </summary>
    private static string GetDefaultMetadataLocation()
    {
      return "%APPDATA%\\EvdeFen\\D365BusinessCentral Data Provider\\Schema";
    }
  }
}
