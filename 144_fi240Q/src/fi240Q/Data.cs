/*
 * Holds fixed metadata for an ODBC driver for Apache Hive: identity strings, connection property
 * names, lists of sensitive property names, supported SQL capability names and comparison
 * operators. R and s fill their fields once in static constructors. Capability data and the
 * operator list are built on first use and cached. N.B maps a short integration name to a handler
 * through two arrays that line up by index, then through GetHandler to a static handler instance,
 * which it wraps in a new LA.
 */
using System;
using System.Reflection;

using ZenraRa;

namespace fi240Q {
/// <summary>
/// Read-only driver identity values, set once when the type is first touched, plus a lazily built
/// capability set queried through g.
/// </summary>
internal static class R {
  public static readonly String B;
  public static readonly String O;
  public static readonly String F;
  public static readonly String h;
  public static readonly String C;
  public static readonly String I;
  public static readonly String K;
  public static readonly String t;
  public static readonly String d;
  public static readonly String G;
  public static readonly String j;
  public static readonly String ec;
  public static readonly String P;
  public static readonly Boolean x;
  public static readonly Int32 ef;
  public static readonly Type A;
  /// <summary>
  /// Stays null until the first call to g. Keys are lowercase and only their presence matters,
  /// since every value is true.
  /// </summary>
  private static System.Collections.Generic.Dictionary<String, Boolean> capabilities;
  private static Object capabilitiesLock;
  public static readonly String[] N;

  static R() {
    B = "03.00.0000";
    O = "03.50";
    F = "24.0.9175";
    h = "EvdeFen";
    // C is copied from h, so both fields always hold the same string.
    C = h;
    I = "ApacheHive";
    K = "01.00.0000";
    t = "ApacheHive";
    d = "EvdeFen ODBC Driver for Apache Hive";    
    G = "EvdeFen ODBC Driver for Apache Hive";  
    j = "Apache Hive";
    ec = "EvdeFen";
    P = "evdefen.odbc.apachehive.ini";
    x = false;
    ef = -1;
    A = typeof(ZenraRa.ApacheHiveConnectionStringBuilder); 
    capabilitiesLock = new Object();
    // Nine names. This list differs from s.passwordProperties and s.keyProperties, which include
    // names such as PWD, OEMKey and OdaPassword that are not here.
    N = new String[] { "FirewallPassword", "Password", "ProxyPassword", "SSHClientCert", "SSHClientCertPassword", "SSHPassword", "SSLClientCert", "SSLClientCertPassword", "SSLServerCert" };
	// Called last in the static constructor, after every field of R has been assigned.
	GC.y("en"); 
  }
  /// <summary>
  /// Builds a new array on every call, so a caller may change the returned array without affecting
  /// later calls. Every name is lowercase.
  /// </summary>
  public static String[] V() { 
    String[] properties = { "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "detectview", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "enableprimarykeys", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hasdiscoveryfromzookeeper", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "kerberosintermediatekdchosts", "kerberosintermediatekdcports", "kerberosintermediaterealms", "kerberosusetcp", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxsqllength", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "resultqueuesize", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinsertselectsyntax", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout", "zookeepertimeout" };
    return properties; 
  }
  /// <summary>
  /// Uses double-checked locking: the unlocked test serves every call after the first, and the
  /// recheck inside the lock stops a second thread from rebuilding the set. The input is lowercased
  /// before lookup, so g("OrderBy") finds "orderby" and returns true, while g("window") returns
  /// false. A null argument throws at ToLower.
  /// </summary>
  public static Boolean g(String capability) { 
    if (capabilities != null) {
      return capabilities.ContainsKey(capability.ToLower()); 
    }
    lock (capabilitiesLock) {
      if (capabilities != null) {
        return capabilities.ContainsKey(capability.ToLower()); 
      }
      if (capabilities == null) {
        // The set is filled in a local dictionary and only then assigned to the field, so a reader
        // on the unlocked path never sees it half built.
        System.Collections.Generic.Dictionary<String, Boolean> loaded = new System.Collections.Generic.Dictionary<String, Boolean>();
        loaded.Add("aggs", true);
        loaded.Add("count", true);
        loaded.Add("countdistinct", true);
        loaded.Add("having", true);
        loaded.Add("orderby", true);
        loaded.Add("limit", true);
        loaded.Add("like", true);
        loaded.Add("distinct", true);
        loaded.Add("groupby", true);
        loaded.Add("jsonextract", true);
        loaded.Add("xmlextract", true);
        loaded.Add("select", true);
        loaded.Add("insert", true);
        loaded.Add("update", true);
        loaded.Add("detele", true);
        loaded.Add("bulkinsert", true);
        loaded.Add("bulkdelete", true);
        loaded.Add("joins", true);
        loaded.Add("innerjoins", true);
        loaded.Add("outerjoins", true);
        loaded.Add("fullouterjoin", true);
        loaded.Add("crossjoins", true);
        loaded.Add("commajoins", true);
        loaded.Add("subqueries", true);
        loaded.Add("multipleschemas", true);
        capabilities = loaded;
      }
      return capabilities.ContainsKey(capability.ToLower()); 
    }
  }
  /// <summary>
  /// Asks U.t for a value, passing 15, this type and a position that starts at 0. Any exception is
  /// swallowed and turned into an empty string.
  /// </summary>
  public static String T() {
    try {
        int position = 0;
      return U.t(15, typeof(R), ref position); 
    } catch(Exception) {
    }
    return ""; 
  }
}

/// <summary>
/// Product strings and property-name tables. Its string fields are public and writable, so K
/// returns whatever value they hold at the time of the call.
/// </summary>
internal sealed class s {
  public static String B;
  public static String O;
  public static String F;
  public static String h;
  public static String C;
  public static String I;
  public static String eg;
  public static String[] E;

