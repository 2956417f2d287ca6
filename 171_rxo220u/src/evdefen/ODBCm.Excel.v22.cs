/*
 * Lists, downloads, uploads and server-side copies objects in a Google Cloud Storage bucket
 * through its JSON API, and builds path-based listings of Google Drive content from its
 * id-and-parent model. The bucket class reads the bucket name once, then builds a fresh authorized
 * request per operation, follows page tokens for listings and rewrite tokens for copies, and keeps
 * the last HTTP client so Close and CancelOperations can reach it. The Drive helper fetches every
 * folder, links items into a tree by parent id, narrows it to the requested path and depth,
 * fetches those folders' children in parallel batches, and flattens the result into paths. That
 * pass also records a path-to-id map, which get relies on for later downloads.
 */
using System;

namespace evdefen
{
namespace api
{
namespace storage
{

/// <summary>
/// Bucket-backed storage provider; every request is authorized with the "token" cache value of the
/// configuration provider as a Bearer header.
/// </summary>
internal class JSONCloudStorage_Google_Storage: JSONStorage, IStorageProvider
{
  private readonly JSONfigurationProvider cfp;
  private readonly LoggableOutputStream output;
  /// <summary>
  /// Bucket name, read once in the constructor and URI-encoded into every request URL.
  /// </summary>
  private readonly string _uriStr;
  /// <summary>
  /// Client of the most recent WriteFile, DoesFileExist or copy request; it is replaced on each of
  /// those calls, so Close and CancelOperations only reach the latest one.
  /// </summary>
  private HttpClient client;

  public JSONCloudStorage_Google_Storage(JSONfigurationProvider cfp, LoggableOutputStream output)
  {
    this.cfp = cfp;
    this.output = output;

    _uriStr = cfp.getConfigurationValue("BucketName");

    PropertySet connection = this.cfp.getConnection();
    // Registers the JSON paths of the error message and code on the shared connection, so later
    // responses can report API errors from those fields.
    string[] errors = new string[] { "/json/error/message" };
    string[] errcode = new string[] { "/json/error/code" };
    JSONHelpers.addErrorPaths(connection, errors, errcode);
  }

  /// <summary>
  /// Streams the object's media (alt=media) from the bucket into the output stream given to the
  /// constructor; the stream stays open until Close.
  /// </summary>
  public void WriteFile(StorageFile file) {
    string uri = "https://storage.googleapis.com/storage/v1/b/" + JSONHelpers.encodeURIComponent(_uriStr) + "/o/" + JSONHelpers.encodeURIComponent(file.Path) + "?alt=media";
    HttpRequestFactory http = new HttpRequestFactory(this.cfp.getConnection());
    client = new HttpClient(http);
    http.setAuthorization("Bearer " + cfp.GetCacheValue("token"));
    http.setTimeout(10000000);
    http.setUrl(uri);
    client.setDownloadStream(output);
    client.request();
  }

    /// <summary>
    /// Collects all objects under a folder prefix by repeating the list request until no
    /// nextPageToken comes back, accumulating every page in one delegate.
    /// </summary>
    public StorageFiles GetFiles(StorageFile file) {
        string folderpath = file.Path;
        // Appending the slash keeps the prefix from matching sibling names: "docs" would also
        // match "docs2/x", but "docs/" does not. An empty path stays empty and lists the whole
        // bucket.
        if (folderpath.Length > 0 && !folderpath.EndsWith("/")) { folderpath += "/"; }

        string path = folderpath;

        GetFilesDelegate getFilesDel = new GetFilesDelegate(cfp);
        // Despite its name, this holds the page token of the previous response; null on the first
        // pass so no pageToken parameter is sent.
        string uri = null;
        do {
        TList<QueryParameter> parameters = new TList<QueryParameter>();
        parameters.Add(
          new QueryParameter("prettyPrint", "false"));
        parameters.Add(
          new QueryParameter("fields", "items(name,updated,timeCreated),nextPageToken"));
        parameters.Add(
          new QueryParameter("project", this.cfp.GetCacheValue("ProjectId")));
        if (!String.IsNullOrEmpty(path))
        {
          parameters.Add(
            new QueryParameter("prefix", path));
        }
        if (uri != null)
        {
          parameters.Add(
            new QueryParameter("pageToken", uri));
        }

        string queryPath = "https://storage.googleapis.com/storage/v1/b/" + JSONHelpers.encodeURIComponent(_uriStr) + "/o" + UrlBuilder.BuildQueryString(parameters);
        uri = readObjects(this.cfp, queryPath, "/json/items", getFilesDel);
        } while (!String.IsNullOrEmpty(uri));

        return getFilesDel.getFiles();
    }

