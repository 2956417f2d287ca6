/*
 * Builds and hands out a fixed catalog of connection properties as one flat string array, in which
 * each property takes 19 consecutive slots. Slots 0 to 7 and 10 to 12 carry name, short
 * description, type, default, allowed values, long description, required flag, category, ordinal
 * position, hierarchy position and parent condition; the other slots hold further per-property
 * markers. The array is built on the first call to GetPropertyTable, cached in an instance field
 * and returned as the same reference afterwards. A shared static Instance lets callers reach one
 * cached table without building their own.
 */
using System;
using System.Collections.Generic;

namespace DataProviders
{
	/// <summary>
	/// Has no state besides the cached array, so one instance serves any number of readers. Each
	/// record is read by offset: for the fourth record, AuthScheme, the base is 3 × 19 = 57, the
	/// name is at 57, the default "PersonalAccessToken" is at 60, and the allowed values are at 61.
	/// </summary>
	internal sealed class ConnectionPropertyCatalog3 : IItemSource
	{
        /// <summary>
        /// Null until GetPropertyTable first runs, and after that the one array every call returns.
        /// Nothing else in this class writes it. Its contents depend on a fixed stride of 19
        /// strings per record. If any record is added with more or fewer than 19 strings, every
        /// later record shifts, and its name lands in a description or flag slot.
        /// </summary>
        private string[] metadata;

		/// <summary>
		/// Takes no arguments and does no work. The table is not built here but on the first call
		/// to GetPropertyTable, so making an instance stays cheap. Instances made through this
		/// constructor are separate from Instance, and each one caches its own array.
		/// </summary>
		public ConnectionPropertyCatalog3() { }

        /// <summary>
        /// Created when the type is first initialised, with an empty cache like any other instance.
        /// Code that goes through this field shares one cached array, so the table is built at most
        /// once for those callers instead of once per new object.
        /// </summary>
        public static ConnectionPropertyCatalog3 Instance = new ConnectionPropertyCatalog3();

