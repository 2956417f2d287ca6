/*
 * Builds, sends and reads blob service REST requests for one storage account. Public operations
 * such as CreateBlob, CopyBlob, ListBlobs and PutBlockList check their inputs, build a URL with
 * BuildUrl and queue query parameters and x-ms headers before handing off to inherited send calls.
 * The SendRequest override merges extra query parameters, rebuilds the query string, adds headers,
 * signs the request and then clears per-request output. Response headers and XML listings are
 * parsed into FileProperties, OperationState and MetadataEntry objects kept in instance lists, and
 * each parsed item is also forwarded to the owner when it implements IBlobListener. All
 * configuration lives in instance fields, reset together by InitializeDefaults, so values such as
 * marker, snapshot and blockList carry over between calls until Reinitialize runs.
 */
using System;
namespace QueryRewriting{
/// <summary>
/// Implements IBlobListener itself so parsing code can call the Report methods directly; those
/// methods pass each call on to the owner's listener when there is one.
/// </summary>
internal class BlobServiceRequest : BlobClientBase , IBlobListener, IAuthProvider, IB2Session {
/// <summary>
/// Stays -1 until GetBlobProperties reads x-ms-blob-committed-block-count; only readable, through
/// the AppendedBlockCount property.
/// </summary>
private long appendedBlockCount;
private bool autoAddBlocks;
private bool encodeBlockIds;
private bool includeSnapshots;
private bool includeSoftDeleted;
private bool includeUncommittedBlobs;
private int leaseBreakPeriod;
private bool listWithMetadata;
/// <summary>
/// -1 means the maxresults query parameter is left out; ListBlobs and ListContainers add it only
/// when the value is above 0.
/// </summary>
private int maxResults;
ObjectList auxiliaryItems = new ObjectList();
/// <summary>
/// Filled with a single entry by GetBlobProperties or appended to by ParseBlobList; the indexed
/// Blob* properties in GetPropertyValue read from it.
/// </summary>
ObjectList blobs = new ObjectList();
/// <summary>
/// PageMarker items that PutBlockList turns into the BlockList XML body; filled by
/// AddBlockListItem, ParseBlockListString and, during block uploads, PutBlock.
/// </summary>
ObjectList blockList = new ObjectList();
ObjectList containers = new ObjectList();
ObjectList metadata = new ObjectList();
ObjectList pageRanges = new ObjectList();
ObjectList extraQueryParams = new ObjectList();
TextBuffer accountKey = new TextBuffer();
TextBuffer accountName = new TextBuffer();
TextBuffer apiVersion = new TextBuffer();
private bool sendMetadata;
private bool sendMetadataOnCopy;
private bool sendMetadataOnPutBlockList;
private bool sendMetadataOnSnapshot;
/// <summary>
/// Block blobs larger than this are uploaded in blocks by CreateBlob; -1 turns that split off.
/// </summary>
private long simpleUploadLimit;
private bool storePrefixList;
private bool useHttps;
UploadStream uploadStream = new UploadStream();
TextBuffer delimiter = new TextBuffer();
TextBuffer marker = new TextBuffer();
TextBuffer blockListSeparator = new TextBuffer();
TextBuffer container = new TextBuffer();
TextBuffer containersMarker = new TextBuffer();
TextBuffer copyId = new TextBuffer();
TextBuffer copyProgress = new TextBuffer();
TextBuffer copySourceUrl = new TextBuffer();
TextBuffer copyStatus = new TextBuffer();
TextBuffer copyStatusDescription = new TextBuffer();
TextBuffer endpointSuffix = new TextBuffer();
TextBuffer ifMatch = new TextBuffer();
TextBuffer leaseId = new TextBuffer();
TextBuffer dateFormat = new TextBuffer();
TextBuffer prefix = new TextBuffer();
/// <summary>
/// BlobPrefix names gathered by ParseBlobList, but only while storePrefixList is true.
/// </summary>
StringList prefixes = new StringList();
TextBuffer previousSnapshot = new TextBuffer();
TextBuffer sharedAccessSignature = new TextBuffer();
SharedKeySigner signer;
TextBuffer snapshot = new TextBuffer();
/// <summary>
/// Set by SetSasQueryTail; when set, SignRequest uses it as the authorization value in place of a
/// computed shared-key signature.
/// </summary>
TextBuffer authorizationValue = new TextBuffer();
/// <summary>
/// Raw header lines separated by CRLF, which BuildHeaders parses into request headers on every
/// send.
/// </summary>
TextBuffer extraHeaders = new TextBuffer();
/// <summary>
/// Stays null when the owner does not implement IBlobListener, which turns every Report call into a
/// no-op.
/// </summary>
private IBlobListener listener = null;
private DiagnosticsLogger logger;
/// <summary>
/// Set only while UploadInBlocks runs, so WriteStream knows which blob each chunk belongs to;
/// cleared again in its finally block.
/// </summary>
TextBuffer currentBlobName = new TextBuffer();
/// <summary>
/// Builds signer and logger before InitializeDefaults, because InitializeDefaults ends with a call
/// on logger.
/// </summary>
public BlobServiceRequest(object owner, object settings) : base(owner, settings) {
bool isListener = owner is IBlobListener;
if (isListener) {
listener = (IBlobListener) owner;
}
signer = new SharedKeySigner(settings);
logger = new DiagnosticsLogger(null, settings,  this);
logger.D("", "", "");
InitializeDefaults();
}
/// <summary>
/// Restores every field to its default; the constructor and Reinitialize both call it, so a new or
/// reused instance starts from the same state.
/// </summary>
private void InitializeDefaults() {
appendedBlockCount = -1L;
autoAddBlocks = true;
encodeBlockIds = true;
eqy = 104857600;
includeSnapshots = false;
includeSoftDeleted = false;
includeUncommittedBlobs = false;
leaseBreakPeriod = -1;
listWithMetadata = false;
maxResults = -1;
prefixes.m();
erm = true;
sendMetadata = false;
sendMetadataOnCopy = false;
sendMetadataOnPutBlockList = false;
sendMetadataOnSnapshot = false;
// 268435456 bytes is 256 MiB; a 300 MiB block-blob upload goes through blocks, while a 100 MiB one
// is sent as a single request.
simpleUploadLimit = 268435456L;
storePrefixList = false;
useHttps = true;
accountKey.i();
auxiliaryItems.Clear();
accountName.i();
// Sent as the x-ms-version header by BuildHeaders on every request.
apiVersion.U("2019-12-12");
blobs.Clear();
uploadStream.v();
delimiter.i();
marker.i();
blockList.Clear();
blockListSeparator.U(",");
container.i();
containers.Clear();
containersMarker.i();
copyId.i();
copyProgress.i();
copySourceUrl.i();
copyStatus.i();
copyStatusDescription.i();
dateFormat.i();
// BuildUrl places this suffix after the account name and ".blob" to form the host.
endpointSuffix.U(".core.windows.net");
ifMatch.i();
leaseId.i();
metadata.Clear();
currentBlobName.i();
prefix.i();
previousSnapshot.i();
pageRanges.Clear();
extraQueryParams.Clear();
sharedAccessSignature.i();
snapshot.i();
authorizationValue.i();
extraHeaders.i();
logger.D("", "", "");
}
public void SetAccountKey(string value) {
accountKey.U(value);
}
public void SetAccountName(string value) {
accountName.U(value);
}
public string GetApiVersion() {
string result = apiVersion.L();
return result;
}
public void SetApiVersion(string value) {
apiVersion.U(value);
}
/// <summary>
/// The value is not appended to URLs; SignRequest sends it as the request's authorization value.
/// </summary>
public void SetSasQueryTail(string value) {
authorizationValue.U(value);
}
public ObjectList GetBlobs() {
ObjectList result = blobs;
return result;
}
public void SetDelimiter(string value) {
delimiter.U(value);
}
public string GetMarker() {
string result = marker.L();
return result;
}
public void SetContainerName(string value) {
container.U(value);
container.h("/", "");
container.U();
}
public string GetContainersMarker() {
string result = containersMarker.L();
return result;
}
public string GetEndpointSuffix() {
string result = endpointSuffix.L();
return result;
}
/// <summary>
/// If the value is empty after processing, the default suffix is restored, so BuildUrl always has a
/// suffix to append; a trailing "/" is also removed so the host is not followed by a doubled slash.
/// </summary>
public void SetEndpoint(string value) {
endpointSuffix.U(value);
endpointSuffix.e();
if (endpointSuffix.K() == 0) {
endpointSuffix.U(".core.windows.net");
} else if (endpointSuffix.rK("/")) {
endpointSuffix.m(0, endpointSuffix.K() - 1);
}
}
private int GetMaxResults() {
int result = maxResults;
return result;
}
/// <summary>
/// Accepts -1 or 1 through 5000; for example 0, -2 and 5001 all throw error 202.
/// </summary>
private void SetMaxResults(int value) {
bool valid = ((value == -1) || value >= 1) && !(value > 5000);
if (!valid) {
throw new InteropException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
}
maxResults = value;
}
public string GetPrefix() {
string result = prefix.L();
return result;
}
public void SetPrefix(string value) {
prefix.U(value);
}
public string GetSharedAccessSignature() {
string result = sharedAccessSignature.L();
return result;
}
public long GetSimpleUploadLimit() {
long result = simpleUploadLimit;
return result;
}
/// <summary>
/// Accepts -1 through 5368709120 (5 GiB). With -1, CreateBlob never splits into blocks and instead
/// rejects direct uploads above 5 GiB.
/// </summary>
public void SetSimpleUploadLimit(long value) {
bool valid = value >= -1L && !(value > 5368709120L);
if (!valid) {
throw new InteropException(202, "Invalid SimpleUploadLimit value.");
}
simpleUploadLimit = value;
}
public bool GetStorePrefixList() {
bool result = storePrefixList;
return result;
}
public void SetStorePrefixList(bool value) {
storePrefixList = value;
}
/// <summary>
/// Resets the base state first and then this class's fields.
/// </summary>
public override void Reinitialize() {
base.Reinitialize();
InitializeDefaults();
}
/// <summary>
/// Gets or sets a named option; when option.T() is true the value is returned, otherwise the value
/// from option is stored and the method ends by returning an empty string. Read-only names only
/// match when T() is true, so a write to one of them skips its branch and reaches the base
/// implementation at the end of the chain.
/// </summary>
protected internal override string GetPropertyValue(OptionReader option) {
int index;
FileProperties properties;
if (option.D("APIVersion")) {
if (option.T()) {
return GetApiVersion();
}
SetApiVersion(option.h());
} else if (option.D("AppendedBlockCount") && option.T()) {
return appendedBlockCount.ToString();
} else if (option.D("AutoAddBlocks")) {
if (option.T()) {
return autoAddBlocks ? "True" : "False";
}
autoAddBlocks = option.L();
} else if (option.D("BlobAccessTier") && option.T()) {
// The indexed blob properties check the index against blobs.Count and throw 605 when it is out of
// range. For example, after GetBlobProperties only index 0 is valid.
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
// Returns what ReadBlobProperties or ParseBlobList stored through SetFileName, which is the access
// tier value.
return ((FileProperties) blobs[index]).GetFileName();
} else if (option.D("BlobAccessTierChanged") && option.T()) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
return ((FileProperties) blobs[index]).GetShareName();
} else if (option.D("BlobAccessTierInferred") && option.T()) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
return ((FileProperties) blobs[index]).GetIsSealed() ? "True" : "False";
} else if (option.D("BlobArchiveStatus") && option.T()) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
return ((FileProperties) blobs[index]).GetDirectoryName();
} else if (option.D("BlobCacheControl")) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
properties = (FileProperties) blobs[index];
if (option.T()) {
return properties.GetPageToken();
}
properties.SetPageToken(option.h());
} else if (option.D("BlobContentLanguage")) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
properties = (FileProperties) blobs[index];
if (option.T()) {
return properties.GetContentEncoding();
}
properties.SetContentEncoding(option.h());
} else if (option.D("BlobRetentionDaysLeft") && option.T()) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
return ((FileProperties) blobs[index]).GetStatusCode().ToString();
} else if (option.D("BlobSoftDeleteTime") && option.T()) {
index = option.c();
if (!(index >= 0 && index < blobs.Count)) {
throw new InteropException(605, "Invalid index.");
}
return ((FileProperties) blobs[index]).GetCopyStatus();
} else if (option.D("BlockListStringSeparator")) {
if (option.T()) {
return blockListSeparator.L();
}
blockListSeparator.U(option.h());
} else if (option.D("CopyId") && option.T()) {
return copyId.L();
} else if (option.D("CopyProgress") && option.T()) {
return copyProgress.L();
} else if (option.D("CopyStatus") && option.T()) {
return copyStatus.L();
} else if (option.D("CopySourceURL")) {
if (option.T()) {
return copySourceUrl.L();
}
copySourceUrl.U(option.h());
} else if (option.D("CopyStatusDesc") && option.T()) {
return copyStatusDescription.L();
} else if (option.D("EncodeBlockIds")) {
if (option.T()) {
return encodeBlockIds ? "True" : "False";
}
encodeBlockIds = option.L();
} else if (option.D("Endpoint")) {
if (option.T()) {
return GetEndpointSuffix();
}
SetEndpoint(option.h());
} else if (option.D("IfMatch")) {
if (option.T()) {
return ifMatch.L();
}
ifMatch.U(option.h());
} else if (option.D("IncludeSnapshots")) {
if (option.T()) {
return includeSnapshots ? "True" : "False";
}
includeSnapshots = option.L();
} else if (option.D("IncludeSoftDeleted")) {
if (option.T()) {
return includeSoftDeleted ? "True" : "False";
}
includeSoftDeleted = option.L();
} else if (option.D("IncludeUncommittedBlobs")) {
if (option.T()) {
return includeUncommittedBlobs ? "True" : "False";
}
includeUncommittedBlobs = option.L();
} else if (option.D("LastStringToSign") && option.T()) {
return signer.T();
} else if (option.D("LeaseBreakPeriod") && option.T()) {
return leaseBreakPeriod.ToString();
} else if (option.D("ListWithMetadata")) {
if (option.T()) {
return listWithMetadata ? "True" : "False";
}
listWithMetadata = option.L();
} else if (option.D("MaxResults")) {
if (option.T()) {
return GetMaxResults().ToString();
}
// Passes through SetMaxResults, so out-of-range values throw 202.
SetMaxResults(option.S());
} else if (option.D("PageRangeCleared") && option.T()) {
index = option.c();
if (!(index >= 0 && index < pageRanges.Count)) {
throw new InteropException(605, "Invalid index.");
}
return ((PageRangeFlag) pageRanges[index]).m() ? "True" : "False";
} else if (option.D("Prefix") && option.T()) {
index = option.c();
if (!(index >= 0 && index < prefixes.L())) {
throw new InteropException(605, "Invalid index.");
}
return prefixes.D(index);
} else if (option.D("PrefixCount") && option.T()) {
return prefixes.L().ToString();
} else if (option.D("PreviousSnapshot")) {
if (option.T()) {
return previousSnapshot.L();
}
previousSnapshot.U(option.h());
} else if (option.D("SendMetadata")) {
if (option.T()) {
return sendMetadata ? "True" : "False";
}
sendMetadata = option.L();
} else if (option.D("SendMetadataOnCopy")) {
if (option.T()) {
return sendMetadataOnCopy ? "True" : "False";
}
sendMetadataOnCopy = option.L();
} else if (option.D("SendMetadataOnPutBlockList")) {
if (option.T()) {
return sendMetadataOnPutBlockList ? "True" : "False";
}
sendMetadataOnPutBlockList = option.L();
} else if (option.D("SendMetadataOnSnapshot")) {
if (option.T()) {
return sendMetadataOnSnapshot ? "True" : "False";
}
sendMetadataOnSnapshot = option.L();
} else if (option.D("SharedAccessSignature")) {
if (option.T()) {
return sharedAccessSignature.L();
}
sharedAccessSignature.U(option.h());
} else if (option.D("SimpleUploadLimit")) {
if (option.T()) {
return GetSimpleUploadLimit().ToString();
}
SetSimpleUploadLimit(option.w());
} else if (option.D("StorePrefixList")) {
if (option.T()) {
return GetStorePrefixList() ? "True" : "False";
}
SetStorePrefixList(option.L());
} else if (option.D("DateFormat")) {
if (option.T()) {
return dateFormat.L();
}
dateFormat.U(option.h());
} else if (logger != null && logger.j(option)) {
return logger.i(option);
} else if (option.D("LogLevel")) {
// A LogLevel write goes to the logger and also to the base class, so both keep the same level.
if (!option.T()) {
logger.i(option);
return base.GetPropertyValue(option);
}
return base.GetPropertyValue(option);
} else {
return base.GetPropertyValue(option);
}
return "";
}
/// <summary>
/// Block list types 0, 1 and 2 become the Committed, Uncommitted and Latest elements in
/// GetBlockListTypeName. Any other type throws 202 before anything is added.
/// </summary>
public void AddBlockListItem(string id, int blockListType) {
rO(id, "Id must be specified when calling this method.");
PageMarker item;
if (!(blockListType >= 0 && blockListType <= 2)) {
throw new InteropException(202, "BlockListType must be 0, 1, or 2.");
}
item = new PageMarker();
item.SetMarker(id);
item.SetPageCount(blockListType);
blockList.Add(item);
}
/// <summary>
/// Copies either from the URL in CopySourceURL or from sourceBlob in the current container. The
/// copy is sent to destContainer, or to the container field if destContainer is not given. Returns
/// the copy id while the returned copy status is "pending", and an empty string otherwise.
/// </summary>
public string CopyBlob(string sourceBlob, string destBlob, string destContainer) {
TextBuffer url;
bool previousUseHttps;
string result;
if (copySourceUrl.K() == 0) {
RequireContainer();
YY(sourceBlob, "SrcBlob must be specified when calling this method.", true);
} else if ((container.K() == 0) && (T(destContainer) == 0)) {
throw new InteropException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
}
YY(destBlob, "DestBlob must be specified when calling this method.", true);
url = new TextBuffer();
if (copySourceUrl.K() > 0) {
A("x-ms-copy-source", copySourceUrl.L());
} else {
// The source URL is always built as https. The previous setting is restored in finally, so a throw
// from BuildUrl (account not set) cannot leave it forced.
previousUseHttps = useHttps;
useHttps = true;
try {
BuildUrl(container.L(), sourceBlob, url);
} finally {
useHttps = previousUseHttps;
}
if (snapshot.K() > 0) {
// Uses "&" when BuildUrl already added a SAS query, and "?" otherwise.
url.L((url.rU('?') == -1) ? "?snapshot=" : "&snapshot=");
url.fS(snapshot.L());
}
A("x-ms-copy-source", url.L());
}
ern.U(T(destContainer) > 0 ? destContainer : container.L());
ern.U();
BuildUrl(ern.L(), destBlob, url);
D("x-ms-lease-id", leaseId.L());
if (sendMetadataOnCopy) {
AddMetadataHeaders(metadata);
}
// When eqz is false, If-None-Match: * is sent; when it is true, the configured IfMatch value is
// sent.
if (!eqz) {
A("If-None-Match", "*");
} else {
D("If-Match", ifMatch.L());
}
X(url.L(), 5, "");
// Copies the copy id, progress and status from the response headers into fields so the return
// value and the Copy* properties can read them.
ReadCopyHeaders();
result = copyStatus.rm("pending") ? copyId.L() : "";
return result;
}
/// <summary>
/// Blob types are 0 block, 1 page and 2 append, as in GetBlobTypeName. Page blobs need a size that
/// is a multiple of 512: 1024 passes, 1000 throws 202.
/// </summary>
public void CreateBlob(string blob, int blobType, long pageBlobSize) {
RequireContainer();
YY(blob, "Blob must be specified when calling this method.", true);
long dataSize;
TextBuffer message, url;
if (!(blobType >= 0 && blobType <= 2)) {
throw new InteropException(202, "BlobType must be 0, 1, or 2.");
}
if ((blobType == 1) && !((pageBlobSize >= 0L) && (pageBlobSize % 512L) == 0)) {
throw new InteropException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
}
dataSize = 0L;
if (blobType == 0) {
Z();
dataSize = KM(uploadStream);
// With the limit off (-1), a direct upload above 5368709120 bytes is rejected with a message
// naming 5 GB.
if ((simpleUploadLimit == -1L) && (dataSize > 5368709120L)) {
message = new TextBuffer();
message.U("When performing a direct upload,  upload data size cannot be greater than ");
message.e(5L);
message.L(" GB.");
throw new InteropException(202, message.L());
}
// base.B counts bytes already sent by WriteStream; a nonzero value means an earlier block upload
// did not finish, so that upload is continued in place of a new request.
if (base.B > 0L) {
UploadInBlocks(blob, dataSize);
return;
}
}
url = new TextBuffer();
BuildUrl(container.L(), blob, url);
GetBlobTypeName(blobType, ern);
A("x-ms-blob-type", ern.L());
D("x-ms-lease-id", leaseId.L());
if (blobType == 1) {
base.S("x-ms-blob-content-length", pageBlobSize);
}
if (sendMetadata) {
AddMetadataHeaders(metadata);
}
if (!eqz) {
A("If-None-Match", "*");
} else {
D("If-Match", ifMatch.L());
}
if (blobType == 0) {
// An oversized block blob first gets a create request and then has its data sent in blocks.
// Otherwise UploadData sends the whole body in one request.
if ((dataSize > simpleUploadLimit) && (simpleUploadLimit != -1L)) {
X(url.L(), 5, "");
UploadInBlocks(blob, dataSize);
} else {
UploadData(url.L(), true);
}
} else {
X(url.L(), 5, "");
}
}
public void CreateContainer() {
RequireContainer();
TextBuffer url = new TextBuffer();
BuildUrl(container.L(), "", url);
// restype=container makes the request act on the container instead of a blob.
ri("restype", "container");
if (sendMetadata) {
AddMetadataHeaders(metadata);
}
X(url.L(), 5, "");
}
/// <summary>
/// deleteAction 0 deletes the blob alone, 1 sends x-ms-delete-snapshots "only" and 2 sends
/// "include". When snapshot is set, the range check is skipped and the snapshot query parameter
/// selects that snapshot, so deleteAction has no effect.
/// </summary>
public void DeleteBlob(string blob, int deleteAction) {
RequireContainer();
YY(blob, "Blob must be specified when calling this method.", true);
TextBuffer url;
if ((snapshot.K() == 0) && !((deleteAction >= 0) && (deleteAction <= 2))) {
throw new InteropException(202, "DeleteAction must be 0, 1, or 2.");
}
url = new TextBuffer();
BuildUrl(container.L(), blob, url);
D("x-ms-lease-id", leaseId.L());
D("If-Match", ifMatch.L());
if (snapshot.K() > 0) {
ri("snapshot", snapshot.L());
} else if (deleteAction >= 1) {
A("x-ms-delete-snapshots", (deleteAction == 1) ? "only" : "include");
}
X(url.L(), 6, "");
}
public void DeleteContainer() {
RequireContainer();
TextBuffer url = new TextBuffer();
BuildUrl(container.L(), "", url);
ri("restype", "container");
D("x-ms-lease-id", leaseId.L());
D("If-Match", ifMatch.L());
X(url.L(), 6, "");
}
public void DownloadBlob(string blob) {
RequireContainer();
YY(blob, "Blob must be specified when calling this method.", true);
TextBuffer url = new TextBuffer();
TextBuffer range = new TextBuffer();
BuildUrl(container.L(), blob, url);
rK("snapshot", snapshot.L());
D("x-ms-lease-id", leaseId.L());
D("If-Match", ifMatch.L());
Ks(range);
D("x-ms-range", range.L());
try {
// The finally block makes sure ii() runs even when the request throws.
Kf(true);
this.KX(true);
m(url.L(), 1, "", false);
} finally {
ii();
}
w(uploadStream, true);
}
/// <summary>
/// Fetches a blob's headers and replaces both blobs and metadata with the result. The listener
/// receives one details call and then one summary call for each metadata entry.
/// </summary>
public void GetBlobProperties(string blob) {
RequireContainer();
YY(blob, "Blob must be specified when calling this method.", true);
D("If-Match", ifMatch.L());
FileProperties properties;
MetadataEntry entry;
int index;
// The lease id is sent only when no snapshot is targeted.
if (snapshot.K() == 0) {
D("x-ms-lease-id", leaseId.L());
}
properties = new FileProperties();
GetBlobDetails(blob, snapshot.L(), properties);
ReadCopyHeaders();
appendedBlockCount = w(this.KJ("x-ms-blob-committed-block-count"));
blobs.Clear();
blobs.Add(properties);
metadata.Clear();
ReadMetadataHeaders(metadata);
// ReadBlobProperties stores the blob name through SetLeaseStatus and the container through
// SetLastModified. Here the same getters fill the blobName and containerName arguments.
ReportBlobDetails(properties.GetLeaseStatus(), properties.GetLastModified(), properties.GetCopyDepth(), properties.GetCopyId(), properties.GetContentLength(), properties.GetContentLanguage(), properties.GetContentMd5(), properties.GetLeaseState(), properties.GetContentDisposition(), properties.GetIsSnapshot(), properties.GetIsEncrypted(), properties.GetRetryCount());
entry = null;
for (index = 0; index < metadata.Count; index++) {
entry = (MetadataEntry) metadata[index];
ReportBlobSummary(container.L(), properties.GetLeaseStatus(), properties.GetCopyId(), entry.S(), entry.w());
}
}
/// <summary>
/// Lists one page of blobs with the current marker, prefix and delimiter. For example, with
/// listWithMetadata and includeSnapshots set, the include parameter is "metadata,snapshots".
/// </summary>
public void ListBlobs() {
RequireContainer();
TextBuffer url = new TextBuffer();
BuildUrl(container.L(), "", url);
ri("restype", "container");
ri("comp", "list");
rK("marker", marker.L());
rK("prefix", prefix.L());
rK("delimiter", delimiter.L());
U((maxResults > 0), "maxresults", maxResults);
StringList include = new StringList();
if (includeSoftDeleted) {
include.L("deleted");
}
if (listWithMetadata) {
include.L("metadata");
}
if (includeSnapshots) {
include.L("snapshots");
}
if (includeUncommittedBlobs) {
include.L("uncommittedblobs");
}
h(include, ",", ern);
rK("include", ern.L());
X(url.L(), 1, "");
// blobs is cleared before parsing, because ParseBlobList only appends. When eqs is set and the
// request used a marker, the clear is skipped, so pages add up across calls.
if (!(eqs && (marker.K() != 0))) {
blobs.Clear();
}
if (!(storePrefixList && (marker.K() != 0))) {
prefixes.m();
}
ParseBlobList();
// Stores NextMarker for the next call; when the response has none, the marker is cleared, so an
// empty marker after the call means the last page was read.
if (!b("/EnumerationResults/NextMarker", marker)) {
marker.i();
}
}
public void ListContainers() {
TextBuffer url = new TextBuffer();
// An empty container name gives an account-level URL with only the host and "/".
BuildUrl("", "", url);
ri("comp", "list");
rK("marker", containersMarker.L());
rK("prefix", prefix.L());
U((maxResults > 0), "maxresults", maxResults);
this.S(listWithMetadata, "include", "metadata");
X(url.L(), 1, "");
if (!(eqs && (containersMarker.K() != 0))) {
containers.Clear();
}
ParseContainerList();
if (!b("/EnumerationResults/NextMarker", containersMarker)) {
containersMarker.i();
}
}
/// <summary>
/// Commits blockList (after adding any items parsed from blockListString) as the blob's content.
/// Lease, ETag, metadata and content headers of the existing blob are carried over where they
/// exist. When this is called from UploadInBlocks, the l flag is already set, so iA() is not run a
/// second time.
/// </summary>
public void PutBlockList(string blob, string blockListString) {
RequireContainer();
YY(blob, "BlockBlob must be specified when calling this method.", true);
try {
TextBuffer savedHeaders;
FileProperties properties;
ObjectList existingMetadata;
TextBuffer url;
PageMarker item;
TextBuffer elementName;
int index;
if (!this.l) {
this.l = true;
iA();
}
savedHeaders = new TextBuffer();
properties = new FileProperties();
existingMetadata = new ObjectList();
D("If-Match", ifMatch.L());
// extraHeaders is cleared while the existing blob is probed, so caller headers do not go on that
// request, and restored right after. Failures from the probe are ignored, so a blob that does not
// exist yet leaves properties empty.
savedHeaders.rD(extraHeaders);
extraHeaders.i();
try {
GetBlobDetails(blob, "", properties);
ReadMetadataHeaders(existingMetadata);
} catch (System.Exception) {
}
extraHeaders.rD(savedHeaders);
// The blob name is only set when the probe got as far as ReadBlobProperties. Such an existing blob
// must be a block blob (type 0), or 604 is thrown.
if ((T(properties.GetLeaseStatus()) > 0) && (properties.GetCopyDepth() != 0)) {
throw new InteropException(604, "The specified blob is not a block blob.");
}
ParseBlockListString(blockListString);
url = new TextBuffer();
BuildUrl(container.L(), blob, url);
ri("comp", "blocklist");
// The existing blob's ETag, stored through SetContentDisposition, takes precedence over the
// configured IfMatch value.
D("If-Match", (T(properties.GetContentDisposition()) > 0) ? properties.GetContentDisposition() : ifMatch.L());
// New metadata is sent only when SendMetadataOnPutBlockList is set; otherwise the probed metadata
// is sent back so the commit keeps it.
AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : existingMetadata);
// The stored value is true when x-ms-lease-status was "locked", and in that case the lease id is
// required.
if (properties.GetIsEncrypted()) {
D("x-ms-lease-id", leaseId.L());
}
// Each getter returns the header ReadBlobProperties stored under it; for example, GetEtag holds
// Content-Disposition. This copies each existing content header into its x-ms-blob- counterpart,
// unless the caller already supplied x-ms-blob- headers.
if (!extraHeaders.fL("x-ms-blob-")) {
D("x-ms-blob-cache-control", properties.GetPageToken());
D("x-ms-blob-content-disposition", properties.GetEtag());
D("x-ms-blob-content-encoding", properties.GetContentType());
D("x-ms-blob-content-language", properties.GetContentEncoding());
D("x-ms-blob-content-md5", properties.GetCacheControl());
D("x-ms-blob-content-type", properties.GetContentLanguage());
}
base.F();
k.S("BlockList", "");
elementName = new TextBuffer();
for (index = 0; index < blockList.Count; index++) {
item = (PageMarker) blockList[index];
GetBlockListTypeName(item.GetPageCount(), false, elementName);
// Ids are stored raw and encoded only here, so toggling EncodeBlockIds affects how ids are written
// at commit time.
if (encodeBlockIds) {
item.CopyMarkerInto(ern);
this.O(elementName.L(), ern.L());
} else {
this.O(elementName.L(), item.GetMarker());
}
}
k.bt();
k.bq();
X(url.L(), 5, k.b());
} finally {
// The flag and the output buffers are reset even when the commit fails, so the next call starts
// clean.
this.l = false;
ResetOutput();
}
}
/// <summary>
/// Turns each metadata entry into one header, reusing a single name buffer for all entries.
/// </summary>
private void AddMetadataHeaders(ObjectList entries) {
int index;
MetadataEntry entry;
TextBuffer headerName = new TextBuffer();
for (index = 0; index < entries.Count; index++) {
entry = (MetadataEntry) entries[index];
headerName.U(entry.S());
if (!(headerName.re("x-ms-meta-"))) {
headerName.U("x-ms-meta-");
headerName.L(entry.S());
}
A(headerName.L(), entry.w());
}
}
/// <summary>
/// Builds scheme, account name, ".blob", the endpoint suffix and "/". The container comes next, and
/// the blob is added after a "/" only when a container is also given. The SAS token goes last, so
/// it always follows the path. Throws 603 when no account name is set.
/// </summary>
private void BuildUrl(string containerName, string blob, TextBuffer url) {
if (accountName.K() == 0) {
throw new InteropException(603, "Account must be set.");
} else {
url.U(useHttps ? "https://" : "http://");
url.L(accountName.L());
url.L(".blob");
url.L(endpointSuffix.L());
url.S('/');
if (T(containerName) > 0) {
url.L(containerName);
if (T(blob) > 0) {
url.S('/');
SharedKeySigner.b(blob, url);
}
}
AppendSasToken(url);
}
}
/// <summary>
/// An empty string returns early and leaves blockList as it is, which is how UploadInBlocks commits
/// the blocks it collected. Otherwise the string is split on BlockListStringSeparator and replaces
/// blockList: for example, "C:aaa,U:bbb" gives a Committed aaa and an Uncommitted bbb.
/// </summary>
private void ParseBlockListString(string value) {
StringList items = new StringList();
int index;
string item = null;
int blockListType;
if (T(value) == 0) {
return;
}
this.y(value, blockListSeparator.L(), items, false, false, true);
if (items.L() == 0) {
throw new InteropException(202, "Malformed block list string.");
}
blockList.Clear();
for (index = 0; index < items.L(); index++) {
item = items.D(index);
if (b("C:", item, 2) == 0) {
blockListType = 0;
}
else if (b("U:", item, 2) == 0) {
blockListType = 1;
}
else if (b("L:", item, 2) == 0) {
blockListType = 2;
}
else {
throw new InteropException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
}
// An item that is only its prefix, such as "C:", has no id and is rejected.
if (T(item) <= 2) {
throw new InteropException(202, "Malformed block string; each item must include a block Id.");
}
AddBlockListItem(StringHelper2.RT(item, 2), blockListType);
}
}
/// <summary>
/// Returns the raw value when DateFormat is not set or the value is empty, so by default dates pass
/// through unchanged. Otherwise the value is parsed with inputFormat and printed in the configured
/// format.
/// </summary>
private string FormatDate(string value, string inputFormat, TextBuffer outputFormat) {
DateFormatter formatter;
string result;
if ((outputFormat.K() == 0) || (value.Length == 0)) {
result = value;
} else {
formatter = new DateFormatter(value, inputFormat);
result = formatter.c(outputFormat.L());
}
return result;
}
/// <summary>
/// Used by GetBlobProperties and by PutBlockList's probe; it sends a properties request and fills
/// properties from the response headers.
/// </summary>
protected internal void GetBlobDetails(string blob, string snapshotId, FileProperties properties) {
TextBuffer url = new TextBuffer();
BuildUrl(container.L(), blob, url);
rK("snapshot", snapshotId);
X(url.L(), 3, "");
ReadBlobProperties(blob, snapshotId, properties);
}
/// <summary>
/// Reverse of GetBlobTypeName: "AppendBlob" maps to 2 and "PageBlob" to 1, and anything else,
/// including an empty value, maps to 0.
/// </summary>
private int ParseBlobType(string value) {
int result;
if (b(value, "AppendBlob") == 0) {
result = 2;
}
else if (b(value, "PageBlob") == 0) {
result = 1;
}
else {
result = 0;
}
return result;
}
private void GetBlobTypeName(int blobType, TextBuffer result) {
switch (blobType) {
case 2:
result.U("AppendBlob");
break;
case 1:
result.U("PageBlob");
break;
default:
result.U("BlockBlob");
break;
}
}
/// <summary>
/// forQuery picks lowercase query-style names; PutBlockList passes false to get the capitalised XML
/// element names.
/// </summary>
private void GetBlockListTypeName(int blockListType, bool forQuery, TextBuffer result) {
switch (blockListType) {
case 2:
result.U(forQuery ? "all" : "Latest");
break;
case 1:
result.U(forQuery ? "uncommitted" : "Uncommitted");
break;
default:
result.U(forQuery ? "committed" : "Committed");
break;
}
}
/// <summary>
/// broken 4, breaking 3, expired 2, leased 1; any other value, such as "available" or empty, maps
/// to 0.
/// </summary>
private int ParseLeaseState(string value) {
int result;
if (b(value, "broken") == 0) {
result = 4;
}
else if (b(value, "breaking") == 0) {
result = 3;
}
else if (b(value, "expired") == 0) {
result = 2;
}
else if (b(value, "leased") == 0) {
result = 1;
}
else {
result = 0;
}
return result;
}
/// <summary>
/// container 2, blob 1; anything else maps to 0.
/// </summary>
private int ParsePublicAccess(string value) {
int result;
if (b(value, "container") == 0) {
result = 2;
}
else if (b(value, "blob") == 0) {
result = 1;
}
else {
result = 0;
}
return result;
}
/// <summary>
/// Reset runs first so values missing from this response do not survive from an earlier read. The
/// blob name and snapshot id come from the arguments and the container from the field, not from
/// headers.
/// </summary>
private void ReadBlobProperties(string blob, string snapshotId, FileProperties properties) {
properties.Reset();
properties.SetFileName(this.KJ("x-ms-access-tier"));
properties.SetShareName(this.KJ("x-ms-access-tier-change-time"));
properties.SetIsSealed(e("true", this.KJ("x-ms-access-tier-inferred")) == 0);
properties.SetDirectoryName(this.KJ("x-ms-archive-status"));
properties.SetPageToken(this.KJ("Cache-Control"));
properties.SetLastModified(container.L());
properties.SetEtag(this.KJ("Content-Disposition"));
properties.SetContentType(this.KJ("Content-Encoding"));
properties.SetContentEncoding(this.KJ("Content-Language"));
properties.SetContentLength(w(this.KJ("Content-Length")));
properties.SetCacheControl(this.KJ("Content-MD5"));
properties.SetContentLanguage(this.KJ("Content-Type"));
properties.SetContentMd5(this.KJ("x-ms-creation-time"));
properties.SetContentDisposition(this.KJ("ETag"));
properties.SetIsEncrypted(e("locked", this.KJ("x-ms-lease-status")) == 0);
properties.SetIsPending(e("infinite", this.KJ("x-ms-lease-duration")) == 0);
properties.SetRetryCount(ParseLeaseState(this.KJ("x-ms-lease-state")));
properties.SetLeaseState(FormatDate(this.KJ("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
properties.SetLeaseStatus(blob);
properties.SetCopyId(snapshotId);
properties.SetCopyDepth(ParseBlobType(this.KJ("x-ms-blob-type")));
// The sequence number is read only for page blobs (type 1).
if (properties.GetCopyDepth() == 1) {
properties.SetLastOffset(w(this.KJ("x-ms-blob-sequence-number")));
}
}
/// <summary>
/// Appends one FileProperties per Blob element and reports each BlobPrefix. The container name
/// comes from the response, or from the container field when the response does not include it.
/// Child elements are counted from 1.
/// </summary>
private void ParseBlobList() {
TextBuffer containerName = new TextBuffer();
int count;
TextBuffer path;
int index;
FileProperties properties;
int metadataCount, metadataIndex;
if (!m("/EnumerationResults", "ContainerName", containerName)) {
containerName.rD(container);
}
U("/EnumerationResults/Blobs");
count = R();
path = new TextBuffer();
for (index = 1; index <= count; index++) {
i("/EnumerationResults/Blobs", index);
if (b("Blob", K()) == 0) {
path.U(h());
properties = new FileProperties();
properties.SetLastModified(containerName.L());
// Each property element found under the blob's path goes into the same setter ReadBlobProperties
// uses for the matching header. Missing elements keep the defaults left by FileProperties
// construction.
if (A(path.L(), "/Properties/AccessTier")) {
properties.SetFileName(m());
}
if (A(path.L(), "/Properties/AccessTierChangeTime")) {
properties.SetShareName(m());
}
if (A(path.L(), "/Properties/AccessTierInferred")) {
properties.SetIsSealed(w());
}
if (A(path.L(), "/Properties/ArchiveStatus")) {
properties.SetDirectoryName(m());
}
if (A(path.L(), "/Properties/Cache-Control")) {
properties.SetPageToken(m());
}
if (A(path.L(), "/Properties/Content-Disposition")) {
properties.SetEtag(m());
}
if (A(path.L(), "/Properties/Content-Encoding")) {
properties.SetContentType(m());
}
if (A(path.L(), "/Properties/Content-Language")) {
properties.SetContentEncoding(m());
}
if (A(path.L(), "/Properties/Content-Length")) {
properties.SetContentLength(Bv());
}
if (A(path.L(), "/Properties/Content-MD5")) {
properties.SetCacheControl(m());
}
if (A(path.L(), "/Properties/Content-Type")) {
properties.SetContentLanguage(m());
}
if (A(path.L(), "/Properties/Creation-Time")) {
properties.SetContentMd5(m());
}
if (A(path.L(), "/Properties/Etag")) {
properties.SetContentDisposition(m());
}
if (A(path.L(), "/Properties/LeaseStatus")) {
properties.SetIsEncrypted(b("locked", m()) == 0);
}
if (A(path.L(), "/Properties/LeaseDuration")) {
properties.SetIsPending(b("infinite", m()) == 0);
}
if (A(path.L(), "/Properties/LeaseState")) {
properties.SetRetryCount(ParseLeaseState(m()));
}
if (A(path.L(), "/Properties/RemainingRetentionDays")) {
properties.SetStatusCode(Z());
}
if (A(path.L(), "/Properties/Last-Modified")) {
properties.SetLeaseState(FormatDate(m(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
}
if (A(path.L(), "/Name")) {
properties.SetLeaseStatus(m());
}
if (A(path.L(), "/Properties/x-ms-blob-sequence-number")) {
properties.SetLastOffset(Bv());
}
if (A(path.L(), "/Snapshot")) {
properties.SetCopyId(m());
}
if (A(path.L(), "/Deleted")) {
properties.SetIsSnapshot(w());
}
if (A(path.L(), "/Properties/DeletedTime")) {
properties.SetCopyStatus(m());
}
if (A(path.L(), "/Properties/BlobType")) {
properties.SetCopyDepth(ParseBlobType(m()));
}
blobs.Add(properties);
ReportBlobDetails(properties.GetLeaseStatus(), properties.GetLastModified(), properties.GetCopyDepth(), properties.GetCopyId(), properties.GetContentLength(), properties.GetContentLanguage(), properties.GetContentMd5(), properties.GetLeaseState(), properties.GetContentDisposition(), properties.GetIsSnapshot(), properties.GetIsEncrypted(), properties.GetRetryCount());
// path is replaced with the Metadata element's path here. This is safe because the next loop pass
// sets it again before use.
if (listWithMetadata && A(path.L(), "/Metadata") && (R() > 0)) {
path.U(h());
metadataCount = R();
for (metadataIndex = 1; metadataIndex <= metadataCount; metadataIndex++) {
i(path.L(), metadataIndex);
// Entries named x-ms-invalid-name are skipped and not reported.
if (b("x-ms-invalid-name", K()) == 0) {
continue;
}
ReportBlobSummary(properties.GetLastModified(), properties.GetLeaseStatus(), properties.GetCopyId(), K(), m());
}
}
} else if (b("BlobPrefix", K()) == 0) {
L("/EnumerationResults/Blobs", index, "/Name");
// Prefix names are kept only when StorePrefixList is on, but they are always reported to the
// listener.
if (storePrefixList) {
prefixes.L(m());
}
ReportBlobPrefix(m());
}
}
}
/// <summary>
/// Appends one OperationState per container from the listing and reports each one. Metadata is
/// handled as in ParseBlobList, but no blob name or snapshot id is passed.
/// </summary>
private void ParseContainerList() {
U("/EnumerationResults/Containers");
int count = R();
TextBuffer path = new TextBuffer();
for (int index = 1; index <= count; index++) {
i("/EnumerationResults/Containers", index);
path.U(h());
OperationState state = new OperationState();
if (A(path.L(), "/Properties/Etag")) {
state.SetToken(m());
}
if (A(path.L(), "/Properties/HasImmutabilityPolicy")) {
state.SetHasMore(w());
}
if (A(path.L(), "/Properties/HasLegalHold")) {
state.SetIsComplete(w());
}
if (A(path.L(), "/Properties/LeaseStatus")) {
state.SetIsAborted(b("locked", m()) == 0);
}
if (A(path.L(), "/Properties/LeaseDuration")) {
state.SetIsStarted(b("infinite", m()) == 0);
}
if (A(path.L(), "/Properties/LeaseState")) {
state.SetErrorCode(ParseLeaseState(m()));
}
if (A(path.L(), "/Properties/Last-Modified")) {
state.SetNextToken(FormatDate(m(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
}
if (A(path.L(), "/Name")) {
state.SetCursor(m());
}
if (A(path.L(), "/Properties/PublicAccess")) {
// PublicAccess text becomes 0, 1 or 2 through ParsePublicAccess.
state.SetProgressPercent(ParsePublicAccess(m()));
}
containers.Add(state);
ReportContainerListed(state.GetCursor(), state.GetNextToken(), state.GetToken(), state.GetIsAborted(), state.GetErrorCode());
if (listWithMetadata && A(path.L(), "/Metadata") && (R() > 0)) {
path.U(h());
int metadataCount = R();
for (int metadataIndex = 1; metadataIndex <= metadataCount; metadataIndex++) {
i(path.L(), metadataIndex);
if (b("x-ms-invalid-name", K()) == 0) {
continue;
}
ReportBlobSummary(state.GetCursor(), "", "", K(), m());
}
}
}
}
/// <summary>
/// Overwrites all four copy fields from the latest response, so values from an earlier copy do not
/// remain after a request that returns new ones.
/// </summary>
private void ReadCopyHeaders() {
copyId.U(this.KJ("x-ms-copy-id"));
copyProgress.U(this.KJ("x-ms-copy-progress"));
copyStatus.U(this.KJ("x-ms-copy-status"));
copyStatusDescription.U(this.KJ("x-ms-copy-status-description"));
}
/// <summary>
/// Collects only response headers carrying the x-ms-meta- prefix into entries. 10 is the length of
/// "x-ms-meta-".
/// </summary>
private void ReadMetadataHeaders(ObjectList entries) {
TextBuffer headerName = new TextBuffer();
ObjectList headers = Sw();
for (int index = 0; index < headers.Count; index++) {
HeaderItem header = (HeaderItem) headers[index];
headerName.U(header.S());
if (headerName.re("x-ms-meta-")) {
headerName.rL(10);
MetadataEntry entry = new MetadataEntry();
entry.v(headerName.L());
entry.S(header.P());
entries.Add(entry);
}
}
}
/// <summary>
/// Uploads one block. When data is null, the body comes from uploadStream through UploadData
/// without the temp-file step. encodedId is a buffer from the caller that holds the id as sent.
/// </summary>
private void PutBlock(string blob, string blockId, TextBuffer encodedId, UploadStream data) {
TextBuffer url = new TextBuffer();
BuildUrl(container.L(), blob, url);
ri("comp", "block");
encodedId.i();
if (encodeBlockIds) {
encodedId.re(blockId, T(blockId));
} else {
encodedId.U(blockId);
}
ri("blockid", encodedId.L());
D("x-ms-lease-id", leaseId.L());
if (data != null) {
SendRequest(url.L(), 5, data.U(), data.c(), false);
} else {
UploadData(url.L(), false);
}
// The raw id is recorded as Uncommitted (type 1); PutBlockList encodes it at commit if
// encodeBlockIds is set.
if (autoAddBlocks) {
AddBlockListItem(blockId, 1);
}
}
private void UploadData(string url, bool allowTransform) {
Z();
TextBuffer tempFile = new TextBuffer();
bool usedTempFile = false;
long dataSize = KM(uploadStream);
// When allowed, the upload data is first written to a temp file and its size re-measured from that
// file. The finally block deletes that file and runs ib() even if sending fails.
if (allowTransform && ((dataSize > 0L) || (erh != null)) && D()) {
this.KO(tempFile);
L(tempFile.L(), true, uploadStream, erh);
usedTempFile = true;
dataSize = Kv(tempFile.L());
}
bool inMemory = Ki(tempFile.L());
try {
KE(dataSize);
if (inMemory) {
SendRequest(url, 5, uploadStream.U(), uploadStream.c(), false);
} else {
// For the non-buffered path, the signer is given the size up front because the body is not passed
// to SendRequest here.
signer.w(dataSize);
X(url, 5, "");
}
} finally {
ib();
if (usedTempFile) {
KB(tempFile.L());
}
}
}
/// <summary>
/// Sends the data as blocks through WriteStream and then commits them with PutBlockList(blob, "").
/// The l flag keeps SendRequest and PutBlockList from running iA() between blocks.
/// </summary>
private void UploadInBlocks(string blob, long dataSize) {
TextBuffer tempFile = new TextBuffer();
bool usedTempFile = false;
bool previousSendMetadata = sendMetadataOnPutBlockList;
bool previousEncodeBlockIds = encodeBlockIds;
try {
this.l = true;
iA();
if (base.B < dataSize) {
// A fresh upload (nothing sent yet) starts with an empty block list; a continued one keeps the
// blocks already recorded.
if (base.B == 0L) {
blockList.Clear();
}
if (((dataSize > 0L) || (erh != null)) && D()) {
this.KO(tempFile);
L(tempFile.L(), true, uploadStream, erh);
usedTempFile = true;
dataSize = Kv(tempFile.L());
}
currentBlobName.U(blob);
R(dataSize, uploadStream, tempFile.L());
}
// For the commit, SendMetadata controls metadata and ids are encoded, as WriteStream requires.
// Both settings are restored in finally.
sendMetadataOnPutBlockList = sendMetadata;
encodeBlockIds = true;
PutBlockList(blob, "");
// Reset only after a successful commit. If anything throws, B keeps the bytes already sent, and
// the next CreateBlob takes its B > 0 branch to continue.
base.B = 0L;
} finally {
sendMetadataOnPutBlockList = previousSendMetadata;
encodeBlockIds = previousEncodeBlockIds;
this.l = false;
currentBlobName.i();
if (usedTempFile) {
KB(tempFile.L());
}
ResetOutput();
}
}
/// <summary>
/// Throws 604 when the container field is empty; used by every blob- and container-level operation
/// except CopyBlob with a source URL.
/// </summary>
private void RequireContainer() {
if (container.K() == 0) {
throw new InteropException(604, "The Container property must be set before calling this method.");
}
}
/// <summary>
/// Called for each chunk of a block upload. It forces automatic adding and id encoding so every
/// chunk is recorded for the final commit, then restores the caller's settings.
/// </summary>
protected internal override void WriteStream(UploadStream data, long offset) {
bool previousAutoAddBlocks = autoAddBlocks;
bool previousEncodeBlockIds = encodeBlockIds;
autoAddBlocks = encodeBlockIds = true;
TextBuffer blockId;
try {
blockId = new TextBuffer();
KC(blockId);
PutBlock(currentBlobName.L(), blockId.L(), ern, data);
// Advances the sent-byte counter by the same length PutBlock passed to SendRequest, which is what
// lets UploadInBlocks tell how far the upload got.
base.B += data.c();
} finally {
autoAddBlocks = previousAutoAddBlocks;
encodeBlockIds = previousEncodeBlockIds;
}
}
private void AddExtraQueryParams(bool skipExisting) {
for (int index = 0; index < extraQueryParams.Count; index++) {
HttpHeader param = (HttpHeader) extraQueryParams[index];
// With skipExisting, a parameter whose name is already queued is not added again; SendRequest
// passes false, so every extra parameter is added.
if (skipExisting && re(G, param.L())) {
continue;
}
ri(param.L(), param.m());
}
}
/// <summary>
/// Anything up to and including a "?" in the stored signature is dropped, so values with or without
/// a leading "?" give the same result. The token is then joined with "?" or "&amp;", depending on
/// whether the URL already has a query.
/// </summary>
private void AppendSasToken(TextBuffer url) {
TextBuffer token;
int position;
if (T(GetSharedAccessSignature()) > 0) {
token = new TextBuffer();
token.U(GetSharedAccessSignature());
position = token.rU('?');
if (position > -1) {
token.rL(position + 1);
}
position = url.rU('?');
if (position == -1) {
url.L("?");
} else {
url.L("&");
}
url.L(token.L());
}
}
/// <summary>
/// Moves any query in url into the queued parameter list and rebuilds the whole query from that
/// list in the order the parameters were queued. The first parameter gets "?" and the rest "&amp;".
/// </summary>
private void BuildQueryString(string url, TextBuffer result) {
result.U(url);
result.w();
int queryStart = result.rU('?');
if (queryStart > -1) {
StringList pairs = new StringList();
Yw(result.fw(queryStart + 1), "&", pairs);
result.m(0, queryStart);
TextBuffer name = new TextBuffer();
TextBuffer value = new TextBuffer();
for (int index = 0; index < pairs.L(); index++) {
name.U(pairs.D(index));
int equalsPos = name.rU('=');
// For example, "a=1" is queued as a with value 1; "b" (no "=") keeps its name with an empty value;
// a pair starting with "=" is dropped.
if ((equalsPos < 0) || (equalsPos >= (name.K() - 1))) {
value.i();
} else if (equalsPos > 0) {
value.U(name.fw(equalsPos + 1));
value.D();
name.m(0, equalsPos);
}
else {
continue;
}
ri(name.L(), value.L());
}
}
for (int paramIndex = 0; paramIndex < G.Count; paramIndex++) {
HttpHeader param = (HttpHeader) G[paramIndex];
result.S(paramIndex > 0 ? '&' : '?');
result.fS(param.L());
result.S('=');
result.fS(param.m());
}
}
/// <summary>
/// Adds x-ms-version and then parses extraHeaders line by line. A line with a colon starts a new
/// header; a line without one is joined with a space onto the previous header. Lines before the
/// first header are ignored.
/// </summary>
private void BuildHeaders() {
TextBuffer line = new TextBuffer();
A("x-ms-version", apiVersion.L());
LineReader reader = new LineReader();
HeaderEntry2 header = null;
reader.L(extraHeaders.L(), "\r\n");
reader.L(true);
while (reader.K()) {
line.U(reader.m());
int colonPos = line.rU(':');
if (colonPos >= 0) {
header = new HeaderEntry2();
header.Nq(line.L(), colonPos);
line.fy(colonPos + 1);
line.e();
header.A(line.L());
eri.Add(header);
}
else if (header != null) {
line.e();
header.X(" ");
header.X(line.L());
}
}
}
/// <summary>
/// Precedence: authorizationValue first, then a value from the logger, and only then a shared-key
/// signature computed from the verb, the full URL, the queued query parameters and the queued
/// headers.
/// </summary>
private void SignRequest(int method, string url) {
TextBuffer verb, authorization;
if (authorizationValue.K() == 0) {
if (T(logger.h()) > 0) {
base.HG(logger.h());
} else {
verb = new TextBuffer();
authorization = new TextBuffer();
L(method, verb);
signer.c(accountName.L(), accountKey.L());
signer.R(verb.L(), url, G, eri, authorization);
base.HG(authorization.L());
}
} else {
base.HG(authorizationValue.L());
}
}
/// <summary>
/// Writes the queued headers as "Name: value" lines ending in CRLF.
/// </summary>
private void FlattenHeaders() {
TextBuffer headers = new TextBuffer();
for (int index = 0; index < eri.Count; index++) {
HttpHeader header = (HttpHeader) eri[index];
headers.L(header.L());
headers.L(": ");
headers.L(header.m());
headers.L("\r\n");
}
base.Hk(headers.L());
}
/// <summary>
/// A negative length means the whole data array. The order matters: query parameters and headers
/// must be complete before SignRequest, because the signer reads both lists, and the content length
/// is given to the signer before signing.
/// </summary>
protected internal override void SendRequest(string url, int method, byte[] data, int length, bool flag) {
TextBuffer fullUrl;
if (length < 0) {
length = data.Length;
}
if (logger.b() && logger.A() && (authorizationValue.K() == 0) && (accountKey.K() == 0)) {
logger.m(false);
base.HG(logger.h());
}
try {
fullUrl = new TextBuffer();
AddExtraQueryParams(false);
BuildQueryString(url, fullUrl);
BuildHeaders();
if (length > 0) {
signer.w(length);
}
SignRequest(method, fullUrl.L());
FlattenHeaders();
base.tK(fullUrl.L());
i(data, 0, length);
U(method, flag);
} finally {
// While a block upload is running (l set), iA() is left out so state is kept between blocks.
// ResetOutput always runs, even on failure.
if (!this.l) {
iA();
}
@if();
ResetOutput();
}
}
/// <summary>
/// Also clears the four per-request values set on the base class, including the authorization
/// value, so none of them carries over to the next request.
/// </summary>
protected internal override void ResetOutput() {
base.ResetOutput();
base.HG("");
base.HV("");
base.Hk("");
base.HM("");
}
/// <summary>
/// Does nothing when the response has no x-ms-error-code. Otherwise it throws 603 for
/// AuthenticationFailed and 600 for other codes. For example, code BlobNotFound gives 600 with
/// "Server Error [BlobNotFound]: " and the response body. Failures while reading the body are
/// ignored.
/// </summary>
protected internal override void ThrowOnServerError() {
string errorCode = KJ("x-ms-error-code");
TextBuffer message;
if (T(errorCode) <= 0) {
return;
}
message = new TextBuffer();
try {
message.S("Server Error [%s]: ", errorCode);
message.L(BS(SL()));
} catch (System.Exception) {
}
if (message.K() <= 0) {
return;
}
if (message.fL("AuthenticationFailed")) {
throw new InteropException(603, message.L());
}
throw new InteropException(600, message.L());
}
/// <summary>
/// Reads an XML error body. If parsing or the /Error/Code lookup throws, the method returns without
/// raising anything. Message, Reason, HeaderName and QueryParameterName are appended when present,
/// and the error code is chosen the same way as in ThrowOnServerError.
/// </summary>
protected internal override void ParseErrorResponse(TextBuffer response) {
TextBuffer message = new TextBuffer();
this.S();
try {
this.W.j(response.L());
this.W.bb();
U("/Error/Code");
message.S("Server Error [%s]", m());
if (y("/Error/Message")) {
message.L(": ");
message.L(m());
}
if (y("/Error/Reason")) {
message.L(" (Reason: ");
message.L(m());
message.S(')');
}
if (y("/Error/HeaderName")) {
message.L(" (HeaderName: ");
message.L(m());
message.S(')');
}
if (y("/Error/QueryParameterName")) {
message.L(" (QueryParameterName: ");
message.L(m());
message.S(')');
}
} catch (System.Exception) {
return;
}
if (message.fL("AuthenticationFailed")) {
throw new InteropException(603, message.L());
}
throw new InteropException(600, message.L());
}
/// <summary>
/// Each Report method forwards only when the owner implemented IBlobListener; otherwise the call is
/// ignored.
/// </summary>
public void ReportBlobDetails(string blobName, string containerName, int blobType, string snapshotId, long contentLength, string contentType, string creationTime, string lastModified, string etag, bool isDeleted, bool isLeased, int leaseState) {
if (listener != null) {
listener.ReportBlobDetails(blobName, containerName, blobType, snapshotId, contentLength, contentType, creationTime, lastModified, etag, isDeleted, isLeased, leaseState);
}
}
public void ReportBlockRange(string blockId, int size, int blockListType) {
if (listener != null) {
listener.ReportBlockRange(blockId, size, blockListType);
}
}
public void ReportContainerListed(string containerName, string lastModified, string etag, bool isLeased, int leaseState) {
if (listener != null) {
listener.ReportContainerListed(containerName, lastModified, etag, isLeased, leaseState);
}
}
public override void ReportPageRanges(int offset, int length, bool[] cleared) {
if (listener != null) {
listener.ReportPageRanges(offset, length, cleared);
}
}
public void ReportBlobSummary(string containerName, string blobName, string snapshotId, string metadataName, string metadataValue) {
if (listener != null) {
listener.ReportBlobSummary(containerName, blobName, snapshotId, metadataName, metadataValue);
}
}
public void ReportBlobPrefix(string prefixName) {
if (listener != null) {
listener.ReportBlobPrefix(prefixName);
}
}
}
}
