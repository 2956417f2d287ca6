/*
 * Translates a connection setting's name into the display name shown for it, using a fixed table
 * of name pairs held by this part of the partial class gZ. The override W walks that table in
 * order and tests the incoming name against both columns of each row with za.Compare. Either the
 * compact form or the spaced form therefore resolves to the same display string. The table is a
 * static field shared by every gZ instance, and nothing in this part writes to it after
 * initialization. Names not found in the table yield an empty string rather than an exception.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Security;
using System.IO;
using System.Web;
using System.Net;
using System.Management;

using MelmeTro;

namespace dwo240f
{
    internal sealed partial class gZ : gh
    {
        // Each row: the setting's name without spaces, then its display name.
        private static readonly string[][] PropertyDisplayNames = new string[][]
        {
          new[] { "AccessKey", "Access Key" },
          new[] { "ApiKey", "Api Key" },
          new[] { "AuthKey", "Auth Key" },
          new[] { "AuthorizationHeaderPrefix", "Authorization Header Prefix" },
          new[] { "AuthScheme", "Auth Scheme" },
          new[] { "AuthToken", "Auth Token" },
          new[] { "AutoCache", "Auto Cache" },
          new[] { "AWSAccessKey", "AWS Access Key" },
          new[] { "AWSCredentialsFile", "AWS Credentials File" },
          new[] { "AWSCredentialsFileProfile", "AWS Credentials File Profile" },
          new[] { "AWSExternalId", "AWS External Id" },
          new[] { "AWSPrincipalARN", "AWS Principal ARN" },
          new[] { "AWSRegion", "AWS Region" },
          new[] { "AWSRoleARN", "AWS Role ARN" },
          new[] { "AWSSecretKey", "AWS Secret Key" },
          new[] { "AWSSessionToken", "AWS Session Token" },
          new[] { "AWSWebIdentityToken", "AWS Web Identity Token" },
          new[] { "AzureAccessKey", "Azure Access Key" },
          new[] { "AzureEnvironment", "Azure Environment" },
          new[] { "AzureSharedAccessSignature", "Azure Shared Access Signature" },
          new[] { "AzureStorageAccount", "Azure Storage Account" },
          new[] { "AzureTenant", "Azure Tenant" },
          new[] { "BackwardsCompatibilityMode", "Backwards Compatibility Mode" },
          new[] { "BatchSize", "Batch Size" },
          new[] { "BrowsableSchemas", "Browsable Schemas" },
          new[] { "CacheConnection", "Cache Connection" },
          new[] { "CacheDriver", "Cache Driver" },
          new[] { "CacheLocation", "Cache Location" },
          new[] { "CacheMetadata", "Cache Metadata" },
          new[] { "CacheProvider", "Cache Provider" },
          new[] { "CacheTolerance", "Cache Tolerance" },
          new[] { "CallbackURL", "Callback URL" },
          new[] { "Charset", "Charset" },
          new[] { "ClientCulture", "Client Culture" },
          new[] { "CredentialsLocation", "Credentials Location" },
          new[] { "Culture", "Culture" },
          new[] { "CustomHeaders", "Custom Headers" },
          new[] { "CustomUrlParams", "Custom Url Params" },
          new[] { "DataModel", "Data Model" },
          new[] { "DataSource", "Data Source" },
          new[] { "DefaultDomain", "Default Domain" },
          new[] { "DirectoryRetrievalDepth", "Directory Retrieval Depth" },
          new[] { "EnableForeignKeyDetection", "Enable Foreign Key Detection" },
          new[] { "ExcludeFiles", "Exclude Files" },
          new[] { "FirewallPassword", "Firewall Password" },
          new[] { "FirewallPort", "Firewall Port" },
          new[] { "FirewallServer", "Firewall Server" },
          new[] { "FirewallType", "Firewall Type" },
          new[] { "FirewallUser", "Firewall User" },
          new[] { "FlattenArrays", "Flatten Arrays" },
          new[] { "FlattenObjects", "Flatten Objects" },
          new[] { "FMT", "FMT" },
          new[] { "FolderId", "Folder Id" },
          new[] { "Format", "Format" },
          new[] { "GenerateSchemaFiles", "Generate Schema Files" },
          new[] { "ImpersonateUserMode", "Impersonate User Mode" },
          new[] { "IncludeColumnHeaders", "Include Column Headers" },
          new[] { "IncludeDropboxTeamResources", "Include Dropbox Team Resources" },
          new[] { "IncludeDualTable", "Include Dual Table" },
          new[] { "IncludeFiles", "Include Files" },
          new[] { "IncludeItemsFromAllDrives", "Include Items From All Drives" },
          new[] { "InitiateOAuth", "Initiate OAuth" },
          new[] { "JSONFormat", "JSON Format" },
          new[] { "KerberosKDC", "Kerberos KDC" },
          new[] { "KerberosKeytabFile", "Kerberos Keytab File" },
          new[] { "KerberosRealm", "Kerberos Realm" },
          new[] { "KerberosServiceKDC", "Kerberos Service KDC" },
          new[] { "KerberosServiceRealm", "Kerberos Service Realm" },
          new[] { "KerberosSPN", "Kerberos SPN" },
          new[] { "KerberosTicketCache", "Kerberos Ticket Cache" },
          new[] { "KerberosUser", "Kerberos User" },
          new[] { "LimitKeySize", "Limit Key Size" },
          new[] { "Location", "Location" },
          new[] { "Logfile", "Logfile" },
          new[] { "LogModules", "Log Modules" },
          new[] { "MapBigintToVarchar", "Map Bigint To Varchar" },
          new[] { "MapToInt", "Map To Int" },
          new[] { "MapToLongVarchar", "Map To Long Varchar" },
          new[] { "MapToWVarchar", "Map To WVarchar" },
          new[] { "MaximumColumnSize", "Maximum Column Size" },
          new[] { "MaxLogFileCount", "Max Log File Count" },
          new[] { "MaxLogFileSize", "Max Log File Size" },
          new[] { "MaxRows", "Max Rows" },
          new[] { "MetadataDiscoveryURI", "Metadata Discovery URI" },
          new[] { "MFASerialNumber", "MFA Serial Number" },
          new[] { "MFAToken", "MFA Token" },
          new[] { "OAuthAccessToken", "OAuth Access Token" },
          new[] { "OAuthAccessTokenSecret", "OAuth Access Token Secret" },
          new[] { "OAuthAccessTokenURL", "OAuth Access Token URL" },
          new[] { "OAuthAuthorizationURL", "OAuth Authorization URL" },
          new[] { "OAuthClientId", "OAuth Client Id" },
          new[] { "OAuthClientSecret", "OAuth Client Secret" },
          new[] { "OAuthExpiresIn", "OAuth Expires In" },
          new[] { "OAuthGrantType", "OAuth Grant Type" },
          new[] { "OAuthIncludeCallbackURL", "OAuth Include Callback URL" },
          new[] { "OAuthJWTAudience", "OAuth JWT Audience" },
          new[] { "OAuthJWTCert", "OAuth JWT Cert" },
          new[] { "OAuthJWTCertPassword", "OAuth JWT Cert Password" },
          new[] { "OAuthJWTCertSubject", "OAuth JWT Cert Subject" },
          new[] { "OAuthJWTCertType", "OAuth JWT Cert Type" },
          new[] { "OAuthJWTEncryption", "OAuth JWT Encryption" },
          new[] { "OAuthJWTEncryptionKey", "OAuth JWT Encryption Key" },
          new[] { "OAuthJWTHeaders", "OAuth JWT Headers" },
          new[] { "OAuthJWTIssuer", "OAuth JWT Issuer" },
          new[] { "OAuthJWTPublicKeyId", "OAuth JWT Public Key Id" },
          new[] { "OAuthJWTSubject", "OAuth JWT Subject" },
          new[] { "OAuthJWTSubjectType", "OAuth JWT Subject Type" },
          new[] { "OAuthJWTValidityTime", "OAuth JWT Validity Time" },
          new[] { "OAuthParams", "OAuth Params" },
          new[] { "OAuthPasswordGrantMode", "OAuth Password Grant Mode" },
          new[] { "OAuthRefreshToken", "OAuth Refresh Token" },
          new[] { "OAuthRefreshTokenURL", "OAuth Refresh Token URL" },
          new[] { "OAuthRequestTokenURL", "OAuth Request Token URL" },
          new[] { "OAuthSettingsLocation", "OAuth Settings Location" },
          new[] { "OAuthTokenTimestamp", "OAuth Token Timestamp" },
          new[] { "OAuthVerifier", "OAuth Verifier" },
          new[] { "OAuthVersion", "OAuth Version" },
          new[] { "Offline", "Offline" },
          new[] { "OracleNamespace", "Oracle Namespace" },
          new[] { "Other", "Other" },
          new[] { "Pagesize", "Pagesize" },
          new[] { "Password", "Password" },
          new[] { "PKCEVerifier", "PKCE Verifier" },
          new[] { "ProjectId", "Project Id" },
          new[] { "ProxyAuthScheme", "Proxy Auth Scheme" },
          new[] { "ProxyAutoDetect", "Proxy Auto Detect" },
          new[] { "ProxyExceptions", "Proxy Exceptions" },
          new[] { "ProxyPassword", "Proxy Password" },
          new[] { "ProxyPort", "Proxy Port" },
          new[] { "ProxyServer", "Proxy Server" },
          new[] { "ProxySSLType", "Proxy SSL Type" },
          new[] { "ProxyUser", "Proxy User" },
          new[] { "PseudoColumns", "Pseudo Columns" },
          new[] { "QualifyColumns", "Qualify Columns" },
          new[] { "Readonly", "Readonly" },
          new[] { "Region", "Region" },
          new[] { "RowScanDepth", "Row Scan Depth" },
          new[] { "RTK", "RTK" },
          new[] { "Scope", "Scope" },
          new[] { "SecretKey", "Secret Key" },
          new[] { "ServerSideEncryption", "Server Side Encryption" },
          new[] { "SharePointEdition", "Share Point Edition" },
          new[] { "SimpleUploadLimit", "Simple Upload Limit" },
          new[] { "SSEContext", "SSE Context" },
          new[] { "SSEEnableS3BucketKeys", "SSE Enable S3 Bucket Keys" },
          new[] { "SSEKey", "SSE Key" },
          new[] { "SSHAuthMode", "SSH Auth Mode" },
          new[] { "SSHClientCert", "SSH Client Cert" },
          new[] { "SSHClientCertPassword", "SSH Client Cert Password" },
          new[] { "SSHClientCertSubject", "SSH Client Cert Subject" },
          new[] { "SSHClientCertType", "SSH Client Cert Type" },
          new[] { "SSHPassword", "SSH Password" },
          new[] { "SSHUser", "SSH User" },
          new[] { "SSLClientCert", "SSL Client Cert" },
          new[] { "SSLClientCertPassword", "SSL Client Cert Password" },
          new[] { "SSLClientCertSubject", "SSL Client Cert Subject" },
          new[] { "SSLClientCertType", "SSL Client Cert Type" },
          new[] { "SSLMode", "SSL Mode" },
          new[] { "SSLServerCert", "SSL Server Cert" },
          new[] { "SSOExchangeUrl", "SSO Exchange Url" },
          new[] { "SSOLoginURL", "SSO Login URL" },
          new[] { "SSOProperties", "SSO Properties" },
          new[] { "StorageBaseURL", "Storage Base URL" },
          new[] { "SubjectId", "Subject Id" },
          new[] { "SubjectType", "Subject Type" },
          new[] { "Tables", "Tables" },
          new[] { "TemporaryTokenDuration", "Temporary Token Duration" },
          new[] { "Timeout", "Timeout" },
          new[] { "TypeDetectionScheme", "Type Detection Scheme" },
          new[] { "UpperCaseIdentifiers", "Upper Case Identifiers" },
          new[] { "URI", "URI" },
          new[] { "URISeparator", "URI Separator" },
          new[] { "UseLakeFormation", "Use Lake Formation" },
          new[] { "User", "User" },
          new[] { "UserDefinedViews", "User Defined Views" },
          new[] { "UseVirtualHosting", "Use Virtual Hosting" },
          new[] { "Verbosity", "Verbosity" },
          new[] { "Views", "Views" },
          new[] { "XMLFormat", "XML Format" },
          new[] { "XPath", "XPath" }
        };

        /// <summary>
        /// Overrides a member declared by gh. The argument may match either column of a row, and
        /// the result is always the second column of the first matching row, or an empty string
        /// when no row matches. For example, "OAuthJWTCert" and "OAuth JWT Cert" both return "OAuth
        /// JWT Cert". "Timeout" returns "Timeout", because both columns of that row hold the same
        /// text. Calling W on an existing display name is therefore a no-op that returns the same
        /// string.
        /// </summary>
        public override String W(string propertyName)
{
  // Rows are visited in the order they are declared, and the loop returns on the first hit. If two
  // rows could both compare equal to one name, the earlier row decides the result. Where a new row
  // is inserted matters only when its names could compare equal to those of an existing row. A
  // lookup for an unknown name costs one pass over the whole table, with two comparisons per row.
  foreach (string[] pair in PropertyDisplayNames)
  {
    // Every row in the table has exactly two entries, and the indexing here relies on that: a
    // shorter row would throw IndexOutOfRangeException when the loop reached it. A match is any
    // zero result from za.Compare against either column. Any rules about case or spacing in the
    // comparison belong to za, not to this loop. For rows such as "Password", where both columns
    // are equal, the second test repeats the first and adds no new matches.
    if (za.Compare(propertyName, pair[0]) == 0 || za.Compare(propertyName, pair[1]) == 0)
    {
      // The second column is returned even when the match was on the first, so "AWSRoleARN" gives
      // "AWS Role ARN" and "SSEEnableS3BucketKeys" gives "SSE Enable S3 Bucket Keys". The spacing
      // comes from the table text and is not computed from the name. This is why rows such as
      // "SharePointEdition" split into "Share Point Edition" while "Readonly" and "Pagesize" stay
      // as single words.
      return pair[1];
    }
  }
  // Reached only after every row has failed both comparisons. An unknown name produces an empty
  // string here, not null and not an exception. A caller cannot tell an unknown name from a row
  // whose display name is empty, but no row in the table has an empty display name. Adding a
  // setting without a matching row sends its lookups to this line.
  return "";
}

    }
}
