/*
 * Lists, looks up and downloads Google Drive items through the Drive v3 REST API, and turns
 * listings into RemoteItem records keyed by slash-separated name paths. ResolveRootDrive runs
 * first on each listing and fixes the root id, drive id and FolderScope from the FolderId setting.
 * ListResources then fetches every folder, builds a FolderTree by linking parent ids, trims it to
 * the requested path and depth, and fetches the files under the kept folders. ResourceQueryRunner
 * spreads those queries over a WorkerPool of PageFetcher jobs that add DriveNodes to one shared
 * results list. The request field holds the latest HTTP handler so CancelRequest and StopRequest
 * can act on it.
 */
using System;

namespace DataProvider {
  internal sealed partial class GoogleDriveResourceProvider {
    private readonly RequestContext connection;
    private readonly AttributeCollection2 properties;
    private readonly ConnectionSettings4 settings;
    /// <summary>
    /// Replaced by each metadata page, listing page and download, so it holds only the most recent
    /// request; PageFetcher jobs use their own handlers and never set it.
    /// </summary>
    private HttpRequestHandler request;
    /// <summary>
    /// Stays null until ResolveRootDrive runs, and it doubles as the "already resolved" flag; it
    /// ends up as the API root id, the FolderId value, or the literal "SharedWithMe".
    /// </summary>
    private string rootId;
    /// <summary>
    /// Set from FolderId metadata in ResolveRootDrive; in Unknown scope ListResources overwrites it
    /// on every call from the path's first segment.
    /// </summary>
    private string driveId;
    /// <summary>
    /// Unknown means no FolderId is set, and ListResources then decides per path whether to search
    /// shared drives.
    /// </summary>
    private GoogleDriveResourceProvider.FolderScope scope = GoogleDriveResourceProvider.FolderScope.Unknown;
    /// <summary>
    /// Only keeps references; no request is sent until a listing or lookup is made.
    /// </summary>
    public GoogleDriveResourceProvider(ConnectionSettings4 connectionSettings) {
      connection = connectionSettings.bq();
      properties = connectionSettings.bC();
      settings = connectionSettings;
    }
    /// <summary>
    /// Picks the listing root and FolderScope from the FolderId setting. When StringUtil.vO holds
    /// for FolderId the scope stays Unknown and the API root id is used. Otherwise the scope is
    /// Drive if metadata reports a driveId, MyDrive if the folder is owned by the caller, or
    /// SharedWithMe for the SharedWithMe alias; anything else throws.
    /// </summary>
    private void ResolveRootDrive() {
      string folderId;
      bool ownedByMe;
      AttributeCollection2 info;
      // This resolves only once per instance. Later calls reuse rootId and scope, and the driveId of a set FolderId.
      if (rootId != null) return;
      // Get the root id.
      rootId = GetFileMetadata("root", "id").Lf("id");
      folderId = settings.x("FolderId");
      if (StringUtil.vO(folderId)) {
        scope = GoogleDriveResourceProvider.FolderScope.Unknown;
      } else {
        // The aliases root/my-drive keep the API root id, and the SharedWithMe aliases replace it
        // with the synthetic "SharedWithMe" id, so neither alias sends a metadata request.
        if (StringUtil.tg(new string[]{"root", "my-drive"}, folderId, false)) {
          ownedByMe = true;
        } else if (StringUtil.tg(new string[]{"SharedWithMe", "shared-with-me"}, folderId, false)) {
          rootId = "SharedWithMe";
          ownedByMe = false;
        } else {
          rootId = folderId;
          // Using that folder, get the drive id.
          info = GetFileMetadata(folderId, "ownedByMe,driveId");
          driveId = info.Lf("driveId");
          // tF gets true as its second argument, and the ownedByMe field is its first.
          ownedByMe = StringUtil.tF(info.Lf("ownedByMe"), true);
        }
        // A folder on a shared drive gets Drive scope even when the caller owns it, because the
        // driveId test comes first.
        if (!StringUtil.vO(driveId)) {
          scope = GoogleDriveResourceProvider.FolderScope.Drive;
        } else if (ownedByMe) {
          scope = GoogleDriveResourceProvider.FolderScope.MyDrive;
        } else if (rootId.Equals("SharedWithMe")) {
          scope = GoogleDriveResourceProvider.FolderScope.SharedWithMe;
        } else {
          // The only way here is a FolderId that names a folder with no driveId that the caller
          // does not own.
          throw new DetailedException("500", "FolderId cannot be used with 'Shared with me' folders.");
        }
      }
    }
    /// <summary>
    /// Streams the file body to handler, so the caller receives the raw content, not JSON metadata.
    /// The file id has to come from a listing first, usually the GoogleDriveInternalId attribute
    /// set by ExportNodes.
    /// </summary>
    protected internal void DownloadFile(string path, string fileId, ConnectionHandler2 handler, ConnectionContext context) {
      HttpRequest2 req;
      if (StringUtil.vO(fileId)) {
        throw new DetailedException("404", "The file " + path + " could not be found.");
      }
      // alt=media asks for the content, and supportsAllDrives lets ids on shared drives resolve.
      req = GoogleDriveStorage.CreateRequest(context, "/files/" + fileId + "?alt=media&supportsAllDrives=true", properties);
      request = new HttpRequestHandler(req, (IJsonWriter)null);
      request.GetRequestSender().g(handler);
      request.SendGet();
    }
    /// <summary>
    /// Returns the items below path, down to depth extra levels, or without limit when depth is -1.
    /// It runs three stages: every folder in the corpus is fetched and linked into a tree from the
    /// root, the tree is cut to the node at path, and files whose parent is one of the kept folders
    /// are fetched and attached. Shared-with-me files are added when the target or its subtree
    /// touches the SharedWithMe node.
    /// </summary>
    protected internal FilteredNodeList ListResources(string path, int depth) {
      FilteredNodeList result = StorageHelper.U(settings);
      ResolveRootDrive();
      path = this.GetAdjustedPath(path);
      RecordList2<GoogleDriveResourceProvider.DriveNode> drives = null;
      bool isTeamDrive;
      // With a fixed scope the drive list stays null, so the tree root gets no drive or
      // SharedWithMe children.
      if (scope == GoogleDriveResourceProvider.FolderScope.Drive) {
        isTeamDrive = true;
      } else if (scope == GoogleDriveResourceProvider.FolderScope.MyDrive || scope == GoogleDriveResourceProvider.FolderScope.SharedWithMe) {
        isTeamDrive = false;
      } else {
        // With IncludeItemsFromAllDrives set, each shared drive becomes a child of the root named
        // after the drive, so a path like "Team/docs" starts at the drive "Team".
        isTeamDrive = StringUtil.tX(settings.x("IncludeItemsFromAllDrives"), false);
        drives = isTeamDrive ? GetDrives(rootId) : new RecordList2<GoogleDriveResourceProvider.DriveNode>();
        // The drive id is looked up from the path's first segment on every call.
        driveId = GetDriveIdForPath(path, drives);
        // Adds a synthetic SharedWithMe node under the root. Shared files with no parents get
        // "SharedWithMe" as their parent in ParseFileEntry, so they attach here.
        drives.Add(new GoogleDriveResourceProvider.DriveNode("SharedWithMe", "SharedWithMe", new string[]{rootId}));
        // A non-root path whose first segment names no drive is searched in the user's own files
        // only.
        if (driveId == null && !StringUtil.vO(path)) {
          isTeamDrive = false;
        }
      }
      GoogleDriveResourceProvider.FolderTree tree = new GoogleDriveResourceProvider.FolderTree(rootId, drives);
      if (scope != GoogleDriveResourceProvider.FolderScope.SharedWithMe) {
        // Passing no child ids makes the runner fetch every non-trashed folder in the corpus, the
        // whole folder hierarchy in one pass.
        var folders = new GoogleDriveResourceProvider.ResourceQueryRunner(settings.p(), connection, properties, null, false, isTeamDrive, driveId).ExecuteQueries();
        tree.AttachChildren(folders);
        // Throws 404 when any segment of path has no child of that name. When depth is 0 the
        // target keeps its subfolders but not theirs.
        tree = tree.FindNodeByPath(path, depth);
        if (tree == null) {
          throw new DetailedException("404", "The folder path, " + path + " could not be found.");
        }
        // Files are fetched only for these folder ids, so a depth-0 listing asks for files whose
        // parent is the target folder alone.
        var childIds = tree.GetPaths(depth);
        var files = new GoogleDriveResourceProvider.ResourceQueryRunner(settings.p(), connection, properties, childIds, false, isTeamDrive, driveId).ExecuteQueries();
        tree.AddChildren(files);
      }
      // In SharedWithMe scope the folder queries above are skipped and only shared files are
      // fetched; their "SharedWithMe" parent equals rootId there, so they attach to the root.
      if (scope == GoogleDriveResourceProvider.FolderScope.SharedWithMe || StringUtil.tA("SharedWithMe", tree.GetNode().GetId()) || (depth != 0 && tree.ContainsName("SharedWithMe"))) {
        var sharedFiles = new GoogleDriveResourceProvider.ResourceQueryRunner(settings.p(), connection, properties, null, true, false, null).ExecuteQueries();
        tree.AddChildren(sharedFiles);
      }
      // Exported paths are built under the normalised path, so they line up with the caller's own
      // paths.
      tree.ExportNodes(tree.GetNode(), path, result);
      return result;
    }
    /// <summary>
    /// Makes sure item carries the GoogleDriveInternalId attribute, and also Parents when advanced
    /// is true. An item that already has them is returned as it is. Otherwise the root gets a
    /// synthetic item, and any other path is found by listing its parent folder at depth 0 and
    /// matching full paths, which costs a full folder fetch.
    /// </summary>
    protected internal RemoteItem EnsureResourceInfo(RemoteItem item, bool advanced) {
      RemoteItem rootItem;
      string parentPath;
      string resourceName;
      RecordList2<RemoteItem> list;
      RemoteItem candidate;
      string candidatePath;
      RemoteItem found;
      if (!StringUtil.vO(item.GetAttribute("GoogleDriveInternalId")) || (advanced && !StringUtil.vO(item.GetAttribute("Parents")))) {
        found = item;
      } else {
        ConnectionSettings4.m("Updating StorageNode's extra info by listing resources. GoogleDriveStorageSource.GOOGLE_DRIVE_INTERNAL_ID or GoogleDriveResources.PARENTS_EXTRA_INFO is missing. Ensure that you are using StorageNode(Storage storageSourceType, String absolutePath, Hashtable extraInfo) as the StorageNode's constructor.");
        // An empty full path is the root, which has no parent folder to list, so its id comes
        // straight from ResolveRootDrive.
        if (item.GetFullPath().Length == 0) {
          ResolveRootDrive(); // This is the root folder.  So let's set the ID to root.
          rootItem = new RemoteItem(EntryKind.GoogleDrive, "");
          rootItem.AddAttribute("GoogleDriveInternalId", rootId);
          rootItem.AddAttribute("Parents", "");
          found = rootItem;
        } else {
          parentPath = this.GetParentPath(item.GetFullPath());
          resourceName = this.GetAdjustedPath(item.GetFullPath());
          list = ListResources(parentPath, 0);
          ItemEnumerator<RemoteItem> items = list.CreateEnumerator();
          try {
            while (items.MoveNext()) {
              candidate = items.Current;
              candidatePath = candidate.GetFullPath();
              // Candidates carry paths built under the adjusted parent path, so they are compared
              // with the adjusted form of item's path.
              if (StringUtil.tA(candidatePath, resourceName)) {
                return candidate;
              }
            }
          }
          finally {
            if (items != null) {
              ((IDisposable)items).Dispose();
            }
          }
          // Reached when the parent exists but holds no entry with that name; a missing parent
          // already gave a 404 from ListResources.
          throw new DetailedException("[GDrive Storage]", "Unable to find the specified resource: " + item.GetFullPath());
        }
      }
      return found;
    }

