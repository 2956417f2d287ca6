/*
 * Drives a Backblaze B2 account over its v2 API: q authorizes with the key id and key, and stores
 * the returned apiUrl, downloadUrl and token in fields that every other operation reads. Bucket,
 * file and part calls follow one path: EnsureAuthorized, BuildApiUrl, a request, then JSON parsing
 * into the buckets, files or parts lists, with each item also forwarded to the owner when it
 * implements AIO. X uploads in one request unless the source is larger than y; larger sources go
 * through UploadLargeFile, which starts a large file, sends numbered parts through dJ and
 * UploadPart, and then finishes it. authMode records which token the next request uses, so xJ can
 * map token errors to codes 700, 701 or 702 and clear only that token.
 */
using System;

namespace belmelia
{
internal class AIT : AII ,AIO ,QJz ,HF
{
    #region Fields
    /// <summary>
    /// When true, ParseBuckets and ParseFiles also walk each item's bucketInfo or fileInfo entries
    /// and raise TJ for them.
    /// </summary>
    private bool listWithMetadata;

    /// <summary>
    /// -1 means no limit is set; SetMaxAppKeyResults accepts only -1 or 1 to 10000.
    /// </summary>
    private int maxAppKeyResults;
    private int maxPartResults;
    /// <summary>
    /// Sent as maxFileCount by ListFiles only when it is not -1.
    /// </summary>
    private int maxResults;

    private bool sendMetadataOnCopy;
    /// <summary>
    /// SimpleUploadLimit in bytes. -1 turns off the switch to a large-file upload in X;
    /// ParseAuthorization sets it to twice the recommended part size.
    /// </summary>
    protected internal long y;
    /// <summary>
    /// Number of the next part to send. It is 0 when no large upload is in progress, and j then
    /// returns an empty state.
    /// </summary>
    private int partNumber;
    private AIH account = new AIH();
    private AFx apps = new AFx();
    private AFx buckets = new AFx();
    private AFx files = new AFx();
    private AFx metadata = new AFx();
    private AFx copyMetadata = new AFx();
    private AFx queryParams = new AFx();
    /// <summary>
    /// 0 uses authToken, -1 is set during authorization, 1 a download token, 2 an upload URL token,
    /// 3 a part upload token. HB puts it back to 0 after each request, so callers set it just
    /// before the request it applies to.
    /// </summary>
    private int authMode;
    /// <summary>
    /// Raised when a key or key id that was already set is replaced by a different value. It makes
    /// the next ParseAuthorization overwrite emu and y even if FragmentSize was set by hand.
    /// </summary>
    private bool credentialsChanged;
    /// <summary>
    /// True only while dJ retries a part; HB then clears just the header and query lists instead of
    /// calling base.HB.
    /// </summary>
    private bool retryingPart;
    /// <summary>
    /// Mode of the last ListFiles call; the paging markers are resumed only when the same mode runs
    /// again.
    /// </summary>
    private int lastListMode;

    private dOA apiUrl = new dOA();
    private dOA keyName = new dOA();
    private dOA applicationKey = new dOA();
    private dOA applicationKeyId = new dOA();
    private dOA clientModifiedTime = new dOA();
    private dOA contentType = new dOA();
    private dOA delimiter = new dOA();
    private dOA downloadAuthToken = new dOA();
    private dOA downloadUrl = new dOA();
    private IWH content = new IWH();
    /// <summary>
    /// Paging marker shared by modes 0 and 1 of ListFiles.
    /// </summary>
    private dOA nextMarker = new dOA();
    private dOA ifRevision = new dOA();
    private dOA keyPrefix = new dOA();
    private dOA prefix = new dOA();
    private dOA customHeaders = new dOA();
    /// <summary>
    /// Holds the next file name, optionally followed by "&lt;#[|]#&gt;" and the next file id, as
    /// ListFiles mode 2 writes and reads it.
    /// </summary>
    private dOA nextVersionMarker = new dOA();
    private dOA partUploadToken = new dOA();
    private dOA largeFileId = new dOA();
    private dOA partUploadUrl = new dOA();
    private AIO listener = null;
    private dOA authToken = new dOA();


    #endregion Fields

#region Construction/Initialization/Destruction

    /// <summary>
    /// An owner that implements AIO becomes the listener for every event this class raises; any
    /// other owner gets none.
    /// </summary>
    public AIT(object owner, object context) : base(owner, context)
{
if (owner is AIO) {
listener = (AIO)owner;
}
Reset();
}

private void Reset()
{
credentialsChanged = false;
authMode = 0;
// emu of -1 means no fragment size is chosen yet, so ParseAuthorization fills it from the server's
// recommended part size.
emu = -1;
lastListMode = -1;
listWithMetadata = false;
maxAppKeyResults = -1;
maxPartResults = -1;
maxResults = -1;
partNumber = 0;
enj = true;
sendMetadataOnCopy = false;
y = -1L;
retryingPart = false;
account.c();
apiUrl.G();
keyName.G();
apps.Clear();
applicationKey.G();
applicationKeyId.G();
authToken.G();
partUploadToken.G();
largeFileId.G();
partUploadUrl.G();
buckets.Clear();
clientModifiedTime.G();
contentType.G();
delimiter.G();
downloadAuthToken.G();
downloadUrl.G();
content.e();
nextMarker.G();
files.Clear();
ifRevision.G();
metadata.Clear();
keyPrefix.G();
copyMetadata.Clear();
prefix.G();
queryParams.Clear();
customHeaders.G();
nextVersionMarker.G();
}
#endregion Construction/Initialization/Destruction

public void s(string key)
{
// The first assignment does not count as a change; only replacing a set key with a different one
// does.
if (applicationKey.e() > 0 && !applicationKey.mh(key)) {
credentialsChanged = true;
}
applicationKey.s(key);
}

public void h(string keyId)
{
if (applicationKeyId.e() > 0 && !applicationKeyId.mh(keyId)) {
credentialsChanged = true;
}
applicationKeyId.s(keyId);
}

public AFx r()
{
AFx result = buckets;
return result;
}

public void A(string value)
{
delimiter.s(value);
}

public string c()
{
string marker = nextMarker.D();
return marker;
}

public void i(string marker)
{
nextMarker.s(marker);
}

public AFx n()
{
AFx result = files;
return result;
}

