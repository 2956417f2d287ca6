/*
 * Holds fixed identity strings for the driver and static lookups built alongside them: the
 * recognised connection-string keys, the set of command keywords, the license text and the names
 * of settings whose values are sensitive. Command keywords are built lazily once under a lock, and
 * after that they are read without it. The static constructor sets the message language to English
 * before the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace App.ConnectionMetadata {
  internal static class ProviderInfo {
    public static readonly string BuildVersion = "03.00." + "0000";
    public static readonly string SpecVersion = "03.50";
    public static readonly string ProductVersion = "24.0." + "9175";
    public static readonly string VendorName = "EvdeFen";
    /// <summary>
    /// Static fields initialise in textual order, so VendorName must stay declared above this line
    /// or CompanyName would read null.
    /// </summary>
    public static readonly string CompanyName = VendorName;
    public static readonly string ProviderName = "SAPGateway";
    public static readonly string ConfigVersion = "01.00." + "0000";
    public static readonly string ServiceName = "SAPGateway";
    public static readonly string DisplayName = "EvdeFen ODBC Driver for SAP Gateway";
    public static readonly string ProductName = "EvdeFen ODBC Driver for SAP Gateway";
    public static readonly string ShortName = "SAP Gateway";
    public static readonly string Publisher = "EvdeFen";
    public static readonly string ConfigFileName = "evdefen.odbc.sapgateway.ini";
    public static readonly bool IsDebugBuild = false;
    public static readonly int DefaultIndex = -1;
    /// <summary>
    /// Exposed as a Type value only; nothing in this class creates an instance of it.
    /// </summary>
    public static readonly Type BuilderType = typeof(ZenraRa.SAPGatewayConnectionStringBuilder);
    /// <summary>
    /// volatile so that a thread taking the unlocked path in IsCommandKeyword sees the fully built
    /// dictionary once the reference is published.
    /// </summary>
    private static volatile Dictionary<string, bool> commandKeywords;
    private static object syncRoot = new object();

    /// <summary>
    /// Runs once, before the first use of any static member, after the field initialisers above
    /// have run.
    /// </summary>
    static ProviderInfo() {
      MessageFormatter.SetLanguage("en");
    }

    /// <summary>
    /// Returns a newly allocated array on each call, so one caller changing it does not affect
    /// another. Every entry is lowercase, so a key must be lowercased before it is compared against
    /// this list.
    /// </summary>
    public static string[] GetConnectionKeys() {
      string[] result = new string[] {
        "allownormalizebitasbool",
        "allowreadonlycolumnsinupdate",
        "appendzerosuffixtodecimal",
        "booleanasbit",
        "booleancolumnsize",
        "cachecommandtimeout",
        "cachedbhaspoolingenabled",
        "cacheoptions",
        "cacheschema",
        "cachestatusconnection",
        "cachestatusprovider",
        "cachetransactionsize",
        "charset",
        "checkpromptmode",
        "class",
        "clientculture",
        "connecttimeout",
        "contentbidiformatstr",
        "convertdatetimetogmt",
        "culture",
        "customizeddefaultcatalogname",
        "customizeddefaultschemaname",
        "customizedlog",
        "database",
        "datestringformat",
        "datetimestringformat",
        "dbtable",
        "defaultbinarysize",
        "defaultcolumnsize",
        "defaultdecimalprecision",
        "defaultdecimalscale",
        "defaultlongvarcharcolumnsize",
        "defaulttimestampscale",
        "disabletelemetry",
        "driver",
        "driverconfigonly",
        "emptydatevalue",
        "enabledscripttypes",
        "enableexecspschemaonlyquery",
        "enableloosecriteriaevaluation",
        "enablemultipesyncs",
        "enablepowerbicriteriamodifier",
        "encalgo",
        "enciv",
        "enckey",
        "enckeylen",
        "excludeembeddedschemas",
        "executestoredprocforschema",
        "fetchsize",
        "hideconnectionstringinlog",
        "hidecustomerdatainexceptions",
        "hideproperties",
        "identifierquotestring",
        "ignoretypeerrors",
        "ignoretypes",
        "includesynonyms",
        "invariantdecimalstring",
        "jar",
        "javatruststorepassword",
        "javatruststorepath",
        "javatruststoreprovider",
        "javatruststoretype",
        "jdbcdriverclassname",
        "jdbcurl",
        "logprefix",
        "maxbinarysize",
        "maxkeycolumnsize",
        "maxprecision",
        "maxthreads",
        "metadatabidiformatstr",
        "metadatasources",
        "minimumdatetime",
        "oauthencryptkey",
        "oauthrefreshcontext",
        "odadriverclass",
        "odajndiname",
        "odapassword",
        "odapropertyconfigid",
        "odaurl",
        "odauser",
        "oemkey",
        "pli",
        "preferreddateformats",
        "preferredtimeformats",
        "preloaddatalocation",
        "prompt",
        "providerpermissions",
        "pwd",
        "query",
        "querycache",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replaceinvalidvalueswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "reportmetadataexceptions",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "schemacacheduration",
        "selectmethod",
        "serialization.format",
        "setbigstringtryclob",
        "sourceauthenticationheaders",
        "sqldbmsname",
        "sslcert",
        "supportaccesslinkedmode",
        "supportenhancedsql",
        "supportnativedatatype",
        "supportscatalogsintabledefinitions",
        "supportsschemasintabledefinitions",
        "testpooledconnection",
        "throwskeynotfound",
        "timestringformat",
        "tokenstorecontext",
        "transactionasbatch",
        "uid",
        "usecacheinaccesslinkedmode",
        "usecolumnlabelascolumnname",
        "useinternalsecurityapi",
        "useplatformsslvalidator",
        "useragent",
        "username",
        "userviewsschemaname",
        "validatestoredprocedureparameters",
        "webservertimeout"
      };
      return result;
    }

    public static bool IsCommandKeyword(string keyword) {
      bool result;
      // Fast path without the lock once the set exists. The keyword is lowercased because every
      // entry is stored lowercase, and a null keyword throws at ToLower.
      if (commandKeywords != null) {
        result = commandKeywords.ContainsKey(keyword.ToLower());
      } else {
        bool lockTaken = false;
        try {
          Monitor.Enter(syncRoot, ref lockTaken);
          // Re-checked under the lock because another thread may have built the set between the
          // unlocked check and acquiring the lock.
          if (commandKeywords != null) {
            return commandKeywords.ContainsKey(keyword.ToLower());
          }
          if (commandKeywords == null) {
            // Filled completely in a local before it is assigned to the field, so the unlocked
            // path never sees a partly populated dictionary. Only the keys are consulted; the bool
            // values are never read.
            Dictionary<string, bool> set = new Dictionary<string, bool>();
            set.Add("select", true);
            set.Add("insert", true);
            set.Add("update", true);
            set.Add("delete", true);
            set.Add("bulkinsert", true);
            set.Add("bulkupdate", true);
            set.Add("bulkdelete", true);
            set.Add("orderby", true);
            set.Add("count", true);
            set.Add("offset", true);
            set.Add("limit", true);
            commandKeywords = set;
          }
          result = commandKeywords.ContainsKey(keyword.ToLower());
        } finally {
          // lockTaken guards Exit so the monitor is released only if Enter actually acquired it,
          // even when an exception is thrown inside.
          if (lockTaken) {
            Monitor.Exit(syncRoot);
          }
        }
      }
      return result;
    }

    public static string GetLicenseText() {
      string result;
      try {
        // Passed by reference to LicenseManager.GetText; its value afterwards is ignored.
        int gg = 0;
        result = LicenseManager.GetText(14, typeof(ProviderInfo), ref gg);
      } 
      catch (Exception) {
        result = "";
      }
      return result;
    }

    /// <summary>
    /// These names use mixed case, unlike the lowercase list returned by GetConnectionKeys.
    /// </summary>
    public static readonly string[] SensitiveKeys = new string[] {
      "APIKey",
      "FirewallPassword",
      "OAuthAccessToken",
      "OAuthClientSecret",
      "OAuthRefreshToken",
      "OAuthVerifier",
      "Password",
      "PKCEVerifier",
      "ProxyPassword",
      "SSLServerCert"
    };
  }
}
