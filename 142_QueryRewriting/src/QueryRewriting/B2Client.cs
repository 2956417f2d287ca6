namespace QueryRewriting {
using System;

/// <summary>
/// Holds connection settings, cached authorization results and the state of an unfinished
/// large-file upload for one client instance. InitializeState returns all of it to defaults, and
/// Reset runs the base reset first.
/// </summary>
internal class B2Client : ApiClientBase, IB2Listener, IAuthProvider, IB2Session {

    /// <summary>
    /// Filled by ParseAuthorizeResponse from the authorize reply: account id, allowed bucket and
    /// name prefix, token, capabilities and part sizes. CreateBucket, DeleteBucket and ListBuckets
    /// send a value from it as accountId, and ListFiles may take a default prefix from it.
    /// </summary>
    private AccountInfo  accountInfo        = new AccountInfo();
    private bool         listWithMetadata;
    /// <summary>
    /// -1 means unset for this field and the next two. Their setters reject 0 and anything above
    /// their upper bound with error 202.
    /// </summary>
    private int          maxAppKeyResults;
    private int          maxPartResults;
    private int          maxResults;
    /// <summary>
    /// When this is true and a content type, a modified time or any file-info entry is held,
    /// CopyFile sends REPLACE with those values instead of COPY.
    /// </summary>
    private bool         sendMetadataOnCopy;
    private ObjectList   keyList            = new ObjectList();
    private ObjectList   buckets            = new ObjectList();
    private ObjectList   files              = new ObjectList();
    /// <summary>
    /// Key/value entries that WriteFileInfo writes into the fileInfo or bucketInfo JSON object and
    /// that UploadFile sends as X-Bz-Info- headers.
    /// </summary>
    private ObjectList   fileInfoEntries    = new ObjectList();
    private ObjectList   reservedList       = new ObjectList();
    /// <summary>
    /// BuildRequestUrl adds these to every request URL. ResetRequestState clears them itself only
    /// while retryingPart is set.
    /// </summary>
    private ObjectList   extraQueryParams   = new ObjectList();
    private TextBuffer   apiUrl             = new TextBuffer();
    private TextBuffer   reservedText       = new TextBuffer();
    private TextBuffer   applicationKey     = new TextBuffer();
    private TextBuffer   applicationKeyId   = new TextBuffer();
    private TextBuffer   clientModifiedTime = new TextBuffer();
    private TextBuffer   contentType        = new TextBuffer();
    private TextBuffer   delimiter          = new TextBuffer();
    private TextBuffer   downloadAuthToken  = new TextBuffer();
    private TextBuffer   downloadUrl        = new TextBuffer();
    private UploadStream uploadStream       = new UploadStream();
    /// <summary>
    /// Holds nextFileName for name listings or nextFileId for unfinished large-file listings from
    /// the last reply. A held value makes the next ListFiles call of the same kind continue from
    /// it.
    /// </summary>
    private TextBuffer   nextFileCursor     = new TextBuffer();
    private TextBuffer   ifRevision         = new TextBuffer();
    private TextBuffer   reservedValue      = new TextBuffer();
    private TextBuffer   namePrefix         = new TextBuffer();
    /// <summary>
    /// Extra header text, one header per CRLF-separated line, that ParseResponseHeaders turns into
    /// header entries before each request.
    /// </summary>
    private TextBuffer   rawHeaders         = new TextBuffer();
    /// <summary>
    /// For version listings this holds nextFileName, optionally followed by the &lt;#[|]#&gt;
    /// separator and nextFileId. ListFiles splits it back into startFileName and startFileId.
    /// </summary>
    private TextBuffer   continuationToken  = new TextBuffer();
    /// <summary>
    /// Set when an already held key or key id is replaced. It lets the next authorize reply
    /// overwrite FragmentSize and SimpleUploadLimit with the recommended part size, and that reply
    /// clears it again.
    /// </summary>
    private bool         credentialsChanged;
    /// <summary>
    /// Says which token the current request uses, so HandleErrorResponse can pick the code and the
    /// token to clear. 0 is the account token, which SendRequest attaches; -1 is the authorize
    /// call, 1 a download token, 2 a simple upload token and 3 a part upload token.
    /// ResetRequestState sets it back to 0.
    /// </summary>
    private int          requestTokenKind;
    /// <summary>
    /// The part upload URL and this token come from b2_get_upload_part_url. They are cleared when a
    /// part upload hits a token error, and UploadLargeFile reuses them only when both are held.
    /// </summary>
    private TextBuffer   partAuthToken      = new TextBuffer();
    private TextBuffer   largeFileId        = new TextBuffer();
    /// <summary>
    /// -1 turns off the size check in UploadFile. Otherwise a source larger than this goes through
    /// UploadLargeFile. An authorize reply sets it to twice the recommended part size when
    /// FragmentSize is still -1 or the credentials changed.
    /// </summary>
    protected internal long SimpleUploadLimit;
    /// <summary>
    /// Number of the next part to send: 1 after StartLargeFile, raised by UploadPart after each
    /// sent part, and 0 when no large upload is in progress.
    /// </summary>
    private int          partNumber;
    private TextBuffer   partUploadUrl      = new TextBuffer();
    /// <summary>
    /// The owner when it implements IB2Listener, otherwise null; every Notify method forwards to it
    /// and does nothing while it is null.
    /// </summary>
    private IB2Listener  listener           = null;
    /// <summary>
    /// Kind of the last ListFiles call (0 names, 1 unfinished large files, 2 versions), or -1
    /// before any. A cursor counts for continuation only when the kind matches.
    /// </summary>
    private int          lastListKind;
    /// <summary>
    /// True only while SendPart retries a part after error 702, so that ResetRequestState clears
    /// header entries and query params itself instead of calling the base reset.
    /// </summary>
    private bool         retryingPart;
    /// <summary>
    /// Account token from the authorize reply. While it is empty, EnsureAuthorized runs Authorize2.
    /// HandleErrorResponse empties it on a bad or expired token when requestTokenKind is 0.
    /// </summary>
    private TextBuffer   authorizationToken = new TextBuffer();

    public B2Client(object owner, object context)
        : base(owner, context) {
        if (owner is IB2Listener) {
            this.listener = (IB2Listener) owner;
        }

        this.InitializeState();
    }

    /// <summary>
    /// Puts every setting, token, buffer and list back to defaults: counts and limits to -1, flags
    /// to false and the part number to 0. The constructor calls it, and so does Reset after the
    /// base reset.
    /// </summary>
    private void InitializeState() {
        this.credentialsChanged = false;
        this.requestTokenKind   = 0;
        this.eqy                = -1;
        this.lastListKind       = -1;
        this.listWithMetadata   = false;
        this.maxAppKeyResults   = -1;
        this.maxPartResults     = -1;
        this.maxResults         = -1;
        this.partNumber         = 0;
        this.erm                = true;
        this.sendMetadataOnCopy = false;
        this.SimpleUploadLimit  = -1L;
        this.retryingPart       = false;
        this.accountInfo.S();
        this.apiUrl.i();
        this.reservedText.i();
        this.keyList.Clear();
        this.applicationKey.i();
        this.applicationKeyId.i();
        this.authorizationToken.i();
        this.partAuthToken.i();
        this.largeFileId.i();
        this.partUploadUrl.i();
        this.buckets.Clear();
        this.clientModifiedTime.i();
        this.contentType.i();
        this.delimiter.i();
        this.downloadAuthToken.i();
        this.downloadUrl.i();
        this.uploadStream.v();
        this.nextFileCursor.i();
        this.files.Clear();
        this.ifRevision.i();
        this.fileInfoEntries.Clear();
        this.reservedValue.i();
        this.reservedList.Clear();
        this.namePrefix.i();
        this.extraQueryParams.Clear();
        this.rawHeaders.i();
        this.continuationToken.i();
    }

    /// <summary>
    /// credentialsChanged is set only when a key is already held and the new value fails the check
    /// against it; setting the first value never sets the flag. The same rule applies to the key id
    /// below.
    /// </summary>
    public void SetApplicationKey(string value) {
        if ((this.applicationKey.K() > 0) && !this.applicationKey.rm(value)) {
            this.credentialsChanged = true;
        }
        this.applicationKey.U(value);
    }

    public void SetApplicationKeyId(string value) {
        if ((this.applicationKeyId.K() > 0) && !this.applicationKeyId.rm(value)) {
            this.credentialsChanged = true;
        }
        this.applicationKeyId.U(value);
    }

    /// <summary>
    /// Returns the live list, which ListBuckets clears and refills on each call.
    /// </summary>
    public ObjectList GetBucketList() {
        ObjectList result = this.buckets;
        return (result);
    }

    public void SetDelimiter(string value) {
        this.delimiter.U(value);
    }

    public string GetNextFileCursor() {
        string result = this.nextFileCursor.L();
        return (result);
    }

    public void SetNextFileCursor(string value) {
        this.nextFileCursor.U(value);
    }

    public ObjectList GetFileList() {
        ObjectList result = this.files;
        return (result);
    }

    public override int GetFragmentSize() {
        int result = this.eqy;
        return (result);
    }

    /// <summary>
    /// An int can never exceed Int32.MaxValue, so only the lower bound can reject a value: 5242879
    /// throws 202 and 5242880 is accepted.
    /// </summary>
    public override void SetFragmentSize(int size) {
        if ((size >= 5242880) && (size <= Int32.MaxValue)) {
            this.eqy = size;
        } else {
            throw new InteropException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
        }
    }

    private int GetMaxAppKeyResults() {
        int result = this.maxAppKeyResults;
        return (result);
    }

    private void SetMaxAppKeyResults(int value) {
        // Example: -1 and 10000 are accepted, while 0 fails the first check and 10001 the second;
        // both throw 202.
        if (((value == -1) || (value >= 1)) && (value <= 10000)) {
            this.maxAppKeyResults = value;
        } else {
            throw new InteropException(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
        }
    }

    private int GetMaxPartResults() {
        int result = this.maxPartResults;
        return (result);
    }

    private void SetMaxPartResults(int value) {
        if (((value == -1) || (value >= 1)) && (value <= 1000)) {
            this.maxPartResults = value;
        } else {
            throw new InteropException(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
        }
    }

    private int GetMaxResults() {
        int result = this.maxResults;
        return (result);
    }

    private void SetMaxResults(int value) {
        if (((value == -1) || (value >= 1)) && (value <= 10000)) {
            this.maxResults = value;
        } else {
            throw new InteropException(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
        }
    }

    public string GetNamePrefix() {
        string result = this.namePrefix.L();
        return (result);
    }

    public void SetNamePrefix(string value) {
        this.namePrefix.U(value);
    }

    /// <summary>
    /// Returns an empty string unless a large upload is in progress, meaning a part number above 0
    /// and a large file id held. Otherwise it joins the file id and the next part number with
    /// &lt;#[|]#&gt;, and appends the part URL and token only when both are held, giving 2 or 4
    /// fields. Those are exactly the counts SetResumableUploadState accepts. The shared buffer ern
    /// is used as scratch.
    /// </summary>
    public string GetResumableUploadState() {
        string result;
        if ((this.partNumber <= 0) || (this.largeFileId.K() == 0)) {
            result = "";
        } else {
            this.ern.rD(this.largeFileId);
            this.ern.L("<#[|]#>");
            this.ern.i(this.partNumber);
            if ((this.partUploadUrl.K() > 0) && (this.partAuthToken.K() > 0)) {
                this.ern.L("<#[|]#>");
                this.ern.L(this.partUploadUrl.L());
                this.ern.L("<#[|]#>");
                this.ern.L(this.partAuthToken.L());
            }
            result = this.ern.L();
        }
        return (result);
    }

    /// <summary>
    /// Only 2 or 4 fields are accepted. A part number of 0 or less throws 202 after the file id has
    /// already been stored. With 2 fields the held part URL and token stay as they were, and
    /// UploadLargeFile fetches new ones if either is empty.
    /// </summary>
    public void SetResumableUploadState(string value) {
        StringList parts = new StringList();
        this.Yw(value, "<#[|]#>", parts);
        if ((parts.L() != 2) && (parts.L() != 4)) {
            throw new InteropException(202, "Invalid ResumableUploadState value.");
        }
        this.largeFileId.U(parts.D(0));
        this.partNumber = parts.X(1);
        if (this.partNumber <= 0) {
            throw new InteropException(202, "Invalid ResumableUploadState value.");
        }
        if (parts.L() == 4) {
            this.partUploadUrl.U(parts.D(2));
            this.partAuthToken.U(parts.D(3));
        }
    }

    public long GetSimpleUploadLimit() {
        long result = this.SimpleUploadLimit;
        return (result);
    }

    /// <summary>
    /// -1 means no limit, and any value from 0 upward is accepted; for example -2 throws 202.
    /// </summary>
    public void SetSimpleUploadLimit(long value) {
        if (value >= -1L) {
            this.SimpleUploadLimit = value;
        } else {
            throw new InteropException(202, "Invalid SimpleUploadLimit value.");
        }
    }

    public string GetContinuationToken() {
        string result = this.continuationToken.L();
        return (result);
    }

    public override void Reset() {
        base.Reset();
        this.InitializeState();
    }

    /// <summary>
    /// Serves both reading and writing of named settings. In each branch, one path returns the
    /// current value as text and the other stores the value carried by the option and falls through
    /// to return an empty string. Names matched by no branch go to the base class.
    /// </summary>
    protected internal override string GetSettingValue(OptionReader option) {
        if (option.D("APIURL") || option.D("URL")) {
            if (option.T()) {
                return (this.apiUrl.L());
            }
            this.apiUrl.U(option.h());
        } else if (option.D("APIVersion") && option.T()) {
            return ("v2");
        } else if (option.D("ClientModifiedTime")) {
            if (option.T()) {
                return (this.clientModifiedTime.L());
            }
            this.clientModifiedTime.U(option.h());
        } else if (option.D("DownloadAuthToken")) {
            if (option.T()) {
                return (this.downloadAuthToken.L());
            }
            this.downloadAuthToken.U(option.h());
        } else if (option.D("DownloadURL")) {
            if (option.T()) {
                return (this.downloadUrl.L());
            }
            this.downloadUrl.U(option.h());
        } else if (option.D("FragmentSize")) {
            if (option.T()) {
                return (Convert.ToString(this.GetFragmentSize()));
            }
            // Numeric settings go through the same range-checked setters as the public API, so an
            // out-of-range value throws 202 here as well.
            this.SetFragmentSize(option.S());
        } else if (option.D("IfRevision")) {
            if (option.T()) {
                return (this.ifRevision.L());
            }
            this.ifRevision.U(option.h());
        } else if (option.D("ListWithMetadata")) {
            if (option.T()) {
                return (this.listWithMetadata ? "True" : "False");
            }
            this.listWithMetadata = option.L();
        } else if (option.D("MaxAppKeyResults")) {
            if (option.T()) {
                return (Convert.ToString(this.GetMaxAppKeyResults()));
            }
            this.SetMaxAppKeyResults(option.S());
        } else if (option.D("MaxPartResults")) {
            if (option.T()) {
                return (Convert.ToString(this.GetMaxPartResults()));
            }
            this.SetMaxPartResults(option.S());
        } else if (option.D("MaxResults")) {
            if (option.T()) {
                return (Convert.ToString(this.GetMaxResults()));
            }
            this.SetMaxResults(option.S());
        } else if (option.D("ResumableUploadState")) {
            if (option.T()) {
                return (this.GetResumableUploadState());
            }
            this.SetResumableUploadState(option.h());
        } else if (option.D("SendMetadataOnCopy")) {
            if (option.T()) {
                return (this.sendMetadataOnCopy ? "True" : "False");
            }
            this.sendMetadataOnCopy = option.L();
        } else if (option.D("SimpleUploadLimit")) {
            if (option.T()) {
                return (Convert.ToString(this.GetSimpleUploadLimit()));
            }
            this.SetSimpleUploadLimit(option.w());
        } else {
            return (base.GetSettingValue(option));
        }
        return ("");
    }

    /// <summary>
    /// fileId is the large file id returned by StartLargeFile or restored from the resumable state.
    /// </summary>
    public void CancelLargeFile(string fileId) {
        this.EnsureAuthorized();
        this.YY(fileId, "MultipartFileId must be specified when calling this method.", true);
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_cancel_large_file", url);
        this.ri("fileId", fileId);
        this.X(url.L(), 1, "");
    }

    /// <summary>
    /// Both key id and key must be set, or the check throws before any request is made. They are
    /// handed to the base only for this request, since ResetRequestState later passes empty strings
    /// for both. The reply sets apiUrl, downloadUrl, the account token and the part sizes.
    /// </summary>
    public void Authorize2() {
        this.rO(this.applicationKeyId.L(), "The ApplicationKeyId property must be set before calling this method.");
        this.rO(this.applicationKey.L(), "The ApplicationKey property must be set before calling this method.");
        this.Ce(0);
        this.Ha(this.applicationKeyId.L());
        this.Hx(this.applicationKey.L());
        // -1 matches no case in HandleErrorResponse, so an auth error here clears no token and
        // throws 700. Because the kind is not 0, SendRequest also does not attach the old account
        // token.
        this.requestTokenKind = -1;
        // The authorize endpoint is fixed and does not depend on apiUrl, which this very reply
        // fills in.
        this.X("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
        this.ParseAuthorizeResponse();
    }

    /// <summary>
    /// Lists every uploaded part, 1000 per page, and then sends their SHA1 values as partSha1Array
    /// in the order they were listed. While l is true, SendRequest skips its own iA call in
    /// finally. iA therefore runs once here rather than after each request, and the finally block
    /// restores the flag and resets request state.
    /// </summary>
    public void FinishLargeFile(string fileId) {
        this.EnsureAuthorized();
        this.YY(fileId, "MultipartFileId must be specified when calling this method.", true);
        try {
            this.l = true;
            this.iA();
            ObjectList parts = new ObjectList();
            // ern serves as the start part number. Emptying it makes the first ListParts call
            // begin at the first part and clear the parts list.
            this.ern.i();
            while (true) {
                // Each call appends one page and leaves the next part number in ern, or empties it
                // after the last page, which ends the loop.
                this.ListParts(fileId, 1000, false, parts, this.ern);
                if (!(this.ern.K() > 0)) {
                    break;
                }
            }
            TextBuffer url = new TextBuffer();
            this.BuildApiUrl("b2_finish_large_file", url);
            this.K();
            this.E.HT();
            this.m("fileId", fileId);
            this.E.CP("partSha1Array");
            this.E.HF();
            PartRecord part = null;
            for (int i = 0; i < parts.Count; i++) {
                part = (PartRecord) parts[i];
                this.E.c(part.A(), 2);
            }

            this.E.Hj();
            this.E.HR();
            this.X(url.L(), 2, this.E.S());
        } finally {
            this.l = false;
            this.ResetRequestState();
        }
    }

    /// <summary>
    /// Returns the id of the new copy from /json/fileId. destBucketId and the range value use a
    /// different writer call than the required fields.
    /// </summary>
    public string CopyFile(string sourceFileId, string destBucketId, string destFileName) {
        this.EnsureAuthorized();
        this.YY(sourceFileId, "SrcFileId must be specified when calling this method.", true);
        this.YY(destFileName, "DestFileName must be specified when calling this method.", true);
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_copy_file", url);
        this.K();
        this.E.HT();
        this.m("sourceFileId", sourceFileId);
        this.i("destinationBucketId", destBucketId, 2);
        this.m("fileName", destFileName);
        this.i("range", this.M.L(), 2);
        // Example: with sendMetadataOnCopy true and only a content type held, the copy uses
        // REPLACE with that type and WriteFileInfo writes no fileInfo object. With
        // sendMetadataOnCopy false, COPY is sent no matter what metadata is held.
        bool replaceMetadata = this.sendMetadataOnCopy && ((this.contentType.K() > 0) || (this.clientModifiedTime.K() > 0) || (this.fileInfoEntries.Count > 0));
        if (replaceMetadata) {
            this.m("metadataDirective", "REPLACE");
            // b2/x-auto is sent when no content type is held, here and in StartLargeFile and
            // UploadFile.
            this.m("contentType", (this.contentType.K() > 0) ? this.contentType.L() : "b2/x-auto");
            this.WriteFileInfo("fileInfo", false);
        } else {
            this.m("metadataDirective", "COPY");
        }

        this.E.HR();
        this.X(url.L(), 2, this.E.S());
        this.O("/json/fileId");
        string result = this.O();
        return (result);
    }

    /// <summary>
    /// An empty bucketType becomes allPrivate. Bucket info comes from fileInfoEntries, and the new
    /// bucket id is returned from /json/bucketId.
    /// </summary>
    public string CreateBucket(string bucketName, string bucketType) {
        this.EnsureAuthorized();
        this.YY(bucketName, "BucketName must be specified when calling this method.", true);
        if (this.T(bucketType) == 0) {
            bucketType = "allPrivate";
        }

        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_create_bucket", url);
        this.K();
        this.E.HT();
        this.m("accountId", this.accountInfo.b());
        this.m("bucketName", bucketName);
        this.m("bucketType", bucketType);
        this.WriteFileInfo("bucketInfo", false);
        this.E.HR();
        this.X(url.L(), 2, this.E.S());
        this.O("/json/bucketId");
        string result = this.O();
        return (result);
    }

    public void DeleteBucket(string bucketId) {
        this.EnsureAuthorized();
        this.YY(bucketId, "BucketId must be specified when calling this method.", true);
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_delete_bucket", url);
        this.ri("accountId", this.accountInfo.b());
        this.ri("bucketId", bucketId);
        this.X(url.L(), 1, "");
    }

    /// <summary>
    /// Deletes every version of fileName in the bucket. CollectFileVersionIds gathers the ids
    /// first, then one delete request goes out per id, starting from the last collected. With no
    /// matching versions, nothing is sent.
    /// </summary>
    public void DeleteFileVersion(string bucketId, string fileName) {
        this.EnsureAuthorized();
        this.YY(bucketId, "BucketId must be specified when calling this method.", true);
        this.YY(fileName, "FileName must be specified when calling this method.", true);
        try {
            this.l = true;
            this.iA();
            StringList fileIds = new StringList();
            TextBuffer url = new TextBuffer();
            this.CollectFileVersionIds(bucketId, fileName, fileIds);
            this.BuildApiUrl("b2_delete_file_version", url);
            for (int i = fileIds.L() - 1; i >= 0; i--) {
                this.ri("fileName", fileName);
                this.ri("fileId", fileIds.D(i));
                this.X(url.L(), 1, "");
            }
        } finally {
            this.l = false;
            this.ResetRequestState();
        }
    }

    /// <summary>
    /// Looks the file up with b2_get_file_info first, because the delete call needs the file name
    /// as well as the id.
    /// </summary>
    public void DeleteFile(string fileId) {
        this.EnsureAuthorized();
        this.YY(fileId, "FileId must be specified when calling this method.", true);
        try {
            this.l = true;
            this.iA();
            FileRecord record = new FileRecord();
            TextBuffer url = new TextBuffer();
            this.GetFileInfo(fileId, record);
            this.BuildApiUrl("b2_delete_file_version", url);
            this.ri("fileName", record.h());
            this.ri("fileId", fileId);
            this.X(url.L(), 1, "");
        } finally {
            this.l = false;
            this.ResetRequestState();
        }
    }

    /// <summary>
    /// Without an account token, the cases are: a download token with no download URL throws; a
    /// download URL with no token needs the key id or the key and then authorizes; with neither
    /// set, it authorizes. With an account token, the download URL must be present. Authorize2
    /// overwrites downloadUrl from its reply.
    /// </summary>
    public void DownloadFileByName(string bucketName, string fileName) {
        if (this.authorizationToken.K() == 0) {
            if (!(this.downloadAuthToken.K() <= 0) && (this.downloadUrl.K() == 0)) {
                throw new InteropException(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
            }
            if ((this.downloadAuthToken.K() == 0) && (this.downloadUrl.K() > 0)) {
                // Throws only when both key id and key are empty. One of them is enough to get
                // past this check, but Authorize2 itself needs both.
                if (!(this.applicationKeyId.K() != 0) && !(this.applicationKey.K() != 0)) {
                    throw new InteropException(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
                }
                this.Authorize2();
            }
            if ((this.downloadAuthToken.K() == 0) && (this.downloadUrl.K() == 0)) {
                this.Authorize2();
            }
        } else if (this.downloadUrl.K() == 0) {
            throw new InteropException(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
        }

        this.YY(bucketName, "BucketName must be specified when calling this method.", true);
        this.YY(fileName, "FileName must be specified when calling this method.", true);
        TextBuffer url = new TextBuffer();
        // The URL takes the shape {downloadUrl}/file/{bucketName}/{fileName}; the bucket and file
        // names are passed through fS first.
        url.U(this.downloadUrl.L());
        url.L("/file/");
        url.fS(bucketName);
        url.S('/');
        url.fS(fileName);
        // Kind 1 makes an auth error throw 701 without clearing the account token.
        if (this.downloadAuthToken.K() > 0) {
            this.requestTokenKind = 1;
        }

        // A held download token takes precedence over the account token.
        this.PerformDownload(url.L(), (this.downloadAuthToken.K() > 0) ? this.downloadAuthToken.L() : this.authorizationToken.L());
    }

    /// <summary>
    /// The bucket list is cleared and refilled on every call. Bucket info is parsed only when
    /// ListWithMetadata is true, and it is reported to the listener but not kept in
    /// fileInfoEntries.
    /// </summary>
    public void ListBuckets() {
        this.EnsureAuthorized();
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_list_buckets", url);
        this.ri("accountId", this.accountInfo.b());
        this.rK("bucketId", this.accountInfo.n());
        this.X(url.L(), 1, "");
        this.buckets.Clear();
        this.ParseBuckets(this.listWithMetadata, false);
    }

    /// <summary>
    /// Kind 0 lists current file names and continues from nextFileCursor when the previous listing
    /// was also kind 0.
    /// </summary>
    public void ListFileNames(string bucketId) {
        this.EnsureAuthorized();
        this.YY(bucketId, "BucketId must be specified when calling this method.", true);
        this.ListFiles(0, bucketId);
    }

    /// <summary>
    /// Kind 2 lists versions and continues from continuationToken when the previous listing was
    /// also kind 2.
    /// </summary>
    public void ListFileVersions(string bucketId) {
        this.EnsureAuthorized();
        this.YY(bucketId, "BucketId must be specified when calling this method.", true);
        this.ListFiles(2, bucketId);
    }

    /// <summary>
    /// Returns the new large file id, which UploadLargeFile stores in largeFileId; content type and
    /// file info come from the held settings.
    /// </summary>
    public string StartLargeFile(string bucketId, string fileName) {
        this.EnsureAuthorized();
        this.YY(bucketId, "BucketId must be specified when calling this method.", true);
        this.YY(fileName, "FileName must be specified when calling this method.", true);
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_start_large_file", url);
        this.K();
        this.E.HT();
        this.m("bucketId", bucketId);
        this.m("fileName", fileName);
        this.m("contentType", (this.contentType.K() > 0) ? this.contentType.L() : "b2/x-auto");
        this.WriteFileInfo("fileInfo", false);
        this.E.HR();
        this.X(url.L(), 2, this.E.S());
        this.O("/json/fileId");
        string result = this.O();
        return (result);
    }

    /// <summary>
    /// With SimpleUploadLimit -1, every upload is a single request. Otherwise the source size is
    /// measured first: 250 bytes against a limit of 200 goes to UploadLargeFile, while a size equal
    /// to the limit is still sent as one request.
    /// </summary>
    public string UploadFile(string bucketId, string fileName) {
        this.EnsureAuthorized();
        this.YY(bucketId, "BucketId must be specified when calling this method.", true);
        this.YY(fileName, "FileName must be specified when calling this method.", true);
        if (this.SimpleUploadLimit != -1L) {
            ((ChunkedUploadBase) this).Z();
            long size = this.KM(this.uploadStream);
            if (size > this.SimpleUploadLimit) {
                return (this.UploadLargeFile(bucketId, fileName, size));
            }
        }

        try {
            this.l = true;
            this.iA();
            TextBuffer uploadUrl = new TextBuffer();
            TextBuffer uploadToken = new TextBuffer();
            TextBuffer encoded = new TextBuffer();
            // A fresh upload URL and token are fetched for every simple upload.
            this.GetUploadUrl(bucketId, false, uploadUrl, uploadToken);
            encoded.fS(fileName);
            this.A("X-Bz-File-Name", encoded.L());
            this.HV((this.contentType.K() > 0) ? this.contentType.L() : "b2/x-auto");
            // The modified-time header is sent from clientModifiedTime, and each file-info entry
            // follows as an X-Bz-Info-{key} header with its value passed through fS.
            this.D("X-Bz-Info-src_last_modified_millis", this.clientModifiedTime.L());
            HeaderEntry entry = null;
            for (int i = 0; i < this.fileInfoEntries.Count; i++) {
                entry = (HeaderEntry) this.fileInfoEntries[i];
                this.ern.U("X-Bz-Info-");
                this.ern.L(entry.m());
                encoded.i();
                encoded.fS(entry.j());
                this.A(this.ern.L(), encoded.L());
            }

            // Kind 2 makes a token error throw 702 without clearing the account token, and stops
            // SendRequest from attaching the account token.
            this.requestTokenKind = 2;
            this.UploadSimple(uploadUrl.L(), uploadToken.L(), true);
        } finally {
            this.l = false;
            this.ResetRequestState();
        }

        // The file id is read from the reply after the finally block has already reset request
        // state.
        this.O("/json/fileId");
        string result = this.O();
        return (result);
    }

    /// <summary>
    /// Writes the entries under name as one JSON object, putting src_last_modified_millis first
    /// when addModifiedTime holds. With always false and no entries or modified time, nothing is
    /// written, so the request omits the key entirely. Every caller here passes false.
    /// </summary>
    private void WriteFileInfo(string name, bool always) {
        bool addModifiedTime = this.b("fileInfo", name) == 0 && this.clientModifiedTime.K() > 0;
        if (!always && this.fileInfoEntries.Count == 0 && !addModifiedTime) {
            return;
        }

        this.E.CP(name);
        this.E.HT();
        if (addModifiedTime) {
            this.m("src_last_modified_millis", this.clientModifiedTime.L());
        }

        HeaderEntry entry = null;
        for (int i = 0; i < this.fileInfoEntries.Count; i++) {
            entry = (HeaderEntry) this.fileInfoEntries[i];
            this.m(entry.m(), entry.j());
        }

        this.E.HR();
    }

    /// <summary>
    /// Authorizes only when no account token is held, for example on first use or after
    /// HandleErrorResponse cleared an expired one.
    /// </summary>
    private void EnsureAuthorized() {
        if (this.authorizationToken.K() == 0) {
            this.Authorize2();
        }

    }

    /// <summary>
    /// Overwrites url with {apiUrl}/b2api/v2/{operation}, for example
    /// {apiUrl}/b2api/v2/b2_list_buckets.
    /// </summary>
    private void BuildApiUrl(string operation, TextBuffer url) {
        url.U(this.apiUrl.L());
        url.L("/b2api/");
        url.L("v2");
        url.S('/');
        url.L(operation);
    }

    /// <summary>
    /// The Range header value is produced by Ks into ern. ii runs in finally even when the request
    /// throws, and only a completed request reaches the final call on uploadStream.
    /// </summary>
    private void PerformDownload(string url, string authToken) {
        this.Ks(this.ern);
        this.D("Range", this.ern.L());
        try {
            this.Kf(true);
            this.KX(true);
            this.HG(authToken);
            this.m(url, 1, "", false);
        } finally {
            this.ii();
        }

        this.w(this.uploadStream, true);
    }

    /// <summary>
    /// Uses downloadUrl as it stands and does not authorize first. Any InteropException from the
    /// request, whatever its code, yields false.
    /// </summary>
    protected internal bool FileExists(string bucketName, string fileName) {
        TextBuffer url = new TextBuffer();
        url.U(this.downloadUrl.L());
        url.L("/file/");
        url.fS(bucketName);
        url.S('/');
        url.fS(fileName);
        try {
            this.X(url.L(), 3, "");
            return (true);
        } catch (InteropException) {
        }

        return (false);
    }

    /// <summary>
    /// Hashes either the file at path or the given stream: UploadSimple passes the temp path and
    /// null, while SendPart passes an empty path and the part.
    /// </summary>
    private void ComputeSha1(string path, UploadStream stream, TextBuffer hash) {
        this.S("sha1", path, stream, this.uploadStream, false, false, hash);
    }

    /// <summary>
    /// Fills record from the top-level JSON of the b2_get_file_info reply; DeleteFile uses the file
    /// name taken from it.
    /// </summary>
    private void GetFileInfo(string fileId, FileRecord record) {
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_get_file_info", url);
        this.ri("fileId", fileId);
        this.X(url.L(), 1, "");
        this.ParseFileRecord("/json", record);
    }

    /// <summary>
    /// Shared by name, unfinished-large-file and version listings (kinds 0, 1 and 2). A call
    /// continues only when it has the same kind as the last one and that kind's cursor is held;
    /// otherwise it starts over. If the key is limited to a name prefix and no prefix is set, that
    /// prefix is stored in namePrefix and stays there for later calls.
    /// </summary>
    private void ListFiles(int kind, string bucketId) {
        TextBuffer url = new TextBuffer();
        bool continuing = (this.lastListKind == kind)
            && ((kind == 2) ? (this.continuationToken.K() > 0) : (this.nextFileCursor.K() > 0));
        if ((this.T(this.accountInfo.m()) > 0) && (this.namePrefix.K() == 0)) {
            this.namePrefix.U(this.accountInfo.m());
        }

        this.ri("bucketId", bucketId);
        // The unfinished-large-file listing takes namePrefix as its parameter name; the other two
        // listings take prefix.
        this.rK((kind == 1) ? "namePrefix" : "prefix", this.namePrefix.L());
        StringList tokens;
        switch (kind) {
        case 0:
            this.BuildApiUrl("b2_list_file_names", url);
            this.rK("delimiter", this.delimiter.L());
            // maxFileCount is sent only when MaxResults is not -1.
            this.U(this.maxResults != -1, "maxFileCount", this.maxResults);
            if (continuing) {
                this.ri("startFileName", this.nextFileCursor.L());
            }
            break;
        case 1:
            this.BuildApiUrl("b2_list_unfinished_large_files", url);
            if (continuing) {
                this.ri("startFileId", this.nextFileCursor.L());
            }
            break;
        case 2:
            this.BuildApiUrl("b2_list_file_versions", url);
            this.rK("delimiter", this.delimiter.L());
            this.U(this.maxResults != -1, "maxFileCount", this.maxResults);
            if (continuing) {
                tokens = new StringList();
                // continuationToken holds either nextFileName alone or
                // nextFileName<#[|]#>nextFileId; startFileId is sent only when both parts are
                // present.
                this.Yw(this.continuationToken.L(), "<#[|]#>", tokens);
                this.ri("startFileName", tokens.D(0));
                this.S(tokens.L() == 2, "startFileId", tokens.D(1));
            }
            break;
        }

        this.X(url.L(), 1, "");
        // The file list is kept only when eqs is set and this call continues the same kind of
        // listing, so pages pile up only in that case.
        if (!(this.eqs && (this.lastListKind == kind) && continuing)) {
            this.files.Clear();
        }

        this.ParseFiles();
        switch (kind) {
        case 0:
            if (!this.e("/json/nextFileName", true, this.nextFileCursor)) {
                this.nextFileCursor.i();
            }
            break;
        case 1:
            if (!this.e("/json/nextFileId", true, this.nextFileCursor)) {
                this.nextFileCursor.i();
            }
            break;
        case 2:
            // Example: a reply with nextFileName a.txt and nextFileId abc gives a.txt<#[|]#>abc. A
            // null nextFileId leaves just a.txt, and a missing nextFileName empties the token so
            // the next call starts over.
            if (this.e("/json/nextFileName", true, this.continuationToken)) {
                if (this.b("/json/nextFileId") && !this.GS()) {
                    this.continuationToken.L("<#[|]#>");
                    this.continuationToken.L(this.O());
                }
            } else {
                this.continuationToken.i();
            }
            break;
        }

        // Recorded only after a successful reply, so a failed request leaves the previous kind in
        // place.
        this.lastListKind = kind;
    }

    /// <summary>
    /// Pages through b2_list_file_versions with fileName as the prefix, 10000 entries per page,
    /// until the reply returns neither nextFileName nor nextFileId. The prefix query can return
    /// other names that start with fileName, and the check on each entry's fileName decides which
    /// ids are kept.
    /// </summary>
    private void CollectFileVersionIds(string bucketId, string fileName, StringList fileIds) {
        TextBuffer url = new TextBuffer();
        TextBuffer startFileName = new TextBuffer();
        TextBuffer startFileId = new TextBuffer();
        this.BuildApiUrl("b2_list_file_versions", url);
        do {
            this.ri("bucketId", bucketId);
            this.rL("maxFileCount", 10000);
            this.ri("prefix", fileName);
            this.rK("startFileName", startFileName.L());
            this.rK("startFileId", startFileId.L());
            this.X(url.L(), 1, "");
            this.O("/json/files");
            int count = this.n();
            for (int i = 1; i <= count; i++) {
                this.K("/json/files", i, "/fileName");
                if (this.b(fileName, this.O()) != 0) {
                    continue;
                }

                this.K("/json/files", i, "/fileId");
                fileIds.L(this.O());
            }

            if (!this.e("/json/nextFileName", true, startFileName)) {
                startFileName.i();
            }

            if (!this.e("/json/nextFileId", true, startFileId)) {
                startFileId.i();
            }
        } while ((startFileName.K() > 0) || (startFileId.K() > 0));
    }

    /// <summary>
    /// Fetches one page of parts, starting at startPart when it is held, appends the page to parts,
    /// and writes nextPartNumber back into startPart or empties it after the last page, so callers
    /// loop until startPart is empty. parts is cleared on the first page (empty startPart), and on
    /// every page when notify is set and eqs is not.
    /// </summary>
    private void ListParts(string fileId, int maxCount, bool notify, ObjectList parts, TextBuffer startPart) {
        TextBuffer url = new TextBuffer();
        this.BuildApiUrl("b2_list_parts", url);
        this.ri("fileId", fileId);
        this.U((startPart.K() > 0), "startPartNumber", startPart.A());
        this.U(maxCount != -1, "maxPartCount", maxCount);
        this.X(url.L(), 1, "");
        if ((notify && !this.eqs) || (startPart.K() == 0)) {
            parts.Clear();
        }

        this.ParseParts(notify, parts);
        if (!this.e("/json/nextPartNumber", true, startPart)) {
            startPart.i();
        }
    }

    /// <summary>
    /// Throws 600 before storing anything else unless the reply has both apiUrl and downloadUrl.
    /// The token goes into both accountInfo and authorizationToken, and capabilities are joined
    /// with commas into one string.
    /// </summary>
    private void ParseAuthorizeResponse() {
        if (!this.L("/json/apiUrl", this.apiUrl) || !this.L("/json/downloadUrl", this.downloadUrl)) {
            throw new InteropException(600, "The server's response did not include the required information.");
        }

        if (this.b("/json/accountId")) {
            this.accountInfo.U(this.O());
        }

        if (this.b("/json/allowed/bucketId") && !this.GS()) {
            this.accountInfo.h(this.O());
        }

        if (this.b("/json/allowed/bucketName") && !this.GS()) {
            this.accountInfo.K(this.O());
        }

        if (this.b("/json/allowed/namePrefix") && !this.GS()) {
            this.accountInfo.g(this.O());
        }

        if (this.b("/json/authorizationToken")) {
            this.accountInfo.F(this.O());
            this.authorizationToken.U(this.O());
        }

        if (this.b("/json/allowed/capabilities")) {
            StringList capabilities = new StringList();
            this.i(capabilities);
            this.h(capabilities, ",", this.ern);
            this.accountInfo.O(this.ern.L());
        }

        if (this.b("/json/absoluteMinimumPartSize")) {
            this.accountInfo.b(this.Z());
        }

        if (this.b("/json/recommendedPartSize")) {
            long partSize = this.Z();
            this.accountInfo.y(partSize);
            // FragmentSize and SimpleUploadLimit follow the server only when FragmentSize is still
            // -1 or the credentials changed. A recommended size of 100000000 gives a fragment of
            // 100000000 and a limit of 200000000. A size above Int32.MaxValue caps the fragment at
            // Int32.MaxValue, while the limit still doubles the full size.
            if ((this.eqy == -1) || this.credentialsChanged) {
                this.eqy                = (partSize > 2147483647L) ? Int32.MaxValue : (int) partSize;
                this.SimpleUploadLimit  = 2L * partSize;
                this.credentialsChanged = false;
            }
        }
    }

    /// <summary>
    /// Adds one BucketItem per entry of /json/buckets, counting from 1, and notifies the listener
    /// after each. When withMetadata holds, bucketInfo pairs are reported with the bucket id as
    /// owner and an empty file id, and they are kept in fileInfoEntries only when keepEntries is
    /// true.
    /// </summary>
    private void ParseBuckets(bool withMetadata, bool keepEntries) {
        this.O("/json/buckets");
        TextBuffer path = new TextBuffer();
        int count = this.n();
        for (int i = 1; i <= count; i++) {
            this.S("/json/buckets", i);
            path.U(this.i());
            BucketItem bucket = new BucketItem();
            if (this.X(path.L(), "/bucketId")) {
                bucket.L(this.O());
            }

            if (this.X(path.L(), "/bucketType")) {
                bucket.m(this.O());
            }

            if (this.X(path.L(), "/bucketName")) {
                bucket.i(this.O());
            }

            if (this.X(path.L(), "/revision")) {
                bucket.K(this.Z());
            }

            this.buckets.Add(bucket);
            this.NotifyBucketChanged(bucket.JG(), bucket.JW(), bucket.Jk(), bucket.Jp());
            if (withMetadata && this.X(path.L(), "/bucketInfo") && (this.n() > 0)) {
                path.U(this.i());
                this.ParseFileInfo(path.L(), bucket.JG(), "", keepEntries ? this.fileInfoEntries : null);
            }
        }
    }

    /// <summary>
    /// Appends one FileRecord per entry of /json/files and raises NotifyFileAdded for each;
    /// ListFiles decides beforehand whether the list was cleared. Per-file fileInfo is reported
    /// only when ListWithMetadata is true and is never stored.
    /// </summary>
    private void ParseFiles() {
        this.O("/json/files");
        TextBuffer path = new TextBuffer();
        int count = this.n();
        for (int i = 1; i <= count; i++) {
            this.S("/json/files", i);
            path.U(this.i());
            FileRecord record = new FileRecord();
            this.ParseFileRecord(path.L(), record);
            this.files.Add(record);
            this.NotifyFileAdded(record.X(), record.h(), record.A(), record.R(), record.O(), record.j(), record.P(), record.n(), record.K());
            if (this.listWithMetadata && this.X(path.L(), "/fileInfo") && (this.n() > 0)) {
                path.U(this.i());
                this.ParseFileInfo(path.L(), record.A(), record.X(), null);
            }
        }
    }

    /// <summary>
    /// A field missing from the reply leaves the record's default value. For contentType, fileId,
    /// contentMd5, the modified time and contentSha1, a null value is skipped as well, and
    /// contentSha1 also goes through a check against the literal none.
    /// </summary>
    private void ParseFileRecord(string path, FileRecord record) {
        if (this.X(path, "/bucketId")) {
            record.L(this.O());
        }

        if (this.X(path, "/contentType") && !this.GS()) {
            record.m(this.O());
        }

        if (this.X(path, "/uploadTimestamp")) {
            record.i(this.Z());
        }

        if (this.X(path, "/fileId") && !this.GS()) {
            record.K(this.O());
        }

        if (this.X(path, "/action")) {
            record.e(this.O());
        }

        if (this.X(path, "/contentMd5") && !this.GS()) {
            record.w(this.O());
        }

        if (this.X(path, "/fileInfo/src_last_modified_millis") && !this.GS()) {
            record.O(this.Z());
        }

        if (this.X(path, "/fileName")) {
            record.U(this.O());
        }

        if (this.X(path, "/contentSha1") && !this.GS() && (this.e("none", this.O()) != 0)) {
            record.A(this.O());
        }

        if (this.X(path, "/contentLength")) {
            record.y(this.Z());
        }
    }

    /// <summary>
    /// Walks the key/value pairs under path. Each pair is added to entries when a list is given,
    /// and reported through NotifyFileVersion when ownerId is non-empty. With a null list and an
    /// empty owner, the walk has no effect.
    /// </summary>
    private void ParseFileInfo(string path, string ownerId, string fileId, ObjectList entries) {
        bool notify = this.T(ownerId) > 0;
        this.O(path);
        int count = this.n();
        for (int i = 1; i <= count; i++) {
            this.S(path, i);
            if (entries != null) {
                HeaderEntry entry = new HeaderEntry();
                entry.L(this.m());
                entry.m(this.O());
                entries.Add(entry);
            }

            if (notify) {
                this.NotifyFileVersion(ownerId, fileId, this.m(), this.O());
            }
        }
    }

    /// <summary>
    /// Builds one PartRecord per entry of /json/parts, counting from 1, and appends it to parts;
    /// the listener is told about each part only when notify is true.
    /// </summary>
    private void ParseParts(bool notify, ObjectList parts) {
        this.O("/json/parts");
        TextBuffer path = new TextBuffer();
        int count = this.n();
        for (int i = 1; i <= count; i++) {
            this.S("/json/parts", i);
            path.U(this.i());
            PartRecord part = new PartRecord();
            if (this.X(path.L(), "/uploadTimestamp")) {
                part.S(this.Z());
            }

            if (this.X(path.L(), "/contentMd5") && !this.GS()) {
                part.P(this.O());
            }

            if (this.X(path.L(), "/partNumber")) {
                part.A(this.P());
            }

            if (this.X(path.L(), "/contentSha1")) {
                part.L(this.O());
            }

            if (this.X(path.L(), "/contentLength")) {
                part.S(this.Z());
            }

            parts.Add(part);
            if (notify) {
                this.NotifyPartUploaded(part.b(), part.e(), part.v(), part.i(), part.A());
            }
        }
    }

    /// <summary>
    /// uploadUrl first holds the API call URL and is then overwritten with the returned upload URL.
    /// For parts, id is a large file id; otherwise it is a bucket id.
    /// </summary>
    private void GetUploadUrl(string id, bool forPart, TextBuffer uploadUrl, TextBuffer uploadToken) {
        this.BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", uploadUrl);
        this.ri(forPart ? "fileId" : "bucketId", id);
        this.X(uploadUrl.L(), 1, "");
        this.O("/json/uploadUrl");
        uploadUrl.U(this.O());
        this.O("/json/authorizationToken");
        uploadToken.U(this.O());
    }

    /// <summary>
    /// Starts a new large file unless largeFileId is already held, for example after
    /// SetResumableUploadState, in which case the upload resumes at the stored part number. State
    /// is cleared only on success, so after a failure GetResumableUploadState still describes the
    /// unfinished upload. Returns the large file id, and any temp copy is deleted in finally.
    /// </summary>
    private string UploadLargeFile(string bucketId, string fileName, long size) {
        TextBuffer tempPath = new TextBuffer();
        bool tempCreated = false;
        bool condition;
        string result;
        try {
            this.l = true;
            this.iA();
            condition = this.largeFileId.K() > 0;
            if (!condition) {
                this.largeFileId.U(this.StartLargeFile(bucketId, fileName));
                this.partNumber = 1;
            }

            // B grows by each sent part's length in UploadPart and is set back to 0 only after a
            // finished upload here, so it decides whether parts remain to be sent.
            if (this.B < size) {
                condition = ((size > 0) || (this.erh != null)) && ((ChunkedUploadBase) this).D();
                if (condition) {
                    this.KO(tempPath);
                    this.L(tempPath.L(), true, this.uploadStream, this.erh);
                    tempCreated = true;
                    size        = this.Kv(tempPath.L());
                }

                // A part URL and token from the resumable state are reused only when both are
                // held; otherwise new ones are fetched for largeFileId.
                condition = (this.partUploadUrl.K() == 0) || (this.partAuthToken.K() == 0);
                if (condition) {
                    this.GetUploadUrl(this.largeFileId.L(), true, this.partUploadUrl, this.partAuthToken);
                }

                this.R(size, this.uploadStream, tempPath.L());
            }

            // Also reached when no bytes remain, so a resumed upload whose parts were all sent
            // only needs finishing.
            this.FinishLargeFile(this.largeFileId.L());
            this.ern.U(this.largeFileId.L());
            this.B = 0L;
            this.partNumber = 0;
            this.partUploadUrl.i();
            this.partAuthToken.i();
            this.largeFileId.i();
            result = this.ern.L();
        } finally {
            this.l = false;
            if (tempCreated) {
                this.KB(tempPath.L());
            }

            this.ResetRequestState();
        }

        return (result);
    }

    /// <summary>
    /// When useTempFile holds, there is data or erh is set, and the D check passes, the source is
    /// first copied to a temp file and its length taken from that file. The SHA1 header is computed
    /// over the same source and the token set before sending. ib always runs in finally, and the
    /// temp file is then deleted.
    /// </summary>
    private void UploadSimple(string uploadUrl, string uploadToken, bool useTempFile) {
        ((ChunkedUploadBase) this).Z();
        TextBuffer tempPath = new TextBuffer();
        bool tempCreated = false;
        long length = this.KM(this.uploadStream);
        if (useTempFile && ((length > 0L) || (this.erh != null)) && ((ChunkedUploadBase) this).D()) {
            this.KO(tempPath);
            this.L(tempPath.L(), true, this.uploadStream, this.erh);
            tempCreated = true;
            length      = this.Kv(tempPath.L());
        }

        try {
            this.KE(length);
            this.ComputeSha1(tempPath.L(), null, this.ern);
            this.A("X-Bz-Content-Sha1", this.ern.L());
            this.HG(uploadToken);
            bool sendBuffer = this.Ki(tempPath.L());
            if (sendBuffer) {
                this.SendRequest(uploadUrl, 2, this.uploadStream.U(), this.uploadStream.c(), true);
            } else {
                this.X(uploadUrl, 2, "");
            }
        } finally {
            this.ib();
            if (tempCreated) {
                this.KB(tempPath.L());
            }
        }
    }

    /// <summary>
    /// Runs for each part of a large upload. On error 702 (a busy service or an expired upload
    /// token, according to HandleErrorResponse) it fetches a new part URL and token once and
    /// resends the same part with the same hash. Any other error, or a second failure, propagates.
    /// retryingPart makes the reset between attempts skip the base reset.
    /// </summary>
    protected internal override void SendPart(UploadStream part, long offset) {
        TextBuffer hash = new TextBuffer();
        try {
            this.ComputeSha1("", part, hash);
            this.UploadPart(part, hash.L());
        } catch (InteropException ex) {
            if (ex.ErrorCode() != 702) {
                throw;
            }

            this.retryingPart = true;
            this.ResetRequestState();
            this.GetUploadUrl(this.largeFileId.L(), true, this.partUploadUrl, this.partAuthToken);
            this.UploadPart(part, hash.L());
        } finally {
            this.retryingPart = false;
            this.ResetRequestState();
        }
    }

    /// <summary>
    /// partNumber and B advance only after SendRequest returns, so a failed part is retried under
    /// the same number. Example: parts of 100 and 50 bytes move partNumber from 1 to 3 and add 150
    /// to B.
    /// </summary>
    private void UploadPart(UploadStream part, string sha1) {
        this.requestTokenKind = 3;
        this.HG(this.partAuthToken.L());
        this.y("X-Bz-Part-Number", this.partNumber);
        this.A("X-Bz-Content-Sha1", sha1);
        this.SendRequest(this.partUploadUrl.L(), 2, part.U(), part.c(), true);
        this.B += part.c();
        this.partNumber += 1;
    }

    /// <summary>
    /// Adds extraQueryParams first, then takes the pairs already in url after '?'. A pair with no
    /// '=' is kept with an empty value, and a pair whose '=' sits at position 0 is dropped.
    /// Example: ?x=1&amp;y yields x with value 1 and y with an empty value. Finally every entry of
    /// G is written after the base URL as ?name=value, joined by '&amp;'.
    /// </summary>
    private void BuildRequestUrl(string url, TextBuffer result) {
        result.U(url);
        result.w();
        for (int i = 0; i < this.extraQueryParams.Count; i++) {
            HttpHeader param = (HttpHeader) this.extraQueryParams[i];
            this.ri(param.L(), param.m());
        }

        int queryStart = result.rU('?');
        if (queryStart > -1) {
            StringList pairs = new StringList();
            this.Yw(result.fw(queryStart + 1), "&", pairs);
            result.m(0, queryStart);
            TextBuffer name = new TextBuffer();
            TextBuffer value = new TextBuffer();
            for (int i = 0; i < pairs.L(); i++) {
                name.U(pairs.D(i));
                int separator = name.rU('=');
                if ((separator >= 0) && (separator < (name.K() - 1))) {
                    if (separator <= 0) {
                        continue;
                    }

                    value.U(name.fw(separator + 1));
                    name.m(0, separator);
                } else {
                    value.i();
                }

                this.ri(name.L(), value.L());
            }
        }

        for (int i = 0; i < this.G.Count; i++) {
            HttpHeader param = (HttpHeader) this.G[i];
            result.S((i > 0) ? '&' : '?');
            result.fS(param.L());
            result.S('=');
            result.fS(param.m());
        }
    }

    /// <summary>
    /// Reads rawHeaders line by line on CRLF. A line containing a colon starts a new header, split
    /// at that colon, with the value taken from after it. A line without a colon is joined to the
    /// previous header with a space, and such a line is dropped when no header has started yet.
    /// </summary>
    protected internal void ParseResponseHeaders() {
        TextBuffer line = new TextBuffer();
        LineReader reader = new LineReader();
        HeaderEntry2 header = null;
        reader.L(this.rawHeaders.L(), "\r\n");
        reader.L(true);
        while (reader.K()) {
            line.U(reader.m());
            int colon = line.rU(':');
            if (colon >= 0) {
                header = new HeaderEntry2();
                header.Nq(line.L(), colon);
                line.fy(colon + 1);
                line.e();
                header.A(line.L());
                this.eri.Add(header);
            } else if (header != null) {
                line.e();
                header.X(" ");
                header.X(line.L());
            }
        }
    }

    /// <summary>
    /// Formats every eri entry as "Name: value" followed by CRLF and hands the whole block to Hk;
    /// ResetRequestState later passes an empty string to Hk.
    /// </summary>
    private void ApplyRequestHeaders() {
        TextBuffer headers = new TextBuffer();
        HttpHeader header = null;
        for (int i = 0; i < this.eri.Count; i++) {
            header = (HttpHeader) this.eri[i];
            headers.L(header.L());
            headers.L(": ");
            headers.L(header.m());
            headers.L("\r\n");
        }

        this.Hk(headers.L());
    }

    protected internal override void SendRequest(string url, int method, byte[] data, int length, bool flag) {
        if (length < 0) {
            length = data.Length;
        }

        TextBuffer requestUrl = new TextBuffer();
        try {
            if (this.requestTokenKind == 0) {
                this.HG(this.authorizationToken.L());
            }

            this.BuildRequestUrl(url, requestUrl);
            this.ParseResponseHeaders();
            this.ApplyRequestHeaders();
            this.tK(requestUrl.L());
            this.i(data, 0, length);
            this.U(method, flag);
        } finally {
            if (!this.l) {
                this.iA();
            }

            this.@if();
            this.ResetRequestState();
        }
    }

    /// <summary>
    /// Sets the token kind back to 0 and passes empty strings for the key id, key, token, content
    /// type, header block and the HM value. With retryingPart set, it clears only eri and
    /// extraQueryParams instead of calling the base reset.
    /// </summary>
    protected internal override void ResetRequestState() {
        this.requestTokenKind = 0;
        if (this.retryingPart) {
            this.eri.Clear();
            this.extraQueryParams.Clear();
        } else {
            base.ResetRequestState();
        }

        this.Ha("");
        this.Hx("");
        this.HG("");
        this.HV("");
        this.Hk("");
        this.HM("");
    }

    /// <summary>
    /// Builds "Server Error [code]: message" from the JSON reply, or a fixed text when it cannot be
    /// parsed. It then picks the exception code by searching that text and always throws. Bad or
    /// expired tokens give 700, 701 or 702 depending on requestTokenKind; a busy, unavailable
    /// service gives 702; unauthorized or unsupported gives 603; anything else gives 600.
    /// </summary>
    protected internal override void HandleErrorResponse(TextBuffer response) {
        TextBuffer message = new TextBuffer();
        base.y();
        try {
            this.exl.P(response.L());
            this.exl.HA();
            this.exl.D("/json/code");
            message.S("Server Error [%s]", new object[] { this.O() });
            if (base.b("/json/message") && !this.GS()) {
                message.e(": %s", new object[] { this.O() });
            }
        } catch (Exception) {
            message.U("Unable to parse the response error from the received data.");
        }

        // Example: expired_auth_token during a part upload (kind 3) clears the part URL and token
        // and throws 702, which SendPart catches before fetching new ones. With kind 0 the account
        // token is cleared, so the next EnsureAuthorized authorizes again.
        if (message.fL("bad_auth_token") || message.fL("expired_auth_token")) {
            int code = 700;
            switch (this.requestTokenKind) {
            case 0:
                this.authorizationToken.i();
                break;
            case 1:
                code = 701;
                break;
            case 2:
                code = 702;
                break;
            case 3:
                this.partAuthToken.i();
                this.partUploadUrl.i();
                code = 702;
                break;
            }

            throw new InteropException(code, message.L());
        }

        // Both words must appear in the text; service_unavailable alone falls through to the later
        // checks.
        if (message.fL("service_unavailable") && message.fL("busy")) {
            throw new InteropException(702, message.L());
        }

        if (message.fL("unauthorized") || message.fL("unsupported")) {
            throw new InteropException(603, message.L());
        }

        throw new InteropException(600, message.L());
    }

    /// <summary>
    /// Each forwarding method passes its arguments to the listener unchanged and does nothing when
    /// there is no listener.
    /// </summary>
    public void NotifyFileUpdated(string id, string name, string bucketId, string type, string action, long size) {
        if (this.listener != null) {
            this.listener.NotifyFileUpdated(id, name, bucketId, type, action, size);
        }
    }

    public void NotifyBucketChanged(string bucketId, string bucketType, string bucketName, long revision) {
        if (this.listener != null) {
            this.listener.NotifyBucketChanged(bucketId, bucketType, bucketName, revision);
        }
    }

    public void NotifyFileAdded(string bucketId, string fileName, string fileId, long contentLength, string contentType, long uploadTimestamp, long modifiedTime, string contentMd5, string contentSha1) {
        if (this.listener != null) {
            this.listener.NotifyFileAdded(bucketId, fileName, fileId, contentLength, contentType, uploadTimestamp, modifiedTime, contentMd5, contentSha1);
        }
    }

    /// <summary>
    /// cancel is an array and therefore passed by reference, so a listener can set an element that
    /// the caller reads after this returns.
    /// </summary>
    public override void NotifyPartProgress(int current, int total, bool[] cancel) {
        if (this.listener != null) {
            this.listener.NotifyPartProgress(current, total, cancel);
        }
    }

    public void NotifyFileVersion(string ownerId, string fileId, string key, string value) {
        if (this.listener != null) {
            this.listener.NotifyFileVersion(ownerId, fileId, key, value);
        }
    }

    public void NotifyPartUploaded(int partNumber, string sha1, long length, long timestamp, string md5) {
        if (this.listener != null) {
            this.listener.NotifyPartUploaded(partNumber, sha1, length, timestamp, md5);
        }
    }
}
}
