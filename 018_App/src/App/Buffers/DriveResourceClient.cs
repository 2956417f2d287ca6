/*
 * Wraps the Google Drive v2 REST resources for files, permissions, changes, parents and children
 * behind one client. Five FeedClient instances hold the JSON entries, and the mode field agf
 * decides which one GetActiveRequest returns and how ProcessResponse turns each returned row into
 * a listener event. Getters and setters read and write fields of the entry currently selected with
 * FetchFilePage or FetchPermissionPage, so results depend on which entry earlier calls left
 * selected. Uploads open a resumable session, read its Location header and then send the content
 * whole or in fragments, from a local path, a byte buffer or a stream, optionally through a
 * temporary encrypted copy. Downloads fetch the download or export URL into the same kinds of
 * targets, decrypting either through a temporary file or through a wrapping stream.
 */
namespace App.Buffers {
    /// <summary>
    /// State carries over from one call to the next: the selected file entry supplies the id for
    /// permission, parent, trash and upload calls, and transferOffset carries resume progress from
    /// one transfer call to the following one.
    /// </summary>
    internal sealed class DriveResourceClient : DriveTransferBase, IDriveEventListener, IDriveResource {
        /// <summary>
        /// Carries file metadata, listings, uploads and downloads. It is the active request in mode
        /// 0 and the fallback for any unknown mode, and its entry path is the base for the
        /// permission and parent URLs.
        /// </summary>
        protected internal FeedClient FileRequest;
        
        /// <summary>
        /// Active in mode 1. Its base URL points at the current file's permissions and is rebuilt
        /// by PreparePermissionsUrl before each permission call.
        /// </summary>
        protected internal FeedClient PermissionRequest;
        
        /// <summary>
        /// Active in mode 2. ProcessResponse turns each returned row into an AuthState in changes.
        /// </summary>
        protected internal FeedClient ChangeRequest;
        
        /// <summary>
        /// Active in mode 3. Its base URL is the current file's parents collection, set by
        /// PrepareParentsUrl.
        /// </summary>
        protected internal FeedClient ParentRequest;
        
        /// <summary>
        /// Active in mode 4. ProcessResponse turns each returned row into a StringPair of id and
        /// selfLink in children.
        /// </summary>
        protected internal FeedClient ChildRequest;
        
        /// <summary>
        /// When true, resumable upload URLs carry convert=true, and otherwise convert=false.
        /// InitializeState clears it.
        /// </summary>
        private bool convertEnabled;
        
        /// <summary>
        /// When false, a fresh download refuses to start if the local file already exists. It is
        /// also passed to the writer when decrypting into the local path.
        /// </summary>
        private bool overwriteEnabled;
        
        /// <summary>
        /// Together with includeFolders, shapes the mimeType filter in ListFiles. If both are
        /// false, ListFiles throws 605.
        /// </summary>
        private bool includeFiles;
        
        private bool includeFolders;
        
        /// <summary>
        /// When true, ListFiles adds the 'root' in parents condition to its query.
        /// </summary>
        private bool listOnlyRootItems;
        
        /// <summary>
        /// SetRangeHeaders hands this flag to FileRequest.Jq for each content request. The
        /// constructor sets it and InitializeState leaves it alone, as it does the include and
        /// root-only flags, so ResetState keeps all of these settings.
        /// </summary>
        private bool sendChunked;
        
        /// <summary>
        /// Decides whether CreateFolder writes the parents list. It can be read and written through
        /// the IncludeFolderProperties setting.
        /// </summary>
        private bool includeFolderProperties;
        
        /// <summary>
        /// Selects the fragment loop in UploadResumable and makes AddUploadHeaders add the
        /// X-Upload-Content-Length header.
        /// </summary>
        private bool chunkedUpload;
        
        /// <summary>
        /// Counts the bytes already transferred. Zero means a fresh transfer. A positive value
        /// makes DownloadFile send a Range header, and makes UploadInFragments reuse the existing
        /// session and seek past the bytes already sent. UploadInFragments sets it back to 0 once
        /// its loop finishes.
        /// </summary>
        private long transferOffset;
        
        /// <summary>
        /// Number of bytes per upload fragment. InitializeState sets it to 10485760 (10 × 1024 ×
        /// 1024), and the FragmentSize setting replaces it.
        /// </summary>
        private int fragmentSize;
        
        /// <summary>
        /// Number of fragments sent so far, reported together with fragmentCount to ReportProgress.
        /// On resume it starts at transferOffset / fragmentSize.
        /// </summary>
        private int fragmentIndex;
        
        private int fragmentCount;
        
        /// <summary>
        /// A value from 0 to 9 that chooses the key and IV byte lengths in ResolveKeyAndIv and the
        /// transform built by CreateDecryptor. InitializeState sets it to 0.
        /// </summary>
        private int encryptionMode;
        
        /// <summary>
        /// ProcessResponse fills this in mode 2 with one AuthState per change, holding the id, the
        /// fileId and the deleted flag.
        /// </summary>
        private ObjectList changes = new ObjectList();
        
        /// <summary>
        /// FlaggedText items of a parent id and its isRoot flag. LoadParents refills the list
        /// whenever a file entry is selected, and WriteParents turns it back into the parents entry
        /// before uploads. Edits made through GetParents therefore reach the server only if no
        /// other file entry is selected before the upload.
        /// </summary>
        private ObjectList parents = new ObjectList();
        
        /// <summary>
        /// ProcessResponse fills this in mode 4 with one StringPair per child.
        /// </summary>
        private ObjectList children = new ObjectList();
        
        /// <summary>
        /// Serves as the in-memory upload source when no local path is set. It is also the download
        /// target when no local path, stream or temp file is used.
        /// </summary>
        private ByteBuffer contentBytes = new ByteBuffer();
        
        /// <summary>
        /// Scratch builder for GetAdditionalRoles. The returned string is rebuilt on every call, as
        /// with exportLinksText and ownerNamesText.
        /// </summary>
        private TextBuilder2 additionalRolesText = new TextBuilder2();
        
        private TextBuilder2 exportLinksText = new TextBuilder2();
        
        private TextBuilder2 ownerNamesText = new TextBuilder2();
        
        /// <summary>
        /// The local file used as the upload source or download target. Setting it re-derives the
        /// file extension and mime type on the file entry.
        /// </summary>
        private LocalPathHolder localPath = new LocalPathHolder();
        
        /// <summary>
        /// Raw request and response text, filled only when FileRequest.m() is true. InitializeState
        /// does not clear either builder.
        /// </summary>
        private TextBuilder2 rawRequest = new TextBuilder2();
        
        private TextBuilder2 rawResponse = new TextBuilder2();
        
        /// <summary>
        /// The session URL read from the Location header of the upload-start response. Every
        /// content request of that upload is sent to it.
        /// </summary>
        private TextBuilder2 uploadLocation = new TextBuilder2();
        
        /// <summary>
        /// The owner when it implements IDriveEventListener, otherwise null. When null, every On*
        /// forwarder below does nothing.
        /// </summary>
        private IDriveEventListener listener = null;
        
        /// <summary>
        /// Upload source. Setting a non-null stream clears the local path, and setting a non-empty
        /// local path clears both streams, so only one source is in play at a time.
        /// </summary>
        private IUploadStream uploadStream = null;
        
        /// <summary>
        /// Download target. When encryption settings exist it is wrapped in a CryptoStreamWrapper,
        /// and resuming an encrypted download into it throws 642.
        /// </summary>
        private IUploadStream downloadStream = null;
        
        /// <summary>
        /// When both the key and the IV text are set, ResolveKeyAndIv decodes and uses them instead
        /// of deriving from encryptionPassword. A non-empty value in any of the three turns on
        /// encryption for uploads and decryption for downloads.
        /// </summary>
        private TextBuilder2 encryptionKey = new TextBuilder2();
        
        private TextBuilder2 encryptionIv = new TextBuilder2();
        
        private TextBuilder2 encryptionPassword = new TextBuilder2();
        
        /// <summary>
        /// Directory setting from which LoadEncryptionIv obtains temporary file paths.
        /// </summary>
        private TextBuilder2 tempPath = new TextBuilder2();
        
        /// <summary>
        /// Name of the file that receives encrypted download bytes before they are decrypted.
        /// InitializeState leaves it alone; DownloadFile clears it after decrypting. Resuming an
        /// encrypted download requires it to be set.
        /// </summary>
        private TextBuilder2 downloadTempFile = new TextBuilder2();
        
        /// <summary>
        /// Takes the listener from owner. It then creates the five FeedClients with this client as
        /// their third argument, adds each one to u, and lets InitializeState set their base URLs.
        /// A DriveException raised during this sequence is caught, and the object keeps whatever
        /// had been set up to that point.
        /// </summary>
        public DriveResourceClient(object owner, object context) : 
                base(owner, context) {
            if ((owner is IDriveEventListener)) {
                listener = ((IDriveEventListener)(owner));
            }
            try {
                // Defaults: files and folders are both listed, there is no root restriction, and
                // CreateFolder does not write parents.
                sendChunked = true;
                includeFiles = true;
                includeFolders = true;
                includeFolderProperties = false;
                listOnlyRootItems = false;
                FileRequest = new FeedClient(owner, context, this);
                PermissionRequest = new FeedClient(owner, context, this);
                ChangeRequest = new FeedClient(owner, context, this);
                ParentRequest = new FeedClient(owner, context, this);
                ChildRequest = new FeedClient(owner, context, this);
                this.u.Add(FileRequest);
                this.u.Add(PermissionRequest);
                this.u.Add(ChangeRequest);
                this.u.Add(ParentRequest);
                this.u.Add(ChildRequest);
                // Runs last because it sets base URLs on the FeedClients created just above.
                this.InitializeState();
            }
            catch (DriveException) {
            }
        }
        
        /// <summary>
        /// Returns the per-transfer state to its defaults. Mode becomes 0; conversion, overwrite
        /// and chunking are turned off; encryption mode becomes 0; the fragment counters and offset
        /// become 0; lists and texts are emptied; streams are detached; and the files and changes
        /// base URLs are set. ResetState calls this after the base reset.
        /// </summary>
        private void InitializeState() {
            this.agf = 0;
            this.convertEnabled = false;
            this.overwriteEnabled = false;
            this.chunkedUpload = false;
            this.encryptionMode = 0;
            this.fragmentSize = 10485760;
            this.fragmentCount = 0;
            this.fragmentIndex = 0;
            this.transferOffset = 0;
            this.changes.Clear();
            this.parents.Clear();
            this.children.Clear();
            this.contentBytes.E();
            this.localPath.n();
            this.uploadLocation.s();
            this.additionalRolesText.s();
            this.exportLinksText.s();
            this.ownerNamesText.s();
            // The permission and parent base URLs are not set here, because they depend on the
            // current file id and are built just before use.
            this.FileRequest.SetBaseUrl("https://www.googleapis.com/drive/v2/files");
            this.ChangeRequest.SetBaseUrl("https://www.googleapis.com/drive/v2/changes");
            this.encryptionKey.s();
            this.encryptionIv.s();
            this.encryptionPassword.s();
            this.tempPath.s();
            this.uploadStream = null;
            this.downloadStream = null;
        }
        
        public bool IsIncludeFiles() { 
            bool value = this.includeFiles;
            return value;
        }
        
        public void SetIncludeFiles(bool value) {
            this.includeFiles = value;
        }
        
