/*
 * Wraps Microsoft Graph drive requests. Properties pick a drive (by drive, group, site or user id,
 * else the signed-in user's drive) and an item (by id, path, relative path or special folder), and
 * BuildUrl turns them into request addresses for the folder, file, copy, delete, download and
 * listing operations. Listing responses are read by ReadPendingItems and ReadItem into
 * ResourceRecord objects, kept in pendingItems and forwarded to the owner when it is an
 * IEventSource. Uploads with content open an upload session and send byte ranges to its URL. The
 * per-request flags absoluteUrl, keepQuery, skipAuthHeader and uploadRequest are set just before a
 * request and cleared by ResetUploadState after it.
 */
using System;

namespace QueryRewriting {
  internal class DriveClient : ApiClientBase, IEventSource, IAuthProvider, IB2Session {
    /// <summary>
    /// An owner that implements IEventSource becomes eventSink; otherwise the Forward methods drop
    /// every event. authHelper is created with this client as its last argument and given the
    /// sign-in authorize and token endpoints, and ResetState then passes it the same arguments
    /// again.
    /// </summary>
    public DriveClient(object owner, object settings) : base(owner, settings) {
      bool notSource = !(owner is IEventSource);
      if (!notSource) {
        eventSink = (IEventSource)owner;
      }
      authHelper = new DiagnosticsLogger(null, settings, this);
      authHelper.D("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
      this.ResetState();
    }

    /// <summary>
    /// Puts the selection, listing and upload fields back to their defaults: -1 for lastListMode
    /// and maxResults, 0 for listDrivesScope, "anonymous" for linkScope, "0.0" for versionText and
    /// the Graph service as endpoint. It runs from the constructor and again from ResetSession, so
    /// every step here must also be valid on a newly built object.
    /// </summary>
    private void ResetState() {
      uploadRequest = false;
      skipAuthHeader = false;
      absoluteUrl = false;
      keepQuery = false;
      // Listing modes are 0 to 3, so -1 never equals a mode, and ListResources cannot treat the
      // first listing as a continuation.
      lastListMode = -1;
      listDrivesScope = 0;
      listSharedResources = false;
      // -1 keeps $top off list requests, because ListResources makes its $top call only when
      // maxResults is above zero.
      maxResults = -1;
      renameIfExists = false;
      HV("application/json");
      gt(1);
      nextLink.i();
      conflictBehavior.i();
      stateText.i();
      versionText.U("0.0");
      stateText2.i();
      copyStatusUrl.i();
      copyToDrive.i();
      linkScope.U("anonymous");
      driveId.i();
      childItems.Clear();
      stateText3.i();
      endpoint.U("https://graph.microsoft.com");
      groupId.i();
      base.G.Clear();
      deltaLink.i();
      relativePath.i();
      remoteId.i();
      remotePath.i();
      pendingItems.Clear();
      contentBuffer.v();
      parentId.i();
      uploadUrl.i();
      searchNextLink.i();
      siteId.i();
      userId.i();
      specialFolder.i();
      clientCreatedTime.i();
      clientModifiedTime.i();
      uploadExpDate.i();
      accessToken.i();
      // authHelper gets the same endpoints as in the constructor, so a session reset also restores
      // its sign-in setup.
      authHelper.D("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
    }

    /// <summary>
    /// The token is kept in accessToken as well as in the base client. UploadBytes copies
    /// accessToken back into the base when the base's token is empty, unless the request skips the
    /// auth header.
    /// </summary>
    public override void SetAccessToken(string token) {
      accessToken.U(token);
      base.SetAccessToken(token);
    }

    /// <summary>
    /// Returns the local copy, not the base client's, so the value survives the base token being
    /// cleared by ApplyTempAuth or for the length of an upload request.
    /// </summary>
    public override string GetAccessToken() {
      string token = accessToken.L();
      return token;
    }

    public string GetNextLink() {
      string value = nextLink.L();
      return value;
    }
    public void SetNextLink(string value) {
      // nextLink and the delta link read by GetRootPath are kept mutually exclusive. When T is
      // positive for both the new link and the current root path, SetRootPath("") runs before
      // nextLink is stored, and SetRootPath makes the mirror check against GetNextLink.
      bool clearOther = (T(value) > 0 && T(GetRootPath()) > 0);
      if (clearOther) {
        SetRootPath("");
      }
      nextLink.U(value);
    }

    public string GetLinkScope() {
      string value = linkScope.L();
      return value;
    }
    /// <summary>
    /// The value goes into a scratch buffer and is checked against the two accepted scopes. Any
    /// other value throws 202 and leaves linkScope as it was. The stored text is the scratch
    /// buffer's content after its no-argument U call, not the raw argument.
    /// </summary>
    public void SetLinkScope(string value) {
      TextBuffer scope = new TextBuffer();
      scope.U(value);
      scope.U();
      bool valid = scope.rm("anonymous") || scope.rm("organization");
      if (!valid) {
        throw new InteropException(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
      }
      linkScope.U(scope.L());
    }

    public void SetDriveId(string value) {
      driveId.U(value);
    }

    public virtual ObjectList GetChildItems() {
      ObjectList items = childItems;
      return items;
    }

    public string GetEndpoint() {
      string value = endpoint.L();
      return value;
    }
    /// <summary>
    /// An endpoint whose buffer reports zero length falls back to the Graph service default.
    /// Otherwise one trailing '/' is dropped, so BuildRequestUrl can append "/v1.0" without
    /// producing a double slash.
    /// </summary>
    public void SetEndpoint(string value) {
      endpoint.U(value);
      endpoint.e();
      bool hasValue = !(endpoint.K() == 0);
      if (!hasValue) {
        endpoint.U("https://graph.microsoft.com");
      } else {
        bool endsWithSlash = endpoint.rK("/");
        if (endsWithSlash) {
          endpoint.m(0, endpoint.K() - 1);
        }
      }
    }

    public int GetListDrivesScope() {
      int value = listDrivesScope;
      return value;
    }
    public void SetListDrivesScope(int value) {
      // Only 0, 1 and 2 pass. Anything else throws 202 and keeps the previous scope.
      bool valid = (value >= 0 && !(value > 2));
      if (!valid) {
        throw new InteropException(202, "ListDrivesScope must be set to 0, 1, or 2.");
      }
      listDrivesScope = value;
    }

    public int GetMaxResults() {
      int value = maxResults;
      return value;
    }
    public void SetMaxResults(int value) {
      // Valid values are -1, meaning no $top is sent, or 1 to 1000. Example: 0 fails the first
      // test and 1001 the second, and both throw 202.
      bool valid = ((value == -1 || value >= 1) && !(value > 1000));
      if (!valid) {
        throw new InteropException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
      }
      maxResults = value;
    }

    public string GetRootPath() {
      string value = deltaLink.L();
      return value;
    }
    public void SetRootPath(string value) {
      // Mirror of SetNextLink: a non-empty root path clears a held nextLink before deltaLink is
      // stored.
      bool clearOther = (T(value) > 0 && T(GetNextLink()) > 0);
      if (clearOther) {
        SetNextLink("");
      }
      deltaLink.U(value);
    }

    public string GetRemoteId() {
      string value = remoteId.L();
      return value;
    }
    public void SetRemoteId(string value) {
      remoteId.U(value);
    }

    public string GetRemotePath() {
      string value = remotePath.L();
      return value;
    }
    public void SetRemotePath(string value) {
      remotePath.U(value);
    }

    public bool GetRenameIfExists() {
      bool value = renameIfExists;
      return value;
    }
    public void SetRenameIfExists(bool value) {
      renameIfExists = value;
    }
    public string GetParentId() {
      string value = parentId.L();
      return value;
    }
    public void SetParentId(string value) {
      parentId.U(value);
    }

    public virtual ObjectList GetPendingItems() {
      ObjectList items = pendingItems;
      return items;
    }

    /// <summary>
    /// Stores into searchNextLink. Mode 2 of ListResources uses it as the request URL when it is
    /// set and overwrites it after every search page.
    /// </summary>
    public void SetSearchQuery(string value) {
      searchNextLink.U(value);
    }
    public bool GetListSharedResources() {
      bool value = listSharedResources;
      return value;
    }

    /// <summary>
    /// The base session is reset first. ResetState then clears the links, selection and
    /// upload-session fields held in this class.
    /// </summary>
    public override void ResetSession() {
      base.ResetSession();
      ResetState();
    }

    /// <summary>
    /// Acts as both getter and setter for named options. Each branch returns the current value when
    /// option.T() is true and otherwise stores the option's value, then falls through to return "".
    /// ResourceClientCreatedTime, ResourceClientModifiedTime, SubSites and UsersGroups also require
    /// option.T() in their condition, so a write to one of them falls through to the final else
    /// branch.
    /// </summary>
    protected internal override string ReadProperty(OptionReader option) {
      if (option.D("ClientCreatedTime")) {
        if (option.T()) {
          return clientCreatedTime.L();
        }
        clientCreatedTime.U(option.h());
      } else if (option.D("ClientModifiedTime")) {
        if (option.T()) {
          return clientModifiedTime.L();
        }
        clientModifiedTime.U(option.h());
      } else if (option.D("CopyStatusUrl")) {
        if (option.T()) {
          return copyStatusUrl.L();
        }
        copyStatusUrl.U(option.h());
      } else if (option.D("CopyToDrive") || option.D("CopyToDocumentLibrary")) {
        if (option.T()) {
          return copyToDrive.L();
        }
        copyToDrive.U(option.h());
      } else if (option.D("CreateLinkScope")) {
        if (option.T()) {
          return GetLinkScope();
        }
        SetLinkScope(option.h());
      } else if (option.D("Endpoint") || option.D("URL")) {
        if (option.T()) {
          return GetEndpoint();
        }
        SetEndpoint(option.h());
      } else if (option.D("GroupId")) {
        if (option.T()) {
          return groupId.L();
        }
        groupId.U(option.h());
      } else if (option.D("ListDrivesScope")) {
        if (option.T()) {
          return Convert.ToString(GetListDrivesScope());
        }
        // Numeric options are checked by their setters, which throw 202 when the value is out of
        // range.
        SetListDrivesScope(option.S());
      } else if (option.D("ListSharedResources")) {
        if (option.T()) {
          return listSharedResources ? "True" : "False";
        }
        listSharedResources = option.L();
      } else if (option.D("MaxResults")) {
        if (option.T()) {
          return Convert.ToString(GetMaxResults());
        }
        SetMaxResults(option.S());
      } else if (option.D("RelativePath")) {
        if (option.T()) {
          return relativePath.L();
        }
        relativePath.U(option.h());
      } else if (option.D("RenameIfExists")) {
        if (option.T()) {
          return GetRenameIfExists() ? "True" : "False";
        }
        SetRenameIfExists(option.L());
      } else if (option.D("ResourceClientCreatedTime") && option.T()) {
        int index = option.c();
        bool valid = (index >= 0 && index < GetPendingItemCount());
        if (!valid) {
          throw new InteropException(605, "Invalid index.");
        }
        return GetPendingItem(index).m();
      } else if (option.D("ResourceClientModifiedTime") && option.T()) {
        int index = option.c();
        bool valid = (index >= 0 && index < GetPendingItemCount());
        if (!valid) {
          throw new InteropException(605, "Invalid index.");
        }
        return GetPendingItem(index).i();
      } else if (option.D("SiteId")) {
        if (option.T()) {
          return siteId.L();
        }
        siteId.U(option.h());
      } else if (option.D("SubSites") && option.T()) {
        TextBuffer sites = new TextBuffer();
        ListSubSites(sites);
        return sites.L();
      } else if (option.D("UploadExpDate")) {
        if (option.T()) {
          return uploadExpDate.L();
        }
        uploadExpDate.U(option.h());
      } else if (option.D("UsersGroups") && option.T()) {
        TextBuffer groups = new TextBuffer();
        ListUserGroups(groups);
        return groups.L();
      } else if (option.D("Range")) {
        if (option.T()) {
          return base.M.L();
        }
        base.M.U(option.i());
      } else if (option.D("UserId")) {
        if (option.T()) {
          return userId.L();
        }
        userId.U(option.i());
      } else if (option.D("SpecialFolders")) {
        if (option.T()) {
          return specialFolder.L();
        }
        specialFolder.U(option.i());
      } else {
        // Names not matched above go to authHelper first, and when authHelper.j accepts the
        // option, authHelper.i's result is returned. A LogLevel write is also handed to authHelper
        // and then still reaches the base class, so both receive it.
        bool handledByAuth = (authHelper != null && authHelper.j(option));
        if (handledByAuth) {
          return authHelper.i(option);
        }
        if (option.D("LogLevel") && !option.T()) {
          authHelper.i(option);
        }
        return base.ReadProperty(option);
      }
      // Reached after every setter branch.
      return "";
    }

    /// <summary>
    /// Needs a selected resource and at least one of newName or targetParentId with a positive T,
    /// otherwise 604 is thrown before any request. The request asks the service to respond
    /// asynchronously, and MoveOrCopyItem keeps the monitor URL from the Location header in
    /// copyStatusUrl.
    /// </summary>
    public void CopyItem(string targetParentId, string newName) {
      EnsureResourceSelected();
      bool hasInput = (newName != null && T(newName) != 0 || targetParentId != null && T(targetParentId) != 0);
      if (!hasInput) {
        throw new InteropException(604, "At least one of NewName or ParentId must be specified when calling this method.");
      }
      MoveOrCopyItem(targetParentId, newName, true);
    }

    /// <summary>
    /// Sends a JSON body to the selected item's children collection. The body holds the conflict
    /// behaviour ("rename" when renameIfExists, else "fail"), the folder name, fileSystemInfo when
    /// either client time is set, and a folder object. No resource has to be selected; with none
    /// set, BuildUrl targets the drive root. The new folder's id is read from /json/id of the
    /// response.
    /// </summary>
    public string CreateFolder(string folderName) {
      rO(folderName, "FolderName must be specified when calling this method.");
      TextBuffer url = new TextBuffer();
      BuildItemUrl("children", "", url);
      UpdateConflictBehavior();
      K();
      E.HT();
      E.S("@microsoft.graph.conflictBehavior", (renameIfExists ? "rename" : "fail"), 2);
      E.S("name", folderName, 2);
      bool hasTimes = (clientCreatedTime.K() > 0 || clientModifiedTime.K() > 0);
      if (hasTimes) {
        E.CP("fileSystemInfo");
        E.HT();
        i("createdDateTime", clientCreatedTime.L(), 2);
        i("lastModifiedDateTime", clientModifiedTime.L(), 2);
        E.HR();
      }
      E.S("folder", "{}", 0);
      E.HR();
      this.X(url.L(), 2, E.S());
      this.O("/json/id");
      string id = this.O();
      return id;
    }

    /// <summary>
    /// Targets the selected item's own URL, with no suffix, using method code 6 and an empty body.
    /// </summary>
    public void DeleteItem() {
      EnsureResourceSelected();
      TextBuffer url = new TextBuffer();
      BuildItemUrl("", "", url);
      this.X(url.L(), 6, "");
    }

    /// <summary>
    /// Fetches the item's metadata first. A folder is rejected with 607, and for a file item.rK()
    /// is passed to DownloadContent as its size.
    /// </summary>
    public void DownloadItem() {
      EnsureResourceSelected();
      ResourceRecord item = new ResourceRecord();
      QueryItems(GetRemoteId(), GetRemotePath(), relativePath.L(), item);
      bool isFolder = (item.re() != 0);
      if (isFolder) {
        throw new InteropException(607, "The currently selected resource is a folder and cannot be downloaded.");
      }
      DownloadContent(item.rK());
    }

    public void ListItems() {
      // Lists the children of the current selection (mode 1), or the items shared with the user
      // (mode 3) when listSharedResources is true.
      ListResources((listSharedResources ? 3 : 1), "");
    }

    /// <summary>
    /// Works only on an item already in pendingItems, so a listing must have run first. The item is
    /// found by id when RemoteId is set, else by path, and a miss throws 604. The metadata update
    /// always runs for a found item. For files, the update's response is read into a fresh record
    /// and re-uploaded as an existing item; with empty contentBuffer UploadItem skips that upload.
    /// </summary>
    public void RefreshItem() {
      EnsureResourceSelected();
      ResourceRecord item = FindPendingItem(remoteId.L(), remotePath.L());
      bool notFound = (item == null);
      if (notFound) {
        TextBuffer message = new TextBuffer();
        message.U("Could not find an item in the Resource");
        message.L("s collection property");
        // Names "id" when remoteId is non-empty, which matches the precedence FindPendingItem
        // applied.
        message.e(" with the specified resource %s.", new object[] { (remoteId.K() > 0 ? "id" : "path") });
        throw new InteropException(604, message.L());
      }
      UpdateItem(item);
      bool isFolder = (item.re() != 0);
      if (isFolder) {
        return;
      }
      ResourceRecord updated = new ResourceRecord();
      ReadItem("/json", updated);
      UploadItem(updated, false);
    }

    /// <summary>
    /// Uploads contentBuffer as a new file named fileName under the current selection. Empty
    /// content is sent as one direct content request rather than through an upload session. The
    /// returned id is read from /json/id of the last response UploadItem left.
    /// </summary>
    public string CreateFile(string fileName) {
      rO(fileName, "FileName must be specified when calling this method.");
      ResourceRecord item = new ResourceRecord();
      item.YV(fileName);
      UploadItem(item, true);
      this.O("/json/id");
      string id = this.O();
      return id;
    }

    /// <summary>
    /// Virtual hooks over childItems and pendingItems. The listing and lookup code goes through
    /// them rather than through the lists directly.
    /// </summary>
    protected internal virtual void AddChildItem(ChildItem item) {
      childItems.Add(item);
    }

    protected internal virtual void ClearChildItems() {
      childItems.Clear();
    }

    protected internal virtual void AddPendingItem(ResourceRecord item) {
      pendingItems.Add(item);
    }

    protected internal virtual void ClearPendingItems() {
      pendingItems.Clear();
    }

    protected internal virtual int GetPendingItemCount() {
      int count = pendingItems.Count;
      return count;
    }

    /// <summary>
    /// No bounds check here: ReadProperty checks the index first, and FindPendingItem stays below
    /// the count.
    /// </summary>
    protected internal virtual ResourceRecord GetPendingItem(int index) {
      ResourceRecord item = (ResourceRecord)pendingItems[index];
      return item;
    }

    protected internal virtual void RaiseItemEvent(string id, string name, string path, int type, string detail, string info) {
      ForwardItemEvent(id, name, path, type, detail, info);
    }

    /// <summary>
    /// Appends a path in the path-addressed form. An empty path changes nothing. Otherwise the h
    /// calls pair the backslash literals with '/', a ':' is added when the URL has none yet, and
    /// the slashes between URL and path are joined. Example: url "/me/drive/root" with path "a\b"
    /// becomes "/me/drive/root:/a/b".
    /// </summary>
    private void AppendPath(string path, TextBuffer url) {
      bool empty = (T(path) == 0);
      if (empty) {
        return;
      }
      TextBuffer part = new TextBuffer();
      part.U(path);
      part.e();
      part.h("\\\\", "/");
      part.h("\\", "/");
      bool hasColon = url.fL(":");
      if (!hasColon) {
        url.S(':');
      }
      // When both sides have a '/', the path's first character is dropped. When neither has one, a
      // '/' is added. When only one has it, the two are joined as they are.
      bool bothSlashes = (url.rK("/") && part.re("/"));
      if (bothSlashes) {
        part.rL(1);
      } else {
        bool anySlash = (url.rK("/") || part.re("/"));
        if (!anySlash) {
          url.S('/');
        }
      }
      url.fS(part.L());
    }

    /// <summary>
    /// Picks the drive prefix in a fixed order: driveId, then groupId, then siteId, then userId,
    /// and last the signed-in user's drive. Only the first non-empty one is used, so GroupId has no
    /// effect while DriveId is set. Example: siteId "s1" with empty driveId and groupId gives
    /// "/sites/s1/drive".
    /// </summary>
    private void AppendDriveRoot(TextBuffer url) {
      bool hasDrive = (driveId.K() > 0);
      if (hasDrive) {
        url.U("/drives/");
        url.fS(driveId.L());
        return;
      }
      bool hasGroup = (groupId.K() > 0);
      if (hasGroup) {
        url.U("/groups/");
        url.fS(groupId.L());
        url.L("/drive");
        return;
      }
      bool hasSite = (siteId.K() > 0);
      if (hasSite) {
        url.U("/sites/");
        url.fS(siteId.L());
        url.L("/drive");
        return;
      }
      bool hasUser = (userId.K() > 0);
      if (hasUser) {
        url.S("/users/%s/drive", new object[] { userId.L() });
      } else {
        url.U("/me/drive");
      }
    }

    private void BuildItemUrl(string suffix, string extraPath, TextBuffer url) {
      BuildUrl(suffix, GetRemoteId(), GetRemotePath(), relativePath.L(), extraPath, url);
    }

    private void BuildItemUrlFor(string suffix, string itemId, string itemPath, TextBuffer url) {
      BuildUrl(suffix, itemId, itemPath, "", "", url);
    }

    /// <summary>
    /// An id takes precedence over a path. A relative path is appended in the id and special
    /// folder cases. The special folder is used only when both id and path are empty.
    /// </summary>
    private void BuildUrl(string suffix, string itemId, string itemPath, string relative, string extraPath, TextBuffer url) {
      // The URL is assembled in order: drive prefix, item part, extraPath, suffix.
      AppendDriveRoot(url);
      bool hasId = (T(itemId) > 0);
      if (hasId) {
        url.L("/items/");
        url.fS(itemId);
        AppendPath(relative, url);
      } else {
        bool hasPath = (T(itemPath) > 0);
        if (hasPath) {
          url.L("/root");
          AppendPath(itemPath, url);
        } else {
          bool hasSpecial = (specialFolder.K() > 0);
          if (hasSpecial) {
            url.e("/special/%s", new object[] { specialFolder.L() });
            AppendPath(relative, url);
          } else {
            url.L("/root");
          }
        }
      }
      // Every branch appends extraPath. CreateUploadSession and UploadItem pass a new file's name
      // here, so the file lands under the selected item.
      AppendPath(extraPath, url);
      bool hasSuffix = (T(suffix) > 0);
      // On a path-addressed URL, one that contains ':', the suffix has to follow a closing ':'. So
      // a trailing '/' is removed and ':' appended, and then a '/' is made sure of before the
      // suffix. Example: "/me/drive/root:/docs" with "children" becomes
      // "/me/drive/root:/docs:/children", while "/me/drive/items/X" becomes
      // "/me/drive/items/X/children".
      if (hasSuffix) {
        bool hasColon = url.fL(":");
        if (hasColon) {
          bool endsWithSlash = url.rK("/");
          if (endsWithSlash) {
            url.m(0, url.K() - 1);
          }
          url.S(':');
        }
        bool needsSlash = !url.rK("/");
        if (needsSlash) {
          url.S('/');
        }
        url.L(suffix);
      }
    }

    /// <summary>
    /// Builds a JSON body from the conflict behaviour, the new name (for a copy only) and an
    /// optional parentReference. For a copy it goes to the item URL with suffix "copy" using method
    /// code 2; otherwise it goes to the item itself using code 7. Headers are swapped in for the
    /// request and the saved set is put back in finally, so a failed call leaves no Prefer line
    /// behind.
    /// </summary>
    private void MoveOrCopyItem(string targetParentId, string newName, bool copy) {
      TextBuffer url = new TextBuffer();
      TextBuffer headers = new TextBuffer();
      TextBuffer savedHeaders = new TextBuffer();
      savedHeaders.U(Jd());
      headers.U(Jd());
      if (copy) {
        // A CRLF is added only when the existing headers don't end with one, so the Prefer line
        // starts on its own line.
        bool needsBreak = (headers.K() > 0 && !headers.rK("\r\n"));
        if (needsBreak) {
          headers.L("\r\n");
        }
        headers.L("Prefer: respond-async\r\n");
      }
      BuildItemUrl((copy ? "copy" : ""), "", url);
      UpdateConflictBehavior();
      K();
      E.HT();
      E.S("@microsoft.graph.conflictBehavior", conflictBehavior.L(), 2);
      if (copy) {
        i("name", newName, 2);
      }
      bool hasParent = (T(targetParentId) > 0);
      if (hasParent) {
        TextBuffer savedDriveId = new TextBuffer();
        TextBuffer parent = new TextBuffer();
        parent.U(targetParentId);
        E.CP("parentReference");
        E.HT();
        // When CopyToDrive is set, the target parent is resolved against that drive. driveId is
        // swapped for the ResolveRootId lookup and restored in finally, even if the lookup throws.
        if (copy && (copyToDrive.K() > 0)) {
          E.S("driveId", copyToDrive.L(), 2);
          savedDriveId.U(driveId.L());
          driveId.U(copyToDrive.L());
        }
        try {
          // Replaces the literal "root" with the drive's real root item id by making a request;
          // any other id passes through unchanged.
          ResolveRootId(parent);
        } finally {
          if (copy && (copyToDrive.K() > 0)) {
            driveId.U(savedDriveId.L());
          }
        }
        E.S("id", parent.L(), 2);
        E.HR();
      }
      E.HR();
      try {
        Hk(headers.L());
        this.X(url.L(), copy ? 2 : 7, E.S());
      } finally {
        Hk(savedHeaders.L());
      }
      // A copy counts as started only when the response has a Location header. Its value is stored
      // in copyStatusUrl, which the CopyStatusUrl option reads; without it 600 is thrown.
      if (copy) {
        copyStatusUrl.U(this.KJ("Location"));
        bool missing = (copyStatusUrl.K() == 0);
        if (missing) {
          throw new InteropException(600, "Server did not return copy status monitor URL.");
        }
      }
    }

    /// <summary>
    /// Requests the selected item's content. When base.B is above zero or the Range option stored
    /// in base.M is non-empty, a Range header built by Ks is added for this request only. The saved
    /// headers are restored and ii() is called in finally, and w then runs with contentBuffer after
    /// the request.
    /// </summary>
    private void DownloadContent(long size) {
      TextBuffer url = new TextBuffer();
      TextBuffer headers = new TextBuffer();
      TextBuffer savedHeaders = new TextBuffer();
      TextBuffer range = new TextBuffer();
      savedHeaders.U(Jd());
      try {
        BuildItemUrl("content", "", url);
        Kf(true);
        bool useRange = (base.B > 0 || base.M.K() > 0);
        if (useRange) {
          headers.U(Jd());
          bool needsBreak = (headers.K() > 0 && !headers.rK("\r\n"));
          if (needsBreak) {
            headers.L("\r\n");
          }
          Ks(range);
          headers.L("Range: ");
          headers.m(range.m());
          headers.L("\r\n");
          Hk(headers.L());
        }
        e(true, size);
        m(url.L(), 1, "", false);
      } finally {
        Hk(savedHeaders.L());
        ii();
      }
      w(contentBuffer, true);
    }

    /// <summary>
    /// Returns the first match in list order, or null when nothing matches; RefreshItem turns null
    /// into a 604 error.
    /// </summary>
    private ResourceRecord FindPendingItem(string id, string path) {
      bool hasId = (T(id) > 0);
      int count = GetPendingItemCount();
      for (int index = 0; index < count; index++) {
        ResourceRecord item = this.GetPendingItem(index);
        // An id match takes precedence. The path is compared only when no id is given.
        bool idMatches = (hasId && b(id, item.y()) == 0);
        if (idMatches) {
          return item;
        }
        bool pathMatches = (!hasId && b(path, item.ri()) == 0);
        if (pathMatches) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Fetches one item's metadata from an explicit id, path and relative path and fills item from
    /// the response root. The RemoteId and RemotePath selection is neither used nor changed.
    /// </summary>
    protected internal void QueryItems(string itemId, string itemPath, string relative, ResourceRecord item) {
      TextBuffer url = new TextBuffer();
      BuildUrl("", itemId, itemPath, relative, "", url);
      this.X(url.L(), 1, "");
      ReadItem("/json", item);
    }

    private void ListSubSites(TextBuffer result) {
      TextBuffer url = new TextBuffer();
      StringList ids = new StringList();
      url.U("/sites");
      bool hasSite = (siteId.K() > 0);
      if (hasSite) {
        url.e("/%s/sites", new object[] { siteId.L() });
      } else {
        ri("search", "");
      }
      ri("$select", "id");
      this.X(url.L(), 1, "");
      this.O("/json/value");
      int count = base.n();
      // Entries in each value array are addressed from index 1. A next-page link is already
      // absolute and carries its own query, so absoluteUrl and keepQuery make BuildRequestUrl use
      // it as given. ResetUploadState clears both flags after every request.
      while (count > 0) {
        for (int index = 1; index <= count; index++) {
          K("/json/value", index, "/id");
          ids.L(this.O());
        }
        bool hasNext = L("/json/@odata.nextLink", url);
        if (hasNext) {
          absoluteUrl = keepQuery = true;
          this.X(url.L(), 1, "");
          count = base.n();
        } else {
          count = 0;
        }
      }
      h(ids, ";", result);
    }

    private void ListUserGroups(TextBuffer result) {
      TextBuffer url = new TextBuffer();
      StringList ids = new StringList();
      bool hasUser = (userId.K() > 0);
      if (hasUser) {
        url.S("/users/%s/memberOf", new object[] { userId.L() });
      } else {
        url.U("/me/memberOf");
      }
      ri("$select", "id");
      this.X(url.L(), 1, "");
      this.O("/json/value");
      int count = base.n();
      while (count > 0) {
        for (int index = 1; index <= count; index++) {
          K("/json/value", index, "/@odata.type");
          bool isGroup = (b("#microsoft.graph.group", this.O()) == 0);
          if (isGroup) {
            K("/json/value", index, "/id");
            ids.L(this.O());
          }
        }
        bool hasNext = L("/json/@odata.nextLink", url);
        if (hasNext) {
          absoluteUrl = keepQuery = true;
          this.X(url.L(), 1, "");
          count = base.n();
        } else {
          count = 0;
        }
      }
      h(ids, ";", result);
    }

    /// <summary>
    /// Runs one page of a listing. The mode picks the start: 0 is a delta query, 1 the selected
    /// item's children, 2 a search, 3 the items shared with the user. When a continuation link from
    /// the previous page is held, that absolute link is used and followLink stays true. The link
    /// lives in nextLink or deltaLink for mode 0, parentId for modes 1 and 3, and searchNextLink
    /// for mode 2. Otherwise a relative URL is built and followLink becomes false.
    /// </summary>
    private void ListResources(int mode, string query) {
      TextBuffer url = new TextBuffer();
      bool followLink = true;
      switch (mode) {
        case 0:
          // A nextLink equal to "latest" is not a URL. It becomes a token=latest parameter and is
          // cleared, so a fresh delta URL is built below unless a delta link is held.
          if (nextLink.ri("latest")) {
            ri("token", "latest");
            nextLink.i();
          }
          if (nextLink.K() > 0) {
            url.U(nextLink.L());
          } else {
            if (deltaLink.K() > 0) {
              url.U(deltaLink.L());
            } else {
              BuildItemUrlFor("delta", "", "", url);
              followLink = false;
            }
          }
          break;
        case 1:
          if (parentId.K() > 0) {
            url.U(parentId.L());
          } else {
            BuildItemUrl("children", "", url);
            followLink = false;
          }
          break;
        case 3:
          if (parentId.K() > 0) {
            url.U(parentId.L());
          } else {
            if (userId.K() > 0) {
              url.S("/users/%s/drive/sharedWithMe", new object[] { userId.L() });
            } else {
              url.U("/me/drive/sharedWithMe");
            }
            followLink = false;
          }
          break;
        case 2:
          if (searchNextLink.K() > 0) {
            url.U(searchNextLink.L());
          } else {
            BuildItemUrl("search", "", url);
            url.L("(q='");
            url.fS(query);
            url.L("')");
            followLink = false;
          }
          break;
      }
      // maxResults is applied only to a freshly built URL, never to a continuation link.
      bool addTop = (!followLink && maxResults > 0);
      if (addTop) {
        rL("$top", maxResults);
      }
      absoluteUrl = keepQuery = followLink;
      this.X(url.L(), 1, "");
      // Earlier pages are kept only when eqs is set and the call continues the same mode through a
      // held link. A new listing or a change of mode starts from an empty pendingItems. Example:
      // with eqs true, a second ListItems call that follows a held link appends its page to the
      // first page, while a delta listing after it clears the list.
      bool keepItems = (eqs && lastListMode == mode && followLink);
      if (!keepItems) {
        ClearPendingItems();
      }
      ReadPendingItems();
      // Stores this page's links for the next call. When the response has no next link, "" is
      // stored so the following call starts over.
      switch (mode) {
        case 0:
          // On an intermediate delta page nextLink is kept and deltaLink cleared; on the last page
          // it is the reverse, so the next mode 0 call starts from the delta link.
          this.SetNextLink(b("/json/@odata.nextLink") ? this.O() : "");
          SetRootPath(b("/json/@odata.deltaLink") ? this.O() : "");
          break;
        case 1:
        case 3:
          SetParentId(b("/json/@odata.nextLink") ? this.O() : "");
          break;
        case 2:
          SetSearchQuery(b("/json/@odata.nextLink") ? this.O() : "");
          break;
      }
      lastListMode = mode;
    }

    /// <summary>
    /// Reads each /json/value entry, from index 1, into a new record, adds it to pendingItems and
    /// forwards its fields to the event sink. For a shared listing the record is read from the
    /// entry's remoteItem node.
    /// </summary>
    private void ReadPendingItems() {
      TextBuffer path = new TextBuffer();
      this.O("/json/value");
      int count = base.n();
      for (int index = 1; index <= count; index++) {
        ResourceRecord item = new ResourceRecord();
        path.S((listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]"), new object[] { index });
        ReadItem(path.L(), item);
        AddPendingItem(item);
        ForwardItemDetails(item.y(), item.D(), item.ri(), item.w(), item.re(), item.K(), item.S(), item.rK(), item.U(), item.e());
      }
    }

    /// <summary>
    /// Copies every field present under path into item and leaves fields that are absent untouched.
    /// Three are always written: the full path, set to "" first; the deleted flag; and the YB
    /// value.
    /// </summary>
    private void ReadItem(string path, ResourceRecord item) {
      TextBuffer parentPath = new TextBuffer();
      bool found = this.X(path, "/folder/childCount");
      if (found) {
        item.Hz(base.P());
      }
      found = this.X(path, "/fileSystemInfo/createdDateTime");
      if (found) {
        item.Yu(this.O());
      }
      found = this.X(path, "/fileSystemInfo/lastModifiedDateTime");
      if (found) {
        item.YE(this.O());
      }
      found = this.X(path, "/file/hashes/crc32Hash");
      if (found) {
        item.Yq(this.O());
      }
      found = this.X(path, "/createdDateTime");
      if (found) {
        item.Yf(this.O());
      }
      item.Yd(this.X(path, "/deleted"));
      found = this.X(path, "/description");
      if (found) {
        item.YM(this.O());
      }
      found = this.X(path, "/parentReference/driveId");
      if (found) {
        item.Yo(this.O());
      }
      found = this.X(path, "/eTag");
      if (found) {
        item.YC(this.O());
      }
      found = this.X(path, "/id");
      if (found) {
        item.Yt(this.O());
      }
      found = this.X(path, "/file/mimeType");
      if (found) {
        item.Ys(this.O());
      }
      found = this.X(path, "/lastModifiedDateTime");
      if (found) {
        item.YN(this.O());
      }
      found = this.X(path, "/name");
      if (found) {
        item.YV(this.O());
      }
      found = this.X(path, "/parentReference/id");
      if (found) {
        item.Ya(this.O());
      }
      item.YG("");
      found = this.X(path, "/parentReference/path");
      if (found) {
        parentPath.U(this.O());
        // The parent path is stored without its part up to and including the ':' found by rU, and
        // the full path is then built as parent path, '/', name. Example: parent
        // "/drive/root:/docs" and name "a.txt" give "/docs" and "/docs/a.txt".
        item.Yx(parentPath.fw(parentPath.rU(':') + 1));
        bool hasPath = (parentPath.K() > 0);
        if (hasPath) {
          parentPath.S("%s/%s", new object[] { item.rm(), item.D() });
          item.YG(parentPath.L());
        }
      }
      found = this.X(path, "/file/hashes/quickXorHash");
      if (found) {
        item.Yk(this.O());
      }
      found = this.X(path, "/file/hashes/sha1Hash");
      if (found) {
        item.YW(this.O());
      }
      found = this.X(path, "/size");
      if (found) {
        item.Yp(Z());
      }
      // Stores 1 when the entry has no /file node and 0 when it has one.
      item.YB((this.X(path, "/file") ? 0 : 1));
      found = this.X(path, "/webUrl");
      if (found) {
        item.YI(this.O());
      }
      // Tries hash types 2, 1 and 0 in turn and stops at the first one for which item.A() has a
      // positive T, so the highest-numbered type the response filled is the one left selected.
      for (int hashType = 2; hashType >= 0; hashType--) {
        item.Yr(hashType);
        bool hasHash = (T(item.A()) > 0);
        if (hasHash) {
          break;
        }
      }
    }

    /// <summary>
    /// Reads the session expiry and the first of nextExpectedRanges. The text before '-' becomes
    /// base.B, for example "26-" gives 26. A range with no '-', or with '-' as its first character,
    /// throws 600.
    /// </summary>
    private void ParseUploadResponse() {
      TextBuffer range = new TextBuffer();
      exl.D("/json/expirationDateTime");
      uploadExpDate.U(exl.n());
      exl.D("/json/nextExpectedRanges/[1]");
      range.U(exl.n());
      int dash = range.rU('-');
      bool invalid = (dash <= 0);
      if (!invalid) {
        range.m(0, dash);
        base.B = range.y();
      } else {
        throw new InteropException(600, "Could not parse upload response.");
      }
    }

    /// <summary>
    /// renameIfExists takes precedence; otherwise eqz chooses "replace" over "fail".
    /// </summary>
    private void UpdateConflictBehavior() {
      conflictBehavior.U(renameIfExists ? "rename" : (eqz ? "replace" : "fail"));
    }

    /// <summary>
    /// Opens an upload session and stores its uploadUrl and expirationDateTime; if either is
    /// missing, 600 is thrown. A new file is addressed under the selected item with its name as
    /// extra path, and gets the current conflict behaviour and any client times. An existing file
    /// is addressed by its own path, with conflict behaviour "replace" and an If-Match on its eTag,
    /// so the service rejects the session if the item changed since it was read.
    /// </summary>
    private void CreateUploadSession(ResourceRecord item, bool isNew) {
      TextBuffer url = new TextBuffer();
      TextBuffer headers = new TextBuffer();
      TextBuffer savedHeaders = new TextBuffer();
      savedHeaders.U(Jd());
      headers.U(Jd());
      bool needsBreak = (headers.K() > 0 && !headers.rK("\r\n"));
      if (needsBreak) {
        headers.L("\r\n");
      }
      if (!isNew) {
        string eTag = item.U();
        bool hasETag = (T(eTag) > 0);
        if (hasETag) {
          headers.e("If-Match: %s\r\n", new object[] { eTag });
        }
      }
      if (isNew) {
        this.BuildItemUrl("createUploadSession", item.D(), url);
      } else {
        BuildItemUrlFor("createUploadSession", "", item.ri(), url);
      }
      UpdateConflictBehavior();
      K();
      E.HT();
      E.CP("item");
      E.HT();
      E.S("@microsoft.graph.conflictBehavior", (isNew ? conflictBehavior.L() : "replace"), 2);
      if (isNew) {
        E.S("name", item.D(), 2);
        bool hasTimes = (clientCreatedTime.K() > 0 || clientModifiedTime.K() > 0);
        if (hasTimes) {
          E.CP("fileSystemInfo");
          E.HT();
          i("createdDateTime", clientCreatedTime.L(), 2);
          i("lastModifiedDateTime", clientModifiedTime.L(), 2);
          E.HR();
        }
      }
      E.HR();
      E.HR();
      try {
        Hk(headers.L());
        this.X(url.L(), 2, E.S());
      } finally {
        Hk(savedHeaders.L());
      }
      bool created = (L("/json/expirationDateTime", uploadExpDate) && L("/json/uploadUrl", uploadUrl));
      if (!created) {
        throw new InteropException(600, "Failed to create upload session.");
      }
    }

    /// <summary>
    /// Leaves any id other than "root" alone. For "root" it asks the current drive for its root
    /// item, selecting only id, and writes the id back into the same buffer. The result depends on
    /// driveId at call time, which MoveOrCopyItem swaps for the lookup.
    /// </summary>
    private void ResolveRootId(TextBuffer id) {
      bool isRoot = id.ri("root");
      if (!isRoot) {
        return;
      }
      TextBuffer url = new TextBuffer();
      AppendDriveRoot(url);
      url.L("/root");
      ri("$select", "id");
      this.X(url.L(), 1, "");
      this.O("/json/id");
      id.U(this.O());
    }

    /// <summary>
    /// Shared upload path for new files and refreshes. Folders are skipped, and so is empty content
    /// for an existing item. Content of non-zero size goes through an upload session, or continues
    /// one when ere is set and base.B is above zero, and is sent in parts by R or in one request by
    /// UploadContent. An empty new file is sent straight to the content URL. The content type,
    /// headers, SN mode and l flag are restored in finally, and KB runs on any temporary file.
    /// </summary>
    private void UploadItem(ResourceRecord item, bool isNew) {
      // Resuming needs the session URL from an earlier upload; without it 609 is thrown before
      // anything is sent.
      bool missingResumeUrl = (ere && base.B > 0 && uploadUrl.K() == 0);
      if (missingResumeUrl) {
        throw new InteropException(609, "ResumeURL must be set before attempting to resume an upload.");
      }
      ((ChunkedUploadBase)this).Z();
      TextBuffer tempFile = new TextBuffer();
      bool usedTempFile = false;
      long size = KM(contentBuffer);
      bool skip = ((item.re() != 0) || ((size == 0) && !isNew));
      if (skip) {
        return;
      }
      bool useTempFile = !((size <= 0 && erh == null) || !((ChunkedUploadBase)this).D());
      if (useTempFile) {
        this.KO(tempFile);
        L(tempFile.L(), true, contentBuffer, erh);
        usedTempFile = true;
        // Once the content has been written to the temporary file, size is taken from that file
        // instead.
        size = Kv(tempFile.L());
      }
      TextBuffer savedContentType = new TextBuffer();
      TextBuffer savedHeaders = new TextBuffer();
      int savedMode = SN();
      try {
        savedContentType.U(Ju());
        savedHeaders.U(Jd());
        iA();
        // UploadBytes skips its iA() call while l is true, which covers the session request and
        // every part request; l is set false again in finally.
        this.l = true;
        bool hasContent = (size != 0);
        if (hasContent) {
          bool resuming = (ere && base.B > 0);
          if (!resuming) {
            CreateUploadSession(item, isNew);
          }
          HV("application/octet-stream");
          if (ere) {
            gt(0);
            R(size, contentBuffer, tempFile.L());
          } else {
            UploadContent(size, tempFile.L());
          }
          return;
        }
        TextBuffer url = new TextBuffer();
        this.BuildItemUrl("content", item.D(), url);
        UpdateConflictBehavior();
        // The conflict behaviour is passed through ri under its JSON name because this request has
        // no JSON body to carry it.
        ri("@microsoft.graph.conflictBehavior", conflictBehavior.L());
        HV("application/octet-stream");
        try {
          KE(0);
          this.X(url.L(), 5, "");
        } finally {
          ib();
        }
      } finally {
        if (usedTempFile) {
          KB(tempFile.L());
        }
        HV(savedContentType.L());
        Hk(savedHeaders.L());
        gt(savedMode);
        this.l = false;
        ResetUploadState();
      }
    }

    /// <summary>
    /// Precondition for operations on one existing item: RemoteId or RemotePath must be non-empty,
    /// otherwise 604 is thrown.
    /// </summary>
    private void EnsureResourceSelected() {
      bool noResource = (remoteId.K() == 0 && remotePath.K() == 0);
      if (noResource) {
        throw new InteropException(604, "A resource must be selected using RemoteId or RemotePath before attempting this operation.");
      }
    }

    /// <summary>
    /// Sends the record's name, description, parent and any client times to the item's URL, by id
    /// or else by path, with If-Match on its eTag when it has one. The parent is sent as an id when
    /// item.rL() gives one, with "root" resolved first; otherwise it is sent as a path under
    /// "/drive/root:" when item.rm() is set. After the request succeeds, the client times are
    /// copied into the record so it matches what was sent.
    /// </summary>
    private void UpdateItem(ResourceRecord item) {
      TextBuffer url = new TextBuffer();
      TextBuffer headers = new TextBuffer();
      TextBuffer savedHeaders = new TextBuffer();
      TextBuffer parent = new TextBuffer();
      savedHeaders.U(Jd());
      headers.U(Jd());
      bool needsBreak = (headers.K() > 0 && !headers.rK("\r\n"));
      if (needsBreak) {
        headers.L("\r\n");
      }
      if (T(item.U()) > 0) {
        headers.e("If-Match: %s\r\n", new object[] { item.U() });
      }
      BuildItemUrlFor("", item.y(), item.ri(), url);
      UpdateConflictBehavior();
      K();
      E.HT();
      E.S("@microsoft.graph.conflictBehavior", conflictBehavior.L(), 2);
      E.S("name", item.D(), 2);
      i("description", item.w(), 2);
      parent.U(item.rL());
      this.ResolveRootId(parent);
      if (parent.K() > 0) {
        E.CP("parentReference");
        E.HT();
        E.S("id", parent.L(), 2);
        E.HR();
      } else {
        if (T(item.rm()) > 0) {
          parent.U("/drive/root:");
          parent.L(item.rm());
          E.CP("parentReference");
          E.HT();
          E.S("path", parent.L(), 2);
          E.HR();
        }
      }
      if (clientCreatedTime.K() > 0 || clientModifiedTime.K() > 0) {
        E.CP("fileSystemInfo");
        E.HT();
        i("createdDateTime", clientCreatedTime.L(), 2);
        i("lastModifiedDateTime", clientModifiedTime.L(), 2);
        E.HR();
      }
      E.HR();
      try {
        Hk(headers.L());
        this.X(url.L(), 7, E.S());
      } finally {
        Hk(savedHeaders.L());
      }
      if (clientCreatedTime.K() > 0) {
        item.Yu(clientCreatedTime.L());
      }
      if (clientModifiedTime.K() > 0) {
        item.YE(clientModifiedTime.L());
      }
    }

    /// <summary>
    /// Sends the whole content to the session URL in one request, with a range of 0 to size-1 out
    /// of size; 100 bytes give "bytes 0-99/100". In-memory content with a zero count is not sent at
    /// all. The flags make BuildRequestUrl use the absolute session URL as it is, and make
    /// UploadBytes send the request with the base token blanked.
    /// </summary>
    private void UploadContent(long size, string tempFile) {
      SetContentRange(0, size - 1, size);
      bool inMemory = Ki(tempFile);
      bool nothingToSend = (inMemory && contentBuffer.c() == 0);
      if (nothingToSend) {
        return;
      }
      try {
        KE(size);
        skipAuthHeader = absoluteUrl = uploadRequest = true;
        if (inMemory) {
          UploadBytes(uploadUrl.L(), 5, contentBuffer.U(), contentBuffer.c(), true);
        } else {
          this.X(uploadUrl.L(), 5, "");
        }
      } finally {
        ib();
      }
    }

    /// <summary>
    /// Sends one part starting at base.B, ending at base.B plus the part length minus one, out of
    /// total. Example: base.B 0 and a 10-byte part of 30 bytes give 0-9/30. When the status text
    /// contains "202", ParseUploadResponse sets base.B from the next expected range.
    /// </summary>
    protected internal override void UploadFragment(UploadStream chunk, long total) {
      skipAuthHeader = absoluteUrl = uploadRequest = true;
      SetContentRange(base.B, base.B + chunk.c() - 1, total);
      UploadBytes(uploadUrl.L(), 5, chunk.U(), chunk.c(), true);
      base.B = total;
      TextBuffer status = new TextBuffer();
      status.U(SL());
      bool accepted = status.fL("202");
      if (accepted) {
        ParseUploadResponse();
      }
    }

    /// <summary>
    /// Passes a single Content-Range line, in the form first-last/total ending in CRLF, to Hk.
    /// Callers restore their saved headers afterwards.
    /// </summary>
    private void SetContentRange(long first, long last, long total) {
      TextBuffer header = new TextBuffer();
      header.L("Content-Range: bytes ");
      header.O(first);
      header.S('-');
      header.O(last);
      header.S('/');
      header.O(total);
      header.L("\r\n");
      Hk(header.L());
    }

    /// <summary>
    /// Builds the final request URL. Relative paths get endpoint and "/v1.0" in front, and absolute
    /// ones are used as given. Unless keepQuery is set, extraParams and any query already in the
    /// path are passed through ri, the query is cut from the URL, and base.G's pairs are appended,
    /// the first after '?' and the rest after '&amp;'.
    /// </summary>
    private void BuildRequestUrl(string path, TextBuffer url) {
      bool isAbsolute = absoluteUrl;
      if (!isAbsolute) {
        url.U(endpoint.L());
        url.L("/v1.0");
      }
      url.L(path);
      url.w();
      bool skipQuery = keepQuery;
      if (skipQuery) {
        return;
      }
      for (int index = 0; index < extraParams.Count; index++) {
        HttpHeader param = (HttpHeader)extraParams[index];
        ri(param.L(), param.m());
      }
      int queryStart = url.rU('?');
      bool hasQuery = (queryStart > -1);
      if (hasQuery) {
        StringList pairs = new StringList();
        Yw(url.fw(queryStart + 1), "&", pairs);
        url.m(0, queryStart);
        TextBuffer name = new TextBuffer();
        TextBuffer value = new TextBuffer();
        for (int index = 0; index < pairs.L(); index++) {
          name.U(pairs.D(index));
          int separator = name.rU('=');
          // A pair with no '=', or one ending in '=', is passed on with an empty value; a pair
          // that starts with '=' is skipped.
          bool hasValue = (separator >= 0 && separator < name.K() - 1);
          if (!hasValue) {
            value.i();
          } else {
            bool hasName = (separator > 0);
            if (!hasName) {
              continue;
            }
            value.U(name.fw(separator + 1));
            name.m(0, separator);
          }
          if (uploadRequest) {
            name.D();
            value.D();
            bool convert = StringHelper2.LG(value.m());
            if (convert) {
              value.y(value.m());
            }
          }
          ri(name.L(), value.L());
        }
      }
      for (int index = 0; index < base.G.Count; index++) {
        HttpHeader param = (HttpHeader)base.G[index];
        url.S((index > 0 ? '&' : '?'));
        url.fS(param.L());
        url.S('=');
        url.fS(param.m());
      }
    }

    /// <summary>
    /// Scans the query of url for a key that rm matches against name, and stops at the first pair
    /// with no '=' after its start. Example: "x?a=1&amp;tempauth=t" gives true for "tempauth", and
    /// a URL without '?' gives false.
    /// </summary>
    private bool HasQueryParam(string url, string name) {
      TextBuffer key = new TextBuffer();
      TextBuffer rest = new TextBuffer();
      rest.U(url);
      int position = rest.rO("?");
      bool hasQuery = (position >= 0);
      if (!hasQuery) {
        return false;
      }
      rest.rL(position + 1);
      while (rest.K() > 0) {
        position = rest.rO("=");
        bool hasKey = (position > 0);
        if (hasKey) {
          key.y(rest.L(), position);
          key.w();
          bool matches = key.rm(name);
          if (matches) {
            return true;
          }
          position = rest.rO("&");
          bool hasMore = (position >= 0);
          if (!hasMore) {
            rest.i();
          } else {
            rest.rL(position + 1);
          }
        } else {
          break;
        }
      }
      return false;
    }

    protected internal override void UploadBytes(string url, int method, byte[] data, int length, bool hasBody) {
      // A negative length means the whole array is sent.
      bool hasLength = (length >= 0);
      if (!hasLength) {
        length = data.Length;
      }
      bool restoreToken = (!skipAuthHeader && accessToken.K() > 0 && base.GetAccessToken().Length == 0);
      if (restoreToken) {
        base.SetAccessToken(accessToken.L());
      }
      bool useAuthHelper = (authHelper.b() && !skipAuthHeader && accessToken.K() == 0);
      if (useAuthHelper) {
        bool refresh = authHelper.A();
        if (refresh) {
          authHelper.m(false);
        }
        base.SetAccessToken(authHelper.h());
      }
      TextBuffer requestUrl = new TextBuffer();
      TextBuffer savedToken = new TextBuffer();
      try {
        if (skipAuthHeader) {
          savedToken.U(base.GetAccessToken());
          base.SetAccessToken("");
        }
        BuildRequestUrl(url, requestUrl);
        tK(requestUrl.L());
        i(data, 0, length);
        U(method, hasBody);
      } finally {
        bool hasSavedToken = (savedToken.K() > 0);
        if (hasSavedToken) {
          base.SetAccessToken(savedToken.L());
        }
        bool keepConnection = this.l;
        if (!keepConnection) {
          iA();
        }
        @if();
        ResetUploadState();
      }
    }

    /// <summary>
    /// Clears the four per-request flags before the base reset. UploadBytes calls this after every
    /// request, so each flag must be set again before any call that needs it.
    /// </summary>
    protected internal override void ResetUploadState() {
      uploadRequest = skipAuthHeader = absoluteUrl = keepQuery = false;
      base.ResetUploadState();
    }

    /// <summary>
    /// Turns the error JSON into "Server Error [code]: message", or "Server Error: message" when no
    /// code is present; data that cannot be parsed gives a fixed text. Messages containing
    /// accessDenied, unauthenticated or Unauthorized throw 603, and every other message throws 600.
    /// </summary>
    protected internal override void ThrowResponseError(TextBuffer response) {
      TextBuffer message = new TextBuffer();
      y();
      try {
        exl.P(response.L());
        exl.HA();
        message.U("Server Error");
        bool hasCode = b("/json/error/code");
        if (hasCode) {
          message.e(" [%s]: ", new object[] { this.O() });
        } else {
          message.L(": ");
        }
        exl.D("/json/error/message");
        message.L(exl.n());
      } catch (System.Exception) {
        message.U("Unable to parse the response error from the received data.");
      }
      bool authError = (message.fL("accessDenied") || message.fL("unauthenticated") || message.fL("Unauthorized"));
      if (authError) {
        throw new InteropException(603, message.L());
      }
      throw new InteropException(600, message.L());
    }

    /// <summary>
    /// When the URL has a tempauth parameter, the base token is cleared before the base handling
    /// runs. The local accessToken is untouched, so UploadBytes can put it back later.
    /// </summary>
    public override void ApplyTempAuth(string url, bool[] handled) {
      bool hasTempAuth = HasQueryParam(url, "tempauth");
      if (hasTempAuth) {
        base.SetAccessToken("");
      }
      base.ApplyTempAuth(url, handled);
    }

    /// <summary>
    /// Does nothing when the owner did not implement IEventSource.
    /// </summary>
    public void ForwardItemEvent(string id, string name, string path, int type, string detail, string info) {
      bool noSink = (this.eventSink == null);
      if (!noSink) {
        eventSink.ForwardItemEvent(id, name, path, type, detail, info);
      }
    }

    public override void ForwardProgress(int current, int total, bool[] cancel) {
      bool noSink = (this.eventSink == null);
      if (!noSink) {
        eventSink.ForwardProgress(current, total, cancel);
      }
    }

    public virtual void ForwardItemDetails(string id, string name, string path, string description, int itemType, string extra1, string extra2, long size, string eTag, bool flag) {
      bool noSink = (this.eventSink == null);
      if (!noSink) {
        eventSink.ForwardItemDetails(id, name, path, description, itemType, extra1, extra2, size, eTag, flag);
      }
    }

    private int listDrivesScope;
    private bool listSharedResources;
    private ObjectList childItems = new ObjectList();
    /// <summary>
    /// BuildRequestUrl passes each entry through ri on every request that is not marked keepQuery.
    /// </summary>
    private ObjectList extraParams = new ObjectList();
    private ObjectList pendingItems = new ObjectList();
    private TextBuffer accessToken = new TextBuffer();
    /// <summary>
    /// Page link for delta listings; it is never held together with deltaLink.
    /// </summary>
    private TextBuffer nextLink = new TextBuffer();
    private TextBuffer stateText = new TextBuffer();
    private TextBuffer versionText = new TextBuffer();
    private TextBuffer stateText2 = new TextBuffer();
    private TextBuffer copyStatusUrl = new TextBuffer();
    private TextBuffer copyToDrive = new TextBuffer();
    private TextBuffer linkScope = new TextBuffer();
    private TextBuffer driveId = new TextBuffer();
    private TextBuffer stateText3 = new TextBuffer();
    private TextBuffer endpoint = new TextBuffer();
    private TextBuffer groupId = new TextBuffer();
    /// <summary>
    /// Read and written through GetRootPath and SetRootPath.
    /// </summary>
    private TextBuffer deltaLink = new TextBuffer();
    private TextBuffer relativePath = new TextBuffer();
    private TextBuffer remoteId = new TextBuffer();
    private TextBuffer remotePath = new TextBuffer();
    private UploadStream contentBuffer = new UploadStream();
    /// <summary>
    /// ListResources stores the next-page link of children and shared listings here and uses it as
    /// the next request URL.
    /// </summary>
    private TextBuffer parentId = new TextBuffer();
    /// <summary>
    /// Absolute session URL set by CreateUploadSession; resuming an upload requires it.
    /// </summary>
    private TextBuffer uploadUrl = new TextBuffer();
    private TextBuffer searchNextLink = new TextBuffer();
    private TextBuffer siteId = new TextBuffer();
    private TextBuffer clientCreatedTime = new TextBuffer();
    private TextBuffer clientModifiedTime = new TextBuffer();
    private TextBuffer uploadExpDate = new TextBuffer();
    private TextBuffer userId = new TextBuffer();
    private TextBuffer specialFolder = new TextBuffer();
    private IEventSource eventSink = null;
    private TextBuffer conflictBehavior = new TextBuffer();
    /// <summary>
    /// These four flags are per-request switches read by BuildRequestUrl and UploadBytes and
    /// cleared by ResetUploadState.
    /// </summary>
    private bool uploadRequest;
    private bool skipAuthHeader;
    private bool absoluteUrl;
    private bool keepQuery;
    private int maxResults;
    private bool renameIfExists;
    private DiagnosticsLogger authHelper;
    /// <summary>
    /// -1, or the mode of the last ListResources call.
    /// </summary>
    private int lastListMode;
  }
}