    /// <summary>
    /// Sends one GET for fields of a file id, or of the alias "root", and returns the first record
    /// under the JSON root. Throws if none comes back.
    /// </summary>
    protected internal AttributeCollection2 GetFileMetadata(string fileId, string fields) {
      RecordList2<AttributeCollection2> records;
      AttributeCollection2 record;
      records = ListFilesByHttp("/files/" + fileId + "?fields=" + fields + "&supportsAllDrives=true", "/json");
      record = records.GetAt(0);
      return record;
    }

    /// <summary>
    /// Each shared drive becomes a folder node whose only parent is parentId. Larger accounts are
    /// still covered because ListFilesByHttp follows page tokens beyond the page size of 100.
    /// </summary>
    private RecordList2<GoogleDriveResourceProvider.DriveNode> GetDrives(string parentId) {
      RecordList2<AttributeCollection2> records = ListFilesByHttp("/drives?pageSize=100", "/json/drives");
      RecordList2<GoogleDriveResourceProvider.DriveNode> result = new RecordList2<GoogleDriveResourceProvider.DriveNode>();
      AttributeCollection2 record;
      ItemEnumerator<AttributeCollection2> items = records.CreateEnumerator();
      try {
        while (items.MoveNext()) {
          record = items.Current;
          result.Add(new GoogleDriveResourceProvider.DriveNode(record.Lf("id"), record.Lf("name"), new string[]{parentId}));
        }
      }
      finally {
        if (items != null) {
          ((IDisposable)items).Dispose();
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the id of the first drive whose name fits the path's first segment under
    /// StringUtil.tV, or null for a path that fits no drive or when StringUtil.vO holds for it. In
    /// Unknown scope with the all-drives setting off, the list holds no drives, so the result is
    /// null.
    /// </summary>
    private string GetDriveIdForPath(string folder, RecordList2<GoogleDriveResourceProvider.DriveNode> drives) {
      string firstFolder;
      GoogleDriveResourceProvider.DriveNode drive;
      if (StringUtil.vO(folder)) {
        return null;
      }
      firstFolder = StringUtil.UX(folder, "/")[0];
      ItemEnumerator<GoogleDriveResourceProvider.DriveNode> items = drives.CreateEnumerator();
      try {
        while (items.MoveNext()) {
          drive = items.Current;
          if (StringUtil.tV(firstFolder, drive.GetName())) {
            return drive.GetId();
          }
        }
      }
      finally {
        if (items != null) {
          ((IDisposable)items).Dispose();
        }
      }
      return null;
    }
    
    /// <summary>
    /// GETs a Drive API path page by page and gathers the records found under rootPath into one
    /// list.
    /// </summary>
    private RecordList2<AttributeCollection2> ListFilesByHttp(string path, string rootPath) {
      HttpRequest2 req = GoogleDriveStorage.CreateRequest(settings.p(), path, properties);
      string url = "https://www.googleapis.com/drive/v3" + path;
      CookieJar parser = new CookieJar();
      // Maps the top-level nextPageToken into the records, and the loop below reads it from the
      // first record of each page.
      parser.U("/json/nextPageToken", "nextPageToken");
      RecordList2<AttributeCollection2> totalRecords = new RecordList2<AttributeCollection2>();
      string pageToken = null;
      PagedJsonHandler handler;
      RecordList2<AttributeCollection2> values;
      do {
        // Adds the token with "&" when the path already has a query string, so
        // "/drives?pageSize=100" gets "&pageToken=...".
        req.SetUrl(pageToken == null ? url : url + (url.Contains("?") ? "&" : "?") + "pageToken=" + pageToken);
        handler = new PagedJsonHandler(connection);
        handler.T(parser, rootPath, true);
        request = new HttpRequestHandler(req, handler);
        request.SendGet();
        values = handler.C();
        totalRecords.AddAll(values);
        // An empty page ends the loop, as does a first record with no token.
        pageToken = values.Length() > 0 ? values.GetAt(0).Lf("nextPageToken") : null;
      } while (pageToken != null);
      return totalRecords;
    }
    /// <summary>
    /// Drops one trailing slash and then the last segment. A path with no slash gives "", which
    /// ListResources treats as the root.
    /// </summary>
    private string GetParentPath(string path) {
      if (path.EndsWith("/")) {
        path = StringSlicer.g(path, 0, path.Length - 1);
      }
      if (path.Contains("/")) {
        path = StringSlicer.g(path, 0, path.LastIndexOf("/"));
      } else {
        path = "";
      }
      return path;
    }
    /// <summary>
    /// Removes one trailing slash and one leading slash, so tree lookups and exported paths use the
    /// bare relative form.
    /// </summary>
    private string GetAdjustedPath(string path) {
      if (path.EndsWith("/")) {
        path = StringSlicer.g(path, 0, path.Length - 1);
      }
      if (path.StartsWith("/")) {
        path = StringSlicer.j(path, 1);
      }
      return path;
    }
    /// <summary>
    /// Acts on the handler in request when there is one; calls before any request do nothing.
    /// </summary>
    protected internal void CancelRequest() {
      if (request != null) {
        request.StartSend();
      }
    }

    protected internal void StopRequest() {
      if (request != null) {
        request.EndSend();
      }
    }

    /// <summary>
    /// Runs one or more Drive files.list queries at once on a WorkerPool and waits for them all.
    /// Each job adds DriveNodes to the same results list. The runner is also the pool's callback
    /// sink, counting finished and failed jobs.
    /// </summary>
    private sealed class ResourceQueryRunner : ISessionLog {
      private readonly IDatabase site;
      private readonly RequestContext connection;
      private readonly AttributeCollection2 properties;
      private readonly RecordList2<string> childIds;
      private readonly bool sharedWithMe;
      private readonly bool isTeamDrive;
      private readonly string driveId;

      private readonly RecordList2<GoogleDriveResourceProvider.DriveNode> results = new RecordList2<GoogleDriveResourceProvider.DriveNode>();
      /// <summary>
      /// Raised with Interlocked in the finish and fail callbacks; ExecuteQueries polls it against
      /// the number of queued queries.
      /// </summary>
      private int finishedCount = 0;
      /// <summary>
      /// Only the latest failure is kept, so with several failing jobs the earlier errors are lost.
      /// </summary>
      private System.Exception failure = null;

      public ResourceQueryRunner(IDatabase site, RequestContext connection, AttributeCollection2 properties, RecordList2<string> childIds, bool sharedWithMe, bool isTeamDrive, string driveId) {
        this.site = site;
        this.connection = connection;
        this.properties = properties;
        this.childIds = childIds;
        this.sharedWithMe = sharedWithMe;
        this.isTeamDrive = isTeamDrive;
        this.driveId = driveId;
      }
      /// <summary>
      /// Builds the query strings, queues one PageFetcher per query, waits until each has finished
      /// or failed, then rethrows a stored failure. The pool is shut down either way.
      /// </summary>
      public RecordList2<GoogleDriveResourceProvider.DriveNode> ExecuteQueries() {
        RecordList2<string> queries = new RecordList2<string>();
        int batchSize, offset;
        SqlBuilder parentQuery;
        int index;
        WorkerPool pool;
        int total;
        string corpus;
        if (childIds != null && childIds.Length() > 0) {
          // Parents are grouped 50 per query, so 120 folder ids give queries for offsets 0, 50 and
          // 100 with 50, 50 and 20 parent clauses.
          batchSize = 50;
          for (offset = 0; offset < childIds.Length(); offset += batchSize) {
            parentQuery = new SqlBuilder();
            for (index = offset; index < offset + batchSize && index < childIds.Length(); index++) {
              // The synthetic SharedWithMe id is not a real parent, so it is left out; a batch
              // left with no clauses adds no query.
              if (!StringUtil.tA(childIds.GetAt(index), "SharedWithMe")) {
                if (parentQuery.I() > 0) {
                  parentQuery.NM(" or ");
                }
                parentQuery.NM("'").NM(childIds.GetAt(index)).NM("' in parents");
              }
            }
            if (parentQuery.I() > 0) {
              queries.Add("trashed=false AND mimeType!='application/vnd.google-apps.folder' AND (" + parentQuery + ")");
            }
          }
        }
        else {
          // With no child ids the runner fetches either every shared non-folder item or every
          // folder, never both.
          if (this.sharedWithMe) {
            queries.Add("trashed=false AND mimeType!='application/vnd.google-apps.folder' AND sharedWithMe=true");
          } else {
            queries.Add("trashed=false AND mimeType='application/vnd.google-apps.folder'");
          }
        }
        pool = new WorkerPool(this, StringUtil.tk(properties.Lf("MaxThreads"), 5));
        try {
          total = queries.Length();
          // The corpus is drive for one known shared drive, allDrives for a team search without a
          // drive id, and user otherwise.
          corpus = isTeamDrive ? (StringUtil.vO(driveId) ? "allDrives" : "drive") : "user";
          for (index = 0; index < queries.Length(); index++) {
            pool.Enqueue(new GoogleDriveResourceProvider.ResourceQueryRunner.PageFetcher(this.site, index, queries.GetAt(index), connection, properties, results, corpus, driveId));
          }
          // Busy-waits on finishedCount. With zero queries the body runs once and the loop ends at
          // once.
          do {
            StringUtil.C(new object(), 20);
          }
          while (finishedCount < total);

          if (failure != null) {
            throw new DetailedException("", StringUtil.xB(failure));
          }
        } 
        finally {
          pool.Shutdown();
        }
        return results;
      }
      public void OnQueued(IValueHolder holder) {
      }
      public void OnStarted(IValueHolder holder) {
      }
      public void OnFinished(IValueHolder holder) {
      }
      public void OnStarted(IValueHolder holder, IErrorSink job) {
      }
      public void OnFinished(IValueHolder holder, IErrorSink job) {
        // Counting every finished job is what lets the ExecuteQueries wait end.
        System.Threading.Interlocked.Increment(ref finishedCount);
      }
      public void OnFailed(IValueHolder holder, IErrorSink job, System.Exception error) {
        System.Threading.Interlocked.Increment(ref finishedCount);
        failure = error;
      }
      /// <summary>
      /// Fetches every page of one files.list query and turns each entry into a DriveNode in the
      /// shared results list. It is both the job run by the pool and the sink that JsonStream calls
      /// for each file.
      /// </summary>
      private sealed class PageFetcher : IErrorSink, IOutputSink {
        private readonly int id;
        private readonly string query;
        private readonly RequestContext connection;
        private readonly AttributeCollection2 properties;
        private readonly RecordList2<GoogleDriveResourceProvider.DriveNode> results;
        private readonly string corpus;
        private readonly string driveId;
        private readonly IDatabase site;
        public PageFetcher(IDatabase site, int id, string query, RequestContext connection, AttributeCollection2 sourceProperties, RecordList2<GoogleDriveResourceProvider.DriveNode> results, string corpus, string driveId) {
          this.site = site;
          this.id = id;
          this.query = query;
          this.connection = connection;
          this.results = results;
          this.corpus = corpus;
          this.driveId = driveId;
          // Each job works on its own copy of the source properties.
          properties = ReaderFactory.Create();
          StringUtil.Uk(sourceProperties, properties, false);
        }
        /// <summary>
        /// The first request uses the base URL; later pages append the pageToken returned by the
        /// previous page. The loop stops when StringUtil.vO holds for the token.
        /// </summary>
        public void Run(IValueHolder holder) {
          RecordList2<NameValuePair4> parameters = new RecordList2<NameValuePair4>();
          parameters.Add(new NameValuePair4("supportsAllDrives", "true"));
          parameters.Add(new NameValuePair4("corpora", corpus));
          parameters.Add(new NameValuePair4("fields", "files(id,name,parents,shared,modifiedTime,createdTime,mimeType),nextPageToken"));
          parameters.Add(new NameValuePair4("pageSize", "1000"));
          parameters.Add(new NameValuePair4("includeItemsFromAllDrives", "true"));
          parameters.Add(new NameValuePair4("q", query));
          string url;
          HttpRequest2 req;
          string baseUrl, pageToken;
          JsonStream stream;
          HttpRequestHandler http;

          // Only single-drive searches pass driveId; the user and allDrives corpora send none.
          if (!StringUtil.vO(driveId)) {
            parameters.Add(new NameValuePair4("driveId", driveId));
          }
          url = "/files" + ConnectionHelper.BuildQueryString(parameters);
          req = GoogleDriveStorage.CreateRequest(site, url, properties);
          baseUrl = "https://www.googleapis.com/drive/v3" + url;
          pageToken = null;
          do {
            if (!StringUtil.vO(pageToken)) {
              req.SetUrl(baseUrl + "&pageToken=" + StringUtil.vH(pageToken));
            }
            stream = new JsonStream(connection);
            stream.WritePath("/json/files");
            stream.SetFragment("/json/nextPageToken");
            stream.SetPageEnabled(false);
            stream.SetSink(this);
            http = new HttpRequestHandler(req, stream);
            http.SendGet();
            // GetLastValue gives the nextPageToken fragment named above, which decides whether
            // another page is fetched.
            pageToken = stream.GetLastValue();
            stream.Flush();
          } while (!StringUtil.vO(pageToken));
        }
        /// <summary>
        /// Converts one JSON file entry into a DriveNode. Missing timestamps become -1, and the
        /// flag passed as isFile is true for every mimeType but the folder type.
        /// </summary>
        public void ParseFileEntry(RequestContext source) {
          AttributeCollection2 record = source.OV();
          long modifiedTicks = !StringUtil.vO(record.Lf("modifiedTime")) ? DateTimeParser.q(record.Lf("modifiedTime")).Er() : -1L;
          long createdTicks = !StringUtil.vO(record.Lf("createdTime")) ? DateTimeParser.q(record.Lf("createdTime")).Er() : -1L;
          GoogleDriveResourceProvider.DriveNode file = new GoogleDriveResourceProvider.DriveNode(record.Lf("id"), record.Lf("name"), !StringUtil.tA(record.Lf("mimeType"), "application/vnd.google-apps.folder"), null, modifiedTicks, createdTicks);
          bool shared = StringUtil.tX(record.Lf("shared"), false);
          int parentCount = record.LS("parents");
          string[] parentIds = new string[0];
          // A shared item with no parents would not fit anywhere in the tree, so it gets
          // "SharedWithMe" as its parent and lands under the synthetic node. An unshared item with
          // no parents keeps an empty array and attaches nowhere.
          if (parentCount == 0 && shared) {
            string[] sharedParent = new string[1];
            sharedParent[0] = "SharedWithMe";
            parentIds = sharedParent;
          } else if (parentCount > 0) {
            parentIds = new string[parentCount];
            for (int index = 0; index < parentCount; index++) {
              parentIds[index] = record.Xi("parents", index);
            }
          }
          file.SetParentIds(parentIds);
          results.Add(file);
          record.Nu(null);
        }
        /// <summary>
        /// The id is the query's index in ExecuteQueries, so job names differ within one run.
        /// </summary>
        public string GetJobName() {
          return "GetGoogleDriveResources-" + id;
        }
      }
    }
    /// <summary>
    /// A tree of DriveNodes built from flat lists whose items name their parents by id. Trees for a
    /// found node share that node's objects, so trimming them changes the original.
    /// </summary>
    private sealed class FolderTree {
      private readonly GoogleDriveResourceProvider.DriveNode root;
      public FolderTree(GoogleDriveResourceProvider.DriveNode root) {
        this.root = root;
      }
      /// <summary>
      /// The root is a folder node named "root" with rootId as its id; drives, when given, become
      /// its first children.
      /// </summary>
      public FolderTree(string rootId, RecordList2<GoogleDriveResourceProvider.DriveNode> drives) {
        root = new GoogleDriveResourceProvider.DriveNode(rootId, "root", -1L);
        if (drives == null) return;
        root.AddChildren(drives);
      }
      /// <summary>
      /// Attaches folders outward from the root. The root and its drive nodes seed the queue, and
      /// each item that lists a queued node's id among its parents is queued and inserted through
      /// AddItem. A folder whose chain of parents does not reach a seed node is never attached.
      /// </summary>
      public void AttachChildren(RecordList2<GoogleDriveResourceProvider.DriveNode> items) {
        ResultList<GoogleDriveResourceProvider.DriveNode> queue = new ResultList<GoogleDriveResourceProvider.DriveNode>();
        queue.Add(root);
        queue.m(root.GetChildren());
        while (queue.d() > 0) {
          GoogleDriveResourceProvider.DriveNode parent = queue.T(0);
          GoogleDriveResourceProvider.DriveNode child;
          ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = items.CreateEnumerator();
          try {
            while (children.MoveNext()) {
              child = children.Current;
              if (StringUtil.tm(child.GetParentIds(), parent.GetId())) {
                queue.Add(child);
                AddItem(root, child.GetId(), child.GetName(), child.IsFolder(), child.GetModifiedTicks(), child.GetCreatedTicks(), child.GetParentIds());
              }
            }
          }
          finally {
            if (children != null) {
              ((IDisposable)children).Dispose();
            }
          }
        }
      }
      /// <summary>
      /// Inserts each item wherever its parent ids match, with no queue, because files have no
      /// children of their own to place.
      /// </summary>
      public void AddChildren(RecordList2<GoogleDriveResourceProvider.DriveNode> items) {
        GoogleDriveResourceProvider.DriveNode item;
        ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = items.CreateEnumerator();
        try {
          while (children.MoveNext()) {
            item = children.Current;
            AddItem(root, item.GetId(), item.GetName(), item.IsFolder(), item.GetModifiedTicks(), item.GetCreatedTicks(), item.GetParentIds());
          }
        }
        finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
      }
      /// <summary>
      /// Searches the whole subtree under parent and adds a new node under every node whose id is
      /// among parentIds. An item with two parents in the tree appears twice, and the search also
      /// walks the node just added.
      /// </summary>
      private void AddItem(GoogleDriveResourceProvider.DriveNode parent, string id, string name, bool isFile, long modifiedTicks, long createdTicks, string[] parentIds) {
        GoogleDriveResourceProvider.DriveNode child;
        if (StringUtil.tm(parentIds, parent.GetId())) {
          parent.AddChild(new GoogleDriveResourceProvider.DriveNode(id, name, isFile, parentIds, modifiedTicks, createdTicks));
        }
        ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = parent.GetChildren().CreateEnumerator();
        try {
          while (children.MoveNext()) {
            child = children.Current;
            AddItem(child, id, name, isFile, modifiedTicks, createdTicks, parentIds);
          }
        }
        finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
      }
      public RecordList2<string> GetPaths(int depth) {
        RecordList2<string> ids = new RecordList2<string>();
        this.CollectIds(root, ids, 0, depth);
        return ids;
      }
      /// <summary>
      /// Gathers ids top-down in pre-order. With depth 0 only the root's id is collected, with
      /// depth 1 the root and its children, and with -1 every node.
      /// </summary>
      private void CollectIds(GoogleDriveResourceProvider.DriveNode parent, RecordList2<string> ids, int level, int depth) {
        if (depth == -1 || level <= depth) {
          ids.Add(parent.GetId());
          GoogleDriveResourceProvider.DriveNode child;
          ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = parent.GetChildren().CreateEnumerator();
          try {
            while (children.MoveNext()) {
              child = children.Current;
              this.CollectIds(child, ids, level + 1, depth);
            }
          }
          finally {
            if (children != null) {
              ((IDisposable)children).Dispose();
            }
          }
        }
      }
      /// <summary>
      /// Compares node ids, not names. The SharedWithMe node has that string as both id and name.
      /// </summary>
      public bool ContainsName(string id) {
        return ContainsId(root, id);
      }
      private bool ContainsId(GoogleDriveResourceProvider.DriveNode parent, string id) {
        bool isPresent = parent.GetId().Equals(id);
        GoogleDriveResourceProvider.DriveNode child;
        ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = parent.GetChildren().CreateEnumerator();
        try {
          while (children.MoveNext()) {
            child = children.Current;
            isPresent |= this.ContainsId(child, id);
          }
        }
        finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
        return isPresent;
      }
      /// <summary>
      /// Finds the node at path and trims the levels below it. With depth 1 the nodes two levels
      /// down lose their children, so three levels stay.
      /// </summary>
      public FolderTree FindNodeByPath(string path, int depth) {
        FolderTree match = this.FollowPath(path);
        if (match != null) {
          this.RemoveExtraLevels(match.root, 0, depth);
        }
        return match;
      }
      /// <summary>
      /// Follows the segments of path from the root, taking at each node the first child whose name
      /// fits the next part under StringUtil.tA. Returns a tree rooted at the reached node, or null
      /// once a segment fits no child.
      /// </summary>
      private FolderTree FollowPath(string path) {
        FolderTree match = null;
        string[] parts = StringUtil.UX(path, "/");
        int matched = 0;
        ResultList<GoogleDriveResourceProvider.DriveNode> queue = new ResultList<GoogleDriveResourceProvider.DriveNode>();
        queue.Add(root);
        while (queue.d() > 0) {
          GoogleDriveResourceProvider.DriveNode parent = queue.T(0);
          // When StringUtil.vO holds for path, the root itself is the match.
          if (matched == parts.Length || StringUtil.vO(path)) {
            match = new GoogleDriveResourceProvider.FolderTree(parent);
            break;
          }
          GoogleDriveResourceProvider.DriveNode child;
          ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = parent.GetChildren().CreateEnumerator();
          try {
            while (children.MoveNext()) {
              child = children.Current;
              if (StringUtil.tA(child.GetName(), parts[matched])) {
                queue.Add(child);
                matched++;
                break;
              }
            }
          }
          finally {
            if (children != null) {
              ((IDisposable)children).Dispose();
            }
          }
        }
        return match;
      }

      /// <summary>
      /// Levels deeper than depth lose their children, and the nodes themselves stay. Because of
      /// this the level just below the depth limit is still exported.
      /// </summary>
      private void RemoveExtraLevels(GoogleDriveResourceProvider.DriveNode parent, int level, int depth) {
        bool tooDeep = depth != -1 && level > depth;
        GoogleDriveResourceProvider.DriveNode child;
        if (tooDeep) {
          parent.ClearChildren();
        } else {
          ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = parent.GetChildren().CreateEnumerator();
          try {
            while (children.MoveNext()) {
              child = children.Current;
              this.RemoveExtraLevels(child, level + 1, depth);
            }
          }
          finally {
            if (children != null) {
              ((IDisposable)children).Dispose();
            }
          }
        }
      }
      /// <summary>
      /// Adds one RemoteItem per child and recurses, joining paths with "/". Under path "a", a
      /// child "b" becomes "a/b", and when StringUtil.vO holds for path it is just "b". Each item
      /// carries its Drive id and a comma-joined list of parent ids.
      /// </summary>
      public void ExportNodes(GoogleDriveResourceProvider.DriveNode parent, string path, RecordList2<RemoteItem> result) {
        GoogleDriveResourceProvider.DriveNode child;
        string childPath;
        RemoteItem item;
        ItemEnumerator<GoogleDriveResourceProvider.DriveNode> children = parent.GetChildren().CreateEnumerator();
        try {
          while (children.MoveNext()) {
            child = children.Current;
            childPath = StringUtil.vO(path) ? child.GetName() : path + "/" + child.GetName();
            item = new RemoteItem(EntryKind.GoogleDrive, childPath, child.GetName(), child.IsFolder(), child.GetModifiedTicks(), child.GetCreatedTicks());
            item.AddAttribute("GoogleDriveInternalId", child.GetId());
            item.AddAttribute("Parents", StringUtil.UD(",", child.GetParentIds()));
            result.Add(item);
            if (child.IsFolder()) continue;
            ExportNodes(child, childPath, result);
          }
        }
        finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
      }
      public GoogleDriveResourceProvider.DriveNode GetNode() {
        return root;
      }
    }
    /// <summary>
    /// One Drive item in a FolderTree: its id, name, parent ids, timestamps and child list.
    /// Children are added only by FolderTree, and ClearChildren replaces the list instead of
    /// emptying it.
    /// </summary>
    private sealed class DriveNode {
      private readonly string id;
      private readonly string name;
      private string[] parentIds;
      private readonly bool isFile;
      private long modifiedTicks = -1L;
      private long createdTicks = -1L;
      private RecordList2<GoogleDriveResourceProvider.DriveNode> children = new RecordList2<GoogleDriveResourceProvider.DriveNode>();

      /// <summary>
      /// Used for the tree root; it has no parents, and the created time stays -1.
      /// </summary>
      public DriveNode(string id, string name, long modifiedTicks) {
        this.id = id;
        this.name = name;
        isFile = false;
        parentIds = null;
        this.modifiedTicks = modifiedTicks;
      }
      /// <summary>
      /// Used for drive nodes and the synthetic SharedWithMe node, which carry no timestamps.
      /// </summary>
      public DriveNode(string id, string name, string[] parentIds) {
        this.id = id;
        this.name = name;
        isFile = false;
        this.parentIds = parentIds;
      }
      public DriveNode(string id, string name, bool isFile, string[] parentIds, long modifiedTicks, long createdTicks) {
        this.id = id;
        this.name = name;
        this.isFile = isFile;
        this.parentIds = parentIds;
        this.modifiedTicks = modifiedTicks;
        this.createdTicks = createdTicks;
      }
      public void AddChild(GoogleDriveResourceProvider.DriveNode child) {
        children.Add(child);
      }
      public void AddChildren(RecordList2<GoogleDriveResourceProvider.DriveNode> items) {
        children.AddAll(items);
      }
      public RecordList2<GoogleDriveResourceProvider.DriveNode> GetChildren() {
        return children;
      }
      /// <summary>
      /// A new list is made, so a list already returned by GetChildren keeps its old entries.
      /// </summary>
      public void ClearChildren() {
        children = new RecordList2<GoogleDriveResourceProvider.DriveNode>();
      }
      public string[] GetParentIds() {
        return parentIds;
      }
      public void SetParentIds(string[] ids) {
        parentIds = ids;
      }
      public string GetId() {
        return id;
      }
      public string GetName() {
        return name;
      }
      public bool IsFolder() {
        return isFile;
      }
      public long GetModifiedTicks() {
        return modifiedTicks;
      }
      public long GetCreatedTicks() {
        return createdTicks;
      }
    }
  }
}