        public bool IsIncludeFolders() { 
            bool value = this.includeFolders;
            return value;
        }
        
        public void SetIncludeFolders(bool value) {
            this.includeFolders = value;
        }
        
        public bool IsListOnlyRootItems() { 
            bool value = this.listOnlyRootItems;
            return value;
        }
        
        public void SetListOnlyRootItems(bool value) {
            this.listOnlyRootItems = value;
        }
        
        public bool IsConvertEnabled() { 
            bool value = this.convertEnabled;
            return value;
        }
        
        public void SetConvertEnabled(bool value) {
            this.convertEnabled = value;
        }
        
        public int GetEncryptionMode() { 
            int mode = this.encryptionMode;
            return mode;
        }
        
        public string GetEncryptionKey() { 
            string key = this.encryptionKey.p();
            return key;
        }
        
        public void SetEncryptionKey(string key) {
            this.encryptionKey.A(key);
        }
        
        public string GetEncryptionIv() { 
            string iv = this.encryptionIv.p();
            return iv;
        }
        
        public void SetEncryptionIv(string iv) {
            this.encryptionIv.A(iv);
        }
        
        /// <summary>
        /// Returns the encryptionPassword text. TransformFile passes it to the writer whenever a
        /// password is set.
        /// </summary>
        public string GetStoredChunk() { 
            string password = this.encryptionPassword.p();
            return password;
        }
        
        public string GetTempPath() { 
            string path = this.tempPath.p();
            return path;
        }
        
        public void SetTempPath(string path) {
            this.tempPath.A(path);
        }
        
        public int GetFileFieldCount() { 
            int count = ((DriveRequestBase)(this.FileRequest)).w();
            return count;
        }
        
        public string GetCreatedDate() { 
            string date = this.FileRequest.GetEntryValue("createdDate");
            return date;
        }
        
        public string GetFileJson() { 
            string json = this.FileRequest.GetNextPageToken();
            return json;
        }
        
        public void SetFileJson(string json) {
            this.FileRequest.SetNextPageToken(json);
        }
        
        public string GetPermissionJson() { 
            string json = this.PermissionRequest.GetNextPageToken();
            return json;
        }
        
        public void SetPermissionJson(string json) {
            this.PermissionRequest.SetNextPageToken(json);
        }
        
        public byte[] GetContentBytes() { 
            byte[] content = this.contentBytes.y();
            return content;
        }
        
        public void SetContentBytes(byte[] content) {
            this.contentBytes.F(content);
        }
        
        public ObjectList GetParents() { 
            ObjectList list = this.parents;
            return list;
        }
        
        public string GetDescription() { 
            string description = this.FileRequest.GetEntryValue("description");
            return description;
        }
        
        public void SetDescription(string description) {
            this.FileRequest.SetEntryValue("description", description, true);
        }
        
        public string GetFileEtag() { 
            string etag = ((DriveRequestBase)(this.FileRequest)).Q();
            return etag;
        }
        
        public string GetFileExtension() { 
            string extension = this.FileRequest.GetEntryValue("fileExtension");
            return extension;
        }
        
        public string GetFileId() { 
            string id = this.FileRequest.GetEntryValue("id");
            return id;
        }
        
        public void SetFileId(string id) {
            this.FileRequest.SetEntryValue("id", id, true);
        }
        
        /// <summary>
        /// Selects a row without forcing a fetch. ProcessResponse uses this in mode 0 for each
        /// returned row.
        /// </summary>
        public void SetFetchPage(int index) {
            this.FetchFilePage(index, false);
        }
        
        /// <summary>
        /// Selects the entry at index on FileRequest, then rebuilds the parents list from that
        /// entry's parents field, so GetParents matches the file just selected.
        /// </summary>
        public void FetchFilePage(int index, bool fetch) {
            this.FileRequest.ResolveEntryIndex(index, fetch);
            this.LoadParents(false);
        }
        
        /// <summary>
        /// Returns 1 when the entry's mime type matches the folder type string and 0 otherwise.
        /// DownloadFile refuses kind 1 with error 636, and ProcessResponse passes the kind to
        /// OnFileAdded.
        /// </summary>
        public int GetItemKind() { 
            int comparison = this.t(this.GetMimeType(), "application/vnd.google-apps.folder");
            int kind;
            if ((comparison == 0)) {
                kind = 1;
            }
            else {
                kind = 0;
            }
            return kind;
        }
        
        /// <summary>
        /// Joins the names of the exportLinks children, not their values, with commas. Children
        /// named a, b and c give "a,b,c", and an entry without exportLinks gives "". These names
        /// are the values DownloadFile accepts as its format.
        /// </summary>
        public string GetExportLinks() { 
            this.exportLinksText.s();
            JsonNode links = this.FileRequest.FindEntry("exportLinks");
            if ((links != null)) {
                int count = links.GetChildCount();
                int index = 0;
                while ((index < count)) {
                    JsonNode link = links.GetChild(index);
                    this.exportLinksText.E(link.GetName());
                    // The separator is skipped after the last child, so the result never ends in a
                    // comma.
                    if ((index != (count - 1))) {
                        this.exportLinksText.E(",");
                    }
                    index = (index + 1);
                }
            }
            string result = this.exportLinksText.p();
            return result;
        }
        
        /// <summary>
        /// Each label getter reads a boolean child of the labels object on the file entry. The
        /// matching setters below write the same child.
        /// </summary>
        public bool IsHidden() { 
            bool value = this.FileRequest.IsTrueField("labels", "hidden");
            return value;
        }
        
        public bool IsRestricted() { 
            bool value = this.FileRequest.IsTrueField("labels", "restricted");
            return value;
        }
        
        public bool IsStarred() { 
            bool value = this.FileRequest.IsTrueField("labels", "starred");
            return value;
        }
        
        public bool IsTrashed() { 
            bool value = this.FileRequest.IsTrueField("labels", "trashed");
            return value;
        }
        
        public bool IsViewed() { 
            bool value = this.FileRequest.IsTrueField("labels", "viewed");
            return value;
        }
        
        public void SetHidden(bool value) {
            this.FileRequest.SetChildBool("labels", "hidden", value, true);
        }
        
        public void SetRestricted(bool value) {
            this.FileRequest.SetChildBool("labels", "restricted", value, true);
        }
        
        public void SetStarred(bool value) {
            this.FileRequest.SetChildBool("labels", "starred", value, true);
        }
        
        public void SetViewed(bool value) {
            this.FileRequest.SetChildBool("labels", "viewed", value, true);
        }
        
        public string GetMimeType() { 
            string mimeType = this.FileRequest.GetEntryValue("mimeType");
            return mimeType;
        }
        
        public void SetMimeType(string mimeType) {
            this.FileRequest.SetEntryValue("mimeType", mimeType, true);
        }
        
        public string GetModifiedDate() { 
            string date = this.FileRequest.GetEntryValue("modifiedDate");
            return date;
        }
        
        /// <summary>
        /// Unlike GetExportLinks, this joins the values of the ownerNames children, not their
        /// names.
        /// </summary>
        public string GetOwnerNames() { 
            this.ownerNamesText.s();
            JsonNode owners = this.FileRequest.FindEntry("ownerNames");
            if ((owners != null)) {
                int count = owners.GetChildCount();
                int index = 0;
                while ((index < count)) {
                    JsonNode owner = owners.GetChild(index);
                    this.ownerNamesText.E(owner.GetValue());
                    if ((index != (count - 1))) {
                        this.ownerNamesText.E(",");
                    }
                    index = (index + 1);
                }
            }
            string result = this.ownerNamesText.p();
            return result;
        }
        
        /// <summary>
        /// The fileSize field is kept as text in the entry, so it is converted to a long through a
        /// fresh TextBuilder2.
        /// </summary>
        public long GetFileSize() { 
            TextBuilder2 text = new TextBuilder2();
            text.E(this.FileRequest.GetEntryValue("fileSize"));
            long size = text.t();
            return size;
        }
        
        public string GetTitle() { 
            string title = this.FileRequest.GetEntryValue("title");
            return title;
        }
        
        public void SetTitle(string title) {
            this.FileRequest.SetEntryValue("title", title, true);
        }
        
        /// <summary>
        /// Uses the same comma-join pattern as GetOwnerNames, but over the current permission
        /// entry.
        /// </summary>
        public string GetAdditionalRoles() { 
            this.additionalRolesText.s();
            JsonNode roles = this.PermissionRequest.FindEntry("additionalRoles");
            if ((roles != null)) {
                int count = roles.GetChildCount();
                int index = 0;
                while ((index < count)) {
                    JsonNode role = roles.GetChild(index);
                    this.additionalRolesText.E(role.GetValue());
                    if ((index != (count - 1))) {
                        this.additionalRolesText.E(",");
                    }
                    index = (index + 1);
                }
            }
            string result = this.additionalRolesText.p();
            return result;
        }
        
        /// <summary>
        /// Splits value at commas, then replaces the additionalRoles array with one JsonNode per
        /// piece, so "a,b" gives a two-element array. FindOrCreateEntry creates the array when the
        /// permission has none.
        /// </summary>
        public void SetAdditionalRoles(string value) {
            StringList roles = new StringList();
            string[] parts = ej.ag(value, ",");
            int index = 0;
            while ((index < parts.Length)) {
                roles.p(parts[index]);
                index = (index + 1);
            }
            JsonNode node = this.PermissionRequest.FindOrCreateEntry("additionalRoles", true);
            // Clearing the array first makes this setter replace the existing roles rather than
            // add to them.
            node.ClearChildren();
            index = 0;
            while ((index < roles.u())) {
                JsonNode role = new JsonNode();
                role.SetValue(roles.u(index));
                node.AddChild(role);
                index = (index + 1);
            }
        }
        
        public string GetAuthKey() { 
            string authKey = this.PermissionRequest.GetEntryValue("authKey");
            return authKey;
        }
        
        public int GetPermissionFieldCount() { 
            int count = ((DriveRequestBase)(this.PermissionRequest)).w();
            return count;
        }
        
        public string GetPermissionEtag() { 
            string etag = ((DriveRequestBase)(this.PermissionRequest)).Q();
            return etag;
        }
        
        public string GetPermissionId() { 
            string id = this.PermissionRequest.GetEntryValue("id");
            return id;
        }
        
        public void SetPermissionId(string id) {
            this.PermissionRequest.SetEntryValue("id", id, true);
        }
        
        /// <summary>
        /// ProcessResponse uses this in mode 1 to select each returned permission row.
        /// </summary>
        public void SetPermissionPosition(int index) {
            this.FetchPermissionPage(index, false);
        }
        
        public void FetchPermissionPage(int index, bool fetch) {
            this.PermissionRequest.ResolveEntryIndex(index, fetch);
        }
        
        public string GetPermissionName() { 
            string name = this.PermissionRequest.GetEntryValue("name");
            return name;
        }
        
        /// <summary>
        /// Maps the role text through ParseRole, so any text other than owner or writer reads as 0.
        /// </summary>
        public int GetPermissionRole() { 
            int role = this.ParseRole(this.PermissionRequest.GetEntryValue("role"));
            return role;
        }
        
