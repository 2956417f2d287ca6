/*
 * Wraps a cloud file-storage REST API, whose files and folders are named by ids with an "f:" or
 * "d:" type prefix, and lists, searches, copies, creates, updates, deletes, downloads and uploads
 * them. Public operations build a URL and often a JSON body, send it, and parse the JSON reply
 * into ResourceItem objects. List and search results collect in the resources list and are
 * reported to the listener. SendBytes builds the final URL through BuildRequestUrl and ends by
 * calling ResetRequestState, so per-request switches such as clearContentType and skipQueryParams
 * must be set right before the request they affect. Uploads go either as one multipart request or,
 * when esp holds, through an upload session: chunks are sent by UploadChunk, then the listed parts
 * are committed.
 */
using System;

namespace Compression {
    /// <summary>
    /// Passes itself to the OAuth helper as its settings and listener, and forwards every listener
    /// callback to the owner only when the owner implements IClientListener.
    /// </summary>
    internal class CloudFileClient : ApiClientBase, IClientListener, IFileRequestHandler, IRequestSettings {
        /// <summary>
        /// Shared link access level, kept in 0..2 by SetCreateLinkAccess; ParseLinkAccess uses the
        /// same numbering, with 1 for "company", 2 for "collaborators" and 0 for anything else.
        /// </summary>
        private int createLinkAccess;
        private bool createLinkAllowDownloads;
        /// <summary>
        /// DownloadFile fetches file content when this is 0 and a thumbnail for any other value;
        /// ResetState puts it back to 0.
        /// </summary>
        private int downloadType;
        private bool hashSimpleUploads;
        /// <summary>
        /// -1 means no limit pair is sent: ListItems passes the value only when it is above zero.
        /// </summary>
        private int maxResults;
        private int maxSearchResults;
        /// <summary>
        /// 0 asks for a jpg thumbnail and 1 for a png, as mapped by FormatThumbnailExtension.
        /// </summary>
        private int thumbnailFormat;
        /// <summary>
        /// Size code 0..6 that FormatThumbnailDimension turns into a pixel value from 32 to 320.
        /// </summary>
        private int thumbnailSize;
        private MultipartBody multipartBody;
        private OAuthClient oauth;

        /// <summary>
        /// When set, SendBytes clears the content type for that one request and restores it
        /// afterwards; ResetRequestState clears the flag.
        /// </summary>
        private bool clearContentType;
        /// <summary>
        /// When set, BuildRequestUrl leaves out the user-supplied queryParams, so uploads, commits
        /// and updates do not carry list or search parameters.
        /// </summary>
        private bool skipQueryParams;
        /// <summary>
        /// Type of the previous ListItems call, or -1 before any list; a stored marker is only
        /// reused when the same list type is asked for again.
        /// </summary>
        private int lastListType;
        /// <summary>
        /// While true, ResetRequestState does nothing, so parameters set for a request survive a
        /// failed send and can be reused for a retry.
        /// </summary>
        private bool keepRequestState;

        private ClientStatus accountStatus = new ClientStatus();
        private ObjectList fieldList = new ObjectList();
        private ObjectList queryParams = new ObjectList();
        private ObjectList resources = new ObjectList();
        /// <summary>
        /// Local copy of the token set through SetAccessToken; SendBytes treats an empty value as
        /// "no token given" and asks the OAuth helper instead.
        /// </summary>
        private TextBuilder accessToken = new TextBuilder();
        private TextBuilder createLinkExpiration = new TextBuilder();
        private TextBuilder createLinkPassword = new TextBuilder();
        private TextBuilder defaultAccountFields = new TextBuilder();
        private TextBuilder defaultResourceFields = new TextBuilder();
        private TextBuilder metadataUpdateOrder = new TextBuilder();
        private UploadBuffer uploadBuffer = new UploadBuffer();
        /// <summary>
        /// Holds the next_marker after a folder listing (type 0) or the next offset after a trash
        /// listing (type 2); an empty value means there is no further page.
        /// </summary>
        private TextBuilder listMarker = new TextBuilder();
        /// <summary>
        /// Status endpoint of the current upload session, read by ReadUploadSession; chunk uploads,
        /// the parts query and the commit all build their URLs from it.
        /// </summary>
        private TextBuilder resumeUrl = new TextBuilder();
        /// <summary>
        /// Value of the Retry-After response header from the last thumbnail download, cleared
        /// before each thumbnail request.
        /// </summary>
        private TextBuilder retryAfter = new TextBuilder();
        /// <summary>
        /// Next search offset, filled by ReadPagingOffset after a search and sent by the next
        /// search while non-empty.
        /// </summary>
        private TextBuilder searchOffset = new TextBuilder();
        private TextBuilder clientCreatedTime = new TextBuilder();
        private TextBuilder clientModifiedTime = new TextBuilder();
        private TextBuilder uploadExpDate = new TextBuilder();
        private TextBuilder versionId = new TextBuilder();
        /// <summary>
        /// Next offset for version listings (type 3), handled like searchOffset.
        /// </summary>
        private TextBuilder versionsOffset = new TextBuilder();
        private IClientListener listener = null;
        /// <summary>
        /// When non-empty, UploadMultipart writes the multipart body into this path, sends it from
        /// the file and deletes the file afterwards.
        /// </summary>
        private TextBuilder uploadTempFile = new TextBuilder();

