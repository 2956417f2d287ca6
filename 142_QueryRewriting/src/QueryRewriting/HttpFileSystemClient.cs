/*
 * Provides two path-based remote file clients and a thin wrapper over one of them.
 * CachedFileSystem turns slash-separated paths into resource refs by walking from the root down.
 * At each level it asks the service for the children of the resolved parent with a query of the
 * form '<ref>' in parents, and it remembers every path and ref pair it sees in two parallel lists
 * so later lookups need no request. HttpFileSystemClient builds each request URL from homePath,
 * the path and an op value, hands it to inherited send methods, and reads results from the JSON
 * response through paths such as /json/FileStatus. FileSystemAdapter forwards simple file and
 * directory calls to HttpFileSystemClient and adds timestamp formatting.
 */
using System;
using System.IO;
namespace QueryRewriting
{
    /// <summary>
    /// Resolves paths lazily and keeps _parentRefCache and _prependedParentRefs in step: every read
    /// or removal uses the same index on both lists, so entry i of one is a path and entry i of the
    /// other is the ref for that path.
    /// </summary>
    internal sealed class CachedFileSystem : DriveFilesClient
    {
        /// <summary>
        /// Optional; HandleMessage forwards to it only when it is not null, so a null lMan in the
        /// constructor is allowed.
        /// </summary>
        private RequestHandler _LogManager;
        /// <summary>
        /// Set true only while SetPreviousPageToken resolves its path, and reset in a finally block
        /// even when resolution throws; the listing that follows runs with it false.
        /// </summary>
        public bool isBusy;
        /// <summary>
        /// Refs, at the same positions as the paths in _parentRefCache.
        /// </summary>
        private StringList _prependedParentRefs = new StringList();
        /// <summary>
        /// Paths that have been resolved, starting with "/" for the root.
        /// </summary>
        private StringList _parentRefCache = new StringList();
        public CachedFileSystem(Object dataSource, Object managedConnection, RequestHandler lMan) : base(dataSource, managedConnection)
        {
            _LogManager = lMan;
            isBusy = false;
        }

        /// <summary>
        /// The message is dropped when no RequestHandler was supplied.
        /// </summary>
        protected internal override void HandleMessage(OperationContext val)
        {
            bool _val = _LogManager == null;
            if (!_val)
            {
                _LogManager.h(val);
            }
        }

        /// <summary>
        /// Clears both lists, then seeds them with one pair: the path "/" and the ref read from the
        /// metadata of "root". Every top-down walk in GetFileRef ends at this pair.
        /// </summary>
        private void InitParentRefCache()
        {
            // Both lists are cleared together so no index can pair a new path with a stale ref.
            _prependedParentRefs.m();
            _parentRefCache.m();
            DriveResource test = new DriveResource();
            // If this metadata call throws, both lists have already been cleared, so the next
            // GetFileRef finds the cache empty and tries to seed again.
            SendMetadata("root", "id", test);
            _prependedParentRefs.L(test.c());
            _parentRefCache.L("/");
        }

        /// <summary>
        /// Adds a pair only when fileName is not already cached. Revisiting a folder listing
        /// therefore adds no duplicates, and a cached path keeps its first ref even if a later
        /// listing reports another one.
        /// </summary>
        private void CacheAdd(string fileName, string fileRef)
        {
            bool _val = _parentRefCache.h(fileName) >= 0;
            if (!_val)
            {
                _parentRefCache.L(fileName);
                // Added in the same call as its path, so both lists keep the same length.
                _prependedParentRefs.L(fileRef);
            }
        }

        /// <summary>
        /// With includeChildren false only the exact path is removed. With it true, every cached
        /// path that passes the pathPart.re(path) test is removed; DeleteDirectory uses this form.
        /// </summary>
        private void FlushParentRefCache(string path, bool includeChildren)
        {
            bool _val = !includeChildren;
            if (!_val)
            {
                TextBuffer pathPart = new TextBuffer();
                int i = 0;
                // The bound is read again on each pass because entries are removed during the
                // walk.
                while (i < _parentRefCache.L())
                {
                    pathPart.U(_parentRefCache.D(i));
                    _val = !pathPart.re(path);
                    if (!_val)
                    {
                        _parentRefCache.K(i);
                        _prependedParentRefs.K(i);
                        // Steps back so that the i++ below checks the same index again, where the
                        // next entry now sits after the removal; without it that entry would be
                        // skipped.
                        i--;
                    }

                    i++;
                }
            }
            else
            {
                // A path that is not cached is left alone, so flushing a path never seen does
                // nothing.
                int idx = _parentRefCache.h(path);
                _val = idx <= -1;
                if (!_val)
                {
                    _parentRefCache.K(idx);
                    _prependedParentRefs.K(idx);
                }
            }
        }

        /// <summary>
        /// Looks only in the cache. It writes the ref for path into fileRef on a hit and otherwise
        /// leaves fileRef untouched, so callers pass a fresh buffer and test it afterward.
        /// </summary>
        private void GetFileRefPath(string path, TextBuffer fileRef)
        {
            int idx;
            // When T gives zero for path, the lookup uses "/", the key that InitParentRefCache
            // seeds for the root.
            bool _val = ((StringUtil)this).T(path) != 0;
            if (!_val)
            {
                path = "/";
            }

            idx = _parentRefCache.h(path);
            _val = idx <= -1;
            if (!_val)
            {
                fileRef.U(_prependedParentRefs.D(idx));
            }
        }

