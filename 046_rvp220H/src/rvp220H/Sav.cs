/*
 * Supplies a fixed catalogue of connection settings as one flat array of strings. The catalogue
 * holds the setting's name, display label, value type, default, allowed choices, help text and
 * several layout and condition columns, packed as fixed-width records of 19 consecutive strings.
 * The class keeps no fields, so there is no shared state and no call order to respect. pd builds
 * the whole table from an array initializer and returns it. Any reader has to step through it in
 * strides of 19 to pull out a given record or column.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Linq;
using System.Net;
using System.Threading;
namespace rvp220H
{
    /// <summary>
    /// Sealed and internal, with no fields and a single method. Everything it provides comes from
    /// pd's literal table, so a new instance carries no configuration of its own.
    /// </summary>
    internal sealed class Sav : Saa
    {
        /// <summary>
        /// Returns the complete settings table as one string array. The array initializer sits
        /// inside the method body, so each call allocates a fresh array. A caller that edits or
        /// reorders its copy does not change what the next call returns. The method has no
        /// parameters, no branches and no failure path; the only way to change its output is to
        /// edit the literal entries.
        /// </summary>
        public string[] pd()
        {
            // Holds the array between building and returning it. There is only one path through
            // the method, so this local is always the same reference as properties.
            string[] result;
            // Flat table in which each setting takes 19 strings, in this column order: name,
            // label, type, default, allowed values, description, required flag, category, logging
            // flag, flags, JSON position, CLI position, condition, parent, browse type,
            // connection-string keyword, tab type, and two formatting columns. Record k starts at
            // index k*19 and column c sits at k*19+c. For example, AccessKey starts at 0 and
            // AggregateFiles at 19, so AggregateFiles' default "False" is at 19+3=22. Inserting or
            // dropping a single string shifts every later record out of alignment.
            string[] properties =
            {

              //// ------- AccessKey ------- ////
              "AccessKey",// PropertyName
              "Access Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Your  account access key. This value is accessible from your security credentials page.",// Description
              "false",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "2",// JSONPosition
              "1",// CLIPosition
              "AuthScheme=HMAC",// ETC
              "",// Parent
              "",// BrowseType
              "AccessKey", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AggregateFiles ------- ////
              "AggregateFiles",// PropertyName
              "Aggregate Files",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "When set to true, the provider will aggregate into a single table called AggregatedFiles all the files located in the URI directory which have the same schema.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "7",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "AggregateFiles", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ApiKey ------- ////
              "ApiKey",// PropertyName
              "Api Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The API Key used to identify the user to IBM Cloud.",// Description
              "false",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "4",// JSONPosition
              "1",// CLIPosition
              "ConnectionType=IBM Object Storage Source",// ETC
              "",// Parent
              "",// BrowseType
              "ApiKey", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AuthKey ------- ////
              "AuthKey",// PropertyName
              "Auth Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The authentication secret used to request and obtain the OAuth Access Token.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "32",// JSONPosition
              "10",// CLIPosition
              "OAuthVersion=1.0",// ETC
              "",// Parent
              "OAUTHFIELD",// BrowseType
              "AuthKey", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AuthScheme ------- ////
              "AuthScheme",// PropertyName
              "Auth Scheme",// ShortDescription
              "string",// Type
              "None",// Default
              "OneLogin,AwsRootKeys,SFTP,AwsEC2Roles,Negotiate,None,AwsIAMRoles,GCPInstanceAccount,ADFS,Digest,Okta,OAuthPassword,PingFederate,OAuthClient,AwsMFA,OAuthPKCE,AwsTempCredentials,Azure,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,HMAC,OAuth,OAuthJWT,SharepointOAuth,Basic",// Values
              "The type of authentication to use when connecting to remote services.",// Description
              "false",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "1",// CLIPosition
              "ConnectionType=Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP,Wasabi",// ETC
              "",// Parent
              "",// BrowseType
              "AuthScheme", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AuthToken ------- ////
              "AuthToken",// PropertyName
              "Auth Token",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The authentication token used to request and obtain the OAuth Access Token.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "31",// JSONPosition
              "10",// CLIPosition
              "OAuthVersion=1.0",// ETC
              "",// Parent
              "OAUTHFIELD",// BrowseType
              "AuthToken", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AutoCache ------- ////
              "AutoCache",// PropertyName
              "Auto Cache",// ShortDescription
              "bool",// Type
              "false",// Default
              "",// Values
              "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .",// Description
              "false",// IsRequired
              "Caching",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "40",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "AutoCache", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSAccessKey ------- ////
              "AWSAccessKey",// PropertyName
              "AWS Access Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Your AWS account access key. This value is accessible from your AWS security credentials page.",// Description
              "true",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "5",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsRootKeys,AwsIAMRoles,AwsTempCredentials",// ETC
              "",// Parent
              "",// BrowseType
              "AWSAccessKey", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSCredentialsFile ------- ////
              "AWSCredentialsFile",// PropertyName
              "AWS Credentials File",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The path to the AWS Credentials File to be used for authentication.",// Description
              "false",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "30",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsCredentialsFile",// ETC
              "",// Parent
              "FILESELECTOR",// BrowseType
              "AWSCredentialsFile", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSCredentialsFileProfile ------- ////
              "AWSCredentialsFileProfile",// PropertyName
              "AWS Credentials File Profile",// ShortDescription
              "string",// Type
              "default",// Default
              "",// Values
              "The name of the profile to be used from the supplied AWSCredentialsFile.",// Description
              "false",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "31",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsCredentialsFile",// ETC
              "",// Parent
              "",// BrowseType
              "AWSCredentialsFileProfile", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSPrincipalARN ------- ////
              "AWSPrincipalARN",// PropertyName
              "AWS Principal ARN",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The ARN of the SAML Identity provider in your AWS account.",// Description
              "false",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "15",// JSONPosition
              "3",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "AWSPrincipalARN", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSRegion ------- ////
              "AWSRegion",// PropertyName
              "AWS Region",// ShortDescription
              "string",// Type
              "NORTHERNVIRGINIA",// Default
              @"OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST",// Values
              "The hosting region for your Amazon Web Services.",// Description
              "true",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "20",// JSONPosition
              "3",// CLIPosition
              "ConnectionType=Amazon S3",// ETC
              "",// Parent
              "",// BrowseType
              "AWSRegion", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSRoleARN ------- ////
              "AWSRoleARN",// PropertyName
              "AWS Role ARN",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Amazon Resource Name of the role to use when authenticating.",// Description
              "true",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsIAMRoles",// ETC
              "",// Parent
              "",// BrowseType
              "AWSRoleARN", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSSecretKey ------- ////
              "AWSSecretKey",// PropertyName
              "AWS Secret Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Your AWS account secret key. This value is accessible from your AWS security credentials page.",// Description
              "true",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "6",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsRootKeys,AwsIAMRoles,AwsTempCredentials",// ETC
              "",// Parent
              "",// BrowseType
              "AWSSecretKey", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AWSSessionToken ------- ////
              "AWSSessionToken",// PropertyName
              "AWS Session Token",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Your AWS session token.",// Description
              "false",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "35",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsTempCredentials",// ETC
              "",// Parent
              "",// BrowseType
              "AWSSessionToken", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AzureAccessKey ------- ////
              "AzureAccessKey",// PropertyName
              "Azure Access Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The storage key associated with your CSV account.",// Description
              "true",// IsRequired
              "Azure Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "10",// JSONPosition
              "4",// CLIPosition
              "ConnectionType=Azure Files,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL",// ETC
              "",// Parent
              "",// BrowseType
              "AzureAccessKey", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AzureEnvironment ------- ////
              "AzureEnvironment",// PropertyName
              "Azure Environment",// ShortDescription
              "string",// Type
              "GLOBAL",// Default
              "GLOBAL,CHINA,USGOVT,USGOVTDOD",// Values
              "The Azure Environment to use when establishing a connection.",// Description
              "false",// IsRequired
              "Azure Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "30",// JSONPosition
              "4",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "AzureEnvironment", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AzureSharedAccessSignature ------- ////
              "AzureSharedAccessSignature",// PropertyName
              "Azure Shared Access Signature",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A shared access key signature that may be used for authentication.",// Description
              "true",// IsRequired
              "Azure Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "15",// JSONPosition
              "4",// CLIPosition
              "ConnectionType=Azure Files",// ETC
              "",// Parent
              "",// BrowseType
              "AzureSharedAccessSignature", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AzureStorageAccount ------- ////
              "AzureStorageAccount",// PropertyName
              "Azure Storage Account",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The name of your Azure storage account.",// Description
              "true",// IsRequired
              "Azure Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "4",// CLIPosition
              "ConnectionType=Azure Files,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL",// ETC
              "",// Parent
              "",// BrowseType
              "AzureStorageAccount", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- AzureTenant ------- ////
              "AzureTenant",// PropertyName
              "Azure Tenant",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.",// Description
              "true",// IsRequired
              "Azure Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "20",// JSONPosition
              "4",// CLIPosition
              "AuthScheme=AzureAD,AzureServicePrincipal,AzurePassword",// ETC
              "",// Parent
              "",// BrowseType
              "AzureTenant", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- BatchNamingConvention ------- ////
              "BatchNamingConvention",// PropertyName
              "Batch Naming Convention",// ShortDescription
              "string",// Type
              "Timestamp_BatchNumber",// Default
              "Timestamp_BatchNumber,TableName_BatchNumber",// Values
              "Determines the naming convention of batch files.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "",// CLIPosition
              "InsertMode=FilePerBatch",// ETC
              "",// Parent
              "",// BrowseType
              "BatchNamingConvention", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- BrowsableSchemas ------- ////
              "BrowsableSchemas",// PropertyName
              "Browsable Schemas",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "BrowsableSchemas", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- CacheConnection ------- ////
              "CacheConnection",// PropertyName
              "Cache Connection",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.",// Description
              "false",// IsRequired
              "Caching",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "40",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "CacheConnection", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- CacheProvider ------- ////
              "CacheProvider",// PropertyName
              "Cache Provider",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The name of the provider to be used to cache data.",// Description
              "false",// IsRequired
              "Caching",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "40",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "CacheProvider", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- CallbackURL ------- ////
              "CallbackURL",// PropertyName
              "Callback URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "15",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,AzureAD",// ETC
              "",// Parent
              "",// BrowseType
              "CallbackURL", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Charset ------- ////
              "Charset",// PropertyName
              "Charset",// ShortDescription
              "string",// Type
              "UTF-8",// Default
              "",// Values
              "Specifies the session character set for encoding and decoding character data transferred to and from the CSV file. The default value is UTF-8.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Charset", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ClientCulture ------- ////
              "ClientCulture",// PropertyName
              "Client Culture",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ClientCulture", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ColumnCount ------- ////
              "ColumnCount",// PropertyName
              "Column Count",// ShortDescription
              "string",// Type
              "10",// Default
              "",// Values
              "The number of columns to detect when dynamically determining columns for the table.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "37",// CLIPosition
              "TypeDetectionScheme=ColumnCount",// ETC
              "",// Parent
              "",// BrowseType
              "ColumnCount", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ConnectionType ------- ////
              "ConnectionType",// PropertyName
              "Connection Type",// ShortDescription
              "string",// Type
              "Auto",// Default
              "Auto,Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP",// Values
              "The type of connection to use.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "2",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ConnectionType", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- CreateBatchFolder ------- ////
              "CreateBatchFolder",// PropertyName
              "Create Batch Folder",// ShortDescription
              "bool",// Type
              "true",// Default
              "",// Values
              "Whether to create a folder or not when InsertMode is set to FilePerBatch.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "",// CLIPosition
              "InsertMode=FilePerBatch",// ETC
              "",// Parent
              "",// BrowseType
              "CreateBatchFolder", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Culture ------- ////
              "Culture",// PropertyName
              "Culture",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Culture", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- CustomHeaders ------- ////
              "CustomHeaders",// PropertyName
              "Custom Headers",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Other headers as determined by the user (optional).",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "MULTILINE",// BrowseType
              "CustomHeaders", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- CustomUrlParams ------- ////
              "CustomUrlParams",// PropertyName
              "Custom Url Params",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The custom query string to be included in the request.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "CustomUrlParams", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- DirectoryRetrievalDepth ------- ////
              "DirectoryRetrievalDepth",// PropertyName
              "Directory Retrieval Depth",// ShortDescription
              "string",// Type
              "-1",// Default
              "",// Values
              "Limit the subfolders recursively scanned when IncludeSubdirectories is enabled.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "DirectoryRetrievalDepth", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ExcludeFileExtensions ------- ////
              "ExcludeFileExtensions",// PropertyName
              "Exclude File Extensions",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "Set to true if file extensions should be excluded from table names.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ExcludeFileExtensions", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ExcludeFiles ------- ////
              "ExcludeFiles",// PropertyName
              "Exclude Files",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Comma-separated list of file extensions to exclude from the set of the files modeled as tables.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ExcludeFiles", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ExtendedProperties ------- ////
              "ExtendedProperties",// PropertyName
              "Extended Properties",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Microsoft Jet OLE DB 4.0-compatible extended properties for text files.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "3",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ExtendedProperties", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- FirewallPassword ------- ////
              "FirewallPassword",// PropertyName
              "Firewall Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A password used to authenticate to a proxy-based firewall.",// Description
              "false",// IsRequired
              "Firewall",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "5",// JSONPosition
              "25",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "FirewallPassword", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- FirewallPort ------- ////
              "FirewallPort",// PropertyName
              "Firewall Port",// ShortDescription
              "int",// Type
              "0",// Default
              "",// Values
              "The TCP port for a proxy-based firewall.",// Description
              "false",// IsRequired
              "Firewall",// Category
              "true",// IsLogging
              "",// Flags
              "3",// JSONPosition
              "25",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "FirewallPort", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- FirewallServer ------- ////
              "FirewallServer",// PropertyName
              "Firewall Server",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The name or IP address of a proxy-based firewall.",// Description
              "false",// IsRequired
              "Firewall",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "25",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "FirewallServer", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- FirewallType ------- ////
              "FirewallType",// PropertyName
              "Firewall Type",// ShortDescription
              "string",// Type
              "NONE",// Default
              "NONE,TUNNEL,SOCKS4,SOCKS5",// Values
              "The protocol used by a proxy-based firewall.",// Description
              "false",// IsRequired
              "Firewall",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "25",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "FirewallType", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- FirewallUser ------- ////
              "FirewallUser",// PropertyName
              "Firewall User",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The user name to use to authenticate with a proxy-based firewall.",// Description
              "false",// IsRequired
              "Firewall",// Category
              "true",// IsLogging
              "",// Flags
              "4",// JSONPosition
              "25",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "FirewallUser", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- FMT ------- ////
              "FMT",// PropertyName
              "FMT",// ShortDescription
              "string",// Type
              "CsvDelimited",// Default
              "",// Values
              "The format to be used to parse all text files.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "FMT", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- GenerateSchemaFiles ------- ////
              "GenerateSchemaFiles",// PropertyName
              "Generate Schema Files",// ShortDescription
              "string",// Type
              "Never",// Default
              "Never,OnUse,OnStart,OnCreate",// Values
              "Indicates the user preference as to when schemas should be generated and saved.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "GenerateSchemaFiles", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IgnoreBlankRows ------- ////
              "IgnoreBlankRows",// PropertyName
              "Ignore Blank Rows",// ShortDescription
              "bool",// Type
              "false",// Default
              "",// Values
              "Indicates whether to skip the empty rows.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "7",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "IgnoreBlankRows", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IgnoreIncompleteRows ------- ////
              "IgnoreIncompleteRows",// PropertyName
              "Ignore Incomplete Rows",// ShortDescription
              "bool",// Type
              "false",// Default
              "",// Values
              "Indicates whether to ignore incomplete rows.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "19",// JSONPosition
              "96",// CLIPosition
              "IncludeColumnHeaders=True",// ETC
              "",// Parent
              "",// BrowseType
              "IgnoreIncompleteRows", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IncludeColumnHeaders ------- ////
              "IncludeColumnHeaders",// PropertyName
              "Include Column Headers",// ShortDescription
              "bool",// Type
              "True",// Default
              "",// Values
              "Whether to get column names from the first line of the specified files.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "IncludeColumnHeaders", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IncludeDropboxTeamResources ------- ////
              "IncludeDropboxTeamResources",// PropertyName
              "Include Dropbox Team Resources",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "Indicates if you want to include Dropbox team files and folders.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "IncludeDropboxTeamResources", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IncludeEmptyHeaders ------- ////
              "IncludeEmptyHeaders",// PropertyName
              "Include Empty Headers",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "Whether to include empty value for a column name within column header.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "8",// JSONPosition
              "96",// CLIPosition
              "IncludeColumnHeaders=True",// ETC
              "",// Parent
              "",// BrowseType
              "IncludeEmptyHeaders", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IncludeFiles ------- ////
              "IncludeFiles",// PropertyName
              "Include Files",// ShortDescription
              "string",// Type
              "CSV,TXT,TAB",// Default
              "",// Values
              "Comma-separated list of file extensions to include into the set of the files modeled as tables.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "IncludeFiles", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- IncludeSubdirectories ------- ////
              "IncludeSubdirectories",// PropertyName
              "Include Subdirectories",// ShortDescription
              "bool",// Type
              "false",// Default
              "",// Values
              "Whether to read files from nested folders. In the case of a name collision, table names are prefixed by the underscore-separated folder names.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "IncludeSubdirectories", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- InitiateOAuth ------- ////
              "InitiateOAuth",// PropertyName
              "Initiate OAuth",// ShortDescription
              "string",// Type
              "OFF",// Default
              "OFF,GETANDREFRESH,REFRESH",// Values
              "Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "InitiateOAuth", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- InsertMode ------- ////
              "InsertMode",// PropertyName
              "Insert Mode",// ShortDescription
              "string",// Type
              "SingleFile",// Default
              "FilePerBatch,SingleFile",// Values
              "Specifies the mode for inserting data into CSV files.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "InsertMode", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosKDC ------- ////
              "KerberosKDC",// PropertyName
              "Kerberos KDC",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Kerberos Key Distribution Center (KDC) service used to authenticate the user.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosKDC", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosKeytabFile ------- ////
              "KerberosKeytabFile",// PropertyName
              "Kerberos Keytab File",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Keytab file containing your pairs of Kerberos principals and encrypted keys.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "20",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosKeytabFile", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosRealm ------- ////
              "KerberosRealm",// PropertyName
              "Kerberos Realm",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Kerberos Realm used to authenticate the user.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosRealm", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosServiceKDC ------- ////
              "KerberosServiceKDC",// PropertyName
              "Kerberos Service KDC",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Kerberos KDC of the service.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "30",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosServiceKDC", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosServiceRealm ------- ////
              "KerberosServiceRealm",// PropertyName
              "Kerberos Service Realm",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Kerberos realm of the service.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "25",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosServiceRealm", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosSPN ------- ////
              "KerberosSPN",// PropertyName
              "Kerberos SPN",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The service principal name (SPN) for the Kerberos Domain Controller.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "15",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosSPN", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- KerberosTicketCache ------- ////
              "KerberosTicketCache",// PropertyName
              "Kerberos Ticket Cache",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The full file path to an MIT Kerberos credential cache file.",// Description
              "false",// IsRequired
              "Kerberos",// Category
              "true",// IsLogging
              "",// Flags
              "35",// JSONPosition
              "15",// CLIPosition
              "AuthScheme=Negotiate",// ETC
              "",// Parent
              "",// BrowseType
              "KerberosTicketCache", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Location ------- ////
              "Location",// PropertyName
              "Location",// ShortDescription
              "string",// Type
              @"%APPDATA%\CData\CSV Data Provider\Schema",// Default
              "",// Values
              "A path to the directory that contains the schema files defining tables, views, and stored procedures.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "DEFAULT FOLDERSELECTOR",// BrowseType
              "Location", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Logfile ------- ////
              "Logfile",// PropertyName
              "Logfile",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A filepath which designates the name and location of the log file.",// Description
              "false",// IsRequired
              "Logging",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "30",// CLIPosition
              "",// ETC
              "",// Parent
              "FILESELECTOR",// BrowseType
              "Logfile", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- LogModules ------- ////
              "LogModules",// PropertyName
              "Log Modules",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Core modules to be included in the log file.",// Description
              "false",// IsRequired
              "Logging",// Category
              "true",// IsLogging
              "",// Flags
              "6",// JSONPosition
              "30",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "LogModules", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MaxCellLength ------- ////
              "MaxCellLength",// PropertyName
              "Max Cell Length",// ShortDescription
              "int",// Type
              "-1",// Default
              "",// Values
              "Max length a cell can hold, after passing this number the cell content will get truncated. If value is -1 then we don't limit the cell content length.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "20",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "MaxCellLength", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MaxLogFileCount ------- ////
              "MaxLogFileCount",// PropertyName
              "Max Log File Count",// ShortDescription
              "int",// Type
              "-1",// Default
              "",// Values
              "A string specifying the maximum file count of log files.",// Description
              "false",// IsRequired
              "Logging",// Category
              "true",// IsLogging
              "",// Flags
              "11",// JSONPosition
              "30",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "MaxLogFileCount", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MaxLogFileSize ------- ////
              "MaxLogFileSize",// PropertyName
              "Max Log File Size",// ShortDescription
              "string",// Type
              "100MB",// Default
              "",// Values
              "A string specifying the maximum size in bytes for a log file (for example, 10 MB).",// Description
              "false",// IsRequired
              "Logging",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "30",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "MaxLogFileSize", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MaxRows ------- ////
              "MaxRows",// PropertyName
              "Max Rows",// ShortDescription
              "int",// Type
              "-1",// Default
              "",// Values
              "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "MaxRows", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MetadataDiscoveryURI ------- ////
              "MetadataDiscoveryURI",// PropertyName
              "Metadata Discovery URI",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Used together with AggregateFiles , this property specifies a specific file to read the schema of the AggregatedFiles result set.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "8",// JSONPosition
              "35",// CLIPosition
              "AggregateFiles=True",// ETC
              "",// Parent
              "",// BrowseType
              "MetadataDiscoveryURI", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MFASerialNumber ------- ////
              "MFASerialNumber",// PropertyName
              "MFA Serial Number",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The serial number of the MFA device if one is being used.",// Description
              "true",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "50",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsMFA",// ETC
              "",// Parent
              "",// BrowseType
              "MFASerialNumber", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- MFAToken ------- ////
              "MFAToken",// PropertyName
              "MFA Token",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The temporary token available from your MFA device.",// Description
              "true",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "51",// JSONPosition
              "3",// CLIPosition
              "AuthScheme=AwsMFA",// ETC
              "",// Parent
              "",// BrowseType
              "MFAToken", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- NullValues ------- ////
              "NullValues",// PropertyName
              "Null Values",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A comma separated list which will be replaced with nulls if there are found in the CSV file.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "15",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "VARIANT",// BrowseType
              "NullValues", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthAccessToken ------- ////
              "OAuthAccessToken",// PropertyName
              "OAuth Access Token",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The access token for connecting using OAuth.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "5",// JSONPosition
              "10",// CLIPosition
              "InitiateOAuth=REFRESH,OFF",// ETC
              "true",// Parent
              "OAUTHREQ",// BrowseType
              "OAuthAccessToken", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "false", // ShortFormattingFilePath

              //// ------- OAuthAccessTokenSecret ------- ////
              "OAuthAccessTokenSecret",// PropertyName
              "OAuth Access Token Secret",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The OAuth access token secret for connecting using OAuth.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "6",// JSONPosition
              "10",// CLIPosition
              "InitiateOAuth=REFRESH,OFF",// ETC
              "true",// Parent
              "OAUTHREQ",// BrowseType
              "OAuthAccessTokenSecret", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthAccessTokenURL ------- ////
              "OAuthAccessTokenURL",// PropertyName
              "OAuth Access Token URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The URL to retrieve the OAuth access token from.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "26",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthAccessTokenURL", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthAuthorizationURL ------- ////
              "OAuthAuthorizationURL",// PropertyName
              "OAuth Authorization URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The authorization URL for the OAuth service.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "25",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthAuthorizationURL", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthClientId ------- ////
              "OAuthClientId",// PropertyName
              "OAuth Client Id",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The client Id assigned when you register your application with an OAuth authorization server.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "3",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword,OAuthPKCE",// ETC
              "",// Parent
              "OAUTHFIELD",// BrowseType
              "OAuthClientId", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthClientSecret ------- ////
              "OAuthClientSecret",// PropertyName
              "OAuth Client Secret",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The client secret assigned when you register your application with an OAuth authorization server.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "4",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD",// ETC
              "",// Parent
              "OAUTHFIELD",// BrowseType
              "OAuthClientSecret", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthExpiresIn ------- ////
              "OAuthExpiresIn",// PropertyName
              "OAuth Expires In",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The lifetime in seconds of the OAuth AccessToken.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "37",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "true",// Parent
              "",// BrowseType
              "OAuthExpiresIn", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "false", // ShortFormattingFilePath

              //// ------- OAuthGrantType ------- ////
              "OAuthGrantType",// PropertyName
              "OAuth Grant Type",// ShortDescription
              "string",// Type
              "CODE",// Default
              "CODE,CLIENT,PASSWORD",// Values
              "The grant type for the OAuth flow.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "20",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthGrantType", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthIncludeCallbackURL ------- ////
              "OAuthIncludeCallbackURL",// PropertyName
              "OAuth Include Callback URL",// ShortDescription
              "bool",// Type
              "true",// Default
              "",// Values
              "Whether to include the callback URL in an access token request.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "24",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthIncludeCallbackURL", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthJWTCert ------- ////
              "OAuthJWTCert",// PropertyName
              "OAuth JWT Cert",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The JWT Certificate store.",// Description
              "false",// IsRequired
              "JWT OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "1",// JSONPosition
              "11",// CLIPosition
              "AuthScheme=OAuthJWT,AzureServicePrincipal",// ETC
              "",// Parent
              "MULTILINE",// BrowseType
              "OAuthJWTCert", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthJWTCertPassword ------- ////
              "OAuthJWTCertPassword",// PropertyName
              "OAuth JWT Cert Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The password for the OAuth JWT certificate.",// Description
              "false",// IsRequired
              "JWT OAuth",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "3",// JSONPosition
              "11",// CLIPosition
              "AuthScheme=OAuthJWT",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthJWTCertPassword", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthJWTCertSubject ------- ////
              "OAuthJWTCertSubject",// PropertyName
              "OAuth JWT Cert Subject",// ShortDescription
              "string",// Type
              "*",// Default
              "",// Values
              "The subject of the OAuth JWT certificate.",// Description
              "false",// IsRequired
              "JWT OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "4",// JSONPosition
              "11",// CLIPosition
              "AuthScheme=OAuthJWT",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthJWTCertSubject", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthJWTCertType ------- ////
              "OAuthJWTCertType",// PropertyName
              "OAuth JWT Cert Type",// ShortDescription
              "string",// Type
              "USER",// Default
              @"USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB",// Values
              "The type of key store containing the JWT Certificate.",// Description
              "false",// IsRequired
              "JWT OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "11",// CLIPosition
              "AuthScheme=OAuthJWT,AzureServicePrincipal",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthJWTCertType", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthJWTIssuer ------- ////
              "OAuthJWTIssuer",// PropertyName
              "OAuth JWT Issuer",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The issuer of the Java Web Token.",// Description
              "false",// IsRequired
              "JWT OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "11",// CLIPosition
              "AuthScheme=OAuthJWT",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthJWTIssuer", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthJWTSubject ------- ////
              "OAuthJWTSubject",// PropertyName
              "OAuth JWT Subject",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The user subject for which the application is requesting delegated access.",// Description
              "false",// IsRequired
              "JWT OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "6",// JSONPosition
              "11",// CLIPosition
              "AuthScheme=OAuthJWT",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthJWTSubject", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthParams ------- ////
              "OAuthParams",// PropertyName
              "OAuth Params",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "35",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthParams", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthPasswordGrantMode ------- ////
              "OAuthPasswordGrantMode",// PropertyName
              "OAuth Password Grant Mode",// ShortDescription
              "string",// Type
              "Post",// Default
              "Post,Basic",// Values
              "How to pass Client Id and Secret with OAuthGrantType is set to Password.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "21",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthPasswordGrantMode", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthRefreshToken ------- ////
              "OAuthRefreshToken",// PropertyName
              "OAuth Refresh Token",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The OAuth refresh token for the corresponding OAuth access token.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "36",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "true",// Parent
              "",// BrowseType
              "OAuthRefreshToken", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "false", // ShortFormattingFilePath

              //// ------- OAuthRefreshTokenURL ------- ////
              "OAuthRefreshTokenURL",// PropertyName
              "OAuth Refresh Token URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The URL to refresh the OAuth token from.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "27",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthRefreshTokenURL", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthRequestTokenURL ------- ////
              "OAuthRequestTokenURL",// PropertyName
              "OAuth Request Token URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "28",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthRequestTokenURL", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthSettingsLocation ------- ////
              "OAuthSettingsLocation",// PropertyName
              "OAuth Settings Location",// ShortDescription
              "string",// Type
              @"%APPDATA%\CData\CSV Data Provider\OAuthSettings.txt",// Default
              "",// Values
              "The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "FILESELECTOR",// BrowseType
              "OAuthSettingsLocation", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthTokenTimestamp ------- ////
              "OAuthTokenTimestamp",// PropertyName
              "OAuth Token Timestamp",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Unix epoch timestamp in milliseconds when the current Access Token was created.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "40",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "true",// Parent
              "",// BrowseType
              "OAuthTokenTimestamp", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OAuthVerifier ------- ////
              "OAuthVerifier",// PropertyName
              "OAuth Verifier",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The verifier code returned from the OAuth authorization URL.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "30",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthVerifier", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "false", // ShortFormattingFilePath

              //// ------- OAuthVersion ------- ////
              "OAuthVersion",// PropertyName
              "OAuth Version",// ShortDescription
              "string",// Type
              "Disabled",// Default
              "Disabled,1.0,2.0",// Values
              "The version of OAuth being used.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "OAuthVersion", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- OracleNamespace ------- ////
              "OracleNamespace",// PropertyName
              "Oracle Namespace",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Oracle Cloud Object Storage namespace to use.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "20",// JSONPosition
              "2",// CLIPosition
              "ConnectionType=Oracle Cloud Storage",// ETC
              "",// Parent
              "",// BrowseType
              "OracleNamespace", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Other ------- ////
              "Other",// PropertyName
              "Other",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "These hidden properties are used only in specific use cases.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Other", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Pagesize ------- ////
              "Pagesize",// PropertyName
              "Pagesize",// ShortDescription
              "int",// Type
              "5000",// Default
              "",// Values
              "The maximum number of results to return per page from CSV.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Pagesize", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Password ------- ////
              "Password",// PropertyName
              "Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The password used to authenticate the user.",// Description
              "true",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "6",// JSONPosition
              "1",// CLIPosition
              "AuthScheme=Basic,Digest,NTLM,Negotiate,FTP,ADFS,Okta,PingFederate,OneLogin,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "Password", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "true", // ShortFormattingFilePath

              //// ------- PathSeparator ------- ////
              "PathSeparator",// PropertyName
              "Path Separator",// ShortDescription
              "string",// Type
              "_",// Default
              "",// Values
              "Determines the character which will be used to replace the file separator.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "18",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "PathSeparator", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProjectId ------- ////
              "ProjectId",// PropertyName
              "Project Id",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Id of the project where your Google Cloud Storage instance resides.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "15",// JSONPosition
              "2",// CLIPosition
              "ConnectionType=Google Cloud Storage",// ETC
              "",// Parent
              "",// BrowseType
              "ProjectId", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyAuthScheme ------- ////
              "ProxyAuthScheme",// PropertyName
              "Proxy Auth Scheme",// ShortDescription
              "string",// Type
              "BASIC",// Default
              "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY",// Values
              "The authentication type to use to authenticate to the ProxyServer proxy.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "4",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyAuthScheme", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyAutoDetect ------- ////
              "ProxyAutoDetect",// PropertyName
              "Proxy Auto Detect",// ShortDescription
              "bool",// Type
              "True",// Default
              "",// Values
              "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyAutoDetect", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyExceptions ------- ////
              "ProxyExceptions",// PropertyName
              "Proxy Exceptions",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyExceptions", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyPassword ------- ////
              "ProxyPassword",// PropertyName
              "Proxy Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A password to be used to authenticate to the ProxyServer proxy.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "6",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyPassword", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyPort ------- ////
              "ProxyPort",// PropertyName
              "Proxy Port",// ShortDescription
              "int",// Type
              "80",// Default
              "",// Values
              "The TCP port the ProxyServer proxy is running on.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "3",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyPort", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyServer ------- ////
              "ProxyServer",// PropertyName
              "Proxy Server",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The hostname or IP address of a proxy to route HTTP traffic through.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyServer", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxySSLType ------- ////
              "ProxySSLType",// PropertyName
              "Proxy SSL Type",// ShortDescription
              "string",// Type
              "AUTO",// Default
              "AUTO,ALWAYS,NEVER,TUNNEL",// Values
              "The SSL type to use when connecting to the ProxyServer proxy.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "7",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxySSLType", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ProxyUser ------- ////
              "ProxyUser",// PropertyName
              "Proxy User",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A user name to be used to authenticate to the ProxyServer proxy.",// Description
              "false",// IsRequired
              "Proxy",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "26",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ProxyUser", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- PseudoColumns ------- ////
              "PseudoColumns",// PropertyName
              "Pseudo Columns",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "This property indicates whether or not to include pseudo columns as columns to the table.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "PseudoColumns", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- PushEmptyValuesAsNull ------- ////
              "PushEmptyValuesAsNull",// PropertyName
              "Push Empty Values As Null",// ShortDescription
              "bool",// Type
              "false",// Default
              "",// Values
              "Indicates whether to read the empty values as empty or as null.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "14",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "PushEmptyValuesAsNull", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- QuoteCharacter ------- ////
              "QuoteCharacter",// PropertyName
              "Quote Character",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Determines the character which will be used to quote values in CSV file.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "12",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "QuoteCharacter", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- QuoteEscapeCharacter ------- ////
              "QuoteEscapeCharacter",// PropertyName
              "Quote Escape Character",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Determines the character which will be used to escape quotes.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "11",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "QuoteEscapeCharacter", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Readonly ------- ////
              "Readonly",// PropertyName
              "Readonly",// ShortDescription
              "bool",// Type
              "false",// Default
              "",// Values
              "You can use this property to enforce read-only access to CSV from the provider.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Readonly", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Region ------- ////
              "Region",// PropertyName
              "Region",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The hosting region for your S3-like Web Services.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "2",// CLIPosition
              "AuthScheme=HMAC",// ETC
              "",// Parent
              "",// BrowseType
              "Region", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- RowDelimiter ------- ////
              "RowDelimiter",// PropertyName
              "Row Delimiter",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The character which will be used to detect the end of a CSV row.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "RowDelimiter", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- RowScanDepth ------- ////
              "RowScanDepth",// PropertyName
              "Row Scan Depth",// ShortDescription
              "string",// Type
              "100",// Default
              "",// Values
              "The number of rows to scan when dynamically determining columns for the table.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "35",// CLIPosition
              "TypeDetectionScheme=RowScan",// ETC
              "",// Parent
              "",// BrowseType
              "RowScanDepth", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- RTK ------- ////
              "RTK",// PropertyName
              "RTK",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The runtime key used for licensing.",// Description
              "true",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "RTK", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SchemaIniLocation ------- ////
              "SchemaIniLocation",// PropertyName
              "Schema Ini Location",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A path to the directory that contains the schema.ini file.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "DEFAULT FOLDERSELECTOR",// BrowseType
              "SchemaIniLocation", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Scope ------- ////
              "Scope",// PropertyName
              "Scope",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Specify scope to obtain the initial access and refresh token.",// Description
              "false",// IsRequired
              "OAuth",// Category
              "true",// IsLogging
              "",// Flags
              "16",// JSONPosition
              "10",// CLIPosition
              "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,OAuthClient,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "Scope", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SecretKey ------- ////
              "SecretKey",// PropertyName
              "Secret Key",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Your  account secret key. This value is accessible from your security credentials page.",// Description
              "false",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "3",// JSONPosition
              "1",// CLIPosition
              "AuthScheme=HMAC",// ETC
              "",// Parent
              "",// BrowseType
              "SecretKey", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- ServerSideEncryption ------- ////
              "ServerSideEncryption",// PropertyName
              "Server Side Encryption",// ShortDescription
              "string",// Type
              "OFF",// Default
              "OFF,S3-Managed Keys",// Values
              "When activated, file uploads into Amazon S3 buckets will be server-side encrypted.",// Description
              "false",// IsRequired
              "AWS Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "69",// JSONPosition
              "3",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "ServerSideEncryption", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SharePointEdition ------- ////
              "SharePointEdition",// PropertyName
              "Share Point Edition",// ShortDescription
              "string",// Type
              "SharePointOnline",// Default
              "SharePointOnline,SharePointOnPremise",// Values
              "The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.",// Description
              "true",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "7",// JSONPosition
              "1",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "SharePointEdition", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SimpleUploadLimit ------- ////
              "SimpleUploadLimit",// PropertyName
              "Simple Upload Limit",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "30",// JSONPosition
              "2",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "SimpleUploadLimit", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SkipHeaderComments ------- ////
              "SkipHeaderComments",// PropertyName
              "Skip Header Comments",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "If set to true, skips rows at the top of the file beginning with #.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "9",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "SkipHeaderComments", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SkipTop ------- ////
              "SkipTop",// PropertyName
              "Skip Top",// ShortDescription
              "int",// Type
              "0",// Default
              "",// Values
              "Skips the amount of rows specified starting from the top.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "6",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "SkipTop", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHAuthMode ------- ////
              "SSHAuthMode",// PropertyName
              "SSH Auth Mode",// ShortDescription
              "string",// Type
              "Password",// Default
              "None,Password,Public_Key",// Values
              "The authentication method to be used to log on to an SFTP server.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "",// Flags
              "1",// JSONPosition
              "21",// CLIPosition
              "AuthScheme=SFTP",// ETC
              "",// Parent
              "",// BrowseType
              "SSHAuthMode", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHClientCert ------- ////
              "SSHClientCert",// PropertyName
              "SSH Client Cert",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A private key to be used for authenticating the user.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "21",// CLIPosition
              "SSHAuthMode=Public_Key",// ETC
              "",// Parent
              "MULTILINE",// BrowseType
              "SSHClientCert", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHClientCertPassword ------- ////
              "SSHClientCertPassword",// PropertyName
              "SSH Client Cert Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The password of the SSHClientCert key if it has one.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "3",// JSONPosition
              "21",// CLIPosition
              "SSHAuthMode=Public_Key",// ETC
              "",// Parent
              "",// BrowseType
              "SSHClientCertPassword", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHClientCertSubject ------- ////
              "SSHClientCertSubject",// PropertyName
              "SSH Client Cert Subject",// ShortDescription
              "string",// Type
              "*",// Default
              "",// Values
              "The subject of the SSH client certificate.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "",// Flags
              "4",// JSONPosition
              "21",// CLIPosition
              "SSHAuthMode=Public_Key",// ETC
              "",// Parent
              "",// BrowseType
              "SSHClientCertSubject", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHClientCertType ------- ////
              "SSHClientCertType",// PropertyName
              "SSH Client Cert Type",// ShortDescription
              "string",// Type
              "PEMKEY_FILE",// Default
              "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB",// Values
              "The type of SSHClientCert private key.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "21",// CLIPosition
              "SSHAuthMode=Public_Key",// ETC
              "",// Parent
              "",// BrowseType
              "SSHClientCertType", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHPassword ------- ////
              "SSHPassword",// PropertyName
              "SSH Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The SSH password.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "9",// JSONPosition
              "21",// CLIPosition
              "SSHAuthMode=Password",// ETC
              "",// Parent
              "",// BrowseType
              "SSHPassword", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSHUser ------- ////
              "SSHUser",// PropertyName
              "SSH User",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The SSH user.",// Description
              "false",// IsRequired
              "SSH",// Category
              "true",// IsLogging
              "",// Flags
              "8",// JSONPosition
              "21",// CLIPosition
              "SSHAuthMode=Password,Public_Key",// ETC
              "",// Parent
              "",// BrowseType
              "SSHUser", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSLClientCert ------- ////
              "SSLClientCert",// PropertyName
              "SSL Client Cert",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).",// Description
              "false",// IsRequired
              "SSL",// Category
              "true",// IsLogging
              "SENSITIVE",// Flags
              "1",// JSONPosition
              "20",// CLIPosition
              "ConnectionType=FTPS,HTTPS,Azure Data Lake Storage Gen2 SSL,HDFS Secure",// ETC
              "",// Parent
              "MULTILINE",// BrowseType
              "SSLClientCert", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSLClientCertPassword ------- ////
              "SSLClientCertPassword",// PropertyName
              "SSL Client Cert Password",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The password for the TLS/SSL client certificate.",// Description
              "false",// IsRequired
              "SSL",// Category
              "true",// IsLogging
              "PASSWORD",// Flags
              "3",// JSONPosition
              "20",// CLIPosition
              "ConnectionType=FTPS,HTTPS,Azure Data Lake Storage Gen2 SSL,HDFS Secure",// ETC
              "",// Parent
              "",// BrowseType
              "SSLClientCertPassword", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSLClientCertSubject ------- ////
              "SSLClientCertSubject",// PropertyName
              "SSL Client Cert Subject",// ShortDescription
              "string",// Type
              "*",// Default
              "",// Values
              "The subject of the TLS/SSL client certificate.",// Description
              "false",// IsRequired
              "SSL",// Category
              "true",// IsLogging
              "",// Flags
              "4",// JSONPosition
              "20",// CLIPosition
              "ConnectionType=FTPS,HTTPS,Azure Data Lake Storage Gen2 SSL,HDFS Secure",// ETC
              "",// Parent
              "",// BrowseType
              "SSLClientCertSubject", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSLClientCertType ------- ////
              "SSLClientCertType",// PropertyName
              "SSL Client Cert Type",// ShortDescription
              "string",// Type
              "USER",// Default
              "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB",// Values
              "The type of key store containing the TLS/SSL client certificate.",// Description
              "false",// IsRequired
              "SSL",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "20",// CLIPosition
              "ConnectionType=FTPS,HTTPS,Azure Data Lake Storage Gen2 SSL,HDFS Secure",// ETC
              "",// Parent
              "",// BrowseType
              "SSLClientCertType", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSLMode ------- ////
              "SSLMode",// PropertyName
              "SSL Mode",// ShortDescription
              "string",// Type
              "AUTOMATIC",// Default
              "AUTOMATIC,NONE,IMPLICIT,EXPLICIT",// Values
              "The authentication mechanism to be used when connecting to the FTP or FTPS server.",// Description
              "true",// IsRequired
              "SSL",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "20",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "SSLMode", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSLServerCert ------- ////
              "SSLServerCert",// PropertyName
              "SSL Server Cert",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The certificate to be accepted from the server when connecting using TLS/SSL.",// Description
              "false",// IsRequired
              "SSL",// Category
              "true",// IsLogging
              "",// Flags
              "11",// JSONPosition
              "20",// CLIPosition
              "",// ETC
              "",// Parent
              "MULTILINE",// BrowseType
              "SSLServerCert", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSOLoginURL ------- ////
              "SSOLoginURL",// PropertyName
              "SSO Login URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The identity provider's login URL.",// Description
              "false",// IsRequired
              "SSO",// Category
              "true",// IsLogging
              "",// Flags
              "8",// JSONPosition
              "5",// CLIPosition
              "AuthScheme=ADFS,OKTA,PingFederate,Crowd",// ETC
              "",// Parent
              "",// BrowseType
              "SSOLoginURL", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- SSOProperties ------- ////
              "SSOProperties",// PropertyName
              "SSO Properties",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Additional properties required to connect to the identity provider in a semicolon-separated list.",// Description
              "false",// IsRequired
              "SSO",// Category
              "true",// IsLogging
              "",// Flags
              "10",// JSONPosition
              "5",// CLIPosition
              "AuthScheme=ADFS,OKTA,OneLogin,PingFederate",// ETC
              "",// Parent
              "",// BrowseType
              "SSOProperties", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- StorageBaseURL ------- ////
              "StorageBaseURL",// PropertyName
              "Storage Base URL",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The URL of a cloud storage service provider.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "25",// JSONPosition
              "2",// CLIPosition
              "ConnectionType=Sharepoint REST,Sharepoint SOAP",// ETC
              "",// Parent
              "",// BrowseType
              "StorageBaseURL", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Tables ------- ////
              "Tables",// PropertyName
              "Tables",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "3",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Tables", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Timeout ------- ////
              "Timeout",// PropertyName
              "Timeout",// ShortDescription
              "int",// Type
              "60",// Default
              "",// Values
              "The value in seconds until the timeout error is thrown, canceling the operation.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "ASTERIABASIC",// BrowseType
              "Timeout", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- TrimSpaces ------- ////
              "TrimSpaces",// PropertyName
              "Trim Spaces",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "Set to True if you want the provider to trim preceeding and trailing spaces in a cell containing a quoted value.",// Description
              "false",// IsRequired
              "Data Formatting",// Category
              "true",// IsLogging
              "",// Flags
              "13",// JSONPosition
              "96",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "TrimSpaces", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- TruncateOnInserts ------- ////
              "TruncateOnInserts",// PropertyName
              "Truncate On Inserts",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "Set to True if you want the provider to truncate on every (batch) insert.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "TruncateOnInserts", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- TypeDetectionScheme ------- ////
              "TypeDetectionScheme",// PropertyName
              "Type Detection Scheme",// ShortDescription
              "string",// Type
              "RowScan",// Default
              "None,RowScan,ColumnCount",// Values
              "Determines how to determine the data types of columns.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "9",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "TypeDetectionScheme", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- URI ------- ////
              "URI",// PropertyName
              "URI",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The Uniform Resource Identifier (URI) for the CSV resource location.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "2",// JSONPosition
              "2",// CLIPosition
              "",// ETC
              "",// Parent
              "KERBEROSSPN FILESELECTOR",// BrowseType
              "URI", // ConnectionStringHelperKeyWord
              "UnrequiredBasic",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- User ------- ////
              "User",// PropertyName
              "User",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "The user account used to authenticate.",// Description
              "true",// IsRequired
              "Authentication",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "1",// CLIPosition
              "AuthScheme=Basic,Digest,NTLM,Negotiate,FTP,ADFS,Okta,PingFederate,OneLogin,OAuthPassword",// ETC
              "",// Parent
              "",// BrowseType
              "User", // ConnectionStringHelperKeyWord
              "RequiredBasic",// PortalTabType
              "",// ShortFormatting
              "true"// ShortFormattingFilePath

              //// ------- UserDefinedViews ------- ////
              ,"UserDefinedViews",// PropertyName
              "User Defined Views",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "A filepath pointing to the JSON configuration file containing your custom views.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "UserDefinedViews", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- UseRowNumbers ------- ////
              "UseRowNumbers",// PropertyName
              "Use Row Numbers",// ShortDescription
              "bool",// Type
              "False",// Default
              "",// Values
              "Set this to true if you are deleting or updating in CSV and you do not want to specify a custom schema. This will create a new column with the name RowNumber which will be used as key for that table.",// Description
              "false",// IsRequired
              "",// Category
              "true",// IsLogging
              "",// Flags
              "",// JSONPosition
              "99",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "UseRowNumbers", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- UseVirtualHosting ------- ////
              "UseVirtualHosting",// PropertyName
              "Use Virtual Hosting",// ShortDescription
              "bool",// Type
              "true",// Default
              "",// Values
              "If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.",// Description
              "false",// IsRequired
              "Connection",// Category
              "true",// IsLogging
              "",// Flags
              "35",// JSONPosition
              "2",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "UseVirtualHosting", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Verbosity ------- ////
              "Verbosity",// PropertyName
              "Verbosity",// ShortDescription
              "string",// Type
              "1",// Default
              "",// Values
              "The verbosity level that determines the amount of detail included in the log file.",// Description
              "false",// IsRequired
              "Logging",// Category
              "true",// IsLogging
              "",// Flags
              "5",// JSONPosition
              "30",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Verbosity", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath

              //// ------- Views ------- ////
              "Views",// PropertyName
              "Views",// ShortDescription
              "string",// Type
              "",// Default
              "",// Values
              "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.",// Description
              "false",// IsRequired
              "Schema",// Category
              "true",// IsLogging
              "",// Flags
              "4",// JSONPosition
              "35",// CLIPosition
              "",// ETC
              "",// Parent
              "",// BrowseType
              "Views", // ConnectionStringHelperKeyWord
              "",// PortalTabType
              "", // ShortFormatting
              "", // ShortFormattingFilePath
        "CacheLocation",
        "Cache Location",
        "string",
        @"%APPDATA%\CData\CSV Data Provider",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "10",
        "40",
        "",
        "",
        "FOLDERSELECTOR",
        "CacheLocation",
        "",
        "",
        "",
        "CacheMetadata",
        "Cache Metadata",
        "bool",
        "false",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "20",
        "40",
        "",
        "",
        "",
        "CacheMetadata",
        "",
        "",
        "",
        "CacheTolerance",
        "Cache Tolerance",
        "int",
        "600",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "15",
        "40",
        "",
        "",
        "",
        "CacheTolerance",
        "",
        "",
        "",
        "Offline",
        "Offline",
        "bool",
        "false",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "16",
        "40",
        "",
        "",
        "",
        "Offline",
        "",
        "",
        "",
        "Accept",
        "Accept",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "Accept",
        "",
        "",
        "",
        "AcceptContentType",
        "Accept Content Type",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "AcceptContentType",
        "",
        "",
        "",
        "AllowLoadLocalInfile",
        "Allow Load Local Infile",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "AllowLoadLocalInfile",
        "",
        "",
        "",
        "AllowLocalInfile",
        "Allow Local Infile",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "AllowLocalInfile",
        "",
        "",
        "",
        "AllowNormalizeBitAsBool",
        "Allow Normalize Bit As Bool",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "AllowNormalizeBitAsBool",
        "",
        "",
        "",
        "AllowReadOnlyColumnsInUpdate",
        "Allow Read Only Columns In Update",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "AllowReadOnlyColumnsInUpdate",
        "",
        "",
        "",
        "AmazonS3Region",
        "Amazon S3 Region",
        "string",
        "",
        "",
        "",
        "false",
        "AWS Authentication",
        "false",
        "",
        "21",
        "3",
        "",
        "",
        "",
        "AmazonS3Region",
        "",
        "",
        "",
        "AppendZeroSuffixToDecimal",
        "Append Zero Suffix To Decimal",
        "bool",
        "True",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "AppendZeroSuffixToDecimal",
        "",
        "",
        "",
        "AzureAccount",
        "Azure Account",
        "string",
        "",
        "",
        "",
        "true",
        "Azure Authentication",
        "false",
        "",
        "5",
        "4",
        "URI=azureblob://*,azuredatalakestore://*,adl://*,abfs://*,abfss://*",
        "",
        "",
        "AzureAccount",
        "",
        "",
        "",
        "BooleanAsBit",
        "Boolean As Bit",
        "bool",
        "True",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "BooleanAsBit",
        "",
        "",
        "",
        "BooleanColumnSize",
        "Boolean Column Size",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "BooleanColumnSize",
        "",
        "",
        "",
        "CacheCommandTimeout",
        "Cache Command Timeout",
        "string",
        "300",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "50",
        "40",
        "",
        "",
        "",
        "CacheCommandTimeout",
        "",
        "",
        "",
        "CacheDbHasPoolingEnabled",
        "Cache Db Has Pooling Enabled",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "CacheDbHasPoolingEnabled",
        "",
        "",
        "",
        "CacheOptions",
        "Cache Options",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "53",
        "40",
        "",
        "",
        "",
        "CacheOptions",
        "",
        "",
        "",
        "CacheSchema",
        "Cache Schema",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "25",
        "40",
        "",
        "",
        "",
        "CacheSchema",
        "",
        "",
        "",
        "CacheStatusConnection",
        "Cache Status Connection",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "54",
        "40",
        "",
        "",
        "",
        "CacheStatusConnection",
        "",
        "",
        "",
        "CacheStatusProvider",
        "Cache Status Provider",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "55",
        "40",
        "",
        "",
        "",
        "CacheStatusProvider",
        "",
        "",
        "",
        "CacheTransactionSize",
        "Cache Transaction Size",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "56",
        "40",
        "",
        "",
        "",
        "CacheTransactionSize",
        "",
        "",
        "",
        "CheckPromptMode",
        "Check Prompt Mode",
        "bool",
        "True",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "CheckPromptMode",
        "",
        "",
        "",
        "Class",
        "Class",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "Class",
        "",
        "",
        "",
        "ConnectTimeout",
        "Connect Timeout",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ConnectTimeout",
        "",
        "",
        "",
        "ContentBidiFormatStr",
        "Content Bidi Format Str",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ContentBidiFormatStr",
        "",
        "",
        "",
        "ConvertDatetimeToGMT",
        "Convert Datetime To GMT",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ConvertDatetimeToGMT",
        "",
        "",
        "",
        "CustomizedDefaultSchemaName",
        "Customized Default Schema Name",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "CustomizedDefaultSchemaName",
        "",
        "",
        "",
        "CustomizedLog",
        "Customized Log",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "CustomizedLog",
        "",
        "",
        "",
        "Database",
        "Database",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "Database",
        "",
        "",
        "",
        "DateStringFormat",
        "Date String Format",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DateStringFormat",
        "",
        "",
        "",
        "DateTimeStringFormat",
        "Date Time String Format",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DateTimeStringFormat",
        "",
        "",
        "",
        "DbTable",
        "Db Table",
        "string",
        "",
        "",
        "",
        "false",
        "Spark",
        "false",
        "",
        "1",
        "51",
        "",
        "",
        "",
        "DbTable",
        "",
        "",
        "",
        "DefaultColumnSize",
        "Default Column Size",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DefaultColumnSize",
        "",
        "",
        "",
        "DefaultDecimalPrecision",
        "Default Decimal Precision",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DefaultDecimalPrecision",
        "",
        "",
        "",
        "DefaultDecimalScale",
        "Default Decimal Scale",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DefaultDecimalScale",
        "",
        "",
        "",
        "DefaultLongVarcharColumnSize",
        "Default Long Varchar Column Size",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DefaultLongVarcharColumnSize",
        "",
        "",
        "",
        "DefaultTimestampScale",
        "Default Timestamp Scale",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DefaultTimestampScale",
        "",
        "",
        "",
        "DisableTelemetry",
        "Disable Telemetry",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DisableTelemetry",
        "",
        "",
        "",
        "Driver",
        "Driver",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "Driver",
        "",
        "",
        "",
        "DriverConfigOnly",
        "Driver Config Only",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "DriverConfigOnly",
        "",
        "",
        "",
        "EmptyDateValue",
        "Empty Date Value",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EmptyDateValue",
        "",
        "",
        "",
        "EnabledScriptTypes",
        "Enabled Script Types",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "EnabledScriptTypes",
        "",
        "",
        "",
        "EnableLooseCriteriaEvaluation",
        "Enable Loose Criteria Evaluation",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EnableLooseCriteriaEvaluation",
        "",
        "",
        "",
        "EnableMultipeSyncs",
        "Enable Multipe Syncs",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EnableMultipeSyncs",
        "",
        "",
        "",
        "EnablePaging",
        "Enable Paging",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "EnablePaging",
        "",
        "",
        "",
        "EnablePowerBICriteriaModifier",
        "Enable Power BI Criteria Modifier",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EnablePowerBICriteriaModifier",
        "",
        "",
        "",
        "EncAlgo",
        "Enc Algo",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EncAlgo",
        "",
        "",
        "",
        "EncIV",
        "Enc IV",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EncIV",
        "",
        "",
        "",
        "EncKey",
        "Enc Key",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EncKey",
        "",
        "",
        "",
        "EncKeyLen",
        "Enc Key Len",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "EncKeyLen",
        "",
        "",
        "",
        "EncodePostData",
        "Encode Post Data",
        "bool",
        "true",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "EncodePostData",
        "",
        "",
        "",
        "ExcludeEmbeddedSchemas",
        "Exclude Embedded Schemas",
        "string",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ExcludeEmbeddedSchemas",
        "",
        "",
        "",
        "ExecuteStoredProcForSchema",
        "Execute Stored Proc For Schema",
        "string",
        "True",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ExecuteStoredProcForSchema",
        "",
        "",
        "",
        "FetchSize",
        "Fetch Size",
        "int",
        "",
        "",
        "",
        "false",
        "Spark",
        "false",
        "",
        "3",
        "51",
        "",
        "",
        "",
        "FetchSize",
        "",
        "",
        "",
        "HDR",
        "HDR",
        "string",
        "Yes",
        "Yes,No",
        "",
        "false",
        "Data Formatting",
        "false",
        "",
        "17",
        "96",
        "",
        "",
        "",
        "HDR",
        "",
        "",
        "",
        "HideConnectionStringInLog",
        "Hide Connection String In Log",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "HideConnectionStringInLog",
        "",
        "",
        "",
        "HideCustomerDataInExceptions",
        "Hide Customer Data In Exceptions",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "HideCustomerDataInExceptions",
        "",
        "",
        "",
        "HideProperties",
        "Hide Properties",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "HideProperties",
        "",
        "",
        "",
        "IdentifierQuoteString",
        "Identifier Quote String",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "IdentifierQuoteString",
        "",
        "",
        "",
        "IgnoreTypeErrors",
        "Ignore Type Errors",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "IgnoreTypeErrors",
        "",
        "",
        "",
        "IgnoreTypes",
        "Ignore Types",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "IgnoreTypes",
        "",
        "",
        "",
        "IncludeResourceColumns",
        "Include Resource Columns",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "IncludeResourceColumns",
        "",
        "",
        "",
        "IncludeSynonyms",
        "Include Synonyms",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "IncludeSynonyms",
        "",
        "",
        "",
        "InvariantDecimalString",
        "Invariant Decimal String",
        "bool",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "InvariantDecimalString",
        "",
        "",
        "",
        "Jar",
        "Jar",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "Jar",
        "",
        "",
        "",
        "JdbcDriverClassName",
        "Jdbc Driver Class Name",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "JdbcDriverClassName",
        "",
        "",
        "",
        "JdbcURL",
        "Jdbc URL",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "JdbcURL",
        "",
        "",
        "",
        "LogPrefix",
        "Log Prefix",
        "string",
        "",
        "",
        "",
        "false",
        "Logging",
        "false",
        "",
        "20",
        "30",
        "",
        "",
        "",
        "LogPrefix",
        "",
        "",
        "",
        "MaxKeyColumnSize",
        "Max Key Column Size",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "MaxKeyColumnSize",
        "",
        "",
        "",
        "MaxPrecision",
        "Max Precision",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "MaxPrecision",
        "",
        "",
        "",
        "MaxThreads",
        "Max Threads",
        "string",
        "5",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "MaxThreads",
        "",
        "",
        "",
        "MetadataBidiFormatStr",
        "Metadata Bidi Format Str",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "MetadataBidiFormatStr",
        "",
        "",
        "",
        "MinimumDateTime",
        "Minimum Date Time",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "MinimumDateTime",
        "",
        "",
        "",
        "OAuthEncryptKey",
        "OAuth Encrypt Key",
        "string",
        "",
        "",
        "",
        "false",
        "OAuth",
        "false",
        "SENSITIVE",
        "60",
        "10",
        "",
        "",
        "",
        "OAuthEncryptKey",
        "",
        "",
        "",
        "OdaDriverClass",
        "Oda Driver Class",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "OdaDriverClass",
        "",
        "",
        "",
        "OdaJndiName",
        "Oda Jndi Name",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "OdaJndiName",
        "",
        "",
        "",
        "OdaPassword",
        "Oda Password",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "PASSWORD",
        "",
        "",
        "",
        "",
        "",
        "OdaPassword",
        "",
        "",
        "",
        "OdaPropertyConfigId",
        "Oda Property Config Id",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "OdaPropertyConfigId",
        "",
        "",
        "",
        "OdaURL",
        "Oda URL",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "OdaURL",
        "",
        "",
        "",
        "OdaUser",
        "Oda User",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "OdaUser",
        "",
        "",
        "",
        "OEMKey",
        "OEM Key",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "SENSITIVE",
        "",
        "",
        "",
        "",
        "",
        "OEMKey",
        "",
        "",
        "",
        "PartSize",
        "Part Size",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "PartSize",
        "",
        "",
        "",
        "PLI",
        "PLI",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "SENSITIVE",
        "",
        "",
        "",
        "",
        "",
        "PLI",
        "",
        "",
        "",
        "PreferredDateFormats",
        "Preferred Date Formats",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "PreferredDateFormats",
        "",
        "",
        "",
        "PreloadDataLocation",
        "Preload Data Location",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "FILESELECTOR",
        "PreloadDataLocation",
        "",
        "",
        "",
        "Prompt",
        "Prompt",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "Prompt",
        "",
        "",
        "",
        "ProviderPermissions",
        "Provider Permissions",
        "string",
        "All",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ProviderPermissions",
        "",
        "",
        "",
        "PushNullTextAsNull",
        "Push Null Text As Null",
        "bool",
        "false",
        "",
        "",
        "false",
        "Data Formatting",
        "false",
        "",
        "16",
        "96",
        "",
        "",
        "VARIANT",
        "PushNullTextAsNull",
        "",
        "",
        "",
        "PWD",
        "PWD",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "PASSWORD",
        "",
        "",
        "",
        "",
        "",
        "PWD",
        "",
        "",
        "",
        "Query",
        "Query",
        "string",
        "",
        "",
        "",
        "false",
        "Spark",
        "false",
        "",
        "2",
        "51",
        "",
        "",
        "",
        "Query",
        "",
        "",
        "",
        "QueryCache",
        "Query Cache",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "57",
        "40",
        "",
        "",
        "",
        "QueryCache",
        "",
        "",
        "",
        "RemarksReporting",
        "Remarks Reporting",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "RemarksReporting",
        "",
        "",
        "",
        "ReplaceInvalidDatesWithNull",
        "Replace Invalid Dates With Null",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ReplaceInvalidDatesWithNull",
        "",
        "",
        "",
        "ReplaceInvalidTypesWithNull",
        "Replace Invalid Types With Null",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ReplaceInvalidTypesWithNull",
        "",
        "",
        "",
        "ReplicateIgnoreDeletedErrors",
        "Replicate Ignore Deleted Errors",
        "bool",
        "false",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "58",
        "40",
        "",
        "",
        "",
        "ReplicateIgnoreDeletedErrors",
        "",
        "",
        "",
        "ReplicateInterval",
        "Replicate Interval",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "59",
        "40",
        "",
        "",
        "",
        "ReplicateInterval",
        "",
        "",
        "",
        "ReplicateStartDate",
        "Replicate Start Date",
        "string",
        "",
        "",
        "",
        "false",
        "Caching",
        "false",
        "",
        "60",
        "40",
        "",
        "",
        "",
        "ReplicateStartDate",
        "",
        "",
        "",
        "ReportMetadataExceptions",
        "Report Metadata Exceptions",
        "bool",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ReportMetadataExceptions",
        "",
        "",
        "",
        "ReturnCatalog",
        "Return Catalog",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ReturnCatalog",
        "",
        "",
        "",
        "ReturnSchema",
        "Return Schema",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ReturnSchema",
        "",
        "",
        "",
        "ReturnViewsAsTables",
        "Return Views As Tables",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ReturnViewsAsTables",
        "",
        "",
        "",
        "RoleARN",
        "Role ARN",
        "string",
        "",
        "",
        "",
        "false",
        "AWS Authentication",
        "false",
        "",
        "11",
        "3",
        "",
        "",
        "",
        "RoleARN",
        "",
        "",
        "",
        "SchemaCacheDuration",
        "Schema Cache Duration",
        "string",
        "3600",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SchemaCacheDuration",
        "",
        "",
        "",
        "SelectMethod",
        "Select Method",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SelectMethod",
        "",
        "",
        "",
        "SetBigStringTryClob",
        "Set Big String Try Clob",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SetBigStringTryClob",
        "",
        "",
        "",
        "SharepointURL",
        "Sharepoint URL",
        "string",
        "",
        "",
        "",
        "false",
        "Connection",
        "false",
        "",
        "99",
        "2",
        "",
        "",
        "",
        "SharepointURL",
        "",
        "",
        "",
        "SkipSchemaIni",
        "Skip Schema Ini",
        "bool",
        "false",
        "",
        "",
        "false",
        "Schema",
        "false",
        "",
        "6",
        "35",
        "",
        "",
        "",
        "SkipSchemaIni",
        "",
        "",
        "",
        "SQLDBMSName",
        "SQLDBMS Name",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SQLDBMSName",
        "",
        "",
        "",
        "SSLCert",
        "SSL Cert",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "MULTILINE",
        "SSLCert",
        "",
        "",
        "",
        "SSOPassword",
        "SSO Password",
        "string",
        "",
        "",
        "",
        "false",
        "SSO",
        "false",
        "PASSWORD",
        "100",
        "5",
        "",
        "",
        "",
        "SSOPassword",
        "",
        "",
        "",
        "SSOProvider",
        "SSO Provider",
        "string",
        "",
        "OKTA,OneLogin,ADFS",
        "",
        "false",
        "SSO",
        "false",
        "",
        "101",
        "5",
        "",
        "",
        "",
        "SSOProvider",
        "",
        "",
        "",
        "SSOUser",
        "SSO User",
        "string",
        "",
        "",
        "",
        "false",
        "SSO",
        "false",
        "",
        "99",
        "5",
        "",
        "",
        "",
        "SSOUser",
        "",
        "",
        "",
        "SupportAccessLinkedMode",
        "Support Access Linked Mode",
        "bool",
        "True",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SupportAccessLinkedMode",
        "",
        "",
        "",
        "SupportEnhancedSQL",
        "Support Enhanced SQL",
        "bool",
        "true",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "SupportEnhancedSQL",
        "",
        "",
        "",
        "SupportNativeDataType",
        "Support Native Data Type",
        "bool",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SupportNativeDataType",
        "",
        "",
        "",
        "SupportsCatalogsInTableDefinitions",
        "Supports Catalogs In Table Definitions",
        "bool",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SupportsCatalogsInTableDefinitions",
        "",
        "",
        "",
        "SupportsSchemasInTableDefinitions",
        "Supports Schemas In Table Definitions",
        "bool",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "SupportsSchemasInTableDefinitions",
        "",
        "",
        "",
        "TestPooledConnection",
        "Test Pooled Connection",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "TestPooledConnection",
        "",
        "",
        "",
        "ThrowsKeyNotFound",
        "Throws Key Not Found",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ThrowsKeyNotFound",
        "",
        "",
        "",
        "TimeStringFormat",
        "Time String Format",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "TimeStringFormat",
        "",
        "",
        "",
        "TransactionAsBatch",
        "Transaction As Batch",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "TransactionAsBatch",
        "",
        "",
        "",
        "UID",
        "UID",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "UID",
        "",
        "",
        "",
        "URL",
        "URL",
        "string",
        "",
        "",
        "",
        "false",
        "Connection",
        "false",
        "",
        "100",
        "2",
        "",
        "",
        "",
        "URL",
        "",
        "",
        "",
        "UseCacheInAccessLinkedMode",
        "Use Cache In Access Linked Mode",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "UseCacheInAccessLinkedMode",
        "",
        "",
        "",
        "UseColumnLabelAsColumnName",
        "Use Column Label As Column Name",
        "bool",
        "false",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "UseColumnLabelAsColumnName",
        "",
        "",
        "",
        "UseEC2Roles",
        "Use EC2 Roles",
        "bool",
        "False",
        "",
        "",
        "false",
        "AWS Authentication",
        "false",
        "",
        "16",
        "3",
        "",
        "",
        "",
        "UseEC2Roles",
        "",
        "",
        "",
        "UseInternalSecurityAPI",
        "Use Internal Security API",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "UseInternalSecurityAPI",
        "",
        "",
        "",
        "UserAgent",
        "User Agent",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "UserAgent",
        "",
        "",
        "",
        "Username",
        "Username",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "Username",
        "",
        "",
        "",
        "UserViewsSchemaName",
        "User Views Schema Name",
        "string",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "UserViewsSchemaName",
        "",
        "",
        "",
        "UseSimpleColumnNames",
        "Use Simple Column Names",
        "bool",
        "True",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "UseSimpleColumnNames",
        "",
        "",
        "",
        "UseSSO",
        "Use SSO",
        "bool",
        "false",
        "",
        "",
        "false",
        "SSO",
        "false",
        "",
        "102",
        "5",
        "",
        "",
        "",
        "UseSSO",
        "",
        "",
        "",
        "UseTempFile",
        "Use Temp File",
        "bool",
        "",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "99",
        "",
        "",
        "",
        "UseTempFile",
        "",
        "",
        "",
        "ValidateStoredProcedureParameters",
        "Validate Stored Procedure Parameters",
        "string",
        "False",
        "",
        "",
        "false",
        "",
        "false",
        "",
        "",
        "",
        "",
        "",
        "",
        "ValidateStoredProcedureParameters",
        "",
        "",
        ""
        };
            // Hands the freshly built array to the return variable unchanged. No filtering,
            // sorting or copying takes place, so entries come back in exactly the order written
            // above.
            result = properties;
            // Returns the same reference that was just built. Because the array was allocated
            // during this call, the caller becomes its only holder.
            return result;}
    }
}
