namespace ConnectionProperties {
    internal class DropboxFilesClient : B2ClientBase, IRequestListener, IB2Session, EventListener {
        private bool allowCopySharedFolders;
        private bool allowFolderDownloads;
        private bool allowOwnershipTransfers;
        private int createLinkVisibility;
        private int downloadType;
        private bool includeDeleted;
        private bool includeMounted;
        private int listRevisionsMode;
        private int maxResults;
        private int maxRevisionResults;
        private int maxSearchResults;
        private bool muteFileUploads;
        private bool permanentlyDelete;
        private bool recurseSubfolders;
        private bool renameIfExists;
        private int searchFileStatus;
        private bool searchFilenameOnly;
        private int thumbnailFormat;
        private int thumbnailMode;
        private int thumbnailSize;
        private ExtensionPipeline oauth;
        private bool omitAuthorization;
        private bool omitContentType;
        private bool keepUrlAsIs;
        private int lastListType;
        private AccountPathInfo accountInfo = new AccountPathInfo();
        private ObjectList extraParams = new ObjectList();
        private ObjectList entries = new ObjectList();
        private ObjectList auxiliaryItems = new ObjectList();
        private ByteBuffer2 accessToken = new ByteBuffer2();
        private ByteBuffer2 folderCursor = new ByteBuffer2();
        private ByteBuffer2 createLinkExpiration = new ByteBuffer2();
        private ByteBuffer2 createLinkPassword = new ByteBuffer2();
        private ByteBuffer2 dateFormat = new ByteBuffer2();
        private ByteBuffer2 ifRevision = new ByteBuffer2();
        private ByteBuffer2 listFolderPath = new ByteBuffer2();
        private BufferWriter contentBuffer = new BufferWriter();
        private ByteBuffer2 listFolderSource = new ByteBuffer2();
        private ByteBuffer2 searchFileCategories = new ByteBuffer2();
        private ByteBuffer2 searchFileExtensions = new ByteBuffer2();
        private ByteBuffer2 searchCursor = new ByteBuffer2();
        private ByteBuffer2 auxiliaryText = new ByteBuffer2();
        private ByteBuffer2 clientModifiedTime = new ByteBuffer2();
        private ByteBuffer2 uploadSessionId = new ByteBuffer2();
        private IRequestListener listener = null;
        /// <summary>
        /// An owner that implements IRequestListener receives the forwarded progress, metadata and
        /// upload events. Any other owner means those events are dropped.
        /// </summary>
        public DropboxFilesClient(object owner, object context) : base(owner, context) {
            if (owner is IRequestListener) {
                listener = (IRequestListener)owner;
            }
            oauth = new ExtensionPipeline(null, context, this);
            oauth.U("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
            this.ResetState();
        }
        /// <summary>
        /// Puts every setting back to its default. Most integers default to 0, ThumbnailSize
        /// defaults to 1, the Max* limits default to -1 (no limit sent) and IncludeMounted defaults
        /// to true.
        /// </summary>
        private void ResetState() {
            allowCopySharedFolders = false;
            allowFolderDownloads = false;
            allowOwnershipTransfers = false;
            createLinkVisibility = 0;
            downloadType = 0;
            omitAuthorization = false;
            omitContentType = false;
            keepUrlAsIs = false;
            includeDeleted = false;
            includeMounted = true;
            lastListType = -1;
            listRevisionsMode = 0;
            maxResults = -1;
            maxRevisionResults = -1;
            maxSearchResults = -1;
            muteFileUploads = false;
            permanentlyDelete = false;
            recurseSubfolders = false;
            renameIfExists = false;
            searchFileStatus = 0;
            searchFilenameOnly = false;
            thumbnailFormat = 0;
            thumbnailMode = 0;
            thumbnailSize = 1;
            // JSON is the default content type. Uploads and downloads switch it temporarily.
            Jl("application/json");
            accountInfo.H();
            folderCursor.g();
            createLinkExpiration.g();
            createLinkPassword.g();
            dateFormat.g();
            ifRevision.g();
            listFolderPath.g();
            extraParams.Clear();
            entries.Clear();
            contentBuffer.Reset();
            listFolderSource.g();
            searchFileCategories.g();
            searchFileExtensions.g();
            searchCursor.g();
            auxiliaryItems.Clear();
            auxiliaryText.g();
            clientModifiedTime.g();
            uploadSessionId.g();
            accessToken.g();
            oauth.U("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
        }
        /// <summary>
        /// The token is kept locally as well, so that SendContentRequest can tell an explicit token
        /// from one obtained through OAuth.
        /// </summary>
        public override void SetAccessToken(string value) {
            accessToken.O(value);
            base.SetAccessToken(value);
        }
        public override string GetAccessToken() {
            return accessToken.a();
        }
        public string GetFolderCursor() {
            return folderCursor.a();
        }
        public void SetFolderCursor(string value) {
            // A folder cursor and a list-folder path are mutually exclusive. Setting one to a
            // non-empty value clears the other, and ListItems depends on this when it picks which
            // of the two to send.
            if (MeasureLength(value) > 0 && MeasureLength(GetListFolderPath()) > 0) {
                SetListFolderPath("");
            }
            folderCursor.O(value);
        }
        public int GetCreateLinkVisibility() {
            return createLinkVisibility;
        }
        public void SetCreateLinkVisibility(int value) {
            if (value < 0 || value > 2) {
                throw new PgpException(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
            }
            createLinkVisibility = value;
        }
        public string GetIfRevision() {
            return ifRevision.a();
        }
        public void SetIfRevision(string value) {
            if (MeasureLength(value) > 0 && !this.IsRevisionId(value)) {
                throw new PgpException(202, "Invalid revision Id, must start with \"rev:\".");
            }
            ifRevision.O(value);
        }
        public int GetListRevisionsMode() {
            return listRevisionsMode;
        }
        public void SetListRevisionsMode(int value) {
            if (value < 0 || value > 2) {
                throw new PgpException(202, "ListRevisionsMode must be set to 0, 1, or 2.");
            }
            listRevisionsMode = value;
        }
        public int GetMaxResults() {
            return maxResults;
        }
        public void SetMaxResults(int value) {
            // -1 means no limit is sent; otherwise 1 to 2000. The other Max* setters follow the
            // same rule with limits of 100 and 1000.
            if ((value != -1 && value < 1) || value > 2000) {
                throw new PgpException(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
            }
            maxResults = value;
        }
        public int GetMaxRevisionResults() {
            return maxRevisionResults;
        }
        public void SetMaxRevisionResults(int value) {
            if ((value != -1 && value < 1) || value > 100) {
                throw new PgpException(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
            }
            maxRevisionResults = value;
        }
        public int GetMaxSearchResults() {
            return maxSearchResults;
        }
        public void SetMaxSearchResults(int value) {
            if ((value != -1 && value < 1) || value > 1000) {
                throw new PgpException(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
            }
            maxSearchResults = value;
        }
        public string GetListFolderPath() {
            return listFolderPath.a();
        }
        public void SetListFolderPath(string value) {
            // This mirrors SetFolderCursor. Clearing is done through the other setter, and because
            // the value passed is empty, the two setters never recurse.
            if (MeasureLength(value) > 0 && MeasureLength(GetFolderCursor()) > 0) {
                this.SetFolderCursor("");
            }
            listFolderPath.O(value);
        }
        public bool GetRenameIfExists() {
            return renameIfExists;
        }
        public void SetRenameIfExists(bool value) {
            renameIfExists = value;
        }
        public string GetListFolderSource() {
            return listFolderSource.a();
        }
        public void SetListFolderSource(string value) {
            listFolderSource.O(value);
        }
        public ObjectList GetEntries() {
            return entries;
        }
        public void SetSearchCursor(string value) {
            searchCursor.O(value);
        }
        public int GetThumbnailFormat() {
            return thumbnailFormat;
        }
        public void SetThumbnailFormat(int value) {
            if (value < 0 || value > 1) {
                throw new PgpException(202, "ThumbnailFormat must be set to 0 or 1");
            }
            thumbnailFormat = value;
        }
        public int GetThumbnailMode() {
            return thumbnailMode;
        }
        public void SetThumbnailMode(int value) {
            if (value < 0 || value > 2) {
                throw new PgpException(202, "ThumbnailMode must be set to 0, 1, or 2.");
            }
            thumbnailMode = value;
        }
        public int GetThumbnailSize() {
            return thumbnailSize;
        }
        public void SetThumbnailSize(int value) {
            // Values 0 to 8 map to the sizes in GetThumbnailSizeText, where 1 is 64x64.
            if (value < 0 || value > 8) {
                throw new PgpException(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
            }
            thumbnailSize = value;
        }
        public override void ReinitializeState() {
            base.ReinitializeState();
            this.ResetState();
        }
        /// <summary>
        /// A setting given with only a name is read and returns its current value. A setting with a
        /// value is written and returns "". The account settings can only be read.
        /// </summary>
        protected internal override string ApplyJsonProperty(SettingEntry setting) {
            if (setting.MatchesKey("AccountHomeNamespace") && setting.IsNameOnly()) {
                return accountInfo.c();
            }
            if (setting.MatchesKey("AccountHomePath") && setting.IsNameOnly()) {
                return accountInfo.w();
            }
            if (setting.MatchesKey("AccountRootNamespace") && setting.IsNameOnly()) {
                return accountInfo.y();
            }
            if (setting.MatchesKey("AllowCopySharedFolders")) {
                if (setting.IsNameOnly()) {
                    return allowCopySharedFolders ? "True" : "False";
                }
                allowCopySharedFolders = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("AllowFolderDownloads")) {
                if (setting.IsNameOnly()) {
                    return allowFolderDownloads ? "True" : "False";
                }
                allowFolderDownloads = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("AllowOwnershipTransfers")) {
                if (setting.IsNameOnly()) {
                    return allowOwnershipTransfers ? "True" : "False";
                }
                allowOwnershipTransfers = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("ClientModifiedTime")) {
                if (setting.IsNameOnly()) {
                    return clientModifiedTime.a();
                }
                clientModifiedTime.O(setting.GetValue());
                return "";
            }
            if (setting.MatchesKey("CreateLinkExpiration")) {
                if (setting.IsNameOnly()) {
                    return createLinkExpiration.a();
                }
                createLinkExpiration.O(setting.GetValue());
                return "";
            }
            if (setting.MatchesKey("CreateLinkPassword")) {
                if (setting.IsNameOnly()) {
                    return createLinkPassword.a();
                }
                createLinkPassword.O(setting.GetValue());
                return "";
            }
            // Settings with range rules go through their setters, so invalid values raise the same
            // errors as direct calls.
            if (setting.MatchesKey("CreateLinkVisibility")) {
                if (setting.IsNameOnly()) {
                    return this.GetCreateLinkVisibility().ToString();
                }
                SetCreateLinkVisibility(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("DateFormat")) {
                if (setting.IsNameOnly()) {
                    return dateFormat.a();
                }
                dateFormat.O(setting.GetValue());
                return "";
            }
            if (setting.MatchesKey("IfRevision")) {
                if (setting.IsNameOnly()) {
                    return GetIfRevision();
                }
                SetIfRevision(setting.GetValue());
                return "";
            }
            if (setting.MatchesKey("IncludeDeleted")) {
                if (setting.IsNameOnly()) {
                    return includeDeleted ? "True" : "False";
                }
                includeDeleted = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("IncludeMounted")) {
                if (setting.IsNameOnly()) {
                    return includeMounted ? "True" : "False";
                }
                includeMounted = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("ListRevisionsMode")) {
                if (setting.IsNameOnly()) {
                    return this.GetListRevisionsMode().ToString();
                }
                SetListRevisionsMode(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("MaxResults")) {
                if (setting.IsNameOnly()) {
                    return GetMaxResults().ToString();
                }
                SetMaxResults(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("MaxRevisionResults")) {
                if (setting.IsNameOnly()) {
                    return GetMaxRevisionResults().ToString();
                }
                SetMaxRevisionResults(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("MaxSearchResults")) {
                if (setting.IsNameOnly()) {
                    return GetMaxSearchResults().ToString();
                }
                SetMaxSearchResults(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("MuteFileUploads")) {
                if (setting.IsNameOnly()) {
                    return muteFileUploads ? "True" : "False";
                }
                muteFileUploads = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("PermanentlyDelete")) {
                if (setting.IsNameOnly()) {
                    return permanentlyDelete ? "True" : "False";
                }
                permanentlyDelete = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("RecurseSubfolders")) {
                if (setting.IsNameOnly()) {
                    return recurseSubfolders ? "True" : "False";
                }
                recurseSubfolders = setting.GetBool();
                return "";
            }
            if (setting.MatchesKey("RenameIfExists")) {
                if (setting.IsNameOnly()) {
                    return GetRenameIfExists() ? "True" : "False";
                }
                SetRenameIfExists(setting.GetBool());
                return "";
            }
            if (setting.MatchesKey("ThumbnailFormat")) {
                if (setting.IsNameOnly()) {
                    return this.GetThumbnailFormat().ToString();
                }
                this.SetThumbnailFormat(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("ThumbnailMode")) {
                if (setting.IsNameOnly()) {
                    return this.GetThumbnailMode().ToString();
                }
                SetThumbnailMode(setting.GetInteger());
                return "";
            }
            if (setting.MatchesKey("ThumbnailSize")) {
                if (setting.IsNameOnly()) {
                    return this.GetThumbnailSize().ToString();
                }
                this.SetThumbnailSize(setting.GetInteger());
                return "";
            }
            // OAuth settings are handled by the OAuth helper.
            if (oauth != null && oauth.H(setting)) {
                return oauth.D(setting);
            }
            // LogLevel is passed to the OAuth helper and also falls through to the base class, so
            // both use the same level.
            if (setting.MatchesKey("LogLevel") && !setting.IsNameOnly()) {
                oauth.D(setting);
            }
            return base.ApplyJsonProperty(setting);
        }
        /// <summary>
        /// Returns the new item's id. The target may be a bare id only when RenameIfExists is on.
        /// </summary>
        public string CopyResource(string fromResource, string toResourcePath) {
            ByteBuffer2 from = new ByteBuffer2();
            ByteBuffer2 to = new ByteBuffer2();
            NormalizeResource("FromResource", fromResource, true, false, true, false, false, from);
            NormalizeResource("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, to);
            CopyOrMove(from.a(), to.a(), true);
            x("/json/metadata/id");
            return M();
        }
        public string CreateFolder(string newFolderPath) {
            ByteBuffer2 path = new ByteBuffer2();
            // An id-relative path is resolved to a real path before the call, because the new
            // folder does not have an id yet.
            NormalizeResource("NewFolderPath", newFolderPath, true, true, false, false, false, path);
            ResolveIdPath(path);
            base.Z();
            fcs.Z();
            base.O("path", path.a());
            g("autorename", renameIfExists);
            fcs.Dj();
            s("https://api.dropboxapi.com/2/files/create_folder_v2", 2, fcs.D());
            x("/json/metadata/id");
            return M();
        }
        public void DeleteResource(string resource) {
            ByteBuffer2 path = new ByteBuffer2();
            NormalizeResource("Resource", resource, true, true, true, false, false, path);
            base.Z();
            fcs.Z();
            base.O("path", path.a());
            // The parent revision is sent only when IfRevision is set, so deleting an item
            // requires it to still be at that revision.
            c("parent_rev", ifRevision.E() > 4 ? ifRevision.a().Substring(4) : "", 2);
            fcs.Dj();
            // PermanentlyDelete removes the item for good, while the default delete_v2 call keeps
            // it recoverable.
            s(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, fcs.D());
        }
        /// <summary>
        /// The metadata lookup comes first, because a folder, an export-only file and a plain file
        /// each need a different endpoint.
        /// </summary>
        public void DownloadResource(string resource) {
            ByteBuffer2 path = new ByteBuffer2();
            NormalizeResource("Resource", resource, true, true, true, true, false, path);
            ArchiveEntry entry = new ArchiveEntry();
            LoadMetadata(path.a(), entry);
            bool isFolder = entry.F() == 1;
            // A folder can be downloaded only when AllowFolderDownloads is on. The folder is then
            // sent as a zip.
            if (isFolder && !allowFolderDownloads) {
                throw new PgpException(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
            }
            // A non-empty export format means the file cannot be downloaded directly and has to be
            // exported.
            bool isExport = !isFolder && MeasureLength(entry.L()) > 0;
            base.Z();
            fcs.Z();
            base.O("path", path.a());
            if (!isFolder && downloadType == 1) {
                // The path buffer is reused for the thumbnail values only after "path" has already
                // been written.
                GetThumbnailFormatText(thumbnailFormat, path);
                base.O("format", path.a());
                GetThumbnailModeText(thumbnailMode, path);
                base.O("mode", path.a());
                this.GetThumbnailSizeText(thumbnailSize, path);
                base.O("size", path.a());
            }
            fcs.Dj();
            Ax("arg", fcs.D());
            if (isFolder) {
                Download("https://content.dropboxapi.com/2/files/download_zip", false);
                return;
            }
            // When the download goes to a local file, the export format's extension is appended
            // unless the file name already ends with it. The comparison is case-insensitive.
            if (isExport && evz.H() > 0 && base.G == null) {
                ByteBuffer2 extension = new ByteBuffer2();
                ByteBuffer2 localFile = new ByteBuffer2();
                extension.O(".");
                extension.j(entry.L());
                extension.y();
                localFile.O(evz.y());
                localFile.y();
                if (!localFile.Z(extension.a())) {
                    evz.j(".");
                    evz.j(entry.L());
                    Jh(evz);
                }
            }
            switch (downloadType) {
            case 0:
                // Only a direct download is resumable; exports, thumbnails and previews always
                // start from the beginning.
                Download(isExport ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !isExport);
                break;
            case 1:
                Download("https://content.dropboxapi.com/2/files/get_thumbnail", false);
                break;
            case 2:
                Download("https://content.dropboxapi.com/2/files/get_preview", false);
                break;
            }
        }
        public void ListFolderContents(string folderResource) {
            ByteBuffer2 path = new ByteBuffer2();
            NormalizeResource("FolderResource", folderResource, true, true, true, false, true, path);
            this.ListItems(1, path.a(), "");
        }
        public void MoveResource(string fromResource, string toResourcePath) {
            ByteBuffer2 from = new ByteBuffer2();
            ByteBuffer2 to = new ByteBuffer2();
            NormalizeResource("FromResource", fromResource, true, false, true, false, false, from);
            NormalizeResource("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, to);
            CopyOrMove(from.a(), to.a(), false);
        }
        /// <summary>
        /// Picks the write mode. A set IfRevision gives "update" against that revision. Otherwise
        /// ewa gives "overwrite", unless RenameIfExists is on. Anything else gives "add".
        /// </summary>
        public string UploadFile(string newFileResource) {
            ByteBuffer2 mode = new ByteBuffer2();
            if (ifRevision.E() > 0) {
                mode.O("update");
            } else if (!renameIfExists && ewa) {
                mode.O("overwrite");
            } else {
                mode.O("add");
            }
            ByteBuffer2 path = new ByteBuffer2();
            // A bare id is accepted as the target only when the upload replaces an existing item.
            NormalizeResource("NewFileResource", newFileResource, true, true, !mode.R("add"), false, false, path);
            this.UploadContent(path.a(), mode.a());
            x("/json/id");
            return M();
        }
        /// <summary>
        /// Builds the JSON "arg" header for an upload. When a resumed session is being committed,
        /// the normal upload fields are nested inside {"cursor":{...},"commit":{...}}.
        /// </summary>
        private void BuildUploadArgument(string path, string mode, long offset, ByteBuffer2 result) {
            base.Z();
            fcs.Z();
            bool resumed = offset > 0L && ewh;
            if (resumed) {
                if (uploadSessionId.E() == 0) {
                    throw new PgpException(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
                }
                fcs.c("cursor");
                fcs.Z();
                base.O("session_id", uploadSessionId.a());
                y("offset", offset);
                fcs.Dj();
                fcs.c("commit");
                fcs.Z();
            }
            base.O("path", path);
            // The "update" mode must be sent as an object carrying the revision. The other modes
            // are sent as plain strings.
            if (CompareOrdinal(mode, "update") == 0) {
                fcs.c("mode");
                fcs.Z();
                base.O(".tag", mode);
                base.O("update", ifRevision.a().Substring(4));
                fcs.Dj();
            } else {
                base.O("mode", mode);
            }
            g("autorename", renameIfExists);
            c("client_modified", this.ConvertDate(clientModifiedTime.a(), dateFormat.a(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
            g("mute", muteFileUploads);
            fcs.Dj();
            // This closes the extra commit object that was opened for a resumed upload.
            if (resumed) {
                fcs.Dj();
            }
            result.O(fcs.D());
        }
        /// <summary>
        /// Normalizes a user-supplied resource into the form the API expects, writing it to result,
        /// or throws error 604 naming the parameter. For example, "docs/a.txt/" becomes
        /// "/docs/a.txt". Ids, id-relative paths, revisions and empty values are passed through
        /// unchanged when their flag allows them.
        /// </summary>
        private void NormalizeResource(string parameterName, string value, bool prependSlash, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, ByteBuffer2 result) {
            ByteBuffer2 path = new ByteBuffer2();
            path.O(value);
            // Only one trailing slash is removed, so "/a//" still ends in a slash afterwards.
            if (path.E() > 0 && path.DT(path.E() - 1) == '/') {
                path.Q(0, path.E() - 1);
            }
            // These forms must not get a leading slash added, so they skip the path checks
            // entirely.
            bool passThrough = (allowEmpty && path.E() == 0)
                || (allowIdPath && IsIdRelativePath(path.a()))
                || (allowId && IsId(path.a()))
                || (allowRevision && this.IsRevisionId(path.a()));
            if (passThrough) {
                result.O(path.a());
                return;
            }
            // When prependSlash is false, or the value is empty and not allowed, execution falls
            // through to the throw.
            if (prependSlash && path.E() > 0) {
                if (path.DT(0) != '/') {
                    result.O("/");
                }
                result.j(path.a());
                if (IsValidPath(result.a())) {
                    return;
                }
                // The buffer is cleared so a caller that catches the exception never sees a
                // half-built path.
                result.g();
            }
            path.L("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, parameterName });
            throw new PgpException(604, path.a());
        }
        private void CopyOrMove(string fromPath, string toPath, bool copy) {
            base.Z();
            fcs.Z();
            base.O("from_path", fromPath);
            base.O("to_path", toPath);
            g("autorename", renameIfExists);
            // The two operations send different safety flags: copy sends the shared-folder one and
            // move sends the ownership-transfer one.
            g(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? allowCopySharedFolders : allowOwnershipTransfers);
            fcs.Dj();
            s(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, fcs.D());
        }
        /// <summary>
        /// Downloads url into contentBuffer. When X is above zero, a Range header asks for the
        /// bytes from X onward, so an interrupted transfer can continue.
        /// </summary>
        private void Download(string url, bool resumable) {
            ByteBuffer2 headers = new ByteBuffer2();
            ByteBuffer2 savedHeaders = new ByteBuffer2();
            try {
                tv(resumable);
                savedHeaders.O(Be());
                if (X > 0L) {
                    headers.O(Be());
                    // The Range line is appended after any existing headers, separated by CRLF.
                    // For example, X = 1024 adds "Range: bytes=1024-".
                    if (headers.E() > 0 && !headers.Z("\r\n")) {
                        headers.j("\r\n");
                    }
                    headers.j("Range: bytes=");
                    headers.P(X);
                    headers.j("-\r\n");
                    JI(headers.a());
                }
                omitContentType = true;
                tx(resumable);
                this.i(url, 2, "", false);
            } finally {
                // This always restores the original extra headers, so the Range line applies to
                // this request only.
                JI(savedHeaders.a());
                XE();
            }
            y(contentBuffer, resumable);
        }
        /// <summary>
        /// Returns the entry from the last listing that matches key on one of three stored fields.
        /// The middle field is compared case-insensitively. An empty key never matches.
        /// </summary>
        private ArchiveEntry FindCachedEntry(string key) {
            if (MeasureLength(key) == 0) {
                return null;
            }
            for (int index = 0; index < entries.Count; index++) {
                ArchiveEntry entry = (ArchiveEntry)entries[index];
                if (CompareOrdinal(key, entry.T()) == 0 || CompareIgnoreCase(key, entry.H()) == 0 || CompareOrdinal(key, entry.O()) == 0) {
                    return entry;
                }
            }
            return null;
        }
        /// <summary>
        /// Reuses a listed entry when there is one, so no extra metadata request is made.
        /// </summary>
        private void LoadMetadata(string path, ArchiveEntry entry) {
            ArchiveEntry cached = this.FindCachedEntry(path);
            if (cached != null) {
                entry.XP(cached);
            } else {
                GetMetadata(path, entry);
            }
        }
        /// <summary>
        /// Reformats a date between two patterns. If the value or either pattern is empty, the
        /// value is returned unchanged.
        /// </summary>
        private string ConvertDate(string value, string fromFormat, string toFormat) {
            if (MeasureLength(value) == 0 || MeasureLength(fromFormat) == 0 || MeasureLength(toFormat) == 0) {
                return value;
            }
            DateFormatter formatter = new DateFormatter(value, fromFormat);
            return formatter.v(toFormat);
        }
        /// <summary>
        /// Mode 0 is resolved by the caller, so only 1 and 2 are valid here. Any other value throws
        /// error 508.
        /// </summary>
        private void GetRevisionsModeText(int mode, ByteBuffer2 result) {
            if (mode == 1) {
                result.O("path");
            } else if (mode == 2) {
                result.O("id");
            } else {
                throw new PgpException(508, "Invalid list revisions mode.");
            }
        }
        private void GetFileStatusText(int status, ByteBuffer2 result) {
            if (status == 1) {
                result.O("deleted");
            } else {
                result.O("active");
            }
        }
        protected internal void GetMetadata(string path, ArchiveEntry entry) {
            base.Z();
            fcs.Z();
            base.O("path", path);
            g("include_deleted", includeDeleted);
            fcs.Dj();
            s("https://api.dropboxapi.com/2/files/get_metadata", 2, fcs.D());
            ParseMetadata("/json", entry);
        }
        private void GetThumbnailFormatText(int format, ByteBuffer2 result) {
            if (format == 1) {
                result.O("png");
            } else {
                result.O("jpeg");
            }
        }
        private void GetThumbnailModeText(int mode, ByteBuffer2 result) {
            switch (mode) {
            case 1:
                result.O("bestfit");
                break;
            case 2:
                result.O("fitone_bestfit");
                break;
            default:
                result.O("strict");
                break;
            }
        }
        private void GetThumbnailSizeText(int size, ByteBuffer2 result) {
            switch (size) {
            case 0:
                result.O("w32h32");
                break;
            case 2:
                result.O("w128h128");
                break;
            case 3:
                result.O("w256h256");
                break;
            case 4:
                result.O("w480h320");
                break;
            case 5:
                result.O("w640h480");
                break;
            case 6:
                result.O("w960h640");
                break;
            case 7:
                result.O("w1024h768");
                break;
            case 8:
                result.O("w2048h1536");
                break;
            default:
                result.O("w64h64");
                break;
            }
        }
        /// <summary>
        /// An empty path counts as valid. Otherwise the path must start with "/" and be longer than
        /// one character, so "/" on its own is rejected. Any path that contains "id:" is also
        /// rejected.
        /// </summary>
        private bool IsValidPath(string path) {
            int length = MeasureLength(path);
            return length == 0 || length > 1 && ComparePrefix("/", path, 1) == 0 && !path.Contains("id:");
        }
        /// <summary>
        /// Matches "id:&lt;id&gt;/&lt;rest&gt;". For example, "id:abc/x" has length 8 and its first
        /// slash at index 6. A slash right after "id:" (index 3) does not qualify.
        /// </summary>
        private bool IsIdRelativePath(string path) {
            return MeasureLength(path) > 6 && ComparePrefix("id:", path, 3) == 0 && path.IndexOf('/', 4) >= 4;
        }
        private bool IsId(string path) {
            // A bare id such as "id:abc" needs at least one character after the prefix and no
            // slash anywhere.
            return MeasureLength(path) > 3 && ComparePrefix("id:", path, 3) == 0 && path.IndexOf('/') == -1;
        }
        private bool IsRevisionId(string value) {
            // "rev:" on its own is rejected; at least one character must follow the prefix.
            return MeasureLength(value) > 4 && ComparePrefix("rev:", value, 4) == 0;
        }
        /// <summary>
        /// listType 0 and 1 list folders, 2 lists revisions and 3 searches. A stored cursor turns
        /// the request into the matching /continue call.
        /// </summary>
        private void ListItems(int listType, string path, string query) {
            ByteBuffer2 url = new ByteBuffer2();
            ByteBuffer2 text = new ByteBuffer2();
            bool continuing = false;
            base.Z();
            fcs.Z();
            switch (listType) {
            case 0:
            case 1:
                ByteBuffer2 cursor = new ByteBuffer2();
                if (listType == 1) {
                    continuing = listFolderSource.E() > 0;
                    cursor.DW(listFolderSource);
                } else {
                    continuing = folderCursor.E() > 0;
                    // For type 0, a stored cursor wins over the stored list-folder path, and
                    // either one is sent as the cursor.
                    cursor.DW(continuing ? folderCursor : listFolderPath);
                }
                url.O("https://api.dropboxapi.com/2/files/list_folder");
                if (cursor.E() > 0) {
                    url.j("/continue");
                    base.O("cursor", cursor.a());
                } else {
                    base.O("path", path);
                    g("recursive", recurseSubfolders);
                    g("include_deleted", includeDeleted);
                    g("include_mounted_folders", includeMounted);
                    if (maxResults > 0) {
                        base.E("limit", maxResults);
                    }
                }
                break;
            case 2:
                // A mode of 0 means automatic: a bare id is listed by id (2) and anything else by
                // path (1).
                int mode = listRevisionsMode != 0 ? listRevisionsMode : IsId(path) ? 2 : 1;
                url.O("https://api.dropboxapi.com/2/files/list_revisions");
                GetRevisionsModeText(mode, text);
                base.O("path", path);
                base.O("mode", text.a());
                if (maxRevisionResults > 0) {
                    base.E("limit", maxRevisionResults);
                }
                break;
            case 3:
                if (searchCursor.E() > 0) {
                    continuing = true;
                    url.O("https://api.dropboxapi.com/2/files/search/continue_v2");
                    base.O("cursor", searchCursor.a());
                } else {
                    StringList items = new StringList();
                    url.O("https://api.dropboxapi.com/2/files/search_v2");
                    base.O("query", query);
                    fcs.c("options");
                    fcs.Z();
                    c("path", path, 2);
                    GetFileStatusText(searchFileStatus, text);
                    base.O("file_status", text.a());
                    g("filename_only", searchFilenameOnly);
                    y(searchFileCategories.a(), ",", items);
                    w("file_categories", items, 2);
                    y(searchFileExtensions.a(), ",", items);
                    w("file_extensions", items, 2);
                    if (maxSearchResults > 0) {
                        base.E("max_results", maxSearchResults);
                    }
                    fcs.Dj();
                }
                break;
            }
            fcs.Dj();
            s(url.a(), 2, fcs.D());
            // Earlier entries are kept only when the flag evq is set and this call continues the
            // same kind of listing. Any other call starts a fresh result set.
            bool keepEntries = evq && lastListType == listType && continuing;
            if (!keepEntries) {
                entries.Clear();
            }
            ParseEntries();
            if (listType != 2) {
                // has_more decides where the returned cursor is stored. A partial result keeps the
                // cursor so the next call continues; a finished type-0 listing moves the cursor
                // into the list-folder path instead.
                bool hasMore = base.j("/json/has_more") && base.HH();
                switch (listType) {
                case 0:
                    this.SetFolderCursor(hasMore && base.j("/json/cursor") ? M() : "");
                    SetListFolderPath(!hasMore && base.j("/json/cursor") ? M() : "");
                    break;
                case 1:
                    this.SetListFolderSource(hasMore && base.j("/json/cursor") ? M() : "");
                    break;
                case 3:
                    SetSearchCursor(hasMore && base.j("/json/cursor") ? M() : "");
                    break;
                }
            }
            // This is recorded after parsing so that the next call can tell whether it continues
            // this listing.
            lastListType = listType;
        }
        /// <summary>
        /// Appends one entry per listed or matched item and reports each one to the listener.
        /// Search responses nest their metadata under matches, while folder listings use entries.
        /// </summary>
        private void ParseEntries() {
            ByteBuffer2 itemPath = new ByteBuffer2();
            bool deleted = base.j("/json/is_deleted") && base.HH();
            bool isSearch = base.j("/json/matches");
            if (!isSearch) {
                x("/json/entries");
            }
            int count = base.s();
            // The JSON path indexes are 1-based, so the loop runs from 1 to count inclusive.
            for (int index = 1; index <= count; index++) {
                ArchiveEntry entry = new ArchiveEntry();
                itemPath.L(isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[] { index });
                ParseMetadata(itemPath.a(), entry);
                if (deleted) {
                    entry.K(true);
                }
                entries.Add(entry);
                ForwardMetadata(entry.T(), entry.E(), entry.H(), entry.F(), entry.j(), entry.w(), entry.K(), entry.O(), entry.a(), entry.y());
            }
        }
        /// <summary>
        /// Fills entry from the metadata object found at path. A missing .tag leaves the item
        /// treated as a file.
        /// </summary>
        private void ParseMetadata(string path, ArchiveEntry entry) {
            ByteBuffer2 text = new ByteBuffer2();
            bool isFile = true;
            if (this.T(path, "/.tag")) {
                text.O(M());
                entry.K(text.R("deleted"));
                isFile = !text.R("folder");
            }
            entry.Xs(isFile ? 0 : 1);
            if (this.T(path, "/name")) {
                entry.F(M());
            }
            if (this.T(path, "/path_lower")) {
                entry.v(M());
            }
            // Deleted items carry only a tag, a name and a path, so parsing stops here.
            if (entry.y()) {
                return;
            }
            if (this.T(path, "/id")) {
                entry.g(M());
            }
            entry.w(0);
            // The access levels are 0 (none), 1, 2 and 3. The checks run in that order and the
            // first match wins; traverse-only and no-access apply only to folders.
            if (this.T(path, "/sharing_info")) {
                if (!isFile && this.T(path, "/sharing_info/traverse_only") && base.HH()) {
                    entry.w(2);
                } else if (!isFile && this.T(path, "/sharing_info/no_access") && base.HH()) {
                    entry.w(3);
                } else if (this.T(path, "/sharing_info/read_only") && base.HH()) {
                    entry.w(1);
                }
                if (!isFile && this.T(path, "/sharing_info/shared_folder_id")) {
                    entry.Xc(M());
                }
                if (this.T(path, "/sharing_info/parent_shared_folder_id")) {
                    entry.T(M());
                }
            }
            if (isFile) {
                if (this.T(path, "/client_modified")) {
                    entry.c(this.ConvertDate(M(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.a()));
                }
                if (this.T(path, "/export_info/export_as")) {
                    entry.s(M());
                }
                if (this.T(path, "/content_hash")) {
                    entry.P(M());
                }
                if (this.T(path, "/server_modified")) {
                    entry.E(this.ConvertDate(M(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.a()));
                }
                if (this.T(path, "/rev")) {
                    // The revision is stored with the "rev:" prefix so that it passes IsRevisionId
                    // when it is given back as a resource or as IfRevision. An empty rev value is
                    // skipped.
                    text.O("rev:");
                    text.j(M());
                    if (text.E() > 4) {
                        entry.Xw(text.a());
                    }
                }
                if (this.T(path, "/size")) {
                    entry.XK(HJ());
                }
            }
        }
        /// <summary>
        /// Replaces the "id:&lt;id&gt;" head of an id-relative path with that item's path from a
        /// metadata call. For example, "id:abc/new" becomes "&lt;path of id:abc&gt;/new". Other
        /// paths are left unchanged.
        /// </summary>
        private void ResolveIdPath(ByteBuffer2 path) {
            if (!IsIdRelativePath(path.a())) {
                return;
            }
            ByteBuffer2 idPart = new ByteBuffer2();
            ArchiveEntry entry = new ArchiveEntry();
            idPart.O(path.a());
            idPart.Q(0, idPart.Df('/'));
            GetMetadata(idPart.a(), entry);
            path.b(idPart.a(), entry.H());
        }
        /// <summary>
        /// Uploads contentBuffer, or the stream ewj, either in one request or by finishing a
        /// resumable session.
        /// </summary>
        private void UploadContent(string path, string mode) {
            // Resuming from a non-zero offset needs the id of the session that the earlier chunks
            // were appended to.
            if (ewh && X > 0L && uploadSessionId.E() == 0) {
                throw new PgpException(609, "UploadSessionId must be set before attempting to resume an upload.");
            }
            XP();
            ByteBuffer2 tempFile = new ByteBuffer2();
            bool usesTempFile = false;
            long size = tM(contentBuffer);
            // When a temp file is needed, the content is spooled to it first and the size is taken
            // from the file. The file is deleted in the finally block.
            if ((size > 0L || ewj != null) && Xc()) {
                ty(tempFile);
                c(tempFile.a(), true, contentBuffer, ewj);
                usesTempFile = true;
                size = tL(tempFile.a());
            }
            ByteBuffer2 savedContentType = new ByteBuffer2();
            ByteBuffer2 savedHeaders = new ByteBuffer2();
            // The content type, the extra headers and this value are saved here and restored in
            // the finally block, so settings used only for the upload do not leak into later JSON
            // calls.
            int savedValue = qD();
            try {
                savedContentType.O(BC());
                savedHeaders.O(Be());
                qw();
                Jl("application/octet-stream");
                // This stays set while the upload runs so that SendContentRequest does not call qw
                // between chunk requests.
                ewm = true;
                ByteBuffer2 argument = new ByteBuffer2();
                // A resumed upload sends its data through AppendUploadChunk and then commits with
                // finish at the final offset. After that the session id is cleared, so the next
                // upload starts a new session.
                if (size > 0L && ewh) {
                    BI(0);
                    D(size, contentBuffer, tempFile.a());
                    this.BuildUploadArgument(path, mode, size, argument);
                    Ax("arg", argument.a());
                    s("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
                    uploadSessionId.g();
                } else {
                    this.BuildUploadArgument(path, mode, size, argument);
                    Ax("arg", argument.a());
                    UploadSingle(size, tempFile.a());
                }
            } finally {
                if (usesTempFile) {
                    tD(tempFile.a());
                }
                Jl(savedContentType.a());
                JI(savedHeaders.a());
                BI(savedValue);
                ewm = false;
                ClearPerRequestFlags();
            }
        }
        private void UploadSingle(long size, string file) {
            try {
                tU(size);
                if (tN(file)) {
                    SendContentRequest("https://content.dropboxapi.com/2/files/upload", 2, contentBuffer.GetBytes(), contentBuffer.Length(), true);
                } else {
                    s("https://content.dropboxapi.com/2/files/upload", 2, "");
                }
            } finally {
                XT();
            }
        }
        /// <summary>
        /// The first chunk, sent while no session id is stored, starts a session and stores the
        /// returned id. Later chunks append at offset X.
        /// </summary>
        protected internal override void AppendUploadChunk(BufferWriter chunk, long offset) {
            bool starting = uploadSessionId.E() == 0;
            if (!starting) {
                ByteBuffer2 argument = new ByteBuffer2();
                argument.L("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.a(), X });
                Ax("arg", argument.a());
            }
            SendContentRequest(starting ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, chunk.GetBytes(), chunk.Length(), starting);
            if (starting) {
                // Without a session id, no later chunk could be appended, so this fails with error
                // 600.
                if (!base.j("/json/session_id")) {
                    throw new PgpException(600, "Failed to create upload session.");
                }
                uploadSessionId.O(M());
            }
            // X advances by each chunk's length, so the next append and the final commit carry the
            // right offset. For example, after chunks of 4096 and 1000 bytes, X is 5096.
            X += chunk.Length();
        }
        /// <summary>
        /// Builds the final URL. The query string of url is split into parameters, merged after
        /// extraParams, and rewritten from the collected list ewl. keepUrlAsIs skips all of this.
        /// </summary>
        private void BuildRequestUrl(string url, ByteBuffer2 result) {
            result.O(url);
            result.v();
            if (keepUrlAsIs) {
                return;
            }
            for (int index = 0; index < extraParams.Count; index++) {
                HeaderPair pair = (HeaderPair)extraParams[index];
                Ax(pair.x(), pair.c());
            }
            int queryStart = result.Df('?');
            if (queryStart > -1) {
                StringList pairs = new StringList();
                y(result.DU(queryStart + 1), "&", pairs);
                result.Q(0, queryStart);
                ByteBuffer2 name = new ByteBuffer2();
                ByteBuffer2 value = new ByteBuffer2();
                for (int index = 0; index < pairs.Count(); index++) {
                    name.O(pairs.GetItem(index));
                    int separator = name.Df('=');
                    // A "=name" pair with an empty name is dropped. A pair with no "=", or with
                    // nothing after it, is kept with an empty value.
                    if (separator >= 0 && separator < name.E() - 1) {
                        if (separator <= 0) {
                            continue;
                        }
                        value.O(name.DU(separator + 1));
                        name.Q(0, separator);
                    } else {
                        value.g();
                    }
                    Ax(name.a(), value.a());
                }
            }
            for (int index = 0; index < ewl.Count; index++) {
                HeaderPair pair = (HeaderPair)ewl[index];
                // The first rebuilt parameter starts with "?" and every later one starts with "&".
                result.T(index > 0 ? '&' : '?');
                result.Dl(pair.x());
                result.T('=');
                result.Dl(pair.c());
            }
        }
        /// <summary>
        /// A negative length means the whole data array is sent.
        /// </summary>
        protected internal override void SendContentRequest(string url, int method, byte[] data, int length, bool flag) {
            if (length < 0) {
                length = data.Length;
            }
            // When OAuth is in use and no token was set explicitly, a token is obtained through
            // the OAuth helper, with a refresh first when one is needed.
            if (oauth.b() && !omitAuthorization && accessToken.E() == 0) {
                if (oauth.D()) {
                    oauth.M(false);
                }
                base.SetAccessToken(oauth.K());
            }
            ByteBuffer2 requestUrl = new ByteBuffer2();
            ByteBuffer2 savedToken = new ByteBuffer2();
            ByteBuffer2 savedContentType = new ByteBuffer2();
            try {
                // Skipping authorization or the content type applies to a single request. The
                // previous values are restored in the finally block, but only when they were
                // non-empty.
                if (omitAuthorization) {
                    savedToken.O(base.GetAccessToken());
                    base.SetAccessToken("");
                }
                if (omitContentType) {
                    savedContentType.O(BC());
                    Jl("");
                }
                this.BuildRequestUrl(url, requestUrl);
                tP(requestUrl.a());
                y(data, 0, length);
                this.i(method, flag);
            } finally {
                if (savedToken.E() > 0) {
                    base.SetAccessToken(savedToken.a());
                }
                if (savedContentType.E() > 0) {
                    Jl(savedContentType.a());
                }
                // While an upload is running, ewm keeps this reset from happening between chunks.
                if (!ewm) {
                    qw();
                }
                Xv();
                ClearPerRequestFlags();
            }
        }
        protected internal override void ClearPerRequestFlags() {
            omitAuthorization = false;
            omitContentType = false;
            keepUrlAsIs = false;
            base.ClearPerRequestFlags();
        }
        /// <summary>
        /// Turns an API error body into error 600, with the error tag and any user message or
        /// summary. Invalid or expired tokens give error 603 instead, so callers can tell auth
        /// failures apart.
        /// </summary>
        protected internal override void ThrowErrorResponse(ByteBuffer2 response) {
            ByteBuffer2 message = new ByteBuffer2();
            this.Hi();
            try {
                base.d.D(response.a());
                base.d.H();
                base.d.U("/json/error/.tag");
                message.L("Server Error [%s]", new object[] { M() });
                if (base.j("/json/user_message")) {
                    message.N(": %s", new object[] { M() });
                } else if (base.j("/json/error_summary")) {
                    message.N(": %s", new object[] { M() });
                    message.DB('.');
                }
            } catch (System.Exception) {
                message.O("Unable to parse the response error from the received data.");
            }
            if (message.Dy("invalid_access_token") || message.Dy("expired_access_token")) {
                throw new PgpException(603, message.a());
            }
            throw new PgpException(600, message.a());
        }
        public override void ForwardProgress(int direction, int percent, bool[] cancel) {
            if (listener != null) {
                listener.ForwardProgress(direction, percent, cancel);
            }
        }
        public void ForwardMetadata(string id, string name, string path, int type, string modifiedTime, long size, int accessLevel, string revision, string extra, bool deleted) {
            if (listener != null) {
                listener.ForwardMetadata(id, name, path, type, modifiedTime, size, accessLevel, revision, extra, deleted);
            }
        }
        public void ForwardUploadResult(string id, string name, string path, string status, int current, int total, string message) {
            if (listener != null) {
                listener.ForwardUploadResult(id, name, path, status, current, total, message);
            }
        }
    }
}
