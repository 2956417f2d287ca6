/*
 * Holds the Azure AD connection options as typed fields and exposes them through string-keyed get,
 * set and reset operations. ResetToDefaults and ResetOption write the same default values, so the
 * two tables must be kept in step. GetOptionNames supplies the ordered display names that
 * GetCanonicalName and IsKnownOption search. TryGetOption and SetOption match compact lowercase
 * keys, and ResetOption matches the spaced display names. AddMissingEntries copies the current
 * field values into a ColumnSchema for keys it does not already contain. Adding an option means
 * editing the field and all six matching tables in this class.
 */
using System;
using System.Collections.Generic;

namespace Compression {
    /// <summary>
    /// Concrete option store for 67 options, one per name returned by GetOptionNames. Every lookup
    /// goes through the inherited nameComparer, so its case and space handling decides which
    /// spellings each method accepts.
    /// </summary>
    internal sealed class AzureAdSettings : ConnectionPropertyStore {
        /// <summary>
        /// Overwrites every option with its default, including the OAuth tokens and passwords. Any
        /// value set earlier through SetOption is lost. The values here must match the per-option
        /// defaults in ResetOption, or resetting one option and resetting all would give different
        /// results.
        /// </summary>
        public override void ResetToDefaults() {
            authScheme = "AzureAD";
            autoCache = false;
            azureEnvironment = "GLOBAL";
            azureTenant = "";
            // A batch size of 0 is stored as-is. Nothing in this class checks the range of the
            // numeric options.
            batchSize = 0;
            browsableSchemas = "";
            cacheConnection = "";
            cacheDriver = "";
            // The path keeps the %APPDATA% token as literal text. No expansion happens in this
            // class, so AddMissingEntries writes the unexpanded string.
            cacheLocation = "%APPDATA%\\EvdeFen\\AzureAD Data Provider";
            cacheMetadata = false;
            cacheProvider = "";
            // The cache tolerance is an int. SetOption converts incoming values with
            // Convert.ToInt32, so a non-numeric string throws instead of being ignored.
            cacheTolerance = 600;
            callbackUrl = "";
            defaultDomain = "";
            enableForeignKeyDetection = false;
            firewallPassword = "";
            firewallPort = 0;
            firewallServer = "";
            firewallType = "NONE";
            firewallUser = "";
            includeDualTable = false;
            initiateOAuth = "GETANDREFRESH";
            limitKeySize = 255;
            location = "%APPDATA%\\EvdeFen\\AzureAD Data Provider\\Schema";
            logfile = "";
            logModules = "";
            mapBigintToVarchar = false;
            mapToInt = false;
            // Unlike maxRows, this -1 is held as a string. SetOption stores whatever
            // Convert.ToString gives and does not check that it is numeric.
            mapToLongVarchar = "-1";
            // Only this option and proxyAutoDetect default to true. Every other boolean option
            // starts false.
            mapToWVarchar = true;
            maximumColumnSize = 16000;
            // Both this count and maxRows default to -1. The value is copied unchanged into the
            // map by AddMissingEntries.
            maxLogFileCount = -1;
            // The size is kept as text with its unit suffix, not as a number.
            maxLogFileSize = "100MB";
            maxRows = -1;
            oauthAccessToken = "";
            oauthClientId = "";
            oauthClientSecret = "";
            oauthExpiresIn = "";
            oauthGrantType = "CODE";
            oauthJwtCert = "";
            oauthJwtCertPassword = "";
            oauthJwtCertSubject = "*";
            oauthJwtCertType = "USER";
            oauthRefreshToken = "";
            // The %DSN% token is kept literally, just like the %APPDATA% paths above.
            oauthSettingsLocation = "registry://%DSN%";
            oauthTokenTimestamp = "";
            oauthVerifier = "";
            offline = false;
            other = "";
            proxyAuthScheme = "BASIC";
            proxyAutoDetect = true;
            proxyExceptions = "";
            proxyPassword = "";
            proxyPort = 80;
            proxyServer = "";
            proxySslType = "AUTO";
            proxyUser = "";
            pseudoColumns = "";
            readOnly = false;
            rtk = "";
            sslServerCert = "";
            tables = "";
            timeout = 60;
            upperCaseIdentifiers = false;
            userDefinedViews = "";
            // Verbosity is a string, so SetOption accepts any text for it, not only digits.
            verbosity = "1";
            views = "";
        }