  /// <summary>
  /// Performs one GET, feeds each element under the given path to the reader's readObject, and
  /// returns the response's nextPageToken, which is empty or null on the last page.
  /// </summary>
  private static string readObjects(JSONfigurationProvider cfp, string url, string path, IJSONRead reader)
  {
    HttpRequestFactory http = new HttpRequestFactory(cfp.getConnection());
    http.setUrl(url);
    http.setAuthorization("Bearer " + cfp.getConnection().GetCacheValue("token"));
    http.setAccept("application/json");
    http.setContentType("application/json");
    string data = new DefaultContextFactory().createContext(new HttpClient(http), "GET");
    JSONReader jr = new JSONReader(cfp.getContext());
    // The token node is selected before parsing so that readValue can return it once the items
    // have been handed to the reader.
    jr.selectNode("/json/nextPageToken");
    jr.eof(false);
    jr.navigate(path);
    jr.setReadingFunction(reader);
    jr.parse(data);
    string nextPageToken = jr.readValue();
    return nextPageToken;
  }

  /// <summary>
  /// Turns each listed object into a StorageFile and keeps them in one list across all pages.
  /// </summary>
  private sealed class GetFilesDelegate : IJSONRead
  {
    private readonly StorageFiles filelist;

    public GetFilesDelegate(JSONfigurationProvider cfp)
    {
      filelist = JSONStorageHelpers.createStorageFiles(cfp);
    }

    /// <summary>
    /// Derives name and kind from the full object name: "a/b/c.txt" gives name "c.txt" and a file,
    /// while "a/b/" gives an empty name and a folder, because its last slash is also its final
    /// character.
    /// </summary>
    public void readObject(ProviderContext obj)
    {
      PropertySet tmpValue = obj.selectCurrentNode();

      string pathOrg = tmpValue.GetCacheValue("name");
      int e = pathOrg.LastIndexOf("/");
        bool isFile = !pathOrg.EndsWith("/");
        string name = e != -1 ? pathOrg.Substring(e + 1) : pathOrg;
        // Missing timestamps become -1 rather than failing the parse.
        long mtime = !String.IsNullOrEmpty(tmpValue.GetCacheValue("updated")) ? DateParser.parse(tmpValue.GetCacheValue("updated")).getTime() : -1L;
        long ctime = !String.IsNullOrEmpty(tmpValue.GetCacheValue("timeCreated")) ? DateParser.parse(tmpValue.GetCacheValue("timeCreated")).getTime() : -1L;

        filelist.Add(new StorageFile(StorageFileType.cloud_gcloud, pathOrg, name, isFile, mtime, ctime));
    }

    public StorageFiles getFiles()
    {
      StorageFiles val = filelist;
      return val;
    }
  }

  /// <summary>
  /// Closes the shared output stream and the most recent client; either may be null.
  /// </summary>
  public void Close()
  {
    if (output != null) output.close();
    if (client != null) client.close();
  }

    /// <summary>
    /// Returns true only when a metadata GET on the object answers with a success status; any
    /// exception is logged and reported as false rather than thrown.
    /// </summary>
    public bool DoesFileExist(StorageFile file)
    {
        try
        {
            string uri = "https://storage.googleapis.com/storage/v1/b/" + JSONHelpers.encodeURIComponent(_uriStr) + "/o/" + JSONHelpers.encodeURIComponent(file.Path) + "?project=" + this.cfp.GetCacheValue("ProjectId");
            HttpRequestFactory http = new HttpRequestFactory(cfp.getConnection());
            client = new HttpClient(http);
            http.setAuthorization("Bearer " + this.cfp.GetCacheValue("token"));
            http.setUrl(uri);
            client.requestWithStatus();
            return JSONStorageHelpers.IsHTTPSuccess(client.getStatus());
        }
        catch (Exception e)
        {
            JSONStorageHelpers.Log(cfp.getLogger(), e);
            return false;
        }
    }

