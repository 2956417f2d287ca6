/*
 * Implements the storage-pool operations against the Box REST API, addressing every item by its
 * Box id. Each operation first resolves the item through _retrieveResourceId. That method uses the
 * root id '0' for an empty path, keeps an id already stored on the item, or looks the id up by
 * path with the search endpoint and then, when search finds no match, by walking folder listings.
 * All HTTP traffic goes through _doBaseConnect, which parses JSON entry arrays into a
 * BoxItemCollector and returns the next paging marker. Exists issues DELETE requests; Copy, Move
 * and Upload throw.
 */
using System;
using System.Collections;

namespace DataProvider {
	internal class BoxStorage : IPool, IResettable {
    //instance variables
    private readonly ConnectionSettings4 _storage;
    private readonly ConnectionHandler2 _progressMonitor;
    /// <summary>
    /// Holds the latest request built by _doBaseConnect, so Flush and ClearValue can release or
    /// reset it; every call replaces it.
    /// </summary>
    private HttpRequest _request;

    public BoxStorage(ConnectionSettings4 storage, ConnectionHandler2 progressMonitor) {
      _storage = storage;
      _progressMonitor = progressMonitor;
    }

    #region operations

    public void Download(RemoteItem storageNode) {
      storageNode = _retrieveResourceId(storageNode);
      // Only files are downloaded. An unresolved item or a folder returns without any request.
      if (storageNode != null && storageNode.IsFile()) {
        _doBaseConnect("https://api.box.com/2.0/files/" + storageNode.GetAttribute("Id") + "/content", _progressMonitor, "GET");
      }
    }

    public FilteredNodeList List(RemoteItem storageNode) {
      storageNode = _retrieveResourceId(storageNode);
      FilteredNodeList retorno;
      if (storageNode != null && storageNode.IsDirectory()) {
        BoxItemCollector collector = new BoxItemCollector(storageNode.GetFullPath(), _storage);
        // Passing true makes _fetchItems follow markers to the last page, so the list holds every
        // child. Entries get the folder path, which ends in '/', as their prefix.
        _fetchItems(storageNode.GetAttribute("Id"), null, collector, true);
        retorno = collector.GetResult();
      } else {
        retorno = StorageHelper.createList(_storage);
      }
      return retorno;
    }

    public void Flush() {
      if (_progressMonitor != null) {
        _progressMonitor.AbortSession();
      }
      if (_request != null) {
        _request.Release();
      }
    }

    public bool Exists(RemoteItem storageNode) {
      Boolean wasDeleted = false;
      try {
        storageNode = _retrieveResourceId(storageNode);
        if (storageNode != null) {
          // Deletes through the files or the folders endpoint according to the item type, and
          // returns true once the request completes. Only DetailedException is caught and logged;
          // other exceptions propagate. An unresolved item returns false with no request sent.
          _doBaseConnect((storageNode.IsFile() ? "https://api.box.com/2.0/files" : "https://api.box.com/2.0/folders") + "/" + storageNode.GetAttribute("Id"), "DELETE");
          wasDeleted = true;
        }
      }
      catch (DetailedException e) {
        StorageHelper.logError(_storage.getLogger(), e);
      }
      return wasDeleted;
    }

    public void Copy(RemoteItem source, RemoteItem destination) {
      throw new ParseException("The 'COPY' operation is not supported for this storage.");
    }

    public void Move(RemoteItem source, RemoteItem destination) {
      throw new ParseException("The 'MOVE' operation is not supported for this storage.");
    }

    public void Upload(RemoteItem storageNode, DataStream source) {
      throw new ParseException("The 'UPLOAD' operation is not supported for this storage.");
    }

    public void ClearValue() {
      if (_progressMonitor != null) {
        _progressMonitor.CloseSession();
      }
      if (_request != null) {
        _request.Reset();
      }
    }
    #endregion

    #region Static lists (for defaults) and local methods
    public static EntryKind[] GetSupportedNodeTypes() {
      EntryKind[] retorno = {EntryKind.Box};
      return retorno;
    }