        /// <summary>
        /// Accepts only 0 (reader), 1 (writer) and 2 (owner). Any other value throws 623 before the
        /// entry is touched.
        /// </summary>
        public void SetPermissionRole(int role) {
            if (((role < 0) 
                        || (role > 2))) {
                throw new DriveException(623, "Invalid permission role value.");
            }
            TextBuilder2 text = new TextBuilder2();
            this.FormatRole(role, text);
            this.PermissionRequest.SetEntryValue("role", text.p(), true);
        }
        
        public int GetPermissionType() { 
            int type = this.ParseType(this.PermissionRequest.GetEntryValue("type"));
            return type;
        }
        
        /// <summary>
        /// Accepts 0 (user), 1 (group), 2 (domain) and 3 (anyone). Any other value throws 624.
        /// </summary>
        public void SetPermissionType(int type) {
            if (((type < 0) 
                        || (type > 3))) {
                throw new DriveException(624, "Invalid permission type value.");
            }
            TextBuilder2 text = new TextBuilder2();
            this.FormatType(type, text);
            this.PermissionRequest.SetEntryValue("type", text.p(), true);
        }
        
        public string GetPermissionValue() { 
            string value = this.PermissionRequest.GetEntryValue("value");
            return value;
        }
        
        public void SetPermissionValue(string value) {
            this.PermissionRequest.SetEntryValue("value", value, true);
        }
        
        public string GetLocalPath() { 
            string path = this.localPath.s();
            return path;
        }
        
        /// <summary>
        /// Callers throughout the class treat a result of 0 as "no local path set".
        /// </summary>
        public int GetLocalPathIndex() { 
            int length = this.localPath.p();
            return length;
        }
        
        public LocalPathHolder GetLocalPathHolder() { 
            LocalPathHolder holder = this.localPath;
            return holder;
        }
        
        /// <summary>
        /// Stores the path, then DetectMimeType fills in or removes fileExtension and mimeType. A
        /// non-empty path detaches both streams. An empty path leaves the streams alone, which lets
        /// SetUploadStream and SetDownloadStream call back here with "" without undoing their own
        /// assignment.
        /// </summary>
        public void SetLocalPath(string path) {
            this.localPath.u(path);
            this.DetectMimeType();
            if ((this.localPath.p() != 0)) {
                this.SetDownloadStream(null);
                this.SetUploadStream(null);
            }
        }
        
        public void SetOverwriteEnabled(bool value) {
            this.overwriteEnabled = value;
        }
        
        public bool IsOverwriteEnabled() { 
            bool value = this.overwriteEnabled;
            return value;
        }
        
        /// <summary>
        /// These On* methods pass each event to listener unchanged when a listener exists, and drop
        /// it when none does.
        /// </summary>
        public void OnFileAdded(string fileId, string etag, string title, string description, int kind, string extension) {
            if ((this.listener != null)) {
                this.listener.OnFileAdded(fileId, etag, title, description, kind, extension);
            }
        }
        
        public void OnFlagChanged(string id, bool flag) {
            if ((this.listener != null)) {
                this.listener.OnFlagChanged(id, flag);
            }
        }
        
        public void OnNameChanged(string id, string link) {
            if ((this.listener != null)) {
                this.listener.OnNameChanged(id, link);
            }
        }
        
        public void OnStatusChanged(string changeId, string fileId, bool deleted) {
            if ((this.listener != null)) {
                this.listener.OnStatusChanged(changeId, fileId, deleted);
            }
        }
        
        public void OnPermissionChanged(string id, string etag, int role, int type, string value) {
            if ((this.listener != null)) {
                this.listener.OnPermissionChanged(id, etag, role, type, value);
            }
        }
        
        /// <summary>
        /// Receives the number of fragments done and the total after each uploaded fragment. If
        /// cancel[0] ends up true, an upload from a local path stops with error 640.
        /// </summary>
        public void ReportProgress(int current, int total, bool[] cancel) {
        }
        
        public override void OnError(int code, string message) {
            if ((this.listener != null)) {
                this.listener.OnError(code, message);
            }
        }
        
        public override void OnWarning(int code, string message) {
            if ((this.listener != null)) {
                this.listener.OnWarning(code, message);
            }
        }
        
        public override void OnPauseChanged(int value) {
            if ((this.listener != null)) {
                this.listener.OnPauseChanged(value);
            }
        }
        
        public override void OnMessage(int code, string message) {
            if ((this.listener != null)) {
                this.listener.OnMessage(code, message);
            }
        }
        
        public override void OnRequestSent(string first, string second) {
            if ((this.listener != null)) {
                this.listener.OnRequestSent(first, second);
            }
        }
        
        public override void OnCreated(string first, string second, string third, string fourth, string fifth, bool flag) {
            if ((this.listener != null)) {
                this.listener.OnCreated(first, second, third, fourth, fifth, flag);
            }
        }
        
        public override void OnDataCount(int count) {
            if ((this.listener != null)) {
                this.listener.OnDataCount(count);
            }
        }
        
        public override void OnLog(string name, int level, string message) {
            if ((this.listener != null)) {
                this.listener.OnLog(name, level, message);
            }
        }
        
        public override void OnChunk(int direction, long position, int length, byte[] data) {
            if ((this.listener != null)) {
                this.listener.OnChunk(direction, position, length, data);
            }
        }
        
        public override void OnStatusText(string text) {
            if ((this.listener != null)) {
                this.listener.OnStatusText(text);
            }
        }
        
        public override void OnResult(byte[] data, string first, string second, string third, bool[] flags) {
            if ((this.listener != null)) {
                this.listener.OnResult(data, first, second, third, flags);
            }
        }
        
        /// <summary>
        /// Runs the base reset first, then InitializeState. Settings that InitializeState does not
        /// touch survive the reset.
        /// </summary>
        public override void ResetState() {
            base.ResetState();
            this.InitializeState();
        }
        
        /// <summary>
        /// Requires a current file id, since PrepareParentsUrl throws 626 without one. Switches to
        /// mode 3, fills a fresh parentReference entry with the given id, and posts it with
        /// AddEntry. It then selects entry 0 and returns that entry's id.
        /// </summary>
        public string AddParentReference(string parentId) {
            this.PrepareParentsUrl();
            this.agf = 3;
            this.ParentRequest.ResolveEntryIndex(-1, true);
            this.ParentRequest.SetEntryValue("kind", "drive#parentReference", true);
            this.ParentRequest.SetEntryValue("id", parentId, true);
            this.ParentRequest.AddEntry(this.F, this.agg);
            this.ParentRequest.ResolveEntryIndex(0, true);
            string id = this.ParentRequest.GetEntryValue("id");
            return id;
        }
        
        /// <summary>
        /// Stamps the permission kind and posts the current permission entry to the current file's
        /// permissions collection, together with whatever role, type and value were set on it. It
        /// then selects entry 0 and returns that entry's id.
        /// </summary>
        public string AddPermission() {
            this.PreparePermissionsUrl();
            this.agf = 1;
            this.PermissionRequest.SetEntryValue("kind", "drive#permission", true);
            this.PermissionRequest.AddEntry(this.F, this.agg);
            this.FetchPermissionPage(0, true);
            string id = this.GetPermissionId();
            return id;
        }
        
        /// <summary>
        /// Builds a folder entry with the given title and the folder mime type. When
        /// includeFolderProperties is false, FileRequest.F(-1) runs first and no parents are
        /// written; when it is true, the parents list is written into the entry. After AddEntry,
        /// entry 0 is selected and its id returned.
        /// </summary>
        public string CreateFolder(string title) {
            this.agf = 0;
            if (!this.includeFolderProperties) {
                this.FileRequest.F(-1);
            }
            this.FileRequest.SetEntryValue("kind", "drive#file", true);
            this.FileRequest.SetEntryValue("title", title, true);
            this.FileRequest.SetEntryValue("mimeType", "application/vnd.google-apps.folder", true);
            if (this.includeFolderProperties) {
                this.WriteParents();
            }
            this.FileRequest.AddEntry(this.F, this.agg);
            this.FetchFilePage(0, true);
            string id = this.GetFileId();
            return id;
        }
        
        /// <summary>
        /// Requires a current file id, throwing 626 otherwise, and deletes the file entry that is
        /// selected at that moment, in mode 0.
        /// </summary>
        public void DeleteFile() {
            if ((this.t(this.GetFileId()) == 0)) {
                throw new DriveException(626, "Resource id not specified.");
            }
            this.agf = 0;
            this.FileRequest.DeleteCurrentEntry();
        }
        
        /// <summary>
        /// Deletes the selected permission of the current file. The file-id check in
        /// PreparePermissionsUrl runs before anything is sent.
        /// </summary>
        public void DeletePermission() {
            this.PreparePermissionsUrl();
            this.agf = 1;
            this.PermissionRequest.DeleteCurrentEntry();
        }
        
