/*
 * Holds a provider's connection options as typed fields, and lets callers reset, list, recognise,
 * read, write and canonicalise them by name, or copy them into a HeaderCollection. The five
 * name-driven methods (ResetSetting, IsKnownSetting, TryGetSetting, SetSetting, GetCanonicalName)
 * test the caller's name against the same 69 settings, in the same order, and stop at the first
 * one for which B.Compare returns zero. An unknown name falls through to false, an empty string or
 * no change. Three spellings are used: spaced display names, compact names, and lowercase compact
 * keys. GetCanonicalName turns the first two into the display form. Each default is written twice,
 * once in ResetToDefaults and once in ResetSetting, so the two copies must be kept identical.
 */
using System;
using System.Collections.Generic;

namespace ProviderSettings
{
    /// <summary>
    /// The "Readonly" setting is stored in field U; every other setting is stored in a field named
    /// after it. Adding a setting means touching all eight overrides here: both default lists, the
    /// name list, both name checks, the getter, the setter and FillMissingSettings. A setting left
    /// out of any one of them becomes invisible to that operation while still working in the
    /// others.
    /// </summary>
    internal sealed class ConnectionSettings : SettingsBase
    {

      /// <summary>
      /// Puts all 69 fields back to their defaults in one pass, with no name matching. ResetSetting
      /// repeats each of these literals for a single setting, so a default changed here must also
      /// be changed there, or a full reset and a per-name reset will disagree. No string field is
      /// left null, and FillMissingSettings depends on that when it calls ToString on each field.
      /// </summary>
      public override void ResetToDefaults()
      {
        this.authScheme = "PKCE";
        this.autoCache = false;
        this.autoExpandDetails = false;
        // A batch size of 0 is the stored default. Nothing in this class gives 0 or any other
        // number a special meaning; it is passed on as the text "0" by FillMissingSettings.
        this.batchSize = 0;
        this.browsableSchemas = "";
        this.cacheConnection = "";
        this.cacheDriver = "";
        // Both this path and the schema path below keep the %APPDATA% placeholder as literal text.
        // Nothing in this class expands it, so TryGetSetting and FillMissingSettings hand out the
        // unexpanded string.
        this.cacheLocation = "%APPDATA%\\EvdeFen\\Xero Data Provider";
        this.cacheMetadata = false;
        this.cacheProvider = "";
        // Stored as an int and converted with Convert.ToInt32 in SetSetting, so a caller passing
        // the string "900" ends up with 900 here, while "15m" throws a FormatException.
        this.cacheTolerance = 600;
        this.callbackUrl = "http://localhost:33333";
        this.defaultDomain = "";
        this.enableForeignKeyDetection = false;
        this.firewallPassword = "";
        this.firewallPort = 0;
        this.firewallServer = "";
        this.firewallType = "NONE";
        this.firewallUser = "";
        this.includeArchived = false;
        this.includeDualTable = false;
        this.initiateOAuth = "GETANDREFRESH";
        this.limitKeySize = 255;
        this.location = "%APPDATA%\\EvdeFen\\Xero Data Provider\\Schema";
        this.logFile = "";
        this.logModules = "";
        this.mapBigintToVarchar = false;
        this.mapToInt = false;
        // Unlike the int-typed limits, this value is held as the string "-1". SetSetting stores it
        // with Convert.ToString, so passing the int -1 gives the same text, "-1".
        this.mapToLongVarchar = "-1";
        this.mapToWVarchar = true;
        this.maximumColumnSize = 16000;
        // The two log limits use different types. The count is an int whose default is -1, while
        // the size below is free text such as "100MB", which SetSetting stores unparsed.
        this.maxLogFileCount = -1;
        this.maxLogFileSize = "100MB";
        this.maxRows = -1;
        this.oAuthAccessToken = "";
        this.oAuthClientId = "";
        this.oAuthClientSecret = "";
        this.oAuthExpiresIn = "";
        this.oAuthRefreshToken = "";
        // The %DSN% placeholder is stored verbatim, just like the %APPDATA% paths. Any
        // substitution has to happen wherever this value is read.
        this.oAuthSettingsLocation = "registry://%DSN%";
        this.oAuthTokenTimestamp = "";
        this.oAuthVerifier = "";
        this.offline = false;
        this.other = "";
        this.pageSize = 100;
        this.proxyAuthScheme = "BASIC";
        this.proxyAutoDetect = true;
        this.proxyExceptions = "";
        this.proxyPassword = "";
        this.proxyPort = 80;
        this.proxyServer = "";
        this.proxySslType = "AUTO";
        this.proxyUser = "";
        this.pseudoColumns = "";
        // The "Readonly" setting lives in U, and every name-driven method maps "Readonly" or
        // "readonly" to this field. Its default is false.
        this.U = false;
        this.retryDailyLimit = false;
        // The wait time is held as the string "10000", not as a number, so no range or unit check
        // happens when it is set.
        this.retryWaitTime = "10000";
        this.rtk = "";
        this.schema = "ACCOUNTING";
        this.scope = "";
        this.sslServerCert = "";
        this.tables = "";
        this.tenant = "";
        this.timeout = 60;
        this.upperCaseIdentifiers = false;
        this.useOptimizedFiltersOnly = false;
        this.userDefinedViews = "";
        // Verbosity is a string holding "1", not an int, so SetSetting accepts any text here; for
        // example, passing 3 stores "3".
        this.verbosity = "1";
        this.views = "";
      }

