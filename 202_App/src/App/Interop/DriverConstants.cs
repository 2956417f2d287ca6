/*
 * Holds the driver's fixed identity strings, the full set of setting names it recognizes, the
 * names whose values are treated as secure, and a lazily built keyword set. Every member is
 * static, so the first use of any of them runs the field initializers in textual order and then
 * the static constructor, which sets up culture handling once. IsReservedKeyword builds its
 * dictionary on the first call under a lock and publishes it through a volatile field, and later
 * calls read it without locking. GetLocalizedString wraps a resource lookup so that a failure
 * gives an empty string instead of an exception.
 */
using System;
using System.Collections.Generic;

namespace App.Interop
{
  internal static class DriverConstants
  {
    public static readonly string SchemaVersion = "03.00.0000";
    public static readonly string ProtocolVersion = "03.50";
    public static readonly string ProductVersion = "24.0.9175";
    public static readonly string VendorName = "EvdeFen";
    /// <summary>
    /// Field initializers run in textual order, so VendorName must stay declared above this line;
    /// if it moved below, DefaultEdition would copy VendorName while it is still null.
    /// </summary>
    public static readonly string DefaultEdition = VendorName;
    public static readonly string ProviderName = "D365BusinessCentral";
    public static readonly string ComponentVersion = "01.00.0000";
    public static readonly string ShortName = "D365BusinessCentral";
    public static readonly string ProductDisplayName = "EvdeFen ODBC Driver for Microsoft Dynamics 365 Business Central";
    public static readonly string ProductDescription = "EvdeFen ODBC Driver for Microsoft Dynamics 365 Business Central";
    public static readonly string PlatformName = "Microsoft Dynamics 365 Business Central";
    public static readonly string Publisher = "EvdeFen";
    public static readonly string SettingsFileName = "evdefen.odbc.d365businesscentral.ini";
    public static readonly bool IsEnabledByDefault = false;
    public static readonly int UnsetValue = -1;

    public static readonly Type ConnectionStringBuilderType =
      typeof(ZenraRa.D365BusinessCentralConnectionStringBuilder);

    /// <summary>
    /// These are eleven setting names treated as secure. The set differs from DriverMetadata's
    /// hidden and password lists: it lacks OAuthEncryptKey, PWD, OdaPassword, OEMKey, PLI and
    /// SSLCert, so editing one list does not change the other.
    /// </summary>
    public static readonly string[] SecureProperties = new string[] {
            "AccessKey",
            "FirewallPassword",
            "OAuthAccessToken",
            "OAuthClientSecret",
            "OAuthJWTCert",
            "OAuthJWTCertPassword",
            "OAuthRefreshToken",
            "OAuthVerifier",
            "Password",
            "ProxyPassword",
            "SSLServerCert",
        };

    /// <summary>
    /// An explicit static constructor runs once, after all the field initializers above and before
    /// any member is first used, so culture setup always comes before the first call into this
    /// class.
    /// </summary>
    static DriverConstants()
    {
      CultureSetup.Initialize("en");
    }

    /// <summary>
    /// A fresh array is built on every call, so a caller may sort or edit its copy without
    /// affecting anyone else. Every entry is lower-case, and one entry, serialization.format, keeps
    /// a dot, so a case-sensitive comparison only matches lower-case input.
    /// </summary>
    public static string[] GetKnownProperties()
    {
      return new string[]{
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
                "scope",
                "selectmethod",
                "serialization.format",
                "setbigstringtryclob",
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
                "url",
                "usecacheinaccesslinkedmode",
                "usecolumnlabelascolumnname",
                "useinternalsecurityapi",
                "useplatformsslvalidator",
                "useragent",
                "username",
                "userviewsschemaname",
                "validatestoredprocedureparameters",
                "webservertimeout",
        };
    }

    /// <summary>
    /// Returns true for the same thirteen tokens that DriverMetadata.GetFeatureList joins with
    /// commas. The input is lower-cased first, so 'OrderBy' becomes 'orderby' and is found. The
    /// keyword must not be null, because ToLower is called on it.
    /// </summary>
    public static bool IsReservedKeyword(string keyword)
    {
      // This is double-checked initialization. The unlocked test skips the lock once the map
      // exists, and the second test inside the lock stops two threads that both saw null from each
      // building and assigning a map.
      if (keywordSupportMap == null)
      {
        lock (keywordSupportMapLock)
        {
          if (keywordSupportMap == null)
          {
            // The dictionary is filled completely in a local variable and only then assigned, so a
            // thread reading the volatile field without the lock never sees a half-filled map.
            Dictionary<string, bool> set = new Dictionary<string, bool>();
            set.Add("oauth", true);
            set.Add("assignedid", true);
            set.Add("like", true);
            set.Add("select", true);
            set.Add("insert", true);
            set.Add("update", true);
            set.Add("delete", true);
            set.Add("bulkinsert", true);
            set.Add("bulkupdate", true);
            set.Add("bulkdelete", true);
            set.Add("limit", true);
            set.Add("offset", true);
            set.Add("orderby", true);
            keywordSupportMap = set;
          }
        }
      }

      return (keywordSupportMap.ContainsKey(keyword.ToLower()));
    }

    /// <summary>
    /// Any exception from the resource lookup is caught and returned as an empty string, so callers
    /// cannot tell a failed lookup from an empty resource.
    /// </summary>
    public static string GetLocalizedString()
    {
      try
      {
        // index starts at 0 and is passed by ref, so GetString may advance it; the updated value
        // is not read afterwards.
        int index = 0;
        return RuntimeHelper.GetString(14, typeof(DriverConstants), ref index);
      }
      catch (Exception)
      {
        return "";
      }
    }

    /// <summary>
    /// This field stays null until the first IsReservedKeyword call. Being volatile, the write of
    /// the finished map becomes visible to threads that read it without taking the lock.
    /// </summary>
    private static volatile Dictionary<string, bool> keywordSupportMap;
    /// <summary>
    /// This is a private object used only for locking, so no code outside this class can hold this
    /// lock and delay initialization.
    /// </summary>
    private static readonly object keywordSupportMapLock = new object();
  }
}
