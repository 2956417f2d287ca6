/*
 * Holds the driver's fixed identity values, the list of connection property names, the names of
 * properties treated as secure, and a lookup for a small fixed set of keywords. Everything is
 * static, and the static constructor runs once, after the field initializers and before the class
 * is first used. The keyword set is built lazily on the first IsKnownKeyword call and is then
 * shared by all threads. The property name array is rebuilt on every call.
 */
using System;
using System.Collections.Generic;

namespace JiraConnector {
  internal static class DriverMetadata {    
    public static readonly string ProviderVersion = "03.00.0000";
    public static readonly string SchemaVersion = "03.50";
    public static readonly string BuildNumber = "24.0.9250";
    public static readonly string VendorName = "EvdeFen";
    /// <summary>
    /// Static initializers run in textual order, so VendorName is already assigned here; moving
    /// this line above VendorName would leave VendorAlias null.
    /// </summary>
    public static readonly string VendorAlias = VendorName;
    public static readonly string ProductCode = "JIRA";
    public static readonly string ConfigVersion = "01.00.0000";
    public static readonly string DataSourceName = "JIRA";
    public static readonly string DriverDisplayName = "EvdeFen ODBC Driver for Jira";
    public static readonly string DriverDescription = "EvdeFen ODBC Driver for Jira";
    public static readonly string ShortName = "Jira";
    public static readonly string Vendor = "EvdeFen";
    
    public static readonly string ConfigFileName = "evdefen.odbc.jira.ini";
    
    public static readonly bool IsEvaluation = false;
    
    public static readonly int UnsetValue = -1;
    
    public static readonly Type BuilderType = typeof(ZenraRa.JIRAConnectionStringBuilder);  
 
    /// <summary>
    /// Returns a new 132-element array on each call, so a caller may sort or change its copy
    /// without affecting other callers. The names are lowercase and in alphabetical order. The
    /// array size must change whenever an entry is added or removed, or the indexed writes will
    /// throw IndexOutOfRangeException or leave null slots.
    /// </summary>
    public static string[] GetConnectionPropertyNames() {
      string[] names;
      names = new string[132];
      names[0] = "allownormalizebitasbool";
      names[1] = "allowreadonlycolumnsinupdate";
      names[2] = "appendzerosuffixtodecimal";
      names[3] = "booleanasbit";
      names[4] = "booleancolumnsize";
      names[5] = "cachecommandtimeout";
      names[6] = "cachedbhaspoolingenabled";
      names[7] = "cacheoptions";
      names[8] = "cacheschema";
      names[9] = "cachestatusconnection";
      names[10] = "cachestatusprovider";
      names[11] = "cachetransactionsize";
      names[12] = "charset";
      names[13] = "checkpromptmode";
      names[14] = "class";
      names[15] = "clientculture";
      names[16] = "connecttimeout";
      names[17] = "contentbidiformatstr";
      names[18] = "convertdatetimetogmt";
      names[19] = "culture";
      names[20] = "customizeddefaultcatalogname";
      names[21] = "customizeddefaultschemaname";
      names[22] = "customizedlog";
      names[23] = "database";
      names[24] = "datestringformat";
      names[25] = "datetimestringformat";
      names[26] = "dbtable";
      names[27] = "defaultbinarysize";
      names[28] = "defaultcolumnsize";
      names[29] = "defaultdecimalprecision";
      names[30] = "defaultdecimalscale";
      names[31] = "defaultlongvarcharcolumnsize";
      names[32] = "defaulttimestampscale";
      names[33] = "disabletelemetry";
      names[34] = "driver";
      names[35] = "driverconfigonly";
      names[36] = "emptydatevalue";
      names[37] = "enabledscripttypes";
      names[38] = "enableexecspschemaonlyquery";
      names[39] = "enableloosecriteriaevaluation";
      names[40] = "enablemultipesyncs";
      names[41] = "enablepowerbicriteriamodifier";
      names[42] = "encalgo";
      names[43] = "enciv";
      names[44] = "enckey";
      names[45] = "enckeylen";
      names[46] = "excludeembeddedschemas";
      names[47] = "executestoredprocforschema";
      names[48] = "fetchsize";
      names[49] = "hideconnectionstringinlog";
      names[50] = "hidecustomerdatainexceptions";
      names[51] = "hideproperties";
      names[52] = "identifierquotestring";
      names[53] = "ignorepermissionserrors";
      names[54] = "ignoretypeerrors";
      names[55] = "ignoretypes";
      names[56] = "includesynonyms";
      names[57] = "invariantdecimalstring";
      names[58] = "jar";
      names[59] = "javatruststorepassword";
      names[60] = "javatruststorepath";
      names[61] = "javatruststoreprovider";
      names[62] = "javatruststoretype";
      names[63] = "jdbcdriverclassname";
      names[64] = "jdbcurl";
      names[65] = "logprefix";
      names[66] = "maxbinarysize";
      names[67] = "maxkeycolumnsize";
      names[68] = "maxprecision";
      names[69] = "metadatabidiformatstr";
      names[70] = "metadatasources";
      names[71] = "minimumdatetime";
      names[72] = "notifyusers";
      names[73] = "oauthencryptkey";
      names[74] = "oauthrefreshcontext";
      names[75] = "odadriverclass";
      names[76] = "odajndiname";
      names[77] = "odapassword";
      names[78] = "odapropertyconfigid";
      names[79] = "odaurl";
      names[80] = "odauser";
      names[81] = "oemkey";
      names[82] = "pli";
      names[83] = "preferreddateformats";
      names[84] = "preferredtimeformats";
      names[85] = "preloaddatalocation";
      names[86] = "prompt";
      names[87] = "providerpermissions";
      names[88] = "pwd";
      names[89] = "query";
      names[90] = "querycache";
      names[91] = "remarksreporting";
      names[92] = "replaceinvaliddateswithnull";
      names[93] = "replaceinvalidtypeswithnull";
      names[94] = "replaceinvalidvalueswithnull";
      names[95] = "replicateignoredeletederrors";
      names[96] = "replicateinterval";
      names[97] = "replicatestartdate";
      names[98] = "reportmetadataexceptions";
      names[99] = "returncatalog";
      names[100] = "returnschema";
      names[101] = "returnviewsastables";
      names[102] = "schemacacheduration";
      names[103] = "selectmethod";
      names[104] = "serialization.format";
      names[105] = "setbigstringtryclob";
      names[106] = "sqldbmsname";
      names[107] = "sslcert";
      names[108] = "ssopassword";
      names[109] = "ssoprovider";
      names[110] = "ssouser";
      names[111] = "supportaccesslinkedmode";
      names[112] = "supportenhancedsql";
      names[113] = "supportnativedatatype";
      names[114] = "supportscatalogsintabledefinitions";
      names[115] = "supportsschemasintabledefinitions";
      names[116] = "testpooledconnection";
      names[117] = "throwskeynotfound";
      names[118] = "timestringformat";
      names[119] = "tokenstorecontext";
      names[120] = "transactionasbatch";
      names[121] = "uid";
      names[122] = "usecacheinaccesslinkedmode";
      names[123] = "usecolumnlabelascolumnname";
      names[124] = "useinternalsecurityapi";
      names[125] = "useplatformsslvalidator";
      names[126] = "useragent";
      names[127] = "username";
      names[128] = "userviewsschemaname";
      names[129] = "usesso";
      names[130] = "validatestoredprocedureparameters";
      names[131] = "webservertimeout";
      return names;
    }
    