        /// <summary>
        /// Two names are treated as equal only when nameComparer.Compare returns 0. Every lookup in
        /// the class goes through this helper, so swapping the comparer changes what every method
        /// matches.
        /// </summary>
        private bool Is(string name, string key) {
            return nameComparer.Compare(name, key) == 0;
        }

        /// <summary>
        /// Restores one option to the same default that ResetToDefaults gives it, and returns true.
        /// It returns false, changing nothing, when no branch matches. The branches compare against
        /// the spaced display names, such as "Auth Scheme", and not the compact keys used by
        /// SetOption. Callers may need GetCanonicalName first so that their key reaches a branch.
        /// </summary>
        public override bool ResetOption(string name) {
            // The chain stops at the first match. Each display name appears once, so at most one
            // field is reset per call.
            if (Is(name, "Auth Scheme")) authScheme = "AzureAD";
            else if (Is(name, "Auto Cache")) autoCache = false;
            else if (Is(name, "Azure Environment")) azureEnvironment = "GLOBAL";
            else if (Is(name, "Azure Tenant")) azureTenant = "";
            else if (Is(name, "Batch Size")) batchSize = 0;
            else if (Is(name, "Browsable Schemas")) browsableSchemas = "";
            else if (Is(name, "Cache Connection")) cacheConnection = "";
            else if (Is(name, "Cache Driver")) cacheDriver = "";
            else if (Is(name, "Cache Location")) cacheLocation = "%APPDATA%\\EvdeFen\\AzureAD Data Provider";
            else if (Is(name, "Cache Metadata")) cacheMetadata = false;
            else if (Is(name, "Cache Provider")) cacheProvider = "";
            else if (Is(name, "Cache Tolerance")) cacheTolerance = 600;
            else if (Is(name, "Callback URL")) callbackUrl = "";
            else if (Is(name, "Default Domain")) defaultDomain = "";
            else if (Is(name, "Enable Foreign Key Detection")) enableForeignKeyDetection = false;
            else if (Is(name, "Firewall Password")) firewallPassword = "";
            else if (Is(name, "Firewall Port")) firewallPort = 0;
            else if (Is(name, "Firewall Server")) firewallServer = "";
            else if (Is(name, "Firewall Type")) firewallType = "NONE";
            else if (Is(name, "Firewall User")) firewallUser = "";
            else if (Is(name, "Include Dual Table")) includeDualTable = false;
            else if (Is(name, "Initiate OAuth")) initiateOAuth = "GETANDREFRESH";
            else if (Is(name, "Limit Key Size")) limitKeySize = 255;
            else if (Is(name, "Location")) location = "%APPDATA%\\EvdeFen\\AzureAD Data Provider\\Schema";
            else if (Is(name, "Logfile")) logfile = "";
            else if (Is(name, "Log Modules")) logModules = "";
            else if (Is(name, "Map Bigint To Varchar")) mapBigintToVarchar = false;
            else if (Is(name, "Map To Int")) mapToInt = false;
            else if (Is(name, "Map To Long Varchar")) mapToLongVarchar = "-1";
            else if (Is(name, "Map To WVarchar")) mapToWVarchar = true;
            else if (Is(name, "Maximum Column Size")) maximumColumnSize = 16000;
            else if (Is(name, "Max Log File Count")) maxLogFileCount = -1;
            else if (Is(name, "Max Log File Size")) maxLogFileSize = "100MB";
            else if (Is(name, "Max Rows")) maxRows = -1;
            else if (Is(name, "OAuth Access Token")) oauthAccessToken = "";
            else if (Is(name, "OAuth Client Id")) oauthClientId = "";
            else if (Is(name, "OAuth Client Secret")) oauthClientSecret = "";
            else if (Is(name, "OAuth Expires In")) oauthExpiresIn = "";
            else if (Is(name, "OAuth Grant Type")) oauthGrantType = "CODE";
            else if (Is(name, "OAuth JWT Cert")) oauthJwtCert = "";
            else if (Is(name, "OAuth JWT Cert Password")) oauthJwtCertPassword = "";
            else if (Is(name, "OAuth JWT Cert Subject")) oauthJwtCertSubject = "*";
            else if (Is(name, "OAuth JWT Cert Type")) oauthJwtCertType = "USER";
            else if (Is(name, "OAuth Refresh Token")) oauthRefreshToken = "";
            else if (Is(name, "OAuth Settings Location")) oauthSettingsLocation = "registry://%DSN%";
            else if (Is(name, "OAuth Token Timestamp")) oauthTokenTimestamp = "";
            else if (Is(name, "OAuth Verifier")) oauthVerifier = "";
            else if (Is(name, "Offline")) offline = false;
            else if (Is(name, "Other")) other = "";
            else if (Is(name, "Proxy Auth Scheme")) proxyAuthScheme = "BASIC";
            else if (Is(name, "Proxy Auto Detect")) proxyAutoDetect = true;
            else if (Is(name, "Proxy Exceptions")) proxyExceptions = "";
            else if (Is(name, "Proxy Password")) proxyPassword = "";
            else if (Is(name, "Proxy Port")) proxyPort = 80;
            else if (Is(name, "Proxy Server")) proxyServer = "";
            else if (Is(name, "Proxy SSL Type")) proxySslType = "AUTO";
            else if (Is(name, "Proxy User")) proxyUser = "";
            else if (Is(name, "Pseudo Columns")) pseudoColumns = "";
            else if (Is(name, "Readonly")) readOnly = false;
            else if (Is(name, "RTK")) rtk = "";
            else if (Is(name, "SSL Server Cert")) sslServerCert = "";
            else if (Is(name, "Tables")) tables = "";
            else if (Is(name, "Timeout")) timeout = 60;
            else if (Is(name, "Upper Case Identifiers")) upperCaseIdentifiers = false;
            else if (Is(name, "User Defined Views")) userDefinedViews = "";
            else if (Is(name, "Verbosity")) verbosity = "1";
            else if (Is(name, "Views")) views = "";
            else return false;
            // This is reached only when some branch above matched and reset a field.
            return true;
        }