        /// <summary>
        /// The owner becomes the listener only if it implements IClientListener; otherwise
        /// callbacks are dropped.
        /// </summary>
        public CloudFileClient(object owner, object config) : base(owner, config) {
            if (owner is IClientListener) {
                listener = (IClientListener)owner;
            }
            multipartBody = new MultipartBody(owner, config);
            oauth = new OAuthClient(null, config, this);
            // Sets the OAuth authorize and token endpoints; ResetState repeats this call so a
            // Reset leaves the helper set up the same way.
            oauth.l("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
            // Runs the shared default setup, so the constructor and Reset start from the same
            // state.
            ResetState();
        }

        /// <summary>
        /// Puts every setting back to its default: limits to -1, link downloads allowed, JSON
        /// content type, the default field lists, and cleared markers, offsets, session data and
        /// token.
        /// </summary>
        private void ResetState() {
            createLinkAccess = 0;
            createLinkAllowDownloads = true;
            downloadType = 0;
            // esf is the upload part size; -1 stands until an upload session reply sets it.
            esf = -1;
            hashSimpleUploads = false;
            clearContentType = false;
            skipQueryParams = false;
            lastListType = -1;
            maxResults = -1;
            maxSearchResults = -1;
            keepRequestState = false;
            thumbnailFormat = 0;
            thumbnailSize = 0;
            // JSON is the default content type; multipart uploads and chunk uploads replace it for
            // their own requests.
            tK("application/json");
            jg(1);
            accountStatus.e();
            createLinkExpiration.D();
            createLinkPassword.D();
            // Comma-separated field list offered as the default for account queries; it can be
            // replaced through the DefaultAccountFields parameter.
            defaultAccountFields.o("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
            // Default value of the fields pair sent when fetching, listing (except versions) and
            // updating items, so replies carry everything ParseResource reads, such as etag, sha1
            // and shared_link.
            defaultResourceFields.o("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
            fieldList.Clear();
            metadataUpdateOrder.D();
            multipartBody.u();
            queryParams.Clear();
            resources.Clear();
            uploadBuffer.a();
            listMarker.D();
            resumeUrl.D();
            retryAfter.D();
            searchOffset.D();
            uploadTempFile.D();
            clientCreatedTime.D();
            clientModifiedTime.D();
            uploadExpDate.D();
            versionId.D();
            versionsOffset.D();
            accessToken.D();
            oauth.l("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
        }

        /// <summary>
        /// Keeps the token locally as well as in the base; SendBytes checks the local copy to
        /// decide whether the OAuth helper must supply one.
        /// </summary>
        public override void SetAccessToken(string token) {
            accessToken.o(token);
            base.SetAccessToken(token);
        }

        /// <summary>
        /// Returns only the local copy; a token that SendBytes got from the OAuth helper goes to
        /// the base and is not stored here.
        /// </summary>
        public override string GetAccessToken() {
            return accessToken.e();
        }

        public int GetCreateLinkAccess() {
            return createLinkAccess;
        }

        /// <summary>
        /// Rejects anything outside 0..2 with error 202, matching the range ParseLinkAccess
        /// produces.
        /// </summary>
        public void SetCreateLinkAccess(int value) {
            if (value < 0 || value > 2) {
                throw new EdiException(202, "CreateLinkAccess must be set to 0, 1, or 2.");
            }
            createLinkAccess = value;
        }

        public int GetMaxResults() {
            return maxResults;
        }

        /// <summary>
        /// Accepts -1 or 1..1000: 0 and 1001 are rejected with error 202, while 1000 is accepted.
        /// </summary>
        public void SetMaxResults(int value) {
            if (!((value == -1 || value >= 1) && value <= 1000)) {
                throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
            }
            maxResults = value;
        }

        public int GetMaxSearchResults() {
            return maxSearchResults;
        }

        /// <summary>
        /// Same rule as SetMaxResults but with an upper bound of 200, used for search limits.
        /// </summary>
        public void SetMaxSearchResults(int value) {
            if (!((value == -1 || value >= 1) && value <= 200)) {
                throw new EdiException(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
            }
            maxSearchResults = value;
        }

        public string GetListMarker() {
            return listMarker.e();
        }

        public void SetListMarker(string value) {
            listMarker.o(value);
        }

        /// <summary>
        /// Returns the live list, so callers see later list results and any Clear done by
        /// ListItems.
        /// </summary>
        public ObjectList GetResources() {
            return resources;
        }

        public int GetThumbnailFormat() {
            return thumbnailFormat;
        }

        /// <summary>
        /// Only 0 (jpg) and 1 (png) are allowed.
        /// </summary>
        public void SetThumbnailFormat(int value) {
            if (value < 0 || value > 1) {
                throw new EdiException(202, "ThumbnailFormat must be set to 0 or 1");
            }
            thumbnailFormat = value;
        }

        public int GetThumbnailSize() {
            return thumbnailSize;
        }

        /// <summary>
        /// Allowed codes are 0..6; FormatThumbnailDimension maps 0 to 32 and 6 to 320.
        /// </summary>
        public void SetThumbnailSize(int value) {
            if (value < 0 || value > 6) {
                throw new EdiException(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
            }
            thumbnailSize = value;
        }

        /// <summary>
        /// Base state is reset first, then this class's settings and buffers go back to their
        /// defaults.
        /// </summary>
        public override void Reset() {
            base.Reset();
            ResetState();
        }

        /// <summary>
        /// Reads the index from the parameter and allows only 0..Count-1 of the resources list; any
        /// other index, including any index on an empty list, throws error 605.
        /// </summary>
        private ResourceItem GetIndexedResource(JsonReader param) {
            int index = param.i();
            if (index < 0 || index >= resources.Count) {
                throw new EdiException(605, "Invalid index.");
            }
            return (ResourceItem)resources[index];
        }

        /// <summary>
        /// Named get/set dispatcher: when param.X() holds, the current value is returned as text;
        /// otherwise the value is stored and an empty string returned. Unknown names go to the
        /// OAuth helper or the base.
        /// </summary>
        protected internal override string ApplyParameter(JsonReader param) {
            // Read-only: only the get form is handled here, so a set falls through to the later
            // checks.
            if (param.a("AccountMaxFileSize") && param.X()) {
                return "" + accountStatus.w();
            }
            if (param.a("ClientCreatedTime")) {
                if (param.X()) {
                    return clientCreatedTime.e();
                }
                clientCreatedTime.o(param.m());
                return "";
            }
            if (param.a("ClientModifiedTime")) {
                if (param.X()) {
                    return clientModifiedTime.e();
                }
                clientModifiedTime.o(param.m());
                return "";
            }
            if (param.a("CreateLinkAccess")) {
                if (param.X()) {
                    return "" + GetCreateLinkAccess();
                }
                SetCreateLinkAccess(param.e());
                return "";
            }
            if (param.a("CreateLinkAllowDownloads")) {
                if (param.X()) {
                    return createLinkAllowDownloads ? "True" : "False";
                }
                // Boolean parameters are returned as "True" or "False" on get.
                createLinkAllowDownloads = param.a();
                return "";
            }
            if (param.a("CreateLinkExpiration")) {
                if (param.X()) {
                    return createLinkExpiration.e();
                }
                createLinkExpiration.o(param.m());
                return "";
            }
            if (param.a("CreateLinkPassword")) {
                if (param.X()) {
                    return createLinkPassword.e();
                }
                createLinkPassword.o(param.m());
                return "";
            }
            if (param.a("DefaultAccountFields")) {
                if (param.X()) {
                    return defaultAccountFields.e();
                }
                defaultAccountFields.o(param.m());
                return "";
            }
            if (param.a("DefaultResourceFields")) {
                if (param.X()) {
                    return defaultResourceFields.e();
                }
                defaultResourceFields.o(param.m());
                return "";
            }
            if (param.a("HashSimpleUploads")) {
                if (param.X()) {
                    return hashSimpleUploads ? "True" : "False";
                }
                hashSimpleUploads = param.a();
                return "";
            }
            if (param.a("MaxResults")) {
                if (param.X()) {
                    return "" + GetMaxResults();
                }
                SetMaxResults(param.e());
                return "";
            }
            if (param.a("MaxSearchResults")) {
                if (param.X()) {
                    return "" + GetMaxSearchResults();
                }
                SetMaxSearchResults(param.e());
                return "";
            }
            if (param.a("MetadataUpdateOrder")) {
                if (param.X()) {
                    return metadataUpdateOrder.e();
                }
                metadataUpdateOrder.o(param.m());
                return "";
            }
            // The Resource* names are read-only and refer to an item of the resources list chosen
            // by the parameter's index.
            if (param.a("ResourceClientCreatedTime") && param.X()) {
                return GetIndexedResource(param).y();
            }
            if (param.a("ResourceClientModifiedTime") && param.X()) {
                return GetIndexedResource(param).s();
            }
            if (param.a("ResourceExpirationTime") && param.X()) {
                return GetIndexedResource(param).r();
            }
            if (param.a("ResourcePurgeTime") && param.X()) {
                return GetIndexedResource(param).l();
            }
            if (param.a("ResourceSharedLinkCanDownload") && param.X()) {
                return GetIndexedResource(param).ty() ? "True" : "False";
            }
            if (param.a("ResourceSharedLinkDownloadURL") && param.X()) {
                return GetIndexedResource(param).ts();
            }
            if (param.a("ResourceSharedLinkExpiration") && param.X()) {
                return GetIndexedResource(param).ti();
            }
            if (param.a("RetryAfter")) {
                if (param.X()) {
                    return retryAfter.e();
                }
                retryAfter.o(param.m());
                return "";
            }
            if (param.a("ThumbnailFormat")) {
                if (param.X()) {
                    return "" + GetThumbnailFormat();
                }
                SetThumbnailFormat(param.e());
                return "";
            }
            if (param.a("ThumbnailSize")) {
                if (param.X()) {
                    return "" + GetThumbnailSize();
                }
                SetThumbnailSize(param.e());
                return "";
            }
            if (param.a("UploadExpDate") && param.X()) {
                return uploadExpDate.e();
            }
            // Both names read the part size esf; -1 until an upload session reply has set it.
            if (param.a("UploadFragmentSize") || param.a("FragmentSize")) {
                if (param.X()) {
                    return "" + esf;
                }
                return "";
            }
            if (param.a("UploadTempFile")) {
                if (param.X()) {
                    return uploadTempFile.e();
                }
                uploadTempFile.o(param.m());
                return "";
            }
            if (param.a("VersionId")) {
                if (param.X()) {
                    return versionId.e();
                }
                versionId.o(param.m());
                return "";
            }
            // Names the OAuth helper claims are answered by it alone and do not reach the base.
            if (oauth != null && oauth.D(param)) {
                return oauth.v(param);
            }
            // A LogLevel set is copied to the OAuth helper and then still goes to the base, so
            // both carry the same level.
            if (param.a("LogLevel") && !param.X()) {
                oauth.v(param);
            }
            return base.ApplyParameter(param);
        }

        /// <summary>
        /// Copies a file or folder (empty not allowed) into parentId, where an empty parent becomes
        /// d:0. The body holds the new name, the parent id without its prefix and, for files only,
        /// the VersionId setting. The new id is returned with the same prefix type as the source.
        /// </summary>
        public string CopyFile(string resourceId, string parentId, string name) {
            ValidateResourceId("ResourceId", resourceId, true, true, false);
            ValidateResourceId("ParentId", parentId, false, true, true);
            TextBuilder url = new TextBuilder();
            // Whether the source is a file decides both the version field and the prefix put on
            // the returned id.
            bool isFile = IsFileId(resourceId);
            BuildResourceUrl("/copy", resourceId, url);
            f();
            base.S.di();
            G("name", name, 2);
            base.S.tm("parent");
            base.S.di();
            // The parent id in the body carries no type prefix, so "d:12" is sent as "12".
            m("id", StripIdPrefix(((StringHelper)this).P(parentId) > 0 ? parentId : "d:0"));
            base.S.@do();
            G("version", isFile ? versionId.e() : "", 2);
            base.S.@do();
            N(url.e(), 2, base.S.e());
            return ParseCreatedId(isFile);
        }

        /// <summary>
        /// Creates a folder under parentId, or under d:0 when parentId is empty, and returns the
        /// new id with a "d:" prefix.
        /// </summary>
        public string CreateFolder(string folderName, string parentId) {
            tn(folderName, "FolderName must be specified when calling this method.");
            ValidateResourceId("ParentId", parentId, false, true, true);
            f();
            base.S.di();
            m("name", folderName);
            base.S.tm("parent");
            base.S.di();
            m("id", StripIdPrefix(((StringHelper)this).P(parentId) > 0 ? parentId : "d:0"));
            base.S.@do();
            base.S.@do();
            N("https://api.box.com/2.0/folders", 2, base.S.e());
            return ParseCreatedId(false);
        }

        /// <summary>
        /// Deletes a file or folder. Items that resource.tD() marks go to the /trash path, the
        /// item's etag is sent as If-Match, and folders get recursive=true.
        /// </summary>
        public void DeleteResource(string resourceId) {
            ValidateResourceId("ResourceId", resourceId, true, true, false);
            ResourceItem resource = new ResourceItem();
            TextBuilder url = new TextBuilder();
            TextBuilder headers = new TextBuilder();
            TextBuilder savedHeaders = new TextBuilder();
            // The item is needed for its etag and for resource.tD(); a matching entry in resources
            // is copied, saving a request.
            LoadResource(resourceId, resource);
            BuildResourceUrl("", resourceId, url);
            // The header set is saved first so the If-Match header added for this call is taken
            // back in the finally, even when the request throws.
            savedHeaders.o(LY());
            try {
                if (resource.tD()) {
                    url.w("/trash");
                }
                if (((StringHelper)this).P(resource.P()) > 0) {
                    headers.P("If-Match: %s\r\n", new object[] { resource.P() });
                }
                if (IsFolderId(resourceId)) {
                    // Folders are removed together with their contents.
                    tW("recursive", "true");
                }
                tC(headers.e());
                N(url.e(), 6, "");
            } finally {
                tC(savedHeaders.e());
                // Clears per-request settings even when the delete fails.
                ResetRequestState();
            }
        }

        /// <summary>
        /// Downloads a file's content or its thumbnail; an empty id throws 604 and a non-file id
        /// throws 607.
        /// </summary>
        public void DownloadFile(string fileId) {
            if (((StringHelper)this).P(fileId) == 0) {
                throw new EdiException(604, "FileId must be specified when calling this method.");
            }
            if (!IsFileId(fileId)) {
                throw new EdiException(607, "The specified resource is a folder and cannot be downloaded.");
            }
            TextBuilder path = new TextBuilder();
            long fileSize = -1L;
            bool isContent;
            // Content downloads first look up the file size (for the chosen VersionId) and pass
            // the version along with the request.
            if (downloadType == 0) {
                // -1 when the size cannot be read; GetFileSize never throws.
                fileSize = GetFileSize(fileId, versionId.e());
                path.o("/content");
                tt("version", versionId.e());
                isContent = true;
            } else {
                TextBuilder value = new TextBuilder();
                // The thumbnail path ends in the chosen extension, and the size code is sent as
                // both min_height and min_width; for example, size 3 with format 1 asks for
                // /thumbnail.png at 128 by 128.
                FormatThumbnailExtension(thumbnailFormat, value);
                path.P("/thumbnail.%s", new object[] { value.e() });
                FormatThumbnailDimension(thumbnailSize, value);
                tW("min_height", value.e());
                tW("min_width", value.e());
                // Cleared so an old Retry-After value cannot trigger the exception below after a
                // successful thumbnail request.
                retryAfter.D();
                isContent = false;
            }
            TextBuilder url = new TextBuilder();
            BuildResourceUrl(path.e(), fileId, url);
            SendDownload(url.e(), isContent, fileSize);
            if (downloadType == 1) {
                // A non-empty Retry-After on a thumbnail reply throws 700, telling the caller to
                // try again later.
                retryAfter.o(tA("Retry-After"));
                if (retryAfter.a() > 0) {
                    throw new EdiException(700, "The thumbnail is not ready yet; retry the request later.");
                }
            }
        }

        /// <summary>
        /// Lists items rather than removing them: when o("trash", resourceId) returns 0 the trash
        /// is listed as list type 2; otherwise resourceId must be a folder id or empty (d:0) and
        /// its items are listed as type 0.
        /// </summary>
        public void PurgeResource(string resourceId) {
            if (o("trash", resourceId) == 0) {
                ListItems(2, "d:trash");
            } else {
                ValidateResourceId("ResourceId", resourceId, false, true, true);
                ListItems(0, ((StringHelper)this).P(resourceId) > 0 ? resourceId : "d:0");
            }
        }

        /// <summary>
        /// Requires an item with this id in the resources list (error 604 otherwise); sends its
        /// current fields as a full update, and for files then runs an upload-as-update built from
        /// the reply.
        /// </summary>
        public void FetchResourceInfo(string resourceId) {
            ValidateResourceId("ResourceId", resourceId, true, true, true);
            // An empty id is looked up as d:0.
            ResourceItem resource = FindResource(((StringHelper)this).P(resourceId) > 0 ? resourceId : "d:0");
            if (resource == null) {
                TextBuilder message = new TextBuilder();
                message.o("Could not find an item in the Resource");
                message.w("s collection property");
                message.w(" with the specified resource Id.");
                throw new EdiException(604, message.e());
            }
            // Full update: parent, name, description, tags and, for folders, sync state.
            UpdateResource(resource, false);
            // Only files go on to the content update; UploadResource itself returns at once when
            // there is no data.
            if (resource.tf() == 0) {
                ResourceItem updated = new ResourceItem();
                ParseResource("/json", updated);
                UploadResource(updated, true);
            }
        }

        /// <summary>
        /// Creates a file with the given name under parentId (or d:0) through the normal upload
        /// path and returns its id with an "f:" prefix.
        /// </summary>
        public string CreateEmptyFile(string fileName, string parentId) {
            tn(fileName, "FileName must be specified when calling this method.");
            ValidateResourceId("ParentId", parentId, false, true, true);
            ResourceItem resource = new ResourceItem();
            resource.cc(fileName);
            resource.cM(((StringHelper)this).P(parentId) > 0 ? parentId : "d:0");
            UploadResource(resource, false);
            return ParseCreatedId(true);
        }

        /// <summary>
        /// Picks the files or folders base from the id prefix and appends the bare id and the
        /// suffix; ("/copy", "f:42") gives the files base + "/42/copy". An id with neither prefix
        /// throws 604.
        /// </summary>
        private void BuildResourceUrl(string suffix, string resourceId, TextBuilder url) {
            if (IsFileId(resourceId)) {
                url.o("https://api.box.com/2.0/files");
            } else if (IsFolderId(resourceId)) {
                url.o("https://api.box.com/2.0/folders");
            } else {
                throw new EdiException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
            }
            url.i('/');
            url.w(StripIdPrefix(resourceId));
            url.w(suffix);
        }

        /// <summary>
        /// Sets offset to the next page start, or leaves it empty when there is none. The next
        /// offset is offset plus limit, kept only when it is positive and below total_count; offset
        /// 0, limit 100, total 250 gives 100, while offset 200 gives 300, which is not below 250,
        /// so offset stays empty and paging ends.
        /// </summary>
        private void ReadPagingOffset(TextBuilder offset) {
            offset.D();
            if (k("/json/total_count") && k("/json/limit") && P("/json/offset")) {
                int next = c();
                a("/json/limit");
                next += c();
                a("/json/total_count");
                if (next > 0 && next < c()) {
                    offset.B(next);
                }
            }
        }

        /// <summary>
        /// An id passes when it is empty and allowEmpty is set, or has the "f:" prefix and
        /// allowFile is set, or has the "d:" prefix and allowFolder is set; anything else throws
        /// 604 with the parameter name and value.
        /// </summary>
        private void ValidateResourceId(string paramName, string value, bool allowFile, bool allowFolder, bool allowEmpty) {
            bool valid = (allowEmpty && ((StringHelper)this).P(value) == 0)
                || (allowFile && IsFileId(value))
                || (allowFolder && IsFolderId(value));
            if (!valid) {
                TextBuilder message = new TextBuilder();
                message.P("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, paramName });
                throw new EdiException(604, message.e());
            }
        }

        /// <summary>
        /// Sends a download request and then passes the reply data on through P with uploadBuffer.
        /// Headers are saved first and restored in the finally so a Range header added here applies
        /// to this request only.
        /// </summary>
        private void SendDownload(string url, bool isContent, long fileSize) {
            TextBuilder headers = new TextBuilder();
            TextBuilder savedHeaders = new TextBuilder();
            try {
                savedHeaders.o(LY());
                tx(isContent);
                // When esm (the bytes already received) is above zero, a Range header asks for the
                // rest: esm = 1000 adds "Range: bytes=1000-".
                if (esm > 0L) {
                    headers.o(LY());
                    // Existing header text must end with CRLF before another header is appended,
                    // otherwise the two would run together.
                    if (headers.a() > 0 && !headers.f("\r\n")) {
                        headers.w("\r\n");
                    }
                    headers.w("Range: bytes=");
                    headers.P(esm);
                    headers.w("-\r\n");
                    tC(headers.e());
                }
                // The download request is sent without a content type; SendBytes restores the
                // previous one afterwards.
                clearContentType = true;
                v(isContent, fileSize);
                v(url, 1, "", false);
            } finally {
                tC(savedHeaders.e());
                tG();
            }
            P(uploadBuffer, isContent);
        }

        /// <summary>
        /// Linear search of resources for an exact id match; an empty id or no match returns null.
        /// </summary>
        private ResourceItem FindResource(string resourceId) {
            if (((StringHelper)this).P(resourceId) == 0) {
                return null;
            }
            for (int index = 0; index < resources.Count; index++) {
                ResourceItem resource = (ResourceItem)resources[index];
                if (j(resourceId, resource.N()) == 0) {
                    return resource;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills resource from the cached entry in resources if there is one, else from the server.
        /// </summary>
        private void LoadResource(string resourceId, ResourceItem resource) {
            ResourceItem cached = FindResource(resourceId);
            if (cached != null) {
                resource.cg(cached);
            } else {
                FetchResourceInto(resourceId, resource);
            }
        }

        private int ParseLinkAccess(string value) {
            if (j(value, "collaborators") == 0) {
                return 2;
            }
            if (j(value, "company") == 0) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// GET for one item with the default field list unless a fields pair is already present in
        /// esu. If the server reports the item as trashed (error 702), the same request is repeated
        /// on the /trash path.
        /// </summary>
        protected internal void FetchResourceInto(string resourceId, ResourceItem resource) {
            TextBuilder url = new TextBuilder();
            BuildResourceUrl("", resourceId, url);
            if (!tm(esu, "fields")) {
                tW("fields", defaultResourceFields.e());
            }
            try {
                try {
                    // Keeps the fields pair through ResetRequestState when the first attempt
                    // fails, so the /trash retry asks for the same fields.
                    keepRequestState = true;
                    N(url.e(), 1, "");
                } catch (EdiException ex) {
                    // Only the trashed case (702, raised by ThrowServerError for "[trashed]") is
                    // retried; any other error propagates.
                    if (ex.y() != 702) {
                        throw;
                    }
                    url.w("/trash");
                    N(url.e(), 1, "");
                }
            } finally {
                // The flag is cleared before ResetRequestState so that this reset really runs.
                keepRequestState = false;
                ResetRequestState();
            }
            ParseResource("/json", resource);
        }

        /// <summary>
        /// Maps the reply's sync_state text to 3 (partially_synced), 2 (not_synced), 1 (synced) or
        /// 0 (anything else).
        /// </summary>
        private int ParseSyncState(string value) {
            if (j(value, "partially_synced") == 0) {
                return 3;
            }
            if (j(value, "not_synced") == 0) {
                return 2;
            }
            if (j(value, "synced") == 0) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Writes the sync_state text sent in updates: 1 and 2 map back to their names, any other
        /// state writes an empty value.
        /// </summary>
        private void FormatSyncState(int state, TextBuilder value) {
            switch (state) {
                case 1:
                    value.o("synced");
                    break;

                case 2:
                    value.o("not_synced");
                    break;

                default:
                    value.D();
                    break;
            }
        }

        /// <summary>
        /// Format 1 gives "png"; 0 and any other value give "jpg".
        /// </summary>
        private void FormatThumbnailExtension(int format, TextBuilder value) {
            if (format == 1) {
                value.o("png");
            } else {
                value.o("jpg");
            }
        }

        /// <summary>
        /// Size codes 1..6 map to 64, 94, 128, 160, 256 and 320; 0 and any other value give 32.
        /// </summary>
        private void FormatThumbnailDimension(int size, TextBuilder value) {
            switch (size) {
                case 1:
                    value.o("64");
                    break;

                case 2:
                    value.o("94");
                    break;

                case 3:
                    value.o("128");
                    break;

                case 4:
                    value.o("160");
                    break;

                case 5:
                    value.o("256");
                    break;

                case 6:
                    value.o("320");
                    break;

                default:
                    value.o("32");
                    break;
            }
        }

        /// <summary>
        /// Passes the "sha1" name to W with either a data buffer or a file name and the class's
        /// uploadBuffer; the digest lands in hash and is used for Digest and hash headers.
        /// </summary>
        private void ComputeSha1(UploadBuffer data, string fileName, bool flag1, bool flag2, TextBuilder hash) {
            W("sha1", fileName, data, uploadBuffer, flag1, flag2, hash);
        }

        /// <summary>
        /// Needs more than two characters, so a bare "d:" is not a folder id; the first two must be
        /// "d:".
        /// </summary>
        private bool IsFolderId(string resourceId) {
            return ((StringHelper)this).P(resourceId) > 2 && e("d:", resourceId, 2) == 0;
        }

        /// <summary>
        /// Same test as IsFolderId with the "f:" prefix; "f:7" passes, "f:" and "7" do not.
        /// </summary>
        private bool IsFileId(string resourceId) {
            return ((StringHelper)this).P(resourceId) > 2 && e("f:", resourceId, 2) == 0;
        }

        /// <summary>
        /// Lists into resources: type 0 folder items (marker paging), 1 search (resourceId is the
        /// query text), 2 trash items (offset paging), 3 file versions. A page is appended to
        /// resources only when it continues the previous list of the same type; otherwise resources
        /// is cleared first.
        /// </summary>
        private void ListItems(int listType, string resourceId) {
            TextBuilder url = new TextBuilder();
            bool paging = false;
            switch (listType) {
                case 0:
                case 2:
                    BuildResourceUrl("/items", resourceId, url);
                    if (maxResults > 0) {
                        i("limit", maxResults);
                    }
                    if (listType == 0) {
                        tW("usemarker", "true");
                    }
                    // A stored marker only applies when the previous call listed the same type;
                    // switching from trash to folder listing starts over at the first page.
                    paging = lastListType == listType && listMarker.a() > 0;
                    if (paging) {
                        // Folder listings use the marker value and trash listings use the same
                        // builder as an offset.
                        tW(listType == 0 ? "marker" : "offset", listMarker.e());
                    }
                    break;

                case 1:
                    url.o("https://api.box.com/2.0/search");
                    tW("query", resourceId);
                    if (maxSearchResults > 0) {
                        i("limit", maxSearchResults);
                    }
                    paging = searchOffset.a() > 0;
                    if (paging) {
                        tW("offset", searchOffset.e());
                    }
                    // If the user passed ancestor_folder_ids, the d: prefixes are stripped from
                    // its value so the server gets bare folder ids.
                    int paramIndex = tJ(queryParams, "ancestor_folder_ids");
                    if (paramIndex > -1) {
                        NameValuePair pair = (NameValuePair)queryParams[paramIndex];
                        TextBuilder value = new TextBuilder();
                        value.o(pair.c());
                        value.Q("d:", "");
                        pair.e(value.e());
                    }
                    break;

                case 3:
                    BuildResourceUrl("/versions", resourceId, url);
                    if (maxResults > 0) {
                        i("limit", maxResults);
                    }
                    paging = versionsOffset.a() > 0;
                    if (paging) {
                        tW("offset", versionsOffset.e());
                    }
                    break;
            }
            // Version lists are sent without the default fields pair.
            if (listType != 3) {
                tW("fields", defaultResourceFields.e());
            }
            clearContentType = true;
            N(url.e(), 1, "");
            // Results accumulate only when ery holds, the list type matches the previous call and
            // a page marker or offset was sent.
            if (!(ery && lastListType == listType && paging)) {
                resources.Clear();
            }
            // Version entries are tagged with the file id they belong to; other lists pass an
            // empty value.
            ParseEntries(listType == 3 ? resourceId : "");
            switch (listType) {
                case 0:
                    // An empty marker is stored when next_marker is missing or HP() holds, which
                    // ends marker paging.
                    SetListMarker(P("/json/next_marker") && !HP() ? base.T() : "");
                    break;

                case 1:
                    ReadPagingOffset(searchOffset);
                    break;

                case 2:
                    ReadPagingOffset(listMarker);
                    break;

                case 3:
                    ReadPagingOffset(versionsOffset);
                    break;
            }
            // Recorded last so the next call can tell whether its marker belongs to this list
            // type.
            lastListType = listType;
        }

        /// <summary>
        /// When the second character is a colon, the two-character type prefix is dropped, so
        /// "f:123" becomes "123"; ids without a prefix are returned unchanged.
        /// </summary>
        private string StripIdPrefix(string resourceId) {
            eta.o(resourceId);
            if (eta.gu(1) == ':') {
                eta.c(2);
            }
            return eta.e();
        }

        /// <summary>
        /// Entries are addressed with 1-based indexes from 1 to count; each entry that is not a
        /// web_link is parsed, added to resources and reported through NotifyResource.
        /// </summary>
        private void ParseEntries(string versionOf) {
            TextBuilder path = new TextBuilder();
            a("/json/entries");
            int count = k();
            for (int index = 1; index <= count; index++) {
                path.P("/json/entries/[%d]", new object[] { index });
                base.v(path.e(), "/type");
                // web_link entries are skipped because ParseResource accepts only file,
                // file_version and folder types.
                if (j("web_link", base.T()) != 0) {
                    ResourceItem resource = new ResourceItem();
                    resource.s(versionOf);
                    ParseResource(path.e(), resource);
                    resources.Add(resource);
                    NotifyResource(resource.N(), resource.e(), resource.X(), resource.tf(), resource.j(), resource.v(), resource.tX(), resource.tv(), resource.P(), resource.D(), resource.tD(), resource.G());
                }
            }
        }

        /// <summary>
        /// Copies the fields of one JSON item at basePath into resource. Files and file versions
        /// are type 0, folders type 1, and any other type throws 600. Optional fields are read only
        /// when present, and several also require HP() to be false.
        /// </summary>
        private void ParseResource(string basePath, ResourceItem resource) {
            TextBuilder value = new TextBuilder();
            base.v(basePath, "/type");
            value.o(base.T());
            // A version entry is treated as a file, but its id is stored as the version id instead
            // of as the item id.
            bool isVersion = value.u("file_version");
            if (isVersion || value.X("file")) {
                resource.cI(0);
            } else if (value.u("folder")) {
                resource.cI(1);
            } else {
                throw new EdiException(600, "Couldn't parse resource; unsupported type.");
            }
            if (B(basePath, "/content_created_at") && !HP()) {
                resource.a(base.T());
            }
            if (B(basePath, "/content_modified_at") && !HP()) {
                resource.c(base.T());
            }
            if (B(basePath, "/created_by/login")) {
                resource.k(base.T());
            }
            if (B(basePath, "/created_at") && !HP()) {
                resource.P(base.T());
            }
            if (B(basePath, "/description")) {
                resource.y(base.T());
            }
            if (B(basePath, "/etag") && !HP()) {
                resource.h(base.T());
            }
            if (B(basePath, "/expires_at") && !HP()) {
                resource.j(base.T());
            }
            if (B(basePath, "/sha1")) {
                resource.w(base.T());
            }
            if (B(basePath, "/id")) {
                if (isVersion) {
                    resource.cj(base.T());
                } else {
                    // Ids are stored with a type prefix, so file 42 becomes "f:42" and folder 42
                    // becomes "d:42".
                    resource.s(AddIdPrefix(base.T(), resource.tf() == 0));
                }
            }
            if (B(basePath, "/modified_by/login")) {
                resource.z(base.T());
            }
            if (B(basePath, "/modified_at")) {
                resource.ca(base.T());
            }
            if (B(basePath, "/name")) {
                resource.cc(base.T());
            }
            if (B(basePath, "/owned_by/login")) {
                resource.ck(base.T());
            }
            if (B(basePath, "/parent/id")) {
                // Parent ids always get "d:" because a parent is a folder.
                resource.cM(AddIdPrefix(base.T(), false));
            }
            if (B(basePath, "/purged_at") && !HP()) {
                resource.cd(base.T());
            }
            // Shared link details are read only when the shared_link object is present and HP() is
            // false.
            if (B(basePath, "/shared_link") && !HP()) {
                if (B(basePath, "/shared_link/url")) {
                    resource.cP(base.T());
                }
                if (B(basePath, "/shared_link/effective_access")) {
                    resource.cL(ParseLinkAccess(base.T()));
                }
                if (B(basePath, "/shared_link/permissions/can_download")) {
                    resource.cF(base.D());
                }
                if (B(basePath, "/shared_link/download_url") && !HP()) {
                    resource.cV(base.T());
                }
                if (B(basePath, "/shared_link/unshared_at") && !HP()) {
                    resource.cE(base.T());
                }
                if (B(basePath, "/shared_link/is_password_enabled")) {
                    resource.cx(base.D());
                }
            }
            if (B(basePath, "/size")) {
                resource.cb(HX());
            }
            if (B(basePath, "/sync_state")) {
                resource.cy(ParseSyncState(base.T()));
            }
            // The tags array is joined into one comma-separated string.
            if (B(basePath, "/tags")) {
                StringList tags = new StringList();
                c(tags);
                j(tags, ",", value);
                resource.ct(value.e());
            }
            // The flag passed to cU is set when item_status is anything other than "active".
            if (B(basePath, "/item_status")) {
                resource.cU(j("active", base.T()) != 0);
            }
            if (B(basePath, "/trashed_at") && !HP()) {
                resource.ch(base.T());
            }
            if (B(basePath, "/file_version/id")) {
                resource.cj(base.T());
            }
        }

        /// <summary>
        /// Returns the created item's id from /json/id, or failing that from the first entry; the
        /// prefix depends on isFile. A reply with neither throws 600.
        /// </summary>
        private string ParseCreatedId(bool isFile) {
            if (P("/json/id")) {
                return AddIdPrefix(base.T(), isFile);
            }
            if (B("/json/entries", "/[1]/id")) {
                return AddIdPrefix(base.T(), isFile);
            }
            throw new EdiException(600, "Cannot parse resource Id from response.");
        }

        /// <summary>
        /// Reads the upload session reply: status endpoint, expiry, part size, and the resume
        /// position as part size times parts already processed; a part size of 8388608 with 3
        /// processed parts puts esm at 25165824.
        /// </summary>
        private void ReadUploadSession() {
            a("/json/session_endpoints/status");
            resumeUrl.o(base.T());
            a("/json/session_expires_at");
            uploadExpDate.o(base.T());
            a("/json/part_size");
            esf = c();
            a("/json/num_parts_processed");
            esm = esf * HX();
        }

        /// <summary>
        /// Builds the prefixed id in the shared eta builder; ("42", true) gives "f:42" and ("42",
        /// false) gives "d:42".
        /// </summary>
        private string AddIdPrefix(string id, bool isFile) {
            eta.o(isFile ? "f:" : "d:");
            eta.w(id);
            return eta.e();
        }

        /// <summary>
        /// Creates the upload session with a JSON body and no user query parameters, then loads the
        /// session data from the reply.
        /// </summary>
        private void CreateUploadSession(string url, string body) {
            skipQueryParams = true;
            tK("application/json");
            N(url, 2, body);
            ReadUploadSession();
        }

        /// <summary>
        /// Collects every uploaded part into parts as one comma-separated JSON list, paging through
        /// resumeUrl + "/parts" until ReadPagingOffset leaves the buffer empty. A missing ResumeURL
        /// throws first.
        /// </summary>
        private void ReadUploadedParts(TextBuilder parts) {
            TextBuilder url = new TextBuilder();
            tn(resumeUrl.e(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");
            url.o(resumeUrl.e());
            url.w("/parts");
            tK("");
            parts.D();
            TextBuilder buffer = new TextBuilder();
            // buffer serves both as the offset for the next page and as the scratch text of each
            // page's entries.
            do {
                skipQueryParams = true;
                if (buffer.a() > 0) {
                    tW("offset", buffer.e());
                }
                N(url.e(), 1, "");
                base.y.z(true);
                if (!l("/json/entries", buffer)) {
                    throw new EdiException(600, "Failed to commit resumable upload.");
                }
                // Keeps only the text inside the outermost brackets of the entries array so pages
                // can be joined with commas into one list.
                buffer.r(buffer.gT('[') + 1, buffer.gy(']'));
                buffer.v();
                if (parts.a() > 0) {
                    parts.i(',');
                }
                parts.w(buffer.e());
                // Loads the next offset into buffer, or empties it, which ends the loop.
                ReadPagingOffset(buffer);
            } while (buffer.a() > 0);
        }

        /// <summary>
        /// Uploads file data for a new file or an update. The data goes either as one multipart
        /// request or, when esp is set or a session is being resumed, through an upload session
        /// whose parts are listed and committed. Headers, content type and hashing state are
        /// restored in the finally.
        /// </summary>
        private void UploadResource(ResourceItem resource, bool isUpdate) {
            // A resume needs both esp and a non-zero esm, and then the resumeUrl from an earlier
            // session, otherwise 609 is thrown.
            bool resuming = esp && esm > 0L;
            if (resuming && resumeUrl.a() == 0) {
                throw new EdiException(609, "UploadSessionId must be set before attempting to resume an upload.");
            }
            tm();
            TextBuilder tempFile = new TextBuilder();
            bool createdTempFile = false;
            long size = tv(uploadBuffer);
            // Only files (resource.tf() == 0) are uploaded, and an update with no data is skipped;
            // a new file with no data still goes ahead and is created empty.
            if (!(resource.tf() == 0 && (size != 0L || !isUpdate))) {
                return;
            }
            // When there is data or a stream and Q() holds, the data is copied into a temp file
            // and the size is read again from that file.
            if ((size > 0L || ess != null) && Q()) {
                tG(tempFile);
                X(tempFile.e(), true, uploadBuffer, ess);
                createdTempFile = true;
                size = th(tempFile.e());
            }
            // The session path is used for resumes, or for any non-empty upload while esp is set.
            bool chunked = resuming || esp && size > 0L;
            long startPosition = -1L;
            // Records the stream position for session uploads that read straight from the stream.
            if (chunked && !createdTempFile && ess != null) {
                startPosition = ((IProxySettings)this).k();
            }
            bool hashing = tb();
            TextBuilder savedContentType = new TextBuilder();
            TextBuilder savedHeaders = new TextBuilder();
            try {
                savedContentType.o(Lb());
                savedHeaders.o(LY());
                tl();
                // While esv is true, SendBytes skips its tl() call after each send; the finally
                // sets it back to false.
                esv = true;
                TextBuilder attributes = new TextBuilder();
                if (!resuming) {
                    f();
                    base.S.di();
                    // New files carry their name (file_name for sessions, name for simple
                    // uploads); updates keep the server's name.
                    if (!isUpdate) {
                        m(chunked ? "file_name" : "name", resource.e());
                    }
                    if (chunked) {
                        h("file_size", size);
                        if (!isUpdate) {
                            m("folder_id", StripIdPrefix(resource.a()));
                        }
                    } else {
                        G("content_modified_at", clientModifiedTime.e(), 2);
                        if (!isUpdate) {
                            G("content_created_at", clientCreatedTime.e(), 2);
                            base.S.tm("parent");
                            base.S.di();
                            m("id", StripIdPrefix(resource.a()));
                            base.S.@do();
                        }
                    }
                    base.S.@do();
                    attributes.o(base.S.e());
                    // An empty object is dropped so a multipart upload without attributes sends no
                    // attributes part.
                    if (attributes.u("{}")) {
                        attributes.D();
                    }
                }
                TextBuilder url = new TextBuilder();
                url.o("https://upload.box.com/api/2.0/files");
                // Fresh updates address the existing file id; a resume keeps using the session
                // URLs instead.
                if (isUpdate && !resuming) {
                    url.G("/%s", new object[] { StripIdPrefix(resource.N()) });
                }
                if (chunked) {
                    if (!resuming) {
                        url.w("/upload_sessions");
                        // Creating the session fills resumeUrl, esf and esm before chunks are
                        // sent.
                        CreateUploadSession(url.e(), attributes.e());
                    }
                    if (startPosition > -1L) {
                        Vo(false);
                    }
                    y(size, uploadBuffer, tempFile.e());
                    TextBuilder headers = new TextBuilder();
                    TextBuilder digest = new TextBuilder();
                    tt(startPosition);
                    // The whole file's SHA-1 goes in the Digest header of the commit, and If-Match
                    // is added for updates with an etag.
                    ComputeSha1(null, tempFile.e(), hashing, true, digest);
                    headers.P("Digest: sha=%s\r\n", new object[] { digest.e() });
                    if (isUpdate && ((StringHelper)this).P(resource.P()) > 0) {
                        headers.G("If-Match: %s\r\n", new object[] { resource.P() });
                    }
                    tC(headers.e());
                    // digest is reused: after its value went into the header it receives the list
                    // of uploaded parts for the commit body.
                    ReadUploadedParts(digest);
                    tK("application/json");
                    f();
                    base.S.di();
                    if (clientModifiedTime.a() > 0) {
                        base.S.tm("attributes");
                        base.S.di();
                        m("content_modified_at", clientModifiedTime.e());
                        base.S.@do();
                    }
                    // Commit body: optional attributes with content_modified_at, then the parts
                    // array from the server.
                    base.S.tm("parts");
                    base.S.dN();
                    base.S.te(digest.e());
                    base.S.ds();
                    base.S.@do();
                    url.o(resumeUrl.e());
                    url.w("/commit");
                    skipQueryParams = true;
                    N(url.e(), 2, base.S.e());
                } else {
                    url.w("/content");
                    // Simple uploads send the etag as If-Match only for updates.
                    UploadMultipart(url.e(), resource.e(), isUpdate ? resource.P() : "", attributes, tempFile.e());
                }
            } finally {
                // A temp file made here is deleted even when the upload throws.
                if (createdTempFile) {
                    te(tempFile.e());
                }
                tK(savedContentType.e());
                tC(savedHeaders.e());
                esv = false;
                ResetRequestState();
                Vo(hashing);
            }
        }

        /// <summary>
        /// Returns the size of a file version, or -1 when fileId is not a file id, the reply has no
        /// size, or the request throws an EdiException.
        /// </summary>
        private long GetFileSize(string fileId, string version) {
            long size = -1L;
            if (!IsFileId(fileId)) {
                return size;
            }
            TextBuilder url = new TextBuilder();
            BuildResourceUrl("", fileId, url);
            tt("version", version);
            tW("fields", "size");
            try {
                N(url.e(), 1, "");
                if (P("/json/size")) {
                    size = HX();
                }
            } catch (EdiException) {
            }
            return size;
        }

        /// <summary>
        /// Sends the item's fields as an update with its etag as If-Match. With nameOnly only the
        /// name (and parent) is sent; otherwise name, description, tags and, for folders, sync
        /// state are sent too.
        /// </summary>
        private void UpdateResource(ResourceItem resource, bool nameOnly) {
            TextBuilder value = new TextBuilder();
            f();
            base.S.di();
            // The parent object is added only when the item has a parent id; the bare id is used.
            value.o(StripIdPrefix(resource.a()));
            if (value.a() > 0) {
                base.S.tm("parent");
                base.S.di();
                m("id", value.e());
                base.S.@do();
            }
            if (nameOnly) {
                G("name", resource.e(), 2);
            } else {
                StringList tags = new StringList();
                m("name", resource.e());
                m("description", resource.X());
                // Tags are split on commas into a list so they go as a JSON array.
                z(resource.tr(), ",", tags);
                m("tags", tags, 2);
                // Sync state is sent only for folders (type 1).
                if (resource.tf() == 1) {
                    FormatSyncState(resource.tP(), value);
                    G("sync_state", value.e(), 2);
                }
            }
            base.S.@do();
            TextBuilder url = new TextBuilder();
            TextBuilder headers = new TextBuilder();
            TextBuilder savedHeaders = new TextBuilder();
            BuildResourceUrl("", resource.N(), url);
            savedHeaders.o(LY());
            if (((StringHelper)this).P(resource.P()) > 0) {
                headers.P("If-Match: %s\r\n", new object[] { resource.P() });
            }
            try {
                // Set after the body is built so the update request leaves out user query
                // parameters.
                skipQueryParams = true;
                tC(headers.e());
                tW("fields", defaultResourceFields.e());
                N(url.e(), 5, base.S.e());
            } finally {
                tC(savedHeaders.e());
                ResetRequestState();
            }
        }

        /// <summary>
        /// Builds and sends a multipart upload: an optional JSON attributes part, then a file part
        /// named after fileName. The body is sent from uploadTempFile when that is set, otherwise
        /// from memory.
        /// </summary>
        private void UploadMultipart(string url, string fileName, string etag, TextBuilder attributes, string tempFile) {
            TextBuilder headers = new TextBuilder();
            // With HashSimpleUploads on, the SHA-1 of the temp file goes into a Content-MD5
            // header.
            if (hashSimpleUploads) {
                TextBuilder hash = new TextBuilder();
                ComputeSha1(null, tempFile, false, false, hash);
                headers.P("Content-MD5: %s\r\n", new object[] { hash.e() });
            }
            if (((StringHelper)this).P(etag) > 0) {
                headers.G("If-Match: %s\r\n", new object[] { etag });
            }
            // The multipart body is emptied first so parts from an earlier upload are not sent
            // again.
            multipartBody.u();
            if (attributes.a() > 0) {
                MultipartPart attributesPart = new MultipartPart();
                attributesPart.T(4);
                attributesPart.G("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");
                attributesPart.j(StringUtil2.iU(attributes.e()));
                multipartBody.VB().Add(attributesPart);
            }
            MultipartPart filePart = new MultipartPart();
            // Data source order: temp file, then stream ess, then the file from IProxySettings.P()
            // when esg.w() is above zero, then the bytes in uploadBuffer.
            if (((StringHelper)this).P(tempFile) > 0) {
                filePart.D(tempFile);
            } else if (ess != null) {
                filePart.yy(ess);
            } else if (esg.w() > 0) {
                filePart.D(((IProxySettings)this).P());
            } else if (uploadBuffer.f() > 0) {
                filePart.gae = uploadBuffer.v();
            }
            TextBuilder partHeaders = new TextBuilder();
            partHeaders.P("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", new object[] { fileName });
            filePart.T(4);
            filePart.G(partHeaders.e());
            multipartBody.VB().Add(filePart);
            bool useTempFile = false;
            try {
                // The body goes to disk and is sent from the file, and that file is deleted in the
                // finally.
                if (uploadTempFile.a() > 0) {
                    useTempFile = true;
                    multipartBody.m(uploadTempFile.e());
                    multipartBody.k();
                    ((FileUploadBase)this).c(uploadTempFile.e());
                } else {
                    multipartBody.Q();
                }
                TextBuilder contentType = new TextBuilder();
                // The boundary from the multipart body goes into the content type so the server
                // can split the parts.
                contentType.P("multipart/form-data; boundary=\"%s\"", new object[] { multipartBody.y() });
                tK(contentType.e());
                tC(headers.e());
                skipQueryParams = true;
                // The content length is set from the temp file size or the byte array length
                // before sending.
                if (useTempFile) {
                    tB(th(uploadTempFile.e()));
                    N(url, 2, "");
                } else {
                    byte[] body = multipartBody.c();
                    tB(body.Length);
                    SendBytes(url, 2, body, body.Length, true);
                }
            } finally {
                if (useTempFile) {
                    te(uploadTempFile.e());
                }
            }
        }

        /// <summary>
        /// Sends one chunk to the session URL with a Content-Range and the chunk's SHA-1 Digest,
        /// then moves esm past it. With esm 0, an 8-byte chunk and a total of 20 the range is
        /// "bytes 0-7/20" and esm becomes 8.
        /// </summary>
        protected internal override void UploadChunk(UploadBuffer chunk, long totalSize) {
            skipQueryParams = true;
            TextBuilder digest = new TextBuilder();
            TextBuilder headers = new TextBuilder();
            ComputeSha1(chunk, "", false, true, digest);
            headers.P("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", new object[] { esm, esm + chunk.f() - 1L, totalSize, digest.e() });
            tC(headers.e());
            tK("application/octet-stream");
            SendBytes(resumeUrl.e(), 5, chunk.v(), chunk.f(), true);
            esm += chunk.f();
        }

        /// <summary>
        /// Builds the final URL: adds queryParams (unless skipQueryParams), moves any query already
        /// in baseUrl into the same name/value collection, then writes every pair in esu after a
        /// "?" joined by "&amp;".
        /// </summary>
        private void BuildRequestUrl(string baseUrl, TextBuilder url) {
            url.o(baseUrl);
            url.h();
            if (!skipQueryParams) {
                for (int index = 0; index < queryParams.Count; index++) {
                    NameValuePair pair = (NameValuePair)queryParams[index];
                    tW(pair.a(), pair.c());
                }
            }
            // The query is cut off the base URL and its pairs are re-added one by one, so they
            // appear only once in the rebuilt query.
            int queryStart = url.gT('?');
            if (queryStart > -1) {
                StringList parts = new StringList();
                z(url.gs(queryStart + 1), "&", parts);
                url.r(0, queryStart);
                TextBuilder name = new TextBuilder();
                TextBuilder value = new TextBuilder();
                for (int index = 0; index < parts.a(); index++) {
                    name.o(parts.w(index));
                    int separator = name.gT('=');
                    // A part with no "=" or with "=" as its last character keeps its whole text as
                    // the name with an empty value, and a part starting with "=" is dropped;
                    // "x=1&y&=z" gives (x, 1) and (y, "").
                    if (separator >= 0 && separator < name.a() - 1) {
                        if (separator <= 0) {
                            continue;
                        }
                        value.o(name.gs(separator + 1));
                        name.r(0, separator);
                    } else {
                        value.D();
                    }
                    tW(name.e(), value.e());
                }
            }
            // The first pair gets "?" and later ones "&"; names and values go through gX.
            for (int index = 0; index < esu.Count; index++) {
                NameValuePair pair = (NameValuePair)esu[index];
                url.i(index > 0 ? '&' : '?');
                url.gX(pair.a());
                url.i('=');
                url.gX(pair.c());
            }
        }

        /// <summary>
        /// Central send: gets a token from the OAuth helper when none was set locally, clears the
        /// content type when clearContentType is set, builds the URL, hands over the body and
        /// sends. The finally restores the content type and resets the per-request state even when
        /// the send throws.
        /// </summary>
        protected internal override void SendBytes(string url, int method, byte[] data, int length, bool flag) {
            // A negative length means the whole array is sent.
            if (length < 0) {
                length = data.Length;
            }
            // The token goes only to the base, so the local copy stays empty and this check runs
            // again on the next send.
            if (oauth.X() && accessToken.a() == 0) {
                if (oauth.P()) {
                    oauth.k(false);
                }
                base.SetAccessToken(oauth.k());
            }
            TextBuilder fullUrl = new TextBuilder();
            TextBuilder savedContentType = new TextBuilder();
            try {
                // The old content type is saved only when clearing it, and restored only when that
                // saved value is non-empty.
                if (clearContentType) {
                    savedContentType.o(Lb());
                    tK("");
                }
                BuildRequestUrl(url, fullUrl);
                jV(fullUrl.e());
                N(data, 0, length);
                B(method, flag);
            } finally {
                if (savedContentType.a() > 0) {
                    tK(savedContentType.e());
                }
                // tl() runs after each send except while UploadResource holds esv, which covers
                // its nested requests.
                if (!esv) {
                    tl();
                }
                tP();
                ResetRequestState();
            }
        }

        /// <summary>
        /// Clears the per-request switches and the base state unless keepRequestState is set, which
        /// FetchResourceInto uses to keep its parameters for a retry.
        /// </summary>
        protected internal override void ResetRequestState() {
            if (!keepRequestState) {
                clearContentType = false;
                skipQueryParams = false;
                base.ResetRequestState();
            }
        }

        /// <summary>
        /// Turns an error reply into an exception: the message is "Server Error [code]" plus ":
        /// message" when present, or a fixed text when the reply cannot be parsed. Auth-related
        /// codes throw 603, "[trashed]" throws 702 (caught by FetchResourceInto), and everything
        /// else throws 600.
        /// </summary>
        protected internal override void ThrowServerError(TextBuilder response) {
            TextBuilder message = new TextBuilder();
            m();
            try {
                base.y.e(response.e());
                base.y.dj();
                base.y.k("/json/code");
                message.P("Server Error [%s]", new object[] { base.T() });
                if (P("/json/message")) {
                    message.G(": %s", new object[] { base.T() });
                }
            } catch (Exception) {
                message.o("Unable to parse the response error from the received data.");
            }
            // Matching runs on the built message, so the code text inside the brackets decides the
            // exception number.
            if (message.gP("unauthorized") || message.gP("invalid_grant") || message.gP("access_denied_insufficient_permissions")) {
                throw new EdiException(603, message.e());
            }
            if (message.gP("[trashed]")) {
                throw new EdiException(702, message.e());
            }
            throw new EdiException(600, message.e());
        }

        /// <summary>
        /// Forwards progress, including the cancel array, only when the owner is a listener.
        /// </summary>
        public override void OnProgress(int current, int total, bool[] cancel) {
            if (listener != null) {
                listener.OnProgress(current, total, cancel);
            }
        }

        /// <summary>
        /// Passes the item callback through unchanged when a listener exists.
        /// </summary>
        public void NotifyItem(string aa, string ad, int ae, string ag, string ah, string ai) {
            if (listener != null) {
                listener.NotifyItem(aa, ad, ae, ag, ah, ai);
            }
        }

        /// <summary>
        /// Called by ParseEntries once per listed item and forwarded unchanged when a listener
        /// exists.
        /// </summary>
        public void NotifyResource(string id, string name, string description, int type, string createdTime, string modifiedTime, long size, string etag, string sha1, string parentId, bool trashed, string versionId) {
            if (listener != null) {
                listener.NotifyResource(id, name, description, type, createdTime, modifiedTime, size, etag, sha1, parentId, trashed, versionId);
            }
        }
    }
}