  /// <summary>
  /// Copies server-side through the rewrite endpoint. A folder source is copied file by file under
  /// destination/sourceName/, keeping relative paths; a file source lands at
  /// destination/sourceName.
  /// </summary>
  public void Copy(StorageFile sourceFile, StorageFile destinationFile)
  {
    if (sourceFile.IsFolder)
    {
      // A folder can only be copied into a folder.
      if (destinationFile.IsFile) throw new StorageException("[GCloud Storage][COPY] The " + destinationFile.Path + " destination path must point to a folder.");
      StorageFiles subFiles = GetFiles(sourceFile);

      string sourceFolder = sourceFile.Path;
      // The pattern collapses runs of slashes, so "backup/" + "/" + "docs" + "/" becomes
      // "backup/docs/".
      string destinationFolder = JSONHelpers.replaceAll(destinationFile.Path + "/" + sourceFile.Name + "/", "\\/+", "/");

      foreach (StorageFile sSubFile in subFiles) {
        // Only file entries are rewritten; folder placeholder objects are not copied.
        if (sSubFile.IsFile) {
          string subFilePath = sSubFile.Path;
          // The relative part is cut at the source path length. For source "docs", listed file
          // "docs/x/a.txt" gives "/x/a.txt", and with destination folder "backup/docs/" the joined
          // path normalizes to "backup/docs/x/a.txt".
          string subRemotePath = subFilePath.Substring(sourceFolder.Length);
          string destinationRemotePath = JSONHelpers.replaceAll(destinationFolder + subRemotePath, "\\/+", "/");

          moveObject(sSubFile, new StorageFile(StorageFileType.cloud_gcloud, destinationRemotePath, sSubFile.Name, true));
        }
      }
    }
    else
    {
      moveObject(sourceFile, new StorageFile(StorageFileType.cloud_gcloud, JSONHelpers.replaceAll(destinationFile.Path + "/" + sourceFile.Name, "\\/+", "/"), sourceFile.Name, true));
    }
  }

  /// <summary>
  /// Sends rewrite requests from source to destination in the same bucket until the response
  /// reports done. Large objects may take several calls, each resuming with the returned
  /// rewriteToken.
  /// </summary>
  private void moveObject(StorageFile source, StorageFile destination)
  {
    string uri = "https://storage.googleapis.com/storage/v1/b/" + JSONHelpers.encodeURIComponent(_uriStr) + "/o/" + JSONHelpers.encodeURIComponent(source.Path) + "/rewriteTo/b/" + JSONHelpers.encodeURIComponent(_uriStr) + "/o/" + JSONHelpers.encodeURIComponent(destination.Path) + "?project=" + this.cfp.GetCacheValue("ProjectId");

    HttpRequestFactory http = new HttpRequestFactory(cfp.getConnection());
    client = new HttpClient(http);
    http.setAuthorization("Bearer " + this.cfp.GetCacheValue("token"));
    http.setContentType("application/json");

    // The body explicitly clears both hold flags on the new object; the same body is sent on every
    // round.
    JSONWriter jsonWriter = new JSONWriter();
    jsonWriter.write("/json/temporaryHold", "false", WriteType.Value);
    jsonWriter.write("/json/eventBasedHold", "false", WriteType.Value);
    client.setRequestData(jsonWriter.ToString());

    string baseUri = uri;
    string rewriteToken = null;
    bool complete;
    do
    {
      // Each retry rebuilds the URL from baseUri, so only the newest rewrite token is appended.
      if (!String.IsNullOrEmpty(rewriteToken))
        uri = baseUri + "&rewriteToken=" + JSONHelpers.urlEncode(rewriteToken);
      http.setUrl(uri);
      string dataStr = new DefaultContextFactory().createContextWithStatus(client);
      JSONDocumentReader jsonReader = new JSONDocumentReader();
      jsonReader.eof(true);
      jsonReader.setInput(dataStr);
      jsonReader.parse();
      jsonReader.selectNode("/json/done");
      // A missing or unparsable "done" reads as false, so the loop asks again.
      complete = JSONHelpers.parseBoolean(JSONHelpers.asString(jsonReader.getText(), true), false);
      if (jsonReader.exists("/json/rewriteToken"))
      {
        jsonReader.selectNode("/json/rewriteToken");
        rewriteToken = JSONHelpers.asString(jsonReader.getText(), true);
      }
    } while (!complete);
  }

  /// <summary>
  /// Moving is refused for this storage; only Copy, which rewrites without deleting the source, is
  /// offered.
  /// </summary>
  public void Move(StorageFile sourceFile, StorageFile destinationFile)
  {
    throw new StorageException("The 'MOVE' operation is not supported for this storage.");
  }

  /// <summary>
  /// Uploading is delegated to the token-exchange helper, which receives the bucket name and target
  /// object path.
  /// </summary>
  public void Upload(StorageFile file, GCloudLoggableInputStream uploadFS) {
    new GoogleAccessTokenExchange(cfp).UploadFile(_uriStr, file.Path, uploadFS);
  }

  /// <summary>
  /// Cancels the shared output stream and the most recent client, so an in-flight download or copy
  /// can be interrupted from another caller.
  /// </summary>
  public void CancelOperations()
  {
    if (output != null) output.cancel();
    if (client != null) client.cancel();
  }