        /// <summary>
        /// Builds a fresh list on every call, so callers may change the result without affecting
        /// the store. The order sets the search order in GetCanonicalName, and each entry is also
        /// the spaced key that ResetOption recognises.
        /// </summary>
        public override List<string> GetOptionNames() {
            List<string> names = new List<string>();
            // Each entry with its spaces removed equals the key used in AddMissingEntries. For
            // example, "Callback URL" becomes "CallbackURL". GetCanonicalName depends on that to
            // map compact keys back to these names.
            names.Add("Auth Scheme");
            names.Add("Auto Cache");
            names.Add("Azure Environment");
            names.Add("Azure Tenant");
            names.Add("Batch Size");
            names.Add("Browsable Schemas");
            names.Add("Cache Connection");
            names.Add("Cache Driver");
            names.Add("Cache Location");
            names.Add("Cache Metadata");
            names.Add("Cache Provider");
            names.Add("Cache Tolerance");
            names.Add("Callback URL");
            names.Add("Default Domain");
            names.Add("Enable Foreign Key Detection");
            names.Add("Firewall Password");
            names.Add("Firewall Port");
            names.Add("Firewall Server");
            names.Add("Firewall Type");
            names.Add("Firewall User");
            names.Add("Include Dual Table");
            names.Add("Initiate OAuth");
            names.Add("Limit Key Size");
            names.Add("Location");
            names.Add("Logfile");
            names.Add("Log Modules");
            names.Add("Map Bigint To Varchar");
            names.Add("Map To Int");
            names.Add("Map To Long Varchar");
            names.Add("Map To WVarchar");
            names.Add("Maximum Column Size");
            names.Add("Max Log File Count");
            names.Add("Max Log File Size");
            names.Add("Max Rows");
            names.Add("OAuth Access Token");
            names.Add("OAuth Client Id");
            names.Add("OAuth Client Secret");
            names.Add("OAuth Expires In");
            names.Add("OAuth Grant Type");
            names.Add("OAuth JWT Cert");
            names.Add("OAuth JWT Cert Password");
            names.Add("OAuth JWT Cert Subject");
            names.Add("OAuth JWT Cert Type");
            names.Add("OAuth Refresh Token");
            names.Add("OAuth Settings Location");
            names.Add("OAuth Token Timestamp");
            names.Add("OAuth Verifier");
            names.Add("Offline");
            names.Add("Other");
            names.Add("Proxy Auth Scheme");
            names.Add("Proxy Auto Detect");
            names.Add("Proxy Exceptions");
            names.Add("Proxy Password");
            names.Add("Proxy Port");
            names.Add("Proxy Server");
            names.Add("Proxy SSL Type");
            names.Add("Proxy User");
            names.Add("Pseudo Columns");
            names.Add("Readonly");
            names.Add("RTK");
            names.Add("SSL Server Cert");
            names.Add("Tables");
            names.Add("Timeout");
            names.Add("Upper Case Identifiers");
            names.Add("User Defined Views");
            names.Add("Verbosity");
            names.Add("Views");
            return names;
        }