    public override int HO()
{
int fragmentSize = emu;
return fragmentSize;
}

public override void xC(int fragmentSize)
{
// The lower bound rejects, for example, 4194304 with code 202, while 5242880 is accepted.
if (fragmentSize < 5242880 || fragmentSize > int.MaxValue) {
throw new dWA(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
}
emu = fragmentSize;
}

private int GetMaxAppKeyResults()
{
int value = maxAppKeyResults;
return value;
}

private void SetMaxAppKeyResults(int value)
{
// For example 0 or -5 throw, -1 clears the limit and 10000 is the largest accepted.
if ((value != -1 && value < 1) || value > 10000) {
throw new dWA(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
}
maxAppKeyResults = value;
}

private int GetMaxPartResults()
{
int value = maxPartResults;
return value;
}

private void SetMaxPartResults(int value)
{
if ((value != -1 && value < 1) || value > 1000) {
throw new dWA(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
}
maxPartResults = value;
}

private int GetMaxResults()
{
int value = maxResults;
return value;
}

private void SetMaxResults(int value)
{
if ((value != -1 && value < 1) || value > 10000) {
throw new dWA(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
}
maxResults = value;
}

public string D()
{
string value = prefix.D();
return value;
}

public void p(string value)
{
prefix.s(value);
}

/// <summary>
/// Produces the ResumableUploadState: the large file id and next part number, plus the part upload
/// URL and token when both are set. With id "abc", part 3 and no URL, the result is
/// "abc&lt;#[|]#&gt;3".
/// </summary>
public string j()
{
string state;
if (partNumber <= 0 || largeFileId.e() == 0) {
state = "";
} else {
R.mq(largeFileId);
R.h("<#[|]#>");
R.F(partNumber);
if (partUploadUrl.e() > 0 && partUploadToken.e() > 0) {
R.h("<#[|]#>");
R.h(partUploadUrl.D());
R.h("<#[|]#>");
R.h(partUploadToken.D());
}
state = R.D();
}
return state;
}

public void L(string state)
{
IWQ parts = new IWQ();
G(state, "<#[|]#>", parts);
// Only the two-field and four-field forms written by j are accepted.
if (!(parts.h() == 2 || parts.h() == 4)) {
throw new dWA(202, "Invalid ResumableUploadState value.");
}
largeFileId.s(parts.k(0));
partNumber = parts.o(1);
if (!(partNumber > 0)) {
throw new dWA(202, "Invalid ResumableUploadState value.");
}
// With two fields the stored part URL and token are left as they were.
if (parts.h() == 4) {
partUploadUrl.s(parts.k(2));
partUploadToken.s(parts.k(3));
}
}

public long w()
{
long limit = y;
return limit;
}

public void X(long limit)
{
// Any value of -1 or more is accepted, and -1 switches the large-file path off.
if (!(limit >= -1L)) {
throw new dWA(202, "Invalid SimpleUploadLimit value.");
}
y = limit;
}

public string L()
{
string marker = nextVersionMarker.D();
return marker;
}

public override void xW()
{
base.xW();
Reset();
}

protected internal override string lS(IMe config)
{
// Each key has a read branch that returns the current value as text and a write branch that stores
// or validates the new one; write branches fall through to return an empty string.
if (config.i("APIURL") || config.i("URL")) {
if (config.D()) {
return apiUrl.D();
}
apiUrl.s(config.o());
} else if (config.i("APIVersion") && config.D()) {
return "v2";
} else if (config.i("ClientModifiedTime")) {
if (config.D()) {
return clientModifiedTime.D();
}
clientModifiedTime.s(config.o());
} else if (config.i("DownloadAuthToken")) {
if (config.D()) {
return downloadAuthToken.D();
}
downloadAuthToken.s(config.o());
} else if (config.i("DownloadURL")) {
if (config.D()) {
return downloadUrl.D();
}
downloadUrl.s(config.o());
} else if (config.i("FragmentSize")) {
if (config.D()) {
return HO().ToString();
}
xC(config.w());
} else if (config.i("IfRevision")) {
if (config.D()) {
return ifRevision.D();
}
ifRevision.s(config.o());
} else if (config.i("ListWithMetadata")) {
if (config.D()) {
return listWithMetadata ? "True" : "False";
}
listWithMetadata = config.M();
} else if (config.i("MaxAppKeyResults")) {
if (config.D()) {
return GetMaxAppKeyResults().ToString();
}
SetMaxAppKeyResults(config.w());
} else if (config.i("MaxPartResults")) {
if (config.D()) {
return GetMaxPartResults().ToString();
}
SetMaxPartResults(config.w());
} else if (config.i("MaxResults")) {
if (config.D()) {
return GetMaxResults().ToString();
}
SetMaxResults(config.w());
} else if (config.i("ResumableUploadState")) {
if (config.D()) {
return j();
}
L(config.o());
} else if (config.i("SendMetadataOnCopy")) {
if (config.D()) {
return sendMetadataOnCopy ? "True" : "False";
}
sendMetadataOnCopy = config.M();
} else if (config.i("SimpleUploadLimit")) {
if (config.D()) {
return w().ToString();
}
// Goes through X, so a value below -1 throws the same error as setting the property directly.
X(config.V());
} else {
return base.lS(config);
}
return "";
}

public void w(string fileId)
{
EnsureAuthorized();
p(fileId, "MultipartFileId must be specified when calling this method.", true);
dOA url = new dOA();
BuildApiUrl("b2_cancel_large_file", url);
((AdT)this).k("fileId", fileId);
L(url.D(), 1, "");
}

public void q()
{
ac(applicationKeyId.D(), "The ApplicationKeyId property must be set before calling this method.");
ac(applicationKey.D(), "The ApplicationKey property must be set before calling this method.");
// authMode -1 keeps ff from adding the old authToken, and makes xJ report a token error as 700
// without clearing anything.
aw(0);
KK(applicationKeyId.D());
Kx(applicationKey.D());
authMode = -1;
L("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
// Authorization only succeeds once ParseAuthorization has found apiUrl and downloadUrl in the
// response.
ParseAuthorization();
}

public void k(string fileId)
{
EnsureAuthorized();
p(fileId, "MultipartFileId must be specified when calling this method.", true);
// enf stays true across all the requests so that ff skips its own fM call after each one; finally
// clears it and calls HB.
try {
enf = true;
fM();
AFx parts = new AFx();
R.G();
// Pages of up to 1000 parts are collected until R, the next-part marker, comes back empty.
do {
ListParts(fileId, 1000, false, parts, R);
} while ( R.e() > 0 );
dOA url = new dOA();
BuildApiUrl("b2_finish_large_file", url);
base.n();
S.NX();
w("fileId", fileId);
S.Bp("partSha1Array");
S.Ns();
AId part = null;
// The SHA-1 of each part is written in the order the listing returned the parts.
for ( int index = 0; index < parts.Count; index++ ) {
part = (AId)parts[index];
S.u(part.w(), 2);
}
S.NL();
S.NF();
L(url.D(), 2, S.F());
}
finally {
enf = false;
HB();
}
}

public string Y(string srcFileId, string destBucketId, string destFileName)
{
EnsureAuthorized();
p(srcFileId, "SrcFileId must be specified when calling this method.", true);
p(destFileName, "DestFileName must be specified when calling this method.", true);
dOA url = new dOA();
BuildApiUrl("b2_copy_file", url);
base.n();
S.NX();
w("sourceFileId", srcFileId);
n("destinationBucketId", destBucketId, 2);
w("fileName", destFileName);
n("range", emy.D(), 2);
// Metadata is replaced only when SendMetadataOnCopy is on and there is a content type, modified
// time or metadata to send; otherwise the source's metadata is copied.
if (sendMetadataOnCopy && (contentType.e() > 0 || clientModifiedTime.e() > 0 || metadata.Count > 0)) {
w("metadataDirective", "REPLACE");
w("contentType", contentType.e() > 0 ? contentType.D() : "b2/x-auto");
WriteFileInfo("fileInfo", false);
} else {
w("metadataDirective", "COPY");
}
S.NF();
L(url.D(), 2, S.F());
X("/json/fileId");
string newFileId = k();
return newFileId;
}

public string i(string bucketName, string bucketType)
{
EnsureAuthorized();
p(bucketName, "BucketName must be specified when calling this method.", true);
// An empty bucket type falls back to allPrivate.
if (((Adv)this).D(bucketType) == 0) {
bucketType = "allPrivate";
}
dOA url = new dOA();
BuildApiUrl("b2_create_bucket", url);
base.n();
S.NX();
w("accountId", account.b());
w("bucketName", bucketName);
w("bucketType", bucketType);
WriteFileInfo("bucketInfo", false);
S.NF();
L(url.D(), 2, S.F());
X("/json/bucketId");
string bucketId = k();
return bucketId;
}

public void u(string bucketId)
{
EnsureAuthorized();
p(bucketId, "BucketId must be specified when calling this method.", true);
dOA url = new dOA();
BuildApiUrl("b2_delete_bucket", url);
((AdT)this).k("accountId", account.b());
((AdT)this).k("bucketId", bucketId);
L(url.D(), 1, "");
}

public void b(string bucketId, string fileName)
{
EnsureAuthorized();
p(bucketId, "BucketId must be specified when calling this method.", true);
p(fileName, "FileName must be specified when calling this method.", true);
try {
enf = true;
fM();
IWQ fileIds = new IWQ();
dOA url = new dOA();
// Every version id whose name exactly matches fileName is collected first, then each is deleted
// starting from the last one collected.
ListFileVersionIds(bucketId, fileName, fileIds);
BuildApiUrl("b2_delete_file_version", url);
for ( int index = fileIds.h() - 1; index >= 0; index-- ) {
((AdT)this).k("fileName", fileName);
((AdT)this).k("fileId", fileIds.k(index));
L(url.D(), 1, "");
}
}
finally {
enf = false;
HB();
}
}

public void Z(string fileId)
{
EnsureAuthorized();
p(fileId, "FileId must be specified when calling this method.", true);
try {
enf = true;
fM();
AIQ info = new AIQ();
dOA url = new dOA();
// The file name is looked up first because the delete request needs both name and id.
GetFileInfo(fileId, info);
BuildApiUrl("b2_delete_file_version", url);
((AdT)this).k("fileName", info.p());
((AdT)this).k("fileId", fileId);
L(url.D(), 1, "");
}
finally {
enf = false;
HB();
}
}

public void L(string bucketName, string fileName)
{
// Without an API token: a DownloadAuthToken needs a DownloadURL; a DownloadURL alone needs a key
// or key id and then authorizes; with neither set it authorizes. With both set it downloads
// without authorizing.
if (authToken.e() == 0) {
if (downloadAuthToken.e() > 0 && downloadUrl.e() == 0) {
throw new dWA(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
}
if (downloadAuthToken.e() == 0 && downloadUrl.e() > 0) {
if (applicationKeyId.e() == 0 && applicationKey.e() == 0) {
throw new dWA(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
}
// Authorizing replaces downloadUrl with the one from the server's response.
q();
}
if (downloadAuthToken.e() == 0 && downloadUrl.e() == 0) {
q();
}
} else if (downloadUrl.e() == 0) {
throw new dWA(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
}
p(bucketName, "BucketName must be specified when calling this method.", true);
p(fileName, "FileName must be specified when calling this method.", true);
dOA url = new dOA();
url.s(downloadUrl.D());
url.h("/file/");
url.Tr(bucketName);
url.q('/');
url.Tr(fileName);
// authMode 1 makes a token error on this download raise 701 instead of clearing authToken.
if (downloadAuthToken.e() > 0) {
authMode = 1;
}
Download(url.D(), downloadAuthToken.e() > 0 ? downloadAuthToken.D() : authToken.D());
}

public void Z()
{
EnsureAuthorized();
dOA url = new dOA();
BuildApiUrl("b2_list_buckets", url);
((AdT)this).k("accountId", account.b());
// Adds account.h() as bucketId through r.
r("bucketId", account.h());
L(url.D(), 1, "");
buckets.Clear();
ParseBuckets(listWithMetadata, false);
}

public void Bs(string bucketId)
{
EnsureAuthorized();
p(bucketId, "BucketId must be specified when calling this method.", true);
ListFiles(0, bucketId);
}

public void Bh(string bucketId)
{
EnsureAuthorized();
p(bucketId, "BucketId must be specified when calling this method.", true);
ListFiles(2, bucketId);
}

public string Y(string bucketId, string fileName)
{
EnsureAuthorized();
p(bucketId, "BucketId must be specified when calling this method.", true);
p(fileName, "FileName must be specified when calling this method.", true);
dOA url = new dOA();
BuildApiUrl("b2_start_large_file", url);
base.n();
S.NX();
w("bucketId", bucketId);
w("fileName", fileName);
w("contentType", contentType.e() > 0 ? contentType.D() : "b2/x-auto");
WriteFileInfo("fileInfo", false);
S.NF();
L(url.D(), 2, S.F());
X("/json/fileId");
string fileId = k();
return fileId;
}

public string X(string bucketId, string fileName)
{
EnsureAuthorized();
p(bucketId, "BucketId must be specified when calling this method.", true);
p(fileName, "FileName must be specified when calling this method.", true);
// Example: with a recommended part size of 100000000, y is 200000000, so a 250000000-byte source
// takes the large-file path.
if (y != -1L) {
fk();
long size = wm(content);
if (size > y) {
return UploadLargeFile(bucketId, fileName, size);
}
}
try {
enf = true;
fM();
dOA uploadUrl = new dOA();
dOA uploadToken = new dOA();
dOA encoded = new dOA();
GetUploadUrl(bucketId, false, uploadUrl, uploadToken);
encoded.Tr(fileName);
// The file name goes through Tr before it is sent as the X-Bz-File-Name header.
V("X-Bz-File-Name", encoded.D());
Kl(contentType.e() > 0 ? contentType.D() : "b2/x-auto");
o("X-Bz-Info-src_last_modified_millis", clientModifiedTime.D());
AIA entry = null;
for ( int index = 0; index < metadata.Count; index++ ) {
entry = (AIA)metadata[index];
// Each metadata entry becomes its own X-Bz-Info- header, with its value passed through Tr.
R.s("X-Bz-Info-");
R.h(entry.A());
encoded.G();
encoded.Tr(entry.r());
V(R.D(), encoded.D());
}
// authMode 2 makes a token error on this upload raise 702.
authMode = 2;
UploadFile(uploadUrl.D(), uploadToken.D(), true);
}
finally {
enf = false;
HB();
}
X("/json/fileId");
string fileId = k();
return fileId;
}

private void WriteFileInfo(string name, bool always)
{
// The modified time is written only for the object named fileInfo, not for bucketInfo.
bool writeModifiedTime = ((Adv)this).s("fileInfo", name) == 0 && clientModifiedTime.e() > 0;
// With nothing to write and always false, the whole object is left out; every shown caller passes
// false.
if (!always && metadata.Count == 0 && !writeModifiedTime) {
return;
}
S.Bp(name);
S.NX();
if (writeModifiedTime) {
w("src_last_modified_millis", clientModifiedTime.D());
}
AIA entry = null;
for ( int index = 0; index < metadata.Count; index++ ) {
entry = (AIA)metadata[index];
w(entry.A(), entry.r());
}
S.NF();
}

private void EnsureAuthorized()
{
// xJ clears authToken on a token error in mode 0, so the next call here authorizes again.
if (authToken.e() == 0) {
q();
}
}

private void BuildApiUrl(string method, dOA url)
{
// The URL is apiUrl plus "/b2api/v2/" plus the method name.
url.s(apiUrl.D());
url.h("/b2api/");
url.h("v2");
url.q('/');
url.h(method);
}

private void Download(string url, string token)
{
wE(R);
o("Range", R.D());
try {
wQ(true);
wg(true);
KH(token);
q(url, 1, "", false);
}
finally {
fD();
}
b(content, true);
}

/// <summary>
/// Returns true if the mode 3 request on the download URL completes and false on any dWA; it never
/// authorizes first.
/// </summary>
protected internal bool p(string bucketName, string fileName)
{
dOA url = new dOA();
url.s(downloadUrl.D());
url.h("/file/");
url.Tr(bucketName);
url.q('/');
url.Tr(fileName);
try {
L(url.D(), 3, "");
return true;
}
catch (dWA) {
}
return false;
}

private void ComputeSha1(string path, IWH data, dOA hash)
{
F("sha1", path, data, content, false, false, hash);
}

private void GetFileInfo(string fileId, AIQ info)
{
dOA url = new dOA();
BuildApiUrl("b2_get_file_info", url);
((AdT)this).k("fileId", fileId);
L(url.D(), 1, "");
ParseFileInfo("/json", info);
}

private void ListFiles(int mode, string bucketId)
{
dOA url = new dOA();
// Resumes only when the previous call used the same mode and that mode's marker is set; a call in
// another mode starts from the first page.
bool resume = lastListMode == mode && (mode == 2 ? nextVersionMarker.e() > 0 : nextMarker.e() > 0);
IWQ marker;
// When the key is limited to a name prefix and no prefix is set, that prefix is stored in the
// prefix field and stays there for later calls.
if (((Adv)this).D(account.u()) > 0 && prefix.e() == 0) {
prefix.s(account.u());
}
((AdT)this).k("bucketId", bucketId);
r(mode == 1 ? "namePrefix" : "prefix", prefix.D());
switch ( mode ) {
case 0:
BuildApiUrl("b2_list_file_names", url);
r("delimiter", delimiter.D());
X(maxResults != -1, "maxFileCount", maxResults);
if (resume) {
((AdT)this).k("startFileName", nextMarker.D());
}
break;
case 1:
BuildApiUrl("b2_list_unfinished_large_files", url);
if (resume) {
((AdT)this).k("startFileId", nextMarker.D());
}
break;
case 2:
BuildApiUrl("b2_list_file_versions", url);
r("delimiter", delimiter.D());
X(maxResults != -1, "maxFileCount", maxResults);
if (resume) {
marker = new IWQ();
// The combined marker is split back into a start name and an optional start id.
G(nextVersionMarker.D(), "<#[|]#>", marker);
((AdT)this).k("startFileName", marker.k(0));
e(marker.h() == 2, "startFileId", marker.k(1));
}
break;
default:
break;
}
L(url.D(), 1, "");
// Files from earlier pages are kept only when base.v is true and this call resumes the same mode.
if (!(base.v && lastListMode == mode && resume)) {
files.Clear();
}
ParseFiles();
switch ( mode ) {
case 0:
if (!L("/json/nextFileName", true, nextMarker)) {
nextMarker.G();
}
break;
case 1:
if (!L("/json/nextFileId", true, nextMarker)) {
nextMarker.G();
}
break;
case 2:
// The version marker keeps the next file id only when the response has a non-null nextFileId.
if (L("/json/nextFileName", true, nextVersionMarker)) {
if (base.w("/json/nextFileId") && !e()) {
nextVersionMarker.h("<#[|]#>");
nextVersionMarker.h(k());
}
} else {
nextVersionMarker.G();
}
break;
default:
break;
}
// Updated only after a successful request, so a failed call does not change the resume decision.
lastListMode = mode;
}

private void ListFileVersionIds(string bucketId, string fileName, IWQ fileIds)
{
dOA url = new dOA();
dOA startName = new dOA();
dOA startId = new dOA();
BuildApiUrl("b2_list_file_versions", url);
do {
((AdT)this).k("bucketId", bucketId);
// The prefix filter also returns longer names, so each returned name is compared with fileName and
// only exact matches are kept.
i("maxFileCount", 10000);
((AdT)this).k("prefix", fileName);
r("startFileName", startName.D());
r("startFileId", startId.D());
L(url.D(), 1, "");
X("/json/files");
int count = h();
for ( int index = 1; index <= count; index++ ) {
t("/json/files", index, "/fileName");
if (((Adv)this).s(fileName, k()) != 0) {
continue;
}
t("/json/files", index, "/fileId");
fileIds.D(k());
}
if (!L("/json/nextFileName", true, startName)) {
startName.G();
}
if (!L("/json/nextFileId", true, startId)) {
startId.G();
}
} while ( startName.e() > 0 || startId.e() > 0 );
}

private void ListParts(string fileId, int maxCount, bool notify, AFx parts, dOA nextPart)
{
dOA url = new dOA();
BuildApiUrl("b2_list_parts", url);
((AdT)this).k("fileId", fileId);
X(nextPart.e() > 0, "startPartNumber", nextPart.F());
X(maxCount != -1, "maxPartCount", maxCount);
L(url.D(), 1, "");
// && binds tighter than ||. With notify false the list is cleared only when no start marker was
// given, so later pages are added to it.
if (notify && !base.v || nextPart.e() == 0) {
parts.Clear();
}
ParseParts(notify, parts);
if (!L("/json/nextPartNumber", true, nextPart)) {
nextPart.G();
}
}

private void ParseAuthorization()
{
if (!e("/json/apiUrl", apiUrl) || !e("/json/downloadUrl", downloadUrl)) {
throw new dWA(600, "The server's response did not include the required information.");
}
if (base.w("/json/accountId")) {
account.c(k());
}
if (base.w("/json/allowed/bucketId") && !e()) {
account.k(k());
}
if (base.w("/json/allowed/bucketName") && !e()) {
account.L(k());
}
if (base.w("/json/allowed/namePrefix") && !e()) {
account.w(k());
}
if (base.w("/json/authorizationToken")) {
account.b(k());
authToken.s(k());
}
if (base.w("/json/allowed/capabilities")) {
IWQ capabilities = new IWQ();
L(capabilities);
F(capabilities, ",", R);
account.q(R.D());
}
if (base.w("/json/absoluteMinimumPartSize")) {
account.h(base.L());
}
if (!base.w("/json/recommendedPartSize")) {
return;
}
long recommendedSize = base.L();
account.r(recommendedSize);
// A fragment size chosen by hand survives re-authorization with the same credentials; it is
// replaced only when unset or after a key change.
if (emu == -1 || credentialsChanged) {
// Example: a recommended size of 3000000000 is clamped to int.MaxValue for emu, while y becomes
// 6000000000.
emu = recommendedSize > 2147483647L ? int.MaxValue : (int)recommendedSize;
y = 2L * recommendedSize;
credentialsChanged = false;
}
}

private void ParseBuckets(bool withInfo, bool collectInfo)
{
X("/json/buckets");
dOA item = new dOA();
int count = h();
for ( int index = 1; index <= count; index++ ) {
X("/json/buckets", index);
item.s(base.q());
AIv bucket = new AIv();
if (k(item.D(), "/bucketId")) {
bucket.A(k());
}
if (k(item.D(), "/bucketType")) {
bucket.r(k());
}
if (k(item.D(), "/bucketName")) {
bucket.M(k());
}
if (k(item.D(), "/revision")) {
bucket.c(base.L());
}
buckets.Add(bucket);
Tf(bucket.s(), bucket.G(), bucket.L(), bucket.p());
// bucketInfo is walked only when metadata listing is on and the object has entries.
if (!withInfo || !k(item.D(), "/bucketInfo") || !(h() > 0)) {
continue;
}
item.s(base.q());
// The only shown caller passes collectInfo false, so bucket info is reported to the listener but
// not stored.
ParseFileInfoEntries(item.D(), bucket.s(), "", collectInfo ? metadata : null);
}
}

private void ParseFiles()
{
X("/json/files");
dOA item = new dOA();
int count = h();
for ( int index = 1; index <= count; index++ ) {
X("/json/files", index);
item.s(base.q());
AIQ file = new AIQ();
ParseFileInfo(item.D(), file);
files.Add(file);
f(file.e(), file.p(), file.r(), file.HA(), file.M(), file.c(), file.Y(), file.F(), file.G());
if (listWithMetadata && k(item.D(), "/fileInfo") && h() > 0) {
item.s(base.q());
ParseFileInfoEntries(item.D(), file.r(), file.e(), null);
}
}
}

private void ParseFileInfo(string path, AIQ file)
{
if (k(path, "/bucketId")) {
file.A(k());
}
if (k(path, "/contentType") && !e()) {
file.r(k());
}
if (k(path, "/uploadTimestamp")) {
file.M(base.L());
}
if (k(path, "/fileId") && !e()) {
file.c(k());
}
if (k(path, "/action")) {
file.e(k());
}
if (k(path, "/contentMd5") && !e()) {
file.F(k());
}
if (k(path, "/fileInfo/src_last_modified_millis") && !e()) {
file.Y(base.L());
}
if (k(path, "/fileName")) {
file.p(k());
}
// A content SHA-1 of "none" is treated as absent.
if (k(path, "/contentSha1") && !e() && ((Adv)this).h("none", k()) != 0) {
file.G(k());
}
if (!k(path, "/contentLength")) {
return;
}
file.HU(base.L());
}

private void ParseFileInfoEntries(string path, string ownerName, string itemName, AFx target)
{
// Listener events are raised only when an owner name is given; with a null target the entries are
// not stored.
bool notify = ((Adv)this).D(ownerName) > 0;
X(path);
int count = h();
for ( int index = 1; index <= count; index++ ) {
X(path, index);
if (target != null) {
AIA entry = new AIA();
entry.w(u());
entry.p(k());
target.Add(entry);
}
if (!notify) {
continue;
}
TJ(ownerName, itemName, u(), k());
}
}

private void ParseParts(bool notify, AFx parts)
{
X("/json/parts");
dOA item = new dOA();
int count = h();
for ( int index = 1; index <= count; index++ ) {
X("/json/parts", index);
item.s(base.q());
AId part = new AId();
if (k(item.D(), "/uploadTimestamp")) {
part.q(base.L());
}
if (k(item.D(), "/contentMd5") && !e()) {
part.o(k());
}
if (k(item.D(), "/partNumber")) {
part.L(base.V());
}
if (k(item.D(), "/contentSha1")) {
part.w(k());
}
if (k(item.D(), "/contentLength")) {
part.q(base.L());
}
parts.Add(part);
if (!notify) {
continue;
}
fI(part.n(), part.F(), part.L(), part.p(), part.w());
}
}

private void GetUploadUrl(string id, bool forPart, dOA url, dOA token)
{
// forPart selects both the endpoint and whether the id is sent as fileId or bucketId.
BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", url);
((AdT)this).k(forPart ? "fileId" : "bucketId", id);
L(url.D(), 1, "");
X("/json/uploadUrl");
// The URL built above is overwritten with the upload URL from the response.
url.s(k());
X("/json/authorizationToken");
token.s(k());
}

private string UploadLargeFile(string bucketId, string fileName, long size)
{
dOA tempFile = new dOA();
bool usedTempFile = false;
string result;
try {
enf = true;
fM();
// With a stored large file id, from ResumableUploadState or an earlier failed attempt, upload
// resumes; otherwise a new large file starts at part 1.
if (largeFileId.e() <= 0) {
largeFileId.s(Y(bucketId, fileName));
partNumber = 1;
}
// emz is raised by UploadPart for each part sent, so parts are sent only while fewer bytes than
// size have gone out.
if (emz < size) {
if ((size > 0L || enc != null) && ((AdT)this).q()) {
wF(tempFile);
D(tempFile.D(), true, content, enc);
usedTempFile = true;
size = wB(tempFile.D());
}
// A part URL that was cleared after a token error, or never fetched, is requested again here.
if (partUploadUrl.e() == 0 || partUploadToken.e() == 0) {
GetUploadUrl(largeFileId.D(), true, partUploadUrl, partUploadToken);
}
b(size, content, tempFile.D());
}
// After the file is finished, every piece of resumable state is cleared so the next upload starts
// fresh.
k(largeFileId.D());
R.s(largeFileId.D());
emz = 0L;
partNumber = 0;
partUploadUrl.G();
partUploadToken.G();
largeFileId.G();
result = R.D();
}
finally {
enf = false;
if (usedTempFile) {
// A temporary copy of the content is deleted even when the upload fails.
wv(tempFile.D());
}
HB();
}
return result;
}

private void UploadFile(string url, string token, bool useTempFile)
{
fk();
dOA tempFile = new dOA();
bool usedTempFile = false;
long size = wm(content);
if (useTempFile && (size > 0L || enc != null) && ((AdT)this).q()) {
wF(tempFile);
D(tempFile.D(), true, content, enc);
usedTempFile = true;
size = wB(tempFile.D());
}
try {
ws(size);
// The SHA-1 is taken over the temporary file when one was written, otherwise over content.
ComputeSha1(tempFile.D(), null, R);
V("X-Bz-Content-Sha1", R.D());
KH(token);
if (wl(tempFile.D())) {
ff(url, 2, content.q(), content.n(), true);
} else {
L(url, 2, "");
}
}
finally {
fo();
if (usedTempFile) {
wv(tempFile.D());
}
}
}

protected internal override void dJ(IWH data, long offset)
{
dOA hash = new dOA();
try {
try {
ComputeSha1("", data, hash);
UploadPart(data, hash.D());
}
catch (dWA ex) {
// 702 comes from xJ for a part-token error, which also clears the part URL and token, or for a
// busy or unavailable service. The part is retried once with a new URL; a second failure
// propagates.
if (ex.fIl() == 702) {
// While this flag is set, HB keeps the base request state, so only headers and query parameters
// are dropped before the retry.
retryingPart = true;
HB();
GetUploadUrl(largeFileId.D(), true, partUploadUrl, partUploadToken);
UploadPart(data, hash.D());
} else
throw;
}
}
finally {
retryingPart = false;
HB();
}
}

private void UploadPart(IWH data, string sha1)
{
authMode = 3;
KH(partUploadToken.D());
t("X-Bz-Part-Number", partNumber);
V("X-Bz-Content-Sha1", sha1);
// partNumber and emz change only after the request returns, so a retry sends the same part number
// again.
ff(partUploadUrl.D(), 2, data.q(), data.n(), true);
emz += data.n();
partNumber++;
}

private void BuildRequestUrl(string url, dOA result)
{
result.s(url);
result.Y();
for ( int index = 0; index < queryParams.Count; index++ ) {
ABU param = (ABU)queryParams[index];
((AdT)this).k(param.A(), param.r());
}
// A query already present in url is split on "&" and each pair is added like queryParams. "a=1"
// gives name a and value 1; "a" and "a=" keep the whole text as the name with an empty value; "=x"
// is skipped.
int queryStart = result.mA('?');
if (queryStart > -1) {
IWQ pairs = new IWQ();
G(result.Tn(queryStart + 1), "&", pairs);
result.G(0, queryStart);
dOA name = new dOA();
dOA value = new dOA();
for ( int index = 0; index < pairs.h(); index++ ) {
name.s(pairs.k(index));
int separator = name.mA('=');
if (separator < 0 || separator >= name.e() - 1) {
value.G();
} else if (separator > 0) {
value.s(name.Tn(separator + 1));
name.G(0, separator);
} else {
continue;
}
((AdT)this).k(name.D(), value.D());
}
}
// Every entry of ene is written back, '?' before the first and '&' before the rest, with names and
// values passed through Tr.
for ( int index = 0; index < ene.Count; index++ ) {
ABU param = (ABU)ene[index];
result.q(index > 0 ? '&' : '?');
result.Tr(param.A());
result.q('=');
result.Tr(param.r());
}
}

protected internal void Fr()
{
dOA line = new dOA();
IWO reader = new IWO();
ABH header = null;
// customHeaders is split on CRLF into "Name: value" lines. A line without a colon is joined with a
// space to the previous header, and is dropped if no header came before it.
reader.p(customHeaders.D(), "\r\n");
reader.Y(true);
while (reader.u()) {
line.s(reader.F());
int colon = line.mA(':');
if (colon >= 0) {
header = new ABH();
header.X(line.D(), colon);
line.Ts(colon + 1);
line.L();
header.F(line.D());
end.Add(header);
} else if (header != null) {
line.L();
header.p(" ");
header.p(line.D());
}
}
}

private void ApplyHeaders()
{
dOA headers = new dOA();
ABU header = null;
for ( int index = 0; index < end.Count; index++ ) {
header = (ABU)end[index];
headers.h(header.A());
headers.h(": ");
headers.h(header.r());
headers.h("\r\n");
}
Kz(headers.D());
}

protected internal override void ff(string url, int method, byte[] data, int length, bool flag)
{
// A negative length means the whole array is sent.
if (length < 0) {
length = data.Length;
}
dOA requestUrl = new dOA();
try {
// authToken is supplied only in mode 0; the other modes have already passed their own token to KH.
if (authMode == 0) {
KH(authToken.D());
}
BuildRequestUrl(url, requestUrl);
Fr();
ApplyHeaders();
ND(requestUrl.D());
G(data, 0, length);
p(method, flag);
}
finally {
// fM is skipped while a multi-request operation holds enf; fL and HB still run after every
// request.
if (!enf) {
fM();
}
fL();
HB();
}
}

protected internal override void HB()
{
authMode = 0;
if (retryingPart) {
end.Clear();
queryParams.Clear();
} else {
base.HB();
}
KK("");
Kx("");
KH("");
Kl("");
Kz("");
KE("");
}

protected internal override void xJ(dOA response)
{
dOA message = new dOA();
A();
try {
esr.p(response.D());
esr.Z();
esr.u("/json/code");
message.F("Server Error [%s]", new object[1]{ k() });
if (base.w("/json/message") && !e()) {
message.M(": %s", new object[1]{ k() });
}
}
catch (Exception) {
message.s("Unable to parse the response error from the received data.");
}
// Token errors map by authMode. Mode 0 clears authToken and raises 700; mode 1 raises 701; mode 3
// clears the part URL and token and raises 702; mode 2 raises 702; mode -1 raises 700 and clears
// nothing.
if (message.mk("bad_auth_token") || message.mk("expired_auth_token")) {
int code = 700;
switch ( authMode ) {
case 0:
authToken.G();
break;
case 1:
code = 701;
break;
case 3:
partUploadToken.G();
partUploadUrl.G();
code = 702;
break;
case 2:
code = 702;
break;
default:
break;
}
throw new dWA(code, message.D());
}
// A busy or unavailable service also raises 702, so dJ retries a part in that case too.
if (message.mk("service_unavailable") || message.mk("busy")) {
throw new dWA(702, message.D());
}
if (message.mk("unauthorized") || message.mk("unsupported")) {
throw new dWA(603, message.D());
}
// Any other error, including a response that cannot be parsed, raises 600.
throw new dWA(600, message.D());
}


/// <summary>
/// These methods forward each event to the listener when there is one; without a listener the event
/// is dropped.
/// </summary>
public   void P(string name, string id, string capabilities, string bucketId, string namePrefix, long expiration)
{
if (listener != null) {
listener.P(name, id, capabilities, bucketId, namePrefix, expiration);
}
}

public   void Tf(string bucketId, string bucketType, string bucketName, long revision)
{
if (listener != null) {
listener.Tf(bucketId, bucketType, bucketName, revision);
}
}

public   void f(string action, string fileName, string bucketId, long size, string contentType, long uploadTimestamp, long modifiedTime, string contentMd5, string contentSha1)
{
if (listener != null) {
listener.f(action, fileName, bucketId, size, contentType, uploadTimestamp, modifiedTime, contentMd5, contentSha1);
}
}
public   override void ag(int start, int count, bool[] flags)
{
if (listener != null) {
listener.ag(start, count, flags);
}
}

public   void TJ(string ownerName, string itemName, string name, string value)
{
if (listener != null) {
listener.TJ(ownerName, itemName, name, value);
}
}

public   void fI(int number, string contentMd5, long size, long uploadTimestamp, string contentSha1)
{
if (listener != null) {
listener.fI(number, contentMd5, size, uploadTimestamp, contentSha1);
}
}
}
}