  /// <summary>
  /// The only file type this provider handles is the bucket storage type.
  /// </summary>
  public static StorageFileType[] getValidFileTypes()
  {
    StorageFileType[] fileTypes = new StorageFileType[] {
      StorageFileType.cloud_gcloud
    };

    return fileTypes;
  }
}

/// <summary>
/// Resolves Drive content by path: Drive identifies items by id and parent ids, so paths are
/// rebuilt from a tree of all folders.
/// </summary>
internal sealed class GCloudStorageJSONProvider_GoogleDriveHelper
{
  /// <summary>
  /// Maps a path relative to the listed folder, like "A/B/f.txt", to the Drive id. list replaces it
  /// whenever the requested path is found.
  /// </summary>
  private TDictionary<string, string> idmap = new TDictionary<string, string>();
  /// <summary>
  /// Request wrapper of the latest get or getRootFolderId call; Abort and Close act on it.
  /// </summary>
  private Prefixer pfxr;
  private readonly ProviderContext context;
  private readonly PropertySet connection;
  private readonly JSONfigurationProvider cfp;

  public GCloudStorageJSONProvider_GoogleDriveHelper(JSONfigurationProvider cfp) {
    context = cfp.getContext();
    connection = cfp.getConnection();
    this.cfp = cfp;
  }

  /// <summary>
  /// Downloads the item at a path: it lists the parent folder at depth 0 to refresh the path map,
  /// then looks the path up. For "A/B/f.txt" the parent listed is "A/B"; a path without a slash
  /// lists the root. Nothing is downloaded when the path is not found.
  /// </summary>
  public void get(string id, LoggableOutputStream dstfile) {
    string parent = id.Contains("/") ? id.Substring(0, id.LastIndexOf("/")) : "";
    list(parent, 0);
    string dstId = idmap.getValue(id);
    if (!String.IsNullOrEmpty(dstId))
    {
      HttpRequestFactory http = new HttpRequestFactory(connection);
      http.setUrl("https://www.googleapis.com/drive/v3/files/" + dstId + "?alt=media&supportsAllDrives=true");
      http.setAuthorization("Bearer " + connection.GetCacheValue("token"));
      this.pfxr = new Prefixer(http, null);
      this.pfxr.getClient().setDownloadStream(dstfile);
      this.pfxr.requestWithStatus();
    }
  }

  /// <summary>
  /// Depth comes from the connection: 0 (direct children only) unless IncludeSubdirectories is set,
  /// in which case DirectoryRetrievalDepth applies, defaulting to -1 (unlimited).
  /// </summary>
  public StorageFiles list(string path) {
    int depth = JSONHelpers.parseBoolean(connection.GetCacheValue("IncludeSubdirectories"), false) ? JSONHelpers.parseInt(connection.GetCacheValue("DirectoryRetrievalDepth"), -1) : 0;
    StorageFiles files = list(path, depth);
    return files;
  }

  /**
   * list folder structure on Google Drive
   * @param path full path to the folder on Google Drive, eg. Folder1/Subfolder2
   * @param depth maximum folder depth to list, -1 for no limit
   */
  public StorageFiles list(string path, int depth) {
    // Only one leading and one trailing slash are stripped, so "/A/B/" becomes "A/B".
    if (path.EndsWith("/")) path = path.Substring(0, path.Length - 1);
    if (path.StartsWith("/")) path = path.Substring(1);

    string rootFolderId = getRootFolderId();
    // First pass: every non-trashed folder the user can see, used to build the folder skeleton
    // from the root.
    TList<Folder> gfr = new AsyncRequests(context, connection).query();

    GDResourceList f = new GDResourceList(rootFolderId);
    f.build(gfr);
    f = f.byPath(path, depth);
    StorageFiles list = JSONStorageHelpers.createStorageFiles(cfp);
    if (f != null)
    {
      // Ids of the found folder and of every folder kept below it after depth limiting; their
      // direct children, files included, are fetched next.
      TList<string> ids = f.getIds();
      TList<Folder> children = new AsyncRequests(context, connection, ids).query();
      f.addResources(children);
      // The pseudo-folder for items shared with the user has no real parent, so its content needs
      // a separate query for shared non-folder items.
      if (f.contains("SharedWithMe"))
      {
        TList<Folder> gfr2 = new AsyncRequests(context, connection, true).query();
        f.addResources(gfr2);
      }

      list = f.toStorageFiles(path, cfp);
      idmap = f.getIdMap();
    }
    return list;
  }

