/*
 * Talks to the Drive v3 files API: it builds request paths and query parameters, sends them
 * through the inherited request pipeline, and parses the JSON replies into DriveResource objects.
 * Every request ends in ExecuteRequest. That method gets an access token from the oauth helper
 * when none is stored, builds the final URL with BuildRequestUrl (which merges all "q" filters
 * into one), and then calls CompleteRequest. Uploads create a resumable session whose Location
 * becomes uploadUrl, then send the data whole or in chunks with Content-Range headers, and
 * CheckUploadStatus reads a 308 reply to resume. Named options are read and written through
 * GetFieldValue, and events go to the owner when it implements INormalizeSink.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

namespace QueryRewriting
{
internal class DriveFilesClient : ApiClientBase, INormalizeSink, IAuthProvider, IB2Session
{
	private bool includeFolderProperties;
	private bool includeItemsFromAllDrives;
	/// <summary>
	/// 0 adds no mimeType filter, 1 adds a "q" filter that excludes folders, and 2 adds one that
	/// keeps only folders (see ListResourcesCore).
	/// </summary>
	private int listResourcesMode;
	/// <summary>
	/// Picks the corpora value in GetCorporaName: 0 user, 1 domain, 2 drive (which also needs
	/// sharedDriveId), 3 allDrives.
	/// </summary>
	private int listResourcesScope;
	/// <summary>
	/// -1 for this and the other max fields means no limit was chosen; ListResourcesCore sends
	/// maxResults as pageSize only when it is not -1.
	/// </summary>
	private int maxPermissionResults;
	private int maxResults;
	private int maxRevisionResults;
	private int maxSharedDriveResults;
	/// <summary>
	/// Set after each list call from the reply's incompleteSearch value; it can be read through the
	/// SearchIncomplete option but not written.
	/// </summary>
	private bool searchIncomplete;
	private bool transferOwnership;
	private bool useDomainAdminAccess;
	private DiagnosticsLogger oauth;
	private RequestSettings settings = new RequestSettings();
	/// <summary>
	/// resources receives the results of ListPreviousResources and is the list that the index-based
	/// options (IconLink, NormalizedFileName, ResourceKey), FindResource, CreateFolder and
	/// RenameFile read from; nextResources receives pages parsed with next set to true.
	/// </summary>
	private ObjectList permissions = new ObjectList();
	private ObjectList nextResources = new ObjectList();
	private ObjectList sharedDrives = new ObjectList();
	private ObjectList filterParameters = new ObjectList();
	private ObjectList resources = new ObjectList();
	private ObjectList revisions = new ObjectList();
	private TextBuffer accessToken = new TextBuffer();
	private TextBuffer changeToken = new TextBuffer();
	private TextBuffer nextPageToken = new TextBuffer();
	/// <summary>
	/// Each export format holds an extension, optionally with a leading dot, or an
	/// "extension,mimeType" pair; ResolveExportFormat reads it only when a native document of that
	/// kind is exported.
	/// </summary>
	private TextBuffer docsExportFormat = new TextBuffer();
	private TextBuffer drawingsExportFormat = new TextBuffer();
	private TextBuffer sheetsExportFormat = new TextBuffer();
	private TextBuffer slidesExportFormat = new TextBuffer();
	private TextBuffer permissionId = new TextBuffer();
	private TextBuffer sharedDriveName = new TextBuffer();
	private UploadStream uploadData = new UploadStream();
	/// <summary>
	/// ListResourcesCore(false) sends this as pageToken and then overwrites it with the reply's
	/// nextPageToken, or with an empty value when the reply has none.
	/// </summary>
	private TextBuffer previousPageToken = new TextBuffer();
	private TextBuffer driveQuery = new TextBuffer();
	private TextBuffer uploadUrl = new TextBuffer();
	private TextBuffer sharedDriveId = new TextBuffer();
	private TextBuffer ownerEmail = new TextBuffer();
	/// <summary>
	/// "default" and "*" are the two values the IncludeAllFields option writes; any other text
	/// comes from the RequestedFields option.
	/// </summary>
	private TextBuffer requestedFields = new TextBuffer();
	private TextBuffer clientCreatedTime = new TextBuffer();
	private TextBuffer clientModifiedTime = new TextBuffer();
	private TextBuffer revisionId = new TextBuffer();
	/// <summary>
	/// While true, BuildRequestUrl does not prepend hostUrl, so a complete upload session URL can
	/// be passed as the path; CompleteRequest clears it.
	/// </summary>
	private bool useRawUrl;
	/// <summary>
	/// While true, CompleteRequest does nothing, which lets ExportFile issue two requests without
	/// state being reset between them.
	/// </summary>
	private bool keepRequestOpen;
	private INormalizeSink observer;
	private TextBuffer hostUrl = new TextBuffer();
	
	/// <summary>
	/// observer is kept only when owner implements INormalizeSink, so every Notify method becomes a
	/// no-op otherwise; the oauth helper is set up with the authorization and token endpoints and
	/// the Drive scope, and ResetState sets it up the same way again.
	/// </summary>
	public DriveFilesClient(object owner, object context) : base(owner, context) {
		observer = null;
		if (owner is INormalizeSink) {
			observer = (INormalizeSink) owner;
		}
		oauth = new DiagnosticsLogger(null, context, this);
		oauth.D("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
		ResetState();
	}
	
	/// <summary>
	/// Restores the defaults: the export formats docx, png, xlsx and pptx, the public API host,
	/// requestedFields "default", includeItemsFromAllDrives true, every max limit -1, and all lists
	/// and tokens emptied; Reset calls it after base.Reset so these defaults apply after the base
	/// class resets.
	/// </summary>
	private void ResetState() {
		useRawUrl = false;
		includeFolderProperties = false;
		includeItemsFromAllDrives = true;
		listResourcesMode = 0;
		listResourcesScope = 0;
		maxPermissionResults = -1;
		maxResults = -1;
		maxSharedDriveResults = -1;
		maxRevisionResults = -1;
		searchIncomplete = false;
		keepRequestOpen = false;
		transferOwnership = false;
		this.useDomainAdminAccess = false;
		HV("application/json");
		settings.S();
		permissions.Clear();
		nextResources.Clear();
		changeToken.i();
		nextPageToken.i();
		docsExportFormat.U("docx");
		drawingsExportFormat.U("png");
		sheetsExportFormat.U("xlsx");
		slidesExportFormat.U("pptx");
		hostUrl.U("https://www.googleapis.com");
		permissionId.i();
		sharedDrives.Clear();
		sharedDriveName.i();
		filterParameters.Clear();
		resources.Clear();
		uploadData.v();
		previousPageToken.i();
		requestedFields.U("default");
		uploadUrl.i();
		sharedDriveId.i();
		revisions.Clear();
		ownerEmail.i();
		clientCreatedTime.i();
		clientModifiedTime.i();
		driveQuery.i();
		revisionId.i();
		accessToken.i();
		oauth.D("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
	}
	
	/// <summary>
	/// The token is also kept locally because ExecuteRequest asks the oauth helper for a token only
	/// while this local copy's K() is 0.
	/// </summary>
	public override void SetAccessToken(string token) {
		accessToken.U(token);
		base.SetAccessToken(token);
	}
	
	public override string GetAccessToken() {
		string value;
		
		value = accessToken.L();
		return value;
	}
	
	public void SetNextPageToken(string token) {
		nextPageToken.U(token);
	}
	
	public int GetListResourcesMode() {
		int value;
		
		value = listResourcesMode;
		return value;
	}
	
	/// <summary>
	/// Values outside 0 to 2 are rejected with error 202 and the stored mode is left unchanged.
	/// </summary>
	public void SetListResourcesMode(int value) {
		if (!(value >= 0 && value <= 2)) {
			throw new InteropException(202, "ListResourcesMode must be set to 0, 1, or 2.");
		}
		listResourcesMode = value;
	}
	
	public int GetListResourcesScope() {
		int value;
		
		value = listResourcesScope;
		return value;
	}
	
	public void SetListResourcesScope(int value) {
		if (!(value >= 0 && value <= 3)) {
			throw new InteropException(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
		}
		listResourcesScope = value;
	}
	
	public int GetMaxPermissionResults() {
		int value;
		
		value = maxPermissionResults;
		return value;
	}
	
	/// <summary>
	/// Accepts -1 or 1 to 100; 0 fails the first clause and 101 fails the upper bound, and both
	/// throw 202.
	/// </summary>
	public void SetMaxPermissionResults(int value) {
		if (!((value == -1 || value >= 1) && value <= 100)) {
			throw new InteropException(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
		}
		maxPermissionResults = value;
	}
	
	public int GetMaxResults() {
		int value;
		
		value = maxResults;
		return value;
	}
	
	/// <summary>
	/// Same rule with an upper bound of 1000; a value set here is sent as pageSize on the next list
	/// call.
	/// </summary>
	public void SetMaxResults(int value) {
		if (!((value == -1 || value >= 1) && value <= 1000)) {
			throw new InteropException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
		}
		maxResults = value;
	}
	
	public int GetMaxSharedDriveResults() {
		int value;
		
		value = maxSharedDriveResults;
		return value;
	}
	
	public void SetMaxSharedDriveResults(int value) {
		if (!((value == -1 || value >= 1) && value <= 100)) {
			throw new InteropException(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
		}
		maxSharedDriveResults = value;
	}
	
	public ObjectList GetFilterParameters() {
		ObjectList value;
		
		value = filterParameters;
		return value;
	}
	
	public string GetPreviousPageToken() {
		string value;
		
		value = previousPageToken.L();
		return value;
	}
	
	public void SetPreviousPageToken(string token) {
		previousPageToken.U(token);
	}
	
	public ObjectList GetResources() {
		ObjectList value;
		
		value = resources;
		return value;
	}
	
	public string GetSharedDriveId() {
		string value;
		
		value = sharedDriveId.L();
		return value;
	}
	
	public void SetSharedDriveId(string value) {
		sharedDriveId.U(value);
	}
	
	public override void Reset() {
		base.Reset();
		ResetState();
	}
	
	/// <summary>
	/// Dispatches on the option name, and the first matching branch wins. In most branches,
	/// option.T() being true returns the stored value and false stores a value taken from the
	/// option; booleans are returned as "True" or "False" and integers via string.Concat. HostName
	/// and URL share hostUrl. IconLink, NormalizedFileName, ResourceKey and SearchIncomplete are
	/// handled only when option.T() is true; otherwise the name falls through the later branches,
	/// and if neither the oauth helper nor LogLevel claims it, it reaches base.GetFieldValue.
	/// </summary>
	protected internal override string GetFieldValue(OptionReader option) {
		string result;
		int index;
		TextBuffer fileName;
		
		result = "";
		if (option.D("ClientCreatedTime")) {
			if (option.T()) {
				result = clientCreatedTime.L();
			} else {
				clientCreatedTime.U(option.h());
			}
		} else if (option.D("ClientModifiedTime")) {
			if (option.T()) {
				result = clientModifiedTime.L();
			} else {
				clientModifiedTime.U(option.h());
			}
		} else if (option.D("DocsExportFormat")) {
			if (option.T()) {
				result = docsExportFormat.L();
			} else {
				docsExportFormat.U(option.h());
			}
		} else if (option.D("DrawingsExportFormat")) {
			if (option.T()) {
				result = drawingsExportFormat.L();
			} else {
				drawingsExportFormat.U(option.h());
			}
		} else if (option.D("HostName") || option.D("URL")) {
			if (option.T()) {
				result = hostUrl.L();
			} else {
				hostUrl.U(option.h());
			}
		} else if (option.D("IconLink") && option.T()) {
			// The index comes from the option and must lie in 0 to resources.Count - 1, or error
			// 605 is thrown; the two branches below check it the same way.
			index = option.c();
			if (!(index >= 0 && index < resources.Count)) {
				throw new InteropException(605, "Invalid index.");
			}
			result = ((DriveResource) resources[index]).i();
		} else if (option.D("IncludeFolderProperties")) {
			if (option.T()) {
				result = includeFolderProperties?"True":"False";
			} else {
				includeFolderProperties = option.L();
			}
		} else if (option.D("IncludeItemsFromAllDrives")) {
			if (option.T()) {
				result = includeItemsFromAllDrives?"True":"False";
			} else {
				includeItemsFromAllDrives = option.L();
			}
		} else if (option.D("ListResourcesMode")) {
			if (option.T()) {
				result = string.Concat(GetListResourcesMode());
			} else {
				// Goes through the setter so the 0 to 2 range check also applies to option writes;
				// the other integer options below do the same.
				SetListResourcesMode(option.S());
			}
		} else if (option.D("ListResourcesScope")) {
			if (option.T()) {
				result = string.Concat(GetListResourcesScope());
			} else {
				SetListResourcesScope(option.S());
			}
		} else if (option.D("MaxPermissionResults")) {
			if (option.T()) {
				result = string.Concat(GetMaxPermissionResults());
			} else {
				SetMaxPermissionResults(option.S());
			}
		} else if (option.D("MaxResults")) {
			if (option.T()) {
				result = string.Concat(GetMaxResults());
			} else {
				this.SetMaxResults(option.S());
			}
		} else if (option.D("MaxSharedDriveResults")) {
			if (option.T()) {
				result = string.Concat(GetMaxSharedDriveResults());
			} else {
				this.SetMaxSharedDriveResults(option.S());
			}
		} else if (option.D("NormalizedFileName") && option.T()) {
			index = option.c();
			if (!(index >= 0 && index < resources.Count)) {
				throw new InteropException(605, "Invalid index.");
			}
			fileName = new TextBuffer();
			GetNormalizedFileName((DriveResource) resources[index], fileName);
			result = fileName.L();
		} else if (option.D("ResourceKey") && option.T()) {
			index = option.c();
			if (!(index >= 0 && index < resources.Count)) {
				throw new InteropException(605, "Invalid index.");
			}
			result = ((DriveResource) resources[index]).e();
		} else if (option.D("SearchIncomplete") && option.T()) {
			result = string.Concat(searchIncomplete);
		} else if (option.D("SharedDriveId")) {
			if (option.T()) {
				result = GetSharedDriveId();
			} else {
				SetSharedDriveId(option.h());
			}
		} else if (option.D("SheetsExportFormat")) {
			if (option.T()) {
				result = sheetsExportFormat.L();
			} else {
				sheetsExportFormat.U(option.h());
			}
		} else if (option.D("SlidesExportFormat")) {
			if (option.T()) {
				result = slidesExportFormat.L();
			} else {
				slidesExportFormat.U(option.h());
			}
		} else if (option.D("TransferOwnership")) {
			if (option.T()) {
				result = transferOwnership?"True":"False";
			} else {
				transferOwnership = option.L();
			}
		} else if (option.D("UseDomainAdminAccess")) {
			if (option.T()) {
				result = this.useDomainAdminAccess?"True":"False";
			} else {
				this.useDomainAdminAccess = option.L();
			}
		} else if (option.D("IncludeAllFields")) {
			if (option.T()) {
				result = requestedFields.rm("*")?"True":"False";
			} else if (option.L()) {
				requestedFields.U("*");
			} else {
				requestedFields.U("default");
			}
		} else if (option.D("RequestedFields")) {
			if (option.T()) {
				result = requestedFields.L();
			} else {
				requestedFields.U(option.h());
			}
		} else if (option.D("RevisionId")) {
			if (option.T()) {
				result = revisionId.L();
			} else {
				revisionId.U(option.h());
			}
		} else if (oauth != null && oauth.j(option)) {
			result = oauth.i(option);
		} else if (option.D("LogLevel")) {
			if (option.T()) {
				result = base.GetFieldValue(option);
			} else {
				oauth.i(option);
				result = base.GetFieldValue(option);
			}
		} else {
			result = base.GetFieldValue(option);
		}
		return result;
	}
	
	/// <summary>
	/// Filters are only stored here; MergeQueryParameters adds them to the query each time a URL is
	/// built, ANDing any "q" filters into a single q.
	/// </summary>
	public void AddFilter(string name, string value) {
		i(filterParameters, name, value, false);
	}
	
	/// <summary>
	/// parentIds is split on commas into the parents array, and the copy is posted with name,
	/// parents and the client modified time in its JSON body; the new file's id is read from
	/// /json/id and returned.
	/// </summary>
	public string CopyFile(string resourceId, string newName, string parentIds) {
		TextBuffer path;
		StringList parents;
		
		YY(resourceId, "Must specify a resource Id when calling this method.", true);
		rO(newName, "Must specify a new name when calling this method.");
		path = new TextBuffer();
		parents = new StringList();
		path.U("/drive/v3/files");
		path.S('/');
		path.fS(resourceId);
		path.L("/copy");
		Yw(parentIds, ",", parents);
		ri("supportsAllDrives", "true");
		K();
		base.E.HT();
		m("name", newName);
		m("parents", parents, 2);
		i("modifiedTime", clientModifiedTime.L(), 2);
		base.E.HR();
		this.X(path.L(), 2, base.E.S());
		base.O("/json/id");
		return this.O();
	}
	
	/// <summary>
	/// When includeFolderProperties is set and resources is not empty, the first resource supplies
	/// description, starred and its times. For createdTime and modifiedTime, an empty string
	/// replaces the source value whenever the matching client time is set, so the client time added
	/// earlier stays in effect. The id of the new folder is returned.
	/// </summary>
	public string CreateFolder(string name, string parentIds) {
		StringList parents;
		DriveResource source;
		string folderId;
		
		rO(name, "Must specify a name when calling this method.");
		parents = new StringList();
		Yw(parentIds, ",", parents);
		ri("supportsAllDrives", "true");
		K();
		base.E.HT();
		m("kind", "drive#file");
		m("name", name);
		m("mimeType", "application/vnd.google-apps.folder");
		m("parents", parents, 2);
		i("createdTime", clientCreatedTime.L(), 2);
		i("modifiedTime", clientModifiedTime.L(), 2);
		if (includeFolderProperties && resources.Count > 0) {
			source = (DriveResource) resources[0];
			i("createdTime", clientCreatedTime.K() > 0?"":source.F(), 2);
			i("description", source.K(), 2);
			i("modifiedTime", clientModifiedTime.K() > 0?"":source.R(), 2);
			i("starred", source.qm()?"true":"", 4);
		}
		base.E.HR();
		this.X("/drive/v3/files", 2, base.E.S());
		base.O("/json/id");
		folderId = this.O();
		return folderId;
	}
	
	/// <summary>
	/// With revisionId set, the path targets that revision of the file instead of the file itself.
	/// </summary>
	public void DeleteFile(string resourceId) {
		TextBuffer path;
		
		YY(resourceId, "Must specify a resource Id when calling this method.", true);
		path = new TextBuffer();
		path.U("/drive/v3/files");
		path.S('/');
		path.fS(resourceId);
		ri("supportsAllDrives", "true");
		if (revisionId.K() > 0) {
			path.L("/revisions/");
			path.fS(revisionId.L());
		}
		this.X(path.L(), 6, "");
	}
	
	/// <summary>
	/// Only mimeType and size are fetched first, and resources the metadata marks as folders are
	/// rejected with error 607. With no exportMimeType given, ResolveExportFormat turns a native
	/// document type into an export type and extension, and clears the type for any other file so
	/// its raw content is downloaded. Example: a native spreadsheet with the default xlsx setting
	/// is exported, and when a local file name such as "budget" is set it becomes "budget.xlsx",
	/// unless it already ends with the extension once both strings are processed the same way.
	/// </summary>
	public void DownloadFile(string resourceId, string exportMimeType) {
		DriveResource resource;
		TextBuffer exportType, extension, fileName, suffix;
		
		YY(resourceId, "Must specify a resource Id when calling this method.", true);
		resource = new DriveResource();
		FetchResourceMetadata(resourceId, "mimeType,size", resource);
		if (resource.qn() == 1) {
			throw new InteropException(607, "The specified resource is a folder and cannot be downloaded.");
		}
		exportType = new TextBuffer();
		extension = new TextBuffer();
		exportType.U(exportMimeType);
		if (exportType.K() == 0) {
			exportType.U(resource.j());
			ResolveExportFormat(exportType, extension);
		}
		if (exportType.K() > 0) {
			if (this.V.b() > 0 && extension.K() > 0) {
				fileName = new TextBuffer();
				suffix = new TextBuffer();
				fileName.U(this.V.e());
				suffix.rD(extension);
				fileName.O();
				suffix.O();
				if (!fileName.rK(suffix.L())) {
					this.V.P(extension.L());
					Hp(this.V);
				}
			}
			ExportFile(resourceId, exportType.L());
		} else {
			this.DownloadContent(resourceId, resource.qO());
		}
	}
	
	/// <summary>
	/// Lists with previousPageToken as the page token and fills resources.
	/// </summary>
	public void ListPreviousResources() {
		this.ListResourcesCore(false);
	}
	
	/// <summary>
	/// The resource must already be in resources (error 604 otherwise); its stored metadata is then
	/// sent back as an update with no new content name.
	/// </summary>
	public void RefreshResource(string resourceId) {
		DriveResource resource;
		TextBuffer message;
		
		YY(resourceId, "Must specify a resource Id when calling this method.", true);
		resource = this.FindResource(resourceId);
		if (resource == null) {
			message = new TextBuffer();
			message.U("Could not find an item in the Resource");
			message.L("s collection property");
			message.L(" with the specified resource Id.");
			throw new InteropException(604, message.L());
		}
		UploadFile("", "", resource, true);
	}
	
	/// <summary>
	/// Uses the first item in resources as the metadata source, or none when the list is empty, and
	/// sends UploadFile in create mode with the given name; the returned id is copied into that
	/// first resource and also returned.
	/// </summary>
	public string RenameFile(string fileName, string mimeType) {
		DriveResource resource;
		
		rO(fileName, "Must specify a file name to use as the new resource name when calling this method.");
		resource = resources.Count > 0?(DriveResource) resources[0]:null;
		UploadFile(fileName, mimeType, resource, false);
		base.O("/json/id");
		if (resource != null) {
			resource.i(this.O());
		}
		return this.O();
	}
	
	private void AddFieldsParameter(string fields) {
		if (!requestedFields.rm("default")) {
			ri("fields", fields);
		} else {
			rK("fields", requestedFields.L());
		}
	}
	
	/// <summary>
	/// Writes the JSON body for an upload. With a source resource, it copies description,
	/// modifiedTime and starred; it adds copyRequiresWriterPermission only for non-folders, trashed
	/// only on update, and parents and createdTime only on create. The parents string is split back
	/// on the commas ParseResource joined it with. A client time, when set, replaces the source
	/// time with an empty string and is then added after the source block.
	/// </summary>
	private void BuildMetadataJson(string name, string mimeType, DriveResource source, bool update) {
		StringList parents;
		
		K();
		base.E.HT();
		m("kind", "drive#file");
		m("name", name);
		i("mimeType", mimeType, 2);
		if (source != null) {
			if (source.qn() != 1) {
				j("copyRequiresWriterPermission", source.m());
			}
			i("description", source.K(), 2);
			i("modifiedTime", clientModifiedTime.K() > 0?"":source.R(), 2);
			j("starred", source.qm());
			if (!update) {
				parents = new StringList();
				i("createdTime", clientCreatedTime.K() > 0?"":source.F(), 2);
				Yw(source.w(), ",", parents);
				m("parents", parents, 2);
			}
			if (update) {
				j("trashed", source.qK());
			}
		}
		if (!update) {
			i("createdTime", clientCreatedTime.L(), 2);
		}
		i("modifiedTime", clientModifiedTime.L(), 2);
		base.E.HR();
	}
	
	/// <summary>
	/// alt=media asks for the raw file content. When B, the resume offset, is positive, a Range
	/// header is added from that byte onward: for B = 1000 it is "Range: bytes=1000-". The caller's
	/// headers are saved first and restored in finally, so the added Range header does not leak
	/// into later requests.
	/// </summary>
	private void DownloadContent(string resourceId, long size) {
		TextBuffer path, rangeHeaders, savedHeaders;
		
		path = new TextBuffer();
		rangeHeaders = new TextBuffer();
		savedHeaders = new TextBuffer();
		try {
			savedHeaders.U(Jd());
			path.U("/drive/v3/files");
			path.S('/');
			path.fS(resourceId);
			ri("alt", "media");
			ri("supportsAllDrives", "true");
			Kf(true);
			if (revisionId.K() > 0) {
				path.L("/revisions/");
				path.fS(revisionId.L());
			}
			if (B > 0) {
				rangeHeaders.U(Jd());
				// Ensures the Range line starts on a new line when earlier headers lack a trailing
				// CRLF.
				if (rangeHeaders.K() > 0 && !rangeHeaders.rK("\r\n")) {
					rangeHeaders.L("\r\n");
				}
				rangeHeaders.L("Range: bytes=");
				rangeHeaders.O(B);
				rangeHeaders.L("-\r\n");
				Hk(rangeHeaders.L());
			}
			e(true, size);
			m(path.L(), 1, "", false);
		} finally {
			Hk(savedHeaders.L());
			ii();
		}
		w(uploadData, true);
	}
	
	/// <summary>
	/// Sends two requests to the export path. The first runs with keepRequestOpen set so
	/// CompleteRequest does not reset state; its Content-Length is then read as the expected size
	/// before the second request fetches the data. Range "bytes=0-" with Accept-Encoding identity
	/// asks for the whole body without content coding, so the reported length is the byte count of
	/// the body itself.
	/// </summary>
	private void ExportFile(string resourceId, string mimeType) {
		TextBuffer path;
		
		iO();
		path = new TextBuffer();
		try {
			path.U("/drive/v3/files");
			path.S('/');
			path.fS(resourceId);
			path.L("/export");
			ri("mimeType", mimeType);
			ri("supportsAllDrives", "true");
			A("Range", "bytes=0-");
			A("Accept-Encoding", "identity");
			keepRequestOpen = true;
			m(path.L(), 3, "", false);
			keepRequestOpen = false;
			e(false, ((StringUtil) this).w(this.KJ("Content-Length")));
			m(path.L(), 1, "", false);
		} finally {
			keepRequestOpen = false;
			ii();
		}
		if (this.V.b() == 0 && erg == null) {
			Ka(uploadData);
		}
	}
	
	/// <summary>
	/// Linear search that returns the first resource whose id matches by b(...) == 0, or null when
	/// none matches or the list is empty.
	/// </summary>
	protected internal DriveResource FindResource(string resourceId) {
		int index;
		DriveResource resource;
		
		for (index = 0; index < resources.Count; index++) {
			resource = (DriveResource) resources[index];
			if (b(resourceId, resource.c()) == 0) {
				return resource;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Values outside 1 to 3 fall back to "user"; SetListResourcesScope keeps the stored value
	/// within 0 to 3.
	/// </summary>
	private void GetCorporaName(int scope, TextBuffer corpora) {
		switch (scope) {
		  case 3:
			corpora.U("allDrives");
			break;
		  case 2:
			corpora.U("drive");
			break;
		  case 1:
			corpora.U("domain");
			break;
		  default:
			corpora.U("user");
			break;
		}
	}
	
	/// <summary>
	/// Starts from the resource's name and appends the export extension only for native document
	/// types that ResolveExportFormat can map. Example: a native presentation named "Deck" with the
	/// default pptx setting gives "Deck.pptx", while "Deck.pptx" is left as it is. Names of
	/// non-native files are returned unchanged.
	/// </summary>
	private void GetNormalizedFileName(DriveResource resource, TextBuffer fileName) {
		TextBuffer mimeType, extension, name, suffix;
		
		fileName.U(resource.L());
		mimeType = new TextBuffer();
		extension = new TextBuffer();
		mimeType.U(resource.j());
		if (fileName.K() > 0 && mimeType.K() > 0) {
			ResolveExportFormat(mimeType, extension);
			if (mimeType.K() > 0 && extension.K() > 0) {
				name = new TextBuffer();
				suffix = new TextBuffer();
				name.rD(fileName);
				suffix.rD(extension);
				name.O();
				suffix.O();
				if (!name.rK(suffix.L())) {
					fileName.L(extension.L());
				}
			}
		}
	}
	
	/// <summary>
	/// base.l is held true during the fetch so that ExecuteRequest's finally skips its iA() call;
	/// the finally here resets the flag even when the fetch throws.
	/// </summary>
	protected internal void SendMetadata(string resourceId, string fields, DriveResource resource) {
		try {
			base.l = true;
			iA();
			FetchResourceMetadata(resourceId, fields, resource);
		} finally {
			base.l = false;
		}
	}
	
	/// <summary>
	/// A revision request omits supportsAllDrives and is parsed with ParseRevision; a plain file
	/// request is parsed with ParseResource. Both branches depend on revisionId, so it must be
	/// cleared to get file metadata again.
	/// </summary>
	private void FetchResourceMetadata(string resourceId, string fields, DriveResource resource) {
		TextBuffer path;
		
		path = new TextBuffer();
		path.U("/drive/v3/files");
		path.S('/');
		path.fS(resourceId);
		rK("fields", fields);
		if (revisionId.K() > 0) {
			path.L("/revisions/");
			path.fS(revisionId.L());
		} else {
			ri("supportsAllDrives", "true");
		}
		this.X(path.L(), 1, "");
		if (revisionId.K() > 0) {
			ParseRevision("/json", resource);
		} else {
			this.ParseResource("/json", resource);
		}
	}
	
	/// <summary>
	/// Scope 2 is refused with error 604 unless sharedDriveId is set, and driveId is sent only for
	/// that scope. includeItemsFromAllDrives is always sent for scopes 2 and 3. The folder filter
	/// for listResourcesMode is added as a "q" parameter, which MergeQueryParameters later ANDs
	/// with any user "q" filters.
	/// </summary>
	private void ListResourcesCore(bool next) {
		TextBuffer corpora;
		
		if (listResourcesScope == 2 && sharedDriveId.K() == 0) {
			throw new InteropException(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
		}
		corpora = new TextBuffer();
		ri("supportsAllDrives", "true");
		this.GetCorporaName(listResourcesScope, corpora);
		ri("corpora", corpora.L());
		AddFieldsParameter("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
		rK("pageToken", next?nextPageToken.L():previousPageToken.L());
		U(maxResults != -1, "pageSize", maxResults);
		this.S(listResourcesScope >= 2 || includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
		this.S(listResourcesScope == 2, "driveId", sharedDriveId.L());
		if (listResourcesMode == 1) {
			i(base.G, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
		} else if (listResourcesMode == 2) {
			i(base.G, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
		}
		this.X("/drive/v3/files", 1, "");
		// Before parsing, nextResources is cleared on a next call unless eqs is set and
		// nextPageToken is non-empty, and resources is cleared on a previous call under the same
		// rule with previousPageToken.
		if (next && !(eqs && nextPageToken.K() != 0)) {
			nextResources.Clear();
		} else if (!(eqs && previousPageToken.K() != 0)) {
			resources.Clear();
		}
		ParseResourceList(next);
		// A missing nextPageToken in the reply stores an empty token, which is how the caller can
		// tell the last page was reached.
		if (next) {
			SetNextPageToken(base.b("/json/nextPageToken")?this.O():"");
		} else {
			this.SetPreviousPageToken(base.b("/json/nextPageToken")?this.O():"");
		}
		searchIncomplete = base.b("/json/incompleteSearch") && base.T();
	}
	
	/// <summary>
	/// Copies only the revision fields present in the reply, so fields the reply lacks keep
	/// whatever the resource already held.
	/// </summary>
	private void ParseRevision(string path, DriveResource resource) {
		resource.qj(2);
		if (this.X(path, "/id")) {
			resource.i(this.O());
		}
		if (this.X(path, "/mimeType")) {
			resource.j(this.O());
		}
		if (this.X(path, "/modifiedTime")) {
			resource.R(this.O());
		}
		if (this.X(path, "/originalFilename")) {
			resource.w(this.O());
		}
		if (this.X(path, "/md5Checksum")) {
			resource.c(this.O());
		}
		if (this.X(path, "/size")) {
			resource.qK(Z());
		}
	}
	
	/// <summary>
	/// The array is addressed with 1-based indexes, so the first file is "/json/files/[1]". Each
	/// parsed resource is added to the list chosen by next and reported to the observer at once, in
	/// reply order.
	/// </summary>
	private void ParseResourceList(bool next) {
		TextBuffer path;
		int count, index;
		DriveResource resource;
		
		path = new TextBuffer();
		path.U("/json/files");
		base.O(path.L());
		count = n();
		for (index = 0; index < count; index++) {
			resource = new DriveResource();
			path.U("/json/files");
			path.L("/[");
			path.i(index + 1);
			path.S(']');
			this.ParseResource(path.L(), resource);
			if (next) {
				nextResources.Add(resource);
			} else {
				resources.Add(resource);
			}
			NotifyFileMetadata(resource.c(), resource.L(), resource.n(), resource.K(), resource.qn(), resource.qF(), resource.F(), resource.R(), resource.qO(), resource.qK());
		}
	}
	
	/// <summary>
	/// Each field is copied only when present in the reply. The folder flag is derived by comparing
	/// mimeType with the folder type. Only the first owner's name and email are kept. All parents
	/// are joined with commas into a single string.
	/// </summary>
	private void ParseResource(string path, DriveResource resource) {
		TextBuffer parentsPath;
		StringList parents;
		int count, index;
		
		if (this.X(path, "/copyRequiresWriterPermission")) {
			resource.O(!base.T());
		}
		if (this.X(path, "/createdTime")) {
			resource.m(this.O());
		}
		if (this.X(path, "/description")) {
			resource.F(this.O());
		}
		if (this.X(path, "/fullFileExtension")) {
			resource.K(this.O());
		}
		if (this.X(path, "/iconLink")) {
			resource.n(this.O());
		}
		if (this.X(path, "/id")) {
			resource.i(this.O());
		}
		if (this.X(path, "/md5Checksum")) {
			resource.c(this.O());
		}
		if (this.X(path, "/mimeType")) {
			resource.j(this.O());
			resource.qj(b(resource.j(), "application/vnd.google-apps.folder") == 0?1:0);
		}
		if (this.X(path, "/modifiedTime")) {
			resource.R(this.O());
		}
		if (this.X(path, "/name")) {
			resource.L(this.O());
		}
		if (this.X(path, "/originalFilename")) {
			resource.w(this.O());
		}
		if (this.X(path, "/owners/[1]/displayName")) {
			resource.e(this.O());
		}
		if (this.X(path, "/owners/[1]/emailAddress")) {
			resource.qO(this.O());
		}
		if (this.X(path, "/parents")) {
			parentsPath = new TextBuffer();
			parentsPath.U(path);
			parentsPath.L("/parents");
			parents = new StringList();
			count = n();
			for (index = 1; index <= count; index++) {
				this.S(parentsPath.L(), index);
				parents.L(this.O());
			}
			h(parents, ",", parentsPath);
			resource.qm(parentsPath.L());
		}
		if (this.X(path, "/driveId")) {
			resource.qi(this.O());
		}
		if (this.X(path, "/resourceKey")) {
			resource.qF(this.O());
		}
		if (this.X(path, "/size")) {
			resource.qK(Z());
		}
		if (this.X(path, "/starred")) {
			resource.qn(base.T());
		}
		if (this.X(path, "/trashed")) {
			resource.qc(base.T());
		}
		if (this.X(path, "/viewedByMe")) {
			resource.qR(base.T());
		}
		if (this.X(path, "/webViewLink")) {
			resource.qL(this.O());
		}
	}
	
	/// <summary>
	/// Returns 0 only for a 308 reply whose Range header has a dash after its first character, and
	/// 600 in every other case, which UploadChunkData treats as a failure to rethrow. On success, B
	/// becomes one past the last byte the server confirmed: "bytes=0-524287" gives B = 524288,
	/// where the next chunk starts.
	/// </summary>
	private int CheckUploadStatus() {
		TextBuffer range, status;
		int dash;
		int result;
		
		range = new TextBuffer();
		status = new TextBuffer();
		status.U(SL());
		result = 600;
		if (status.rO("308") > 0) {
			range.U(this.KJ("Range"));
			if (range.K() > 0) {
				dash = range.rO("-");
				if (dash > 0) {
					range.rL(dash + 1);
					B = range.y() + 1;
					result = 0;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// X-Upload-Content-Length is added only when ere is set, and X-Upload-Content-Type only for a
	/// non-empty contentType. With a resourceId, the session targets that file and uses the other
	/// request mode. The session URL from the Location header is required; without it, error 600 is
	/// thrown. The original headers are restored in finally whether the request succeeds or fails.
	/// </summary>
	private void CreateUploadSession(long length, string contentType, string resourceId) {
		TextBuffer path, headers, savedHeaders;
		
		path = new TextBuffer();
		headers = new TextBuffer();
		savedHeaders = new TextBuffer();
		savedHeaders.U(Jd());
		headers.U(Jd());
		if (headers.K() > 0 && !headers.rK("\r\n")) {
			headers.L("\r\n");
		}
		if (ere) {
			headers.L("X-Upload-Content-Length");
			headers.L(": ");
			headers.O(length);
			headers.L("\r\n");
		}
		if (((StringUtil) this).T(contentType) != 0) {
			headers.L("X-Upload-Content-Type");
			headers.L(": ");
			headers.L(contentType);
			headers.L("\r\n");
		}
		path.U("/upload/drive/v3/files");
		if (((StringUtil) this).T(resourceId) > 0) {
			path.S('/');
			path.fS(resourceId);
		}
		ri("supportsAllDrives", "true");
		ri("uploadType", "resumable");
		Hk(headers.L());
		try {
			m(path.L(), ((StringUtil) this).T(resourceId) == 0?2:7, base.E.S(), false);
		} finally {
			Hk(savedHeaders.L());
		}
		uploadUrl.U(this.KJ("Location"));
		if (uploadUrl.K() == 0) {
			throw new InteropException(600, "Failed to create upload session.");
		}
	}
	
	/// <summary>
	/// A resumed upload, with ere set and B positive, needs uploadUrl from an earlier session, or
	/// error 609 is thrown. When ChunkedUploadBase.D() is true and there is data, the data is first
	/// written to a temporary file, and the length is then taken from that file. A zero length
	/// sends only the metadata to the files path, or to a revision path on update. Otherwise a
	/// session is created unless resuming, and the data is sent in chunks when ere is set or in one
	/// request when it is not. The finally deletes the temporary file and restores the content
	/// type, headers, timeout and base.l before CompleteRequest.
	/// </summary>
	private void UploadFile(string name, string mimeType, DriveResource resource, bool update) {
		TextBuffer tempFile, savedContentType, savedHeaders;
		int savedTimeout;
		bool usesTempFile;
		long length;
		TextBuffer path;
		
		if (ere && B > 0 && uploadUrl.K() == 0) {
			throw new InteropException(609, "ResumeURL must be set before attempting to resume an upload.");
		}
		((ChunkedUploadBase) this).Z();
		tempFile = new TextBuffer();
		usesTempFile = false;
		length = KM(uploadData);
		if ((length > 0 || erh != null) && ((ChunkedUploadBase) this).D()) {
			this.KO(tempFile);
			L(tempFile.L(), true, uploadData, erh);
			usesTempFile = true;
			length = Kv(tempFile.L());
		}
		savedContentType = new TextBuffer();
		savedHeaders = new TextBuffer();
		savedTimeout = this.SN();
		try {
			savedContentType.U(this.Ju());
			savedHeaders.U(Jd());
			iA();
			base.l = true;
			if (update) {
				// On update, the mimeType is sent only when there is content to upload.
				BuildMetadataJson(resource.L(), length > 0?resource.j():"", resource, true);
			} else {
				BuildMetadataJson(name, mimeType, resource, false);
			}
			if (length == 0) {
				path = new TextBuffer();
				path.U("/drive/v3/files");
				if (update) {
					path.S('/');
					path.fS(resource.c());
					if (revisionId.K() > 0) {
						path.L("/revisions/");
						path.fS(revisionId.L());
					}
				} else {
					KE(0);
				}
				ri("supportsAllDrives", "true");
				this.X(path.L(), update?7:2, base.E.S());
			} else {
				if (!ere || B <= 0) {
					CreateUploadSession(length, mimeType, update?resource.c():"");
				}
				HV(mimeType);
				if (ere) {
					gt(0);
					R(length, uploadData, tempFile.L());
				} else {
					UploadWholeFile(length, tempFile.L());
				}
			}
		} finally {
			if (usesTempFile) {
				KB(tempFile.L());
			}
			HV(savedContentType.L());
			Hk(savedHeaders.L());
			gt(savedTimeout);
			base.l = false;
			CompleteRequest();
		}
	}
	
	/// <summary>
	/// Works in place: mimeType goes in as the resource type and comes out as the export type, and
	/// extension receives "." plus the format. A leading dot in a format setting is dropped, so
	/// ".pdf" acts as "pdf". A setting such as "txt,text/plain" uses the part after the comma as
	/// the mime type and the part before it as the extension. Forms always export as zip and
	/// scripts as json. An unknown format name throws 202. A non-native type clears both outputs,
	/// which tells callers to download the raw content.
	/// </summary>
	private void ResolveExportFormat(TextBuffer mimeType, TextBuffer extension) {
		TextBuffer format;
		int comma;
		
		format = new TextBuffer();
		if (mimeType.rm("application/vnd.google-apps.document")) {
			format.U(docsExportFormat.L());
			if (format.rU('.') == 0) {
				format.rL(1);
			}
			comma = format.rU(',');
			if (comma != -1) {
				mimeType.U(format.fw(comma + 1));
				format.m(0, comma);
			} else if (e(format.L(), "docx") == 0) {
				mimeType.U("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
			} else if (e(format.L(), "epub") == 0) {
				mimeType.U("application/epub+zip");
			} else if (e(format.L(), "htm") == 0 || e(format.L(), "html") == 0) {
				mimeType.U("text/html");
			} else if (e(format.L(), "odt") == 0) {
				mimeType.U("application/vnd.oasis.opendocument.text");
			} else if (e(format.L(), "pdf") == 0) {
				mimeType.U("application/pdf");
			} else if (e(format.L(), "rtf") == 0) {
				mimeType.U("application/rtf");
			} else if (e(format.L(), "txt") == 0) {
				mimeType.U("text/plain");
			} else if (e(format.L(), "zip") == 0) {
				mimeType.U("application/zip");
			} else {
				throw new InteropException(202, "Invalid value set for DocsExportFormat setting.");
			}
		} else if (mimeType.rm("application/vnd.google-apps.drawing")) {
			format.U(drawingsExportFormat.L());
			if (format.rU('.') == 0) {
				format.rL(1);
			}
			comma = format.rU(',');
			if (comma != -1) {
				mimeType.U(format.fw(comma + 1));
				format.m(0, comma);
			} else if (e(format.L(), "jpg") == 0 || e(format.L(), "jpeg") == 0) {
				mimeType.U("image/jpeg");
			} else if (e(format.L(), "pdf") == 0) {
				mimeType.U("application/pdf");
			} else if (e(format.L(), "png") == 0) {
				mimeType.U("image/png");
			} else if (e(format.L(), "svg") == 0) {
				mimeType.U("");
			} else {
				throw new InteropException(202, "Invalid value set for DrawingsExportFormat setting.");
			}
		} else if (mimeType.rm("application/vnd.google-apps.form")) {
			mimeType.U("application/zip");
			format.U("zip");
		} else if (mimeType.rm("application/vnd.google-apps.script")) {
			mimeType.U("application/vnd.google-apps.script+json");
			format.U("json");
		} else if (mimeType.rm("application/vnd.google-apps.spreadsheet")) {
			format.U(sheetsExportFormat.L());
			if (format.rU('.') == 0) {
				format.rL(1);
			}
			comma = format.rU(',');
			if (comma != -1) {
				mimeType.U(format.fw(comma + 1));
				format.m(0, comma);
			} else if (e(format.L(), "csv") == 0) {
				mimeType.U("text/csv");
			} else if (e(format.L(), "ods") == 0) {
				mimeType.U("application/vnd.oasis.opendocument.spreadsheet");
			} else if (e(format.L(), "pdf") == 0) {
				mimeType.U("application/pdf");
			} else if (e(format.L(), "tsv") == 0) {
				mimeType.U("text/tab-separated-values");
			} else if (e(format.L(), "xlsx") == 0) {
				mimeType.U("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
			} else if (e(format.L(), "zip") == 0) {
				mimeType.U("application/zip");
			} else {
				throw new InteropException(202, "Invalid value set for SheetsExportFormat setting.");
			}
		} else if (mimeType.rm("application/vnd.google-apps.presentation")) {
			format.U(slidesExportFormat.L());
			if (format.rU('.') == 0) {
				format.rL(1);
			}
			comma = format.rU(',');
			if (comma != -1) {
				mimeType.U(format.fw(comma + 1));
				format.m(0, comma);
			} else if (e(format.L(), "odp") == 0) {
				mimeType.U("application/vnd.oasis.opendocument.presentation");
			} else if (e(format.L(), "pdf") == 0) {
				mimeType.U("application/pdf");
			} else if (e(format.L(), "pptx") == 0) {
				mimeType.U("application/vnd.openxmlformats-officedocument.presentationml.presentation");
			} else if (e(format.L(), "txt") == 0) {
				mimeType.U("text/plain");
			} else {
				throw new InteropException(202, "Invalid value set for SlidesExportFormat setting.");
			}
		} else {
			mimeType.i();
			extension.i();
			return;
		}
		if (format.K() > 0) {
			extension.U(".");
			extension.L(format.L());
		}
	}
	
	/// <summary>
	/// Sends the whole file as one request whose Content-Range covers all bytes; for 10 bytes it is
	/// "bytes 0-9/10". useRawUrl is set so that uploadUrl, a complete URL, is used without the host
	/// prefix.
	/// </summary>
	private void UploadWholeFile(long length, string fileName) {
		SetContentRangeHeaders(length, 0, length - 1, length);
		bool opened = Ki(fileName);
		if (opened && uploadData.c() == 0) {
			return;
		}
		try {
			KE(length);
			useRawUrl = true;
			if (opened) {
				ExecuteRequest(uploadUrl.L(), 5, uploadData.U(), uploadData.c(), true);
			} else {
				this.X(uploadUrl.L(), 5, "");
			}
		} finally {
			ib();
		}
	}
	
	/// <summary>
	/// Each chunk's range starts at B: with B = 0, a 262144-byte chunk and a total of 1000000, the
	/// header is "bytes 0-262143/1000000". A successful request sets B to total. When an
	/// InteropException occurs, the exception is swallowed only if CheckUploadStatus confirms a 308
	/// with a Range, which has already moved B to the resume point; otherwise it is rethrown.
	/// </summary>
	protected internal override void UploadChunkData(UploadStream chunk, long total) {
		useRawUrl = true;
		SetContentRangeHeaders(chunk.c(), B, B + chunk.c() - 1, total);
		try {
			ExecuteRequest(uploadUrl.L(), 5, chunk.U(), chunk.c(), true);
			B = total;
		} catch (InteropException) {
			useRawUrl = false;
			if (CheckUploadStatus() > 0) {
				throw;
			}
		}
	}
	
	/// <summary>
	/// Replaces the extra header block with exactly these two lines, so callers that need their
	/// earlier headers back must save and restore them.
	/// </summary>
	private void SetContentRangeHeaders(long length, long first, long last, long total) {
		TextBuffer headers;
		
		headers = new TextBuffer();
		headers.U("Content-Length: ");
		headers.O(length);
		headers.L("\r\nContent-Range: bytes ");
		headers.O(first);
		headers.S('-');
		headers.O(last);
		headers.S('/');
		headers.O(total);
		headers.L("\r\n");
		Hk(headers.L());
	}
	
	/// <summary>
	/// Walks the request parameters backwards so that RemoveAt does not shift entries not yet
	/// visited, and combines every "q" parameter into one AND expression. Because the walk is
	/// backwards, q "a" followed by q "b" becomes "(b) and (a)". Stored "q" filters are then ANDed
	/// onto that value, with empty ones skipped. When there was no q parameter, the first q filter
	/// is added as it is and later q filters merge into it. Non-q filters are appended as they are.
	/// </summary>
	private void MergeQueryParameters() {
		TextBuffer query;
		int index;
		HttpHeader param;
		int queryIndex;
		HttpHeader existing;
		TextBuffer combined;
		
		query = new TextBuffer();
		for (index = base.G.Count - 1; index >= 0; index--) {
			param = (HttpHeader) base.G[index];
			if (b(param.L(), "q") != 0) {
				continue;
			}
			if (query.K() > 0) {
				query.L(" and ");
			}
			query.S('(');
			query.L(param.m());
			query.S(')');
			base.G.RemoveAt(index);
		}
		queryIndex = -1;
		if (query.K() > 0) {
			queryIndex = base.G.Count;
			ri("q", query.L());
		}
		for (index = 0; index < filterParameters.Count; index++) {
			param = (HttpHeader) filterParameters[index];
			if (b(param.L(), "q") == 0) {
				if (queryIndex >= 0) {
					if (((StringUtil) this).T(param.m()) > 0) {
						existing = (HttpHeader) base.G[queryIndex];
						combined = new TextBuffer();
						combined.S('(');
						combined.L(existing.m());
						combined.L(") and (");
						combined.L(param.m());
						combined.S(')');
						existing.A(combined.L());
					}
					continue;
				} else {
					queryIndex = base.G.Count;
				}
			}
			ri(param.L(), param.m());
		}
	}
	
	/// <summary>
	/// Without useRawUrl, the host is used with any trailing slash removed. Any query string
	/// already in the path is split on "&amp;", cut off the path, and re-added as parameters: a
	/// pair without "=" or ending in "=" gets an empty value, and a pair starting with "=" is
	/// dropped. Finally every parameter is appended, with "?" before the first and "&amp;" before
	/// each later one.
	/// </summary>
	private void BuildRequestUrl(string path, TextBuffer url) {
		int queryStart;
		StringList pairs;
		TextBuffer key, value;
		int index, equals;
		HttpHeader param;
		
		if (useRawUrl) {
			url.i();
		} else {
			url.U(hostUrl.L());
			if (url.rK("/")) {
				url.m(0, url.K() - 1);
			}
		}
		url.L(path);
		url.w();
		MergeQueryParameters();
		queryStart = url.rU('?');
		if (queryStart > -1) {
			pairs = new StringList();
			Yw(url.fw(queryStart + 1), "&", pairs);
			url.m(0, queryStart);
			key = new TextBuffer();
			value = new TextBuffer();
			for (index = 0; index < pairs.L(); index++) {
				key.U(pairs.D(index));
				equals = key.rU('=');
				if (equals < 0 || equals >= key.K() - 1) {
					value.i();
				} else if (equals > 0) {
					value.U(key.fw(equals + 1));
					key.m(0, equals);
				} else {
					continue;
				}
				ri(key.L(), value.L());
			}
		}
		for (index = 0; index < base.G.Count; index++) {
			param = (HttpHeader) base.G[index];
			url.S(index > 0?'&':'?');
			url.fS(param.L());
			url.S('=');
			url.fS(param.m());
		}
	}
	
	/// <summary>
	/// A negative length means the whole data array is sent. A token is requested from the oauth
	/// helper only while no local token is stored, and oauth.m(false) runs first when oauth.A() is
	/// true. The finally always runs CompleteRequest, and runs iA() only when base.l is false,
	/// which is how SendMetadata and UploadFile keep it from running.
	/// </summary>
	protected internal override void ExecuteRequest(string path, int method, byte[] data, int length, bool binary) {
		TextBuffer url;
		
		if (length < 0) {
			length = data.Length;
		}
		if (oauth.b() && accessToken.K() == 0) {
			if (oauth.A()) {
				oauth.m(false);
			}
			base.SetAccessToken(oauth.h());
		}
		url = new TextBuffer();
		try {
			BuildRequestUrl(path, url);
			base.tK(url.L());
			i(data, 0, length);
			U(method, binary);
		} finally {
			if (!base.l) {
				iA();
			}
			@if();
			CompleteRequest();
		}
	}
	
	/// <summary>
	/// While ExportFile holds keepRequestOpen, nothing is reset, so useRawUrl and the base request
	/// state carry over to its second request.
	/// </summary>
	protected internal override void CompleteRequest() {
		if (!keepRequestOpen) {
			useRawUrl = false;
			base.CompleteRequest();
		}
	}
	
	/// <summary>
	/// Always throws: messages containing "Invalid Credentials" or "Login Required" give error 603,
	/// and all other messages give 600. A reply whose error text cannot be parsed gets a fixed
	/// message instead.
	/// </summary>
	protected internal override void HandleErrorResponse(TextBuffer response) {
		TextBuffer message;
		
		message = new TextBuffer();
		this.y();
		try {
			exl.P(response.L());
			exl.HA();
			exl.D("/json/error/message");
			message.U(exl.n());
		} catch (System.Exception) {
			message.U("Unable to parse the response error from the received data.");
		}
		if (message.fL("Invalid Credentials") || message.fL("Login Required")) {
			throw new InteropException(603, message.L());
		} else {
			throw new InteropException(600, message.L());
		}
	}
	
	/// <summary>
	/// This and the Notify methods below forward each event to observer unchanged, and do nothing
	/// when the owner does not implement INormalizeSink.
	/// </summary>
	public void NotifyUpload(string name, string value, bool flag, string detail, int code) {
		if (observer != null) {
			observer.NotifyUpload(name, value, flag, detail, code);
		}
	}
	
	public override void NotifyProgress(int direction, int percent, bool[] cancel) {
		if (observer != null) {
			observer.NotifyProgress(direction, percent, cancel);
		}
	}
	
	public void NotifyResource(string id, int type, int index, string name, string value, bool flag) {
		if (observer != null) {
			observer.NotifyResource(id, type, index, name, value, flag);
		}
	}
	
	public void NotifyFileMetadata(string id, string name, string iconLink, string description, int type, string resourceKey, string createdTime, string modifiedTime, long size, bool trashed) {
		if (observer != null) {
			observer.NotifyFileMetadata(id, name, iconLink, description, type, resourceKey, createdTime, modifiedTime, size, trashed);
		}
	}
	
	public void NotifyPage(string id, string name, string token, bool flag, int index, int count) {
		if (observer != null) {
			observer.NotifyPage(id, name, token, flag, index, count);
		}
	}

}
}
