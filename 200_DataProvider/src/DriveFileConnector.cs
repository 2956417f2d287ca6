/*
 * Wraps the Drive v3 files REST API behind an option-driven connector built on a JSON element
 * writer. Keys handled in ProcessOption fill the state fields, and the public methods build a path
 * under /drive/v3/files, queue query parameters through AddExtraHeader and send through
 * SendRequest. Every request ends in SendRequestWithData, which attaches an OAuth access token
 * when no explicit authorization is set; BuildRequestUrl then folds queued parameters and all 'q'
 * filters into the final URL. Listings fill resources, or pagedResources for the secondary page
 * token, and forward each item to the owner's IFileRecordLog callbacks. Uploads with content open
 * a resumable session whose Location URL is then used by a single whole-body send or by chunked
 * sends.
 */
using System;

namespace DataProvider {
/// <summary>
/// The IFileRecordLog callbacks here reach the owner only when the owner itself implements
/// IFileRecordLog; otherwise they are dropped.
/// </summary>
internal class DriveFileConnector : JsonElementWriter, IFileRecordLog, IBoxApiSession, IChunkSink {
    private bool includeFolderProperties;
    private bool includeItemsFromAllDrives;
    /// <summary>
    /// Folder filter for ListResources: 0 adds no 'q' filter, 1 excludes folders and 2 keeps only
    /// folders; the range is enforced by SetEncryptionAlgorithm.
    /// </summary>
    private int listResourcesMode;
    /// <summary>
    /// Mapped by GetCorpora to the corpora values user (0), domain (1), drive (2) and allDrives
    /// (3); scope 2 also requires sharedDriveId before ListResources sends anything.
    /// </summary>
    private int listResourcesScope;
    /// <summary>
    /// -1 is the unset value that ResetState restores; the setter accepts only -1 or 1 to 100.
    /// </summary>
    private int maxPermissionResults;
    /// <summary>
    /// -1 omits pageSize from listing requests; any other value is sent as pageSize by
    /// ListResources.
    /// </summary>
    private int maxResults;
    private int maxRevisionResults;
    private int maxSharedDriveResults;
    /// <summary>
    /// Set from the incompleteSearch flag of the most recent listing response and exposed read-only
    /// through the SearchIncomplete key.
    /// </summary>
    private bool searchIncomplete;
    private bool transferOwnership;
    private bool useDomainAdminAccess;
    private OAuthClient oauthClient;
    /// <summary>
    /// When true, BuildRequestUrl treats the given path as the complete URL instead of prefixing
    /// hostUrl; upload sends to the session URL set it, and CleanupAfterTransfer clears it.
    /// </summary>
    private bool useFullUrl;
    /// <summary>
    /// While true, CleanupAfterTransfer does nothing; ExportDocument sets it only around its first
    /// request, so the transfer state from that request survives into the second one.
    /// </summary>
    private bool deferCleanup;
    private CacheState cacheState = new CacheState();
    /// <summary>
    /// Main listing results as AuthorizationParams; the indexed option getters, FindResourceInList,
    /// CreateFolder and UpdateResourceName all read from this list.
    /// </summary>
    private ItemList permissions = new ItemList();
    /// <summary>
    /// Results of the secondary listing, which pages with secondaryPageToken instead of
    /// nextPageToken.
    /// </summary>
    private ItemList pagedResources = new ItemList();
    private ItemList sharedDrives = new ItemList();
    /// <summary>
    /// Name/value pairs queued by HasValueAt; MergeQueryParameters appends them to every request
    /// URL and ANDs any 'q' entries into one filter.
    /// </summary>
    private ItemList queryParameters = new ItemList();
    private ItemList resources = new ItemList();
    private ItemList revisions = new ItemList();
    /// <summary>
    /// Holds only an explicitly set Authorization value; while it is non-empty, SendRequestWithData
    /// skips the OAuth token step.
    /// </summary>
    private TextBuilder authorization = new TextBuilder();
    private TextBuilder permissionId = new TextBuilder();
    /// <summary>
    /// Page token for the secondary listing; ListResources(true) sends it and then replaces it with
    /// the response's nextPageToken.
    /// </summary>
    private TextBuilder secondaryPageToken = new TextBuilder();
    /// <summary>
    /// Each export format is an extension such as docx, optionally with a leading '.' or followed
    /// by ',' and an explicit MIME type; ResolveExportFormat parses it.
    /// </summary>
    private TextBuilder docsExportFormat = new TextBuilder();
    private TextBuilder drawingsExportFormat = new TextBuilder();
    private TextBuilder sheetsExportFormat = new TextBuilder();
    private TextBuilder slidesExportFormat = new TextBuilder();
    private TextBuilder sharedDrivesPageToken = new TextBuilder();
    private TextBuilder permissionsPageToken = new TextBuilder();
    /// <summary>
    /// Source of upload content (its remaining length decides whether content is sent) and the
    /// destination for downloaded or exported bytes when no local file or output stream is set.
    /// </summary>
    private TextBuffer buffer = new TextBuffer();
    /// <summary>
    /// Page token for the main listing; ListResources overwrites it with an empty value when the
    /// response has no further page.
    /// </summary>
    private TextBuilder nextPageToken = new TextBuilder();
    private TextBuilder revisionsPageToken = new TextBuilder();
    /// <summary>
    /// Location header returned when a resumable upload session is created; whole and chunked
    /// uploads send to this absolute URL.
    /// </summary>
    private TextBuilder uploadSessionUrl = new TextBuilder();
    private TextBuilder sharedDriveId = new TextBuilder();
    private TextBuilder newOwnerEmail = new TextBuilder();
    /// <summary>
    /// 'default' makes each request use its built-in field list, '*' (IncludeAllFields) requests
    /// all fields, and any other text is sent as the fields parameter verbatim.
    /// </summary>
    private TextBuilder requestedFields = new TextBuilder();
    /// <summary>
    /// When non-empty, the client times are written into request bodies in place of the matching
    /// times taken from a template resource.
    /// </summary>
    private TextBuilder clientCreatedTime = new TextBuilder();
    private TextBuilder clientModifiedTime = new TextBuilder();
    /// <summary>
    /// When set, fetch, delete, download and metadata-only update calls target
    /// files/{id}/revisions/{revisionId} instead of the file itself.
    /// </summary>
    private TextBuilder revisionId = new TextBuilder();
    private IFileRecordLog recordLog = null;
    private TextBuilder hostUrl = new TextBuilder();
    /// <summary>
    /// The OAuth client receives this connector as its third argument. ResetState applies the same
    /// endpoints and scope again, together with every other default.
    /// </summary>
    public DriveFileConnector(object owner, object config) : base(owner, config) {
        if (owner is IFileRecordLog) {
            recordLog = (IFileRecordLog)owner;
        }
        oauthClient = new OAuthClient(null, config, this);
        oauthClient.SetAuthParams("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
        ResetState();
    }
    /// <summary>
    /// Restores every option to its default: items from all drives are included, all limits are -1
    /// and the export formats are docx, png, xlsx and pptx. The fields setting becomes 'default',
    /// the content type JSON and the host the public API host. Every list, page token, ID and
    /// client time is cleared, and the OAuth endpoints and scope are applied again.
    /// </summary>
    private void ResetState() {
        useFullUrl = false;
        includeFolderProperties = false;
        includeItemsFromAllDrives = true;
        listResourcesMode = 0;
        listResourcesScope = 0;
        maxPermissionResults = -1;
        maxResults = -1;
        maxSharedDriveResults = -1;
        searchIncomplete = false;
        deferCleanup = false;
        transferOwnership = false;
        useDomainAdminAccess = false;
        maxRevisionResults = -1;
        SetContentType("application/json");
        cacheState.Clear();
        permissions.Clear();
        pagedResources.Clear();
        permissionId.Clear();
        secondaryPageToken.Clear();
        docsExportFormat.Set("docx");
        drawingsExportFormat.Set("png");
        sheetsExportFormat.Set("xlsx");
        slidesExportFormat.Set("pptx");
        hostUrl.Set("https://www.googleapis.com");
        sharedDrivesPageToken.Clear();
        sharedDrives.Clear();
        permissionsPageToken.Clear();
        queryParameters.Clear();
        resources.Clear();
        buffer.Clear();
        nextPageToken.Clear();
        requestedFields.Set("default");
        uploadSessionUrl.Clear();
        sharedDriveId.Clear();
        revisions.Clear();
        newOwnerEmail.Clear();
        clientCreatedTime.Clear();
        clientModifiedTime.Clear();
        revisionsPageToken.Clear();
        revisionId.Clear();
        authorization.Clear();
        oauthClient.SetAuthParams("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
    }
    /// <summary>
    /// Also kept locally so SendRequestWithData can see that an explicit value exists and skip
    /// fetching an OAuth token.
    /// </summary>
    public override void SetAuthorization(string value) {
        authorization.Set(value);
        base.SetAuthorization(value);
    }
    /// <summary>
    /// Returns the local copy, not the base value, which can hold an OAuth token set by
    /// SendRequestWithData; with no explicit value this returns empty text.
    /// </summary>
    public override string GetAuthorization() {
        return authorization.GetString();
    }
    /// <summary>
    /// Stores the secondary listing's page token; empty text makes ListResources(true) send no
    /// pageToken and start from the first page.
    /// </summary>
    public void AddPageTokenFilter(string value) {
        secondaryPageToken.Set(value);
    }
    /// <summary>
    /// Returns the list mode (0, 1 or 2) that ListResources turns into a 'q' folder filter.
    /// </summary>
    public int GetParentName() {
        return listResourcesMode;
    }
    /// <summary>
    /// Validates and stores the list mode; any value outside 0 to 2 throws error 202 and leaves the
    /// old mode in place.
    /// </summary>
    public void SetEncryptionAlgorithm(int value) {
        if (value < 0 || value > 2) {
            throw new ArchiveException(202, "ListResourcesMode must be set to 0, 1, or 2.");
        }
        listResourcesMode = value;
    }
    /// <summary>
    /// Returns the listing scope 0 to 3 that GetCorpora maps to a corpora value.
    /// </summary>
    public int IsTransferring() {
        return listResourcesScope;
    }
    /// <summary>
    /// Values outside 0 to 3 throw 202 and leave the stored scope unchanged.
    /// </summary>
    public void SetListResourcesScope(int value) {
        if (value < 0 || value > 3) {
            throw new ArchiveException(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
        }
        listResourcesScope = value;
    }
    public int GetUploadStreamPosition() {
        return maxPermissionResults;
    }
    /// <summary>
    /// Accepts -1 or 1 to 100; for example, both 0 and 101 throw 202.
    /// </summary>
    public void SetMaxPermissionResults(int value) {
        if (!((value == -1 || value >= 1) && value <= 100)) {
            throw new ArchiveException(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
        }
        maxPermissionResults = value;
    }
    public int GetProgressStep() {
        return maxResults;
    }
    /// <summary>
    /// Same rule with an upper bound of 1000; the stored value becomes pageSize unless it is -1.
    /// </summary>
    public void SetMaxResults(int value) {
        if (!((value == -1 || value >= 1) && value <= 1000)) {
            throw new ArchiveException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
        }
        maxResults = value;
    }
    public int GetLocalFiles() {
        return maxSharedDriveResults;
    }
    /// <summary>
    /// Accepts -1 or 1 to 100, with 202 thrown for any other value.
    /// </summary>
    public void SetMaxSharedDriveResults(int value) {
        if (!((value == -1 || value >= 1) && value <= 100)) {
            throw new ArchiveException(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
        }
        maxSharedDriveResults = value;
    }
    /// <summary>
    /// Returns the live queued-parameter list, so entries added by callers are merged into every
    /// later request URL.
    /// </summary>
    public ItemList GetQueryParameters() {
        return queryParameters;
    }
    /// <summary>
    /// Returns the main listing's next page token, which is empty after the last page. The
    /// base.InitElementWriter called by the request builders is a different member that starts a
    /// JSON body.
    /// </summary>
    public string InitElementWriter() {
        return nextPageToken.GetString();
    }
    /// <summary>
    /// Stores the main page token; ListResources sends it as pageToken and also decides from it
    /// whether to keep the earlier results.
    /// </summary>
    public void SetEncryptionKey(string value) {
        nextPageToken.Set(value);
    }
    /// <summary>
    /// Returns the live main listing results; the base.HasEncryptionData used in UploadResource is
    /// a separate member.
    /// </summary>
    public ItemList HasEncryptionData() {
        return resources;
    }
    /// <summary>
    /// Returns the shared drive ID that scope 2 sends as driveId; the base.InitContentWriter used
    /// in RaiseFailedResponse is a separate member.
    /// </summary>
    public string InitContentWriter() {
        return sharedDriveId.GetString();
    }
    public void SetSharedDriveId(string value) {
        sharedDriveId.Set(value);
    }
    /// <summary>
    /// The base state is reset first, and then all of this connector's options and lists go back to
    /// their defaults.
    /// </summary>
    public override void Restart() {
        base.Restart();
        ResetState();
    }
    /// <summary>
    /// Each recognized key is a getter in its bare form, returning the current value, and a setter
    /// otherwise, returning empty text. Indexed getters read resources and throw 605 for indexes
    /// outside 0 to Count-1. Unmatched keys go to the OAuth client when it claims them, and
    /// otherwise to the base class.
    /// </summary>
    protected internal override string ProcessOption(ConfigEntry option) {
        int index;
        if (option.KeyIs("ClientCreatedTime")) {
            if (option.IsBareKey()) {
                return clientCreatedTime.GetString();
            }
            clientCreatedTime.Set(option.GetValue());
        } else if (option.KeyIs("ClientModifiedTime")) {
            if (option.IsBareKey()) {
                return clientModifiedTime.GetString();
            }
            clientModifiedTime.Set(option.GetValue());
        } else if (option.KeyIs("DocsExportFormat")) {
            if (option.IsBareKey()) {
                return docsExportFormat.GetString();
            }
            docsExportFormat.Set(option.GetValue());
        } else if (option.KeyIs("DrawingsExportFormat")) {
            if (option.IsBareKey()) {
                return drawingsExportFormat.GetString();
            }
            drawingsExportFormat.Set(option.GetValue());
        } else if (option.KeyIs("HostName") || option.KeyIs("URL")) {
            if (option.IsBareKey()) {
                return hostUrl.GetString();
            }
            hostUrl.Set(option.GetValue());
        } else {
            // Only the bare indexed form is handled here; a set of IconLink matches none of the
            // later branches and reaches the OAuth or base handling at the end of the chain.
            if (option.KeyIs("IconLink") && option.IsBareKey()) {
                index = option.ParseIndex();
                if (index < 0 || index >= resources.Count) {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return ((AuthorizationParams)resources[index]).GetIconLink();
            }
            if (option.KeyIs("IncludeFolderProperties")) {
                if (option.IsBareKey()) {
                    return includeFolderProperties ? "True" : "False";
                }
                includeFolderProperties = option.GetBoolean();
            } else if (option.KeyIs("IncludeItemsFromAllDrives")) {
                if (option.IsBareKey()) {
                    return includeItemsFromAllDrives ? "True" : "False";
                }
                includeItemsFromAllDrives = option.GetBoolean();
            } else if (option.KeyIs("ListResourcesMode")) {
                if (option.IsBareKey()) {
                    // string.Concat of an int gives its decimal text, for example "2".
                    return string.Concat(GetParentName());
                }
                // Setting through the validating setter means a bad value throws 202 before
                // anything is stored.
                SetEncryptionAlgorithm(option.GetInt());
            } else if (option.KeyIs("ListResourcesScope")) {
                if (option.IsBareKey()) {
                    return string.Concat(IsTransferring());
                }
                SetListResourcesScope(option.GetInt());
            } else if (option.KeyIs("MaxPermissionResults")) {
                if (option.IsBareKey()) {
                    return string.Concat(GetUploadStreamPosition());
                }
                SetMaxPermissionResults(option.GetInt());
            } else if (option.KeyIs("MaxResults")) {
                if (option.IsBareKey()) {
                    return string.Concat(GetProgressStep());
                }
                SetMaxResults(option.GetInt());
            } else if (option.KeyIs("MaxSharedDriveResults")) {
                if (option.IsBareKey()) {
                    return string.Concat(GetLocalFiles());
                }
                SetMaxSharedDriveResults(option.GetInt());
            } else {
                if (option.KeyIs("NormalizedFileName") && option.IsBareKey()) {
                    index = option.ParseIndex();
                    if (index < 0 || index >= resources.Count) {
                        throw new ArchiveException(605, "Invalid index.");
                    }
                    TextBuilder fileName = new TextBuilder();
                    // Returns the resource name with its export extension added when needed,
                    // computed the same way DownloadResource names exported files.
                    GetNormalizedFileName((AuthorizationParams)resources[index], fileName);
                    return fileName.GetString();
                }
                if (option.KeyIs("ResourceKey") && option.IsBareKey()) {
                    index = option.ParseIndex();
                    if (index < 0 || index >= resources.Count) {
                        throw new ArchiveException(605, "Invalid index.");
                    }
                    return ((AuthorizationParams)resources[index]).GetResourceKey();
                }
                // Read-only: string.Concat of a bool gives "True" or "False". A set of this key
                // falls through to the base handling.
                if (option.KeyIs("SearchIncomplete") && option.IsBareKey()) {
                    return string.Concat(searchIncomplete);
                }
                if (option.KeyIs("SharedDriveId")) {
                    if (option.IsBareKey()) {
                        return InitContentWriter();
                    }
                    SetSharedDriveId(option.GetValue());
                } else if (option.KeyIs("SheetsExportFormat")) {
                    if (option.IsBareKey()) {
                        return sheetsExportFormat.GetString();
                    }
                    sheetsExportFormat.Set(option.GetValue());
                } else if (option.KeyIs("SlidesExportFormat")) {
                    if (option.IsBareKey()) {
                        return slidesExportFormat.GetString();
                    }
                    slidesExportFormat.Set(option.GetValue());
                } else if (option.KeyIs("TransferOwnership")) {
                    if (option.IsBareKey()) {
                        return transferOwnership ? "True" : "False";
                    }
                    transferOwnership = option.GetBoolean();
                } else if (option.KeyIs("UseDomainAdminAccess")) {
                    if (option.IsBareKey()) {
                        return useDomainAdminAccess ? "True" : "False";
                    }
                    useDomainAdminAccess = option.GetBoolean();
                } else if (option.KeyIs("IncludeAllFields")) {
                    if (option.IsBareKey()) {
                        return requestedFields.EqualsText("*") ? "True" : "False";
                    }
                    if (option.GetBoolean()) {
                        requestedFields.Set("*");
                    } else {
                        requestedFields.Set("default");
                    }
                } else if (option.KeyIs("RequestedFields")) {
                    if (option.IsBareKey()) {
                        return requestedFields.GetString();
                    }
                    requestedFields.Set(option.GetValue());
                } else if (option.KeyIs("RevisionId")) {
                    if (option.IsBareKey()) {
                        return revisionId.GetString();
                    }
                    revisionId.Set(option.GetValue());
                } else {
                    // The OAuth client gets the first chance at any key not matched above, and its
                    // result is returned directly.
                    if (oauthClient != null && oauthClient.IsUnsupportedParam(option)) {
                        return oauthClient.ApplyParam(option);
                    }
                    // A LogLevel set is applied to the OAuth client and then still passed on to
                    // the base class, so both use the same level.
                    if (option.KeyIs("LogLevel") && !option.IsBareKey()) {
                        oauthClient.ApplyParam(option);
                    }
                    return base.ProcessOption(option);
                }
            }
        }
        // Setter branches fall through to here and return empty text.
        return "";
    }
    /// <summary>
    /// Queues a query parameter that MergeQueryParameters adds to every later request; a 'q' entry
    /// is ANDed with any 'q' filter the request already has.
    /// </summary>
    public void HasValueAt(string name, string value) {
        SetHeaderInList(queryParameters, name, value, false);
    }
    /// <summary>
    /// Sends method code 2 to files/{id}/copy with a body holding the new name, any parents and the
    /// client modified time if set. It then selects /json/id in the response through SetPassword
    /// and returns that text as the copy's ID.
    /// </summary>
    public string CopyResource(string resourceId, string newName, string parents) {
        ValidateValue(resourceId, "Must specify a resource Id when calling this method.", true);
        RequireValue(newName, "Must specify a new name when calling this method.");
        TextBuilder path = new TextBuilder();
        StringList parentList = new StringList();
        path.Set("/drive/v3/files");
        path.AppendChar('/');
        path.AppendEncoded(resourceId);
        path.Append("/copy");
        // Parents are a comma-separated ID list; for example, "a,b" gives two entries in the
        // parents array.
        SplitIntoList(parents, ",", parentList);
        // supportsAllDrives=true is sent so that items on shared drives are accepted as well as
        // items on My Drive.
        AddExtraHeader("supportsAllDrives", "true");
        base.InitElementWriter();
        ElementWriter.BeginObject();
        WriteAttribute("name", newName);
        WriteArrayIfAny("parents", parentList, 2);
        WriteAttributeIfAny("modifiedTime", clientModifiedTime.GetString(), 2);
        ElementWriter.EndObject();
        SendRequest(path.GetString(), 2, ElementWriter.GetJson());
        SetPassword("/json/id");
        return GetText();
    }
    /// <summary>
    /// Creates a folder through method code 2 on the files collection and returns the new ID
    /// selected from /json/id.
    /// </summary>
    public string CreateFolder(string name, string parents) {
        RequireValue(name, "Must specify a name when calling this method.");
        StringList parentList = new StringList();
        SplitIntoList(parents, ",", parentList);
        AddExtraHeader("supportsAllDrives", "true");
        base.InitElementWriter();
        ElementWriter.BeginObject();
        WriteAttribute("kind", "drive#file");
        WriteAttribute("name", name);
        WriteAttribute("mimeType", "application/vnd.google-apps.folder");
        WriteArrayIfAny("parents", parentList, 2);
        WriteAttributeIfAny("createdTime", clientCreatedTime.GetString(), 2);
        WriteAttributeIfAny("modifiedTime", clientModifiedTime.GetString(), 2);
        // With IncludeFolderProperties on and at least one listed resource, resources[0] acts as
        // the template. Its times are used only when the matching client time is empty, because
        // the client time was already written just above.
        if (includeFolderProperties && resources.Count > 0) {
            AuthorizationParams resource = (AuthorizationParams)resources[0];
            WriteAttributeIfAny("createdTime", clientCreatedTime.Length() > 0 ? "" : resource.GetCreatedTime(), 2);
            WriteAttributeIfAny("description", resource.GetDescription(), 2);
            WriteAttributeIfAny("modifiedTime", clientModifiedTime.Length() > 0 ? "" : resource.GetModifiedTime(), 2);
            // starred is written only when the template is starred, and it uses a different type
            // argument (4) from the string attributes.
            WriteAttributeIfAny("starred", resource.IsStarred() ? "true" : "", 4);
        }
        ElementWriter.EndObject();
        SendRequest("/drive/v3/files", 2, ElementWriter.GetJson());
        SetPassword("/json/id");
        return GetText();
    }
    /// <summary>
    /// Sends method code 6 with an empty body. When RevisionId is set, only that revision's path is
    /// targeted.
    /// </summary>
    public void DeleteResource(string resourceId) {
        ValidateValue(resourceId, "Must specify a resource Id when calling this method.", true);
        TextBuilder path = new TextBuilder();
        path.Set("/drive/v3/files");
        path.AppendChar('/');
        path.AppendEncoded(resourceId);
        AddExtraHeader("supportsAllDrives", "true");
        if (revisionId.Length() > 0) {
            path.Append("/revisions/");
            path.AppendEncoded(revisionId.GetString());
        }
        SendRequest(path.GetString(), 6, "");
    }
    /// <summary>
    /// Fetches only mimeType and size first, and a folder (type 1) throws 607. With no export MIME
    /// type given, ResolveExportFormat maps a native type to an export type and extension. Any
    /// other type comes back empty, so the file is fetched raw through DownloadMedia using the
    /// fetched size.
    /// </summary>
    public void DownloadResource(string resourceId, string exportMimeType) {
        ValidateValue(resourceId, "Must specify a resource Id when calling this method.", true);
        AuthorizationParams resource = new AuthorizationParams();
        FetchResource(resourceId, "mimeType,size", resource);
        if (resource.GetResourceType() == 1) {
            throw new ArchiveException(607, "The specified resource is a folder and cannot be downloaded.");
        }
        TextBuilder mimeType = new TextBuilder();
        TextBuilder extension = new TextBuilder();
        mimeType.Set(exportMimeType);
        // An explicitly passed export MIME type leaves the extension empty, so the local file name
        // is never changed in that case.
        if (mimeType.Length() == 0) {
            mimeType.Set(resource.GetMimeType());
            ResolveExportFormat(mimeType, extension);
        }
        if (mimeType.Length() > 0) {
            // The first local path is compared case-insensitively. For example, 'Report' with docx
            // gets ".docx" added and the owner is told through OnLocalFilesSet, while
            // 'report.DOCX' is left alone.
            if (base.LocalFiles.GetCount() > 0 && extension.Length() > 0) {
                TextBuilder fileName = new TextBuilder();
                TextBuilder lowerExtension = new TextBuilder();
                fileName.Set(base.LocalFiles.GetFirstPath());
                lowerExtension.Assign(extension);
                fileName.ToLower();
                lowerExtension.ToLower();
                if (!fileName.EndsWith(lowerExtension.GetString())) {
                    base.LocalFiles.AddExtension(extension.GetString());
                    OnLocalFilesSet(base.LocalFiles);
                }
            }
            ExportDocument(resourceId, mimeType.GetString());
        } else {
            DownloadMedia(resourceId, resource.GetSize());
        }
    }
    /// <summary>
    /// Runs the main listing with nextPageToken, replacing or extending resources.
    /// </summary>
    public void GetLocalName() {
        ListResources(false);
    }
    /// <summary>
    /// Searches only resources that are already listed, so a listing must come first; an unknown ID
    /// throws 604. The matching resource is then uploaded as an update, using its own name and
    /// metadata.
    /// </summary>
    public void GetResourceById(string resourceId) {
        ValidateValue(resourceId, "Must specify a resource Id when calling this method.", true);
        AuthorizationParams resource = FindResourceInList(resourceId);
        if (resource == null) {
            TextBuilder message = new TextBuilder();
            message.Set("Could not find an item in the Resource");
            message.Append("s collection property");
            message.Append(" with the specified resource Id.");
            throw new ArchiveException(604, message.GetString());
        }
        UploadResource("", "", resource, true);
    }
    /// <summary>
    /// Uploads as a new file named fileName, using resources[0] as a metadata template when one
    /// exists. The returned ID is written back into that template entry, so it then refers to the
    /// new file.
    /// </summary>
    public string UpdateResourceName(string fileName, string mimeType) {
        RequireValue(fileName, "Must specify a file name to use as the new resource name when calling this method.");
        AuthorizationParams resource = resources.Count > 0 ? (AuthorizationParams)resources[0] : null;
        UploadResource(fileName, mimeType, resource, false);
        SetPassword("/json/id");
        if (resource != null) {
            resource.SetId(GetText());
        }
        return GetText();
    }
    /// <summary>
    /// 'default' sends the caller's built-in field list; otherwise the custom value is sent, and
    /// nothing is sent if the custom value is empty.
    /// </summary>
    private void AddFieldsParam(string defaultFields) {
        if (requestedFields.EqualsText("default")) {
            AddExtraHeader("fields", defaultFields);
        } else {
            AddExtraHeaderIfNotEmpty("fields", requestedFields.GetString());
        }
    }
    /// <summary>
    /// Builds the JSON body for uploads. A create takes parents and createdTime from the template,
    /// while an update writes trashed instead. Folders never get copyRequiresWriterPermission.
    /// Template times are skipped when client times are set, because the client times are written
    /// at the end.
    /// </summary>
    private void WriteResourceMetadata(string name, string mimeType, AuthorizationParams resource, bool isUpdate) {
        base.InitElementWriter();
        ElementWriter.BeginObject();
        WriteAttribute("kind", "drive#file");
        WriteAttribute("name", name);
        WriteAttributeIfAny("mimeType", mimeType, 2);
        if (resource != null) {
            if (resource.GetResourceType() != 1) {
                WriteBool("copyRequiresWriterPermission", resource.GetCopyRequiresWriterPermission());
            }
            WriteAttributeIfAny("description", resource.GetDescription(), 2);
            WriteAttributeIfAny("modifiedTime", clientModifiedTime.Length() > 0 ? "" : resource.GetModifiedTime(), 2);
            WriteBool("starred", resource.IsStarred());
            if (!isUpdate) {
                StringList parentList = new StringList();
                WriteAttributeIfAny("createdTime", clientCreatedTime.Length() > 0 ? "" : resource.GetCreatedTime(), 2);
                SplitIntoList(resource.GetParents(), ",", parentList);
                WriteArrayIfAny("parents", parentList, 2);
            }
            if (isUpdate) {
                WriteBool("trashed", resource.IsTrashed());
            }
        }
        if (!isUpdate) {
            WriteAttributeIfAny("createdTime", clientCreatedTime.GetString(), 2);
        }
        WriteAttributeIfAny("modifiedTime", clientModifiedTime.GetString(), 2);
        ElementWriter.EndObject();
    }
    /// <summary>
    /// Requests the raw content with alt=media, targeting a revision when RevisionId is set.
    /// PrepareResume runs before the Range header is built, because that header depends on
    /// StartByte.
    /// </summary>
    private void DownloadMedia(string resourceId, long size) {
        TextBuilder path = new TextBuilder();
        TextBuilder headers = new TextBuilder();
        TextBuilder savedHeaders = new TextBuilder();
        try {
            path.Set("/drive/v3/files");
            path.AppendChar('/');
            path.AppendEncoded(resourceId);
            AddExtraHeader("alt", "media");
            AddExtraHeader("supportsAllDrives", "true");
            PrepareResume(true);
            if (revisionId.Length() > 0) {
                path.Append("/revisions/");
                path.AppendEncoded(revisionId.GetString());
            }
            savedHeaders.Set(GetOtherHeaders());
            // When resuming, the Range header is added to the existing header text; for example,
            // StartByte 1024 gives "Range: bytes=1024-". The saved header text is restored in the
            // finally block whether the request succeeds or fails.
            if (StartByte > 0L) {
                headers.Set(GetOtherHeaders());
                // Header lines are CRLF-separated, so a missing final CRLF is added before another
                // header is appended.
                if (headers.Length() > 0 && !headers.EndsWith("\r\n")) {
                    headers.Append("\r\n");
                }
                headers.Append("Range: bytes=");
                headers.AppendLong(StartByte);
                headers.Append("-\r\n");
                SetOtherHeaders(headers.GetString());
            }
            StartDownloadFrom(true, size);
            SendRequestWithBody(path.GetString(), 1, "", false);
        } finally {
            SetOtherHeaders(savedHeaders.GetString());
            CancelTransfer();
        }
        // Runs only after a successful transfer, handing the received buffer to FinishEncryption.
        FinishEncryption(buffer, true);
    }
    /// <summary>
    /// Makes two requests to files/{id}/export. Method code 3 runs first to read Content-Length,
    /// with deferCleanup keeping the transfer state across the cleanup that runs after it. Method
    /// code 1 then streams the body with that length. Identity encoding is requested so the body
    /// arrives uncompressed.
    /// </summary>
    private void ExportDocument(string resourceId, string mimeType) {
        CheckLocalFileOverwrite();
        TextBuilder path = new TextBuilder();
        try {
            path.Set("/drive/v3/files");
            path.AppendChar('/');
            path.AppendEncoded(resourceId);
            path.Append("/export");
            AddExtraHeader("mimeType", mimeType);
            AddExtraHeader("supportsAllDrives", "true");
            SetHeader("Range", "bytes=0-");
            SetHeader("Accept-Encoding", "identity");
            deferCleanup = true;
            SendRequestWithBody(path.GetString(), 3, "", false);
            deferCleanup = false;
            StartDownloadFrom(false, ParseLongValue(GetHeaderValue("Content-Length")));
            SendRequestWithBody(path.GetString(), 1, "", false);
        } finally {
            deferCleanup = false;
            CancelTransfer();
        }
        // With no local file and no output stream, the exported bytes are read into buffer.
        if (base.LocalFiles.GetCount() == 0 && OutputStream == null) {
            ReadBodyBytes(buffer);
        }
    }
    /// <summary>
    /// Linear scan that returns the first entry whose ID compares equal, or null when none matches
    /// or the list is empty.
    /// </summary>
    protected internal AuthorizationParams FindResourceInList(string resourceId) {
        for (int i = 0; i < resources.Count; i++) {
            AuthorizationParams resource = (AuthorizationParams)resources[i];
            if (CompareText(resourceId, resource.GetId()) == 0) {
                return resource;
            }
        }
        return null;
    }
    /// <summary>
    /// Any scope outside 1 to 3, including 0, maps to the user corpus.
    /// </summary>
    private void GetCorpora(int scope, TextBuilder corpora) {
        switch (scope) {
        case 3:
            corpora.Set("allDrives");
            break;
        case 2:
            corpora.Set("drive");
            break;
        case 1:
            corpora.Set("domain");
            break;
        default:
            corpora.Set("user");
            break;
        }
    }
    /// <summary>
    /// Adds the export extension for native types when the name lacks it, case-insensitively; for
    /// example, a spreadsheet named 'Budget' with xlsx becomes 'Budget.xlsx'. An empty name, an
    /// empty MIME type or a non-native type leaves the name as it is. So does an svg drawing,
    /// because its export MIME type comes back empty.
    /// </summary>
    private void GetNormalizedFileName(AuthorizationParams resource, TextBuilder fileName) {
        TextBuilder mimeType = new TextBuilder();
        TextBuilder extension = new TextBuilder();
        fileName.Set(resource.GetName());
        mimeType.Set(resource.GetMimeType());
        if (fileName.Length() > 0 && mimeType.Length() > 0) {
            ResolveExportFormat(mimeType, extension);
            if (mimeType.Length() > 0 && extension.Length() > 0) {
                TextBuilder lowerName = new TextBuilder();
                TextBuilder lowerExtension = new TextBuilder();
                lowerName.Assign(fileName);
                lowerExtension.Assign(extension);
                lowerName.ToLower();
                lowerExtension.ToLower();
                if (!lowerName.EndsWith(lowerExtension.GetString())) {
                    fileName.Append(extension.GetString());
                }
            }
        }
    }
    /// <summary>
    /// Fetches without tracing and with the logs cleared first, and tracing is switched back on in
    /// the finally block even when the fetch throws.
    /// </summary>
    protected internal void ListResourcesInternal(string resourceId, string fields, AuthorizationParams resource) {
        try {
            base.TraceDisabled = true;
            ClearLogs();
            FetchResource(resourceId, fields, resource);
        } finally {
            base.TraceDisabled = false;
        }
    }
    /// <summary>
    /// With RevisionId set, sends method code 1 to the revision path without supportsAllDrives and
    /// parses the reply as a revision. Otherwise the file itself is fetched and parsed as a
    /// resource.
    /// </summary>
    private void FetchResource(string resourceId, string fields, AuthorizationParams resource) {
        TextBuilder path = new TextBuilder();
        path.Set("/drive/v3/files");
        path.AppendChar('/');
        path.AppendEncoded(resourceId);
        AddExtraHeaderIfNotEmpty("fields", fields);
        if (revisionId.Length() > 0) {
            path.Append("/revisions/");
            path.AppendEncoded(revisionId.GetString());
        } else {
            AddExtraHeader("supportsAllDrives", "true");
        }
        SendRequest(path.GetString(), 1, "");
        if (revisionId.Length() > 0) {
            ParseRevision("/json", resource);
        } else {
            ParseResource("/json", resource);
        }
    }
    /// <summary>
    /// Throws 604 before any request when scope 2 has no shared drive ID. Otherwise it sends
    /// corpora, fields and the page token, plus pageSize unless it is -1. includeItemsFromAllDrives
    /// is forced for scopes 2 and 3, driveId is sent for scope 2, and a 'q' folder filter is added
    /// for modes 1 and 2.
    /// </summary>
    private void ListResources(bool secondary) {
        if (listResourcesScope == 2 && sharedDriveId.Length() == 0) {
            throw new ArchiveException(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
        }
        TextBuilder corpora = new TextBuilder();
        AddExtraHeader("supportsAllDrives", "true");
        GetCorpora(listResourcesScope, corpora);
        AddExtraHeader("corpora", corpora.GetString());
        AddFieldsParam("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
        AddExtraHeaderIfNotEmpty("pageToken", secondary ? secondaryPageToken.GetString() : nextPageToken.GetString());
        AddExtraIntHeaderIf(maxResults != -1, "pageSize", maxResults);
        AddExtraHeaderIf(listResourcesScope >= 2 || includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
        AddExtraHeaderIf(listResourcesScope == 2, "driveId", sharedDriveId.GetString());
        if (listResourcesMode == 1) {
            SetHeaderInList(ExtraHeaders, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
        } else if (listResourcesMode == 2) {
            SetHeaderInList(ExtraHeaders, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
        }
        SendRequest("/drive/v3/files", 1, "");
        // The tokens are tested before being overwritten below. The main list is cleared unless
        // AccumulatePages is on and a nextPageToken was sent, and the secondary list follows the
        // same rule with secondaryPageToken. For example, with accumulation a second page is
        // appended to the first.
        if (secondary && !(AccumulatePages && secondaryPageToken.Length() != 0)) {
            pagedResources.Clear();
        } else if (!(AccumulatePages && nextPageToken.Length() != 0)) {
            resources.Clear();
        }
        ParseResourceList(secondary);
        if (secondary) {
            // When the response has no nextPageToken, the stored token becomes empty, which marks
            // the last page.
            AddPageTokenFilter(SetLocalFile("/json/nextPageToken") ? GetText() : "");
        } else {
            SetEncryptionKey(SetLocalFile("/json/nextPageToken") ? GetText() : "");
        }
        // True only when incompleteSearch is present and true in this response.
        searchIncomplete = SetLocalFile("/json/incompleteSearch") && IsTrue();
    }
    /// <summary>
    /// Marks the entry as type 2 (revision) and copies only the fields present in the reply, so
    /// absent fields keep their earlier values.
    /// </summary>
    private void ParseRevision(string path, AuthorizationParams resource) {
        resource.SetResourceType(2);
        if (base.HasValueAt(path, "/id")) {
            resource.SetId(GetText());
        }
        if (base.HasValueAt(path, "/mimeType")) {
            resource.SetMimeType(GetText());
        }
        if (base.HasValueAt(path, "/modifiedTime")) {
            resource.SetModifiedTime(GetText());
        }
        if (base.HasValueAt(path, "/originalFilename")) {
            resource.SetOriginalFilename(GetText());
        }
        if (base.HasValueAt(path, "/md5Checksum")) {
            resource.SetMd5Checksum(GetText());
        }
        if (base.HasValueAt(path, "/size")) {
            resource.SetSize(ReadLong());
        }
    }
    /// <summary>
    /// Counts the /json/files elements and then parses each one by its 1-based path, for example
    /// /json/files/[1] for the first file. Each item is stored and reported through
    /// OnResourceListed in response order.
    /// </summary>
    private void ParseResourceList(bool secondary) {
        TextBuilder path = new TextBuilder();
        path.Set("/json/files");
        SetPassword(path.GetString());
        int count = base.GetCount();
        for (int i = 0; i < count; i++) {
            AuthorizationParams resource = new AuthorizationParams();
            path.Set("/json/files");
            path.Append("/[");
            path.AppendInt(i + 1);
            path.AppendChar(']');
            ParseResource(path.GetString(), resource);
            if (secondary) {
                pagedResources.Add(resource);
            } else {
                resources.Add(resource);
            }
            OnResourceListed(resource.GetId(), resource.GetName(), resource.GetFileExtension(), resource.GetDescription(), resource.GetResourceType(), resource.GetOwner(), resource.GetCreatedTime(), resource.GetModifiedTime(), resource.GetSize(), resource.IsTrashed());
        }
    }
    /// <summary>
    /// Each field is set only when present in the reply, so a reused entry keeps earlier values for
    /// absent fields.
    /// </summary>
    private void ParseResource(string path, AuthorizationParams resource) {
        if (base.HasValueAt(path, "/copyRequiresWriterPermission")) {
            resource.SetCopyRequiresWriterPermission(!IsTrue());
        }
        if (base.HasValueAt(path, "/createdTime")) {
            resource.SetCreatedTime(GetText());
        }
        if (base.HasValueAt(path, "/description")) {
            resource.SetDescription(GetText());
        }
        if (base.HasValueAt(path, "/fullFileExtension")) {
            resource.SetFullFileExtension(GetText());
        }
        if (base.HasValueAt(path, "/iconLink")) {
            resource.SetIconLink(GetText());
        }
        if (base.HasValueAt(path, "/id")) {
            resource.SetId(GetText());
        }
        if (base.HasValueAt(path, "/md5Checksum")) {
            resource.SetMd5Checksum(GetText());
        }
        if (base.HasValueAt(path, "/mimeType")) {
            resource.SetMimeType(GetText());
            // Type 1 marks a folder, identified by the folder MIME type; every other MIME type
            // gives type 0.
            resource.SetResourceType(CompareText(resource.GetMimeType(), "application/vnd.google-apps.folder") != 0 ? 0 : 1);
        }
        if (base.HasValueAt(path, "/modifiedTime")) {
            resource.SetModifiedTime(GetText());
        }
        if (base.HasValueAt(path, "/name")) {
            resource.SetName(GetText());
        }
        if (base.HasValueAt(path, "/originalFilename")) {
            resource.SetOriginalFilename(GetText());
        }
        // Only the first owner's display name and email are kept.
        if (base.HasValueAt(path, "/owners/[1]/displayName")) {
            resource.SetOwnerDisplayName(GetText());
        }
        if (base.HasValueAt(path, "/owners/[1]/emailAddress")) {
            resource.SetOwnerEmail(GetText());
        }
        // The parents array is read by 1-based index and joined with commas; for example,
        // ["p1","p2"] is stored as "p1,p2", the same form SplitIntoList reads back.
        if (base.HasValueAt(path, "/parents")) {
            TextBuilder parentsPath = new TextBuilder();
            parentsPath.Set(path);
            parentsPath.Append("/parents");
            StringList parentList = new StringList();
            int count = base.GetCount();
            for (int i = 1; i <= count; i++) {
                AppendIndex(parentsPath.GetString(), i);
                parentList.Add(GetText());
            }
            JoinStrings(parentList, ",", parentsPath);
            resource.SetParents(parentsPath.GetString());
        }
        if (base.HasValueAt(path, "/driveId")) {
            resource.SetDriveId(GetText());
        }
        if (base.HasValueAt(path, "/resourceKey")) {
            resource.SetResourceKey(GetText());
        }
        if (base.HasValueAt(path, "/size")) {
            resource.SetSize(ReadLong());
        }
        if (base.HasValueAt(path, "/starred")) {
            resource.SetStarred(IsTrue());
        }
        if (base.HasValueAt(path, "/trashed")) {
            resource.SetTrashed(IsTrue());
        }
        if (base.HasValueAt(path, "/viewedByMe")) {
            resource.SetViewedByMe(IsTrue());
        }
        if (base.HasValueAt(path, "/webViewLink")) {
            resource.SetWebViewLink(GetText());
        }
    }
    /// <summary>
    /// A status line containing 308 with a Range header such as "bytes=0-524287" sets StartByte to
    /// 524288 and returns 0. Any other status, or a missing or dashless Range header, returns 600.
    /// </summary>
    private int ParseResumeRange() {
        TextBuilder range = new TextBuilder();
        TextBuilder status = new TextBuilder();
        status.Set(GetStatusLine());
        if (status.IndexOfText("308") > 0) {
            range.Set(GetHeaderValue("Range"));
            if (range.Length() > 0) {
                int dash = range.IndexOfText("-");
                if (dash > 0) {
                    range.RemoveLeading(dash + 1);
                    StartByte = range.ToLong() + 1L;
                    return 0;
                }
            }
        }
        return 600;
    }
    /// <summary>
    /// Expects the JSON metadata to be built already by WriteResourceMetadata. It adds
    /// X-Upload-Content-Length (only when resume is enabled) and X-Upload-Content-Type, then sends
    /// uploadType=resumable with method code 2 for a new file or 7 for an existing ID. The original
    /// headers are restored even on failure, and a missing Location header throws 600.
    /// </summary>
    private void CreateUploadSession(long length, string mimeType, string resourceId) {
        TextBuilder path = new TextBuilder();
        TextBuilder headers = new TextBuilder();
        TextBuilder savedHeaders = new TextBuilder();
        savedHeaders.Set(GetOtherHeaders());
        headers.Set(GetOtherHeaders());
        if (headers.Length() > 0 && !headers.EndsWith("\r\n")) {
            headers.Append("\r\n");
        }
        if (ResumeEnabled) {
            headers.Append("X-Upload-Content-Length");
            headers.Append(": ");
            headers.AppendLong(length);
            headers.Append("\r\n");
        }
        if (TextLength(mimeType) != 0) {
            headers.Append("X-Upload-Content-Type");
            headers.Append(": ");
            headers.Append(mimeType);
            headers.Append("\r\n");
        }
        path.Set("/upload/drive/v3/files");
        if (TextLength(resourceId) > 0) {
            path.AppendChar('/');
            path.AppendEncoded(resourceId);
        }
        AddExtraHeader("supportsAllDrives", "true");
        AddExtraHeader("uploadType", "resumable");
        SetOtherHeaders(headers.GetString());
        try {
            SendRequestWithBody(path.GetString(), TextLength(resourceId) == 0 ? 2 : 7, ElementWriter.GetJson(), false);
        } finally {
            SetOtherHeaders(savedHeaders.GetString());
        }
        uploadSessionUrl.Set(GetHeaderValue("Location"));
        if (uploadSessionUrl.Length() == 0) {
            throw new ArchiveException(600, "Failed to create upload session.");
        }
    }
    /// <summary>
    /// Resuming without a session URL throws 609. When encryption data is set and there is content
    /// or an input stream, the content is first written to a temporary file whose size becomes the
    /// length, and the file is deleted in the finally block. With zero length only metadata is
    /// sent; otherwise a session is opened unless resuming, and the content is sent in chunks or
    /// whole.
    /// </summary>
    private void UploadResource(string name, string mimeType, AuthorizationParams resource, bool isUpdate) {
        if (ResumeEnabled && StartByte > 0L && uploadSessionUrl.Length() == 0) {
            throw new ArchiveException(609, "ResumeURL must be set before attempting to resume an upload.");
        }
        CheckLocalFileReadable();
        TextBuilder tempPath = new TextBuilder();
        bool usedTempFile = false;
        long length = GetRemainingLength(buffer);
        if ((length > 0L || base.InputStream != null) && base.HasEncryptionData()) {
            GetFullTempPath(tempPath);
            EncryptOrDecryptFile(tempPath.GetString(), true, buffer, base.InputStream);
            usedTempFile = true;
            length = GetFileSize(tempPath.GetString());
        }
        TextBuilder savedContentType = new TextBuilder();
        TextBuilder savedHeaders = new TextBuilder();
        int savedMode = GetTransferMode();
        try {
            savedContentType.Set(GetContentType());
            savedHeaders.Set(GetOtherHeaders());
            ClearLogs();
            base.TraceDisabled = true;
            if (isUpdate) {
                // On an update with no content, the MIME type is left out, so only the other
                // metadata is changed.
                WriteResourceMetadata(resource.GetName(), length > 0L ? resource.GetMimeType() : "", resource, true);
            } else {
                WriteResourceMetadata(name, mimeType, resource, false);
            }
            // Metadata-only path: method code 7 on the file or revision for an update, method code
            // 2 on the files collection for a create.
            if (length == 0L) {
                TextBuilder path = new TextBuilder();
                path.Set("/drive/v3/files");
                if (isUpdate) {
                    path.AppendChar('/');
                    path.AppendEncoded(resource.GetId());
                    if (revisionId.Length() > 0) {
                        path.Append("/revisions/");
                        path.AppendEncoded(revisionId.GetString());
                    }
                } else {
                    EnterProgressScope(0L);
                }
                AddExtraHeader("supportsAllDrives", "true");
                SendRequest(path.GetString(), isUpdate ? 7 : 2, ElementWriter.GetJson());
            } else {
                // A resumed upload reuses the stored session URL instead of opening a new session.
                if (!(ResumeEnabled && StartByte > 0L)) {
                    CreateUploadSession(length, mimeType, isUpdate ? resource.GetId() : "");
                }
                SetContentType(mimeType);
                // With resume enabled, content goes through ProcessUpload after the transfer mode
                // is set to 0; otherwise UploadWhole sends everything in one request. The saved
                // transfer mode is restored in the finally block.
                if (ResumeEnabled) {
                    SetTransferMode(0);
                    ProcessUpload(length, buffer, tempPath.GetString());
                } else {
                    UploadWhole(length, tempPath.GetString());
                }
            }
        } finally {
            if (usedTempFile) {
                TryDeleteFile(tempPath.GetString());
            }
            SetContentType(savedContentType.GetString());
            SetOtherHeaders(savedHeaders.GetString());
            SetTransferMode(savedMode);
            base.TraceDisabled = false;
            CleanupAfterTransfer();
        }
    }
    /// <summary>
    /// Maps a native MIME type to an export MIME type and extension using the matching format
    /// setting. A leading '.' is dropped, and "pdf,application/pdf" sets both parts explicitly,
    /// giving application/pdf and ".pdf". Other names must be on the list (case-insensitive) or 202
    /// is thrown. Non-native types clear both outputs, which callers read as a direct download.
    /// </summary>
    private void ResolveExportFormat(TextBuilder mimeType, TextBuilder extension) {
        TextBuilder format = new TextBuilder();
        int comma;
        if (mimeType.EqualsText("application/vnd.google-apps.document")) {
            format.Set(docsExportFormat.GetString());
            if (format.IndexOfChar('.') == 0) {
                format.RemoveLeading(1);
            }
            if ((comma = format.IndexOfChar(',')) != -1) {
                mimeType.Set(format.Substring(comma + 1));
                format.Keep(0, comma);
            } else if (CompareIgnoreCase(format.GetString(), "docx") == 0) {
                mimeType.Set("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            } else if (CompareIgnoreCase(format.GetString(), "epub") == 0) {
                mimeType.Set("application/epub+zip");
            } else if (CompareIgnoreCase(format.GetString(), "htm") == 0 || CompareIgnoreCase(format.GetString(), "html") == 0) {
                mimeType.Set("text/html");
            } else if (CompareIgnoreCase(format.GetString(), "odt") == 0) {
                mimeType.Set("application/vnd.oasis.opendocument.text");
            } else if (CompareIgnoreCase(format.GetString(), "pdf") == 0) {
                mimeType.Set("application/pdf");
            } else if (CompareIgnoreCase(format.GetString(), "rtf") == 0) {
                mimeType.Set("application/rtf");
            } else if (CompareIgnoreCase(format.GetString(), "txt") == 0) {
                mimeType.Set("text/plain");
            } else if (CompareIgnoreCase(format.GetString(), "zip") == 0) {
                mimeType.Set("application/zip");
            } else {
                throw new ArchiveException(202, "Invalid value set for DocsExportFormat setting.");
            }
        } else if (mimeType.EqualsText("application/vnd.google-apps.drawing")) {
            format.Set(drawingsExportFormat.GetString());
            if (format.IndexOfChar('.') == 0) {
                format.RemoveLeading(1);
            }
            if ((comma = format.IndexOfChar(',')) != -1) {
                mimeType.Set(format.Substring(comma + 1));
                format.Keep(0, comma);
            } else if (CompareIgnoreCase(format.GetString(), "jpg") == 0 || CompareIgnoreCase(format.GetString(), "jpeg") == 0) {
                mimeType.Set("image/jpeg");
            } else if (CompareIgnoreCase(format.GetString(), "pdf") == 0) {
                mimeType.Set("application/pdf");
            } else if (CompareIgnoreCase(format.GetString(), "png") == 0) {
                mimeType.Set("image/png");
            } else if (CompareIgnoreCase(format.GetString(), "svg") == 0) {
                // An svg drawing leaves the export MIME type empty, so DownloadResource takes the
                // raw media path and GetNormalizedFileName adds no extension.
                mimeType.Set("");
            } else {
                throw new ArchiveException(202, "Invalid value set for DrawingsExportFormat setting.");
            }
        } else if (mimeType.EqualsText("application/vnd.google-apps.form")) {
            mimeType.Set("application/zip");
            format.Set("zip");
        } else if (mimeType.EqualsText("application/vnd.google-apps.script")) {
            mimeType.Set("application/vnd.google-apps.script+json");
            format.Set("json");
        } else if (mimeType.EqualsText("application/vnd.google-apps.spreadsheet")) {
            format.Set(sheetsExportFormat.GetString());
            if (format.IndexOfChar('.') == 0) {
                format.RemoveLeading(1);
            }
            if ((comma = format.IndexOfChar(',')) != -1) {
                mimeType.Set(format.Substring(comma + 1));
                format.Keep(0, comma);
            } else if (CompareIgnoreCase(format.GetString(), "csv") == 0) {
                mimeType.Set("text/csv");
            } else if (CompareIgnoreCase(format.GetString(), "ods") == 0) {
                mimeType.Set("application/vnd.oasis.opendocument.spreadsheet");
            } else if (CompareIgnoreCase(format.GetString(), "pdf") == 0) {
                mimeType.Set("application/pdf");
            } else if (CompareIgnoreCase(format.GetString(), "tsv") == 0) {
                mimeType.Set("text/tab-separated-values");
            } else if (CompareIgnoreCase(format.GetString(), "xlsx") == 0) {
                mimeType.Set("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            } else if (CompareIgnoreCase(format.GetString(), "zip") == 0) {
                mimeType.Set("application/zip");
            } else {
                throw new ArchiveException(202, "Invalid value set for SheetsExportFormat setting.");
            }
        } else if (mimeType.EqualsText("application/vnd.google-apps.presentation")) {
            format.Set(slidesExportFormat.GetString());
            if (format.IndexOfChar('.') == 0) {
                format.RemoveLeading(1);
            }
            if ((comma = format.IndexOfChar(',')) != -1) {
                mimeType.Set(format.Substring(comma + 1));
                format.Keep(0, comma);
            } else if (CompareIgnoreCase(format.GetString(), "odp") == 0) {
                mimeType.Set("application/vnd.oasis.opendocument.presentation");
            } else if (CompareIgnoreCase(format.GetString(), "pdf") == 0) {
                mimeType.Set("application/pdf");
            } else if (CompareIgnoreCase(format.GetString(), "pptx") == 0) {
                mimeType.Set("application/vnd.openxmlformats-officedocument.presentationml.presentation");
            } else if (CompareIgnoreCase(format.GetString(), "txt") == 0) {
                mimeType.Set("text/plain");
            } else {
                throw new ArchiveException(202, "Invalid value set for SlidesExportFormat setting.");
            }
        } else {
            mimeType.Clear();
            extension.Clear();
        }
        // The extension is derived from the format text left after the comma split, for example
        // "xlsx" becomes ".xlsx".
        if (format.Length() > 0) {
            extension.Set(".");
            extension.Append(format.GetString());
        }
    }
    /// <summary>
    /// Sends everything in one request with method code 5 to the session URL. The Content-Range
    /// covers the whole body; for example, 100 bytes give "bytes 0-99/100". useFullUrl is set
    /// because the session URL is absolute, and ExitProgress always follows EnterProgressScope.
    /// </summary>
    private void UploadWhole(long length, string filePath) {
        SetContentRangeHeaders(length, 0L, length - 1L, length);
        bool canOpen = CanOpenSource(filePath);
        if (!canOpen || buffer.Length() != 0) {
            try {
                EnterProgressScope(length);
                useFullUrl = true;
                if (canOpen) {
                    SendRequestWithData(uploadSessionUrl.GetString(), 5, buffer.GetBytes(), buffer.Length(), true);
                } else {
                    SendRequest(uploadSessionUrl.GetString(), 5, "");
                }
            } finally {
                ExitProgress();
            }
        }
    }
    /// <summary>
    /// Each chunk covers StartByte to StartByte+length-1 of the total; for example, 256 bytes at
    /// 512 of 1000 give "bytes 512-767/1000". On an ArchiveException, a 308 reply with a Range
    /// header moves StartByte to the server's next byte and the exception is swallowed. Any other
    /// failure is rethrown.
    /// </summary>
    protected internal override void OnChunkReady(TextBuffer chunk, long uploadLength) {
        useFullUrl = true;
        SetContentRangeHeaders(chunk.Length(), StartByte, StartByte + chunk.Length() - 1L, uploadLength);
        try {
            SendRequestWithData(uploadSessionUrl.GetString(), 5, chunk.GetBytes(), chunk.Length(), true);
            // Reached only when the send did not throw, and StartByte then becomes the total
            // upload length.
            StartByte = uploadLength;
        } catch (ArchiveException) {
            // Cleared before ParseResumeRange runs, so a later request built without a session URL
            // uses hostUrl again.
            useFullUrl = false;
            if (ParseResumeRange() > 0) {
                throw;
            }
        }
    }
    /// <summary>
    /// Replaces all other header text with exactly these two headers, which is why callers that
    /// need their own headers save and restore them.
    /// </summary>
    private void SetContentRangeHeaders(long contentLength, long first, long last, long total) {
        TextBuilder headers = new TextBuilder();
        headers.Set("Content-Length: ");
        headers.AppendLong(contentLength);
        headers.Append("\r\nContent-Range: bytes ");
        headers.AppendLong(first);
        headers.AppendChar('-');
        headers.AppendLong(last);
        headers.AppendChar('/');
        headers.AppendLong(total);
        headers.Append("\r\n");
        SetOtherHeaders(headers.GetString());
    }
    /// <summary>
    /// Every 'q' entry is removed from ExtraHeaders and re-added as one 'q', each part wrapped in
    /// parentheses and joined with ' and '. The scan runs from the end, so q=A then q=B gives "(B)
    /// and (A)". A non-empty queued 'q' is then ANDed on, giving "((B) and (A)) and (C)", while an
    /// empty one is dropped whenever a 'q' already exists.
    /// </summary>
    private void MergeQueryParameters() {
        TextBuilder query = new TextBuilder();
        QueryParameter parameter;
        for (int i = ExtraHeaders.Count - 1; i >= 0; i--) {
            parameter = (QueryParameter)ExtraHeaders[i];
            if (CompareText(parameter.GetName(), "q") == 0) {
                if (query.Length() > 0) {
                    query.Append(" and ");
                }
                query.AppendChar('(');
                query.Append(parameter.GetValue());
                query.AppendChar(')');
                ExtraHeaders.RemoveAt(i);
            }
        }
        int queryIndex = -1;
        if (query.Length() > 0) {
            queryIndex = ExtraHeaders.Count;
            AddExtraHeader("q", query.GetString());
        }
        for (int i = 0; i < queryParameters.Count; i++) {
            parameter = (QueryParameter)queryParameters[i];
            if (CompareText(parameter.GetName(), "q") == 0) {
                if (queryIndex >= 0) {
                    if (TextLength(parameter.GetValue()) > 0) {
                        QueryParameter existing = (QueryParameter)ExtraHeaders[queryIndex];
                        TextBuilder combined = new TextBuilder();
                        combined.AppendChar('(');
                        combined.Append(existing.GetValue());
                        combined.Append(") and (");
                        combined.Append(parameter.GetValue());
                        combined.AppendChar(')');
                        existing.SetValue(combined.GetString());
                    }
                    continue;
                }
                // With no 'q' so far, the first queued 'q' becomes the merged entry, and later
                // queued ones are ANDed onto it.
                queryIndex = ExtraHeaders.Count;
            }
            AddExtraHeader(parameter.GetName(), parameter.GetValue());
        }
    }
    /// <summary>
    /// Starts from hostUrl with any trailing '/' removed, or from nothing when useFullUrl is set,
    /// and then appends the path. Any query string in the path is split at '&amp;' into
    /// ExtraHeaders, so every parameter is encoded the same way. Each entry is appended as an
    /// encoded name=value pair, with '?' before the first and '&amp;' before the rest.
    /// </summary>
    private void BuildRequestUrl(string path, TextBuilder url) {
        if (!useFullUrl) {
            url.Set(hostUrl.GetString());
            if (url.EndsWith("/")) {
                url.Keep(0, url.Length() - 1);
            }
        } else {
            url.Clear();
        }
        url.Append(path);
        url.Trim();
        MergeQueryParameters();
        int queryStart = url.IndexOfChar('?');
        if (queryStart > -1) {
            StringList pairs = new StringList();
            SplitIntoList(url.Substring(queryStart + 1), "&", pairs);
            url.Keep(0, queryStart);
            TextBuilder name = new TextBuilder();
            TextBuilder value = new TextBuilder();
            for (int i = 0; i < pairs.Count(); i++) {
                name.Set(pairs.GetItem(i));
                int equals = name.IndexOfChar('=');
                // A pair with text on both sides of its first '=' is split into name and value,
                // and a pair that starts with '=' is skipped.
                if (equals >= 0 && equals < name.Length() - 1) {
                    if (equals <= 0) {
                        continue;
                    }
                    value.Set(name.Substring(equals + 1));
                    name.Keep(0, equals);
                } else {
                    value.Clear();
                }
                AddExtraHeader(name.GetString(), value.GetString());
            }
        }
        for (int i = 0; i < ExtraHeaders.Count; i++) {
            QueryParameter parameter = (QueryParameter)ExtraHeaders[i];
            url.AppendChar(i > 0 ? '&' : '?');
            url.AppendEncoded(parameter.GetName());
            url.AppendChar('=');
            url.AppendEncoded(parameter.GetValue());
        }
    }
    /// <summary>
    /// A negative length means the whole array. Without an explicit authorization and with
    /// HasValidToken true, a token is fetched if the client is enabled and set on the base only.
    /// Because the local value stays empty, this step repeats on every request.
    /// </summary>
    protected internal override void SendRequestWithData(string path, int method, byte[] data, int length, bool readResponse) {
        if (length < 0) {
            length = data.Length;
        }
        if (oauthClient.HasValidToken() && authorization.Length() == 0) {
            if (oauthClient.IsEnabled()) {
                oauthClient.FetchAccessToken(false);
            }
            base.SetAuthorization(oauthClient.GetAccessToken());
        }
        TextBuilder url = new TextBuilder();
        try {
            BuildRequestUrl(path, url);
            base.SetRequestUrl(url.GetString());
            SetRequestBody(data, 0, length);
            ExecuteRequest(method, readResponse);
        } finally {
            // Logs are cleared only when tracing is on. The transfer is always logged and cleanup
            // always runs, so useFullUrl is reset unless deferCleanup is set.
            if (!base.TraceDisabled) {
                ClearLogs();
            }
            LogTransfer();
            CleanupAfterTransfer();
        }
    }
    /// <summary>
    /// Skipped while deferCleanup is set, so ExportDocument's two requests share one transfer
    /// state.
    /// </summary>
    protected internal override void CleanupAfterTransfer() {
        if (!deferCleanup) {
            useFullUrl = false;
            base.CleanupAfterTransfer();
        }
    }
    /// <summary>
    /// Always throws. It reads /json/error/message from the body, or uses fixed text when the body
    /// can't be parsed. Messages containing "Invalid Credentials" or "Login Required" throw 603,
    /// and all others throw 600.
    /// </summary>
    protected internal override void RaiseFailedResponse(TextBuilder response) {
        TextBuilder message = new TextBuilder();
        base.InitContentWriter();
        try {
            ContentWriter.SetInput(response.GetString());
            ContentWriter.Parse();
            ContentWriter.SetXPath("/json/error/message");
            message.Set(ContentWriter.GetText());
        } catch (Exception) {
            message.Set("Unable to parse the response error from the received data.");
        }
        if (message.Contains("Invalid Credentials") || message.Contains("Login Required")) {
            throw new ArchiveException(603, message.GetString());
        }
        throw new ArchiveException(600, message.GetString());
    }
    public void OnSharedDriveListed(string id, string name, bool hidden, string createdTime, int index) {
        if (recordLog != null) {
            recordLog.OnSharedDriveListed(id, name, hidden, createdTime, index);
        }
    }
    /// <summary>
    /// Progress reports reach the owner only when it implements IFileRecordLog; the cancel array is
    /// passed through, so the owner can set it.
    /// </summary>
    public override void OnChunkProgress(int direction, int percent, bool[] cancel) {
        if (recordLog != null) {
            recordLog.OnChunkProgress(direction, percent, cancel);
        }
    }
    public void OnPermissionListed(string id, int role, int type, string email, string domain, bool allowDiscovery) {
        if (recordLog != null) {
            recordLog.OnPermissionListed(id, role, type, email, domain, allowDiscovery);
        }
    }
    public void OnResourceListed(string id, string name, string fileExtension, string description, int resourceType, string owner, string createdTime, string modifiedTime, long size, bool trashed) {
        if (recordLog != null) {
            recordLog.OnResourceListed(id, name, fileExtension, description, resourceType, owner, createdTime, modifiedTime, size, trashed);
        }
    }
    public void OnRevisionListed(string id, string mimeType, string modifiedTime, bool keepForever, int index, int count) {
        if (recordLog != null) {
            recordLog.OnRevisionListed(id, mimeType, modifiedTime, keepForever, index, count);
        }
    }
}
}
