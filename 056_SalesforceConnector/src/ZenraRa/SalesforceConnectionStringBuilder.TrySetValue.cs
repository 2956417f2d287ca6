/*
 * Maps one connection-string keyword and its value onto the matching typed property of the
 * builder. The key is first normalized by deleting all whitespace and lowercasing it. It is then
 * compared against a fixed chain of lowercase keyword names. The first branch where _comparer
 * reports 0 converts the value with Convert to bool, int or string and assigns that property. Keys
 * matching no keyword but listed in ProviderUndocumentedPropertyList, or starting with
 * "_persist_", are kept as strings in UndocumentedProperties. The bool result reports whether the
 * key was taken; a bad value makes a conversion throw instead of returning false.
 */
using System;
using System.Data.Common;
using System.Security.Permissions;
using System.Text.RegularExpressions;

namespace ZenraRa
{
    public partial class SalesforceConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Shared by every instance and matches any run of whitespace characters, such as spaces,
        /// tabs or newlines, so TrySetValue can strip them out of keys. Matching on one Regex
        /// instance from several threads at once is supported by the library.
        /// </summary>
        private static Regex regex = new Regex(@"\s+");

        /// <summary>
        /// Returns true once the value has been stored under a known keyword or as an extra entry,
        /// and false for an unknown key, in which case nothing is changed. Conversion errors are
        /// not caught. A string such as "abc" for an int keyword raises FormatException from
        /// Convert, and a number beyond Int32 range raises OverflowException, so the caller gets an
        /// exception, not false.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            // Normalizing first lets "Bulk Page Size", "BULKPAGESIZE" and "bulk pagesize" all
            // become "bulkpagesize" and reach the same branch. A null key makes Regex.Replace
            // throw ArgumentNullException. ToLowerInvariant keeps casing independent of the
            // current culture, which is why every literal below is written in lowercase.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // Each branch tests one keyword, and the keywords are all distinct, so at most one
            // named branch runs. Order matters only in that the extra-property fallback is tried
            // after all of them.
            if (0 == _comparer.Compare(key, "allornone"))
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case, as well as boxed
                // bools or numbers, where non-zero means true. A null value gives false, and
                // strings such as "yes" or "1" throw FormatException.
                AllOrNone = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "apiversion"))
            {
                // Convert.ToString turns a null value into an empty string, so string-typed
                // properties set from null end up empty rather than null.
                APIVersion = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "archivemode"))
            {
                // Same boolean rules as AllOrNone: a null value sets the property to false rather
                // than leaving it as it was.
                ArchiveMode = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "authscheme"))
            {
                AuthScheme = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "autocache"))
            {
                AutoCache = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "browsableschemas"))
            {
                BrowsableSchemas = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "bulkapiconcurrencymode"))
            {
                BulkAPIConcurrencyMode = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "bulkpagesize"))
            {
                // Convert.ToInt32 turns null into 0. For example, "500" becomes 500 and is
                // assigned to BulkPageSize, after which the method returns true. Numeric strings
                // are parsed with the current culture.
                BulkPageSize = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "bulkpollinginterval"))
            {
                // Although the name suggests a number, the value is kept as text, so this method
                // does no numeric check on it; the same holds for BulkQueryTimeout and
                // MaxLogFileSize.
                BulkPollingInterval = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "bulkquerytimeout"))
            {
                BulkQueryTimeout = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "cacheconnection"))
            {
                CacheConnection = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "cachelocation"))
            {
                CacheLocation = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "cachemetadata"))
            {
                CacheMetadata = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "cacheprovider"))
            {
                CacheProvider = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "cachetolerance"))
            {
                CacheTolerance = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "callbackurl"))
            {
                CallbackURL = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "continueonalterexception"))
            {
                ContinueOnAlterException = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "credentialslocation"))
            {
                CredentialsLocation = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "exposeconceptualentities"))
            {
                ExposeConceptualEntities = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "filterscope"))
            {
                FilterScope = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "firewallpassword"))
            {
                FirewallPassword = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "firewallport"))
            {
                // Int conversion: "8080" gives 8080, and "80.5" as a string throws
                // FormatException. A boxed double 80.5 is rounded to the nearest even integer,
                // giving 80.
                FirewallPort = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "firewallserver"))
            {
                FirewallServer = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "firewalltype"))
            {
                FirewallType = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "firewalluser"))
            {
                FirewallUser = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "includemetadatadescription"))
            {
                IncludeMetadataDescription = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "initiateoauth"))
            {
                InitiateOAuth = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "location"))
            {
                Location = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "logfile"))
            {
                Logfile = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "loginurl"))
            {
                LoginURL = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "logmodules"))
            {
                LogModules = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "maximumcolumnsize"))
            {
                // No range check happens here, so "-1" or "0" is passed straight to the property
                // setter.
                MaximumColumnSize = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "maxlogfilecount"))
            {
                MaxLogFileCount = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "maxlogfilesize"))
            {
                MaxLogFileSize = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "maxrows"))
            {
                // A null value becomes 0, not "unset", because Convert.ToInt32 maps null to zero.
                MaxRows = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "oauthaccesstoken"))
            {
                OAuthAccessToken = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthaccesstokenurl"))
            {
                OAuthAccessTokenURL = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthauthorizationurl"))
            {
                OAuthAuthorizationURL = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthclientid"))
            {
                OAuthClientId = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthclientsecret"))
            {
                OAuthClientSecret = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthexpiresin"))
            {
                OAuthExpiresIn = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthgranttype"))
            {
                OAuthGrantType = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthjwtcert"))
            {
                OAuthJWTCert = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthjwtcertpassword"))
            {
                OAuthJWTCertPassword = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthjwtcertsubject"))
            {
                OAuthJWTCertSubject = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthjwtcerttype"))
            {
                OAuthJWTCertType = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthjwtissuer"))
            {
                OAuthJWTIssuer = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthjwtsubject"))
            {
                OAuthJWTSubject = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthrefreshtoken"))
            {
                OAuthRefreshToken = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthserverurl"))
            {
                OAuthServerURL = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthsettingslocation"))
            {
                OAuthSettingsLocation = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthtokentimestamp"))
            {
                OAuthTokenTimestamp = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "oauthverifier"))
            {
                OAuthVerifier = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "offline"))
            {
                // Boolean keyword; passing the string "false" explicitly sets it to false, while
                // an unparseable string throws before the property is touched.
                Offline = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "other"))
            {
                Other = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "password"))
            {
                Password = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "proxyauthscheme"))
            {
                ProxyAuthScheme = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "proxyautodetect"))
            {
                ProxyAutoDetect = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "proxyexceptions"))
            {
                ProxyExceptions = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "proxypassword"))
            {
                ProxyPassword = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "proxyport"))
            {
                // Int conversion like FirewallPort: "3128" gives 3128, and an empty string throws
                // FormatException.
                ProxyPort = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "proxyserver"))
            {
                ProxyServer = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "proxyssltype"))
            {
                ProxySSLType = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "proxyuser"))
            {
                ProxyUser = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "pseudocolumns"))
            {
                PseudoColumns = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "querypassthrough"))
            {
                QueryPassthrough = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "readonly"))
            {
                Readonly = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "replaceinvalidutf8chars"))
            {
                ReplaceInvalidUTF8Chars = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "rtk"))
            {
                RTK = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "securitytoken"))
            {
                SecurityToken = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "serversideaggregation"))
            {
                ServerSideAggregation = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "sessiontimeout"))
            {
                SessionTimeout = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "skipformulafields"))
            {
                SkipFormulaFields = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "sortcolumns"))
            {
                SortColumns = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "sslservercert"))
            {
                SSLServerCert = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "ssoexchangeurl"))
            {
                SSOExchangeUrl = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "ssologinurl"))
            {
                SSOLoginURL = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "ssoproperties"))
            {
                SSOProperties = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "tables"))
            {
                Tables = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "timeout"))
            {
                // Int conversion: "30" gives 30, and a boxed long above Int32.MaxValue throws
                // OverflowException.
                Timeout = Convert.ToInt32(value);
            }
            else if (0 == _comparer.Compare(key, "usebulkapi"))
            {
                UseBulkAPI = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "usedisplaynames"))
            {
                UseDisplayNames = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "user"))
            {
                User = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "userdefinedviews"))
            {
                UserDefinedViews = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "usesandbox"))
            {
                UseSandbox = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "usetoolingapi"))
            {
                UseToolingAPI = Convert.ToBoolean(value);
            }
            else if (0 == _comparer.Compare(key, "verbosity"))
            {
                Verbosity = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "views"))
            {
                Views = Convert.ToString(value);
            }
            else if (0 == _comparer.Compare(key, "waitforbulkresults"))
            {
                WaitForBulkResults = Convert.ToBoolean(value);
            }
            else if (this.ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Update-or-insert: checking first keeps a single entry per normalized key, so
                // giving "_persist_a" twice leaves only the second value.
                if (this.UndocumentedProperties.ContainsKey(key))
                {
                    // The value is always stored as text whatever type was passed; for example, an
                    // int 5 is kept as "5".
                    this.UndocumentedProperties[key] = Convert.ToString(value);
                }
                else
                {
                    this.UndocumentedProperties.Add(key, Convert.ToString(value));
                }
            }
            else
            {
                // Unrecognized key: no property or dictionary entry has been changed, and the
                // false result leaves the decision to the caller.
                return false;
            }
            // Reached after every successful branch, including the extra-property store.
            return true;
        }
    }
}
