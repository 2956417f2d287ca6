/*
 * Holds fixed metadata for a driver and the lookups built on it. A exposes constant strings, a
 * sorted list of connection property names, and a feature set that is built lazily under a lock
 * and queried without regard to case. LK groups property-name lists, a cached capability string, a
 * cached operator array, and a name-keyed info lookup. Its r(string) calls LL.F, which finds a
 * target's position in one array, takes the handler key at the same position in a second array,
 * and wraps the resolved handler in a Gi. A.p and LK.r list the same 25 feature names in the same
 * order, so an edit to one is not reflected in the other.
 */
#pragma warning disable 1591

using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reflection;
using fpp240k;
using ZenraRa;

namespace fpp240k {
  static class A {
    public static readonly string r = "03.00.0000";

    public static readonly string Y = "03.50";

    public static readonly string n = "24.0.9175";

    public static readonly string B = "EvdeFen";

    public static readonly string v = B;

    public static readonly string L = "PostgreSQL";

    public static readonly string F = "01.00.0000";

    public static readonly string s = "PostgreSQL";

    public static readonly string K = "EvdeFen ODBC Driver for PostgreSQL";

    public static readonly string g = "EvdeFen ODBC Driver for PostgreSQL";

    public static readonly string nt = "PostgreSQL";

    public static readonly string m = "EvdeFen";

    public static readonly string nz = "evdefen.odbc.postgresql.ini";

    public static readonly bool T = false;

    public static readonly int h = -1;

    /// <summary>
    /// Holds the builder's Type object only; no builder instance is created here.
    /// </summary>
    public static readonly System.Type od = typeof(PostgreSQLConnectionStringBuilder);

    private static volatile System.Collections.Generic.Dictionary<string, bool> supportedFeatures = null;

    private static object featuresLock = new object();

    /// <summary>
    /// These 16 mixed-case names overlap LK's password and secret lists but do not match them; for
    /// example PWD, OEMKey and PLI appear only in LK.
    /// </summary>
    public static readonly string[] oq = new string[] { "AWSAccessKey", "AWSSecretKey", "FirewallPassword", "OAuthAccessToken", "OAuthClientSecret", "OAuthJWTCert", "OAuthJWTCertPassword", "OAuthRefreshToken", "OAuthVerifier", "Password", "SSHClientCert", "SSHClientCertPassword", "SSHPassword", "SSLClientCert", "SSLClientCertPassword", "SSLServerCert" } ;

    /// <summary>
    /// Because A has an explicit static constructor, vK.B("en") runs once, before the first use of
    /// any static member of A.
    /// </summary>
    static A() {
      vK.B("en");
    }

    /// <summary>
    /// Builds a new 128-entry array on every call, so a caller may change its copy without
    /// affecting others. Entries are lowercase and in ascending alphabetical order, so callers must
    /// lowercase a name before comparing it.
    /// </summary>
    public static string[] U() {
      return new string[128] { "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "cancelpendingstatement", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "supportunboundedcolumns", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "username", "validatestoredprocedureparameters", "webservertimeout" } ;
    }

    /// <summary>
    /// Uses double-checked locking. The first caller builds the dictionary under featuresLock, and
    /// later callers read it without locking. Every value is true, so only the presence of a key
    /// matters: p("OrderBy") lowercases to "orderby" and returns true, while p("pivot") returns
    /// false. A null argument throws at ToLower.
    /// </summary>
    public static bool p(string a) {
      if (supportedFeatures == null) {
        object sync = null;
        bool taken = false;
        try {
          // The ref flag records whether the lock was really taken, so the finally block releases
          // it only in that case.
          Monitor.Enter(sync = featuresLock, ref taken);
          // Checked again because another thread may have built the set while this one waited for
          // the lock.
          if (supportedFeatures == null) {
            System.Collections.Generic.Dictionary<string, bool> set = new System.Collections.Generic.Dictionary<string, bool>();
            set.Add("oauth", true);
            set.Add("joinsfull", true);
            set.Add("aggs", true);
            set.Add("count", true);
            set.Add("orderby", true);
            set.Add("limit", true);
            set.Add("like", true);
            set.Add("groupby", true);
            set.Add("groupbynorelation", true);
            set.Add("subqueriesfull", true);
            set.Add("having", true);
            set.Add("bulkinsert", true);
            set.Add("bulkupdate", true);
            set.Add("bulkdelete", true);
            set.Add("select", true);
            set.Add("insert", true);
            set.Add("update", true);
            set.Add("delete", true);
            set.Add("merge", true);
            set.Add("create", true);
            set.Add("alter", true);
            set.Add("drop", true);
            set.Add("multistatements", true);
            set.Add("multiplecats", true);
            set.Add("multipleschemas", true);
            // The field is assigned only after every key is added, so lock-free readers never see
            // a partly filled set.
            supportedFeatures = set;
          }

          return supportedFeatures.ContainsKey(a.ToLower());
        } finally {
          if (taken)
            Monitor.Exit(sync);
        }
      } else
        return supportedFeatures.ContainsKey(a.ToLower());
    }

    /// <summary>
    /// Any exception from T.R becomes an empty string. The value left in state after the call is
    /// discarded.
    /// </summary>
    public static string Q() {
      try {
        int state = 0;
        return fpp240k.T.R(15, typeof(A), ref state);
      } catch(Exception) {
        return "";
      }
    }
  }
}

namespace fpp240k {
  /// <summary>
  /// Static members only. Apart from qt and the public strings, the lists are exposed through
  /// accessor methods rather than directly.
  /// </summary>
  sealed class LK {
    public static string oy = "9175";