      /// <summary>
      /// Restores the default of the one setting whose spaced display name B.Compare matches, and
      /// returns true; it returns false and changes nothing for any other name. Only the display
      /// spellings from GetSettingNames are compared here. Whether a compact spelling such as
      /// "AuthScheme" also matches depends entirely on B.Compare. A caller holding an arbitrary
      /// spelling can first pass it through GetCanonicalName, which returns exactly the strings
      /// tested here.
      /// </summary>
      public override bool ResetSetting(string p)
      {
        // Holds each comparison result in turn. Only zero counts as a match, so the sign of a
        // non-zero result never matters.
        int q;
        // Checks run in the same order as GetSettingNames, and each returns as soon as it matches.
        // An unknown name therefore costs all 69 comparisons before the final false.
        q = this.B.Compare(p, "Auth Scheme");
        if (q == 0)
        {
          this.authScheme = "PKCE";
          return true;
        }
        q = this.B.Compare(p, "Auto Cache");
        if (q == 0)
        {
          this.autoCache = false;
          return true;
        }
        q = this.B.Compare(p, "Auto Expand Details");
        if (q == 0)
        {
          this.autoExpandDetails = false;
          return true;
        }
        q = this.B.Compare(p, "Batch Size");
        if (q == 0)
        {
          this.batchSize = 0;
          return true;
        }
        q = this.B.Compare(p, "Browsable Schemas");
        if (q == 0)
        {
          this.browsableSchemas = "";
          return true;
        }
        q = this.B.Compare(p, "Cache Connection");
        if (q == 0)
        {
          this.cacheConnection = "";
          return true;
        }
        q = this.B.Compare(p, "Cache Driver");
        if (q == 0)
        {
          this.cacheDriver = "";
          return true;
        }
        q = this.B.Compare(p, "Cache Location");
        if (q == 0)
        {
          // This literal must stay equal to the one in ResetToDefaults. Otherwise resetting "Cache
          // Location" alone and resetting everything would leave different paths.
          this.cacheLocation = "%APPDATA%\\EvdeFen\\Xero Data Provider";
          return true;
        }
        q = this.B.Compare(p, "Cache Metadata");
        if (q == 0)
        {
          this.cacheMetadata = false;
          return true;
        }
        q = this.B.Compare(p, "Cache Provider");
        if (q == 0)
        {
          this.cacheProvider = "";
          return true;
        }
        q = this.B.Compare(p, "Cache Tolerance");
        if (q == 0)
        {
          this.cacheTolerance = 600;
          return true;
        }
        q = this.B.Compare(p, "Callback URL");
        if (q == 0)
        {
          this.callbackUrl = "http://localhost:33333";
          return true;
        }
        q = this.B.Compare(p, "Default Domain");
        if (q == 0)
        {
          this.defaultDomain = "";
          return true;
        }
        q = this.B.Compare(p, "Enable Foreign Key Detection");
        if (q == 0)
        {
          this.enableForeignKeyDetection = false;
          return true;
        }
        q = this.B.Compare(p, "Firewall Password");
        if (q == 0)
        {
          this.firewallPassword = "";
          return true;
        }
        q = this.B.Compare(p, "Firewall Port");
        if (q == 0)
        {
          this.firewallPort = 0;
          return true;
        }
        q = this.B.Compare(p, "Firewall Server");
        if (q == 0)
        {
          this.firewallServer = "";
          return true;
        }
        q = this.B.Compare(p, "Firewall Type");
        if (q == 0)
        {
          this.firewallType = "NONE";
          return true;
        }
        q = this.B.Compare(p, "Firewall User");
        if (q == 0)
        {
          this.firewallUser = "";
          return true;
        }
        q = this.B.Compare(p, "Include Archived");
        if (q == 0)
        {
          this.includeArchived = false;
          return true;
        }
        q = this.B.Compare(p, "Include Dual Table");
        if (q == 0)
        {
          this.includeDualTable = false;
          return true;
        }
        q = this.B.Compare(p, "Initiate OAuth");
        if (q == 0)
        {
          this.initiateOAuth = "GETANDREFRESH";
          return true;
        }
        q = this.B.Compare(p, "Limit Key Size");
        if (q == 0)
        {
          this.limitKeySize = 255;
          return true;
        }
        // "Location" is its own setting, backed by the schema path field and separate from "Cache
        // Location". The two are told apart only by B.Compare returning zero for the exact display
        // name.
        q = this.B.Compare(p, "Location");
        if (q == 0)
        {
          this.location = "%APPDATA%\\EvdeFen\\Xero Data Provider\\Schema";
          return true;
        }
        q = this.B.Compare(p, "Logfile");
        if (q == 0)
        {
          this.logFile = "";
          return true;
        }
        q = this.B.Compare(p, "Log Modules");
        if (q == 0)
        {
          this.logModules = "";
          return true;
        }
        q = this.B.Compare(p, "Map Bigint To Varchar");
        if (q == 0)
        {
          this.mapBigintToVarchar = false;
          return true;
        }
        q = this.B.Compare(p, "Map To Int");
        if (q == 0)
        {
          this.mapToInt = false;
          return true;
        }
        q = this.B.Compare(p, "Map To Long Varchar");
        if (q == 0)
        {
          // The default here is the string "-1", matching ResetToDefaults. It is not the int -1
          // used for "Max Log File Count" and "Max Rows".
          this.mapToLongVarchar = "-1";
          return true;
        }
        q = this.B.Compare(p, "Map To WVarchar");
        if (q == 0)
        {
          this.mapToWVarchar = true;
          return true;
        }
        q = this.B.Compare(p, "Maximum Column Size");
        if (q == 0)
        {
          this.maximumColumnSize = 16000;
          return true;
        }
        q = this.B.Compare(p, "Max Log File Count");
        if (q == 0)
        {
          this.maxLogFileCount = -1;
          return true;
        }
        q = this.B.Compare(p, "Max Log File Size");
        if (q == 0)
        {
          this.maxLogFileSize = "100MB";
          return true;
        }
        q = this.B.Compare(p, "Max Rows");
        if (q == 0)
        {
          this.maxRows = -1;
          return true;
        }
        q = this.B.Compare(p, "OAuth Access Token");
        if (q == 0)
        {
          this.oAuthAccessToken = "";
          return true;
        }
        q = this.B.Compare(p, "OAuth Client Id");
        if (q == 0)
        {
          this.oAuthClientId = "";
          return true;
        }
        q = this.B.Compare(p, "OAuth Client Secret");
        if (q == 0)
        {
          this.oAuthClientSecret = "";
          return true;
        }
        q = this.B.Compare(p, "OAuth Expires In");
        if (q == 0)
        {
          this.oAuthExpiresIn = "";
          return true;
        }
        q = this.B.Compare(p, "OAuth Refresh Token");
        if (q == 0)
        {
          this.oAuthRefreshToken = "";
          return true;
        }
        q = this.B.Compare(p, "OAuth Settings Location");
        if (q == 0)
        {
          this.oAuthSettingsLocation = "registry://%DSN%";
          return true;
        }
        q = this.B.Compare(p, "OAuth Token Timestamp");
        if (q == 0)
        {
          this.oAuthTokenTimestamp = "";
          return true;
        }
        q = this.B.Compare(p, "OAuth Verifier");
        if (q == 0)
        {
          this.oAuthVerifier = "";
          return true;
        }
        q = this.B.Compare(p, "Offline");
        if (q == 0)
        {
          this.offline = false;
          return true;
        }
        q = this.B.Compare(p, "Other");
        if (q == 0)
        {
          this.other = "";
          return true;
        }
        q = this.B.Compare(p, "Pagesize");
        if (q == 0)
        {
          // The display name is the single word "Pagesize", while the backing field is pageSize.
          // The same single-word spelling is used as the compact name in IsKnownSetting,
          // GetCanonicalName and FillMissingSettings.
          this.pageSize = 100;
          return true;
        }
        q = this.B.Compare(p, "Proxy Auth Scheme");
        if (q == 0)
        {
          this.proxyAuthScheme = "BASIC";
          return true;
        }
        q = this.B.Compare(p, "Proxy Auto Detect");
        if (q == 0)
        {
          this.proxyAutoDetect = true;
          return true;
        }
        q = this.B.Compare(p, "Proxy Exceptions");
        if (q == 0)
        {
          this.proxyExceptions = "";
          return true;
        }
        q = this.B.Compare(p, "Proxy Password");
        if (q == 0)
        {
          this.proxyPassword = "";
          return true;
        }
        q = this.B.Compare(p, "Proxy Port");
        if (q == 0)
        {
          this.proxyPort = 80;
          return true;
        }
        q = this.B.Compare(p, "Proxy Server");
        if (q == 0)
        {
          this.proxyServer = "";
          return true;
        }
        q = this.B.Compare(p, "Proxy SSL Type");
        if (q == 0)
        {
          this.proxySslType = "AUTO";
          return true;
        }
        q = this.B.Compare(p, "Proxy User");
        if (q == 0)
        {
          this.proxyUser = "";
          return true;
        }
        q = this.B.Compare(p, "Pseudo Columns");
        if (q == 0)
        {
          this.pseudoColumns = "";
          return true;
        }
        // Resetting "Readonly" writes false to U, which is the field TryGetSetting and SetSetting
        // use for the "readonly" key.
        q = this.B.Compare(p, "Readonly");
        if (q == 0)
        {
          this.U = false;
          return true;
        }
        q = this.B.Compare(p, "Retry Daily Limit");
        if (q == 0)
        {
          this.retryDailyLimit = false;
          return true;
        }
        q = this.B.Compare(p, "Retry Wait Time");
        if (q == 0)
        {
          this.retryWaitTime = "10000";
          return true;
        }
        q = this.B.Compare(p, "RTK");
        if (q == 0)
        {
          this.rtk = "";
          return true;
        }
        q = this.B.Compare(p, "Schema");
        if (q == 0)
        {
          this.schema = "ACCOUNTING";
          return true;
        }
        q = this.B.Compare(p, "Scope");
        if (q == 0)
        {
          this.scope = "";
          return true;
        }
        q = this.B.Compare(p, "SSL Server Cert");
        if (q == 0)
        {
          this.sslServerCert = "";
          return true;
        }
        q = this.B.Compare(p, "Tables");
        if (q == 0)
        {
          this.tables = "";
          return true;
        }
        q = this.B.Compare(p, "Tenant");
        if (q == 0)
        {
          this.tenant = "";
          return true;
        }
        q = this.B.Compare(p, "Timeout");
        if (q == 0)
        {
          this.timeout = 60;
          return true;
        }
        q = this.B.Compare(p, "Upper Case Identifiers");
        if (q == 0)
        {
          this.upperCaseIdentifiers = false;
          return true;
        }
        q = this.B.Compare(p, "Use Optimized Filters Only");
        if (q == 0)
        {
          this.useOptimizedFiltersOnly = false;
          return true;
        }
        q = this.B.Compare(p, "User Defined Views");
        if (q == 0)
        {
          this.userDefinedViews = "";
          return true;
        }
        q = this.B.Compare(p, "Verbosity");
        if (q == 0)
        {
          this.verbosity = "1";
          return true;
        }
        q = this.B.Compare(p, "Views");
        if (q == 0)
        {
          this.views = "";
          return true;
        }
        // Reached only when none of the 69 display names matched. The caller can use the false
        // result to tell an unknown name from a successful reset, because no field has been
        // touched on this path.
        return false;
      }