        /// <summary>
        /// An option is known exactly when GetCanonicalName finds a display name for it. An
        /// unmatched name returns "" and gives false, so both methods accept the same spellings.
        /// </summary>
        public override bool IsKnownOption(string name) {
            return GetCanonicalName(name).Length != 0;
        }

        /// <summary>
        /// Reads one option by its compact lowercase key and boxes bool and int fields into the
        /// object result. It returns false for an unknown name, and value is then null.
        /// </summary>
        public override bool TryGetOption(string name, out object value) {
            // The out parameter must be assigned on every path. Setting it before the chain covers
            // the unknown-name return below.
            value = null;
            // Keys here are display names with spaces removed and letters lowercased, such as
            // "authscheme" for "Auth Scheme". Whether "AuthScheme" also matches depends on whether
            // nameComparer ignores case.
            if (Is(name, "authscheme")) value = authScheme;
            else if (Is(name, "autocache")) value = autoCache;
            else if (Is(name, "azureenvironment")) value = azureEnvironment;
            else if (Is(name, "azuretenant")) value = azureTenant;
            else if (Is(name, "batchsize")) value = batchSize;
            else if (Is(name, "browsableschemas")) value = browsableSchemas;
            else if (Is(name, "cacheconnection")) value = cacheConnection;
            else if (Is(name, "cachedriver")) value = cacheDriver;
            else if (Is(name, "cachelocation")) value = cacheLocation;
            else if (Is(name, "cachemetadata")) value = cacheMetadata;
            else if (Is(name, "cacheprovider")) value = cacheProvider;
            else if (Is(name, "cachetolerance")) value = cacheTolerance;
            else if (Is(name, "callbackurl")) value = callbackUrl;
            else if (Is(name, "defaultdomain")) value = defaultDomain;
            else if (Is(name, "enableforeignkeydetection")) value = enableForeignKeyDetection;
            else if (Is(name, "firewallpassword")) value = firewallPassword;
            else if (Is(name, "firewallport")) value = firewallPort;
            else if (Is(name, "firewallserver")) value = firewallServer;
            else if (Is(name, "firewalltype")) value = firewallType;
            else if (Is(name, "firewalluser")) value = firewallUser;
            else if (Is(name, "includedualtable")) value = includeDualTable;
            else if (Is(name, "initiateoauth")) value = initiateOAuth;
            else if (Is(name, "limitkeysize")) value = limitKeySize;
            else if (Is(name, "location")) value = location;
            else if (Is(name, "logfile")) value = logfile;
            else if (Is(name, "logmodules")) value = logModules;
            else if (Is(name, "mapbiginttovarchar")) value = mapBigintToVarchar;
            else if (Is(name, "maptoint")) value = mapToInt;
            else if (Is(name, "maptolongvarchar")) value = mapToLongVarchar;
            else if (Is(name, "maptowvarchar")) value = mapToWVarchar;
            else if (Is(name, "maximumcolumnsize")) value = maximumColumnSize;
            else if (Is(name, "maxlogfilecount")) value = maxLogFileCount;
            else if (Is(name, "maxlogfilesize")) value = maxLogFileSize;
            else if (Is(name, "maxrows")) value = maxRows;
            else if (Is(name, "oauthaccesstoken")) value = oauthAccessToken;
            else if (Is(name, "oauthclientid")) value = oauthClientId;
            else if (Is(name, "oauthclientsecret")) value = oauthClientSecret;
            else if (Is(name, "oauthexpiresin")) value = oauthExpiresIn;
            else if (Is(name, "oauthgranttype")) value = oauthGrantType;
            else if (Is(name, "oauthjwtcert")) value = oauthJwtCert;
            else if (Is(name, "oauthjwtcertpassword")) value = oauthJwtCertPassword;
            else if (Is(name, "oauthjwtcertsubject")) value = oauthJwtCertSubject;
            else if (Is(name, "oauthjwtcerttype")) value = oauthJwtCertType;
            else if (Is(name, "oauthrefreshtoken")) value = oauthRefreshToken;
            else if (Is(name, "oauthsettingslocation")) value = oauthSettingsLocation;
            else if (Is(name, "oauthtokentimestamp")) value = oauthTokenTimestamp;
            else if (Is(name, "oauthverifier")) value = oauthVerifier;
            else if (Is(name, "offline")) value = offline;
            else if (Is(name, "other")) value = other;
            else if (Is(name, "proxyauthscheme")) value = proxyAuthScheme;
            else if (Is(name, "proxyautodetect")) value = proxyAutoDetect;
            else if (Is(name, "proxyexceptions")) value = proxyExceptions;
            else if (Is(name, "proxypassword")) value = proxyPassword;
            else if (Is(name, "proxyport")) value = proxyPort;
            else if (Is(name, "proxyserver")) value = proxyServer;
            else if (Is(name, "proxyssltype")) value = proxySslType;
            else if (Is(name, "proxyuser")) value = proxyUser;
            else if (Is(name, "pseudocolumns")) value = pseudoColumns;
            else if (Is(name, "readonly")) value = readOnly;
            else if (Is(name, "rtk")) value = rtk;
            else if (Is(name, "sslservercert")) value = sslServerCert;
            else if (Is(name, "tables")) value = tables;
            else if (Is(name, "timeout")) value = timeout;
            else if (Is(name, "uppercaseidentifiers")) value = upperCaseIdentifiers;
            else if (Is(name, "userdefinedviews")) value = userDefinedViews;
            else if (Is(name, "verbosity")) value = verbosity;
            else if (Is(name, "views")) value = views;
            else return false;
            // This is reached only after a branch has copied its field into value.
            return true;
        }