  private static String[] passwordProperties;
  private static String[] keyProperties;
  private static String[] otherProperties;
  private static String[] additionalProperties;
  private static String[] operators;
  private static Object sqlCapabilitiesLock;
  /// <summary>
  /// Stays null until the first call to Q(); after that it is returned as is.
  /// </summary>
  private static String sqlCapabilities;
  public static Boolean fh;

  static s() {
    B = "9175";
    O = "Apache Hive";
    F = "FIDKA";
    h = "EvdeFen.ODBC.ApacheHive";
    C = "odbc";
    I = "24.0.9175.0";
    eg = "EvdeFen ODBC Driver for Apache Hive 2024";
    E = new String[] { "_odbc" };
    passwordProperties = new String[] { "FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD", "SSHClientCertPassword", "SSHPassword", "SSLClientCertPassword" };
    keyProperties = new String[] { "OAuthEncryptKey", "OEMKey", "PLI", "SSHClientCert", "SSLCert", "SSLClientCert", "SSLServerCert" };
    otherProperties = new String[0];
    additionalProperties = new String[0];
    sqlCapabilitiesLock = new Object();
    fh = true;
  }

  /// <summary>
  /// Unlike R.g, takes the lock on every call. The list has the same 25 names as R.g's set, each
  /// followed by a comma. Split(',') therefore yields 26 items, and the last one is empty.
  /// </summary>
  public static String Q() {
    lock(sqlCapabilitiesLock) {
      if (sqlCapabilities == null) {
        sqlCapabilities = "aggs,count,countdistinct,having,orderby,limit,like,distinct,groupby,jsonextract,xmlextract,select,insert,update,detele,bulkinsert,bulkdelete,joins,innerjoins,outerjoins,fullouterjoin,crossjoins,commajoins,subqueries,multipleschemas,";
      }
      return sqlCapabilities;
    }
  }
  /// <summary>
  /// Built without a lock, so two threads may each build a list on first use. Both lists are equal,
  /// and whichever is stored last is kept. "NOT IN" is a single entry.
  /// </summary>
  public static String[] K() { 
    if (operators == null) {
      System.Collections.Generic.List<String> list = new System.Collections.Generic.List<String>();
      list.Add("=");
      list.Add(">");
      list.Add("<");
      list.Add(">=");
      list.Add("<=");
      list.Add("<>");
      list.Add("!=");
      list.Add("LIKE");
      list.Add("IN");
      list.Add("NOT IN");
      list.Add("AND");
      list.Add("OR");
      operators = list.ToArray();
    }
    return operators; 
  }
  /// <summary>
  /// Passes the name straight to N.B, so it returns null for an unknown name or a missing handler.
  /// </summary>
  public static LA Q(String name) { 
    LA result = fi240Q.N.B(name); 
    return result; 
  }
  /// <summary>
  /// Returns the shared static array itself, so changing it alters what every later call sees.
  /// </summary>
  public static String[] e() { 
    String[] result = keyProperties; 
    return result; 
  }
  /// <summary>
  /// Returns the shared static array itself, not a copy.
  /// </summary>
  public static String[] l() { 
    String[] result = passwordProperties; 
    return result; 
  }
  /// <summary>
  /// Always returns a new array: the 7 key names first, then the 8 password names, 15 in all. For
  /// example, index 7 holds "FirewallPassword".
  /// </summary>
  public static String[] T() { 
    String[] result = new String[(keyProperties.Length + passwordProperties.Length)];
    System.Array.Copy(keyProperties, 0, result, 0, keyProperties.Length);
    System.Array.Copy(passwordProperties, 0, result, keyProperties.Length, passwordProperties.Length);
    return result; 
  }
  /// <summary>
  /// Returns an empty array, never null.
  /// </summary>
  public static String[] W() { 
    String[] result = otherProperties; 
    return result; 
  }
  /// <summary>
  /// Returns an empty array, never null.
  /// </summary>
  public static String[] i() { 
    String[] result = additionalProperties; 
    return result; 
  }
  /// <summary>
  /// Passes one setting string to A on a new FK instance, which is not kept afterwards.
  /// </summary>
  public static void N() {
    new FK().A("UseFIPSCompliantAPI=true"); 
  }
  /// <summary>
  /// Checks the key against each fixed name in turn through jF.on, and the first match decides the
  /// result. Some names return fields (Product gives eg, Edition gives C, Datasource gives O),
  /// while others return literals. An unknown key returns null, but License returns an empty
  /// string, which is not null.
  /// </summary>
  public static String K(String key) {
    if (jF.on("Product", key)) {
      return eg;
    }
    if (jF.on("Edition", key)) {
      return C;
    }
    if (jF.on("Version", key)) {
      return "24.0.9175.0";
    }
    if (jF.on("Datasource", key)) {
      return O;
    }
    if (jF.on("NodeId", key)) {
      return fi240Q.W.K();
    }
    if (jF.on("HelpURL", key)) {
      return "https://docs.example/help/FIK/odbc/default.htm";
    }
    if (jF.on("SKU", key)) {
      return "FIK";
    }
    if (jF.on("Lang", key)) {
      return "en";
    }
    if (jF.on("License", key)) {
      return "";
    }
    if (jF.on("Location", key)) {
      // The path of the assembly that contains this code.
      return System.Reflection.Assembly.GetExecutingAssembly().Location;
    }
    if (jF.on("Environment", key)) {
      // Environment.Version gives the common language runtime version, not the operating system
      // version.
      return Environment.Version.ToString();
    }
    if (jF.on("DataSyncVersion", key)) {
      return "Standard";
    }
    if (jF.on("DataSyncCategory", key)) {
      return "Source";
    }
    if (jF.on("AppCfg", key)) {
      return "CHECK_COLUMN_SUPPORTED";
    }
    if (jF.on("DefaultLocation", key)) {
      return GetDefaultLocation();
    }
    if (jF.on("RealDB", key)) {
      return "false";
    }
    if (jF.on("MarketingCategory", key)) {
      return "database,datawarehouse";
    }
    if (jF.on("WhiteLabel", key)) {
      return "false";
    }
    // An exception from U.u becomes null, so callers cannot tell a failed lookup from an unknown
    // key.
    if (jF.on("SNO", key)) {
      try {
        return U.u(null, null, null);
      }
      catch (Exception) {
        return null;
      }
    }
    return null;
  }
  /// <summary>
  /// Forwards to U.G.
  /// </summary>
  public static OGM r() {
    OGM result = U.G();
    return result;
  }
  /// <summary>
  /// The environment variable in the returned string is not expanded.
  /// </summary>
  private static String GetDefaultLocation() {
    String location = @"%APPDATA%\CData\ApacheHive Data Provider\Schema";
    return location;
  }
}

/// <summary>
/// fn and handlerKeys line up by index and both have 8 entries. For example, "sync" is at index 3
/// and maps to "synch", and "cloudhub" maps to "datahubh".
/// </summary>
internal class N {
  public static readonly String[] fn;
  private static readonly String[] handlerKeys;