  /// <summary>
  /// Asks the files endpoint for the id of the "root" alias; the first parsed object is expected to
  /// carry it under "Id".
  /// </summary>
  public string getRootFolderId() {
    JSONObjectReader jr = new JSONObjectReader(context);
    jr.navigate(null, "/json", true);

    HttpRequestFactory http = new HttpRequestFactory(connection);
    http.setUrl("https://www.googleapis.com/drive/v3/files/root?fields=id&supportsAllDrives=true");
    http.setAuthorization("Bearer " + connection.GetCacheValue("token"));
    http.setAccept("application/json");
    http.setContentType("application/json");

    this.pfxr = new Prefixer(http, jr);
    this.pfxr.requestWithStatus();

    string rootFolderId = jr.getObjects().get(0).GetCacheValue("Id");
    return rootFolderId;
  }

  public void Abort() {
    this.pfxr.Abort();
  }

  public void Close() {
    this.pfxr.Close();
  }

  /// <summary>
  /// Runs one or more Drive search queries on a thread pool and collects every returned item into a
  /// single list. The constructor chosen decides the query: children of given ids, all folders, or
  /// shared non-folder items.
  /// </summary>
  private sealed class AsyncRequests: IExecutorListener
  {
    private readonly ProviderContext context;
    private readonly PropertySet connection;
    private readonly TList<string> ids;
    private readonly bool returnOnlyShared;
    private readonly TList<Folder> resources = new TList<Folder>();
    /// <summary>
    /// Counts finished tasks, successful or failed; query waits until it reaches the number
    /// submitted.
    /// </summary>
    private int resourceCounter = 0;
    private Exception exception = null;

    public AsyncRequests(ProviderContext context, PropertySet connection) {
      this.context = context;
      this.connection = connection;
      this.ids = null;
      returnOnlyShared = false;
    }

    public AsyncRequests(ProviderContext context, PropertySet connection, bool returnOnlyShared) {
      this.context = context;
      this.connection = connection;
      this.ids = null;
      this.returnOnlyShared = returnOnlyShared;
    }

    public AsyncRequests(ProviderContext context, PropertySet connection, TList<string> ids) {
      this.context = context;
      this.connection = connection;
      this.ids = ids;
      returnOnlyShared = false;
    }

    /// <summary>
    /// Builds the query strings, submits one task per string, polls until all have reported, and
    /// returns the items they produced.
    /// </summary>
    public TList<Folder> query() {
      TList<string> inids = new TList<string>();
      if (ids != null && ids.size() > 0)
      {
        // Ids are chunked into groups of 50 OR-ed "in parents" terms per query. For example, 120
        // ids yield three queries, covering ids 0-49, 50-99 and 100-119.
        const int MAX_QUERIES = 50;
        int qCounter = 0;
        while (qCounter < ids.size()) {
          TStringBuilder sb = new TStringBuilder("trashed=false AND (");
          int addedToQuery = 0;
          for (int i = qCounter; i < qCounter + MAX_QUERIES && i < ids.size(); i++)
          {
            // The pseudo-folder id is not a real Drive id and is left out; a chunk left with no
            // ids adds no query.
            if (JSONHelpers.equals(ids.get(i), "SharedWithMe"))
            {
              continue;
            }
            if (addedToQuery > 0)
            {
              sb.Append(" or ");
            }
            addedToQuery++;
            sb.Append("'").Append(ids.get(i)).Append("' in parents");
          }
          sb.Append(")");
          if (addedToQuery > 0)
          {
            inids.Add(sb.ToString());
          }
          qCounter += MAX_QUERIES;
        }
      }
      else
      {
        if (returnOnlyShared)
        {
          inids.Add("trashed=false AND mimeType!='application/vnd.google-apps.folder' AND sharedWithMe=true");
        }
        else
        {
          inids.Add("trashed=false AND mimeType='application/vnd.google-apps.folder'");
        }
      }

      // The pool size comes from MaxThreads and defaults to 5.
      ThreadedJSONReadsExecutor p = new ThreadedJSONReadsExecutor(this, JSONHelpers.parseInt(connection.GetCacheValue("MaxThreads"), 5));
      try
      {
        int total = inids.size();
        for (int i = 0; i < inids.size(); i++)
        {
          p.submit(new ResourceListRequestCallable(i, inids.get(i), context, connection, resources));
        }
        // Polls every 20 units of time until every submitted task has called back. With no
        // queries, total is 0 and the loop ends after one wait.
        do
        {
          JSONHelpers.waitOn(new object(), 20);
        } while (resourceCounter < total);

        // Only the last recorded failure is rethrown, wrapped, after all tasks have finished.
        if (exception != null) throw new StorageRuntimeException("", JSONHelpers.getCause(exception));
      }
      finally
      {
        // shutdownNow runs on both success and failure paths, so worker threads end even when the
        // wait throws.
        p.shutdownNow();
      }
      return resources;
    }

