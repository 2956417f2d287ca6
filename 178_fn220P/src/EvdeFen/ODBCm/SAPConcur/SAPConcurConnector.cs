/*
 * Holds a fixed set of 72 connection settings for one provider and exposes them by name. Lookup is
 * done with chains of case-insensitive string comparisons rather than a table. Init and
 * ResetProperty assign the same literal defaults. HasProperty and GetPropertyDisplayName accept
 * either the spaced display name or the joined name, GetProperty and SetProperty accept only the
 * joined name, and ResetProperty accepts only the display name. GetConnectionProperties lists the
 * display names, and CheckConnectionString copies current values into a ConnectionSettings for
 * every key it lacks. All eight methods repeat the same 72 names in the same order, so adding,
 * renaming or removing a setting means editing every one of them together.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.SAPConcur
{
    /// <summary>
    /// The SAPConcurConnector holds the connection properties of the SAPConcur provider and their default values.
    /// </summary>
    internal sealed class SAPConcurConnector : Connector
    {
        /// <summary>
        /// Assigns each of the 72 settings its default, in the order the other methods use. Nothing
        /// is read first, so calling it again discards any value stored through SetProperty. Each
        /// literal here has to equal the one in the matching ResetProperty branch. The two lists
        /// are kept separately, and a mismatch would make a reset restore a different value from
        /// the one Init gives.
        /// </summary>
        public override void Init()
        {
            // Text settings start as a string literal, often an empty one, rather than null.
            // CheckConnectionString calls ToString on every setting, so a string setting must hold
            // at least an empty string when that method runs.
            this.AuthScheme = "OAuth";
            // Flags are assigned bool literals here and later converted with Convert.ToBoolean in
            // SetProperty. GetProperty returns them in their own type, not as the text "False".
            this.AutoCache = false;
            // Numeric settings get integer literals here and are parsed with Convert.ToInt32 in
            // SetProperty. That conversion limits every numeric setting to the Int32 range,
            // whatever its default.
            this.BatchSize = 0;
            this.BrowsableSchemas = "";
            this.CacheConnection = "";
            this.CacheDriver = "";
            // The path is stored verbatim: each doubled backslash in the literal is one backslash
            // in the value, and the percent-delimited part stays unexpanded because nothing in
            // this class resolves it. Location below uses the same folder with a Schema subfolder
            // appended. ResetProperty repeats both literals, so a change here must be copied
            // there.
            this.CacheLocation = "%APPDATA%\\EvdeFen\\SAPConcur Data Provider";
            this.CacheMetadata = false;
            this.CacheProvider = "";
            // 600 is kept as a plain integer. This class attaches no unit to it and never compares
            // it against anything, it only stores, returns and writes it out.
            this.CacheTolerance = 600;
            this.CallbackURL = "";
            this.CompanyId = "";
            this.CompanyRequestToken = "";
            this.ConcurInstanceURL = "";
            this.DefaultDomain = "";
            // Most boolean settings default to false. Only MapToWVarchar and ProxyAutoDetect,
            // further down, start as true.
            this.EnableForeignKeyDetection = false;
            this.FirewallPassword = "";
            this.FirewallPort = 0;
            this.FirewallServer = "";
            // FirewallType, InitiateOAuth, OAuthGrantType, ProxyAuthScheme and ProxySSLType
            // default to upper-case keywords. SetProperty stores any text for them through
            // Convert.ToString without checking it against a set of allowed words, so this class
            // accepts any spelling or case.
            this.FirewallType = "NONE";
            this.FirewallUser = "";
            this.GeoLocation = "";
            this.IncludeDualTable = false;
            // The keyword default is stored as written. ResetProperty restores the same literal,
            // and CheckConnectionString writes it unchanged when the settings lack this key.
            this.InitiateOAuth = "GETANDREFRESH";
            // 255 here and 16000 for MaximumColumnSize are integer literals that this class only
            // stores and reports. It applies neither as a limit anywhere in its own code.
            this.LimitKeySize = 255;
            // The default schema folder is the CacheLocation folder with a Schema subfolder
            // appended. It is written out as a separate literal rather than built from
            // CacheLocation, so changing one does not change the other.
            this.Location = "%APPDATA%\\EvdeFen\\SAPConcur Data Provider\\Schema";
            this.Logfile = "";
            this.LoginId = "";
            this.LogModules = "";
            this.MapBigintToVarchar = false;
            this.MapToInt = false;
            // MapToLongVarchar keeps its default as the string "-1", while MaxLogFileCount and
            // MaxRows hold -1 as integers. GetProperty therefore returns text for the first and an
            // integer for the other two, and callers must cast to the matching type.
            this.MapToLongVarchar = "-1";
            // MapToWVarchar and ProxyAutoDetect are the only flags whose default is true. For both
            // of them CheckConnectionString writes "True" when the key is missing.
            this.MapToWVarchar = true;
            this.MaximumColumnSize = 16000;
            this.MaxLogFileCount = -1;
            // The size is stored as text with its unit suffix, not as a number. SetProperty keeps
            // whatever string it receives, so no size parsing happens in this class.
            this.MaxLogFileSize = "100MB";
            // MaxRows is an integer -1 by default, unlike the textual "-1" of MapToLongVarchar.
            // Int32.ToString later writes it as "-1".
            this.MaxRows = -1;
            this.OAuthAccessToken = "";
            this.OAuthClientId = "";
            this.OAuthClientSecret = "";
            this.OAuthExpiresIn = "";
            // The grant type default is an upper-case keyword string. Like the other keyword
            // settings, it accepts any text through SetProperty.
            this.OAuthGrantType = "CODE";
            this.OAuthRefreshToken = "";
            // The value keeps its scheme prefix and percent placeholder as written. This class
            // neither resolves nor checks it, and ResetProperty restores the identical literal.
            this.OAuthSettingsLocation = "registry://%DSN%";
            this.OAuthTokenTimestamp = "";
            this.OAuthVerifier = "";
            // Offline, Readonly and UseSandbox start false. All three are converted with
            // Convert.ToBoolean when set, so only bools, numbers, null and the texts true or false
            // in any case are accepted.
            this.Offline = false;
            this.Other = "";
            // The setting is named Pagesize as a single word. Its display name has no space, so
            // "Page Size" is not accepted by any lookup in this class.
            this.Pagesize = 25;
            this.Password = "";
            // Proxy settings default to the keyword BASIC for the scheme, automatic detection on,
            // port 80 and AUTO for the SSL type. The remaining proxy settings start as empty
            // strings.
            this.ProxyAuthScheme = "BASIC";
            this.ProxyAutoDetect = true;
            this.ProxyExceptions = "";
            this.ProxyPassword = "";
            // ProxyPort defaults to 80, while FirewallPort defaults to 0. Both are plain integers,
            // and SetProperty accepts any Int32 value for either.
            this.ProxyPort = 80;
            this.ProxyServer = "";
            this.ProxySSLType = "AUTO";
            this.ProxyUser = "";
            this.PseudoColumns = "";
            // Readonly is stored and reported here like any other flag. This class does not itself
            // act on it.
            this.Readonly = false;
            // Region is a text setting with a two-letter default. SetProperty accepts any string
            // for it without validation.
            this.Region = "US";
            this.RTK = "";
            this.SSLServerCert = "";
            this.Tables = "";
            // Timeout is an integer. Like the other numeric settings, it is written by
            // CheckConnectionString as its Int32.ToString text, here "60".
            this.Timeout = 60;
            this.UpperCaseIdentifiers = false;
            this.UserDefinedViews = "";
            this.UserId = "";
            this.Username = "";
            this.UseSandbox = false;
            // Verbosity is a string even though its default looks numeric. SetProperty stores
            // Convert.ToString of the input, so passing the integer 3 stores "3", and GetProperty
            // returns a string.
            this.Verbosity = "1";
            // Views is the last setting in the shared order. Any setting added after it must also
            // be appended in that same position in the seven other methods.
            this.Views = "";
        }

        /// <summary>
        /// Resets the connection property to its default value.
        /// </summary>
        /// <param name="propertyName">The connection property display name.</param>
        /// <returns>True if the connection property exists and was reset; otherwise, false.</returns>
        public override bool ResetProperty(string propertyName)
        {
            // Matches only the spaced display name, ignoring case: "auth scheme" or "AUTH SCHEME"
            // reset AuthScheme, but the joined "AuthScheme" that GetProperty and SetProperty use
            // falls through every branch and gets false. GetPropertyDisplayName turns a joined key
            // into the form accepted here. A null name compares less than every literal under
            // string.Compare, so it matches nothing and returns false without an exception.
            if (string.Compare(propertyName, "Auth Scheme", true) == 0) { this.AuthScheme = "OAuth"; return true; }
            // Each branch assigns one default and returns at once, so at most one setting changes
            // per call. Because no display name appears twice, branch order only affects how many
            // comparisons an unknown name costs, up to 72.
            if (string.Compare(propertyName, "Auto Cache", true) == 0) { this.AutoCache = false; return true; }
            if (string.Compare(propertyName, "Batch Size", true) == 0) { this.BatchSize = 0; return true; }
            if (string.Compare(propertyName, "Browsable Schemas", true) == 0) { this.BrowsableSchemas = ""; return true; }
            if (string.Compare(propertyName, "Cache Connection", true) == 0) { this.CacheConnection = ""; return true; }
            if (string.Compare(propertyName, "Cache Driver", true) == 0) { this.CacheDriver = ""; return true; }
            // This literal duplicates the Init default for CacheLocation. The two must stay
            // identical, or a reset and a fresh Init would disagree.
            if (string.Compare(propertyName, "Cache Location", true) == 0) { this.CacheLocation = "%APPDATA%\\EvdeFen\\SAPConcur Data Provider"; return true; }
            if (string.Compare(propertyName, "Cache Metadata", true) == 0) { this.CacheMetadata = false; return true; }
            if (string.Compare(propertyName, "Cache Provider", true) == 0) { this.CacheProvider = ""; return true; }
            // The reset value 600 repeats the Init literal. Editing a default means editing both
            // places.
            if (string.Compare(propertyName, "Cache Tolerance", true) == 0) { this.CacheTolerance = 600; return true; }
            if (string.Compare(propertyName, "Callback URL", true) == 0) { this.CallbackURL = ""; return true; }
            if (string.Compare(propertyName, "Company Id", true) == 0) { this.CompanyId = ""; return true; }
            if (string.Compare(propertyName, "Company Request Token", true) == 0) { this.CompanyRequestToken = ""; return true; }
            if (string.Compare(propertyName, "Concur Instance URL", true) == 0) { this.ConcurInstanceURL = ""; return true; }
            if (string.Compare(propertyName, "Default Domain", true) == 0) { this.DefaultDomain = ""; return true; }
            if (string.Compare(propertyName, "Enable Foreign Key Detection", true) == 0) { this.EnableForeignKeyDetection = false; return true; }
            if (string.Compare(propertyName, "Firewall Password", true) == 0) { this.FirewallPassword = ""; return true; }
            if (string.Compare(propertyName, "Firewall Port", true) == 0) { this.FirewallPort = 0; return true; }
            if (string.Compare(propertyName, "Firewall Server", true) == 0) { this.FirewallServer = ""; return true; }
            if (string.Compare(propertyName, "Firewall Type", true) == 0) { this.FirewallType = "NONE"; return true; }
            if (string.Compare(propertyName, "Firewall User", true) == 0) { this.FirewallUser = ""; return true; }
            if (string.Compare(propertyName, "Geo Location", true) == 0) { this.GeoLocation = ""; return true; }
            if (string.Compare(propertyName, "Include Dual Table", true) == 0) { this.IncludeDualTable = false; return true; }
            // Resets to the same upper-case keyword Init assigns. The comparison is
            // case-insensitive, so "initiate oauth" reaches this branch too.
            if (string.Compare(propertyName, "Initiate OAuth", true) == 0) { this.InitiateOAuth = "GETANDREFRESH"; return true; }
            if (string.Compare(propertyName, "Limit Key Size", true) == 0) { this.LimitKeySize = 255; return true; }
            // Location, Logfile, Offline, Other, Pagesize, Password, Readonly, Region, RTK,
            // Tables, Timeout, Username, Verbosity and Views have display names without a space.
            // For these 14 settings the joined and spaced forms are the same string, and either
            // reaches its branch here.
            if (string.Compare(propertyName, "Location", true) == 0) { this.Location = "%APPDATA%\\EvdeFen\\SAPConcur Data Provider\\Schema"; return true; }
            if (string.Compare(propertyName, "Logfile", true) == 0) { this.Logfile = ""; return true; }
            if (string.Compare(propertyName, "Login Id", true) == 0) { this.LoginId = ""; return true; }
            if (string.Compare(propertyName, "Log Modules", true) == 0) { this.LogModules = ""; return true; }
            if (string.Compare(propertyName, "Map Bigint To Varchar", true) == 0) { this.MapBigintToVarchar = false; return true; }
            if (string.Compare(propertyName, "Map To Int", true) == 0) { this.MapToInt = false; return true; }
            // Restores MapToLongVarchar to the text "-1", matching Init, not to an integer.
            if (string.Compare(propertyName, "Map To Long Varchar", true) == 0) { this.MapToLongVarchar = "-1"; return true; }
            if (string.Compare(propertyName, "Map To WVarchar", true) == 0) { this.MapToWVarchar = true; return true; }
            if (string.Compare(propertyName, "Maximum Column Size", true) == 0) { this.MaximumColumnSize = 16000; return true; }
            // MaxLogFileCount and MaxRows below are reset to the integer -1, the same as in Init.
            if (string.Compare(propertyName, "Max Log File Count", true) == 0) { this.MaxLogFileCount = -1; return true; }
            if (string.Compare(propertyName, "Max Log File Size", true) == 0) { this.MaxLogFileSize = "100MB"; return true; }
            if (string.Compare(propertyName, "Max Rows", true) == 0) { this.MaxRows = -1; return true; }
            if (string.Compare(propertyName, "OAuth Access Token", true) == 0) { this.OAuthAccessToken = ""; return true; }
            if (string.Compare(propertyName, "OAuth Client Id", true) == 0) { this.OAuthClientId = ""; return true; }
            if (string.Compare(propertyName, "OAuth Client Secret", true) == 0) { this.OAuthClientSecret = ""; return true; }
            if (string.Compare(propertyName, "OAuth Expires In", true) == 0) { this.OAuthExpiresIn = ""; return true; }
            if (string.Compare(propertyName, "OAuth Grant Type", true) == 0) { this.OAuthGrantType = "CODE"; return true; }
            if (string.Compare(propertyName, "OAuth Refresh Token", true) == 0) { this.OAuthRefreshToken = ""; return true; }
            if (string.Compare(propertyName, "OAuth Settings Location", true) == 0) { this.OAuthSettingsLocation = "registry://%DSN%"; return true; }
            if (string.Compare(propertyName, "OAuth Token Timestamp", true) == 0) { this.OAuthTokenTimestamp = ""; return true; }
            if (string.Compare(propertyName, "OAuth Verifier", true) == 0) { this.OAuthVerifier = ""; return true; }
            if (string.Compare(propertyName, "Offline", true) == 0) { this.Offline = false; return true; }
            if (string.Compare(propertyName, "Other", true) == 0) { this.Other = ""; return true; }
            if (string.Compare(propertyName, "Pagesize", true) == 0) { this.Pagesize = 25; return true; }
            if (string.Compare(propertyName, "Password", true) == 0) { this.Password = ""; return true; }
            if (string.Compare(propertyName, "Proxy Auth Scheme", true) == 0) { this.ProxyAuthScheme = "BASIC"; return true; }
            // ProxyAutoDetect resets to true, one of the two flags whose default is not false. The
            // other is MapToWVarchar above.
            if (string.Compare(propertyName, "Proxy Auto Detect", true) == 0) { this.ProxyAutoDetect = true; return true; }
            if (string.Compare(propertyName, "Proxy Exceptions", true) == 0) { this.ProxyExceptions = ""; return true; }
            if (string.Compare(propertyName, "Proxy Password", true) == 0) { this.ProxyPassword = ""; return true; }
            if (string.Compare(propertyName, "Proxy Port", true) == 0) { this.ProxyPort = 80; return true; }
            if (string.Compare(propertyName, "Proxy Server", true) == 0) { this.ProxyServer = ""; return true; }
            if (string.Compare(propertyName, "Proxy SSL Type", true) == 0) { this.ProxySSLType = "AUTO"; return true; }
            if (string.Compare(propertyName, "Proxy User", true) == 0) { this.ProxyUser = ""; return true; }
            if (string.Compare(propertyName, "Pseudo Columns", true) == 0) { this.PseudoColumns = ""; return true; }
            if (string.Compare(propertyName, "Readonly", true) == 0) { this.Readonly = false; return true; }
            if (string.Compare(propertyName, "Region", true) == 0) { this.Region = "US"; return true; }
            if (string.Compare(propertyName, "RTK", true) == 0) { this.RTK = ""; return true; }
            if (string.Compare(propertyName, "SSL Server Cert", true) == 0) { this.SSLServerCert = ""; return true; }
            if (string.Compare(propertyName, "Tables", true) == 0) { this.Tables = ""; return true; }
            if (string.Compare(propertyName, "Timeout", true) == 0) { this.Timeout = 60; return true; }
            if (string.Compare(propertyName, "Upper Case Identifiers", true) == 0) { this.UpperCaseIdentifiers = false; return true; }
            if (string.Compare(propertyName, "User Defined Views", true) == 0) { this.UserDefinedViews = ""; return true; }
            if (string.Compare(propertyName, "User Id", true) == 0) { this.UserId = ""; return true; }
            if (string.Compare(propertyName, "Username", true) == 0) { this.Username = ""; return true; }
            if (string.Compare(propertyName, "Use Sandbox", true) == 0) { this.UseSandbox = false; return true; }
            // Verbosity resets to the string "1", in keeping with its text type.
            if (string.Compare(propertyName, "Verbosity", true) == 0) { this.Verbosity = "1"; return true; }
            if (string.Compare(propertyName, "Views", true) == 0) { this.Views = ""; return true; }

            // Reached only when no display name matched, including null, empty text and joined
            // names that contain spaces in their display form. No setting is changed in that case.
            return false;
        }

        /// <summary>
        /// Tests whether the connection property exists.
        /// </summary>
        /// <param name="propertyName">The connection property name, with or without spaces.</param>
        /// <returns>True if the connection property is defined; otherwise, false.</returns>
        public override bool HasProperty(string propertyName)
        {
            // Each row accepts two spellings of one setting, joined and spaced, both compared
            // ignoring case: "authscheme", "AUTH SCHEME" and "Auth Scheme" all return true. Other
            // spacing matches neither form. For example, "AuthScheme " with a trailing space or
            // "Auth  Scheme" with two spaces returns false.
            if (string.Compare(propertyName, "AuthScheme", true) == 0 || string.Compare(propertyName, "Auth Scheme", true) == 0) { return true; }
            if (string.Compare(propertyName, "AutoCache", true) == 0 || string.Compare(propertyName, "Auto Cache", true) == 0) { return true; }
            if (string.Compare(propertyName, "BatchSize", true) == 0 || string.Compare(propertyName, "Batch Size", true) == 0) { return true; }
            if (string.Compare(propertyName, "BrowsableSchemas", true) == 0 || string.Compare(propertyName, "Browsable Schemas", true) == 0) { return true; }
            if (string.Compare(propertyName, "CacheConnection", true) == 0 || string.Compare(propertyName, "Cache Connection", true) == 0) { return true; }
            if (string.Compare(propertyName, "CacheDriver", true) == 0 || string.Compare(propertyName, "Cache Driver", true) == 0) { return true; }
            if (string.Compare(propertyName, "CacheLocation", true) == 0 || string.Compare(propertyName, "Cache Location", true) == 0) { return true; }
            if (string.Compare(propertyName, "CacheMetadata", true) == 0 || string.Compare(propertyName, "Cache Metadata", true) == 0) { return true; }
            if (string.Compare(propertyName, "CacheProvider", true) == 0 || string.Compare(propertyName, "Cache Provider", true) == 0) { return true; }
            if (string.Compare(propertyName, "CacheTolerance", true) == 0 || string.Compare(propertyName, "Cache Tolerance", true) == 0) { return true; }
            if (string.Compare(propertyName, "CallbackURL", true) == 0 || string.Compare(propertyName, "Callback URL", true) == 0) { return true; }
            if (string.Compare(propertyName, "CompanyId", true) == 0 || string.Compare(propertyName, "Company Id", true) == 0) { return true; }
            if (string.Compare(propertyName, "CompanyRequestToken", true) == 0 || string.Compare(propertyName, "Company Request Token", true) == 0) { return true; }
            if (string.Compare(propertyName, "ConcurInstanceURL", true) == 0 || string.Compare(propertyName, "Concur Instance URL", true) == 0) { return true; }
            if (string.Compare(propertyName, "DefaultDomain", true) == 0 || string.Compare(propertyName, "Default Domain", true) == 0) { return true; }
            if (string.Compare(propertyName, "EnableForeignKeyDetection", true) == 0 || string.Compare(propertyName, "Enable Foreign Key Detection", true) == 0) { return true; }
            if (string.Compare(propertyName, "FirewallPassword", true) == 0 || string.Compare(propertyName, "Firewall Password", true) == 0) { return true; }
            if (string.Compare(propertyName, "FirewallPort", true) == 0 || string.Compare(propertyName, "Firewall Port", true) == 0) { return true; }
            if (string.Compare(propertyName, "FirewallServer", true) == 0 || string.Compare(propertyName, "Firewall Server", true) == 0) { return true; }
            if (string.Compare(propertyName, "FirewallType", true) == 0 || string.Compare(propertyName, "Firewall Type", true) == 0) { return true; }
            if (string.Compare(propertyName, "FirewallUser", true) == 0 || string.Compare(propertyName, "Firewall User", true) == 0) { return true; }
            if (string.Compare(propertyName, "GeoLocation", true) == 0 || string.Compare(propertyName, "Geo Location", true) == 0) { return true; }
            if (string.Compare(propertyName, "IncludeDualTable", true) == 0 || string.Compare(propertyName, "Include Dual Table", true) == 0) { return true; }
            if (string.Compare(propertyName, "InitiateOAuth", true) == 0 || string.Compare(propertyName, "Initiate OAuth", true) == 0) { return true; }
            if (string.Compare(propertyName, "LimitKeySize", true) == 0 || string.Compare(propertyName, "Limit Key Size", true) == 0) { return true; }
            // The single-word settings need only one comparison, since their joined and display
            // forms are the same string. The 14 such rows here have no second test.
            if (string.Compare(propertyName, "Location", true) == 0) { return true; }
            if (string.Compare(propertyName, "Logfile", true) == 0) { return true; }
            if (string.Compare(propertyName, "LoginId", true) == 0 || string.Compare(propertyName, "Login Id", true) == 0) { return true; }
            if (string.Compare(propertyName, "LogModules", true) == 0 || string.Compare(propertyName, "Log Modules", true) == 0) { return true; }
            if (string.Compare(propertyName, "MapBigintToVarchar", true) == 0 || string.Compare(propertyName, "Map Bigint To Varchar", true) == 0) { return true; }
            if (string.Compare(propertyName, "MapToInt", true) == 0 || string.Compare(propertyName, "Map To Int", true) == 0) { return true; }
            if (string.Compare(propertyName, "MapToLongVarchar", true) == 0 || string.Compare(propertyName, "Map To Long Varchar", true) == 0) { return true; }
            if (string.Compare(propertyName, "MapToWVarchar", true) == 0 || string.Compare(propertyName, "Map To WVarchar", true) == 0) { return true; }
            if (string.Compare(propertyName, "MaximumColumnSize", true) == 0 || string.Compare(propertyName, "Maximum Column Size", true) == 0) { return true; }
            if (string.Compare(propertyName, "MaxLogFileCount", true) == 0 || string.Compare(propertyName, "Max Log File Count", true) == 0) { return true; }
            if (string.Compare(propertyName, "MaxLogFileSize", true) == 0 || string.Compare(propertyName, "Max Log File Size", true) == 0) { return true; }
            if (string.Compare(propertyName, "MaxRows", true) == 0 || string.Compare(propertyName, "Max Rows", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthAccessToken", true) == 0 || string.Compare(propertyName, "OAuth Access Token", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthClientId", true) == 0 || string.Compare(propertyName, "OAuth Client Id", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthClientSecret", true) == 0 || string.Compare(propertyName, "OAuth Client Secret", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthExpiresIn", true) == 0 || string.Compare(propertyName, "OAuth Expires In", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthGrantType", true) == 0 || string.Compare(propertyName, "OAuth Grant Type", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthRefreshToken", true) == 0 || string.Compare(propertyName, "OAuth Refresh Token", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthSettingsLocation", true) == 0 || string.Compare(propertyName, "OAuth Settings Location", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthTokenTimestamp", true) == 0 || string.Compare(propertyName, "OAuth Token Timestamp", true) == 0) { return true; }
            if (string.Compare(propertyName, "OAuthVerifier", true) == 0 || string.Compare(propertyName, "OAuth Verifier", true) == 0) { return true; }
            if (string.Compare(propertyName, "Offline", true) == 0) { return true; }
            if (string.Compare(propertyName, "Other", true) == 0) { return true; }
            // Only "Pagesize" is accepted, in any case; the two-word "Page Size" matches nothing
            // and returns false.
            if (string.Compare(propertyName, "Pagesize", true) == 0) { return true; }
            if (string.Compare(propertyName, "Password", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyAuthScheme", true) == 0 || string.Compare(propertyName, "Proxy Auth Scheme", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyAutoDetect", true) == 0 || string.Compare(propertyName, "Proxy Auto Detect", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyExceptions", true) == 0 || string.Compare(propertyName, "Proxy Exceptions", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyPassword", true) == 0 || string.Compare(propertyName, "Proxy Password", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyPort", true) == 0 || string.Compare(propertyName, "Proxy Port", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyServer", true) == 0 || string.Compare(propertyName, "Proxy Server", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxySSLType", true) == 0 || string.Compare(propertyName, "Proxy SSL Type", true) == 0) { return true; }
            if (string.Compare(propertyName, "ProxyUser", true) == 0 || string.Compare(propertyName, "Proxy User", true) == 0) { return true; }
            if (string.Compare(propertyName, "PseudoColumns", true) == 0 || string.Compare(propertyName, "Pseudo Columns", true) == 0) { return true; }
            if (string.Compare(propertyName, "Readonly", true) == 0) { return true; }
            if (string.Compare(propertyName, "Region", true) == 0) { return true; }
            if (string.Compare(propertyName, "RTK", true) == 0) { return true; }
            if (string.Compare(propertyName, "SSLServerCert", true) == 0 || string.Compare(propertyName, "SSL Server Cert", true) == 0) { return true; }
            if (string.Compare(propertyName, "Tables", true) == 0) { return true; }
            if (string.Compare(propertyName, "Timeout", true) == 0) { return true; }
            if (string.Compare(propertyName, "UpperCaseIdentifiers", true) == 0 || string.Compare(propertyName, "Upper Case Identifiers", true) == 0) { return true; }
            if (string.Compare(propertyName, "UserDefinedViews", true) == 0 || string.Compare(propertyName, "User Defined Views", true) == 0) { return true; }
            // UserId accepts both "UserId" and "User Id", whereas Username on the next row accepts
            // only the one-word form. "User Name" with a space returns false.
            if (string.Compare(propertyName, "UserId", true) == 0 || string.Compare(propertyName, "User Id", true) == 0) { return true; }
            if (string.Compare(propertyName, "Username", true) == 0) { return true; }
            if (string.Compare(propertyName, "UseSandbox", true) == 0 || string.Compare(propertyName, "Use Sandbox", true) == 0) { return true; }
            if (string.Compare(propertyName, "Verbosity", true) == 0) { return true; }
            if (string.Compare(propertyName, "Views", true) == 0) { return true; }

            // The set accepted here is wider than GetProperty's and SetProperty's. A true result
            // for a spaced name does not mean those methods accept the same string, because they
            // compare only the joined form.
            return false;
        }

        /// <summary>
        /// Returns the connection property value.
        /// </summary>
        /// <param name="propertyName">The connection property name.</param>
        /// <param name="propertyValue">Return the connection property value if exists.</param>
        /// <returns>True if the connection property exists; otherwise false.</returns>
        public override bool GetProperty(string propertyName, out object propertyValue)
        {
            // An out parameter must be assigned on every path, so it is cleared first. An
            // unmatched name therefore returns false with propertyValue left null.
            propertyValue = null;

            // Compares against the joined name written in lower case. The ignore-case flag also
            // lets "AuthScheme" or "AUTHSCHEME" match, but the spaced "Auth Scheme" does not. So
            // GetProperty("Auth Scheme", out v) returns false while HasProperty for the same
            // string returns true.
            if (string.Compare(propertyName, "authscheme", true) == 0) { propertyValue = this.AuthScheme; return true; }
            // The value comes back in the setting's own type, not converted to text. AutoCache
            // returns a flag and BatchSize a number, so callers must cast to the matching type
            // rather than assume a string.
            if (string.Compare(propertyName, "autocache", true) == 0) { propertyValue = this.AutoCache; return true; }
            if (string.Compare(propertyName, "batchsize", true) == 0) { propertyValue = this.BatchSize; return true; }
            if (string.Compare(propertyName, "browsableschemas", true) == 0) { propertyValue = this.BrowsableSchemas; return true; }
            if (string.Compare(propertyName, "cacheconnection", true) == 0) { propertyValue = this.CacheConnection; return true; }
            if (string.Compare(propertyName, "cachedriver", true) == 0) { propertyValue = this.CacheDriver; return true; }
            if (string.Compare(propertyName, "cachelocation", true) == 0) { propertyValue = this.CacheLocation; return true; }
            if (string.Compare(propertyName, "cachemetadata", true) == 0) { propertyValue = this.CacheMetadata; return true; }
            if (string.Compare(propertyName, "cacheprovider", true) == 0) { propertyValue = this.CacheProvider; return true; }
            if (string.Compare(propertyName, "cachetolerance", true) == 0) { propertyValue = this.CacheTolerance; return true; }
            if (string.Compare(propertyName, "callbackurl", true) == 0) { propertyValue = this.CallbackURL; return true; }
            if (string.Compare(propertyName, "companyid", true) == 0) { propertyValue = this.CompanyId; return true; }
            if (string.Compare(propertyName, "companyrequesttoken", true) == 0) { propertyValue = this.CompanyRequestToken; return true; }
            if (string.Compare(propertyName, "concurinstanceurl", true) == 0) { propertyValue = this.ConcurInstanceURL; return true; }
            if (string.Compare(propertyName, "defaultdomain", true) == 0) { propertyValue = this.DefaultDomain; return true; }
            if (string.Compare(propertyName, "enableforeignkeydetection", true) == 0) { propertyValue = this.EnableForeignKeyDetection; return true; }
            if (string.Compare(propertyName, "firewallpassword", true) == 0) { propertyValue = this.FirewallPassword; return true; }
            if (string.Compare(propertyName, "firewallport", true) == 0) { propertyValue = this.FirewallPort; return true; }
            if (string.Compare(propertyName, "firewallserver", true) == 0) { propertyValue = this.FirewallServer; return true; }
            if (string.Compare(propertyName, "firewalltype", true) == 0) { propertyValue = this.FirewallType; return true; }
            if (string.Compare(propertyName, "firewalluser", true) == 0) { propertyValue = this.FirewallUser; return true; }
            if (string.Compare(propertyName, "geolocation", true) == 0) { propertyValue = this.GeoLocation; return true; }
            if (string.Compare(propertyName, "includedualtable", true) == 0) { propertyValue = this.IncludeDualTable; return true; }
            if (string.Compare(propertyName, "initiateoauth", true) == 0) { propertyValue = this.InitiateOAuth; return true; }
            if (string.Compare(propertyName, "limitkeysize", true) == 0) { propertyValue = this.LimitKeySize; return true; }
            // "location" matches only the joined name. Since Location has no space in its display
            // form, the display name works here as well.
            if (string.Compare(propertyName, "location", true) == 0) { propertyValue = this.Location; return true; }
            if (string.Compare(propertyName, "logfile", true) == 0) { propertyValue = this.Logfile; return true; }
            if (string.Compare(propertyName, "loginid", true) == 0) { propertyValue = this.LoginId; return true; }
            if (string.Compare(propertyName, "logmodules", true) == 0) { propertyValue = this.LogModules; return true; }
            if (string.Compare(propertyName, "mapbiginttovarchar", true) == 0) { propertyValue = this.MapBigintToVarchar; return true; }
            if (string.Compare(propertyName, "maptoint", true) == 0) { propertyValue = this.MapToInt; return true; }
            // MapToLongVarchar returns its stored string, "-1" by default. MaxLogFileCount and
            // MaxRows return integers.
            if (string.Compare(propertyName, "maptolongvarchar", true) == 0) { propertyValue = this.MapToLongVarchar; return true; }
            if (string.Compare(propertyName, "maptowvarchar", true) == 0) { propertyValue = this.MapToWVarchar; return true; }
            if (string.Compare(propertyName, "maximumcolumnsize", true) == 0) { propertyValue = this.MaximumColumnSize; return true; }
            if (string.Compare(propertyName, "maxlogfilecount", true) == 0) { propertyValue = this.MaxLogFileCount; return true; }
            if (string.Compare(propertyName, "maxlogfilesize", true) == 0) { propertyValue = this.MaxLogFileSize; return true; }
            if (string.Compare(propertyName, "maxrows", true) == 0) { propertyValue = this.MaxRows; return true; }
            if (string.Compare(propertyName, "oauthaccesstoken", true) == 0) { propertyValue = this.OAuthAccessToken; return true; }
            if (string.Compare(propertyName, "oauthclientid", true) == 0) { propertyValue = this.OAuthClientId; return true; }
            if (string.Compare(propertyName, "oauthclientsecret", true) == 0) { propertyValue = this.OAuthClientSecret; return true; }
            if (string.Compare(propertyName, "oauthexpiresin", true) == 0) { propertyValue = this.OAuthExpiresIn; return true; }
            if (string.Compare(propertyName, "oauthgranttype", true) == 0) { propertyValue = this.OAuthGrantType; return true; }
            if (string.Compare(propertyName, "oauthrefreshtoken", true) == 0) { propertyValue = this.OAuthRefreshToken; return true; }
            if (string.Compare(propertyName, "oauthsettingslocation", true) == 0) { propertyValue = this.OAuthSettingsLocation; return true; }
            if (string.Compare(propertyName, "oauthtokentimestamp", true) == 0) { propertyValue = this.OAuthTokenTimestamp; return true; }
            if (string.Compare(propertyName, "oauthverifier", true) == 0) { propertyValue = this.OAuthVerifier; return true; }
            if (string.Compare(propertyName, "offline", true) == 0) { propertyValue = this.Offline; return true; }
            if (string.Compare(propertyName, "other", true) == 0) { propertyValue = this.Other; return true; }
            // Pagesize returns an integer, 25 unless SetProperty or ResetProperty changed it.
            if (string.Compare(propertyName, "pagesize", true) == 0) { propertyValue = this.Pagesize; return true; }
            if (string.Compare(propertyName, "password", true) == 0) { propertyValue = this.Password; return true; }
            if (string.Compare(propertyName, "proxyauthscheme", true) == 0) { propertyValue = this.ProxyAuthScheme; return true; }
            if (string.Compare(propertyName, "proxyautodetect", true) == 0) { propertyValue = this.ProxyAutoDetect; return true; }
            if (string.Compare(propertyName, "proxyexceptions", true) == 0) { propertyValue = this.ProxyExceptions; return true; }
            if (string.Compare(propertyName, "proxypassword", true) == 0) { propertyValue = this.ProxyPassword; return true; }
            if (string.Compare(propertyName, "proxyport", true) == 0) { propertyValue = this.ProxyPort; return true; }
            if (string.Compare(propertyName, "proxyserver", true) == 0) { propertyValue = this.ProxyServer; return true; }
            if (string.Compare(propertyName, "proxyssltype", true) == 0) { propertyValue = this.ProxySSLType; return true; }
            if (string.Compare(propertyName, "proxyuser", true) == 0) { propertyValue = this.ProxyUser; return true; }
            if (string.Compare(propertyName, "pseudocolumns", true) == 0) { propertyValue = this.PseudoColumns; return true; }
            if (string.Compare(propertyName, "readonly", true) == 0) { propertyValue = this.Readonly; return true; }
            if (string.Compare(propertyName, "region", true) == 0) { propertyValue = this.Region; return true; }
            if (string.Compare(propertyName, "rtk", true) == 0) { propertyValue = this.RTK; return true; }
            if (string.Compare(propertyName, "sslservercert", true) == 0) { propertyValue = this.SSLServerCert; return true; }
            if (string.Compare(propertyName, "tables", true) == 0) { propertyValue = this.Tables; return true; }
            if (string.Compare(propertyName, "timeout", true) == 0) { propertyValue = this.Timeout; return true; }
            if (string.Compare(propertyName, "uppercaseidentifiers", true) == 0) { propertyValue = this.UpperCaseIdentifiers; return true; }
            if (string.Compare(propertyName, "userdefinedviews", true) == 0) { propertyValue = this.UserDefinedViews; return true; }
            if (string.Compare(propertyName, "userid", true) == 0) { propertyValue = this.UserId; return true; }
            if (string.Compare(propertyName, "username", true) == 0) { propertyValue = this.Username; return true; }
            if (string.Compare(propertyName, "usesandbox", true) == 0) { propertyValue = this.UseSandbox; return true; }
            // Verbosity returns a string, "1" by default, even though the text looks numeric.
            if (string.Compare(propertyName, "verbosity", true) == 0) { propertyValue = this.Verbosity; return true; }
            if (string.Compare(propertyName, "views", true) == 0) { propertyValue = this.Views; return true; }
            // Reached for null, empty, spaced or unknown names. propertyValue is still the null
            // assigned at the top.
            return false;
        }

        /// <summary>
        /// Sets the connection property value.
        /// </summary>
        /// <param name="propertyName">The connection property name.</param>
        /// <param name="propertyValue">The value to assign to the connection property.</param>
        /// <returns>True if the connection property exists; otherwise false.</returns>
        public override bool SetProperty(string propertyName, object propertyValue)
        {
            // Matches the joined name ignoring case, as GetProperty does, and converts the
            // incoming object with the Convert method for the setting's type. Text settings use
            // Convert.ToString, which turns a null object into an empty string and a number into
            // its text. So SetProperty("authscheme", 5) stores "5".
            if (string.Compare(propertyName, "authscheme", true) == 0) { this.AuthScheme = Convert.ToString(propertyValue); return true; }
            // Flags go through Convert.ToBoolean. A bool passes through, "true" or "false" in any
            // case parses, a number gives true when non-zero, and null gives false. Other text
            // such as "yes" or "1" throws FormatException before the assignment, so the old value
            // stays and the method neither returns true nor false.
            if (string.Compare(propertyName, "autocache", true) == 0) { this.AutoCache = Convert.ToBoolean(propertyValue); return true; }
            // Counts go through Convert.ToInt32. "500" becomes 500, null becomes 0, and the double
            // 2.5 rounds to the even neighbour 2. Text that is not a number throws
            // FormatException, and a value outside the Int32 range throws OverflowException, in
            // both cases before anything is assigned.
            if (string.Compare(propertyName, "batchsize", true) == 0) { this.BatchSize = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "browsableschemas", true) == 0) { this.BrowsableSchemas = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "cacheconnection", true) == 0) { this.CacheConnection = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "cachedriver", true) == 0) { this.CacheDriver = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "cachelocation", true) == 0) { this.CacheLocation = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "cachemetadata", true) == 0) { this.CacheMetadata = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "cacheprovider", true) == 0) { this.CacheProvider = Convert.ToString(propertyValue); return true; }
            // No range is checked beyond Int32. Zero and negative values are stored as given for
            // CacheTolerance and every other numeric setting.
            if (string.Compare(propertyName, "cachetolerance", true) == 0) { this.CacheTolerance = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "callbackurl", true) == 0) { this.CallbackURL = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "companyid", true) == 0) { this.CompanyId = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "companyrequesttoken", true) == 0) { this.CompanyRequestToken = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "concurinstanceurl", true) == 0) { this.ConcurInstanceURL = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "defaultdomain", true) == 0) { this.DefaultDomain = Convert.ToString(propertyValue); return true; }
            // Converted like the other flags. Passing the string "True" stores true, and passing 0
            // stores false.
            if (string.Compare(propertyName, "enableforeignkeydetection", true) == 0) { this.EnableForeignKeyDetection = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "firewallpassword", true) == 0) { this.FirewallPassword = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "firewallport", true) == 0) { this.FirewallPort = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "firewallserver", true) == 0) { this.FirewallServer = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "firewalltype", true) == 0) { this.FirewallType = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "firewalluser", true) == 0) { this.FirewallUser = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "geolocation", true) == 0) { this.GeoLocation = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "includedualtable", true) == 0) { this.IncludeDualTable = Convert.ToBoolean(propertyValue); return true; }
            // Any text is stored. Passing "getandrefresh" in lower case keeps that lower-case
            // spelling rather than the upper-case default.
            if (string.Compare(propertyName, "initiateoauth", true) == 0) { this.InitiateOAuth = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "limitkeysize", true) == 0) { this.LimitKeySize = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "location", true) == 0) { this.Location = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "logfile", true) == 0) { this.Logfile = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "loginid", true) == 0) { this.LoginId = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "logmodules", true) == 0) { this.LogModules = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "mapbiginttovarchar", true) == 0) { this.MapBigintToVarchar = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "maptoint", true) == 0) { this.MapToInt = Convert.ToBoolean(propertyValue); return true; }
            // Stored through Convert.ToString. Passing the integer -1 stores the text "-1", the
            // same as the default.
            if (string.Compare(propertyName, "maptolongvarchar", true) == 0) { this.MapToLongVarchar = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "maptowvarchar", true) == 0) { this.MapToWVarchar = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "maximumcolumnsize", true) == 0) { this.MaximumColumnSize = Convert.ToInt32(propertyValue); return true; }
            // MaxLogFileCount takes Convert.ToInt32 of the input. The string "-1" therefore
            // becomes the integer -1, the same as its default.
            if (string.Compare(propertyName, "maxlogfilecount", true) == 0) { this.MaxLogFileCount = Convert.ToInt32(propertyValue); return true; }
            // Kept as text, so "100MB" or any other string is stored without parsing a size or
            // unit.
            if (string.Compare(propertyName, "maxlogfilesize", true) == 0) { this.MaxLogFileSize = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "maxrows", true) == 0) { this.MaxRows = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthaccesstoken", true) == 0) { this.OAuthAccessToken = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthclientid", true) == 0) { this.OAuthClientId = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthclientsecret", true) == 0) { this.OAuthClientSecret = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthexpiresin", true) == 0) { this.OAuthExpiresIn = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthgranttype", true) == 0) { this.OAuthGrantType = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthrefreshtoken", true) == 0) { this.OAuthRefreshToken = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthsettingslocation", true) == 0) { this.OAuthSettingsLocation = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthtokentimestamp", true) == 0) { this.OAuthTokenTimestamp = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "oauthverifier", true) == 0) { this.OAuthVerifier = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "offline", true) == 0) { this.Offline = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "other", true) == 0) { this.Other = Convert.ToString(propertyValue); return true; }
            // Pagesize is converted to Int32. "25" and 25 both store 25, while "25 rows" throws
            // FormatException.
            if (string.Compare(propertyName, "pagesize", true) == 0) { this.Pagesize = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "password", true) == 0) { this.Password = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "proxyauthscheme", true) == 0) { this.ProxyAuthScheme = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "proxyautodetect", true) == 0) { this.ProxyAutoDetect = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "proxyexceptions", true) == 0) { this.ProxyExceptions = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "proxypassword", true) == 0) { this.ProxyPassword = Convert.ToString(propertyValue); return true; }
            // ProxyPort takes any Int32, since only the conversion limits the value.
            if (string.Compare(propertyName, "proxyport", true) == 0) { this.ProxyPort = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "proxyserver", true) == 0) { this.ProxyServer = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "proxyssltype", true) == 0) { this.ProxySSLType = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "proxyuser", true) == 0) { this.ProxyUser = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "pseudocolumns", true) == 0) { this.PseudoColumns = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "readonly", true) == 0) { this.Readonly = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "region", true) == 0) { this.Region = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "rtk", true) == 0) { this.RTK = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "sslservercert", true) == 0) { this.SSLServerCert = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "tables", true) == 0) { this.Tables = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "timeout", true) == 0) { this.Timeout = Convert.ToInt32(propertyValue); return true; }
            if (string.Compare(propertyName, "uppercaseidentifiers", true) == 0) { this.UpperCaseIdentifiers = Convert.ToBoolean(propertyValue); return true; }
            if (string.Compare(propertyName, "userdefinedviews", true) == 0) { this.UserDefinedViews = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "userid", true) == 0) { this.UserId = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "username", true) == 0) { this.Username = Convert.ToString(propertyValue); return true; }
            // UseSandbox follows the flag rules above. Null stores false, which is also its
            // default.
            if (string.Compare(propertyName, "usesandbox", true) == 0) { this.UseSandbox = Convert.ToBoolean(propertyValue); return true; }
            // Verbosity is stored as text. The integer 3 becomes "3" and null becomes "".
            if (string.Compare(propertyName, "verbosity", true) == 0) { this.Verbosity = Convert.ToString(propertyValue); return true; }
            if (string.Compare(propertyName, "views", true) == 0) { this.Views = Convert.ToString(propertyValue); return true; }
            // Unknown names, spaced names and null return false without touching any setting. A
            // matching name with an unconvertible value throws instead of returning false.
            return false;
        }

        /// <summary>
        /// Returns the display name of the connection property.
        /// </summary>
        /// <param name="propertyName">The connection property name, with or without spaces.</param>
        /// <returns>The display name of the connection property, or an empty string if it is not defined.</returns>
        public override string GetPropertyDisplayName(string propertyName)
        {
            // Accepts the same two spellings as HasProperty and returns the spaced form.
            // "authscheme", "AuthScheme" and "auth scheme" all give "Auth Scheme". The result is
            // the exact string ResetProperty compares against and GetConnectionProperties lists,
            // so a joined key can be passed through here before a reset.
            if (string.Compare(propertyName, "AuthScheme", true) == 0 || string.Compare(propertyName, "Auth Scheme", true) == 0) { return "Auth Scheme"; }
            if (string.Compare(propertyName, "AutoCache", true) == 0 || string.Compare(propertyName, "Auto Cache", true) == 0) { return "Auto Cache"; }
            if (string.Compare(propertyName, "BatchSize", true) == 0 || string.Compare(propertyName, "Batch Size", true) == 0) { return "Batch Size"; }
            if (string.Compare(propertyName, "BrowsableSchemas", true) == 0 || string.Compare(propertyName, "Browsable Schemas", true) == 0) { return "Browsable Schemas"; }
            if (string.Compare(propertyName, "CacheConnection", true) == 0 || string.Compare(propertyName, "Cache Connection", true) == 0) { return "Cache Connection"; }
            if (string.Compare(propertyName, "CacheDriver", true) == 0 || string.Compare(propertyName, "Cache Driver", true) == 0) { return "Cache Driver"; }
            if (string.Compare(propertyName, "CacheLocation", true) == 0 || string.Compare(propertyName, "Cache Location", true) == 0) { return "Cache Location"; }
            if (string.Compare(propertyName, "CacheMetadata", true) == 0 || string.Compare(propertyName, "Cache Metadata", true) == 0) { return "Cache Metadata"; }
            if (string.Compare(propertyName, "CacheProvider", true) == 0 || string.Compare(propertyName, "Cache Provider", true) == 0) { return "Cache Provider"; }
            if (string.Compare(propertyName, "CacheTolerance", true) == 0 || string.Compare(propertyName, "Cache Tolerance", true) == 0) { return "Cache Tolerance"; }
            if (string.Compare(propertyName, "CallbackURL", true) == 0 || string.Compare(propertyName, "Callback URL", true) == 0) { return "Callback URL"; }
            if (string.Compare(propertyName, "CompanyId", true) == 0 || string.Compare(propertyName, "Company Id", true) == 0) { return "Company Id"; }
            if (string.Compare(propertyName, "CompanyRequestToken", true) == 0 || string.Compare(propertyName, "Company Request Token", true) == 0) { return "Company Request Token"; }
            // The capitals of the result come from the literal, not from the input.
            // "concurinstanceurl" yields "Concur Instance URL".
            if (string.Compare(propertyName, "ConcurInstanceURL", true) == 0 || string.Compare(propertyName, "Concur Instance URL", true) == 0) { return "Concur Instance URL"; }
            if (string.Compare(propertyName, "DefaultDomain", true) == 0 || string.Compare(propertyName, "Default Domain", true) == 0) { return "Default Domain"; }
            if (string.Compare(propertyName, "EnableForeignKeyDetection", true) == 0 || string.Compare(propertyName, "Enable Foreign Key Detection", true) == 0) { return "Enable Foreign Key Detection"; }
            if (string.Compare(propertyName, "FirewallPassword", true) == 0 || string.Compare(propertyName, "Firewall Password", true) == 0) { return "Firewall Password"; }
            if (string.Compare(propertyName, "FirewallPort", true) == 0 || string.Compare(propertyName, "Firewall Port", true) == 0) { return "Firewall Port"; }
            if (string.Compare(propertyName, "FirewallServer", true) == 0 || string.Compare(propertyName, "Firewall Server", true) == 0) { return "Firewall Server"; }
            if (string.Compare(propertyName, "FirewallType", true) == 0 || string.Compare(propertyName, "Firewall Type", true) == 0) { return "Firewall Type"; }
            if (string.Compare(propertyName, "FirewallUser", true) == 0 || string.Compare(propertyName, "Firewall User", true) == 0) { return "Firewall User"; }
            if (string.Compare(propertyName, "GeoLocation", true) == 0 || string.Compare(propertyName, "Geo Location", true) == 0) { return "Geo Location"; }
            if (string.Compare(propertyName, "IncludeDualTable", true) == 0 || string.Compare(propertyName, "Include Dual Table", true) == 0) { return "Include Dual Table"; }
            if (string.Compare(propertyName, "InitiateOAuth", true) == 0 || string.Compare(propertyName, "Initiate OAuth", true) == 0) { return "Initiate OAuth"; }
            if (string.Compare(propertyName, "LimitKeySize", true) == 0 || string.Compare(propertyName, "Limit Key Size", true) == 0) { return "Limit Key Size"; }
            if (string.Compare(propertyName, "Location", true) == 0) { return "Location"; }
            if (string.Compare(propertyName, "Logfile", true) == 0) { return "Logfile"; }
            if (string.Compare(propertyName, "LoginId", true) == 0 || string.Compare(propertyName, "Login Id", true) == 0) { return "Login Id"; }
            if (string.Compare(propertyName, "LogModules", true) == 0 || string.Compare(propertyName, "Log Modules", true) == 0) { return "Log Modules"; }
            if (string.Compare(propertyName, "MapBigintToVarchar", true) == 0 || string.Compare(propertyName, "Map Bigint To Varchar", true) == 0) { return "Map Bigint To Varchar"; }
            if (string.Compare(propertyName, "MapToInt", true) == 0 || string.Compare(propertyName, "Map To Int", true) == 0) { return "Map To Int"; }
            if (string.Compare(propertyName, "MapToLongVarchar", true) == 0 || string.Compare(propertyName, "Map To Long Varchar", true) == 0) { return "Map To Long Varchar"; }
            // "maptowvarchar" or "map to wvarchar" both yield "Map To WVarchar", with its
            // mixed-case final word taken from the literal.
            if (string.Compare(propertyName, "MapToWVarchar", true) == 0 || string.Compare(propertyName, "Map To WVarchar", true) == 0) { return "Map To WVarchar"; }
            if (string.Compare(propertyName, "MaximumColumnSize", true) == 0 || string.Compare(propertyName, "Maximum Column Size", true) == 0) { return "Maximum Column Size"; }
            if (string.Compare(propertyName, "MaxLogFileCount", true) == 0 || string.Compare(propertyName, "Max Log File Count", true) == 0) { return "Max Log File Count"; }
            if (string.Compare(propertyName, "MaxLogFileSize", true) == 0 || string.Compare(propertyName, "Max Log File Size", true) == 0) { return "Max Log File Size"; }
            if (string.Compare(propertyName, "MaxRows", true) == 0 || string.Compare(propertyName, "Max Rows", true) == 0) { return "Max Rows"; }
            if (string.Compare(propertyName, "OAuthAccessToken", true) == 0 || string.Compare(propertyName, "OAuth Access Token", true) == 0) { return "OAuth Access Token"; }
            if (string.Compare(propertyName, "OAuthClientId", true) == 0 || string.Compare(propertyName, "OAuth Client Id", true) == 0) { return "OAuth Client Id"; }
            if (string.Compare(propertyName, "OAuthClientSecret", true) == 0 || string.Compare(propertyName, "OAuth Client Secret", true) == 0) { return "OAuth Client Secret"; }
            if (string.Compare(propertyName, "OAuthExpiresIn", true) == 0 || string.Compare(propertyName, "OAuth Expires In", true) == 0) { return "OAuth Expires In"; }
            if (string.Compare(propertyName, "OAuthGrantType", true) == 0 || string.Compare(propertyName, "OAuth Grant Type", true) == 0) { return "OAuth Grant Type"; }
            if (string.Compare(propertyName, "OAuthRefreshToken", true) == 0 || string.Compare(propertyName, "OAuth Refresh Token", true) == 0) { return "OAuth Refresh Token"; }
            if (string.Compare(propertyName, "OAuthSettingsLocation", true) == 0 || string.Compare(propertyName, "OAuth Settings Location", true) == 0) { return "OAuth Settings Location"; }
            if (string.Compare(propertyName, "OAuthTokenTimestamp", true) == 0 || string.Compare(propertyName, "OAuth Token Timestamp", true) == 0) { return "OAuth Token Timestamp"; }
            if (string.Compare(propertyName, "OAuthVerifier", true) == 0 || string.Compare(propertyName, "OAuth Verifier", true) == 0) { return "OAuth Verifier"; }
            if (string.Compare(propertyName, "Offline", true) == 0) { return "Offline"; }
            if (string.Compare(propertyName, "Other", true) == 0) { return "Other"; }
            // Returns "Pagesize" for "pagesize" in any case. The spaced "Page Size" reaches the
            // final empty-string return instead.
            if (string.Compare(propertyName, "Pagesize", true) == 0) { return "Pagesize"; }
            if (string.Compare(propertyName, "Password", true) == 0) { return "Password"; }
            if (string.Compare(propertyName, "ProxyAuthScheme", true) == 0 || string.Compare(propertyName, "Proxy Auth Scheme", true) == 0) { return "Proxy Auth Scheme"; }
            if (string.Compare(propertyName, "ProxyAutoDetect", true) == 0 || string.Compare(propertyName, "Proxy Auto Detect", true) == 0) { return "Proxy Auto Detect"; }
            if (string.Compare(propertyName, "ProxyExceptions", true) == 0 || string.Compare(propertyName, "Proxy Exceptions", true) == 0) { return "Proxy Exceptions"; }
            if (string.Compare(propertyName, "ProxyPassword", true) == 0 || string.Compare(propertyName, "Proxy Password", true) == 0) { return "Proxy Password"; }
            if (string.Compare(propertyName, "ProxyPort", true) == 0 || string.Compare(propertyName, "Proxy Port", true) == 0) { return "Proxy Port"; }
            if (string.Compare(propertyName, "ProxyServer", true) == 0 || string.Compare(propertyName, "Proxy Server", true) == 0) { return "Proxy Server"; }
            // "proxyssltype" yields "Proxy SSL Type", the same display name that
            // GetConnectionProperties lists.
            if (string.Compare(propertyName, "ProxySSLType", true) == 0 || string.Compare(propertyName, "Proxy SSL Type", true) == 0) { return "Proxy SSL Type"; }
            if (string.Compare(propertyName, "ProxyUser", true) == 0 || string.Compare(propertyName, "Proxy User", true) == 0) { return "Proxy User"; }
            if (string.Compare(propertyName, "PseudoColumns", true) == 0 || string.Compare(propertyName, "Pseudo Columns", true) == 0) { return "Pseudo Columns"; }
            if (string.Compare(propertyName, "Readonly", true) == 0) { return "Readonly"; }
            if (string.Compare(propertyName, "Region", true) == 0) { return "Region"; }
            if (string.Compare(propertyName, "RTK", true) == 0) { return "RTK"; }
            if (string.Compare(propertyName, "SSLServerCert", true) == 0 || string.Compare(propertyName, "SSL Server Cert", true) == 0) { return "SSL Server Cert"; }
            if (string.Compare(propertyName, "Tables", true) == 0) { return "Tables"; }
            if (string.Compare(propertyName, "Timeout", true) == 0) { return "Timeout"; }
            if (string.Compare(propertyName, "UpperCaseIdentifiers", true) == 0 || string.Compare(propertyName, "Upper Case Identifiers", true) == 0) { return "Upper Case Identifiers"; }
            if (string.Compare(propertyName, "UserDefinedViews", true) == 0 || string.Compare(propertyName, "User Defined Views", true) == 0) { return "User Defined Views"; }
            if (string.Compare(propertyName, "UserId", true) == 0 || string.Compare(propertyName, "User Id", true) == 0) { return "User Id"; }
            if (string.Compare(propertyName, "Username", true) == 0) { return "Username"; }
            if (string.Compare(propertyName, "UseSandbox", true) == 0 || string.Compare(propertyName, "Use Sandbox", true) == 0) { return "Use Sandbox"; }
            if (string.Compare(propertyName, "Verbosity", true) == 0) { return "Verbosity"; }
            if (string.Compare(propertyName, "Views", true) == 0) { return "Views"; }

            // Unknown names and null give an empty string rather than null, so callers test for ""
            // to detect an unknown setting.
            return "";
        }

        /// <summary>
        /// Returns an <see cref="List{String}"/> that contains the display name of every connection property.
        /// </summary>
        /// <returns>An <see cref="List{String}"/> that contains the display name of every connection property.</returns>
        public override List<string> GetConnectionProperties()
        {
           // Builds a new list on every call, so a caller may change it without affecting later
           // calls. It holds the 72 display names in the order used throughout, which is
           // alphabetical by joined name ignoring case. For example, Login Id precedes Log Modules
           // because 'i' comes before 'M' when case is ignored.
           List<string> connectionProperties = new List<string>();

			// Each entry must be spelled exactly as a ResetProperty branch expects. These strings
			// are the names ResetProperty matches, and GetPropertyDisplayName returns the same
			// strings.
			connectionProperties.Add("Auth Scheme");
			connectionProperties.Add("Auto Cache");
			connectionProperties.Add("Batch Size");
			connectionProperties.Add("Browsable Schemas");
			connectionProperties.Add("Cache Connection");
			connectionProperties.Add("Cache Driver");
			connectionProperties.Add("Cache Location");
			connectionProperties.Add("Cache Metadata");
			connectionProperties.Add("Cache Provider");
			connectionProperties.Add("Cache Tolerance");
			connectionProperties.Add("Callback URL");
			connectionProperties.Add("Company Id");
			connectionProperties.Add("Company Request Token");
			connectionProperties.Add("Concur Instance URL");
			connectionProperties.Add("Default Domain");
			connectionProperties.Add("Enable Foreign Key Detection");
			connectionProperties.Add("Firewall Password");
			connectionProperties.Add("Firewall Port");
			connectionProperties.Add("Firewall Server");
			connectionProperties.Add("Firewall Type");
			connectionProperties.Add("Firewall User");
			connectionProperties.Add("Geo Location");
			connectionProperties.Add("Include Dual Table");
			connectionProperties.Add("Initiate OAuth");
			connectionProperties.Add("Limit Key Size");
			// Single-word names such as Location and Logfile appear here as their only form. The
			// same strings also work with GetProperty and SetProperty, unlike the spaced entries.
			connectionProperties.Add("Location");
			connectionProperties.Add("Logfile");
			connectionProperties.Add("Login Id");
			connectionProperties.Add("Log Modules");
			connectionProperties.Add("Map Bigint To Varchar");
			connectionProperties.Add("Map To Int");
			connectionProperties.Add("Map To Long Varchar");
			connectionProperties.Add("Map To WVarchar");
			connectionProperties.Add("Maximum Column Size");
			connectionProperties.Add("Max Log File Count");
			connectionProperties.Add("Max Log File Size");
			connectionProperties.Add("Max Rows");
			connectionProperties.Add("OAuth Access Token");
			connectionProperties.Add("OAuth Client Id");
			connectionProperties.Add("OAuth Client Secret");
			connectionProperties.Add("OAuth Expires In");
			connectionProperties.Add("OAuth Grant Type");
			connectionProperties.Add("OAuth Refresh Token");
			connectionProperties.Add("OAuth Settings Location");
			connectionProperties.Add("OAuth Token Timestamp");
			connectionProperties.Add("OAuth Verifier");
			connectionProperties.Add("Offline");
			connectionProperties.Add("Other");
			connectionProperties.Add("Pagesize");
			connectionProperties.Add("Password");
			connectionProperties.Add("Proxy Auth Scheme");
			connectionProperties.Add("Proxy Auto Detect");
			connectionProperties.Add("Proxy Exceptions");
			connectionProperties.Add("Proxy Password");
			connectionProperties.Add("Proxy Port");
			connectionProperties.Add("Proxy Server");
			connectionProperties.Add("Proxy SSL Type");
			connectionProperties.Add("Proxy User");
			connectionProperties.Add("Pseudo Columns");
			connectionProperties.Add("Readonly");
			connectionProperties.Add("Region");
			connectionProperties.Add("RTK");
			connectionProperties.Add("SSL Server Cert");
			connectionProperties.Add("Tables");
			connectionProperties.Add("Timeout");
			connectionProperties.Add("Upper Case Identifiers");
			connectionProperties.Add("User Defined Views");
			connectionProperties.Add("User Id");
			connectionProperties.Add("Username");
			connectionProperties.Add("Use Sandbox");
			connectionProperties.Add("Verbosity");
			connectionProperties.Add("Views");


			// The returned count is always 72. This has to stay equal to the number of settings
			// handled by each of the other methods.
			return connectionProperties;
        }

        /// <summary>
        /// Adds the current value of every connection property that the connection string does not contain yet.
        /// </summary>
        /// <param name="connectionString">The connection string settings to complete.</param>
         public override void CheckConnectionString(ConnectionSettings connectionString)
        {
            // Each setting is looked up through PropertyNames.ToKey and, if absent, added through
            // PropertyNames.ToName, both given the joined name. Existing entries are left
            // untouched, so a value already present in the settings wins over this instance's
            // value. A null connectionString throws NullReferenceException at this first
            // ContainsKey call, before anything is added.
            bool hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("AuthScheme"));
            // hasProperty is reused for every setting. Each check reassigns it before its own if,
            // so no earlier result carries over to the next setting.
            if (!hasProperty)
            {
                // Values are added as text. For a string setting ToString returns the string
                // itself, and a null value here would throw NullReferenceException, which is why
                // the text settings must hold at least an empty string.
                connectionString.Add(PropertyNames.ToName("AuthScheme"), this.AuthScheme.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("AutoCache"));
            if (!hasProperty)
            {
                // Flags are written with bool.ToString, giving "True" or "False" with a capital
                // first letter. AutoCache's default, for example, is added as "False".
                connectionString.Add(PropertyNames.ToName("AutoCache"), this.AutoCache.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("BatchSize"));
            if (!hasProperty)
            {
                // Integers are written with Int32.ToString, so BatchSize's default is added as
                // "0".
                connectionString.Add(PropertyNames.ToName("BatchSize"), this.BatchSize.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("BrowsableSchemas"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("BrowsableSchemas"), this.BrowsableSchemas.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CacheConnection"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CacheConnection"), this.CacheConnection.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CacheDriver"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CacheDriver"), this.CacheDriver.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CacheLocation"));
            if (!hasProperty)
            {
                // CacheLocation is added with its path exactly as stored, placeholder and
                // backslashes unexpanded.
                connectionString.Add(PropertyNames.ToName("CacheLocation"), this.CacheLocation.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CacheMetadata"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CacheMetadata"), this.CacheMetadata.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CacheProvider"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CacheProvider"), this.CacheProvider.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CacheTolerance"));
            if (!hasProperty)
            {
                // CacheTolerance's default is added as the text "600".
                connectionString.Add(PropertyNames.ToName("CacheTolerance"), this.CacheTolerance.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CallbackURL"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CallbackURL"), this.CallbackURL.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CompanyId"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CompanyId"), this.CompanyId.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("CompanyRequestToken"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("CompanyRequestToken"), this.CompanyRequestToken.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ConcurInstanceURL"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ConcurInstanceURL"), this.ConcurInstanceURL.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("DefaultDomain"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("DefaultDomain"), this.DefaultDomain.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("EnableForeignKeyDetection"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("EnableForeignKeyDetection"), this.EnableForeignKeyDetection.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("FirewallPassword"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("FirewallPassword"), this.FirewallPassword.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("FirewallPort"));
            if (!hasProperty)
            {
                // FirewallPort's default is added as "0", unlike ProxyPort, which adds "80".
                connectionString.Add(PropertyNames.ToName("FirewallPort"), this.FirewallPort.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("FirewallServer"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("FirewallServer"), this.FirewallServer.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("FirewallType"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("FirewallType"), this.FirewallType.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("FirewallUser"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("FirewallUser"), this.FirewallUser.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("GeoLocation"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("GeoLocation"), this.GeoLocation.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("IncludeDualTable"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("IncludeDualTable"), this.IncludeDualTable.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("InitiateOAuth"));
            if (!hasProperty)
            {
                // InitiateOAuth is added as its stored keyword text, unchanged in case.
                connectionString.Add(PropertyNames.ToName("InitiateOAuth"), this.InitiateOAuth.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("LimitKeySize"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("LimitKeySize"), this.LimitKeySize.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Location"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Location"), this.Location.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Logfile"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Logfile"), this.Logfile.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("LoginId"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("LoginId"), this.LoginId.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("LogModules"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("LogModules"), this.LogModules.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MapBigintToVarchar"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("MapBigintToVarchar"), this.MapBigintToVarchar.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MapToInt"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("MapToInt"), this.MapToInt.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MapToLongVarchar"));
            if (!hasProperty)
            {
                // MapToLongVarchar is already text, so its default "-1" is added as is. MaxRows
                // produces the same "-1" from an integer at its own check.
                connectionString.Add(PropertyNames.ToName("MapToLongVarchar"), this.MapToLongVarchar.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MapToWVarchar"));
            if (!hasProperty)
            {
                // MapToWVarchar's default true is added as "True".
                connectionString.Add(PropertyNames.ToName("MapToWVarchar"), this.MapToWVarchar.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MaximumColumnSize"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("MaximumColumnSize"), this.MaximumColumnSize.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MaxLogFileCount"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("MaxLogFileCount"), this.MaxLogFileCount.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MaxLogFileSize"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("MaxLogFileSize"), this.MaxLogFileSize.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("MaxRows"));
            if (!hasProperty)
            {
                // MaxRows's integer -1 becomes "-1" here.
                connectionString.Add(PropertyNames.ToName("MaxRows"), this.MaxRows.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthAccessToken"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthAccessToken"), this.OAuthAccessToken.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthClientId"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthClientId"), this.OAuthClientId.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthClientSecret"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthClientSecret"), this.OAuthClientSecret.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthExpiresIn"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthExpiresIn"), this.OAuthExpiresIn.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthGrantType"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthGrantType"), this.OAuthGrantType.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthRefreshToken"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthRefreshToken"), this.OAuthRefreshToken.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthSettingsLocation"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthSettingsLocation"), this.OAuthSettingsLocation.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthTokenTimestamp"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthTokenTimestamp"), this.OAuthTokenTimestamp.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("OAuthVerifier"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("OAuthVerifier"), this.OAuthVerifier.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Offline"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Offline"), this.Offline.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Other"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Other"), this.Other.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Pagesize"));
            if (!hasProperty)
            {
                // Pagesize's default is added as "25".
                connectionString.Add(PropertyNames.ToName("Pagesize"), this.Pagesize.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Password"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Password"), this.Password.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyAuthScheme"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ProxyAuthScheme"), this.ProxyAuthScheme.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyAutoDetect"));
            if (!hasProperty)
            {
                // ProxyAutoDetect's default true is added as "True".
                connectionString.Add(PropertyNames.ToName("ProxyAutoDetect"), this.ProxyAutoDetect.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyExceptions"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ProxyExceptions"), this.ProxyExceptions.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyPassword"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ProxyPassword"), this.ProxyPassword.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyPort"));
            if (!hasProperty)
            {
                // ProxyPort's default is added as "80".
                connectionString.Add(PropertyNames.ToName("ProxyPort"), this.ProxyPort.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyServer"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ProxyServer"), this.ProxyServer.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxySSLType"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ProxySSLType"), this.ProxySSLType.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("ProxyUser"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("ProxyUser"), this.ProxyUser.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("PseudoColumns"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("PseudoColumns"), this.PseudoColumns.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Readonly"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Readonly"), this.Readonly.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Region"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Region"), this.Region.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("RTK"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("RTK"), this.RTK.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("SSLServerCert"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("SSLServerCert"), this.SSLServerCert.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Tables"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Tables"), this.Tables.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Timeout"));
            if (!hasProperty)
            {
                // Timeout's default is added as "60".
                connectionString.Add(PropertyNames.ToName("Timeout"), this.Timeout.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("UpperCaseIdentifiers"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("UpperCaseIdentifiers"), this.UpperCaseIdentifiers.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("UserDefinedViews"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("UserDefinedViews"), this.UserDefinedViews.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("UserId"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("UserId"), this.UserId.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Username"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("Username"), this.Username.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("UseSandbox"));
            if (!hasProperty)
            {
                connectionString.Add(PropertyNames.ToName("UseSandbox"), this.UseSandbox.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Verbosity"));
            if (!hasProperty)
            {
                // Verbosity is added as its stored string, "1" by default.
                connectionString.Add(PropertyNames.ToName("Verbosity"), this.Verbosity.ToString());
            }
            hasProperty = connectionString.ContainsKey(PropertyNames.ToKey("Views"));
            if (!hasProperty)
            {
                // Views is the last of the 72 checks. The method returns nothing, so its only
                // effect is the entries added to the settings passed in. A second call adds
                // nothing more as long as ContainsKey finds the entries the first call added.
                connectionString.Add(PropertyNames.ToName("Views"), this.Views.ToString());
            }
        }
    }
}