    private RemoteItem _retrieveResourceId(RemoteItem storageNode) {
      RemoteItem newStorageNode;
      if (StringUtil.isNullOrEmpty(storageNode.GetFullPath())) {
        //the root folder has the ID '0'
        storageNode = new RemoteItem(EntryKind.Box, "", "", false);
        storageNode.AddAttribute("Id", "0");
        newStorageNode = storageNode;
      } else {
        // Without a stored id the item is searched for. A match replaces the caller's item but
        // keeps the caller's path, and no match makes the result null.
        if (StringUtil.isNullOrEmpty(storageNode.GetAttribute("Id"))) {
          ConnectionSettings4.logDebug("Updating StorageNode's extra info by listing resources. " + "BoxStorageSource.ID_EXTRA_INFO is missing. Ensure that you are using " + "StorageNode(Storage storageSourceType, String absolutePath, Hashtable extraInfo) as the " + "StorageNode's constructor.");

          RemoteItem foundNode = _tryFindByName(storageNode);
          if (foundNode != null) {
            foundNode.SetFullPath(storageNode.GetFullPath());
            storageNode = foundNode;
          } else {
            storageNode = null;
          }
        } else if (!(storageNode.IsDirectory() || storageNode.IsFile())) {
          // An item with an id but no type is treated as a folder.
          storageNode.SetEntryType(RemoteItem.EntryType.Folder);
        }

        if (storageNode != null) {
          String newPath = storageNode.GetFullPath();
          // Every resolved non-root item gets a trailing slash, files included, e.g. "a/b.txt"
          // becomes "a/b.txt/". When the caller's item already had an id, it is changed in place.
          newPath = newPath.EndsWith("/") ? newPath : newPath + "/";
          storageNode.SetFullPath(newPath);
        }
        newStorageNode = storageNode;
      }

      return newStorageNode;
    }

    private RemoteItem _tryFindByName(RemoteItem storageNode) {

      String folderId = null;
      // Path segments line up by index with the path collection that BoxItemCollector builds, so
      // segment k is compared with path entry k.
      String[] pathSegments = StringUtil.split(storageNode.GetFullPath(), true, "/");

      RecordList2<NameValuePair4> queryParameters = new RecordList2<NameValuePair4>();

      String singleType = storageNode.IsFile() ? "file" : storageNode.IsDirectory() ? "folder" : null;

      if (!StringUtil.isNullOrEmpty(singleType)) {
        queryParameters.Add(new NameValuePair4("type", singleType));
      }
      // Asks for path_collection so each result carries its ancestor chain. Results come 200 per
      // page, starting at offset 0.
      queryParameters.Add(new NameValuePair4("fields", "id,name,type,created_at,modified_at,path_collection"));
      queryParameters.Add(new NameValuePair4("content_types", "name"));
      queryParameters.Add(new NameValuePair4("query", "\"" + storageNode.GetFileName() + "\""));
      queryParameters.Add(new NameValuePair4("limit", StringUtil.toString(200)));

      NameValuePair4 offsetKvp = new NameValuePair4("offset", "0");
      queryParameters.Add(offsetKvp);
      // The ancestor filter is added to the query only once a folder id is known. After that its
      // value is changed in place.
      NameValuePair4 ancestorKvp = new NameValuePair4("ancestor_folder_ids", folderId);

      FilteredNodeList parsedEvents;
      try {
        do {
          if (!(StringUtil.isNullOrEmpty(folderId) || queryParameters.Contains(ancestorKvp))) {
            queryParameters.Add(ancestorKvp);
          }

          BoxItemCollector parsingCompletedHandler = new BoxItemCollector(null, _storage);

          //since the pair is already added we just need to update its value and the query string should be updated as well

          this._doBaseConnect("https://api.box.com/2.0/search" + ConnectionHelper.BuildQueryString(queryParameters), "/json/entries", parsingCompletedHandler, null, "GET");
          parsedEvents = parsingCompletedHandler.GetResult();

          ItemEnumerator<RemoteItem> enumerator = parsedEvents.CreateEnumerator();
          try {
            while (enumerator.MoveNext()) {
              RemoteItem next = enumerator.Current;

              #region find corresponding folder ID for current path segment
              RecordList2<BoxPathEntry> pathEntries = (RecordList2<BoxPathEntry>) next.GetAttributes().get("PathCollectionEntries");
              BoxPathEntry folderEntry = new BoxPathEntry(folderId);
              // BoxPathEntry equality compares ids only, so this finds where the deepest folder
              // matched so far sits in the result's ancestor chain.
              int folderIndex = pathEntries.IndexOf(folderEntry);

              // Once a folder is known, results outside that folder are skipped.
              if (!StringUtil.isNullOrEmpty(folderId) && folderIndex == -1) {
                continue;
              }

              int startIndex = folderIndex != -1 ? folderIndex + 1 : 0;

              // Walks forward from the known folder, comparing names with path segments. The first
              // mismatch ends this result, and a match on the last segment returns it. Example:
              // "a/b/c.txt" with chain a(1), b(2), c.txt(3) matches a and b, setting the folder id
              // to 1 and then 2, and returns at c.txt.
              for (int index = startIndex; index < pathEntries.Length(); index++) {
                BoxPathEntry pathEntry = pathEntries.GetAt(index);
                String pathSegment = pathSegments[index];
                if (!StringUtil.equals(pathSegment, pathEntry.name)) {
                  break;
                }

                if (index == pathSegments.Length - 1) {
                  return next;
                }
                folderId = pathEntry.id;
              }
              #endregion
            }
          }
          finally {
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null) disposable.Dispose();
          }
          #region generate a query for the next step of the traversal
          // When no deeper folder was matched, the next page of the same query is requested 200
          // further on. Otherwise the search restarts at offset 0 inside the new deepest folder.
          if (StringUtil.equals(ancestorKvp.Value, folderId)) {
            offsetKvp.Value = StringUtil.toString(StringUtil.toInt32(offsetKvp.Value) + 200);
          }
          else {
            offsetKvp.Value = "0";
            ancestorKvp.Value = folderId;
          }
          #endregion
        }
        while (parsedEvents.Length() >= 200);
      }
      catch (ParseErrorDetails e) {
        // A 429 (too many requests) code stops the search quietly; other parse errors propagate.
        if (!StringUtil.equals("429", e.GetCode())) {
          throw;
        }
      }
      // When the search finds no full match, listing continues from the deepest folder id found,
      // or from the root when none was found.
      return _searchFolderForFile(folderId, storageNode);
    }