    public void onAfterExecute(WorkerThread r) {
    }

    public void onBeforeExecute(WorkerThread r) {
    }

    public void onComplete(WorkerThread r) {
    }

    public void onProgress(WorkerThread r, Runnable task) {
    }

    /// <summary>
    /// Interlocked keeps the counter exact when workers finish at the same time.
    /// </summary>
    public void onSuccessfulExecute(WorkerThread r, Runnable task) {
      System.Threading.Interlocked.Increment(ref resourceCounter);
    }

    /// <summary>
    /// Failed tasks also count as finished, so the wait loop ends; the error is kept for query to
    /// rethrow.
    /// </summary>
    public void onErrorExecute(WorkerThread r, Runnable task, Exception t) {
      System.Threading.Interlocked.Increment(ref resourceCounter);
      exception = t;
    }

    /// <summary>
    /// One query task: pages through the files endpoint for its query string and appends each item
    /// to the shared result list.
    /// </summary>
    private sealed class ResourceListRequestCallable: Runnable, IJSONRead
    {
      private readonly int requestNumber;
      private readonly string q;
      private readonly ProviderContext context;
      private readonly PropertySet newCon;
      private readonly TList<Folder> resources;

      public ResourceListRequestCallable(int requestNumber, string q, ProviderContext context, PropertySet connection, TList<Folder> resources)
      {
        this.requestNumber = requestNumber;
        this.q = q;
        this.context = context;
        this.resources = resources;
        // Each task works on its own copy of the connection properties instead of the shared
        // connection object.
        newCon = PropertySetFactory.create();
        JSONHelpers.copyProperties(connection, newCon, false);
      }

      /// <summary>
      /// Requests pages of up to 1000 items across all drives, repeating with nextPageToken until
      /// the token is empty.
      /// </summary>
      public void run(WorkerThread worker) {
        string pageToken = null;
        do {
          TList<QueryParameter> parameters = new TList<QueryParameter>();
          parameters.Add(
            new QueryParameter("supportsAllDrives", "true"));
          parameters.Add(
            new QueryParameter("corpora", "user"));
          parameters.Add(
            new QueryParameter("fields", "files(id,name,parents,shared,modifiedTime,createdTime,mimeType),nextPageToken"));
          parameters.Add(
            new QueryParameter("pageSize", "1000"));
          parameters.Add(
            new QueryParameter("includeItemsFromAllDrives", "true"));
          if (pageToken != null)
          {
            parameters.Add(
              new QueryParameter("pageToken", pageToken));
          }
          parameters.Add(
            new QueryParameter("q", q));

          JSONReader jr = new JSONReader(context);
          jr.navigate("/json/files");
          jr.selectNode("/json/nextPageToken");
          jr.eof(false);
          jr.setReadingFunction(this);
          HttpRequestFactory http = new HttpRequestFactory(newCon);
          http.setUrl("https://www.googleapis.com/drive/v3/files" + UrlBuilder.BuildQueryString(parameters));
          http.setAuthorization("Bearer " + newCon.GetCacheValue("token"));
          http.setAccept("application/json");
          http.setContentType("application/json");

          Prefixer pfxr = new Prefixer(http, jr);
          pfxr.requestWithStatus();

          pageToken = jr.readValue();
        } while (!String.IsNullOrEmpty(pageToken));
      }

      public void readObject(ProviderContext obj)
      {
        PropertySet tmpValue = obj.selectCurrentNode();

        /**
         *      "modifiedTime": datetime,
         *      "createdTime": datetime,
         *      "id": string,
         *      "name": string,
         *      "parents": [
         *        string
         *      ],
         *      "shared": boolean,
         *      "mimeType": string,
         */
        long mtime = !String.IsNullOrEmpty(tmpValue.GetCacheValue("modifiedTime")) ? DateParser.parse(tmpValue.GetCacheValue("modifiedTime")).getTime() : -1L;
        long ctime = !String.IsNullOrEmpty(tmpValue.GetCacheValue("createdTime")) ? DateParser.parse(tmpValue.GetCacheValue("createdTime")).getTime() : -1L;
        // Anything whose mimeType is not the folder type is treated as a file.
        Folder res = new Folder(tmpValue.GetCacheValue("id"), tmpValue.GetCacheValue("name"), !JSONHelpers.equals(tmpValue.GetCacheValue("mimeType"), "application/vnd.google-apps.folder"), null, mtime, ctime);
        bool shared = JSONHelpers.parseBoolean(tmpValue.GetCacheValue("shared"), false);

        int len = tmpValue.GetNodeCount("parents");

        string[] pars = new string[0];
        // An item shared with the user but with no visible parent is filed under the
        // "SharedWithMe" pseudo-parent, which ties it to the pseudo-folder node under the root.
        if (len == 0 && shared)
        {
          pars = new string[] { "SharedWithMe" };
        }
        else if (len > 0)
        {
          pars = new string[len];
          for (int i = 0; i < len; i++)
          {
            pars[i] = tmpValue.GetIndexNodeValue("parents", i);
          }
        }
        res.setParents(pars);
        resources.Add(res);
      }

