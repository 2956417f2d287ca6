/*
 * Wraps the Dropbox HTTP API v2 in a stateful client. Settings live in fields that are set through
 * setters or ReadParameter. Each public operation normalizes its resource arguments with
 * NormalizeResourcePath, writes a JSON body through the esd writer and the base class helpers, and
 * posts it to a Dropbox api, content or notify endpoint. Requests that pass through
 * SendHttpRequest get OAuth authorization, the Dropbox-API-Path-Root and Dropbox-API-Select-User
 * headers and a rewritten query string, and the saved headers and one-shot flags are restored
 * afterwards. Replies are read by JSON path into EntryMetadata, SharedLinkMetadata and
 * AccountDetails objects, which are kept in the entries and sharedLinks lists and also forwarded
 * to an owner that implements IEntryObserver. Paged listings keep continuation cursors between
 * calls, and uploads go either as one request or as an upload session whose chunks UploadChunk
 * sends before UploadContent commits them.
 */
using System;

namespace QueryRewriting {
    internal class DropboxFileClient : DriveServiceBase, IEntryObserver, IApiSession, IDriveConfigurable {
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
        private int searchMode;
        private bool filenameOnly;
        private int thumbnailFormat;
        private int thumbnailMode;
        private int thumbnailSize;
        private bool addPathRootHeaders;
        private OAuthAuthenticator oauth;
        /// <summary>
        /// One-shot flags read by SendHttpRequest and reset by ResetRequestFlags when each request
        /// finishes. Set them immediately before the single call they should affect.
        /// </summary>
        private bool skipAuthorization;
        private bool omitContentType;
        private bool skipUrlRewrite;
        /// <summary>
        /// Operation code of the last ListEntries call: 0 list, 1 list-continue, 2 revisions, 3
        /// search. It starts at -1, which never matches a code, so the first listing after a reset
        /// always replaces entries.
        /// </summary>
        private int lastListOperation;
        private AccountDetails accountDetails = new AccountDetails();
        private AssertionList queryParameters = new AssertionList();
        private AssertionList entries = new AssertionList();
        private AssertionList sharedLinks = new AssertionList();
        private TextBuffer authorization = new TextBuffer();
        /// <summary>
        /// Cursor for ListFolder paging. ListEntries stores it only while the server reports
        /// has_more. SetFolderCursor and SetChangeCursor clear each other's cursor, so it is not
        /// held together with changeCursor.
        /// </summary>
        private TextBuffer folderCursor = new TextBuffer();
        private TextBuffer createLinkExpiration = new TextBuffer();
        private TextBuffer createLinkPassword = new TextBuffer();
        private TextBuffer dateFormat = new TextBuffer();
        private TextBuffer revisionId = new TextBuffer();
        /// <summary>
        /// Used by WaitForChanges, and by ListFolder as its starting cursor when folderCursor is
        /// empty. ListEntries stores the final page's cursor here once has_more is false.
        /// </summary>
        private TextBuffer changeCursor = new TextBuffer();
        private ByteBuffer uploadBytes = new ByteBuffer();
        /// <summary>
        /// Separate cursor for ListFolderContinue, independent of the folderCursor/changeCursor
        /// pair.
        /// </summary>
        private TextBuffer listedFolderCursor = new TextBuffer();
        private TextBuffer fileCategories = new TextBuffer();
        private TextBuffer fileExtensions = new TextBuffer();
        private TextBuffer searchCursor = new TextBuffer();
        private TextBuffer sharedLinksCursor = new TextBuffer();
        private TextBuffer clientModifiedTime = new TextBuffer();
        private TextBuffer uploadSessionId = new TextBuffer();
        private TextBuffer rootPath = new TextBuffer();
        private TextBuffer namespacePath = new TextBuffer();
        private TextBuffer selectTeamUser = new TextBuffer();
        /// <summary>
        /// Owner cast to IEntryObserver in the constructor. It stays null when the owner does not
        /// implement the interface, and then the On* callbacks do nothing.
        /// </summary>
        private IEntryObserver observer = null;