		/// <summary>
		/// Returns the catalog as a flat array of strings rather than typed records, so every value
		/// is text. Numbers appear as "300" or "-1", boolean defaults as both "True" and "false",
		/// and some boolean defaults are empty. Lists such as allowed values are single
		/// comma-separated strings; for example, the AuthScheme values string splits into six
		/// scheme names. Callers get the cached array itself, so any change a caller makes to an
		/// element is seen by every later caller of this instance.
		/// </summary>
		public string[] GetPropertyTable()
		{
            // Lazy initialisation: the large literal below is built only when the field is still
            // null. Every later call skips straight to the return and gets the same array, with no
            // rebuild and no copy.
            if (metadata == null)
            {
                // Record layout, slot by slot. Slot 8 is "true" for the records that come before
                // AutoCache and "false" from AutoCache onward. Slot 9 is empty, "SENSITIVE" or
                // "PASSWORD". Slot 12, the parent, takes the form Name=v1,v2; for example, Token
                // carries "AuthScheme=PersonalAccessToken,Basic". Slot 15 repeats the name. Slot
                // 16 is empty or one of two marker words, and slot 17 sometimes holds a sample
                // value such as a host name. Records that leave the ordinal or hierarchy slots
                // empty carry no position.
                metadata = new string[] {	
	                  "AllowPreparedStatement"  // NAME
	                , "Allow Prepared Statement"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Prepare a query statement before its execution."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AllowPreparedStatement"
	                , ""
	                , ""
	                , ""


	                , "ApplicationName"  // NAME
	                , "Application Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The application name connection string property expresses the HTTP User-Agent."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ApplicationName"
	                , ""
	                , ""
	                , ""


	                , "AsyncQueryTimeout"  // NAME
	                , "Async Query Timeout"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "300"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The timeout for asynchronous requests issued by the provider to download large result sets."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AsyncQueryTimeout"
	                , ""
	                , ""
	                , ""


	                , "AuthScheme"  // NAME
	                , "Auth Scheme"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "PersonalAccessToken"  // DEFAULTVALUE
	                , "PersonalAccessToken,Basic,OAuthU2M,OAuthM2M,AzureServicePrincipal,AzureAD"  // VALUES
	                , "The authentication scheme used. Accepted entries are PersonalAccessToken, Basic, OAuthU2M, AzureServicePrincipal and AzureAD."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AuthScheme"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "AWSAccessKey"  // NAME
	                , "AWS Access Key"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies your AWS account access key. This value is accessible from your AWS security credentials page."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AWS Authentication"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "5"  // ORDINALPOSITION
	                , "3"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AWSAccessKey"
	                , ""
	                , ""
	                , ""


	                , "AWSRegion"  // NAME
	                , "AWS Region"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "NORTHERNVIRGINIA"  // DEFAULTVALUE
	                , "OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST"  // VALUES
	                , "The hosting region for your Amazon Web Services."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AWS Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "20"  // ORDINALPOSITION
	                , "3"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AWSRegion"
	                , ""
	                , ""
	                , ""


	                , "AWSS3Bucket"  // NAME
	                , "AWSS3 Bucket"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The name of your AWS S3 bucket."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AWS Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "60"  // ORDINALPOSITION
	                , "3"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AWSS3Bucket"
	                , ""
	                , ""
	                , ""


	                , "AWSSecretKey"  // NAME
	                , "AWS Secret Key"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Your AWS account secret key. This value is accessible from your AWS security credentials page."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AWS Authentication"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "6"  // ORDINALPOSITION
	                , "3"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AWSSecretKey"
	                , ""
	                , ""
	                , ""


	                , "AzureAccessKey"  // NAME
	                , "Azure Access Key"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The storage key associated with your Azure account."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Azure Authentication"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "10"  // ORDINALPOSITION
	                , "4"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AzureAccessKey"
	                , ""
	                , ""
	                , ""


	                , "AzureBlobContainer"  // NAME
	                , "Azure Blob Container"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The name of your Azure Blob storage container."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Azure Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "35"  // ORDINALPOSITION
	                , "4"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AzureBlobContainer"
	                , ""
	                , ""
	                , ""


	                , "AzureClientId"  // NAME
	                , "Azure Client Id"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The application(client) id of your Microsoft Azure Active Directory application."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AzureServicePrincipal Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "12"  // ORDINALPOSITION
	                , "6"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureServicePrincipal"  // PARENT
	                , ""
	                , ""
	                , "AzureClientId"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "AzureClientSecret"  // NAME
	                , "Azure Client Secret"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The application(client) secret of your Microsoft Azure Active Directory application."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AzureServicePrincipal Authentication"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "13"  // ORDINALPOSITION
	                , "6"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureServicePrincipal"  // PARENT
	                , ""
	                , ""
	                , "AzureClientSecret"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "AzureStorageAccount"  // NAME
	                , "Azure Storage Account"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The name of your Azure storage account."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Azure Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "4"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AzureStorageAccount"
	                , ""
	                , ""
	                , ""


	                , "AzureTenant"  // NAME
	                , "Azure Tenant"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Identifies the Databricks tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional)."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Azure Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "20"  // ORDINALPOSITION
	                , "4"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureAD"  // PARENT
	                , ""
	                , ""
	                , "AzureTenant"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "AzureTenantId"  // NAME
	                , "Azure Tenant Id"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The Tenant id of your Microsoft Azure Active Directory."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AzureServicePrincipal Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "11"  // ORDINALPOSITION
	                , "6"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureServicePrincipal"  // PARENT
	                , ""
	                , ""
	                , "AzureTenantId"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "BrowsableSchemas"  // NAME
	                , "Browsable Schemas"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC ."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Schema"  // CATEGORY
	                , "true"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "35"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "BrowsableSchemas"
	                , ""
	                , ""
	                , ""


	                , "Catalog"  // NAME
	                , "Catalog"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "hive_metastore"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The default catalog name."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Schema"  // CATEGORY
	                , "true"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "35"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Catalog"
	                , ""
	                , ""
	                , ""


	                , "CheckSQLWarehouseAvailability"  // NAME
	                , "Check SQL Warehouse Availability"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option specifies whether to check if the Databricks SQL Warehouse is up."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "11"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CheckSQLWarehouseAvailability"
	                , ""
	                , ""
	                , ""


	                , "CloudStorageType"  // NAME
	                , "Cloud Storage Type"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "DBFS"  // DEFAULTVALUE
	                , "DBFS,Azure Blob storage,AWS S3"  // VALUES
	                , "Determine which cloud storage service will be used."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CloudStorageType"
	                , ""
	                , ""
	                , ""


	                , "ConnectRetryWaitTime"  // NAME
	                , "Connect Retry Wait Time"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "60"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This property specifies the number of seconds to wait prior to retrying a connection request."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , "9"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ConnectRetryWaitTime"
	                , ""
	                , ""
	                , ""


	                , "Database"  // NAME
	                , "Database"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The name of the Databricks database."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "10"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Database"
	                , "UnRequiredBasic"
	                , ""
	                , ""


	                , "DatabricksAccountId"  // NAME
	                , "Databricks Account Id"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The Databricks account ID."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "true"
	                , ""
	                , "71"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "OAuthLevel=AccountLevel"  // PARENT
	                , ""
	                , ""
	                , "DatabricksAccountId"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "DefaultColumnSize"  // NAME
	                , "Default Column Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "1048576"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Sets the default length of a string field for a provider."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DefaultColumnSize"
	                , ""
	                , ""
	                , ""


	                , "DescribeCommand"  // NAME
	                , "Describe Command"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "DESCRIBE"  // DEFAULTVALUE
	                , "DESCRIBE,DESC"  // VALUES
	                , "The describe command used to communicate with the Hive server. Accepted entries are DESCRIBE and DESC."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DescribeCommand"
	                , ""
	                , ""
	                , ""


	                , "DetectView"  // NAME
	                , "Detect View"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies whether to use DESCRIBE FORMATTED ... to detect the specified table is view or not."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DetectView"
	                , ""
	                , ""
	                , ""


	                , "FirewallPassword"  // NAME
	                , "Firewall Password"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the password of the user account authenticating to a proxy-based firewall."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Firewall"  // CATEGORY
	                , "true"
	                , "PASSWORD"
	                , "5"  // ORDINALPOSITION
	                , "25"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FirewallPassword"
	                , ""
	                , ""
	                , ""


	                , "FirewallPort"  // NAME
	                , "Firewall Port"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "0"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the TCP port to be used for a proxy-based firewall."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Firewall"  // CATEGORY
	                , "true"
	                , ""
	                , "3"  // ORDINALPOSITION
	                , "25"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FirewallPort"
	                , ""
	                , ""
	                , ""


	                , "FirewallServer"  // NAME
	                , "Firewall Server"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Firewall"  // CATEGORY
	                , "true"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "25"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FirewallServer"
	                , ""
	                , ""
	                , ""


	                , "FirewallType"  // NAME
	                , "Firewall Type"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "NONE"  // DEFAULTVALUE
	                , "NONE,TUNNEL,SOCKS4,SOCKS5"  // VALUES
	                , "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Firewall"  // CATEGORY
	                , "true"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "25"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FirewallType"
	                , ""
	                , ""
	                , ""


	                , "FirewallUser"  // NAME
	                , "Firewall User"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Identifies the user ID of the account authenticating to a proxy-based firewall."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Firewall"  // CATEGORY
	                , "true"
	                , ""
	                , "4"  // ORDINALPOSITION
	                , "25"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FirewallUser"
	                , ""
	                , ""
	                , ""


	                , "HTTPPath"  // NAME
	                , "HTTP Path"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The path component of the URL endpoint."  // DESCRIPTION
	                , "true"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "11"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "HTTPPath"
	                , "RequiredBasic"
	                , "sql/protocolv1/o/123456789/1234-123456-1ab2cdef"
	                , ""


	                , "Location"  // NAME
	                , "Location"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Schema"  // CATEGORY
	                , "true"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "35"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "DEFAULT FOLDERSELECTOR"
	                , "Location"
	                , ""
	                , ""
	                , ""


	                , "LogModules"  // NAME
	                , "Log Modules"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Logging"  // CATEGORY
	                , "true"
	                , ""
	                , "6"  // ORDINALPOSITION
	                , "30"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "LogModules"
	                , ""
	                , ""
	                , ""


	                , "MaxRows"  // NAME
	                , "Max Rows"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "-1"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the maximum rows returned for queries without aggregation or GROUP BY."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxRows"
	                , ""
	                , ""
	                , ""


	                , "OAuthClientId"  // NAME
	                , "OAuth Client Id"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "true"
	                , ""
	                , "3"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureAD,OAuthM2M"  // PARENT
	                , ""
	                , "OAUTHFIELD UNREQUIREDSOLVOMEX"
	                , "OAuthClientId"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "OAuthClientSecret"  // NAME
	                , "OAuth Client Secret"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "4"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuthM2M"  // PARENT
	                , ""
	                , "OAUTHFIELD UNREQUIREDSOLVOMEX"
	                , "OAuthClientSecret"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "OAuthLevel"  // NAME
	                , "OAuth Level"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "WorkspaceLevel"  // DEFAULTVALUE
	                , "WorkspaceLevel,AccountLevel"  // VALUES
	                , "You can generate an access token at either the Databricks account level or workspace level."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "true"
	                , ""
	                , "70"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuthU2M,OAuthM2M"  // PARENT
	                , ""
	                , ""
	                , "OAuthLevel"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "Other"  // NAME
	                , "Other"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Other"
	                , ""
	                , ""
	                , ""


	                , "PrimaryKeyIdentifiers"  // NAME
	                , "Primary Key Identifiers"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Set this property to define primary keys."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Schema"  // CATEGORY
	                , "true"
	                , ""
	                , "7"  // ORDINALPOSITION
	                , "35"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PrimaryKeyIdentifiers"
	                , ""
	                , ""
	                , ""


	                , "ProtocolVersion"  // NAME
	                , "Protocol Version"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "8"  // DEFAULTVALUE
	                , "1,2,3,4,5,6,7,8"  // VALUES
	                , "The Protocol Version used to authenticate with Databricks."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "7"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProtocolVersion"
	                , ""
	                , ""
	                , ""


	                , "ProxyAuthScheme"  // NAME
	                , "Proxy Auth Scheme"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "BASIC"  // DEFAULTVALUE
	                , "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"  // VALUES
	                , "Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "4"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyAuthScheme"
	                , ""
	                , ""
	                , ""


	                , "ProxyAutoDetect"  // NAME
	                , "Proxy Auto Detect"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyAutoDetect"
	                , ""
	                , ""
	                , ""


	                , "ProxyExceptions"  // NAME
	                , "Proxy Exceptions"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "10"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyExceptions"
	                , ""
	                , ""
	                , ""


	                , "ProxyPassword"  // NAME
	                , "Proxy Password"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The password associated with the user specified in the ProxyUser connection property."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , "PASSWORD"
	                , "6"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyPassword"
	                , ""
	                , ""
	                , ""


	                , "ProxyPort"  // NAME
	                , "Proxy Port"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "80"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "3"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyPort"
	                , ""
	                , ""
	                , ""


	                , "ProxyServer"  // NAME
	                , "Proxy Server"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The hostname or IP address of the proxy server that you want to route HTTP traffic through."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyServer"
	                , ""
	                , ""
	                , ""


	                , "ProxySSLType"  // NAME
	                , "Proxy SSL Type"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "AUTO"  // DEFAULTVALUE
	                , "AUTO,ALWAYS,NEVER,TUNNEL"  // VALUES
	                , "The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "7"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxySSLType"
	                , ""
	                , ""
	                , ""


	                , "ProxyUser"  // NAME
	                , "Proxy User"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The username of a user account registered with the proxy server specified in the ProxyServer connection property."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Proxy"  // CATEGORY
	                , "true"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "26"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProxyUser"
	                , ""
	                , ""
	                , ""


	                , "PseudoColumns"  // NAME
	                , "Pseudo Columns"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PseudoColumns"
	                , ""
	                , ""
	                , ""


	                , "QueryAllMetadata"  // NAME
	                , "Query All Metadata"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option controls whether to query all catalogs and schemas/databases or only specified ones. The default catalog is specified by the property Catalog . The default schema/database is specified by the property Database ."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "10"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "QueryAllMetadata"
	                , ""
	                , ""
	                , ""


	                , "QueryPassthrough"  // NAME
	                , "Query Passthrough"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option passes the query to the Databricks server as is."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "QueryPassthrough"
	                , ""
	                , ""
	                , ""


	                , "QueryTableDetails"  // NAME
	                , "Query Table Details"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies whether to use DESCRIBE FORMATTED ... to query detailed table information. If set to True, the query runs for a long time."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "4"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "QueryTableDetails"
	                , ""
	                , ""
	                , ""


	                , "Server"  // NAME
	                , "Server"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The host name or IP address of the server hosting the Databricks database."  // DESCRIPTION
	                , "true"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Server"
	                , "RequiredBasic"
	                , "acme.cloud.databricks.com"
	                , ""


	                , "ServerConfigurations"  // NAME
	                , "Server Configurations"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "A name-value list of server configuration variables to override the server defaults."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ServerConfigurations"
	                , ""
	                , ""
	                , ""


	                , "ServerTimeZone"  // NAME
	                , "Server Time Zone"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "UTC"  // DEFAULTVALUE
	                , "UTC,LOCAL"  // VALUES
	                , "Determine how to interpret datetime values \u200B\u200Bfrom the server."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ServerTimeZone"
	                , ""
	                , ""
	                , ""


	                , "SSLClientCert"  // NAME
	                , "SSL Client Cert"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "SSL"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "1"  // ORDINALPOSITION
	                , "20"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "MULTILINE"
	                , "SSLClientCert"
	                , ""
	                , ""
	                , ""


	                , "SSLClientCertPassword"  // NAME
	                , "SSL Client Cert Password"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "SSL"  // CATEGORY
	                , "true"
	                , "PASSWORD"
	                , "3"  // ORDINALPOSITION
	                , "20"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SSLClientCertPassword"
	                , ""
	                , ""
	                , ""


	                , "SSLClientCertSubject"  // NAME
	                , "SSL Client Cert Subject"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "*"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "SSL"  // CATEGORY
	                , "true"
	                , ""
	                , "4"  // ORDINALPOSITION
	                , "20"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SSLClientCertSubject"
	                , ""
	                , ""
	                , ""


	                , "SSLClientCertType"  // NAME
	                , "SSL Client Cert Type"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "USER"  // DEFAULTVALUE
	                , "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB"  // VALUES
	                , "Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "SSL"  // CATEGORY
	                , "true"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "20"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SSLClientCertType"
	                , ""
	                , ""
	                , ""


	                , "SSLServerCert"  // NAME
	                , "SSL Server Cert"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the certificate to be accepted from the server when connecting using TLS/SSL."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "SSL"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "11"  // ORDINALPOSITION
	                , "20"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "MULTILINE"
	                , "SSLServerCert"
	                , ""
	                , ""
	                , ""


	                , "StoreTableInCloud"  // NAME
	                , "Store Table In Cloud"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option specifies whether Databricks server will create and save tables in cloud storage."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "3"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "StoreTableInCloud"
	                , ""
	                , ""
	                , ""


	                , "Tables"  // NAME
	                , "Tables"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC ."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Schema"  // CATEGORY
	                , "true"
	                , ""
	                , "3"  // ORDINALPOSITION
	                , "35"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Tables"
	                , ""
	                , ""
	                , ""


	                , "Timeout"  // NAME
	                , "Timeout"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "60"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "DRAVERABASIC"
	                , "Timeout"
	                , ""
	                , ""
	                , ""


	                , "Token"  // NAME
	                , "Token"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The token used to access the Databricks server."  // DESCRIPTION
	                , "true"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , "SENSITIVE"
	                , "20"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , "AuthScheme=PersonalAccessToken,Basic"  // PARENT
	                , ""
	                , ""
	                , "Token"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "UseCloudFetch"  // NAME
	                , "Use Cloud Fetch"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option specifies whether to use CloudFetch to improve query efficiency when the data volume of the table is large."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "7"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseCloudFetch"
	                , ""
	                , ""
	                , ""


	                , "UseDescTableQuery"  // NAME
	                , "Use Desc Table Query"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API.The GetColumns Thrift API works for the Apache Spark 3.0.0 or later."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseDescTableQuery"
	                , ""
	                , ""
	                , ""


	                , "UseInsertSelectSyntax"  // NAME
	                , "Use Insert Select Syntax"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "DEPRECATED. This property is no longer supported, and should not be used. It will be removed in a future release."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseInsertSelectSyntax"
	                , ""
	                , ""
	                , ""


	                , "UseLegacyDataModel"  // NAME
	                , "Use Legacy Data Model"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option specifies whether to support Unity Catalog."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "8"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseLegacyDataModel"
	                , ""
	                , ""
	                , ""


	                , "User"  // NAME
	                , "User"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "The username used to authenticate with Databricks."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "true"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , "AuthScheme=Basic"  // PARENT
	                , ""
	                , ""
	                , "User"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "UserDefinedViews"  // NAME
	                , "User Defined Views"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "true"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UserDefinedViews"
	                , ""
	                , ""
	                , ""


	                , "UseUploadApi"  // NAME
	                , "Use Upload Api"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , "This option specifies whether the Databricks Upload API will be used when executing Bulk INSERT operations."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "true"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseUploadApi"
	                , ""
	                , ""
	                , ""


	                , "Views"  // NAME
	                , "Views"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC ."  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Schema"  // CATEGORY
	                , "true"
	                , ""
	                , "4"  // ORDINALPOSITION
	                , "35"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Views"
	                , ""
	                , ""
	                , ""


	                , "AutoCache"  // NAME
	                , "Auto Cache"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AutoCache"
	                , ""
	                , ""
	                , ""


	                , "BatchSize"  // NAME
	                , "Batch Size"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "0"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "BatchSize"
	                , ""
	                , ""
	                , ""


	                , "CacheConnection"  // NAME
	                , "Cache Connection"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheConnection"
	                , ""
	                , ""
	                , ""


	                , "CacheLocation"  // NAME
	                , "Cache Location"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "10"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "FOLDERSELECTOR"
	                , "CacheLocation"
	                , ""
	                , ""
	                , ""


	                , "CacheMetadata"  // NAME
	                , "Cache Metadata"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "20"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheMetadata"
	                , ""
	                , ""
	                , ""


	                , "CacheProvider"  // NAME
	                , "Cache Provider"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheProvider"
	                , ""
	                , ""
	                , ""


	                , "CacheTolerance"  // NAME
	                , "Cache Tolerance"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "600"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "15"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheTolerance"
	                , ""
	                , ""
	                , ""


	                , "CallbackURL"  // NAME
	                , "Callback URL"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , "15"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureAD"  // PARENT
	                , ""
	                , ""
	                , "CallbackURL"
	                , "RequiredBasic"
	                , ""
	                , ""


	                , "InitiateOAuth"  // NAME
	                , "Initiate OAuth"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "OFF"  // DEFAULTVALUE
	                , "OFF,REFRESH,GETANDREFRESH"  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , ""
	                , ""
	                , "InitiateOAuth"
	                , ""
	                , ""
	                , ""


	                , "Logfile"  // NAME
	                , "Logfile"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Logging"  // CATEGORY
	                , "false"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "30"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "FILESELECTOR"
	                , "Logfile"
	                , ""
	                , ""
	                , ""


	                , "MaxLogFileCount"  // NAME
	                , "Max Log File Count"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "-1"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Logging"  // CATEGORY
	                , "false"
	                , ""
	                , "11"  // ORDINALPOSITION
	                , "30"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxLogFileCount"
	                , ""
	                , ""
	                , ""


	                , "MaxLogFileSize"  // NAME
	                , "Max Log File Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "100MB"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Logging"  // CATEGORY
	                , "false"
	                , ""
	                , "10"  // ORDINALPOSITION
	                , "30"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxLogFileSize"
	                , ""
	                , ""
	                , ""


	                , "OAuthAccessToken"  // NAME
	                , "OAuth Access Token"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , "5"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "InitiateOAuth=REFRESH,OFF"  // PARENT
	                , "true"
	                , "OAUTHREQ UNREQUIREDSOLVOMEX"
	                , "OAuthAccessToken"
	                , ""
	                , ""
	                , "false"


	                , "OAuthExpiresIn"  // NAME
	                , "OAuth Expires In"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , "37"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , "true"
	                , "UNREQUIREDSOLVOMEX"
	                , "OAuthExpiresIn"
	                , ""
	                , ""
	                , "false"


	                , "OAuthRefreshToken"  // NAME
	                , "OAuth Refresh Token"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , "36"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , "true"
	                , "UNREQUIREDSOLVOMEX"
	                , "OAuthRefreshToken"
	                , ""
	                , ""
	                , "false"


	                , "OAuthSettingsLocation"  // NAME
	                , "OAuth Settings Location"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , "10"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , ""
	                , "FILESELECTOR"
	                , "OAuthSettingsLocation"
	                , ""
	                , ""
	                , ""


	                , "OAuthTokenTimestamp"  // NAME
	                , "OAuth Token Timestamp"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , "40"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , "true"
	                , "UNREQUIREDSOLVOMEX"
	                , "OAuthTokenTimestamp"
	                , ""
	                , ""
	                , ""


	                , "OAuthVerifier"  // NAME
	                , "OAuth Verifier"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , "30"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , ""
	                , ""
	                , "OAuthVerifier"
	                , ""
	                , ""
	                , "false"


	                , "Offline"  // NAME
	                , "Offline"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "16"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Offline"
	                , ""
	                , ""
	                , ""


	                , "PoolIdleTimeout"  // NAME
	                , "Pool Idle Timeout"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "60"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PoolIdleTimeout"
	                , ""
	                , ""
	                , ""


	                , "PoolMaxSize"  // NAME
	                , "Pool Max Size"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "100"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PoolMaxSize"
	                , ""
	                , ""
	                , ""


	                , "PoolMinSize"  // NAME
	                , "Pool Min Size"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "1"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PoolMinSize"
	                , ""
	                , ""
	                , ""


	                , "PoolWaitTime"  // NAME
	                , "Pool Wait Time"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "60"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PoolWaitTime"
	                , ""
	                , ""
	                , ""


	                , "Readonly"  // NAME
	                , "Readonly"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Readonly"
	                , ""
	                , ""
	                , ""


	                , "RTK"  // NAME
	                , "RTK"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "RTK"
	                , ""
	                , ""
	                , ""


	                , "Verbosity"  // NAME
	                , "Verbosity"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "1"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Logging"  // CATEGORY
	                , "false"
	                , ""
	                , "5"  // ORDINALPOSITION
	                , "30"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Verbosity"
	                , ""
	                , ""
	                , ""


	                , "AllowNormalizeBitAsBool"  // NAME
	                , "Allow Normalize Bit As Bool"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AllowNormalizeBitAsBool"
	                , ""
	                , ""
	                , ""


	                , "AllowReadOnlyColumnsInUpdate"  // NAME
	                , "Allow Read Only Columns In Update"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AllowReadOnlyColumnsInUpdate"
	                , ""
	                , ""
	                , ""


	                , "AppendZeroSuffixToDecimal"  // NAME
	                , "Append Zero Suffix To Decimal"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "AppendZeroSuffixToDecimal"
	                , ""
	                , ""
	                , ""


	                , "AzureResourceGroup"  // NAME
	                , "Azure Resource Group"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AzureServicePrincipal Authentication"  // CATEGORY
	                , "false"
	                , ""
	                , "15"  // ORDINALPOSITION
	                , "6"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureServicePrincipal"  // PARENT
	                , ""
	                , ""
	                , "AzureResourceGroup"
	                , ""
	                , ""
	                , ""


	                , "AzureSubscriptionId"  // NAME
	                , "Azure Subscription Id"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AzureServicePrincipal Authentication"  // CATEGORY
	                , "false"
	                , ""
	                , "14"  // ORDINALPOSITION
	                , "6"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureServicePrincipal"  // PARENT
	                , ""
	                , ""
	                , "AzureSubscriptionId"
	                , ""
	                , ""
	                , ""


	                , "AzureWorkspace"  // NAME
	                , "Azure Workspace"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "AzureServicePrincipal Authentication"  // CATEGORY
	                , "false"
	                , ""
	                , "16"  // ORDINALPOSITION
	                , "6"  // HIERARCHYPOSITION
	                , "AuthScheme=AzureServicePrincipal"  // PARENT
	                , ""
	                , ""
	                , "AzureWorkspace"
	                , ""
	                , ""
	                , ""


	                , "BooleanAsBit"  // NAME
	                , "Boolean As Bit"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "BooleanAsBit"
	                , ""
	                , ""
	                , ""


	                , "BooleanColumnSize"  // NAME
	                , "Boolean Column Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "BooleanColumnSize"
	                , ""
	                , ""
	                , ""


	                , "CacheCommandTimeout"  // NAME
	                , "Cache Command Timeout"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "300"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "50"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheCommandTimeout"
	                , ""
	                , ""
	                , ""


	                , "CacheDbHasPoolingEnabled"  // NAME
	                , "Cache Db Has Pooling Enabled"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheDbHasPoolingEnabled"
	                , ""
	                , ""
	                , ""


	                , "CacheOptions"  // NAME
	                , "Cache Options"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "53"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheOptions"
	                , ""
	                , ""
	                , ""


	                , "CacheSchema"  // NAME
	                , "Cache Schema"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "25"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheSchema"
	                , ""
	                , ""
	                , ""


	                , "CacheStatusConnection"  // NAME
	                , "Cache Status Connection"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "54"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheStatusConnection"
	                , ""
	                , ""
	                , ""


	                , "CacheStatusProvider"  // NAME
	                , "Cache Status Provider"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "55"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheStatusProvider"
	                , ""
	                , ""
	                , ""


	                , "CacheTransactionSize"  // NAME
	                , "Cache Transaction Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "56"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CacheTransactionSize"
	                , ""
	                , ""
	                , ""


	                , "Charset"  // NAME
	                , "Charset"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Charset"
	                , ""
	                , ""
	                , ""


	                , "CheckPromptMode"  // NAME
	                , "Check Prompt Mode"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CheckPromptMode"
	                , ""
	                , ""
	                , ""


	                , "Class"  // NAME
	                , "Class"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Class"
	                , ""
	                , ""
	                , ""


	                , "ClientCulture"  // NAME
	                , "Client Culture"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ClientCulture"
	                , ""
	                , ""
	                , ""


	                , "ConnectTimeout"  // NAME
	                , "Connect Timeout"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ConnectTimeout"
	                , ""
	                , ""
	                , ""


	                , "ContentBidiFormatStr"  // NAME
	                , "Content Bidi Format Str"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ContentBidiFormatStr"
	                , ""
	                , ""
	                , ""


	                , "ConvertDatetimeToGMT"  // NAME
	                , "Convert Datetime To GMT"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ConvertDatetimeToGMT"
	                , ""
	                , ""
	                , ""


	                , "Culture"  // NAME
	                , "Culture"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Culture"
	                , ""
	                , ""
	                , ""


	                , "CustomizedDefaultCatalogName"  // NAME
	                , "Customized Default Catalog Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CustomizedDefaultCatalogName"
	                , ""
	                , ""
	                , ""


	                , "CustomizedDefaultSchemaName"  // NAME
	                , "Customized Default Schema Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CustomizedDefaultSchemaName"
	                , ""
	                , ""
	                , ""


	                , "CustomizedLog"  // NAME
	                , "Customized Log"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "CustomizedLog"
	                , ""
	                , ""
	                , ""


	                , "DateStringFormat"  // NAME
	                , "Date String Format"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DateStringFormat"
	                , ""
	                , ""
	                , ""


	                , "DateTimeStringFormat"  // NAME
	                , "Date Time String Format"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DateTimeStringFormat"
	                , ""
	                , ""
	                , ""


	                , "DbTable"  // NAME
	                , "Db Table"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Spark"  // CATEGORY
	                , "false"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "51"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DbTable"
	                , ""
	                , ""
	                , ""


	                , "DefaultBinarySize"  // NAME
	                , "Default Binary Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DefaultBinarySize"
	                , ""
	                , ""
	                , ""


	                , "DefaultDecimalPrecision"  // NAME
	                , "Default Decimal Precision"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DefaultDecimalPrecision"
	                , ""
	                , ""
	                , ""


	                , "DefaultDecimalScale"  // NAME
	                , "Default Decimal Scale"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DefaultDecimalScale"
	                , ""
	                , ""
	                , ""


	                , "DefaultLongVarcharColumnSize"  // NAME
	                , "Default Long Varchar Column Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DefaultLongVarcharColumnSize"
	                , ""
	                , ""
	                , ""


	                , "DefaultTimestampScale"  // NAME
	                , "Default Timestamp Scale"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DefaultTimestampScale"
	                , ""
	                , ""
	                , ""


	                , "DeleteDataOnDrop"  // NAME
	                , "Delete Data On Drop"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "false"
	                , ""
	                , "6"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DeleteDataOnDrop"
	                , ""
	                , ""
	                , ""


	                , "DisableTelemetry"  // NAME
	                , "Disable Telemetry"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DisableTelemetry"
	                , ""
	                , ""
	                , ""


	                , "Driver"  // NAME
	                , "Driver"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Driver"
	                , ""
	                , ""
	                , ""


	                , "DriverConfigOnly"  // NAME
	                , "Driver Config Only"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "DriverConfigOnly"
	                , ""
	                , ""
	                , ""


	                , "EmptyDateValue"  // NAME
	                , "Empty Date Value"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EmptyDateValue"
	                , ""
	                , ""
	                , ""


	                , "EnabledScriptTypes"  // NAME
	                , "Enabled Script Types"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EnabledScriptTypes"
	                , ""
	                , ""
	                , ""


	                , "EnableExecSpSchemaOnlyQuery"  // NAME
	                , "Enable Exec Sp Schema Only Query"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EnableExecSpSchemaOnlyQuery"
	                , ""
	                , ""
	                , ""


	                , "EnableLooseCriteriaEvaluation"  // NAME
	                , "Enable Loose Criteria Evaluation"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EnableLooseCriteriaEvaluation"
	                , ""
	                , ""
	                , ""


	                , "EnableMultipeSyncs"  // NAME
	                , "Enable Multipe Syncs"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EnableMultipeSyncs"
	                , ""
	                , ""
	                , ""


	                , "EnablePowerBICriteriaModifier"  // NAME
	                , "Enable Power BI Criteria Modifier"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EnablePowerBICriteriaModifier"
	                , ""
	                , ""
	                , ""


	                , "EncAlgo"  // NAME
	                , "Enc Algo"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EncAlgo"
	                , ""
	                , ""
	                , ""


	                , "EncIV"  // NAME
	                , "Enc IV"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EncIV"
	                , ""
	                , ""
	                , ""


	                , "EncKey"  // NAME
	                , "Enc Key"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EncKey"
	                , ""
	                , ""
	                , ""


	                , "EncKeyLen"  // NAME
	                , "Enc Key Len"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "EncKeyLen"
	                , ""
	                , ""
	                , ""


	                , "ExcludeEmbeddedSchemas"  // NAME
	                , "Exclude Embedded Schemas"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ExcludeEmbeddedSchemas"
	                , ""
	                , ""
	                , ""


	                , "ExecuteStoredProcForSchema"  // NAME
	                , "Execute Stored Proc For Schema"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ExecuteStoredProcForSchema"
	                , ""
	                , ""
	                , ""


	                , "FailoverHosts"  // NAME
	                , "Failover Hosts"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FailoverHosts"
	                , ""
	                , ""
	                , ""


	                , "FetchSize"  // NAME
	                , "Fetch Size"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Spark"  // CATEGORY
	                , "false"
	                , ""
	                , "3"  // ORDINALPOSITION
	                , "51"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "FetchSize"
	                , ""
	                , ""
	                , ""


	                , "HasDiscoveryFromZookeeper"  // NAME
	                , "Has Discovery From Zookeeper"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "HasDiscoveryFromZookeeper"
	                , ""
	                , ""
	                , ""


	                , "HideConnectionStringInLog"  // NAME
	                , "Hide Connection String In Log"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "HideConnectionStringInLog"
	                , ""
	                , ""
	                , ""


	                , "HideCustomerDataInExceptions"  // NAME
	                , "Hide Customer Data In Exceptions"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "HideCustomerDataInExceptions"
	                , ""
	                , ""
	                , ""


	                , "HideProperties"  // NAME
	                , "Hide Properties"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "HideProperties"
	                , ""
	                , ""
	                , ""


	                , "IdentifierQuoteString"  // NAME
	                , "Identifier Quote String"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "IdentifierQuoteString"
	                , ""
	                , ""
	                , ""


	                , "IgnoreTypeErrors"  // NAME
	                , "Ignore Type Errors"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "IgnoreTypeErrors"
	                , ""
	                , ""
	                , ""


	                , "IgnoreTypes"  // NAME
	                , "Ignore Types"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "IgnoreTypes"
	                , ""
	                , ""
	                , ""


	                , "IncludeSynonyms"  // NAME
	                , "Include Synonyms"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "IncludeSynonyms"
	                , ""
	                , ""
	                , ""


	                , "InvariantDecimalString"  // NAME
	                , "Invariant Decimal String"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "InvariantDecimalString"
	                , ""
	                , ""
	                , ""


	                , "Jar"  // NAME
	                , "Jar"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Jar"
	                , ""
	                , ""
	                , ""


	                , "JavaTrustStorePassword"  // NAME
	                , "Java Trust Store Password"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "JavaTrustStorePassword"
	                , ""
	                , ""
	                , ""


	                , "JavaTrustStorePath"  // NAME
	                , "Java Trust Store Path"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "JavaTrustStorePath"
	                , ""
	                , ""
	                , ""


	                , "JavaTrustStoreProvider"  // NAME
	                , "Java Trust Store Provider"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "JavaTrustStoreProvider"
	                , ""
	                , ""
	                , ""


	                , "JavaTrustStoreType"  // NAME
	                , "Java Trust Store Type"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "JavaTrustStoreType"
	                , ""
	                , ""
	                , ""


	                , "JdbcDriverClassName"  // NAME
	                , "Jdbc Driver Class Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "JdbcDriverClassName"
	                , ""
	                , ""
	                , ""


	                , "JdbcURL"  // NAME
	                , "Jdbc URL"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "JdbcURL"
	                , ""
	                , ""
	                , ""


	                , "LogPrefix"  // NAME
	                , "Log Prefix"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Logging"  // CATEGORY
	                , "false"
	                , ""
	                , "20"  // ORDINALPOSITION
	                , "30"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "LogPrefix"
	                , ""
	                , ""
	                , ""


	                , "MaxBinarySize"  // NAME
	                , "Max Binary Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxBinarySize"
	                , ""
	                , ""
	                , ""


	                , "MaxKeyColumnSize"  // NAME
	                , "Max Key Column Size"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxKeyColumnSize"
	                , ""
	                , ""
	                , ""


	                , "MaxPrecision"  // NAME
	                , "Max Precision"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxPrecision"
	                , ""
	                , ""
	                , ""


	                , "MaxSQLLength"  // NAME
	                , "Max SQL Length"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "4194304"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxSQLLength"
	                , ""
	                , ""
	                , ""


	                , "MaxThreads"  // NAME
	                , "Max Threads"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "5"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MaxThreads"
	                , ""
	                , ""
	                , ""


	                , "MetadataBidiFormatStr"  // NAME
	                , "Metadata Bidi Format Str"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MetadataBidiFormatStr"
	                , ""
	                , ""
	                , ""


	                , "MetadataSources"  // NAME
	                , "Metadata Sources"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "ALL"  // DEFAULTVALUE
	                , "ALL,User"  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MetadataSources"
	                , ""
	                , ""
	                , ""


	                , "MinimumDateTime"  // NAME
	                , "Minimum Date Time"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "MinimumDateTime"
	                , ""
	                , ""
	                , ""


	                , "OAuthEncryptKey"  // NAME
	                , "OAuth Encrypt Key"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , "60"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OAuthEncryptKey"
	                , ""
	                , ""
	                , ""


	                , "OAuthRefreshContext"  // NAME
	                , "OAuth Refresh Context"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , "true"
	                , ""
	                , "OAuthRefreshContext"
	                , ""
	                , ""
	                , ""


	                , "OdaDriverClass"  // NAME
	                , "Oda Driver Class"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OdaDriverClass"
	                , ""
	                , ""
	                , ""


	                , "OdaJndiName"  // NAME
	                , "Oda Jndi Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OdaJndiName"
	                , ""
	                , ""
	                , ""


	                , "OdaPassword"  // NAME
	                , "Oda Password"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , "PASSWORD"
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OdaPassword"
	                , ""
	                , ""
	                , ""


	                , "OdaPropertyConfigId"  // NAME
	                , "Oda Property Config Id"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OdaPropertyConfigId"
	                , ""
	                , ""
	                , ""


	                , "OdaURL"  // NAME
	                , "Oda URL"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OdaURL"
	                , ""
	                , ""
	                , ""


	                , "OdaUser"  // NAME
	                , "Oda User"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OdaUser"
	                , ""
	                , ""
	                , ""


	                , "OEMKey"  // NAME
	                , "OEM Key"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "OEMKey"
	                , ""
	                , ""
	                , ""


	                , "Password"  // NAME
	                , "Password"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , "PASSWORD"
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Password"
	                , ""
	                , ""
	                , ""


	                , "PersonalAccessTokenExpiresIn"  // NAME
	                , "Personal Access Token Expires In"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "3600"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Databricks"  // CATEGORY
	                , "false"
	                , ""
	                , "9"  // ORDINALPOSITION
	                , "50"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PersonalAccessTokenExpiresIn"
	                , ""
	                , ""
	                , ""


	                , "PLI"  // NAME
	                , "PLI"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PLI"
	                , ""
	                , ""
	                , ""


	                , "PreferredDateFormats"  // NAME
	                , "Preferred Date Formats"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PreferredDateFormats"
	                , ""
	                , ""
	                , ""


	                , "PreferredTimeFormats"  // NAME
	                , "Preferred Time Formats"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PreferredTimeFormats"
	                , ""
	                , ""
	                , ""


	                , "PreloadDataLocation"  // NAME
	                , "Preload Data Location"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "FILESELECTOR"
	                , "PreloadDataLocation"
	                , ""
	                , ""
	                , ""


	                , "Prompt"  // NAME
	                , "Prompt"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Prompt"
	                , ""
	                , ""
	                , ""


	                , "ProviderPermissions"  // NAME
	                , "Provider Permissions"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "All"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ProviderPermissions"
	                , ""
	                , ""
	                , ""


	                , "PWD"  // NAME
	                , "PWD"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , "PASSWORD"
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "PWD"
	                , ""
	                , ""
	                , ""


	                , "Query"  // NAME
	                , "Query"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Spark"  // CATEGORY
	                , "false"
	                , ""
	                , "2"  // ORDINALPOSITION
	                , "51"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Query"
	                , ""
	                , ""
	                , ""


	                , "QueryCache"  // NAME
	                , "Query Cache"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "57"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "QueryCache"
	                , ""
	                , ""
	                , ""


	                , "RemarksReporting"  // NAME
	                , "Remarks Reporting"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "RemarksReporting"
	                , ""
	                , ""
	                , ""


	                , "ReplaceInvalidDatesWithNull"  // NAME
	                , "Replace Invalid Dates With Null"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReplaceInvalidDatesWithNull"
	                , ""
	                , ""
	                , ""


	                , "ReplaceInvalidTypesWithNull"  // NAME
	                , "Replace Invalid Types With Null"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReplaceInvalidTypesWithNull"
	                , ""
	                , ""
	                , ""


	                , "ReplaceInvalidValuesWithNull"  // NAME
	                , "Replace Invalid Values With Null"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReplaceInvalidValuesWithNull"
	                , ""
	                , ""
	                , ""


	                , "ReplicateIgnoreDeletedErrors"  // NAME
	                , "Replicate Ignore Deleted Errors"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "58"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReplicateIgnoreDeletedErrors"
	                , ""
	                , ""
	                , ""


	                , "ReplicateInterval"  // NAME
	                , "Replicate Interval"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "59"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReplicateInterval"
	                , ""
	                , ""
	                , ""


	                , "ReplicateStartDate"  // NAME
	                , "Replicate Start Date"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Caching"  // CATEGORY
	                , "false"
	                , ""
	                , "60"  // ORDINALPOSITION
	                , "40"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReplicateStartDate"
	                , ""
	                , ""
	                , ""


	                , "ReportMetadataExceptions"  // NAME
	                , "Report Metadata Exceptions"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReportMetadataExceptions"
	                , ""
	                , ""
	                , ""


	                , "ResultQueueSize"  // NAME
	                , "Result Queue Size"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "4"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ResultQueueSize"
	                , ""
	                , ""
	                , ""


	                , "ReturnCatalog"  // NAME
	                , "Return Catalog"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReturnCatalog"
	                , ""
	                , ""
	                , ""


	                , "ReturnSchema"  // NAME
	                , "Return Schema"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReturnSchema"
	                , ""
	                , ""
	                , ""


	                , "ReturnViewsAsTables"  // NAME
	                , "Return Views As Tables"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ReturnViewsAsTables"
	                , ""
	                , ""
	                , ""


	                , "SchemaCacheDuration"  // NAME
	                , "Schema Cache Duration"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , "3600"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SchemaCacheDuration"
	                , ""
	                , ""
	                , ""


	                , "Scope"  // NAME
	                , "Scope"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , "16"  // ORDINALPOSITION
	                , "10"  // HIERARCHYPOSITION
	                , "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert"  // PARENT
	                , ""
	                , ""
	                , "Scope"
	                , ""
	                , ""
	                , ""


	                , "SelectMethod"  // NAME
	                , "Select Method"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SelectMethod"
	                , ""
	                , ""
	                , ""


	                , "Serialization.Format"  // NAME
	                , "Serialization.Format"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Spark"  // CATEGORY
	                , "false"
	                , ""
	                , "4"  // ORDINALPOSITION
	                , "51"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Serialization.Format"
	                , ""
	                , ""
	                , ""


	                , "SetBigStringTryClob"  // NAME
	                , "Set Big String Try Clob"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SetBigStringTryClob"
	                , ""
	                , ""
	                , ""


	                , "SQLDBMSName"  // NAME
	                , "SQLDBMS Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SQLDBMSName"
	                , ""
	                , ""
	                , ""


	                , "SSLCert"  // NAME
	                , "SSL Cert"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , "SENSITIVE"
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , "MULTILINE"
	                , "SSLCert"
	                , ""
	                , ""
	                , ""


	                , "SupportAccessLinkedMode"  // NAME
	                , "Support Access Linked Mode"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "True"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SupportAccessLinkedMode"
	                , ""
	                , ""
	                , ""


	                , "SupportEnhancedSQL"  // NAME
	                , "Support Enhanced SQL"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "true"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SupportEnhancedSQL"
	                , ""
	                , ""
	                , ""


	                , "SupportNativeDataType"  // NAME
	                , "Support Native Data Type"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SupportNativeDataType"
	                , ""
	                , ""
	                , ""


	                , "SupportsCatalogsInTableDefinitions"  // NAME
	                , "Supports Catalogs In Table Definitions"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SupportsCatalogsInTableDefinitions"
	                , ""
	                , ""
	                , ""


	                , "SupportsSchemasInTableDefinitions"  // NAME
	                , "Supports Schemas In Table Definitions"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "SupportsSchemasInTableDefinitions"
	                , ""
	                , ""
	                , ""


	                , "TestPooledConnection"  // NAME
	                , "Test Pooled Connection"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "TestPooledConnection"
	                , ""
	                , ""
	                , ""


	                , "ThrowsKeyNotFound"  // NAME
	                , "Throws Key Not Found"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ThrowsKeyNotFound"
	                , ""
	                , ""
	                , ""


	                , "TimeStringFormat"  // NAME
	                , "Time String Format"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "TimeStringFormat"
	                , ""
	                , ""
	                , ""


	                , "TokenStoreContext"  // NAME
	                , "Token Store Context"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "TokenStoreContext"
	                , ""
	                , ""
	                , ""


	                , "TransactionAsBatch"  // NAME
	                , "Transaction As Batch"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "TransactionAsBatch"
	                , ""
	                , ""
	                , ""


	                , "UID"  // NAME
	                , "UID"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UID"
	                , ""
	                , ""
	                , ""


	                , "URL"  // NAME
	                , "URL"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "Authentication"  // CATEGORY
	                , "false"
	                , ""
	                , "1"  // ORDINALPOSITION
	                , "1"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "URL"
	                , ""
	                , ""
	                , ""


	                , "UseCacheInAccessLinkedMode"  // NAME
	                , "Use Cache In Access Linked Mode"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseCacheInAccessLinkedMode"
	                , ""
	                , ""
	                , ""


	                , "UseColumnLabelAsColumnName"  // NAME
	                , "Use Column Label As Column Name"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "false"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseColumnLabelAsColumnName"
	                , ""
	                , ""
	                , ""


	                , "UseInternalSecurityAPI"  // NAME
	                , "Use Internal Security API"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseInternalSecurityAPI"
	                , ""
	                , ""
	                , ""


	                , "UsePlatformSSLValidator"  // NAME
	                , "Use Platform SSL Validator"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UsePlatformSSLValidator"
	                , ""
	                , ""
	                , ""


	                , "UserAgent"  // NAME
	                , "User Agent"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UserAgent"
	                , ""
	                , ""
	                , ""


	                , "Username"  // NAME
	                , "Username"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "Username"
	                , ""
	                , ""
	                , ""


	                , "UserViewsSchemaName"  // NAME
	                , "User Views Schema Name"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UserViewsSchemaName"
	                , ""
	                , ""
	                , ""


	                , "UseShowDatabasesQuery"  // NAME
	                , "Use Show Databases Query"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseShowDatabasesQuery"
	                , ""
	                , ""
	                , ""


	                , "UseShowTablesQuery"  // NAME
	                , "Use Show Tables Query"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseShowTablesQuery"
	                , ""
	                , ""
	                , ""


	                , "UseZookeeperDiscovery"  // NAME
	                , "Use Zookeeper Discovery"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "UseZookeeperDiscovery"
	                , ""
	                , ""
	                , ""


	                , "ValidateStoredProcedureParameters"  // NAME
	                , "Validate Stored Procedure Parameters"  // SHORTDESCRIPTION
	                , "bool"  // TYPE
	                , "False"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ValidateStoredProcedureParameters"
	                , ""
	                , ""
	                , ""


	                , "WebServerTimeout"  // NAME
	                , "Web Server Timeout"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "120"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , "OAuth"  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , ""  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "WebServerTimeout"
	                , ""
	                , ""
	                , ""


	                , "ZookeeperNamespace"  // NAME
	                , "Zookeeper Namespace"  // SHORTDESCRIPTION
	                , "string"  // TYPE
	                , ""  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ZookeeperNamespace"
	                , ""
	                , ""
	                , ""


	                , "ZookeeperTimeout"  // NAME
	                , "Zookeeper Timeout"  // SHORTDESCRIPTION
	                , "int"  // TYPE
	                , "40"  // DEFAULTVALUE
	                , ""  // VALUES
	                , ""  // DESCRIPTION
	                , "false"  // REQUIRED
	                , ""  // CATEGORY
	                , "false"
	                , ""
	                , ""  // ORDINALPOSITION
	                , "99"  // HIERARCHYPOSITION
	                , ""  // PARENT
	                , ""
	                , ""
	                , "ZookeeperTimeout"
	                , ""
	                , ""
	                , ""

				};
            }
            // Returns the cached field rather than a fresh copy, so repeated calls on the same
            // instance return the same reference.
            return metadata;
		}
	}
}