        /// <summary>
        /// Downloads the selected file's content. An empty format uses the downloadUrl field; a
        /// non-empty one must match an exportLinks name. Bytes go to downloadStream, to the local
        /// path or to contentBytes. When any encryption setting exists they are decrypted either on
        /// the fly through a wrapped stream or afterwards from downloadTempFile. A positive
        /// transferOffset resumes the download with a Range header.
        /// </summary>
        public void DownloadFile(string format) {
            if ((this.GetItemKind() == 1)) {
                throw new DriveException(636, "The specified resource is a folder and cannot be downloaded.");
            }
            // Only a fresh download, with offset 0, checks for an existing local file; a resumed
            // download skips the check.
            if ((this.transferOffset == 0)) {
                if ((!this.overwriteEnabled 
                            && new LocalFile(this.GetLocalPath()).t())) {
                    throw new DriveException(610, "LocalFile exists and Overwrite is set to False.");
                }
            }
            else {
                // When resuming with no encryption settings, FileRequest.A(true) is called only if
                // a local path is set. With encryption, a stream target throws 642, and A(true) is
                // called only if downloadTempFile is set, because the encrypted bytes land in that
                // temp file rather than in the local path.
                if ((((this.encryptionPassword.y() == 0) 
                            && (this.encryptionKey.y() == 0)) 
                            && (this.encryptionIv.y() == 0))) {
                    if ((this.GetLocalPathIndex() > 0)) {
                        this.FileRequest.A(true);
                    }
                }
                else {
                    if ((this.downloadStream != null)) {
                        throw new DriveException(642, "Resuming a download of an encrypted file to a stream is not supported.");
                    }
                    if ((this.downloadTempFile.y() > 0)) {
                        this.FileRequest.A(true);
                    }
                }
            }
            TextBuilder2 url = new TextBuilder2();
            this.ResolveDownloadUrl(format, url);
            // ResolveDownloadUrl already throws for an unknown format. An empty URL here comes
            // from an empty format on an entry with no downloadUrl field, so the caller must name
            // an export format instead.
            if ((url.y() == 0)) {
                throw new DriveException(628, "The download URL could not be generated because a file format is required.");
            }
            TextBuilder2 headers = new TextBuilder2();
            TextBuilder2 savedHeaders = new TextBuilder2();
            // The current header text is copied twice: one copy gains the Range line and the other
            // restores the headers after the request. With transferOffset 5000 the added line is
            // "Range: bytes=5000-", which asks for everything from byte 5000 on. A line break is
            // added first if the existing headers do not already end in one.
            if ((this.transferOffset > 0)) {
                headers.A(((DriveRequestBase)(this.FileRequest)).p());
                savedHeaders.A(((DriveRequestBase)(this.FileRequest)).p());
                if (((headers.y() > 0) 
                            && !headers.z("\r\n"))) {
                    headers.E("\r\n");
                }
                headers.E("Range: bytes=");
                headers.D(this.transferOffset);
                headers.E("-\r\n");
                this.FileRequest.r(headers.p());
            }
            // Decryption is in effect when any of the password, IV or key texts is non-empty.
            if ((((this.encryptionPassword.y() > 0) 
                        || (this.encryptionIv.y() > 0)) 
                        || (this.encryptionKey.y() > 0))) {
                // A stream target is decrypted as bytes arrive, using the transform from
                // CreateDecryptor wrapped around downloadStream.
                if ((this.downloadStream != null)) {
                    ICipherTransform decryptor = this.CreateDecryptor();
                    IUploadStream target = this.downloadStream;
                    CryptoStreamWrapper wrapper = new CryptoStreamWrapper(target, decryptor);
                    this.FileRequest.v(wrapper);
                }
                else {
                    // Without a caller-supplied temp file, a new name is obtained from tempPath. A
                    // resumed download needs the earlier name, so a missing one throws 643.
                    if ((this.downloadTempFile.y() == 0)) {
                        if ((this.transferOffset > 0)) {
                            throw new DriveException(643, "DownloadTempFile must be specified when resuming download of an encrypted file.");
                        }
                        this.LoadEncryptionIv(this.downloadTempFile);
                    }
                    ((DriveRequestBase)(this.FileRequest)).n(this.downloadTempFile.p());
                }
            }
            else {
                if ((this.downloadStream != null)) {
                    this.FileRequest.v(this.downloadStream);
                }
                else {
                    if ((this.GetLocalPathIndex() > 0)) {
                        this.FileRequest.O(this.GetLocalPathHolder());
                    }
                }
            }
            this.FileRequest.SetOperation(2);
            this.FileRequest.b(url.p(), 1, 1, "");
            // With no temp file, no local path and no stream, the response body is copied into
            // contentBytes.
            if ((((this.downloadTempFile.y() == 0) 
                        && (this.GetLocalPathIndex() == 0)) 
                        && (this.downloadStream == null))) {
                byte[] content = this.FileRequest.pf();
                this.contentBytes.F(content);
            }
            // The next steps detach the stream, clear the output file name and restore the saved
            // headers, so the next FileRequest call does not inherit them.
            if ((this.downloadStream != null)) {
                ((DriveRequestBase)(this.FileRequest)).v(null);
            }
            if (((this.GetLocalPathIndex() > 0) 
                        || (this.downloadTempFile.y() > 0))) {
                ((DriveRequestBase)(this.FileRequest)).n("");
            }
            if ((this.transferOffset > 0)) {
                this.FileRequest.r(savedHeaders.p());
            }
            // The temp file now holds the encrypted body. TransformFile decrypts it into the local
            // path, or into contentBytes if no path is set. The temp file is then deleted and its
            // name cleared, so a later download picks a new one.
            if ((this.downloadTempFile.y() > 0)) {
                this.TransformFile(this.downloadTempFile.p(), false, null, 0, null);
                this.DeleteLocalFile(this.downloadTempFile.p());
                this.downloadTempFile.s();
            }
        }
        
        /// <summary>
        /// Requires a non-empty id, throwing 627 otherwise. It fetches that file's entry and
        /// selects it, which also reloads the parents list.
        /// </summary>
        public void UpdateFileById(string fileId) {
            this.agf = 0;
            if ((this.t(fileId) == 0)) {
                throw new DriveException(627, "Resource id not specified.");
            }
            this.FileRequest.GetEntry(fileId);
            this.FetchFilePage(0, true);
        }
        
        /// <summary>
        /// Lists files in mode 0. With files and folders both included and no root restriction, F's
        /// query parameters are sent unchanged. Otherwise they are copied, with any q parameter
        /// replaced by one whose text gains the mimeType and root conditions, or with such a q
        /// parameter added when none exists. Entry 0 of the results is selected afterwards.
        /// </summary>
        public void ListFiles() {
            this.agf = 0;
            if ((!this.IsIncludeFiles() && !this.IsIncludeFolders())) {
                throw new DriveException(605, "The IncludeFiles and IncludeFolders configuration settings should not both be set to false.");
            }
            if (((this.IsIncludeFiles() 
                        && this.IsIncludeFolders()) 
                        && !this.IsListOnlyRootItems())) {
                this.FileRequest.FetchWithQuery(this.F, base.X());
            }
            else {
                ObjectList queryParameters = new ObjectList();
                bool hasQuery = false;
                int index = 0;
                while ((index < this.F.D())) {
                    QueryParameter parameter = ((QueryParameter)(this.F.G(index)));
                    // Parameters that do not compare equal to "q" are copied as they are. The q
                    // parameter is rebuilt below, starting from its existing text.
                    if ((this.t(parameter.u(), "q") != 0)) {
                        queryParameters.Add(parameter);
                    }
                    else {
                        QueryParameter query = new QueryParameter();
                        TextBuilder2 text = new TextBuilder2();
                        query.Q("q");
                        text.A(parameter.p());
                        // Example: with includeFiles false and an existing query text T, the text
                        // becomes "T and mimeType = 'application/vnd.google-apps.folder'", so only
                        // folders are listed. With includeFolders false the operator is !=
                        // instead, so folders are excluded. The includeFiles test comes first, and
                        // the case where both are false was already rejected.
                        if ((this.IsIncludeFiles() == false)) {
                            if ((text.y() > 0)) {
                                text.E(" and mimeType = \'application/vnd.google-apps.folder\'");
                            }
                            else {
                                text.E("mimeType = \'application/vnd.google-apps.folder\'");
                            }
                        }
                        else {
                            if ((this.IsIncludeFolders() == false)) {
                                if ((text.y() > 0)) {
                                    text.E(" and mimeType != \'application/vnd.google-apps.folder\'");
                                }
                                else {
                                    text.E("mimeType != \'application/vnd.google-apps.folder\'");
                                }
                            }
                        }
                        // With listOnlyRootItems true and an empty starting text, the text becomes
                        // just "'root' in parents".
                        if ((this.IsListOnlyRootItems() == true)) {
                            if ((text.y() > 0)) {
                                text.E(" and \'root\' in parents");
                            }
                            else {
                                text.E("\'root\' in parents");
                            }
                        }
                        query.F(text.p());
                        queryParameters.Add(query);
                        hasQuery = true;
                    }
                    index = (index + 1);
                }
                // When F had no q parameter, one is built from the same rules starting from empty
                // text. For example, includeFiles false with listOnlyRootItems true gives
                // "mimeType = 'application/vnd.google-apps.folder' and 'root' in parents".
                if ((hasQuery == false)) {
                    QueryParameter query = new QueryParameter();
                    TextBuilder2 text = new TextBuilder2();
                    query.Q("q");
                    if ((this.IsIncludeFiles() == false)) {
                        text.A("mimeType = \'application/vnd.google-apps.folder\'");
                    }
                    else {
                        if ((this.IsIncludeFolders() == false)) {
                            text.A("mimeType != \'application/vnd.google-apps.folder\'");
                        }
                    }
                    if ((this.IsListOnlyRootItems() == true)) {
                        if ((text.y() > 0)) {
                            text.E(" and \'root\' in parents");
                        }
                        else {
                            text.E("\'root\' in parents");
                        }
                    }
                    query.F(text.p());
                    queryParameters.Add(query);
                }
                this.FileRequest.FetchWithQuery(queryParameters, base.X());
            }
            this.FetchFilePage(0, true);
        }
        
        /// <summary>
        /// Fetches all permissions of the current file in mode 1 and selects entry 0.
        /// PreparePermissionsUrl throws 626 if no file id is set.
        /// </summary>
        public void ClearPermissions() {
            this.PreparePermissionsUrl();
            this.agf = 1;
            this.PermissionRequest.FetchAll();
            this.FetchPermissionPage(0, true);
        }
        
        /// <summary>
        /// Requires a current file id, throwing 626 otherwise, and sends a request to the file's
        /// entry path with "/trash" appended. UntrashFile does the same with "/untrash".
        /// </summary>
        public void TrashFile() {
            if ((this.t(this.GetFileId()) == 0)) {
                throw new DriveException(626, "Resource id not specified.");
            }
            this.agf = 0;
            TextBuilder2 url = new TextBuilder2();
            this.FileRequest.BuildEntryPath(this.GetFileId(), url);
            url.E("/trash");
            this.FileRequest.SetOperation(2);
            this.FileRequest.b(url.p(), 8, 2, "");
        }
        
        public void UntrashFile() {
            if ((this.t(this.GetFileId()) == 0)) {
                throw new DriveException(626, "Resource id not specified.");
            }
            this.agf = 0;
            TextBuilder2 url = new TextBuilder2();
            this.FileRequest.BuildEntryPath(this.GetFileId(), url);
            url.E("/untrash");
            this.FileRequest.SetOperation(2);
            this.FileRequest.b(url.p(), 9, 2, "");
        }
        
        /// <summary>
        /// Updates the current file entry, and its content when a non-empty source exists. The
        /// length comes from GetUploadLength; with encryption, the source is first written to a
        /// temporary encrypted copy and that copy's length is used instead. A non-zero length sends
        /// the metadata to a resumable URL and the body to the returned Location. A zero length
        /// sends metadata only, because SendContent then returns at once.
        /// </summary>
        public void UploadFile() {
            this.agf = 0;
            this.CheckLocalFile();
            this.ClearRawLog();
            this.FileRequest.SetEntryValue("kind", "drive#file", true);
            long length = 0L;
            bool encrypted = false;
            TextBuilder2 encryptedFile = new TextBuilder2();
            // The length is measured only when a local path, content bytes or a stream is present;
            // otherwise it stays 0.
            if ((((this.GetLocalPathIndex() != 0) 
                        || (this.contentBytes.H() != 0)) 
                        || (this.uploadStream != null))) {
                length = this.GetUploadLength();
                // A zero-length source, such as an empty file, also skips encryption and the
                // upload headers.
                if ((length != 0)) {
                    if ((((this.encryptionPassword.y() > 0) 
                                || (this.encryptionKey.y() > 0)) 
                                || (this.encryptionIv.y() > 0))) {
                        encrypted = true;
                        this.LoadEncryptionIv(encryptedFile);
                        this.TransformFile(encryptedFile.p(), true, this.contentBytes.y(), this.contentBytes.H(), this.uploadStream);
                        length = this.GetFileLength(encryptedFile.p());
                    }
                    this.AddUploadHeaders(length);
                }
            }
            TextBuilder2 url = new TextBuilder2();
            // A non-empty fallback URL keeps the plain entry path even when there is content.
            // Otherwise content goes to the upload endpoint, followed by "/" and the file id.
            if ((this.t(this.FileRequest.GetFallbackUrl()) != 0)) {
                this.FileRequest.BuildEntryPath(this.GetFileId(), url);
            }
            else {
                if ((length > 0)) {
                    url.A("https://www.googleapis.com/upload/drive/v2/files");
                    url.E("/");
                    url.E(this.GetFileId());
                }
                else {
                    this.FileRequest.BuildEntryPath(this.GetFileId(), url);
                }
            }
            // Only content uploads get the resumable type and the convert flag. With
            // convertEnabled false, the query part is "?uploadType=resumable&convert=false".
            if ((length > 0)) {
                url.E("?uploadType=resumable");
                if ((this.IsConvertEnabled() == true)) {
                    url.E("&convert=true");
                }
                else {
                    url.E("&convert=false");
                }
            }
            // The parents array is rewritten from the parents list, so the update carries the list
            // as it stands at this point.
            this.WriteParents();
            this.FileRequest.UpdateEntryCore(url.p(), false, this.F, this.agg);
            // CaptureRawLog runs here and again inside SendContent. The raw log of one upload
            // therefore holds both the metadata request and the content request, each between its
            // own markers.
            this.CaptureRawLog();
            this.ReadLocation(this.uploadLocation);
            this.SendContent(length, encryptedFile.p());
            this.FetchFilePage(0, true);
            if ((encrypted == true)) {
                this.DeleteLocalFile(encryptedFile.p());
            }
        }
        