    private RemoteItem _searchFolderForFile(String folderId, RemoteItem storageNode) {
      // Starts at the given folder or at the root id '0'.
      string currentFolderId = StringUtil.forceText(folderId, "0");
      String[] pathSegments = StringUtil.split(storageNode.GetFullPath(), true, "/");
      RemoteItem foundNode;
      int segmentIndex = 0;
      do {
        String offset = null;
        foundNode = null;
        do {
            BoxItemCollector collector = new BoxItemCollector(null, _storage);
            // Passing false makes _fetchItems send a single request per call. The returned marker
            // drives the inner loop, which ends on a name match or when no marker is left.
            offset = _fetchItems(currentFolderId, offset, collector, false);
            FilteredNodeList parsedEvents = collector.GetResult();
            ItemEnumerator<RemoteItem> enumerator = parsedEvents.CreateEnumerator();

            try {
              while (enumerator.MoveNext()) {
                RemoteItem next = enumerator.Current;
                // The matching child becomes the folder whose items are listed for the next
                // segment.
                if (StringUtil.equals(pathSegments[segmentIndex], next.GetFileName())) {
                  currentFolderId = next.GetAttribute("Id");
                  foundNode = next;
                  break;
                }
              }
            }
            finally {
              IDisposable disposable = enumerator as IDisposable;
              if (disposable != null) disposable.Dispose();
            }
        } while (!StringUtil.isNullOrEmpty(offset) && foundNode == null);
        segmentIndex += 1;
      } while (segmentIndex < pathSegments.Length && foundNode != null);
      return foundNode;
    }

    /// <summary>
    /// Lists a folder's items with marker paging, 1000 per request, sending the records to
    /// completedHandler and returning the marker for the next page.
    /// </summary>
    private String _fetchItems(String folderId, String offset, IOutputSink completedHandler, bool recursiveRetrieval) {
      String retorno;
      do {
        RecordList2<NameValuePair4> modificableList = new RecordList2<NameValuePair4>();
        modificableList.Add(new NameValuePair4("usemarker", "true"));
        modificableList.Add(new NameValuePair4("fields", "id,name,type,created_at,modified_at"));
        modificableList.Add(new NameValuePair4("limit", "1000"));

        if (!StringUtil.isNullOrEmpty(offset)) {
          modificableList.Add(new NameValuePair4("marker", offset));
        }
        String itemsUri = "https://api.box.com/2.0/folders/" + folderId + "/items" + ConnectionHelper.BuildQueryString(modificableList);
        offset = _doBaseConnect(itemsUri, "/json/entries", completedHandler, null, "GET");
      } while (recursiveRetrieval && !StringUtil.isNullOrEmpty(offset));
      retorno = offset;
      return retorno;
    }

    #region connection
    private String _doBaseConnect(String uri, String method) {
      String retorno = _doBaseConnect(uri, (ConnectionHandler2) null, method);
      return retorno;
    }

    private String _doBaseConnect(String uri, ConnectionHandler2 progressMonitor, String method) {
      String retorno = _doBaseConnect(uri, null, null, progressMonitor, method);
      return retorno;
    }

