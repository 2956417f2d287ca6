using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the REST builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class RESTConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "AWSAccessKey", "AWSExternalId", "AWSRegion", "AWSRoleARN",
            "AWSSecretKey", "AzureAccessKey", "AzureSharedAccessSignature", "AzureStorageAccount",
            "AzureTenant", "DataSource", "Password", "SharePointEdition", "SSLMode",
            "TemporaryTokenDuration", "User", "AccessKey", "ApiKey", "AuthKey",
            "AuthorizationHeaderPrefix", "AuthToken", "AutoCache", "AWSCredentialsFile",
            "AWSCredentialsFileProfile", "AWSPrincipalARN", "AWSSessionToken",
            "AWSWebIdentityToken", "AzureEnvironment", "BackwardsCompatibilityMode", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CallbackURL", "Charset", "ClientCulture",
            "CredentialsLocation", "Culture", "CustomHeaders", "CustomUrlParams", "DataModel",
            "DefaultDomain", "DirectoryRetrievalDepth", "EnableForeignKeyDetection",
            "ExcludeFiles", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType",
            "FirewallUser", "FlattenArrays", "FlattenObjects", "FMT", "FolderId", "Format",
            "GenerateSchemaFiles", "ImpersonateUserMode", "IncludeColumnHeaders",
            "IncludeDropboxTeamResources", "IncludeDualTable", "IncludeFiles",
            "IncludeItemsFromAllDrives", "InitiateOAuth", "JSONFormat", "KerberosKDC",
            "KerberosKeytabFile", "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm",
            "KerberosSPN", "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location",
            "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar",
            "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "MetadataDiscoveryURI", "MFASerialNumber", "MFAToken", "OAuthAccessToken",
            "OAuthAccessTokenSecret", "OAuthAccessTokenURL", "OAuthAuthorizationURL",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthGrantType",
            "OAuthIncludeCallbackURL", "OAuthJWTAudience", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthJWTEncryption",
            "OAuthJWTEncryptionKey", "OAuthJWTHeaders", "OAuthJWTIssuer", "OAuthJWTPublicKeyId",
            "OAuthJWTSubject", "OAuthJWTSubjectType", "OAuthJWTValidityTime", "OAuthParams",
            "OAuthPasswordGrantMode", "OAuthRefreshToken", "OAuthRefreshTokenURL",
            "OAuthRequestTokenURL", "OAuthSettingsLocation", "OAuthTokenTimestamp",
            "OAuthVerifier", "OAuthVersion", "Offline", "OracleNamespace", "Other", "Pagesize",
            "PKCEVerifier", "ProjectId", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser",
            "PseudoColumns", "QualifyColumns", "Readonly", "Region", "RowScanDepth", "RTK",
            "Scope", "SecretKey", "ServerSideEncryption", "SimpleUploadLimit", "SSEContext",
            "SSEEnableS3BucketKeys", "SSEKey", "SSHAuthMode", "SSHClientCert",
            "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType", "SSHPassword",
            "SSHUser", "SSLClientCert", "SSLClientCertPassword", "SSLClientCertSubject",
            "SSLClientCertType", "SSLServerCert", "SSOExchangeUrl", "SSOLoginURL", "SSOProperties",
            "StorageBaseURL", "SubjectId", "SubjectType", "Tables", "Timeout",
            "TypeDetectionScheme", "UpperCaseIdentifiers", "URI", "URISeparator",
            "UseLakeFormation", "UserDefinedViews", "UseVirtualHosting", "Verbosity", "Views",
            "XMLFormat", "XPath"
        };

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        /// <summary>
        /// Takes the ordinary descriptors of value, filtered by attributes, and changes only their
        /// order.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
            return props.Sort(orderedNames);
        }
    }
}