        /// <summary>
        /// Works like AddPermission, but sends the entry with ReplaceEntry and returns nothing.
        /// </summary>
        public void InsertPermission() {
            this.PreparePermissionsUrl();
            this.agf = 1;
            this.PermissionRequest.SetEntryValue("kind", "drive#permission", true);
            this.PermissionRequest.ReplaceEntry(this.F, this.agg);
            this.FetchPermissionPage(0, true);
        }
        
        /// <summary>
        /// Creates a new file named title through a resumable session and returns the new file's
        /// id. Content comes from the local path, contentBytes or the stream, optionally through an
        /// encrypted temp copy. It is sent either whole or in fragmentSize pieces, depending on
        /// chunkedUpload. A source length of 0 sends only the metadata.
        /// </summary>
        public string UploadResumable(string title) {
            this.agf = 0;
            // Only an unencrypted chunked upload from a stream is rejected, with 637. With
            // encryption, the stream is first copied into an encrypted temp file, which the
            // fragment loop reads as a file.
            if (((((this.chunkedUpload 
                        && (this.encryptionPassword.y() == 0)) 
                        && (this.encryptionKey.y() == 0)) 
                        && (this.encryptionIv.y() == 0)) 
                        && (this.uploadStream != null))) {
                throw new DriveException(637, "Resumable uploads are not support with streams.");
            }
            TextBuilder2 savedHeaders = new TextBuilder2();
            TextBuilder2 savedContentType = new TextBuilder2();
            this.CheckLocalFile();
            // The content type and header text are saved before the transfer changes them. Both
            // are restored after a successful transfer, together with clearing the stream and file
            // name used for sending.
            savedContentType.A(((Wj)(this.FileRequest)).G());
            savedHeaders.A(((DriveRequestBase)(this.FileRequest)).p());
            this.ClearRawLog();
            this.FileRequest.SetEntryValue("kind", "drive#file", true);
            this.SetTitle(title);
            bool encrypted = false;
            TextBuilder2 encryptedFile = new TextBuilder2();
            TextBuilder2 url = new TextBuilder2();
            // Encryption applies only when there is content, so a metadata-only call sends just
            // the title and parents.
            if (((this.GetUploadLength() > 0) 
                        && (((this.encryptionPassword.y() > 0) 
                                    || (this.encryptionKey.y() > 0)) 
                                    || (this.encryptionIv.y() > 0)))) {
                encrypted = true;
                this.LoadEncryptionIv(encryptedFile);
                this.TransformFile(encryptedFile.p(), true, this.contentBytes.y(), this.contentBytes.H(), this.uploadStream);
            }
            long length;
            if ((encrypted == true)) {
                length = this.GetFileLength(encryptedFile.p());
            }
            else {
                length = this.GetUploadLength();
            }
            // Parents are written before the session starts, so the new file is created with the
            // current parents list.
            this.WriteParents();
            url.A("https://www.googleapis.com/upload/drive/v2/files");
            url.E("?uploadType=resumable");
            if ((this.IsConvertEnabled() == true)) {
                url.E("&convert=true");
            }
            else {
                url.E("&convert=false");
            }
            try {
                if (this.chunkedUpload) {
                    int timeout = this.FileRequest.pJ();
                    this.FileRequest.gK(0);
                    this.UploadInFragments(encryptedFile.p(), url.p(), length);
                    this.FileRequest.gK(timeout);
                }
                else {
                    this.UploadWhole(encryptedFile.p(), url.p(), length);
                }
            }
            finally {
                if ((encrypted == true)) {
                    this.DeleteLocalFile(encryptedFile.p());
                }
            }
            // Selecting entry 0 makes GetFileId return the id of the file just created.
            this.FetchFilePage(0, true);
            this.FileRequest.Jq(false);
            this.FileRequest.y(null);
            this.FileRequest.D("");
            this.FileRequest.Jd(savedContentType.p());
            this.c(savedHeaders.p());
            string id = this.GetFileId();
            return id;
        }
        
        /// <summary>
        /// A non-null stream replaces the local path. SetLocalPath("") also removes fileExtension
        /// and mimeType from the entry, so a mime type set before choosing the stream is lost, and
        /// AddUploadHeaders then falls back to application/octet-stream.
        /// </summary>
        public void SetUploadStream(IUploadStream stream) {
            this.uploadStream = stream;
            if ((this.uploadStream != null)) {
                this.SetLocalPath("");
            }
        }
        
        /// <summary>
        /// For downloads, a non-null stream replaces the local path in the same way.
        /// </summary>
        public void SetDownloadStream(IUploadStream stream) {
            this.downloadStream = stream;
            if ((this.downloadStream != null)) {
                this.SetLocalPath("");
            }
        }
        
