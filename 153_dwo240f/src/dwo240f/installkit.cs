/*
 * Holds fixed identity data for a driver product: version and name strings, groups of property
 * names (hidden, sensitive, password, secret and OAuth token), and a lookup from a property name
 * to a product value. SharedProductMetadata and ProductMetadata share no state. Each one lazily
 * builds small cached values, and some of those use their own lock. AnalyticsConstants maps a
 * product key to an analytics source by its position in two parallel arrays and wraps the result
 * in an XX. Only the runtime's static initialisation imposes an order of calls.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using System.Transactions;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Permissions;
using ZenraRa;
using dwo240f;

namespace dwo240f {
using EvdeFenSqlOdbcCore;
using EvdeFenInternalCore;

/// <summary>
/// Static holder of driver identity strings, hidden and sensitive property names, and a small
/// reserved-keyword set.
/// </summary>
static class SharedProductMetadata
{
  
  /// <summary>
  /// The runtime runs this once, before the first access to any static member of the class, so the
  /// EE.n call comes before any of the fields below are read.
  /// </summary>
  static SharedProductMetadata()
  {
    EE.n("en");
  }
  
  public static readonly String OdbcVersion = "03.00.0000";
  public static readonly String OdbcSpecVersion = "03.50";
  /// <summary>
  /// The build number 9175 also appears in ProductMetadata.BuildNumber and Version, so a version
  /// change has to touch both classes.
  /// </summary>
  public static readonly String DriverVersion = "24.0.9175";
  public static readonly String CompanyName = "EvdeFen";
  /// <summary>
  /// Static initialisers run in textual order, so CompanyName must stay declared above this line or
  /// VendorName would be read as null.
  /// </summary>
  public static readonly String VendorName = CompanyName;
  public static readonly String DataSourceName = "REST";
  public static readonly String DataSourceVersion = "01.00.0000";
  public static readonly String ProviderName = "REST";
  public static readonly String DriverName = "EvdeFen ODBC Driver for REST";
  public static readonly String DriverDescription = "EvdeFen ODBC Driver for REST";
  public static readonly String ServiceName = "REST";
  public static readonly String ManufacturerName = "EvdeFen";
  public static readonly String IniFileName = "evdefen.odbc.rest.ini";
  public static readonly Boolean Enabled = true;
  public static readonly Int32 DefaultLimit = -1;
  public static readonly Type ConnectionStringBuilderType = typeof(RESTConnectionStringBuilder);
  
  /// <summary>
  /// The array initialiser runs on every call, so each caller gets a new array it can change
  /// without affecting other callers. All entries are lowercase, so a mixed-case key must be
  /// lowercased before it is compared against them.
  /// </summary>
  public static String[] GetHiddenPropertyNames()
  {
    String[] names = {"accept", "acceptcontenttype", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "azureaccount", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "checkpromptmode", "class", "columnprefixdelimiter", "connectiontype", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepaging", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "encodepostdata", "errormsgxpath", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "followredirects", "generateschemaoptions", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignorecontenttype", "ignoretypeerrors", "includeresourcecolumns", "includesubdirectories", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "keycolumnname", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pathdelimiter", "pli", "preferreddateformats", "preferredtimeformats", "prefixcolumns", "preloaddatalocation", "profile", "profilesettings", "prompt", "providerpermissions", "pushkeycolumn", "pushrowsfornullrepeat", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "resultcodexpath", "resultsuccesscode", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sharepointurl", "sorttablecolumns", "sorttablecolumnsordinal", "sqldbmsname", "sslcert", "ssopassword", "ssoprovider", "ssouser", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "tableidentificationoptions", "tablename", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "urirequestbody", "urirequestcontenttype", "urirequestmethod", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useec2roles", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "usesso", "validatestoredprocedureparameters", "webservertimeout"};
    return names;
  }
  
  /// <summary>
  /// Marked volatile so a thread on the unlocked fast path of IsReservedKeyword reads the reference
  /// as last published. The dictionary is only assigned once it is fully filled.
  /// </summary>
  private static volatile Dictionary<String, Boolean> reservedKeywords;
  private static Object reservedKeywordsLock = new Object();
  
  public static readonly String[] SensitivePropertyNames = {"AccessKey", "ApiKey", "AuthKey", "AuthToken", "AWSAccessKey", "AWSSecretKey", "AWSSessionToken", "AWSWebIdentityToken", "AzureAccessKey", "AzureSharedAccessSignature", "FirewallPassword", "MFAToken", "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthClientSecret", "OAuthJWTCert", "OAuthJWTCertPassword", "OAuthJWTEncryptionKey", "OAuthJWTPublicKeyId", "OAuthRefreshToken", "OAuthVerifier", "Password", "PKCEVerifier", "ProxyPassword", "SecretKey", "SSHClientCert", "SSHClientCertPassword", "SSHPassword", "SSLClientCert", "SSLClientCertPassword", "SSLServerCert"};
  
  /// <summary>
  /// Uses double-checked lazy initialisation: an unlocked read, then a locked re-check and build.
  /// The name is lowercased with the current culture, so "Select" matches "select", while
  /// "oauthtoken" does not match because only whole keys count. A null name throws on ToLower.
  /// </summary>
  public static Boolean IsReservedKeyword(String name)
  {
    if (reservedKeywords != null)
    {
      return reservedKeywords.ContainsKey(name.ToLower());
    }
    
    lock (reservedKeywordsLock)
    {
      // Another thread may have built the set while this one waited for the lock, so the check is
      // repeated before building.
      if (reservedKeywords == null)
      {
        Dictionary<String, Boolean> set = new Dictionary<String, Boolean>();
        set.Add("oauth", true);
        set.Add("assignedid", true);
        set.Add("select", true);
        set.Add("insert", true);
        set.Add("update", true);
        set.Add("delete", true);
        // The dictionary is published only after all six Add calls, so no fast-path reader ever
        // sees a partly filled set.
        reservedKeywords = set;
      }
      
      return reservedKeywords.ContainsKey(name.ToLower());
    }
  }
  
  /// <summary>
  /// Calls T.s with 12 and this type, with position starting at 0 and passed by ref. Any exception
  /// is caught and turned into an empty string, so callers get text or "" and never an exception.
  /// </summary>
  public static String GetResourceText()
  {
    Int32 position;
    String text;
    
    try
    {
      position = 0;
      text = T.s(12, typeof(SharedProductMetadata), ref position);
    }
    catch (Exception)
    {
      text = "";
    }
    
    return text;
  }
}

/// <summary>
/// Product identity values and grouped property-name lists. The public fields here are not
/// readonly, so other code in the assembly can reassign them.
/// </summary>
internal sealed class ProductMetadata
{
  public static String BuildNumber = "9175";
  public static String DataSource = "REST";
  public static String ProductId = "DWDKA";
  public static String ProductName = "EvdeFen.ODBC.REST";
  public static String Edition = "odbc";
  public static String Version = "24.0.9175.0";
  public static String ProductTitle = "EvdeFen ODBC Driver for REST 2024";
  public static String[] ProductSuffixes = {"_odbc"};
  public static Boolean Enabled = true;
  
  /// <summary>
  /// No name in this list also appears in secretProperties, which is why GetSensitiveProperties can
  /// join the two lists without producing duplicates.
  /// </summary>
  private static String[] passwordProperties = {"FirewallPassword", "OAuthJWTCertPassword", "OAuthJWTEncryptionKey", "OdaPassword", "Password", "ProxyPassword", "PWD", "SSHClientCertPassword", "SSHPassword", "SSLClientCertPassword", "SSOPassword"};
  private static String[] secretProperties = {"AccessKey", "ApiKey", "AuthKey", "AuthToken", "AWSAccessKey", "AWSSecretKey", "AWSSessionToken", "AWSWebIdentityToken", "AzureAccessKey", "AzureSharedAccessSignature", "MFAToken", "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", "OAuthJWTPublicKeyId", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PKCEVerifier", "PLI", "SecretKey", "SSHClientCert", "SSLCert", "SSLClientCert", "SSLServerCert"};
  /// <summary>
  /// OAuthAccessToken, OAuthAccessTokenSecret and OAuthRefreshToken also appear in
  /// secretProperties, so a single name can belong to more than one group.
  /// </summary>
  private static String[] oauthTokenProperties = {"OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp"};
  /// <summary>
  /// A zero-length array, so GetAdditionalProperties returns an empty array and never null.
  /// </summary>
  private static String[] additionalProperties = new String[0];
  private static Object syncRoot = new Object();
  private static String permissionKeywords;
  
  /// <summary>
  /// Every call takes the lock, including calls after the first. The result is a comma-separated
  /// list of the same six words that IsReservedKeyword knows. It ends with a trailing comma, so
  /// splitting it on commas gives an empty last entry unless empty entries are dropped.
  /// </summary>
  public static String GetPermissionKeywords()
  {
    lock (syncRoot)
    {
      if (permissionKeywords == null)
      {
        permissionKeywords = "oauth,assignedid,select,insert,update,delete,";
      }
      
      return permissionKeywords;
    }
  }
  
  private static String[] customProperties;
  
  /// <summary>
  /// There is no lock here. The list is always empty, so the cached result is always a zero-length
  /// array, built on the first call and reused after that.
  /// </summary>
  public static String[] GetCustomProperties()
  {
    List<String> names;
    
    if (customProperties == null)
    {
      names = new List<String>();
      customProperties = names.ToArray();
    }
    
    return customProperties;
  }
  
  /// <summary>
  /// Returns the stored array itself, so a caller that writes into it changes what every later
  /// caller sees. The same holds for the password, OAuth and additional getters.
  /// </summary>
  public static String[] GetSecretProperties()
  {
    return secretProperties;
  }
  
  public static String[] GetPasswordProperties()
  {
    return passwordProperties;
  }
  
  /// <summary>
  /// Builds a new array on each call, with the 27 secret names first and the 11 password names
  /// after them, 38 in all. Password names therefore start at index 27.
  /// </summary>
  public static String[] GetSensitiveProperties()
  {
    String[] all = new String[secretProperties.Length + passwordProperties.Length];
    Array.Copy(secretProperties, 0, all, 0, secretProperties.Length);
    Array.Copy(passwordProperties, 0, all, secretProperties.Length, passwordProperties.Length);
    return all;
  }
  
  public static String[] GetOAuthTokenProperties()
  {
    return oauthTokenProperties;
  }
  
  public static String[] GetAdditionalProperties()
  {
    return additionalProperties;
  }
  
  /// <summary>
  /// Passes the setting string to n on a new DB instance. The instance is not kept.
  /// </summary>
  public static void EnableFipsMode()
  {
    (new DB()).n("UseFIPSCompliantAPI=true");
  }
  
  /// <summary>
  /// Returns null when the key is not one of AnalyticsConstants.ProductKeys or when that key has no
  /// source.
  /// </summary>
  public static XX GetAnalytics(String key)
  {
    XX analytics = AnalyticsConstants.Lookup(key);
    return analytics;
  }
  
  /// <summary>
  /// Tests the name against each known key with LA.NL in a fixed order and returns the value for
  /// the first key that matches. An unrecognised name returns null.
  /// </summary>
  public static String GetProperty(String name)
  {
    if (LA.NL("Product", name))
    {
      return ProductTitle;
    }
    
    if (LA.NL("Edition", name))
    {
      return Edition;
    }
    
    if (LA.NL("Version", name))
    {
      // Returns a literal rather than the Version field, so a reassigned Version field is not
      // reflected here.
      return "24.0.9175.0";
    }
    
    if (LA.NL("Datasource", name))
    {
      return DataSource;
    }
    
    if (LA.NL("NodeId", name))
    {
      return E.P();
    }
    
    if (LA.NL("HelpURL", name))
    {
      return "https://docs.vendor.example/help/DWK/odbc/default.htm";
    }
    
    if (LA.NL("SKU", name))
    {
      return "DWK";
    }
    
    if (LA.NL("Lang", name))
    {
      return "en";
    }
    
    if (LA.NL("License", name))
    {
      return "";
    }
    
    if (LA.NL("Location", name))
    {
      // Location is the path the executing assembly was loaded from, and it is an empty string for
      // an assembly loaded from bytes.
      return Assembly.GetExecutingAssembly().Location;
    }
    
    if (LA.NL("Environment", name))
    {
      // Environment.Version is the version of the runtime, not of the operating system.
      return Environment.Version.ToString();
    }
    
    if (LA.NL("DataSyncVersion", name))
    {
      return "Starter";
    }
    
    if (LA.NL("DataSyncCategory", name))
    {
      return "Source";
    }
    
    if (LA.NL("AppCfg", name))
    {
      return "CHECK_COLUMN_SUPPORTED";
    }
    
    if (LA.NL("DefaultLocation", name))
    {
      return GetDefaultLocation();
    }
    
    if (LA.NL("RealDB", name))
    {
      return "false";
    }
    
    if (LA.NL("MarketingCategory", name))
    {
      return "file";
    }
    
    if (LA.NL("WhiteLabel", name))
    {
      return "false";
    }
    
    // Any exception from T.m is swallowed and null is returned. A failed SNO lookup therefore
    // looks the same to a caller as an unknown name.
    if (LA.NL("SNO", name))
    {
      
      try
      {
        return T.m(null, null, null);
      }
      catch (Exception)
      {
      }
      
      return null;
    }
    
    return null;
  }
  
  public static gET GetLicenseInfo()
  {
    return T.dh();
  }
  
  /// <summary>
  /// The %APPDATA% token is returned unexpanded, and this method does nothing to resolve it.
  /// </summary>
  private static String GetDefaultLocation()
  {
    String location = "%APPDATA%\\EvdeFen\\REST Data Provider\\Schema";
    return location;
  }
}

/// <summary>
/// ProductKeys[i] pairs with analyticsKeys[i]; both arrays hold eight entries. Reordering one array
/// without the other remaps the products, for example "cloudhub" at index 1 resolves to "datahubh".
/// </summary>
internal class AnalyticsConstants
{
  public static readonly String[] ProductKeys = {"ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
  private static readonly String[] analyticsKeys = {"ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};
  
  /// <summary>
  /// Does a linear, case-insensitive search under the current culture, and the first match wins. A
  /// null key never equals an entry, so it leaves index at -1 and yields null. For example, "SYNC"
  /// matches index 3, maps to "synch", and returns an XX over gA.ge.
  /// </summary>
  public static XX Lookup(String productKey)
  {
    Int32 index = -1;
    
    for (Int32 i = 0; i < ProductKeys.Length; i++)
    {
      if (ProductKeys[i].Equals(productKey, StringComparison.CurrentCultureIgnoreCase))
      {
        index = i;
        break;
      }
    }
    
    if (index == -1)
    {
      return null;
    }
    
    gJ source = GetAnalyticsSource(analyticsKeys[index]);
    
    if (source == null)
    {
      return null;
    }
    
    return new XX(source);
  }
  
  /// <summary>
  /// Each key in analyticsKeys has its own branch here. Any other key returns null, which Lookup
  /// then passes on as null.
  /// </summary>
  private static gJ GetAnalyticsSource(String key)
  {
    if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gV.ev;
    }
    
    if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gW.ey;
    }
    
    if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gO.fe;
    }
    
    if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gA.ge;
    }
    
    if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gq.gn;
    }
    
    if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gE.gt;
    }
    
    if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gL.gx;
    }
    
    if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase))
    {
      return gM.gy;
    }
    
    return null;
  }
}
}