    public static string qa = "PostgreSQL";

    public static string qb = "FPDKA";

    public static string qd = "EvdeFen.ODBC.PostgreSQL";

    public static string qg = "odbc";

    public static string qh = "24.0.9175.0";

    public static string qj = "EvdeFen ODBC Driver for PostgreSQL 2024";

    public static string[] x = new string[] { "_odbc" } ;

    private static string[] passwordProperties = new string[] { "FirewallPassword", "OAuthJWTCertPassword", "OdaPassword", "Password", "PWD", "SSHClientCertPassword", "SSHPassword", "SSLClientCertPassword" } ;

    private static string[] secretProperties = new string[] { "AWSAccessKey", "AWSSecretKey", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSHClientCert", "SSLCert", "SSLClientCert", "SSLServerCert" } ;

    private static string[] oauthProperties = new string[] { "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp" } ;

    /// <summary>
    /// Empty but not null, so F() callers can iterate it without a null check.
    /// </summary>
    private static string[] extraProperties = new string[] {  } ;

    private static string[] operators = null;

    private static object syncRoot = new object();

    private static string capabilities = null;

    public static bool qt = true;

    /// <summary>
    /// Locks on every call, even after the string is cached. The string ends with a comma, so
    /// splitting it on ',' gives 26 parts, the last one empty.
    /// </summary>
    public static string r() {
      object sync = null;
      bool taken = false;
      try {
        Monitor.Enter(sync = syncRoot, ref taken);
        if (capabilities == null) {
          capabilities = "oauth,joinsfull,aggs,count,orderby,limit,like,groupby,groupbynorelation,subqueriesfull,having,bulkinsert,bulkupdate,bulkdelete,select,insert,update,delete,merge,create,alter,drop,multistatements,multiplecats,multipleschemas,";
        }

        return capabilities;
      } finally {
        if (taken)
          Monitor.Exit(sync);
      }
    }

    /// <summary>
    /// The first call builds a 15-entry array, and later calls return that same array. Multi-word
    /// operators such as "NOT LIKE" and "IS NOT NULL" are single entries, so a matcher must compare
    /// whole phrases, not single words.
    /// </summary>
    public static string[] Y() {
      if (operators == null) {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        list.Add("=");
        list.Add(">");
        list.Add("<");
        list.Add(">=");
        list.Add("<=");
        list.Add("<>");
        list.Add("!=");
        list.Add("LIKE");
        list.Add("NOT LIKE");
        list.Add("IN");
        list.Add("NOT IN");
        list.Add("IS NULL");
        list.Add("IS NOT NULL");
        list.Add("AND");
        list.Add("OR");
        operators = list.ToArray();
      }

      return operators;
    }

    /// <summary>
    /// Returns null when LL.F does not recognise the target or finds no handler for it.
    /// </summary>
    public static Gi r(string target) {
      Gi result = LL.F(target);
      return result;
    }

    /// <summary>
    /// Returns the stored array, not a copy, so a caller's writes are seen by every later caller; B
    /// and L behave the same way.
    /// </summary>
    public static string[] n() {
      return secretProperties;
    }

    public static string[] B() {
      return passwordProperties;
    }

    /// <summary>
    /// Copies both lists into a new 22-entry array: the 14 secret names fill indices 0–13 and the 8
    /// password names fill 14–21.
    /// </summary>
    public static string[] v() {
      string[] all = new string[secretProperties.Length + passwordProperties.Length];
      Array.Copy(secretProperties, 0, all, 0, secretProperties.Length);
      Array.Copy(passwordProperties, 0, all, secretProperties.Length, passwordProperties.Length);
      return all;
    }

    public static string[] L() {
      return oauthProperties;
    }

    public static string[] F() {
      return extraProperties;
    }

    /// <summary>
    /// Passes this fixed setting string to the w method of a freshly created er instance.
    /// </summary>
    public static void s() {
      new er().w("UseFIPSCompliantAPI=true");
    }

    /// <summary>
    /// Tests names in order and returns on the first match that vG.Yo reports. An unmatched name
    /// returns null. The "Version" branch repeats the literal held in qh, so both places must
    /// change together.
    /// </summary>
    public static string Y(string name) {
      if (vG.Yo("Product", name))
        return qj;
      else if (vG.Yo("Edition", name))
        return qg;
      else if (vG.Yo("Version", name))
        return "24.0.9175.0";
      else if (vG.Yo("Datasource", name))
        return qa;
      else if (vG.Yo("NodeId", name))
        return fpp240k.s.T();
      else if (vG.Yo("HelpURL", name))
        return "https://docs.example/help/FPK/odbc/default.htm";
      else if (vG.Yo("SKU", name))
        return "FPK";
      else if (vG.Yo("Lang", name))
        return "en";
      else if (vG.Yo("License", name))
        return "";
      else if (vG.Yo("Location", name))
        return System.Reflection.Assembly.GetExecutingAssembly().Location;
      else if (vG.Yo("Environment", name))
        return System.Environment.Version.ToString();
      else if (vG.Yo("DataSyncVersion", name))
        return "Starter";
      else if (vG.Yo("DataSyncCategory", name))
        return "Source,Destination";
      else if (vG.Yo("AppCfg", name))
        return "CHECK_COLUMN_SUPPORTED";
      else if (vG.Yo("DefaultLocation", name))
        return GetDefaultLocation();
      else if (vG.Yo("RealDB", name))
        return "true";
      else if (vG.Yo("MarketingCategory", name))
        return "database,relational";
      else if (vG.Yo("WhiteLabel", name))
        return "false";
      else if (vG.Yo("SNO", name)) {
        // Any exception from T.v makes the SNO lookup return null instead of throwing.
        try {
          return T.v(null, null, null);
        } catch (Exception) {
          return null;
        }
      } else
        return null;
    }

    public static LvM K() {
      return T.f();
    }

    /// <summary>
    /// Returns the path with %APPDATA% still unexpanded; nothing here substitutes the variable.
    /// </summary>
    static string GetDefaultLocation() {
      return "%APPDATA%\\EvdeFen\\PostgreSQL Data Provider\\Schema";
    }
  }

