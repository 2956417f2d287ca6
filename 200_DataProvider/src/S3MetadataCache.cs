/*
 * Keeps a fixed catalog of script texts and table rows for each data provider. The static
 * constructor builds it once and hands it out through small instances. Two static maps are keyed
 * by upper-cased provider name: one leads to a map from upper-cased script names to XML script
 * text, the other to a list of five-element table rows. ForProvider and GetAmazonS3 construct an
 * instance and, when the provider key is registered, point its scripts and tables at that
 * provider's entries; otherwise the instance keeps its own empty map and list. Instance lookups
 * then go through GetScript, HasScript, GetTables and GetValues.
 */
using System;
using System.Collections.Generic;

namespace DataProvider {
	/// <summary>
	/// Only one provider, under the key "AMAZONS3", is registered here. The constructor is private,
	/// so instances come only from ForProvider and GetAmazonS3, and each starts with empty
	/// collections until ForProvider replaces them.
	/// </summary>
	internal class S3MetadataCache {
		/// <summary>
		/// Maps an upper-cased provider name to that provider's script map. Script keys are
		/// upper-case names with a suffix: .RSD for tables, views and system tables, .RSB for
		/// procedures. Only the static constructor writes to it.
		/// </summary>
		private static KeyValueMap<string, KeyValueMap<string, string>> providerScripts;

		/// <summary>
		/// Maps an upper-cased provider name to its table rows. Each row is a string[5]: the kind
		/// ("TABLE" or "VIEW"), then "title", the name, "description" and the description text.
		/// Indexes 1 and 3 hold labels and indexes 2 and 4 their values.
		/// </summary>
		private static KeyValueMap<string, List<string[]>> providerTables;

		/// <summary>
		/// The initializer gives each instance an empty map. That map stays in place when
		/// ForProvider gets an unregistered provider, so GetScript on such an instance returns null
		/// instead of failing on a null field.
		/// </summary>
		private KeyValueMap<string, string> scripts = new KeyValueMap<string, string>();

		/// <summary>
		/// This empty list is what GetTables returns for an unregistered provider, so callers get
		/// an empty list rather than null.
		/// </summary>
		private List<string[]> tables = new RecordList2<string[]>();

		/// <summary>
		/// Private so that construction goes through ForProvider, which decides whether the
		/// instance's collections are replaced by a registered provider's entries.
		/// </summary>
		private S3MetadataCache() {
		}

