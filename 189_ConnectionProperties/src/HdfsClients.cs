/*
 * Provides two remote file clients that turn path-based calls into service requests.
 * HdfsFileSystem maps slash-separated paths to resource ids through two parallel lists kept in
 * step as a cache. It resolves unknown paths one parent at a time by listing each folder's
 * children. WebHdfsClient builds per-operation URLs from a base path, sends them, and reads JSON
 * replies into FileStatus objects. Uploads first obtain a data-node location, then write the body
 * to it. HadoopDfsClient layers event-sink wiring, timestamp formatting and thin method aliases on
 * top of WebHdfsClient.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Data.SqlTypes;
namespace ConnectionProperties {
/// <summary>
/// Keeps the invariant that cachedPaths[i] and cachedIds[i] describe the same entry: every add and
/// remove touches both lists at the same index. An empty cache is rebuilt from the root on first
/// use, so resolution always starts from a known "/" entry.
/// </summary>
internal sealed class HdfsFileSystem : DriveResourceClient {
        private IEventSink eventSink;
        public bool Probing;
        private StringList cachedIds = new StringList();
        private StringList cachedPaths = new StringList();
        /// <summary>
        /// Probing starts false and is raised only for the duration of EnsureLoaded's lookup.
        /// </summary>
        public HdfsFileSystem(object owner, object settings, IEventSink sink) : base(owner, settings) {
            eventSink = sink;
            Probing = false;
        }
        /// <summary>
        /// Events are dropped when no sink was supplied.
        /// </summary>
        protected internal override void ForwardEvent(FileEvent fileEvent) {
            if (eventSink != null) {
                eventSink.Notify(fileEvent);
            }
        }
        /// <summary>
        /// Seeds the cache with a single entry, mapping "/" to the id that UpdateMetadata returns
        /// for "root". Any earlier entries are discarded first, so ids from a previous session
        /// cannot linger.
        /// </summary>
        private void InitializeCache() {
            cachedIds.Clear();
            cachedPaths.Clear();
            DriveFile root = new DriveFile();
            UpdateMetadata("root", "id", root);
            cachedIds.Add(root.GetId());
            cachedPaths.Add("/");
        }
        /// <summary>
        /// The first id recorded for a path wins; later calls for an already cached path are
        /// ignored rather than overwriting it.
        /// </summary>
        private void CachePath(string path, string id) {
            if (cachedPaths.IndexOf(path) < 0) {
                cachedPaths.Add(path);
                cachedIds.Add(id);
            }
        }
        /// <summary>
        /// With recursive set, every entry whose path text begins with the given path is dropped. i
        /// is decremented after each removal so the element shifted into slot i is still checked.
        /// </summary>
        private void RemoveCachedPath(string path, bool recursive) {
            if (recursive) {
                TextBuilder entry = new TextBuilder();
                for (int i = 0; i < cachedPaths.Count(); i++) {
                    entry.Set(cachedPaths.Get(i));
                    if (entry.StartsWith(path)) {
                        cachedPaths.RemoveAt(i);
                        cachedIds.RemoveAt(i);
                        i--;
                    }
                }
            } else {
                int index = cachedPaths.IndexOf(path);
                if (index > -1) {
                    cachedPaths.RemoveAt(index);
                    cachedIds.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// An empty path is treated as the root "/". If the path is not cached, id is left
        /// unchanged, which callers rely on as the "not found yet" signal.
        /// </summary>
        private void LookupCachedId(string path, TextBuilder id) {
            if (TextLength(path) == 0) {
                path = "/";
            }
            int index = cachedPaths.IndexOf(path);
            if (index > -1) {
                id.Set(cachedIds.Get(index));
            }
        }
        /// <summary>
        /// Resolves by recursion. It looks the path up in the cache, and on a miss it resolves the
        /// parent, lists the parent's children with a "'&lt;parentId&gt;' in parents" filter, and
        /// caches every child seen. For example, "/a/b" with only "/" cached resolves "/a" first,
        /// listing the root, then lists "/a" to find "b". If the parent resolves but no child
        /// matches, id is cleared and error 604 is thrown.
        /// </summary>
        private void ResolveId(string path, TextBuilder id, bool reload) {
            // reload forces a fresh cache; the recursive parent calls pass false so the cache is
            // rebuilt at most once per top-level lookup.
            if (reload || cachedPaths.Count() == 0) {
                InitializeCache();
            }
            LookupCachedId(path, id);
            if (id.GetLength() == 0) {
                TextBuilder parent = new TextBuilder();
                TextBuilder name = new TextBuilder();
                TextBuilder entry = new TextBuilder();
                ParameterizedRequest.SplitPath(path, parent, name, false);
                // When the parent cannot be resolved, id stays empty and the method returns
                // without throwing.
                ResolveId(parent.ToString(), id, false);
                if (id.GetLength() > 0) {
                    TextBuilder filter = new TextBuilder();
                    GetElementName().Clear();
                    filter.Append('\'');
                    filter.Append(id.ToString());
                    filter.Append("' in parents");
                    AddQueryFilter("q", filter.ToString());
                    bool found = false;
                    // Pages are fetched until no next-page token remains. A match only ends the
                    // scan of the current page, so later pages are still read and cached.
                    do {
                        GetText();
                        for (int i = 0; i < GetResources().Count; i++) {
                            DriveFile file = (DriveFile)GetResources()[i];
                            entry.Set(parent.ToString());
                            entry.Append('/');
                            entry.Append(file.GetName());
                            CachePath(entry.ToString(), file.GetId());
                            // Matching compares the rebuilt parent + "/" + name against the
                            // requested path text exactly.
                            if (entry.EqualsText(path)) {
                                id.Set(file.GetId());
                                found = true;
                                break;
                            }
                        }
                    } while (TextLength(GetNextPageToken()) > 0);
                    if (!found) {
                        id.Clear();
                        TextBuilder message = new TextBuilder();
                        message.Set("File not found: ");
                        message.Append(path);
                        throw new EdiException(604, message.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the resource behind the path and forgets only that exact cache entry. Paths
        /// cached beneath it are left in place.
        /// </summary>
        public void TrashResource(string path) {
            TextBuilder id = new TextBuilder();
            ResolveId(path, id, false);
            if (id.GetLength() > 0) {
                DeleteResource(id.ToString());
                RemoveCachedPath(path, false);
            }
        }
        public void Open(string path) {
            TextBuilder id = new TextBuilder();
            ResolveId(path, id, false);
            if (id.GetLength() > 0) {
                AppendPath(id.ToString(), "");
            }
        }
        /// <summary>
        /// ResolveId clears id before throwing 604, so a missing file yields false here rather than
        /// an exception.
        /// </summary>
        public bool Exists(string path) {
            TextBuilder id = new TextBuilder();
            try {
                ResolveId(path, id, false);
            } catch (EdiException) {
            }
            return id.GetLength() > 0;
        }
        /// <summary>
        /// Probing is reset in finally so a failed lookup cannot leave it set. The listing loop
        /// afterwards only drives paging and does not read the results here.
        /// </summary>
        public void EnsureLoaded(string path) {
            TextBuilder id = new TextBuilder();
            try {
                Probing = true;
                ResolveId(path, id, false);
            } finally {
                Probing = false;
            }
            if (id.GetLength() > 0) {
                TextBuilder filter = new TextBuilder();
                GetElementName().Clear();
                filter.Append('\'');
                filter.Append(id.ToString());
                filter.Append("' in parents");
                AddQueryFilter("q", filter.ToString());
                do {
                    GetText();
                } while (TextLength(GetNextPageToken()) > 0);
            }
        }
        /// <summary>
        /// Creates a folder named folderName under the resolved path. It fetches the folder's full
        /// metadata ("*") so the cache key uses the server-reported name and id.
        /// </summary>
        public void Copy(string path, string folderName) {
            TextBuilder parentId = new TextBuilder();
            ResolveId(path, parentId, false);
            if (parentId.GetLength() > 0) {
                DriveFile folder = new DriveFile();
                TextBuilder entry = new TextBuilder();
                string folderId = CreateFolder(folderName, parentId.ToString());
                UpdateMetadata(folderId, "*", folder);
                entry.Set(path);
                entry.Append('/');
                entry.Append(folder.GetName());
                CachePath(entry.ToString(), folder.GetId());
            }
        }
        /// <summary>
        /// Unlike TrashResource, this also drops every cached path that starts with the given path.
        /// </summary>
        public void FindResource(string path) {
            TextBuilder id = new TextBuilder();
            ResolveId(path, id, false);
            if (id.GetLength() > 0) {
                DeleteResource(id.ToString());
                RemoveCachedPath(path, true);
            }
        }
        /// <summary>
        /// Loads full metadata, sets the new name, and places the file as the single resource
        /// before calling the base operation with its id. The old cache entry is then replaced by
        /// "&lt;parent&gt;/&lt;newName&gt;". For example, "/docs/a.txt" renamed to "b.txt" is
        /// cached as "/docs/b.txt".
        /// </summary>
        public void Rename(string path, string newName) {
            TextBuilder id = new TextBuilder();
            ResolveId(path, id, false);
            if (id.GetLength() > 0) {
                DriveFile file = new DriveFile();
                TextBuilder parent = new TextBuilder();
                TextBuilder name = new TextBuilder();
                UpdateMetadata(id.ToString(), "*", file);
                file.SetName(newName);
                GetResources().Clear();
                GetResources().Add(file);
                base.TrashResource(file.GetId());
                RemoveCachedPath(path, false);
                ParameterizedRequest.SplitPath(path, parent, name, false);
                parent.Append('/');
                parent.Append(file.GetName());
                CachePath(parent.ToString(), file.GetId());
            }
        }
        /// <summary>
        /// Configures resumable upload with 5242880-byte (5 × 1024 × 1024) chunks before resolving
        /// the folder. The target folder is passed as the only resource in the list, and the list
        /// is cleared again afterwards.
        /// </summary>
        public void Upload(string folderPath, string localFile) {
            TextBuilder folderId = new TextBuilder();
            SetResumableUpload(true);
            SetChunkSize(5242880);
            ResolveId(folderPath, folderId, false);
            if (folderId.GetLength() > 0) {
                DriveFile folder = new DriveFile();
                DriveFile uploaded = new DriveFile();
                TextBuilder entry = new TextBuilder();
                GetResources().Clear();
                folder.SetId(folderId.ToString());
                GetResources().Add(folder);
                string uploadedId = RenameResource(localFile, "");
                GetResources().Clear();
                // Metadata is re-read so the cached path uses the stored name rather than the
                // local file name.
                UpdateMetadata(uploadedId, "*", uploaded);
                entry.Set(folderPath);
                entry.Append('/');
                entry.Append(uploaded.GetName());
                CachePath(entry.ToString(), uploaded.GetId());
            }
        }
        /// <summary>
        /// Resolves the source id and the target's parent folder id, then copies under the last
        /// path segment of targetPath. The parent is prefixed with "/" before lookup. If the parent
        /// does not resolve, targetId stays empty and is passed as such.
        /// </summary>
        public void WriteNamedString(string sourcePath, string targetPath) {
            TextBuilder sourceId = new TextBuilder();
            TextBuilder targetId = new TextBuilder();
            ResolveId(sourcePath, sourceId, false);
            if (sourceId.GetLength() > 0) {
                TextBuilder parent = new TextBuilder();
                TextBuilder name = new TextBuilder();
                ParameterizedRequest.SplitPath(targetPath, parent, name, false);
                parent.Format("/%s", new object[] { parent.ToString() });
                ResolveId(parent.ToString(), targetId, false);
                CopyResource(sourceId.ToString(), name.ToString(), targetId.ToString());
            }
        }
    }
}
namespace ConnectionProperties {
/// <summary>
/// Request state (query parameters, redirect flag, transfer mode) is shared across calls. Each
/// operation must build its URL through BuildOperationUrl before sending. The redirected flag
/// decides whether BuildRequestUrl appends query parameters, and EndWrite always clears it.
/// </summary>
internal class WebHdfsClient : JsonPathNode, IStatWriter, IValueWriter, IBlockWriter {
        /// <summary>
        /// Holds 0–5, enforced by SetAuthMechanism. ApplyAuthMechanism maps it onto the base auth
        /// scheme.
        /// </summary>
        private int authMechanism;
        /// <summary>
        /// -1 means no "length" parameter is sent on download.
        /// </summary>
        private long downloadLength;
        private bool recursiveDelete;
        private bool redirected;
        private StateTracker stateTracker = new StateTracker();
        private NodeList customParams = new NodeList();
        private NodeList fileStatuses = new NodeList();
        private TextBuilder createPermission = new TextBuilder();
        private TextBuilder delegationToken = new TextBuilder();
        private TextBuilder password = new TextBuilder();
        private TextBuilder basePath = new TextBuilder();
        private TextBuilder userName = new TextBuilder();
        private FileContent fileContent = new FileContent();
        /// <summary>
        /// Set only when the owner implements IStatWriter; otherwise WriteStats does nothing.
        /// </summary>
        private IStatWriter statWriter = null;
        public WebHdfsClient(object owner, object settings) : base(owner, settings) {
            if (owner is IStatWriter) {
                statWriter = (IStatWriter)owner;
            }
            ClearState();
        }
        /// <summary>
        /// Restores defaults: auth mechanism 0 with scheme 3, recursive deletes on, no download
        /// length limit, and empty credentials, base path, content and status list.
        /// </summary>
        private void ClearState() {
            redirected = false;
            authMechanism = 0;
            downloadLength = -1L;
            recursiveDelete = true;
            SetAuthScheme(3);
            createPermission.Clear();
            stateTracker.Reset();
            delegationToken.Clear();
            password.Clear();
            basePath.Clear();
            userName.Clear();
            fileContent.Clear();
            customParams.Clear();
            fileStatuses.Clear();
        }
        /// <summary>
        /// Each credential setter reapplies the auth mechanism only when the stored value actually
        /// changes.
        /// </summary>
        public void SetDelegationToken(string token) {
            if (!delegationToken.EqualsText(token)) {
                delegationToken.Set(token);
                ApplyAuthMechanism();
            }
        }
        public override int GetAuthMechanism() {
            return authMechanism;
        }
        public void SetAuthMechanism(int mechanism) {
            if (mechanism < 0 || mechanism > 5) {
                throw new EdiException(202, "AuthMechanism must be set to 0, 1, 2, 3, 4, or 5.");
            }
            if (authMechanism != mechanism) {
                authMechanism = mechanism;
                ApplyAuthMechanism();
            }
        }
        public void SetPassword(string value) {
            if (!password.EqualsText(value)) {
                password.Set(value);
                ApplyAuthMechanism();
            }
        }
        public NodeList GetFileStatuses() {
            return fileStatuses;
        }
        /// <summary>
        /// A trailing "/" is stripped so BuildOperationUrl can add its own separator. For example,
        /// "/webhdfs/v1/" is stored as "/webhdfs/v1".
        /// </summary>
        public void SetBasePath(string path) {
            basePath.Set(path);
            if (basePath.GetLength() > 0) {
                if (basePath.EndsWith("/")) {
                    basePath.Slice(0, basePath.GetLength() - 1);
                }
                if (!basePath.Contains("")) {
                    basePath.Append("");
                }
            }
        }
        public void SetUserName(string name) {
            if (!userName.EqualsText(name)) {
                userName.Set(name);
                ApplyAuthMechanism();
            }
        }
        public override void ResetAll() {
            base.ResetAll();
            ClearState();
        }
        /// <summary>
        /// Handles three settings locally and forwards the rest to the base class. Setting a value
        /// returns "". HomeDir is query-only and issues a GETHOMEDIRECTORY request each time it is
        /// read.
        /// </summary>
        protected internal override string ResolveSetting(ChannelRequest setting) {
            if (setting.IsNamed("CreatePermission")) {
                if (setting.IsQuery()) {
                    return createPermission.ToString();
                }
                createPermission.Set(setting.GetValue());
            } else if (setting.IsNamed("HomeDir") && setting.IsQuery()) {
                ReadHomeDirectory(workPath);
                return workPath.ToString();
            } else if (setting.IsNamed("RecursiveDelete")) {
                if (setting.IsQuery()) {
                    return recursiveDelete ? "True" : "False";
                }
                recursiveDelete = setting.GetBool();
            } else {
                return base.ResolveSetting(setting);
            }
            return "";
        }
        /// <summary>
        /// The recursive flag comes from the RecursiveDelete setting, which defaults to true.
        /// </summary>
        public void Delete(string path) {
            RequireArgument(path, "Path must be specified when calling this method.", true);
            TextBuilder url = new TextBuilder();
            BuildOperationUrl("DELETE", path, url);
            AddParam("recursive", recursiveDelete ? "true" : "false");
            SendRequest(url.ToString(), 6, "");
        }
        /// <summary>
        /// Refuses folders (kind 1) with error 607 before downloading. The status comes from the
        /// listed cache when present, otherwise from a server request.
        /// </summary>
        public void HasName(string filePath) {
            RequireArgument(filePath, "FilePath must be specified when calling this method.", true);
            FileStatus status = new FileStatus();
            GetFileStatus(filePath, status);
            if (status.GetKind() == 1) {
                throw new EdiException(607, "The specified resource is a folder and cannot be downloaded");
            }
            DownloadFile(filePath);
        }
        /// <summary>
        /// The status list is cleared only after the request is sent, so a failed request leaves
        /// the previous listing intact.
        /// </summary>
        public void ListStatus(string path) {
            TextBuilder url = new TextBuilder();
            BuildOperationUrl("LISTSTATUS", path, url);
            SendRequest(url.ToString(), 1, "");
            fileStatuses.Clear();
            ReadFileStatuses(path);
        }
        /// <summary>
        /// The returned path is the normalized one, such as "x/" becoming "/x". The server must
        /// reply with boolean true or error 600 is thrown.
        /// </summary>
        public string CreateDirectory(string path) {
            RequireArgument(path, "NewDirPath must be specified when calling this method.", true);
            NormalizePath(path, workPath);
            TextBuilder url = new TextBuilder();
            BuildOperationUrl("MKDIRS", workPath.ToString(), url);
            AddParamIfSet("permission", createPermission.ToString());
            SendRequest(url.ToString(), 5, "");
            CheckBooleanResult();
            return workPath.ToString();
        }
        public void Rename(string fromPath, string toPath) {
            RequireArgument(fromPath, "FromPath must be specified when calling this method.", true);
            RequireArgument(toPath, "ToPath must be specified when calling this method.", true);
            TextBuilder url = new TextBuilder();
            BuildOperationUrl("RENAME", fromPath, url);
            AddParam("destination", toPath);
            SendRequest(url.ToString(), 5, "");
            CheckBooleanResult();
        }
        /// <summary>
        /// Creates the file by uploading the current content with overwrite semantics taken from
        /// the CREATE branch. Buffering through a temp file is allowed.
        /// </summary>
        public string CreateFile(string path) {
            RequireArgument(path, "NewFilePath must be specified when calling this method.", true);
            NormalizePath(path, workPath);
            UploadFile(workPath.ToString(), false, true);
            return workPath.ToString();
        }
        /// <summary>
        /// Joins the base path and the path with a "/" when the path lacks one, then
        /// percent-encodes it. Encoded slashes are turned back into "/" so separators survive. For
        /// example, base "/webhdfs/v1" with path "tmp/f" gives "/webhdfs/v1/tmp/f". The op
        /// parameter is queued as a query parameter, not written into url.
        /// </summary>
        private void BuildOperationUrl(string operation, string path, TextBuilder url) {
            TextBuilder encoded = new TextBuilder();
            encoded.Set(path);
            url.Set(basePath.ToString());
            if (CompareFirst("/", path, 1) != 0) {
                url.Append('/');
            }
            url.AppendEncoded(encoded.ToString());
            url.Replace("%2F", "/");
            AddParam("op", operation);
        }
        /// <summary>
        /// Forces a leading slash and drops one trailing slash. The root "/" is kept because of the
        /// length check, and "dir/" becomes "/dir".
        /// </summary>
        private void NormalizePath(string path, TextBuilder result) {
            result.Clear();
            if (CompareFirst("/", path, 1) != 0) {
                result.Append('/');
            }
            result.Append(path);
            if (result.GetLength() > 1 && result.EndsWith("/")) {
                result.Slice(0, result.GetLength() - 1);
            }
        }
        /// <summary>
        /// The offset is sent only when positive, and the length only when set (not -1).
        /// FinishResponse runs even on failure, and the content is read only after a successful
        /// send.
        /// </summary>
        private void DownloadFile(string path) {
            try {
                TextBuilder url = new TextBuilder();
                BuildOperationUrl("OPEN", path, url);
                SetStreamResponse(true);
                if (rangeOffset > 0L) {
                    AddLongParam("offset", rangeOffset);
                }
                if (downloadLength > -1L) {
                    AddLongParam("length", downloadLength);
                }
                SetFollowRedirects(true);
                SetTransferMode(1);
                SendDownloadRequest(url.ToString(), 1, "", false);
            } finally {
                FinishResponse();
            }
            ReadContent(fileContent, true);
        }
        /// <summary>
        /// Linear search of the last listing by exact path text. Returns null when the path was not
        /// listed.
        /// </summary>
        private FileStatus FindCachedStatus(string path) {
            for (int i = 0; i < fileStatuses.Count; i++) {
                FileStatus status = (FileStatus)fileStatuses[i];
                if (CompareText(path, status.GetPath()) == 0) {
                    return status;
                }
            }
            return null;
        }
        private void GetFileStatus(string path, FileStatus status) {
            FileStatus cached = FindCachedStatus(path);
            if (cached != null) {
                status.CopyFrom(cached);
            } else {
                FetchFileStatus(path, status);
            }
        }
        private void ReadHomeDirectory(TextBuilder result) {
            TextBuilder url = new TextBuilder();
            BuildOperationUrl("GETHOMEDIRECTORY", "", url);
            SendRequest(url.ToString(), 1, "");
            SetPathValue("/json/Path");
            result.Set(GetText());
        }
        /// <summary>
        /// Records the normalized path on the status and derives the name from the last segment.
        /// For example, "/a/b.txt" has its last slash at index 2, so the text from index 3,
        /// "b.txt", becomes the name. The root "/" is skipped and keeps whatever name the JSON
        /// gave.
        /// </summary>
        protected internal void FetchFileStatus(string path, FileStatus status) {
            TextBuilder normalized = new TextBuilder();
            TextBuilder url = new TextBuilder();
            NormalizePath(path, normalized);
            BuildOperationUrl("GETFILESTATUS", normalized.ToString(), url);
            SendRequest(url.ToString(), 1, "");
            ReadFileStatus("/json/FileStatus", status);
            status.SetPath(normalized.ToString());
            if (normalized.GetLength() > 1) {
                int slash = normalized.LastIndexOf('/');
                if (slash > -1) {
                    normalized.RemoveStart(slash + 1);
                    status.SetName(normalized.ToString());
                }
            }
        }
        /// <summary>
        /// Builds the parent with both a leading and a trailing slash, so "data" becomes "/data/".
        /// It then walks the JSON FileStatus array using 1-based indexes. Each entry is both stored
        /// and pushed to WriteStats.
        /// </summary>
        private void ReadFileStatuses(string path) {
            TextBuilder parent = new TextBuilder();
            if (CompareFirst("/", path, 1) != 0) {
                parent.Append('/');
            }
            parent.Append(path);
            if (!parent.EndsWith("/")) {
                parent.Append('/');
            }
            TextBuilder itemPath = new TextBuilder();
            SetPathValue("/json/FileStatuses/FileStatus");
            int count = GetChildCount();
            for (int i = 1; i <= count; i++) {
                FileStatus status = new FileStatus();
                itemPath.Format("/json/FileStatuses/FileStatus/[%d]", new object[] { i });
                ReadFileStatus(itemPath.ToString(), status);
                status.SetParentPath(parent.ToString());
                fileStatuses.Add(status);
                WriteStats(status.GetName(), status.GetPath(), status.GetKind(), status.GetLength(), status.GetAccessTime(), status.GetModificationTime(), status.GetOwner(), status.GetGroup(), status.GetPermission(), status.GetReplication());
            }
        }
        /// <summary>
        /// Each field is set only when present in the JSON. The type maps case-insensitively:
        /// DIRECTORY to 1, SYMLINK to 2, anything else to 0.
        /// </summary>
        private void ReadFileStatus(string path, FileStatus status) {
            if (HasJoinedName(path, "/accessTime")) {
                status.SetAccessTime(ParseLong());
            }
            if (HasJoinedName(path, "/blockSize")) {
                status.SetBlockSize(ParseLong());
            }
            if (HasJoinedName(path, "/childrenNum")) {
                status.SetChildCount(ParseLong());
            }
            if (HasJoinedName(path, "/group")) {
                status.SetGroup(GetText());
            }
            if (HasJoinedName(path, "/modificationTime")) {
                status.SetModificationTime(ParseLong());
            }
            if (HasJoinedName(path, "/pathSuffix")) {
                TextBuilder name = new TextBuilder();
                name.Set(GetText());
                status.SetName(name.ToString());
            }
            if (HasJoinedName(path, "/owner")) {
                status.SetOwner(GetText());
            }
            if (HasJoinedName(path, "/permission")) {
                status.SetPermission(GetText());
            }
            if (HasJoinedName(path, "/replication")) {
                status.SetReplication(ParseInt());
            }
            if (HasJoinedName(path, "/length")) {
                status.SetLength(ParseLong());
            }
            if (HasJoinedName(path, "/symlink")) {
                status.SetSymlink(GetText());
            }
            if (HasJoinedName(path, "/type")) {
                if (CompareTextIgnoreCase("DIRECTORY", GetText()) == 0) {
                    status.SetKind(1);
                } else if (CompareTextIgnoreCase("SYMLINK", GetText()) == 0) {
                    status.SetKind(2);
                } else {
                    status.SetKind(0);
                }
            }
        }
        /// <summary>
        /// Picks method 5 for CREATE, 1 for OPEN, and 2 otherwise. It sends noredirect=true and
        /// reads the data-node address from /json/Location into location. Error 600 is thrown when
        /// that value is missing or empty.
        /// </summary>
        protected internal void RequestRedirect(string path, string operation, TextBuilder location) {
            int method = 2;
            if (CompareText(operation, "CREATE") == 0) {
                method = 5;
            } else if (CompareText(operation, "OPEN") == 0) {
                method = 1;
            }
            BuildOperationUrl(operation, path, location);
            if (CompareText(operation, "CREATE") == 0) {
                AddParam("overwrite", overwrite ? "true" : "false");
                AddParamIfSet("permission", createPermission.ToString());
            }
            AddParam("noredirect", "true");
            SendRequest(location.ToString(), method, "");
            if (!TryReadInto("/json/Location", location) || location.GetLength() == 0) {
                throw new EdiException(600, "Server didn't redirect to a data node.");
            }
        }
        /// <summary>
        /// Content is copied to a temp file only when requested, when there is something to send,
        /// and when buffering is possible. The length then comes from that file. The finally block
        /// always clears inUpload, closes the source, deletes any temp file and ends the write,
        /// even when the redirect request fails.
        /// </summary>
        private void UploadFile(string path, bool append, bool useTempFile) {
            BeginWrite();
            TextBuilder tempPath = new TextBuilder();
            bool usedTempFile = false;
            long length = GetContentLength(fileContent);
            if (useTempFile && (length > 0L || inputSource != null) && CanBuffer()) {
                CreateTempPath(tempPath);
                WriteTempFile(tempPath.ToString(), true, fileContent, inputSource);
                usedTempFile = true;
                length = GetFileLength(tempPath.ToString());
            }
            try {
                inUpload = true;
                TextBuilder location = new TextBuilder();
                ResetProgress();
                RequestRedirect(path, append ? "APPEND" : "CREATE", location);
                bool hasSource = PrepareUploadSource(tempPath.ToString());
                int method = append ? 2 : 5;
                // Marks the request as redirected so BuildRequestUrl uses the data-node location
                // as is and does not append the queued query parameters a second time.
                redirected = true;
                SetUploadLength(length);
                if (hasSource) {
                    WriteData(location.ToString(), method, fileContent.GetBytes(), fileContent.GetLength(), true);
                } else {
                    SendRequest(location.ToString(), method, "");
                }
            } finally {
                inUpload = false;
                CloseUploadSource();
                if (usedTempFile) {
                    DeleteTempFile(tempPath.ToString());
                }
                EndWrite();
            }
        }
        private void CheckBooleanResult() {
            SetPathValue("/json/boolean");
            if (!IsTrue()) {
                throw new EdiException(600, "The operation failed for an unspecified reason (the server returned 'false')");
            }
        }
        /// <summary>
        /// Mechanisms 0 and 1 share scheme 3, and mechanism 1 differs only by the user.name
        /// parameter added in BuildRequestUrl. Mechanism 5 sends the delegation token as a bearer
        /// token. Mechanisms 2–4 select schemes 0, 4 and 5 and pass the user name and password.
        /// </summary>
        private void ApplyAuthMechanism() {
            if (authMechanism == 0 || authMechanism == 1) {
                SetAuthScheme(3);
            } else if (authMechanism == 5) {
                SetAuthScheme(6);
                base.SetBearerToken(delegationToken.ToString());
            } else {
                if (authMechanism == 2) {
                    SetAuthScheme(0);
                } else if (authMechanism == 3) {
                    SetAuthScheme(4);
                } else if (authMechanism == 4) {
                    SetAuthScheme(5);
                } else {
                    throw new EdiException(202, "Unknown AuthMechanism.");
                }
                base.SetAuthUser(userName.ToString());
                base.SetAuthPassword(password.ToString());
            }
        }
        /// <summary>
        /// With skipExisting false, every custom parameter is added even if a parameter of the same
        /// name is already queued.
        /// </summary>
        private void AddCustomParams(bool skipExisting) {
            for (int i = 0; i < customParams.Count; i++) {
                QueryParameter param = (QueryParameter)customParams[i];
                if (!skipExisting || !ContainsParam(queryParams, param.GetName())) {
                    AddParam(param.GetName(), param.GetValue());
                }
            }
        }
        /// <summary>
        /// Any query already on location is split into name/value pairs and merged into the queued
        /// parameters, then the URL is rebuilt with '?' before the first and '&amp;' between the
        /// rest. For example, "h/p?a=1&amp;b=2" becomes base "h/p" with params a=1 and b=2. A pair
        /// starting with "=" is skipped, and a pair with no "=" becomes a name with an empty value.
        /// </summary>
        private void BuildRequestUrl(string location, TextBuilder url) {
            url.Set(location);
            url.Trim();
            if (!redirected) {
                if (authMechanism == 1 && userName.GetLength() > 0) {
                    AddParam("user.name", userName.ToString());
                }
                AddCustomParams(false);
                int queryStart = url.IndexOf('?');
                if (queryStart > -1) {
                    StringList pairs = new StringList();
                    SplitInto(url.Substring(queryStart + 1), "&", pairs);
                    url.Slice(0, queryStart);
                    TextBuilder name = new TextBuilder();
                    TextBuilder value = new TextBuilder();
                    for (int i = 0; i < pairs.Count(); i++) {
                        name.Set(pairs.Get(i));
                        int equals = name.IndexOf('=');
                        if (equals >= 0 && equals < name.GetLength() - 1) {
                            if (equals <= 0) {
                                continue;
                            }
                            value.Set(name.Substring(equals + 1));
                            name.Slice(0, equals);
                        } else {
                            value.Clear();
                        }
                        AddParam(name.ToString(), value.ToString());
                    }
                }
                for (int i = 0; i < queryParams.Count; i++) {
                    QueryParameter param = (QueryParameter)queryParams[i];
                    url.Append(i > 0 ? '&' : '?');
                    url.AppendEncoded(param.GetName());
                    url.Append('=');
                    url.AppendEncoded(param.GetValue());
                }
            }
        }
        /// <summary>
        /// A negative length means the whole array. EncodeURL is turned off when the built URL
        /// already looks encoded, so it is not encoded twice. Progress is reset only outside an
        /// upload, so UploadFile keeps counting across its steps.
        /// </summary>
        protected internal override void WriteData(string location, int method, byte[] data, int length, bool last) {
            if (length < 0) {
                length = data.Length;
            }
            TextBuilder url = new TextBuilder();
            try {
                BuildRequestUrl(location, url);
                ApplySetting(StringUtil.IsUrlEncoded(url.ToString()) ? "EncodeURL=FALSE" : "EncodeURL=TRUE");
                base.SetUrl(url.ToString());
                WriteRequestBody(data, 0, length);
                CompleteRequest(method, last);
            } finally {
                if (!inUpload) {
                    ResetProgress();
                }
                CloseRequest();
                EndWrite();
            }
        }
        /// <summary>
        /// Clearing redirected here means the next request appends its query parameters again.
        /// </summary>
        protected internal override void EndWrite() {
            redirected = false;
            SetTransferMode(0);
            base.EndWrite();
        }
        /// <summary>
        /// Builds "Server Error [&lt;exception&gt;]: &lt;message&gt;" from the JSON
        /// RemoteException. Security and access-control exceptions raise 603, and everything else
        /// raises 600. An unparsable body still throws 600 with a fixed message.
        /// </summary>
        protected internal override void HandleError(TextBuilder response) {
            TextBuilder message = new TextBuilder();
            ResetReader();
            try {
                reader.Load(response.ToString());
                reader.Parse();
                reader.SelectPath("/json/RemoteException/exception");
                message.Format("Server Error [%s]", new object[] { GetText() });
                if (base.HasName("/json/RemoteException/message")) {
                    message.Append(": ");
                    message.Append(GetText());
                }
            } catch (Exception) {
                message.Set("Unable to parse the response error from the received data.");
            }
            if (message.Contains("SecurityException") || message.Contains("AccessControlException")) {
                throw new EdiException(603, message.ToString());
            }
            throw new EdiException(600, message.ToString());
        }
        public void WriteStats(string name, string path, int kind, long length, long accessTime, long modificationTime, string owner, string group, string permission, int replication) {
            if (statWriter != null) {
                statWriter.WriteStats(name, path, kind, length, accessTime, modificationTime, owner, group, permission, replication);
            }
        }
    }
}
namespace ConnectionProperties {
/// <summary>
/// Adds an event sink and a timestamp formatter to WebHdfsClient. Most public methods here simply
/// forward to inherited operations under other names.
/// </summary>
internal sealed class HadoopDfsClient : WebHdfsClient {
        private IEventSink eventSink;
        private DateFormatter2 dateFormatter = new DateFormatter2();
        private TextBuilder timestampText = new TextBuilder();
        public HadoopDfsClient(object owner, object settings, IEventSink sink) : base(owner, settings) {
            eventSink = sink;
        }
        /// <summary>
        /// Formats epoch milliseconds as a UTC-style timestamp string. If formatting throws, the
        /// raw number is returned instead. The buffer is shared, so the result is valid only until
        /// the next call.
        /// </summary>
        public string FormatTimestamp(long time) {
            timestampText.Clear();
            try {
                dateFormatter.SetMillis(time);
                dateFormatter.FormatInto(timestampText, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
            } catch (Exception) {
                timestampText.AppendNumber(time);
            }
            return timestampText.ToString();
        }
        public void DeleteFile(string path) {
            Delete(path);
        }
        /// <summary>
        /// Fetches the status first and makes it the only listed entry. The base HasName then finds
        /// it through the cache instead of requesting it again, rejects folders, and downloads the
        /// file.
        /// </summary>
        public void TestPath(string path) {
            FileStatus status = new FileStatus();
            FetchFileStatus(path, status);
            GetFileStatuses().Clear();
            GetFileStatuses().Add(status);
            base.HasName(path);
        }
        /// <summary>
        /// Returns false on any service error, not only when the file is absent.
        /// </summary>
        public bool HasName(string path) {
            FileStatus status = new FileStatus();
            try {
                FetchFileStatus(path, status);
                return true;
            } catch (EdiException) {
                return false;
            }
        }
        public void ListDirectory(string path) {
            base.ListStatus(path);
        }
        public void ListStatus(string path) {
            CreateDirectory(path);
        }
        public void Remove(string path) {
            DeleteFile(path);
        }
        /// <summary>
        /// Keeps everything up to and including the last "/" and appends newName. "/a/b.txt" with
        /// "c.txt" gives "/a/c.txt". A path with no slash is sliced to nothing, giving just
        /// newName.
        /// </summary>
        public void MoveInto(string path, string newName) {
            TextBuilder target = new TextBuilder();
            target.Set(path);
            target.Slice(0, target.LastIndexOf('/') + 1);
            target.Append(newName);
            Rename(path, target.ToString());
        }
        public void SetBasePath(string path) {
            CreateFile(path);
        }
        /// <summary>
        /// Always throws error 601; copying is not offered by this client.
        /// </summary>
        public void CopyFile(string sourcePath, string targetPath) {
            throw new EdiException(601, "CopyFile is not supported for HadoopDFS.");
        }
    }
}
