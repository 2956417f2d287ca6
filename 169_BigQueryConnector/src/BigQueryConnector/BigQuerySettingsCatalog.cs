/*
 * Holds the fixed table of connection properties for the Google BigQuery provider and hands it out
 * as one flat string array. GetSettingsTable builds the array the first time it is called, caches
 * it in a private field and returns that same array on every later call. Each property takes 19
 * consecutive slots, so a caller finds field k of property i at index i * 19 + k. Code is expected
 * to reach the table through the shared static Instance. The empty constructor does no work, so
 * nothing is built until the table is first requested.
 */
using System;
using System.ComponentModel;

using System.Data.Common;
using System.Windows.Forms;
using System.ComponentModel.Design;

using System.Runtime.InteropServices;

namespace BigQueryConnector {
    /// <summary>
    /// The table of connection properties known to the Google BigQuery provider, 19 fields per property.
    /// </summary>
    internal sealed class BigQuerySettingsCatalog : ProviderSettingsBase
    {		
        /// <summary>
        /// Starts as null and is filled once by GetSettingsTable. The null check there is the only
        /// sign that the table has not been built yet. The array is handed out by reference and
        /// never copied, so any slot a caller overwrites stays changed for every later caller of
        /// the same instance.
        /// </summary>
        private string[] _connectionStringProps;
        /// <summary>
        /// Returns the complete property table as a single flat array of strings, not as one object
        /// per property, and builds it lazily on the first call. The array length is a multiple of
        /// 19. A caller can get the property count by dividing the length by 19 and can step
        /// through the properties in strides of 19. Adding or removing even one string in any row
        /// would shift every later row and break that stride.
        /// </summary>
        public string[] GetSettingsTable()
        {
            // Builds the array only on the first call for this instance. Every later call skips
            // this block and returns the stored reference, so repeated calls cost nothing and each
            // caller sees the same array object.
            if (_connectionStringProps == null) {

                // Field layout per property, by position: 0 name, 1 display name, 2 type ("bool",
                // "string" or "int"), 3 default value, 4 comma-separated allowed values, 5
                // description, 7 category text, 9 a "SENSITIVE" or "PASSWORD" marker on
                // credential-like entries, 10 and 11 two numbers, 12 a Name=value condition, 14
                // space-separated tags, 15 the name again, and 16 a level such as "RequiredBasic",
                // "UnrequiredBasic" or "Advanced". Worked example: AllowedTableTypes is property
                // 1, so it starts at index 19, and its default
                // "TABLE,EXTERNAL,VIEW,MATERIALIZED_VIEW" sits at 19 + 3 = 22.
                _connectionStringProps =
                    new string[]{

                        "AllowAggregateParameters","Allow Aggregate Parameters","bool","false","","Allows raw aggregates to be used in parameters when QueryPassthrough is enabled.","false","","true","","","99","","","","AllowAggregateParameters","","","",
                        "AllowedTableTypes","Allowed Table Types","string","TABLE,EXTERNAL,VIEW,MATERIALIZED_VIEW","","Specifies what kinds of tables will be visible.","false","Schema","true","","8","35","","","","AllowedTableTypes","","","",
                        "AllowLargeResultSets","Allow Large Result Sets","bool","false","","Whether or not to allow large datasets to be stored in temporary tables for large datasets.","false","BigQuery","true","","1","6","","","","AllowLargeResultSets","","","",
                        "AllowUpdatesWithoutKey","Allow Updates Without Key","bool","False","","Whether or not to allow update without primary keys.","false","BigQuery","true","","6","6","","","","AllowUpdatesWithoutKey","","","",
                        "ApplicationName","Application Name","string","","","An application name in the form application/version. For example, AcmeReporting/1.0.","false","","true","","","99","","","","ApplicationName","","","",
                        "AuditLimit","Audit Limit","string","1000","","The maximum number of rows which will be stored within an audit table.","false","","true","","","99","","","","AuditLimit","","","",
                        "AuditMode","Audit Mode","string","","","What provider actions should be recorded to audit tables.","false","","true","","","99","","","","AuditMode","","","",
                        "AuthScheme","Auth Scheme","string","OAuth","OAuth,OAuthJWT,GCPInstanceAccount,AWSWorkloadIdentity","The type of authentication to use when connecting to Google BigQuery.","false","Authentication","true","","1","1","","","","AuthScheme","RequiredBasic","","",
                        "AutoCache","Auto Cache","bool","false","","Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.","false","Caching","true","","1","40","","","","AutoCache","","","",
                        "AWSWorkloadIdentityConfig","AWS Workload Identity Config","string","","","Configuration properties to provide when using Workload Identity Federation via AWS.","false","","true","SENSITIVE","","","AuthScheme=AWSWorkloadIdentity","","","AWSWorkloadIdentityConfig","RequiredBasic","","",
                        "BigQueryOptions","Big Query Options","string","","","A comma separated list of Google BigQuery options.","false","","true","","","99","","","","BigQueryOptions","","","",
                        "BillingProjectId","Billing Project Id","string","","","The ProjectId of the billing project for executing jobs.","false","Authentication","true","","8","1","","","","BillingProjectId","UnrequiredBasic","","",
                        "BrowsableSchemas","Browsable Schemas","string","","","Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .","false","Schema","true","","2","35","","","","BrowsableSchemas","","","",
                        "CacheConnection","Cache Connection","string","","","The connection string for the specified cache database.","false","Caching","true","","5","40","","","","CacheConnection","","","",
                        "CacheLocation","Cache Location","string","%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider","","Specifies the path to the cache when caching to a file.","false","Caching","true","","10","40","","","FOLDERSELECTOR","CacheLocation","","","",
                        "CacheMetadata","Cache Metadata","bool","false","","Determines whether the provider caches table metadata to a file-based cache database.","false","Caching","true","","20","40","","","","CacheMetadata","","","",
                        "CacheProvider","Cache Provider","string","","","The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.","false","Caching","true","","2","40","","","","CacheProvider","","","",
                        "CacheTolerance","Cache Tolerance","int","600","","The tolerance, in seconds, for stale data in the specified cache database.","false","Caching","true","","15","40","","","","CacheTolerance","","","",
                        "CallbackURL","Callback URL","string","","","The URL users return to after authenticating to Google BigQuery via OAuth.","false","OAuth","true","","15","10","AuthScheme=OAuth,OAuth2,AzureAD","","CATORDINAL=1","CallbackURL","","","",
                        "DatasetId","Dataset Id","string","","","The DatasetId used to resolve unqualified tables.","false","Authentication","true","","3","1","","","","DatasetId","UnrequiredBasic","","",
                        "DelegatedServiceAccounts","Delegated Service Accounts","string","","","A space-delimited list of service account emails for delegated requests.","false","OAuth","true","","7","10","","","","DelegatedServiceAccounts","Advanced","","",
                        "DestinationTable","Destination Table","string","","","This property determines where query results are stored in Google BigQuery.","false","BigQuery","true","","2","6","","","","DestinationTable","UnrequiredBasic","","",
                        "EmptyArraysAsNull","Empty Arrays As Null","bool","true","","Whether empty arrays are represented as 'null' or as '[]'.","false","","true","","5","7","","","","EmptyArraysAsNull","","","",
                        "FilterColumns","Filter Columns","string","","","Please set `AllowUpdatesWithoutKey` to true before you could use this property.","false","BigQuery","true","","7","6","","","","FilterColumns","","","",
                        "FirewallPassword","Firewall Password","string","","","Specifies the password of the user account authenticating to a proxy-based firewall.","false","Firewall","true","PASSWORD","5","25","","","","FirewallPassword","","","",
                        "FirewallPort","Firewall Port","int","0","","Specifies the TCP port to be used for a proxy-based firewall.","false","Firewall","true","","3","25","","","","FirewallPort","","","",
                        "FirewallServer","Firewall Server","string","","","Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.","false","Firewall","true","","2","25","","","","FirewallServer","","","",
                        "FirewallType","Firewall Type","string","NONE","NONE,TUNNEL,SOCKS4,SOCKS5","Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.","false","Firewall","true","","1","25","","","","FirewallType","","","",
                        "FirewallUser","Firewall User","string","","","Identifies the user ID of the account authenticating to a proxy-based firewall.","false","Firewall","true","","4","25","","","","FirewallUser","","","",
                        "FlattenObjects","Flatten Objects","bool","true","","Determines whether the provider flattens STRUCT fields into top-level columns.","false","Schema","true","","9","35","","","","FlattenObjects","","","",
                        "GCSBucket","GCS Bucket","string","","","Specifies the name of a GCS bucket to upload bulk data for staging.","false","Uploading","true","","3","8","InsertMode=GCSStaging","","","GCSBucket","RequiredBasic","","",
                        "GCSBucketFolder","GCS Bucket Folder","string","","","Specifies the name of the folder in GCSBucket to upload bulk data for staging.","false","Uploading","true","","4","8","InsertMode=GCSStaging","","","GCSBucketFolder","UnrequiredBasic","","",
                        "GenerateSchemaFiles","Generate Schema Files","string","Never","Never,OnUse,OnStart,OnCreate","Indicates the user preference as to when schemas should be generated and saved.","false","","true","","","99","","","","GenerateSchemaFiles","","","",
                        "HidePartitionColumns","Hide Partition Columns","bool","false","","Whether partition tables will show the columns _PARTITIONDATE and _PARTITIONTIME.","false","","true","","6","7","","","","HidePartitionColumns","","","",
                        "InitiateOAuth","Initiate OAuth","string","OFF","OFF,REFRESH,GETANDREFRESH","Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.","false","OAuth","true","","1","10","","","CATORDINAL=1 ASTERIABASIC","InitiateOAuth","","","",
                        "InsertMode","Insert Mode","string","Streaming","Streaming,DML,Upload,GCSStaging","Specifies what kind of method to use when inserting data. By default streaming INSERTs are used.","false","Uploading","true","","1","8","","","","InsertMode","UnrequiredBasic","","",
                        "Location","Location","string","%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider\\Schema","","Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.","false","Schema","true","","1","35","","","DEFAULT FOLDERSELECTOR","Location","","","",
                        "Logfile","Logfile","string","","","Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.","false","Logging","true","","1","30","","","FILESELECTOR","Logfile","","","",
                        "LogModules","Log Modules","string","","","Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.","false","Logging","true","","6","30","","","","LogModules","","","",
                        "MaximumBillingTier","Maximum Billing Tier","string","","","The MaximumBillingTier is a positive integer that serves as a multiplier of the basic price per TB. For example, if you set MaximumBillingTier to 2, the maximum cost for that query will be 2x basic price per TB.","false","","true","","","99","","","","MaximumBillingTier","","","",
                        "MaximumBytesBilled","Maximum Bytes Billed","string","","","Limits how many bytes BigQuery will allow a job to consume before it is cancelled.","false","","true","","","99","","","","MaximumBytesBilled","","","",
                        "MaxLogFileCount","Max Log File Count","int","-1","","Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.","false","Logging","true","","11","30","","","","MaxLogFileCount","","","",
                        "MaxLogFileSize","Max Log File Size","string","100MB","","Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.","false","Logging","true","","10","30","","","","MaxLogFileSize","","","",
                        "MaxRows","Max Rows","int","-1","","Specifies the maximum rows returned for queries without aggregation or GROUP BY.","false","","true","","","99","","","","MaxRows","","","",
                        "OAuthAccessToken","OAuth Access Token","string","","","A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.","true","OAuth","true","SENSITIVE","5","10","InitiateOAuth=REFRESH,OFF","true","OAUTHREQ UNREQUIREDJITTERBIT CATORDINAL=1","OAuthAccessToken","","","false",
                        "OAuthClientId","OAuth Client Id","string","","","Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.","false","OAuth","true","","3","10","","","OAUTHFIELD CATORDINAL=1 ASTERIABASIC UNREQUIREDJITTERBIT","OAuthClientId","","","",
                        "OAuthClientSecret","OAuth Client Secret","string","","","Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.","false","OAuth","true","SENSITIVE","4","10","","","OAUTHFIELD CATORDINAL=1 ASTERIABASIC UNREQUIREDJITTERBIT","OAuthClientSecret","","","",
                        "OAuthExpiresIn","OAuth Expires In","string","","","Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.","false","OAuth","true","","37","10","","true","CATORDINAL=1 UNREQUIREDJITTERBIT","OAuthExpiresIn","","","false",
                        "OAuthJWTCert","OAuth JWT Cert","string","","","The JWT Certificate store.","false","JWT OAuth","true","SENSITIVE","1","11","AuthScheme=OAuthJWT,AzureServicePrincipalCert","","MULTILINE UNREQUIREDJITTERBIT","OAuthJWTCert","RequiredBasic","{ 'type': 'service_account', \\n'project_id': '...', \\n'private_key_id': '...', \\n'private_key': '...', \\n'client_email': '...', \\n'client_id': '...', \\n'auth_uri': ...', \\n'token_uri': '...', \\n'auth_provider_x509_cert_url': '...', \\n'client_x509_cert_url': '...' }","",
                        "OAuthJWTCertPassword","OAuth JWT Cert Password","string","","","The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.","false","JWT OAuth","true","PASSWORD","3","11","","","","OAuthJWTCertPassword","Advanced","","",
                        "OAuthJWTCertSubject","OAuth JWT Cert Subject","string","*","","The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.","false","JWT OAuth","true","","4","11","","","","OAuthJWTCertSubject","Advanced","","",
                        "OAuthJWTCertType","OAuth JWT Cert Type","string","GOOGLEJSON","USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB,GOOGLEJSON,GOOGLEJSONBLOB","The type of key store containing the JWT Certificate.","false","JWT OAuth","true","","2","11","AuthScheme=OAuthJWT,AzureServicePrincipalCert","","UNREQUIREDJITTERBIT","OAuthJWTCertType","RequiredBasic","","",
                        "OAuthJWTIssuer","OAuth JWT Issuer","string","","","The issuer of the Java Web Token.","false","JWT OAuth","true","","5","11","AuthScheme=OAuthJWT","","","OAuthJWTIssuer","Advanced","","",
                        "OAuthJWTSubject","OAuth JWT Subject","string","","","The user subject for which the application is requesting delegated access.","false","JWT OAuth","true","","6","11","AuthScheme=OAuthJWT","","","OAuthJWTSubject","UnrequiredBasic","","",
                        "OAuthRefreshToken","OAuth Refresh Token","string","","","Gets and refreshes the currently-active OAuth Access Token.","false","OAuth","true","SENSITIVE","36","10","","true","CATORDINAL=1 UNREQUIREDJITTERBIT","OAuthRefreshToken","","","false",
                        "OAuthSettingsLocation","OAuth Settings Location","string","%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider\\OAuthSettings.txt","","Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.","false","OAuth","true","","10","10","","","CATORDINAL=1 ASTERIABASIC FILESELECTOR","OAuthSettingsLocation","","","",
                        "OAuthTokenTimestamp","OAuth Token Timestamp","string","","","Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.","false","OAuth","true","","40","10","","true","CATORDINAL=1 UNREQUIREDJITTERBIT","OAuthTokenTimestamp","","","",
                        "OAuthVerifier","OAuth Verifier","string","","","Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.","false","OAuth","true","SENSITIVE","30","10","","","CATORDINAL=1","OAuthVerifier","","","false",
                        "Offline","Offline","bool","false","","Get the data from the specified cache database instead of live Google BigQuery data.","false","Caching","true","","16","40","","","","Offline","","","",
                        "Other","Other","string","","","Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.","false","","true","","","99","","","","Other","","","",
                        "PageSize","Page Size","string","100000","","The number of results to return per page from Google BigQuery.","false","BigQuery","true","","4","6","","","","PageSize","","","",
                        "PollingInterval","Polling Interval","string","1","","This determines how long to wait in seconds, between checks to see if a job has completed.","false","BigQuery","true","","5","6","","","","PollingInterval","","","",
                        "PrimaryKeyIdentifiers","Primary Key Identifiers","string","","","Set this property to define primary keys.","false","Schema","true","","7","35","","","","PrimaryKeyIdentifiers","","","",
                        "PrivateEndpointName","Private Endpoint Name","string","","","When connecting over Private Access, this property specifies the name of the custom endpoint.","false","BigQuery","true","","10","6","","","","PrivateEndpointName","UnrequiredBasic","","",
                        "ProjectId","Project Id","string","","","The ProjectId used to resolve unqualified tables and execute jobs.","true","Authentication","true","","2","1","","","","ProjectId","UnrequiredBasic","","",
                        "ProxyAuthScheme","Proxy Auth Scheme","string","BASIC","BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY","Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.","false","Proxy","true","","4","26","","","","ProxyAuthScheme","","","",
                        "ProxyAutoDetect","Proxy Auto Detect","bool","True","","Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.","false","Proxy","true","","1","26","","","","ProxyAutoDetect","","","",
                        "ProxyExceptions","Proxy Exceptions","string","","","A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.","false","Proxy","true","","10","26","","","","ProxyExceptions","","","",
                        "ProxyPassword","Proxy Password","string","","","The password associated with the user specified in the ProxyUser connection property.","false","Proxy","true","PASSWORD","6","26","","","","ProxyPassword","","","",
                        "ProxyPort","Proxy Port","int","80","","The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.","false","Proxy","true","","3","26","","","","ProxyPort","","","",
                        "ProxyServer","Proxy Server","string","","","The hostname or IP address of the proxy server that you want to route HTTP traffic through.","false","Proxy","true","","2","26","","","","ProxyServer","","","",
                        "ProxySSLType","Proxy SSL Type","string","AUTO","AUTO,ALWAYS,NEVER,TUNNEL","The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.","false","Proxy","true","","7","26","","","","ProxySSLType","","","",
                        "ProxyUser","Proxy User","string","","","The username of a user account registered with the proxy server specified in the ProxyServer connection property.","false","Proxy","true","","5","26","","","","ProxyUser","","","",
                        "PseudoColumns","Pseudo Columns","string","","","Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.","false","","true","","","99","","","","PseudoColumns","","","",
                        "QueryPassthrough","Query Passthrough","bool","false","","This option passes the query to the Google BigQuery server as is.","false","","true","","","99","","","","QueryPassthrough","","","",
                        "Readonly","Readonly","bool","false","","Toggles read-only access to Google BigQuery from the provider.","false","","true","","","99","","","","Readonly","","","",
                        "RefreshViewSchemas","Refresh View Schemas","bool","true","","Allows the provider to determine up-to-date view schemas automatically.","false","Schema","true","","5","35","","","","RefreshViewSchemas","","","",
                        "RequestingServiceAccount","Requesting Service Account","string","","","A service account email to make a delegated request.","false","OAuth","true","","8","10","","","","RequestingServiceAccount","Advanced","","",
                        "RTK","RTK","string","","","Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.","false","","true","","","99","","","","RTK","","","",
                        "Scope","Scope","string","","","Identifies the Google API access that your application is requesting. Scopes are space-delimited.","false","OAuth","true","","16","10","","","","Scope","","","",
                        "ShowTableDescriptions","Show Table Descriptions","bool","False","","Controls whether table descriptions are returned via the platform metadata APIs and sys_tables / sys_views.","false","Schema","true","","6","35","","","","ShowTableDescriptions","","","",
                        "SSLServerCert","SSL Server Cert","string","","","Specifies the certificate to be accepted from the server when connecting using TLS/SSL.","false","SSL","true","SENSITIVE","11","20","","","MULTILINE","SSLServerCert","","","",
                        "StoragePageSize","Storage Page Size","string","10000","","Specifies the page size to use for Storage API queries.","false","Storage API","true","","4","7","","","","StoragePageSize","","","",
                        "StorageThreshold","Storage Threshold","string","100000","","The minimum number of rows a query must return to invoke the Storage API.","false","Storage API","true","","3","7","","","","StorageThreshold","","","",
                        "StorageTimeout","Storage Timeout","string","300","","How long a Storage API connection may remain active before the provider reconnects.","false","","true","","4","7","","","","StorageTimeout","","","",
                        "SupportCaseSensitiveTables","Support Case Sensitive Tables","bool","false","","By default, the provider treats table names as case-insensitive, so if multiple tables have the same name but different casing, only one will be reported in the metadata.","false","","true","","","99","","","","SupportCaseSensitiveTables","","","",
                        "Tables","Tables","string","","","Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .","false","Schema","true","","3","35","","","","Tables","","","",
                        "TableSamplePercent","Table Sample Percent","string","","","This determines what percent of a table is sampled with the TABLESAMPLE operator.","false","","true","","","99","","","","TableSamplePercent","","","",
                        "TempTableDataset","Temp Table Dataset","string","_EvdeFenTempTableDataset","","The prefix of the dataset that will contain temporary tables when performing bulk UPDATE or DELETE operations.","false","Uploading","true","","5","8","","","","TempTableDataset","","","",
                        "Timeout","Timeout","string","300","","The value in seconds until the timeout error is thrown, canceling the operation.","false","","true","","","99","","","","Timeout","","","",
                        "UseArrowFormat","Use Arrow Format","bool","false","","Specifies whether to use the Arrow format with BigQuery's Storage API.","false","Storage API","true","","2","7","","","","UseArrowFormat","","","",
                        "UseLegacySQL","Use Legacy SQL","bool","False","","Specifies whether to use BigQuery's legacy SQL dialect for this query. By default, Standard SQL will be used.","false","BigQuery","true","","9","6","","","","UseLegacySQL","","","",
                        "UseQueryCache","Use Query Cache","bool","True","","Specifies whether to use Google BigQuery's built-in query cache.","false","BigQuery","true","","3","6","","","","UseQueryCache","","","",
                        "UserDefinedViews","User Defined Views","string","","","Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.","false","","true","","","","","","","UserDefinedViews","","","",
                        "UseStorageAPI","Use Storage API","bool","true","","Specifies whether to use BigQuery's Storage API for bulk data reads.","false","Storage API","true","","1","7","","","","UseStorageAPI","","","",
                        "Views","Views","string","","","Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .","false","Schema","true","","4","35","","","","Views","","","",
                        "WaitForBatchResults","Wait For Batch Results","bool","true","","Whether to wait for the job to complete when using the bulk upload API. Only active when InsertMode is set to Upload.","false","Uploading","true","","2","8","","","","WaitForBatchResults","","","",
                        "WorkloadPoolId","Workload Pool Id","string","","","The ID of your Workload Identity Federation pool.","false","","true","","","","AuthScheme=AWSWorkloadIdentity","","","WorkloadPoolId","RequiredBasic","","",
                        "WorkloadProjectId","Workload Project Id","string","","","The ID of the Google Cloud project that hosts your Workload Identity Federation pool.","false","","true","","","","AuthScheme=AWSWorkloadIdentity","","","WorkloadProjectId","RequiredBasic","","",
                        "WorkloadProviderId","Workload Provider Id","string","","","The ID of your Workload Identity Federation pool provider.","false","","true","","","","AuthScheme=AWSWorkloadIdentity","","","WorkloadProviderId","RequiredBasic","","",
                        "Verbosity","Verbosity","string","1","","","false","Logging","false","","5","30","","","","Verbosity","","","",
                        "AllowNormalizeBitAsBool","Allow Normalize Bit As Bool","bool","false","","","false","","false","","","","","","","AllowNormalizeBitAsBool","","","",
                        "AllowReadOnlyColumnsInUpdate","Allow Read Only Columns In Update","bool","false","","","false","","false","","","","","","","AllowReadOnlyColumnsInUpdate","","","",
                        "AppendZeroSuffixToDecimal","Append Zero Suffix To Decimal","bool","True","","","false","","false","","","","","","","AppendZeroSuffixToDecimal","","","",
                        "BooleanAsBit","Boolean As Bit","bool","True","","","false","","false","","","","","","","BooleanAsBit","","","",
                        "BooleanColumnSize","Boolean Column Size","string","","","","false","","false","","","","","","","BooleanColumnSize","","","",
                        "CacheCommandTimeout","Cache Command Timeout","string","300","","","false","Caching","false","","50","40","","","","CacheCommandTimeout","","","",
                        "CacheDbHasPoolingEnabled","Cache Db Has Pooling Enabled","bool","false","","","false","","false","","","","","","","CacheDbHasPoolingEnabled","","","",
                        "CacheOptions","Cache Options","string","","","","false","Caching","false","","53","40","","","","CacheOptions","","","",
                        "CacheSchema","Cache Schema","string","","","","false","Caching","false","","25","40","","","","CacheSchema","","","",
                        "CacheStatusConnection","Cache Status Connection","string","","","","false","Caching","false","","54","40","","","","CacheStatusConnection","","","",
                        "CacheStatusProvider","Cache Status Provider","string","","","","false","Caching","false","","55","40","","","","CacheStatusProvider","","","",
                        "CacheTransactionSize","Cache Transaction Size","string","","","","false","Caching","false","","56","40","","","","CacheTransactionSize","","","",
                        "Charset","Charset","string","","","","false","","false","","","","","","","Charset","","","",
                        "CheckPromptMode","Check Prompt Mode","bool","True","","","false","","false","","","","","","","CheckPromptMode","","","",
                        "Class","Class","string","","","","false","","false","","","","","","","Class","","","",
                        "ClientCulture","Client Culture","string","","","","false","","false","","","","","","","ClientCulture","","","",
                        "ConnectTimeout","Connect Timeout","string","","","","false","","false","","","","","","","ConnectTimeout","","","",
                        "ContentBidiFormatStr","Content Bidi Format Str","string","","","","false","","false","","","","","","","ContentBidiFormatStr","","","",
                        "ConvertDatetimeToGMT","Convert Datetime To GMT","bool","","","","false","","false","","","","","","","ConvertDatetimeToGMT","","","",
                        "Culture","Culture","string","","","","false","","false","","","","","","","Culture","","","",
                        "CustomizedDefaultCatalogName","Customized Default Catalog Name","string","","","","false","","false","","","","","","","CustomizedDefaultCatalogName","","","",
                        "CustomizedDefaultSchemaName","Customized Default Schema Name","string","","","","false","","false","","","","","","","CustomizedDefaultSchemaName","","","",
                        "CustomizedLog","Customized Log","string","","","","false","","false","","","","","","","CustomizedLog","","","",
                        "Database","Database","string","","","","false","","false","","","","","","","Database","","","",
                        "DateStringFormat","Date String Format","string","","","","false","","false","","","","","","","DateStringFormat","","","",
                        "DateTimeStringFormat","Date Time String Format","string","","","","false","","false","","","","","","","DateTimeStringFormat","","","",
                        "DbTable","Db Table","string","","","","false","Spark","false","","1","51","","","","DbTable","","","",
                        "DefaultBinarySize","Default Binary Size","string","","","","false","","false","","","","","","","DefaultBinarySize","","","",
                        "DefaultColumnSize","Default Column Size","string","","","","false","","false","","","","","","","DefaultColumnSize","","","",
                        "DefaultDecimalPrecision","Default Decimal Precision","string","","","","false","","false","","","","","","","DefaultDecimalPrecision","","","",
                        "DefaultDecimalScale","Default Decimal Scale","string","","","","false","","false","","","","","","","DefaultDecimalScale","","","",
                        "DefaultLongVarcharColumnSize","Default Long Varchar Column Size","string","","","","false","","false","","","","","","","DefaultLongVarcharColumnSize","","","",
                        "DefaultTimestampScale","Default Timestamp Scale","string","","","","false","","false","","","","","","","DefaultTimestampScale","","","",
                        "DisableTelemetry","Disable Telemetry","string","","","","false","","false","","","","","","","DisableTelemetry","","","",
                        "Driver","Driver","string","","","","false","","false","","","","","","","Driver","","","",
                        "DriverConfigOnly","Driver Config Only","string","","","","false","","false","","","","","","","DriverConfigOnly","","","",
                        "EmptyDateValue","Empty Date Value","string","","","","false","","false","","","","","","","EmptyDateValue","","","",
                        "EnabledScriptTypes","Enabled Script Types","string","","","","false","","false","","","99","","","","EnabledScriptTypes","","","",
                        "EnableExecSpSchemaOnlyQuery","Enable Exec Sp Schema Only Query","bool","false","","","false","","false","","","","","","","EnableExecSpSchemaOnlyQuery","","","",
                        "EnableLooseCriteriaEvaluation","Enable Loose Criteria Evaluation","bool","false","","","false","","false","","","","","","","EnableLooseCriteriaEvaluation","","","",
                        "EnableMultipeSyncs","Enable Multipe Syncs","bool","false","","","false","","false","","","","","","","EnableMultipeSyncs","","","",
                        "EnablePowerBICriteriaModifier","Enable Power BI Criteria Modifier","bool","false","","","false","","false","","","","","","","EnablePowerBICriteriaModifier","","","",
                        "EncAlgo","Enc Algo","string","","","","false","","false","","","","","","","EncAlgo","","","",
                        "EncIV","Enc IV","string","","","","false","","false","","","","","","","EncIV","","","",
                        "EncKey","Enc Key","string","","","","false","","false","","","","","","","EncKey","","","",
                        "EncKeyLen","Enc Key Len","string","","","","false","","false","","","","","","","EncKeyLen","","","",
                        "ExcludeEmbeddedSchemas","Exclude Embedded Schemas","bool","False","","","false","","false","","","","","","","ExcludeEmbeddedSchemas","","","",
                        "ExecuteStoredProcForSchema","Execute Stored Proc For Schema","bool","True","","","false","","false","","","","","","","ExecuteStoredProcForSchema","","","",
                        "FetchSize","Fetch Size","int","","","","false","Spark","false","","3","51","","","","FetchSize","","","",
                        "FixedExpirationDate","Fixed Expiration Date","string","0","","","false","","false","","","99","","","","FixedExpirationDate","","","",
                        "FixedGCSFilename","Fixed GCS Filename","string","","","","false","","false","","","99","","","","FixedGCSFilename","","","",
                        "FixedJobId","Fixed Job Id","string","","","","false","","false","","","99","","","","FixedJobId","","","",
                        "FixedMimeDelimiter","Fixed Mime Delimiter","string","","","","false","","false","","","99","","","","FixedMimeDelimiter","","","",
                        "FixedTempTableName","Fixed Temp Table Name","string","","","","false","","false","","","99","","","","FixedTempTableName","","","",
                        "HideConnectionStringInLog","Hide Connection String In Log","bool","false","","","false","","false","","","","","","","HideConnectionStringInLog","","","",
                        "HideCustomerDataInExceptions","Hide Customer Data In Exceptions","bool","false","","","false","","false","","","","","","","HideCustomerDataInExceptions","","","",
                        "HideProperties","Hide Properties","string","","","","false","","false","","","99","","","","HideProperties","","","",
                        "IdentifierQuoteString","Identifier Quote String","string","","","","false","","false","","","","","","","IdentifierQuoteString","","","",
                        "IgnoreTypeErrors","Ignore Type Errors","string","","","","false","","false","","","","","","","IgnoreTypeErrors","","","",
                        "IgnoreTypes","Ignore Types","string","","","","false","","false","","","","","","","IgnoreTypes","","","",
                        "IncludeSynonyms","Include Synonyms","string","","","","false","","false","","","","","","","IncludeSynonyms","","","",
                        "InsertPartitionFilter","Insert Partition Filter","bool","false","","","false","","false","","","99","","","","InsertPartitionFilter","","","",
                        "InvariantDecimalString","Invariant Decimal String","bool","False","","","false","","false","","","","","","","InvariantDecimalString","","","",
                        "Jar","Jar","string","","","","false","","false","","","","","","","Jar","","","",
                        "JavaTrustStorePassword","Java Trust Store Password","string","","","","false","","false","","","","","","","JavaTrustStorePassword","","","",
                        "JavaTrustStorePath","Java Trust Store Path","string","","","","false","","false","","","","","","","JavaTrustStorePath","","","",
                        "JavaTrustStoreProvider","Java Trust Store Provider","string","","","","false","","false","","","","","","","JavaTrustStoreProvider","","","",
                        "JavaTrustStoreType","Java Trust Store Type","string","","","","false","","false","","","","","","","JavaTrustStoreType","","","",
                        "JdbcDriverClassName","Jdbc Driver Class Name","string","","","","false","","false","","","","","","","JdbcDriverClassName","","","",
                        "JdbcURL","Jdbc URL","string","","","","false","","false","","","","","","","JdbcURL","","","",
                        "LogPrefix","Log Prefix","string","","","","false","Logging","false","","20","30","","","","LogPrefix","","","",
                        "MaxBinarySize","Max Binary Size","string","","","","false","","false","","","","","","","MaxBinarySize","","","",
                        "MaxKeyColumnSize","Max Key Column Size","string","","","","false","","false","","","","","","","MaxKeyColumnSize","","","",
                        "MaxPrecision","Max Precision","string","","","","false","","false","","","","","","","MaxPrecision","","","",
                        "MaxThreads","Max Threads","string","5","","","false","","false","","","","","","","MaxThreads","","","",
                        "MetadataBidiFormatStr","Metadata Bidi Format Str","string","","","","false","","false","","","","","","","MetadataBidiFormatStr","","","",
                        "MetadataSources","Metadata Sources","string","ALL","ALL,User","","false","","false","","","","","","","MetadataSources","","","",
                        "MinimumDateTime","Minimum Date Time","bool","","","","false","","false","","","","","","","MinimumDateTime","","","",
                        "OAuthEncryptKey","OAuth Encrypt Key","string","","","","false","OAuth","false","SENSITIVE","60","10","","","","OAuthEncryptKey","","","",
                        "OAuthRefreshContext","OAuth Refresh Context","string","","","","false","OAuth","false","","","","","true","","OAuthRefreshContext","","","",
                        "OdaDriverClass","Oda Driver Class","string","","","","false","","false","","","","","","","OdaDriverClass","","","",
                        "OdaJndiName","Oda Jndi Name","string","","","","false","","false","","","","","","","OdaJndiName","","","",
                        "OdaPassword","Oda Password","string","","","","false","","false","PASSWORD","","","","","","OdaPassword","","","",
                        "OdaPropertyConfigId","Oda Property Config Id","string","","","","false","","false","","","","","","","OdaPropertyConfigId","","","",
                        "OdaURL","Oda URL","string","","","","false","","false","","","","","","","OdaURL","","","",
                        "OdaUser","Oda User","string","","","","false","","false","","","","","","","OdaUser","","","",
                        "OEMKey","OEM Key","string","","","","false","","false","SENSITIVE","","","","","","OEMKey","","","",
                        "Password","Password","string","","","","false","","false","PASSWORD","","","","","","Password","","","",
                        "PLI","PLI","string","","","","false","","false","SENSITIVE","","","","","","PLI","","","",
                        "PreferredDateFormats","Preferred Date Formats","string","","","","false","","false","","","","","","","PreferredDateFormats","","","",
                        "PreferredTimeFormats","Preferred Time Formats","string","","","","false","","false","","","","","","","PreferredTimeFormats","","","",
                        "PreloadDataLocation","Preload Data Location","string","","","","false","","false","","","","","","FILESELECTOR","PreloadDataLocation","","","",
                        "PrettyPrint","Pretty Print","bool","False","","","false","","false","","","99","","","","PrettyPrint","","","",
                        "Prompt","Prompt","string","","","","false","","false","","","","","","","Prompt","","","",
                        "ProviderPermissions","Provider Permissions","string","All","","","false","","false","","","","","","","ProviderPermissions","","","",
                        "PWD","PWD","string","","","","false","","false","PASSWORD","","","","","","PWD","","","",
                        "Query","Query","string","","","","false","Spark","false","","2","51","","","","Query","","","",
                        "QueryCache","Query Cache","string","","","","false","Caching","false","","57","40","","","","QueryCache","","","",
                        "RemarksReporting","Remarks Reporting","string","","","","false","","false","","","","","","","RemarksReporting","","","",
                        "ReplaceInvalidDatesWithNull","Replace Invalid Dates With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidDatesWithNull","","","",
                        "ReplaceInvalidTypesWithNull","Replace Invalid Types With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidTypesWithNull","","","",
                        "ReplaceInvalidValuesWithNull","Replace Invalid Values With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidValuesWithNull","","","",
                        "ReplicateIgnoreDeletedErrors","Replicate Ignore Deleted Errors","bool","false","","","false","Caching","false","","58","40","","","","ReplicateIgnoreDeletedErrors","","","",
                        "ReplicateInterval","Replicate Interval","string","","","","false","Caching","false","","59","40","","","","ReplicateInterval","","","",
                        "ReplicateStartDate","Replicate Start Date","string","","","","false","Caching","false","","60","40","","","","ReplicateStartDate","","","",
                        "ReportMetadataExceptions","Report Metadata Exceptions","bool","False","","","false","","false","","","","","","","ReportMetadataExceptions","","","",
                        "ReturnCatalog","Return Catalog","bool","","","","false","","false","","","","","","","ReturnCatalog","","","",
                        "ReturnSchema","Return Schema","bool","","","","false","","false","","","","","","","ReturnSchema","","","",
                        "ReturnViewsAsTables","Return Views As Tables","string","","","","false","","false","","","","","","","ReturnViewsAsTables","","","",
                        "SchemaCacheDuration","Schema Cache Duration","string","3600","","","false","","false","","","","","","","SchemaCacheDuration","","","",
                        "SelectMethod","Select Method","string","","","","false","","false","","","","","","","SelectMethod","","","",
                        "Serialization.Format","Serialization.Format","string","","","","false","Spark","false","","4","51","","","","Serialization.Format","","","",
                        "SetBigStringTryClob","Set Big String Try Clob","bool","","","","false","","false","","","","","","","SetBigStringTryClob","","","",
                        "SQLDBMSName","SQLDBMS Name","string","","","","false","","false","","","","","","","SQLDBMSName","","","",
                        "SSLCert","SSL Cert","string","","","","false","","false","SENSITIVE","","","","","MULTILINE","SSLCert","","","",
                        "StreamBatchSize","Stream Batch Size","string","2621440","","","false","","false","","","99","","","","StreamBatchSize","","","",
                        "SupportAccessLinkedMode","Support Access Linked Mode","bool","True","","","false","","false","","","","","","","SupportAccessLinkedMode","","","",
                        "SupportEnhancedSQL","Support Enhanced SQL","bool","true","","","false","","false","","","99","","","","SupportEnhancedSQL","","","",
                        "SupportNativeDataType","Support Native Data Type","bool","False","","","false","","false","","","","","","","SupportNativeDataType","","","",
                        "SupportsCatalogsInTableDefinitions","Supports Catalogs In Table Definitions","bool","False","","","false","","false","","","","","","","SupportsCatalogsInTableDefinitions","","","",
                        "SupportsSchemasInTableDefinitions","Supports Schemas In Table Definitions","bool","False","","","false","","false","","","","","","","SupportsSchemasInTableDefinitions","","","",
                        "SupportUnboundedColumns","Support Unbounded Columns","bool","false","","","false","","false","","","99","","","","SupportUnboundedColumns","","","",
                        "TestPooledConnection","Test Pooled Connection","bool","false","","","false","","false","","","99","","","","TestPooledConnection","","","",
                        "ThrowsKeyNotFound","Throws Key Not Found","bool","","","","false","","false","","","","","","","ThrowsKeyNotFound","","","",
                        "TimeStringFormat","Time String Format","string","","","","false","","false","","","","","","","TimeStringFormat","","","",
                        "TokenStoreContext","Token Store Context","string","","","","false","OAuth","false","","","","","","","TokenStoreContext","","","",
                        "TransactionAsBatch","Transaction As Batch","bool","false","","","false","","false","","","","","","","TransactionAsBatch","","","",
                        "UID","UID","string","","","","false","","false","","","","","","","UID","","","",
                        "UnnestArrays","Unnest Arrays","string","None","None,Metadata,Data","","false","","false","","","99","","","","UnnestArrays","","","",
                        "URL","URL","string","","","","false","Authentication","false","","1","1","","","","URL","","","",
                        "UseCacheInAccessLinkedMode","Use Cache In Access Linked Mode","string","","","","false","","false","","","","","","","UseCacheInAccessLinkedMode","","","",
                        "UseColumnLabelAsColumnName","Use Column Label As Column Name","bool","false","","","false","","false","","","","","","","UseColumnLabelAsColumnName","","","",
                        "UseInternalSecurityAPI","Use Internal Security API","bool","","","","false","","false","","","","","","","UseInternalSecurityAPI","","","",
                        "UsePlatformSSLValidator","Use Platform SSL Validator","bool","","","","false","","false","","","","","","","UsePlatformSSLValidator","","","",
                        "User","User","string","","","","false","","false","","","","","","","User","","","",
                        "UserAgent","User Agent","string","","","","false","","false","","","","","","","UserAgent","","","",
                        "Username","Username","string","","","","false","","false","","","","","","","Username","","","",
                        "UserViewsSchemaName","User Views Schema Name","string","","","","false","","false","","","","","","","UserViewsSchemaName","","","",
                        "UseStreamingInserts","Use Streaming Inserts","bool","True","","","false","","false","","","99","","","","UseStreamingInserts","","","",
                        "ValidateStoredProcedureParameters","Validate Stored Procedure Parameters","bool","False","","","false","","false","","","","","","","ValidateStoredProcedureParameters","","","",
                        "WebServerTimeout","Web Server Timeout","int","120","","","false","OAuth","false","","","","","","","WebServerTimeout","","",""
                    };
            }
            // Returns the cached array itself rather than a copy. Two calls on the same instance
            // yield the identical object, and the table is built at most once per instance through
            // the null check above.
            return this._connectionStringProps;
    }

    /// <summary>
    /// Does no work, so creating an instance allocates nothing beyond the object. The large table
    /// is deferred until GetSettingsTable is first called.
    /// </summary>
    public BigQuerySettingsCatalog()
    {
    }

    /// <summary>
    /// Created during static initialization of the class and reached as
    /// BigQuerySettingsCatalog.Instance. Because it is a public, non-readonly field, other code can
    /// assign a different object to it. Callers that go through it share one cached table, while a
    /// separately constructed instance would build its own array on its first call.
    /// </summary>
    public static BigQuerySettingsCatalog Instance = new BigQuerySettingsCatalog();

}
}