        // Convert path to fileRef one-by-one (in "top-down" fashion)
        // If the cache is 0-length, the root directory needs to be queried to
        // initialize the cache.  This could take some time.
        private void GetFileRef(string path, TextBuffer fileRef, bool forceInit)
        {
            int idx;
            // forceInit or an empty cache makes the walk reseed from the root first. The recursive
            // call below passes false, so only the outermost call can force a reseed.
            bool _val = !forceInit && _parentRefCache.L() != 0;
            if (!_val)
            {
                try
                {
                    InitParentRefCache();
                }
                finally
                {
                }
            }

            // A cache hit ends the work here with no request.
            GetFileRefPath(path, fileRef);
            _val = fileRef.K() != 0;
            if (!_val)
            {
                TextBuffer parentPath = new TextBuffer();
                TextBuffer namePart = new TextBuffer();
                TextBuffer queryPath = new TextBuffer();
                // namePart is not read afterward; parentPath feeds the recursion. Because the
                // parent is resolved before its child is searched for, each missing ancestor is
                // listed and cached from the top down.
                ChunkedUploadBase.K(path, parentPath, namePart, false);
                GetFileRef(parentPath.L(), fileRef, false);
                // Listing goes ahead only when the parent produced a ref.
                _val = fileRef.K() <= 0;
                if (!_val)
                {
                    DriveResource entry;
                    TextBuffer query = new TextBuffer();
                    // Filters are cleared before the parent query is added, so criteria left over
                    // from an earlier call on this client are not combined with it.
                    GetFilterParameters().Clear();
                    query.S('\'');
                    query.L(fileRef.L());
                    query.L("' in parents");
                    // For a parent ref R the q filter value becomes 'R' in parents.
                    base.AddFilter("q", query.L());
                    bool isFound = false;
                    // The break below leaves only the inner for loop. Paging goes on while the
                    // token check stays positive, even after a match, and the siblings on later
                    // pages are cached as well.
                    do
                    {
                        try
                        {
                            ListPreviousResources();
                        }
                        finally
                        {
                        }

                        for (idx = 0; idx < GetResources().Count; idx++)
                        {
                            // retrieve resource entry at position idx
                            entry = (DriveResource)GetResources()[idx];
                            // The full path of each child is built as the parent path, a '/', and
                            // the entry name.
                            queryPath.U(parentPath.L());
                            queryPath.S('/');
                            queryPath.L(entry.L());
                            // Every child seen is cached, not just the match, so later lookups in
                            // the same folder need no listing.
                            CacheAdd(queryPath.L(), entry.c());
                            _val = !queryPath.rm(path);
                            if (!_val)
                            {
                                fileRef.U(entry.c());
                                isFound = true;
                                break;
                            }
                        }

                        _val = ((StringUtil)this).T(GetPreviousPageToken()) > 0;
                    } while (_val);

                    // If no page held the path, fileRef is cleared and error 604 names the path;
                    // Exists depends on this exception to return false.
                    _val = isFound;
                    if (!_val)
                    {
                        fileRef.i();
                        TextBuffer emsg = new TextBuffer();
                        emsg.U("File not found: ");
                        emsg.L(path);
                        throw new InteropException(604, emsg.L());
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the entry at path by its ref, then drops only that exact path from the cache.
        /// Cached paths below it remain, unlike in DeleteDirectory.
        /// </summary>
        public new void SetNextPageToken(string path)
        {
            TextBuffer fileRef = new TextBuffer();
            GetFileRef(path, fileRef, false);
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                DeleteFile(fileRef.L());
                FlushParentRefCache(path, false);
            }
        }

        /// <summary>
        /// Resolves path and passes its ref, with an empty second argument, to DownloadFile. A path
        /// that does not resolve throws from GetFileRef.
        /// </summary>
        public void Touch(string path)
        {
            TextBuffer fileRef = new TextBuffer();
            GetFileRef(path, fileRef, false);
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                DownloadFile(fileRef.L(), "");
            }
        }

        /// <summary>
        /// Reports whether path resolves to a non-empty ref. The InteropException thrown for a
        /// missing path is caught, so absence gives false, while any other exception still
        /// propagates. Ancestors resolved along the way stay cached.
        /// </summary>
        public bool Exists(string path)
        {
            TextBuffer fileRef = new TextBuffer();
            try
            {
                GetFileRef(path, fileRef, false);
            }
            catch (InteropException)
            {
            }

            bool _val = fileRef.K() > 0;
            return _val;
        }

        /// <summary>
        /// Lists the children of the entry at path page by page, leaving the results in the
        /// inherited resource list. Unlike GetFileRef, it adds nothing to the cache.
        /// </summary>
        public new void SetPreviousPageToken(string path)
        {
            TextBuffer fileRef = new TextBuffer();
            try
            {
                // isBusy covers only path resolution, not the listing that follows.
                isBusy = true;
                GetFileRef(path, fileRef, false);
            }
            finally
            {
                isBusy = false;
            }

            TextBuffer query;
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                query = new TextBuffer();
                GetFilterParameters().Clear();
                query.S('\'');
                query.L(fileRef.L());
                query.L("' in parents");
                base.AddFilter("q", query.L());
                // Repeats until the token check on GetPreviousPageToken gives zero, the same stop
                // rule GetFileRef uses.
                do
                {
                    ListPreviousResources();
                    _val = ((StringUtil)this).T(GetPreviousPageToken()) > 0;
                } while (_val);
            }
        }

        /// <summary>
        /// Passes dstPath and the ref of path to CreateFolder, reads the full metadata ("*") for
        /// the ref that call returns, and caches that entry as a child of path under its reported
        /// name.
        /// </summary>
        public new void AddFilter(string path, string dstPath)
        {
            TextBuffer srcFileRef = new TextBuffer();
            GetFileRef(path, srcFileRef, false);
            string parentRef;
            DriveResource movedEntry;
            TextBuffer entryPath;
            bool _val = srcFileRef.K() <= 0;
            if (!_val)
            {
                movedEntry = new DriveResource();
                entryPath = new TextBuffer();
                parentRef = CreateFolder(dstPath, srcFileRef.L());
                SendMetadata(parentRef, "*", movedEntry);
                entryPath.U(path);
                entryPath.S('/');
                entryPath.L(movedEntry.L());
                CacheAdd(entryPath.L(), movedEntry.c());
            }
        }

        /// <summary>
        /// Uses the same DeleteFile call as SetNextPageToken but flushes with includeChildren true,
        /// so the cached entries that pass FlushParentRefCache's match test for path are removed
        /// too.
        /// </summary>
        public void DeleteDirectory(string path)
        {
            TextBuffer fileRef = new TextBuffer();
            GetFileRef(path, fileRef, false);
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                DeleteFile(fileRef.L());
                FlushParentRefCache(path, true);
            }
        }

