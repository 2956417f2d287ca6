/*
 * Reports whether a connection-property name belongs to the fixed set that ConnectionProperties2
 * recognises, as one part of that partial class. The IsKnownProperty override walks an
 * alphabetical chain of 210 tests, two per property: first the compact spelling, then the spaced
 * spelling. The first test that OrdinalStrings.Compare reports as equal ends the walk with true,
 * and a name that matches nothing falls through to false. The method reads no fields and keeps no
 * state, so calls need no particular order and never affect one another. The #undef removes the
 * DEBUG symbol for this file only, so DEBUG-conditional code here is left out of the build.
 */
#undef DEBUG
#pragma warning disable 0219, 1591, 1685

namespace DataProviders {
  #region Using Directives
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Configuration.Assemblies;
    using System.Data.Common;
    using System.Drawing;
    using System.Security.Permissions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Serialization;
  #endregion

  internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase {
    /// <summary>
    /// The answer depends only on name and the literals below, compared with whatever equality
    /// OrdinalStrings.Compare applies, including its handling of letter case. Because the check is
    /// a linear chain, cost grows with the position of the match. "AllowPreparedStatement" returns
    /// after one test, while a name not in the list pays for all 210. A new property needs both of
    /// its spellings added as a pair. If only the compact one is added, the spaced form reports
    /// unknown even though the compact form is accepted.
    /// </summary>
    public override bool IsKnownProperty(string name) {
      // Each test counts a Compare result of 0 as a match; any other value moves on to the next
      // test. Pairs are ordered by compact name, but the order only changes how many tests run
      // before a match, never whether the method returns true or false.
      if (0 == OrdinalStrings.Compare(name, "AllowPreparedStatement"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Allow Prepared Statement"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ApplicationName"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Application Name"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AsyncQueryTimeout"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Async Query Timeout"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AuthScheme"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Auth Scheme"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AutoCache"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Auto Cache"))
        return true;
      // The spaced forms split a name only where the compact form starts a new word or keeps an
      // abbreviation. "AWSAccessKey" therefore becomes "AWS Access Key", with the AWS prefix kept
      // whole rather than spelled letter by letter.
      if (0 == OrdinalStrings.Compare(name, "AWSAccessKey"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AWS Access Key"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AWSRegion"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AWS Region"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AWSS3Bucket"))
        return true;
      // The spaced form here keeps "AWSS3" as one word. Only "AWSS3Bucket" or "AWSS3 Bucket" match
      // this pair, and "AWS S3 Bucket" passes both tests without a match.
      if (0 == OrdinalStrings.Compare(name, "AWSS3 Bucket"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AWSSecretKey"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AWS Secret Key"))
        return true;
      // Azure settings come as separate entries: AzureTenant and AzureTenantId each have their own
      // pair. A match needs Compare to report equality, not a shared prefix, so "AzureTenant"
      // never accepts "AzureTenantId"; the longer name is found only by its own tests further
      // down.
      if (0 == OrdinalStrings.Compare(name, "AzureAccessKey"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Access Key"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AzureBlobContainer"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Blob Container"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AzureClientId"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Client Id"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AzureClientSecret"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Client Secret"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AzureStorageAccount"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Storage Account"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AzureTenant"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Tenant"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "AzureTenantId"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Azure Tenant Id"))
        return true;
      // Worked example for "Batch Size": the 33 tests before this line fail, including the compact
      // "BatchSize" just above, which differs by the space. The test on the next check, the 34th
      // in the chain, then returns true.
      if (0 == OrdinalStrings.Compare(name, "BatchSize"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Batch Size"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "BrowsableSchemas"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Browsable Schemas"))
        return true;
      // Six cache settings follow in both spellings. This method receives only the name, so it
      // says that a cache property exists and never checks the value a caller supplies for it.
      if (0 == OrdinalStrings.Compare(name, "CacheConnection"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cache Connection"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CacheDriver"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cache Driver"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CacheLocation"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cache Location"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CacheMetadata"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cache Metadata"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CacheProvider"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cache Provider"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CacheTolerance"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cache Tolerance"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CallbackURL"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Callback URL"))
        return true;
      // For one-word names such as Catalog, Database, Location, Offline, Server, Tables, Timeout
      // and Token, the compact and spaced spellings are the same text. Their pair therefore
      // accepts exactly one spelling.
      if (0 == OrdinalStrings.Compare(name, "Catalog"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Catalog"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CheckSQLWarehouseAvailability"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Check SQL Warehouse Availability"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "CloudStorageType"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Cloud Storage Type"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ConnectRetryWaitTime"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Connect Retry Wait Time"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Database"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Database"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "DatabricksAccountId"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Databricks Account Id"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "DefaultColumnSize"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Default Column Size"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "DefaultDomain"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Default Domain"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "DescribeCommand"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Describe Command"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "DetectView"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Detect View"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "EnableForeignKeyDetection"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Enable Foreign Key Detection"))
        return true;
      // Five firewall settings follow. Each is spaced after "Firewall", so "Firewall Port" and
      // "FirewallPort" are accepted, but "Fire Wall Port" is not.
      if (0 == OrdinalStrings.Compare(name, "FirewallPassword"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Firewall Password"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "FirewallPort"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Firewall Port"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "FirewallServer"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Firewall Server"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "FirewallType"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Firewall Type"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "FirewallUser"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Firewall User"))
        return true;
      // The abbreviation stays whole in the spaced form: "HTTPPath" pairs with "HTTP Path", not
      // with a letter-by-letter spelling.
      if (0 == OrdinalStrings.Compare(name, "HTTPPath"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "HTTP Path"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "IncludeDualTable"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Include Dual Table"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "InitiateOAuth"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Initiate OAuth"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "LimitKeySize"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Limit Key Size"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Location"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Location"))
        return true;
      // Logfile is one word in both spellings, so "Log File" does not match this pair. This
      // differs from "Max Log File Count" and "Max Log File Size" below, whose spaced forms do
      // split Log and File.
      if (0 == OrdinalStrings.Compare(name, "Logfile"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Logfile"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "LogModules"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Log Modules"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MapBigintToVarchar"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Map Bigint To Varchar"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MapToInt"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Map To Int"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MapToLongVarchar"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Map To Long Varchar"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MapToWVarchar"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Map To WVarchar"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MaximumColumnSize"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Maximum Column Size"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MaxLogFileCount"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Max Log File Count"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MaxLogFileSize"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Max Log File Size"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "MaxRows"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Max Rows"))
        return true;
      // Nine OAuth settings follow. Their spaced forms keep "OAuth" intact, as in "OAuth Client
      // Id", so a spelling that breaks that word apart matches none of them.
      if (0 == OrdinalStrings.Compare(name, "OAuthAccessToken"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Access Token"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthClientId"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Client Id"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthClientSecret"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Client Secret"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthExpiresIn"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Expires In"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthLevel"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Level"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthRefreshToken"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Refresh Token"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthSettingsLocation"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Settings Location"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthTokenTimestamp"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Token Timestamp"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuthVerifier"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "OAuth Verifier"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Offline"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Offline"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Other"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Other"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "PrimaryKeyIdentifiers"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Primary Key Identifiers"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProtocolVersion"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Protocol Version"))
        return true;
      // Eight proxy settings follow. Worked example for "Proxy Port": it passes 147 failing tests
      // and is accepted by the spaced test two pairs below, the 148th in the chain. "ProxyServer"
      // and "Server" are distinct entries, so a plain "Server" is only accepted further down.
      if (0 == OrdinalStrings.Compare(name, "ProxyAuthScheme"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy Auth Scheme"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxyAutoDetect"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy Auto Detect"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxyExceptions"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy Exceptions"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxyPassword"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy Password"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxyPort"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy Port"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxyServer"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy Server"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxySSLType"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy SSL Type"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ProxyUser"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Proxy User"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "PseudoColumns"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Pseudo Columns"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "QueryAllMetadata"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Query All Metadata"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "QueryPassthrough"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Query Passthrough"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "QueryTableDetails"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Query Table Details"))
        return true;
      // Readonly is one word in both spellings, so "Read Only" with a space reaches none of these
      // tests and ends in false unless it is matched elsewhere.
      if (0 == OrdinalStrings.Compare(name, "Readonly"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Readonly"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "RTK"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "RTK"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Server"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Server"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ServerConfigurations"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Server Configurations"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "ServerTimeZone"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Server Time Zone"))
        return true;
      // Five SSL settings follow. "SSLClientCert" is tested before "SSLClientCertPassword",
      // "SSLClientCertSubject" and "SSLClientCertType", but since only equality counts, the
      // shorter name cannot swallow the longer ones. Each longer name is accepted only by its own
      // pair.
      if (0 == OrdinalStrings.Compare(name, "SSLClientCert"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSL Client Cert"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSLClientCertPassword"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSL Client Cert Password"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSLClientCertSubject"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSL Client Cert Subject"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSLClientCertType"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSL Client Cert Type"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSLServerCert"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "SSL Server Cert"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "StoreTableInCloud"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Store Table In Cloud"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Tables"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Tables"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Timeout"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Timeout"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Token"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Token"))
        return true;
      // The Use... settings that follow are spaced at every capital, as in "Use Insert Select
      // Syntax". An abbreviation such as "Api" or "Desc" is kept as a single word.
      if (0 == OrdinalStrings.Compare(name, "UpperCaseIdentifiers"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Upper Case Identifiers"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "UseCloudFetch"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Use Cloud Fetch"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "UseDescTableQuery"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Use Desc Table Query"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "UseInsertSelectSyntax"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Use Insert Select Syntax"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "UseLegacyDataModel"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Use Legacy Data Model"))
        return true;
      // "User" sorts between UseLegacyDataModel and UserDefinedViews, and it is matched on its
      // own. "UserDefinedViews" is accepted only by its own pair below it.
      if (0 == OrdinalStrings.Compare(name, "User"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "User"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "UserDefinedViews"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "User Defined Views"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "UseUploadApi"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Use Upload Api"))
        return true;
      // These are the last two pairs in the chain. A name that fails them has failed all 210
      // tests.
      if (0 == OrdinalStrings.Compare(name, "Verbosity"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Verbosity"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Views"))
        return true;
      if (0 == OrdinalStrings.Compare(name, "Views"))
        return true;
      // Reached only when no test reported equality, for example with extra or missing spaces or
      // an unlisted name. The caller then receives false, meaning this class does not recognise
      // the name.
      return false;
    }
  }
}