        /// <summary>
        /// Converts value to the field's type and stores it, returning false only for an unknown
        /// name. A value that cannot be converted throws from Convert and leaves the field
        /// unchanged. For example, ("timeout", "30") stores 30, but ("timeout", "abc") throws
        /// FormatException. For booleans, the string "1" throws, while "True" or the int 1 gives
        /// true.
        /// </summary>
        public override bool SetOption(string name, object value) {
            // String options pass through Convert.ToString, so a null value becomes an empty
            // string and not a null field.
            if (Is(name, "authscheme")) authScheme = Convert.ToString(value);
            else if (Is(name, "autocache")) autoCache = Convert.ToBoolean(value);
            else if (Is(name, "azureenvironment")) azureEnvironment = Convert.ToString(value);
            else if (Is(name, "azuretenant")) azureTenant = Convert.ToString(value);
            else if (Is(name, "batchsize")) batchSize = Convert.ToInt32(value);
            else if (Is(name, "browsableschemas")) browsableSchemas = Convert.ToString(value);
            else if (Is(name, "cacheconnection")) cacheConnection = Convert.ToString(value);
            else if (Is(name, "cachedriver")) cacheDriver = Convert.ToString(value);
            else if (Is(name, "cachelocation")) cacheLocation = Convert.ToString(value);
            else if (Is(name, "cachemetadata")) cacheMetadata = Convert.ToBoolean(value);
            else if (Is(name, "cacheprovider")) cacheProvider = Convert.ToString(value);
            else if (Is(name, "cachetolerance")) cacheTolerance = Convert.ToInt32(value);
            else if (Is(name, "callbackurl")) callbackUrl = Convert.ToString(value);
            else if (Is(name, "defaultdomain")) defaultDomain = Convert.ToString(value);
            else if (Is(name, "enableforeignkeydetection")) enableForeignKeyDetection = Convert.ToBoolean(value);
            else if (Is(name, "firewallpassword")) firewallPassword = Convert.ToString(value);
            else if (Is(name, "firewallport")) firewallPort = Convert.ToInt32(value);
            else if (Is(name, "firewallserver")) firewallServer = Convert.ToString(value);
            else if (Is(name, "firewalltype")) firewallType = Convert.ToString(value);
            else if (Is(name, "firewalluser")) firewallUser = Convert.ToString(value);
            else if (Is(name, "includedualtable")) includeDualTable = Convert.ToBoolean(value);
            else if (Is(name, "initiateoauth")) initiateOAuth = Convert.ToString(value);
            else if (Is(name, "limitkeysize")) limitKeySize = Convert.ToInt32(value);
            else if (Is(name, "location")) location = Convert.ToString(value);
            else if (Is(name, "logfile")) logfile = Convert.ToString(value);
            else if (Is(name, "logmodules")) logModules = Convert.ToString(value);
            else if (Is(name, "mapbiginttovarchar")) mapBigintToVarchar = Convert.ToBoolean(value);
            else if (Is(name, "maptoint")) mapToInt = Convert.ToBoolean(value);
            else if (Is(name, "maptolongvarchar")) mapToLongVarchar = Convert.ToString(value);
            else if (Is(name, "maptowvarchar")) mapToWVarchar = Convert.ToBoolean(value);
            else if (Is(name, "maximumcolumnsize")) maximumColumnSize = Convert.ToInt32(value);
            else if (Is(name, "maxlogfilecount")) maxLogFileCount = Convert.ToInt32(value);
            else if (Is(name, "maxlogfilesize")) maxLogFileSize = Convert.ToString(value);
            else if (Is(name, "maxrows")) maxRows = Convert.ToInt32(value);
            else if (Is(name, "oauthaccesstoken")) oauthAccessToken = Convert.ToString(value);
            else if (Is(name, "oauthclientid")) oauthClientId = Convert.ToString(value);
            else if (Is(name, "oauthclientsecret")) oauthClientSecret = Convert.ToString(value);
            else if (Is(name, "oauthexpiresin")) oauthExpiresIn = Convert.ToString(value);
            else if (Is(name, "oauthgranttype")) oauthGrantType = Convert.ToString(value);
            else if (Is(name, "oauthjwtcert")) oauthJwtCert = Convert.ToString(value);
            else if (Is(name, "oauthjwtcertpassword")) oauthJwtCertPassword = Convert.ToString(value);
            else if (Is(name, "oauthjwtcertsubject")) oauthJwtCertSubject = Convert.ToString(value);
            else if (Is(name, "oauthjwtcerttype")) oauthJwtCertType = Convert.ToString(value);
            else if (Is(name, "oauthrefreshtoken")) oauthRefreshToken = Convert.ToString(value);
            else if (Is(name, "oauthsettingslocation")) oauthSettingsLocation = Convert.ToString(value);
            else if (Is(name, "oauthtokentimestamp")) oauthTokenTimestamp = Convert.ToString(value);
            else if (Is(name, "oauthverifier")) oauthVerifier = Convert.ToString(value);
            else if (Is(name, "offline")) offline = Convert.ToBoolean(value);
            else if (Is(name, "other")) other = Convert.ToString(value);
            else if (Is(name, "proxyauthscheme")) proxyAuthScheme = Convert.ToString(value);
            else if (Is(name, "proxyautodetect")) proxyAutoDetect = Convert.ToBoolean(value);
            else if (Is(name, "proxyexceptions")) proxyExceptions = Convert.ToString(value);
            else if (Is(name, "proxypassword")) proxyPassword = Convert.ToString(value);
            else if (Is(name, "proxyport")) proxyPort = Convert.ToInt32(value);
            else if (Is(name, "proxyserver")) proxyServer = Convert.ToString(value);
            else if (Is(name, "proxyssltype")) proxySslType = Convert.ToString(value);
            else if (Is(name, "proxyuser")) proxyUser = Convert.ToString(value);
            else if (Is(name, "pseudocolumns")) pseudoColumns = Convert.ToString(value);
            else if (Is(name, "readonly")) readOnly = Convert.ToBoolean(value);
            else if (Is(name, "rtk")) rtk = Convert.ToString(value);
            else if (Is(name, "sslservercert")) sslServerCert = Convert.ToString(value);
            else if (Is(name, "tables")) tables = Convert.ToString(value);
            else if (Is(name, "timeout")) timeout = Convert.ToInt32(value);
            else if (Is(name, "uppercaseidentifiers")) upperCaseIdentifiers = Convert.ToBoolean(value);
            else if (Is(name, "userdefinedviews")) userDefinedViews = Convert.ToString(value);
            else if (Is(name, "verbosity")) verbosity = Convert.ToString(value);
            else if (Is(name, "views")) views = Convert.ToString(value);
            else return false;
            // This is reached only after a branch has converted and stored the value.
            return true;
        }