        /// <summary>
        /// Receives the index of a returned row. The current mode decides which request is
        /// positioned on that row and which listener event fires. Rows in modes 2 and 4 are also
        /// collected into changes and children, and mode 1 rows pass their role and type through
        /// ParseRole and ParseType.
        /// </summary>
        public override void ProcessResponse(int index) {
            if ((this.agf == 0)) {
                // Selecting the file row also reloads parents, so the file getters in the event
                // call read that row.
                this.SetFetchPage(index);
                this.OnFileAdded(this.GetFileId(), this.GetFileEtag(), this.GetTitle(), this.GetDescription(), this.GetItemKind(), this.GetFileExtension());
            }
            else {
                if ((this.agf == 3)) {
                    this.ParentRequest.F(index);
                    // Parent rows report the parent id together with its isRoot flag.
                    this.OnFlagChanged(this.ParentRequest.GetEntryValue("id"), this.ParentRequest.IsTrueEntry("isRoot"));
                }
                else {
                    if ((this.agf == 2)) {
                        AuthState change = new AuthState();
                        this.ChangeRequest.F(index);
                        change.SetPrimary(this.ChangeRequest.GetEntryValue("id"));
                        change.SetSecondary(this.ChangeRequest.GetEntryValue("fileId"));
                        change.SetEnabled(this.ChangeRequest.IsTrueEntry("deleted"));
                        this.changes.Add(change);
                        this.OnStatusChanged(change.GetPrimary(), change.GetSecondary(), change.IsEnabled());
                    }
                    else {
                        if ((this.agf == 1)) {
                            this.SetPermissionPosition(index);
                            this.OnPermissionChanged(this.GetPermissionId(), this.GetPermissionEtag(), this.GetPermissionRole(), this.GetPermissionType(), this.GetPermissionValue());
                        }
                        else {
                            if ((this.agf == 4)) {
                                StringPair child = new StringPair();
                                this.ChildRequest.F(index);
                                child.SetFirst(this.ChildRequest.GetEntryValue("id"));
                                child.SetSecond(this.ChildRequest.GetEntryValue("selfLink"));
                                this.children.Add(child);
                                this.OnNameChanged(child.GetFirst(), child.GetSecond());
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// A null or empty path does nothing. Any exception from the delete is swallowed, so a
        /// failed cleanup does not propagate to the caller.
        /// </summary>
        public void DeleteLocalFile(string path) {
            if (((path == null) 
                        || (path.Length == 0))) {
                return;
            }
            try {
                // Deletion goes through LocalFile, so the same path handling applies as when the
                // file was created.
                new LocalFile(path).F();
            }
            catch (System.Exception) {
            }
        }
        
        /// <summary>
        /// Runs the writer over one file in one direction. When decrypting (encrypt false), path is
        /// the source and the local path is the destination, with overwrite honoured; with no local
        /// path the output lands in contentBytes. When encrypting, the source is the stream, else
        /// the content bytes when contentLength is above 0, else the local path, and path is the
        /// destination.
        /// </summary>
        private void TransformFile(string path, bool encrypt, byte[] content, int contentLength, IUploadStream stream) {
            UploadWriter writer = new UploadWriter(null, this.zv);
            if ((encrypt == false)) {
                writer.E(path);
                if ((this.t(this.GetLocalPath()) > 0)) {
                    writer.H(this.IsOverwriteEnabled());
                    writer.F(this.GetLocalPath());
                }
            }
            else {
                if ((stream != null)) {
                    writer.JT(stream);
                    writer.F(path);
                }
                else {
                    // contentLength above 0 selects the in-memory bytes; with an empty
                    // contentBytes the local path is the source instead.
                    if ((contentLength > 0)) {
                        writer.v(content);
                        writer.F(path);
                    }
                    else {
                        writer.E(this.GetLocalPath());
                        writer.F(path);
                    }
                }
            }
            writer.t(this.GetEncryptionMode());
            // A password takes precedence here over the IV and key text, even when those are also
            // set.
            if ((this.encryptionPassword.y() > 0)) {
                writer.Jl(this.GetStoredChunk());
            }
            else {
                // Without a password, the IV and key texts pass through DecodeBytes before the
                // writer receives them.
                TextBuilder2 iv = new TextBuilder2();
                TextBuilder2 key = new TextBuilder2();
                this.DecodeBytes(this.encryptionIv.n(), iv);
                this.DecodeBytes(this.encryptionKey.n(), key);
                writer.l(iv.n());
                writer.J(key.n());
            }
            if ((encrypt == false)) {
                writer.O();
                // With no local path, the decrypted output is copied into contentBytes, so
                // GetContentBytes returns the plaintext after a download.
                if ((this.t(this.GetLocalPath()) == 0)) {
                    this.contentBytes.F(writer.r());
                }
            }
            else {
                writer.v();
            }
            writer.H(false);
        }
        
        /// <summary>
        /// Runs encoded through a DeflateWriter and writes the result into output. A DriveException
        /// during the run is caught inside this method and does not propagate.
        /// </summary>
        private int DecodeBytes(byte[] encoded, TextBuilder2 output) {
            int result = 0;
            DeflateWriter decoder = new DeflateWriter(null, new object());
            decoder.Q(false);
            decoder.B(encoded);
            decoder.A(8);
            try {
                decoder.Q();
            }
            catch (DriveException) {
                output.r(App.Buffers.WH.e);
            }
            output.r(decoder.u());
            return result;
        }
        
        /// <summary>
        /// With both key and IV text set, they are decoded and used as given. Otherwise KeyDeriver
        /// derives them from the password, with byte lengths chosen by encryptionMode: modes 0 and
        /// 9 use a 32-byte key and 16-byte IV; mode 1 uses 56 and 8; mode 3 uses 8 and 8; mode 6
        /// uses 128 and 0; mode 8 uses 24 and 8; modes 2, 4, 5 and 7 use 16 and 8.
        /// </summary>
        private void ResolveKeyAndIv(TextBuilder2 key, TextBuilder2 iv) {
            KeyDeriver deriver = new KeyDeriver();
            byte[] keyBytes = null;
            byte[] ivBytes = null;
            // Only having both values set skips derivation; a key without an IV still goes to the
            // password branch.
            if (((this.encryptionKey.y() > 0) 
                        && (this.encryptionIv.y() > 0))) {
                this.DecodeBytes(this.encryptionKey.n(), key);
                this.DecodeBytes(this.encryptionIv.n(), iv);
            }
            else {
                deriver.p(this.encryptionPassword.p());
                if ((this.encryptionMode == 0)) {
                    keyBytes = new byte[32];
                    ivBytes = new byte[16];
                }
                else {
                    if ((this.encryptionMode == 1)) {
                        keyBytes = new byte[56];
                        ivBytes = new byte[8];
                    }
                    else {
                        if ((this.encryptionMode == 2)) {
                            keyBytes = new byte[16];
                            ivBytes = new byte[8];
                        }
                        else {
                            if ((this.encryptionMode == 3)) {
                                keyBytes = new byte[8];
                                ivBytes = new byte[8];
                            }
                            else {
                                if ((this.encryptionMode == 4)) {
                                    keyBytes = new byte[16];
                                    ivBytes = new byte[8];
                                }
                                else {
                                    if ((this.encryptionMode == 5)) {
                                        keyBytes = new byte[16];
                                        ivBytes = new byte[8];
                                    }
                                    else {
                                        if ((this.encryptionMode == 6)) {
                                            keyBytes = new byte[128];
                                            ivBytes = new byte[0];
                                        }
                                        else {
                                            if ((this.encryptionMode == 7)) {
                                                keyBytes = new byte[16];
                                                ivBytes = new byte[8];
                                            }
                                            else {
                                                if ((this.encryptionMode == 8)) {
                                                    keyBytes = new byte[24];
                                                    ivBytes = new byte[8];
                                                }
                                                else {
                                                    if ((this.encryptionMode == 9)) {
                                                        keyBytes = new byte[32];
                                                        ivBytes = new byte[16];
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
                // Any exception from the derivation, or from copying its output into key and iv,
                // is reported as DriveException 2801.
                try {
                    deriver.R(10, keyBytes, ivBytes, false);
                    key.r(keyBytes);
                    iv.r(ivBytes);
                }
                catch (System.Exception) {
                    throw new DriveException(2801, "Error when get key and iv.");
                }
            }
        }
        
        /// <summary>
        /// Builds the decrypting transform for a stream download. Key and IV come from
        /// ResolveKeyAndIv, and encryptionMode 0 to 9 picks one of ten transform types, each using
        /// CBC mode and PKCS7 padding; mode 7 also passes 64. Any other mode throws 2801.
        /// </summary>
        private ICipherTransform CreateDecryptor() {
            TextBuilder2 key = new TextBuilder2();
            TextBuilder2 iv = new TextBuilder2();
            this.ResolveKeyAndIv(key, iv);
            if ((this.encryptionMode == 0)) {
                return new j(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
            }
            else {
                if ((this.encryptionMode == 1)) {
                    return new ii(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                }
                else {
                    if ((this.encryptionMode == 2)) {
                        return new iW(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                    }
                    else {
                        if ((this.encryptionMode == 3)) {
                            return new @in(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                        }
                        else {
                            if ((this.encryptionMode == 4)) {
                                return new Uf(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                            }
                            else {
                                if ((this.encryptionMode == 5)) {
                                    return new UL(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                                }
                                else {
                                    if ((this.encryptionMode == 6)) {
                                        return new ys(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                                    }
                                    else {
                                        if ((this.encryptionMode == 7)) {
                                            return new yo(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
                                        }
                                        else {
                                            if ((this.encryptionMode == 8)) {
                                                return new yt(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                                            }
                                            else {
                                                if ((this.encryptionMode == 9)) {
                                                    return new yK(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                                                }
                                                else {
                                                    throw new DriveException(2801, "Error when get decryptor.");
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
        
        /// <summary>
        /// Writes into target a file path obtained from a LocalFile made under tempPath. Uploads
        /// and encrypted downloads use this path as their temporary encrypted file.
        /// </summary>
        public void LoadEncryptionIv(TextBuilder2 target) {
            LocalFile file = LocalFile.w(this.tempPath.p());
            string path = file.v();
            file.F();
            target.A(path);
        }
        
        /// <summary>
        /// Handles the named settings this client owns and passes all others to the base class.
        /// When setting.G() is false, the current value is returned as text, with booleans as
        /// "True" or "False". Otherwise the value carried by setting is stored and "" is returned.
        /// RawRequest and RawResponse are read-only, and Interrupt only acts on the read path, by
        /// calling base.n().
        /// </summary>
        protected internal override string GetSetting(RequestContext setting) {
            if (setting.G("PermissionAuthKey")) {
                if (!setting.G()) {
                    return this.GetAuthKey();
                }
            }
            else {
                if (setting.G("PermissionName")) {
                    if (!setting.G()) {
                        return this.GetPermissionName();
                    }
                }
                else {
                    if (setting.G("IncludeFiles")) {
                        if (!setting.G()) {
                            return (this.IsIncludeFiles() + "");
                        }
                        this.SetIncludeFiles(setting.D());
                    }
                    else {
                        if (setting.G("IncludeFolders")) {
                            if (!setting.G()) {
                                return (this.IsIncludeFolders() + "");
                            }
                            this.SetIncludeFolders(setting.D());
                        }
                        else {
                            if (setting.G("ListOnlyRootItems")) {
                                if (!setting.G()) {
                                    return (this.IsListOnlyRootItems() + "");
                                }
                                this.SetListOnlyRootItems(setting.D());
                            }
                            else {
                                if (setting.G("IncludeFolderProperties")) {
                                    if (!setting.G()) {
                                        return (this.includeFolderProperties + "");
                                    }
                                    this.includeFolderProperties = setting.D();
                                }
                                else {
                                    if (setting.G("RawRequest")) {
                                        if ((this.FileRequest.m() == false)) {
                                            // ClearRawLog and CaptureRawLog use the same m()
                                            // check, so the raw text is filled only while it is
                                            // true; otherwise this read throws 631.
                                            throw new DriveException(631, "You must set TransferredRequest to On first.");
                                        }
                                        if (!setting.G()) {
                                            return this.rawRequest.p();
                                        }
                                    }
                                    else {
                                        if (setting.G("RawResponse")) {
                                            if ((this.FileRequest.m() == false)) {
                                                throw new DriveException(631, "You must set TransferredRequest to On first.");
                                            }
                                            if (!setting.G()) {
                                                return this.rawResponse.p();
                                            }
                                        }
                                        else {
                                            if (setting.G("EncryptionKey")) {
                                                if (!setting.G()) {
                                                    return this.GetEncryptionKey();
                                                }
                                                this.SetEncryptionKey(setting.m());
                                            }
                                            else {
                                                if (setting.G("EncryptionIV")) {
                                                    if (!setting.G()) {
                                                        return this.GetEncryptionIv();
                                                    }
                                                    this.SetEncryptionIv(setting.m());
                                                }
                                                else {
                                                    if (setting.G("TempPath")) {
                                                        if (!setting.G()) {
                                                            return this.GetTempPath();
                                                        }
                                                        this.SetTempPath(setting.m());
                                                    }
                                                    else {
                                                        if (setting.G("FragmentSize")) {
                                                            if (!setting.G()) {
                                                                return (this.fragmentSize + "");
                                                            }
                                                            // The new size takes effect at the next fragment
                                                            // loop, where it sets fragmentCount, the starting
                                                            // index and each fragment's length.
                                                            this.fragmentSize = setting.u();
                                                        }
                                                        else {
                                                            if (setting.G("DownloadTempFile")) {
                                                                if (!setting.G()) {
                                                                    return this.downloadTempFile.p();
                                                                }
                                                                this.downloadTempFile.A(setting.m());
                                                            }
                                                            else {
                                                                if (setting.G("Interrupt")) {
                                                                    if (!setting.G()) {
                                                                        base.n();
                                                                        return "";
                                                                    }
                                                                }
                                                                else {
                                                                    return base.GetSetting(setting);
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
            return "";
        }
        
        /// <summary>
        /// Maps the mode to a request: 0 files, 1 permissions, 2 changes, 3 parents, 4 children,
        /// with any other value falling back to FileRequest. Each operation in this class sets agf
        /// before issuing its request.
        /// </summary>
        protected internal override FeedClient GetActiveRequest() {
            if ((this.agf == 0)) {
                return this.FileRequest;
            }
            else {
                if ((this.agf == 1)) {
                    return this.PermissionRequest;
                }
                else {
                    if ((this.agf == 2)) {
                        return this.ChangeRequest;
                    }
                    else {
                        if ((this.agf == 4)) {
                            return this.ChildRequest;
                        }
                        else {
                            if ((this.agf == 3)) {
                                return this.ParentRequest;
                            }
                            else {
                                return this.FileRequest;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Called at the start of each upload, so the raw text holds only that upload's requests.
        /// </summary>
        private void ClearRawLog() {
            if ((this.FileRequest.m() == false)) {
                return;
            }
            this.rawRequest.s();
            this.rawResponse.s();
        }
        
        /// <summary>
        /// Appends rather than replaces, so several requests in one upload build up, each between
        /// its own BEGIN and END markers.
        /// </summary>
        private void CaptureRawLog() {
            if ((this.FileRequest.m() == false)) {
                return;
            }
            this.rawRequest.E("*********BEGIN REQUEST*********\r\n");
            this.FileRequest.E(this.rawRequest);
            this.rawRequest.E("\r\n*********END REQUEST*********\r\n");
            this.rawResponse.E("*********BEGIN RESPONSE*********\r\n");
            this.FileRequest.u(this.rawResponse);
            this.rawResponse.E("\r\n*********END RESPONSE*********\r\n");
        }
        
        /// <summary>
        /// Maps role text to a number: owner gives 2, writer gives 1, and anything else, including
        /// reader or an empty value, gives 0.
        /// </summary>
        private int ParseRole(string role) {
            if ((this.t(role, "owner") == 0)) {
                return 2;
            }
            else {
                if ((this.t(role, "writer") == 0)) {
                    return 1;
                }
                else {
                    return 0;
                }
            }
        }
        
        /// <summary>
        /// The reverse of ParseRole: it writes "reader" for 0 and for any value other than 1 and 2.
        /// </summary>
        private void FormatRole(int role, TextBuilder2 output) {
            if ((role == 2)) {
                output.A("owner");
            }
            else {
                if ((role == 1)) {
                    output.A("writer");
                }
                else {
                    output.A("reader");
                }
            }
        }
        
        /// <summary>
        /// Maps type text: anyone gives 3, domain 2, group 1, and anything else, including user or
        /// empty, 0.
        /// </summary>
        private int ParseType(string type) {
            if ((this.t(type, "anyone") == 0)) {
                return 3;
            }
            else {
                if ((this.t(type, "domain") == 0)) {
                    return 2;
                }
                else {
                    if ((this.t(type, "group") == 0)) {
                        return 1;
                    }
                    else {
                        return 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// The reverse of ParseType, with "user" for 0 and for any value outside 1 to 3.
        /// </summary>
        private void FormatType(int type, TextBuilder2 output) {
            if ((type == 3)) {
                output.A("anyone");
            }
            else {
                if ((type == 2)) {
                    output.A("domain");
                }
                else {
                    if ((type == 1)) {
                        output.A("group");
                    }
                    else {
                        output.A("user");
                    }
                }
            }
        }
        
        /// <summary>
        /// Requires a current file id, throwing 626 otherwise, and points ParentRequest at the
        /// file's entry path followed by "/parents". PreparePermissionsUrl does the same with
        /// "/permissions" for PermissionRequest.
        /// </summary>
        private void PrepareParentsUrl() {
            if ((this.t(this.GetFileId()) == 0)) {
                throw new DriveException(626, "Resource id not specified.");
            }
            TextBuilder2 url = new TextBuilder2();
            this.FileRequest.BuildEntryPath(this.GetFileId(), url);
            url.E("/parents");
            this.ParentRequest.SetBaseUrl(url.p());
        }
        
        private void PreparePermissionsUrl() {
            if ((this.t(this.GetFileId()) == 0)) {
                throw new DriveException(626, "Resource id not specified.");
            }
            TextBuilder2 url = new TextBuilder2();
            this.FileRequest.BuildEntryPath(this.GetFileId(), url);
            url.E("/permissions");
            this.PermissionRequest.SetBaseUrl(url.p());
        }
        
        /// <summary>
        /// When true, reads parents from the ParentRequest rows. When false, reads the current file
        /// entry's parents array, taking each element's id and isRoot children. The list is cleared
        /// first, so a file entry without a parents array leaves it empty.
        /// </summary>
        private void LoadParents(bool fromParentRequest) {
            this.parents.Clear();
            if ((fromParentRequest != false)) {
                int count = ((DriveRequestBase)(this.ParentRequest)).w();
                int index = 0;
                while ((index < count)) {
                    FlaggedText parent = new FlaggedText();
                    this.ParentRequest.F(index);
                    parent.SetText(this.ParentRequest.GetEntryValue("id"));
                    parent.SetActive(this.ParentRequest.IsTrueEntry("isRoot"));
                    this.parents.Add(parent);
                    index = (index + 1);
                }
            }
            else {
                JsonNode list = this.FileRequest.FindEntry("parents");
                if ((list == null)) {
                    return;
                }
                int count = list.GetChildCount();
                int index = 0;
                while ((index < count)) {
                    FlaggedText parent = new FlaggedText();
                    JsonNode node = list.GetChild(index);
                    int fieldCount = node.GetChildCount();
                    int fieldIndex = 0;
                    // Fields other than id and isRoot are ignored, and an element without isRoot
                    // keeps the FlaggedText default.
                    while ((fieldIndex < fieldCount)) {
                        JsonNode field = node.GetChild(fieldIndex);
                        if ((this.t(field.GetName(), "id") == 0)) {
                            parent.SetText(field.GetValue());
                        }
                        else {
                            if ((this.t(field.GetName(), "isRoot") == 0)) {
                                parent.SetActive(field.IsTrueValue());
                            }
                        }
                        fieldIndex = (fieldIndex + 1);
                    }
                    this.parents.Add(parent);
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Replaces the file entry's parents array with one object per list item, each holding kind
        /// "drive#parentReference", the id and isRoot. An empty list produces an empty array, not a
        /// missing entry.
        /// </summary>
        private void WriteParents() {
            JsonNode list = this.FileRequest.FindOrCreateEntry("parents", true);
            list.SetDepth(1);
            list.ClearChildren();
            int count = this.parents.D();
            int index = 0;
            while ((index < count)) {
                FlaggedText parent = ((FlaggedText)(this.parents.G(index)));
                JsonNode node = new JsonNode();
                node.SetDepth(2);
                node.AddStringChild("kind", "drive#parentReference");
                node.AddStringChild("id", parent.GetText());
                node.AddBoolChild("isRoot", parent.IsActive());
                list.AddChild(node);
                index = (index + 1);
            }
        }
        
        /// <summary>
        /// With an empty format, the downloadUrl field is used, even when it is empty; DownloadFile
        /// checks for that. Otherwise the first exportLinks child whose name matches format
        /// supplies the URL. No match, or no exportLinks at all, throws 628.
        /// </summary>
        private void ResolveDownloadUrl(string format, TextBuilder2 url) {
            if ((this.t(format) == 0)) {
                url.A(this.FileRequest.GetEntryValue("downloadUrl"));
            }
            else {
                JsonNode links = this.FileRequest.FindEntry("exportLinks");
                if ((links != null)) {
                    int count = links.GetChildCount();
                    int index = 0;
                    while ((index < count)) {
                        JsonNode link = links.GetChild(index);
                        if ((this.t(link.GetName(), format) == 0)) {
                            url.A(link.GetValue());
                            return;
                        }
                        index = (index + 1);
                    }
                }
                throw new DriveException(628, "Invalid file format.");
            }
        }
        
        /// <summary>
        /// Length of the upload source, checked in the order stream, local path, contentBytes. A
        /// stream IOException or a missing file gives 0, which means metadata only.
        /// </summary>
        private long GetUploadLength() {
            if ((this.uploadStream != null)) {
                try {
                    return this.uploadStream.RR();
                }
                catch (System.IO.IOException) {
                    return 0;
                }
            }
            else {
                // When both content bytes and a local path are set, the local file decides the
                // length, just as SendContent prefers the path over the bytes.
                if (((this.contentBytes.H() != 0) 
                            && (this.GetLocalPathIndex() == 0))) {
                    return this.contentBytes.H();
                }
                else {
                    if ((this.GetLocalPathIndex() != 0)) {
                        LocalFile file = new LocalFile(this.GetLocalPath());
                        if ((file.t() == false)) {
                            return 0;
                        }
                        return file.u();
                    }
                    else {
                        return 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// A set local path that fails the LocalFile check throws 638 before any request is sent.
        /// With no path, nothing is checked.
        /// </summary>
        private void CheckLocalFile() {
            string path = this.GetLocalPath();
            if ((this.t(path) > 0)) {
                LocalFile file = new LocalFile(path);
                if ((file.t() == false)) {
                    throw new DriveException(638, "Cannot open file \"" + 
                            path + "\" for reading.");
                }
            }
        }
        
        /// <summary>
        /// Returns the length of the file at path, or 0 for an empty path or one that fails the
        /// check. It is used for the encrypted temp copy, whose size can differ from its source.
        /// </summary>
        private long GetFileLength(string path) {
            if ((this.t(path) > 0)) {
                LocalFile file = new LocalFile(path);
                if ((file.t() == false)) {
                    return 0;
                }
                return file.u();
            }
            else {
                return 0;
            }
        }
        
        /// <summary>
        /// Extracts the upload session URL from the most recent response headers. "Location:" is 9
        /// characters long, hence position + 9, and the text from there up to the next carriage
        /// return is kept. Without a Location header the result is empty.
        /// </summary>
        private void ReadLocation(TextBuilder2 location) {
            location.A(this.FileRequest.pr());
            int position = location.EE("Location:");
            if ((position == -1)) {
                location.s();
            }
            else {
                location.n((position + 9), location.y());
                location.n(0, location.EF('\r'));
                location.w();
            }
        }
        
        /// <summary>
        /// Builds on the current header text by adding X-Upload-Content-Length, only when
        /// chunkedUpload is on, and X-Upload-Content-Type. An empty mime type is first set to
        /// application/octet-stream on the entry itself, so the metadata sent afterwards carries it
        /// too. Length 2048 with mime type text/plain adds "X-Upload-Content-Length: 2048" and
        /// "X-Upload-Content-Type: text/plain".
        /// </summary>
        private void AddUploadHeaders(long length) {
            TextBuilder2 headers = new TextBuilder2();
            headers.A(((DriveRequestBase)(this.FileRequest)).p());
            if ((this.chunkedUpload == true)) {
                headers.E("X-Upload-Content-Length");
                headers.E(": ");
                headers.D(length);
                headers.E("\r\n");
            }
            headers.E("X-Upload-Content-Type");
            headers.E(": ");
            if ((this.t(this.GetMimeType()) == 0)) {
                this.SetMimeType("application/octet-stream");
            }
            headers.E(this.GetMimeType());
            headers.E("\r\n");
            this.c(headers.p());
        }
        
        /// <summary>
        /// Sends the whole body in one request to uploadLocation. A zero length returns at once,
        /// which is how metadata-only updates skip the content step. Sources are tried in this
        /// order: encrypted copy, local path, content bytes, stream. Afterwards the saved content
        /// type and headers are restored, and the stream and file name are cleared.
        /// </summary>
        private void SendContent(long length, string encryptedPath) {
            if ((length == 0)) {
                return;
            }
            TextBuilder2 savedHeaders = new TextBuilder2();
            TextBuilder2 savedContentType = new TextBuilder2();
            savedContentType.A(((Wj)(this.FileRequest)).G());
            savedHeaders.A(((DriveRequestBase)(this.FileRequest)).p());
            // A 1000-byte body gets "Content-Length: 1000" and "Content-Range: bytes 0-999/1000".
            this.SetRangeHeaders(length, length, 0, (length - 1));
            if ((this.t(encryptedPath) > 0)) {
                this.FileRequest.D(encryptedPath);
                this.FileRequest.b(this.uploadLocation.p(), 4, 5, "");
            }
            else {
                if ((this.GetLocalPathIndex() > 0)) {
                    this.FileRequest.D(this.GetLocalPath());
                    this.FileRequest.b(this.uploadLocation.p(), 4, 5, "");
                }
                else {
                    if ((this.contentBytes.H() > 0)) {
                        this.FileRequest.C(this.uploadLocation.p(), 4, 5, this.contentBytes.y());
                    }
                    else {
                        if ((this.uploadStream != null)) {
                            this.FileRequest.y(this.uploadStream);
                            this.FileRequest.b(this.uploadLocation.p(), 4, 5, "");
                        }
                    }
                }
            }
            this.CaptureRawLog();
            this.FileRequest.Jq(false);
            this.FileRequest.y(null);
            this.FileRequest.D("");
            this.FileRequest.Jd(savedContentType.p());
            this.c(savedHeaders.p());
        }
        
        /// <summary>
        /// Passes a Content-Length and Content-Range pair to FileRequest.r. For example, total
        /// 25000, length 10000, first 10000 and last 19999 give "Content-Range: bytes
        /// 10000-19999/25000". It also sets the request content type to the entry's mime type and
        /// applies sendChunked.
        /// </summary>
        private void SetRangeHeaders(long total, long contentLength, long first, long last) {
            TextBuilder2 headers = new TextBuilder2();
            headers.E("Content-Length: ");
            headers.D(contentLength);
            headers.E("\r\n");
            headers.E("Content-Range: bytes ");
            headers.D(first);
            headers.X('-');
            headers.D(last);
            headers.X('/');
            headers.D(total);
            headers.E("\r\n");
            this.FileRequest.r(headers.p());
            this.FileRequest.Jd(this.GetMimeType());
            this.FileRequest.Jq(this.sendChunked);
        }
        
        /// <summary>
        /// Sends the body in fragmentSize pieces. A fresh upload (offset 0 or less) starts a
        /// session first; a resumed one reuses uploadLocation and seeks the file stream to
        /// transferOffset. A failure closes the stream and rethrows, leaving transferOffset as it
        /// was. The counters return to 0 once the loop ends.
        /// </summary>
        private void UploadInFragments(string encryptedPath, string url, long length) {
            if ((length == 0)) {
                return;
            }
            if ((this.transferOffset <= 0)) {
                this.StartUploadSession(url, length);
            }
            LocalFileStream stream = null;
            // A file stream is opened only for the encrypted copy or a local path, with the
            // encrypted copy preferred. In-memory sources read from contentBytes in UploadFragment
            // instead.
            if (((this.GetLocalPathIndex() > 0) 
                        || (this.t(encryptedPath) > 0))) {
                string source;
                if ((this.t(encryptedPath) > 0)) {
                    source = encryptedPath;
                }
                else {
                    source = this.GetLocalPath();
                }
                LocalFile file = new LocalFile(source);
                if ((file.t() == false)) {
                    throw new DriveException(638, "Cannot open file \"" + source + "\" for reading.");
                }
                try {
                    stream = new LocalFileStream(source);
                    if ((this.transferOffset > 0)) {
                        stream.RW(this.transferOffset);
                    }
                }
                catch (System.Exception) {
                    throw new DriveException(638, "Cannot open file \"" + source + "\" for reading.");
                }
            }
            // Ceiling division: a 26214400-byte body with 10485760-byte fragments gives 2 full
            // fragments plus 1 partial one, so fragmentCount is 3. An exact multiple adds nothing
            // for the remainder.
            this.fragmentCount = (((int)((length / this.fragmentSize))) + (((length % this.fragmentSize) != 0) ? 1 : 0));
            // Resuming at offset 20971520 with 10485760-byte fragments starts the index at 2.
            this.fragmentIndex = ((int)((this.transferOffset / this.fragmentSize)));
            for (; (this.transferOffset < length); ) {
                try {
                    this.UploadFragment(stream, length, encryptedPath);
                }
                catch (DriveException) {
                    // The stream is closed before rethrowing; an IOException from the close is
                    // ignored so that the original DriveException propagates.
                    if ((stream != null)) {
                        try {
                            stream.RP();
                        }
                        catch (System.IO.IOException) {
                        }
                    }
                    throw;
                }
                this.fragmentIndex = (this.fragmentIndex + 1);
                bool[] cancel = new bool[] {
                        false};
                this.ReportProgress(this.fragmentIndex, this.fragmentCount, cancel);
                // Cancellation stops only uploads from a local path, closing the stream and
                // throwing 640.
                if ((cancel[0] == true)) {
                    if ((this.GetLocalPathIndex() > 0)) {
                        try {
                            stream.RP();
                        }
                        catch (System.IO.IOException) {
                        }
                        throw new DriveException(640, "Upload was aborted by user.");
                    }
                }
            }
            this.transferOffset = 0;
            this.fragmentIndex = 0;
            this.fragmentCount = 0;
            // A failure to close the stream after a complete upload is reported as error 638.
            if ((stream != null)) {
                try {
                    stream.RP();
                }
                catch (System.IO.IOException error) {
                    throw new DriveException(638, "Error when closing file: " + DriveException.p(error));
                }
            }
        }
        
        private void UploadWhole(string encryptedPath, string url, long length) {
            this.StartUploadSession(url, length);
            this.SendContent(length, encryptedPath);
        }
        
        private void StartUploadSession(string url, long length) {
            this.AddUploadHeaders(length);
            this.FileRequest.AddEntryCore(url, this.F, this.agg);
            this.CaptureRawLog();
            this.ReadLocation(this.uploadLocation);
        }
        
        /// <summary>
        /// The fragment length is the smaller of fragmentSize and the bytes left; at offset
        /// 20971520 of a 26214400-byte body with 10485760-byte fragments it is 5242880. A failed
        /// send is swallowed when ReadResumeOffset finds a 308 status with a Range header, which
        /// moves transferOffset for the next pass of the loop. Any other failure is rethrown.
        /// </summary>
        private void UploadFragment(LocalFileStream stream, long length, string encryptedPath) {
            int size = ((int)((((length - this.transferOffset) 
                            > this.fragmentSize) ? this.fragmentSize : (length - this.transferOffset))));
            ByteBuffer fragment = new ByteBuffer();
            int remaining = size;
            if (((this.GetLocalPathIndex() > 0) 
                        || (this.t(encryptedPath) > 0))) {
                // Each pass allocates a buffer of the full fragment size and appends only the
                // bytes actually read, so further passes make up for short reads.
                for (; (remaining > 0); ) {
                    byte[] buffer = new byte[size];
                    int read = 0;
                    try {
                        read = stream.N(buffer, 0, buffer.Length);
                    }
                    catch (System.IO.IOException error) {
                        throw new DriveException(639, "Error when reading file: " + 
                                DriveException.p(error));
                    }
                    fragment.X(buffer, read);
                    remaining = (remaining - read);
                }
            }
            else {
                fragment.m(this.contentBytes.u(((int)(this.transferOffset))), size);
            }
            // The last byte index is the offset plus the fragment length minus one; offset
            // 10485760 with 5242880 bytes of a 26214400-byte body gives "bytes
            // 10485760-15728639/26214400".
            this.SetRangeHeaders(length, size, this.transferOffset, (this.transferOffset + (fragment.H() - 1)));
            try {
                this.FileRequest.o(this.uploadLocation.p(), 4, 5, fragment.y(), fragment.H());
                this.transferOffset = length;
            }
            catch (DriveException) {
                if ((this.ReadResumeOffset() > 0)) {
                    throw;
                }
            }
            this.CaptureRawLog();
        }
        
        /// <summary>
        /// When the status text contains "308" and the headers contain "Range:", sets
        /// transferOffset to one past the last byte received and returns 0. Otherwise it returns
        /// 605 and leaves transferOffset unchanged. "Range:" is 6 characters, hence position + 6.
        /// For "Range: bytes=0-10485759", the text after "-" up to the carriage return is 10485759,
        /// so transferOffset becomes 10485760.
        /// </summary>
        private int ReadResumeOffset() {
            TextBuilder2 headers = new TextBuilder2();
            TextBuilder2 status = new TextBuilder2();
            status.A(this.FileRequest.pc());
            if ((status.EE("308") > 0)) {
                headers.A(this.FileRequest.pr());
                int position = headers.EE("Range:");
                if ((position > 0)) {
                    headers.n((position + 6), headers.y());
                    position = headers.EE("-");
                    if ((position > 0)) {
                        headers.n((position + 1), headers.EF('\r'));
                        this.transferOffset = (headers.t() + 1);
                        return 0;
                    }
                }
            }
            return 605;
        }
        
        /// <summary>
        /// An empty path removes both fileExtension and mimeType. A path containing a dot sets the
        /// fileExtension entry from the path and picks the mime type by testing suffixes, written
        /// in upper case, in the order below, so "report.pdf" gives application/pdf. A path without
        /// a dot removes fileExtension and leaves the mime type as it was.
        /// </summary>
        private void DetectMimeType() {
            TextBuilder2 name;
            if ((this.localPath.p() == 0)) {
                this.FileRequest.RemoveEntry("fileExtension");
                this.FileRequest.RemoveEntry("mimeType");
                return;
            }
            name = new TextBuilder2();
            name.A(this.localPath.y());
            int dot = name.Et('.');
            if ((dot != -1)) {
                name.n(0, dot);
                name.A(this.localPath.y());
                name.B((dot + 1));
                this.FileRequest.SetEntryValue("fileExtension", name.p(), true);
                name.A(this.localPath.y());
                name.D();
                if ((name.z(".CSV") == true)) {
                    this.SetMimeType("text/csv");
                }
                else {
                    if ((name.z(".TSV") == true)) {
                        this.SetMimeType("text/tab-separated-values");
                    }
                    else {
                        if ((name.z(".TAB") == true)) {
                            this.SetMimeType("text/tab-separated-values");
                        }
                        else {
                            if ((name.z(".HTML") == true)) {
                                this.SetMimeType("text/html");
                            }
                            else {
                                if ((name.z(".HTM") == true)) {
                                    this.SetMimeType("text/html");
                                }
                                else {
                                    if ((name.z(".DOC") == true)) {
                                        this.SetMimeType("application/msword");
                                    }
                                    else {
                                        if ((name.z(".DOCX") == true)) {
                                            this.SetMimeType("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                                        }
                                        else {
                                            if ((name.z(".ODS") == true)) {
                                                this.SetMimeType("application/x-vnd.oasis.opendocument.spreadsheet");
                                            }
                                            else {
                                                if ((name.z(".ODT") == true)) {
                                                    this.SetMimeType("application/vnd.oasis.opendocument.text");
                                                }
                                                else {
                                                    if ((name.z(".RTF") == true)) {
                                                        this.SetMimeType("application/rtf");
                                                    }
                                                    else {
                                                        if ((name.z(".SXW") == true)) {
                                                            this.SetMimeType("application/vnd.sun.xml.writer");
                                                        }
                                                        else {
                                                            if ((name.z(".TXT") == true)) {
                                                                this.SetMimeType("text/plain");
                                                            }
                                                            else {
                                                                if ((name.z(".XLS") == true)) {
                                                                    this.SetMimeType("application/vnd.ms-excel");
                                                                }
                                                                else {
                                                                    if ((name.z(".XLSX") == true)) {
                                                                        this.SetMimeType("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                                                                    }
                                                                    else {
                                                                        if ((name.z(".PDF") == true)) {
                                                                            this.SetMimeType("application/pdf");
                                                                        }
                                                                        else {
                                                                            if ((name.z(".PPT") == true)) {
                                                                                this.SetMimeType("application/vnd.ms-powerpoint");
                                                                            }
                                                                            else {
                                                                                if ((name.z(".PPS") == true)) {
                                                                                    this.SetMimeType("application/vnd.ms-powerpoint");
                                                                                }
                                                                                else {
                                                                                    if ((name.z(".PPTX") == true)) {
                                                                                        this.SetMimeType("application/vnd.openxmlformats-officedocument.presentationml.presentation");
                                                                                    }
                                                                                    else {
                                                                                        if ((name.z(".WMF") == true)) {
                                                                                            this.SetMimeType("image/x-wmf");
                                                                                        }
                                                                                        else {
                                                                                            if ((name.z(".PNG") == true)) {
                                                                                                this.SetMimeType("image/png");
                                                                                            }
                                                                                            else {
                                                                                                if ((name.z(".GIF") == true)) {
                                                                                                    this.SetMimeType("image/gif");
                                                                                                }
                                                                                                else {
                                                                                                    if ((name.z(".JPG") == true)) {
                                                                                                        this.SetMimeType("image/jpeg");
                                                                                                    }
                                                                                                    else {
                                                                                                        if ((name.z(".JPEG") == true)) {
                                                                                                            this.SetMimeType("image/jpeg");
                                                                                                        }
                                                                                                        else {
                                                                                                            if ((name.z(".BMP") == true)) {
                                                                                                                this.SetMimeType("image/bmp");
                                                                                                            }
                                                                                                            else {
                                                                                                                // Any suffix not listed lands here, so a local file
                                                                                                                // whose name has a dot always gets a mime type, for
                                                                                                                // example "notes.md" gives application/octet-stream.
                                                                                                                this.SetMimeType("application/octet-stream");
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
            else {
                this.FileRequest.RemoveEntry("fileExtension");
            }
        }
    }
}
