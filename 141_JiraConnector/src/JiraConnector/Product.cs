/*
 * Supplies product-level settings: a license object built from raw key bytes, lists of sensitive
 * and OAuth property names, the keyword and operator lists, answers to named product-info queries,
 * and the mapping from a source name to a provider. GetSource hands a name to ProviderLookup,
 * which finds the name's position in one array and resolves the key at that same position in a
 * second array to a singleton provider. Most lists are static arrays shared by every caller.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Web.UI.Design;

namespace JiraConnector {
  internal sealed class EmbeddedLicense : License {
    public byte[] KeyBytes;
    
    /// <summary>
    /// Stores the array reference as given, so later changes to the caller's array show up in
    /// LicenseKey.
    /// </summary>
    public EmbeddedLicense(byte[] keyBytes) {
      this.KeyBytes = keyBytes;
    }
    
    /// <summary>
    /// Returns "" when KeyBytes is null, which happens after Dispose or when the license was built
    /// with null. Otherwise it passes the whole array, from offset 0 for its full length, to
    /// HostInfo.N.
    /// </summary>
    public override string LicenseKey {
      get {
        return KeyBytes == null ? "" : HostInfo.N(KeyBytes, 0, KeyBytes.Length);
      }
    }
    
    public override void Dispose() {
      KeyBytes = null;
    }
  }

  internal sealed class ProductSettings {    
    public static string[] ReservedPrefixes = { "_odbc" };
    private static string[] passwordProperties = new string[] { "CertificateStorePassword" , "FirewallPassword" , "OdaPassword" , "Password" , "ProxyPassword" , "PWD" , "SSLClientCertPassword" , "SSOPassword" };
    private static string[] secretProperties = new string[] { "APIToken" , "AuthKey" , "AuthToken" , "OAuthAccessToken" , "OAuthAccessTokenSecret" , "OAuthClientSecret" , "OAuthEncryptKey" , "OAuthRefreshToken" , "OAuthVerifier" , "OEMKey" , "PAT" , "PLI" , "SSLCert" , "SSLClientCert" , "SSLServerCert" , "SSOAppPassword" };
    private static string[] oauthProperties = { 
      "CloudId", 
      "OAuthAccessToken", 
      "OAuthAccessTokenSecret", 
      "OAuthExpiresIn", 
      "OAuthRefreshContext", 
      "OAuthRefreshToken", 
      "OAuthTokenTimestamp"};

    private static string[] emptyProperties = {};
    
    public static string BuildSuffix = @"9250";    
    public static string DatasourceKey = @"Jira";        
    public static string LicenseCode = @"BJDKA";
    public static string RegistryRoot = "EvdeFen.ODBC.JIRA";
    public static string DriverType = "odbc";
    public static string FullVersion = "24.0.9250.0";        
    public static string ProductTitle = "EvdeFen ODBC Driver for Jira 2024";    
    
    /// <summary>
    /// Builds and caches, under a lock, a comma-terminated list of the eight keywords that
    /// DriverMetadata.IsKnownKeyword checks. Because of the trailing comma, splitting on commas
    /// yields an empty last item.
    /// </summary>
    public static string GetKeywordList() {
      lock (keywordListLock) {
        if (keywordList == null)
          keywordList = "oauth,assignedid,select,insert,update,delete,orderby,bulkinsert,";
        return keywordList;
      }
    }

    private static string[] operators;    
    
    /// <summary>
    /// Lazily builds and caches the nine operators without taking a lock. Two threads on the first
    /// call may each build an array, but both hold the same values.
    /// </summary>
    public static string[] GetOperators() {
      if (operators == null) {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        list.Add("=");
        list.Add("!=");
        list.Add(">");
        list.Add(">=");
        list.Add("<");
        list.Add("<=");
        list.Add("AND");
        list.Add("OR");
        list.Add("BETWEEN");
        
        operators = list.ToArray();
      }
      
      return operators;
    }
    
    /// <summary>
    /// Returns null when the name is not in ProviderLookup.SourceNames or when its provider
    /// resolves to null.
    /// </summary>
    public static ProviderEntry GetSource(string name) {
      return ProviderLookup.FindProvider(name);
    }
    
    /// <summary>
    /// These getters return the stored arrays themselves rather than copies, so a change made by
    /// one caller is seen by all.
    /// </summary>
    public static string[] GetSecretProperties() {
      return secretProperties;
    }
    
    public static string[] GetPasswordProperties() {
      return passwordProperties;
    }
    
    /// <summary>
    /// Builds a new 24-element array: the 16 secret names at indexes 0–15, followed by the 8
    /// password names starting at index 16.
    /// </summary>
    public static string[] GetSecretAndPasswordProperties() {
      string[] all = new string[secretProperties.Length + passwordProperties.Length];
      Array.Copy(secretProperties, 0, all, 0, secretProperties.Length);
      Array.Copy(passwordProperties, 0, all, secretProperties.Length, passwordProperties.Length);
      return all;
    }

    public static string[] GetOAuthProperties(){
      return oauthProperties;
    }
    
    public static string[] GetEmptyProperties() {
      return emptyProperties;
    }
    
    public static void EnableFipsMode() {
      new ConfigWriter().v("UseFIPSCompliantAPI=true");
    }
    
    /// <summary>
    /// Tests the name against each query name in turn with ConnectionStringParser.tQ and returns
    /// the value for the first match. A name that matches none returns null, as does an SNO query
    /// whose call throws.
    /// </summary>
    public static string GetProductInfo(string name) {
      if (ConnectionStringParser.tQ("Product", name)) 
        return ProductTitle; 
		if (ConnectionStringParser.tQ("Edition", name))
				return DriverType;
		// This literal is separate from FullVersion, so changing that field does not change what a
		// "Version" query returns.
		if (ConnectionStringParser.tQ("Version", name))
				return "24.0.9250.0";
		if (ConnectionStringParser.tQ("Datasource", name))
				return DatasourceKey;
		if (ConnectionStringParser.tQ("NodeId", name))
				return HostInfo.I();
		if (ConnectionStringParser.tQ("HelpURL", name))
				return "https://docs.example/help/BJK/odbc/default.htm";
		if (ConnectionStringParser.tQ("SKU", name))
				return "BJK";
		if (ConnectionStringParser.tQ("Lang", name))
				return "en";
		if (ConnectionStringParser.tQ("License", name))
				return "";
		if (ConnectionStringParser.tQ("Location", name))
				return System.Reflection.Assembly.GetExecutingAssembly().Location;
		// This is the version of the running runtime, not the driver's version.
		if (ConnectionStringParser.tQ("Environment", name))
				return System.Environment.Version.ToString();
    if (ConnectionStringParser.tQ("DataSyncVersion", name))
      return "Standard";
    if (ConnectionStringParser.tQ("DataSyncCategory", name))
      return "Source";
    if (ConnectionStringParser.tQ("AppCfg", name))
      return "";
		if (ConnectionStringParser.tQ("DefaultLocation", name))
				return GetDefaultLocation();
		if (ConnectionStringParser.tQ("RealDB", name))
			return "false";
    if (ConnectionStringParser.tQ("MarketingCategory", name))
      return "popular,crm";
    if (ConnectionStringParser.tQ("WhiteLabel", name))
      return "false";
    if (ConnectionStringParser.tQ("SNO", name)) {
      try { return ResourceLoader.N(null, null, null); } catch(Exception) {
        return null;
      }
    }
      return null;
    }
    
    public static ConfigurationSet LoadConfiguration() { return ResourceLoader.N(); }
    
    static ProductSettings() { }
    
    /// <summary>
    /// The %APPDATA% token stays as literal text; it is not expanded here.
    /// </summary>
    private static string GetDefaultLocation() {
      return "%APPDATA%\\EvdeFen\\JIRA Data Provider\\Schema";
    }    
    
    private static object keywordListLock = new object();

    private static string keywordList;

    public static bool IsInitialized = true;
  }

  internal class ProviderLookup {
    /// <summary>
    /// SourceNames and providerKeys are parallel arrays of equal length: the name at index i
    /// selects the key at the same index, so both arrays must be edited together.
    /// </summary>
    public static readonly string[] SourceNames = new string[] { 
      "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
    
    private static readonly string[] providerKeys = new string[] { 
      "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};
    
    /// <summary>
    /// Scans SourceNames with a case-insensitive current-culture comparison. For example,
    /// "CloudHub" matches index 1, which selects key "datahubh" and
    /// PropertyMetadataProvider.Instance. A null or unknown name matches nothing and yields null.
    /// </summary>
    public static ProviderEntry FindProvider(string name){
      int index = -1;
      for (int i = 0; i < SourceNames.Length; i++) {
        if (SourceNames[i].Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
          index = i;
          break;
        }
      }
      if (index == -1)
        return null;
      
      ProviderBase provider = ResolveProvider(providerKeys[index]);
      if(provider == null) {
        return null;
      }
    
      return new ProviderEntry(provider);
    }
    
    /// <summary>
    /// Maps each of the eight keys to one singleton Instance; any other key returns null.
    /// </summary>
    private static ProviderBase ResolveProvider(string key) {
      if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return ConnectionPropertyMetadata.Instance;
    
      if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return PropertyMetadataProvider.Instance;
    
      if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return ConnectionMetadata.Instance;
      
      if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return PropertyMetadataTable.Instance;
      
      if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return ConnectionPropertyCatalog.Instance;

      if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return ConnectionPropertyCatalog2.Instance;

      if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return ConnectionPropertyCatalog3.Instance;
      
      if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase))
        return ConnectionPropertyMetadata2.Instance;

      return null;
    }
  }
}
