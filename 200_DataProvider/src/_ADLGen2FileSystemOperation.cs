/*
 * Implements the storage-pool operations for Azure Data Lake Storage Gen2 over one shared
 * DataLakeRequest. Each operation joins an optional workspace path prefix to the item path, wraps
 * it with the configured file-system name and puts the ADLGen2Domain setting in front to form the
 * request URL. Listing is delegated to AdlsGen2PathLister, which pages through the filesystem
 * listing with continuation tokens and receives each JSON path record through ParseEntry. Upload
 * is delegated to DataLakeUploader, Exists sends recursive DELETE requests, and Copy and Move
 * throw.
 */
using System;
using System.Threading;

namespace DataProvider {
  internal class AdlsGen2Storage : IPool, IResettable {

    private readonly ConnectionSettings4 _storage;
    private readonly ConnectionHandler2 _progressMonitor;
    private readonly DataLakeRequest _storageSource;
    private readonly String _pathPrefix;

    public AdlsGen2Storage(ConnectionSettings4 storage, ConnectionHandler2 progressMonitor) {
      _storage = storage;

      // The locations of the error message and code in the JSON error body are registered on the
      // settings' properties, but only when settings are given.
      if (_storage != null)
      {
        AttributeCollection2 storageProperties = _storage.getProperties();
        String[] messagePaths = { "/json/error/message" };
        String[] codePaths = { "/json/error/code" };

        StringUtil.setErrorPaths(storageProperties, messagePaths, codePaths);
      }

      _progressMonitor = progressMonitor;
      _storageSource = new DataLakeRequest();
      // The prefix is computed once and is non-empty only for workspace connections.
      _pathPrefix = _getPathPrefix(storage);
    }
    //operations
    public void Download(RemoteItem item) {
      String relativePath = PathUtils.JoinPaths(_pathPrefix, item.GetFullPath());
      // Example: file system "fs" and path "dir/a.txt" give "fs/dir/a.txt", then normalized, which
      // is appended directly after the ADLGen2Domain value.
      String normalizedResourcePath = AdlsGen2Url.BuildPath(_storage.getConnectionPropertyString("ADLGen2FileSystem"), relativePath, false);
      String uri = _storage.getConnectionPropertyString("ADLGen2Domain") + normalizedResourcePath;
      // Streams the response body through the progress monitor with a GET for the configured
      // ADLGen2Account.
      _storageSource.SendStreamRequest(_storage.getConnection(), _storage.getProperties(), _progressMonitor, uri, _storage.getConnectionPropertyString("ADLGen2Account"), "GET", null);
    }
    public FilteredNodeList List(RemoteItem item) {
      String relativePath = PathUtils.JoinPaths(_pathPrefix, item.GetFullPath());
      AdlsGen2PathLister lister = new AdlsGen2PathLister(_storageSource, _storage, _pathPrefix);
      FilteredNodeList retValue = lister.ListPaths(relativePath);

      return retValue;
    }
    public void Flush() {
      if (_progressMonitor != null) {
        _progressMonitor.AbortSession();
      }

      // Aborts the progress session before finishing the request session.
      _storageSource.FinishSession();
    }
    public bool Exists(RemoteItem item) {
      bool retorno;
      try {
        String normalizedNodePath = PathUtils.JoinPaths(_pathPrefix, item.GetFullPath());
        // Only one trailing slash is removed, so a directory path such as "dir/" targets "dir".
        if (normalizedNodePath.EndsWith("/")) {
          normalizedNodePath = StringSlicer.subString(normalizedNodePath, 0, normalizedNodePath.Length - 1);
        }
        String continuation = null;
        do {
          String normalizedResourcePath = AdlsGen2Url.BuildPath(_storage.getConnectionPropertyString("ADLGen2FileSystem"), normalizedNodePath, false);
          // recursive=true is always sent. The Timeout setting is passed through when present.
          String uri = _storage.getConnectionPropertyString("ADLGen2Domain") + normalizedResourcePath + "?recursive=true";
          if (!StringUtil.isNullOrEmpty(_storage.getPropertyString("Timeout"))) {
            uri = uri + "&timeout=" + _storage.getPropertyString("Timeout");
          }
          if (continuation != null) {
            uri = uri + "&continuation=" + continuation;
          }
          // The request method is DELETE: this method removes the item and reports success, rather
          // than testing whether it exists.
          _storageSource.SendRequest(_storage.getConnection(), _storage.getProperties(), uri, _storage.getConnectionPropertyString("ADLGen2Account"), "DELETE", null);
          continuation = null;
          CookieJar responseHeaders = _storageSource.GetResponse();
          // Large deletions can take several calls. The loop resends with the x-ms-continuation
          // response header value until the server stops returning one.
          if (responseHeaders != null && responseHeaders.ContainsKey("x-ms-continuation")) {
            continuation = (String) responseHeaders.get("x-ms-continuation");
          }
        } while (continuation != null);
        // Returns true only when every round finished without an exception. Any failure is logged
        // and reported as false instead of being thrown.
        retorno = true;
      } catch (Exception e) {
        StorageHelper.logError(_storage.getLogger(), e);
        retorno = false;
      }
      return retorno;
    }
    public void Copy(RemoteItem source, RemoteItem destination) {
      throw new ParseException("The 'COPY' operation is not supported for this storage.");
    }
    public void Move(RemoteItem source, RemoteItem destination) {
      throw new ParseException("The 'MOVE' operation is not supported for this storage.");
    }
    public void Upload(RemoteItem item, DataStream source) {
      String relativePath = PathUtils.JoinPaths(_pathPrefix, item.GetFullPath());
      new DataLakeUploader(_storage).UploadStream(relativePath, source);
    }
    public void ClearValue() {
      if (_progressMonitor != null) {
        _progressMonitor.CloseSession();
      }

      _storageSource.CloseSession();
    }
    //Static lists (for defaults) and local methods
    public static EntryKind[] GetSupportedNodeTypes() {
      EntryKind[] retorno = {EntryKind.AdlsGen2, EntryKind.AdlsGen2Secure, EntryKind.AdlsGen2Workspace};
      return retorno;
    }
    //aux
    private String _getPathPrefix(ConnectionSettings4 storage) {
      String retorno;
      // For workspace connections the prefix is the last piece produced by splitting the leading
      // segments that GetLeadingSegments returns for the connection URI with a count of 2. An
      // empty split gives an empty prefix.
      if (storage != null && storage.getStorageSourceType() == EntryKind.AdlsGen2Workspace) {
        String uri = storage.getUri();
        String leadingSegments = PathUtils.GetLeadingSegments(uri, null, 2);
        String[] splitPath = StringUtil.split(leadingSegments, true, "/", true);
        retorno = splitPath.Length == 0 ? "" : splitPath[splitPath.Length - 1];
      } else {
        retorno = "";
      }
      return retorno;
    }
  }

