using System; namespace SalesforceConnector { internal sealed class ConnectionDefaults : OptionNameTranslator { public override
bool IsKnownSetting(string i){ return StringUtil.Compare(i, "AllOrNone") == 0 || StringUtil.Compare(i, "All Or None") == 0
 || StringUtil.Compare(i, "APIVersion") == 0 || StringUtil.Compare(i, "API Version") == 0
 || StringUtil.Compare(i, "ArchiveMode") == 0 || StringUtil.Compare(i, "Archive Mode") == 0
 || StringUtil.Compare(i, "AuthScheme") == 0 || StringUtil.Compare(i, "Auth Scheme") == 0
 || StringUtil.Compare(i, "AutoCache") == 0 || StringUtil.Compare(i, "Auto Cache") == 0
 || StringUtil.Compare(i, "BrowsableSchemas") == 0 || StringUtil.Compare(i, "Browsable Schemas") == 0
 || StringUtil.Compare(i, "BulkAPIConcurrencyMode") == 0 || StringUtil.Compare(i, "Bulk API Concurrency Mode") == 0
 || StringUtil.Compare(i, "BulkAPIVersion") == 0 || StringUtil.Compare(i, "Bulk API Version") == 0
 || StringUtil.Compare(i, "BulkPollingInterval") == 0 || StringUtil.Compare(i, "Bulk Polling Interval") == 0
 || StringUtil.Compare(i, "BulkQueryTimeout") == 0 || StringUtil.Compare(i, "Bulk Query Timeout") == 0
 || StringUtil.Compare(i, "BulkUploadLimit") == 0 || StringUtil.Compare(i, "Bulk Upload Limit") == 0
 || StringUtil.Compare(i, "CacheConnection") == 0 || StringUtil.Compare(i, "Cache Connection") == 0
 || StringUtil.Compare(i, "CacheDriver") == 0 || StringUtil.Compare(i, "Cache Driver") == 0
 || StringUtil.Compare(i, "CacheLocation") == 0 || StringUtil.Compare(i, "Cache Location") == 0
 || StringUtil.Compare(i, "CacheMetadata") == 0 || StringUtil.Compare(i, "Cache Metadata") == 0
 || StringUtil.Compare(i, "CacheProvider") == 0 || StringUtil.Compare(i, "Cache Provider") == 0
 || StringUtil.Compare(i, "CacheTolerance") == 0 || StringUtil.Compare(i, "Cache Tolerance") == 0
 || StringUtil.Compare(i, "CallbackURL") == 0 || StringUtil.Compare(i, "Callback URL") == 0
 || StringUtil.Compare(i, "ContinueOnAlterException") == 0 || StringUtil.Compare(i, "Continue On Alter Exception") == 0
 || StringUtil.Compare(i, "CredentialsLocation") == 0 || StringUtil.Compare(i, "Credentials Location") == 0
 || StringUtil.Compare(i, "DefaultDomain") == 0 || StringUtil.Compare(i, "Default Domain") == 0
 || StringUtil.Compare(i, "EnableForeignKeyDetection") == 0 || StringUtil.Compare(i, "Enable Foreign Key Detection") == 0
 || StringUtil.Compare(i, "ExposeConceptualEntities") == 0 || StringUtil.Compare(i, "Expose Conceptual Entities") == 0
 || StringUtil.Compare(i, "FilterScope") == 0 || StringUtil.Compare(i, "Filter Scope") == 0
 || StringUtil.Compare(i, "FirewallPassword") == 0 || StringUtil.Compare(i, "Firewall Password") == 0
 || StringUtil.Compare(i, "FirewallPort") == 0 || StringUtil.Compare(i, "Firewall Port") == 0
 || StringUtil.Compare(i, "FirewallServer") == 0 || StringUtil.Compare(i, "Firewall Server") == 0
 || StringUtil.Compare(i, "FirewallType") == 0 || StringUtil.Compare(i, "Firewall Type") == 0
 || StringUtil.Compare(i, "FirewallUser") == 0 || StringUtil.Compare(i, "Firewall User") == 0
 || StringUtil.Compare(i, "IncludeDualTable") == 0 || StringUtil.Compare(i, "Include Dual Table") == 0
 || StringUtil.Compare(i, "IncludeMetadataDescription") == 0 || StringUtil.Compare(i, "Include Metadata Description") == 0
 || StringUtil.Compare(i, "IncludeReports") == 0 || StringUtil.Compare(i, "Include Reports") == 0
 || StringUtil.Compare(i, "InitiateOAuth") == 0 || StringUtil.Compare(i, "Initiate OAuth") == 0
 || StringUtil.Compare(i, "LimitKeySize") == 0 || StringUtil.Compare(i, "Limit Key Size") == 0
 || StringUtil.Compare(i, "Location") == 0
 || StringUtil.Compare(i, "Logfile") == 0
 || StringUtil.Compare(i, "LoginURL") == 0 || StringUtil.Compare(i, "Login URL") == 0
 || StringUtil.Compare(i, "LogModules") == 0 || StringUtil.Compare(i, "Log Modules") == 0
 || StringUtil.Compare(i, "MapBigintToVarchar") == 0 || StringUtil.Compare(i, "Map Bigint To Varchar") == 0
 || StringUtil.Compare(i, "MapToInt") == 0 || StringUtil.Compare(i, "Map To Int") == 0
 || StringUtil.Compare(i, "MapToLongVarchar") == 0 || StringUtil.Compare(i, "Map To Long Varchar") == 0
 || StringUtil.Compare(i, "MapToWVarchar") == 0 || StringUtil.Compare(i, "Map To WVarchar") == 0
 || StringUtil.Compare(i, "MaximumColumnSize") == 0 || StringUtil.Compare(i, "Maximum Column Size") == 0
 || StringUtil.Compare(i, "MaxLogFileCount") == 0 || StringUtil.Compare(i, "Max Log File Count") == 0
 || StringUtil.Compare(i, "MaxLogFileSize") == 0 || StringUtil.Compare(i, "Max Log File Size") == 0
 || StringUtil.Compare(i, "MaxRows") == 0 || StringUtil.Compare(i, "Max Rows") == 0
 || StringUtil.Compare(i, "OAuthAccessToken") == 0 || StringUtil.Compare(i, "OAuth Access Token") == 0
 || StringUtil.Compare(i, "OAuthAccessTokenURL") == 0 || StringUtil.Compare(i, "OAuth Access Token URL") == 0
 || StringUtil.Compare(i, "OAuthAuthorizationURL") == 0 || StringUtil.Compare(i, "OAuth Authorization URL") == 0
 || StringUtil.Compare(i, "OAuthClientId") == 0 || StringUtil.Compare(i, "OAuth Client Id") == 0
 || StringUtil.Compare(i, "OAuthClientSecret") == 0 || StringUtil.Compare(i, "OAuth Client Secret") == 0
 || StringUtil.Compare(i, "OAuthExpiresIn") == 0 || StringUtil.Compare(i, "OAuth Expires In") == 0
 || StringUtil.Compare(i, "OAuthGrantType") == 0 || StringUtil.Compare(i, "OAuth Grant Type") == 0
 || StringUtil.Compare(i, "OAuthJWTCert") == 0 || StringUtil.Compare(i, "OAuth JWT Cert") == 0
 || StringUtil.Compare(i, "OAuthJWTCertPassword") == 0 || StringUtil.Compare(i, "OAuth JWT Cert Password") == 0
 || StringUtil.Compare(i, "OAuthJWTCertSubject") == 0 || StringUtil.Compare(i, "OAuth JWT Cert Subject") == 0
 || StringUtil.Compare(i, "OAuthJWTCertType") == 0 || StringUtil.Compare(i, "OAuth JWT Cert Type") == 0
 || StringUtil.Compare(i, "OAuthJWTIssuer") == 0 || StringUtil.Compare(i, "OAuth JWT Issuer") == 0
 || StringUtil.Compare(i, "OAuthJWTSubject") == 0 || StringUtil.Compare(i, "OAuth JWT Subject") == 0
 || StringUtil.Compare(i, "OAuthRefreshToken") == 0 || StringUtil.Compare(i, "OAuth Refresh Token") == 0
 || StringUtil.Compare(i, "OAuthServerURL") == 0 || StringUtil.Compare(i, "OAuth Server URL") == 0
 || StringUtil.Compare(i, "OAuthSettingsLocation") == 0 || StringUtil.Compare(i, "OAuth Settings Location") == 0
 || StringUtil.Compare(i, "OAuthTokenTimestamp") == 0 || StringUtil.Compare(i, "OAuth Token Timestamp") == 0
 || StringUtil.Compare(i, "OAuthVerifier") == 0 || StringUtil.Compare(i, "OAuth Verifier") == 0
 || StringUtil.Compare(i, "Offline") == 0
 || StringUtil.Compare(i, "Other") == 0
 || StringUtil.Compare(i, "Password") == 0
 || StringUtil.Compare(i, "PKCEVerifier") == 0 || StringUtil.Compare(i, "PKCE Verifier") == 0
 || StringUtil.Compare(i, "ProxyAuthScheme") == 0 || StringUtil.Compare(i, "Proxy Auth Scheme") == 0
 || StringUtil.Compare(i, "ProxyAutoDetect") == 0 || StringUtil.Compare(i, "Proxy Auto Detect") == 0
 || StringUtil.Compare(i, "ProxyExceptions") == 0 || StringUtil.Compare(i, "Proxy Exceptions") == 0
 || StringUtil.Compare(i, "ProxyPassword") == 0 || StringUtil.Compare(i, "Proxy Password") == 0
 || StringUtil.Compare(i, "ProxyPort") == 0 || StringUtil.Compare(i, "Proxy Port") == 0
 || StringUtil.Compare(i, "ProxyServer") == 0 || StringUtil.Compare(i, "Proxy Server") == 0
 || StringUtil.Compare(i, "ProxySSLType") == 0 || StringUtil.Compare(i, "Proxy SSL Type") == 0
 || StringUtil.Compare(i, "ProxyUser") == 0 || StringUtil.Compare(i, "Proxy User") == 0
 || StringUtil.Compare(i, "PseudoColumns") == 0 || StringUtil.Compare(i, "Pseudo Columns") == 0
 || StringUtil.Compare(i, "QueryPassthrough") == 0 || StringUtil.Compare(i, "Query Passthrough") == 0
 || StringUtil.Compare(i, "Readonly") == 0
 || StringUtil.Compare(i, "RemoveBOMCharacter") == 0 || StringUtil.Compare(i, "Remove BOM Character") == 0
 || StringUtil.Compare(i, "RemovePrivateChar") == 0 || StringUtil.Compare(i, "Remove Private Char") == 0
 || StringUtil.Compare(i, "ReplaceInvalidUTF8Chars") == 0 || StringUtil.Compare(i, "Replace Invalid UTF8 Chars") == 0
 || StringUtil.Compare(i, "ReportExactPicklistLength") == 0 || StringUtil.Compare(i, "Report Exact Picklist Length") == 0
 || StringUtil.Compare(i, "RTK") == 0
 || StringUtil.Compare(i, "SecurityToken") == 0 || StringUtil.Compare(i, "Security Token") == 0
 || StringUtil.Compare(i, "ServerSideAggregation") == 0 || StringUtil.Compare(i, "Server Side Aggregation") == 0
 || StringUtil.Compare(i, "SessionTimeout") == 0 || StringUtil.Compare(i, "Session Timeout") == 0
 || StringUtil.Compare(i, "SkipFormulaFields") == 0 || StringUtil.Compare(i, "Skip Formula Fields") == 0
 || StringUtil.Compare(i, "SkipPickListTranslation") == 0 || StringUtil.Compare(i, "Skip Pick List Translation") == 0
 || StringUtil.Compare(i, "SortColumns") == 0 || StringUtil.Compare(i, "Sort Columns") == 0
 || StringUtil.Compare(i, "SSLServerCert") == 0 || StringUtil.Compare(i, "SSL Server Cert") == 0
 || StringUtil.Compare(i, "SSOExchangeUrl") == 0 || StringUtil.Compare(i, "SSO Exchange Url") == 0
 || StringUtil.Compare(i, "SSOLoginURL") == 0 || StringUtil.Compare(i, "SSO Login URL") == 0
 || StringUtil.Compare(i, "SSOProperties") == 0 || StringUtil.Compare(i, "SSO Properties") == 0
 || StringUtil.Compare(i, "Tables") == 0
 || StringUtil.Compare(i, "Timeout") == 0
 || StringUtil.Compare(i, "TranslatePickListFields") == 0 || StringUtil.Compare(i, "Translate Pick List Fields") == 0
 || StringUtil.Compare(i, "UpperCaseIdentifiers") == 0 || StringUtil.Compare(i, "Upper Case Identifiers") == 0
 || StringUtil.Compare(i, "UseBulkAPI") == 0 || StringUtil.Compare(i, "Use Bulk API") == 0
 || StringUtil.Compare(i, "UseDisplayNames") == 0 || StringUtil.Compare(i, "Use Display Names") == 0
 || StringUtil.Compare(i, "User") == 0
 || StringUtil.Compare(i, "UserDefinedViews") == 0 || StringUtil.Compare(i, "User Defined Views") == 0
 || StringUtil.Compare(i, "UseSandbox") == 0 || StringUtil.Compare(i, "Use Sandbox") == 0
 || StringUtil.Compare(i, "UseToolingAPI") == 0 || StringUtil.Compare(i, "Use Tooling API") == 0
 || StringUtil.Compare(i, "Verbosity") == 0
 || StringUtil.Compare(i, "Views") == 0
 || StringUtil.Compare(i, "WaitForBulkResults") == 0 || StringUtil.Compare(i, "Wait For Bulk Results") == 0
;} } }