        /// <summary>
        /// Fetches the full metadata of the entry, passes newName to it, and submits it through
        /// RefreshResource. The cache is then moved from the old path to the parent path joined
        /// with the entry's name.
        /// </summary>
        public void RelinkEntry(string path, string newName)
        {
            TextBuffer fileRef = new TextBuffer();
            GetFileRef(path, fileRef, false);
            DriveResource entry;
            TextBuffer parentPath, namePart;
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                entry = new DriveResource();
                parentPath = new TextBuffer();
                namePart = new TextBuffer();
                SendMetadata(fileRef.L(), "*", entry);
                entry.L(newName);
                // The list is cleared first so that it holds only this entry when RefreshResource
                // runs.
                GetResources().Clear();
                GetResources().Add(entry);
                RefreshResource(entry.c());
                // The old path is flushed so that it no longer resolves from the cache once the
                // entry has been changed.
                FlushParentRefCache(path, false);
                ChunkedUploadBase.K(path, parentPath, namePart, false);
                parentPath.S('/');
                parentPath.L(entry.L());
                CacheAdd(parentPath.L(), entry.c());
            }
        }

        /// <summary>
        /// Resolves the folder at path, puts its ref into a single DriveResource in the resource
        /// list, and calls RenameFile with fileName. The ref that returns is read back with full
        /// metadata and cached as a child of path.
        /// </summary>
        public void WriteContent(string path, string fileName)
        {
            TextBuffer fileRef = new TextBuffer();
            // These two settings are applied before GetFileRef, so they are already in place for
            // any listing requests that the resolution makes.
            R(true);
            HW(5242880);
            GetFileRef(path, fileRef, false);
            string parentRef;
            DriveResource source;
            DriveResource created;
            TextBuffer contentName;
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                source = new DriveResource();
                created = new DriveResource();
                contentName = new TextBuffer();
                GetResources().Clear();
                source.qm(fileRef.L());
                GetResources().Add(source);
                parentRef = RenameFile(fileName, "");
                // Cleared again so the source entry is not left in the list for later calls that
                // read it.
                GetResources().Clear();
                SendMetadata(parentRef, "*", created);
                contentName.U(path);
                contentName.S('/');
                contentName.L(created.L());
                CacheAdd(contentName.L(), created.c());
            }
        }

        /// <summary>
        /// Resolves the source path and the parent of targetPath, then calls CopyFile with the
        /// source ref, targetName and the parent ref. An unresolvable target parent throws from the
        /// second GetFileRef before anything is copied.
        /// </summary>
        public void BuildPath(string path, string targetPath)
        {
            TextBuffer fileRef = new TextBuffer();
            TextBuffer targetRef = new TextBuffer();
            GetFileRef(path, fileRef, false);
            TextBuffer targetParent, targetName;
            bool _val = fileRef.K() <= 0;
            if (!_val)
            {
                targetParent = new TextBuffer();
                targetName = new TextBuffer();
                ChunkedUploadBase.K(targetPath, targetParent, targetName, false);
                object[] objarr0 = new object[1];
                objarr0[0] = targetParent.L();
                // The parent is formatted through "/%s", so a target parent such as "docs" is
                // looked up as "/docs".
                targetParent.S("/%s", objarr0);
                GetFileRef(targetParent.L(), targetRef, false);
                CopyFile(fileRef.L(), targetName.L(), targetRef.L());
            }
        }
    }

    /// <summary>
    /// Path-oriented client. Each public call builds a URL under homePath with BuildUrl, sends it,
    /// and reads JSON from the response. Authentication settings are pushed to the base again
    /// whenever the mechanism, user name, delegation user or trusted host changes.
    /// </summary>
    internal class HttpFileSystemClient : ApiClientBase, IProgressSource, IAuthProvider, IB2Session
    {
        /// <summary>
        /// Kept in the range 0 to 5 by SetAuthMechanism; ApplyAuthMechanism maps it to base
        /// settings.
        /// </summary>
        private int authMechanism;
        /// <summary>
        /// -1 means OPEN carries no length parameter; only non-negative values are sent.
        /// </summary>
        private long readLength;
        /// <summary>
        /// Sent as the recursive parameter on DELETE; starts true and is read and written through
        /// the RecursiveDelete setting.
        /// </summary>
        private bool recursiveDelete;
        /// <summary>
        /// True from just after NegotiateLocation until ResetWriting. While it is set,
        /// BuildRequestUrl uses the URL as given, adding no user.name, extra parameters or query
        /// pairs.
        /// </summary>
        private bool isWriting;
        private PathRouter pathRouter = new PathRouter();
        private ObjectList extraParams = new ObjectList();
        /// <summary>
        /// Filled by ListStatus and searched by GetStatus before any status request;
        /// GetFileStatuses returns this same list object.
        /// </summary>
        private ObjectList fileStatuses = new ObjectList();
        /// <summary>
        /// Sent as the permission parameter on MKDIRS and on CREATE.
        /// </summary>
        private TextBuffer createPermission = new TextBuffer();
        private TextBuffer trustedHost = new TextBuffer();
        private TextBuffer delegationUser = new TextBuffer();
        /// <summary>
        /// Prefix of every request URL built by BuildUrl.
        /// </summary>
        private TextBuffer homePath = new TextBuffer();
        private TextBuffer userName = new TextBuffer();
        private UploadStream uploadStream = new UploadStream();
        /// <summary>
        /// Set only when the constructor's dataSource implements IProgressSource; NotifyFileStatus
        /// forwards to it.
        /// </summary>
        private IProgressSource statusSink = null;

        public HttpFileSystemClient(Object dataSource, Object managedConnection) : base(dataSource, managedConnection)
        {
            bool _val = !(dataSource is IProgressSource);
            if (!_val)
            {
                statusSink = (IProgressSource)dataSource;
            }

            InitializeState();
        }

        /// <summary>
        /// Restores every field to its default. It runs from the constructor and, after
        /// base.ResetState, from ResetState, so a reset client starts like a new one. Ce(3) matches
        /// what ApplyAuthMechanism applies for mechanism 0, keeping the base in step with
        /// authMechanism = 0.
        /// </summary>
        private void InitializeState()
        {
            isWriting = false;
            authMechanism = 0;
            readLength = -1L;
            recursiveDelete = true;
            Ce(3);
            createPermission.i();
            pathRouter.L();
            trustedHost.i();
            delegationUser.i();
            homePath.i();
            userName.i();
            uploadStream.v();
            extraParams.Clear();
            fileStatuses.Clear();
        }

        /// <summary>
        /// A host that differs from the current value under the rm test is stored and the auth
        /// settings are applied again; an equal value changes nothing.
        /// </summary>
        public void AddTrustedHost(string host)
        {
            bool _val = trustedHost.rm(host);
            if (!_val)
            {
                trustedHost.U(host);
                ApplyAuthMechanism();
            }
        }

        public override int GetAuthMechanism()
        {
            int result = authMechanism;
            return result;
        }

        /// <summary>
        /// Values outside 0 to 5 throw error 202 before any state changes, and setting the current
        /// value again is a no-op.
        /// </summary>
        public void SetAuthMechanism(int mechanism)
        {
            bool _val = mechanism >= 0 && !(mechanism > 5);
            if (!_val)
            {
                throw new InteropException(202, "AuthMechanism must be set to 0, 1, 2, 3, 4, or 5.");
            }

            _val = authMechanism == mechanism;
            if (!_val)
            {
                authMechanism = mechanism;
                ApplyAuthMechanism();
            }
        }

        /// <summary>
        /// Same pattern as AddTrustedHost: only a changed value is stored and reapplied.
        /// </summary>
        public void AddDelegationUser(string user)
        {
            bool _val = delegationUser.rm(user);
            if (!_val)
            {
                delegationUser.U(user);
                ApplyAuthMechanism();
            }
        }

        public ObjectList GetFileStatuses()
        {
            ObjectList result = fileStatuses;
            return result;
        }

        /// <summary>
        /// Stores path as the prefix for BuildUrl, checking for a trailing "/" so that the prefix
        /// and the separator BuildUrl adds are not doubled; an empty value skips the checks.
        /// </summary>
        public void SetHomePath(string path)
        {
            homePath.U(path);
            bool _val = homePath.K() <= 0;
            if (!_val)
            {
                _val = !homePath.rK("/");
                if (!_val)
                {
                    homePath.m(0, homePath.K() - 1);
                }

                _val = homePath.fL("");
                if (!_val)
                {
                    homePath.L("");
                }
            }
        }

        /// <summary>
        /// Only a changed name is stored; ApplyAuthMechanism passes it to the base for mechanisms 2
        /// to 4, and BuildRequestUrl sends it as user.name for mechanism 1.
        /// </summary>
        public void SetUserName(string name)
        {
            bool _val = userName.rm(name);
            if (!_val)
            {
                userName.U(name);
                ApplyAuthMechanism();
            }
        }

        /// <summary>
        /// The base state is reset first, then this class's fields.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            InitializeState();
        }

        /// <summary>
        /// Handles three setting names. For CreatePermission and RecursiveDelete, option.T()
        /// selects a read of the current value; otherwise the option's value is stored and an empty
        /// string is returned. HomeDir can only be read and is fetched from the server on every
        /// read. Other names go to the base.
        /// </summary>
        protected internal override string ParseSetting(OptionReader option)
        {
            bool _val = !option.D("CreatePermission");
            if (!_val)
            {
                _val = !option.T();
                if (!_val)
                {
                    return createPermission.L();
                }

                createPermission.U(option.h());
            }
            else
            {
                // HomeDir without T() falls through to the RecursiveDelete test and then to the
                // base, so it is not stored here.
                _val = !option.D("HomeDir") || !option.T();
                if (!_val)
                {
                    // The value passes through the inherited buffer ern, which MakeDirectory and
                    // CreateFile also write.
                    GetHomeDir(ern);
                    return ern.L();
                }

                _val = !option.D("RecursiveDelete");
                if (!_val)
                {
                    _val = !option.T();
                    if (!_val)
                    {
                        return recursiveDelete ? "True" : "False";
                    }

                    recursiveDelete = option.L();
                }
                else
                {
                    return base.ParseSetting(option);
                }
            }

            return "";
        }

        /// <summary>
        /// Sends op DELETE with recursive set to "true" or "false" from recursiveDelete; an empty
        /// path is rejected by YY first.
        /// </summary>
        public void Delete(string path)
        {
            YY(path, "Path must be specified when calling this method.", true);
            TextBuffer url = new TextBuffer();
            BuildUrl("DELETE", path, url);
            ri("recursive", recursiveDelete ? "true" : "false");
            X(url.L(), 6, "");
        }

        /// <summary>
        /// Looks up the status, from the cached listing when possible, and rejects with 607 a
        /// status whose lS() is 1, the value ParseFileStatus assigns for DIRECTORY. Anything else
        /// is opened.
        /// </summary>
        public void ReadFile(string path)
        {
            YY(path, "FilePath must be specified when calling this method.", true);
            FileStatus fileStatus = new FileStatus();
            GetStatus(path, fileStatus);
            bool _val = !(fileStatus.lS() == 1);
            if (!_val)
            {
                throw new InteropException(607, "The specified resource is a folder and cannot be downloaded");
            }

            OpenFile(path);
        }

        /// <summary>
        /// fileStatuses is cleared only after the request returns, so a failed request leaves the
        /// previous listing in place for GetStatus.
        /// </summary>
        public void ListStatus(string path)
        {
            TextBuffer url = new TextBuffer();
            BuildUrl("LISTSTATUS", path, url);
            X(url.L(), 1, "");
            fileStatuses.Clear();
            ParseStatusListing(path);
        }

        /// <summary>
        /// Sends MKDIRS for the normalized path with the permission parameter and requires
        /// /json/boolean to be true. It returns the normalized path, for example "a/b/" gives
        /// "/a/b".
        /// </summary>
        public string MakeDirectory(string path)
        {
            YY(path, "NewDirPath must be specified when calling this method.", true);
            NormalizePath(path, ern);
            TextBuffer url = new TextBuffer();
            BuildUrl("MKDIRS", ern.L(), url);
            rK("permission", createPermission.L());
            X(url.L(), 5, "");
            CheckBooleanResult();
            string result = ern.L();
            return result;
        }

        /// <summary>
        /// Both paths must be non-empty; success is judged by the /json/boolean result as in
        /// MakeDirectory.
        /// </summary>
        public void RenamePath(string fromPath, string toPath)
        {
            YY(fromPath, "FromPath must be specified when calling this method.", true);
            YY(toPath, "ToPath must be specified when calling this method.", true);
            TextBuffer url = new TextBuffer();
            BuildUrl("RENAME", fromPath, url);
            ri("destination", toPath);
            X(url.L(), 5, "");
            CheckBooleanResult();
        }

        /// <summary>
        /// Creates the file through WriteData with append false and async true, which chooses
        /// CREATE and so sends overwrite and permission; it returns the normalized path.
        /// </summary>
        public string CreateFile(string path)
        {
            YY(path, "NewFilePath must be specified when calling this method.", true);
            NormalizePath(path, ern);
            WriteData(ern.L(), false, true);
            string result = ern.L();
            return result;
        }

        /// <summary>
        /// url is built as homePath, then a '/' if path does not start with one, then path passed
        /// through fS, after which every "%2F" is turned back into "/" so slashes in path remain
        /// separators. The op value is registered last under the key "op".
        /// </summary>
        private void BuildUrl(string httpOp, string path, TextBuffer url)
        {
            TextBuffer pathPart = new TextBuffer();
            pathPart.U(path);
            url.U(homePath.L());
            bool _val = b("/", path, 1) == 0;
            if (!_val)
            {
                url.S('/');
            }

            url.fS(pathPart.L());
            url.h("%2F", "/");
            ri("op", httpOp);
        }

        /// <summary>
        /// The result always starts with '/' and loses one trailing '/' unless it is only "/":
        /// "a/b/" gives "/a/b", while "/" stays "/".
        /// </summary>
        private void NormalizePath(string path, TextBuffer result)
        {
            result.i();
            bool _val = b("/", path, 1) == 0;
            if (!_val)
            {
                result.S('/');
            }

            result.L(path);
            _val = result.K() <= 1 || !result.rK("/");
            if (!_val)
            {
                result.m(0, result.K() - 1);
            }
        }

        /// <summary>
        /// Sends OPEN, adding offset only when B is positive and length only when readLength is
        /// non-negative. ii() runs in the finally block even if the send throws, while
        /// w(uploadStream, true) runs only after a send that returns.
        /// </summary>
        private void OpenFile(string path)
        {
            try
            {
                TextBuffer url = new TextBuffer();
                BuildUrl("OPEN", path, url);
                Kf(true);
                bool _val = B <= 0L;
                if (!_val)
                {
                    rm("offset", B);
                }

                _val = readLength <= -1L;
                if (!_val)
                {
                    rm("length", readLength);
                }

                KX(true);
                gt(1);
                m(url.L(), 1, "", false);
            }
            finally
            {
                ii();
            }

            w(uploadStream, true);
        }

        /// <summary>
        /// Linear search of the last listing; returns the first entry whose K() compares equal to
        /// path, or null when none does or nothing has been listed.
        /// </summary>
        private FileStatus FindCachedStatus(string path)
        {
            int i = 0;
            while (i < fileStatuses.Count)
            {
                FileStatus entry = (FileStatus)fileStatuses[i];
                bool _val = !(b(path, entry.K()) == 0);
                if (!_val)
                {
                    return entry;
                }

                i++;
            }

            return null;
        }

        /// <summary>
        /// A cached entry avoids a request, so ReadFile after ListStatus on the same folder costs
        /// one call fewer.
        /// </summary>
        private void GetStatus(string path, FileStatus fileStatus)
        {
            FileStatus cached = FindCachedStatus(path);
            bool _val = cached == null;
            if (!_val)
            {
                fileStatus.i(cached);
            }
            else
            {
                FetchFileStatus(path, fileStatus);
            }
        }

        /// <summary>
        /// Sends GETHOMEDIRECTORY with an empty path and writes the string found at /json/Path into
        /// path.
        /// </summary>
        private void GetHomeDir(TextBuffer path)
        {
            TextBuffer url = new TextBuffer();
            BuildUrl("GETHOMEDIRECTORY", "", url);
            X(url.L(), 1, "");
            base.O("/json/Path");
            path.U(O());
        }

        /// <summary>
        /// Sends GETFILESTATUS for the normalized path, then stores the part after the last '/'
        /// through fileStatus.v, replacing any pathSuffix set from the JSON. For example,
        /// "/a/b.txt" gives "b.txt"; for "/" nothing is stored.
        /// </summary>
        protected internal void FetchFileStatus(string path, FileStatus fileStatus)
        {
            TextBuffer filePath = new TextBuffer();
            TextBuffer url = new TextBuffer();
            NormalizePath(path, filePath);
            BuildUrl("GETFILESTATUS", filePath.L(), url);
            X(url.L(), 1, "");
            ParseFileStatus("/json/FileStatus", fileStatus);
            fileStatus.P(filePath.L());
            int idx = -1;
            bool _val = filePath.K() <= 1 || (idx = filePath.ry('/')) <= -1;
            if (!_val)
            {
                filePath.rL(idx + 1);
                fileStatus.v(filePath.L());
            }
        }

        /// <summary>
        /// Builds a folder prefix with a leading and a trailing '/', so "a" becomes "/a/", and
        /// attaches it to each entry. The entries are read at /json/FileStatuses/FileStatus/[1]
        /// through [count], with indices starting at 1; each is added to fileStatuses and reported
        /// through NotifyFileStatus.
        /// </summary>
        private void ParseStatusListing(string path)
        {
            TextBuffer strPathOp = new TextBuffer();
            TextBuffer xpath;
            int count, j;
            FileStatus lsf;
            bool _val = b("/", path, 1) == 0;
            if (!_val)
            {
                strPathOp.S('/');
            }

            strPathOp.L(path);
            _val = strPathOp.rK("/");
            if (!_val)
            {
                strPathOp.S('/');
            }

            xpath = new TextBuffer();
            base.O("/json/FileStatuses/FileStatus");
            count = n();
            j = 1;
            while (j <= count)
            {
                lsf = new FileStatus();
                object[] objarr0 = new object[1];
                objarr0[0] = j;
                xpath.S("/json/FileStatuses/FileStatus/[%d]", objarr0);
                ParseFileStatus(xpath.L(), lsf);
                lsf.b(strPathOp.L());
                fileStatuses.Add(lsf);
                NotifyFileStatus(lsf.D(), lsf.K(), lsf.lS(), lsf.O(), lsf.w(), lsf.b(), lsf.R(), lsf.g(), lsf.A(), lsf.h());
                j++;
            }
        }

        /// <summary>
        /// Each field is set only when its JSON path is present, so absent fields keep the defaults
        /// of the FileStatus passed in. The type text DIRECTORY maps to 1, SYMLINK to 2, and any
        /// other value to 0.
        /// </summary>
        private void ParseFileStatus(string xpath, FileStatus fileStatus)
        {
            TextBuffer localFileName;
            bool _val = !X(xpath, "/accessTime");
            if (!_val)
            {
                fileStatus.L(Z());
            }

            _val = !X(xpath, "/blockSize");
            if (!_val)
            {
                fileStatus.K(Z());
            }

            _val = !X(xpath, "/childrenNum");
            if (!_val)
            {
                fileStatus.S(Z());
            }

            _val = !X(xpath, "/group");
            if (!_val)
            {
                fileStatus.y(O());
            }

            _val = !X(xpath, "/modificationTime");
            if (!_val)
            {
                fileStatus.c(Z());
            }

            _val = !X(xpath, "/pathSuffix");
            if (!_val)
            {
                localFileName = new TextBuffer();
                localFileName.U(O());
                fileStatus.v(localFileName.L());
            }

            _val = !X(xpath, "/owner");
            if (!_val)
            {
                fileStatus.D(O());
            }

            _val = !X(xpath, "/permission");
            if (!_val)
            {
                fileStatus.n(O());
            }

            _val = !X(xpath, "/replication");
            if (!_val)
            {
                fileStatus.X(P());
            }

            _val = !X(xpath, "/length");
            if (!_val)
            {
                fileStatus.m(Z());
            }

            _val = !X(xpath, "/symlink");
            if (!_val)
            {
                fileStatus.w(O());
            }

            _val = !X(xpath, "/type");
            if (!_val)
            {
                _val = !(e("DIRECTORY", O()) == 0);
                if (!_val)
                {
                    fileStatus.j(1);
                }
                else
                {
                    _val = !(e("SYMLINK", O()) == 0);
                    if (!_val)
                    {
                        fileStatus.j(2);
                    }
                    else
                    {
                        fileStatus.j(0);
                    }
                }
            }
        }

        /// <summary>
        /// First step of a write or read: sends the op with noredirect=true and expects a non-empty
        /// /json/Location, which is left in data for the caller to send to. A missing or empty
        /// location throws 600.
        /// </summary>
        protected internal void NegotiateLocation(string path, string httpOp, TextBuffer data)
        {
            // CREATE uses 5, OPEN 1 and every other op 2; WriteData passes the same 5 or 2 when it
            // sends the data itself.
            int nParamCount = 2;
            bool _val = !(b(httpOp, "CREATE") == 0);
            if (!_val)
            {
                nParamCount = 5;
            }
            else
            {
                _val = !(b(httpOp, "OPEN") == 0);
                if (!_val)
                {
                    nParamCount = 1;
                }
            }

            BuildUrl(httpOp, path, data);
            _val = !(b(httpOp, "CREATE") == 0);
            if (!_val)
            {
                // Only CREATE carries overwrite, taken from eqz, and permission.
                ri("overwrite", eqz ? "true" : "false");
                rK("permission", createPermission.L());
            }

            ri("noredirect", "true");
            X(data.L(), nParamCount, "");
            _val = L("/json/Location", data) && data.K() != 0;
            if (!_val)
            {
                throw new InteropException(600, "Server didn't redirect to a data node.");
            }
        }

        /// <summary>
        /// Two-step write. When async is set, D() allows it, and there are bytes or erh is set, a
        /// redirect URL is prepared and registered first and iBytes is read again from it. The op
        /// is then negotiated, and the data is sent to the returned location.
        /// </summary>
        private void WriteData(string fileName, bool append, bool async)
        {
            ((ChunkedUploadBase)this).Z();
            TextBuffer redirURL = new TextBuffer();
            bool initFlag = false;
            long iBytes = KM(uploadStream);
            TextBuffer url;
            bool isActive;
            int nParam;
            bool _val = !async || (iBytes <= 0L && erh == null) || !((ChunkedUploadBase)this).D();
            if (!_val)
            {
                KO(redirURL);
                L(redirURL.L(), true, uploadStream, erh);
                initFlag = true;
                iBytes = Kv(redirURL.L());
            }

            try
            {
                // Holding l true makes SendRequest's finally skip iA(), since this method calls
                // iA() itself before NegotiateLocation and resets l in its own finally.
                this.l = true;
                url = new TextBuffer();
                iA();
                NegotiateLocation(fileName, append ? "APPEND" : "CREATE", url);
                isActive = Ki(redirURL.L());
                nParam = append ? 2 : 5;
                // Set after NegotiateLocation, so the negotiation request still gets user.name and
                // extra parameters while the location URL is sent as returned.
                isWriting = true;
                KE(iBytes);
                _val = !isActive;
                if (!_val)
                {
                    SendRequest(url.L(), nParam, uploadStream.U(), uploadStream.c(), true);
                }
                else
                {
                    X(url.L(), nParam, "");
                }
            }
            finally
            {
                this.l = false;
                ib();
                // KB releases the redirect URL only if this call registered it.
                _val = !initFlag;
                if (!_val)
                {
                    KB(redirURL.L());
                }

                ResetWriting();
            }
        }

        /// <summary>
        /// Throws 600 when /json/boolean is false.
        /// </summary>
        private void CheckBooleanResult()
        {
            base.O("/json/boolean");
            bool result = T();
            if (!result)
            {
                throw new InteropException(600, "The operation failed for an unspecified reason (the server returned 'false')");
            }
        }

        /// <summary>
        /// Mechanisms 0 and 1 apply Ce(3) and nothing else; 5 applies Ce(6) and passes trustedHost.
        /// Mechanisms 2, 3 and 4 apply Ce(0), Ce(4) and Ce(5), then pass userName and
        /// delegationUser to the base. For mechanism 1 the user name is instead sent as user.name
        /// by BuildRequestUrl.
        /// </summary>
        private void ApplyAuthMechanism()
        {
            bool _val = authMechanism != 0 && !(authMechanism == 1);
            if (!_val)
            {
                Ce(3);
            }
            else
            {
                _val = !(authMechanism == 5);
                if (!_val)
                {
                    Ce(6);
                    base.HG(trustedHost.L());
                }
                else
                {
                    _val = !(authMechanism == 2);
                    if (!_val)
                    {
                        Ce(0);
                    }
                    else
                    {
                        _val = !(authMechanism == 3);
                        if (!_val)
                        {
                            Ce(4);
                        }
                        else
                        {
                            _val = !(authMechanism == 4);
                            if (!_val)
                            {
                                Ce(5);
                            }
                            else
                            {
                                throw new InteropException(202, "Unknown AuthMechanism.");
                            }
                        }
                    }

                    base.Ha(userName.L());
                    base.Hx(delegationUser.L());
                }
            }
        }

        /// <summary>
        /// With skipExisting true, a pair whose name passes the re test against G is skipped.
        /// BuildRequestUrl passes false, so every pair in extraParams is added.
        /// </summary>
        private void ApplyExtraParams(bool skipExisting)
        {
            int i = 0;
            while (i < extraParams.Count)
            {
                HttpHeader store = (HttpHeader)extraParams[i];
                bool _val = !skipExisting || !re(G, store.L());
                if (_val)
                {
                    ri(store.L(), store.m());
                }

                i++;
            }
        }

        /// <summary>
        /// Outside a write, collects user.name (mechanism 1 with a non-empty userName only), the
        /// extra parameters, and every pair from url's own query string. It then rebuilds the URL
        /// from the part before '?' and writes all pairs in G.
        /// </summary>
        private void BuildRequestUrl(string url, TextBuffer strRslt)
        {
            strRslt.U(url);
            strRslt.w();
            int queryIndex;
            StringList queryParts;
            TextBuffer keyPart, valuePart;
            int index, separator;
            HttpHeader elem;
            bool _val = !isWriting;
            if (_val)
            {
                _val = authMechanism != 1 || !(userName.K() > 0);
                if (!_val)
                {
                    ri("user.name", userName.L());
                }

                ApplyExtraParams(false);
                queryIndex = strRslt.rU('?');
                _val = queryIndex <= -1;
                if (!_val)
                {
                    queryParts = new StringList();
                    // Parts are split on '&'. "x" gives key "x" with an empty value, "=v" is
                    // skipped, and "k=" keeps the whole "k=" as key with an empty value, because
                    // its '=' is the last character.
                    Yw(strRslt.fw(queryIndex + 1), "&", queryParts);
                    strRslt.m(0, queryIndex);
                    keyPart = new TextBuffer();
                    valuePart = new TextBuffer();
                    index = 0;
                    while (index < queryParts.L())
                    {
                        keyPart.U(queryParts.D(index));
                        separator = keyPart.rU('=');
                        _val = separator >= 0 && separator < keyPart.K() - 1;
                        if (!_val)
                        {
                            valuePart.i();
                        }
                        else
                        {
                            _val = separator <= 0;
                            if (_val)
                            {
                                index++;
                                continue;
                            }

                            valuePart.U(keyPart.fw(separator + 1));
                            keyPart.m(0, separator);
                        }

                        ri(keyPart.L(), valuePart.L());
                        index++;
                    }
                }

                index = 0;
                while (index < G.Count)
                {
                    elem = (HttpHeader)G[index];
                    // The first pair follows '?' and the rest '&'; key and value both pass through
                    // fS, for example ?op=OPEN&length=10.
                    strRslt.S(index > 0 ? '&' : '?');
                    strRslt.fS(elem.L());
                    strRslt.S('=');
                    strRslt.fS(elem.m());
                    index++;
                }
            }
        }

        protected internal override void SendRequest(string fileName, int nHttpOp, byte[] data, int iBytesToWrite, bool async)
        {
            TextBuffer urlWithParam;
            bool _val = iBytesToWrite >= 0;
            if (!_val)
            {
                iBytesToWrite = data.Length;
            }

            urlWithParam = new TextBuffer();
            try
            {
                BuildRequestUrl(fileName, urlWithParam);
                lE(StringHelper2.Ly(urlWithParam.L()) ? "EncodeURL=FALSE" : "EncodeURL=TRUE");
                base.tK(urlWithParam.L());
                i(data, 0, iBytesToWrite);
                U(nHttpOp, async);
            }
            finally
            {
                _val = this.l;
                if (!_val)
                {
                    iA();
                }

                @if();
                ResetWriting();
            }
        }

        /// <summary>
        /// gt(0) undoes the gt(1) that OpenFile sets before a read.
        /// </summary>
        protected internal override void ResetWriting()
        {
            isWriting = false;
            gt(0);
            base.ResetWriting();
        }

        /// <summary>
        /// Always throws. The text is "Server Error [&lt;exception&gt;]", with ": &lt;message&gt;"
        /// added when a message is present, or a fixed text if the JSON cannot be parsed. Text
        /// containing SecurityException or AccessControlException gets 603; anything else gets 600.
        /// </summary>
        protected internal override void ThrowRemoteError(TextBuffer respError)
        {
            TextBuffer ed0 = new TextBuffer();
            base.y();
            object[] objarr2;
            bool _val;
            try
            {
                JsonReader.P(respError.L());
                JsonReader.HA();
                JsonReader.D("/json/RemoteException/exception");
                objarr2 = new object[1];
                objarr2[0] = O();
                ed0.S("Server Error [%s]", objarr2);
                _val = !b("/json/RemoteException/message");
                if (!_val)
                {
                    ed0.L(": ");
                    ed0.L(O());
                }
            }
            catch (Exception)
            {
                ed0.U("Unable to parse the response error from the received data.");
            }

            _val = !ed0.fL("SecurityException") && !ed0.fL("AccessControlException");
            if (!_val)
            {
                throw new InteropException(603, ed0.L());
            }

            throw new InteropException(600, ed0.L());
        }

        /// <summary>
        /// Does nothing when the constructor's dataSource did not implement IProgressSource.
        /// </summary>
        public void NotifyFileStatus(string fileName, string ext, int fileType, long fileSize, long modDate,
            long accessDate, string dirName, string apiVerMajor, string extDataSyncVersion, int pathType)
        {
            bool _val = statusSink == null;
            if (!_val)
            {
                statusSink.NotifyFileStatus(fileName, ext, fileType, fileSize, modDate, accessDate, dirName,
                    apiVerMajor, extDataSyncVersion, pathType);
            }
        }
    }

    /// <summary>
    /// Offers alternate entry points over HttpFileSystemClient; most methods forward to a single
    /// base call.
    /// </summary>
    internal sealed class FileSystemAdapter : HttpFileSystemClient
    {
        private RequestHandler LogManager;
        private DateFormatter2 dtFormatter = new DateFormatter2();
        /// <summary>
        /// Reused by every FormatTimestamp call and cleared at the start of each one.
        /// </summary>
        private TextBuffer tempFDt = new TextBuffer();
        public FileSystemAdapter(Object dataSource, Object managedConnection, RequestHandler lMan) : base(dataSource, managedConnection)
        {
            LogManager = lMan;
        }

        /// <summary>
        /// Formats mcsec with the given pattern. If the formatter throws, the returned text is
        /// whatever tempFDt.w(mcsec) writes instead.
        /// </summary>
        public string FormatTimestamp(long mcsec)
        {
            tempFDt.i();
            try
            {
                dtFormatter.b(mcsec);
                dtFormatter.D(tempFDt, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
            }
            catch (Exception)
            {
                tempFDt.w(mcsec);
            }

            string Lj = tempFDt.L();
            return Lj;
        }

        /// <summary>
        /// Hides the base CreateFile and deletes path. RemoveEntry deletes through this method,
        /// while CreateNewFile calls base.CreateFile to create.
        /// </summary>
        public new void CreateFile(string path)
        {
            Delete(path);
        }

        /// <summary>
        /// Fetches a fresh status and makes it the only cached entry before ReadFile runs, so
        /// ReadFile's folder check can use it instead of sending its own status request, provided
        /// its K() compares equal to path.
        /// </summary>
        public void ReplaceFile(string path)
        {
            try
            {
                FileStatus lsf = new FileStatus();
                FetchFileStatus(path, lsf);
                GetFileStatuses().Clear();
                GetFileStatuses().Add(lsf);
            }
            finally
            {
            }

            ReadFile(path);
        }

        /// <summary>
        /// Only an InteropException counts as absence; other exceptions propagate, and the fetched
        /// status is discarded.
        /// </summary>
        public bool TryGetStatus(string path)
        {
            FileStatus lsf = new FileStatus();
            bool found;
            try
            {
                FetchFileStatus(path, lsf);
                found = true;
            }
            catch (InteropException)
            {
                found = false;
            }

            return found;
        }

        public void ListDirectory(string path)
        {
            ListStatus(path);
        }

        public void CreateDirectory(string path)
        {
            MakeDirectory(path);
        }

        public void RemoveEntry(string path)
        {
            CreateFile(path);
        }

        /// <summary>
        /// Keeps path up to and including its last '/' and appends newName, so "/a/b.txt" with
        /// "c.txt" is renamed to "/a/c.txt"; a path without '/' becomes just newName.
        /// </summary>
        public void MoveToFolder(string path, string newName)
        {
            TextBuffer ru0 = new TextBuffer();
            ru0.U(path);
            ru0.m(0, ru0.ry('/') + 1);
            ru0.L(newName);
            RenamePath(path, ru0.L());
        }

        public void CreateNewFile(string path)
        {
            base.CreateFile(path);
        }

        /// <summary>
        /// Always throws 601, whatever the arguments.
        /// </summary>
        public void CopyFile(string path, string newPath)
        {
            throw new InteropException(601, "CopyFile is not supported for HadoopDFS.");
        }
    }
}