  static N() {
    fn = new String[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
    handlerKeys = new String[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };
  }

  /// <summary>
  /// Searches fn in a straight line, ignoring case under the current culture. An unknown name gives
  /// null. A match takes the key at the same index, looks up its handler, and wraps that handler in
  /// a new LA on each call.
  /// </summary>
  public static LA B(String name) {
    int index = -1;
    for(int position = 0; position < fn.Length; position++) {
      if (fn[position].Equals(name, System.StringComparison.CurrentCultureIgnoreCase)) {
        index = position;
        break;
      }
    }
    if (index == -1) {
      return null;
    }
    Y handler = GetHandler(handlerKeys[index]);
    if (handler == null) {
      return null;
    }
    return new LA(handler);
  }
  /// <summary>
  /// Every key in handlerKeys has a branch here, so through B this returns null only when the
  /// matching static member is itself null.
  /// </summary>
  private static Y GetHandler(String key) {
    if ("ado".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return x.B;
    }
    if ("datahubh".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return Z.B;
    }
    if ("odatah".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return OB.l;
    }
    if ("synch".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return OO.B;
    }
    if ("connector".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return OF.B;
    }
    if ("xls".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return Oh.B;
    }
    if ("rssis".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return OC.B;
    }
    if ("bt".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
      return OI.B;
    }
    return null;
  }
}
}
