/*
 * Implements key removal for a CSV connection-string builder so that deleting a setting never
 * leaves a stale typed value behind. The key first goes through a normalized lookup in
 * UndocumentedProperties, and a hit there ends the call. Otherwise the raw key is compared in turn
 * against each documented setting name through _comparer. On the first name that matches and is
 * also present in the base DbConnectionStringBuilder dictionary, the entry is deleted, the
 * matching private field is set back to its default and true is returned. The dictionary and the
 * typed fields therefore change only together.
 */
namespace ZenraRa
{
    using System;
    using System.ComponentModel;
    using System.Data.Common;
    public partial class CSVConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// Removes a setting and puts its backing field back to that setting's default, so the
        /// typed value and the stored key/value pairs stay in step. For each name, base.Remove is
        /// called only after _comparer reports a match, because &amp;&amp; short-circuits. If the
        /// name matches but base.Remove returns false because the key was never set, the chain goes
        /// on to compare the other names. None of them match, so false is returned and the field
        /// keeps its current value. A key that matches none of the names below never reaches
        /// base.Remove, so it stays in the base dictionary, and false is returned.
        /// </summary>
        public override bool Remove(string key)
        {
            // The hidden-key lookup uses a different form of the key from the checks below. The
            // raw key goes through regex.Replace with an empty replacement and is then lowercased
            // with the invariant culture, so the lookup form can differ from the text the caller
            // passed. Keys for UndocumentedProperties must be stored in that same normalized form,
            // or this Remove never finds them.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                // Returning here leaves the base dictionary untouched, so any base entry under the
                // same raw key stays. Hidden settings and documented settings live in separate
                // stores, and removing one never reaches the other.
                return true;
            }
            // Each test treats a result of 0 from _comparer.Compare as a match. The comparer's own
            // case and spacing rules decide whether a key such as "access key" reaches this
            // branch. The bool from base.Remove, not the comparison alone, decides whether the
            // field is reset.
            if (_comparer.Compare(key, "Access Key") == 0 && base.Remove(key))
            {
                // The field is reset only after base.Remove has returned true. Resetting it before
                // that call would clear _AccessKey even when the key was absent and false is
                // returned, which would leave the field and the dictionary out of step.
                _AccessKey = "";
                // Returning at once ends the chain, so no later name is compared after a
                // successful removal. Trace: if "Access Key" is set, Compare gives 0, base.Remove
                // gives true, _AccessKey becomes "" and true comes back after a single comparison.
                return true;
            }
            else if (_comparer.Compare(key, "Aggregate Files") == 0 && base.Remove(key))
            {
                // Boolean settings with a false default return to false here. Removing a key that
                // had been set to true therefore turns the option off; it does not keep the last
                // value.
                _AggregateFiles = false;
                return true;
            }
            else if (_comparer.Compare(key, "Api Key") == 0 && base.Remove(key))
            {
                _ApiKey = "";
                return true;
            }
            else if (_comparer.Compare(key, "Auth Key") == 0 && base.Remove(key))
            {
                _AuthKey = "";
                return true;
            }
            else if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key))
            {
                // Auth Scheme is restored to the literal string "None", not to "" or null. Code
                // that reads _AuthScheme after a removal gets that exact text.
                _AuthScheme = "None";
                return true;
            }
            else if (_comparer.Compare(key, "Auth Token") == 0 && base.Remove(key))
            {
                _AuthToken = "";
                return true;
            }
            else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key))
            {
                _AutoCache = false;
                return true;
            }
            else if (_comparer.Compare(key, "AWS Access Key") == 0 && base.Remove(key))
            {
                _AWSAccessKey = "";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Credentials File") == 0 && base.Remove(key))
            {
                _AWSCredentialsFile = "";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Credentials File Profile") == 0 && base.Remove(key))
            {
                // The other AWS credential fields are reset to "", but the profile name goes back
                // to "default". After this removal it is still a non-empty string.
                _AWSCredentialsFileProfile = "default";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Principal ARN") == 0 && base.Remove(key))
            {
                _AWSPrincipalARN = "";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Region") == 0 && base.Remove(key))
            {
                // The region falls back to an upper-case named token instead of an empty string.
                // _AWSRegion is therefore never blank after this branch runs.
                _AWSRegion = "NORTHERNVIRGINIA";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Role ARN") == 0 && base.Remove(key))
            {
                _AWSRoleARN = "";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Secret Key") == 0 && base.Remove(key))
            {
                _AWSSecretKey = "";
                return true;
            }
            else if (_comparer.Compare(key, "AWS Session Token") == 0 && base.Remove(key))
            {
                _AWSSessionToken = "";
                return true;
            }
            else if (_comparer.Compare(key, "Azure Access Key") == 0 && base.Remove(key))
            {
                _AzureAccessKey = "";
                return true;
            }
            else if (_comparer.Compare(key, "Azure Environment") == 0 && base.Remove(key))
            {
                _AzureEnvironment = "GLOBAL";
                return true;
            }
            else if (_comparer.Compare(key, "Azure Shared Access Signature") == 0 && base.Remove(key))
            {
                _AzureSharedAccessSignature = "";
                return true;
            }
            else if (_comparer.Compare(key, "Azure Storage Account") == 0 && base.Remove(key))
            {
                _AzureStorageAccount = "";
                return true;
            }
            else if (_comparer.Compare(key, "Azure Tenant") == 0 && base.Remove(key))
            {
                _AzureTenant = "";
                return true;
            }
            else if (_comparer.Compare(key, "Batch Naming Convention") == 0 && base.Remove(key))
            {
                // The batch naming default is a single underscore-joined token,
                // "Timestamp_BatchNumber". It is stored as plain text, so anything that reads the
                // field sees exactly this spelling.
                _BatchNamingConvention = "Timestamp_BatchNumber";
                return true;
            }
            else if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key))
            {
                _BrowsableSchemas = "";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key))
            {
                _CacheConnection = "";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key))
            {
                // The default path is kept literally, with the %APPDATA% token unexpanded. The
                // doubled backslashes are C# string escapes, so the field holds single backslashes
                // between the segments.
                _CacheLocation = "%APPDATA%\\EvdeFen\\CSV Data Provider";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key))
            {
                _CacheMetadata = false;
                return true;
            }
            else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key))
            {
                _CacheProvider = "";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key))
            {
                // Cache Tolerance is an integer field reset to 600. Some numeric-looking defaults
                // further down, such as Column Count, are strings instead.
                _CacheTolerance = 600;
                return true;
            }
            else if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key))
            {
                _CallbackURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "Charset") == 0 && base.Remove(key))
            {
                // Charset returns to the text "UTF-8" with that exact casing and hyphen. It is a
                // string field, not an Encoding object.
                _Charset = "UTF-8";
                return true;
            }
            else if (_comparer.Compare(key, "Client Culture") == 0 && base.Remove(key))
            {
                _ClientCulture = "";
                return true;
            }
            else if (_comparer.Compare(key, "Column Count") == 0 && base.Remove(key))
            {
                // Column Count is reset to the text "10", not the integer 10. Any consumer of
                // _ColumnCount has to parse it, and a removal never leaves it empty.
                _ColumnCount = "10";
                return true;
            }
            else if (_comparer.Compare(key, "Connection Type") == 0 && base.Remove(key))
            {
                _ConnectionType = "Auto";
                return true;
            }
            else if (_comparer.Compare(key, "Create Batch Folder") == 0 && base.Remove(key))
            {
                // Create Batch Folder defaults to true, so removing the key turns the option on
                // even if the connection string had set it to false. Most boolean branches in this
                // method do the reverse.
                _CreateBatchFolder = true;
                return true;
            }
            else if (_comparer.Compare(key, "Culture") == 0 && base.Remove(key))
            {
                _Culture = "";
                return true;
            }
            else if (_comparer.Compare(key, "Custom Headers") == 0 && base.Remove(key))
            {
                _CustomHeaders = "";
                return true;
            }
            else if (_comparer.Compare(key, "Custom Url Params") == 0 && base.Remove(key))
            {
                _CustomUrlParams = "";
                return true;
            }
            else if (_comparer.Compare(key, "Directory Retrieval Depth") == 0 && base.Remove(key))
            {
                // Directory Retrieval Depth is a string field whose default is the text "-1".
                // Callers that need a number must parse it, and negative input has to be allowed
                // for.
                _DirectoryRetrievalDepth = "-1";
                return true;
            }
            else if (_comparer.Compare(key, "Exclude File Extensions") == 0 && base.Remove(key))
            {
                // Exclude File Extensions is a bool reset to false, while Exclude Files just below
                // is a string reset to "". Names that look alike can still have different field
                // types here.
                _ExcludeFileExtensions = false;
                return true;
            }
            else if (_comparer.Compare(key, "Exclude Files") == 0 && base.Remove(key))
            {
                _ExcludeFiles = "";
                return true;
            }
            else if (_comparer.Compare(key, "Extended Properties") == 0 && base.Remove(key))
            {
                _ExtendedProperties = "";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key))
            {
                _FirewallPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key))
            {
                // Firewall Port goes back to the integer 0. Proxy Port further down goes back to
                // 80, so the two port fields do not share a default.
                _FirewallPort = 0;
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key))
            {
                _FirewallServer = "";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key))
            {
                _FirewallType = "NONE";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key))
            {
                _FirewallUser = "";
                return true;
            }
            else if (_comparer.Compare(key, "FMT") == 0 && base.Remove(key))
            {
                // FMT returns to the single token "CsvDelimited". It is held as a string, and its
                // exact spelling is what later reads of _FMT see.
                _FMT = "CsvDelimited";
                return true;
            }
            else if (_comparer.Compare(key, "Generate Schema Files") == 0 && base.Remove(key))
            {
                _GenerateSchemaFiles = "Never";
                return true;
            }
            else if (_comparer.Compare(key, "Ignore Blank Rows") == 0 && base.Remove(key))
            {
                _IgnoreBlankRows = false;
                return true;
            }
            else if (_comparer.Compare(key, "Ignore Incomplete Rows") == 0 && base.Remove(key))
            {
                _IgnoreIncompleteRows = false;
                return true;
            }
            else if (_comparer.Compare(key, "Include Column Headers") == 0 && base.Remove(key))
            {
                // Include Column Headers has a true default. Removing it therefore switches
                // headers back on, even if the connection string had turned them off.
                _IncludeColumnHeaders = true;
                return true;
            }
            else if (_comparer.Compare(key, "Include Dropbox Team Resources") == 0 && base.Remove(key))
            {
                _IncludeDropboxTeamResources = false;
                return true;
            }
            else if (_comparer.Compare(key, "Include Empty Headers") == 0 && base.Remove(key))
            {
                _IncludeEmptyHeaders = false;
                return true;
            }
            else if (_comparer.Compare(key, "Include Files") == 0 && base.Remove(key))
            {
                // Include Files goes back to the comma-separated text "CSV,TXT,TAB", with no
                // spaces. Removing the key restores this three-item list; it does not clear the
                // filter.
                _IncludeFiles = "CSV,TXT,TAB";
                return true;
            }
            else if (_comparer.Compare(key, "Include Subdirectories") == 0 && base.Remove(key))
            {
                _IncludeSubdirectories = false;
                return true;
            }
            else if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key))
            {
                // Initiate OAuth returns to the upper-case text "OFF". It is a string rather than
                // a bool, so code that checks it compares text.
                _InitiateOAuth = "OFF";
                return true;
            }
            else if (_comparer.Compare(key, "Insert Mode") == 0 && base.Remove(key))
            {
                _InsertMode = "SingleFile";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos KDC") == 0 && base.Remove(key))
            {
                _KerberosKDC = "";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos Keytab File") == 0 && base.Remove(key))
            {
                _KerberosKeytabFile = "";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos Realm") == 0 && base.Remove(key))
            {
                _KerberosRealm = "";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos Service KDC") == 0 && base.Remove(key))
            {
                _KerberosServiceKDC = "";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos Service Realm") == 0 && base.Remove(key))
            {
                _KerberosServiceRealm = "";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos SPN") == 0 && base.Remove(key))
            {
                _KerberosSPN = "";
                return true;
            }
            else if (_comparer.Compare(key, "Kerberos Ticket Cache") == 0 && base.Remove(key))
            {
                _KerberosTicketCache = "";
                return true;
            }
            else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key))
            {
                // Location's default is the same root as the Cache Location default with a
                // "\Schema" segment appended. The %APPDATA% token is again stored unexpanded.
                _Location = "%APPDATA%\\EvdeFen\\CSV Data Provider\\Schema";
                return true;
            }
            else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key))
            {
                _Logfile = "";
                return true;
            }
            else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key))
            {
                _LogModules = "";
                return true;
            }
            else if (_comparer.Compare(key, "Max Cell Length") == 0 && base.Remove(key))
            {
                // Max Cell Length is an integer reset to -1. Max Log File Count and Max Rows below
                // use the same -1 default, while Directory Retrieval Depth keeps its -1 as text.
                _MaxCellLength = -1;
                return true;
            }
            else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key))
            {
                // Maximum Column Size is an integer reset to 16000. Its neighbour Max Cell Length
                // uses -1, so the two size limits are set back to different kinds of value.
                _MaximumColumnSize = 16000;
                return true;
            }
            else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key))
            {
                _MaxLogFileCount = -1;
                return true;
            }
            else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key))
            {
                // Max Log File Size is reset to the text "100MB", a number with a unit suffix. It
                // cannot be read as an integer without first handling the suffix.
                _MaxLogFileSize = "100MB";
                return true;
            }
            else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key))
            {
                // Max Rows shares the integer -1 default with Max Cell Length and Max Log File
                // Count. A removal sets all three to the same value, independently of one another.
                _MaxRows = -1;
                return true;
            }
            else if (_comparer.Compare(key, "Metadata Discovery URI") == 0 && base.Remove(key))
            {
                _MetadataDiscoveryURI = "";
                return true;
            }
            else if (_comparer.Compare(key, "MFA Serial Number") == 0 && base.Remove(key))
            {
                _MFASerialNumber = "";
                return true;
            }
            else if (_comparer.Compare(key, "MFA Token") == 0 && base.Remove(key))
            {
                _MFAToken = "";
                return true;
            }
            else if (_comparer.Compare(key, "Null Values") == 0 && base.Remove(key))
            {
                _NullValues = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove(key))
            {
                _OAuthAccessToken = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Access Token Secret") == 0 && base.Remove(key))
            {
                _OAuthAccessTokenSecret = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Access Token URL") == 0 && base.Remove(key))
            {
                _OAuthAccessTokenURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Authorization URL") == 0 && base.Remove(key))
            {
                _OAuthAuthorizationURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key))
            {
                _OAuthClientId = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key))
            {
                _OAuthClientSecret = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Expires In") == 0 && base.Remove(key))
            {
                _OAuthExpiresIn = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Grant Type") == 0 && base.Remove(key))
            {
                // OAuth Grant Type returns to the upper-case text "CODE". OAuth Password Grant
                // Mode below uses mixed case ("Post"), so the defaults do not follow one casing
                // rule.
                _OAuthGrantType = "CODE";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Include Callback URL") == 0 && base.Remove(key))
            {
                // OAuth Include Callback URL defaults to true, so removing it re-enables the
                // option. It belongs with the few boolean branches whose reset value is true.
                _OAuthIncludeCallbackURL = true;
                return true;
            }
            else if (_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove(key))
            {
                _OAuthJWTCert = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove(key))
            {
                _OAuthJWTCertPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove(key))
            {
                // The JWT certificate subject is reset to a lone "*". The SSH and SSL client
                // certificate subject branches further down use the same literal.
                _OAuthJWTCertSubject = "*";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove(key))
            {
                _OAuthJWTCertType = "USER";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove(key))
            {
                _OAuthJWTIssuer = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove(key))
            {
                _OAuthJWTSubject = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Params") == 0 && base.Remove(key))
            {
                _OAuthParams = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Password Grant Mode") == 0 && base.Remove(key))
            {
                _OAuthPasswordGrantMode = "Post";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove(key))
            {
                _OAuthRefreshToken = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Refresh Token URL") == 0 && base.Remove(key))
            {
                _OAuthRefreshTokenURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Request Token URL") == 0 && base.Remove(key))
            {
                _OAuthRequestTokenURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove(key))
            {
                // The OAuth settings default is a file path under the same root as the other path
                // defaults. It ends in a file name, not a folder.
                _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\CSV Data Provider\\OAuthSettings.txt";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Token Timestamp") == 0 && base.Remove(key))
            {
                _OAuthTokenTimestamp = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key))
            {
                _OAuthVerifier = "";
                return true;
            }
            else if (_comparer.Compare(key, "OAuth Version") == 0 && base.Remove(key))
            {
                // OAuth Version goes back to the text "Disabled". It is a string, not a bool or a
                // number.
                _OAuthVersion = "Disabled";
                return true;
            }
            else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key))
            {
                _Offline = false;
                return true;
            }
            else if (_comparer.Compare(key, "Oracle Namespace") == 0 && base.Remove(key))
            {
                _OracleNamespace = "";
                return true;
            }
            else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key))
            {
                _Other = "";
                return true;
            }
            else if (_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key))
            {
                // Pagesize is an integer field reset to 5000. Like the other integer branches, it
                // never becomes empty after a removal.
                _Pagesize = 5000;
                return true;
            }
            else if (_comparer.Compare(key, "Password") == 0 && base.Remove(key))
            {
                // Removing Password deletes the base entry and sets _Password to "" in the same
                // step. If the key was never in the base dictionary, _Password keeps whatever it
                // already held.
                _Password = "";
                return true;
            }
            else if (_comparer.Compare(key, "Path Separator") == 0 && base.Remove(key))
            {
                // Path Separator goes back to a single underscore character held as a string.
                _PathSeparator = "_";
                return true;
            }
            else if (_comparer.Compare(key, "Project Id") == 0 && base.Remove(key))
            {
                _ProjectId = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key))
            {
                _ProxyAuthScheme = "BASIC";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key))
            {
                // Proxy Auto Detect defaults to true, so removing the key turns detection back on.
                // This is one of the boolean branches that does not reset to false.
                _ProxyAutoDetect = true;
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key))
            {
                _ProxyExceptions = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key))
            {
                _ProxyPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key))
            {
                // Proxy Port returns to the integer 80. This differs from Firewall Port's 0 even
                // though both are integer ports.
                _ProxyPort = 80;
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key))
            {
                _ProxyServer = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key))
            {
                _ProxySSLType = "AUTO";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key))
            {
                _ProxyUser = "";
                return true;
            }
            else if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key))
            {
                _PseudoColumns = "";
                return true;
            }
            else if (_comparer.Compare(key, "Push Empty Values As Null") == 0 && base.Remove(key))
            {
                _PushEmptyValuesAsNull = false;
                return true;
            }
            else if (_comparer.Compare(key, "Quote Character") == 0 && base.Remove(key))
            {
                _QuoteCharacter = "";
                return true;
            }
            else if (_comparer.Compare(key, "Quote Escape Character") == 0 && base.Remove(key))
            {
                _QuoteEscapeCharacter = "";
                return true;
            }
            else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key))
            {
                _Readonly = false;
                return true;
            }
            else if (_comparer.Compare(key, "Region") == 0 && base.Remove(key))
            {
                _Region = "";
                return true;
            }
            else if (_comparer.Compare(key, "Row Delimiter") == 0 && base.Remove(key))
            {
                _RowDelimiter = "";
                return true;
            }
            else if (_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove(key))
            {
                // Row Scan Depth is reset to the text "100", not an integer. This matches the
                // string-typed Column Count and Directory Retrieval Depth fields.
                _RowScanDepth = "100";
                return true;
            }
            else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key))
            {
                _RTK = "";
                return true;
            }
            else if (_comparer.Compare(key, "Schema Ini Location") == 0 && base.Remove(key))
            {
                _SchemaIniLocation = "";
                return true;
            }
            else if (_comparer.Compare(key, "Scope") == 0 && base.Remove(key))
            {
                _Scope = "";
                return true;
            }
            else if (_comparer.Compare(key, "Secret Key") == 0 && base.Remove(key))
            {
                _SecretKey = "";
                return true;
            }
            else if (_comparer.Compare(key, "Server Side Encryption") == 0 && base.Remove(key))
            {
                // Server Side Encryption returns to the text "OFF", using the same upper-case
                // spelling as Initiate OAuth.
                _ServerSideEncryption = "OFF";
                return true;
            }
            else if (_comparer.Compare(key, "Share Point Edition") == 0 && base.Remove(key))
            {
                _SharePointEdition = "SharePointOnline";
                return true;
            }
            else if (_comparer.Compare(key, "Simple Upload Limit") == 0 && base.Remove(key))
            {
                _SimpleUploadLimit = "";
                return true;
            }
            else if (_comparer.Compare(key, "Skip Header Comments") == 0 && base.Remove(key))
            {
                _SkipHeaderComments = false;
                return true;
            }
            else if (_comparer.Compare(key, "Skip Top") == 0 && base.Remove(key))
            {
                // Skip Top is an integer field reset to 0.
                _SkipTop = 0;
                return true;
            }
            else if (_comparer.Compare(key, "SSH Auth Mode") == 0 && base.Remove(key))
            {
                _SSHAuthMode = "Password";
                return true;
            }
            else if (_comparer.Compare(key, "SSH Client Cert") == 0 && base.Remove(key))
            {
                _SSHClientCert = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSH Client Cert Password") == 0 && base.Remove(key))
            {
                _SSHClientCertPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSH Client Cert Subject") == 0 && base.Remove(key))
            {
                _SSHClientCertSubject = "*";
                return true;
            }
            else if (_comparer.Compare(key, "SSH Client Cert Type") == 0 && base.Remove(key))
            {
                // The SSH client certificate type returns to the underscore token "PEMKEY_FILE".
                // The SSL client certificate type below uses "USER", so the two certificate-type
                // fields have different defaults.
                _SSHClientCertType = "PEMKEY_FILE";
                return true;
            }
            else if (_comparer.Compare(key, "SSH Password") == 0 && base.Remove(key))
            {
                _SSHPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSH User") == 0 && base.Remove(key))
            {
                _SSHUser = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Client Cert") == 0 && base.Remove(key))
            {
                _SSLClientCert = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Client Cert Password") == 0 && base.Remove(key))
            {
                _SSLClientCertPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Client Cert Subject") == 0 && base.Remove(key))
            {
                _SSLClientCertSubject = "*";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Client Cert Type") == 0 && base.Remove(key))
            {
                _SSLClientCertType = "USER";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Mode") == 0 && base.Remove(key))
            {
                _SSLMode = "AUTOMATIC";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key))
            {
                _SSLServerCert = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSO Login URL") == 0 && base.Remove(key))
            {
                _SSOLoginURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSO Properties") == 0 && base.Remove(key))
            {
                _SSOProperties = "";
                return true;
            }
            else if (_comparer.Compare(key, "Storage Base URL") == 0 && base.Remove(key))
            {
                _StorageBaseURL = "";
                return true;
            }
            else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key))
            {
                _Tables = "";
                return true;
            }
            else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key))
            {
                // Timeout is an integer field reset to 60.
                _Timeout = 60;
                return true;
            }
            else if (_comparer.Compare(key, "Trim Spaces") == 0 && base.Remove(key))
            {
                _TrimSpaces = false;
                return true;
            }
            else if (_comparer.Compare(key, "Truncate On Inserts") == 0 && base.Remove(key))
            {
                _TruncateOnInserts = false;
                return true;
            }
            else if (_comparer.Compare(key, "Type Detection Scheme") == 0 && base.Remove(key))
            {
                // Type Detection Scheme goes back to the text "RowScan".
                _TypeDetectionScheme = "RowScan";
                return true;
            }
            else if (_comparer.Compare(key, "URI") == 0 && base.Remove(key))
            {
                _URI = "";
                return true;
            }
            else if (_comparer.Compare(key, "User") == 0 && base.Remove(key))
            {
                _User = "";
                return true;
            }
            else if (_comparer.Compare(key, "User Defined Views") == 0 && base.Remove(key))
            {
                _UserDefinedViews = "";
                return true;
            }
            else if (_comparer.Compare(key, "Use Row Numbers") == 0 && base.Remove(key))
            {
                _UseRowNumbers = false;
                return true;
            }
            else if (_comparer.Compare(key, "Use Virtual Hosting") == 0 && base.Remove(key))
            {
                // Use Virtual Hosting defaults to true. Removing it therefore re-enables the
                // option rather than clearing it.
                _UseVirtualHosting = true;
                return true;
            }
            else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key))
            {
                // Verbosity is reset to the text "1" rather than an integer. Any code that
                // compares levels must parse the field first.
                _Verbosity = "1";
                return true;
            }
            else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key))
            {
                // Views is the last name tested. A key that reaches this comparison has already
                // been checked against every earlier name, so an unknown key always costs a full
                // pass through the chain.
                _Views = "";
                return true;
            }

            // This line is reached when no name matched, or when the matching name was absent from
            // the base dictionary. No field changes on this path. Trace: removing "Timeout" when
            // it was never set compares every name up to "Timeout", base.Remove returns false, the
            // later names fail and false is returned with _Timeout unchanged.
            return false;
        }
    }
}