  /// <summary>
  /// Collects one listing into _items. ListPaths creates _items fresh on each call and JsonStream
  /// calls back into ParseEntry for each path record, so one instance can't run two listings at the
  /// same time.
  /// </summary>
  internal sealed class AdlsGen2PathLister : IOutputSink {
    private readonly DataLakeRequest _storageSource;
    private readonly ConnectionSettings4 _storage;
    private FilteredNodeList _items;
    private readonly String _pathPrefix;

    public AdlsGen2PathLister(DataLakeRequest storageSource, ConnectionSettings4 storage, String pathPrefix) {
      _storageSource = storageSource;
      _storage = storage;
      _pathPrefix = pathPrefix;
    }
    public FilteredNodeList ListPaths(String path) {
      _items = StorageHelper.createList(_storage);
      String continuation = null;
      // The URL path holds only the file-system name; the directory to list goes into the query
      // string.
      String normalizedResourcePath = AdlsGen2Url.BuildPath(_storage.getConnectionPropertyString("ADLGen2FileSystem"), "", false);
      String uri;
      String response;
      CookieJar responseHeaders;
      JsonStream stream;
      do {
        // IncludeSubDirectories, default false, decides whether the listing is recursive.
        uri = _storage.getConnectionPropertyString("ADLGen2Domain") + normalizedResourcePath + _getQueryString(path, continuation, StringUtil.toBoolean(_storage.getPropertyString("IncludeSubDirectories"), false));
        response = _storageSource.SendRequest(_storage.getConnection(), _storage.getProperties(), uri, _storage.getConnectionPropertyString("ADLGen2Account"), "GET", null);

        continuation = null;
        responseHeaders = _storageSource.GetResponse();
        // A continuation header means more pages remain, and its value is sent with the next
        // request.
        if (responseHeaders != null && responseHeaders.ContainsKey("x-ms-continuation")) {
          continuation = (String) responseHeaders.get("x-ms-continuation");
        }
        stream = new JsonStream(_storage.getConnectionString());
        stream.SetSink(this);
        // Each page is parsed from "/json/paths/" with this lister as the sink, so ParseEntry adds
        // the records to _items.
        stream.WriteValue(response, "/json/paths/");
      } while (continuation != null);

      // A result of exactly one file whose path equals the requested path means a file was listed
      // rather than a directory, so an empty list is returned. Example: listing "dir/a.txt" and
      // getting back only "dir/a.txt".
      if (_items.Length() != 1 || _items.GetAt(0).IsDirectory() || !StringUtil.equals(_items.GetAt(0).GetFullPath(), path)) {
        return _items;
      }
      return StorageHelper.createList(_storage);
    }
    private String _getQueryString(String path, String continuation, bool includeSubDirectories) {
      // A path of "/" means the file-system root, which is listed by sending no directory
      // parameter.
      if (path.Equals("/")) {
        path = "";
      }
      RecordList2<NameValuePair4> queryParameters = new RecordList2<NameValuePair4>();
      queryParameters.Add(new NameValuePair4("recursive", StringUtil.toStringOfBoolean(includeSubDirectories).ToLower()));
      queryParameters.Add(new NameValuePair4("resource", "filesystem"));
      queryParameters.Add(new NameValuePair4("timeout", "901"));
      // Both continuation and directory are added when both are set; otherwise whichever one is
      // set is added. Example: path "data/" with no token gives recursive, resource, timeout and
      // directory=data.
      if (!(StringUtil.isNullOrEmpty(path) || StringUtil.isNullOrEmpty(continuation))) {
        queryParameters.Add(new NameValuePair4("continuation", continuation));
        queryParameters.Add(new NameValuePair4("directory", AdlsGen2Url.TrimTrailingSlash(path)));
      } else if (!StringUtil.isNullOrEmpty(path)) {
        queryParameters.Add(new NameValuePair4("directory", AdlsGen2Url.TrimTrailingSlash(path)));
      } else if (!StringUtil.isNullOrEmpty(continuation)) {
        queryParameters.Add(new NameValuePair4("continuation", continuation));
      }
      string retorno = ConnectionHelper.BuildQueryString(queryParameters);
      return retorno;
    }
    public void ParseEntry(RequestContext record) {
      AttributeCollection2 row = record.getRow();
      bool isDirectory = StringUtil.toBoolean(row.get("isDirectory"), false);
      String name = row.get("name");
      // Strips the prefix length from the front of the returned name, so workspace entries come
      // back relative to the prefix. With an empty prefix the name is kept whole.
      name = StringSlicer.subString(name, _pathPrefix.Length);
      name = PathUtils.RemoveTrailingSlash(name);
      String[] splitName = StringUtil.split(name, true, "/");
      // The short name is the last segment, e.g. "dir/sub/a.txt" gives "a.txt".
      String resourceShortName = splitName[splitName.Length - 1];
      long lastModified = _getTimestamp(row.get("lastmodified"));
      long creationTime = _getTimestamp(row.get("creationtime"));
      // Directories get a trailing slash in their full path and are flagged as not files. All
      // entries use EntryKind.AdlsGen2 whatever the connection kind, and missing timestamps become
      // -1.
      _items.Add(new RemoteItem(EntryKind.AdlsGen2, name + (isDirectory ? "/" : ""), resourceShortName, !isDirectory, lastModified, creationTime));
    }
    private long _getTimestamp(String timestamp) {
      long retorno = StringUtil.isNullOrEmpty(timestamp) ? -1 : DateTimeParser.parse(timestamp).getTime();
      return retorno;
    }

  }
}
