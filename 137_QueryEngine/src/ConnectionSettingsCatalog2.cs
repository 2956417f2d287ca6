/*
 * Builds a fixed catalog that describes each connection setting, stored as one flat array of
 * strings with no row objects. Each row holds, in order, a setting name, a display label, a value
 * type such as "string", "bool" or "int", a default, an optional comma-separated list of allowed
 * values, help text, a flag, a category label, a second flag, a marker such as "SENSITIVE" or
 * "PASSWORD", two numeric strings, an optional condition such as "AuthScheme=AwsMFA", an empty
 * slot, a hint such as "FILESELECTOR" or "MULTILINE", the name again, a tag such as
 * "RequiredBasic", an example value and a last slot. The class holds no state, and its single
 * method rebuilds the whole list on every call before copying it out.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Has no fields or constructor of its own, so the metadata method below depends on no instance
    /// state. It returns the same content no matter which instance or thread calls it, and it can
    /// be called any number of times in any order.
    /// </summary>
    internal sealed class ConnectionSettingsCatalog2 : Connector
    {
        /// <summary>
        /// Takes no input and cannot fail on its data, because the catalog is a literal that is
        /// rebuilt on each call. The returned length is 19 times the number of rows. A row keeps
        /// its place in the list order, so a lookup by name has to step through indexes 0, 19, 38
        /// and so on, comparing against field 0. The AuthScheme row has an empty field 12 and
        /// "RequiredBasic" at field 16. The AWSAccessKey row has "SENSITIVE" at field 9 and
        /// "AuthScheme=AwsRootKeys,AwsIAMRoles,TemporaryCredentials" at field 12. Adding a row with
        /// 18 or 20 strings would shift every field of every later row.
        /// </summary>
        public string[] GetPropertyMetadata()
        {
            // Stays unassigned until the full list has been built. Returning it before that point
            // would not compile, because the local is not definitely assigned.
            string[] result;

            // The catalog is one flat list of strings with no row objects. Every setting takes
            // exactly 19 consecutive strings, so field f of the row that starts at position r is
            // element r + f. For example, the AuthScheme row fills elements 0 to 18, and its
            // default "AwsRootKeys" sits at index 3. The AutoCache row starts at 19, so its default
            // "false" is at 22, and its label "Auto Cache" is at 20.
            var properties = new System.Collections.Generic.List<string>()
            {
                "AuthScheme", "Auth Scheme", "string", "AwsRootKeys", "Auto,ADFS,AwsRootKeys,AwsIAMRoles,AwsEC2Roles,AwsMFA,AwsCredentialsFile,Okta,TemporaryCredentials,PingFederate,AwsCognitoBasic,AwsCognitoSrp,AwsRootkey", "The scheme used for authentication. Accepted entries are: Auto, , AwsRootKeys , AwsIAMRoles , AwsEC2Roles , AwsMFA , ADFS, Okta, PingFederate , AwsCredentialsFile , AwsCognitoBasic , AwsCognitoSrp.", "false", "AWS Authentication", "true", "", "1", "3", "", "", "", "AuthScheme", "RequiredBasic", "", "",
                "AutoCache", "Auto Cache", "bool", "false", "", "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .", "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",
                "AutoDetectIndex", "Auto Detect Index", "bool", "True", "", "A boolean indicating if secondary indexes should be automatically detected based on the query used.", "false", "", "true", "", "", "", "", "", "", "AutoDetectIndex", "", "", "",
                "AWSAccessKey", "AWS Access Key", "string", "", "", "Your AWS account access key. This value is accessible from your AWS security credentials page.", "true", "AWS Authentication", "true", "SENSITIVE", "5", "3", "AuthScheme=AwsRootKeys,AwsIAMRoles,TemporaryCredentials", "", "", "AWSAccessKey", "RequiredBasic", "", "",
                "AWSCognitoRegion", "AWS Cognito Region", "string", "NORTHERNVIRGINIA", "OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,BAHRAIN,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST", "The hosting region for AWS Cognito.", "false", "AWS Authentication", "true", "", "59", "3", "AuthScheme=AwsCognitoBasic,AwsCognitoSrp", "", "", "AWSCognitoRegion", "RequiredBasic", "", "",
                "AWSCredentialsFile", "AWS Credentials File", "string", "", "", "The path to the AWS Credentials File to be used for authentication.", "false", "AWS Authentication", "true", "", "30", "3", "AuthScheme=AwsCredentialsFile", "", "FILESELECTOR", "AWSCredentialsFile", "RequiredBasic", "", "",
                "AWSCredentialsFileProfile", "AWS Credentials File Profile", "string", "default", "", "The name of the profile to be used from the supplied AWSCredentialsFile.", "false", "AWS Authentication", "true", "", "31", "3", "AuthScheme=AwsCredentialsFile", "", "", "AWSCredentialsFileProfile", "UnrequiredBasic", "", "",
                "AWSExternalId", "AWS External Id", "string", "", "", "A unique identifier that might be required when you assume a role in another account.", "true", "AWS Authentication", "true", "", "45", "3", "AuthScheme=AwsIAMRoles,AwsEC2Roles,TemporaryCredentials,AwsMFA", "", "", "AWSExternalId", "UnrequiredBasic", "", "",
                "AWSIdentityPoolId", "AWS Identity Pool Id", "string", "", "", "The Identity Pool Id.", "false", "AWS Authentication", "true", "", "63", "3", "AuthScheme=AwsCognitoBasic,AwsCognitoSrp", "", "", "AWSIdentityPoolId", "RequiredBasic", "", "",
                "AWSRegion", "AWS Region", "string", "NORTHERNVIRGINIA", "OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST", "The hosting region for your Amazon Web Services.", "true", "AWS Authentication", "true", "", "20", "3", "", "", "", "AWSRegion", "RequiredBasic", "", "",
                "AWSRoleARN", "AWS Role ARN", "string", "", "", "The Amazon Resource Name of the role to use when authenticating.", "true", "AWS Authentication", "true", "", "10", "3", "AuthScheme=AwsIAMRoles,AwsEC2Roles,TemporaryCredentials,AwsMFA", "", "", "AWSRoleARN", "RequiredBasic", "arn:aws:iam::accountid:role/role-name", "",
                "AWSSecretKey", "AWS Secret Key", "string", "", "", "Your AWS account secret key. This value is accessible from your AWS security credentials page.", "true", "AWS Authentication", "true", "SENSITIVE", "6", "3", "AuthScheme=AwsRootKeys,AwsIAMRoles,TemporaryCredentials", "", "", "AWSSecretKey", "RequiredBasic", "", "",
                "AWSSessionToken", "AWS Session Token", "string", "", "", "Your AWS session token.", "false", "AWS Authentication", "true", "SENSITIVE", "35", "3", "AuthScheme=TemporaryCredentials", "", "", "AWSSessionToken", "RequiredBasic", "", "",
                "AWSUserPoolClientAppId", "AWS User Pool Client App Id", "string", "", "", "The User Pool Client App Id.", "false", "AWS Authentication", "true", "", "61", "3", "AuthScheme=AwsCognitoBasic,AwsCognitoSrp", "", "", "AWSUserPoolClientAppId", "RequiredBasic", "", "",
                "AWSUserPoolClientAppSecret", "AWS User Pool Client App Secret", "string", "", "", "Optional. The User Pool Client App Secret.", "false", "AWS Authentication", "true", "SENSITIVE", "62", "3", "AuthScheme=AwsCognitoBasic,AwsCognitoSrp", "", "", "AWSUserPoolClientAppSecret", "UnrequiredBasic", "", "",
                "AWSUserPoolId", "AWS User Pool Id", "string", "", "", "The User Pool Id.", "false", "AWS Authentication", "true", "", "60", "3", "AuthScheme=AwsCognitoBasic,AwsCognitoSrp", "", "", "AWSUserPoolId", "RequiredBasic", "", "",
                "BrowsableSchemas", "Browsable Schemas", "string", "", "", "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
                "CacheConnection", "Cache Connection", "string", "", "", "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.", "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
                "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\AmazonDynamoDB Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
                "CacheMetadata", "Cache Metadata", "bool", "false", "", "This property determines whether or not to cache the table metadata to a file store.", "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
                "CacheProvider", "Cache Provider", "string", "", "", "The name of the provider to be used to cache data.", "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
                "CacheTolerance", "Cache Tolerance", "int", "600", "", "The tolerance for stale data in the cache specified in seconds when using AutoCache .", "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
                "CredentialsLocation", "Credentials Location", "string", "%APPDATA%\\EvdeFen\\AmazonDynamoDB Data Provider\\CredentialsFile.txt", "", "The location of the settings file where MFA credentials are saved.", "false", "AWS Authentication", "true", "", "53", "3", "AuthScheme=AwsMFA", "", "FILESELECTOR", "CredentialsLocation", "", "", "",
                "Domain", "Domain", "string", "amazonaws.com", "", "Your AWS domain name. You can optionally choose to associate your domain name with AWS.", "false", "AWS Authentication", "true", "", "2", "3", "", "", "", "Domain", "", "", "",
                "FirewallPassword", "Firewall Password", "string", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
                "FirewallPort", "Firewall Port", "int", "0", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
                "FirewallServer", "Firewall Server", "string", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
                "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
                "FirewallUser", "Firewall User", "string", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
                "FlattenArrays", "Flatten Arrays", "string", "", "", "By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.", "false", "", "true", "", "", "99", "", "", "", "FlattenArrays", "", "", "",
                "FlattenObjects", "Flatten Objects", "bool", "true", "", "Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.", "false", "", "true", "", "", "99", "", "", "", "FlattenObjects", "", "", "",
                "FlexibleSchema", "Flexible Schema", "bool", "true", "", "Set FlexibleSchema to true to scan for additional metadata on the query result set. Otherwise, the metadata will remain the same.", "false", "", "true", "", "", "99", "", "", "", "FlexibleSchema", "", "", "",
                "GenerateSchemaFiles", "Generate Schema Files", "string", "Never", "Never,OnUse,OnStart,OnCreate", "Indicates the user preference as to when schemas should be generated and saved.", "false", "", "true", "", "", "99", "", "", "", "GenerateSchemaFiles", "", "", "",
                "IgnoreTypes", "Ignore Types", "string", "Datetime,Date,Time", "", "Removes support for the specified types. For example, Time. These types will then be reported as strings instead.", "false", "", "true", "", "", "", "", "", "", "IgnoreTypes", "", "", "",

                "Location", "Location", "string", "%APPDATA%\\EvdeFen\\AmazonDynamoDB Data Provider\\Schema", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
                "Logfile", "Logfile", "string", "", "", "A filepath which designates the name and location of the log file.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
                "LogModules", "Log Modules", "string", "", "", "Core modules to be included in the log file.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
                "MaximumRequestRetries", "Maximum Request Retries", "string", "4", "", "The maximum number of times to retry a request.", "false", "", "true", "", "", "99", "", "", "", "MaximumRequestRetries", "", "", "",
                "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "A string specifying the maximum file count of log files.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
                "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "A string specifying the maximum size in bytes for a log file (for example, 10 MB).", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
                "MaxRows", "Max Rows", "int", "-1", "", "Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
                "MFASerialNumber", "MFA Serial Number", "string", "", "", "The serial number of the MFA device if one is being used.", "true", "AWS Authentication", "true", "", "50", "3", "AuthScheme=AwsMFA", "", "", "MFASerialNumber", "RequiredBasic", "", "",
                "MFAToken", "MFA Token", "string", "", "", "The temporary token available from your MFA device.", "true", "AWS Authentication", "true", "SENSITIVE", "51", "3", "AuthScheme=AwsMFA", "", "", "MFAToken", "RequiredBasic", "", "",
                "Offline", "Offline", "bool", "false", "", "Use offline mode to get the data from the cache instead of the live source.", "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",
                "Other", "Other", "string", "", "", "These hidden properties are used only in specific use cases.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
                "Pagesize", "Pagesize", "int", "2000", "", "The maximum number of results to return per page from Amazon DynamoDB.", "false", "", "true", "", "", "99", "", "", "", "Pagesize", "", "", "",
                "Password", "Password", "string", "", "", "The password used to authenticate the IDP user via SSO.", "true", "SSO", "true", "PASSWORD", "6", "5", "AuthScheme=ADFS,Okta,PingFederate", "", "", "Password", "RequiredBasic", "", "",
                "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
                "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.", "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
                "ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
                "ProxyPassword", "Proxy Password", "string", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
                "ProxyPort", "Proxy Port", "int", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
                "ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
                "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
                "ProxyUser", "Proxy User", "string", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
                "PseudoColumns", "Pseudo Columns", "string", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
                "Readonly", "Readonly", "bool", "false", "", "You can use this property to enforce read-only access to Amazon DynamoDB from the provider.", "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",
                "RetryWaitTime", "Retry Wait Time", "string", "2000", "", "The minimum number of milliseconds the provider will wait to retry a request.", "false", "", "true", "", "", "99", "", "", "", "RetryWaitTime", "", "", "",
                "RowScanDepth", "Row Scan Depth", "int", "50", "", "The maximum number of rows to scan to look for the columns available in a table.", "false", "", "true", "", "", "", "", "", "", "RowScanDepth", "", "", "",
                "RTK", "RTK", "string", "", "", "The runtime key used for licensing.", "false", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",
                "SeparatorCharacter", "Separator Character", "string", ".", "", "The character or characters used to denote hierarchy.", "false", "", "true", "", "", "99", "", "", "", "SeparatorCharacter", "", "", "",
                "SSLServerCert", "SSL Server Cert", "string", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
                "SSOExchangeUrl", "SSO Exchange Url", "string", "", "", "The URL used for consuming the SAML response and exchanging it for service specific credentials.", "false", "SSO", "true", "", "11", "5", "AuthScheme=PingFederate", "", "", "SSOExchangeUrl", "RequiredBasic", "", "",
                "SSOLoginURL", "SSO Login URL", "string", "", "", "The identity provider's login URL.", "false", "SSO", "true", "", "8", "5", "AuthScheme=ADFS,OKTA,PingFederate,Crowd", "", "", "SSOLoginURL", "RequiredBasic", "", "",
                "SSOProperties", "SSO Properties", "string", "", "", "Additional properties required to connect to the identity provider in a semicolon-separated list.", "true", "SSO", "true", "", "10", "5", "Authscheme=OKTA,OneLogin,PingFederate", "", "", "SSOProperties", "RequiredBasic", "", "",
                "Tables", "Tables", "string", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
                "TemporaryTokenDuration", "Temporary Token Duration", "string", "3600", "", "The amount of time (in seconds) a temporary token will last.", "true", "AWS Authentication", "true", "", "55", "3", "AuthScheme=AwsMFA", "", "", "TemporaryTokenDuration", "UnrequiredBasic", "", "",
                "ThreadCount", "Thread Count", "string", "4", "", "The number of threads to use when selecting data via a parallel scan. Setting ThreadCount to 1 will disable parallel scans.", "false", "", "true", "", "", "99", "", "", "", "ThreadCount", "", "", "",
                "Timeout", "Timeout", "int", "60", "", "The value in seconds until the timeout error is thrown, canceling the operation.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",
                "TypeDetectionScheme", "Type Detection Scheme", "string", "RowScan", "None,RowScan", "Determines how to determine the data type of columns.", "false", "", "true", "", "", "99", "", "", "", "TypeDetectionScheme", "", "", "",
                "UseBatchWriteItemOperation", "Use Batch Write Item Operation", "bool", "false", "", "When enabled the provider will use BatchWriteItem operation for handling updates and INSERTs. By default, the provider uses ExecuteStatement/BatchExecuteStatement operation. You need to enable BatchWriteItem only when inserting/updating binary/binary-set data. ExecuteStatement/BatchExecuteStatement doesn't support manipulating binary fields.", "false", "", "true", "", "", "99", "", "", "", "UseBatchWriteItemOperation", "", "", "",
                "UseConsistentReads", "Use Consistent Reads", "bool", "False", "", "Whether to alyways use Consistent Reads or not when querying DynamoDb.", "false", "", "true", "", "", "99", "", "", "", "UseConsistentReads", "", "", "",
                "UseLakeFormation", "Use Lake Formation", "bool", "false", "", "When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.", "false", "Connection", "true", "", "", "2", "AuthScheme=OKTA,ADFS,AzureAD,PingFederate", "", "", "UseLakeFormation", "UnrequiredBasic", "", "",
                "User", "User", "string", "", "", "The IDP user used to authenticate the IDP via SSO.", "true", "SSO", "true", "", "5", "5", "AuthScheme=ADFS,Okta,PingFederate", "", "", "User", "RequiredBasic", "", "",
                "UserDefinedViews", "User Defined Views", "string", "", "", "A filepath pointing to the JSON configuration file containing your custom views.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
                "UseSimpleNames", "Use Simple Names", "bool", "False", "", "Boolean determining if simple names should be used for tables and columns.", "false", "", "true", "", "", "", "", "", "", "UseSimpleNames", "", "", "",
                "Views", "Views", "string", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
                "Verbosity", "Verbosity", "string", "1", "", "", "false", "Logging", "false", "", "5", "30", "", "", "", "Verbosity", "", "", "",
                "AccessKey", "Access Key", "string", "", "", "", "true", "Authentication", "false", "SENSITIVE", "4", "1", "", "", "", "AccessKey", "", "", "",
                "AllowLoadLocalInfile", "Allow Load Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "AllowLoadLocalInfile", "", "", "",
                "AllowLocalInfile", "Allow Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "AllowLocalInfile", "", "", "",
                "AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",
                "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",
                "AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",
                "BooleanAsBit", "Boolean As Bit", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "BooleanAsBit", "", "", "",
                "BooleanColumnSize", "Boolean Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "BooleanColumnSize", "", "", "",
                "CacheCommandTimeout", "Cache Command Timeout", "string", "300", "", "", "false", "Caching", "false", "", "50", "40", "", "", "", "CacheCommandTimeout", "", "", "",
                "CacheDbHasPoolingEnabled", "Cache Db Has Pooling Enabled", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "CacheDbHasPoolingEnabled", "", "", "",
                "CacheOptions", "Cache Options", "string", "", "", "", "false", "Caching", "false", "", "53", "40", "", "", "", "CacheOptions", "", "", "",
                "CacheSchema", "Cache Schema", "string", "", "", "", "false", "Caching", "false", "", "25", "40", "", "", "", "CacheSchema", "", "", "",
                "CacheStatusConnection", "Cache Status Connection", "string", "", "", "", "false", "Caching", "false", "", "54", "40", "", "", "", "CacheStatusConnection", "", "", "",
                "CacheStatusProvider", "Cache Status Provider", "string", "", "", "", "false", "Caching", "false", "", "55", "40", "", "", "", "CacheStatusProvider", "", "", "",
                "CacheTransactionSize", "Cache Transaction Size", "string", "", "", "", "false", "Caching", "false", "", "56", "40", "", "", "", "CacheTransactionSize", "", "", "",
                "Charset", "Charset", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Charset", "", "", "",
                "CheckPromptMode", "Check Prompt Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "CheckPromptMode", "", "", "",
                "Class", "Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Class", "", "", "",
                "ClientCulture", "Client Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ClientCulture", "", "", "",
                "ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",
                "ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",
                "ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",
                "Culture", "Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "",
                "CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultCatalogName", "", "", "",
                "CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",
                "CustomizedLog", "Customized Log", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",
                "Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",
                "DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",
                "DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",

                "DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",
                "DefaultColumnSize", "Default Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultColumnSize", "", "", "",
                "DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalPrecision", "", "", "",
                "DefaultDecimalScale", "Default Decimal Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalScale", "", "", "",
                "DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultLongVarcharColumnSize", "", "", "",
                "DefaultTimestampScale", "Default Timestamp Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultTimestampScale", "", "", "",
                "DisableTelemetry", "Disable Telemetry", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DisableTelemetry", "", "", "",
                "Driver", "Driver", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Driver", "", "", "",
                "DriverConfigOnly", "Driver Config Only", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DriverConfigOnly", "", "", "",
                "EmptyDateValue", "Empty Date Value", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EmptyDateValue", "", "", "",
                "EnabledScriptTypes", "Enabled Script Types", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "EnabledScriptTypes", "", "", "",
                "EnableExecSpSchemaOnlyQuery", "Enable Exec Sp Schema Only Query", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableExecSpSchemaOnlyQuery", "", "", "",
                "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",
                "EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",
                "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnablePowerBICriteriaModifier", "", "", "",
                "EncAlgo", "Enc Algo", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncAlgo", "", "", "",
                "EncIV", "Enc IV", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncIV", "", "", "",
                "EncKey", "Enc Key", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKey", "", "", "",
                "EncKeyLen", "Enc Key Len", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKeyLen", "", "", "",
                "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ExcludeEmbeddedSchemas", "", "", "",
                "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "ExecuteStoredProcForSchema", "", "", "",
                "FetchSize", "Fetch Size", "int", "", "", "", "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",
                "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
                "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
                "HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
                "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
                "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",
                "IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",
                "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",
                "Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",
                "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",
                "JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",
                "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
                "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
                "MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
                "MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",
                "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
                "MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
                "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",
                "OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",
                "OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",
                "OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",
                "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",
                "OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",
                "OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",
                "OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",
                "PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",
                "PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",
                "PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",
                "Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",
                "ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",
                "PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",

                "Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",
                "QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",
                "Region", "Region", "string", "NORTHERNVIRGINIA", "NORTHERNVIRGINIA,OHIO,NORTHERNCALIFORNIA,OREGON,CENTRAL,IRELAND,FRANKFURT,LONDON,SINGAPORE,SYDNEY,SEOUL,TOKYO,MUMBAI,SAOPAULO,BEIJING,GOVCLOUDEAST,GOVCLOUDWEST,PARIS,NIGXIA,OSAKA-LOCAL,BAHRAIN,CAPETOWN,HONGKONG,MILAN,STOCKHOLM", "", "true", "Connection", "false", "", "5", "2", "", "", "", "Region", "", "", "",
                "RemarksReporting", "Remarks Reporting", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",
                "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",
                "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",
                "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "", "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",
                "ReplicateInterval", "Replicate Interval", "string", "", "", "", "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",
                "ReplicateStartDate", "Replicate Start Date", "string", "", "", "", "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",
                "ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",
                "ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
                "ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
                "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
                "RoleARN", "Role ARN", "string", "", "", "", "true", "Authentication", "false", "", "8", "1", "", "", "", "RoleARN", "", "", "",
                "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
                "SecretKey", "Secret Key", "string", "", "", "", "true", "Authentication", "false", "SENSITIVE", "7", "1", "", "", "", "SecretKey", "", "", "",
                "SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
                "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
                "SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
                "SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
                "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",
                "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",
                "SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",
                "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",
                "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",
                "TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",
                "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",
                "TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",
                "TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",
                "UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
                "URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "2", "1", "", "", "", "URL", "", "", "",
                "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
                "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
                "UseEC2Roles", "Use EC2 Roles", "bool", "False", "", "", "true", "Authentication", "false", "", "3", "1", "", "", "", "UseEC2Roles", "", "", "",
                "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
                "UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
                "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
                "UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
                "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",

            };


            // Copies the list into a new array, so each caller gets its own array. Changing an
            // element there does not touch the array returned by another call. The catalog literal
            // rows from this list are rebuilt from scratch on the next call.
            result = properties.ToArray();

            // The array keeps the list's row order: the AuthScheme row fills indexes 0 to 18, and
            // the final ValidateStoredProcedureParameters row fills the last 19 indexes.
            return result;
        }
    }
}
