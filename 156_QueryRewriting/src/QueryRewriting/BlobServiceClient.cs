/*
 * Issues blob storage REST requests for containers, blobs, blocks, pages, leases, copies,
 * snapshots and shared access signatures. Each public operation checks its arguments, builds the
 * URL with BuildUrl, queues query parameters through AddExtraHeader and headers through AddHeader
 * or AddHeaderIfValue, then sends. The overridden SendRequest merges queryParams, adds the version
 * and pending headers, signs and executes. Results are read from response headers through
 * FindCookie or from the parsed XML body into fields and lists such as blobs, containers,
 * blockList and metadata, which callers read, edit and pass back into later calls. Parsed items
 * also go to the optional IStatementWriter given to the constructor.
 */
using System;
using System.Text;

namespace QueryRewriting {
/// <summary>
/// Implements IStatementWriter only as a relay: each Write method passes its arguments on to
/// statementWriter when one was supplied and does nothing otherwise, so the parsing code can report
/// items without checking first.
/// </summary>
internal class BlobServiceClient: CloudRequestBase, IStatementWriter, IBoxRequestHandler, IStreamWriter2 {
/// <summary>
/// Set to -1 by InitializeDefaults and replaced only by FetchBlobInfo, from the
/// x-ms-blob-committed-block-count response header. ApplyOption exposes it read-only.
/// </summary>
private long appendedBlockCount;
private bool autoAddBlocks;
private bool encodeBlockIds;
private bool includeSnapshots;
private bool includeSoftDeleted;
private bool includeSystemContainers;
private bool includeUncommittedBlobs;
/// <summary>
/// Holds -1 except right after ManageLease with action 4, when it holds the x-ms-lease-time value
/// from the response.
/// </summary>
private int leaseBreakPeriod;
private bool includeMetadata;
/// <summary>
/// Either -1 or 1 to 5000, as the private MaxResults setter enforces. The list calls add maxresults
/// only when the value is above 0, so -1 sends no page size at all.
/// </summary>
private int maxResults;
private bool sendMetadata;
private bool sendMetadataOnCopy;
private bool sendMetadataOnPutBlockList;
private bool sendMetadataOnSnapshot;
/// <summary>
/// Block-blob uploads with more bytes than this go through UploadInBlocks instead of a single
/// request. -1 forces a single request, which CreateBlob then caps at 5368709120 bytes.
/// </summary>
private long simpleUploadLimit;
private bool storePrefixList;
private bool useHttps;
private bool deletePermanently;
private AccountSigner signer;
private OAuthAuthenticator oauth;
/// <summary>
/// Filled by GetContainerAccess and written out as the request body by SetContainerAccess, so
/// access policies can be read, edited in place and sent back.
/// </summary>
private ObjectList2 signedIdentifiers = new ObjectList2();
private ObjectList2 blobs = new ObjectList2();
/// <summary>
/// Entries to commit. AddBlockListEntry, PutBlock (when autoAddBlocks is on), ParseBlockListString
/// and ParseBlockListResponse all write it, and CommitBlockList sends it.
/// </summary>
private ObjectList2 blockList = new ObjectList2();
private ObjectList2 containers = new ObjectList2();
private ObjectList2 metadata = new ObjectList2();
private ObjectList2 pageRanges = new ObjectList2();
/// <summary>
/// Extra query parameters added through AddQueryParam. ApplyQueryParams copies them into each
/// outgoing request, and into a signature without replacing names that were already computed.
/// </summary>
private ObjectList2 queryParams = new ObjectList2();
private TextBuilder2 accessKey = new TextBuilder2();
private TextBuilder2 accountName = new TextBuilder2();
private TextBuilder2 reservedValue = new TextBuilder2();
private TextBuilder2 apiVersion = new TextBuilder2();
private ByteBuffer3 blockData = new ByteBuffer3();
private TextBuilder2 delimiter = new TextBuilder2();
private TextBuilder2 marker = new TextBuilder2();
/// <summary>
/// Splits the text given to CommitBlockList into items. It defaults to a comma.
/// </summary>
private TextBuilder2 blockListSeparator = new TextBuilder2();
private TextBuilder2 container = new TextBuilder2();
private TextBuilder2 containerMarker = new TextBuilder2();
private TextBuilder2 copyId = new TextBuilder2();
private TextBuilder2 copyProgress = new TextBuilder2();
private TextBuilder2 copySourceUrl = new TextBuilder2();
private TextBuilder2 copySourceRange = new TextBuilder2();
private TextBuilder2 copyStatus = new TextBuilder2();
private TextBuilder2 copyStatusDescription = new TextBuilder2();
private TextBuilder2 endpointSuffix = new TextBuilder2();
private TextBuilder2 etag = new TextBuilder2();
private TextBuilder2 ifMatch = new TextBuilder2();
private TextBuilder2 leaseId = new TextBuilder2();
private TextBuilder2 dateFormat = new TextBuilder2();
private TextBuilder2 prefix = new TextBuilder2();
/// <summary>
/// Blob-name prefixes collected from BlobPrefix elements while listing, kept only when
/// storePrefixList is on.
/// </summary>
private StringList3 prefixes = new StringList3();
private TextBuilder2 previousSnapshot = new TextBuilder2();
private TextBuilder2 sharedAccessSignature = new TextBuilder2();
private TextBuilder2 snapshot = new TextBuilder2();
/// <summary>
/// When this has text, ComputeAuthorization uses it verbatim as the authorization value, ahead of
/// OAuth and shared-key signing. SendRequest also skips the OAuth refresh in that case.
/// </summary>
private TextBuilder2 endpointOverride = new TextBuilder2();
/// <summary>
/// Raw header lines separated by CRLF. AddStandardHeaders turns them into request headers on every
/// send. CommitBlockList moves them aside while it probes the existing blob.
/// </summary>
private TextBuilder2 pendingHeaders = new TextBuilder2();
/// <summary>
/// Receiver for parsed items. It stays null when the constructor's first argument does not
/// implement IStatementWriter.
/// </summary>
private IStatementWriter statementWriter = null;
/// <summary>
/// Names the target blob while UploadInBlocks runs. OnFragmentReceived reads it for each block, and
/// it is cleared when the upload ends.
/// </summary>
private TextBuilder2 uploadBlobName = new TextBuilder2();
/// <summary>
/// The first argument doubles as the statement receiver when it implements IStatementWriter, and
/// both arguments also go to the base. The OAuth helper receives this instance and is reset with
/// empty strings before InitializeDefaults sets every other field.
/// </summary>
public BlobServiceClient(Object z, Object ap): base(z, ap) {
bool aq = !(z is IStatementWriter);
if (!aq) {
statementWriter = (IStatementWriter)z;
}
signer = new AccountSigner(ap);
oauth = new OAuthAuthenticator(null, ap, this);
oauth.c("", "", "");
InitializeDefaults();
}

/// <summary>
/// Shared by the constructor and Restart, so a restarted object matches a new one. The flags are
/// off except autoAddBlocks, encodeBlockIds and useHttps, every list is cleared, and the separator,
/// suffix and API version go back to their defaults.
/// </summary>
private void InitializeDefaults() {
appendedBlockCount = -1L;
autoAddBlocks = true;
encodeBlockIds = true;
// 104857600 bytes is 100 MiB per uploaded fragment. The 268435456 bytes set below is 256 MiB, the
// size above which an upload switches to blocks.
this.FragmentSize = 104857600;
includeSnapshots = false;
includeSoftDeleted = false;
includeSystemContainers = false;
includeUncommittedBlobs = false;
leaseBreakPeriod = -1;
includeMetadata = false;
maxResults = -1;
prefixes.t();
ignoreRange = true;
sendMetadata = false;
sendMetadataOnCopy = false;
sendMetadataOnPutBlockList = false;
sendMetadataOnSnapshot = false;
simpleUploadLimit = 268435456L;
storePrefixList = false;
useHttps = true;
deletePermanently = false;
accessKey.c();
signedIdentifiers.Clear();
accountName.c();
reservedValue.c();
apiVersion.V((@"2023-11-03"));
blobs.Clear();
blockData.Y();
delimiter.c();
marker.c();
blockList.Clear();
blockListSeparator.V((@","));
container.c();
containers.Clear();
this.containerMarker.c();
copyId.c();
copyProgress.c();
copySourceUrl.c();
this.copySourceRange.c();
copyStatus.c();
copyStatusDescription.c();
this.dateFormat.c();
endpointSuffix.V((@".core.windows.net"));
etag.c();
ifMatch.c();
leaseId.c();
metadata.Clear();
uploadBlobName.c();
prefix.c();
this.previousSnapshot.c();
pageRanges.Clear();
queryParams.Clear();
sharedAccessSignature.c();
snapshot.c();
endpointOverride.c();
pendingHeaders.c();
// The constructor already reset the OAuth helper. Here it is reset again only when the base's
// OAuthResetData flag is set.
bool z = !((TransferCore)this).OAuthResetData;
if (!z) {
oauth.c("", "", "");
}
}
public String AccessKey() {
String z = accessKey.b();
return z;
}

public void AccessKey(String z) {
accessKey.V(z);
}

public ObjectList2 SignedIdentifiers() {
ObjectList2 z = signedIdentifiers;
return z;
}

public String AccountName() {
String z = accountName.b();
return z;
}

public void AccountName(String z) {
accountName.V(z);
}

public String ApiVersion() {
String z = apiVersion.b();
return z;
}

public void ApiVersion(String z) {
apiVersion.V(z);
}

public String EndpointOverride() {
String z = endpointOverride.b();
return z;
}

public void EndpointOverride(String z) {
endpointOverride.V(z);
}

public ObjectList2 BlobItems() {
ObjectList2 z = blobs;
return z;
}

public byte[] BlockData() {
byte[] z = blockData.c();
return z;
}

public void BlockData(byte[] z) {
blockData.b(z);
}

public String Delimiter() {
String z = delimiter.b();
return z;
}

public void Delimiter(String z) {
delimiter.V(z);
}

public String Marker() {
String z = marker.b();
return z;
}

public void Marker(String z) {
marker.V(z);
}

public ObjectList2 BlockList() {
ObjectList2 z = blockList;
return z;
}

public String Container() {
String z = container.b();
return z;
}

public void Container(String z) {
container.V(z);
container.A(@"/", @"");
container.q();
}

public ObjectList2 Containers() {
ObjectList2 z = containers;
return z;
}

public String ContainerMarker() {
String z = this.containerMarker.b();
return z;
}

public void ContainerMarker(String z) {
this.containerMarker.V(z);
}

public String EndpointSuffix() {
String z = endpointSuffix.b();
return z;
}

/// <summary>
/// Input for which S() is 0 after m() restores the default suffix instead of leaving BuildUrl
/// without one. Otherwise, when yc("/") holds, the text is shortened through X(0, S() - 1), because
/// BuildUrl appends its own '/' right after the suffix.
/// </summary>
public void EndpointSuffix(String z) {
endpointSuffix.V(z);
endpointSuffix.m();
bool ap = !(endpointSuffix.S() == 0);
if (!ap) {
endpointSuffix.V((@".core.windows.net"));
} else {
ap = !endpointSuffix.yc((@"/"));
if (!ap) {
endpointSuffix.X(0, endpointSuffix.S() - 1);
}
}
}

public String LeaseId() {
String z = leaseId.b();
return z;
}

public void LeaseId(String z) {
leaseId.V(z);
}

private int MaxResults() {
int z = maxResults;
return z;
}

/// <summary>
/// Accepts -1 or 1 through 5000. A value of 0 fails the first test and 5001 fails the second, and
/// both throw error 202. This setter is private and is reached through ApplyOption's MaxResults
/// option.
/// </summary>
private void MaxResults(int z) {
bool ap = (z == -1 || z >= 1) && !(z > 5000);
if (!ap) {
throw new PgpException(202, @"Valid values for MaxResults are -1 or 1-5000 (inclusive).");
}
maxResults = z;
}

public ObjectList2 MetadataPairs() {
ObjectList2 z = metadata;
return z;
}

public String PendingHeaders() {
String z = pendingHeaders.b();
return z;
}

public void PendingHeaders(String z) {
pendingHeaders.V(z);
}

public ObjectList2 PageRanges() {
ObjectList2 z = pageRanges;
return z;
}

public String Prefix() {
String z = prefix.b();
return z;
}

public void Prefix(String z) {
prefix.V(z);
}

public ObjectList2 QueryParams() {
ObjectList2 z = queryParams;
return z;
}

public String Range() {
String z = RangeHeader.b();
return z;
}

public void Range(String z) {
RangeHeader.V(z);
}

public String SharedAccessSignature() {
String z = sharedAccessSignature.b();
return z;
}

public long SimpleUploadLimit() {
long z = simpleUploadLimit;
return z;
}

/// <summary>
/// Accepts -1 through 5368709120 (5 GiB). A limit of 0 is allowed: it sends any non-empty
/// block-blob upload through UploadInBlocks, because CreateBlob compares the data length against
/// this limit.
/// </summary>
public void SimpleUploadLimit(long z) {
bool ap = z >= -1L && !(z > 5368709120L);
if (!ap) {
throw new PgpException(202, @"Invalid SimpleUploadLimit value.");
}
simpleUploadLimit = z;
}

public String Snapshot() {
String z = snapshot.b();
return z;
}

public void Snapshot(String z) {
snapshot.V(z);
}

public bool StorePrefixList() {
bool z = storePrefixList;
return z;
}

public void StorePrefixList(bool z) {
storePrefixList = z;
}

public bool UseHttps() {
bool z = useHttps;
return z;
}

public void UseHttps(bool z) {
useHttps = z;
}

public HttpSettings OperationContext() {
HttpSettings z = oauth.t();
return z;
}

/// <summary>
/// Base state is restarted before this class's settings and lists return to their constructor
/// values.
/// </summary>
public override void Restart() {
base.Restart();
InitializeDefaults();
}

/// <summary>
/// Dispatches named options. Each branch is keyed by an option name. When k() is true the branch
/// returns the current value as text. When k() is false, a settable option stores the incoming
/// value and the method ends by returning "". Read-only names test k() in the same condition, so an
/// attempt to set one falls through to the later branches and finally to base.ApplyOption, as
/// unmatched names do.
/// </summary>
internal protected override String ApplyOption(ConfigReader z) {
int ap;
BlobItem aq;
String[]be;
bool bg = !z.U((@"APIVersion"));
if (!bg) {
bg = !z.k();
if (!bg) {
return ApiVersion();
}
ApiVersion(z.J());
} else {
bg = !z.U((@"AppendedBlockCount")) || !z.k();
if (!bg) {
return appendedBlockCount.ToString();
}
bg = !z.U((@"AutoAddBlocks"));
if (!bg) {
bg = !z.k();
if (!bg) {
return autoAddBlocks ? (@"True") : (@"False");
}
autoAddBlocks = z.X();
} else {
// Per-blob options take an index from S() into blobs, which must be between 0 and blobs.Count - 1.
// With three blobs, an index of 3 or -1 throws error 605. The list comes from the last ListBlobs
// or FetchBlobInfo.
bg = !z.U((@"BlobAccessTier")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((BlobItem)blobs[ap]).I();
}
bg = !z.U((@"BlobAccessTierChanged")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((BlobItem)blobs[ap]).A();
}
bg = !z.U((@"BlobAccessTierInferred")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((BlobItem)blobs[ap]).b() ? (@"True") : (@"False");
}
bg = !z.U((@"BlobArchiveStatus")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((BlobItem)blobs[ap]).U();
}
// BlobCacheControl and BlobContentLanguage can also be set. The new value stays in the BlobItem
// until SetBlobProperties sends it.
bg = !z.U((@"BlobCacheControl"));
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
aq = (BlobItem)blobs[ap];
bg = !z.k();
if (!bg) {
return aq.Y();
}
aq.U(z.J());
} else {
bg = !z.U((@"BlobContentLanguage"));
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
aq = (BlobItem)blobs[ap];
bg = !z.k();
if (!bg) {
return aq.X();
}
aq.l(z.J());
} else {
bg = !z.U((@"BlobRetentionDaysLeft")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return Convert.ToString(((BlobItem)blobs[ap]).MI());
}
bg = !z.U((@"BlobSoftDeleteTime")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((BlobItem)blobs[ap]).MQ();
}
bg = !z.U((@"BlobResourceType")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < blobs.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((BlobItem)blobs[ap]).MY();
}
bg = !z.U((@"BlockListStringSeparator"));
if (!bg) {
bg = !z.k();
if (!bg) {
return blockListSeparator.b();
}
blockListSeparator.V(z.J());
} else {
bg = !z.U((@"CopyId")) || !z.k();
if (!bg) {
return copyId.b();
}
bg = !z.U((@"CopyProgress")) || !z.k();
if (!bg) {
return copyProgress.b();
}
bg = !z.U((@"CopyStatus")) || !z.k();
if (!bg) {
return copyStatus.b();
}
bg = !z.U((@"CopySourceURL"));
if (!bg) {
bg = !z.k();
if (!bg) {
return copySourceUrl.b();
}
copySourceUrl.V(z.J());
} else {
bg = !z.U((@"CopySourceRange"));
if (!bg) {
bg = !z.k();
if (!bg) {
return this.copySourceRange.b();
}
this.copySourceRange.V(z.J());
} else {
// Unlike the getter branches, this one acts when k() is false. The value is split on commas, and
// the first three pieces are used as blob name, block id and source URL, so it needs at least
// three pieces. The block id as sent is returned.
bg = !z.U((@"PutBlockFromURL")) || z.k();
if (!bg) {
be = StringHelper2.GD(z.J(), (@","));
return this.PutBlockFromUrl(be[0], be[1], be[2]);
}
bg = !z.U((@"CopyStatusDesc")) || !z.k();
if (!bg) {
return copyStatusDescription.b();
}
bg = !z.U((@"EncodeBlockIds"));
if (!bg) {
bg = !z.k();
if (!bg) {
return encodeBlockIds ? (@"True") : (@"False");
}
encodeBlockIds = z.X();
} else {
bg = !z.U((@"Endpoint"));
if (!bg) {
bg = !z.k();
if (!bg) {
return EndpointSuffix();
}
EndpointSuffix(z.J());
} else {
bg = !z.U((@"ETag")) || !z.k();
if (!bg) {
return etag.b();
}
bg = !z.U((@"IfMatch"));
if (!bg) {
bg = !z.k();
if (!bg) {
return ifMatch.b();
}
ifMatch.V(z.J());
} else {
bg = !z.U((@"IncludeSnapshots"));
if (!bg) {
bg = !z.k();
if (!bg) {
return includeSnapshots ? (@"True") : (@"False");
}
includeSnapshots = z.X();
} else {
bg = !z.U((@"IncludeSoftDeleted"));
if (!bg) {
bg = !z.k();
if (!bg) {
return includeSoftDeleted ? (@"True") : (@"False");
}
includeSoftDeleted = z.X();
} else {
bg = !z.U((@"IncludeUncommittedBlobs"));
if (!bg) {
bg = !z.k();
if (!bg) {
return includeUncommittedBlobs ? (@"True") : (@"False");
}
includeUncommittedBlobs = z.X();
} else {
bg = !z.U((@"LastStringToSign")) || !z.k();
if (!bg) {
return signer.b();
}
bg = !z.U((@"LeaseBreakPeriod")) || !z.k();
if (!bg) {
return leaseBreakPeriod.ToString();
}
bg = !z.U((@"IncludeMetadata"));
if (!bg) {
bg = !z.k();
if (!bg) {
return includeMetadata ? (@"True") : (@"False");
}
includeMetadata = z.X();
} else {
bg = !z.U((@"MaxResults"));
if (!bg) {
bg = !z.k();
if (!bg) {
return this.MaxResults().ToString();
}
// Goes through the validating setter, so an out-of-range count throws here rather than when a list
// call runs.
MaxResults(z.l());
} else {
bg = !z.U((@"PageRangeCleared")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < pageRanges.Count;
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return ((PageRange)pageRanges[ap]).c() ? (@"True") : (@"False");
}
bg = !z.U((@"Prefix")) || !z.k();
if (!bg) {
ap = z.S();
bg = ap >= 0 && ap < prefixes.X();
if (!bg) {
throw new PgpException(605, @"Invalid index.");
}
return prefixes.c(ap);
}
bg = !z.U((@"PrefixCount")) || !z.k();
if (!bg) {
return prefixes.X().ToString();
}
bg = !z.U((@"PreviousSnapshot"));
if (!bg) {
bg = !z.k();
if (!bg) {
return this.previousSnapshot.b();
}
this.previousSnapshot.V(z.J());
} else {
bg = !z.U((@"SendMetadata"));
if (!bg) {
bg = !z.k();
if (!bg) {
return sendMetadata ? (@"True") : (@"False");
}
sendMetadata = z.X();
} else {
bg = !z.U((@"SendMetadataOnCopy"));
if (!bg) {
bg = !z.k();
if (!bg) {
return sendMetadataOnCopy ? (@"True") : (@"False");
}
sendMetadataOnCopy = z.X();
} else {
bg = !z.U((@"SendMetadataOnPutBlockList"));
if (!bg) {
bg = !z.k();
if (!bg) {
return sendMetadataOnPutBlockList ? (@"True") : (@"False");
}
sendMetadataOnPutBlockList = z.X();
} else {
bg = !z.U((@"SendMetadataOnSnapshot"));
if (!bg) {
bg = !z.k();
if (!bg) {
return sendMetadataOnSnapshot ? (@"True") : (@"False");
}
sendMetadataOnSnapshot = z.X();
} else {
bg = !z.U((@"SharedAccessSignature"));
if (!bg) {
bg = !z.k();
if (!bg) {
return sharedAccessSignature.b();
}
sharedAccessSignature.V(z.J());
} else {
bg = !z.U((@"SimpleUploadLimit"));
if (!bg) {
bg = !z.k();
if (!bg) {
return this.SimpleUploadLimit().ToString();
}
SimpleUploadLimit(z.H());
} else {
bg = !z.U((@"StorePrefixList"));
if (!bg) {
bg = !z.k();
if (!bg) {
return StorePrefixList() ? (@"True") : (@"False");
}
StorePrefixList(z.X());
} else {
bg = !z.U((@"DateFormat"));
if (!bg) {
bg = !z.k();
if (!bg) {
return this.dateFormat.b();
}
this.dateFormat.V(z.J());
} else {
// Any option the OAuth helper accepts through oauth.b(z) is answered by the helper before later
// names are tested.
bg = oauth == null || !oauth.b(z);
if (!bg) {
return oauth.X(z);
}
// When LogLevel is set, the value goes to both the OAuth helper and the base. A read answers from
// the base only.
bg = !z.U((@"LogLevel"));
if (!bg) {
bg = !z.k();
if (!bg) {
return base.ApplyOption(z);
}
oauth.X(z);
return base.ApplyOption(z);
}
bg = !z.U((@"DeletePermanently"));
if (!bg) {
bg = !z.k();
if (!bg) {
return deletePermanently ? (@"True") : (@"False");
}
deletePermanently = z.X();
} else {
bg = !z.U((@"IncludeSystemContainers"));
if (!bg) {
bg = !z.k();
if (!bg) {
return includeSystemContainers ? (@"True") : (@"False");
}
includeSystemContainers = z.X();
} else {
// BatchDeleteBlob is an action, not a stored setting. Setting it deletes the comma-separated blobs
// in the value with delete action 2, which adds x-ms-delete-snapshots: include to each
// sub-request.
bg = !z.U((@"BatchDeleteBlob")) || z.k();
if (!bg) {
this.BatchDeleteBlobs(z.m(), 2);
} else {
return base.ApplyOption(z);
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
// Reached after a branch has stored a value.
return (@"");
}

/// <summary>
/// Needs both the destination blob and the copy id. The id goes in the copyid query parameter
/// beside comp=copy, and x-ms-copy-action is always abort.
/// </summary>
public void AbortCopy(String z, String ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"DestBlob must be specified when calling this method."), true);
this.ValidateArgument(ap, (@"CopyId must be specified when calling this method."));
TextBuilder2 aq = new TextBuilder2();
BuildUrl(container.b(), z, aq);
this.AddExtraHeader((@"comp"), (@"copy"));
this.AddExtraHeader((@"copyid"), ap);
base.AddHeader((@"x-ms-copy-action"), (@"abort"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
SendMessage(aq.b(), 5, (@""));
}

/// <summary>
/// Type codes match ParseBlockListString and WriteBlockListType: 0 is Committed (C:), 1 is
/// Uncommitted (U:) and 2 is Latest (L:). A code of 3 or -1 throws 202. The id is stored as given;
/// at commit time it goes through bk.W only when encodeBlockIds is on.
/// </summary>
public void AddBlockListEntry(String z, int ap) {
this.ValidateArgument(z, (@"Id must be specified when calling this method."));
BlockEntry aq;
bool be = ap >= 0 && !(ap > 2);
if (!be) {
throw new PgpException(202, @"BlockListType must be 0, 1, or 2.");
}
aq = new BlockEntry();
aq.X(z);
aq.k(ap);
blockList.Add(aq);
}

/// <summary>
/// Appends without checking for an existing name, so adding the same name twice sends two headers.
/// Names may omit the x-ms-meta- prefix, because AddMetadataHeaders supplies it.
/// </summary>
public void AddMetadataPair(String z, String ap) {
MetadataEntry aq = new MetadataEntry();
aq.A(z);
aq.V(ap);
metadata.Add(aq);
}

public void AddQueryParam(String z, String ap) {
SetHeader(queryParams, z, ap, false);
}

/// <summary>
/// With CopySourceURL set, the block is appended from that URL, and Range, if set, is sent as
/// x-ms-source-range with a bytes= prefix: Range 0-511 becomes bytes=0-511. Otherwise the local
/// upload data goes through UploadData with false, which skips the encryption step.
/// </summary>
public void AppendBlock(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"AppendBlob must be specified when calling this method."), true);
TextBuilder2 ap = new TextBuilder2();
BuildUrl(container.b(), z, ap);
this.AddExtraHeader((@"comp"), (@"appendblock"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
bool aq = copySourceUrl.S() <= 0;
if (!aq) {
base.AddHeader((@"x-ms-copy-source"), copySourceUrl.b());
aq = RangeHeader.S() <= 0;
if (!aq) {
// PendingBuffer is scratch space shared across methods. It is rebuilt here and read back at once,
// before anything else writes to it.
PendingBuffer.V((@"bytes="));
PendingBuffer.R(RangeHeader.b());
base.AddHeader((@"x-ms-source-range"), PendingBuffer.b());
}
SendMessage(ap.b(), 5, (@""));
} else {
UploadData(ap.b(), false);
}
}

/// <summary>
/// Calls oauth.J(true) and installs oauth.A() through dny. SendRequest makes the same pair of calls
/// with J(false) before a request.
/// </summary>
public void FlushContext() {
oauth.J(true);
base.dny(oauth.A());
}

/// <summary>
/// The offset must be at least 0 and a multiple of 512. The range end is offset + count * 512 - 1,
/// so offset 1024 with 2 pages clears bytes=1024-2047. A count of 0 throws before any request is
/// built.
/// </summary>
public void ClearPages(String z, long ap, long aq) {
this.CheckContainer();
ValidateNotEmpty(z, (@"PageBlob must be specified when calling this method."), true);
TextBuilder2 be;
long bf;
bool bg = ap >= 0 && ap % 512 == 0;
if (!bg) {
throw new PgpException(202, @"ByteOffset must be greater than or equal to 0, and a multiple of 512.");
}
bg = aq >= 1;
if (!bg) {
throw new PgpException(202, @"PageCount must be greater than or equal to 1.");
}
be = new TextBuilder2();
bf = ap + aq * 512 - 1;
BuildUrl(container.b(), z, be);
this.AddExtraHeader((@"comp"), (@"page"));
base.AddHeader((@"x-ms-page-write"), (@"clear"));
PendingBuffer.Y((@"bytes=%lld-%lld"), ap, bf);
base.AddHeader((@"x-ms-range"), PendingBuffer.b());
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
SendMessage(be.b(), 5, (@""));
}

/// <summary>
/// Starts a server-side copy into DestBlob. It returns the copy id only when the response status
/// satisfies yR("pending"), and "" otherwise. Without CopySourceURL, the source is SrcBlob in the
/// current Container, which must be set. With CopySourceURL, SrcBlob is not used and only a
/// destination container is required, from DestContainer or Container.
/// </summary>
public String StartCopy(String z, String ap, String aq) {
TextBuilder2 be;
bool bf;
String bg;
bool bh = !(copySourceUrl.S() == 0);
if (!bh) {
this.CheckContainer();
ValidateNotEmpty(z, (@"SrcBlob must be specified when calling this method."), true);
} else {
bh = container.S() != 0 || ((CryptoSettings)this).W(aq) != 0;
if (!bh) {
throw new PgpException(202, @"The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
}
}
ValidateNotEmpty(ap, (@"DestBlob must be specified when calling this method."), true);
be = new TextBuilder2();
bh = copySourceUrl.S() <= 0;
if (!bh) {
base.AddHeader((@"x-ms-copy-source"), copySourceUrl.b());
} else {
bf = useHttps;
// The source URL is always built with https, whatever UseHttps says. The finally block restores
// the caller's flag even when BuildUrl throws because no account is set.
useHttps = true;
try {
BuildUrl(container.b(), z, be);
} finally {
useHttps = bf;
}
bh = snapshot.S() <= 0;
if (!bh) {
// A snapshot source adds a snapshot query parameter. The separator is '&' when the source URL
// already has a '?', for example from an appended shared access signature.
be.R(((be.yX('?') == -1) ? @"?snapshot=" : @"&snapshot="));
be.Rg(snapshot.b());
}
base.AddHeader((@"x-ms-copy-source"), be.b());
}
// DestContainer takes precedence over Container when it has text. be is then passed to BuildUrl
// again, this time for the destination; the source URL has already been sent in x-ms-copy-source.
PendingBuffer.V(((CryptoSettings)this).W(aq) > 0 ? aq : container.b());
PendingBuffer.q();
BuildUrl(PendingBuffer.b(), ap, be);
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
bh = !sendMetadataOnCopy;
if (!bh) {
AddMetadataHeaders(metadata);
}
// With Overwrite off, If-None-Match: * makes the copy fail when the destination already exists.
// With Overwrite on, IfMatch can pin the destination's ETag instead.
bh = base.Overwrite;
if (!bh) {
base.AddHeader((@"If-None-Match"), (@"*"));
} else {
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
}
SendMessage(be.b(), 5, (@""));
ReadCopyHeaders();
bg = copyStatus.yR((@"pending")) ? copyId.b() : (@"");
return bg;
}

/// <summary>
/// Blob type codes follow WriteBlobType: 0 is BlockBlob, 1 is PageBlob and 2 is AppendBlob. Page
/// and append blobs are created empty with one request; a page blob sends its size, which must be a
/// multiple of 512, as x-ms-blob-content-length. Block blobs are filled from CopySourceURL, from
/// the local data in a single request, or through UploadInBlocks.
/// </summary>
public void CreateBlob(String z, int ap, long aq) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
long be;
TextBuilder2 bf, bg;
bool bh = copySourceUrl.S() <= 0 || ap == 0;
if (!bh) {
throw new PgpException(202, @"When creating a blob from url, the blob type must be BlockBlob.");
}
bh = ap >= 0 && !(ap > 2);
if (!bh) {
throw new PgpException(202, @"BlobType must be 0, 1, or 2.");
}
bh = ap != 1 || aq >= 0 && aq % 512 == 0;
if (!bh) {
throw new PgpException(202, @"When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
}
// be stays 0 except for a block blob filled from local data. In that case it holds the byte count
// still to send.
be = 0L;
bh = ap != 0 || copySourceUrl.S() != 0;
if (!bh) {
CheckLocalFileReadable();
be = GetRemainingLength(blockData);
// With the limit at -1 everything goes in a single request, so data above 5368709120 bytes is
// refused before anything is sent.
bh = simpleUploadLimit != -1L || !(be > 5368709120L);
if (!bh) {
bf = new TextBuilder2();
bf.V((@"When performing a direct upload,  upload data size cannot be greater than "));
bf.O(5L);
bf.R((@" GB."));
throw new PgpException(202, bf.b());
}
// A positive StartByte means an earlier block upload stopped part-way. The upload then resumes in
// blocks and skips the creating request.
bh = StartByte <= 0L;
if (!bh) {
UploadInBlocks(z, be);
return;
}
}
bg = new TextBuilder2();
BuildUrl(container.b(), z, bg);
WriteBlobType(ap, PendingBuffer);
base.AddHeader((@"x-ms-blob-type"), PendingBuffer.b());
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
bh = !(ap == 1);
if (!bh) {
AddLongHeader((@"x-ms-blob-content-length"), aq);
}
bh = !sendMetadata;
if (!bh) {
AddMetadataHeaders(metadata);
}
bh = base.Overwrite;
if (!bh) {
base.AddHeader((@"If-None-Match"), (@"*"));
} else {
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
}
// Cleared before sending, so a failed request leaves ETag empty instead of holding another blob's
// tag.
etag.c();
bh = !(ap == 0);
if (!bh) {
bh = copySourceUrl.S() <= 0;
if (!bh) {
base.AddHeader((@"x-ms-copy-source"), copySourceUrl.b());
SendMessage(bg.b(), 5, (@""));
etag.V(this.FindCookie((@"ETag")));
return;
}
// Example with the default limit of 268435456: 100 MiB of data goes in one request through
// UploadData. 300 MiB first sends the creating request with an empty body, then UploadInBlocks
// uploads and commits the blocks.
bh = be <= simpleUploadLimit || simpleUploadLimit == -1L;
if (!bh) {
SendMessage(bg.b(), 5, (@""));
UploadInBlocks(z, be);
} else {
UploadData(bg.b(), true);
}
} else {
SendMessage(bg.b(), 5, (@""));
}
etag.V(this.FindCookie((@"ETag")));
}

/// <summary>
/// Metadata is sent only when SendMetadata is on, the same flag CreateBlob uses.
/// </summary>
public void CreateContainer() {
this.CheckContainer();
TextBuilder2 z = new TextBuilder2();
BuildUrl(container.b(), (@""), z);
this.AddExtraHeader((@"restype"), (@"container"));
bool ap = !sendMetadata;
if (!ap) {
AddMetadataHeaders(metadata);
}
SendMessage(z.b(), 5, (@""));
}

/// <summary>
/// Metadata is sent only when SendMetadataOnSnapshot is on. The x-ms-snapshot response header is
/// returned, and setting that value in Snapshot lets later calls address the snapshot.
/// </summary>
public String CreateSnapshot(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
TextBuilder2 ap = new TextBuilder2();
BuildUrl(container.b(), z, ap);
this.AddExtraHeader((@"comp"), (@"snapshot"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
String aq;
bool be = !sendMetadataOnSnapshot;
if (!be) {
AddMetadataHeaders(metadata);
}
SendMessage(ap.b(), 5, (@""));
aq = this.FindCookie((@"x-ms-snapshot"));
return aq;
}

/// <summary>
/// With Snapshot set, only that snapshot is deleted through the snapshot query parameter, and
/// DeleteAction is neither checked nor used. Otherwise action 0 sends no snapshot header, 1 sends
/// x-ms-delete-snapshots: only, and 2 sends include.
/// </summary>
public void DeleteBlob(String z, int ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
TextBuilder2 aq;
bool be = snapshot.S() != 0 || ap >= 0 && !(ap > 2);
if (!be) {
throw new PgpException(202, @"DeleteAction must be 0, 1, or 2.");
}
aq = new TextBuilder2();
BuildUrl(container.b(), z, aq);
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
be = snapshot.S() <= 0;
if (!be) {
this.AddExtraHeader((@"snapshot"), snapshot.b());
} else {
be = ap < 1;
if (!be) {
base.AddHeader((@"x-ms-delete-snapshots"), ap == 1 ? (@"only") : (@"include"));
}
}
// DeletePermanently adds deletetype=permanent in both cases.
be = !deletePermanently;
if (!be) {
this.AddExtraHeader((@"deletetype"), (@"permanent"));
}
SendMessage(aq.b(), 6, (@""));
}

/// <summary>
/// Deletes up to 256 blobs of Container in one batch request. Each name becomes one part of a
/// multipart/mixed body that holds its own DELETE request line, date and authorization. The
/// combined body goes to the container with restype=container and comp=batch, and
/// ParseBatchResponse then expects one result per name, in the same order.
/// </summary>
private void BatchDeleteBlobs(String z, int ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob list must be specified when calling this method."), true);
ObjectList2 aq;
TextBuilder2 be, bf;
String bg;
MultipartBody bh;
int bk;
TextBuilder2 bl;
ObjectList2 bm, bo;
TextBuilder2 bp, bq, bs, bu, bx;
String by;
int ce;
NameValuePair cp;
TextBuilder2 cq;
ObjectList2 cx;
HeaderEntry de;
bool df = ap >= 0 && !(ap > 2);
if (!df) {
throw new PgpException(202, @"DeleteAction must be 0, 1, or 2.");
}
aq = new ObjectList2();
be = new TextBuilder2();
ParseBlobList(z, aq);
// A list that yields no names fails here, and 257 names fail with the 256-subrequest message.
df = !(aq.Count == 0);
if (!df) {
throw new PgpException(202, @"Batch delete at least one target blob");
}
df = aq.Count <= 256;
if (!df) {
be.Y((@"Each batch delete request supports a maximum of %d subrequests, but was %d."), 256, aq.Count);
throw new PgpException(202, be.b());
}
bf = new TextBuilder2();
bg = container.b();
BuildUrl(bg, (@""), bf);
this.AddExtraHeader((@"restype"), (@"container"));
this.AddExtraHeader((@"comp"), (@"batch"));
bh = new MultipartBody(null, ((CryptoSettings)this).x);
bh.c(aq.Count);
bh.l((@"multipart/mixed"));
for (bk = 0; bk < aq.Count; bk++) {
bl = (TextBuilder2)aq[bk];
bm = new ObjectList2();
bo = new ObjectList2();
bp = new TextBuilder2();
bq = new TextBuilder2();
bs = new TextBuilder2();
bu = new TextBuilder2();
bx = new TextBuilder2();
bh.BE().Add(bh.ddC());
bh.k(bk, (@"application/http"));
bh.R(bk, 4);
// The permanent-delete flag must appear twice: as ?deletetype=permanent on the part's request
// line, and in bo, the query list the part is signed with.
df = !deletePermanently;
if (!df) {
SetHeader(bo, (@"deletetype"), (@"permanent"), false);
bs.V((@"?deletetype=permanent"));
}
// The request line is DELETE /container/, then the blob name as written by AccountSigner.X, then
// any query suffix held in bs.
bx.m((@"DELETE /%s/"), bg);
AccountSigner.X(bl.b(), bx);
bx.m("%s HTTP/1.1\r\n", bs.b());
df = ap < 1;
if (!df) {
by = ap == 1 ? (@"only") : (@"include");
bx.m("x-ms-delete-snapshots: %s\r\n", by);
SetHeader(bm, (@"x-ms-delete-snapshots"), by, false);
}
BuildUrl(bg, bl.b(), bq);
// Each part is signed for its own blob URL with bf true, which passes 0 to signer.G as the body
// length. After signing, bm is searched for an x-ms-date entry, and the first one found is copied
// into the part so the part carries the date it was signed with.
ComputeAuthorization(6, bq.b(), bo, bm, true, bp);
for (ce = 0; ce < bm.Count; ce++) {
cp = (NameValuePair)bm[ce];
df = !(((CryptoSettings)this).D(cp.D(), (@"x-ms-date")) == 0);
if (!df) {
bu.V(cp.I());
bx.m("x-ms-date: %s\r\n", cp.I());
break;
}
}
bx.m("Authorization: %s\r\n", bp.b());
bx.R("Content-Length: 0\r\n");
bh.X(bk, bx.Y());
}
cq = new TextBuilder2();
bh.Z();
cq.c(bh.BJ());
cx = bh.Bk();
for (bk = 0; bk < cx.Count; bk++) {
de = (HeaderEntry)cx[bk];
// The outer Content-Type, which carries the multipart boundary, is taken from the body's own
// header list so the two match.
df = !de.F((@"Content-Type"));
if (!df) {
base.AddHeader(de.R(), de.p());
break;
}
}
SendMessage(bf.b(), 2, cq.b());
ParseBatchResponse(aq);
}

/// <summary>
/// Sends the delete method code with restype=container. The URL has no blob part.
/// </summary>
public void DeleteContainer() {
this.CheckContainer();
TextBuilder2 z = new TextBuilder2();
BuildUrl(container.b(), (@""), z);
this.AddExtraHeader((@"restype"), (@"container"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
SendMessage(z.b(), 6, (@""));
}

/// <summary>
/// Range, lease and ETag conditions are added first. The transfer runs inside try, so
/// CleanupTransfer runs even when DispatchMessage throws. CompleteDownload is reached only after a
/// response that did not throw.
/// </summary>
public void DownloadBlob(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
TextBuilder2 ap = new TextBuilder2();
TextBuilder2 aq = new TextBuilder2();
BuildUrl(container.b(), z, ap);
this.AddOptionalHeader((@"snapshot"), snapshot.b());
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
BuildRangeHeader(aq);
base.AddHeaderIfValue((@"x-ms-range"), aq.b());
try {
PrepareResume(true);
StartTransfer(true);
etag.c();
DispatchMessage(ap.b(), 1, (@""), false);
etag.V(this.FindCookie((@"ETag")));
} finally {
CleanupTransfer();
}
CompleteDownload(blockData, true);
}

/// <summary>
/// Reads one blob's properties with a property request. blobs is then replaced by that single item
/// and metadata by the blob's metadata headers, and the copy fields and AppendedBlockCount are
/// refreshed from the same response. The lease header is skipped when Snapshot is set.
/// </summary>
public void FetchBlobInfo(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
BlobItem ap;
MetadataEntry aq;
int be;
bool bf = !(snapshot.S() == 0);
if (!bf) {
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
}
ap = new BlobItem();
LoadBlobProperties(z, snapshot.b(), ap);
ReadCopyHeaders();
appendedBlockCount = q(this.FindCookie((@"x-ms-blob-committed-block-count")));
blobs.Clear();
blobs.Add(ap);
metadata.Clear();
ReadMetadataHeaders(metadata);
// Each fetch is reported to the statement writer, followed by one WriteLink per metadata pair.
WriteStatement(ap.MA(), ap.N(), ap.MK(), ap.MU(), ap.O(), ap.F(), ap.W(), ap.Mg(), ap.R(), ap.Ms(), ap.Z(), ap.MM());
aq = null;
for (be = 0; be < metadata.Count; be++) {
aq = (MetadataEntry)metadata[be];
WriteLink(container.b(), ap.MA(), ap.MU(), aq.R(), aq.p());
}
}

/// <summary>
/// Reads the container ACL. signedIdentifiers is cleared and refilled from the XML body. The
/// returned level comes from x-ms-blob-public-access through ParsePublicAccess: 2 for container, 1
/// for blob, 0 otherwise.
/// </summary>
public int GetContainerAccess() {
this.CheckContainer();
TextBuilder2 z = new TextBuilder2();
BuildUrl(container.b(), (@""), z);
this.AddExtraHeader((@"restype"), (@"container"));
this.AddExtraHeader((@"comp"), (@"acl"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
SendMessage(z.b(), 1, (@""));
signedIdentifiers.Clear();
ParseSignedIdentifiers();
int ap = ParsePublicAccess(this.FindCookie((@"x-ms-blob-public-access")));
return ap;
}

/// <summary>
/// Replaces containers with one item and metadata with the container's metadata, both read from
/// response headers, not from a body.
/// </summary>
public void GetContainerProperties() {
this.CheckContainer();
TextBuilder2 z = new TextBuilder2();
BuildUrl(container.b(), (@""), z);
this.AddExtraHeader((@"restype"), (@"container"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
SendMessage(z.b(), 3, (@""));
ContainerItem ap = new ContainerItem();
ReadContainerHeaders(container.b(), ap);
containers.Clear();
metadata.Clear();
containers.Add(ap);
ReadMetadataHeaders(metadata);
WriteOption(ap.m(), ap.q(), ap.t(), ap.G(), ap.X());
MetadataEntry aq = null;
for (int be = 0; be < metadata.Count; be++) {
aq = (MetadataEntry)metadata[be];
WriteLink(ap.m(), (@""), (@""), aq.R(), aq.p());
}
}

/// <summary>
/// Builds a shared access signature URL locally and sends no request. The signed fields go into the
/// query list in the order sv, sp, st, se, then sr. sr is c for an empty blob name, b for a blob,
/// and bs plus a snapshot parameter for a blob snapshot. Permissions and expiry may be omitted only
/// when queryParams holds a non-empty si entry. The full URL is returned from PendingBuffer.
/// </summary>
public String GetSharedAccessSignature(String z, String ap, String aq, String be) {
this.CheckContainer();
this.ValidateArgument(accountName.b(), (@"The Account property must be set before calling this method."));
this.ValidateArgument(accessKey.b(), (@"The AccessKey property must be set before calling this method."));
int bf = IndexOfHeader(queryParams, (@"si"));
TextBuilder2 bg;
String bh;
bool bk = bf >= 0 && ((CryptoSettings)this).W(((NameValuePair)queryParams[bf]).I()) != 0;
if (!bk) {
this.ValidateArgument(ap, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
this.ValidateArgument(be, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
}
PendingBuffer.c();
try {
bg = new TextBuilder2();
this.AddExtraHeader((@"sv"), apiVersion.b());
this.AddOptionalHeader((@"sp"), ap);
this.AddOptionalHeader((@"st"), aq);
this.AddOptionalHeader((@"se"), be);
bk = ((CryptoSettings)this).W(z) <= 0;
if (!bk) {
bk = snapshot.S() <= 0;
if (!bk) {
this.AddExtraHeader((@"snapshot"), snapshot.b());
this.AddExtraHeader((@"sr"), (@"bs"));
} else {
this.AddExtraHeader((@"sr"), (@"b"));
}
} else {
this.AddExtraHeader((@"sr"), (@"c"));
}
// The resource string given to the signer is the container, or container/blob when a blob name is
// present.
bg.V(container.b());
bk = ((CryptoSettings)this).W(z) <= 0;
if (!bk) {
bg.t('/');
bg.R(z);
}
// Passing true keeps the computed sv, sp, st, se and sr when queryParams uses the same names.
ApplyQueryParams(true);
signer.I(accountName.b(), accessKey.b());
signer.c((@"blob"), bg.b(), ExtraHeaders, PendingBuffer);
this.AddExtraHeader((@"sig"), PendingBuffer.b());
BuildUrl(container.b(), z, bg);
BuildRequestUrl(bg.b(), PendingBuffer);
} finally {
// Runs even when signing throws, so the state set up here is reset in every case.
ResetState();
}
bh = PendingBuffer.b();
return bh;
}

/// <summary>
/// Always throws error 601; both arguments are ignored.
/// </summary>
public void ReservedOperation(String z, String ap) {
throw new PgpException(601, @"This method is not implemented; it is reserved for future use.");
}

/// <summary>
/// Lease action codes follow WriteLeaseAction: 0 acquire, 1 renew, 2 change, 3 release, 4 break. An
/// empty blob name targets the container lease (restype=container); a blob name targets the blob
/// lease and adds IfMatch. Renew, change and release need LeaseId, and change also needs
/// NewLeaseId. Duration is the lease length for acquire and the break period for break; other
/// actions ignore it.
/// </summary>
public void ManageLease(String z, int ap, String aq, int be) {
TextBuilder2 bf;
bool bg = ap >= 0 && !(ap > 4);
if (!bg) {
throw new PgpException(202, @"LeaseAction must be 0, 1, 2, 3, or 4.");
}
bg = ap < 1 || ap > 3 || leaseId.S() != 0;
if (!bg) {
throw new PgpException(202, @"The LeaseId property must be set before calling this method with a LeaseAction of 1, 2, or 3.");
}
bg = ap != 2 || ((CryptoSettings)this).W(aq) != 0;
if (!bg) {
throw new PgpException(202, @"When LeaseAction is 2, NewLeaseId must be specified.");
}
// Example: acquire with 30 sends x-ms-lease-duration: 30, while acquire with 10 throws. Break with
// 0 sends x-ms-lease-break-period: 0, and break with -1 sends no period header.
bg = ap != 0 || be == -1 || be >= 15 && !(be > 60);
if (!bg) {
throw new PgpException(202, @"When LeaseAction is 0, Duration must be -1 (infinite), or a number of seconds in the range 15 to 60.");
}
bg = ap != 4 || be == -1 || be >= 0 && !(be > 60);
if (!bg) {
throw new PgpException(202, @"When LeaseAction is 4, Duration must be -1 (unspecified), or a number of seconds in the range 0 to 60.");
}
bf = new TextBuilder2();
BuildUrl(container.b(), z, bf);
this.AddExtraHeader((@"comp"), (@"lease"));
WriteLeaseAction(ap, PendingBuffer);
base.AddHeader((@"x-ms-lease-action"), PendingBuffer.b());
bg = !(((CryptoSettings)this).W(z) == 0);
if (!bg) {
this.AddExtraHeader((@"restype"), (@"container"));
} else {
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
}
bg = ap < 1 || ap > 3;
if (!bg) {
base.AddHeader((@"x-ms-lease-id"), leaseId.b());
}
bg = ap != 0 && !(ap == 2);
if (!bg) {
base.AddHeaderIfValue((@"x-ms-proposed-lease-id"), aq);
}
bg = !(ap == 0);
if (!bg) {
AddIntHeader((@"x-ms-lease-duration"), be);
}
bg = ap != 4 || be == -1;
if (!bg) {
AddIntHeader((@"x-ms-lease-break-period"), be);
}
SendMessage(bf.b(), 5, (@""));
// After the request, LeaseId follows the lease. Acquire and renew take the id from the response,
// change stores NewLeaseId, release clears it, and break leaves it unchanged.
bg = ap > 1;
if (!bg) {
leaseId.V(this.FindCookie((@"x-ms-lease-id")));
} else {
bg = !(ap == 2);
if (!bg) {
leaseId.V(aq);
} else {
bg = !(ap == 3);
if (!bg) {
leaseId.c();
}
}
}
leaseBreakPeriod = ap == 4 ? ((CryptoSettings)this).t(this.FindCookie((@"x-ms-lease-time"))) : -1;
}

/// <summary>
/// Lists one page of Container, with Marker carrying the continuation. Marker is sent when set;
/// afterwards it holds NextMarker, or is cleared on the last page, so callers repeat until Marker()
/// is empty. blobs is cleared for a first page and kept on follow-up pages only when
/// AccumulatePages is on. prefixes survives follow-up pages only with StorePrefixList on.
/// </summary>
public void ListBlobs() {
this.CheckContainer();
TextBuilder2 z = new TextBuilder2();
BuildUrl(container.b(), (@""), z);
this.AddExtraHeader((@"restype"), (@"container"));
this.AddExtraHeader((@"comp"), (@"list"));
this.AddOptionalHeader((@"marker"), marker.b());
this.AddOptionalHeader((@"prefix"), prefix.b());
this.AddOptionalHeader((@"delimiter"), delimiter.b());
AddIntHeaderIf((maxResults > 0), (@"maxresults"), maxResults);
StringList3 ap = new StringList3();
bool aq = !includeSoftDeleted;
if (!aq) {
ap.F((@"deleted"));
}
aq = !includeMetadata;
if (!aq) {
ap.F((@"metadata"));
}
aq = !includeSnapshots;
if (!aq) {
ap.F((@"snapshots"));
}
aq = !includeUncommittedBlobs;
if (!aq) {
ap.F((@"uncommittedblobs"));
}
// The include parameter joins the enabled flags with commas, for example deleted,metadata.
JoinStrings(ap, (@","), PendingBuffer);
this.AddOptionalHeader((@"include"), PendingBuffer.b());
SendMessage(z.b(), 1, (@""));
// These tests must read the marker that was sent with this request, before NextMarker overwrites
// it below.
aq = AccumulatePages && marker.S() != 0;
if (!aq) {
blobs.Clear();
}
aq = storePrefixList && marker.S() != 0;
if (!aq) {
prefixes.t();
}
this.ParseBlobListResponse();
aq = p((@"/EnumerationResults/NextMarker"), marker);
if (!aq) {
marker.c();
}
}

/// <summary>
/// Reads a blob's block list with the same method code ListBlobs uses, and replaces blockList with
/// the result. The list type uses WriteBlockListType's query spelling: 0 committed, 1 uncommitted,
/// 2 all. With Snapshot set, the snapshot is queried and the type is neither checked nor sent.
/// </summary>
public void PutBlockList(String z, int ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"BlockBlob must be specified when calling this method."), true);
TextBuilder2 aq;
bool be = snapshot.S() != 0 || ap >= 0 && !(ap > 2);
if (!be) {
throw new PgpException(202, @"BlockListType must be 0, 1, or 2.");
}
aq = new TextBuilder2();
BuildUrl(container.b(), z, aq);
this.AddExtraHeader((@"comp"), (@"blocklist"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
be = snapshot.S() <= 0;
if (!be) {
this.AddExtraHeader((@"snapshot"), snapshot.b());
} else {
WriteBlockListType(ap, true, PendingBuffer);
this.AddExtraHeader((@"blocklisttype"), PendingBuffer.b());
}
SendMessage(aq.b(), 1, (@""));
this.ParseBlockListResponse();
}

/// <summary>
/// Follows the same paging pattern as ListBlobs, using ContainerMarker. The URL has no container
/// part, so Container does not need to be set.
/// </summary>
public void ListContainers() {
TextBuilder2 z = new TextBuilder2();
StringList3 ap = new StringList3();
BuildUrl((@""), (@""), z);
this.AddExtraHeader((@"comp"), (@"list"));
this.AddOptionalHeader((@"marker"), this.containerMarker.b());
this.AddOptionalHeader((@"prefix"), prefix.b());
AddIntHeaderIf((maxResults > 0), (@"maxresults"), maxResults);
bool aq = !includeMetadata;
if (!aq) {
ap.F((@"metadata"));
}
aq = !includeSoftDeleted;
if (!aq) {
ap.F((@"deleted"));
}
aq = !includeSystemContainers;
if (!aq) {
ap.F((@"system"));
}
JoinStrings(ap, (@","), PendingBuffer);
this.AddOptionalHeader((@"include"), PendingBuffer.b());
SendMessage(z.b(), 1, (@""));
aq = AccumulatePages && this.containerMarker.S() != 0;
if (!aq) {
containers.Clear();
}
this.ParseContainerListResponse();
aq = p((@"/EnumerationResults/NextMarker"), this.containerMarker);
if (!aq) {
this.containerMarker.c();
}
}

/// <summary>
/// Replaces pageRanges with the response. PreviousSnapshot, when set, adds prevsnapshot alongside
/// snapshot. Range is optional and gets a bytes= prefix.
/// </summary>
public void ListPageRanges(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"PageBlob must be specified when calling this method."), true);
TextBuilder2 ap = new TextBuilder2();
BuildUrl(container.b(), z, ap);
this.AddExtraHeader((@"comp"), (@"pagelist"));
this.AddOptionalHeader((@"snapshot"), snapshot.b());
this.AddOptionalHeader((@"prevsnapshot"), this.previousSnapshot.b());
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
bool aq = RangeHeader.S() <= 0;
if (!aq) {
PendingBuffer.V((@"bytes="));
PendingBuffer.R(RangeHeader.b());
base.AddHeaderIfValue((@"x-ms-range"), PendingBuffer.b());
}
SendMessage(ap.b(), 1, (@""));
this.ParsePageRanges();
}

/// <summary>
/// Uploads one block from the local upload data, because PutBlock with no buffer goes through
/// UploadData. It returns the blockid value exactly as PutBlock built it.
/// </summary>
public String GetBlockData(String z, String ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"BlockBlob must be specified when calling this method."), true);
this.ValidateArgument(ap, (@"BlockId must be specified when calling this method."));
PutBlock(z, ap, PendingBuffer, null, false);
String aq = PendingBuffer.b();
return aq;
}

/// <summary>
/// Reached only through ApplyOption's PutBlockFromURL. The source URL is placed in CopySourceURL
/// for this call only, and the finally block sets it to "" afterwards, whatever it held before.
/// CopySourceRange, when set, is sent as x-ms-source-range.
/// </summary>
private String PutBlockFromUrl(String z, String ap, String aq) {
this.CheckContainer();
ValidateNotEmpty(z, (@"BlockBlob must be specified when calling this method."), true);
this.ValidateArgument(ap, (@"BlockId must be specified when calling this method."));
this.ValidateArgument(aq, (@"The CopySourceURL property must be set before calling this method."));
copySourceUrl.V(aq);
try {
PutBlock(z, ap, PendingBuffer, null, true);
} finally {
copySourceUrl.V(@"");
}
String be = PendingBuffer.b();
return be;
}

/// <summary>
/// Commits blockList after first reading the existing blob, so that blob's properties are carried
/// into the commit. Logging is suppressed for both requests and turned back on at the end. The
/// probe runs with pendingHeaders moved aside, so custom headers apply only to the commit. Any
/// probe failure, such as a blob that does not exist yet, is swallowed.
/// </summary>
public void CommitBlockList(String z, String ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"BlockBlob must be specified when calling this method."), true);
try {
TextBuilder2 aq;
BlobItem be;
ObjectList2 bf;
TextBuilder2 bh;
BlockEntry bk;
TextBuilder2 bl;
int bm;
bool bo = SuppressLog;
if (!bo) {
SuppressLog = true;
ClearLogs();
}
aq = new TextBuilder2();
be = new BlobItem();
bf = new ObjectList2();
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
aq.ym(pendingHeaders);
pendingHeaders.c();
try {
LoadBlobProperties(z, (@""), be);
ReadMetadataHeaders(bf);
} catch (System.Exception) {
}
pendingHeaders.ym(aq);
// Refuses with error 604 ("not a block blob") when the probe read a blob and MK() is non-zero.
bo = ((CryptoSettings)this).W(be.MA()) <= 0 || be.MK() == 0;
if (!bo) {
throw new PgpException(604, @"The specified blob is not a block blob.");
}
// A non-empty block list string replaces blockList. An empty string keeps it, which is how
// UploadInBlocks commits the blocks it uploaded.
ParseBlockListString(ap);
bh = new TextBuilder2();
BuildUrl(container.b(), z, bh);
this.AddExtraHeader((@"comp"), (@"blocklist"));
// The probe's be.R() value, when it has text, is used as If-Match ahead of IfMatch. Metadata comes
// from the probe unless SendMetadataOnPutBlockList selects the Metadata list.
base.AddHeaderIfValue((@"If-Match"), ((CryptoSettings)this).W(be.R()) > 0 ? be.R() : ifMatch.b());
AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : bf);
bo = !be.Z();
if (!bo) {
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
}
// The probe's content properties are sent again unless pendingHeaders already contains x-ms-blob-.
// In that case the caller's own headers supply them.
bo = pendingHeaders.yt((@"x-ms-blob-"));
if (!bo) {
base.AddHeaderIfValue((@"x-ms-blob-cache-control"), be.Y());
base.AddHeaderIfValue((@"x-ms-blob-content-disposition"), be.J());
base.AddHeaderIfValue((@"x-ms-blob-content-encoding"), be.l());
base.AddHeaderIfValue((@"x-ms-blob-content-language"), be.X());
base.AddHeaderIfValue((@"x-ms-blob-content-md5"), be.H());
base.AddHeaderIfValue((@"x-ms-blob-content-type"), be.F());
}
base.U();
// The body is a BlockList element with one child per entry, named Committed, Uncommitted or Latest
// by WriteBlockListType with false. Ids go through bk.W when EncodeBlockIds is on, and bk.c()
// otherwise.
fdl.D((@"BlockList"), (@""));
bl = new TextBuilder2();
for (bm = 0; bm < blockList.Count; bm++) {
bk = (BlockEntry)blockList[bm];
WriteBlockListType(bk.Y(), false, bl);
bo = !encodeBlockIds;
if (!bo) {
bk.W(PendingBuffer);
base.D(bl.b(), PendingBuffer.b());
} else {
base.D(bl.b(), bk.c());
}
}
fdl.KO();
fdl.KI();
etag.c();
SendMessage(bh.b(), 5, fdl.N());
etag.V(this.FindCookie((@"ETag")));
} finally {
SuppressLog = false;
ResetState();
}
}

/// <summary>
/// Computes the destination range (ap) and the x-ms-source-range (aq) for a page write from
/// CopySourceURL. A Range of start-end gives both start and length. With no Range, or an open end,
/// the length comes from the source blob's size through FetchBlobInfo. Example: Range 0-1023 with
/// write offset 4096 gives bytes=4096-5119 and bytes=0-1023.
/// </summary>
private void BuildSourceRanges(long z, TextBuilder2 ap, TextBuilder2 aq) {
long be = 0L;
long bf = 0L;
int bg;
TextBuilder2 bh, bk, bl, bm;
String bo;
TextBuilder2 bp;
BlobItem bq;
bool bs = RangeHeader.S() <= 0;
if (!bs) {
// The '-' must come after index 0, so -1023 throws.
bg = RangeHeader.yX('-');
bs = bg > 0;
if (!bs) {
throw new PgpException(202, @"The Range property's value is not formatted correctly.");
}
bh = new TextBuilder2();
bh.ym(RangeHeader);
bh.X(0, bg);
be = bh.t();
bs = RangeHeader.S() <= bg + 1;
if (!bs) {
// An open range such as "100-" leaves the length at 0, and the length is then taken from the
// source blob's size less the start below.
bh.V(RangeHeader.RU(bg + 1));
// 0-1023 gives a length of 1024, while 500-100 gives -399 and throws.
bf = bh.t() - be + 1;
bs = bf > 0;
if (!bs) {
throw new PgpException(202, @"The StartByte property must be less than the size of the byte range specified by the Range property.");
}
}
}
bs = !(bf == 0L);
if (!bs) {
bk = new TextBuilder2();
// The source URL is split into container and blob name. Container is switched to the source
// container for FetchBlobInfo and restored in finally. As a side effect, the fetch replaces blobs
// and metadata and reports to the statement writer.
dGL.p(copySourceUrl.b(), bk);
bl = new TextBuilder2();
bm = new TextBuilder2();
TransferCore.SplitPath(bk.b(), bl, bm, true);
bo = container.b();
container.V(bl.b());
try {
FetchBlobInfo(bm.b());
} finally {
container.V(bo);
}
bs = !(blobs.Count == 0);
if (!bs) {
bp = new TextBuilder2();
bp.Y((@"Cannot get info from this url [%s]: "), copySourceUrl.b());
throw new PgpException(202, bp.b());
}
bq = (BlobItem)blobs[0];
// The length is the source size minus the start, so a 4096-byte source with Range 1024- gives
// 3072.
bf = bq.O() - be;
}
ap.Y((@"bytes=%lld-%lld"), z, z + bf - 1);
aq.Y((@"bytes=%lld-%lld"), be, be + bf - 1);
}

/// <summary>
/// Writes pages at an offset that must be at least 0 and a multiple of 512, using either the local
/// upload data or CopySourceURL. Local data of 4096 bytes written at offset 512 gives x-ms-range
/// bytes=512-4607.
/// </summary>
public void WritePages(String z, long ap) {
this.CheckContainer();
ValidateNotEmpty(z, (@"PageBlob must be specified when calling this method."), true);
TextBuilder2 aq, be;
long bf;
TextBuilder2 bg;
bool bh = ap >= 0 && ap % 512 == 0;
if (!bh) {
throw new PgpException(202, @"WriteOffset must be greater than or equal to 0, and a multiple of 512.");
}
aq = new TextBuilder2();
be = new TextBuilder2();
bh = !(copySourceUrl.S() == 0);
if (!bh) {
CheckLocalFileReadable();
bf = GetRemainingLength(blockData);
aq.Y((@"bytes=%lld-%lld"), ap, ap + bf - 1);
} else {
this.BuildSourceRanges(ap, aq, be);
}
bg = new TextBuilder2();
BuildUrl(container.b(), z, bg);
this.AddExtraHeader((@"comp"), (@"page"));
base.AddHeader((@"x-ms-page-write"), (@"update"));
base.AddHeader((@"x-ms-range"), aq.b());
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
bh = copySourceUrl.S() <= 0;
if (!bh) {
base.AddHeader((@"x-ms-copy-source"), copySourceUrl.b());
base.AddHeader((@"x-ms-source-range"), be.b());
SendMessage(bg.b(), 5, (@""));
} else {
UploadData(bg.b(), false);
}
}

/// <summary>
/// Sends a request of the caller's choice to the account, a container or a blob, with aq as the
/// body text, and hands the response to CompleteDownload with blockData. A blob name needs
/// Container to be set. The method text must parse to one of the five accepted codes. Snapshot is
/// added only when a blob is named.
/// </summary>
public void SendRequest(String z, String ap, String aq) {
int be;
TextBuilder2 bf, bg;
bool bh = container.S() != 0 || !(((CryptoSettings)this).W(ap) > 0);
if (!bh) {
throw new PgpException(202, @"The Container property must be set if Blob is non-empty.");
}
be = ParseHttpAction(z, 1);
bh = be == 1 || be == 3 || be == 2 || be == 5 || be == 6;
if (!bh) {
throw new PgpException(202, @"HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
}
bf = new TextBuilder2();
BuildUrl(container.b(), ap, bf);
bh = ((CryptoSettings)this).W(ap) <= 0;
if (!bh) {
this.AddOptionalHeader((@"snapshot"), snapshot.b());
}
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
RunTransfer(false, -1L, false);
etag.c();
DispatchMessage(bf.b(), be, aq, false);
CompleteDownload(blockData, false);
etag.V(this.FindCookie((@"ETag")));
// When base.H() holds after the exchange, the response text is read and passed to
// HandleSuccessResponse.
bh = !base.H();
if (!bh) {
bg = new TextBuilder2();
ReadErrorText(bg);
HandleSuccessResponse(bg);
}
}

/// <summary>
/// Level 0 sends no public-access header, 1 sends blob and 2 sends container. The body always lists
/// the current signedIdentifiers, so the usual sequence is GetContainerAccess, then edits to
/// SignedIdentifiers(), then this call.
/// </summary>
public void SetContainerAccess(int z) {
this.CheckContainer();
TextBuilder2 ap;
SignedIdentifier aq;
int be;
bool bf = z >= 0 && !(z > 2);
if (!bf) {
throw new PgpException(202, @"PublicAccess must be 0, 1, or 2.");
}
ap = new TextBuilder2();
BuildUrl(container.b(), (@""), ap);
this.AddExtraHeader((@"restype"), (@"container"));
this.AddExtraHeader((@"comp"), (@"acl"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
bf = z <= 0;
if (!bf) {
base.AddHeader((@"x-ms-blob-public-access"), z == 1 ? (@"blob") : (@"container"));
}
base.U();
fdl.D((@"SignedIdentifiers"), (@""));
for (be = 0; be < signedIdentifiers.Count; be++) {
aq = (SignedIdentifier)signedIdentifiers[be];
fdl.D((@"SignedIdentifier"), (@""));
base.D((@"Id"), aq.b());
fdl.D((@"AccessPolicy"), (@""));
base.D((@"Start"), aq.l());
base.D((@"Expiry"), aq.F());
base.D((@"Permission"), aq.V());
fdl.KO();
fdl.KO();
}
fdl.KO();
fdl.KI();
SendMessage(ap.b(), 5, fdl.N());
}

public void UndeleteBlob(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
TextBuilder2 ap = new TextBuilder2();
BuildUrl(container.b(), z, ap);
this.AddExtraHeader((@"comp"), (@"undelete"));
SendMessage(ap.b(), 5, (@""));
}

/// <summary>
/// Takes the container name from the argument, not from the Container property, and sends it both
/// in the URL and as x-ms-deleted-container-name. The version header is added with AddHeader even
/// when its text is empty.
/// </summary>
public void RestoreContainer(String z, String ap) {
ValidateNotEmpty(z, (@"Container must be specified when calling this method."), true);
TextBuilder2 aq = new TextBuilder2();
BuildUrl(z, (@""), aq);
this.AddExtraHeader((@"restype"), (@"container"));
this.AddExtraHeader((@"comp"), (@"undelete"));
base.AddHeader((@"x-ms-deleted-container-name"), z);
base.AddHeader((@"x-ms-deleted-container-version"), ap);
SendMessage(aq.b(), 5, (@""));
}

/// <summary>
/// Sends the content properties of the matching entry in blobs, not values passed as arguments.
/// That entry must first be loaded by FetchBlobInfo or ListBlobs, then edited. Error 604 is thrown
/// when FindBlob returns null.
/// </summary>
public void SetBlobProperties(String z) {
this.CheckContainer();
ValidateNotEmpty(z, (@"Blob must be specified when calling this method."), true);
BlobItem ap = FindBlob(z);
TextBuilder2 aq, be;
bool bf = !(ap == null);
if (!bf) {
aq = new TextBuilder2();
aq.V((@"Could not find an item in the Blob"));
aq.R((@"s collection property"));
aq.R((@" with the specified blob name."));
throw new PgpException(604, aq.b());
}
be = new TextBuilder2();
BuildUrl(container.b(), z, be);
this.AddExtraHeader((@"comp"), (@"properties"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
base.AddHeaderIfValue((@"x-ms-blob-cache-control"), ap.Y());
base.AddHeaderIfValue((@"x-ms-blob-content-disposition"), ap.J());
base.AddHeaderIfValue((@"x-ms-blob-content-encoding"), ap.l());
base.AddHeaderIfValue((@"x-ms-blob-content-language"), ap.X());
base.AddHeaderIfValue((@"x-ms-blob-content-md5"), ap.H());
base.AddHeaderIfValue((@"x-ms-blob-content-type"), ap.F());
SendMessage(be.b(), 5, (@""));
}

/// <summary>
/// An empty blob name targets the container's metadata through restype=container. The whole
/// metadata list is sent.
/// </summary>
public void SetBlobMetadata(String z) {
this.CheckContainer();
TextBuilder2 ap = new TextBuilder2();
BuildUrl(container.b(), z, ap);
AddExtraHeaderIf(((CryptoSettings)this).W(z) == 0, (@"restype"), (@"container"));
this.AddExtraHeader((@"comp"), (@"metadata"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
AddMetadataHeaders(metadata);
SendMessage(ap.b(), 5, (@""));
}

/// <summary>
/// A NewSize of -1 leaves the size unchanged. Sequence action codes follow WriteSequenceNumAction:
/// 0 none, 1 increment, 2 update, 3 max. Only actions 2 and 3 send NewSequenceNum, which must not
/// be negative. Example: action 2 with 7 sends x-ms-sequence-number-action: update and
/// x-ms-blob-sequence-number: 7.
/// </summary>
public void SetPageBlobSize(String z, long ap, int aq, long be) {
this.CheckContainer();
ValidateNotEmpty(z, (@"PageBlob must be specified when calling this method."), true);
TextBuilder2 bf;
bool bg = ap == -1L || ap >= 0L && ap % 512 == 0;
if (!bg) {
throw new PgpException(202, @"NewSize must be -1, or a value that is greater than or equal to 0 and a multiple of 512.");
}
bg = aq >= 0 && !(aq > 3);
if (!bg) {
throw new PgpException(202, @"SequenceNumAction must be 0, 1, 2, or 3.");
}
bg = aq < 2 || !(be < 0L);
if (!bg) {
throw new PgpException(202, @"When SequenceNumAction is 2 or 3, NewSequenceNum must be a value in the range 0 to 2^63 - 1.");
}
bf = new TextBuilder2();
BuildUrl(container.b(), z, bf);
this.AddExtraHeader((@"comp"), (@"properties"));
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
base.AddHeaderIfValue((@"If-Match"), ifMatch.b());
bg = ap == -1L;
if (!bg) {
AddLongHeader((@"x-ms-blob-content-length"), ap);
}
bg = aq == 0;
if (!bg) {
WriteSequenceNumAction(aq, PendingBuffer);
base.AddHeader((@"x-ms-sequence-number-action"), PendingBuffer.b());
bg = aq < 2;
if (!bg) {
AddLongHeader((@"x-ms-blob-sequence-number"), be);
}
}
SendMessage(bf.b(), 5, (@""));
}

/// <summary>
/// Each entry becomes one header. Names for which yJ("x-ms-meta-") is false get that prefix in
/// front, so callers may give names with or without it.
/// </summary>
private void AddMetadataHeaders(ObjectList2 z) {
MetadataEntry ap;
TextBuilder2 aq = new TextBuilder2();
for (int be = 0; be < z.Count; be++) {
ap = (MetadataEntry)z[be];
aq.V(ap.R());
bool bf = aq.yJ((@"x-ms-meta-"));
if (!bf) {
aq.V((@"x-ms-meta-"));
aq.R(ap.R());
}
base.AddHeader(aq.b(), ap.p());
}
}

/// <summary>
/// Throws 603 when no account name is set. The URL is the scheme, the account, .blob,
/// EndpointSuffix and a '/', then the container. When a container is given, a '/' and the blob name
/// as written by AccountSigner.X follow; a blob name without a container is dropped. The
/// SharedAccessSignature property is appended last, so every URL built here carries it.
/// </summary>
private void BuildUrl(String z, String ap, TextBuilder2 aq) {
bool be = !(accountName.S() == 0);
if (!be) {
throw new PgpException(603, @"Account must be set.");
}
aq.V(useHttps ? (@"https://") : (@"http://"));
aq.R(accountName.b());
aq.R((@".blob"));
aq.R(endpointSuffix.b());
aq.t('/');
be = ((CryptoSettings)this).W(z) <= 0;
if (!be) {
aq.R(z);
be = ((CryptoSettings)this).W(ap) <= 0;
if (!be) {
aq.t('/');
AccountSigner.X(ap, aq);
}
}
AppendSharedAccessSignature(aq);
}

/// <summary>
/// Re-parses the batch response as a multipart body built from ID(), IY() and aU(IK()) joined with
/// CRLF. The number of parts must equal the number of requested names, or error 0 is thrown. Each
/// part's first line is cut at its first two spaces and first CRLF, so HTTP/1.1 202 Accepted gives
/// status 202 and text Accepted. Any other status adds a line and calls NotifyMessage. After every
/// part is checked, one error 600 carries all the lines.
/// </summary>
private void ParseBatchResponse(ObjectList2 z) {
MultipartBody ap = new MultipartBody(null, ((CryptoSettings)this).x);
TextBuilder2 aq = new TextBuilder2();
ap.c(256);
aq.R(string.Concat(ID(), "\r\n", IY(), "\r\n", StringHelper2.aU(IK())));
ap.GH(aq.Y());
ap.Y();
int be = ap.BZ();
TextBuilder2 bf = new TextBuilder2();
bool by = be == z.Count;
if (!by) {
bf.Y((@"Batch delete mismatch: expected %d, got %d."), be, z.Count);
throw new PgpException(0, bf.b());
}
bool bg = false;
for (int bh = 0; bh < ap.BZ(); bh++) {
TextBuilder2 bk = (TextBuilder2)z[bh];
TextBuilder2 bl = new TextBuilder2();
MultipartPart bm = ap.GD(bh);
bl.c(bm.Z());
TextBuilder2 bo = new TextBuilder2();
TextBuilder2 bp = new TextBuilder2();
int bq = bl.yX(' ');
int bs = bl.l(' ', bq + 1);
int bu = bl.yO("\r\n");
bo.ym(bl);
bp.ym(bl);
bo.X(bq + 1, bs);
bp.X(bs + 1, bu);
by = bo.l() == 202;
if (!by) {
bf.m("Failed to delete blob '%s'. Details: %s %s.\n", bk.b(), bo.b(), bp.b());
NotifyMessage(bo.l(), bf.b());
bg = true;
}
}
by = !bg;
if (!by) {
throw new PgpException(600, bf.b());
}
}

/// <summary>
/// Splits on commas into TextBuilder2 items. ap is replaced only when the input has text, and any
/// empty name throws.
/// </summary>
private void ParseBlobList(String z, ObjectList2 ap) {
StringList3 aq;
int be;
TextBuilder2 bf;
bool bg = !(((CryptoSettings)this).W(z) == 0);
if (bg) {
aq = new StringList3();
this.ReadLinesWithOptions(z, (@","), aq, false, false, true);
bg = !(aq.X() == 0);
if (!bg) {
throw new PgpException(202, @"Malformed blob list string.");
}
ap.Clear();
for (be = 0; be < aq.X(); be++) {
bf = new TextBuilder2();
bf.V(aq.c(be));
bg = bf.S() > 0;
if (!bg) {
throw new PgpException(202, @"Blob name can not be empty.");
}
ap.Add(bf);
}
}
}

/// <summary>
/// Each item is a two-character type prefix followed by an id: C: for committed (0), U: for
/// uncommitted (1), L: for latest (2). Items are split by BlockListStringSeparator, so with a
/// comma, C:AAA,U:BBB becomes two entries. A non-empty string replaces blockList; an empty one
/// leaves it unchanged.
/// </summary>
private void ParseBlockListString(String z) {
StringList3 ap;
int aq;
String be;
int bf;
bool bg = !(((CryptoSettings)this).W(z) == 0);
if (bg) {
ap = new StringList3();
this.ReadLinesWithOptions(z, blockListSeparator.b(), ap, false, false, true);
bg = !(ap.X() == 0);
if (!bg) {
throw new PgpException(202, @"Malformed block list string.");
}
blockList.Clear();
for (aq = 0; aq < ap.X(); aq++) {
be = ap.c(aq);
bg = !(I((@"C:"), be, 2) == 0);
if (!bg) {
bf = 0;
} else {
bg = !(I((@"U:"), be, 2) == 0);
if (!bg) {
bf = 1;
} else {
bg = !(I((@"L:"), be, 2) == 0);
if (!bg) {
bf = 2;
} else {
throw new PgpException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
}
}
}
// An item that is only a prefix, such as C:, throws. The id is the text from index 2 on.
bg = ((CryptoSettings)this).W(be) > 2;
if (!bg) {
throw new PgpException(202, @"Malformed block string; each item must include a block Id.");
}
AddBlockListEntry(StringHelper2.Gb(be, 2), bf);
}
}
}

/// <summary>
/// Returns the first entry of blobs that passes both comparisons below, or null. SetBlobProperties
/// turns null into error 604.
/// </summary>
private BlobItem FindBlob(String z) {
for (int ap = 0; ap < blobs.Count; ap++) {
BlobItem aq = (BlobItem)blobs[ap];
bool bf = ((CryptoSettings)this).W(aq.MU()) != 0 || ((CryptoSettings)this).D(z, aq.MA()) != 0;
if (!bf) {
return aq;
}
}
return null;
}

/// <summary>
/// Returns the header text unchanged when DateFormat has no content or the input is empty.
/// Otherwise it parses the text with pattern ap and formats it as local time in DateFormat.
/// DateFormat starts empty, so dates keep the response's text by default.
/// </summary>
private String FormatDate(String z, String ap, TextBuilder2 aq) {
DateTimeValue be;
String bf;
bool bg = aq.S() != 0 && z.Length != 0;
if (!bg) {
bf = z;
} else {
be = new DateTimeValue(z, ap);
bf = be.FormatLocalTime(aq.b());
}
return bf;
}

/// <summary>
/// Sends a property request for the blob, with a snapshot parameter taken from ap, and fills aq
/// from the response headers. FetchBlobInfo and CommitBlockList's probe both use it.
/// </summary>
internal protected void LoadBlobProperties(String z, String ap, BlobItem aq) {
TextBuilder2 be = new TextBuilder2();
BuildUrl(container.b(), z, be);
this.AddOptionalHeader((@"snapshot"), ap);
SendMessage(be.b(), 3, (@""));
ReadBlobHeaders(z, ap, aq);
}

/// <summary>
/// The inverse of WriteBlobType, as compared by D: AppendBlob gives 2, PageBlob gives 1, and
/// anything else, including a missing header, gives 0.
/// </summary>
private int ParseBlobType(String z) {
int ap;
bool aq = !(((CryptoSettings)this).D(z, (@"AppendBlob")) == 0);
if (!aq) {
ap = 2;
} else {
aq = !(((CryptoSettings)this).D(z, (@"PageBlob")) == 0);
if (!aq) {
ap = 1;
} else {
ap = 0;
}
}
return ap;
}

private void WriteBlobType(int z, TextBuilder2 ap) {
switch (z) {
case 2:
ap.V((@"AppendBlob"));
break;
case 1:
ap.V((@"PageBlob"));
break;
default:
ap.V((@"BlockBlob"));
break;
}
}

/// <summary>
/// ap selects the spelling. True gives the lowercase blocklisttype query values that PutBlockList
/// sends, where code 2 is all. False gives the XML element names that CommitBlockList writes, where
/// code 2 is Latest.
/// </summary>
private void WriteBlockListType(int z, bool ap, TextBuilder2 aq) {
switch (z) {
case 2:
aq.V(ap ? (@"all") : (@"Latest"));
break;
case 1:
aq.V(ap ? (@"uncommitted") : (@"Uncommitted"));
break;
default:
aq.V(ap ? (@"committed") : (@"Committed"));
break;
}
}

/// <summary>
/// ManageLease validates codes 0 to 4 before calling this; any other value falls to acquire.
/// </summary>
private void WriteLeaseAction(int z, TextBuilder2 ap) {
switch (z) {
case 4:
ap.V((@"break"));
break;
case 3:
ap.V((@"release"));
break;
case 2:
ap.V((@"change"));
break;
case 1:
ap.V((@"renew"));
break;
default:
ap.V((@"acquire"));
break;
}
}

/// <summary>
/// Maps the lease-state text to 4 for broken, 3 for breaking, 2 for expired and 1 for leased.
/// Anything else, including a missing header, gives 0.
/// </summary>
private int ParseLeaseState(String z) {
int ap;
bool aq = !(((CryptoSettings)this).D(z, (@"broken")) == 0);
if (!aq) {
ap = 4;
} else {
aq = !(((CryptoSettings)this).D(z, (@"breaking")) == 0);
if (!aq) {
ap = 3;
} else {
aq = !(((CryptoSettings)this).D(z, (@"expired")) == 0);
if (!aq) {
ap = 2;
} else {
aq = !(((CryptoSettings)this).D(z, (@"leased")) == 0);
if (!aq) {
ap = 1;
} else {
ap = 0;
}
}
}
}
return ap;
}

/// <summary>
/// Maps container to 2 and blob to 1. Anything else, including a missing header, gives 0.
/// </summary>
private int ParsePublicAccess(String z) {
int ap;
bool aq = !(((CryptoSettings)this).D(z, (@"container")) == 0);
if (!aq) {
ap = 2;
} else {
aq = !(((CryptoSettings)this).D(z, (@"blob")) == 0);
if (!aq) {
ap = 1;
} else {
ap = 0;
}
}
return ap;
}

/// <summary>
/// Code 0 leaves ap through c(). SetPageBlobSize calls this only for codes 1 to 3.
/// </summary>
private void WriteSequenceNumAction(int z, TextBuilder2 ap) {
switch (z) {
case 3:
ap.V((@"max"));
break;
case 2:
ap.V((@"update"));
break;
case 1:
ap.V((@"increment"));
break;
default:
ap.c();
break;
}
}

/// <summary>
/// Appends one SignedIdentifier per child of /SignedIdentifiers, using 1-based indexes. Id is read
/// for every entry; Expiry, Permission and Start are read only when present. The list is not
/// cleared here; GetContainerAccess clears it first.
/// </summary>
private void ParseSignedIdentifiers() {
int z, ap;
SignedIdentifier aq;
bool be = !this.G((@"/SignedIdentifiers"));
if (!be) {
z = base.k();
for (ap = 1; ap <= z; ap++) {
aq = new SignedIdentifier();
D((@"/SignedIdentifiers"), ap, (@"/Id"));
aq.dnT(base.l());
be = !A((@"/SignedIdentifiers"), ap, (@"/AccessPolicy/Expiry"));
if (!be) {
aq.dnK(base.l());
}
be = !A((@"/SignedIdentifiers"), ap, (@"/AccessPolicy/Permission"));
if (!be) {
aq.dnL(base.l());
}
be = !A((@"/SignedIdentifiers"), ap, (@"/AccessPolicy/Start"));
if (!be) {
aq.dnC(base.l());
}
signedIdentifiers.Add(aq);
}
}
}

/// <summary>
/// Fills aq from the last response's headers, after calling aq.D(). The boolean fields compare the
/// header text with true, locked and infinite. Last-Modified goes through FormatDate. The sequence
/// number is read only when MK() is 1.
/// </summary>
private void ReadBlobHeaders(String z, String ap, BlobItem aq) {
aq.D();
aq.D(this.FindCookie((@"x-ms-access-tier")));
aq.I(this.FindCookie((@"x-ms-access-tier-change-time")));
aq.A(((CryptoSettings)this).I((@"true"), this.FindCookie((@"x-ms-access-tier-inferred"))) == 0);
aq.b(this.FindCookie((@"x-ms-archive-status")));
aq.U(this.FindCookie((@"Cache-Control")));
aq.Y(container.b());
aq.N(this.FindCookie((@"Content-Disposition")));
aq.J(this.FindCookie((@"Content-Encoding")));
aq.l(this.FindCookie((@"Content-Language")));
aq.X(q(this.FindCookie((@"Content-Length"))));
aq.O(this.FindCookie((@"Content-MD5")));
aq.H(this.FindCookie((@"Content-Type")));
aq.F(this.FindCookie((@"x-ms-creation-time")));
aq.W(this.FindCookie((@"ETag")));
aq.R(((CryptoSettings)this).I((@"locked"), this.FindCookie((@"x-ms-lease-status"))) == 0);
aq.Z(((CryptoSettings)this).I((@"infinite"), this.FindCookie((@"x-ms-lease-duration"))) == 0);
aq.MD(ParseLeaseState(this.FindCookie((@"x-ms-lease-state"))));
aq.MA(FormatDate(this.FindCookie((@"Last-Modified")), @"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
aq.Mb(z);
aq.MY(ap);
aq.Ml(ParseBlobType(this.FindCookie((@"x-ms-blob-type"))));
bool be = !(aq.MK() == 1);
if (!be) {
aq.MU(q(this.FindCookie((@"x-ms-blob-sequence-number"))));
}
}

/// <summary>
/// Walks the children of /EnumerationResults/Blobs with 1-based indexes. Blob elements become
/// BlobItem entries appended to blobs. Every property is optional, and the container name comes
/// from ContainerName or, when that is absent, from the Container property. BlobPrefix elements are
/// reported through WriteFooter. Clearing is left to ListBlobs so that pages can accumulate.
/// </summary>
private void ParseBlobListResponse() {
TextBuilder2 z = new TextBuilder2();
int ap;
TextBuilder2 aq;
int be;
BlobItem bf;
int bg, bh;
bool bk = I((@"/EnumerationResults"), (@"ContainerName"), z);
if (!bk) {
z.ym(container);
}
base.U((@"/EnumerationResults/Blobs"));
ap = base.k();
aq = new TextBuilder2();
for (be = 1; be <= ap; be++) {
base.b((@"/EnumerationResults/Blobs"), be);
bk = !(((CryptoSettings)this).D((@"Blob"), base.Y()) == 0);
if (!bk) {
// aq holds base.m() for this element, and every property lookup below is made relative to it.
aq.V(base.m());
bf = new BlobItem();
bf.Y(z.b());
bk = !k(aq.b(), (@"/Properties/AccessTier"));
if (!bk) {
bf.D(base.l());
}
bk = !k(aq.b(), (@"/Properties/AccessTierChangeTime"));
if (!bk) {
bf.I(base.l());
}
bk = !k(aq.b(), (@"/Properties/AccessTierInferred"));
if (!bk) {
bf.A(base.R());
}
bk = !k(aq.b(), (@"/Properties/ArchiveStatus"));
if (!bk) {
bf.b(base.l());
}
bk = !k(aq.b(), (@"/Properties/Cache-Control"));
if (!bk) {
bf.U(base.l());
}
bk = !k(aq.b(), (@"/Properties/Content-Disposition"));
if (!bk) {
bf.N(base.l());
}
bk = !k(aq.b(), (@"/Properties/Content-Encoding"));
if (!bk) {
bf.J(base.l());
}
bk = !k(aq.b(), (@"/Properties/Content-Language"));
if (!bk) {
bf.l(base.l());
}
bk = !k(aq.b(), (@"/Properties/Content-Length"));
if (!bk) {
bf.X(base.O());
}
bk = !k(aq.b(), (@"/Properties/Content-MD5"));
if (!bk) {
bf.O(base.l());
}
bk = !k(aq.b(), (@"/Properties/Content-Type"));
if (!bk) {
bf.H(base.l());
}
bk = !k(aq.b(), (@"/Properties/Creation-Time"));
if (!bk) {
bf.F(base.l());
}
bk = !k(aq.b(), (@"/Properties/Etag"));
if (!bk) {
bf.W(base.l());
}
bk = !k(aq.b(), (@"/Properties/LeaseStatus"));
if (!bk) {
bf.R(((CryptoSettings)this).D((@"locked"), base.l()) == 0);
}
bk = !k(aq.b(), (@"/Properties/LeaseDuration"));
if (!bk) {
bf.Z(((CryptoSettings)this).D((@"infinite"), base.l()) == 0);
}
bk = !k(aq.b(), (@"/Properties/LeaseState"));
if (!bk) {
bf.MD(ParseLeaseState(base.l()));
}
bk = !k(aq.b(), (@"/Properties/RemainingRetentionDays"));
if (!bk) {
bf.MI(base.G());
}
bk = !k(aq.b(), (@"/Properties/Last-Modified"));
if (!bk) {
bf.MA(FormatDate(base.l(), @"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
}
bk = !k(aq.b(), (@"/Name"));
if (!bk) {
bf.Mb(base.l());
}
bk = !k(aq.b(), (@"/Properties/x-ms-blob-sequence-number"));
if (!bk) {
bf.MU(base.O());
}
bk = !k(aq.b(), (@"/Snapshot"));
if (!bk) {
bf.MY(base.l());
}
bk = !k(aq.b(), (@"/Deleted"));
if (!bk) {
bf.MN(base.R());
}
bk = !k(aq.b(), (@"/Properties/DeletedTime"));
if (!bk) {
bf.MJ(base.l());
}
bk = !k(aq.b(), (@"/Properties/BlobType"));
if (!bk) {
bf.Ml(ParseBlobType(base.l()));
}
bk = !k(aq.b(), (@"/Properties/ResourceType"));
if (!bk) {
bf.MX(base.l());
}
blobs.Add(bf);
WriteStatement(bf.MA(), bf.N(), bf.MK(), bf.MU(), bf.O(), bf.F(), bf.W(), bf.Mg(), bf.R(), bf.Ms(), bf.Z(), bf.MM());
// Metadata is reported only when IncludeMetadata is on and the element has children, and entries
// named x-ms-invalid-name are skipped. The pairs go only to WriteLink and are not added to the
// metadata list.
bk = !includeMetadata || !k(aq.b(), (@"/Metadata")) || !(base.k() > 0);
if (!bk) {
aq.V(base.m());
bg = base.k();
for (bh = 1; bh <= bg; bh++) {
base.b(aq.b(), bh);
bk = !(((CryptoSettings)this).D((@"x-ms-invalid-name"), base.Y()) == 0);
if (bk) {
WriteLink(bf.N(), bf.MA(), bf.MU(), base.Y(), base.l());
}
}
}
} else {
// A BlobPrefix name is kept in prefixes only with StorePrefixList on, but it is always passed to
// WriteFooter.
bk = !(((CryptoSettings)this).D((@"BlobPrefix"), base.Y()) == 0);
if (!bk) {
D((@"/EnumerationResults/Blobs"), be, (@"/Name"));
bk = !storePrefixList;
if (!bk) {
prefixes.F(base.l());
}
this.WriteFooter(base.l());
}
}
}
}

/// <summary>
/// Replaces blockList with the committed blocks first, as type 0, then the uncommitted blocks, as
/// type 1.
/// </summary>
private void ParseBlockListResponse() {
blockList.Clear();
ParseBlocks((@"/BlockList/CommittedBlocks"), 0);
ParseBlocks((@"/BlockList/UncommittedBlocks"), 1);
}

/// <summary>
/// With EncodeBlockIds on, each name passes through PendingBuffer.J() before it is stored. Sizes
/// come from /Size, and each block is reported through WriteProgress.
/// </summary>
private void ParseBlocks(String z, int ap) {
int aq, be;
BlockEntry bf;
bool bg = !this.G(z);
if (!bg) {
aq = base.k();
for (be = 1; be <= aq; be++) {
bf = new BlockEntry();
D(z, be, (@"/Name"));
bg = !encodeBlockIds;
if (!bg) {
PendingBuffer.V(base.l());
PendingBuffer.J();
bf.X(PendingBuffer.b());
} else {
bf.X(base.l());
}
D(z, be, (@"/Size"));
bf.F(base.G());
bf.k(ap);
blockList.Add(bf);
WriteProgress(bf.c(), bf.Y(), bf.k());
}
}
}

/// <summary>
/// The container counterpart of ReadBlobHeaders. z becomes the item's name, since a property
/// response carries no name.
/// </summary>
private void ReadContainerHeaders(String z, ContainerItem ap) {
ap.W();
ap.R(this.FindCookie((@"ETag")));
ap.p(((CryptoSettings)this).I((@"true"), this.FindCookie((@"x-ms-has-immutability-policy"))) == 0);
ap.W(((CryptoSettings)this).I((@"true"), this.FindCookie((@"x-ms-has-legal-hold"))) == 0);
ap.F(((CryptoSettings)this).I((@"locked"), this.FindCookie((@"x-ms-lease-status"))) == 0);
ap.U(((CryptoSettings)this).I((@"infinite"), this.FindCookie((@"x-ms-lease-duration"))) == 0);
ap.J(ParseLeaseState(this.FindCookie((@"x-ms-lease-state"))));
ap.k(FormatDate(this.FindCookie((@"Last-Modified")), @"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
ap.c(z);
ap.m(ParsePublicAccess(this.FindCookie((@"x-ms-blob-public-access"))));
}

/// <summary>
/// Walks /EnumerationResults/Containers the same way the blob listing walks its blobs. Each entry
/// is appended to containers and reported through WriteOption, and its metadata goes to WriteLink
/// under the same IncludeMetadata rule.
/// </summary>
private void ParseContainerListResponse() {
base.U((@"/EnumerationResults/Containers"));
int z = base.k();
TextBuilder2 ap = new TextBuilder2();
for (int aq = 1; aq <= z; aq++) {
base.b((@"/EnumerationResults/Containers"), aq);
ap.V(base.m());
ContainerItem be = new ContainerItem();
int bf, bg;
bool bh = !k(ap.b(), (@"/Properties/Etag"));
if (!bh) {
be.R(base.l());
}
bh = !k(ap.b(), (@"/Properties/HasImmutabilityPolicy"));
if (!bh) {
be.p(base.R());
}
bh = !k(ap.b(), (@"/Properties/HasLegalHold"));
if (!bh) {
be.W(base.R());
}
bh = !k(ap.b(), (@"/Properties/LeaseStatus"));
if (!bh) {
be.F(((CryptoSettings)this).D((@"locked"), base.l()) == 0);
}
bh = !k(ap.b(), (@"/Properties/LeaseDuration"));
if (!bh) {
be.U(((CryptoSettings)this).D((@"infinite"), base.l()) == 0);
}
bh = !k(ap.b(), (@"/Properties/LeaseState"));
if (!bh) {
be.J(ParseLeaseState(base.l()));
}
bh = !k(ap.b(), (@"/Properties/Last-Modified"));
if (!bh) {
be.k(FormatDate(base.l(), @"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
}
bh = !k(ap.b(), (@"/Name"));
if (!bh) {
be.c(base.l());
}
bh = !k(ap.b(), (@"/Properties/PublicAccess"));
if (!bh) {
be.m(ParsePublicAccess(base.l()));
}
bh = !k(ap.b(), (@"/Deleted"));
if (!bh) {
be.Y(base.R());
}
bh = !k(ap.b(), (@"/Version"));
if (!bh) {
be.E(base.l());
}
containers.Add(be);
WriteOption(be.m(), be.q(), be.t(), be.G(), be.X());
bh = !includeMetadata || !k(ap.b(), (@"/Metadata")) || !(base.k() > 0);
if (!bh) {
ap.V(base.m());
bf = base.k();
for (bg = 1; bg <= bf; bg++) {
base.b(ap.b(), bg);
bh = !(((CryptoSettings)this).D((@"x-ms-invalid-name"), base.Y()) == 0);
if (bh) {
WriteLink(be.m(), (@""), (@""), base.Y(), base.l());
}
}
}
}
}

/// <summary>
/// All four copy fields are overwritten from the last response, so after a request that is not a
/// copy they hold whatever FindCookie returns for those headers.
/// </summary>
private void ReadCopyHeaders() {
copyId.V(this.FindCookie((@"x-ms-copy-id")));
copyProgress.V(this.FindCookie((@"x-ms-copy-progress")));
copyStatus.V(this.FindCookie((@"x-ms-copy-status")));
copyStatusDescription.V(this.FindCookie((@"x-ms-copy-status-description")));
}

/// <summary>
/// Appends, without clearing, one MetadataEntry per response header whose name passes
/// yJ("x-ms-meta-"). The 10 passed to Z is the length of that prefix.
/// </summary>
private void ReadMetadataHeaders(ObjectList2 z) {
TextBuilder2 ap = new TextBuilder2();
ObjectList2 aq = Is();
for (int be = 0; be < aq.Count; be++) {
HeaderEntry bf = (HeaderEntry)aq[be];
ap.V(bf.R());
MetadataEntry bg;
bool bh = !ap.yJ((@"x-ms-meta-"));
if (!bh) {
ap.Z(10);
bg = new MetadataEntry();
bg.A(ap.b());
bg.V(bf.p());
z.Add(bg);
}
}
}

/// <summary>
/// Replaces pageRanges. A child element named ClearRange sets the cleared flag, and Start and End
/// are read as numbers.
/// </summary>
private void ParsePageRanges() {
pageRanges.Clear();
base.U((@"/PageList"));
int z = base.k();
for (int ap = 1; ap <= z; ap++) {
PageRange aq = new PageRange();
base.b((@"/PageList"), ap);
aq.J(((CryptoSettings)this).D((@"ClearRange"), base.Y()) == 0);
D((@"/PageList"), ap, (@"/Start"));
aq.b(base.O());
D((@"/PageList"), ap, (@"/End"));
aq.X(base.O());
pageRanges.Add(aq);
}
}

/// <summary>
/// Uploads one block. The body comes from CopySourceURL when bf is true, from the buffer be when
/// one is given (as OnFragmentReceived does), and otherwise from the local upload data through
/// UploadData. aq receives the blockid value as sent. With AutoAddBlocks on, the raw id ap is added
/// to blockList as uncommitted (type 1), ready for CommitBlockList.
/// </summary>
private void PutBlock(String z, String ap, TextBuilder2 aq, ByteBuffer3 be, bool bf) {
TextBuilder2 bg = new TextBuilder2();
BuildUrl(container.b(), z, bg);
this.AddExtraHeader((@"comp"), (@"block"));
aq.c();
TextBuilder2 bh;
bool bk = !encodeBlockIds;
if (!bk) {
aq.NN(ap, ((CryptoSettings)this).W(ap));
} else {
aq.V(ap);
}
this.AddExtraHeader((@"blockid"), aq.b());
base.AddHeaderIfValue((@"x-ms-lease-id"), leaseId.b());
bk = !bf;
if (!bk) {
base.AddHeader((@"x-ms-copy-source"), copySourceUrl.b());
bk = this.copySourceRange.S() <= 0;
if (!bk) {
bh = new TextBuilder2();
bh.Y((@"bytes=%s"), this.copySourceRange.b());
base.AddHeader((@"x-ms-source-range"), bh.b());
}
this.SendRequest(bg.b(), 5, null, 0, false);
} else {
bk = be == null;
if (!bk) {
this.SendRequest(bg.b(), 5, be.c(), be.J(), false);
} else {
UploadData(bg.b(), false);
}
}
bk = !autoAddBlocks;
if (!bk) {
AddBlockListEntry(ap, 1);
}
}

/// <summary>
/// Sends the local upload data to z with method code 5. When ap is true, there is data or an upload
/// stream, and IsEncryptionEnabled() holds, the data is first transformed into a temporary file.
/// That file's length replaces bf, and the file is deleted in finally. OpenUploadSource decides
/// between sending blockData through SendRequest and calling SendMessage with an empty body after
/// signer.G receives the length.
/// </summary>
private void UploadData(String z, bool ap) {
CheckLocalFileReadable();
TextBuilder2 aq = new TextBuilder2();
bool be = false;
long bf = GetRemainingLength(blockData);
bool bg;
bool bh = !ap || bf <= 0L && UploadStream == null || !IsEncryptionEnabled();
if (!bh) {
ReadTempFile(aq);
this.TransformFile(aq.b(), true, blockData, UploadStream);
be = true;
bf = GetLocalFileLength(aq.b());
}
bg = OpenUploadSource(aq.b());
try {
BeginProgress(bf);
bh = !bg;
if (!bh) {
this.SendRequest(z, 5, blockData.c(), blockData.J(), false);
} else {
signer.G(bf);
SendMessage(z, 5, (@""));
}
} finally {
EndProgress();
bh = !be;
if (!bh) {
DeleteLocalFile(aq.b());
}
}
}

/// <summary>
/// Uploads a block blob in fragments and then commits them. While StartByte is below ap, work
/// remains: at 0, blockList is cleared for a fresh upload; above 0, it is kept for a resume. The
/// commit sends Metadata when SendMetadata is on and forces encoded ids. StartByte returns to 0
/// only after the commit succeeds, so a failure leaves StartByte and blockList in place for a later
/// resume.
/// </summary>
private void UploadInBlocks(String z, long ap) {
TextBuilder2 aq = new TextBuilder2();
bool be = false;
bool bf = sendMetadataOnPutBlockList;
bool savedEncodeBlockIds = encodeBlockIds;
bool bg;
try {
SuppressLog = true;
ClearLogs();
bg = StartByte >= ap;
if (!bg) {
bg = !(StartByte == 0L);
if (!bg) {
blockList.Clear();
}
bg = ap <= 0L && UploadStream == null || !IsEncryptionEnabled();
if (!bg) {
ReadTempFile(aq);
this.TransformFile(aq.b(), true, blockData, UploadStream);
be = true;
ap = GetLocalFileLength(aq.b());
}
uploadBlobName.V(z);
TransferFragments(ap, blockData, aq.b());
}
sendMetadataOnPutBlockList = sendMetadata;
// Both flags were saved before the try and are restored in finally, so forcing them for the commit
// leaves the caller's settings unchanged.
encodeBlockIds = true;
this.CommitBlockList(z, (@""));
StartByte = 0L;
} finally {
sendMetadataOnPutBlockList = bf;
encodeBlockIds = savedEncodeBlockIds;
SuppressLog = false;
uploadBlobName.c();
bg = !be;
if (!bg) {
DeleteLocalFile(aq.b());
}
ResetState();
}
}

/// <summary>
/// The shared precondition for container-scoped calls: error 604 when S() reports 0 for Container.
/// </summary>
private void CheckContainer() {
bool z = !(container.S() == 0);
if (!z) {
throw new PgpException(604, @"The Container property must be set before calling this method.");
}
}

/// <summary>
/// Forces AutoAddBlocks and EncodeBlockIds on for this block, so each fragment lands in blockList
/// with the encoding the commit in UploadInBlocks uses; both are restored afterwards. The block id
/// is the text WriteCurrentDate writes at that moment.
/// </summary>
internal protected override void OnFragmentReceived(ByteBuffer3 z, long ap) {
bool aq = autoAddBlocks;
bool be = encodeBlockIds;
autoAddBlocks = encodeBlockIds = true;
TextBuilder2 bf;
try {
bf = new TextBuilder2();
this.WriteCurrentDate(bf);
PutBlock(uploadBlobName.b(), bf.b(), PendingBuffer, z, false);
// StartByte grows by z.J() only after PutBlock returns, so a fragment that fails is not counted as
// sent.
StartByte += z.J();
} finally {
autoAddBlocks = aq;
encodeBlockIds = be;
}
}

/// <summary>
/// With z true, names already in ExtraHeaders are skipped; GetSharedAccessSignature relies on this
/// so its signed fields take precedence. With z false, every pair is added, which is what ordinary
/// requests use.
/// </summary>
private void ApplyQueryParams(bool z) {
for (int ap = 0; ap < queryParams.Count; ap++) {
NameValuePair aq = (NameValuePair)queryParams[ap];
bool be = !z || !this.ContainsHeader(ExtraHeaders, aq.D());
if (be) {
this.AddExtraHeader(aq.D(), aq.I());
}
}
}

/// <summary>
/// Appends the SharedAccessSignature property to the URL. When yX finds a '?' in the signature, Z
/// cuts the signature at that point. The URL gets '?' as the separator when yX finds none in it,
/// and '&amp;' otherwise.
/// </summary>
private void AppendSharedAccessSignature(TextBuilder2 z) {
TextBuilder2 ap;
int aq;
bool be = ((CryptoSettings)this).W(this.SharedAccessSignature()) <= 0;
if (!be) {
ap = new TextBuilder2();
ap.V(this.SharedAccessSignature());
aq = ap.yX('?');
be = aq <= -1;
if (!be) {
ap.Z(aq + 1);
}
aq = z.yX('?');
be = !(aq == -1);
if (!be) {
z.R((@"?"));
} else {
z.R((@"&"));
}
z.R(ap.b());
}
}

/// <summary>
/// Copies z into ap and rebuilds its query from ExtraHeaders. An existing query is first split on
/// '&amp;', and each piece is added to ExtraHeaders. Name and value split at the first '='. A piece
/// with no '=', or ending in '=', is kept whole as the name with an empty value, and a piece
/// starting with '=' is dropped. Then every pair is appended through Rg, with '?' before the first
/// and '&amp;' before the rest.
/// </summary>
private void BuildRequestUrl(String z, TextBuilder2 ap) {
ap.V(z);
ap.E();
int aq = ap.yX('?');
StringList3 be;
TextBuilder2 bf, bg;
int bh, bk;
NameValuePair bl;
bool bm = aq <= -1;
if (!bm) {
be = new StringList3();
this.ReadLinesInto(ap.RU(aq + 1), (@"&"), be);
ap.X(0, aq);
bf = new TextBuilder2();
bg = new TextBuilder2();
for (bh = 0; bh < be.X(); bh++) {
bf.V(be.c(bh));
bk = bf.yX('=');
bm = bk >= 0 && bk < bf.S() - 1;
if (!bm) {
bg.c();
} else {
bm = bk <= 0;
if (!bm) {
bg.V(bf.RU(bk + 1));
bg.p();
bf.X(0, bk);
} else {
continue;
}
}
this.AddExtraHeader(bf.b(), bg.b());
}
}
for (bh = 0; bh < ExtraHeaders.Count; bh++) {
bl = (NameValuePair)ExtraHeaders[bh];
ap.t(bh > 0 ? '&' : '?');
ap.Rg(bl.D());
ap.t('=');
ap.Rg(bl.I());
}
}

private void AddStandardHeaders() {
TextBuilder2 z = new TextBuilder2();
base.AddHeader((@"x-ms-version"), apiVersion.b());
LineReader ap = new LineReader();
HeaderPair aq = null;
ap.S(pendingHeaders.b(), "\r\n");
ap.A(true);
while (ap.F()) {
z.V(ap.p());
int be = z.yX(':');
bool bf = be < 0;
if (!bf) {
aq = new HeaderPair();
aq.t(z.b(), be);
z.RL(be + 1);
z.m();
aq.N(z.b());
base.RequestHeaders.Add(aq);
} else {
bf = aq == null;
if (!bf) {
z.m();
aq.b(@" ");
aq.b(z.b());
}
}
}
}

/// <summary>
/// Signs the current request with its query list and headers and installs the result through
/// base.dny. ResetState clears that value again.
/// </summary>
private void ApplyAuthorization(int z, String ap) {
TextBuilder2 aq = new TextBuilder2();
ComputeAuthorization(z, ap, ExtraHeaders, base.RequestHeaders, false, aq);
base.dny(aq.b());
}

/// <summary>
/// Authorization precedence is: EndpointOverride text used verbatim, then oauth.A() when it has
/// text, then a shared-key signature over the method name, URL, query list aq and headers be,
/// written into bg. bf true first passes 0 to signer.G, the body length used for batch parts.
/// </summary>
private void ComputeAuthorization(int z, String ap, ObjectList2 aq, ObjectList2 be, bool bf, TextBuilder2 bg) {
TextBuilder2 bh, bk;
bool bl = !(endpointOverride.S() == 0);
if (!bl) {
bl = ((CryptoSettings)this).W(oauth.A()) <= 0;
if (!bl) {
bg.V(oauth.A());
} else {
bh = new TextBuilder2();
bk = new TextBuilder2();
this.WriteHttpActionName(z, bh);
bl = !bf;
if (!bl) {
signer.G(0L);
}
signer.I(accountName.b(), accessKey.b());
signer.X(bh.b(), ap, aq, be, bk);
bg.V(bk.b());
}
} else {
bg.V(endpointOverride.b());
}
}

/// <summary>
/// Writes RequestHeaders as Name: value lines, each ending in CRLF, and hands the block to
/// base.dnu.
/// </summary>
private void WriteRequestHeaders() {
TextBuilder2 z = new TextBuilder2();
NameValuePair ap = null;
for (int aq = 0; aq < base.RequestHeaders.Count; aq++) {
ap = (NameValuePair)base.RequestHeaders[aq];
z.R(ap.D());
z.R((@": "));
z.R(ap.I());
z.R("\r\n");
}
base.dnu(z.b());
}

/// <summary>
/// Sends an assembled request. A negative be means the whole array is the body. The OAuth text is
/// refreshed through oauth.J(false) only when the helper reports ready and neither EndpointOverride
/// nor AccessKey takes precedence. The order is fixed: query parameters merge before the URL is
/// rebuilt, and headers are added before signing, because the signature covers both. The body is
/// attached only after the signed URL is set.
/// </summary>
internal protected override void SendRequest(String z, int ap, byte[] aq, int be, bool bf) {
TextBuilder2 bg;
bool bh = be >= 0;
if (!bh) {
be = aq.Length;
}
bh = !oauth.b() || !oauth.X() || endpointOverride.S() != 0 || accessKey.S() != 0;
if (!bh) {
oauth.J(false);
base.dny(oauth.A());
}
try {
bg = new TextBuilder2();
ApplyQueryParams(false);
BuildRequestUrl(z, bg);
this.AddStandardHeaders();
// signer.G receives the body length only when there is a body; otherwise it keeps whatever value
// it held.
bh = be <= 0;
if (!bh) {
signer.G(be);
}
ApplyAuthorization(ap, bg.b());
WriteRequestHeaders();
base.Nd(bg.b());
A(aq, 0, be);
this.ExecuteRequest(ap, bf);
} finally {
// Runs even when the request throws: logs are cleared unless suppressed, the transaction is
// logged, and ResetState runs.
bh = SuppressLog;
if (!bh) {
ClearLogs();
}
LogTransaction();
ResetState();
}
}

/// <summary>
/// After the base reset, clears the four strings handed to the base, including the authorization
/// text set through dny and the header block set through dnu.
/// </summary>
internal protected override void ResetState() {
base.ResetState();
base.dny((@""));
base.dnn((@""));
base.dnu((@""));
base.ddw((@""));
}

/// <summary>
/// A response that carries x-ms-error-code becomes an exception: 603 when the message contains
/// AuthenticationFailed, and 600 otherwise. A failure while appending the body text is swallowed,
/// so a message that already holds the code is still thrown.
/// </summary>
internal protected override void OnRequestComplete() {
String z = this.FindCookie((@"x-ms-error-code"));
TextBuilder2 ap;
bool be = ((CryptoSettings)this).W(z) > 0;
if (be) {
ap = new TextBuilder2();
try {
ap.Y((@"Server Error [%s]: "), z);
ap.R(NO(ID()));
} catch (System.Exception) {
}
be = ap.S() <= 0;
if (!be) {
be = !ap.yt((@"AuthenticationFailed"));
if (!be) {
throw new PgpException(603, ap.b());
}
throw new PgpException(600, ap.b());
}
}
}

/// <summary>
/// Builds a message from the error XML in z: Server Error [code], then : and the message, then
/// Reason, HeaderName and QueryParameterName in parentheses when present. A code of BlobNotFound
/// with message Missing gives Server Error [BlobNotFound]: Missing. If parsing throws, the method
/// returns without raising. Otherwise it always throws, 603 for AuthenticationFailed and 600 for
/// anything else.
/// </summary>
internal protected override void HandleErrorResponse(TextBuilder2 z) {
TextBuilder2 ap = new TextBuilder2();
base.D();
try {
y.I(z.b());
y.Km();
base.U((@"/Error/Code"));
ap.Y((@"Server Error [%s]"), base.l());
bool be = !this.G((@"/Error/Message"));
if (!be) {
ap.R((@": "));
ap.R(base.l());
}
be = !this.G((@"/Error/Reason"));
if (!be) {
ap.R((@" (Reason: "));
ap.R(base.l());
ap.t(')');
}
be = !this.G((@"/Error/HeaderName"));
if (!be) {
ap.R((@" (HeaderName: "));
ap.R(base.l());
ap.t(')');
}
be = !this.G((@"/Error/QueryParameterName"));
if (!be) {
ap.R((@" (QueryParameterName: "));
ap.R(base.l());
ap.t(')');
}
} catch (System.Exception) {
return;
}
bool bf = !ap.yt((@"AuthenticationFailed"));
if (!bf) {
throw new PgpException(603, ap.b());
}
throw new PgpException(600, ap.b());
}

/// <summary>
/// This and each of the Write methods below forward to statementWriter, and do nothing when the
/// constructor received no IStatementWriter.
/// </summary>
public void WriteStatement(String z, String ap, int aq, String be, long bf, String bg, String bh, String bk, String bl, bool bm, bool bo, int bp) {
bool bq = statementWriter == null;
if (!bq) {
statementWriter.WriteStatement(z, ap, aq, be, bf, bg, bh, bk, bl, bm, bo, bp);
}
}

public void WriteProgress(String z, int ap, int aq) {
bool be = statementWriter == null;
if (!be) {
statementWriter.WriteProgress(z, ap, aq);
}
}

public void WriteOption(String z, String ap, String aq, bool be, int bf) {
bool bg = statementWriter == null;
if (!bg) {
statementWriter.WriteOption(z, ap, aq, be, bf);
}
}

/// <summary>
/// OnFragmentProgress forwards as WriteCounters, and this class's own WriteCounters routes back
/// through it, so either entry point reaches the receiver's WriteCounters once.
/// </summary>
public override void OnFragmentProgress(int z, int ap, bool[]aq) {
bool be = statementWriter == null;
if (!be) {
statementWriter.WriteCounters(z, ap, aq);
}
}

public void WriteCounters(int z, int ap, bool[]aq) {
OnFragmentProgress(z, ap, aq);
}

public void WriteLink(String z, String ap, String aq, String be, String bf) {
bool bg = statementWriter == null;
if (!bg) {
statementWriter.WriteLink(z, ap, aq, be, bf);
}
}

public void WriteFooter(String z) {
bool ap = statementWriter == null;
if (!ap) {
statementWriter.WriteFooter(z);
}
}

}
}
