/*
 * Stores a fixed set of embedded XML script definitions, keyed first by upper-cased service name
 * and then by upper-cased file name, and hands out per-service registries that look them up. The
 * static constructor fills serviceScripts once. It holds one inner dictionary under "AMAZONS3",
 * whose .RSD entries describe tables and whose .RSB entries describe procedures. ForService
 * upper-cases its argument, builds a new registry and points its scripts field at the matching
 * inner dictionary. GetScript, HasScript and GetScriptNames then read only that field. Every dC
 * call on the dictionaries sits inside the static constructor, so the catalog is settled before
 * any lookup can run.
 */
namespace AmazonS3Metadata {
/// <summary>
/// Callers never construct this type directly. They go through ForService or GetAmazonS3, so every
/// instance has passed the service-name lookup before any script is read.
/// </summary>
internal class SchemaRegistry {
	
/// <summary>
/// Catalog shared by every instance. The outer key is a service name in upper case, and the inner
/// dictionary maps an upper-cased script file name to its XML text. As a static field initializer,
/// it runs before the static constructor body, so the dictionary already exists when that body
/// first uses it.
/// </summary>
static private MessageDictionary<string, MessageDictionary<string, string>> serviceScripts = new MessageDictionary<string, MessageDictionary<string, string>>();
/// <summary>
/// Per-instance view of one service's scripts. ForService replaces it with the inner dictionary for
/// a known service. For an unknown service it keeps the instance created here, which is never
/// handed any entries in this class.
/// </summary>
private MessageDictionary<string, string> scripts = new MessageDictionary<string, string>();

/// <summary>
/// Private, so ForService and GetAmazonS3 are the only ways to get a registry.
/// </summary>
private SchemaRegistry() {
}

/// <summary>
/// Runs once, before the first use of the type's static members or the first instance, so every
/// registry sees the catalog built here and nothing else.
/// </summary>
static SchemaRegistry() {
	
// Keys written below are all upper case with their extension, because GetScript upper-cases the
// requested name before looking it up. For example, "Buckets.rsd" becomes "BUCKETS.RSD" and
// matches.
MessageDictionary<string, string> amazonS3Scripts = new MessageDictionary<string, string>();
// "AmazonS3".ToUpper() yields "AMAZONS3", the same key ForService computes when GetAmazonS3 passes
// "AmazonS3". If the two spellings diverged after upper-casing, GetAmazonS3 would get a registry
// without these scripts.
serviceScripts.dC("AmazonS3".ToUpper() , amazonS3Scripts);

// Bucket table. Bucket is the only key and the only required column. Separate GET, POST and DELETE
// blocks each call their own op and push that op's "toout" output. Unlike the bucket-scoped tables
// that follow, it sets no relativexPath or apiTableName.
amazonS3Scripts.dC("BUCKETS.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""Buckets"" description=""Returns information for buckets. Buckets are used to store objects, which consist of data and its metadata."">
    <attr name=""Bucket""             xs:type=""string""        required=""true""     other:internalname=""bucket""    key=""true"" desc=""The bucket's name."" />
    <attr name=""CreationDate""       xs:type=""timestamp""     required=""false""    other:internalname=""created""              desc=""The date the bucket was created.""/>
    <attr name=""OwnerId""            xs:type=""string""        required=""false""    other:internalname=""ownerid""              desc=""The bucket owner's canonical user ID.""/>
    <attr name=""OwnerDisplayName""   xs:type=""string""        required=""false""    other:internalname=""ownername""            desc=""The bucket owner's display name.""/>
  </rsb:info>
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
  <rsb:script method=""POST"">
    <rsb:call op=""amazons3adoInsert"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
  <rsb:script method=""DELETE"">
    <rsb:call op=""amazons3adoDelete"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Bucket ACL table. relativexPath and apiTableName are set at script level before the GET block,
// so they are in place when the select op runs. Internal names are in path form, such as
// "grantee/id" and "grantee@type". Bucket is marked filterable but not key. With only a GET block,
// this definition offers reads only.
amazonS3Scripts.dC("BUCKETSACL.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsACL"" description=""Returns the access control list (ACL) of a bucket. An ACL allows you to set permissions on each object in a specific bucket."">
    <attr name=""GranteeType""            xs:type=""string""    other:internalname=""grantee@type""           desc=""The display name of the user.""/>
    <attr name=""GranteeId""              xs:type=""string""    other:internalname=""grantee/id""             desc=""The ID of the user."" />
    <attr name=""GranteeDisplayName""     xs:type=""string""    other:internalname=""grantee/displayname""    desc=""The display name of the user.""/>
    <attr name=""GranteeURI""             xs:type=""string""    other:internalname=""grantee/uri""            desc=""The display name of the user.""/>
    <attr name=""Permission""             xs:type=""string""    other:internalname=""permission""             desc=""Permission given to the user or group.""/>
    <attr name=""Bucket""                 xs:type=""string""    other:internalname=""bucket"" other:filterable=""true"" desc=""The name of the bucket that the ACL belongs to.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/AccessControlPolicy/AccessControlList/Grant"" />
  <rsb:set attr=""apiTableName"" value=""acl"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Analytics configurations per bucket. Id is the key. Most internal names are multi-step paths
// under StorageClassAnalysis/DataExport, such as the destination bucket, format and prefix. Bucket
// stays a filterable, non-key column, as in the other bucket-scoped tables.
amazonS3Scripts.dC("BUCKETSANALYTICS.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsAnalytics"" description=""Returns an analytics configuration (identified by the analytics configuration ID) from the bucket."">
    <attr name=""Id""                     xs:type=""string""    key=""true""  other:internalname=""Id""                                                                     desc=""The ID that identifies the analytics configuration.""/>
    <attr name=""FilterPrefix""           xs:type=""string""                other:internalname=""Filter/Prefix""                                                          desc=""The prefix that an object must have to be included in the analytics results.""/>
    <attr name=""OutputSchemaVersion""    xs:type=""string""                other:internalname=""StorageClassAnalysis/DataExport/OutputSchemaVersion""                    desc=""The version of the output schema to use when exporting data. Must be V_1.""/>
    <attr name=""DestinationBucket""      xs:type=""string""                other:internalname=""StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Bucket"" desc=""The Amazon Resource Name (ARN) of the bucket where analytics results are published.""/>
    <attr name=""DestinationFormat""      xs:type=""string""                other:internalname=""StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Format"" desc=""Specifies the output format of the analytics results.""/>
    <attr name=""DestinationPrefix""      xs:type=""string""                other:internalname=""StorageClassAnalysis/DataExport/Destination/S3BucketDestination/Prefix"" desc=""The prefix that is prepended to all analytics results.""/>
    <attr name=""Bucket""                 xs:type=""string""                other:internalname=""bucket""       other:filterable=""true""                                   desc=""The name of the current bucket.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/ListBucketAnalyticsConfigurationsResult/AnalyticsConfiguration"" />
  <rsb:set attr=""apiTableName"" value=""analytics"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Compliance settings per bucket. relativexPath names a single root element rather than a repeated
// child. Columns carry boolean and integer types, not only strings. apiTableName "compliance" is
// also used by OBJECTSCOMPLIANCE.RSD; the two differ in relativexPath and columns.
amazonS3Scripts.dC("BUCKETSCOMPLIANCE.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsCompliance"" description=""Returns information for a bucket's compliance."">
    <attr name=""Status""                 xs:type=""string""    other:internalname=""Status""                         desc=""Either 'enabled' or 'disabled' to turn compliance on and off, respectively.""/>
    <attr name=""LockTime""               xs:type=""string""    other:internalname=""LockTime""                       desc=""The time at which the compliance settings are 'locked'.""/>
    <attr name=""IsLocked""               xs:type=""boolean""   other:internalname=""IsLocked""                       desc=""Indicator if the Bucket is locked.""/>
    <attr name=""ConditionalHold""        xs:type=""boolean""   other:internalname=""ConditionalHold""                desc=""A Boolean value indicating if newly created objects are placed on conditional hold, meaning that they cannot be deleted until the conditional hold is explicitly turned off. ""/>
    <attr name=""DeleteAfterRetention""   xs:type=""boolean""   other:internalname=""DeleteAfterRetention""           desc=""A Boolean value indicating if the object should be deleted automatically at the end of the retention period. ""/>
    <attr name=""RetentionDays""          xs:type=""integer""   other:internalname=""RetentionDays""                  desc=""An integer for the minimum number of days that objects are always retained after their creation date or release from conditional hold.""/>
    <attr name=""Bucket""                 xs:type=""string""    other:internalname=""bucket"" other:filterable=""true"" desc=""Bucket in which the object is located.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/BucketComplianceConfiguration"" />
  <rsb:set attr=""apiTableName"" value=""compliance"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>  
  </rsb:script>
</rsb:script>" );
// CORS rules per bucket. Id is the key and maps to the "ID" element. relativexPath selects each
// CORSRule under CORSConfiguration. MaxAgeSeconds is declared as a string, not a number.
amazonS3Scripts.dC("BUCKETSCORS.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsCORS"" description=""Returns the CORS configuration information set for the bucket. CORS allows cross-domain communication."">
    <attr name=""Id""             xs:type=""string""    key=""true""  other:internalname=""ID""              desc=""An optional unique identifier for the rule."" />
    <attr name=""AllowedOrigin""  xs:type=""string""                other:internalname=""AllowedOrigin""   desc=""One or more response headers that you want customers to be able to access from their applications."" />
    <attr name=""AllowedMethod""  xs:type=""string""                other:internalname=""AllowedMethod""   desc=""Identifies an HTTP method that the domain/origin specified in the rule is allowed to execute.""/>
    <attr name=""MaxAgeSeconds""  xs:type=""string""                other:internalname=""MaxAgeSeconds""   desc=""The time in seconds that your browser is to cache the preflight response for the specified resource.""/>
    <attr name=""AllowedHeader""  xs:type=""string""                other:internalname=""AllowedHeader""   desc=""Specifies which headers are allowed in a pre-flight OPTIONS request through the Access-Control-Request-Headers header.""/>
    <attr name=""ExposeHeader""   xs:type=""string""                other:internalname=""ExposeHeader""    desc=""One or more headers in the response that you want customers to be able to access from their applications.""/>
    <attr name=""Bucket""         xs:type=""string""                other:internalname=""bucket""    other:filterable=""true""  desc=""The name of the bucket that CORS belongs to.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/CORSConfiguration/CORSRule"" />
  <rsb:set attr=""apiTableName"" value=""cors"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Inventory configurations per bucket. Id is the key, and destination fields map into
// Destination/S3BucketDestination subpaths. IsEnabled is declared as a string, not a boolean.
amazonS3Scripts.dC("BUCKETSINVENTORY.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsInventory"" description=""Returns an inventory configuration (identified by the inventory configuration ID) from the bucket."">
    <attr name=""Id""                     xs:type=""string""    key=""true""  other:internalname=""ID""                                         desc=""The ID that identifies the inventory configuration.""/>
    <attr name=""IsEnabled""              xs:type=""string""                other:internalname=""IsEnabled""                                  desc=""Specifies whether the inventory is enabled or disabled. ""/>
    <attr name=""DestinationFormat""      xs:type=""string""                other:internalname=""Destination/S3BucketDestination/Format""     desc=""Specifies the output format of the inventory results.""/>
    <attr name=""DestinationBucket""      xs:type=""string""                other:internalname=""Destination/S3BucketDestination/Bucket""     desc=""The Amazon Resource Name (ARN) of the bucket where inventory results are published.""/>
    <attr name=""DestinationEncryption""  xs:type=""string""                other:internalname=""Destination/S3BucketDestination/Encryption"" desc=""Contains the type of server-side encryption used to encrypt the inventory results.""/>
    <attr name=""ScheduleFrequency""      xs:type=""string""                other:internalname=""Schedule/Frequency""                         desc=""Specifies how frequently inventory results are produced.""/>
    <attr name=""IncludedObjectVersions"" xs:type=""string""                other:internalname=""IncludedObjectVersions""                     desc=""Object versions to include in the inventory list.""/>
    <attr name=""Bucket""                 xs:type=""string""                other:internalname=""bucket""          other:filterable=""true""    desc=""The name of the current bucket.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/ListInventoryConfigurationsResult/InventoryConfiguration"" />
  <rsb:set attr=""apiTableName"" value=""inventory"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Lifecycle rules per bucket. Transition and Expiration are typed long and map to the Days child
// of their elements. Storage reads Transition/StorageClass, so one rule row carries a single
// transition's values.
amazonS3Scripts.dC("BUCKETSLIFECYCLE.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsLifecycle"" description=""Returns the lifecycle configuration information set on the bucket."">
    <attr name=""Id""                 xs:type=""string""    key=""true""  other:internalname=""ID""                         desc=""Unique identifier for the rule."" />
    <attr name=""Filter""             xs:type=""string""                other:internalname=""Filter""                     desc=""Container element describing one or more filters used to identify a subset of objects to which the lifecycle rule applies.""/>
    <attr name=""Status""             xs:type=""string""                other:internalname=""Status""                     desc=""If enabled, Amazon S3 executes the rule as scheduled. If disabled, Amazon S3 ignores the rule.""/>
    <attr name=""Transition""         xs:type=""long""                  other:internalname=""Transition/Days""            desc=""Specifies a period in the objects' lifetime when Amazon S3 should transition them to the STANDARD_IA, ONEZONE_IA, or GLACIER storage class.""/>
    <attr name=""Storage""            xs:type=""string""                other:internalname=""Transition/StorageClass""    desc=""Specifies the Amazon S3 storage class to which you want to transition the object.""/>
    <attr name=""Expiration""         xs:type=""long""                  other:internalname=""Expiration/Days""            desc=""Specifies a period in the object's lifetime when Amazon S3 should take the appropriate expiration action.""/>
    <attr name=""Bucket""             xs:type=""string""                other:internalname=""bucket""  other:filterable=""true""  desc=""The name of the current bucket.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/LifecycleConfiguration/Rule"" />
  <rsb:set attr=""apiTableName"" value=""lifecycle"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Replication rules per bucket. Id is the key. Priority is typed string. DeleteMarkerStatus and
// DestinationBucket map to nested paths.
amazonS3Scripts.dC("BUCKETSREPLICATION.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""BucketsReplication"" description=""Returns a bucket's replication configuration."">
    <attr name=""Id""                 xs:type=""string""    key=""true""  other:internalname=""ID""                                desc=""The unique identifier for the rule."" />
    <attr name=""Priority""           xs:type=""string""                other:internalname=""Priority""                          desc=""If you specify multiple rules with overlapping filters, identifies the rule priority."" />
    <attr name=""Status""             xs:type=""string""                other:internalname=""Status""                            desc=""Whether a rule is enabled. If Status is not set to Enabled, Amazon S3 ignores the rule""/>
    <attr name=""DeleteMarkerStatus"" xs:type=""string""                other:internalname=""DeleteMarkerReplication/Status""    desc=""A container that describes whether Amazon S3 replicates the delete markers.""/>
    <attr name=""DestinationBucket""  xs:type=""string""                other:internalname=""Destination/Bucket""                desc=""The name of the bucket where Amazon S3 stores replicas of objects identified by the rule.""/>
    <attr name=""Bucket""             xs:type=""string""                other:internalname=""bucket""   other:filterable=""true""  desc=""The name of the current bucket.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/ReplicationConfiguration/Rule"" />
  <rsb:set attr=""apiTableName"" value=""replication"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Object table with a composite key of Object and Bucket, both required and filterable. Object and
// Description map to rss:title and rss:description. The POST block places an api:throw with code
// 400 ahead of the push. DELETE calls the delete op like the bucket table does.
amazonS3Scripts.dC("OBJECTS.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""Objects"" description=""Returns information for objects inside a specific bucket."">
    <attr name=""Object""             xs:type=""string""     required=""true""    other:internalname=""rss:title"" key=""true""   other:filterable=""true""     desc=""Objects's name."" />
    <attr name=""Description""        xs:type=""string""     required=""false""   other:internalname=""rss:description""                                    desc=""Object's description."" />
    <attr name=""LastModified""       xs:type=""datetime""   required=""false""   other:internalname=""lastmod""                                            desc=""Date the object was last modified.""/>
    <attr name=""OwnerId""            xs:type=""string""     required=""false""   other:internalname=""ownerid""                                            desc=""Objects owner's canonical user ID.""/>
    <attr name=""OwnerDisplayName""   xs:type=""string""     required=""false""   other:internalname=""ownername""                                          desc=""Objects owner's display name.""/>
    <attr name=""Size""               xs:type=""string""     required=""false""   other:internalname=""size""                                               desc=""Objects size.""/>
    <attr name=""Etag""               xs:type=""string""     required=""false""   other:internalname=""etag""                                               desc=""Objects Etag.""/>
    <attr name=""Bucket""             xs:type=""string""     required=""true""    other:internalname=""bucket""    key=""true""   other:filterable=""true""     desc=""Bucket in which the object is located.""/>
  </rsb:info>
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
  <rsb:script method=""POST"">
    <rsb:call op=""amazons3adoInsert"" out=""toout"">
      <api:throw code=""400"" desc=""Inserts are not supported for Objects. To create new Objects, use the stored procedure UploadObject.""/>
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
  <rsb:script method=""DELETE"">
    <rsb:call op=""amazons3adoDelete"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Object ACL table. Bucket and Object are both filterable and neither is key. It reuses
// BucketsACL's relativexPath and apiTableName "acl", while its grantee internal names use
// underscore forms such as "grantee_id".
amazonS3Scripts.dC("OBJECTSACL.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""ObjectsACL"" description=""Returns the access control list (ACL) of an object."">
    <attr name=""GranteeType""            xs:type=""string""    other:internalname=""grantee@type""           desc=""Display name of the user.""/>
    <attr name=""GranteeId""              xs:type=""string""    other:internalname=""grantee_id""             desc=""The ID of the user."" />
    <attr name=""GranteeDisplayName""     xs:type=""string""    other:internalname=""grantee_displayname""    desc=""Display name of the user.""/>
    <attr name=""GranteeURI""             xs:type=""string""    other:internalname=""grantee_uri""            desc=""Display name of the user.""/>
    <attr name=""Permission""             xs:type=""string""    other:internalname=""permission""             desc=""Permission given to the user or group.""/>
    <attr name=""Bucket""                 xs:type=""string""    other:internalname=""bucket""    other:filterable=""true"" desc=""Name of the bucket which includes this object.""/>
    <attr name=""Object""                 xs:type=""string""    other:internalname=""object""    other:filterable=""true"" desc=""Name of the object which includes this ACL.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/AccessControlPolicy/AccessControlList/Grant"" />
  <rsb:set attr=""apiTableName"" value=""acl"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Object compliance table. Object is key and filterable with internal name rss:title, as in
// OBJECTS.RSD. RetentionTime is a timestamp and the two hold flags are booleans. relativexPath
// names a single root element.
amazonS3Scripts.dC("OBJECTSCOMPLIANCE.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""ObjectsCompliance"" description=""Returns information for objects compliance inside a specific bucket."">
    <attr name=""Object""             xs:type=""string""    other:internalname=""rss:title"" key=""true"" other:filterable=""true""  desc=""Objects's name."" />
    <attr name=""RetentionTime""      xs:type=""timestamp"" other:internalname=""RetentionTime""                  desc=""An ISO time giving a new retention time for the object in which the object cannot be deleted before this time. ""/>
    <attr name=""ConditionalHold""    xs:type=""boolean""   other:internalname=""ConditionalHold""                desc=""A Boolean value set to 'false' to release the object from the conditional hold setting in the bucket policy.""/>
    <attr name=""LegalHold""          xs:type=""boolean""   other:internalname=""LegalHold""                      desc=""A Boolean value to set the legal hold status. ""/>
    <attr name=""SHA256""             xs:type=""string""    other:internalname=""SHA256""                         desc=""An integer for the minimum number of days that objects are always retained after their creation date or release from conditional hold.""/>
    <attr name=""Bucket""             xs:type=""string""    other:internalname=""bucket"" other:filterable=""true"" desc=""Bucket in which the object is located.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/ObjectComplianceConfiguration"" />
  <rsb:set attr=""apiTableName"" value=""compliance"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Public access block settings per bucket: four boolean flags plus the filterable Bucket column,
// read through a single GET block.
amazonS3Scripts.dC("PUBLICACCESSBLOCK.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""PublicAccessBlock"" description=""Retrieves the PublicAccessBlock configuration for an Amazon S3 bucket."">
    <attr name=""BlockPublicAcls""        xs:type=""boolean""   other:internalname=""BlockPublicAcls""        desc=""Specifies whether Amazon S3 will block public access control lists (ACLs) for this bucket and objects in this bucket.""/>
    <attr name=""IgnorePublicAcls""       xs:type=""boolean""   other:internalname=""IgnorePublicAcls""       desc=""Specifies whether Amazon S3 will ignore public ACLs for this bucket and objects in this bucket."" />
    <attr name=""BlockPublicPolicy""      xs:type=""boolean""   other:internalname=""BlockPublicPolicy""      desc=""Specifies whether Amazon S3 will block public bucket policies for this bucket.""/>
    <attr name=""RestrictPublicBuckets""  xs:type=""boolean""   other:internalname=""RestrictPublicBuckets""  desc=""Specifies whether Amazon S3 will restrict public bucket policies for this bucket.""/>
    <attr name=""Bucket""                 xs:type=""string""    other:internalname=""bucket""  other:filterable=""true"" desc=""The name of the bucket that Lifecycle belongs to.""/>
  </rsb:info>

  <rsb:set attr=""relativexPath"" value=""/PublicAccessBlockConfiguration"" />
  <rsb:set attr=""apiTableName"" value=""publicAccessBlock"" />
  <!-- Operation definitions -->
  <rsb:script method=""GET"">
    <rsb:call op=""amazons3adoSelect"" out=""toout"">
      <rsb:push item=""toout""/>
    </rsb:call>
  </rsb:script>
</rsb:script>" );
// Connection test table with no columns. Its call sits directly under the root rather than inside
// a method-specific block, unlike every table definition above.
amazonS3Scripts.dC("SYS_CONNECT.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""Sys_Connect"" description=""This is a system table that allows you to test a connection."">
  </rsb:info>

  <rsb:call op=""amazons3adoTestConnection"" out=""toout"">
    <rsb:push item=""toout""/>
  </rsb:call>
</rsb:script>" );
// Index listing table. It takes a TableName input and hands the work to coreListIndexes through
// rsb:push with an op, without an rsb:call. Most columns carry no xs:type.
amazonS3Scripts.dC("SYS_INDEXES.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""Sys_Indexes"" description=""This is a system table that lists the indexes of the table."">
    <attr name=""IndexName""                    desc=""The name of the index."" />
    <attr name=""ColumnName""                   desc=""The name of the column."" />
    <attr name=""CatalogName""                  desc=""The name of the catalog."" />
    <attr name=""SchemaName""                   desc=""The name of the schema."" />
    <attr name=""TableName""                    desc=""The name of the table."" />
    <attr name=""IsUnique""   xs:type=""boolean"" desc=""Indicates whether the index value is unique.""/>
    <attr name=""IsPrimary""  xs:type=""boolean"" desc=""Indicates whether the column is primary key.""  />
    <attr name=""Type""                         desc=""The type of the column."" />
    <attr name=""SortOrder""                    desc=""The order used in the collation of the index."" />
    
    <input name=""TableName"" desc=""The name of the table to list indexes for."" />
  </rsb:info>

  <rsb:push op=""coreListIndexes"" />
</rsb:script>" );
// Procedure keys end in .RSB. This body declares inputs and outputs, sets operationName, then
// calls the shared amazons3adoExecuteOperation op. So the operationName value, not a distinct op,
// is the only thing telling this procedure apart from the other object procedures.
// ObjectDestination is optional.
amazonS3Scripts.dC("COPYOBJECT.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""CopyObject""   description=""Copies an object from one bucket to another."">
    <input name=""BucketSource""          xs:type=""string""    required=""true""     desc=""Bucket name where the object to be copied is located.""/>
    <input name=""ObjectSource""          xs:type=""string""    required=""true""     desc=""Object name of the object that will be copied."" />
    <input name=""BucketDestination""     xs:type=""string""    required=""true""     desc=""Bucket name where the object will be copied to."" />
    <input name=""ObjectDestination""     xs:type=""string""    required=""false""    desc=""New name of the object in the new bucket. If not specified, the name will be the same."" />
    <output name=""Status""       desc=""Stored procedure execution status.""/>
  </rsb:info>
  <rsb:set attr=""operationName""         value=""CopyObject"" />
  <rsb:call op=""amazons3adoExecuteOperation"" out=""toout"">
      <rsb:push item=""toout"" />
  </rsb:call>  
</rsb:script>" );
// Same shape as COPYOBJECT.RSB, with two required inputs and operationName "DeleteObject".
amazonS3Scripts.dC("DELETEOBJECT.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""DeleteObject""   description=""Deletes an object from the specified bucket"">
    <input name=""Bucket""          xs:type=""string""    required=""true""     desc=""Bucket name where the object to be deleted is located.""/>
    <input name=""Object""          xs:type=""string""    required=""true""     desc=""Object name of the object that will be deleted."" />
    <output name=""Status""       desc=""Stored procedure execution status.""/>
  </rsb:info>
  <rsb:set attr=""operationName""         value=""DeleteObject"" />
  <rsb:call op=""amazons3adoExecuteOperation"" out=""toout"">
      <rsb:push item=""toout"" />
  </rsb:call>
</rsb:script>" );
// Download procedure with one required input, Bucket. Object, the byte range and the date range
// are optional. FileStream carries streamoutput="true" instead of a type. The Content output
// documents base64 content when LocalFolderPath is empty.
amazonS3Scripts.dC("DOWNLOADOBJECTS.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
   <rsb:info title=""DownloadObjects"" description=""Passes the name of a bucket and object to download."">

     <input   name=""Bucket""             desc=""Bucket name where the object is located.""                                                                                                                 xs:type=""string""     required=""true""                             />
     <input   name=""Object""             desc=""Object name for the object that should be retrieved. If not specified, all the objects from the specified bucket will be retrieved.""                      xs:type=""string""     required=""false""                            />
     <input   name=""LocalFolderPath""    desc=""The path, or URI, to the file that will receive the data of the object.""                                                                                  xs:type=""string""     required=""false""                             />
    <input   name=""ByteRangeStart""     desc=""The start of the byte range to download.""                                                                                                                 xs:type=""long""       required=""false""                            />
     <input   name=""ByteRangeEnd""       desc=""The end of the byte range to download.""                                                                                                                   xs:type=""long""       required=""false""                            />
     <input   name=""UpdatedStartDate""   desc=""The start of the date range to download objects. If not specified, objects will be downloaded from the beginning of the time until the UpdatedEndDate.""   xs:type=""datetime""   required=""false""                            />
     <input   name=""UpdatedEndDate""     desc=""The end of the date range to download objects. If not specified, objects will be downloaded from the specified UpdatedStartDate until the present day.""   xs:type=""datetime""   required=""false""                            />
     <input   name=""FileStream""         desc=""An instance of an output stream where file data is written to. Only used if LocalFolderPath is not set.""                                                                                             streamoutput=""true"" />
     <output  name=""Status""             desc=""Stored procedure execution status.""                                                                                                                                                                                        />
     <output  name=""Content""            desc=""If the LocalFolderPath input is empty the file content will be outputted as base64.""                                                                                                                                                                                    />
   </rsb:info>
   <rsb:set attr=""operationName"" value=""DownloadObjects"" />
   <rsb:call op=""amazons3adoExecuteOperation"" out=""toout"">
     <rsb:push item=""toout"" />
   </rsb:call>
 </rsb:script>" );
// Same inputs and output as COPYOBJECT.RSB; only operationName differs ("MoveObject").
amazonS3Scripts.dC("MOVEOBJECT.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""MoveObject""   description=""Moves an object from one bucket to another."">
    <input name=""BucketSource""          xs:type=""string""    required=""true""     desc=""Bucket name where the object to be moved is located.""/>
    <input name=""ObjectSource""          xs:type=""string""    required=""true""     desc=""Object name of the object that will be moved."" />
    <input name=""BucketDestination""     xs:type=""string""    required=""true""     desc=""Bucket name where the object will be moved to."" />
    <input name=""ObjectDestination""     xs:type=""string""    required=""false""    desc=""New name of the object in the new bucket. If not specified, the name will be the same."" />
    <output name=""Status""       desc=""Stored procedure execution status.""/>
  </rsb:info>
  <rsb:set attr=""operationName""         value=""MoveObject"" />
  <rsb:call op=""amazons3adoExecuteOperation"" out=""toout"">
      <rsb:push item=""toout"" />
  </rsb:call>
</rsb:script>" );
// Upload procedure. ChunkSize defaults to 15. LocalFilePath and Access carry other:order 1 and 2
// and name ObjectInformationAggregate as their parent element. Access defaults to PRIVATE and
// lists four allowed values. Content is marked streaminput="true".
amazonS3Scripts.dC("UPLOADOBJECT.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
   <rsb:info title=""UploadObject"" description=""Uploads objects in a single operation."">

     <input   name=""Bucket""                       desc=""Bucket name of the object location.""                                                                                                                xs:type=""string""    required=""true"" />
     <input   name=""FolderPath""                   desc=""The path to the folder that receives the data of the object.""                                                                                       xs:type=""string""    required=""false"" />
     <input   name=""ChunkSize""                    desc=""The chunk size in MB for multi-part uploads. The value must be 5 MB or larger.""                                                                     xs:type=""integer""   required=""false""                     default=""15"" />
     <input   name=""LocalFilePath""                desc=""The path to the file that is uploaded in the bucket. If this is a path to a folder, then all the files in the folder are uploaded in the bucket.""   xs:type=""string""                       other:order=""1""                       other:parentElement=""ObjectInformationAggregate"" />
     <input   name=""Access""                       desc=""The access policy for this object.""                                                                                                                 xs:type=""string""                       other:order=""2""   default=""PRIVATE""   other:parentElement=""ObjectInformationAggregate""                                                 values=""PRIVATE,ANONREAD,ANONREADWRITE,AUTHREAD"" />
     <input   name=""ObjectInformationAggregate""   desc=""An aggregate representing the object information. Can be in the form of XML, JSON or a #TEMP table.""                                                xs:type=""string"" other:required=""false"" />
     <input   name=""Content""                      desc=""The content as InputStream to be uploaded when LocalFilePath or FolderPath is not specified.""                                                                                                                                                                                       streaminput=""true""                                                                               />
     <input   name=""FileName""                     desc=""FileName uploaded in Amazon S3. Required when FileContent is specified.""                                                                            xs:type=""string""    required=""false"" />
     <output  name=""Status""                       desc=""Stored procedure execution status.""                                                                                                                                                                                                                                                                                                                                                  />
   </rsb:info>
   <rsb:set attr=""operationName"" value=""UploadObject"" />
   <rsb:call op=""amazons3adoExecuteOperation"" out=""toout"">
     <rsb:push item=""toout"" />
   </rsb:call>
 </rsb:script>" );
// Hidden procedure (other:ishidden) with two required inputs that pushes coreInstallLicense.
// SYS_INSTALLTRIALLICENSE.RSB pushes the same op with different inputs.
amazonS3Scripts.dC("SYS_ACTIVATELICENSE.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""SYS_ACTIVATELICENSE"" description="""" other:ishidden=""true"">
    <input name=""ProductKey""   required =""true""     desc=""The product key to be activated.""/>
    <input name=""FileLocation"" required =""true""     desc=""The location to store the license file.""/>
  </rsb:info>

  <rsb:push op=""coreInstallLicense""/>
</rsb:script>" );
// Hidden procedure that pushes coreClearMetadataCache. CacheType lists six allowed values and Name
// is an optional free-form input.
amazonS3Scripts.dC("SYS_CLEARMETADATACACHE.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""SYS_CLEARMETADATACACHE"" description="""" other:ishidden=""true"">
    <input name=""CacheType"" desc=""The cache type."" values=""All,Tables,Views,TableColumns,Procedures,ProcedureParameters"" />
    <input name=""Name"" desc=""The table or procedure name.""/>
  </rsb:info>

  <rsb:push op=""coreClearMetadataCache""/>
</rsb:script>" );
// Hidden procedure with three required inputs that pushes the same coreInstallLicense op as
// SYS_ACTIVATELICENSE.RSB.
amazonS3Scripts.dC("SYS_INSTALLTRIALLICENSE.RSB", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""SYS_INSTALLTRIALLICENSE"" description="""" other:ishidden=""true"">
    <input name=""Name""         required =""true""     desc=""The user name.""/>
    <input name=""Email""        required =""true""     desc=""The user email address.""/>
    <input name=""FileLocation"" required =""true""     desc=""The location to store the license file.""/>
  </rsb:info>

  <rsb:push op=""coreInstallLicense""/>
</rsb:script>" );
// Internal table (other:isinternal) declaring one string column, NextPageToken, with columnsize
// 255 and other:extension "api_call". It has no call or push, only the info block.
amazonS3Scripts.dC("SYS_EXTENSIONCOLUMNS.RSD", @"<rsb:script xmlns:rsb=""http://www.scripthost.example/ns/rsbscript/2"">
  <rsb:info title=""sys_extensionColumns"" description=""A list of extension columns"" other:isinternal=""true"">
    <attr name=""NextPageToken"" xs:type=""string"" columnsize=""255"" description=""The token of the next page data."" other:extension=""api_call"" />
  </rsb:info>
</rsb:script>" );

}

/// <summary>
/// Returns the stored XML for a script name, or null. A null or empty name returns null without
/// touching scripts. Otherwise the name is upper-cased and looked up, and a missing key also yields
/// null. Example: "objects.rsd" becomes "OBJECTS.RSD", which the AmazonS3 registry holds; "Objects"
/// without its extension does not match.
/// </summary>
public string GetScript ( string name ) {
// Starts as null so every path that finds no entry returns null.
string script = null ;
string key , result ;
// True only for a non-null, non-empty name. Both null and "" take the early branch below.
bool condition = ! string.IsNullOrEmpty( name );
if ( ! condition )
{
// script is still null here, so null and empty names return null.
result = script ;
}
else  {
// ToUpperInvariant ignores the current culture, so a name like "copyobject.rsb" maps to
// "COPYOBJECT.RSB" on every machine, matching the upper-case keys written in the static
// constructor.
key = name . ToUpperInvariant ( )
;
// Checking ContainsKey first means u is called only with a key known to be present. An absent key
// leaves script null.
condition = ! scripts.ContainsKey( key ) ;
if ( ! condition )
{
// Only reached for a key that ContainsKey reported present.
script = scripts.u( key ) ;
}
// Holds either the found XML or null when the key was absent.
result = script ;
}
return result;
}

/// <summary>
/// True exactly when GetScript returns non-null, so a null, empty or unknown name gives false.
/// Every value stored in the static constructor is a non-null string literal, so a present key
/// always reports true.
/// </summary>
public bool HasScript ( string name ) {
// Delegates to GetScript, so the same upper-casing and null/empty handling apply.
bool exists = ! ( GetScript( name ) == null );
return exists;
}

/// <summary>
/// Returns the keys of this registry's scripts as stored: upper-cased file names with extensions,
/// such as "BUCKETS.RSD". The order is whatever the enumerator yields. For a registry from an
/// unknown service, the array length and contents come from its own field-initialized dictionary
/// instead of any catalog entry.
/// </summary>
public string[ ] GetScriptNames ( ) {
// Enumerator over scripts; the loop below reads one key per step.
KeyEnumerator enumerator = scripts.R( ) ;
// The array length is taken from scripts.a() before the loop. The loop writes one slot per
// enumerated key, so it relies on the enumerator yielding no more keys than that length.
string[ ] names = new string[ scripts.a( ) ] ;
// Next slot to fill. After the loop it equals the number of keys enumerated.
int index = 0 ;
// Continues while zC() returns true. Each Oz() result is cast to string, which holds because the
// dictionary is declared with string keys.
while ( enumerator.zC( ) )
names [ index++ ] =  ( string ) enumerator.Oz( ) ;
// result is the same array that was filled; it is returned as is.
string[ ] result ;
result = names ;
return result;
}
/// <summary>
/// Shortcut for ForService("AmazonS3"). Each call returns a new registry, but for this service name
/// its scripts field is taken from the same catalog entry.
/// </summary>
public static SchemaRegistry GetAmazonS3 ( ) {
// "AmazonS3" upper-cases to "AMAZONS3", the key the static constructor used.
SchemaRegistry registry = ForService( "AmazonS3" ) ;
return registry;
}

/// <summary>
/// Builds a registry for a service name, matched case-insensitively through ToUpper. "amazons3" and
/// "AMAZONS3" both find the AmazonS3 catalog. A name with no catalog entry still returns a
/// registry, one whose scripts field was never replaced. A null service throws
/// NullReferenceException at the ToUpper call, before any registry is made.
/// </summary>
public static SchemaRegistry ForService ( string service ) {
// ToUpper here uses the current culture, while GetScript uses ToUpperInvariant for script names.
string key = service . ToUpper ( ) ; SchemaRegistry registry = new SchemaRegistry ( ) ;
SchemaRegistry result ;
// Checked before calling u, so u is only reached for a service key present in serviceScripts.
bool condition = ! serviceScripts.ContainsKey( key ) ;
if ( ! condition )
{
// Replaces the field-initialized dictionary with the catalog's inner dictionary for this service.
// From then on, GetScript and GetScriptNames read only this value.
registry.scripts = serviceScripts.u( key ) ;
}
// Reached for both known and unknown services, so ForService never returns null for a non-null
// argument.
result = registry ;
return result;
}
}
}