      public string getTaskName() {
        string val = "GetGoogleDriveResources-" + this.requestNumber;
        return val;
      }
    }
  }

  /// <summary>
  /// Tree of Drive items rooted at one folder, with the operations that narrow it and flatten it
  /// into path-named StorageFiles.
  /// </summary>
  private sealed class GDResourceList
  {
    private readonly Folder root;
    private readonly TDictionary<string, string> idmap = new TDictionary<string, string>();

    public GDResourceList(Folder root) {
      this.root = root;
    }

    /// <summary>
    /// Creates the root node named "root" with a "SharedWithMe" child whose parent is the root id,
    /// so the pseudo-folder sits beside real top-level items.
    /// </summary>
    public GDResourceList(string rootFolderId) {
      root = new Folder(rootFolderId, "root", -1L);
      root.addChild(new Folder("SharedWithMe", "SharedWithMe", new string[] { rootFolderId }));
    }

    /// <summary>
    /// Breadth-first from the root and the pseudo-folder: each dequeued node pulls in every item
    /// that lists its id among its parents, and each newly added item is queued in turn. Items
    /// unreachable from the root are never added.
    /// </summary>
    public void build(TList<Folder> gfr) {
      TLinkedList<Folder> queue = new TLinkedList<Folder>();
      queue.Add(root);
      queue.Add(root.getChilds().get(0));
      while (queue.size() > 0)
      {
        Folder parent = queue.remove(0);
        foreach (Folder f in gfr)
        {
          if (JSONHelpers.contains(f.getParents(), parent.getID()))
          {
            queue.Add(f);
            setResource(root, f.getID(), f.getName(), f.isFile(), f.getParents(), f.getModifiedTime(), f.getCreationTime());
          }
        }
      }
    }

    /// <summary>
    /// Adds items whose ids are not already in the tree under every node that is one of their
    /// parents; items whose parents are not in the tree are dropped.
    /// </summary>
    public void addResources(TList<Folder> gfr) {
      foreach (Folder f in gfr)
      {
        if (contains(f.getID())) continue;
        setResource(root, f.getID(), f.getName(), f.isFile(), f.getParents(), f.getModifiedTime(), f.getCreationTime());
      }
    }

    /// <summary>
    /// Returns the subtree at the path with branches below the depth removed, or null if a path
    /// segment is not found. The subtree shares its nodes with this tree.
    /// </summary>
    public GDResourceList byPath(string path, int depth) {
      GDResourceList found = findByPath(path);
      if (found != null)
      {
        limitDepth(found.root, 0, depth);
      }
      return found;
    }

    public TList<string> getIds() {
      TList<string> ids = new TList<string>();
      collectIds(root, ids);
      return ids;
    }

    public StorageFiles toStorageFiles(string subname, JSONfigurationProvider cfp) {
      StorageFiles list = JSONStorageHelpers.createStorageFiles(cfp);
      addTo(root, subname, list);
      return list;
    }

    public TDictionary<string, string> getIdMap() {
      TDictionary<string, string> val = idmap;
      return val;
    }

    public bool contains(string tofind) {
      bool res = contains(root, tofind);
      return res;
    }

    /// <summary>
    /// Walks the whole tree and attaches a new node under every node whose id is among the parents,
    /// so an item with two parents present appears twice.
    /// </summary>
    void setResource(Folder node, string id, string name, bool isFile, string[] parents, long mtime, long ctime)
    {
      if (JSONHelpers.contains(parents, node.getID()))
      {
        node.addChild(new Folder(id, name, isFile, parents, mtime, ctime));
      }

      foreach (Folder child in node.getChilds())
      {
        setResource(child, id, name, isFile, parents, mtime, ctime);
      }
    }