      /// <summary>
      /// Builds a new list on every call, so a caller can sort or change the returned list without
      /// affecting later calls. The 69 entries are the spaced display names, in the order the other
      /// methods test them. They are exactly the strings ResetSetting compares against and
      /// GetCanonicalName returns.
      /// </summary>
      public override List<string> GetSettingNames()
      {
        // The list starts at the default capacity and grows as the 69 names are added. The result
        // is never empty and never shared between calls.
        List<string> list = new List<string>();
        list.Add("Auth Scheme");
        list.Add("Auto Cache");
        list.Add("Auto Expand Details");
        list.Add("Batch Size");
        list.Add("Browsable Schemas");
        list.Add("Cache Connection");
        list.Add("Cache Driver");
        list.Add("Cache Location");
        list.Add("Cache Metadata");
        list.Add("Cache Provider");
        list.Add("Cache Tolerance");
        list.Add("Callback URL");
        list.Add("Default Domain");
        list.Add("Enable Foreign Key Detection");
        list.Add("Firewall Password");
        list.Add("Firewall Port");
        list.Add("Firewall Server");
        list.Add("Firewall Type");
        list.Add("Firewall User");
        list.Add("Include Archived");
        list.Add("Include Dual Table");
        list.Add("Initiate OAuth");
        list.Add("Limit Key Size");
        list.Add("Location");
        // "Logfile" is one word here, unlike "Log Modules" and the other spaced names. Code that
        // builds display names by splitting compact names at capital letters would not reproduce
        // it.
        list.Add("Logfile");
        list.Add("Log Modules");
        list.Add("Map Bigint To Varchar");
        list.Add("Map To Int");
        list.Add("Map To Long Varchar");
        list.Add("Map To WVarchar");
        list.Add("Maximum Column Size");
        list.Add("Max Log File Count");
        list.Add("Max Log File Size");
        list.Add("Max Rows");
        list.Add("OAuth Access Token");
        list.Add("OAuth Client Id");
        list.Add("OAuth Client Secret");
        list.Add("OAuth Expires In");
        list.Add("OAuth Refresh Token");
        list.Add("OAuth Settings Location");
        list.Add("OAuth Token Timestamp");
        list.Add("OAuth Verifier");
        list.Add("Offline");
        list.Add("Other");
        list.Add("Pagesize");
        list.Add("Proxy Auth Scheme");
        list.Add("Proxy Auto Detect");
        list.Add("Proxy Exceptions");
        list.Add("Proxy Password");
        list.Add("Proxy Port");
        list.Add("Proxy Server");
        list.Add("Proxy SSL Type");
        list.Add("Proxy User");
        list.Add("Pseudo Columns");
        list.Add("Readonly");
        list.Add("Retry Daily Limit");
        list.Add("Retry Wait Time");
        list.Add("RTK");
        list.Add("Schema");
        list.Add("Scope");
        list.Add("SSL Server Cert");
        list.Add("Tables");
        list.Add("Tenant");
        list.Add("Timeout");
        list.Add("Upper Case Identifiers");
        list.Add("Use Optimized Filters Only");
        list.Add("User Defined Views");
        list.Add("Verbosity");
        list.Add("Views");
        return list;
      }

