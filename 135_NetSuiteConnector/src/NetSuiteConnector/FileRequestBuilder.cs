/*
 * Builds and sends Dropbox API v2 file requests (copy, move, delete, create folder, download,
 * upload, folder listing, revisions and search), keeping every per-request setting in fields that
 * ResetState returns to defaults. Public operations first pass resource arguments through
 * NormalizeResourcePath, then write a JSON body with the base JSON writer and hand it to a Dropbox
 * endpoint. Downloads and uploads go through Download and Upload, which swap headers and content
 * type for the call and put the old values back in finally blocks. Listing responses are turned
 * into FileMetadata by ParseEntries and ParseMetadata, cached in the entries list and reported
 * through NotifyEntry. ApplyOptions exposes the settings as named text options, and SendRequest
 * gets an OAuth token when no token was given, builds the final URL and clears the one-shot
 * request flags.
 */
using System;
namespace NetSuiteConnector
{
  /// <summary>
  /// Acts as its own request listener: the three Notify methods forward to the owner when the owner
  /// implements IRequestListener and do nothing otherwise.
  /// </summary>
  class FileRequestBuilder: JsonRequestBase, IRequestListener, IRequestOptions, IClientCallbacks
  {
    private AccountInfo account = new AccountInfo();
    private ObjectList extraParameters = new ObjectList();
    /// <summary>
    /// FileMetadata from the most recent listing. FindCachedEntry looks here before a get_metadata
    /// request is made, and ListEntries clears it unless the call continues the previous listing.
    /// </summary>
    private ObjectList entries = new ObjectList();
    private ObjectList auxiliaryEntries = new ObjectList();
    private Slot accessToken = new Slot();
    /// <summary>
    /// Folder path and search path exclude each other: a non-empty value set through either setter
    /// clears the other one when it is also non-empty.
    /// </summary>
    private Slot folderPath = new Slot();
    private Slot createLinkExpiration = new Slot();
    private Slot createLinkPassword = new Slot();
    private Slot dateFormat = new Slot();
    private Slot ifRevision = new Slot();
    private Slot searchPath = new Slot();
    /// <summary>
    /// Buffer for download data and for in-memory upload data; Upload measures it and UploadSingle
    /// sends it directly when no temp file is used.
    /// </summary>
    private ByteArrayBuilder transferData = new ByteArrayBuilder();
    /// <summary>
    /// Cursor returned by a list_folder call in mode 1 while has_more is true; when non-empty, the
    /// next listing in that mode calls list_folder/continue instead of starting over.
    /// </summary>
    private Slot listCursor = new Slot();
    private Slot searchFileCategories = new Slot();
    private Slot searchFileExtensions = new Slot();
    private Slot searchCursor = new Slot();
    private Slot auxiliaryText = new Slot();
    private Slot clientModifiedTime = new Slot();
    /// <summary>
    /// Filled by the first AppendUploadSession call from session_id, needed to append, resume or
    /// commit a chunked upload, and cleared after upload_session/finish succeeds.
    /// </summary>
    private Slot uploadSessionId = new Slot();
    private IRequestListener listener = null;
    private bool allowCopySharedFolders;
    private bool allowFolderDownloads;
    private bool allowOwnershipTransfers;
    private int createLinkVisibility;
    /// <summary>
    /// 0 gives a plain download or export, 1 gets a thumbnail, 2 gets a preview (see the switch in
    /// DownloadResource).
    /// </summary>
    private int downloadMode;
    private bool includeDeleted;
    private bool includeMounted;
    private int listRevisionsMode;
    /// <summary>
    /// The three limits use -1 for "no limit": ListEntries writes a limit only when the value is
    /// above zero.
    /// </summary>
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
    private OAuthFlow oauth;
    /// <summary>
    /// One-shot flags for the next SendRequest; ClearRequestFlags resets them after every send and
    /// after every Upload.
    /// </summary>
    private bool omitAuthorization;
    private bool omitContentType;
    private bool skipUrlParameters;
    /// <summary>
    /// Mode of the previous ListEntries call. It starts at -1, so the first listing never appends
    /// to old entries.
    /// </summary>
    private int lastListMode;
    /// <summary>
    /// Keeps the owner as listener only when it implements IRequestListener, so the Notify methods
    /// can test listener for null.
    /// </summary>
    public FileRequestBuilder(object owner, object context)
    : base(owner, context)
    {
      bool notListener = ! (owner is IRequestListener);
      if (! notListener)
      {
        listener = (IRequestListener) owner;
      }
      // The OAuth flow gets this instance for callbacks and is pointed at the Dropbox authorize
      // and token endpoints before ResetState sets them a second time.
      oauth = new OAuthFlow(null, context, this);
      oauth.T("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
      ResetState();
    }
    /// <summary>
    /// Restores every setting to its default. includeMounted is the only flag that starts true, the
    /// result limits start at -1 (unlimited), and thumbnailSize 1 falls to the "w64h64" default in
    /// FormatThumbnailSize.
    /// </summary>
    private void ResetState()
    {
      allowCopySharedFolders = false;
      allowFolderDownloads = false;
      allowOwnershipTransfers = false;
      createLinkVisibility = 0;
      downloadMode = 0;
      omitAuthorization = false;
      omitContentType = false;
      skipUrlParameters = false;
      includeDeleted = false;
      includeMounted = true;
      lastListMode = - 1;
      listRevisionsMode = 0;
      this.maxResults = - 1;
      this.maxRevisionResults = - 1;
      maxSearchResults = - 1;
      muteFileUploads = false;
      permanentlyDelete = false;
      recurseSubfolders = false;
      renameIfExists = false;
      searchFileStatus = 0;
      searchFilenameOnly = false;
      thumbnailFormat = 0;
      thumbnailMode = 0;
      this.thumbnailSize = 1;
      // Requests default to a JSON content type; Download and Upload change it for their calls and
      // restore it afterwards.
      this.XS("application/json");
      account.w();
      folderPath.i();
      this.createLinkExpiration.i();
      createLinkPassword.i();
      this.dateFormat.i();
      ifRevision.i();
      searchPath.i();
      extraParameters.Clear();
      entries.Clear();
      transferData.T();
      listCursor.i();
      this.searchFileCategories.i();
      searchFileExtensions.i();
      searchCursor.i();
      auxiliaryEntries.Clear();
      auxiliaryText.i();
      clientModifiedTime.i();
      uploadSessionId.i();
      this.accessToken.i();
      oauth.T("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
    }
    /// <summary>
    /// The token is also kept locally, because SendRequest starts the OAuth flow only when this
    /// local copy is empty.
    /// </summary>
    public override void SetAccessToken(string value)
    {
      this.accessToken.e(value);
      base.SetAccessToken(value);
    }
    /// <summary>
    /// Returns the locally stored token, not the base value, which SendRequest may have filled from
    /// OAuth or blanked for the duration of a request.
    /// </summary>
    public override string GetAccessToken()
    {
      string value = this.accessToken.r();
      return value;
    }
    public string GetFolderPath()
    {
      string value = folderPath.r();
      return value;
    }
    /// <summary>
    /// When both the new value and the current search path test positive, the search path is
    /// cleared first. For example, with search path "/a", SetFolderPath("/b") leaves search path ""
    /// and folder path "/b", while SetFolderPath("") leaves the search path as it was.
    /// </summary>
    public void SetFolderPath(string value)
    {
      bool keepSearchPath = ((Buffers) this).T(value) <= 0 || ! (((Buffers) this).T(GetSearchPath()) > 0);
      if (! keepSearchPath)
      {
        SetSearchPath("");
      }
      folderPath.e(value);
    }
    public int GetCreateLinkVisibility()
    {
      int value = createLinkVisibility;
      return value;
    }
    /// <summary>
    /// Accepts only 0, 1 or 2; any other value throws and leaves the field unchanged.
    /// </summary>
    public void SetCreateLinkVisibility(int value)
    {
      bool valid = value >= 0 && ! (value > 2);
      if (! valid)
      {
        throw new EdiException(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
      }
      createLinkVisibility = value;
    }
    public string GetIfRevision()
    {
      string value = ifRevision.r();
      return value;
    }
    /// <summary>
    /// Empty clears the condition; otherwise the value must carry the "rev:" prefix, which
    /// DeleteResource and BuildUploadArg strip with Substring(4) before sending.
    /// </summary>
    public void SetIfRevision(string value)
    {
      bool valid = ((Buffers) this).T(value) <= 0 || IsRevision(value);
      if (! valid)
      {
        throw new EdiException(202, "Invalid revision Id, must start with \"rev:\".");
      }
      ifRevision.e(value);
    }
    public int GetListRevisionsMode()
    {
      int value = listRevisionsMode;
      return value;
    }
    /// <summary>
    /// 0 lets ListEntries choose the mode from the path (id or path); 1 and 2 force "path" or "id".
    /// </summary>
    public void SetListRevisionsMode(int value)
    {
      bool valid = value >= 0 && ! (value > 2);
      if (! valid)
      {
        throw new EdiException(202, "ListRevisionsMode must be set to 0, 1, or 2.");
      }
      listRevisionsMode = value;
    }
    public int GetMaxResults()
    {
      int value = this.maxResults;
      return value;
    }
    /// <summary>
    /// Valid values are -1 or 1..2000: 0 and 2001 both throw, and -1 leaves the limit out of the
    /// request.
    /// </summary>
    public void SetMaxResults(int value)
    {
      bool valid = (value == - 1 || value >= 1) && ! (value > 2000);
      if (! valid)
      {
        throw new EdiException(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
      }
      this.maxResults = value;
    }
    public int GetMaxRevisionResults()
    {
      int value = this.maxRevisionResults;
      return value;
    }
    /// <summary>
    /// Same rule as MaxResults, with an upper bound of 100.
    /// </summary>
    public void SetMaxRevisionResults(int value)
    {
      bool valid = (value == - 1 || value >= 1) && ! (value > 100);
      if (! valid)
      {
        throw new EdiException(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
      }
      this.maxRevisionResults = value;
    }
    public int GetMaxSearchResults()
    {
      int value = maxSearchResults;
      return value;
    }
    /// <summary>
    /// Same rule as MaxResults, with an upper bound of 1000.
    /// </summary>
    public void SetMaxSearchResults(int value)
    {
      bool valid = (value == - 1 || value >= 1) && ! (value > 1000);
      if (! valid)
      {
        throw new EdiException(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
      }
      maxSearchResults = value;
    }
    public string GetSearchPath()
    {
      string value = searchPath.r();
      return value;
    }
    /// <summary>
    /// Mirror of SetFolderPath: a non-empty value clears a non-empty folder path before it is
    /// stored.
    /// </summary>
    public void SetSearchPath(string value)
    {
      bool keepFolderPath = ((Buffers) this).T(value) <= 0 || ! (((Buffers) this).T(this.GetFolderPath()) > 0);
      if (! keepFolderPath)
      {
        SetFolderPath("");
      }
      searchPath.e(value);
    }
    public bool GetRenameIfExists()
    {
      bool value = renameIfExists;
      return value;
    }
    public void SetRenameIfExists(bool value)
    {
      renameIfExists = value;
    }
    public string GetListCursor()
    {
      string value = listCursor.r();
      return value;
    }
    public void SetListCursor(string value)
    {
      listCursor.e(value);
    }
    public ObjectList GetEntries()
    {
      ObjectList value = entries;
      return value;
    }
    public void SetSearchCursor(string value)
    {
      searchCursor.e(value);
    }
    public int GetThumbnailFormat()
    {
      int value = thumbnailFormat;
      return value;
    }
    public void SetThumbnailFormat(int value)
    {
      bool valid = value >= 0 && ! (value > 1);
      if (! valid)
      {
        throw new EdiException(202, "ThumbnailFormat must be set to 0 or 1");
      }
      thumbnailFormat = value;
    }
    public int GetThumbnailMode()
    {
      int value = thumbnailMode;
      return value;
    }
    public void SetThumbnailMode(int value)
    {
      bool valid = value >= 0 && ! (value > 2);
      if (! valid)
      {
        throw new EdiException(202, "ThumbnailMode must be set to 0, 1, or 2.");
      }
      thumbnailMode = value;
    }
    public int GetThumbnailSize()
    {
      int value = this.thumbnailSize;
      return value;
    }
    /// <summary>
    /// Accepts 0..8. Each value maps to a size string in FormatThumbnailSize; 1 maps to "w64h64"
    /// through the default branch.
    /// </summary>
    public void SetThumbnailSize(int value)
    {
      bool valid = value >= 0 && ! (value > 8);
      if (! valid)
      {
        throw new EdiException(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
      }
      this.thumbnailSize = value;
    }
    /// <summary>
    /// Clears base state first and then this class's settings, so the OAuth endpoints and content
    /// type are set again after the base reset.
    /// </summary>
    public override void ResetRequest()
    {
      base.ResetRequest();
      ResetState();
    }
    /// <summary>
    /// Each option is matched by name and tried in a fixed order. When option.J() holds, the
    /// current value comes back as text ("True"/"False" or a number); otherwise the option's value
    /// is stored and "" is returned. Names that do not match fall through to the OAuth flow and
    /// then to the base class.
    /// </summary>
    protected internal override string ApplyOptions(SyncSource option)
    {
      // The three Account options are answered only when option.J() holds. Otherwise they do not
      // match here and go on down the chain, ending at the base class.
      bool notMatched = ! option.d("AccountHomeNamespace") || !option.J();
      if (! notMatched)
      {
        return account.H();
      }
      notMatched = ! option.d("AccountHomePath") || !option.J();
      if (! notMatched)
      {
        return account.x();
      }
      notMatched = ! option.d("AccountRootNamespace") || !option.J();
      if (! notMatched)
      {
        return account.f();
      }
      notMatched = ! option.d("AllowCopySharedFolders");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return allowCopySharedFolders ? "True" : "False";
        }
        allowCopySharedFolders = option.s();
        return "";
      }
      notMatched = ! option.d("AllowFolderDownloads");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return allowFolderDownloads ? "True" : "False";
        }
        allowFolderDownloads = option.s();
        return "";
      }
      notMatched = ! option.d("AllowOwnershipTransfers");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return allowOwnershipTransfers ? "True" : "False";
        }
        allowOwnershipTransfers = option.s();
        return "";
      }
      notMatched = ! option.d("ClientModifiedTime");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return clientModifiedTime.r();
        }
        clientModifiedTime.e(option.x());
        return "";
      }
      notMatched = ! option.d("CreateLinkExpiration");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return this.createLinkExpiration.r();
        }
        this.createLinkExpiration.e(option.x());
        return "";
      }
      notMatched = ! option.d("CreateLinkPassword");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return createLinkPassword.r();
        }
        createLinkPassword.e(option.x());
        return "";
      }
      notMatched = ! option.d("CreateLinkVisibility");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          // Numeric settings are returned through string.Concat, so a visibility of 2 becomes "2".
          return string.Concat( this.GetCreateLinkVisibility());
        }
        // Numeric and revision settings are stored through their validating setters, so an
        // out-of-range value throws here as it would through the property.
        SetCreateLinkVisibility(option.b());
        return "";
      }
      notMatched = ! option.d("DateFormat");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return this.dateFormat.r();
        }
        this.dateFormat.e(option.x());
        return "";
      }
      notMatched = ! option.d("IfRevision");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return this.GetIfRevision();
        }
        SetIfRevision(option.x());
        return "";
      }
      notMatched = ! option.d("IncludeDeleted");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return includeDeleted ? "True" : "False";
        }
        includeDeleted = option.s();
        return "";
      }
      notMatched = ! option.d("IncludeMounted");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return includeMounted ? "True" : "False";
        }
        includeMounted = option.s();
        return "";
      }
      notMatched = ! option.d("ListRevisionsMode");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( GetListRevisionsMode());
        }
        SetListRevisionsMode(option.b());
        return "";
      }
      notMatched = ! option.d("MaxResults");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( GetMaxResults());
        }
        SetMaxResults(option.b());
        return "";
      }
      notMatched = ! option.d("MaxRevisionResults");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( GetMaxRevisionResults());
        }
        SetMaxRevisionResults(option.b());
        return "";
      }
      notMatched = ! option.d("MaxSearchResults");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( GetMaxSearchResults());
        }
        SetMaxSearchResults(option.b());
        return "";
      }
      notMatched = ! option.d("MuteFileUploads");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return muteFileUploads ? "True" : "False";
        }
        muteFileUploads = option.s();
        return "";
      }
      notMatched = ! option.d("PermanentlyDelete");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return permanentlyDelete ? "True" : "False";
        }
        permanentlyDelete = option.s();
        return "";
      }
      notMatched = ! option.d("RecurseSubfolders");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return recurseSubfolders ? "True" : "False";
        }
        recurseSubfolders = option.s();
        return "";
      }
      notMatched = ! option.d("RenameIfExists");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return this.GetRenameIfExists() ? "True" : "False";
        }
        SetRenameIfExists(option.s());
        return "";
      }
      notMatched = ! option.d("ThumbnailFormat");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( GetThumbnailFormat());
        }
        this.SetThumbnailFormat(option.b());
        return "";
      }
      notMatched = ! option.d("ThumbnailMode");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( this.GetThumbnailMode());
        }
        SetThumbnailMode(option.b());
        return "";
      }
      notMatched = ! option.d("ThumbnailSize");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return string.Concat( this.GetThumbnailSize());
        }
        SetThumbnailSize(option.b());
        return "";
      }
      // Options that the OAuth flow recognises are handed to it entirely.
      notMatched = oauth == null || !oauth.C(option);
      if (! notMatched)
      {
        return oauth.J(option);
      }
      notMatched = ! option.d("LogLevel");
      if (! notMatched)
      {
        notMatched = ! option.J();
        if (! notMatched)
        {
          return base.ApplyOptions(option);
        }
        // When LogLevel is stored, the OAuth flow gets the same option before the base class
        // applies it.
        oauth.J(option);
        return base.ApplyOptions(option);
      }
      return base.ApplyOptions(option);
    }
    /// <summary>
    /// The source may be a path or a bare id but not an id path. The destination may be a path or
    /// an id path, and a bare id only when RenameIfExists is on. Returns the id found at
    /// /json/metadata/id in the copy_v2 response.
    /// </summary>
    public string CopyResource(string fromResource, string toResourcePath)
    {
      Slot fromPath = new Slot();
      Slot toPath = new Slot();
      NormalizeResourcePath("FromResource", fromResource, true, false, true, false, false, fromPath);
      NormalizeResourcePath("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
      CopyOrMove(fromPath.r(), toPath.r(), true);
      f("/json/metadata/id");
      string id = this.i();
      return id;
    }
    /// <summary>
    /// An id-plus-path value such as "id:abc/sub" is expanded to a real path by ResolveIdPath
    /// before create_folder_v2 is called; autorename follows RenameIfExists.
    /// </summary>
    public string CreateFolder(string newFolderPath)
    {
      Slot path = new Slot();
      NormalizeResourcePath("NewFolderPath", newFolderPath, true, true, false, false, false, path);
      ResolveIdPath(path);
      base.Q();
      base.x.oC();
      J("path", path.r());
      y("autorename", renameIfExists);
      base.x.ow();
      A("https://api.dropboxapi.com/2/files/create_folder_v2", 2, base.x.N());
      f("/json/metadata/id");
      string id = this.i();
      return id;
    }
    public void DeleteResource(string resource)
    {
      Slot path = new Slot();
      NormalizeResourcePath("Resource", resource, true, true, true, false, false, path);
      base.Q();
      base.x.oC();
      J("path", path.r());
      // parent_rev is IfRevision without its "rev:" prefix, e.g. "rev:015a" becomes "015a"; when
      // no revision is set an empty value is passed with the extra argument 2.
      J("parent_rev", ifRevision.M() > 4 ? ifRevision.r().Substring(4) : "", 2);
      base.x.ow();
      A(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, base.x.N());
    }
    /// <summary>
    /// Also accepts "rev:" values. The metadata comes from the cache or get_metadata and decides
    /// three things: folder (zip download, allowed only with AllowFolderDownloads), export (a file
    /// with an export format) or a plain file handled by downloadMode.
    /// </summary>
    public void DownloadResource(string resource)
    {
      Slot path = new Slot();
      NormalizeResourcePath("Resource", resource, true, true, true, true, false, path);
      FileMetadata metadata = new FileMetadata();
      ResolveMetadata(path.r(), metadata);
      bool isFolder = metadata.xL() == 1;
      bool isExport;
      Slot extension, localFile;
      if (isFolder)
      {
        if (!allowFolderDownloads)
        {
          throw new EdiException(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
        }
      }
      // An export is a file whose metadata has an export format; such files go to the export
      // endpoint in mode 0 and are not resumable.
      isExport = ! isFolder && ((Buffers) this).T(metadata.p()) > 0;
      base.Q();
      base.x.oC();
      J("path", path.r());
      // Thumbnail format, mode and size are added only for a file when downloadMode is 1. The path
      // slot is reused as scratch space after its value has already been written.
      if (!(isFolder || !(downloadMode == 1)))
      {
        FormatThumbnailFormat(thumbnailFormat, path);
        J("format", path.r());
        this.FormatThumbnailMode(thumbnailMode, path);
        J("mode", path.r());
        this.FormatThumbnailSize(this.thumbnailSize, path);
        J("size", path.r());
      }
      base.x.ow();
      hV("arg", base.x.N());
      if (isFolder)
      {
        Download("https://content.dropboxapi.com/2/files/download_zip", false);
      }
      else
      {
        // For an export written to a local target, "." plus the export format is appended to the
        // target name unless the name already matches it, e.g. "report" with export "docx" becomes
        // "report.docx".
        if (isExport && base.L.u() > 0 && ekd == null)
        {
          extension = new Slot();
          localFile = new Slot();
          extension.e(".");
          extension.u(metadata.p());
          extension.J();
          localFile.e(base.L.s());
          localFile.J();
          if (!localFile.uh(extension.r()))
          {
            base.L.J(".");
            base.L.J(metadata.p());
            this.XX(base.L);
          }
        }
        switch (downloadMode)
        {
          case 0:
            // Plain downloads are resumable, so Download may add a Range header; exports are not.
            Download(isExport ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", ! isExport);
            break;
          case 1:
            Download("https://content.dropboxapi.com/2/files/get_thumbnail", false);
            break;
          case 2:
            Download("https://content.dropboxapi.com/2/files/get_preview", false);
            break;
        }
      }
    }
    /// <summary>
    /// Lists the folder rather than fetching content: the path may be empty (the account root) and
    /// goes to ListEntries in mode 1, which continues from ListCursor when one is set.
    /// </summary>
    public void DownloadFolder(string folderResource)
    {
      Slot path = new Slot();
      NormalizeResourcePath("FolderResource", folderResource, true, true, true, false, true, path);
      ListEntries(1, path.r(), "");
    }
    /// <summary>
    /// Same path rules as CopyResource, but calls move_v2 and sends AllowOwnershipTransfers instead
    /// of AllowCopySharedFolders; nothing is returned.
    /// </summary>
    public void MoveResource(string fromResource, string toResourcePath)
    {
      Slot fromPath = new Slot();
      Slot toPath = new Slot();
      NormalizeResourcePath("FromResource", fromResource, true, false, true, false, false, fromPath);
      NormalizeResourcePath("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
      CopyOrMove(fromPath.r(), toPath.r(), false);
    }
    /// <summary>
    /// The write mode is chosen in order: IfRevision set gives "update", then RenameIfExists or a
    /// false ejv gives "add", otherwise "overwrite". A bare id is accepted as the destination only
    /// when the mode is not "add". Returns the id at /json/id.
    /// </summary>
    public string UploadFile(string newFileResource)
    {
      Slot mode = new Slot();
      if (ifRevision.M() > 0)
      {
        mode.e("update");
      }
      else
      {
        if (renameIfExists || !ejv)
        {
          mode.e("add");
        }
        else
        {
          mode.e("overwrite");
        }
      }
      Slot path = new Slot();
      NormalizeResourcePath("NewFileResource", newFileResource, true, true, !mode.i("add"), false, false, path);
      Upload(path.r(), mode.r());
      f("/json/id");
      string id = this.i();
      return id;
    }
    /// <summary>
    /// Builds the JSON for the upload "arg". For a committed session upload (offset above zero with
    /// ekc) the normal fields are wrapped as {"cursor":{"session_id","offset"},"commit":{...}}, and
    /// a commit without a session id throws.
    /// </summary>
    private void BuildUploadArg(string path, string mode, long offset, Slot result)
    {
      base.Q();
      base.x.oC();
      if (offset > 0 && ekc)
      {
        if (uploadSessionId.M() == 0)
        {
          throw new EdiException(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
        }
        base.x.uj("cursor");
        base.x.oC();
        J("session_id", uploadSessionId.r());
        T("offset", offset);
        base.x.ow();
        base.x.uj("commit");
        base.x.oC();
      }
      J("path", path);
      // Update mode becomes a nested object {".tag":"update","update":"<rev without rev:>"}; the
      // other modes are sent as a plain string.
      if (u(mode, "update") == 0)
      {
        base.x.uj("mode");
        base.x.oC();
        J(".tag", mode);
        J("update", ifRevision.r().Substring(4));
        base.x.ow();
      }
      else
      {
        J("mode", mode);
      }
      y("autorename", renameIfExists);
      // The client-modified time is converted from the user's DateFormat to the ISO form the
      // service expects; with no format or no time it passes through unchanged.
      J("client_modified", this.ConvertDate(clientModifiedTime.r(), this.dateFormat.r(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
      y("mute", muteFileUploads);
      base.x.ow();
      // Closes the outer object opened for the session cursor/commit wrapper.
      if (offset > 0 && ekc)
      {
        base.x.ow();
      }
      result.e(base.x.N());
    }
    /// <summary>
    /// Trims one trailing slash, then accepts the value unchanged if it matches an allowed special
    /// form (empty, id path, id, revision). Otherwise it is treated as a path, given a leading
    /// slash and checked with IsValidPath. For example "docs/a.txt/" becomes "/docs/a.txt".
    /// Anything else throws 604 with a message naming the parameter.
    /// </summary>
    private void NormalizeResourcePath(string parameterName, string value, bool allowPath, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, Slot result)
    {
      Slot text = new Slot();
      text.e(value);
      if (text.M() > 0 && text.uo(text.M() - 1) == '/')
      {
        text.u(0, text.M() - 1);
      }
      bool passThrough = (allowEmpty && text.M() == 0)
        || (allowIdPath && IsIdPath(text.r()))
        || (allowId && IsId(text.r()))
        || (allowRevision && IsRevision(text.r()));
      if (passThrough)
      {
        result.e(text.r());
        return;
      }
      // A bare "/" is trimmed to empty, so it is accepted only through allowEmpty.
      if (allowPath && text.M() > 0)
      {
        if (text.uo(0) != '/')
        {
          result.e("/");
        }
        result.u(text.r());
        if (IsValidPath(result.r()))
        {
          return;
        }
        // Clears the rejected candidate so the caller's slot is not left holding an invalid path
        // before the exception.
        result.i();
      }
      text.e("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, parameterName });
      throw new EdiException(604, text.r());
    }
    /// <summary>
    /// The copy flag selects both the endpoint and which permission flag is sent, so copy and move
    /// share one body layout.
    /// </summary>
    private void CopyOrMove(string fromPath, string toPath, bool copy)
    {
      base.Q();
      base.x.oC();
      J("from_path", fromPath);
      J("to_path", toPath);
      y("autorename", renameIfExists);
      y(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? allowCopySharedFolders : allowOwnershipTransfers);
      base.x.ow();
      A(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, base.x.N());
    }
    /// <summary>
    /// When eka is above zero, a "Range: bytes=&lt;eka&gt;-" header is added to resume a download,
    /// e.g. eka 5000 gives "Range: bytes=5000-". The caller's headers are restored in finally, even
    /// when the request fails.
    /// </summary>
    private void Download(string url, bool resumable)
    {
      Slot headers = new Slot();
      Slot originalHeaders = new Slot();
      try
      {
        Yt(resumable);
        originalHeaders.e(Um());
        if (eka > 0)
        {
          headers.e(Um());
          // Existing header text must end in CRLF before the Range line is appended, or the two
          // headers would run together.
          if (headers.M() > 0 && !headers.uh("\r\n"))
          {
            headers.u("\r\n");
          }
          headers.u("Range: bytes=");
          headers.p(eka);
          headers.u("-\r\n");
          this.XE(headers.r());
        }
        // Content downloads take their arguments outside the body, so SendRequest blanks the
        // content type for this one request; the flag is reset by ClearRequestFlags.
        omitContentType = true;
        Yx(resumable);
        p(url, 2, "", false);
      }
      finally
      {
        this.XE(originalHeaders.r());
        base.Z();
      }
      s(transferData, resumable);
    }
    /// <summary>
    /// Linear scan of the cached entries; the first entry whose id, path or third key matches the
    /// resource wins. An empty resource returns null without scanning.
    /// </summary>
    private FileMetadata FindCachedEntry(string resource)
    {
      if (((Buffers) this).T(resource) == 0)
      {
        return null;
      }
      for (int index = 0; index < entries.Count; index++)
      {
        FileMetadata entry = (FileMetadata) entries[index];
        if (u(resource, entry.M()) == 0 || f(resource, entry.f()) == 0 || u(resource, entry.H()) == 0)
        {
          return entry;
        }
      }
      return null;
    }
    /// <summary>
    /// A cache hit copies the cached entry into metadata; a miss costs a get_metadata request.
    /// </summary>
    private void ResolveMetadata(string resource, FileMetadata metadata)
    {
      FileMetadata cached = FindCachedEntry(resource);
      if (cached != null)
      {
        metadata.Gq(cached);
      }
      else
      {
        GetMetadata(resource, metadata);
      }
    }
    /// <summary>
    /// If the value or either format is empty, the value comes back unchanged, so with no
    /// DateFormat set the server timestamps stay in ISO form.
    /// </summary>
    private string ConvertDate(string value, string fromFormat, string toFormat)
    {
      if (((Buffers) this).T(value) == 0 || ((Buffers) this).T(fromFormat) == 0 || ((Buffers) this).T(toFormat) == 0)
      {
        return value;
      }
      TimeFormatter formatter = new TimeFormatter(value, fromFormat);
      string result = formatter.O(toFormat);
      return result;
    }
    /// <summary>
    /// Only 1 and 2 are valid here; ListEntries turns mode 0 into 1 or 2 before calling.
    /// </summary>
    private void FormatRevisionsMode(int mode, Slot result)
    {
      if (mode == 1)
      {
        result.e("path");
      }
      else if (mode == 2)
      {
        result.e("id");
      }
      else
      {
        throw new EdiException(508, "Invalid list revisions mode.");
      }
    }
    private void FormatFileStatus(int status, Slot result)
    {
      if (status == 1)
      {
        result.e("deleted");
      }
      else
      {
        result.e("active");
      }
    }
    /// <summary>
    /// Posts the path with the IncludeDeleted flag to get_metadata and parses the whole /json
    /// object into metadata.
    /// </summary>
    protected internal void GetMetadata(string path, FileMetadata metadata)
    {
      base.Q();
      base.x.oC();
      J("path", path);
      y("include_deleted", includeDeleted);
      base.x.ow();
      A("https://api.dropboxapi.com/2/files/get_metadata", 2, base.x.N());
      ParseMetadata("/json", metadata);
    }
    private void FormatThumbnailFormat(int format, Slot result)
    {
      if (format == 1)
      {
        result.e("png");
      }
      else
      {
        result.e("jpeg");
      }
    }
    private void FormatThumbnailMode(int mode, Slot result)
    {
      switch ( mode)
      {
        case 1:
          result.e("bestfit");
          break;
        case 2:
          result.e("fitone_bestfit");
          break;
        default:
          result.e("strict");
          break;
      }
    }
    private void FormatThumbnailSize(int size, Slot result)
    {
      switch ( size)
      {
        case 0:
          result.e("w32h32");
          break;
        case 2:
          result.e("w128h128");
          break;
        case 3:
          result.e("w256h256");
          break;
        case 4:
          result.e("w480h320");
          break;
        case 5:
          result.e("w640h480");
          break;
        case 6:
          result.e("w960h640");
          break;
        case 7:
          result.e("w1024h768");
          break;
        case 8:
          result.e("w2048h1536");
          break;
        default:
          result.e("w64h64");
          break;
      }
    }
    /// <summary>
    /// Valid when empty, or when the value is longer than one character, starts with "/" and
    /// contains no "id:". So "/a" passes, while "/" and "/x/id:1" fail.
    /// </summary>
    private bool IsValidPath(string value)
    {
      int length = ((Buffers) this).T(value);
      bool valid = length == 0 || length > 1 && ((Buffers) this).J("/", value, 1) == 0 && ! value.Contains("id:");
      return valid;
    }
    private bool IsIdPath(string value)
    {
      // Needs more than six characters, an "id:" prefix and a slash after index 3 (IndexOf from 4
      // returns -1 when there is none). "id:ab/c" passes, "id:abc" does not.
      bool result = ((Buffers) this).T(value) > 6 && ((Buffers) this).J("id:", value, 3) == 0 && ! (value.IndexOf('/', 4) < 4);
      return result;
    }
    private bool IsId(string value)
    {
      // An "id:" prefix with at least one more character and no slash at all, e.g. "id:a".
      bool result = ((Buffers) this).T(value) > 3 && ((Buffers) this).J("id:", value, 3) == 0 && value.IndexOf('/') == - 1;
      return result;
    }
    private bool IsRevision(string value)
    {
      bool result = ((Buffers) this).T(value) > 4 && ((Buffers) this).J("rev:", value, 4) == 0;
      return result;
    }
    /// <summary>
    /// Mode 1 lists a folder using ListCursor, mode 0 uses the folder/search path slots as its
    /// cursor, mode 2 lists revisions and mode 3 searches. A non-empty cursor turns the call into
    /// the matching continue endpoint, and has_more decides which cursor is stored for the next
    /// call.
    /// </summary>
    private void ListEntries(int mode, string path, string query)
    {
      Slot url = new Slot();
      Slot option = new Slot();
      bool continuing = false;
      base.Q();
      base.x.oC();
      if (mode == 0 || mode == 1)
      {
        Slot cursor = new Slot();
        bool useListCursor = mode == 1;
        if (useListCursor)
        {
          continuing = listCursor.M() > 0;
          cursor.uy(listCursor);
        }
        else
        {
          continuing = folderPath.M() > 0;
          // In mode 0 the cursor comes from FolderPath when it is non-empty, otherwise from
          // SearchPath.
          cursor.uy(continuing ? folderPath : searchPath);
        }
        url.e("https://api.dropboxapi.com/2/files/list_folder");
        bool hasCursor = cursor.M() > 0;
        if (hasCursor)
        {
          url.u("/continue");
          J("cursor", cursor.r());
        }
        else
        {
          J("path", path);
          y("recursive", recurseSubfolders);
          y("include_deleted", includeDeleted);
          y("include_mounted_folders", includeMounted);
          if (this.maxResults > 0)
          {
            f("limit", this.maxResults);
          }
        }
      }
      else if (mode == 2)
      {
        // With ListRevisionsMode 0 the mode follows the path form: "id:xyz" gives 2 ("id"), and
        // "/a.txt" gives 1 ("path").
        int revisionsMode = listRevisionsMode != 0 ? listRevisionsMode : IsId(path) ? 2 : 1;
        url.e("https://api.dropboxapi.com/2/files/list_revisions");
        FormatRevisionsMode(revisionsMode, option);
        J("path", path);
        J("mode", option.r());
        if (this.maxRevisionResults > 0)
        {
          f("limit", this.maxRevisionResults);
        }
      }
      else if (mode == 3)
      {
        bool hasCursor = searchCursor.M() > 0;
        if (hasCursor)
        {
          continuing = true;
          url.e("https://api.dropboxapi.com/2/files/search/continue_v2");
          J("cursor", searchCursor.r());
        }
        else
        {
          QueryParameters values = new QueryParameters();
          url.e("https://api.dropboxapi.com/2/files/search_v2");
          J("query", query);
          base.x.uj("options");
          base.x.oC();
          J("path", path, 2);
          FormatFileStatus(searchFileStatus, option);
          J("file_status", option.r());
          y("filename_only", searchFilenameOnly);
          // Categories and extensions are comma-separated settings, split into value lists before
          // they are written as arrays.
          w(this.searchFileCategories.r(), ",", values);
          this.C("file_categories", values, 2);
          w(searchFileExtensions.r(), ",", values);
          this.C("file_extensions", values, 2);
          if (maxSearchResults > 0)
          {
            f("max_results", maxSearchResults);
          }
          base.x.ow();
        }
      }
      base.x.ow();
      A(url.r(), 2, base.x.N());
      // Entries are kept only when ejn is set, the previous call used the same mode and this call
      // continues a cursor; any other listing starts with an empty cache.
      bool append = !ejn || lastListMode != mode ? false : continuing;
      if (!append)
      {
        entries.Clear();
      }
      this.ParseEntries();
      if (mode != 2)
      {
        bool hasMore = T("/json/has_more") && base.w();
        switch (mode)
        {
          case 0:
            // Mode 0 stores the returned cursor in FolderPath while more pages remain, or in
            // SearchPath once has_more is false; each call clears the other slot through the
            // setters.
            SetFolderPath(hasMore && T("/json/cursor") ? this.i() : "");
            SetSearchPath(!hasMore && T("/json/cursor") ? this.i() : "");
            break;
          case 1:
            this.SetListCursor(hasMore && T("/json/cursor") ? this.i() : "");
            break;
          case 3:
            SetSearchCursor(hasMore && T("/json/cursor") ? this.i() : "");
            break;
        }
      }
      lastListMode = mode;
    }
    /// <summary>
    /// A top-level is_deleted marks every parsed entry as deleted. Search responses hold items at
    /// /json/matches/[n]/metadata/metadata and listings at /json/entries/[n], indexed from 1; each
    /// entry is cached and reported through NotifyEntry.
    /// </summary>
    private void ParseEntries()
    {
      Slot entryPath = new Slot();
      bool deleted = T("/json/is_deleted") && base.w();
      bool isSearch = T("/json/matches");
      if (!isSearch)
      {
        f("/json/entries");
      }
      int count = M();
      for (int index = 1; index <= count; index++)
      {
        FileMetadata entry = new FileMetadata();
        entryPath.e(isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[] { index });
        ParseMetadata(entryPath.r(), entry);
        if (deleted)
        {
          entry.N(true);
        }
        entries.Add(entry);
        NotifyEntry(entry.M(), entry.y(), entry.f(), entry.xL(), entry.G(), entry.Z(), entry.b(), entry.H(), entry.r(), entry.w());
      }
    }
    /// <summary>
    /// The .tag value sets the deleted flag and the type: 1 for "folder" and 0 for anything else,
    /// including a missing tag. Deleted entries stop after name and path_lower, because the service
    /// sends no further fields for them.
    /// </summary>
    private void ParseMetadata(string basePath, FileMetadata metadata)
    {
      Slot text = new Slot();
      bool isFile = true;
      if (r(basePath, "/.tag"))
      {
        text.e(this.i());
        metadata.N(text.i("deleted"));
        isFile = !text.i("folder");
      }
      metadata.Ge(isFile ? 0 : 1);
      if (r(basePath, "/name"))
      {
        metadata.y(this.i());
      }
      if (r(basePath, "/path_lower"))
      {
        metadata.r(this.i());
      }
      if (metadata.w())
      {
        return;
      }
      if (r(basePath, "/id"))
      {
        metadata.A(this.i());
      }
      // Access level defaults to 0. It becomes 2 for traverse-only folders, 3 for no-access
      // folders, and 1 for read-only items when neither folder case applies.
      metadata.G(0);
      if (r(basePath, "/sharing_info"))
      {
        if (!isFile && r(basePath, "/sharing_info/traverse_only") && base.w())
        {
          metadata.G(2);
        }
        else if (!isFile && r(basePath, "/sharing_info/no_access") && base.w())
        {
          metadata.G(3);
        }
        else if (r(basePath, "/sharing_info/read_only") && base.w())
        {
          metadata.G(1);
        }
        if (!isFile && r(basePath, "/sharing_info/shared_folder_id"))
        {
          metadata.Gj(this.i());
        }
        if (r(basePath, "/sharing_info/parent_shared_folder_id"))
        {
          metadata.p(this.i());
        }
      }
      if (isFile)
      {
        if (r(basePath, "/client_modified"))
        {
          metadata.e(this.ConvertDate(this.i(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.r()));
        }
        if (r(basePath, "/export_info/export_as"))
        {
          metadata.u(this.i());
        }
        if (r(basePath, "/content_hash"))
        {
          metadata.d(this.i());
        }
        if (r(basePath, "/server_modified"))
        {
          metadata.O(this.ConvertDate(this.i(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.r()));
        }
        // The revision is stored with a "rev:" prefix so it can be fed back into IfRevision; an
        // empty server value is not stored.
        if (r(basePath, "/rev"))
        {
          text.e("rev:");
          text.u(this.i());
          if (text.M() > 4)
          {
            metadata.Z(text.r());
          }
        }
        if (r(basePath, "/size"))
        {
          metadata.GG(f());
        }
      }
    }
    /// <summary>
    /// Expands "id:abc/sub/x" by fetching metadata for "id:abc" and replacing that part with the
    /// path the metadata reports; other values are left as they are.
    /// </summary>
    private void ResolveIdPath(Slot path)
    {
      if (!IsIdPath(path.r()))
      {
        return;
      }
      Slot idPart = new Slot();
      FileMetadata metadata = new FileMetadata();
      idPart.e(path.r());
      idPart.u(0, idPart.us('/'));
      GetMetadata(idPart.r(), metadata);
      path.M(idPart.r(), metadata.f());
    }
    /// <summary>
    /// Resuming (ekc with eka above zero) needs a stored upload session id. Data is spooled to a
    /// temp file when there is data or eke is set and the w() check holds. With ekc and data the
    /// upload runs in chunks and is committed with upload_session/finish; otherwise it is a single
    /// upload call.
    /// </summary>
    private void Upload(string path, string mode)
    {
      if (ekc && eka > 0 && uploadSessionId.M() == 0)
      {
        throw new EdiException(609, "UploadSessionId must be set before attempting to resume an upload.");
      }
      ((SyncHelper) this).T();
      Slot tempFile = new Slot();
      bool usesTempFile = false;
      long length = YP(transferData);
      if ((length > 0 || eke != null) && ((SyncHelper) this).w())
      {
        YJ(tempFile);
        G(tempFile.r(), true, transferData, eke);
        usesTempFile = true;
        length = Yf(tempFile.r());
      }
      Slot originalContentType = new Slot();
      Slot originalHeaders = new Slot();
      int savedState = mp();
      try
      {
        originalContentType.e(UW());
        originalHeaders.e(Um());
        yK();
        // Uploads send raw bytes, so the content type becomes application/octet-stream; the JSON
        // default comes back in finally.
        this.XS("application/octet-stream");
        D = true;
        Slot arg = new Slot();
        if (length > 0 && ekc)
        {
          HQ(0);
          b(length, transferData, tempFile.r());
          BuildUploadArg(path, mode, length, arg);
          hV("arg", arg.r());
          A("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
          // The session is finished, so the id is cleared and the next upload starts a new
          // session.
          uploadSessionId.i();
        }
        else
        {
          BuildUploadArg(path, mode, length, arg);
          hV("arg", arg.r());
          UploadSingle(length, tempFile.r());
        }
      }
      finally
      {
        // Cleanup undoes every change made above in reverse: the temp file is deleted, the content
        // type, headers and saved state are restored, and the flags are cleared even when the
        // upload throws.
        if (usesTempFile)
        {
          YR(tempFile.r());
        }
        this.XS(originalContentType.r());
        this.XE(originalHeaders.r());
        HQ(savedState);
        D = false;
        ClearRequestFlags();
      }
    }
    private void UploadSingle(long length, string tempFile)
    {
      try
      {
        Yb(length);
        // Sends the in-memory buffer directly when the YH check on tempFile holds; otherwise sends
        // with an empty body, leaving the content to the earlier Yb setup.
        if (YH(tempFile))
        {
          this.SendRequest("https://content.dropboxapi.com/2/files/upload", 2, transferData.M(), transferData.p(), true);
        }
        else
        {
          A("https://content.dropboxapi.com/2/files/upload", 2, "");
        }
      }
      finally
      {
        yy();
      }
    }
    /// <summary>
    /// The first chunk starts a session and must return session_id (otherwise 600). Later chunks
    /// send a cursor with the current offset, and eka grows by each chunk's size. For example, two
    /// 4 MB chunks go to start and then to append_v2 with offset 4194304.
    /// </summary>
    protected internal override void AppendUploadSession(ByteArrayBuilder chunk, long position)
    {
      bool starting = uploadSessionId.M() == 0;
      if (!starting)
      {
        Slot arg = new Slot();
        arg.e("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.r(), eka });
        hV("arg", arg.r());
      }
      this.SendRequest(starting ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, chunk.M(), chunk.p(), starting);
      if (starting)
      {
        if (!T("/json/session_id"))
        {
          throw new EdiException(600, "Failed to create upload session.");
        }
        uploadSessionId.e(this.i());
      }
      eka += chunk.p();
    }
    /// <summary>
    /// The final URL is the base URL without its query, with extra parameters and the original
    /// query pairs collected in ekg and written back as "?a=1&amp;b=2". With skipUrlParameters the
    /// URL is used as given.
    /// </summary>
    private void BuildUrl(string baseUrl, Slot url)
    {
      url.e(baseUrl);
      url.G();
      if (skipUrlParameters)
      {
        return;
      }
      for (int index = 0; index < extraParameters.Count; index++)
      {
        NameValuePair parameter = (NameValuePair) extraParameters[index];
        hV(parameter.r(), parameter.u());
      }
      int queryStart = url.us('?');
      if (queryStart > - 1)
      {
        QueryParameters pairs = new QueryParameters();
        w(url.uQ(queryStart + 1), "&", pairs);
        url.u(0, queryStart);
        Slot name = new Slot();
        Slot value = new Slot();
        for (int index = 0; index < pairs.e(); index++)
        {
          name.e(pairs.w(index));
          int separator = name.us('=');
          // A pair with no "=" or an "=" at the end gets an empty value, e.g. "b"; a pair
          // beginning with "=" has no name and is dropped.
          if (separator < 0 || separator >= name.M() - 1)
          {
            value.i();
          }
          else if (separator > 0)
          {
            value.e(name.uQ(separator + 1));
            name.u(0, separator);
          }
          else
          {
            continue;
          }
          hV(name.r(), value.r());
        }
      }
      for (int index = 0; index < ekg.Count; index++)
      {
        NameValuePair parameter = (NameValuePair) ekg[index];
        url.r(index > 0 ? '&' : '?');
        url.uX(parameter.r());
        url.r('=');
        url.uX(parameter.u());
      }
    }
    /// <summary>
    /// A negative length means the whole array. A token is fetched from the OAuth flow only when
    /// the flow is active, authorization is not omitted and no token was set by the caller, and it
    /// is refreshed first when oauth.H() holds.
    /// </summary>
    protected internal override void SendRequest(string url, int method, byte[] data, int length, bool raw)
    {
      Slot fullUrl, savedToken, savedContentType;
      if (length < 0)
      {
        length = data.Length;
      }
      if (oauth.J() && !omitAuthorization && this.accessToken.M() == 0)
      {
        if (oauth.H())
        {
          oauth.u(false);
        }
        base.SetAccessToken(oauth.C());
      }
      fullUrl = new Slot();
      savedToken = new Slot();
      savedContentType = new Slot();
      try
      {
        // The base token is blanked for this request and restored in finally. The restore happens
        // only when a non-empty token was saved.
        if (omitAuthorization)
        {
          savedToken.e(base.GetAccessToken());
          base.SetAccessToken("");
        }
        if (omitContentType)
        {
          savedContentType.e(UW());
          this.XS("");
        }
        BuildUrl(url, fullUrl);
        NH(fullUrl.r());
        p(data, 0, length);
        b(method, raw);
      }
      finally
      {
        if (savedToken.M() > 0)
        {
          base.SetAccessToken(savedToken.r());
        }
        if (savedContentType.M() > 0)
        {
          this.XS(savedContentType.r());
        }
        if (!D)
        {
          yK();
        }
        // Flags are cleared after every send, successful or not, so OmitAuthorization and similar
        // settings last for one request.
        yg();
        ClearRequestFlags();
      }
    }
    protected internal override void ClearRequestFlags()
    {
      omitAuthorization = false;
      omitContentType = false;
      skipUrlParameters = false;
      base.ClearRequestFlags();
    }
    /// <summary>
    /// Builds "Server Error [&lt;error tag&gt;]" plus the user_message or error_summary when
    /// present, or a fixed message when the response cannot be parsed. Invalid or expired token
    /// errors throw 603 so callers can tell them apart; all others throw 600.
    /// </summary>
    protected internal override void ParseError(Slot response)
    {
      Slot message = new Slot();
      base.y();
      try
      {
        I.f(response.r());
        I.oH();
        I.uD("/json/error/.tag");
        message.e("Server Error [%s]", new object[] { this.i() });
        if (T("/json/user_message"))
        {
          message.y(": %s", new object[] { this.i() });
        }
        else if (T("/json/error_summary"))
        {
          message.y(": %s", new object[] { this.i() });
          message.up('.');
        }
      }
      catch(System.Exception )
      {
        message.e("Unable to parse the response error from the received data.");
      }
      if (message.uF("invalid_access_token") || message.uF("expired_access_token"))
      {
        throw new EdiException(603, message.r());
      }
      throw new EdiException(600, message.r());
    }
    /// <summary>
    /// Forwards progress only when the owner is a listener; otherwise the call does nothing.
    /// </summary>
    public override void NotifyProgress(int direction, int percent, bool[] cancel)
    {
      if (!(listener == null))
      {
        listener.NotifyProgress(direction, percent, cancel);
      }
    }
    public void NotifyEntry(string id, string name, string path, int type, string exportAs, long size, int access, string modified, string revision, bool deleted)
    {
      if (!(listener == null))
      {
        listener.NotifyEntry(id, name, path, type, exportAs, size, access, modified, revision, deleted);
      }
    }
    public void NotifyResult(string first, string second, string third, string fourth, int code, int status, string text)
    {
      if (!(listener == null))
      {
        listener.NotifyResult(first, second, third, fourth, code, status, text);
      }
    }
  }
}