    /// <summary>
    /// Reports whether a keyword is in the fixed set of eight. It compares after ToLower with the
    /// current culture, so "OrderBy" becomes "orderby" and returns true, while "order by" returns
    /// false. A null keyword throws NullReferenceException.
    /// </summary>
    public static bool IsKnownKeyword(string keyword) {
      // Fast path without the lock: once the set has been published through the volatile field,
      // later calls only read it.
      if (keywords != null)
        return keywords.ContainsKey(keyword.ToLower());
      lock (keywordsLock) {
        // Checked again inside the lock because another thread may have built and published the
        // set between the first check and taking the lock.
        if (keywords == null) {
          // The dictionary serves as a set: only its keys matter and every value is true. These
          // eight keys are the same ones listed in ProductSettings.GetKeywordList.
          Dictionary<string, bool> set = new Dictionary<string, bool>();
          set.Add("oauth", true);
          set.Add("assignedid", true);
          set.Add("select", true);
          set.Add("insert", true);
          set.Add("update", true);
          set.Add("delete", true);
          set.Add("orderby", true);
          set.Add("bulkinsert", true);
          // Assigned only after all eight Add calls finish, so a thread on the fast path never
          // sees a partly filled dictionary.
          keywords = set;
        }
        return keywords.ContainsKey(keyword.ToLower());
      }
    }
    
    /// <summary>
    /// Any exception from ResourceLoader.b is caught and turned into an empty string, so callers
    /// get "" both for an empty result and for a failure. The position starts at 0, and its updated
    /// value is discarded.
    /// </summary>
    public static string ReadResourceString() {
      int position = 0;
      try { return ResourceLoader.b(13, typeof(DriverMetadata), ref position); } catch (Exception) { }
      return "";
    }    
    /// <summary>
    /// volatile makes the assignment in IsKnownKeyword visible to threads that read outside the
    /// lock, working with keywordsLock for the double-checked initialization.
    /// </summary>
    private static volatile Dictionary<string, bool> keywords = null;    
    private static object keywordsLock = new object();
    
    /// <summary>
    /// A fixed list of 17 names in mixed case, kept apart from the secret and password arrays in
    /// ProductSettings. For example, PWD and OEMKey appear there but not here, and a name added to
    /// one list does not reach the other.
    /// </summary>
    public static readonly string[] SecureKeys = { 
      "APIToken", 
      "AuthKey", 
      "AuthToken", 
      "CertificateStorePassword", 
      "FirewallPassword", 
      "OAuthAccessToken", 
      "OAuthAccessTokenSecret", 
      "OAuthClientSecret", 
      "OAuthRefreshToken", 
      "OAuthVerifier", 
      "Password", 
      "PAT", 
      "ProxyPassword", 
      "SSLClientCert", 
      "SSLClientCertPassword", 
      "SSLServerCert", 
      "SSOAppPassword"
    };

    /// <summary>
    /// Runs once, after all the static field initializers above and before any static member is
    /// first accessed, and passes "en" to LocaleSetup.m.
    /// </summary>
    static DriverMetadata() { LocaleSetup.m("en"); }
  }
}
