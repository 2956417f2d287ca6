/*
 * Answers whether a string names one of a fixed set of connection settings, by overriding V from
 * gh in the partial class gZ. The method walks a long chain of if-blocks. Each block pairs a
 * compact spelling such as AccessKey with a spaced spelling such as Access Key and passes both to
 * za.Compare. A result of 0 from either call ends the walk with true, and only when every pair has
 * been tried does it fall through to false. No state is read or written, so calls can come in any
 * order and nothing needs setting up first.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Net;
using System.Resources;
using System.Web;
using System.Windows.Forms;
using MelmeTro;
using System.Management;

namespace dwo240f {
  internal sealed partial class gZ : gh
  {
    /// <summary>
    /// Tells whether the given name is one of the known connection properties.
    /// </summary>
    /// <param name="property">The requested property.</param>
    /// <returns>True if the property name, with or without spaces, is known.</returns>
    public override bool V(string property) {
      // Each block makes two calls to za.Compare and treats only a return of exactly 0 as a match;
      // any other value lets the walk go on to the next block. Every block returns the same value,
      // so their order changes how many comparisons run before a match but never the result. For
      // input "Access Key", the first call here does not give 0 and the second does, so V returns
      // true after two comparisons.
      if(za.Compare(property, "AccessKey")==0 || za.Compare(property, "Access Key")==0) {
        return true;
      }
      if(za.Compare(property, "ApiKey")==0 || za.Compare(property, "Api Key")==0) {
        return true;
      }
      if(za.Compare(property, "AuthKey")==0 || za.Compare(property, "Auth Key")==0) {
        return true;
      }
      // The spaced form splits every capitalised word, so AuthorizationHeaderPrefix pairs with
      // Authorization Header Prefix. A partly spaced spelling such as "AuthorizationHeader Prefix"
      // is neither of the two listed strings and moves on to the next block unmatched.
      if(za.Compare(property, "AuthorizationHeaderPrefix")==0 || za.Compare(property, "Authorization Header Prefix")==0) {
        return true;
      }
      if(za.Compare(property, "AuthScheme")==0 || za.Compare(property, "Auth Scheme")==0) {
        return true;
      }
      if(za.Compare(property, "AuthToken")==0 || za.Compare(property, "Auth Token")==0) {
        return true;
      }
      if(za.Compare(property, "AutoCache")==0 || za.Compare(property, "Auto Cache")==0) {
        return true;
      }
      // The AWS-prefixed names, from here through AWSWebIdentityToken, keep the acronym whole in
      // the spaced form: AWSRegion pairs with AWS Region. Input "AWS Region" therefore passes
      // unmatched through the blocks before the AWSRegion pair, which is the first to list that
      // exact string, and its second comparison returns 0 there.
      if(za.Compare(property, "AWSAccessKey")==0 || za.Compare(property, "AWS Access Key")==0) {
        return true;
      }
      if(za.Compare(property, "AWSCredentialsFile")==0 || za.Compare(property, "AWS Credentials File")==0) {
        return true;
      }
      if(za.Compare(property, "AWSCredentialsFileProfile")==0 || za.Compare(property, "AWS Credentials File Profile")==0) {
        return true;
      }
      if(za.Compare(property, "AWSExternalId")==0 || za.Compare(property, "AWS External Id")==0) {
        return true;
      }
      // ARN stays a single token in both spellings, so AWS Principal ARN and AWS Role ARN are the
      // only spaced forms listed for these two settings.
      if(za.Compare(property, "AWSPrincipalARN")==0 || za.Compare(property, "AWS Principal ARN")==0) {
        return true;
      }
      if(za.Compare(property, "AWSRegion")==0 || za.Compare(property, "AWS Region")==0) {
        return true;
      }
      if(za.Compare(property, "AWSRoleARN")==0 || za.Compare(property, "AWS Role ARN")==0) {
        return true;
      }
      if(za.Compare(property, "AWSSecretKey")==0 || za.Compare(property, "AWS Secret Key")==0) {
        return true;
      }
      if(za.Compare(property, "AWSSessionToken")==0 || za.Compare(property, "AWS Session Token")==0) {
        return true;
      }
      if(za.Compare(property, "AWSWebIdentityToken")==0 || za.Compare(property, "AWS Web Identity Token")==0) {
        return true;
      }
      // The four Azure names follow the same pattern, with Azure kept as its own leading word in
      // the spaced form, as in Azure Storage Account.
      if(za.Compare(property, "AzureAccessKey")==0 || za.Compare(property, "Azure Access Key")==0) {
        return true;
      }
      if(za.Compare(property, "AzureEnvironment")==0 || za.Compare(property, "Azure Environment")==0) {
        return true;
      }
      if(za.Compare(property, "AzureSharedAccessSignature")==0 || za.Compare(property, "Azure Shared Access Signature")==0) {
        return true;
      }
      if(za.Compare(property, "AzureStorageAccount")==0 || za.Compare(property, "Azure Storage Account")==0) {
        return true;
      }
      if(za.Compare(property, "AzureTenant")==0 || za.Compare(property, "Azure Tenant")==0) {
        return true;
      }
      if(za.Compare(property, "BackwardsCompatibilityMode")==0 || za.Compare(property, "Backwards Compatibility Mode")==0) {
        return true;
      }
      if(za.Compare(property, "BatchSize")==0 || za.Compare(property, "Batch Size")==0) {
        return true;
      }
      if(za.Compare(property, "BrowsableSchemas")==0 || za.Compare(property, "Browsable Schemas")==0) {
        return true;
      }
      // The six blocks from here through CacheTolerance share the Cache prefix but each lists its
      // own full name. Plain "Cache" is not in any of these pairs or later ones, so that input
      // reaches the final return false.
      if(za.Compare(property, "CacheConnection")==0 || za.Compare(property, "Cache Connection")==0) {
        return true;
      }
      if(za.Compare(property, "CacheDriver")==0 || za.Compare(property, "Cache Driver")==0) {
        return true;
      }
      if(za.Compare(property, "CacheLocation")==0 || za.Compare(property, "Cache Location")==0) {
        return true;
      }
      if(za.Compare(property, "CacheMetadata")==0 || za.Compare(property, "Cache Metadata")==0) {
        return true;
      }
      if(za.Compare(property, "CacheProvider")==0 || za.Compare(property, "Cache Provider")==0) {
        return true;
      }
      if(za.Compare(property, "CacheTolerance")==0 || za.Compare(property, "Cache Tolerance")==0) {
        return true;
      }
      if(za.Compare(property, "CallbackURL")==0 || za.Compare(property, "Callback URL")==0) {
        return true;
      }
      // Charset has no spaced form, so both arguments of this pair carry the same string and the
      // second comparison repeats the first. The block still returns true as soon as za.Compare
      // reports 0 for it. The same holds for every single-word name further down.
      if(za.Compare(property, "Charset")==0 || za.Compare(property, "Charset")==0) {
        return true;
      }
      if(za.Compare(property, "ClientCulture")==0 || za.Compare(property, "Client Culture")==0) {
        return true;
      }
      if(za.Compare(property, "CredentialsLocation")==0 || za.Compare(property, "Credentials Location")==0) {
        return true;
      }
      // ClientCulture and Culture have separate blocks. The ClientCulture pair does not list plain
      // Culture, so plain Culture is accepted only by this block.
      if(za.Compare(property, "Culture")==0 || za.Compare(property, "Culture")==0) {
        return true;
      }
      if(za.Compare(property, "CustomHeaders")==0 || za.Compare(property, "Custom Headers")==0) {
        return true;
      }
      if(za.Compare(property, "CustomUrlParams")==0 || za.Compare(property, "Custom Url Params")==0) {
        return true;
      }
      if(za.Compare(property, "DataModel")==0 || za.Compare(property, "Data Model")==0) {
        return true;
      }
      if(za.Compare(property, "DataSource")==0 || za.Compare(property, "Data Source")==0) {
        return true;
      }
      if(za.Compare(property, "DefaultDomain")==0 || za.Compare(property, "Default Domain")==0) {
        return true;
      }
      if(za.Compare(property, "DirectoryRetrievalDepth")==0 || za.Compare(property, "Directory Retrieval Depth")==0) {
        return true;
      }
      if(za.Compare(property, "EnableForeignKeyDetection")==0 || za.Compare(property, "Enable Foreign Key Detection")==0) {
        return true;
      }
      if(za.Compare(property, "ExcludeFiles")==0 || za.Compare(property, "Exclude Files")==0) {
        return true;
      }
      // The five Firewall blocks cover password, port, server, type and user as separate names.
      // Input "Firewall Host" matches none of them and continues down the chain.
      if(za.Compare(property, "FirewallPassword")==0 || za.Compare(property, "Firewall Password")==0) {
        return true;
      }
      if(za.Compare(property, "FirewallPort")==0 || za.Compare(property, "Firewall Port")==0) {
        return true;
      }
      if(za.Compare(property, "FirewallServer")==0 || za.Compare(property, "Firewall Server")==0) {
        return true;
      }
      if(za.Compare(property, "FirewallType")==0 || za.Compare(property, "Firewall Type")==0) {
        return true;
      }
      if(za.Compare(property, "FirewallUser")==0 || za.Compare(property, "Firewall User")==0) {
        return true;
      }
      if(za.Compare(property, "FlattenArrays")==0 || za.Compare(property, "Flatten Arrays")==0) {
        return true;
      }
      if(za.Compare(property, "FlattenObjects")==0 || za.Compare(property, "Flatten Objects")==0) {
        return true;
      }
      // FMT and Format, two blocks apart, are independent entries. Accepting one does not depend
      // on the other, and removing either block would make only that name fall through to false.
      if(za.Compare(property, "FMT")==0 || za.Compare(property, "FMT")==0) {
        return true;
      }
      if(za.Compare(property, "FolderId")==0 || za.Compare(property, "Folder Id")==0) {
        return true;
      }
      if(za.Compare(property, "Format")==0 || za.Compare(property, "Format")==0) {
        return true;
      }
      if(za.Compare(property, "GenerateSchemaFiles")==0 || za.Compare(property, "Generate Schema Files")==0) {
        return true;
      }
      if(za.Compare(property, "ImpersonateUserMode")==0 || za.Compare(property, "Impersonate User Mode")==0) {
        return true;
      }
      if(za.Compare(property, "IncludeColumnHeaders")==0 || za.Compare(property, "Include Column Headers")==0) {
        return true;
      }
      if(za.Compare(property, "IncludeDropboxTeamResources")==0 || za.Compare(property, "Include Dropbox Team Resources")==0) {
        return true;
      }
      if(za.Compare(property, "IncludeDualTable")==0 || za.Compare(property, "Include Dual Table")==0) {
        return true;
      }
      if(za.Compare(property, "IncludeFiles")==0 || za.Compare(property, "Include Files")==0) {
        return true;
      }
      if(za.Compare(property, "IncludeItemsFromAllDrives")==0 || za.Compare(property, "Include Items From All Drives")==0) {
        return true;
      }
      if(za.Compare(property, "InitiateOAuth")==0 || za.Compare(property, "Initiate OAuth")==0) {
        return true;
      }
      if(za.Compare(property, "JSONFormat")==0 || za.Compare(property, "JSON Format")==0) {
        return true;
      }
      // In the Kerberos names the acronyms KDC and SPN stay whole in the spaced forms, for example
      // Kerberos Service KDC. KerberosKDC and KerberosServiceKDC are distinct pairs, so each
      // spelling is matched only by its own block.
      if(za.Compare(property, "KerberosKDC")==0 || za.Compare(property, "Kerberos KDC")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosKeytabFile")==0 || za.Compare(property, "Kerberos Keytab File")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosRealm")==0 || za.Compare(property, "Kerberos Realm")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosServiceKDC")==0 || za.Compare(property, "Kerberos Service KDC")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosServiceRealm")==0 || za.Compare(property, "Kerberos Service Realm")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosSPN")==0 || za.Compare(property, "Kerberos SPN")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosTicketCache")==0 || za.Compare(property, "Kerberos Ticket Cache")==0) {
        return true;
      }
      if(za.Compare(property, "KerberosUser")==0 || za.Compare(property, "Kerberos User")==0) {
        return true;
      }
      if(za.Compare(property, "LimitKeySize")==0 || za.Compare(property, "Limit Key Size")==0) {
        return true;
      }
      // Location also appears inside CacheLocation, CredentialsLocation and OAuthSettingsLocation.
      // Plain Location, though, is listed only in this block.
      if(za.Compare(property, "Location")==0 || za.Compare(property, "Location")==0) {
        return true;
      }
      // Logfile is listed in one spelling only, so "Log File" is not among this block's strings.
      // The spaced Log File wording appears only inside the longer Max Log File Count and Max Log
      // File Size pairs.
      if(za.Compare(property, "Logfile")==0 || za.Compare(property, "Logfile")==0) {
        return true;
      }
      if(za.Compare(property, "LogModules")==0 || za.Compare(property, "Log Modules")==0) {
        return true;
      }
      if(za.Compare(property, "MapBigintToVarchar")==0 || za.Compare(property, "Map Bigint To Varchar")==0) {
        return true;
      }
      if(za.Compare(property, "MapToInt")==0 || za.Compare(property, "Map To Int")==0) {
        return true;
      }
      if(za.Compare(property, "MapToLongVarchar")==0 || za.Compare(property, "Map To Long Varchar")==0) {
        return true;
      }
      // The spaced form keeps WVarchar as one word. "Map To W Varchar" is therefore not among the
      // listed strings.
      if(za.Compare(property, "MapToWVarchar")==0 || za.Compare(property, "Map To WVarchar")==0) {
        return true;
      }
      // MaximumColumnSize spells Maximum out in both forms, while the next two pairs use the short
      // Max. "Max Column Size" is not listed anywhere.
      if(za.Compare(property, "MaximumColumnSize")==0 || za.Compare(property, "Maximum Column Size")==0) {
        return true;
      }
      if(za.Compare(property, "MaxLogFileCount")==0 || za.Compare(property, "Max Log File Count")==0) {
        return true;
      }
      if(za.Compare(property, "MaxLogFileSize")==0 || za.Compare(property, "Max Log File Size")==0) {
        return true;
      }
      if(za.Compare(property, "MaxRows")==0 || za.Compare(property, "Max Rows")==0) {
        return true;
      }
      if(za.Compare(property, "MetadataDiscoveryURI")==0 || za.Compare(property, "Metadata Discovery URI")==0) {
        return true;
      }
      if(za.Compare(property, "MFASerialNumber")==0 || za.Compare(property, "MFA Serial Number")==0) {
        return true;
      }
      if(za.Compare(property, "MFAToken")==0 || za.Compare(property, "MFA Token")==0) {
        return true;
      }
      // The OAuth run, from here through OAuthVersion, is the longest group. OAuth stays a single
      // word in each spaced form, as in OAuth Client Id, so "O Auth Client Id" is not listed.
      if(za.Compare(property, "OAuthAccessToken")==0 || za.Compare(property, "OAuth Access Token")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthAccessTokenSecret")==0 || za.Compare(property, "OAuth Access Token Secret")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthAccessTokenURL")==0 || za.Compare(property, "OAuth Access Token URL")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthAuthorizationURL")==0 || za.Compare(property, "OAuth Authorization URL")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthClientId")==0 || za.Compare(property, "OAuth Client Id")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthClientSecret")==0 || za.Compare(property, "OAuth Client Secret")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthExpiresIn")==0 || za.Compare(property, "OAuth Expires In")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthGrantType")==0 || za.Compare(property, "OAuth Grant Type")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthIncludeCallbackURL")==0 || za.Compare(property, "OAuth Include Callback URL")==0) {
        return true;
      }
      // The OAuth JWT sub-group keeps JWT whole as well. OAuthJWTCert, OAuthJWTCertPassword,
      // OAuthJWTCertSubject and OAuthJWTCertType are four separate pairs, and a match on one does
      // not cover the others.
      if(za.Compare(property, "OAuthJWTAudience")==0 || za.Compare(property, "OAuth JWT Audience")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTCert")==0 || za.Compare(property, "OAuth JWT Cert")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTCertPassword")==0 || za.Compare(property, "OAuth JWT Cert Password")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTCertSubject")==0 || za.Compare(property, "OAuth JWT Cert Subject")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTCertType")==0 || za.Compare(property, "OAuth JWT Cert Type")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTEncryption")==0 || za.Compare(property, "OAuth JWT Encryption")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTEncryptionKey")==0 || za.Compare(property, "OAuth JWT Encryption Key")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTHeaders")==0 || za.Compare(property, "OAuth JWT Headers")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTIssuer")==0 || za.Compare(property, "OAuth JWT Issuer")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTPublicKeyId")==0 || za.Compare(property, "OAuth JWT Public Key Id")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTSubject")==0 || za.Compare(property, "OAuth JWT Subject")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTSubjectType")==0 || za.Compare(property, "OAuth JWT Subject Type")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthJWTValidityTime")==0 || za.Compare(property, "OAuth JWT Validity Time")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthParams")==0 || za.Compare(property, "OAuth Params")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthPasswordGrantMode")==0 || za.Compare(property, "OAuth Password Grant Mode")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthRefreshToken")==0 || za.Compare(property, "OAuth Refresh Token")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthRefreshTokenURL")==0 || za.Compare(property, "OAuth Refresh Token URL")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthRequestTokenURL")==0 || za.Compare(property, "OAuth Request Token URL")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthSettingsLocation")==0 || za.Compare(property, "OAuth Settings Location")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthTokenTimestamp")==0 || za.Compare(property, "OAuth Token Timestamp")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthVerifier")==0 || za.Compare(property, "OAuth Verifier")==0) {
        return true;
      }
      if(za.Compare(property, "OAuthVersion")==0 || za.Compare(property, "OAuth Version")==0) {
        return true;
      }
      // Offline, Other and Password are single-word names, so each pair repeats one string. Their
      // blocks behave the same as the Charset block.
      if(za.Compare(property, "Offline")==0 || za.Compare(property, "Offline")==0) {
        return true;
      }
      if(za.Compare(property, "OracleNamespace")==0 || za.Compare(property, "Oracle Namespace")==0) {
        return true;
      }
      if(za.Compare(property, "Other")==0 || za.Compare(property, "Other")==0) {
        return true;
      }
      // Pagesize is listed only in this one spelling. "Page Size" is not among its strings, unlike
      // Batch Size earlier, which has both spellings.
      if(za.Compare(property, "Pagesize")==0 || za.Compare(property, "Pagesize")==0) {
        return true;
      }
      if(za.Compare(property, "Password")==0 || za.Compare(property, "Password")==0) {
        return true;
      }
      if(za.Compare(property, "PKCEVerifier")==0 || za.Compare(property, "PKCE Verifier")==0) {
        return true;
      }
      if(za.Compare(property, "ProjectId")==0 || za.Compare(property, "Project Id")==0) {
        return true;
      }
      // The eight Proxy blocks name separate settings for auth scheme, auto detect, exceptions,
      // password, port, server, SSL type and user. ProxySSLType keeps SSL whole as Proxy SSL Type.
      if(za.Compare(property, "ProxyAuthScheme")==0 || za.Compare(property, "Proxy Auth Scheme")==0) {
        return true;
      }
      if(za.Compare(property, "ProxyAutoDetect")==0 || za.Compare(property, "Proxy Auto Detect")==0) {
        return true;
      }
      if(za.Compare(property, "ProxyExceptions")==0 || za.Compare(property, "Proxy Exceptions")==0) {
        return true;
      }
      if(za.Compare(property, "ProxyPassword")==0 || za.Compare(property, "Proxy Password")==0) {
        return true;
      }
      if(za.Compare(property, "ProxyPort")==0 || za.Compare(property, "Proxy Port")==0) {
        return true;
      }
      if(za.Compare(property, "ProxyServer")==0 || za.Compare(property, "Proxy Server")==0) {
        return true;
      }
      if(za.Compare(property, "ProxySSLType")==0 || za.Compare(property, "Proxy SSL Type")==0) {
        return true;
      }
      if(za.Compare(property, "ProxyUser")==0 || za.Compare(property, "Proxy User")==0) {
        return true;
      }
      if(za.Compare(property, "PseudoColumns")==0 || za.Compare(property, "Pseudo Columns")==0) {
        return true;
      }
      if(za.Compare(property, "QualifyColumns")==0 || za.Compare(property, "Qualify Columns")==0) {
        return true;
      }
      // Readonly has no spaced form, so "Read Only" is not among the listed strings.
      if(za.Compare(property, "Readonly")==0 || za.Compare(property, "Readonly")==0) {
        return true;
      }
      if(za.Compare(property, "Region")==0 || za.Compare(property, "Region")==0) {
        return true;
      }
      if(za.Compare(property, "RowScanDepth")==0 || za.Compare(property, "Row Scan Depth")==0) {
        return true;
      }
      // RTK is listed in one all-capitals form only.
      if(za.Compare(property, "RTK")==0 || za.Compare(property, "RTK")==0) {
        return true;
      }
      if(za.Compare(property, "Scope")==0 || za.Compare(property, "Scope")==0) {
        return true;
      }
      if(za.Compare(property, "SecretKey")==0 || za.Compare(property, "Secret Key")==0) {
        return true;
      }
      if(za.Compare(property, "ServerSideEncryption")==0 || za.Compare(property, "Server Side Encryption")==0) {
        return true;
      }
      // The spaced form splits SharePoint into Share Point Edition. "SharePoint Edition" is
      // neither of this block's two strings.
      if(za.Compare(property, "SharePointEdition")==0 || za.Compare(property, "Share Point Edition")==0) {
        return true;
      }
      if(za.Compare(property, "SimpleUploadLimit")==0 || za.Compare(property, "Simple Upload Limit")==0) {
        return true;
      }
      // In the SSE group, S3 stays whole in SSE Enable S3 Bucket Keys. SSEKey and the earlier
      // SecretKey are unrelated pairs.
      if(za.Compare(property, "SSEContext")==0 || za.Compare(property, "SSE Context")==0) {
        return true;
      }
      if(za.Compare(property, "SSEEnableS3BucketKeys")==0 || za.Compare(property, "SSE Enable S3 Bucket Keys")==0) {
        return true;
      }
      if(za.Compare(property, "SSEKey")==0 || za.Compare(property, "SSE Key")==0) {
        return true;
      }
      // The SSH and SSL groups below use matching suffixes: ClientCert, ClientCertPassword,
      // ClientCertSubject and ClientCertType. They differ only in the third letter of the prefix,
      // so a typo there lands on the other group's setting rather than on false.
      if(za.Compare(property, "SSHAuthMode")==0 || za.Compare(property, "SSH Auth Mode")==0) {
        return true;
      }
      if(za.Compare(property, "SSHClientCert")==0 || za.Compare(property, "SSH Client Cert")==0) {
        return true;
      }
      if(za.Compare(property, "SSHClientCertPassword")==0 || za.Compare(property, "SSH Client Cert Password")==0) {
        return true;
      }
      if(za.Compare(property, "SSHClientCertSubject")==0 || za.Compare(property, "SSH Client Cert Subject")==0) {
        return true;
      }
      if(za.Compare(property, "SSHClientCertType")==0 || za.Compare(property, "SSH Client Cert Type")==0) {
        return true;
      }
      if(za.Compare(property, "SSHPassword")==0 || za.Compare(property, "SSH Password")==0) {
        return true;
      }
      if(za.Compare(property, "SSHUser")==0 || za.Compare(property, "SSH User")==0) {
        return true;
      }
      if(za.Compare(property, "SSLClientCert")==0 || za.Compare(property, "SSL Client Cert")==0) {
        return true;
      }
      if(za.Compare(property, "SSLClientCertPassword")==0 || za.Compare(property, "SSL Client Cert Password")==0) {
        return true;
      }
      if(za.Compare(property, "SSLClientCertSubject")==0 || za.Compare(property, "SSL Client Cert Subject")==0) {
        return true;
      }
      if(za.Compare(property, "SSLClientCertType")==0 || za.Compare(property, "SSL Client Cert Type")==0) {
        return true;
      }
      // SSLMode and SSLServerCert have no SSH counterparts in this list. "SSH Mode", for example,
      // reaches the final return false.
      if(za.Compare(property, "SSLMode")==0 || za.Compare(property, "SSL Mode")==0) {
        return true;
      }
      if(za.Compare(property, "SSLServerCert")==0 || za.Compare(property, "SSL Server Cert")==0) {
        return true;
      }
      // The three SSO blocks list Exchange Url and Login URL with different casing of the suffix.
      // The strings are passed to za.Compare exactly as written.
      if(za.Compare(property, "SSOExchangeUrl")==0 || za.Compare(property, "SSO Exchange Url")==0) {
        return true;
      }
      if(za.Compare(property, "SSOLoginURL")==0 || za.Compare(property, "SSO Login URL")==0) {
        return true;
      }
      if(za.Compare(property, "SSOProperties")==0 || za.Compare(property, "SSO Properties")==0) {
        return true;
      }
      if(za.Compare(property, "StorageBaseURL")==0 || za.Compare(property, "Storage Base URL")==0) {
        return true;
      }
      if(za.Compare(property, "SubjectId")==0 || za.Compare(property, "Subject Id")==0) {
        return true;
      }
      if(za.Compare(property, "SubjectType")==0 || za.Compare(property, "Subject Type")==0) {
        return true;
      }
      // Tables, Timeout, URI, User, Verbosity and Views are single-word entries with repeated
      // strings. Each is a separate block from the longer names that contain it, such as
      // UserDefinedViews and URISeparator.
      if(za.Compare(property, "Tables")==0 || za.Compare(property, "Tables")==0) {
        return true;
      }
      if(za.Compare(property, "TemporaryTokenDuration")==0 || za.Compare(property, "Temporary Token Duration")==0) {
        return true;
      }
      if(za.Compare(property, "Timeout")==0 || za.Compare(property, "Timeout")==0) {
        return true;
      }
      if(za.Compare(property, "TypeDetectionScheme")==0 || za.Compare(property, "Type Detection Scheme")==0) {
        return true;
      }
      if(za.Compare(property, "UpperCaseIdentifiers")==0 || za.Compare(property, "Upper Case Identifiers")==0) {
        return true;
      }
      if(za.Compare(property, "URI")==0 || za.Compare(property, "URI")==0) {
        return true;
      }
      if(za.Compare(property, "URISeparator")==0 || za.Compare(property, "URI Separator")==0) {
        return true;
      }
      // UseLakeFormation and UseVirtualHosting both begin with Use, while User and
      // UserDefinedViews sit between them. Each has its own pair.
      if(za.Compare(property, "UseLakeFormation")==0 || za.Compare(property, "Use Lake Formation")==0) {
        return true;
      }
      if(za.Compare(property, "User")==0 || za.Compare(property, "User")==0) {
        return true;
      }
      if(za.Compare(property, "UserDefinedViews")==0 || za.Compare(property, "User Defined Views")==0) {
        return true;
      }
      if(za.Compare(property, "UseVirtualHosting")==0 || za.Compare(property, "Use Virtual Hosting")==0) {
        return true;
      }
      if(za.Compare(property, "Verbosity")==0 || za.Compare(property, "Verbosity")==0) {
        return true;
      }
      if(za.Compare(property, "Views")==0 || za.Compare(property, "Views")==0) {
        return true;
      }
      // XMLFormat pairs with XML Format, and JSONFormat earlier pairs with JSON Format. Plain
      // Format has its own block, so no block needs to cover all three.
      if(za.Compare(property, "XMLFormat")==0 || za.Compare(property, "XML Format")==0) {
        return true;
      }
      // XPath is listed in one spelling only. "X Path" is not among the strings, and input that
      // matches no block continues to the final return.
      if(za.Compare(property, "XPath")==0 || za.Compare(property, "XPath")==0) {
        return true;
      }
      // This line is reached only when no pair produced 0, including any name spelled differently
      // from both of its listed forms. The names live only in these blocks, not in a shared table,
      // so supporting a new setting means adding another pair of comparisons above this line.
      return false;
    }
  }
}