      /// <summary>
      /// Reports whether the name is one of the 69 settings, accepting either the compact spelling
      /// (for example "ProxySSLType") or the spaced one ("Proxy SSL Type"). It only recognises a
      /// name; reading or writing it goes through TryGetSetting and SetSetting, which test
      /// lowercase compact keys instead. So whether a name accepted here also works there depends
      /// on how B.Compare treats case and spaces.
      /// </summary>
      public override bool IsKnownSetting(string p)
      {
        int q;
        // Each check tries the compact spelling first. Because || short-circuits, the spaced
        // spelling is compared only when that first result is non-zero. For "Auth Scheme", the
        // first call against "AuthScheme" is made, and then the second, against "Auth Scheme",
        // returns zero, so the method returns true.
        q = this.B.Compare(p, "AuthScheme");
        if (q == 0 || this.B.Compare(p, "Auth Scheme") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "AutoCache");
        if (q == 0 || this.B.Compare(p, "Auto Cache") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "AutoExpandDetails");
        if (q == 0 || this.B.Compare(p, "Auto Expand Details") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "BatchSize");
        if (q == 0 || this.B.Compare(p, "Batch Size") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "BrowsableSchemas");
        if (q == 0 || this.B.Compare(p, "Browsable Schemas") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CacheConnection");
        if (q == 0 || this.B.Compare(p, "Cache Connection") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CacheDriver");
        if (q == 0 || this.B.Compare(p, "Cache Driver") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CacheLocation");
        if (q == 0 || this.B.Compare(p, "Cache Location") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CacheMetadata");
        if (q == 0 || this.B.Compare(p, "Cache Metadata") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CacheProvider");
        if (q == 0 || this.B.Compare(p, "Cache Provider") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CacheTolerance");
        if (q == 0 || this.B.Compare(p, "Cache Tolerance") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "CallbackURL");
        if (q == 0 || this.B.Compare(p, "Callback URL") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "DefaultDomain");
        if (q == 0 || this.B.Compare(p, "Default Domain") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "EnableForeignKeyDetection");
        if (q == 0 || this.B.Compare(p, "Enable Foreign Key Detection") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "FirewallPassword");
        if (q == 0 || this.B.Compare(p, "Firewall Password") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "FirewallPort");
        if (q == 0 || this.B.Compare(p, "Firewall Port") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "FirewallServer");
        if (q == 0 || this.B.Compare(p, "Firewall Server") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "FirewallType");
        if (q == 0 || this.B.Compare(p, "Firewall Type") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "FirewallUser");
        if (q == 0 || this.B.Compare(p, "Firewall User") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "IncludeArchived");
        if (q == 0 || this.B.Compare(p, "Include Archived") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "IncludeDualTable");
        if (q == 0 || this.B.Compare(p, "Include Dual Table") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "InitiateOAuth");
        if (q == 0 || this.B.Compare(p, "Initiate OAuth") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "LimitKeySize");
        if (q == 0 || this.B.Compare(p, "Limit Key Size") == 0)
        {
          return true;
        }
        // For one-word settings, such as "Location", "Offline" or "Tables", the compact and spaced
        // spellings are the same text, so both comparisons in the condition use the same literal.
        q = this.B.Compare(p, "Location");
        if (q == 0 || this.B.Compare(p, "Location") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Logfile");
        if (q == 0 || this.B.Compare(p, "Logfile") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "LogModules");
        if (q == 0 || this.B.Compare(p, "Log Modules") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MapBigintToVarchar");
        if (q == 0 || this.B.Compare(p, "Map Bigint To Varchar") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MapToInt");
        if (q == 0 || this.B.Compare(p, "Map To Int") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MapToLongVarchar");
        if (q == 0 || this.B.Compare(p, "Map To Long Varchar") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MapToWVarchar");
        if (q == 0 || this.B.Compare(p, "Map To WVarchar") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MaximumColumnSize");
        if (q == 0 || this.B.Compare(p, "Maximum Column Size") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MaxLogFileCount");
        if (q == 0 || this.B.Compare(p, "Max Log File Count") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MaxLogFileSize");
        if (q == 0 || this.B.Compare(p, "Max Log File Size") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "MaxRows");
        if (q == 0 || this.B.Compare(p, "Max Rows") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthAccessToken");
        if (q == 0 || this.B.Compare(p, "OAuth Access Token") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthClientId");
        if (q == 0 || this.B.Compare(p, "OAuth Client Id") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthClientSecret");
        if (q == 0 || this.B.Compare(p, "OAuth Client Secret") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthExpiresIn");
        if (q == 0 || this.B.Compare(p, "OAuth Expires In") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthRefreshToken");
        if (q == 0 || this.B.Compare(p, "OAuth Refresh Token") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthSettingsLocation");
        if (q == 0 || this.B.Compare(p, "OAuth Settings Location") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthTokenTimestamp");
        if (q == 0 || this.B.Compare(p, "OAuth Token Timestamp") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "OAuthVerifier");
        if (q == 0 || this.B.Compare(p, "OAuth Verifier") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Offline");
        if (q == 0 || this.B.Compare(p, "Offline") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Other");
        if (q == 0 || this.B.Compare(p, "Other") == 0)
        {
          return true;
        }
        // "Pagesize" is spelled as one word, with a lower-case "s", in both places. That keeps it
        // consistent with GetSettingNames and FillMissingSettings, which use the same text.
        q = this.B.Compare(p, "Pagesize");
        if (q == 0 || this.B.Compare(p, "Pagesize") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyAuthScheme");
        if (q == 0 || this.B.Compare(p, "Proxy Auth Scheme") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyAutoDetect");
        if (q == 0 || this.B.Compare(p, "Proxy Auto Detect") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyExceptions");
        if (q == 0 || this.B.Compare(p, "Proxy Exceptions") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyPassword");
        if (q == 0 || this.B.Compare(p, "Proxy Password") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyPort");
        if (q == 0 || this.B.Compare(p, "Proxy Port") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyServer");
        if (q == 0 || this.B.Compare(p, "Proxy Server") == 0)
        {
          return true;
        }
        // The compact form keeps "SSL" in capitals ("ProxySSLType"), while the field is
        // proxySslType. FillMissingSettings uses this compact spelling, and TryGetSetting uses the
        // all-lowercase "proxyssltype".
        q = this.B.Compare(p, "ProxySSLType");
        if (q == 0 || this.B.Compare(p, "Proxy SSL Type") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "ProxyUser");
        if (q == 0 || this.B.Compare(p, "Proxy User") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "PseudoColumns");
        if (q == 0 || this.B.Compare(p, "Pseudo Columns") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Readonly");
        if (q == 0 || this.B.Compare(p, "Readonly") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "RetryDailyLimit");
        if (q == 0 || this.B.Compare(p, "Retry Daily Limit") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "RetryWaitTime");
        if (q == 0 || this.B.Compare(p, "Retry Wait Time") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "RTK");
        if (q == 0 || this.B.Compare(p, "RTK") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Schema");
        if (q == 0 || this.B.Compare(p, "Schema") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Scope");
        if (q == 0 || this.B.Compare(p, "Scope") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "SSLServerCert");
        if (q == 0 || this.B.Compare(p, "SSL Server Cert") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Tables");
        if (q == 0 || this.B.Compare(p, "Tables") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Tenant");
        if (q == 0 || this.B.Compare(p, "Tenant") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Timeout");
        if (q == 0 || this.B.Compare(p, "Timeout") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "UpperCaseIdentifiers");
        if (q == 0 || this.B.Compare(p, "Upper Case Identifiers") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "UseOptimizedFiltersOnly");
        if (q == 0 || this.B.Compare(p, "Use Optimized Filters Only") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "UserDefinedViews");
        if (q == 0 || this.B.Compare(p, "User Defined Views") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Verbosity");
        if (q == 0 || this.B.Compare(p, "Verbosity") == 0)
        {
          return true;
        }
        q = this.B.Compare(p, "Views");
        if (q == 0 || this.B.Compare(p, "Views") == 0)
        {
          return true;
        }
        // A name that matches neither spelling of any setting ends here after up to 138
        // comparisons, two for each of the 69 settings.
        return false;
      }

      /// <summary>
      /// Returns the current field value for a setting, boxed as object: a string, a bool or an
      /// int, depending on the field. The name is compared only against lowercase, run-together
      /// keys such as "authscheme". Whether "AuthScheme" or "Auth Scheme" finds a value therefore
      /// rests on B.Compare. After ResetToDefaults, looking up "pagesize" gives a boxed int 100 and
      /// returns true.
      /// </summary>
      public override bool TryGetSetting(string p, out object q)
      {
        // The out parameter must be assigned on every path, so it starts as null. An unknown name
        // returns false with q still null, which lets callers tell it apart from a known string
        // setting whose value is empty.
        q = null;
        int r;
        // Keys are lowercase with spaces removed, a third spelling alongside the display and
        // compact names. SetSetting uses these same keys in the same order, so a name that reads
        // here also writes there.
        r = this.B.Compare(p, "authscheme");
        if (r == 0)
        {
          q = this.authScheme;
          return true;
        }
        r = this.B.Compare(p, "autocache");
        if (r == 0)
        {
          q = this.autoCache;
          return true;
        }
        r = this.B.Compare(p, "autoexpanddetails");
        if (r == 0)
        {
          q = this.autoExpandDetails;
          return true;
        }
        r = this.B.Compare(p, "batchsize");
        if (r == 0)
        {
          // Int settings come back as a boxed int, not a string, so a caller must unbox with (int)
          // or convert; casting the result straight to string fails for these.
          q = this.batchSize;
          return true;
        }
        r = this.B.Compare(p, "browsableschemas");
        if (r == 0)
        {
          q = this.browsableSchemas;
          return true;
        }
        r = this.B.Compare(p, "cacheconnection");
        if (r == 0)
        {
          q = this.cacheConnection;
          return true;
        }
        r = this.B.Compare(p, "cachedriver");
        if (r == 0)
        {
          q = this.cacheDriver;
          return true;
        }
        r = this.B.Compare(p, "cachelocation");
        if (r == 0)
        {
          q = this.cacheLocation;
          return true;
        }
        r = this.B.Compare(p, "cachemetadata");
        if (r == 0)
        {
          q = this.cacheMetadata;
          return true;
        }
        r = this.B.Compare(p, "cacheprovider");
        if (r == 0)
        {
          q = this.cacheProvider;
          return true;
        }
        r = this.B.Compare(p, "cachetolerance");
        if (r == 0)
        {
          q = this.cacheTolerance;
          return true;
        }
        r = this.B.Compare(p, "callbackurl");
        if (r == 0)
        {
          q = this.callbackUrl;
          return true;
        }
        r = this.B.Compare(p, "defaultdomain");
        if (r == 0)
        {
          q = this.defaultDomain;
          return true;
        }
        r = this.B.Compare(p, "enableforeignkeydetection");
        if (r == 0)
        {
          q = this.enableForeignKeyDetection;
          return true;
        }
        r = this.B.Compare(p, "firewallpassword");
        if (r == 0)
        {
          q = this.firewallPassword;
          return true;
        }
        r = this.B.Compare(p, "firewallport");
        if (r == 0)
        {
          q = this.firewallPort;
          return true;
        }
        r = this.B.Compare(p, "firewallserver");
        if (r == 0)
        {
          q = this.firewallServer;
          return true;
        }
        r = this.B.Compare(p, "firewalltype");
        if (r == 0)
        {
          q = this.firewallType;
          return true;
        }
        r = this.B.Compare(p, "firewalluser");
        if (r == 0)
        {
          q = this.firewallUser;
          return true;
        }
        r = this.B.Compare(p, "includearchived");
        if (r == 0)
        {
          q = this.includeArchived;
          return true;
        }
        r = this.B.Compare(p, "includedualtable");
        if (r == 0)
        {
          q = this.includeDualTable;
          return true;
        }
        r = this.B.Compare(p, "initiateoauth");
        if (r == 0)
        {
          q = this.initiateOAuth;
          return true;
        }
        r = this.B.Compare(p, "limitkeysize");
        if (r == 0)
        {
          q = this.limitKeySize;
          return true;
        }
        r = this.B.Compare(p, "location");
        if (r == 0)
        {
          // The "location" key returns the schema path field, not the cache path, which has its
          // own key, "cachelocation".
          q = this.location;
          return true;
        }
        r = this.B.Compare(p, "logfile");
        if (r == 0)
        {
          q = this.logFile;
          return true;
        }
        r = this.B.Compare(p, "logmodules");
        if (r == 0)
        {
          q = this.logModules;
          return true;
        }
        r = this.B.Compare(p, "mapbiginttovarchar");
        if (r == 0)
        {
          q = this.mapBigintToVarchar;
          return true;
        }
        r = this.B.Compare(p, "maptoint");
        if (r == 0)
        {
          q = this.mapToInt;
          return true;
        }
        r = this.B.Compare(p, "maptolongvarchar");
        if (r == 0)
        {
          // Returns the string "-1" by default, not an int, unlike "maxrows" just below, which
          // returns a boxed int -1.
          q = this.mapToLongVarchar;
          return true;
        }
        r = this.B.Compare(p, "maptowvarchar");
        if (r == 0)
        {
          q = this.mapToWVarchar;
          return true;
        }
        r = this.B.Compare(p, "maximumcolumnsize");
        if (r == 0)
        {
          q = this.maximumColumnSize;
          return true;
        }
        r = this.B.Compare(p, "maxlogfilecount");
        if (r == 0)
        {
          q = this.maxLogFileCount;
          return true;
        }
        r = this.B.Compare(p, "maxlogfilesize");
        if (r == 0)
        {
          q = this.maxLogFileSize;
          return true;
        }
        r = this.B.Compare(p, "maxrows");
        if (r == 0)
        {
          q = this.maxRows;
          return true;
        }
        r = this.B.Compare(p, "oauthaccesstoken");
        if (r == 0)
        {
          q = this.oAuthAccessToken;
          return true;
        }
        r = this.B.Compare(p, "oauthclientid");
        if (r == 0)
        {
          q = this.oAuthClientId;
          return true;
        }
        r = this.B.Compare(p, "oauthclientsecret");
        if (r == 0)
        {
          q = this.oAuthClientSecret;
          return true;
        }
        r = this.B.Compare(p, "oauthexpiresin");
        if (r == 0)
        {
          q = this.oAuthExpiresIn;
          return true;
        }
        r = this.B.Compare(p, "oauthrefreshtoken");
        if (r == 0)
        {
          q = this.oAuthRefreshToken;
          return true;
        }
        r = this.B.Compare(p, "oauthsettingslocation");
        if (r == 0)
        {
          q = this.oAuthSettingsLocation;
          return true;
        }
        r = this.B.Compare(p, "oauthtokentimestamp");
        if (r == 0)
        {
          q = this.oAuthTokenTimestamp;
          return true;
        }
        r = this.B.Compare(p, "oauthverifier");
        if (r == 0)
        {
          q = this.oAuthVerifier;
          return true;
        }
        r = this.B.Compare(p, "offline");
        if (r == 0)
        {
          q = this.offline;
          return true;
        }
        r = this.B.Compare(p, "other");
        if (r == 0)
        {
          q = this.other;
          return true;
        }
        r = this.B.Compare(p, "pagesize");
        if (r == 0)
        {
          q = this.pageSize;
          return true;
        }
        r = this.B.Compare(p, "proxyauthscheme");
        if (r == 0)
        {
          q = this.proxyAuthScheme;
          return true;
        }
        r = this.B.Compare(p, "proxyautodetect");
        if (r == 0)
        {
          q = this.proxyAutoDetect;
          return true;
        }
        r = this.B.Compare(p, "proxyexceptions");
        if (r == 0)
        {
          q = this.proxyExceptions;
          return true;
        }
        r = this.B.Compare(p, "proxypassword");
        if (r == 0)
        {
          q = this.proxyPassword;
          return true;
        }
        r = this.B.Compare(p, "proxyport");
        if (r == 0)
        {
          q = this.proxyPort;
          return true;
        }
        r = this.B.Compare(p, "proxyserver");
        if (r == 0)
        {
          q = this.proxyServer;
          return true;
        }
        r = this.B.Compare(p, "proxyssltype");
        if (r == 0)
        {
          q = this.proxySslType;
          return true;
        }
        r = this.B.Compare(p, "proxyuser");
        if (r == 0)
        {
          q = this.proxyUser;
          return true;
        }
        r = this.B.Compare(p, "pseudocolumns");
        if (r == 0)
        {
          q = this.pseudoColumns;
          return true;
        }
        r = this.B.Compare(p, "readonly");
        if (r == 0)
        {
          // The "readonly" key returns field U as a boxed bool.
          q = this.U;
          return true;
        }
        r = this.B.Compare(p, "retrydailylimit");
        if (r == 0)
        {
          q = this.retryDailyLimit;
          return true;
        }
        r = this.B.Compare(p, "retrywaittime");
        if (r == 0)
        {
          q = this.retryWaitTime;
          return true;
        }
        r = this.B.Compare(p, "rtk");
        if (r == 0)
        {
          q = this.rtk;
          return true;
        }
        r = this.B.Compare(p, "schema");
        if (r == 0)
        {
          q = this.schema;
          return true;
        }
        r = this.B.Compare(p, "scope");
        if (r == 0)
        {
          q = this.scope;
          return true;
        }
        r = this.B.Compare(p, "sslservercert");
        if (r == 0)
        {
          q = this.sslServerCert;
          return true;
        }
        r = this.B.Compare(p, "tables");
        if (r == 0)
        {
          q = this.tables;
          return true;
        }
        r = this.B.Compare(p, "tenant");
        if (r == 0)
        {
          q = this.tenant;
          return true;
        }
        r = this.B.Compare(p, "timeout");
        if (r == 0)
        {
          q = this.timeout;
          return true;
        }
        r = this.B.Compare(p, "uppercaseidentifiers");
        if (r == 0)
        {
          q = this.upperCaseIdentifiers;
          return true;
        }
        r = this.B.Compare(p, "useoptimizedfiltersonly");
        if (r == 0)
        {
          q = this.useOptimizedFiltersOnly;
          return true;
        }
        r = this.B.Compare(p, "userdefinedviews");
        if (r == 0)
        {
          q = this.userDefinedViews;
          return true;
        }
        r = this.B.Compare(p, "verbosity");
        if (r == 0)
        {
          q = this.verbosity;
          return true;
        }
        r = this.B.Compare(p, "views");
        if (r == 0)
        {
          q = this.views;
          return true;
        }
        // Every lowercase key has been tried without a match. The method returns false with q
        // still null from the start of the method.
        return false;
      }

      /// <summary>
      /// Converts the value to the field's type with System.Convert and stores it, then returns
      /// true. It returns false, changing nothing, when no lowercase key matches. A conversion that
      /// fails throws out of this method before the assignment, so the field keeps its old value
      /// and true is never returned. No range checks are made: a negative port or timeout is stored
      /// as given.
      /// </summary>
      public override bool SetSetting(string p, object q)
      {
        // Holds each B.Compare result in turn. As in TryGetSetting, only zero selects a setting,
        // and the first match returns.
        int r;
        r = this.B.Compare(p, "authscheme");
        if (r == 0)
        {
          // Convert.ToString turns a null argument into an empty string, not null. String fields
          // set here therefore stay non-null, which FillMissingSettings relies on when it calls
          // ToString on them.
          this.authScheme = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "autocache");
        if (r == 0)
        {
          // Convert.ToBoolean accepts a bool, a number (0 gives false, anything else true), or the
          // text "true"/"false" in any letter case. Text such as "1" or "yes" throws
          // FormatException, and null gives false.
          this.autoCache = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "autoexpanddetails");
        if (r == 0)
        {
          this.autoExpandDetails = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "batchsize");
        if (r == 0)
        {
          // Convert.ToInt32 parses numeric strings and rounds fractional numbers to the nearest
          // even integer on a tie, so 2.5 gives 2 and 3.5 gives 4. Text such as "ten" throws
          // FormatException, a value beyond int range such as 3000000000L throws
          // OverflowException, and null gives 0.
          this.batchSize = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "browsableschemas");
        if (r == 0)
        {
          this.browsableSchemas = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "cacheconnection");
        if (r == 0)
        {
          this.cacheConnection = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "cachedriver");
        if (r == 0)
        {
          this.cacheDriver = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "cachelocation");
        if (r == 0)
        {
          this.cacheLocation = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "cachemetadata");
        if (r == 0)
        {
          this.cacheMetadata = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "cacheprovider");
        if (r == 0)
        {
          this.cacheProvider = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "cachetolerance");
        if (r == 0)
        {
          this.cacheTolerance = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "callbackurl");
        if (r == 0)
        {
          this.callbackUrl = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "defaultdomain");
        if (r == 0)
        {
          this.defaultDomain = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "enableforeignkeydetection");
        if (r == 0)
        {
          this.enableForeignKeyDetection = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "firewallpassword");
        if (r == 0)
        {
          this.firewallPassword = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "firewallport");
        if (r == 0)
        {
          // A port is stored as a plain int with no range check, so 0, negative numbers and values
          // above 65535 are all kept as given.
          this.firewallPort = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "firewallserver");
        if (r == 0)
        {
          this.firewallServer = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "firewalltype");
        if (r == 0)
        {
          this.firewallType = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "firewalluser");
        if (r == 0)
        {
          this.firewallUser = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "includearchived");
        if (r == 0)
        {
          this.includeArchived = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "includedualtable");
        if (r == 0)
        {
          this.includeDualTable = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "initiateoauth");
        if (r == 0)
        {
          this.initiateOAuth = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "limitkeysize");
        if (r == 0)
        {
          this.limitKeySize = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "location");
        if (r == 0)
        {
          // Writes the schema path field. Writing the cache path needs the separate
          // "cachelocation" key.
          this.location = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "logfile");
        if (r == 0)
        {
          this.logFile = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "logmodules");
        if (r == 0)
        {
          this.logModules = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "mapbiginttovarchar");
        if (r == 0)
        {
          this.mapBigintToVarchar = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "maptoint");
        if (r == 0)
        {
          this.mapToInt = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "maptolongvarchar");
        if (r == 0)
        {
          // This setting is stored as text, so an int argument is turned into its string form;
          // passing 4000 stores "4000" and nothing checks that it is numeric.
          this.mapToLongVarchar = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "maptowvarchar");
        if (r == 0)
        {
          this.mapToWVarchar = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "maximumcolumnsize");
        if (r == 0)
        {
          this.maximumColumnSize = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "maxlogfilecount");
        if (r == 0)
        {
          this.maxLogFileCount = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "maxlogfilesize");
        if (r == 0)
        {
          // Stored unparsed, so "100MB", "5" or any other text is accepted here. Any size parsing
          // happens wherever the value is read.
          this.maxLogFileSize = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "maxrows");
        if (r == 0)
        {
          this.maxRows = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "oauthaccesstoken");
        if (r == 0)
        {
          this.oAuthAccessToken = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthclientid");
        if (r == 0)
        {
          this.oAuthClientId = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthclientsecret");
        if (r == 0)
        {
          this.oAuthClientSecret = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthexpiresin");
        if (r == 0)
        {
          this.oAuthExpiresIn = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthrefreshtoken");
        if (r == 0)
        {
          this.oAuthRefreshToken = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthsettingslocation");
        if (r == 0)
        {
          this.oAuthSettingsLocation = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthtokentimestamp");
        if (r == 0)
        {
          this.oAuthTokenTimestamp = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "oauthverifier");
        if (r == 0)
        {
          this.oAuthVerifier = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "offline");
        if (r == 0)
        {
          this.offline = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "other");
        if (r == 0)
        {
          this.other = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "pagesize");
        if (r == 0)
        {
          // The "pagesize" key sets the int pageSize through Convert.ToInt32; passing "250" stores
          // 250, and passing 0 or a negative number is stored as is.
          this.pageSize = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "proxyauthscheme");
        if (r == 0)
        {
          this.proxyAuthScheme = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "proxyautodetect");
        if (r == 0)
        {
          this.proxyAutoDetect = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "proxyexceptions");
        if (r == 0)
        {
          this.proxyExceptions = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "proxypassword");
        if (r == 0)
        {
          this.proxyPassword = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "proxyport");
        if (r == 0)
        {
          this.proxyPort = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "proxyserver");
        if (r == 0)
        {
          this.proxyServer = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "proxyssltype");
        if (r == 0)
        {
          this.proxySslType = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "proxyuser");
        if (r == 0)
        {
          this.proxyUser = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "pseudocolumns");
        if (r == 0)
        {
          this.pseudoColumns = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "readonly");
        if (r == 0)
        {
          // The "readonly" key writes to U, using the same boolean conversion as the other flags;
          // the string "True" sets it to true.
          this.U = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "retrydailylimit");
        if (r == 0)
        {
          this.retryDailyLimit = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "retrywaittime");
        if (r == 0)
        {
          // Kept as a string, so passing the int 5000 stores "5000". A non-numeric string is
          // stored without complaint.
          this.retryWaitTime = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "rtk");
        if (r == 0)
        {
          this.rtk = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "schema");
        if (r == 0)
        {
          this.schema = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "scope");
        if (r == 0)
        {
          this.scope = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "sslservercert");
        if (r == 0)
        {
          this.sslServerCert = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "tables");
        if (r == 0)
        {
          this.tables = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "tenant");
        if (r == 0)
        {
          this.tenant = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "timeout");
        if (r == 0)
        {
          // Timeout is an int set through Convert.ToInt32, so the string "30" gives 30 and 0 or
          // negative values are stored without change.
          this.timeout = System.Convert.ToInt32(q);
          return true;
        }
        r = this.B.Compare(p, "uppercaseidentifiers");
        if (r == 0)
        {
          this.upperCaseIdentifiers = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "useoptimizedfiltersonly");
        if (r == 0)
        {
          this.useOptimizedFiltersOnly = System.Convert.ToBoolean(q);
          return true;
        }
        r = this.B.Compare(p, "userdefinedviews");
        if (r == 0)
        {
          this.userDefinedViews = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "verbosity");
        if (r == 0)
        {
          // Verbosity is text, so any value, numeric or not, is stored after Convert.ToString;
          // null becomes an empty string.
          this.verbosity = System.Convert.ToString(q);
          return true;
        }
        r = this.B.Compare(p, "views");
        if (r == 0)
        {
          this.views = System.Convert.ToString(q);
          return true;
        }
        // An unknown key leaves every field unchanged and returns false. The value is never
        // converted on this path, so a bad value paired with an unknown name does not throw.
        return false;
      }

      /// <summary>
      /// Maps either the compact spelling or the spaced spelling of a setting to its spaced display
      /// name, which is the form listed by GetSettingNames and tested by ResetSetting. It returns
      /// the empty string for unknown names instead of null, so callers must check for an empty
      /// result before using it. It tests the same pairs, in the same order, as IsKnownSetting. For
      /// any name, this method therefore gives a non-empty result exactly when IsKnownSetting
      /// returns true.
      /// </summary>
      public override string GetCanonicalName(string p)
      {
        int q;
        // For "AuthScheme", the first comparison is zero and "Auth Scheme" is returned. For "Auth
        // Scheme", the first comparison is non-zero and the second one matches, so the same
        // display name results.
        q = this.B.Compare(p, "AuthScheme");
        if (q == 0 || this.B.Compare(p, "Auth Scheme") == 0)
        {
          return "Auth Scheme";
        }
        q = this.B.Compare(p, "AutoCache");
        if (q == 0 || this.B.Compare(p, "Auto Cache") == 0)
        {
          return "Auto Cache";
        }
        q = this.B.Compare(p, "AutoExpandDetails");
        if (q == 0 || this.B.Compare(p, "Auto Expand Details") == 0)
        {
          return "Auto Expand Details";
        }
        q = this.B.Compare(p, "BatchSize");
        if (q == 0 || this.B.Compare(p, "Batch Size") == 0)
        {
          return "Batch Size";
        }
        q = this.B.Compare(p, "BrowsableSchemas");
        if (q == 0 || this.B.Compare(p, "Browsable Schemas") == 0)
        {
          return "Browsable Schemas";
        }
        q = this.B.Compare(p, "CacheConnection");
        if (q == 0 || this.B.Compare(p, "Cache Connection") == 0)
        {
          return "Cache Connection";
        }
        q = this.B.Compare(p, "CacheDriver");
        if (q == 0 || this.B.Compare(p, "Cache Driver") == 0)
        {
          return "Cache Driver";
        }
        q = this.B.Compare(p, "CacheLocation");
        if (q == 0 || this.B.Compare(p, "Cache Location") == 0)
        {
          return "Cache Location";
        }
        q = this.B.Compare(p, "CacheMetadata");
        if (q == 0 || this.B.Compare(p, "Cache Metadata") == 0)
        {
          return "Cache Metadata";
        }
        q = this.B.Compare(p, "CacheProvider");
        if (q == 0 || this.B.Compare(p, "Cache Provider") == 0)
        {
          return "Cache Provider";
        }
        q = this.B.Compare(p, "CacheTolerance");
        if (q == 0 || this.B.Compare(p, "Cache Tolerance") == 0)
        {
          return "Cache Tolerance";
        }
        // "CallbackURL" keeps "URL" in capitals in both spellings. The display name returned is
        // "Callback URL", the exact string that ResetSetting compares against.
        q = this.B.Compare(p, "CallbackURL");
        if (q == 0 || this.B.Compare(p, "Callback URL") == 0)
        {
          return "Callback URL";
        }
        q = this.B.Compare(p, "DefaultDomain");
        if (q == 0 || this.B.Compare(p, "Default Domain") == 0)
        {
          return "Default Domain";
        }
        q = this.B.Compare(p, "EnableForeignKeyDetection");
        if (q == 0 || this.B.Compare(p, "Enable Foreign Key Detection") == 0)
        {
          return "Enable Foreign Key Detection";
        }
        q = this.B.Compare(p, "FirewallPassword");
        if (q == 0 || this.B.Compare(p, "Firewall Password") == 0)
        {
          return "Firewall Password";
        }
        q = this.B.Compare(p, "FirewallPort");
        if (q == 0 || this.B.Compare(p, "Firewall Port") == 0)
        {
          return "Firewall Port";
        }
        q = this.B.Compare(p, "FirewallServer");
        if (q == 0 || this.B.Compare(p, "Firewall Server") == 0)
        {
          return "Firewall Server";
        }
        q = this.B.Compare(p, "FirewallType");
        if (q == 0 || this.B.Compare(p, "Firewall Type") == 0)
        {
          return "Firewall Type";
        }
        q = this.B.Compare(p, "FirewallUser");
        if (q == 0 || this.B.Compare(p, "Firewall User") == 0)
        {
          return "Firewall User";
        }
        q = this.B.Compare(p, "IncludeArchived");
        if (q == 0 || this.B.Compare(p, "Include Archived") == 0)
        {
          return "Include Archived";
        }
        q = this.B.Compare(p, "IncludeDualTable");
        if (q == 0 || this.B.Compare(p, "Include Dual Table") == 0)
        {
          return "Include Dual Table";
        }
        q = this.B.Compare(p, "InitiateOAuth");
        if (q == 0 || this.B.Compare(p, "Initiate OAuth") == 0)
        {
          return "Initiate OAuth";
        }
        q = this.B.Compare(p, "LimitKeySize");
        if (q == 0 || this.B.Compare(p, "Limit Key Size") == 0)
        {
          return "Limit Key Size";
        }
        q = this.B.Compare(p, "Location");
        if (q == 0 || this.B.Compare(p, "Location") == 0)
        {
          return "Location";
        }
        q = this.B.Compare(p, "Logfile");
        if (q == 0 || this.B.Compare(p, "Logfile") == 0)
        {
          return "Logfile";
        }
        q = this.B.Compare(p, "LogModules");
        if (q == 0 || this.B.Compare(p, "Log Modules") == 0)
        {
          return "Log Modules";
        }
        q = this.B.Compare(p, "MapBigintToVarchar");
        if (q == 0 || this.B.Compare(p, "Map Bigint To Varchar") == 0)
        {
          return "Map Bigint To Varchar";
        }
        q = this.B.Compare(p, "MapToInt");
        if (q == 0 || this.B.Compare(p, "Map To Int") == 0)
        {
          return "Map To Int";
        }
        q = this.B.Compare(p, "MapToLongVarchar");
        if (q == 0 || this.B.Compare(p, "Map To Long Varchar") == 0)
        {
          return "Map To Long Varchar";
        }
        q = this.B.Compare(p, "MapToWVarchar");
        if (q == 0 || this.B.Compare(p, "Map To WVarchar") == 0)
        {
          return "Map To WVarchar";
        }
        q = this.B.Compare(p, "MaximumColumnSize");
        if (q == 0 || this.B.Compare(p, "Maximum Column Size") == 0)
        {
          return "Maximum Column Size";
        }
        q = this.B.Compare(p, "MaxLogFileCount");
        if (q == 0 || this.B.Compare(p, "Max Log File Count") == 0)
        {
          return "Max Log File Count";
        }
        q = this.B.Compare(p, "MaxLogFileSize");
        if (q == 0 || this.B.Compare(p, "Max Log File Size") == 0)
        {
          return "Max Log File Size";
        }
        q = this.B.Compare(p, "MaxRows");
        if (q == 0 || this.B.Compare(p, "Max Rows") == 0)
        {
          return "Max Rows";
        }
        q = this.B.Compare(p, "OAuthAccessToken");
        if (q == 0 || this.B.Compare(p, "OAuth Access Token") == 0)
        {
          return "OAuth Access Token";
        }
        q = this.B.Compare(p, "OAuthClientId");
        if (q == 0 || this.B.Compare(p, "OAuth Client Id") == 0)
        {
          return "OAuth Client Id";
        }
        q = this.B.Compare(p, "OAuthClientSecret");
        if (q == 0 || this.B.Compare(p, "OAuth Client Secret") == 0)
        {
          return "OAuth Client Secret";
        }
        q = this.B.Compare(p, "OAuthExpiresIn");
        if (q == 0 || this.B.Compare(p, "OAuth Expires In") == 0)
        {
          return "OAuth Expires In";
        }
        q = this.B.Compare(p, "OAuthRefreshToken");
        if (q == 0 || this.B.Compare(p, "OAuth Refresh Token") == 0)
        {
          return "OAuth Refresh Token";
        }
        q = this.B.Compare(p, "OAuthSettingsLocation");
        if (q == 0 || this.B.Compare(p, "OAuth Settings Location") == 0)
        {
          return "OAuth Settings Location";
        }
        q = this.B.Compare(p, "OAuthTokenTimestamp");
        if (q == 0 || this.B.Compare(p, "OAuth Token Timestamp") == 0)
        {
          return "OAuth Token Timestamp";
        }
        q = this.B.Compare(p, "OAuthVerifier");
        if (q == 0 || this.B.Compare(p, "OAuth Verifier") == 0)
        {
          return "OAuth Verifier";
        }
        q = this.B.Compare(p, "Offline");
        if (q == 0 || this.B.Compare(p, "Offline") == 0)
        {
          return "Offline";
        }
        q = this.B.Compare(p, "Other");
        if (q == 0 || this.B.Compare(p, "Other") == 0)
        {
          return "Other";
        }
        q = this.B.Compare(p, "Pagesize");
        if (q == 0 || this.B.Compare(p, "Pagesize") == 0)
        {
          return "Pagesize";
        }
        q = this.B.Compare(p, "ProxyAuthScheme");
        if (q == 0 || this.B.Compare(p, "Proxy Auth Scheme") == 0)
        {
          return "Proxy Auth Scheme";
        }
        q = this.B.Compare(p, "ProxyAutoDetect");
        if (q == 0 || this.B.Compare(p, "Proxy Auto Detect") == 0)
        {
          return "Proxy Auto Detect";
        }
        q = this.B.Compare(p, "ProxyExceptions");
        if (q == 0 || this.B.Compare(p, "Proxy Exceptions") == 0)
        {
          return "Proxy Exceptions";
        }
        q = this.B.Compare(p, "ProxyPassword");
        if (q == 0 || this.B.Compare(p, "Proxy Password") == 0)
        {
          return "Proxy Password";
        }
        q = this.B.Compare(p, "ProxyPort");
        if (q == 0 || this.B.Compare(p, "Proxy Port") == 0)
        {
          return "Proxy Port";
        }
        q = this.B.Compare(p, "ProxyServer");
        if (q == 0 || this.B.Compare(p, "Proxy Server") == 0)
        {
          return "Proxy Server";
        }
        // Maps "ProxySSLType" or "Proxy SSL Type" to the display name "Proxy SSL Type", keeping
        // the capital acronym that the lowercase key "proxyssltype" drops.
        q = this.B.Compare(p, "ProxySSLType");
        if (q == 0 || this.B.Compare(p, "Proxy SSL Type") == 0)
        {
          return "Proxy SSL Type";
        }
        q = this.B.Compare(p, "ProxyUser");
        if (q == 0 || this.B.Compare(p, "Proxy User") == 0)
        {
          return "Proxy User";
        }
        q = this.B.Compare(p, "PseudoColumns");
        if (q == 0 || this.B.Compare(p, "Pseudo Columns") == 0)
        {
          return "Pseudo Columns";
        }
        // "Readonly" has the same compact and display spelling, and is returned unchanged even
        // though its value lives in field U.
        q = this.B.Compare(p, "Readonly");
        if (q == 0 || this.B.Compare(p, "Readonly") == 0)
        {
          return "Readonly";
        }
        q = this.B.Compare(p, "RetryDailyLimit");
        if (q == 0 || this.B.Compare(p, "Retry Daily Limit") == 0)
        {
          return "Retry Daily Limit";
        }
        q = this.B.Compare(p, "RetryWaitTime");
        if (q == 0 || this.B.Compare(p, "Retry Wait Time") == 0)
        {
          return "Retry Wait Time";
        }
        q = this.B.Compare(p, "RTK");
        if (q == 0 || this.B.Compare(p, "RTK") == 0)
        {
          return "RTK";
        }
        q = this.B.Compare(p, "Schema");
        if (q == 0 || this.B.Compare(p, "Schema") == 0)
        {
          return "Schema";
        }
        q = this.B.Compare(p, "Scope");
        if (q == 0 || this.B.Compare(p, "Scope") == 0)
        {
          return "Scope";
        }
        q = this.B.Compare(p, "SSLServerCert");
        if (q == 0 || this.B.Compare(p, "SSL Server Cert") == 0)
        {
          return "SSL Server Cert";
        }
        q = this.B.Compare(p, "Tables");
        if (q == 0 || this.B.Compare(p, "Tables") == 0)
        {
          return "Tables";
        }
        q = this.B.Compare(p, "Tenant");
        if (q == 0 || this.B.Compare(p, "Tenant") == 0)
        {
          return "Tenant";
        }
        q = this.B.Compare(p, "Timeout");
        if (q == 0 || this.B.Compare(p, "Timeout") == 0)
        {
          return "Timeout";
        }
        q = this.B.Compare(p, "UpperCaseIdentifiers");
        if (q == 0 || this.B.Compare(p, "Upper Case Identifiers") == 0)
        {
          return "Upper Case Identifiers";
        }
        q = this.B.Compare(p, "UseOptimizedFiltersOnly");
        if (q == 0 || this.B.Compare(p, "Use Optimized Filters Only") == 0)
        {
          return "Use Optimized Filters Only";
        }
        q = this.B.Compare(p, "UserDefinedViews");
        if (q == 0 || this.B.Compare(p, "User Defined Views") == 0)
        {
          return "User Defined Views";
        }
        q = this.B.Compare(p, "Verbosity");
        if (q == 0 || this.B.Compare(p, "Verbosity") == 0)
        {
          return "Verbosity";
        }
        q = this.B.Compare(p, "Views");
        if (q == 0 || this.B.Compare(p, "Views") == 0)
        {
          return "Views";
        }
        // An empty string, not null, marks an unknown name. It never equals any of the 69 display
        // names.
        return "";
      }

      /// <summary>
      /// Walks all 69 settings and, for each compact name the collection does not already hold,
      /// adds the field's current value as text. Entries already present are left untouched, so
      /// values supplied earlier win over these fields. Calling it twice adds nothing the second
      /// time for keys found by the first call. Because every field is read through ToString, a
      /// null string field here would throw NullReferenceException; ResetToDefaults and SetSetting
      /// never store null.
      /// </summary>
      public override void FillMissingSettings(HeaderCollection p)
      {
        // Reused for each presence check, and only its false case leads to an add.
        bool q;
        // The presence test and the add each derive their key from the same compact name, but
        // through two different NameEncoder methods, bx and bD. A name changed in one call of a
        // pair must be changed in the other, or the check and the add will stop lining up.
        q = p.ContainsKey(NameEncoder.bx("AuthScheme"));
        if (q == false)
        {
          // Values are always added as strings. For string fields, ToString returns the same text,
          // so "PKCE" is written unchanged.
          p.g(NameEncoder.bD("AuthScheme"), this.authScheme.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("AutoCache"));
        if (q == false)
        {
          // Bool fields are written with bool.ToString, which gives "True" or "False".
          // Convert.ToBoolean in SetSetting parses both back, so a value can round-trip through
          // this collection.
          p.g(NameEncoder.bD("AutoCache"), this.autoCache.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("AutoExpandDetails"));
        if (q == false)
        {
          p.g(NameEncoder.bD("AutoExpandDetails"), this.autoExpandDetails.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("BatchSize"));
        if (q == false)
        {
          // Int fields are written with int.ToString, so the default batch size appears as "0" and
          // the default page size as "100". Convert.ToInt32 in SetSetting reads those strings back
          // unchanged.
          p.g(NameEncoder.bD("BatchSize"), this.batchSize.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("BrowsableSchemas"));
        if (q == false)
        {
          p.g(NameEncoder.bD("BrowsableSchemas"), this.browsableSchemas.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CacheConnection"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CacheConnection"), this.cacheConnection.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CacheDriver"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CacheDriver"), this.cacheDriver.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CacheLocation"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CacheLocation"), this.cacheLocation.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CacheMetadata"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CacheMetadata"), this.cacheMetadata.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CacheProvider"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CacheProvider"), this.cacheProvider.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CacheTolerance"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CacheTolerance"), this.cacheTolerance.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("CallbackURL"));
        if (q == false)
        {
          p.g(NameEncoder.bD("CallbackURL"), this.callbackUrl.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("DefaultDomain"));
        if (q == false)
        {
          p.g(NameEncoder.bD("DefaultDomain"), this.defaultDomain.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("EnableForeignKeyDetection"));
        if (q == false)
        {
          p.g(NameEncoder.bD("EnableForeignKeyDetection"), this.enableForeignKeyDetection.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("FirewallPassword"));
        if (q == false)
        {
          p.g(NameEncoder.bD("FirewallPassword"), this.firewallPassword.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("FirewallPort"));
        if (q == false)
        {
          p.g(NameEncoder.bD("FirewallPort"), this.firewallPort.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("FirewallServer"));
        if (q == false)
        {
          p.g(NameEncoder.bD("FirewallServer"), this.firewallServer.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("FirewallType"));
        if (q == false)
        {
          p.g(NameEncoder.bD("FirewallType"), this.firewallType.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("FirewallUser"));
        if (q == false)
        {
          p.g(NameEncoder.bD("FirewallUser"), this.firewallUser.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("IncludeArchived"));
        if (q == false)
        {
          p.g(NameEncoder.bD("IncludeArchived"), this.includeArchived.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("IncludeDualTable"));
        if (q == false)
        {
          p.g(NameEncoder.bD("IncludeDualTable"), this.includeDualTable.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("InitiateOAuth"));
        if (q == false)
        {
          p.g(NameEncoder.bD("InitiateOAuth"), this.initiateOAuth.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("LimitKeySize"));
        if (q == false)
        {
          p.g(NameEncoder.bD("LimitKeySize"), this.limitKeySize.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Location"));
        if (q == false)
        {
          // Writes the schema path, not the cache path, under the key "Location". The %APPDATA%
          // placeholder is passed on unexpanded.
          p.g(NameEncoder.bD("Location"), this.location.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Logfile"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Logfile"), this.logFile.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("LogModules"));
        if (q == false)
        {
          p.g(NameEncoder.bD("LogModules"), this.logModules.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MapBigintToVarchar"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MapBigintToVarchar"), this.mapBigintToVarchar.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MapToInt"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MapToInt"), this.mapToInt.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MapToLongVarchar"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MapToLongVarchar"), this.mapToLongVarchar.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MapToWVarchar"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MapToWVarchar"), this.mapToWVarchar.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MaximumColumnSize"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MaximumColumnSize"), this.maximumColumnSize.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MaxLogFileCount"));
        if (q == false)
        {
          // The default of -1 is written as the text "-1", the same text that the string-typed
          // "MapToLongVarchar" default already holds.
          p.g(NameEncoder.bD("MaxLogFileCount"), this.maxLogFileCount.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MaxLogFileSize"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MaxLogFileSize"), this.maxLogFileSize.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("MaxRows"));
        if (q == false)
        {
          p.g(NameEncoder.bD("MaxRows"), this.maxRows.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthAccessToken"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthAccessToken"), this.oAuthAccessToken.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthClientId"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthClientId"), this.oAuthClientId.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthClientSecret"));
        if (q == false)
        {
          // Secret and token fields are copied into the collection as plain text, just like every
          // other setting; nothing here masks them.
          p.g(NameEncoder.bD("OAuthClientSecret"), this.oAuthClientSecret.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthExpiresIn"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthExpiresIn"), this.oAuthExpiresIn.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthRefreshToken"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthRefreshToken"), this.oAuthRefreshToken.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthSettingsLocation"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthSettingsLocation"), this.oAuthSettingsLocation.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthTokenTimestamp"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthTokenTimestamp"), this.oAuthTokenTimestamp.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("OAuthVerifier"));
        if (q == false)
        {
          p.g(NameEncoder.bD("OAuthVerifier"), this.oAuthVerifier.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Offline"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Offline"), this.offline.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Other"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Other"), this.other.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Pagesize"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Pagesize"), this.pageSize.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyAuthScheme"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyAuthScheme"), this.proxyAuthScheme.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyAutoDetect"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyAutoDetect"), this.proxyAutoDetect.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyExceptions"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyExceptions"), this.proxyExceptions.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyPassword"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyPassword"), this.proxyPassword.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyPort"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyPort"), this.proxyPort.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyServer"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyServer"), this.proxyServer.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxySSLType"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxySSLType"), this.proxySslType.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("ProxyUser"));
        if (q == false)
        {
          p.g(NameEncoder.bD("ProxyUser"), this.proxyUser.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("PseudoColumns"));
        if (q == false)
        {
          p.g(NameEncoder.bD("PseudoColumns"), this.pseudoColumns.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Readonly"));
        if (q == false)
        {
          // The value for the "Readonly" key comes from field U, written as "True" or "False".
          p.g(NameEncoder.bD("Readonly"), this.U.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("RetryDailyLimit"));
        if (q == false)
        {
          p.g(NameEncoder.bD("RetryDailyLimit"), this.retryDailyLimit.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("RetryWaitTime"));
        if (q == false)
        {
          p.g(NameEncoder.bD("RetryWaitTime"), this.retryWaitTime.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("RTK"));
        if (q == false)
        {
          p.g(NameEncoder.bD("RTK"), this.rtk.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Schema"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Schema"), this.schema.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Scope"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Scope"), this.scope.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("SSLServerCert"));
        if (q == false)
        {
          p.g(NameEncoder.bD("SSLServerCert"), this.sslServerCert.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Tables"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Tables"), this.tables.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Tenant"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Tenant"), this.tenant.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Timeout"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Timeout"), this.timeout.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("UpperCaseIdentifiers"));
        if (q == false)
        {
          p.g(NameEncoder.bD("UpperCaseIdentifiers"), this.upperCaseIdentifiers.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("UseOptimizedFiltersOnly"));
        if (q == false)
        {
          p.g(NameEncoder.bD("UseOptimizedFiltersOnly"), this.useOptimizedFiltersOnly.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("UserDefinedViews"));
        if (q == false)
        {
          p.g(NameEncoder.bD("UserDefinedViews"), this.userDefinedViews.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Verbosity"));
        if (q == false)
        {
          p.g(NameEncoder.bD("Verbosity"), this.verbosity.ToString());
        }
        q = p.ContainsKey(NameEncoder.bx("Views"));
        if (q == false)
        {
          // This is the last of the 69 settings. The method returns nothing, and the only effect
          // is the entries added to the collection passed in.
          p.g(NameEncoder.bD("Views"), this.views.ToString());
        }
      }
    }

}