    private String _doBaseConnect(String uri, String jsonPath, IOutputSink completedHandler, ConnectionHandler2 progressMonitor, String method) {
      HttpRequest2 requestSettings = new HttpRequest2(_storage.getProperties(), _storage.getLogger());
      requestSettings.SetUrl(uri);
      // Every request carries the token setting as a bearer token and asks for JSON. The error
      // code and message paths feed the retry settings.
      requestSettings.SetAuthorization("Bearer " + _storage.getPropertyString("token"));
      requestSettings.SetAccept("application/json");
      ConnectionProperties<String, String[]> errorPaths = new ConnectionProperties<String, String[]>();
      errorPaths.put("errorcodepath", new String[] { "/json/code" });
      errorPaths.put("errormessagepath", new String[] { "/json/message" });
      requestSettings.ApplyRetrySettingsFromMap(errorPaths);
      // The new request replaces _request, so Flush and ClearValue act on the most recent call.
      _request = new HttpRequest(requestSettings);
      String retorno = null;
      try {
        if (progressMonitor != null) {
          _request.SetHandler(progressMonitor);
        }
        // With a handler, the response is always fetched with GET whatever method is passed.
        // Entries at jsonPath go to the handler, and the value at "/json/next_marker" is returned
        // as the paging marker.
        if (completedHandler != null) {
          String response = new ReplayListener().Fetch(_request, "GET");
          JsonStream stream = new JsonStream(_storage.getConnectionString());
          stream.SetFragment("/json/next_marker");
          stream.SetPageEnabled(false);
          stream.WritePath(jsonPath);
          stream.SetSink(completedHandler);
          stream.ParseMarkup(response);
          retorno = stream.GetLastValue();
        } else {
          // Without a handler, the request runs with the given method and null is returned.
          _request.Execute(method);
        }
      } finally {
        // The request is reset even when the call throws.
        _request.Reset();
      }
      return retorno;
    }
    #endregion
    #endregion

    #region Nested Classes

    /// <summary>
    /// Turns Box JSON entries into RemoteItems tagged with their Box id; entries other than files
    /// and folders are ignored.
    /// </summary>
    private sealed class BoxItemCollector : IOutputSink {
      private readonly String _relativePath;
      private readonly FilteredNodeList _parsedEvents;

      public BoxItemCollector(String relativePath, ConnectionSettings4 storage) {
        // A null prefix becomes empty, so search results carry only their short name as path.
        _relativePath = StringUtil.forceText(relativePath, "");
        _parsedEvents = StorageHelper.createList(storage);
      }

      public FilteredNodeList GetResult() {
        FilteredNodeList retorno = _parsedEvents;
        return retorno;
      }

      public void ParseEntry(RequestContext record) {
        AttributeCollection2 row = record.getRow();

        if (StringUtil.equals(row.get("type"), "file") || StringUtil.equals(row.get("type"), "folder")) {
          String id = row.get("id");
          String shortName = row.get("name");
          String absolutePath = _relativePath + shortName;
          long lastModified = (!StringUtil.isNullOrEmpty(row.get("modified_at"))) ? DateTimeParser.parse(row.get("modified_at")).getTime() : -1;
          long creationTime = (!StringUtil.isNullOrEmpty(row.get("created_at"))) ? DateTimeParser.parse(row.get("created_at")).getTime() : -1;

          RecordList2<BoxPathEntry> pathCollection = null;
          String totalCount = row.get("path_collection.total_count");
          // The ancestor chain is built only when the response includes path_collection. Example:
          // total_count 3 reads indexed entries 1 and 2 and then appends the item itself, giving
          // three entries.
          if (!StringUtil.isNullOrEmpty(totalCount)) {
            String xPath = "path_collection.entries.";
            int maxPath = StringUtil.toInt32(totalCount);
            pathCollection = new RecordList2<BoxPathEntry>();
            for (int i = 1; i < maxPath; i++) {
              pathCollection.Add(new BoxPathEntry(row.get(xPath + "id", i), row.get(xPath + "name", i)));
            }
            pathCollection.Add(new BoxPathEntry(id, shortName));
          }

          RemoteItem storageNode = new RemoteItem(EntryKind.Box, absolutePath, shortName, StringUtil.equals(row.get("type"), "file"), lastModified, creationTime);
          storageNode.AddAttribute("Id", id);

          if (pathCollection != null) {
            storageNode.GetAttributes().put("PathCollectionEntries", pathCollection);
          }
          _parsedEvents.Add(storageNode);
        }
      }
    }

    /// <summary>
    /// Equality uses only the id, so a lookup entry built with just an id matches a full entry, and
    /// the name takes no part.
    /// </summary>
    private sealed class BoxPathEntry {
      public readonly String id;
      public String name;

      public BoxPathEntry(String id) {
        this.id = id;
      }

      public BoxPathEntry(String id, String name) {
        this.id = id;
        this.name = name;
      }

      public override bool Equals(Object other) {
        bool retorno;
        if (!(other is BoxPathEntry)) {
          retorno = false;
        } else {
          BoxPathEntry pathEntry = (BoxPathEntry) other;
          retorno = StringUtil.equals(id, pathEntry.id);
        }
        return retorno;
      }
    }
    #endregion
  }
}