        /// <summary>
        /// Maps any accepted spelling of an option to its spaced display name, and returns "" when
        /// nothing matches. For example, "ProxySSLType" fails every earlier entry. At "Proxy SSL
        /// Type", the Replace gives "ProxySSLType", which matches, so "Proxy SSL Type" is returned.
        /// </summary>
        public override string GetCanonicalName(string name) {
            // GetOptionNames builds a new 67-entry list on each call. Each lookup therefore
            // allocates a list and compares up to 134 times.
            foreach (string optionName in GetOptionNames()) {
                // Testing both the compact and the spaced form lets keys from AddMissingEntries
                // and names from ResetOption resolve to the same result.
                if (Is(name, optionName.Replace(" ", "")) || Is(name, optionName)) {
                    // The first match in list order wins. Because matches are whole-name
                    // comparisons, "OAuth JWT Cert" does not capture "OAuth JWT Cert Password".
                    return optionName;
                }
            }
            // Callers must test for the empty string, not null, to detect an unknown name.
            // IsKnownOption does this through Length.
            return "";
        }

        /// <summary>
        /// Adds one key only when the map has no entry under its normalised form, so an existing
        /// value is never overwritten. The lookup uses StringUtil.NormalizeKey and the insert uses
        /// StringUtil.FormatKey, so the two must agree for a second call to find the entry the
        /// first call added.
        /// </summary>
        private static void AddIfMissing(ColumnSchema map, string key, object value) {
            if (!map.ContainsKey(StringUtil.NormalizeKey(key))) {
                // Every value is stored as text through ToString. A false boolean becomes "False"
                // and batchSize 0 becomes "0". A null field would throw here, because nothing
                // before this call checks for it.
                map.AddEntry(StringUtil.FormatKey(key), value.ToString());
            }
        }