        /// <summary>
        /// Sets up the OAuth helper with this client as its third argument and the Dropbox
        /// authorize and token endpoints. InitializeState then applies defaults and repeats the
        /// endpoint setup only when base.p holds.
        /// </summary>
        public DropboxFileClient(object owner, object context) : base(owner, context) {
            observer = owner as IEntryObserver;
            oauth = new OAuthAuthenticator(null, context, this);
            oauth.h("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
            oauth.D().F(0);
            this.InitializeState();
        }

        /// <summary>
        /// Shared by the constructor and ResetAll. Limits start at -1, so no "limit" or
        /// "max_results" field is sent, because the request builders add one only when the value is
        /// above 0. includeMounted and addPathRootHeaders start true. thumbnailSize 1 maps to
        /// "w64h64" through the default case of ThumbnailSizeToString.
        /// </summary>
        private void InitializeState() {
            allowCopySharedFolders = false;
            allowFolderDownloads = false;
            allowOwnershipTransfers = false;
            createLinkVisibility = 0;
            downloadType = 0;
            skipAuthorization = false;
            omitContentType = false;
            skipUrlRewrite = false;
            includeDeleted = false;
            includeMounted = true;
            lastListOperation = -1;
            listRevisionsMode = 0;
            maxResults = -1;
            maxRevisionResults = -1;
            maxSearchResults = -1;
            muteFileUploads = false;
            permanentlyDelete = false;
            recurseSubfolders = false;
            renameIfExists = false;
            searchMode = 0;
            filenameOnly = false;
            addPathRootHeaders = true;
            thumbnailFormat = 0;
            thumbnailMode = 0;
            thumbnailSize = 1;
            // JSON is the default content type for request bodies. UploadContent switches to
            // octet-stream for its requests and restores the saved value afterwards.
            VKJ("application/json");
            accountDetails.i();
            folderCursor.v();
            createLinkExpiration.v();
            createLinkPassword.v();
            dateFormat.v();
            revisionId.v();
            changeCursor.v();
            queryParameters.Clear();
            entries.Clear();
            uploadBytes.G();
            listedFolderCursor.v();
            fileCategories.v();
            fileExtensions.v();
            searchCursor.v();
            sharedLinks.Clear();
            sharedLinksCursor.v();
            clientModifiedTime.v();
            uploadSessionId.v();
            authorization.v();
            if (base.p) {
                oauth.h("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
                oauth.D().F(0);
            }
        }

        public AccountDetails GetAccountDetails() {
            return accountDetails;
        }

        /// <summary>
        /// The local copy is the one SendHttpRequest checks: while its q() is 0, the OAuth helper's
        /// token is installed instead. A value set here therefore overrides OAuth.
        /// </summary>
        public override void SetAuthorization(string value) {
            authorization.k(value);
            base.SetAuthorization(value);
        }

        public override string GetAuthorization() {
            return authorization.L();
        }

        public string GetFolderCursor() {
            return folderCursor.L();
        }

        /// <summary>
        /// When A is positive both for the new value and for the current change cursor, the change
        /// cursor is reset to "" first. SetChangeCursor does the mirror step, and passing "" keeps
        /// the two setters from clearing each other in a loop.
        /// </summary>
        public void SetFolderCursor(string value) {
            if (((EmptyArrays)this).A(value) > 0 && ((EmptyArrays)this).A(this.GetChangeCursor()) > 0) {
                SetChangeCursor("");
            }
            folderCursor.k(value);
        }

        public int GetCreateLinkVisibility() {
            return createLinkVisibility;
        }

        /// <summary>
        /// Only 0-2 are accepted. VisibilityToString sends 0 as "public", 1 as "team_only" and 2 as
        /// "password", and 2 also makes CreateSharedLink require CreateLinkPassword. For example, 3
        /// throws error 202.
        /// </summary>
        public void SetCreateLinkVisibility(int value) {
            if (value < 0 || value > 2) {
                throw new As4Exception(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
            }
            createLinkVisibility = value;
        }

        public int GetDownloadType() {
            return downloadType;
        }

        /// <summary>
        /// 0 downloads the file or exports it, 1 fetches a thumbnail and 2 a preview, following the
        /// switch in DownloadResource. Folders ignore this value.
        /// </summary>
        public void SetDownloadType(int value) {
            if (value < 0 || value > 2) {
                throw new As4Exception(202, "DownloadType must be set to 0, 1, or 2.");
            }
            downloadType = value;
        }

        public string GetRevisionId() {
            return revisionId.L();
        }

        /// <summary>
        /// Non-empty values must pass IsRevision, which checks the "rev:" prefix. DeleteResource
        /// and BuildUploadArguments rely on that prefix, because they send Substring(4) of the
        /// stored value.
        /// </summary>
        public void SetRevisionId(string value) {
            if (((EmptyArrays)this).A(value) > 0 && !IsRevision(value)) {
                throw new As4Exception(202, "Invalid revision Id, must start with \"rev:\".");
            }
            revisionId.k(value);
        }

        public int GetListRevisionsMode() {
            return listRevisionsMode;
        }

        /// <summary>
        /// 0 lets ListEntries choose the mode: "id" for a bare id path, otherwise "path". 1 forces
        /// "path" and 2 forces "id".
        /// </summary>
        public void SetListRevisionsMode(int value) {
            if (value < 0 || value > 2) {
                throw new As4Exception(202, "ListRevisionsMode must be set to 0, 1, or 2.");
            }
            listRevisionsMode = value;
        }

        public int GetMaxResults() {
            return maxResults;
        }

        /// <summary>
        /// -1 means no limit. For example, 0 and 2001 throw, while -1, 1 and 2000 are stored. Only
        /// positive values are sent as "limit".
        /// </summary>
        public void SetMaxResults(int value) {
            if ((value != -1 && value < 1) || value > 2000) {
                throw new As4Exception(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
            }
            maxResults = value;
        }

        public int GetMaxRevisionResults() {
            return maxRevisionResults;
        }

        /// <summary>
        /// Same shape as SetMaxResults with an upper bound of 100. The value is sent as "limit" to
        /// list_revisions only when positive.
        /// </summary>
        public void SetMaxRevisionResults(int value) {
            if ((value != -1 && value < 1) || value > 100) {
                throw new As4Exception(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
            }
            maxRevisionResults = value;
        }

        public int GetMaxSearchResults() {
            return maxSearchResults;
        }

        /// <summary>
        /// Same shape with an upper bound of 1000. The value is sent as "max_results" only on a
        /// first search page, not on continuations.
        /// </summary>
        public void SetMaxSearchResults(int value) {
            if ((value != -1 && value < 1) || value > 1000) {
                throw new As4Exception(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
            }
            maxSearchResults = value;
        }

        public string GetChangeCursor() {
            return changeCursor.L();
        }

        /// <summary>
        /// Mirror of SetFolderCursor. A non-empty change cursor clears a non-empty folder cursor,
        /// so ListFolder then starts from this cursor.
        /// </summary>
        public void SetChangeCursor(string value) {
            if (((EmptyArrays)this).A(value) > 0 && ((EmptyArrays)this).A(this.GetFolderCursor()) > 0) {
                SetFolderCursor("");
            }
            changeCursor.k(value);
        }

        /// <summary>
        /// Returns the live list. AddQueryParameter adds to it, and BuildRequestUrl reads it for
        /// every request unless skipUrlRewrite is set.
        /// </summary>
        public AssertionList GetQueryParameters() {
            return queryParameters;
        }

        public bool GetRenameIfExists() {
            return renameIfExists;
        }

        public void SetRenameIfExists(bool value) {
            renameIfExists = value;
        }

        public byte[] GetUploadBytes() {
            return uploadBytes.u();
        }

        public void SetUploadBytes(byte[] value) {
            uploadBytes.i(value);
        }

        public string GetListedFolderCursor() {
            return listedFolderCursor.L();
        }

        public void SetListedFolderCursor(string value) {
            listedFolderCursor.k(value);
        }

        public AssertionList GetEntries() {
            return entries;
        }

        public string GetFileCategories() {
            return fileCategories.L();
        }

        public void SetFileCategories(string value) {
            fileCategories.k(value);
        }

        public string GetFileExtensions() {
            return fileExtensions.L();
        }

        public void SetFileExtensions(string value) {
            fileExtensions.k(value);
        }

        public int GetSearchMode() {
            return searchMode;
        }

        /// <summary>
        /// 0 is sent as file_status "active" and 1 as "deleted" by SearchModeToString.
        /// </summary>
        public void SetSearchMode(int value) {
            if (value < 0 || value > 1) {
                throw new As4Exception(202, "SearchMode must be set to 0 or 1.");
            }
            searchMode = value;
        }

        public string GetSearchCursor() {
            return searchCursor.L();
        }

        public void SetSearchCursor(string value) {
            searchCursor.k(value);
        }

        public bool GetFilenameOnly() {
            return filenameOnly;
        }

        public void SetFilenameOnly(bool value) {
            filenameOnly = value;
        }

        public string GetSharedLinksCursor() {
            return sharedLinksCursor.L();
        }

        public void SetSharedLinksCursor(string value) {
            sharedLinksCursor.k(value);
        }

        public AssertionList GetSharedLinks() {
            return sharedLinks;
        }

        public int GetThumbnailFormat() {
            return thumbnailFormat;
        }

        /// <summary>
        /// 0 is sent as "jpeg" and 1 as "png".
        /// </summary>
        public void SetThumbnailFormat(int value) {
            if (value < 0 || value > 1) {
                throw new As4Exception(202, "ThumbnailFormat must be set to 0 or 1");
            }
            thumbnailFormat = value;
        }

        public int GetThumbnailMode() {
            return thumbnailMode;
        }

        /// <summary>
        /// 0 is sent as "strict", 1 as "bestfit" and 2 as "fitone_bestfit".
        /// </summary>
        public void SetThumbnailMode(int value) {
            if (value < 0 || value > 2) {
                throw new As4Exception(202, "ThumbnailMode must be set to 0, 1, or 2.");
            }
            thumbnailMode = value;
        }

        public int GetThumbnailSize() {
            return thumbnailSize;
        }

        /// <summary>
        /// Indexes into ThumbnailSizeToString. For example, 0 gives "w32h32", 1 gives "w64h64" and
        /// 8 gives "w2048h1536"; 9 throws.
        /// </summary>
        public void SetThumbnailSize(int value) {
            if (value < 0 || value > 8) {
                throw new As4Exception(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
            }
            thumbnailSize = value;
        }

        public string GetUploadSessionId() {
            return uploadSessionId.L();
        }

        /// <summary>
        /// UploadChunk fills this when it opens a session and UploadContent clears it after the
        /// finish call. Setting it by hand resumes an existing session.
        /// </summary>
        public void SetUploadSessionId(string value) {
            uploadSessionId.k(value);
        }

        public OAuthSettings GetRetryPolicy() {
            return oauth.D();
        }

        /// <summary>
        /// The base reset runs first, then this class's defaults, which may re-apply the OAuth
        /// endpoints.
        /// </summary>
        public override void ResetAll() {
            base.ResetAll();
            this.InitializeState();
        }

        /// <summary>
        /// Each known name is matched with reader.k. When reader.q() holds, the current value is
        /// returned as text ("True"/"False" for flags); otherwise the new value from the reader is
        /// stored and "" is returned. Integer settings and IfRevision go through their setters, so
        /// range and prefix checks still apply and can throw.
        /// </summary>
        protected internal override string ReadParameter(ConfigReader2 reader) {
            // Account values can only be read. A write with these names matches none of the
            // branches below and falls through to the final else, that is, to OAuth and then the
            // base class.
            if (reader.k("AccountHomeNamespace") && reader.q()) {
                return accountDetails.j();
            }
            if (reader.k("AccountHomePath") && reader.q()) {
                return accountDetails.G();
            }
            if (reader.k("AccountRootNamespace") && reader.q()) {
                return accountDetails.B();
            }
            if (reader.k("AllowCopySharedFolders")) {
                if (reader.q()) {
                    return allowCopySharedFolders ? "True" : "False";
                }
                allowCopySharedFolders = reader.W();
            } else if (reader.k("AllowFolderDownloads")) {
                if (reader.q()) {
                    return allowFolderDownloads ? "True" : "False";
                }
                allowFolderDownloads = reader.W();
            } else if (reader.k("AllowOwnershipTransfers")) {
                if (reader.q()) {
                    return allowOwnershipTransfers ? "True" : "False";
                }
                allowOwnershipTransfers = reader.W();
            } else if (reader.k("ClientModifiedTime")) {
                if (reader.q()) {
                    return clientModifiedTime.L();
                }
                clientModifiedTime.k(reader.k());
            } else if (reader.k("CreateLinkExpiration")) {
                if (reader.q()) {
                    return createLinkExpiration.L();
                }
                createLinkExpiration.k(reader.k());
            } else if (reader.k("CreateLinkPassword")) {
                if (reader.q()) {
                    return createLinkPassword.L();
                }
                createLinkPassword.k(reader.k());
            } else if (reader.k("CreateLinkVisibility")) {
                if (reader.q()) {
                    return this.GetCreateLinkVisibility().ToString();
                }
                SetCreateLinkVisibility(reader.E());
            } else if (reader.k("DateFormat")) {
                if (reader.q()) {
                    return dateFormat.L();
                }
                dateFormat.k(reader.k());
            } else if (reader.k("IfRevision")) {
                if (reader.q()) {
                    return this.GetRevisionId();
                }
                SetRevisionId(reader.k());
            } else if (reader.k("IncludeDeleted")) {
                if (reader.q()) {
                    return includeDeleted ? "True" : "False";
                }
                includeDeleted = reader.W();
            } else if (reader.k("IncludeMounted")) {
                if (reader.q()) {
                    return includeMounted ? "True" : "False";
                }
                includeMounted = reader.W();
            } else if (reader.k("ListRevisionsMode")) {
                if (reader.q()) {
                    return GetListRevisionsMode().ToString();
                }
                this.SetListRevisionsMode(reader.E());
            } else if (reader.k("MaxResults")) {
                if (reader.q()) {
                    return GetMaxResults().ToString();
                }
                this.SetMaxResults(reader.E());
            } else if (reader.k("MaxRevisionResults")) {
                if (reader.q()) {
                    return GetMaxRevisionResults().ToString();
                }
                SetMaxRevisionResults(reader.E());
            } else if (reader.k("MaxSearchResults")) {
                if (reader.q()) {
                    return this.GetMaxSearchResults().ToString();
                }
                this.SetMaxSearchResults(reader.E());
            } else if (reader.k("MuteFileUploads")) {
                if (reader.q()) {
                    return muteFileUploads ? "True" : "False";
                }
                muteFileUploads = reader.W();
            } else if (reader.k("PermanentlyDelete")) {
                if (reader.q()) {
                    return permanentlyDelete ? "True" : "False";
                }
                permanentlyDelete = reader.W();
            } else if (reader.k("RecurseSubfolders")) {
                if (reader.q()) {
                    return recurseSubfolders ? "True" : "False";
                }
                recurseSubfolders = reader.W();
            } else if (reader.k("RenameIfExists")) {
                if (reader.q()) {
                    return GetRenameIfExists() ? "True" : "False";
                }
                this.SetRenameIfExists(reader.W());
            } else if (reader.k("ThumbnailFormat")) {
                if (reader.q()) {
                    return this.GetThumbnailFormat().ToString();
                }
                SetThumbnailFormat(reader.E());
            } else if (reader.k("ThumbnailMode")) {
                if (reader.q()) {
                    return this.GetThumbnailMode().ToString();
                }
                SetThumbnailMode(reader.E());
            } else if (reader.k("ThumbnailSize")) {
                if (reader.q()) {
                    return this.GetThumbnailSize().ToString();
                }
                SetThumbnailSize(reader.E());
            } else if (reader.k("AddDropboxPathHeaders")) {
                if (reader.q()) {
                    return addPathRootHeaders ? "True" : "False";
                }
                addPathRootHeaders = reader.W();
            } else if (reader.k("DropboxRootPath")) {
                if (reader.q()) {
                    return rootPath.L();
                }
                rootPath.k(reader.k());
            } else if (reader.k("DropboxNamespacePath")) {
                if (reader.q()) {
                    return namespacePath.L();
                }
                namespacePath.k(reader.k());
            } else if (reader.k("SelectTeamUser")) {
                if (reader.q()) {
                    return selectTeamUser.L();
                }
                selectTeamUser.k(reader.k());
            } else {
                if (oauth != null && oauth.B(reader)) {
                    return oauth.F(reader);
                }
                if (reader.k("LogLevel") && !reader.q()) {
                    oauth.F(reader);
                }
                return base.ReadParameter(reader);
            }
            return "";
        }

        public void AddQueryParameter(string name, string value) {
            this.OT(this.queryParameters, name, value, false);
        }

        /// <summary>
        /// Adds the select-team-user header to the OAuth helper's headers so that its requests
        /// carry it. A CRLF is inserted when the existing header text has content and does not
        /// already end with one. It then calls oauth.k(true) and installs oauth.t() as the base
        /// authorization; without selectTeamUser only these last two steps run.
        /// </summary>
        public void ApplySelectUserHeader() {
            if (selectTeamUser.q() > 0) {
                TextBuffer headers = new TextBuffer();
                headers.k(oauth.Zw());
                if (headers.q() > 0 && !headers.IA("\r\n")) {
                    headers.B("\r\n");
                }
                headers.s("Dropbox-API-Select-User: %s", new object[] { selectTeamUser.L() });
                oauth.VKa(headers.L());
            }
            oauth.k(true);
            base.SetAuthorization(oauth.t());
        }

        /// <summary>
        /// The source may be a slash path or a bare "id:" but not an id with a sub-path. The target
        /// accepts a bare id only when renameIfExists is set, and neither side accepts an empty
        /// value. The return value is the new entry's id from /json/metadata/id.
        /// </summary>
        public string CopyFile(string fromResource, string toResourcePath) {
            TextBuffer fromPath = new TextBuffer();
            TextBuffer toPath = new TextBuffer();
            this.NormalizeResourcePath("FromResource", fromResource, true, false, true, false, false, fromPath);
            this.NormalizeResourcePath("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
            TransferResource(fromPath.L(), toPath.L(), true);
            this.M("/json/metadata/id");
            return E();
        }

        public string CreateFolder(string newFolderPath) {
            TextBuffer path = new TextBuffer();
            // CreateFolder is the only operation that accepts "id:x/sub" and then turns it into a
            // real path via ResolveIdPath. That costs one extra metadata request before
            // create_folder_v2.
            this.NormalizeResourcePath("NewFolderPath", newFolderPath, true, true, false, false, false, path);
            ResolveIdPath(path);
            base.j();
            esd.mB();
            W("path", path.L());
            G("autorename", renameIfExists);
            esd.mq();
            this.v("https://api.dropboxapi.com/2/files/create_folder_v2", 2, esd.G());
            this.M("/json/metadata/id");
            return E();
        }

        public string CreateSharedLink(string resource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("Resource", resource, true, true, true, false, false, path);
            // Checked before anything is written, so a password-protected link without a password
            // fails with error 202 and sends no request.
            if (createLinkVisibility == 2 && createLinkPassword.q() == 0) {
                throw new As4Exception(202, "Must set CreateLinkPassword before calling this method when CreateLinkVisibility is set to 2.");
            }
            base.j();
            esd.mB();
            W("path", path.L());
            esd.F("settings");
            esd.mB();
            // The path buffer is reused as scratch once its value has been written. The visibility
            // text and then the password (or "" for visibilities other than 2) overwrite it in
            // turn.
            VisibilityToString(createLinkVisibility, path);
            W("requested_visibility", path.L());
            path.k(createLinkVisibility == 2 ? createLinkPassword.L() : "");
            pT("link_password", path.L(), 2);
            pT("expires", createLinkExpiration.L(), 2);
            esd.mq();
            esd.mq();
            this.v("https://api.dropboxapi.com/2/sharing/create_shared_link_with_settings", 2, esd.G());
            this.M("/json/url");
            return E();
        }

        /// <summary>
        /// Sends parent_rev from revisionId with its "rev:" prefix dropped; for example, "rev:0a1b"
        /// sends "0a1b". When q() is 4 or less the empty string is passed instead.
        /// permanentlyDelete chooses between permanently_delete and delete_v2.
        /// </summary>
        public void DeleteResource(string resource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("Resource", resource, true, true, true, false, false, path);
            base.j();
            esd.mB();
            W("path", path.L());
            pT("parent_rev", revisionId.q() > 4 ? revisionId.L().Substring(4) : "", 2);
            esd.mq();
            this.v(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, esd.G());
        }

        public void DownloadResource(string resource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("Resource", resource, true, true, true, true, false, path);
            EntryMetadata metadata = new EntryMetadata();
            // The metadata comes from entries when FindCachedEntry matches the path, so an earlier
            // listing saves a round trip; otherwise a get_metadata request is made.
            GetMetadataCached(path.L(), metadata);
            bool isFolder = metadata.JW() == 1;
            if (isFolder && !allowFolderDownloads) {
                throw new As4Exception(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
            }
            // A file counts as an export when A is positive for metadata.F(), the value read from
            // export_info/export_as. Such files go to the export endpoint instead of download.
            bool export = !isFolder && ((EmptyArrays)this).A(metadata.F()) > 0;
            base.j();
            esd.mB();
            W("path", path.L());
            // Thumbnail format, mode and size are added to the arg only for files with
            // downloadType 1. Previews and plain downloads send just the path.
            if (!isFolder && this.downloadType == 1) {
                ThumbnailFormatToString(thumbnailFormat, path);
                W("format", path.L());
                ThumbnailModeToString(thumbnailMode, path);
                W("mode", path.L());
                this.ThumbnailSizeToString(thumbnailSize, path);
                W("size", path.L());
            }
            esd.mq();
            z("arg", esd.G());
            // Folders always go to download_zip without resume, whatever downloadType says.
            if (isFolder) {
                DownloadContent("https://content.dropboxapi.com/2/files/download_zip", false);
                return;
            }
            // When exporting to a local file (base.I has content and ekt is null), "." plus the
            // export value is appended unless the local name, after i() on both, already passes
            // the IA check against it. For example, export value "docx" and local name "report"
            // become "report.docx".
            if (export && base.I.A() > 0 && ekt == null) {
                TextBuffer extension = new TextBuffer();
                TextBuffer localFile = new TextBuffer();
                extension.k(".");
                extension.B(metadata.F());
                extension.i();
                localFile.k(base.I.i());
                localFile.i();
                if (!localFile.IA(extension.L())) {
                    base.I.t(".");
                    base.I.t(metadata.F());
                    VKX(base.I);
                }
            }
            // Only a plain download (type 0 and not an export) passes resumable = true, so only it
            // may send a Range header.
            switch (this.downloadType) {
            case 0:
                DownloadContent(export ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !export);
                break;
            case 1:
                DownloadContent("https://content.dropboxapi.com/2/files/get_thumbnail", false);
                break;
            case 2:
                DownloadContent("https://content.dropboxapi.com/2/files/get_preview", false);
                break;
            }
        }

        /// <summary>
        /// Clears accountDetails and fills it from two requests. ekx stays true for both so that
        /// SendHttpRequest does not call FO after each one, and the finally block resets it even on
        /// failure. omitContentType is set again before the second call because ResetRequestFlags
        /// clears it after each request.
        /// </summary>
        public void LoadAccountDetails() {
            try {
                ekx = true;
                FO();
                accountDetails.i();
                omitContentType = true;
                this.v("https://api.dropboxapi.com/2/users/get_current_account", 2, "");
                ParseAccount(accountDetails);
                omitContentType = true;
                this.v("https://api.dropboxapi.com/2/users/get_space_usage", 2, "");
                ParseSpaceUsage(accountDetails);
            } finally {
                ekx = false;
            }
        }

        /// <summary>
        /// Sends the same options as a first ListFolder page. The returned cursor becomes the
        /// change cursor, which clears a held folder cursor through SetChangeCursor; a reply
        /// without a cursor stores "".
        /// </summary>
        public void GetFolderLatestCursor(string folderResource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("FolderResource", folderResource, true, true, true, false, true, path);
            TextBuffer url = new TextBuffer();
            url.k("https://api.dropboxapi.com/2/files/list_folder");
            url.B("/get_latest_cursor");
            base.j();
            esd.mB();
            W("path", path.L());
            G("recursive", recurseSubfolders);
            G("include_deleted", this.includeDeleted);
            G("include_mounted_folders", includeMounted);
            if (maxResults > 0) {
                N("limit", maxResults);
            }
            esd.mq();
            this.v(url.L(), 2, esd.G());
            SetChangeCursor(A("/json/cursor") ? E() : "");
        }

        /// <summary>
        /// Always queries the server, with no cache lookup. It replaces entries with this single
        /// entry and reports it to the observer, like a one-item listing.
        /// </summary>
        public void GetResourceMetadata(string resource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("Resource", resource, true, true, true, true, false, path);
            EntryMetadata metadata = new EntryMetadata();
            this.FetchMetadata(path.L(), metadata);
            entries.Clear();
            entries.Add(metadata);
            OnEntryReceived(metadata.M(), metadata.q(), metadata.L(), metadata.JW(), metadata.k(), metadata.x(), metadata.B(), metadata.v(), metadata.C(), metadata.E());
        }

        public void ListFolder(string folderResource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("FolderResource", folderResource, true, true, true, false, true, path);
            // An empty resource is allowed here and lists the root. ListEntries continues from
            // folderCursor, or from changeCursor when no folder cursor is held.
            ListEntries(0, path.L(), "");
        }

        public void ListFolderContinue(string folderResource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("FolderResource", folderResource, true, true, true, false, true, path);
            // Pages with listedFolderCursor only; the folder and change cursors are left alone.
            ListEntries(1, path.L(), "");
        }

        public void ListRevisions(string fileResource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("FileResource", fileResource, true, true, true, false, false, path);
            ListEntries(2, path.L(), "");
        }

        /// <summary>
        /// The body carries the cursor when one is held, otherwise the path when non-empty,
        /// otherwise nothing; in that last case omitContentType keeps the content type off the
        /// body-less request.
        /// </summary>
        public void ListSharedLinks(string resource) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("Resource", resource, true, true, true, false, true, path);
            base.j();
            if (sharedLinksCursor.q() > 0) {
                esd.mB();
                W("cursor", sharedLinksCursor.L());
                esd.mq();
            } else if (path.q() > 0) {
                esd.mB();
                W("path", path.L());
                esd.mq();
            } else {
                omitContentType = true;
            }
            this.v("https://api.dropboxapi.com/2/sharing/list_shared_links", 2, esd.G());
            // Earlier links are kept only when H holds and this request used a cursor; any other
            // call replaces the list with this page.
            if (!this.H || sharedLinksCursor.q() == 0) {
                sharedLinks.Clear();
            }
            this.ParseSharedLinks();
            // The next cursor is stored only when has_more is true, so after the last page the
            // cursor is "" and the next call starts again from the path.
            SetSharedLinksCursor(A("/json/has_more") && base.Y() && A("/json/cursor") ? E() : "");
        }

        public void MoveFile(string fromResource, string toResourcePath) {
            TextBuffer fromPath = new TextBuffer();
            TextBuffer toPath = new TextBuffer();
            this.NormalizeResourcePath("FromResource", fromResource, true, false, true, false, false, fromPath);
            this.NormalizeResourcePath("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
            TransferResource(fromPath.L(), toPath.L(), false);
        }

        public string RestoreFile(string revision, string toResourcePath) {
            TextBuffer revisionValue = new TextBuffer();
            TextBuffer toPath = new TextBuffer();
            // The revision must pass IsRevision, since prependSlash is false and the other
            // pass-through cases are off; a value such as "abc" throws 604. The target must be a
            // plain slash path, with no ids.
            this.NormalizeResourcePath("Revision", revision, false, false, false, true, false, revisionValue);
            this.NormalizeResourcePath("ToResourcePath", toResourcePath, true, false, false, false, false, toPath);
            revisionValue.h(4);
            base.j();
            esd.mB();
            W("rev", revisionValue.L());
            W("path", toPath.L());
            esd.mq();
            this.v("https://api.dropboxapi.com/2/files/restore", 2, esd.G());
            this.M("/json/id");
            return E();
        }

        public void RevokeSharedLink(string sharedLink) {
            hn(sharedLink, "Invalid value provided for SharedLink.");
            base.j();
            esd.mB();
            W("url", sharedLink);
            esd.mq();
            dZ("https://api.dropboxapi.com/2/sharing/revoke_shared_link", 2, esd.G(), false);
        }

        public void SearchFiles(string folderResource, string query) {
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("FolderResource", folderResource, true, true, true, false, true, path);
            ListEntries(3, path.L(), query);
        }

        public void SendRequest(string httpMethod, string requestPath, string body) {
            int method = this.B(httpMethod, 2);
            if (method != 1 && method != 2) {
                throw new As4Exception(202, "HttpMethod must be GET or POST.");
            }
            if (((EmptyArrays)this).A(requestPath) == 0) {
                throw new As4Exception(202, "RequestPath must not be empty.");
            }
            TextBuffer url = new TextBuffer();
            url.k("https://api.dropboxapi.com/2");
            if (requestPath[0] != '/') {
                url.D('/');
            }
            url.B(requestPath);
            if (((EmptyArrays)this).A(body) == 0) {
                omitContentType = true;
            }
            this.j(false, -1L, false);
            dZ(url.L(), method, body, false);
            L(uploadBytes, false);
            if (W()) {
                TextBuffer response = new TextBuffer();
                sC(response);
                VKZ(response);
            }
        }

        /// <summary>
        /// The mode comes from the state: a held revisionId gives "update", otherwise "overwrite"
        /// when renameIfExists is off and K holds, else "add". The path check then accepts a bare
        /// id only for update or overwrite, because "add" needs a slash path.
        /// </summary>
        public string UploadFile(string newFileResource) {
            TextBuffer mode = new TextBuffer();
            if (revisionId.q() > 0) {
                mode.k("update");
            } else if (!renameIfExists && this.K) {
                mode.k("overwrite");
            } else {
                mode.k("add");
            }
            TextBuffer path = new TextBuffer();
            this.NormalizeResourcePath("NewFileResource", newFileResource, true, true, !mode.z("add"), false, false, path);
            this.UploadContent(path.L(), mode.L());
            this.M("/json/id");
            return E();
        }

        /// <summary>
        /// Requires a timeout of 30-480 and a change cursor. The request timeout is raised by 90
        /// through VVg (for example, 480 becomes 570) so that the long poll can finish, and the
        /// saved value is restored in finally. skipAuthorization makes SendHttpRequest send this
        /// request with an empty authorization, which it then restores.
        /// </summary>
        public bool WaitForChanges(int timeout) {
            if (timeout < 30 || timeout > 480) {
                throw new As4Exception(202, "Timeout must be a value in the range 30-480 (inclusive).");
            }
            if (this.changeCursor.q() == 0) {
                throw new As4Exception(202, "NextChangeMarker must be populated before calling this method.");
            }
            base.j();
            esd.mB();
            W("cursor", this.changeCursor.L());
            N("timeout", timeout);
            esd.mq();
            bool changed = false;
            int savedTimeout = XZ();
            try {
                VVg(timeout + 90);
                skipAuthorization = true;
                this.v("https://notify.dropboxapi.com/2/files/list_folder/longpoll", 2, esd.G());
                // The result is true only when /json/changes is present and Y() is true; otherwise
                // it is false.
                changed = A("/json/changes") && base.Y();
            } finally {
                VVg(savedTimeout);
            }
            return changed;
        }

        /// <summary>
        /// Writes the upload arg. When offset &gt; 0 and base.c holds, the fields are wrapped in a
        /// "cursor" group (session_id, offset) and a "commit" group, and the extra esd.mq below
        /// closes the commit group. Committing without an UploadSessionId throws 508 before
        /// anything is sent.
        /// </summary>
        private void BuildUploadArguments(string path, string mode, long offset, TextBuffer result) {
            base.j();
            esd.mB();
            bool commit = offset > 0L && base.c;
            if (commit) {
                if (uploadSessionId.q() == 0) {
                    throw new As4Exception(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
                }
                esd.F("cursor");
                esd.mB();
                W("session_id", uploadSessionId.L());
                A("offset", offset);
                esd.mq();
                esd.F("commit");
                esd.mB();
            }
            W("path", path);
            if (((EmptyArrays)this).C(mode, "update") == 0) {
                esd.F("mode");
                esd.mB();
                W(".tag", mode);
                // Update mode is sent as a group with ".tag" and the revision without "rev:"; for
                // example, "rev:0a1b" becomes "0a1b". SetRevisionId guarantees the prefix.
                W("update", revisionId.L().Substring(4));
                esd.mq();
            } else {
                W("mode", mode);
            }
            G("autorename", renameIfExists);
            // client_modified is converted from dateFormat to yyyy-MM-ddTHH:mm:ssZ only when
            // FormatTimestamp sees all three values as non-empty; otherwise the raw text is passed
            // through.
            pT("client_modified", FormatTimestamp(clientModifiedTime.L(), dateFormat.L(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
            G("mute", muteFileUploads);
            esd.mq();
            if (commit) {
                esd.mq();
            }
            result.k(esd.G());
        }

        /// <summary>
        /// Trims one trailing '/' and then returns the value unchanged if it is an allowed empty
        /// value, id-with-path, bare id or revision, tested in that order. Otherwise, with
        /// prependSlash, a '/' is added in front when missing and the result must pass IsValidPath.
        /// Any other case throws 604 naming the parameter. For example, "/" trims to empty and is
        /// accepted only where allowEmpty is true, while "Docs" becomes "/Docs".
        /// </summary>
        private void NormalizeResourcePath(string parameterName, string input, bool prependSlash, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, TextBuffer result) {
            TextBuffer value = new TextBuffer();
            value.k(input);
            if (value.q() > 0 && value.JN(value.q() - 1) == '/') {
                value.i(0, value.q() - 1);
            }
            bool passThrough = (allowEmpty && value.q() == 0)
                || (allowIdPath && IsIdWithPath(value.L()))
                || (allowId && IsId(value.L()))
                || (allowRevision && IsRevision(value.L()));
            if (passThrough) {
                result.k(value.L());
                return;
            }
            if (prependSlash && value.q() > 0) {
                if (value.JN(0) != '/') {
                    result.k("/");
                }
                result.B(value.L());
                if (IsValidPath(result.L())) {
                    return;
                }
                // The result is cleared before throwing, so callers never see a partly built path.
                result.v();
            }
            value.C("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { input, parameterName });
            throw new As4Exception(604, value.L());
        }

        /// <summary>
        /// Copy sends allow_shared_folder from allowCopySharedFolders; move sends
        /// allow_ownership_transfer from allowOwnershipTransfers. Both send autorename from
        /// renameIfExists.
        /// </summary>
        private void TransferResource(string fromPath, string toPath, bool copy) {
            base.j();
            esd.mB();
            W("from_path", fromPath);
            W("to_path", toPath);
            G("autorename", renameIfExists);
            G(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? allowCopySharedFolders : allowOwnershipTransfers);
            esd.mq();
            this.v(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, esd.G());
        }

        /// <summary>
        /// When ekp &gt; 0, a Range header starting at that offset is appended to the current
        /// headers; for example, ekp 1048576 gives "Range: bytes=1048576-". The saved headers are
        /// restored and Fj runs in finally even if the request fails, and the body is then read
        /// into uploadBytes.
        /// </summary>
        private void DownloadContent(string url, bool resumable) {
            TextBuffer headers = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();
            try {
                this.sa(resumable);
                savedHeaders.k(Zw());
                if (ekp > 0L) {
                    headers.k(Zw());
                    if (headers.q() > 0 && !headers.IA("\r\n")) {
                        headers.B("\r\n");
                    }
                    headers.B("Range: bytes=");
                    headers.P(ekp);
                    headers.B("-\r\n");
                    VKa(headers.L());
                }
                omitContentType = true;
                this.sM(resumable);
                dZ(url, 2, "", false);
            } finally {
                VKa(savedHeaders.L());
                Fj();
            }
            L(uploadBytes, resumable);
        }

        /// <summary>
        /// Returns the first entry whose M(), L() or v() matches the path (the L() test goes
        /// through this.j). It returns null for an empty path or no match, and the list order
        /// decides ties.
        /// </summary>
        private EntryMetadata FindCachedEntry(string path) {
            if (((EmptyArrays)this).A(path) == 0) {
                return null;
            }
            for (int i = 0; i < entries.Count; i++) {
                EntryMetadata entry = (EntryMetadata)entries[i];
                if (((EmptyArrays)this).C(path, entry.M()) == 0 || this.j(path, entry.L()) == 0 || ((EmptyArrays)this).C(path, entry.v()) == 0) {
                    return entry;
                }
            }
            return null;
        }

        private void GetMetadataCached(string path, EntryMetadata metadata) {
            EntryMetadata cached = FindCachedEntry(path);
            if (cached != null) {
                // A cache hit copies the cached entry into the caller's object with fr, so the
                // list item itself is not handed out.
                metadata.fr(cached);
            } else {
                this.FetchMetadata(path, metadata);
            }
        }

        /// <summary>
        /// Converts only when value, source format and target format all give a positive A. In any
        /// other case the input is returned unchanged, so an unset DateFormat leaves server
        /// timestamps as the server sent them.
        /// </summary>
        private string FormatTimestamp(string value, string sourceFormat, string targetFormat) {
            if (((EmptyArrays)this).A(value) != 0 && ((EmptyArrays)this).A(sourceFormat) != 0 && ((EmptyArrays)this).A(targetFormat) != 0) {
                TimestampFormatter formatter = new TimestampFormatter(value, sourceFormat);
                return formatter.o(targetFormat);
            }
            return value;
        }

        /// <summary>
        /// "basic" gives 0 and "pro" gives 1; any other tag, including an unknown one, gives 2.
        /// </summary>
        private int ParseAccountType(string value) {
            if (((EmptyArrays)this).C(value, "basic") == 0) {
                return 0;
            }
            if (((EmptyArrays)this).C(value, "pro") == 0) {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// The inverse of VisibilityToString for codes 0-3. Every other tag, "shared_folder_only"
        /// included, gives 4, which VisibilityToString turns back into "shared_folder_only".
        /// </summary>
        private int ParseVisibility(string value) {
            if (((EmptyArrays)this).C(value, "public") == 0) {
                return 0;
            }
            if (((EmptyArrays)this).C(value, "team_only") == 0) {
                return 1;
            }
            if (((EmptyArrays)this).C(value, "password") == 0) {
                return 2;
            }
            if (((EmptyArrays)this).C(value, "team_and_password") == 0) {
                return 3;
            }
            return 4;
        }

        private void VisibilityToString(int visibility, TextBuffer result) {
            switch (visibility) {
            case 1:
                result.k("team_only");
                break;
            case 2:
                result.k("password");
                break;
            case 3:
                result.k("team_and_password");
                break;
            case 4:
                result.k("shared_folder_only");
                break;
            default:
                result.k("public");
                break;
            }
        }

        /// <summary>
        /// Only 1 and 2 are valid. ListEntries resolves 0 to one of them before calling, so the
        /// throw is reached only with out-of-range input.
        /// </summary>
        private void RevisionsModeToString(int mode, TextBuffer result) {
            if (mode == 1) {
                result.k("path");
            } else if (mode == 2) {
                result.k("id");
            } else {
                throw new As4Exception(508, "Invalid list revisions mode.");
            }
        }

        private void SearchModeToString(int mode, TextBuffer result) {
            if (mode == 1) {
                result.k("deleted");
            } else {
                result.k("active");
            }
        }

        /// <summary>
        /// Always makes a get_metadata request honoring includeDeleted, then parses the reply from
        /// the root "/json". FindCachedEntry and ResolveIdPath depend on this as their network
        /// fallback.
        /// </summary>
        protected internal void FetchMetadata(string path, EntryMetadata metadata) {
            base.j();
            esd.mB();
            W("path", path);
            G("include_deleted", this.includeDeleted);
            esd.mq();
            this.v("https://api.dropboxapi.com/2/files/get_metadata", 2, esd.G());
            ParseEntry("/json", metadata);
        }

        private void ThumbnailFormatToString(int format, TextBuffer result) {
            if (format == 1) {
                result.k("png");
            } else {
                result.k("jpeg");
            }
        }

        private void ThumbnailModeToString(int mode, TextBuffer result) {
            switch (mode) {
            case 1:
                result.k("bestfit");
                break;
            case 2:
                result.k("fitone_bestfit");
                break;
            default:
                result.k("strict");
                break;
            }
        }

        /// <summary>
        /// There is no case 1: the default branch gives "w64h64" for 1 and for any other unlisted
        /// value.
        /// </summary>
        private void ThumbnailSizeToString(int size, TextBuffer result) {
            switch (size) {
            case 0:
                result.k("w32h32");
                break;
            case 2:
                result.k("w128h128");
                break;
            case 3:
                result.k("w256h256");
                break;
            case 4:
                result.k("w480h320");
                break;
            case 5:
                result.k("w640h480");
                break;
            case 6:
                result.k("w960h640");
                break;
            case 7:
                result.k("w1024h768");
                break;
            case 8:
                result.k("w2048h1536");
                break;
            default:
                result.k("w64h64");
                break;
            }
        }

        /// <summary>
        /// True for an empty path, or for a path longer than one character that passes the pT check
        /// against "/" and contains no "id:". For example, "/a" passes, "/" alone fails and "/id:x"
        /// fails.
        /// </summary>
        private bool IsValidPath(string path) {
            int length = ((EmptyArrays)this).A(path);
            return length == 0 || length > 1 && ((EmptyArrays)this).pT("/", path, 1) == 0 && !path.Contains("id:");
        }

        /// <summary>
        /// Needs more than six characters, the "id:" pT check, and a '/' at index 4 or later, so
        /// "id:abc/x" matches and "id:abc" does not.
        /// </summary>
        private bool IsIdWithPath(string path) {
            return ((EmptyArrays)this).A(path) > 6 && ((EmptyArrays)this).pT("id:", path, 3) == 0 && path.IndexOf('/', 4) >= 4;
        }

        /// <summary>
        /// More than three characters, the "id:" pT check and no '/' at all; "id:abc" matches,
        /// "id:abc/x" does not.
        /// </summary>
        private bool IsId(string path) {
            return ((EmptyArrays)this).A(path) > 3 && ((EmptyArrays)this).pT("id:", path, 3) == 0 && path.IndexOf('/') == -1;
        }

        /// <summary>
        /// Needs more than four characters after the "rev:" pT check, so "rev:" alone is rejected.
        /// </summary>
        private bool IsRevision(string value) {
            return ((EmptyArrays)this).A(value) > 4 && ((EmptyArrays)this).pT("rev:", value, 4) == 0;
        }

        /// <summary>
        /// Builds and sends one request for list (0), list-continue (1), revisions (2) or search
        /// (3), then parses entries and updates the cursors. continuing is true only when the
        /// request used a cursor owned by the same operation. Together with H and lastListOperation
        /// it decides whether entries are appended to or replaced.
        /// </summary>
        private void ListEntries(int operation, string path, string query) {
            TextBuffer url = new TextBuffer();
            TextBuffer mode = new TextBuffer();
            bool continuing = false;
            base.j();
            esd.mB();
            switch (operation) {
            case 0:
            case 1: {
                TextBuffer cursor = new TextBuffer();
                if (operation == 1) {
                    continuing = listedFolderCursor.q() > 0;
                    cursor.IE(listedFolderCursor);
                } else {
                    continuing = folderCursor.q() > 0;
                    // ListFolder uses changeCursor only when folderCursor is empty, and continuing
                    // stays false then, so a listing started from a change cursor replaces
                    // entries.
                    cursor.IE(continuing ? folderCursor : this.changeCursor);
                }
                url.k("https://api.dropboxapi.com/2/files/list_folder");
                // With any cursor the "/continue" endpoint gets only that cursor, and the path,
                // recursion and limit settings are ignored.
                if (cursor.q() > 0) {
                    url.B("/continue");
                    W("cursor", cursor.L());
                } else {
                    W("path", path);
                    G("recursive", recurseSubfolders);
                    G("include_deleted", this.includeDeleted);
                    G("include_mounted_folders", includeMounted);
                    if (maxResults > 0) {
                        N("limit", maxResults);
                    }
                }
                break;
            }
            case 2: {
                // For example, mode 0 with path "id:abc" gives 2 ("id"), and with "/Docs/a.txt"
                // gives 1 ("path"). A nonzero listRevisionsMode wins.
                int revisionsMode = listRevisionsMode != 0 ? listRevisionsMode : IsId(path) ? 2 : 1;
                url.k("https://api.dropboxapi.com/2/files/list_revisions");
                RevisionsModeToString(revisionsMode, mode);
                W("path", path);
                W("mode", mode.L());
                if (maxRevisionResults > 0) {
                    N("limit", maxRevisionResults);
                }
                break;
            }
            case 3:
                if (searchCursor.q() > 0) {
                    continuing = true;
                    url.k("https://api.dropboxapi.com/2/files/search/continue_v2");
                    W("cursor", searchCursor.L());
                } else {
                    StringList values = new StringList();
                    url.k("https://api.dropboxapi.com/2/files/search_v2");
                    W("query", query);
                    esd.F("options");
                    esd.mB();
                    pT("path", path, 2);
                    SearchModeToString(searchMode, mode);
                    W("file_status", mode.L());
                    G("filename_only", filenameOnly);
                    // values is refilled by each L call, so the file_categories and
                    // file_extensions lists come from the comma-separated settings in turn.
                    L(fileCategories.L(), ",", values);
                    UZ("file_categories", values, 2);
                    L(fileExtensions.L(), ",", values);
                    UZ("file_extensions", values, 2);
                    if (this.maxSearchResults > 0) {
                        N("max_results", this.maxSearchResults);
                    }
                    esd.mq();
                }
                break;
            }
            esd.mq();
            this.v(url.L(), 2, esd.G());
            // Entries are kept only for a paging call (H holds, same operation as last time, and
            // continuing); any other request starts a fresh list.
            if (!(this.H && lastListOperation == operation && continuing)) {
                entries.Clear();
            }
            ParseEntries();
            // Revisions have no cursor, so the reply's has_more is ignored for them.
            if (operation != 2) {
                bool hasMore = A("/json/has_more") && base.Y();
                switch (operation) {
                case 0:
                    // When pages remain the cursor goes to folderCursor; on the last page it goes
                    // to changeCursor, which prepares WaitForChanges and a later change listing.
                    // Each setter call clears the other cursor's slot.
                    SetFolderCursor(hasMore && A("/json/cursor") ? E() : "");
                    SetChangeCursor(!hasMore && A("/json/cursor") ? E() : "");
                    break;
                case 1:
                    this.SetListedFolderCursor(hasMore && A("/json/cursor") ? E() : "");
                    break;
                case 3:
                    SetSearchCursor(hasMore && A("/json/cursor") ? E() : "");
                    break;
                }
            }
            lastListOperation = operation;
        }

        /// <summary>
        /// Each field is copied only when its JSON path exists, so missing fields keep what i()
        /// left in accountDetails.
        /// </summary>
        private void ParseAccount(AccountDetails account) {
            if (A("/json/country")) {
                account.Y(E());
            }
            if (A("/json/name/display_name")) {
                account.E(E());
            }
            if (A("/json/email")) {
                account.r(E());
            }
            if (A("/json/name/given_name")) {
                account.G(E());
            }
            if (A("/json/root_info/home_path")) {
                account.N(E());
            }
            if (A("/json/root_info/home_namespace_id")) {
                account.L(E());
            }
            if (A("/json/account_id")) {
                account.k(E());
            }
            if (A("/json/name/surname")) {
                account.j(E());
            }
            if (A("/json/root_info/root_namespace_id")) {
                account.D(E());
            }
            if (A("/json/team/id")) {
                account.o(E());
            }
            if (A("/json/team_member_id")) {
                account.q(E());
            }
            if (A("/json/team/name")) {
                account.t(E());
            }
            if (A("/json/account_type/.tag")) {
                account.x(ParseAccountType(E()));
            }
        }

        /// <summary>
        /// For an "individual" allocation, the allocated figure goes to v. For a team allocation it
        /// goes to C, the team's used amount to s, and a per-user cap to v, and when iY() is still
        /// 0 afterwards v falls back to the value from it().
        /// </summary>
        private void ParseSpaceUsage(AccountDetails account) {
            if (A("/json/used")) {
                account.i(NN());
            }
            this.M("/json/allocation/.tag");
            if (((EmptyArrays)this).C("individual", E()) == 0) {
                if (A("/json/allocation/allocated")) {
                    account.v(NN());
                }
            } else {
                if (A("/json/allocation/allocated")) {
                    account.C(NN());
                }
                if (A("/json/allocation/used")) {
                    account.s(NN());
                }
                if (A("/json/allocation/user_within_team_space_allocated")) {
                    account.v(NN());
                }
                if (account.iY() == 0L) {
                    account.v(account.it());
                }
            }
        }

        /// <summary>
        /// Handles both list replies and search replies, whose items sit at
        /// matches/[i]/metadata/metadata. Indices are 1-based. A top-level is_deleted marks every
        /// entry of this page, and each entry is added to the list and reported to the observer in
        /// order.
        /// </summary>
        private void ParseEntries() {
            TextBuffer entryPath = new TextBuffer();
            bool deleted = A("/json/is_deleted") && base.Y();
            bool isSearch = A("/json/matches");
            if (!isSearch) {
                this.M("/json/entries");
            }
            // The count comes from v() at the position set just before: by M("/json/entries") for
            // lists, or by the A("/json/matches") lookup for searches.
            int count = this.v();
            for (int i = 1; i <= count; i++) {
                EntryMetadata entry = new EntryMetadata();
                entryPath.C(isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[] { i });
                ParseEntry(entryPath.L(), entry);
                if (deleted) {
                    entry.v(true);
                }
                entries.Add(entry);
                OnEntryReceived(entry.M(), entry.q(), entry.L(), entry.JW(), entry.k(), entry.x(), entry.B(), entry.v(), entry.C(), entry.E());
            }
        }

        /// <summary>
        /// The type defaults to file and only a "folder" tag makes it a folder, which is stored
        /// through s as 0 or 1. Name and lower path are read for every entry.
        /// </summary>
        private void ParseEntry(string path, EntryMetadata entry) {
            TextBuffer tag = new TextBuffer();
            bool isFile = true;
            if (base.r(path, "/.tag")) {
                tag.k(E());
                entry.v(tag.z("deleted"));
                isFile = !tag.z("folder");
            }
            entry.s(isFile ? 0 : 1);
            if (base.r(path, "/name")) {
                entry.W(E());
            }
            if (base.r(path, "/path_lower")) {
                entry.P(E());
            }
            // When entry.E() is true the remaining fields are skipped, so such entries keep only
            // tag, type, name and lower path.
            if (entry.E()) {
                return;
            }
            if (base.r(path, "/id")) {
                entry.L(E());
            }
            // Access code 0 means no sharing info. For folders, traverse_only (2) is tested before
            // no_access (3); read_only (1) applies to files and folders alike. The first true flag
            // wins.
            entry.r(0);
            if (base.r(path, "/sharing_info")) {
                if (!isFile && base.r(path, "/sharing_info/traverse_only") && base.Y()) {
                    entry.r(2);
                } else if (!isFile && base.r(path, "/sharing_info/no_access") && base.Y()) {
                    entry.r(3);
                } else if (base.r(path, "/sharing_info/read_only") && base.Y()) {
                    entry.r(1);
                }
                if (!isFile && base.r(path, "/sharing_info/shared_folder_id")) {
                    entry.h(E());
                }
                if (base.r(path, "/sharing_info/parent_shared_folder_id")) {
                    entry.t(E());
                }
            }
            if (isFile) {
                if (base.r(path, "/client_modified")) {
                    // Server timestamps are in yyyy-MM-ddTHH:mm:ssZ and are converted into
                    // dateFormat only when it is set.
                    entry.N(FormatTimestamp(E(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.L()));
                }
                if (base.r(path, "/export_info/export_as")) {
                    entry.D(E());
                }
                if (base.r(path, "/content_hash")) {
                    entry.u(E());
                }
                if (base.r(path, "/server_modified")) {
                    entry.Y(FormatTimestamp(E(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.L()));
                }
                if (base.r(path, "/rev")) {
                    // The revision is stored with a "rev:" prefix so that it can be passed
                    // straight back to SetRevisionId or IfRevision. It is stored only if something
                    // followed the prefix.
                    tag.k("rev:");
                    tag.B(E());
                    if (tag.q() > 4) {
                        entry.k(tag.L());
                    }
                }
                if (base.r(path, "/size")) {
                    entry.B(NN());
                }
            }
        }

        /// <summary>
        /// Links are read from 1-based positions under /json/links, then appended to sharedLinks
        /// and reported in order. Whether earlier links were cleared is decided by ListSharedLinks.
        /// </summary>
        private void ParseSharedLinks() {
            TextBuffer linkPath = new TextBuffer();
            this.M("/json/links");
            int count = this.v();
            for (int i = 1; i <= count; i++) {
                SharedLinkMetadata link = new SharedLinkMetadata();
                linkPath.C("/json/links/[%d]", new object[] { i });
                ParseSharedLink(linkPath.L(), link);
                sharedLinks.Add(link);
                this.OnSharedLinkReceived(link.Y(), link.t(), link.P(), link.k(), link.j(), link.r(), link.G());
            }
        }

        private void ParseSharedLink(string path, SharedLinkMetadata link) {
            // A link without ".tag" throws 600 and stops the whole page. A "file" tag gives type 0
            // and anything else gives 1.
            if (!base.r(path, "/.tag")) {
                throw new As4Exception(600, "Cannot parse shared link.");
            }
            link.N(((EmptyArrays)this).C("file", E()) == 0 ? 0 : 1);
            if (base.r(path, "/link_permissions/can_revoke")) {
                link.Y(base.Y());
            }
            if (base.r(path, "/expires")) {
                link.E(E());
            }
            if (base.r(path, "/id")) {
                link.r(E());
            }
            if (base.r(path, "/name")) {
                link.G(E());
            }
            if (base.r(path, "/path_lower")) {
                link.L(E());
            }
            if (base.r(path, "/url")) {
                link.k(E());
            }
            if (base.r(path, "/link_permissions/resolved_visibility/.tag")) {
                link.j(ParseVisibility(E()));
            }
        }

        /// <summary>
        /// Leaves anything that is not id-with-path untouched. Otherwise the id part before the
        /// first '/' is cut out (for example, "id:abc" from "id:abc/new"), its metadata is fetched,
        /// and the id and the entry's L() value are passed to t on the path.
        /// </summary>
        private void ResolveIdPath(TextBuffer path) {
            if (!IsIdWithPath(path.L())) {
                return;
            }
            TextBuffer id = new TextBuffer();
            EntryMetadata metadata = new EntryMetadata();
            id.k(path.L());
            id.i(0, id.Ix('/'));
            this.FetchMetadata(id.L(), metadata);
            path.t(id.L(), metadata.L());
        }

        /// <summary>
        /// Resuming (base.c with ekp &gt; 0) without a session id throws 609 before any work is
        /// done. The content may be staged in a temporary file, which is removed in finally.
        /// Content type, headers and the Ku retry value are saved and restored, and ekx stays set
        /// so that SendHttpRequest skips FO between the calls.
        /// </summary>
        private void UploadContent(string path, string mode) {
            if (base.c && ekp > 0L && uploadSessionId.q() == 0) {
                throw new As4Exception(609, "UploadSessionId must be set before attempting to resume an upload.");
            }
            Fs();
            TextBuffer tempFile = new TextBuffer();
            bool usingTempFile = false;
            long size = this.sY(uploadBytes);
            if ((size > 0L || eku != null) && FF()) {
                this.sQ(tempFile);
                dH(tempFile.L(), true, uploadBytes, eku);
                usingTempFile = true;
                size = sG(tempFile.L());
            }
            TextBuffer savedContentType = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();
            int savedRetries = Ku();
            try {
                savedContentType.k(Zl());
                savedHeaders.k(Zw());
                FO();
                VKJ("application/octet-stream");
                ekx = true;
                TextBuffer arguments = new TextBuffer();
                // Chunked path: uC(0) is set for the transfer, W sends the chunks through
                // UploadChunk, and then upload_session/finish commits them with the commit arg
                // built at offset size. The session id is cleared only after the finish call
                // returns.
                if (size > 0L && base.c) {
                    uC(0);
                    W(size, uploadBytes, tempFile.L());
                    BuildUploadArguments(path, mode, size, arguments);
                    z("arg", arguments.L());
                    this.v("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
                    uploadSessionId.v();
                } else {
                    BuildUploadArguments(path, mode, size, arguments);
                    z("arg", arguments.L());
                    UploadSingle(size, tempFile.L());
                }
            } finally {
                if (usingTempFile) {
                    sE(tempFile.L());
                }
                VKJ(savedContentType.L());
                VKa(savedHeaders.L());
                uC(savedRetries);
                ekx = false;
                ResetRequestFlags();
            }
        }

        /// <summary>
        /// si decides between sending uploadBytes directly and the other request form. Fg runs in
        /// finally even when the request fails.
        /// </summary>
        private void UploadSingle(long size, string tempFile) {
            try {
                this.sK(size);
                if (this.si(tempFile)) {
                    SendHttpRequest("https://content.dropboxapi.com/2/files/upload", 2, uploadBytes.u(), uploadBytes.D(), true);
                } else {
                    this.v("https://content.dropboxapi.com/2/files/upload", 2, "");
                }
            } finally {
                Fg();
            }
        }

        /// <summary>
        /// With no session id, the first chunk goes to upload_session/start without an arg and must
        /// return /json/session_id, otherwise error 600 is thrown. Later chunks go to append_v2
        /// with a cursor arg built from the session id and the current ekp. ekp then grows by
        /// chunk.D(), which makes the next chunk's offset and the finish offset.
        /// </summary>
        protected internal override void UploadChunk(ByteBuffer chunk, long offset) {
            bool starting = uploadSessionId.q() == 0;
            if (!starting) {
                TextBuffer arguments = new TextBuffer();
                arguments.C("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.L(), ekp });
                z("arg", arguments.L());
            }
            SendHttpRequest(starting ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, chunk.u(), chunk.D(), starting);
            if (starting) {
                if (!A("/json/session_id")) {
                    throw new As4Exception(600, "Failed to create upload session.");
                }
                uploadSessionId.k(E());
            }
            ekp += chunk.D();
        }

        /// <summary>
        /// Copies the base URL and returns right after url.k() when skipUrlRewrite is set.
        /// Otherwise the stored query parameters are passed to z first, then each pair in the URL's
        /// own query. For example, "?a=1&amp;b" gives a→"1" and b→"". "=x" is skipped, and "a="
        /// keeps "a=" as the name with an empty value because the '=' is the last character. The
        /// query is then rebuilt from ekw, joined with '?' and '&amp;'.
        /// </summary>
        private void BuildRequestUrl(string baseUrl, TextBuffer url) {
            url.k(baseUrl);
            url.k();
            if (skipUrlRewrite) {
                return;
            }
            for (int i = 0; i < this.queryParameters.Count; i++) {
                QueryParameter parameter = (QueryParameter)this.queryParameters[i];
                z(parameter.u(), parameter.A());
            }
            int queryStart = url.Ix('?');
            if (queryStart > -1) {
                StringList pairs = new StringList();
                L(url.JA(queryStart + 1), "&", pairs);
                url.i(0, queryStart);
                TextBuffer name = new TextBuffer();
                TextBuffer value = new TextBuffer();
                for (int i = 0; i < pairs.k(); i++) {
                    name.k(pairs.E(i));
                    int separator = name.Ix('=');
                    if (separator >= 0 && separator < name.q() - 1) {
                        if (separator <= 0) {
                            continue;
                        }
                        value.k(name.JA(separator + 1));
                        name.i(0, separator);
                    } else {
                        value.v();
                    }
                    z(name.L(), value.L());
                }
            }
            for (int i = 0; i < ekw.Count; i++) {
                QueryParameter parameter = (QueryParameter)ekw[i];
                url.D(i > 0 ? '&' : '?');
                url.Ju(parameter.u());
                url.D('=');
                url.Ju(parameter.A());
            }
        }

        /// <summary>
        /// A negative length means the whole data array. OAuth is used only when oauth.i() holds,
        /// authorization was not skipped, and no explicit authorization was set; oauth.k(false)
        /// runs first when oauth.N() is true. The current headers are saved before the Dropbox
        /// headers are added, and everything is restored in finally.
        /// </summary>
        protected internal override void SendHttpRequest(string url, int method, byte[] data, int length, bool expectJson) {
            if (length < 0) {
                length = data.Length;
            }
            if (oauth.i() && !skipAuthorization && this.authorization.q() == 0) {
                if (oauth.N()) {
                    oauth.k(false);
                }
                base.SetAuthorization(oauth.t());
            }
            TextBuffer requestUrl = new TextBuffer();
            TextBuffer headers = new TextBuffer();
            TextBuffer savedAuthorization = new TextBuffer();
            TextBuffer savedContentType = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();
            try {
                if (skipAuthorization) {
                    savedAuthorization.k(base.GetAuthorization());
                    base.SetAuthorization("");
                }
                if (omitContentType) {
                    savedContentType.k(Zl());
                    VKJ("");
                }
                headers.k(Zw());
                savedHeaders.k(Zw());
                // The path-root header is added only when one is not already present. rootPath
                // wins over namespacePath, and with neither the "home" root is sent.
                // ThrowServerError can fill rootPath from an invalid_root error, so the next
                // request uses the returned namespace id.
                if (addPathRootHeaders && !headers.Io("Dropbox-API-Path-Root:")) {
                    savedHeaders.k(Zw());
                    if (headers.q() > 0 && !headers.IA("\r\n")) {
                        headers.B("\r\n");
                    }
                    if (rootPath.q() > 0) {
                        headers.s("Dropbox-API-Path-Root: {\".tag\": \"root\", \"root\": \"%s\"}", new object[] { rootPath.L() });
                    } else if (namespacePath.q() > 0) {
                        headers.s("Dropbox-API-Path-Root: {\".tag\": \"namespace_id\", \"namespace_id\": \"%s\"}", new object[] { namespacePath.L() });
                    } else {
                        headers.B("Dropbox-API-Path-Root: {\".tag\": \"home\"}");
                    }
                    VKa(headers.L());
                }
                if (selectTeamUser.q() > 0 && !headers.Io("Dropbox-API-Select-User:")) {
                    headers.k(Zw());
                    if (headers.q() > 0 && !headers.IA("\r\n")) {
                        headers.B("\r\n");
                    }
                    headers.s("Dropbox-API-Select-User: %s", new object[] { selectTeamUser.L() });
                    VKa(headers.L());
                }
                BuildRequestUrl(url, requestUrl);
                xg(requestUrl.L());
                this.j(data, 0, length);
                x(method, expectJson);
            } finally {
                if (savedAuthorization.q() > 0) {
                    base.SetAuthorization(savedAuthorization.L());
                }
                if (savedContentType.q() > 0) {
                    VKJ(savedContentType.L());
                }
                VKa(savedHeaders.L());
                // FO runs after each request unless a multi-request operation holds ekx.
                // ResetRequestFlags always runs, so the one-shot flags never leak into the next
                // call.
                if (!ekx) {
                    FO();
                }
                FY();
                ResetRequestFlags();
            }
        }

        protected internal override void ResetRequestFlags() {
            skipAuthorization = false;
            omitContentType = false;
            skipUrlRewrite = false;
            base.ResetRequestFlags();
        }

        /// <summary>
        /// The message is built as "Server Error [tag]" plus user_message, or else error_summary
        /// with a '.' passed to ID. If the body cannot be parsed a fixed message is used instead.
        /// Messages containing invalid_access_token or expired_access_token throw 603 and all
        /// others throw 600, so token problems can be told apart.
        /// </summary>
        protected internal override void ThrowServerError(TextBuffer response) {
            TextBuffer message = new TextBuffer();
            base.x();
            try {
                base.X.x(response.L());
                base.X.mY();
                base.X.o("/json/error/.tag");
                message.C("Server Error [%s]", new object[] { E() });
                if (A("/json/user_message")) {
                    message.s(": %s", new object[] { E() });
                } else if (A("/json/error_summary")) {
                    message.s(": %s", new object[] { E() });
                    message.ID('.');
                }
                if (A("/json/error/invalid_root/root_namespace_id")) {
                    rootPath.k(E());
                }
            } catch (Exception) {
                message.k("Unable to parse the response error from the received data.");
            }
            if (message.Io("invalid_access_token") || message.Io("expired_access_token")) {
                throw new As4Exception(603, message.L());
            }
            throw new As4Exception(600, message.L());
        }

        /// <summary>
        /// The observer methods only forward to the owner and do nothing when it does not implement
        /// IEntryObserver.
        /// </summary>
        public override void OnBatchReceived(int first, int second, bool[] flags) {
            if (observer != null) {
                observer.OnBatchReceived(first, second, flags);
            }
        }

        public void OnEntryReceived(string id, string name, string path, int type, string revision, long size, int sharingAccess, string lowerPath, string modified, bool deleted) {
            if (observer != null) {
                observer.OnEntryReceived(id, name, path, type, revision, size, sharingAccess, lowerPath, modified, deleted);
            }
        }

        public void OnSharedLinkReceived(string id, string name, string path, string url, int visibility, int type, string expires) {
            if (observer != null) {
                observer.OnSharedLinkReceived(id, name, path, url, visibility, type, expires);
            }
        }
    }
}
