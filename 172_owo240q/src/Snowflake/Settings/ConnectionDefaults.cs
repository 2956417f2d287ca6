/*
 * Fills in connection settings the caller left unset. AddMissingDefaults walks a fixed list of
 * setting names. For each name it asks the collection whether the key from PropertyKeys.LookupKey
 * is present. Only when that key is absent does it store the same-named member of this instance,
 * as ToString text, under the key from PropertyKeys.StoreKey. Values already in the collection are
 * never replaced, so explicit settings win over these defaults. Each entry is tested on its own,
 * and no line reads a value that an earlier line wrote.
 */
using System.Data.Common;
using System.Data.CData.Snowflake;

namespace Snowflake.Settings
{
    /// <summary>
    /// Every value this type writes comes from a same-named member that is not declared here, so it
    /// comes through ConnectionSettingsBase. Changing a default means changing that member, not the
    /// list below.
    /// </summary>
    internal sealed class ConnectionDefaults : ConnectionSettingsBase
    {
        /// <summary>
        /// Mutates the given collection in place and returns nothing. settings must not be null,
        /// because the first ContainsKey call would throw NullReferenceException. If any member
        /// read below is null, its ToString call throws NullReferenceException too, and every entry
        /// after it is left unfilled. Each line tests with LookupKey but writes with StoreKey, so a
        /// new entry must pass the same name to both helpers, as every line here does.
        /// </summary>
        public override void AddMissingDefaults(SettingsCollection settings)
        {
            // Allows ability to set default values for settings.  

            if (!settings.ContainsKey(PropertyKeys.LookupKey("Account"))) { settings.SetValue(PropertyKeys.StoreKey("Account"), Account.ToString()); }
            // Worked case: a caller supplied AllowPreparedStatement but not AllowUserVariables.
            // This line finds the key and does nothing. The next line finds no key and stores
            // AllowUserVariables.ToString(), leaving the caller's AllowPreparedStatement text
            // untouched.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AllowPreparedStatement"))) { settings.SetValue(PropertyKeys.StoreKey("AllowPreparedStatement"), AllowPreparedStatement.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AllowUserVariables"))) { settings.SetValue(PropertyKeys.StoreKey("AllowUserVariables"), AllowUserVariables.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ApplicationName"))) { settings.SetValue(PropertyKeys.StoreKey("ApplicationName"), ApplicationName.ToString()); }
            // Whatever a member's type, only its ToString text reaches the collection. Anything
            // that reads these settings back must parse that text again to get a number, flag or
            // other typed value.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AsyncQueryTimeout"))) { settings.SetValue(PropertyKeys.StoreKey("AsyncQueryTimeout"), AsyncQueryTimeout.ToString()); }
            // AuthScheme, AzureResource and AzureTenant are defaulted one by one. Nothing here
            // checks that related settings agree. A caller who sets only one of a related group
            // gets this instance's values for the others.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AuthScheme"))) { settings.SetValue(PropertyKeys.StoreKey("AuthScheme"), AuthScheme.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AutoCache"))) { settings.SetValue(PropertyKeys.StoreKey("AutoCache"), AutoCache.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AzureResource"))) { settings.SetValue(PropertyKeys.StoreKey("AzureResource"), AzureResource.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("AzureTenant"))) { settings.SetValue(PropertyKeys.StoreKey("AzureTenant"), AzureTenant.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("BatchMode"))) { settings.SetValue(PropertyKeys.StoreKey("BatchMode"), BatchMode.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("BatchSize"))) { settings.SetValue(PropertyKeys.StoreKey("BatchSize"), BatchSize.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("BindingType"))) { settings.SetValue(PropertyKeys.StoreKey("BindingType"), BindingType.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("BrowsableSchemas"))) { settings.SetValue(PropertyKeys.StoreKey("BrowsableSchemas"), BrowsableSchemas.ToString()); }
            // The cache entries from CacheConnection to CacheTolerance sit together only because
            // the list runs roughly alphabetically, ignoring case. No line depends on another's
            // result, so the order carries no meaning for the outcome.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CacheConnection"))) { settings.SetValue(PropertyKeys.StoreKey("CacheConnection"), CacheConnection.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CacheDriver"))) { settings.SetValue(PropertyKeys.StoreKey("CacheDriver"), CacheDriver.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CacheLocation"))) { settings.SetValue(PropertyKeys.StoreKey("CacheLocation"), CacheLocation.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CacheMetadata"))) { settings.SetValue(PropertyKeys.StoreKey("CacheMetadata"), CacheMetadata.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CacheProvider"))) { settings.SetValue(PropertyKeys.StoreKey("CacheProvider"), CacheProvider.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CacheTolerance"))) { settings.SetValue(PropertyKeys.StoreKey("CacheTolerance"), CacheTolerance.ToString()); }
            // CallbackURL and CredentialsLocation follow the same rule: ToString text of this
            // instance's member, written only when the caller gave no value.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CallbackURL"))) { settings.SetValue(PropertyKeys.StoreKey("CallbackURL"), CallbackURL.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CredentialsLocation"))) { settings.SetValue(PropertyKeys.StoreKey("CredentialsLocation"), CredentialsLocation.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("CustomStage"))) { settings.SetValue(PropertyKeys.StoreKey("CustomStage"), CustomStage.ToString()); }
            // Database, and further down Schema and Warehouse, are each defaulted separately. A
            // caller who sets Database alone still receives this instance's Schema and Warehouse
            // values.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Database"))) { settings.SetValue(PropertyKeys.StoreKey("Database"), Database.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("DefaultDomain"))) { settings.SetValue(PropertyKeys.StoreKey("DefaultDomain"), DefaultDomain.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("EnableForeignKeyDetection"))) { settings.SetValue(PropertyKeys.StoreKey("EnableForeignKeyDetection"), EnableForeignKeyDetection.ToString()); }
            // Credential-like entries such as these stage keys and tokens are handled exactly like
            // every other name. Their ToString text is written into the collection whenever the
            // caller supplied none.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ExternalStageAWSAccessKey"))) { settings.SetValue(PropertyKeys.StoreKey("ExternalStageAWSAccessKey"), ExternalStageAWSAccessKey.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ExternalStageAWSSecretKey"))) { settings.SetValue(PropertyKeys.StoreKey("ExternalStageAWSSecretKey"), ExternalStageAWSSecretKey.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ExternalStageAzureSASToken"))) { settings.SetValue(PropertyKeys.StoreKey("ExternalStageAzureSASToken"), ExternalStageAzureSASToken.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ExternalToken"))) { settings.SetValue(PropertyKeys.StoreKey("ExternalToken"), ExternalToken.ToString()); }
            // Five firewall entries run from FirewallPassword to FirewallUser. Supplying
            // FirewallServer does not stop the port, type, user or password from being filled from
            // this instance.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("FirewallPassword"))) { settings.SetValue(PropertyKeys.StoreKey("FirewallPassword"), FirewallPassword.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("FirewallPort"))) { settings.SetValue(PropertyKeys.StoreKey("FirewallPort"), FirewallPort.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("FirewallServer"))) { settings.SetValue(PropertyKeys.StoreKey("FirewallServer"), FirewallServer.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("FirewallType"))) { settings.SetValue(PropertyKeys.StoreKey("FirewallType"), FirewallType.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("FirewallUser"))) { settings.SetValue(PropertyKeys.StoreKey("FirewallUser"), FirewallUser.ToString()); }
            // IgnoreCase, IncludeDualTable and IncludeTableTypes are independent entries; setting
            // one has no effect on whether the others get defaults.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("IgnoreCase"))) { settings.SetValue(PropertyKeys.StoreKey("IgnoreCase"), IgnoreCase.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("IncludeDualTable"))) { settings.SetValue(PropertyKeys.StoreKey("IncludeDualTable"), IncludeDualTable.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("IncludeTableTypes"))) { settings.SetValue(PropertyKeys.StoreKey("IncludeTableTypes"), IncludeTableTypes.ToString()); }
            // InitiateOAuth is listed apart from the eleven OAuth entries further down, because
            // the list is ordered by name. Anyone changing OAuth defaults must look in both
            // places.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("InitiateOAuth"))) { settings.SetValue(PropertyKeys.StoreKey("InitiateOAuth"), InitiateOAuth.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("LimitKeySize"))) { settings.SetValue(PropertyKeys.StoreKey("LimitKeySize"), LimitKeySize.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Location"))) { settings.SetValue(PropertyKeys.StoreKey("Location"), Location.ToString()); }
            // Logfile and LogModules are not next to MaxLogFileCount, MaxLogFileSize or Verbosity.
            // The logging-related defaults have to be found by name across the list.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Logfile"))) { settings.SetValue(PropertyKeys.StoreKey("Logfile"), Logfile.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("LogModules"))) { settings.SetValue(PropertyKeys.StoreKey("LogModules"), LogModules.ToString()); }
            // Four type-mapping entries run from MapBigintToVarchar to MapToWVarchar. Each is
            // copied as text only when absent.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MapBigintToVarchar"))) { settings.SetValue(PropertyKeys.StoreKey("MapBigintToVarchar"), MapBigintToVarchar.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MapToInt"))) { settings.SetValue(PropertyKeys.StoreKey("MapToInt"), MapToInt.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MapToLongVarchar"))) { settings.SetValue(PropertyKeys.StoreKey("MapToLongVarchar"), MapToLongVarchar.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MapToWVarchar"))) { settings.SetValue(PropertyKeys.StoreKey("MapToWVarchar"), MapToWVarchar.ToString()); }
            // MaximumColumnSize comes before MaxLogFileCount because the ordering ignores case:
            // "Maxi" sorts before "MaxL".
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MaximumColumnSize"))) { settings.SetValue(PropertyKeys.StoreKey("MaximumColumnSize"), MaximumColumnSize.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MaxLogFileCount"))) { settings.SetValue(PropertyKeys.StoreKey("MaxLogFileCount"), MaxLogFileCount.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MaxLogFileSize"))) { settings.SetValue(PropertyKeys.StoreKey("MaxLogFileSize"), MaxLogFileSize.ToString()); }
            // MaxRows and MaxThreads follow the same absent-only rule. A caller value of any text,
            // including an empty one, counts as present and blocks the default.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MaxRows"))) { settings.SetValue(PropertyKeys.StoreKey("MaxRows"), MaxRows.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MaxThreads"))) { settings.SetValue(PropertyKeys.StoreKey("MaxThreads"), MaxThreads.ToString()); }
            // The three merge entries, MergeDelete, MergeInsert and MergeUpdate, are defaulted
            // independently of one another.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MergeDelete"))) { settings.SetValue(PropertyKeys.StoreKey("MergeDelete"), MergeDelete.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MergeInsert"))) { settings.SetValue(PropertyKeys.StoreKey("MergeInsert"), MergeInsert.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MergeUpdate"))) { settings.SetValue(PropertyKeys.StoreKey("MergeUpdate"), MergeUpdate.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("MFAPasscode"))) { settings.SetValue(PropertyKeys.StoreKey("MFAPasscode"), MFAPasscode.ToString()); }
            // The eleven OAuth entries run from OAuthAccessToken to OAuthVerifier. Tokens, URLs,
            // client details and the timestamp each get this instance's text only where the caller
            // gave none.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthAccessToken"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthAccessToken"), OAuthAccessToken.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthAccessTokenURL"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthAccessTokenURL"), OAuthAccessTokenURL.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthAuthenticator"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthAuthenticator"), OAuthAuthenticator.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthAuthorizationURL"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthAuthorizationURL"), OAuthAuthorizationURL.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthClientId"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthClientId"), OAuthClientId.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthClientSecret"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthClientSecret"), OAuthClientSecret.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthExpiresIn"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthExpiresIn"), OAuthExpiresIn.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthRefreshToken"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthRefreshToken"), OAuthRefreshToken.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthSettingsLocation"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthSettingsLocation"), OAuthSettingsLocation.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthTokenTimestamp"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthTokenTimestamp"), OAuthTokenTimestamp.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("OAuthVerifier"))) { settings.SetValue(PropertyKeys.StoreKey("OAuthVerifier"), OAuthVerifier.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Offline"))) { settings.SetValue(PropertyKeys.StoreKey("Offline"), Offline.ToString()); }
            // Other is a single entry like the rest. Its whole value is stored as one piece of
            // text, and nothing here splits or checks it.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Other"))) { settings.SetValue(PropertyKeys.StoreKey("Other"), Other.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Pagesize"))) { settings.SetValue(PropertyKeys.StoreKey("Pagesize"), Pagesize.ToString()); }
            // Password, PKCEVerifier and the four PrivateKey entries follow the same rule as
            // everything else. They are written as ToString text when missing.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Password"))) { settings.SetValue(PropertyKeys.StoreKey("Password"), Password.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("PKCEVerifier"))) { settings.SetValue(PropertyKeys.StoreKey("PKCEVerifier"), PKCEVerifier.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("PrivateKey"))) { settings.SetValue(PropertyKeys.StoreKey("PrivateKey"), PrivateKey.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("PrivateKeyPassword"))) { settings.SetValue(PropertyKeys.StoreKey("PrivateKeyPassword"), PrivateKeyPassword.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("PrivateKeySubject"))) { settings.SetValue(PropertyKeys.StoreKey("PrivateKeySubject"), PrivateKeySubject.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("PrivateKeyType"))) { settings.SetValue(PropertyKeys.StoreKey("PrivateKeyType"), PrivateKeyType.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProofKey"))) { settings.SetValue(PropertyKeys.StoreKey("ProofKey"), ProofKey.ToString()); }
            // The eight proxy entries run from ProxyAuthScheme to ProxyUser. Setting ProxyServer
            // alone still leaves port, user, password, scheme, exceptions, SSL type and
            // auto-detect to be filled from this instance.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyAuthScheme"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyAuthScheme"), ProxyAuthScheme.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyAutoDetect"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyAutoDetect"), ProxyAutoDetect.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyExceptions"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyExceptions"), ProxyExceptions.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyPassword"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyPassword"), ProxyPassword.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyPort"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyPort"), ProxyPort.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyServer"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyServer"), ProxyServer.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxySSLType"))) { settings.SetValue(PropertyKeys.StoreKey("ProxySSLType"), ProxySSLType.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ProxyUser"))) { settings.SetValue(PropertyKeys.StoreKey("ProxyUser"), ProxyUser.ToString()); }
            // This entry differs from all the others. The name passed to both key helpers is
            // empty, and the value comes from UnlistedSetting, not from a member with the same
            // name. A search by setting name will not find it.
            if (!settings.ContainsKey(PropertyKeys.LookupKey(""))) { settings.SetValue(PropertyKeys.StoreKey(""), UnlistedSetting.ToString()); }
            // Readonly, like every other entry, gets a default only when the caller left it out.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Readonly"))) { settings.SetValue(PropertyKeys.StoreKey("Readonly"), Readonly.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("ReplaceInvalidUTF8Chars"))) { settings.SetValue(PropertyKeys.StoreKey("ReplaceInvalidUTF8Chars"), ReplaceInvalidUTF8Chars.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("RetryOnS3Timeout"))) { settings.SetValue(PropertyKeys.StoreKey("RetryOnS3Timeout"), RetryOnS3Timeout.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("RoleName"))) { settings.SetValue(PropertyKeys.StoreKey("RoleName"), RoleName.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("RTK"))) { settings.SetValue(PropertyKeys.StoreKey("RTK"), RTK.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("S3Domain"))) { settings.SetValue(PropertyKeys.StoreKey("S3Domain"), S3Domain.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Schema"))) { settings.SetValue(PropertyKeys.StoreKey("Schema"), Schema.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Scope"))) { settings.SetValue(PropertyKeys.StoreKey("Scope"), Scope.ToString()); }
            // SessionIdleTimeout and SessionParameters are separate entries. Supplying one does
            // not affect whether the other is defaulted.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("SessionIdleTimeout"))) { settings.SetValue(PropertyKeys.StoreKey("SessionIdleTimeout"), SessionIdleTimeout.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("SessionParameters"))) { settings.SetValue(PropertyKeys.StoreKey("SessionParameters"), SessionParameters.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("SSLServerCert"))) { settings.SetValue(PropertyKeys.StoreKey("SSLServerCert"), SSLServerCert.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("SSOProperties"))) { settings.SetValue(PropertyKeys.StoreKey("SSOProperties"), SSOProperties.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("State"))) { settings.SetValue(PropertyKeys.StoreKey("State"), State.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Tables"))) { settings.SetValue(PropertyKeys.StoreKey("Tables"), Tables.ToString()); }
            // Timeout is independent of AsyncQueryTimeout above. Each has its own entry, so
            // setting one leaves the other to be filled here.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Timeout"))) { settings.SetValue(PropertyKeys.StoreKey("Timeout"), Timeout.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("UpperCaseIdentifiers"))) { settings.SetValue(PropertyKeys.StoreKey("UpperCaseIdentifiers"), UpperCaseIdentifiers.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("URL"))) { settings.SetValue(PropertyKeys.StoreKey("URL"), URL.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("User"))) { settings.SetValue(PropertyKeys.StoreKey("User"), User.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("UseVirtualHosting"))) { settings.SetValue(PropertyKeys.StoreKey("UseVirtualHosting"), UseVirtualHosting.ToString()); }
            // Verbosity sits near the end of the list, apart from the other logging names, because
            // of the alphabetical order.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Verbosity"))) { settings.SetValue(PropertyKeys.StoreKey("Verbosity"), Verbosity.ToString()); }
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Views"))) { settings.SetValue(PropertyKeys.StoreKey("Views"), Views.ToString()); }
            // This is the last entry. Adding a setting means adding a line that passes the same
            // name to both key helpers and reads a member of that name; otherwise its default is
            // never applied.
            if (!settings.ContainsKey(PropertyKeys.LookupKey("Warehouse"))) { settings.SetValue(PropertyKeys.StoreKey("Warehouse"), Warehouse.ToString()); }
        }
    }
}