  /// <summary>
  /// Resolves a target name to a handler and wraps it, returning null at either failed step.
  /// </summary>
  class LL {
    public static readonly string[] r = new string[8] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" } ;

    /// <summary>
    /// Parallel to r: the target at position i uses the key at position i. For example, "cloudhub"
    /// at index 1 maps to "datahubh", and GetHandler resolves that to LH.r.
    /// </summary>
    static readonly string[] handlerKeys = new string[8] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" } ;

    /// <summary>
    /// Does a linear, culture-aware, case-insensitive search, so the first match wins. Tracing
    /// "SYNC": it matches index 3, takes key "synch", gets LD.r, and returns new Gi(LD.r).
    /// </summary>
    public static Gi F(string target) {
      int index = -1;
      for (int i = 0; i < r.Length; i++) {
        if (r[i].Equals(target, StringComparison.CurrentCultureIgnoreCase)) {
          index = i;
          break;
        }
      }

      if (index == -1) {
        return null;
      }

      // A null handler is still possible here if the static member that GetHandler returns is
      // itself null.
      Le handler = GetHandler(handlerKeys[index]);
      if (handler == null) {
        return null;
      }

      return new Gi(handler);
    }

    /// <summary>
    /// Every entry of handlerKeys has a branch, so the final null is reached only for keys outside
    /// that array.
    /// </summary>
    static Le GetHandler(string key) {
      if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return LN.F;
      } else if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return LH.r;
      } else if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return LO.r;
      } else if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return LD.r;
      } else if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return LJ.r;
      } else if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return Lf.r;
      } else if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return Lp.r;
      } else if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
        return Lv.K;
      } else {
        return null;
      }
    }
  }
}
