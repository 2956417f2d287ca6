using System;
using System.Collections.Generic;

namespace QueryRewriting {
  /// <summary>
  /// Implements IObjectSink, IAuthProvider and IB2Session on top of ApiClientBase; its three sink
  /// methods at the end only forward to the parent when the parent is itself a sink.
  /// </summary>
  internal class ResourceClient
      : ApiClientBase
      , IObjectSink
      , IAuthProvider
      , IB2Session {    

    // map to property CreateLinkAccess
    private int createLinkAccess = 0;

    // map to property CreateLinkAllowDownloads
    private bool createLinkAllowDownloads = true;

    /// <summary>
    /// When true, BuildRequestUrl leaves out the caller's queryProperties. It is set just before
    /// session, part-list, commit, update, form and chunk requests, and ResetRequestState clears it
    /// unless keepRequestState is true.
    /// </summary>
    private Boolean skipQueryProperties = false;
    /// <summary>
    /// 0 makes DownloadFile fetch file content after a size probe; any other value makes it fetch a
    /// thumbnail, and only the value 1 also checks the Retry-After header afterwards.
    /// </summary>
    private int downloadMode = 0;

    /// <summary>
    /// Reset by InitializeState; ApplyOption reports its GetBytesDone value as the read-only
    /// AccountMaxFileSize option.
    /// </summary>
    private readonly TransferState accountInfo = new TransferState();

    private readonly ObjectList resourceProperties = new ObjectList();

    /// <summary>
    /// Set by ReadResource and ListResources just before their request, so that SendRequest saves
    /// the Ju value, passes an empty string to HV for that one request and passes the saved value
    /// back in its finally block.
    /// </summary>
    private Boolean omitContentType = false;

    // map to property HashSimpleUploads
    private bool hashSimpleUploads = false;

    // map to property MaxResults
    private int maxResults = -1;

    // map to property MaxSearchResults
    private int maxSearchResults = -1;

    // map to property ThumbnailFormat
    private int thumbnailFormat = 0;

    // map to property ThumbnailSize
    private int thumbnailSize = 0;

    // for internal use
    private DiagnosticsLogger oauth;

    // for internal use
    private int lastListType = -1;


    /// <summary>
    /// While true, ResetRequestState does nothing, so the query parameters queued by FetchResource
    /// survive a failed first attempt and are sent again on the /trash retry. FetchResource clears
    /// it in its finally block.
    /// </summary>
    private bool keepRequestState = false;



    /// <summary>
    /// HttpHeader name/value pairs that BuildRequestUrl adds to each request unless
    /// skipQueryProperties is set. For searches, ListResources rewrites the value of the
    /// ancestor_folder_ids entry in place.
    /// </summary>
    private readonly ObjectList queryProperties = new ObjectList();
    
    /// <summary>
    /// FileEntry objects from listings. ListResources clears the list before parsing unless eqs is
    /// set and a marker or offset was sent for the same list type. FindResource and the indexed
    /// Resource* options in ApplyOption read from it.
    /// </summary>
    private readonly ObjectList resources = new ObjectList();
    /// <summary>
    /// Local copy of the token. SendRequest asks the oauth helper for a token only while
    /// accessToken.K() is 0.
    /// </summary>
    private readonly TextBuffer accessToken = new TextBuffer();
    /// <summary>
    /// Like createLinkPassword below, it is only read and written through ApplyOption here.
    /// </summary>
    private readonly TextBuffer createLinkExpiration = new TextBuffer();
    private readonly TextBuffer createLinkPassword = new TextBuffer();
    /// <summary>
    /// Account field list, reachable through the DefaultAccountFields option.
    /// </summary>
    private readonly TextBuffer defaultAccountFields = new TextBuffer();
    /// <summary>
    /// Comma-separated field list sent as the fields query parameter by FetchResource (unless G
    /// already holds one), by ListResources (except version listings) and by UpdateResource.
    /// </summary>
    private readonly TextBuffer defaultResourceFields = new TextBuffer();

    // uploads
    private readonly TextBuffer metadataUpdateOrder = new TextBuffer();
    /// <summary>
    /// Multipart form used by UploadForm. It is created in the constructor with the same parent and
    /// type arguments as the base class.
    /// </summary>
    private MultipartBody multipartBody;
    
    /// <summary>
    /// Shared paging state: a marker for folder listings (type 0) and an offset for trash listings
    /// (type 2). lastListType stops one kind from being sent as the other. GetMarker and SetMarker
    /// expose it.
    /// </summary>
    private readonly TextBuffer pageMarker = new TextBuffer();
    /// <summary>
    /// Status endpoint of the current upload session, filled by ParseUploadSession. Chunks are sent
    /// to it, /parts is appended to list the uploaded parts and /commit to finish. A resumed upload
    /// throws 609 while it is empty.
    /// </summary>
    private readonly TextBuffer uploadSessionUrl = new TextBuffer();
    /// <summary>
    /// Holds the Retry-After header value read after a thumbnail request in mode 1. A positive K()
    /// value makes DownloadFile throw 700.
    /// </summary>
    private readonly TextBuffer retryAfter = new TextBuffer();
    
    /// <summary>
    /// Offset for paging search results, refreshed by ParsePageOffset after each search.
    /// </summary>
    private readonly TextBuffer searchOffset = new TextBuffer();
    /// <summary>
    /// Sent as content_created_at in the JSON attributes of a simple upload of a new file.
    /// </summary>
    private readonly TextBuffer clientCreatedTime = new TextBuffer();
    /// <summary>
    /// Sent as content_modified_at in simple uploads, and inside an attributes object when an
    /// upload session is committed.
    /// </summary>
    private readonly TextBuffer clientModifiedTime = new TextBuffer();
    /// <summary>
    /// session_expires_at of the last created upload session. ApplyOption only reads it.
    /// </summary>
    private readonly TextBuffer uploadExpDate = new TextBuffer();
    /// <summary>
    /// Version passed with content downloads and size probes, and in the body of file copies.
    /// </summary>
    private readonly TextBuffer versionId = new TextBuffer();
    /// <summary>
    /// Offset for paging version listings (type 3).
    /// </summary>
    private readonly TextBuffer versionsOffset = new TextBuffer();

    /// <summary>
    /// Shared stream for upload data and download output. UploadResource measures it with KM, and
    /// ReadResource passes it to w after the request.
    /// </summary>
    private readonly UploadStream uploadStream = new UploadStream();
    
    /// <summary>
    /// Either the parent cast in the constructor or null. The forwarding methods do nothing when it
    /// is null.
    /// </summary>
    private IObjectSink sink = null;
    /// <summary>
    /// When K() is positive, UploadForm builds the multipart body into this path and sends from it
    /// instead of from an in-memory packet, then passes the path to KB.
    /// </summary>
    private readonly TextBuffer uploadTempFile = new TextBuffer();

    /// <summary>
    /// The parent doubles as the event sink when it implements IObjectSink. The oauth helper is
    /// created with this client as an argument and given the authorization and token endpoints.
    /// InitializeState repeats that setup, so ResetAll keeps them.
    /// </summary>
    public ResourceClient(object parent, object type)
        : base(parent, type) {
      if (parent is IObjectSink)
        sink = (IObjectSink) parent;

      this.multipartBody = new MultipartBody(parent, type);
      this.oauth = new DiagnosticsLogger(null, type, this);
      this.oauth.D(@"https://app.box.com/api/oauth2/authorize", @"https://api.box.com/oauth2/token", "");
      InitializeState();
    }

    /// <summary>
    /// Restores every setting of this class to its default. It is called from the constructor and
    /// from ResetAll after the base reset. The -1 limits mean no limit parameter is sent, because
    /// ListResources only adds limit when the value is positive.
    /// </summary>
    private void InitializeState() {
      this.createLinkAccess = 0;
      this.createLinkAllowDownloads = true;
      this.downloadMode = 0;
      this.eqy = -1;
      this.hashSimpleUploads = false;
      this.omitContentType = false;
      this.skipQueryProperties = false;
      this.lastListType = -1;
      this.maxResults = -1;
      this.maxSearchResults = -1;
      this.keepRequestState = false;
      this.thumbnailFormat = 0;
      this.thumbnailSize = 0;
      // application/json is the default HV value. UploadResource and UploadForm change it for
      // their requests, and UploadResource passes the saved value back in its finally block.
      this.HV(@"application/json");
      this.gt(1);
      this.accountInfo.Reset();
      this.createLinkExpiration.i();
      this.createLinkPassword.i();
      this.defaultAccountFields.U(@"address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
      // This list names the fields ParseResource reads from each resource response. It can be
      // replaced through the DefaultResourceFields option.
      this.defaultResourceFields.U(@"content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
      this.resourceProperties.Clear();
      this.metadataUpdateOrder.i();
      this.multipartBody.h();
      this.queryProperties.Clear();
      this.resources.Clear();
      this.uploadStream.v();
      this.pageMarker.i();
      this.uploadSessionUrl.i();
      this.retryAfter.i();
      this.searchOffset.i();
      this.uploadTempFile.i();
      this.clientCreatedTime.i();
      this.clientModifiedTime.i();
      this.uploadExpDate.i();
      this.versionId.i();
      this.versionsOffset.i();
      this.accessToken.i();
      this.oauth.D(@"https://app.box.com/api/oauth2/authorize", @"https://api.box.com/oauth2/token", "");
    }

    /// <summary>
    /// The token goes both to the local buffer, which GetAccessToken and SendRequest read, and to
    /// the base class.
    /// </summary>
    public override void SetAccessToken(String str) {
      accessToken.U(str);
      base.SetAccessToken(str);      
    }

    /// <summary>
    /// Returns the local copy kept by SetAccessToken, not a value from the base class.
    /// </summary>
    public override String GetAccessToken() {
      String jE = accessToken.L();
      return jE;
    }

    public int GetCreateLinkAccess() {
      int createLinkAccess = this.createLinkAccess;
      return createLinkAccess;
    }

    /// <summary>
    /// Only 0, 1 or 2 are accepted, the same scale that ParseLinkAccess produces. Any other value
    /// throws 202 and leaves the field unchanged.
    /// </summary>
    public void SetCreateLinkAccess(int createLinkAccess) {
      if (! (createLinkAccess >= 0 && createLinkAccess <= 2))
        throw new InteropException(202, "CreateLinkAccess must be set to 0, 1, or 2.");
      this.createLinkAccess = createLinkAccess;
    }

    public int GetMaxResults() {
      int maxResults = this.maxResults;
      return maxResults;
    }
    
    /// <summary>
    /// -1 means no limit; otherwise the value must be from 1 to 1000. For example, 0 and 1001 both
    /// throw 202. ListResources sends it for folder, trash and version listings.
    /// </summary>
    public void SetMaxResults(int maxResults) {
      if (! (maxResults == -1 || (maxResults >= 1 && maxResults <= 1000)))
        throw new InteropException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
      this.maxResults = maxResults;
    }
    
    public int GetMaxSearchResults() {
      int maxSearchResults = this.maxSearchResults;
      return maxSearchResults;
    }
    
    /// <summary>
    /// Same scheme as MaxResults but capped at 200. Only search listings (type 1) send it.
    /// </summary>
    public void SetMaxSearchResults(int maxSearchResults) {
      if (! (maxSearchResults == -1 || (maxSearchResults >= 1 && maxSearchResults <= 200)))
        throw new InteropException(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
      this.maxSearchResults = maxSearchResults;
    }

    /// <summary>
    /// Returns the next marker from the last folder listing, or the next offset after a trash
    /// listing, because both share pageMarker.
    /// </summary>
    public String GetMarker() {
      String marker = pageMarker.L();
      return marker;
    }

    /// <summary>
    /// The value only takes effect when the next listing has the same type as the previous one.
    /// Otherwise ListResources does not send it.
    /// </summary>
    public void SetMarker(String marker)
    {
      pageMarker.U(marker);
    }

    /// <summary>
    /// Returns the live list, not a copy, so later listings clear or extend the same object the
    /// caller holds.
    /// </summary>
    public ObjectList GetResultItems() {
      ObjectList resourceItems = this.resources;
      return resourceItems;
    }

    public int GetThumbnailFormat() {
      int thumbnailFormat = this.thumbnailFormat;
      return thumbnailFormat;
    }

    /// <summary>
    /// 0 selects jpg and 1 png, as applied by FormatThumbnailType.
    /// </summary>
    public void SetThumbnailFormat(int thumbnailFormat) {
      if (! (thumbnailFormat >= 0 && thumbnailFormat <= 1))
        throw new InteropException(202, "ThumbnailFormat must be set to 0 or 1");
      this.thumbnailFormat = thumbnailFormat;
    }

    public int GetThumbnailSize() {
      int thumbnailSize = this.thumbnailSize;
      return thumbnailSize;
    }

    /// <summary>
    /// Each step selects an edge length in FormatThumbnailSize; for example 0 gives 32 and 6 gives
    /// 320.
    /// </summary>
    public void SetThumbnailSize(int thumbnailSize) {
      if (! (thumbnailSize >= 0 && thumbnailSize <= 6))
        throw new InteropException(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
      this.thumbnailSize = thumbnailSize;
    }

    /// <summary>
    /// The base state is reset first, then this class's own fields and buffers.
    /// </summary>
    public override void ResetAll() {
      base.ResetAll();
      this.InitializeState();
    }

    // Helpers to parse parameter values and return the value for the specified parameter
    protected internal override String ApplyOption(OptionReader p) {
      // Each branch tests an option name with p.D. When p.T() is true the branch returns the
      // current value as text; otherwise it applies a value taken from p. A branch that applies a
      // value falls through to the empty-string return at the end.
      int index;
      
      // Read-only. When p.T() is false this test fails, no branch of the chain below matches the
      // name, and it reaches base.ApplyOption.
      if (p.D("AccountMaxFileSize") && p.T()) {
        String accountMaxFileSize = "" + this.accountInfo.GetBytesDone();
        return accountMaxFileSize;
      }
      if (p.D("ClientCreatedTime")) {
        if (p.T()) {
          String clientCreatedTime = this.clientCreatedTime.L();
          return clientCreatedTime;
        } else {
          this.clientCreatedTime.U(p.h());
        }
      } else if (p.D("ClientModifiedTime")) {
        if (p.T()) {
          String clientModifiedTime = this.clientModifiedTime.L();
          return clientModifiedTime;        
        } else {
          this.clientModifiedTime.U(p.h());
        }
      } else if (p.D("CreateLinkAccess")) {
        if (p.T()) {
          String createLinkAccess = "" + this.GetCreateLinkAccess();
          return createLinkAccess;
        }
        else {
          // Goes through the setter, so out-of-range values throw 202 here too; the same holds for
          // MaxResults, MaxSearchResults, ThumbnailFormat and ThumbnailSize.
          this.SetCreateLinkAccess(p.S());
        }
      } else if (p.D("CreateLinkAllowDownloads")) {
        if (p.T()) {
          // Booleans are reported as the text True or False.
          String createLinkAllowDownloads = this.createLinkAllowDownloads ? "True" : "False";
          return createLinkAllowDownloads;
        }
        else {
          this.createLinkAllowDownloads = p.L();
        }
      } else if (p.D("CreateLinkExpiration")) {
        if (p.T()) {
          String createLinkExpiration = this.createLinkExpiration.L();
          return createLinkExpiration;
        } else {
          this.createLinkExpiration.U(p.h());
        }
      } else if (p.D("CreateLinkPassword")) {
        if (p.T()) {
          String createLinkPassword = this.createLinkPassword.L();
          return createLinkPassword;
        } else {
          this.createLinkPassword.U(p.h());
        }
      } else if (p.D("DefaultAccountFields")) {
        if (p.T()) {
          String defaultAccountFields = this.defaultAccountFields.L();
          return defaultAccountFields;
        } else {
          this.defaultAccountFields.U(p.h());
        }
      } else if (p.D("DefaultResourceFields")) {
        if (p.T()) {
          String defaultResourceFields = this.defaultResourceFields.L();
          return defaultResourceFields;
        } else {
          this.defaultResourceFields.U(p.h());
        }
      } else if (p.D("HashSimpleUploads")) {
        if (p.T()) {
          return  this.hashSimpleUploads ? "True" : "False";
        } else
          this.hashSimpleUploads = p.L();
      } else if (p.D("MaxResults")) {
        if (p.T()) {
          String maxResults = "" + this.GetMaxResults();
          return maxResults;
        } else {
          this.SetMaxResults(p.S());
        }
      } else if (p.D("MaxSearchResults")) {
        if (p.T()) {
          String maxSearchResults = "" + this.GetMaxSearchResults();
          return maxSearchResults;
        } else {
          this.SetMaxSearchResults(p.S());
        }
      } else if (p.D("MetadataUpdateOrder")) {
        if (p.T()) {
          String metadataUpdateOrder = this.metadataUpdateOrder.L();
          return metadataUpdateOrder;
        } else {
          this.metadataUpdateOrder.U(p.h());
        }
      } else if (p.D("ResourceClientCreatedTime") && p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourceClientCreatedTime = ((FileEntry) this.resources[index]).Title();
        return resourceClientCreatedTime;
      } else if (p.D("ResourceClientModifiedTime") && p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourceClientModifiedTime = ((FileEntry) this.resources[index]).Owner();
        return resourceClientModifiedTime;
      } else if (p.D("ResourceExpirationTime") && p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourceExpirationTime = ((FileEntry) this.resources[index]).Link();
        return resourceExpirationTime;
      } else if (p.D("ResourcePurgeTime") && p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourcePurgeTime = ((FileEntry) this.resources[index]).iO();
        return resourcePurgeTime;
      } else if (p.D("ResourceSharedLinkCanDownload") && p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourceSharedLinkCanDownload = ((FileEntry) this.resources[index]).GetIsFolder() ? "True" : "False";
        return resourceSharedLinkCanDownload;
      } else if (p.D("ResourceSharedLinkDownloadURL") && p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourceSharedLinkDownloadURL = ((FileEntry) this.resources[index]).@if();
        return resourceSharedLinkDownloadURL;
      } else if (p.D("ResourceSharedLinkExpiration")&& p.T()) {
        index = p.c();
        if (! (index >= 0 && index < this.resources.Count))
          throw new InteropException(605, "Invalid index.");
        String resourceSharedLinkExpiration = ((FileEntry) this.resources[index]).iA();
        return resourceSharedLinkExpiration;
      } else if (p.D("RetryAfter")) {
        if (p.T()) {
          String retryAfter = this.retryAfter.L();
          return retryAfter;
        } else {
          this.retryAfter.U(p.h());
        }
      } else if (p.D("ThumbnailFormat")) {
        if (p.T()) {
          String thumbnailFormat = "" + this.GetThumbnailFormat();
          return thumbnailFormat;
        } else {
          this.SetThumbnailFormat(p.S());
        }
      } else if (p.D("ThumbnailSize")) {
        if (p.T()) {
          String thumbnailSize = "" + this.GetThumbnailSize();
          return thumbnailSize;
        } else {
          this.SetThumbnailSize(p.S());
        }
      } else if (p.D("UploadExpDate") && p.T()) {
        String uploadExpDate = this.uploadExpDate.L();
        return uploadExpDate;
      } else if (p.D("UploadFragmentSize") || p.D("FragmentSize")) {
        if (p.T()) {
          String uploadFragmentSize = "" + this.eqy;
          return uploadFragmentSize;
        }
      } else if (p.D("UploadTempFile")) {
        if (p.T()) {
          String uploadTempFile = this.uploadTempFile.L();
          return uploadTempFile;
        } else {
          this.uploadTempFile.U(p.h());
        }
      } else if (p.D("VersionId")) {
        if (p.T()) {
          String versionId = this.versionId.L();
          return versionId;
        } else {
          this.versionId.U(p.h());
        }
      } else if (this.oauth != null && this.oauth.j(p)) {
        String oAuthParameter = this.oauth.i(p);
        return oAuthParameter;
      } else if (p.D("LogLevel")) {
        if (p.T()) {
          String logLvl = base.ApplyOption(p);
          return logLvl;
        }
        else {
          // A LogLevel write is passed to oauth.i as well as to base.ApplyOption, and the base
          // result is returned. Reads come from the base only.
          this.oauth.i(p);
          String eqo = base.ApplyOption(p);
          return eqo;
        }
      }
      else
        return base.ApplyOption(p);
      // Reached after a write branch, which therefore reports an empty string.
      return "";
    }

    // Copy the specified resource and return the Id of the copy.
    public String CopyResource(String resourceId, String parentId, String copyResourceName) {
      // The source may be a file or folder Id but not empty. The parent must be a folder Id or
      // empty, and empty falls back to d:0.
      ValidateResourceId("ResourceId", resourceId, true, true, false);
      ValidateResourceId("ParentId", parentId, false, true, true);
      TextBuffer url = new TextBuffer();
      // The prefix of the returned Id follows the source type: copying f:7 returns an f: Id,
      // copying a folder returns a d: Id.
      Boolean fileResource = this.IsFileId(resourceId);
      BuildResourceUrl("/copy", resourceId, url);
      // The body is an object with name, a nested parent object holding the bare parent id, and
      // version for files. It is written through E between HT and HR calls.
      this.K();
      base.E.HT();
      i("name", copyResourceName, 2);
      base.E.CP("parent");
      base.E.HT();
      // For example, parentId d:123 becomes 123; an empty parentId is first replaced by d:0 and
      // becomes 0.
      this.m("id", this.StripIdPrefix(this.T(parentId) > 0 ? parentId : "d:0"));
      base.E.HR();
      // Folders pass an empty version text.
      this.i("version", fileResource ? this.versionId.L() : "", 2);
      base.E.HR();
      // Sent to the source's /copy URL (for f:42, the files base followed by /42/copy) with method
      // code 2. The new Id is then read from the response.
      X(url.L(), 2, base.E.S());
      String edo = this.ParseResourceId(fileResource);
      return edo;
    }

    // Create a new folder with the specified name, and return its Id.
    public String CreateFolder(String resourceName, String parentId) {
      // The name is checked by rO with this message before anything is sent. The parent follows
      // the same rules as in CopyResource.
      rO(resourceName, "FolderName must be specified when calling this method.");
      ValidateResourceId("ParentId", parentId, false, true, true);
      this.K();
      base.E.HT();
      this.m("name", resourceName);
      base.E.CP("parent");
      base.E.HT();
      this.m("id", this.StripIdPrefix(this.T(parentId) > 0 ? parentId : "d:0"));
      base.E.HR();
      base.E.HR();
      // Same method code 2 as copy and session creation. The false passed below gives the new Id a
      // d: prefix.
      X("https://api.box.com/2.0/folders", 2, base.E.S());
      String edM = this.ParseResourceId(false);
      return edM;
    }

    // Delete the specified resource.
    public void DeleteResource(String resourceId) {   
      // Both files and folders are accepted; an empty Id throws 604.
      ValidateResourceId("ResourceId", resourceId, true, true, false);

      FileEntry resource = new FileEntry();
      TextBuffer url = new TextBuffer();
      TextBuffer rangeHeader = new TextBuffer();
      TextBuffer srcRanges = new TextBuffer();
      
      // Taken from the cached list when present, otherwise fetched, so the etag (Target) and the
      // item_status flag (GetIsReadOnly) set by ParseResource are known before deleting.
      this.LoadResource(resourceId, resource);
      BuildResourceUrl("", resourceId, url);
      // The current Jd value is saved so the finally block can hand it back to Hk, undoing the
      // If-Match text added for this request.
      srcRanges.U(this.Jd());

      try {

        // An item whose item_status was not active is addressed under /trash.
        if (resource.GetIsReadOnly()) {
          url.L("/trash");
        }
        // With an etag the delete is made conditional through If-Match, so a changed item is not
        // deleted.
        if (this.T(resource.Target()) > 0) {
          rangeHeader.S("If-Match: %s\r\n", resource.Target());
        }
        // Folders also get recursive=true as a query parameter.
        if (this.IsFolderId(resourceId)) {
          ri("recursive", "true");
        }
        Hk(rangeHeader.L());

        // Method code 6 is used only here.
        X(url.L(), 6, "");
      } finally {
        // Runs even when the request throws, so the If-Match text and the request flags do not
        // carry over into the next call.
        Hk(srcRanges.L());
        ResetRequestState();
      }      
    }

    // Download the specified resource.
    public void DownloadFile(String resourceId) {
      // An empty Id throws 604. A folder Id or an Id without a prefix throws 607, because IsFileId
      // is false for both.
      if (this.T(resourceId) == 0)
        throw new InteropException(604, "FileId must be specified when calling this method.");
      
      if (!this.IsFileId(resourceId))
        throw new InteropException(607, "The specified resource is a folder and cannot be downloaded.");

      TextBuffer url = new TextBuffer();
      long expectedSize = -1;
      Boolean downloadFile;
      // Content path: the size probe returns -1 on failure and is passed on to ReadResource, and
      // versionId is added as the version parameter through rK.
      if (this.downloadMode == 0) {
        expectedSize = this.GetResourceSize(resourceId, versionId.L());
        url.U("/content");
        this.rK("version", versionId.L());
        downloadFile = true;
      }
      else {
        // Thumbnail path: the format picks the extension and the size sets both min_height and
        // min_width. For example, format 1 with size 3 requests /thumbnail.png with both set to
        // 128.
        TextBuffer format = new TextBuffer();
        this.FormatThumbnailType(this.thumbnailFormat, format);
        url.S("/thumbnail.%s", format.L());
  
        TextBuffer dimensions = new TextBuffer();
        this.FormatThumbnailSize(this.thumbnailSize, dimensions);
        this.ri("min_height", dimensions.L());
        this.ri("min_width", dimensions.L());
        retryAfter.i();
        downloadFile = false;
      }

      TextBuffer requestURL = new TextBuffer();
      this.BuildResourceUrl(url.L(), resourceId, requestURL);
      this.ReadResource(requestURL.L(), downloadFile, expectedSize);

      // Only mode 1 reads Retry-After. A positive K() value throws 700 so the caller can try again
      // later.
      if (this.downloadMode == 1) {
        this.retryAfter.U(this.KJ("Retry-After"));
        if (this.retryAfter.K() > 0)
          throw new InteropException(700, "The thumbnail is not ready yet; retry the request later.");
      }
    }

    // List the contents of the specified folder, or of the trash.
    public void ListFolderContents(String resourceId) {
      // The Id trash lists the trash (type 2) from d:trash. Anything else must be a folder Id or
      // empty, and empty lists d:0.
      if (this.e("trash", resourceId) == 0)
        this.ListResources(2, "d:trash");
      else {
        this.ValidateResourceId("ResourceId", resourceId, false, true, true);
        this.ListResources(0, this.T(resourceId) > 0 ? resourceId : "d:0");
      }
    }

    // Update the specified resource from the Resources collection.
    public void GetResourceInfo(String resourceId) {
      // The Id must match an entry already in resources; otherwise 604 is thrown. The entry's
      // values are sent to the server with a full update.
      this.ValidateResourceId("ResourceId", resourceId, true, true, true);
      FileEntry resource = this.FindResource(this.T(resourceId) > 0 ? resourceId : "d:0");
      if (resource == null) {
        TextBuffer errorMessage = new TextBuffer();
        errorMessage.U("Could not find an item in the Resource");
        errorMessage.L("s collection property");
        errorMessage.L(" with the specified resource Id.");
        throw new InteropException(604, errorMessage.L());
      }

      // false selects the full update: name, description, tags and, for folders, sync_state.
      this.UpdateResource(resource, false);

      // Folders stop here. For files, the update response is parsed into a fresh entry and any
      // pending data in uploadStream is sent for that file; UploadResource returns early when the
      // stream is empty.
      if (resource.GetRetryCount() != 0)
        return;
      
      FileEntry newResource = new FileEntry();
      this.ParseResource("/json", newResource);
      this.UploadResource(newResource, true);
    }

    // Create a file with the specified name in the specified folder, and return its Id.
    public String CreateFile(String resourceName, String parentId) {
      // The entry carries only a name and a parent (default d:0). The Id of the new file is read
      // from the upload response with an f: prefix.
      rO(resourceName, "FileName must be specified when calling this method.");
      this.ValidateResourceId("ParentId", parentId, false, true, true);

      FileEntry resource = new FileEntry();
      resource.rc(resourceName);
      resource.rF(this.T(parentId) > 0 ? parentId : "d:0");
      this.UploadResource(resource, false);
      String efB = this.ParseResourceId(true);
      return efB;
    }

    // For internal use
    private void BuildResourceUrl(String url, String id, TextBuffer dest) {
      // The base path follows the Id prefix; then a slash, the bare Id and the suffix are
      // appended. For example, f:42 with /copy gives the files base followed by /42/copy. An Id
      // without a prefix throws 604.
      if (this.IsFileId(id))
        dest.U("https://api.box.com/2.0/files");
      else if (this.IsFolderId(id))
        dest.U("https://api.box.com/2.0/folders");
      else
        throw new InteropException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
      
      dest.S('/');
      dest.L(this.StripIdPrefix(id));
      dest.L(url);
    }

    // Parse the collection size data
    private void ParsePageOffset(TextBuffer data) {
      // The next offset is offset + limit, stored in data only while it is positive and below
      // total_count. Example: offset 0, limit 100, total 250 gives 100, while offset 200 gives
      // 300, so data keeps the value from data.i() and paging ends. If any of the three fields is
      // missing, data also keeps that value.
      data.i();
      int next;
      if (this.e("/json/total_count") && e("/json/limit") && b("/json/offset")) {
        next = this.P();
        O("/json/limit");
        next += this.P();
        O("/json/total_count");
        if (next > 0 && next < this.P())
          data.i(next);
      }
    }

    /// <summary>
    /// Throws 604 unless the value is empty and allowEmpty is set, or it is a file Id and isFile is
    /// set, or it is a folder Id and isFolder is set. For example, with isFolder only, d:5 passes
    /// and f:5 fails.
    /// </summary>
    private void ValidateResourceId(String param, String value, Boolean isFile, Boolean isFolder, Boolean allowEmpty) {
      if (!allowEmpty || this.T(value) != 0) {
        if (!isFile || !this.IsFileId(value)) {
          if (!isFolder || !this.IsFolderId(value)) {
            TextBuffer error;
            error = new TextBuffer();
            error.S("Invalid value \"%s\" provided for the '%s' parameter.", value, param);
            throw new InteropException(604, error.L());
          }
        }
      }
    }

    // Read the response from resource.
    private void ReadResource(String url, Boolean downloadData, long offsetToRead) {
      // The current Jd value is saved. When B is positive, a Range: bytes=B- line is added, for
      // example bytes=1000- for B 1000, so only data from offset B onward is requested.
      TextBuffer rangeHeader = new TextBuffer();
      TextBuffer srcRanges = new TextBuffer();

      try {
        srcRanges.U(this.Jd());
        Kf(downloadData);
        if (this.B > 0) {
          rangeHeader.U(this.Jd());

          // A line break is added first when the existing text does not end with one, so the Range
          // line starts on its own line.
          if (rangeHeader.K() > 0 && !rangeHeader.rK("\r\n"))
            rangeHeader.L("\r\n");

          rangeHeader.L("Range: bytes=");
          rangeHeader.O(this.B);
          rangeHeader.L("-\r\n");
          Hk(rangeHeader.L());
        }

        this.omitContentType = true;
        e(downloadData, offsetToRead);
        m(url, 1, "", false);
      } finally {
        // The saved header text is handed back to Hk and ii runs whether or not the request
        // succeeded.
        Hk(srcRanges.L());
        ii();
      }

      // The response goes to w with uploadStream only after the headers have been restored.
      w(this.uploadStream, downloadData);
    }

    // For internal use
    private FileEntry FindResource(String id) {
      // Linear search by Id that returns the first match. It returns null for an empty Id or when
      // nothing matches.
      if (this.T(id) == 0)
        return null;
      
      for (int index = 0; index < this.resources.Count; index++) {
        FileEntry entry = (FileEntry) this.resources[index];
        if (this.b(id, entry.n()) == 0)
          return entry;
      }
      return null;
    }

    /// <summary>
    /// A cached entry is copied into the caller's object with CopyFrom; otherwise FetchResource
    /// fills it from the server.
    /// </summary>
    private void LoadResource(String id, FileEntry resource) {
      FileEntry src = FindResource(id);
      if (src != null)
        resource.CopyFrom(src);
      else
        this.FetchResource(id, resource);
    }

    /// <summary>
    /// collaborators gives 2, company gives 1, and any other text gives 0, the same scale that
    /// SetCreateLinkAccess accepts.
    /// </summary>
    private int ParseLinkAccess(String access) {
      int linkAccess;
      if (this.b(access, "collaborators") == 0) {
        linkAccess = 2;
      }
      else if (this.b(access, "company") == 0) {
        linkAccess = 1;
      }
      else {
        linkAccess = 0;
      }
      return linkAccess;
    }

    // Retrieve native resource information.
    protected internal void FetchResource(String id, FileEntry resource) {
      TextBuffer url = new TextBuffer();
      BuildResourceUrl("", id, url);

      // The default field list is added only when re(G, "fields") is false, so a fields parameter
      // that is already queued is not added twice.
      if (!this.re(this.G, "fields"))
        this.ri("fields", this.defaultResourceFields.L());

      try {
        try {
          // Error 702 comes from HandleErrorResponse when the error text contains [trashed]. The
          // request is then repeated under /trash with the same parameters, which keepRequestState
          // keeps. Any other error is rethrown.
          this.keepRequestState = true;

          this.X(url.L(), 1, "");
        }
        catch (InteropException ex) {
          if (ex.ErrorCode() == 702) {
            url.L("/trash");
            this.X(url.L(), 1, "");
          }
          else
            throw;
        }
      } finally {
        // Cleared before the reset so that ResetRequestState actually runs.
        this.keepRequestState = false;
        this.ResetRequestState();
      }

      ParseResource("/json", resource);
    }

    /// <summary>
    /// partially_synced gives 3, not_synced 2, synced 1 and anything else 0. These numbers are
    /// stored in the entry's permissions field.
    /// </summary>
    private int ParseSyncState(string state) {
      int syncState;
      if (this.b(state, "partially_synced") == 0) {
        syncState = 3;
      }
      else if (this.b(state, "not_synced") == 0) {
        syncState = 2;
      }
      else if (this.b(state, "synced") == 0) {
        syncState = 1;
      }
      else {
        syncState = 0;
      }
      return syncState;
    }

    /// <summary>
    /// Only 1 and 2 have text. 0, 3 and any other value take the default branch, and UpdateResource
    /// sends that result as sync_state for folders.
    /// </summary>
    private void FormatSyncState(int state, TextBuffer stateStr) {
      switch(state) {
        case 1:
          stateStr.U("synced");
          break;
        case 2:
          stateStr.U("not_synced");
          break;
        default:
          stateStr.i();
          break;
      }
    }

    /// <summary>
    /// 1 gives png; every other value gives jpg.
    /// </summary>
    private void FormatThumbnailType(int format, TextBuffer formatStr) {
      if (format == 1)
        formatStr.U("png");
      else
        formatStr.U("jpg");
    }

    /// <summary>
    /// Turns the 0-6 setting into a pixel edge length; 0 and any value not listed give 32.
    /// </summary>
    private void FormatThumbnailSize(int dimensions, TextBuffer dimensionsStr) {
      switch(dimensions) {
        case 1:
          dimensionsStr.U("64");
          break;
        case 2:
          dimensionsStr.U("94");
          break;
        case 3:
          dimensionsStr.U("128");
          break;
        case 4:
          dimensionsStr.U("160");
          break;
        case 5:
          dimensionsStr.U("256");
          break;
        case 6:
          dimensionsStr.U("320");
          break;
        default:
          dimensionsStr.U("32");
          break;
      }
    }

    // Compute the SHA1 digest.
    private void ComputeDigest(UploadStream stream, String source, Boolean isStreamSource, Boolean moveBuf, TextBuffer digest) {
      // Passes sha1 as the algorithm name to S, together with the given stream and the shared
      // uploadStream.
      this.S("sha1", source, stream, this.uploadStream, isStreamSource, moveBuf, digest);
    }

    // Check if the resource Id is for a folder.
    private Boolean IsFolderId(String id) {
      // True only when T(id) exceeds 2 and b finds d: at the start, so d:0 is a folder Id but d:
      // alone is not.
      Boolean isFolder = this.T(id) > 2 && this.b("d:", id, 2) == 0;
      return isFolder;
    }

    // Check if the resource Id is for a file.
    private Boolean IsFileId(String id) {
      // Same test as IsFolderId but with the f: prefix.
      Boolean isFile = this.T(id) > 2 && this.b("f:", id, 2) == 0;
      return isFile;
    }

    // Execute the request and parse the response for files.
    private void ListResources(int type, String parentId) {
      // type selects the request: 0 lists a folder's items, 2 the trash items (both through
      // /items), 1 searches with parentId as the query text, and 3 lists a file's versions.
      TextBuffer url = new TextBuffer();
      bool markerPresent = false;
      switch (type) {
        case 0:
        case 2:
          BuildResourceUrl("/items", parentId, url);

          if (this.maxResults > 0)
            rL("limit", this.maxResults);

          if (type == 0)
            this.ri("usemarker", "true");
          
          // A stored marker is sent only when the previous listing had the same type. Folder
          // listings send it as marker (with usemarker=true), trash listings as offset.
          markerPresent = this.lastListType == type && this.pageMarker.K() > 0;
          if (markerPresent)
            this.ri(type == 0 ? "marker" : "offset", this.pageMarker.L());
            
          break;

        case 1:
          url.U("https://api.box.com/2.0/search");

          this.ri("query", parentId);

          if (this.maxSearchResults > 0)
            rL("limit", this.maxSearchResults);

          // Search paging depends only on searchOffset, not on lastListType.
          markerPresent = this.searchOffset.K() > 0;
          if (markerPresent)
            this.ri("offset", this.searchOffset.L());

          // If the caller set ancestor_folder_ids, its value is rewritten in place through fval.h
          // with d: before the request.
          int index = this.rw(this.queryProperties, "ancestor_folder_ids");
          if (index > -1) {
            HttpHeader prop = (HttpHeader) this.queryProperties[index];
            TextBuffer fval = new TextBuffer();
            fval.U(prop.m());
            fval.h("d:", "");
            prop.A(fval.L());
          }

          break;
        
        case 3:
          this.BuildResourceUrl("/versions", parentId, url);

          if (this.maxResults > 0)
            rL("limit", this.maxResults);
            
          markerPresent = this.versionsOffset.K() > 0;
          if (markerPresent)
            this.ri("offset", this.versionsOffset.L());
            
          break;
      }

      // Version listings do not send the default field list.
      if (type != 3)
        this.ri("fields", this.defaultResourceFields.L());
      this.omitContentType = true;
      this.X(url.L(), 1, "");

      // The list is kept and extended only when eqs is set, the previous listing had the same type
      // and a marker was sent. Otherwise the new page replaces the old entries.
      if (!(this.eqs && this.lastListType == type && markerPresent)) {
        this.resources.Clear();
      }
      // For versions, each entry is first given the file Id through j, since ParseResource puts a
      // version's own id elsewhere.
      this.ParseEntries(type == 3 ? parentId : "");

      switch (type) {
        case 0:
          // Folder listings keep next_marker, or an empty marker when it is missing or GS is true.
          // The other types compute the next offset into their own buffer.
          this.SetMarker(this.b("/json/next_marker") && !this.GS() ? this.O() : "");
          break;
        
        case 1:
          this.ParsePageOffset(this.searchOffset);
          break;
        
        case 2:
          this.ParsePageOffset(this.pageMarker);
          break;
          
        case 3:
          this.ParsePageOffset(this.versionsOffset);
          break;  
      }

      // Recorded last, so a failed request leaves the previous type in place.
      this.lastListType = type;
    }

    // format id for use as a destination URL path.
    private String StripIdPrefix(String id) {
      // If index 1 holds a colon, two characters are removed: d:123 gives 123, while 123 is
      // returned unchanged. The shared ern buffer is read out as a string before it is used again.
      this.ern.U(id);
      String path;
      if (this.ern.fU(1) == ':')
        this.ern.rL(2);
      path = this.ern.L();
      return path;
    }

    // Parse the properties of the JSON response collection.
    private void ParseEntries(String type) {
      // Entries are addressed with 1-based indices [1] to [count]. web_link items are skipped.
      // Every other entry becomes a FileEntry that is appended to resources and reported once
      // through RelayRequestLog.
      TextBuffer prop = new TextBuffer();

      this.O("/json/entries");
      int count = this.n();
      for (int index = 1; index <= count; index++) {
        prop.S("/json/entries/[%d]", index);
        this.O(prop.L(), "/type");
        if (this.b("web_link", this.O()) == 0)
          continue;

        FileEntry resource = new FileEntry();
        resource.j(type);
        this.ParseResource(prop.L(), resource);
        this.resources.Add(resource);
        this.RelayRequestLog(resource.n(), resource.h(), resource.Comment(), resource.GetRetryCount(), resource.Mode(),
               resource.D(), resource.GetModifiedTicks(), resource.iQ(), resource.Target(), resource.c(),
               resource.GetIsReadOnly(), resource.ii());
      }
    }

    // Parse the properties of the JSON response.
    private void ParseResource(String prefix, FileEntry resource) {
      // The type decides the kind: file_version or file set the retry count to 0, folder sets it
      // to 1, and anything else throws 600. Other methods use GetRetryCount as the file/folder
      // flag.
      TextBuffer resourceType = new TextBuffer();
      StringList value;
      var typeIsVersion = false;

      this.O(prefix, "/type");
      resourceType.U(this.O());
      typeIsVersion = resourceType.rm("file_version");
      if (typeIsVersion || resourceType.re("file")) {
        resource.SetRetryCount(0);
      }
      else if (resourceType.rm("folder")) {
        resource.SetRetryCount(1);
      }
      else {
        throw new InteropException(600, "Couldn't parse resource; unsupported type.");
      }

      if (this.X(prefix, "/content_created_at") && !this.GS()) {
        resource.SetTitle(this.O());
      }
      if (this.X(prefix, "/content_modified_at") && !this.GS()) {
        resource.SetOwner(this.O());
      }
      if (this.X(prefix, "/created_by/login")) {
        resource.SetGroup(this.O());
      }
      if (this.X(prefix, "/created_at") && !this.GS()) {
        resource.SetMode(this.O());
      }
      if (this.X(prefix, "/description")) {
        resource.SetComment(this.O());
      }
      if (this.X(prefix, "/etag") && !this.GS()) {
        resource.SetTarget(this.O());
      }
      if (this.X(prefix, "/expires_at") && !this.GS()) {
        resource.SetLink(this.O());
      }
      if (this.X(prefix, "/sha1")) {
        resource.g(this.O());
      }
      // For a file_version entry the id is the version Id and goes to am. Otherwise it is prefixed
      // f: or d: according to the kind.
      if (this.X(prefix, "/id")) {
        if (typeIsVersion) {
          resource.am(this.O());
        }
        else {
          resource.j(this.AddIdPrefix(this.O(), resource.GetRetryCount() == 0));
        }
      }
      if (this.X(prefix, "/modified_by/login")) {
        resource.Q(this.O());
      }
      if (this.X(prefix, "/modified_at")) {
        resource.O(this.O());
      }
      if (this.X(prefix, "/name")) {
        resource.rc(this.O());
      }
      if (this.X(prefix, "/owned_by/login")) {
        resource.rK(this.O());
      }
      // Parent Ids always get the d: prefix.
      if (this.X(prefix, "/parent/id")) {
        resource.rF(this.AddIdPrefix(this.O(), false));
      }
      if (this.X(prefix, "/purged_at") && !this.GS()) {
        resource.rX(this.O());
      }
      // The shared link sub-fields are read only when shared_link is present and GS is false for
      // it.
      if (this.X(prefix, "/shared_link") && !this.GS()) {
        if (this.X(prefix, "/shared_link/url")) {
          resource.rv(this.O());
        }
        if (this.X(prefix, "/shared_link/effective_access")) {
          resource.SetSizeFlags(this.ParseLinkAccess(this.O()));
        }
        if (this.X(prefix, "/shared_link/permissions/can_download")) {
          resource.SetIsFolder(this.T());
        }
        if (this.X(prefix, "/shared_link/download_url") && !this.GS()) {
          resource.rg(this.O());
        }
        if (this.X(prefix, "/shared_link/unshared_at") && !this.GS()) {
          resource.rj(this.O());
        }
        if (this.X(prefix, "/shared_link/is_password_enabled")) {
          resource.rQ(this.T());
        }
      }
      if (this.X(prefix, "/size")) {
        resource.SetModifiedTicks(this.Z());
      }
      if (this.X(prefix, "/sync_state")) {
        resource.SetPermissions(this.ParseSyncState(this.O()));
      }
      // Tags are joined with commas. resourceType is reused as the target buffer because its type
      // test is already done.
      if (this.X(prefix, "/tags")) {
        value = new StringList();
        this.i(value);
        this.h(value, ",", resourceType);
        resource.SetExtra(resourceType.L());
      }
      // Any item_status other than active sets the flag that DeleteResource uses to choose /trash.
      if (this.X(prefix, "/item_status")) {
        resource.SetIsReadOnly(this.b("active", this.O()) != 0);
      }
      if (this.X(prefix, "/trashed_at") && !this.GS()) {
        resource.aX(this.O());
      }
      // A nested file_version id also goes to am, so a file entry carries its current version Id.
      if (this.X(prefix, "/file_version/id")) {
        resource.am(this.O());
      }
    }

    // Parse the properties of the JSON response for parent or child resource.
    private String ParseResourceId(bool isFileType) {
      String id;
      
      // /json/id is tried first, then the id of the first item in /json/entries; if neither is
      // found, 600 is thrown.
      if (this.b("/json/id"))
        id = this.AddIdPrefix(this.O(), isFileType);
      else if (this.X("/json/entries", "/[1]/id"))
        id = this.AddIdPrefix(this.O(), isFileType);
      else
        throw new InteropException(600, "Cannot parse resource Id from response.");
        
      return id;
    }

    /// <summary>
    /// Stores the session status endpoint, its expiry and the part size in eqy, then sets B to
    /// part_size × num_parts_processed. For example, a part size of 1000 with 3 parts processed
    /// gives B 3000.
    /// </summary>
    private void ParseUploadSession() {
      this.O("/json/session_endpoints/status");
      this.uploadSessionUrl.U(this.O());
      this.O("/json/session_expires_at");
      this.uploadExpDate.U(this.O());
      this.O("/json/part_size");
      this.eqy = this.P();
      this.O("/json/num_parts_processed");
      this.B = this.eqy * this.Z();
    }

    // Add the resource type prefix
    private String AddIdPrefix(string id, Boolean isFileType) {
      // f: for files, d: otherwise. The result is read from the shared ern buffer as a new string.
      this.ern.U(isFileType ? "f:" : "d:");
      this.ern.L(id);
      String rid = this.ern.L();
      return rid;
    }

    // create upload session
    private void CreateUploadSession(String url, String requestBody) {
      // The session body is sent as JSON without the caller's query properties, and the response
      // fills uploadSessionUrl, uploadExpDate, eqy and B.
      this.skipQueryProperties = true;
      HV("application/json");
      X(url, 2, requestBody);
      ParseUploadSession();
    }

    // Retrieve the list of already uploaded parts
    private void ListUploadedParts(TextBuffer writer) {
      TextBuffer url = new TextBuffer();
      // Requires a session URL. Each page of /parts has its entries text reduced to what lies
      // between the brackets, and the pages are appended to writer separated by commas, so writer
      // ends up holding the items of one JSON array.
      this.rO(this.uploadSessionUrl.L(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");
      url.U(this.uploadSessionUrl.L());
      url.L("/parts");
      HV("");
      writer.i();
      TextBuffer marker = new TextBuffer();
      do {
        this.skipQueryProperties = true;
        // From the second page on, the offset from the previous page is sent.
        if (marker.K() > 0)
          ri("offset", marker.L());

        this.X(url.L(), 1, "");
        this.exl.CS(true);
        if (!this.L("/json/entries", marker)) {
          /// Unable to parse the fragments
          throw new InteropException(600, "Failed to commit resumable upload.");
        }

        marker.m(marker.rU('[') + 1, marker.ry(']'));
        marker.e();
        if (writer.K() > 0)
          writer.S(',');
        writer.L(marker.L());

        // marker is reused to hold the next offset; when ParsePageOffset finds no further page,
        // K() is 0 and the loop ends.
        this.ParsePageOffset(marker);
      } while (marker.K() > 0);

    }

    // Upload the specified resource.
    private void UploadResource(FileEntry resource, bool existentBoxResource) {
      // Resuming needs ere and a positive B; without a session URL it throws 609.
      var resuming = this.ere && this.B > 0;
      if (resuming && this.uploadSessionUrl.K() == 0) {
        throw new InteropException(609, "UploadSessionId must be set before attempting to resume an upload.");
      }
      this.Z();
      TextBuffer localDigest = new TextBuffer();
      bool refreshInputStream = false;
      var length = this.KM(this.uploadStream);
      // Folders are never uploaded. An existing file with an empty stream has nothing to send.
      if (resource.GetRetryCount() != 0 || (length == 0 && existentBoxResource))
        return;

      // The block runs when D() is true and there is data (a positive length or an erh source).
      // The data is handled under the localDigest name and the length is measured again with Kv;
      // refreshInputStream makes the finally block pass that name to KB.
      if (!(length <= 0 && this.erh == null || !this.D())) {
        this.KO(localDigest);
        this.L(localDigest.L(), true, this.uploadStream, this.erh);
        refreshInputStream = true;
        length = this.Kv(localDigest.L());
      }

      // A session is used when resuming, or when ere is set and there is data. Otherwise a single
      // multipart form post is made.
      var forceSession = resuming || this.ere && length > 0;
      long streamOffset = -1;
      if (forceSession && !refreshInputStream && this.erh != null)
        streamOffset = base.X();

      // The Yu value, the Ju value and the Jd text are saved and restored in finally. l stays true
      // meanwhile, so SendRequest skips iA between the sub-requests.
      var savedReadOnly = this.Yu();
      TextBuffer savedContentType = new TextBuffer();
      TextBuffer savedAuthHeader = new TextBuffer();
      try {
        savedContentType.U(this.Ju());
        savedAuthHeader.U(this.Jd());
        this.iA();

        this.l = true;
        
        TextBuffer attributes = new TextBuffer();
        // A resumed upload sends no attributes, because the session already exists.
        if (!resuming) {
          this.K();
          base.E.HT();
          // Only new files send a name; sessions name it file_name, form posts name.
          if (!existentBoxResource)
            this.m(forceSession ? "file_name" : "name", resource.h());

          if (forceSession) {
            this.P("file_size", length);
            if (!existentBoxResource)
              this.m("folder_id", this.StripIdPrefix(resource.Z()));
          }
          else {
            this.i("content_modified_at", this.clientModifiedTime.L(), 2);
            if (!existentBoxResource) {
              this.i("content_created_at", this.clientCreatedTime.L(), 2);
            
              base.E.CP("parent");
              base.E.HT();
              this.m("id", this.StripIdPrefix(resource.Z()));
              base.E.HR();
            }
          }

          base.E.HR();
          attributes.U(base.E.S());

          // An empty object is treated as no attributes, so UploadForm adds no attributes part.
          if (attributes.rm("{}"))
            attributes.i();
        }

        TextBuffer url = new TextBuffer();
        url.U("https://upload.box.com/api/2.0/files");
        
        // An existing file is addressed by its bare Id; a new file uses the collection URL.
        if (existentBoxResource && !resuming)
          url.e("/%s", this.StripIdPrefix(resource.n()));
        
        if (forceSession) {
          if (!resuming) {
            url.L("/upload_sessions");

            this.CreateUploadSession(url.L(), attributes.L());
          }

          if (streamOffset > -1)
            this.QM(false);
          
          // Once the session exists, R is given the length, the stream and the localDigest name,
          // with streamOffset passed through QM and KK around it.
          this.R(length, this.uploadStream, localDigest.L());

          TextBuffer srcHeaders = new TextBuffer();
          TextBuffer md5 = new TextBuffer();

          this.KK(streamOffset);
          // The whole-file SHA1 goes into md5 for the Digest header. md5 is then reused, since
          // ListUploadedParts refills it with the parts text used in the commit body.
          this.ComputeDigest(null, localDigest.L(), savedReadOnly, true, md5);
          
          srcHeaders.S("Digest: sha=%s\r\n", md5.L());
          // With an etag, the commit for an existing file is conditional through If-Match.
          if (existentBoxResource && this.T(resource.Target()) > 0)
            srcHeaders.e("If-Match: %s\r\n", resource.Target());
          
          Hk(srcHeaders.L());

          ListUploadedParts(md5);
          HV("application/json");

          this.K();
          base.E.HT();

          if (this.clientModifiedTime.K() > 0) {
            base.E.CP("attributes");
            base.E.HT();
            this.m("content_modified_at", this.clientModifiedTime.L());
            base.E.HR();
          }
          
          /// render the parts
          base.E.CP("parts");
          base.E.HF();
          base.E.CA(md5.L());
          base.E.Hj();
          base.E.HR();
          url.U(this.uploadSessionUrl.L());
          url.L("/commit");

          this.skipQueryProperties = true;
          // The commit goes to the session's /commit URL with the parts and, if set,
          // content_modified_at.
          this.X(url.L(), 2, base.E.S());
        }
        else {
          url.L("/content");
          // Simple path: the /content URL, with the etag only for existing files.
          this.UploadForm(url.L(), resource.h(), existentBoxResource ? resource.Target() : "", attributes, localDigest.L());
        }
      }

      finally {
        if (refreshInputStream)
          this.KB(localDigest.L());
        HV(savedContentType.L());
        Hk(savedAuthHeader.L());
        this.l = false;
        ResetRequestState();
        QM(savedReadOnly);
      }
    }

    // For internal use
    private long GetResourceSize(String id, string version) {
      // Returns -1 for Ids that are not file Ids, when the request throws an InteropException, or
      // when the response has no size. Only the size field is requested, so a failed probe does
      // not stop the download.
      long size = -1;

      if (!this.IsFileId(id)) {
        return size;
      }

      TextBuffer url = new TextBuffer();
      BuildResourceUrl("", id, url);
      rK("version", version);
      ri("fields", "size");
      try {
        this.X(url.L(), 1, "");
        if (this.b("/json/size")) {
          size = this.Z();
        }
      } catch (InteropException) {
      }
      return size;
    }

    // Update resource properties.
    private void UpdateResource(FileEntry resource, bool rename) {
      // id is reused: first for the bare parent Id, later for the sync state text. When the bare
      // parent Id is empty, no parent is sent.
      TextBuffer id = new TextBuffer();

      this.K();
      base.E.HT();

      id.U(this.StripIdPrefix(resource.Z()));

      if (id.K() > 0) {
        base.E.CP("parent");
        base.E.HT();
        m("id", id.L());
        base.E.HR();
      }

      // A rename sends only the name, besides the parent. A full update sends name, description
      // and tags; Extra is split on commas, the same separator ParseResource joins them with.
      if (rename) {
        i("name", resource.h(), 2);
      }
      else {
        StringList tags = new StringList();
        m("name", resource.h());
        m("description", resource.Comment());
        this.Yw(resource.Extra(), ",", tags);
        this.L("tags", tags, 2);
        // sync_state is sent only for folders.
        if (resource.GetRetryCount() == 1) {
          this.FormatSyncState(resource.GetPermissions(), id);
          this.i("sync_state", id.L(), 2);
        }
      }

      base.E.HR();

      TextBuffer url = new TextBuffer();
      TextBuffer rangeHeader = new TextBuffer();
      TextBuffer srcRanges = new TextBuffer();

      BuildResourceUrl("", resource.n(), url);
      srcRanges.U(this.Jd());
      // With an etag the update is conditional through If-Match. The old header text is restored
      // in finally.
      if (this.T(resource.Target()) > 0)
        rangeHeader.S("If-Match: %s\r\n", resource.Target());

      try {
        this.skipQueryProperties = true;

        this.Hk(rangeHeader.L());
        this.ri("fields", defaultResourceFields.L());
        this.X(url.L(), 5, base.E.S());
      }
      finally {
        this.Hk(srcRanges.L());
        this.ResetRequestState();
      }
    }

    /// <summary>
    /// The body has an optional JSON attributes part, then the file part. The file data comes from
    /// the first available source in this order: the contentMD5 argument, erh, v(), or the
    /// uploadStream bytes.
    /// </summary>
    private void UploadForm(string url, string path, string ifMatch, TextBuffer jsonAttributes,
                  string contentMD5) {
      TextBuffer customHeaders = new TextBuffer();
      // With hashSimpleUploads, the SHA1 from ComputeDigest is sent in a Content-MD5 header.
      if (this.hashSimpleUploads) {
        var digest = new TextBuffer();
        ComputeDigest(null, contentMD5, false, false, digest);
        customHeaders.S("Content-MD5: %s\r\n", digest.L());
      }

      if (this.T(ifMatch) > 0) {
        customHeaders.e("If-Match: %s\r\n", ifMatch);
      }
      
      this.multipartBody.h();
      if (jsonAttributes.K() > 0) {
        MultipartPart jsonSection = new MultipartPart();
        jsonSection.n(4);
        jsonSection.j("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");
        jsonSection.g(StringHelper2.iX(jsonAttributes.L()));
        this.multipartBody.sL().Add(jsonSection);
      }
          
      MultipartPart binarySection = new MultipartPart();
      if (this.T(contentMD5) > 0) {
        binarySection.i(contentMD5);
      }
      else {
        if (erh != null) {
          binarySection.Z(erh);
        }
        else {
          if (this.V.b() > 0) {
            binarySection.i(v());
          }
          else {
            if (this.uploadStream.c() > 0) {
              binarySection.gax = this.uploadStream.U();
            }
          }
        }
      }
      TextBuffer temp = new TextBuffer();
      temp.S("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", path);
      binarySection.n(4);
      binarySection.j(temp.L());
      this.multipartBody.sL().Add(binarySection);

      bool useTempFile = false;
      try {
        /// If specified use temporary file when sending POST request rather than
        /// buffering in memory.
        if (this.uploadTempFile.K() > 0) {
          // With a temp file the body is built into that file and sent through X. Otherwise the
          // packet from sO is sent directly through SendRequest.
          useTempFile = true;
          this.multipartBody.j(this.uploadTempFile.L());
          this.multipartBody.g();
          this.A(uploadTempFile.L());
        }
        else {
          this.multipartBody.Q();
        }
        
        var contentType = new TextBuffer();
        // The boundary from multipartBody.Z goes into the multipart/form-data content type.
        contentType.S("multipart/form-data; boundary=\"%s\"", this.multipartBody.Z());
        this.HV(contentType.L());

        Hk(customHeaders.L());
      
        this.skipQueryProperties = true;
        if (useTempFile) {
          // KE receives the body length: Kv of the temp file, or the packet length.
          this.KE(Kv(uploadTempFile.L()));
          this.X(url, 2, "");
        }
        else {
          var packet = this.multipartBody.sO();
          this.KE(packet.Length);
          this.SendRequest(url, 2, packet, packet.Length, true);
        }
      }
      finally {
        if (useTempFile) {
          // The temp file is passed to KB whether or not the request succeeded.
          this.KB(this.uploadTempFile.L());
        }
      }
    }

    /// <summary>
    /// Sends one chunk to the session endpoint with a Content-Range from B to B + chunk length - 1
    /// over the total, and a Digest of the chunk (held in the buffer named url). For example, B
    /// 3000 with a 1000-byte chunk of 5000 gives bytes 3000-3999/5000.
    /// </summary>
    protected internal override void UploadChunk(UploadStream stream, long length) {
      this.skipQueryProperties = true;

      TextBuffer url = new TextBuffer();
      TextBuffer requestHeader = new TextBuffer();

      this.ComputeDigest(stream, "", false, true, url);
      requestHeader.S("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", this.B, this.B + stream.c() - 1, length, url.L());
      Hk(requestHeader.L());
      this.HV("application/octet-stream");
      this.SendRequest(uploadSessionUrl.L(), 5, stream.U(), stream.c(), true);
      // B advances only after SendRequest returns, so a failed chunk leaves the offset where it
      // was.
      this.B += stream.c();
    }

    // Build the URL to submit the request to.
    private void BuildRequestUrl(string url, TextBuffer dest) {

      dest.U(url);
      dest.w();

      /// append properties
      if (!this.skipQueryProperties) {
        for (int i = 0; i < queryProperties.Count; i++) {
          HttpHeader p = (HttpHeader) queryProperties[i];
          ri(p.L(), p.m());
        }
      }

      /// check for query options in URL
      int marker = dest.rU('?');
      if (marker > -1) {
        StringList fields = new StringList();
        this.Yw(dest.fw(marker + 1), "&", fields);
        dest.m(0, marker);

        TextBuffer fvparts = new TextBuffer();
        TextBuffer fvalue = new TextBuffer();
        for (int i = 0; i < fields.L(); i++) {
          fvparts.U(fields.D(i));
          marker = fvparts.rU('=');
          if (marker < 0 || marker >= fvparts.K() - 1) {
            fvalue.i();
          }
          else if (marker > 0) {
            fvalue.U(fvparts.fw(marker + 1));
            fvparts.m(0, marker);
          }
          else
            continue; // ignore the name-value pair if the name is blank

          ri(fvparts.L(), fvalue.L());
        }
      }

      // The queued pairs in G are appended in order, the first after ? and the rest after &, with
      // names and values passed through fS. For example: ?fields=a,b&limit=100.
      for (int i = 0; i < G.Count; i++) {
        HttpHeader p = (HttpHeader) G[i];
        dest.S(i > 0 ? '&' : '?');
        dest.fS(p.L());
        dest.S('=');
        dest.fS(p.m());
      }
    }

    // Make an HTTP request.
    protected internal override void SendRequest(String requestUrl, int method, byte[] content, int contentLength, bool flag) {

      // A negative contentLength means the whole content array is sent.
      if (contentLength < 0)
          contentLength = content.Length;

      // When oauth.b() is true and no local token is set, the helper supplies one, calling
      // oauth.m(false) first when oauth.A() holds. The token is given only to the base, so
      // accessToken stays empty and this check runs again on every request.
      if (this.oauth.b() && this.accessToken.K() == 0) {
        if (this.oauth.A()) {
          this.oauth.m(false);
        }
        base.SetAccessToken(this.oauth.h());
      }

      TextBuffer url = new TextBuffer();
      TextBuffer srcHeaders = new TextBuffer();
      try {
        if (this.omitContentType) {
          srcHeaders.U(this.Ju());
          this.HV("");
        }
        BuildRequestUrl(requestUrl, url);
        this.tK(url.L());
        this.i(content, 0, contentLength);
        this.U(method, flag);
      } 
      finally {
        // The saved Ju value is passed back to HV, iA runs unless an upload has l set, and the
        // request state is reset, even when the request throws.
        if (srcHeaders.K() > 0)
          this.HV(srcHeaders.L());
        if (!this.l)
          this.iA();
        @if();
        this.ResetRequestState();
      }
    }

    // Reset the state of the socket for the next operation with
    // retained properties.
    protected internal override void ResetRequestState() {
      // With keepRequestState set, nothing is reset, not even the base state.
      if (!this.keepRequestState) {
        this.omitContentType = false;
        this.skipQueryProperties = false;
        base.ResetRequestState();
      }
    }

    // Parse the exception received from the server and produce a more helpful message
    protected internal override void HandleErrorResponse(TextBuffer message) {
      // Builds "Server Error [code]" plus ": message" from the JSON error body, or a fixed text if
      // parsing throws. For example, code trashed gives "Server Error [trashed]".
      TextBuffer errorText = new TextBuffer();
      this.y();

      try {
        this.exl.P(message.L());
        this.exl.HA();
        this.exl.D("/json/code");
        errorText.S("Server Error [%s]", this.O());
        if (this.b("/json/message")) {
          errorText.e(": %s", this.O());
        }
      } catch (System.Exception) {
        errorText.U("Unable to parse the response error from the received data.");
      }

      // Authorization codes map to 603, [trashed] maps to 702 (which FetchResource catches), and
      // everything else maps to 600; the method always throws.
      if (errorText.fL("unauthorized") || errorText.fL("invalid_grant") || errorText.fL("access_denied_insufficient_permissions")) {
        throw new InteropException(603, errorText.L());
      }
      else if (errorText.fL("[trashed]")) {
        throw new InteropException(702, errorText.L());
      }
      else
        throw new InteropException(600, errorText.L()); 
    }

    /// <summary>
    /// Forwards progress to the parent sink when there is one; the cancel array is passed through
    /// unchanged.
    /// </summary>
    public override void ReportStatus(int currentCount, int totalCount, bool[] cancel) {
      if (sink != null)
        sink.ReportStatus(currentCount, totalCount, cancel);
    }

    public void RelayNotification(String label, String value, int type, String message, string datatype,
                  String badValue) {
      if (sink != null)
        sink.RelayNotification(label, value, type, message, datatype, badValue);
    }

    /// <summary>
    /// ParseEntries calls this once per parsed entry. It forwards to the sink when there is one.
    /// </summary>
    public void RelayRequestLog(String Id, String Name, String Description, int Type, String IsActive, 
                  String Version, long Size, String CreatedBy, String ModifiedBy, 
                  String CreatedDate, bool IsTrashed, String ETag) {
      if (sink != null)
        sink.RelayRequestLog(Id, Name, Description, Type, IsActive, 
              Version, Size, CreatedBy, ModifiedBy, 
              CreatedDate, IsTrashed, ETag);
    }
  }
}