        /// <summary>
        /// Fills in every option the map lacks, using the current field values, which may be
        /// defaults or values from SetOption. Entries the map already has are kept. The keys are
        /// the compact display names, so each one maps back through GetCanonicalName.
        /// </summary>
        public override void AddMissingEntries(ColumnSchema map) {
            // The calls run in the same order as GetOptionNames. Order does not change the result,
            // because each call checks only its own key.
            AddIfMissing(map, "AuthScheme", authScheme);
            AddIfMissing(map, "AutoCache", autoCache);
            AddIfMissing(map, "AzureEnvironment", azureEnvironment);
            AddIfMissing(map, "AzureTenant", azureTenant);
            AddIfMissing(map, "BatchSize", batchSize);
            AddIfMissing(map, "BrowsableSchemas", browsableSchemas);
            AddIfMissing(map, "CacheConnection", cacheConnection);
            AddIfMissing(map, "CacheDriver", cacheDriver);
            AddIfMissing(map, "CacheLocation", cacheLocation);
            AddIfMissing(map, "CacheMetadata", cacheMetadata);
            AddIfMissing(map, "CacheProvider", cacheProvider);
            AddIfMissing(map, "CacheTolerance", cacheTolerance);
            // The acronym stays upper case here ("CallbackURL"), matching the display name
            // "Callback URL" with its space removed.
            AddIfMissing(map, "CallbackURL", callbackUrl);
            AddIfMissing(map, "DefaultDomain", defaultDomain);
            AddIfMissing(map, "EnableForeignKeyDetection", enableForeignKeyDetection);
            AddIfMissing(map, "FirewallPassword", firewallPassword);
            AddIfMissing(map, "FirewallPort", firewallPort);
            AddIfMissing(map, "FirewallServer", firewallServer);
            AddIfMissing(map, "FirewallType", firewallType);
            AddIfMissing(map, "FirewallUser", firewallUser);
            AddIfMissing(map, "IncludeDualTable", includeDualTable);
            AddIfMissing(map, "InitiateOAuth", initiateOAuth);
            AddIfMissing(map, "LimitKeySize", limitKeySize);
            AddIfMissing(map, "Location", location);
            AddIfMissing(map, "Logfile", logfile);
            AddIfMissing(map, "LogModules", logModules);
            AddIfMissing(map, "MapBigintToVarchar", mapBigintToVarchar);
            AddIfMissing(map, "MapToInt", mapToInt);
            AddIfMissing(map, "MapToLongVarchar", mapToLongVarchar);
            AddIfMissing(map, "MapToWVarchar", mapToWVarchar);
            AddIfMissing(map, "MaximumColumnSize", maximumColumnSize);
            AddIfMissing(map, "MaxLogFileCount", maxLogFileCount);
            AddIfMissing(map, "MaxLogFileSize", maxLogFileSize);
            AddIfMissing(map, "MaxRows", maxRows);
            AddIfMissing(map, "OAuthAccessToken", oauthAccessToken);
            AddIfMissing(map, "OAuthClientId", oauthClientId);
            AddIfMissing(map, "OAuthClientSecret", oauthClientSecret);
            AddIfMissing(map, "OAuthExpiresIn", oauthExpiresIn);
            AddIfMissing(map, "OAuthGrantType", oauthGrantType);
            // "OAuthJWTCert" keeps the acronym casing of "OAuth JWT Cert". The compact lowercase
            // form "oauthjwtcert" is what SetOption and TryGetOption compare against.
            AddIfMissing(map, "OAuthJWTCert", oauthJwtCert);
            AddIfMissing(map, "OAuthJWTCertPassword", oauthJwtCertPassword);
            AddIfMissing(map, "OAuthJWTCertSubject", oauthJwtCertSubject);
            AddIfMissing(map, "OAuthJWTCertType", oauthJwtCertType);
            AddIfMissing(map, "OAuthRefreshToken", oauthRefreshToken);
            AddIfMissing(map, "OAuthSettingsLocation", oauthSettingsLocation);
            AddIfMissing(map, "OAuthTokenTimestamp", oauthTokenTimestamp);
            AddIfMissing(map, "OAuthVerifier", oauthVerifier);
            AddIfMissing(map, "Offline", offline);
            AddIfMissing(map, "Other", other);
            AddIfMissing(map, "ProxyAuthScheme", proxyAuthScheme);
            AddIfMissing(map, "ProxyAutoDetect", proxyAutoDetect);
            AddIfMissing(map, "ProxyExceptions", proxyExceptions);
            AddIfMissing(map, "ProxyPassword", proxyPassword);
            AddIfMissing(map, "ProxyPort", proxyPort);
            AddIfMissing(map, "ProxyServer", proxyServer);
            AddIfMissing(map, "ProxySSLType", proxySslType);
            AddIfMissing(map, "ProxyUser", proxyUser);
            AddIfMissing(map, "PseudoColumns", pseudoColumns);
            // The key is "Readonly" with a lowercase o, matching the display name exactly, while
            // the field is readOnly.
            AddIfMissing(map, "Readonly", readOnly);
            AddIfMissing(map, "RTK", rtk);
            AddIfMissing(map, "SSLServerCert", sslServerCert);
            AddIfMissing(map, "Tables", tables);
            AddIfMissing(map, "Timeout", timeout);
            AddIfMissing(map, "UpperCaseIdentifiers", upperCaseIdentifiers);
            AddIfMissing(map, "UserDefinedViews", userDefinedViews);
            AddIfMissing(map, "Verbosity", verbosity);
            // This is the last of the 67 options. It mirrors the final entry in GetOptionNames, so
            // a new option needs a call added here as well.
            AddIfMissing(map, "Views", views);
        }
    }
}