    /// <summary>
    /// Matches path segments against child names one level at a time, using the first child with
    /// the matching name. For "A/B", root leads to A (level 1), then A leads to B (level 2 equals
    /// the segment count), so B is returned. An empty path returns the root; a missing segment
    /// empties the queue and yields null.
    /// </summary>
    private GDResourceList findByPath(string path) {
      GDResourceList result = null;
      string[] parts = JSONHelpers.split(path, "/");
      int level = 0;
      TLinkedList<Folder> queue = new TLinkedList<Folder>();
      queue.Add(root);
      while (queue.size() > 0)
      {
        Folder current = queue.remove(0);
        if (level == parts.Length || String.IsNullOrEmpty(path))
        {
          result = new GDResourceList(current);
          break;
        }
        foreach (Folder child in current.getChilds())
        {
          if (JSONHelpers.equals(child.getName(), parts[level]))
          {
            queue.Add(child);
            level++;
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Clears the children of nodes at the depth limit. Depth 0 clears the root's own children,
    /// depth 1 keeps the root's children but clears theirs, and -1 never clears.
    /// </summary>
    private void limitDepth(Folder node, int level, int depth) {
      bool tooDeep = depth != -1 && level + 1 > depth;
      if (tooDeep)
      {
        node.resetChilds();
      }
      else
      {
        foreach (Folder child in node.getChilds())
        {
          limitDepth(child, level + 1, depth);
        }
      }
    }

    /// <summary>
    /// Pre-order collection that includes the subtree root itself and, at the top, the
    /// pseudo-folder id, which the query builder skips.
    /// </summary>
    private void collectIds(Folder node, TList<string> ids) {
      ids.Add(node.getID());
      foreach (Folder child in node.getChilds())
      {
        collectIds(child, ids);
      }
    }

    /// <summary>
    /// Depth-first flattening: each child gets the path subname/name, an entry in the id map, and
    /// "Id" and "Parents" extra info; only folders are descended into.
    /// </summary>
    private void addTo(Folder node, string subname, TList<StorageFile> list) {
      foreach (Folder @as in node.getChilds())
      {
        //set listitem values
        string newName = !String.IsNullOrEmpty(subname) ? subname + "/" + @as.getName() : @as.getName();
        StorageFile li = new StorageFile(StorageFileType.cloud_gdrive, newName, @as.getName(), @as.isFile(), @as.getModifiedTime(), @as.getCreationTime());
        li.additionalInfo("Id", @as.getID());
        li.additionalInfo("Parents", String.Join(",", @as.getParents()));
        idmap.Put(newName, @as.getID());
        list.Add(li);

        if (@as.isFile()) continue;
        this.addTo(@as, newName, list);
      }
    }

    /// <summary>
    /// Visits every node with no early exit and reports whether any id equals the one sought.
    /// </summary>
    private bool contains(Folder node, string tofind) {
      bool res = node.getID().Equals(tofind);
      foreach (Folder @as in node.getChilds())
      {
        res |= contains(@as, tofind);
      }
      return res;
    }
  }

  /// <summary>
  /// Node of the Drive tree; it serves for both files and folders, and times stay -1 unless given.
  /// </summary>
  private sealed class Folder
  {
    private readonly string rootID;
    private readonly string rootName;
    private readonly bool file;
    private string[] pars;
    private TList<Folder> childs = new TList<Folder>();
    private long mtime = -1;
    private long ctime = -1;

    public Folder(string id, string name, long mtime) {
      rootID = id;
      rootName = name;
      file = false;
      pars = null;
      this.mtime = mtime;
    }

    public Folder(string id, string name, string[] pars) {
      rootID = id;
      rootName = name;
      file = false;
      this.pars = pars;
    }

    public Folder(string id, string name, bool isFile, string[] pars, long mtime, long ctime) {
      rootID = id;
      rootName = name;
      this.file = isFile;
      this.pars = pars;
      this.mtime = mtime;
      this.ctime = ctime;
    }

    public void addChild(Folder v) {
      childs.Add(v);
    }

    public string getID() {
      string val = rootID;
      return val;
    }

    public string getName() {
      string val = rootName;
      return val;
    }

    public TList<Folder> getChilds() {
      TList<Folder> val = childs;
      return val;
    }

    public string[] getParents() {
      string[] val = pars;
      return val;
    }

    public void setParents(string[] val) {
      pars = val;
    }

    public bool isFile() {
      bool val = file;
      return val;
    }

    /// <summary>
    /// Replaces the child list instead of clearing it, so a list obtained earlier from getChilds
    /// keeps its contents.
    /// </summary>
    public void resetChilds() {
      childs = new TList<Folder>();
    }

    public long getModifiedTime() {
      long val = mtime;
      return val;
    }

    public long getCreationTime() {
      long val = ctime;
      return val;
    }
  }
}
}
}
}