		/// <summary>
		/// Runs once, before the type is first used. It creates both static maps, registers the
		/// table rows, then registers and fills the script map. Nothing else in this class adds to
		/// these maps afterwards.
		/// </summary>
		static S3MetadataCache() {
			// Both maps must exist before RegisterAmazonS3Tables runs, because it writes into
			// providerTables; calling it before these two lines would hit a null static field.
			providerScripts = new KeyValueMap<string, KeyValueMap<string, string>>();
			providerTables = new KeyValueMap<string, List<string[]>>();
			// Table rows are registered before the script map is built. The two registrations
			// touch different maps, so only their placement after the map creation above matters.
			RegisterAmazonS3Tables();
			// The script map is stored under the provider key before any script is added, and is
			// then filled through this same local reference.
			KeyValueMap<string, string> dictionary = new KeyValueMap<string, string>();
			// "AmazonS3".ToUpper() gives "AMAZONS3". ForProvider and ContainsProvider use the same
			// ToUpper call, so provider keys are cased the same way at registration and at lookup.
			// GetScript uses ToUpperInvariant for script names instead.
			providerScripts.I("AmazonS3".ToUpper(), dictionary);
			// Buckets is one of the two entries listed as TABLE in AddAmazonS3Tables. Like
			// Objects, it defines GET, POST and DELETE blocks, calling amazons3adoSelect,
			// amazons3adoInsert and amazons3adoDelete. Bucket is the required key column, and the
			// other three columns are readonly. Each attr pairs a column name with an
			// other:internalname, for example CreationDate with created.
			dictionary.I("BUCKETS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Buckets\" description=\"Returns information for buckets. Buckets are used to store objects, which consist of data and its metadata.\"><attr name=\"Bucket\" xs:type=\"string\" required=\"true\" other:internalname=\"bucket\" key=\"true\" desc=\"The bucket's name.\" /><attr name=\"CreationDate\" xs:type=\"timestamp\" required=\"false\" other:internalname=\"created\" desc=\"The date the bucket was created.\" readonly=\"true\" /><attr name=\"OwnerId\" xs:type=\"string\" required=\"false\" other:internalname=\"ownerid\" desc=\"The bucket owner's canonical user ID.\" readonly=\"true\" /><attr name=\"OwnerDisplayName\" xs:type=\"string\" required=\"false\" other:internalname=\"ownername\" desc=\"The bucket owner's display name.\" readonly=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script><rsb:script method=\"POST\"><rsb:call op=\"amazons3adoInsert\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script><rsb:script method=\"DELETE\"><rsb:call op=\"amazons3adoDelete\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// Views differ from the two tables: they define only a GET block and set relativexPath
			// and apiTableName before the call. Here each Grant element under
			// /AccessControlPolicy/AccessControlList gives a row, with table name acl. Grantee
			// columns use slash paths such as grantee/id, and Bucket is marked other:filterable.
			dictionary.I("BUCKETSACL.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"BucketsACL\" description=\"Returns the access control list (ACL) of a bucket. An ACL allows you to set permissions on each object in a specific bucket.\"><attr name=\"GranteeType\" xs:type=\"string\" other:internalname=\"grantee_type\" desc=\"The display name of the user.\" /><attr name=\"GranteeId\" xs:type=\"string\" other:internalname=\"grantee/id\" desc=\"The ID of the user.\" /><attr name=\"GranteeDisplayName\" xs:type=\"string\" other:internalname=\"grantee/displayname\" desc=\"The display name of the user.\" /><attr name=\"GranteeURI\" xs:type=\"string\" other:internalname=\"grantee/uri\" desc=\"The display name of the user.\" /><attr name=\"Permission\" xs:type=\"string\" other:internalname=\"permission\" desc=\"Permission given to the user or group.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the bucket that the ACL belongs to.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/AccessControlPolicy/AccessControlList/Grant\" /><rsb:set attr=\"apiTableName\" value=\"acl\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// Rows come from AnalyticsConfiguration elements under
			// ListBucketAnalyticsConfigurationsResult, with apiTableName analytics. Internal names
			// run several levels deep. For example, DestinationBucket pairs with
			// StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Bucket. Id is the
			// key column.
			dictionary.I("BUCKETSANALYTICS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"BucketsAnalytics\" description=\"Returns an analytics configuration (identified by the analytics configuration ID) from the bucket.\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:internalname=\"Id\" desc=\"The ID that identifies the analytics configuration.\" /><attr name=\"FilterPrefix\" xs:type=\"string\" other:internalname=\"Filter/Prefix\" desc=\"The prefix that an object must have to be included in the analytics results.\" /><attr name=\"OutputSchemaVersion\" xs:type=\"string\" other:internalname=\"StorageClassAnalysis/DataExport/OutputSchemaVersion\" desc=\"The version of the output schema to use when exporting data. Must be V_1.\" /><attr name=\"DestinationBucket\" xs:type=\"string\" other:internalname=\"StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Bucket\" desc=\"The Amazon Resource Name (ARN) of the bucket where analytics results are published.\" /><attr name=\"DestinationFormat\" xs:type=\"string\" other:internalname=\"StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Format\" desc=\"Specifies the output format of the analytics results.\" /><attr name=\"DestinationPrefix\" xs:type=\"string\" other:internalname=\"StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Prefix\" desc=\"The prefix that is prepended to all analytics results.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the current bucket.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/ListBucketAnalyticsConfigurationsResult/AnalyticsConfiguration\" /><rsb:set attr=\"apiTableName\" value=\"analytics\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// Each CORSRule under CORSConfiguration becomes a row with apiTableName cors. Id pairs
			// with the upper-case internal name ID, unlike the analytics view, where it pairs with
			// Id. Every column, MaxAgeSeconds included, is typed string.
			dictionary.I("BUCKETSCORS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"BucketsCORS\" description=\"Returns the CORS configuration information set for the bucket. CORS allows cross-domain communication.\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:internalname=\"ID\" desc=\"An optional unique identifier for the rule.\" /><attr name=\"AllowedOrigin\" xs:type=\"string\" other:internalname=\"AllowedOrigin\" desc=\"One or more response headers that you want customers to be able to access from their applications.\" /><attr name=\"AllowedMethod\" xs:type=\"string\" other:internalname=\"AllowedMethod\" desc=\"Identifies an HTTP method that the domain/origin specified in the rule is allowed to execute.\" /><attr name=\"MaxAgeSeconds\" xs:type=\"string\" other:internalname=\"MaxAgeSeconds\" desc=\"The time in seconds that your browser is to cache the preflight response for the specified resource.\" /><attr name=\"AllowedHeader\" xs:type=\"string\" other:internalname=\"AllowedHeader\" desc=\"Specifies which headers are allowed in a pre-flight OPTIONS request through the Access-Control-Request-Headers header.\" /><attr name=\"ExposeHeader\" xs:type=\"string\" other:internalname=\"ExposeHeader\" desc=\"One or more headers in the response that you want customers to be able to access from their applications.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the bucket that CORS belongs to.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/CORSConfiguration/CORSRule\" /><rsb:set attr=\"apiTableName\" value=\"cors\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// InventoryConfiguration elements under ListInventoryConfigurationsResult give the
			// rows, with apiTableName inventory. The three destination columns pair with paths
			// under Destination/S3BucketDestination, and ScheduleFrequency with
			// Schedule/Frequency.
			dictionary.I("BUCKETSINVENTORY.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"BucketsInventory\" description=\"Returns an inventory configuration (identified by the inventory configuration ID) from the bucket.\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:internalname=\"ID\" desc=\"The ID that identifies the inventory configuration.\" /><attr name=\"IsEnabled\" xs:type=\"string\" other:internalname=\"IsEnabled\" desc=\"Specifies whether the inventory is enabled or disabled.\" /><attr name=\"DestinationFormat\" xs:type=\"string\" other:internalname=\"Destination/S3BucketDestination/Format\" desc=\"Specifies the output format of the inventory results.\" /><attr name=\"DestinationBucket\" xs:type=\"string\" other:internalname=\"Destination/S3BucketDestination/Bucket\" desc=\"The Amazon Resource Name (ARN) of the bucket where inventory results are published.\" /><attr name=\"DestinationEncryption\" xs:type=\"string\" other:internalname=\"Destination/S3BucketDestination/Encryption\" desc=\"Contains the type of server-side encryption used to encrypt the inventory results.\" /><attr name=\"ScheduleFrequency\" xs:type=\"string\" other:internalname=\"Schedule/Frequency\" desc=\"Specifies how frequently inventory results are produced.\" /><attr name=\"IncludedObjectVersions\" xs:type=\"string\" other:internalname=\"IncludedObjectVersions\" desc=\"Object versions to include in the inventory list.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the current bucket.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/ListInventoryConfigurationsResult/InventoryConfiguration\" /><rsb:set attr=\"apiTableName\" value=\"inventory\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// One row per Rule under LifecycleConfiguration, with apiTableName lifecycle.
			// Transition and Expiration are typed long and pair with Transition/Days and
			// Expiration/Days. Storage pairs with Transition/StorageClass, so one rule's
			// transition is spread over two columns.
			dictionary.I("BUCKETSLIFECYCLE.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"BucketsLifecycle\" description=\"Returns the lifecycle configuration information set on the bucket.\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:internalname=\"ID\" desc=\"Unique identifier for the rule.\" /><attr name=\"Filter\" xs:type=\"string\" other:internalname=\"Filter\" desc=\"Container element describing one or more filters used to identify a subset of objects to which the lifecycle rule applies.\" /><attr name=\"Status\" xs:type=\"string\" other:internalname=\"Status\" desc=\"If enabled, Amazon S3 executes the rule as scheduled. If disabled, Amazon S3 ignores the rule.\" /><attr name=\"Transition\" xs:type=\"long\" other:internalname=\"Transition/Days\" desc=\"Specifies a period in the objects' lifetime when Amazon S3 should transition them to the STANDARD_IA, ONEZONE_IA, or GLACIER storage class.\" /><attr name=\"Storage\" xs:type=\"string\" other:internalname=\"Transition/StorageClass\" desc=\"Specifies the Amazon S3 storage class to which you want to transition the object.\" /><attr name=\"Expiration\" xs:type=\"long\" other:internalname=\"Expiration/Days\" desc=\"Specifies a period in the object's lifetime when Amazon S3 should take the appropriate expiration action.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the current bucket.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/LifecycleConfiguration/Rule\" /><rsb:set attr=\"apiTableName\" value=\"lifecycle\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// One row per Rule under ReplicationConfiguration, with apiTableName replication.
			// DeleteMarkerStatus pairs with DeleteMarkerReplication/Status and DestinationBucket
			// with Destination/Bucket.
			dictionary.I("BUCKETSREPLICATION.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"BucketsReplication\" description=\"Returns a bucket's replication configuration.\"><attr name=\"Id\" xs:type=\"string\" key=\"true\" other:internalname=\"ID\" desc=\"The unique identifier for the rule.\" /><attr name=\"Priority\" xs:type=\"string\" other:internalname=\"Priority\" desc=\"If you specify multiple rules with overlapping filters, identifies the rule priority.\" /><attr name=\"Status\" xs:type=\"string\" other:internalname=\"Status\" desc=\"Whether a rule is enabled. If Status is not set to Enabled, Amazon S3 ignores the rule.\" /><attr name=\"DeleteMarkerStatus\" xs:type=\"string\" other:internalname=\"DeleteMarkerReplication/Status\" desc=\"A container that describes whether Amazon S3 replicates the delete markers.\" /><attr name=\"DestinationBucket\" xs:type=\"string\" other:internalname=\"Destination/Bucket\" desc=\"The name of the bucket where Amazon S3 stores replicas of objects identified by the rule.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the current bucket.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/ReplicationConfiguration/Rule\" /><rsb:set attr=\"apiTableName\" value=\"replication\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// The second TABLE entry. Object and Bucket are both keys and both required, so a row
			// is identified by the pair. Object pairs with rss:title and is the only attr in this
			// catalog with other:supportedOperators (= and LIKE). The POST block places an
			// api:throw with code 400 inside the insert call, naming UploadObject. GET and DELETE
			// call select and delete as Buckets does.
			dictionary.I("OBJECTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Objects\" description=\"Returns information for objects inside a specific bucket.\"><attr name=\"Object\" xs:type=\"string\" required=\"true\" other:internalname=\"rss:title\" key=\"true\" other:filterable=\"true\" other:supportedOperators=\"=,LIKE\" desc=\"Objects's name.\" /><attr name=\"Description\" xs:type=\"string\" required=\"false\" other:internalname=\"rss:description\" desc=\"Object's description.\" /><attr name=\"LastModified\" xs:type=\"datetime\" required=\"false\" other:internalname=\"lastmod\" desc=\"Date the object was last modified.\" /><attr name=\"OwnerId\" xs:type=\"string\" required=\"false\" other:internalname=\"ownerid\" desc=\"Objects owner's canonical user ID.\" /><attr name=\"OwnerDisplayName\" xs:type=\"string\" required=\"false\" other:internalname=\"ownername\" desc=\"Objects owner's display name.\" /><attr name=\"Size\" xs:type=\"string\" required=\"false\" other:internalname=\"size\" desc=\"Objects size.\" /><attr name=\"Etag\" xs:type=\"string\" required=\"false\" other:internalname=\"etag\" desc=\"Objects Etag.\" /><attr name=\"Bucket\" xs:type=\"string\" required=\"true\" other:internalname=\"bucket\" key=\"true\" other:filterable=\"true\" desc=\"Bucket in which the object is located.\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script><rsb:script method=\"POST\"><rsb:call op=\"amazons3adoInsert\" out=\"toout\"><api:throw code=\"400\" desc=\"Inserts are not supported for Objects. To create new Objects, use the stored procedure UploadObject.\" /><rsb:push item=\"toout\" /></rsb:call></rsb:script><rsb:script method=\"DELETE\"><rsb:call op=\"amazons3adoDelete\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// Uses the same relativexPath and apiTableName acl as BucketsACL. Its grantee internal
			// names use underscores (grantee_id) instead of slash paths. An extra filterable
			// Object column sits beside Bucket.
			dictionary.I("OBJECTSACL.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"ObjectsACL\" description=\"Returns the access control list (ACL) of an object.\"><attr name=\"GranteeType\" xs:type=\"string\" other:internalname=\"grantee_type\" desc=\"Display name of the user.\" /><attr name=\"GranteeId\" xs:type=\"string\" other:internalname=\"grantee_id\" desc=\"The ID of the user.\" /><attr name=\"GranteeDisplayName\" xs:type=\"string\" other:internalname=\"grantee_displayname\" desc=\"Display name of the user.\" /><attr name=\"GranteeURI\" xs:type=\"string\" other:internalname=\"grantee_uri\" desc=\"Display name of the user.\" /><attr name=\"Permission\" xs:type=\"string\" other:internalname=\"permission\" desc=\"Permission given to the user or group.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"Name of the bucket which includes this object.\" /><attr name=\"Object\" xs:type=\"string\" other:internalname=\"object\" other:filterable=\"true\" desc=\"Name of the object which includes this ACL.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/AccessControlPolicy/AccessControlList/Grant\" /><rsb:set attr=\"apiTableName\" value=\"acl\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// relativexPath points at the PublicAccessBlockConfiguration element itself rather
			// than at a repeated child, and all four settings are typed boolean. Its apiTableName,
			// publicAccessBlock, is the only mixed-case table name set in this catalog.
			dictionary.I("PUBLICACCESSBLOCK.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"PublicAccessBlock\" description=\"Retrieves the PublicAccessBlock configuration for an Amazon S3 bucket.\"><attr name=\"BlockPublicAcls\" xs:type=\"boolean\" other:internalname=\"BlockPublicAcls\" desc=\"Specifies whether Amazon S3 will block public access control lists (ACLs) for this bucket and objects in this bucket.\" /><attr name=\"IgnorePublicAcls\" xs:type=\"boolean\" other:internalname=\"IgnorePublicAcls\" desc=\"Specifies whether Amazon S3 will ignore public ACLs for this bucket and objects in this bucket.\" /><attr name=\"BlockPublicPolicy\" xs:type=\"boolean\" other:internalname=\"BlockPublicPolicy\" desc=\"Specifies whether Amazon S3 will block public bucket policies for this bucket.\" /><attr name=\"RestrictPublicBuckets\" xs:type=\"boolean\" other:internalname=\"RestrictPublicBuckets\" desc=\"Specifies whether Amazon S3 will restrict public bucket policies for this bucket.\" /><attr name=\"Bucket\" xs:type=\"string\" other:internalname=\"bucket\" other:filterable=\"true\" desc=\"The name of the bucket that Lifecycle belongs to.\" /></rsb:info><rsb:set attr=\"relativexPath\" value=\"/PublicAccessBlockConfiguration\" /><rsb:set attr=\"apiTableName\" value=\"publicAccessBlock\" /><rsb:script method=\"GET\"><rsb:call op=\"amazons3adoSelect\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script></rsb:script>");
			// A system table with no columns and no method blocks. Its single call to
			// amazons3adoTestConnection sits at the top level of the script instead of inside a
			// GET block, as the data tables have it.
			dictionary.I("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:call op=\"amazons3adoTestConnection\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// Pushes coreListIndexes and takes TableName as input. Only IsUnique and IsPrimary
			// carry a type (boolean); the other attrs have none. Neither this nor the other SYS_
			// entries has a row in AddAmazonS3Tables.
			dictionary.I("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
			// .RSB entries are procedures: they declare inputs and outputs instead of attrs. The
			// eight data procedures each set operationName to their own title and then make the
			// same amazons3adoExecuteOperation call, so they differ in that call only by the
			// operationName value. ObjectDestination is the one optional input here.
			dictionary.I("COPYOBJECT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CopyObject\" description=\"Copies an object from one bucket to another.\"><input name=\"BucketSource\" xs:type=\"string\" required=\"true\" desc=\"Bucket name where the object to be copied is located.\" /><input name=\"ObjectSource\" xs:type=\"string\" required=\"true\" desc=\"Object name of the object that will be copied.\" /><input name=\"BucketDestination\" xs:type=\"string\" required=\"true\" desc=\"Bucket name where the object will be copied to.\" /><input name=\"ObjectDestination\" xs:type=\"string\" required=\"false\" desc=\"New name of the object in the new bucket. If not specified, the name will be the same.\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"CopyObject\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// Takes Bucket and Object, both required, and returns Status. This procedure goes
			// through amazons3adoExecuteOperation, while the DELETE block of OBJECTS.RSD goes
			// through amazons3adoDelete.
			dictionary.I("DELETEOBJECT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"DeleteObject\" description=\"Deletes an object from the specified bucket.\"><input name=\"Bucket\" xs:type=\"string\" required=\"true\" desc=\"Bucket name where the object to be deleted is located.\" /><input name=\"Object\" xs:type=\"string\" required=\"true\" desc=\"Object name of the object that will be deleted.\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"DeleteObject\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// Only Bucket is required. The inputs combine an object name, a byte range
			// (ByteRangeStart and ByteRangeEnd, typed long), an update date range, and either
			// LocalFolderPath or a FileStream marked streamoutput. Besides Status, it outputs
			// Content and Object.
			dictionary.I("DOWNLOADOBJECTS.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"DownloadObjects\" description=\"Passes the name of a bucket and object to download.\"><input name=\"Bucket\" desc=\"Bucket name where the object is located.\" xs:type=\"string\" required=\"true\" /><input name=\"Object\" desc=\"Object name for the object that should be retrieved. If not specified, all the objects from the specified bucket will be retrieved.\" xs:type=\"string\" required=\"false\" /><input name=\"LocalFolderPath\" desc=\"The path, or URI, to the file that will receive the data of the object.\" xs:type=\"string\" required=\"false\" /><input name=\"ByteRangeStart\" desc=\"The start of the byte range to download.\" xs:type=\"long\" required=\"false\" /><input name=\"ByteRangeEnd\" desc=\"The end of the byte range to download.\" xs:type=\"long\" required=\"false\" /><input name=\"UpdatedStartDate\" desc=\"The start of the date range to download objects. If not specified, objects will be downloaded from the oldest until the UpdatedEndDate.\" xs:type=\"datetime\" required=\"false\" /><input name=\"UpdatedEndDate\" desc=\"The end of the date range to download objects. If not specified, objects will be downloaded from the specified UpdatedStartDate until the present day.\" xs:type=\"datetime\" required=\"false\" /><input name=\"FileStream\" desc=\"An instance of an output stream where file data is written to. Only used if LocalFolderPath is not set.\" streamoutput=\"true\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /><output name=\"Content\" desc=\"If the LocalFolderPath input is empty the file content will be outputted as base64.\" /><output name=\"Object\" desc=\"The name of the downloaded object.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"DownloadObjects\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// The credential, token, region and method inputs are optional. Expires (long, in
			// seconds), Bucket and Object are required. Its only output is URL; it is the one data
			// procedure without a Status output.
			dictionary.I("GENERATEPRESIGNEDURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GeneratePresignedURL\" description=\"Generates a presigned URL for sharing an object.\"><input name=\"AWSAccessKey\" xs:type=\"string\" desc=\"The AWS account access key. It is optional if it is already provided in the connection string.\" /><input name=\"AWSSecretKey\" xs:type=\"string\" desc=\"The AWS account secret key. It is optional if it is already provided in the connection string.\" /><input name=\"AWSSessionToken\" xs:type=\"string\" desc=\"The AWS session token. If empty, it will be read from the connection.\" /><input name=\"AWSRegion\" xs:type=\"string\" desc=\"The region where the bucket resides. It is optional if it is already provided in the connection string.\" /><input name=\"AWSMethod\" xs:type=\"string\" desc=\"The HTTP method to presign. Defaults to 'GET' if left empty.\" /><input name=\"Expires\" xs:type=\"long\" desc=\"Provides the time period, in seconds, for which the generated presigned URL is valid.\" required=\"true\" /><input name=\"Bucket\" xs:type=\"string\" desc=\"The bucket name.\" required=\"true\" /><input name=\"Object\" xs:type=\"string\" desc=\"The object key.\" required=\"true\" /><output name=\"URL\" xs:type=\"string\" desc=\"The presigned URL.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"GeneratePresignedURL\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// Has the same four inputs and the same required flags as CopyObject. Only the title,
			// the descriptions and the operationName value MoveObject differ.
			dictionary.I("MOVEOBJECT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"MoveObject\" description=\"Moves an object from one bucket to another.\"><input name=\"BucketSource\" xs:type=\"string\" required=\"true\" desc=\"Bucket name where the object to be moved is located.\" /><input name=\"ObjectSource\" xs:type=\"string\" required=\"true\" desc=\"Object name of the object that will be moved.\" /><input name=\"BucketDestination\" xs:type=\"string\" required=\"true\" desc=\"Bucket name where the object will be moved to.\" /><input name=\"ObjectDestination\" xs:type=\"string\" required=\"false\" desc=\"New name of the object in the new bucket. If not specified, the name will be the same.\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"MoveObject\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// Bucket is required and AccessControlPolicy optional. The ACL input and each Grant
			// input carry an other:internalname naming an x-amz header, and ACL lists seven
			// allowed canned values.
			dictionary.I("PUTBUCKETACL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"PutBucketAcl\" description=\"Moves an object from one bucket to another.\"><input name=\"AccessControlPolicy\" desc=\"Object name of the object that will be moved.\" xs:type=\"string\" required=\"false\" /><input name=\"Bucket\" desc=\"Bucket name where the object will be moved to.\" xs:type=\"string\" required=\"true\" /><input name=\"ACL\" desc=\"The canned ACL to apply to the object.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-acl\" values=\"private,public-read,public-read-write,authenticated-read,aws-exec-read,bucket-owner-read,bucket-owner-full-control\" /><input name=\"GrantFullControl\" desc=\"Allows grantee the read, write, read ACP, and write ACP permissions on the bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-full-control\" /><input name=\"GrantRead\" desc=\"Allows grantee to list the objects in the bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-read\" /><input name=\"GrantReadAcp\" desc=\"Allows grantee to read the bucket ACL.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-read-acp\" /><input name=\"GrantWrite\" desc=\"Allows grantee to create new objects in the bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-write\" /><input name=\"GrantWriteAcp\" desc=\"Allows grantee to write the ACL for the applicable bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-write-acp\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"PutBucketAcl\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// Has the same ACL and grant inputs and internal names as PutBucketAcl, plus a
			// required Key, an optional VersionId and the same optional AccessControlPolicy.
			dictionary.I("PUTOBJECTACL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"PutObjectAcl\" description=\"Moves an object from one bucket to another.\"><input name=\"Bucket\" desc=\"Bucket name where the object will be moved to.\" xs:type=\"string\" required=\"true\" /><input name=\"Key\" desc=\"Key for which the PUT action was initiated.\" xs:type=\"string\" required=\"true\" /><input name=\"AccessControlPolicy\" desc=\"Object name of the object that will be moved.\" xs:type=\"string\" required=\"false\" /><input name=\"VersionId\" desc=\"VersionId used to reference a specific version of the object.\" xs:type=\"string\" required=\"false\" /><input name=\"ACL\" desc=\"The canned ACL to apply to the object.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-acl\" values=\"private,public-read,public-read-write,authenticated-read,aws-exec-read,bucket-owner-read,bucket-owner-full-control\" /><input name=\"GrantFullControl\" desc=\"Allows grantee the read, write, read ACP, and write ACP permissions on the bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-full-control\" /><input name=\"GrantRead\" desc=\"Allows grantee to list the objects in the bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-read\" /><input name=\"GrantReadAcp\" desc=\"Allows grantee to read the bucket ACL.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-read-acp\" /><input name=\"GrantWrite\" desc=\"Allows grantee to create new objects in the bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-write\" /><input name=\"GrantWriteAcp\" desc=\"Allows grantee to write the ACL for the applicable bucket.\" xs:type=\"string\" required=\"false\" other:internalname=\"x-amz-grant-write-acp\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"PutObjectAcl\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// ChunkSize is typed integer and defaults to 15. LocalFilePath and Access carry
			// other:order 1 and 2 and other:parentElement ObjectInformationAggregate, which ties
			// them to that aggregate input in that order. Access defaults to PRIVATE out of four
			// allowed values, and Content is marked streaminput.
			dictionary.I("UPLOADOBJECT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"UploadObject\" description=\"Uploads objects in a single operation.\"><input name=\"Bucket\" desc=\"Bucket name of the object location.\" xs:type=\"string\" required=\"true\" /><input name=\"FolderPath\" desc=\"The path to the folder that receives the data of the object.\" xs:type=\"string\" required=\"false\" /><input name=\"ChunkSize\" desc=\"The chunk size in MB for multi-part uploads. The value must be 5 MB or larger.\" xs:type=\"integer\" required=\"false\" default=\"15\" /><input name=\"LocalFilePath\" desc=\"The path to the file that is uploaded in the bucket. If this is a path to a folder, then all the files in the folder are uploaded in the bucket.\" xs:type=\"string\" other:order=\"1\" other:parentElement=\"ObjectInformationAggregate\" /><input name=\"Access\" desc=\"The access policy for this object.\" xs:type=\"string\" other:order=\"2\" default=\"PRIVATE\" other:parentElement=\"ObjectInformationAggregate\" values=\"PRIVATE,ANONREAD,ANONREADWRITE,AUTHREAD\" /><input name=\"ObjectInformationAggregate\" desc=\"An aggregate representing the object information. Can be in the form of XML, JSON or a #TEMP table.\" xs:type=\"string\" other:required=\"false\" /><input name=\"Content\" desc=\"The content as InputStream to be uploaded when LocalFilePath or FolderPath is not specified.\" streaminput=\"true\" /><input name=\"FileName\" desc=\"FileName uploaded in Amazon S3. Required when FileContent is specified.\" xs:type=\"string\" required=\"false\" /><output name=\"Status\" desc=\"Stored procedure execution status.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"UploadObject\" /><rsb:call op=\"amazons3adoExecuteOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			// The three SYS_ procedures are marked other:ishidden and have empty descriptions.
			// This one and SYS_INSTALLTRIALLICENSE both push coreInstallLicense; this one needs a
			// ProductKey and a FileLocation.
			dictionary.I("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// Pushes coreClearMetadataCache. CacheType lists six allowed values, from All to
			// ProcedureParameters, and neither input is marked required.
			dictionary.I("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			// Uses the same coreInstallLicense op as SYS_ACTIVATELICENSE but requires Name, Email
			// and FileLocation instead of a product key.
			dictionary.I("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// Marked other:isinternal rather than ishidden, and has no call or method block. It
			// only declares NextPageToken, a string of column size 255 tagged other:extension
			// api_call. With this entry, 24 distinct keys have been added: 13 ending in .RSD and
			// 11 in .RSB.
			dictionary.I("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}

		/// <summary>
		/// Looks up a script by name including its suffix. For example, "buckets.rsd" becomes
		/// "BUCKETS.RSD" and matches, while "buckets" alone matches nothing. A null or empty name
		/// returns null before ToUpperInvariant, which would throw on null.
		/// </summary>
		public string GetScript(string A_0) {
			string result = null;
			if (!System.String.IsNullOrEmpty(A_0)) {
				// The lookup key is built with invariant upper-casing. The stored keys are plain
				// ASCII upper case.
				string text = A_0.ToUpperInvariant();
				// ContainsKey runs first, so a missing name leaves result null and never reaches
				// j.
				if (scripts.ContainsKey(text)) {
					result = scripts.j(text);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the instance's list field as it is, with no copy made here. For a registered
		/// provider it is the list ForProvider took from providerTables; otherwise it is the empty
		/// list from the field initializer.
		/// </summary>
		public List<string[]> GetTables() {
			return tables;
		}

		/// <summary>
		/// Every registered script text is a non-null literal, so this is false only for a null,
		/// empty or unregistered name.
		/// </summary>
		public bool HasScript(string A_0) {
			return GetScript(A_0) != null;
		}

		/// <summary>
		/// Builds a string array whose length comes from scripts.F(). It fills the array in the
		/// order the enumerator from scripts.Y() gives items, casting each ib() result to string,
		/// with num as the next free slot.
		/// </summary>
		public string[] GetValues() {
			KeyEnumerator enumerator = scripts.Y();
			string[] array = new string[scripts.F()];
			int num = 0;
			while (enumerator.ie()) {
				array[num++] = (string)enumerator.ib();
			}
			return array;
		}

		/// <summary>
		/// Passes "AmazonS3", which ToUpper turns into the same "AMAZONS3" key the static
		/// constructor registered, so the instance gets that provider's scripts and tables.
		/// </summary>
		public static S3MetadataCache GetAmazonS3() {
			return ForProvider("AmazonS3");
		}

		/// <summary>
		/// Upper-cases the name the same way registration does, so "amazons3" and "AMAZONS3" both
		/// match. A null name throws NullReferenceException from ToUpper, unlike GetScript, which
		/// returns null for it.
		/// </summary>
		public static bool ContainsProvider(string A_0) {
			string key = A_0.ToUpper();
			return providerScripts.ContainsKey(key);
		}

		/// <summary>
		/// Constructs a new instance on every call. For a registered key, the instance's scripts
		/// and tables are replaced with the provider's entries. For an unknown key, both keep their
		/// empty initial collections and no error is raised. A null name throws from ToUpper.
		/// </summary>
		public static S3MetadataCache ForProvider(string A_0) {
			string key = A_0.ToUpper();
			S3MetadataCache cache = new S3MetadataCache();
			if (providerScripts.ContainsKey(key)) {
				// Only scripts is checked with ContainsKey, and providerTables is then read under
				// the same key. The static constructor registers "AMAZONS3" in both maps, so the
				// two reads stay paired.
				cache.scripts = providerScripts.j(key);
				cache.tables = providerTables.j(key);
			}
			return cache;
		}

		/// <summary>
		/// Creates the list and stores it under "AMAZONS3" first. It fills the list only
		/// afterwards, through AddAmazonS3Tables, which appends to that same list object passed in
		/// as A_0.
		/// </summary>
		private static void RegisterAmazonS3Tables() {
			List<string[]> list = new RecordList2<string[]>();
			providerTables.I("AmazonS3".ToUpper(), list);
			AddAmazonS3Tables(list);
		}

		/// <summary>
		/// Appends ten rows, one per data script from Buckets to PublicAccessBlock, in the same
		/// order as the scripts; the SYS_ scripts and procedures get no row. Each name and
		/// description repeat the title and description in the matching script's rsb:info. Buckets
		/// and Objects, which have POST and DELETE blocks, are TABLE rows; the eight GET-only
		/// entries are VIEW rows.
		/// </summary>
		private static void AddAmazonS3Tables(List<string[]> A_0) {
			List<string[]> list = A_0;
			// For Buckets the row is {"TABLE", "title", "Buckets", "description", text}, so the
			// name sits at index 2 and the description at index 4.
			string[] obj = new string[5] {
				"TABLE",
				"title",
				"Buckets",
				"description",
				"Returns information for buckets. Buckets are used to store objects, which consist of data and its metadata."
			};
			list.Add(obj);
			// list, list2 and the later locals all hold the same A_0 reference, and obj is
			// reassigned to a new array for each row. Every Add therefore appends to one list in
			// order.
			List<string[]> list2 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"BucketsACL",
				"description",
				"Returns the access control list (ACL) of a bucket. An ACL allows you to set permissions on each object in a specific bucket."
			};
			list2.Add(obj);
			List<string[]> list3 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"BucketsAnalytics",
				"description",
				"Returns an analytics configuration (identified by the analytics configuration ID) from the bucket."
			};
			list3.Add(obj);
			List<string[]> list4 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"BucketsCORS",
				"description",
				"Returns the CORS configuration information set for the bucket. CORS allows cross-domain communication."
			};
			list4.Add(obj);
			List<string[]> list5 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"BucketsInventory",
				"description",
				"Returns an inventory configuration (identified by the inventory configuration ID) from the bucket."
			};
			list5.Add(obj);
			List<string[]> list6 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"BucketsLifecycle",
				"description",
				"Returns the lifecycle configuration information set on the bucket."
			};
			list6.Add(obj);
			List<string[]> list7 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"BucketsReplication",
				"description",
				"Returns a bucket's replication configuration."
			};
			list7.Add(obj);
			List<string[]> list8 = A_0;
			obj = new string[5] {
				"TABLE",
				"title",
				"Objects",
				"description",
				"Returns information for objects inside a specific bucket."
			};
			// The second and last TABLE row; every row after it is a VIEW, so the finished list
			// holds two TABLE rows and eight VIEW rows.
			list8.Add(obj);
			List<string[]> list9 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"ObjectsACL",
				"description",
				"Returns the access control list (ACL) of an object."
			};
			list9.Add(obj);
			List<string[]> list10 = A_0;
			obj = new string[5] {
				"VIEW",
				"title",
				"PublicAccessBlock",
				"description",
				"Retrieves the PublicAccessBlock configuration for an Amazon S3 bucket."
			};
			// The last append. After this call the list holds ten rows, and no other code in this
			// class adds to it.
			list10.Add(obj);
		}
	}
}
