/*
 * Wraps the Dropbox HTTP API as a settings-driven client built on JsonPathNode. Public operations
 * such as copy, create, delete, download, list, move and upload share one path. Each checks its
 * resource text with ValidateResource, writes a JSON argument through the inherited writer, then
 * posts it with S, PostRequest or DownloadContent and reads the reply back through the JSON path
 * helpers. Listing replies are parsed into FileMetadata objects kept in entries, which also serve
 * as a lookup cache for later downloads. Each parsed entry is forwarded to an optional IRowWriter.
 * Named settings reach the private fields through ResolveSetting, and Reset restores every
 * default.
 */
using System;
using System.Data.Common;
namespace ConnectionProperties {
/// <summary>
/// The IRowWriter members at the end only forward to rowWriter when the constructor's first
/// argument implemented IRowWriter, and otherwise do nothing.
/// </summary>
internal class DropboxClient : JsonPathNode, IRowWriter, IValueWriter, IBlockWriter {
	private AccountPaths accountPaths = new AccountPaths();
	private bool allowCopySharedFolders;
	private bool allowFolderDownloads;
	private bool allowOwnershipTransfers;
	/// <summary>
	/// Query parameters that BuildUrl merges into the request URL only while appendQueryParameters
	/// is set.
	/// </summary>
	private NodeList extraParameters = new NodeList();
	/// <summary>
	/// Accepted range 0 to 2, enforced by SetCreateLinkVisibility.
	/// </summary>
	private int createLinkVisibility;
	/// <summary>
	/// FileMetadata results of the last listing. ParseEntries appends to it, FindCachedEntry
	/// searches it, and ListResources clears it unless it is continuing the same list mode.
	/// </summary>
	private NodeList entries = new NodeList();
	private NodeList auxiliaryEntries = new NodeList();
	private TextBuilder accessToken = new TextBuilder();
	private TextBuilder folderId = new TextBuilder();
	private TextBuilder createLinkExpiration = new TextBuilder();
	private TextBuilder createLinkPassword = new TextBuilder();
	private TextBuilder dateFormat = new TextBuilder();
	private TextBuilder revisionId = new TextBuilder();
	private TextBuilder folderPath = new TextBuilder();
	/// <summary>
	/// Selects the DownloadResource endpoint for non-folders: 0 plain download or export, 1
	/// thumbnail, 2 preview. Reset sets 0.
	/// </summary>
	private int downloadType;
	private FileContent content = new FileContent();
	private TextBuilder listFolderCursor = new TextBuilder();
	private bool hideAccessToken;
	private TextBuilder searchFileCategories = new TextBuilder();
	private bool hideContentType;
	private bool appendQueryParameters;
	/// <summary>
	/// List mode (0 to 3) of the previous ListResources call, or -1 after Reset, so a fresh client
	/// never appends to old entries.
	/// </summary>
	private int lastListMode;
	private bool includeDeleted;
	private bool includeMounted;
	private int listRevisionsMode;
	/// <summary>
	/// For this limit and the two below, -1 means no limit field is written into the request.
	/// </summary>
	private int maxResults;
	private int maxRevisionResults;
	private int maxSearchResults;
	private TextBuilder searchFileExtensions = new TextBuilder();
	private bool muteFileUploads;
	private bool permanentlyDelete;
	private TextBuilder searchCursor = new TextBuilder();
	private bool recurseSubfolders;
	private bool renameIfExists;
	private int searchFileStatus;
	private TextBuilder auxiliaryText = new TextBuilder();
	private bool searchFilenameOnly;
	private TextBuilder clientModifiedTime = new TextBuilder();
	private int thumbnailFormat;
	private int thumbnailMode;
	private int thumbnailSize;
	/// <summary>
	/// Session id of a chunked upload. UploadChunk sets it from the start reply, and UploadResource
	/// clears it after the finish call.
	/// </summary>
	private TextBuilder uploadSessionId = new TextBuilder();
	private IRowWriter rowWriter = null;
	private AuthHandler authHandler;
	/// <summary>
	/// When ac implements IRowWriter it becomes the row sink. The auth handler is created with this
	/// client as its owner and given the OAuth authorize and token endpoints before Reset applies
	/// the defaults.
	/// </summary>
	public DropboxClient(object ac, object ae) : base(ac, ae) {
		bool ag = false; ag = ac is IRowWriter;
		if(!ag) {
		} else {
			rowWriter = (IRowWriter)ac;
		}
		authHandler = new AuthHandler(null, ae, this);
		authHandler.G("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
		Reset();
	}
	/// <summary>
	/// Restores every option to its default. includeMounted starts true, thumbnailSize starts at 1
	/// (mapped to w64h64), and the limits start at -1. The auth endpoints are applied again so
	/// ResetAll leaves the handler configured the same way the constructor did.
	/// </summary>
	private void Reset() {
		this.allowCopySharedFolders = false;
		allowFolderDownloads = false;
		allowOwnershipTransfers = false;
		createLinkVisibility = 0;
		this.downloadType = 0;
		hideAccessToken = false;
		hideContentType = false;
		appendQueryParameters = false;
		includeDeleted = false;
		includeMounted = true;
		lastListMode = -1;
		listRevisionsMode = 0;
		maxResults = -1;
		maxRevisionResults = -1;
		maxSearchResults = -1;
		muteFileUploads = false;
		permanentlyDelete = false;
		recurseSubfolders = false;
		renameIfExists = false;
		searchFileStatus = 0;
		searchFilenameOnly = false;
		thumbnailFormat = 0;
		thumbnailMode = 0;
		thumbnailSize = 1;
		Es("application/json");
		accountPaths.G();
		folderId.a();
		createLinkExpiration.a();
		createLinkPassword.a();
		this.dateFormat.a();
		revisionId.a();
		folderPath.a();
		extraParameters.Clear();
		entries.Clear();
		content.o();
		listFolderCursor.a();
		searchFileCategories.a();
		this.searchFileExtensions.a();
		searchCursor.a();
		auxiliaryEntries.Clear();
		auxiliaryText.a();
		clientModifiedTime.a();
		uploadSessionId.a();
		accessToken.a();
		authHandler.G("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
	}
	/// <summary>
	/// The token is kept in a local copy as well as in the base. GetAccessToken returns the local
	/// copy, and PostRequest checks that copy to decide whether the auth handler must supply one.
	/// </summary>
	public override void SetAccessToken(string ac) {
		accessToken.B(ac);
		base.SetAccessToken(ac);
	}
	public override string GetAccessToken() {
		string ac = null;
		ac = accessToken.w();
		return ac;
	}
	public string GetFolderId() {
		string ac = null;
		ac = folderId.w();
		return ac;
	}
	public void SetFolderId(string ac) {
		// Folder id and folder path are kept mutually exclusive. Setting a non-empty id while a
		// path is held clears the path first, and SetFolderPath does the reverse.
		bool ae = false; ae = (((EmptyBytes)this).V(ac) <= 0 || !(((EmptyBytes)this).V(GetFolderPath()) > 0));
		if(!ae) {
			SetFolderPath("");
		}
		folderId.B(ac);
	}
	public int GetParentName() {
		int ac = 0;
		ac = createLinkVisibility;
		return ac;
	}
	public void SetCreateLinkVisibility(int ac) {
		bool ae = false; ae = (ac >= 0 && !(ac > 2));
		if(!ae) {
			throw new EdiException(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
		}
		createLinkVisibility = ac;
	}
	public string GetRevisionId() {
		string ac = null;
		ac = revisionId.w();
		return ac;
	}
	public void SetRevisionId(string ac) {
		// An empty value clears the revision. Anything else must pass IsRevision, or EdiException
		// 202 is thrown and the old value stays.
		bool ae = false; ae = (((EmptyBytes)this).V(ac) <= 0 || IsRevision(ac));
		if(!ae) {
			throw new EdiException(202, "Invalid revision Id, must start with \"rev:\".");
		}
		revisionId.B(ac);
	}
	public int GetListRevisionsMode() {
		int ac = 0;
		ac = listRevisionsMode;
		return ac;
	}
	public void SetListRevisionsMode(int ac) {
		bool ae = false; ae = (ac >= 0 && !(ac > 2));
		if(!ae) {
			throw new EdiException(202, "ListRevisionsMode must be set to 0, 1, or 2.");
		}
		listRevisionsMode = ac;
	}
	public int GetMaxResults() {
		int ac = 0;
		ac = maxResults;
		return ac;
	}
	public void SetMaxResults(int ac) {
		// Example: -1 and 2000 are accepted, while 0 and 2001 throw 202. The revision and search
		// limits below follow the same pattern with 100 and 1000.
		bool ae = false; ae = ((ac == -1 || ac >= 1) && !(ac > 2000));
		if(!ae) {
			throw new EdiException(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
		}
		maxResults = ac;
	}
	public int GetMaxRevisionResults() {
		int ac = 0;
		ac = maxRevisionResults;
		return ac;
	}
	public void SetMaxRevisionResults(int ac) {
		bool ae = false; ae = ((ac == -1 || ac >= 1) && !(ac > 100));
		if(!ae) {
			throw new EdiException(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
		}
		maxRevisionResults = ac;
	}
	public int GetSubTree() {
		int ac = 0;
		ac = maxSearchResults;
		return ac;
	}
	public void SetMaxSearchResults(int ac) {
		bool ae = false; ae = ((ac == -1 || ac >= 1) && !(ac > 1000));
		if(!ae) {
			throw new EdiException(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
		}
		maxSearchResults = ac;
	}
	public string GetFolderPath() {
		string ac = null;
		ac = folderPath.w();
		return ac;
	}
	public void SetFolderPath(string ac) {
		// Mirror of SetFolderId: a non-empty path clears any held folder id.
		bool ae = false; ae = (((EmptyBytes)this).V(ac) <= 0 || !(((EmptyBytes)this).V(GetFolderId()) > 0));
		if(!ae) {
			SetFolderId("");
		}
		folderPath.B(ac);
	}
	public bool GetRenameIfExists() {
		bool ac = false;
		ac = renameIfExists;
		return ac;
	}
	public void SetRenameIfExists(bool ac) {
		renameIfExists = ac;
	}
	public string GetElementName() {
		string ac = null;
		ac = listFolderCursor.w();
		return ac;
	}
	public void SetListFolderCursor(string ac) {
		listFolderCursor.B(ac);
	}
	public NodeList GetMetadataEntries() {
		NodeList ac = null;
		ac = entries;
		return ac;
	}
	public void SetSearchCursor(string ac) {
		searchCursor.B(ac);
	}
	public int GetThumbnailFormat() {
		int ac = 0;
		ac = thumbnailFormat;
		return ac;
	}
	public void SetThumbnailFormat(int ac) {
		bool ae = false; ae = (ac >= 0 && !(ac > 1));
		if(!ae) {
			throw new EdiException(202, "ThumbnailFormat must be set to 0 or 1");
		}
		thumbnailFormat = ac;
	}
	public int GetText() {
		int ac = 0;
		ac = thumbnailMode;
		return ac;
	}
	public void SetThumbnailMode(int ac) {
		bool ae = false; ae = (ac >= 0 && !(ac > 2));
		if(!ae) {
			throw new EdiException(202, "ThumbnailMode must be set to 0, 1, or 2.");
		}
		thumbnailMode = ac;
	}
	public int GetThumbnailSize() {
		int ac = 0;
		ac = thumbnailSize;
		return ac;
	}
	public void SetThumbnailSize(int ac) {
		bool ae = false; ae = (ac >= 0 && !(ac > 8));
		if(!ae) {
			throw new EdiException(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
		}
		thumbnailSize = ac;
	}
	public override void ResetAll() {
		base.ResetAll();
		Reset();
	}
	/// <summary>
	/// Dispatches on the setting name. Where ac.l() holds, the current value is returned as text,
	/// with booleans as "True" or "False". Otherwise the value carried by ac is stored, going
	/// through the range-checking setters where one exists. The three Account entries only answer
	/// the l() case, and any other call for them falls through the chain.
	/// </summary>
	protected internal override string ResolveSetting(ChannelRequest ac) {
		string ae = "";
		if(ac.u("AccountHomeNamespace") && ac.l()) {
			ae = accountPaths.u();
		} else if(ac.u("AccountHomePath") && ac.l()) {
			ae = accountPaths.y();
		} else if(ac.u("AccountRootNamespace") && ac.l()) {
			ae = accountPaths.C();
		} else if(ac.u("AllowCopySharedFolders")) {
			if(ac.l()) {
				ae = (this.allowCopySharedFolders ? "True" : "False");
			} else {
				this.allowCopySharedFolders = ac.G();
			}
		} else if(ac.u("AllowFolderDownloads")) {
			if(ac.l()) {
				ae = (allowFolderDownloads ? "True" : "False");
			} else {
				allowFolderDownloads = ac.G();
			}
		} else if(ac.u("AllowOwnershipTransfers")) {
			if(ac.l()) {
				ae = (allowOwnershipTransfers ? "True" : "False");
			} else {
				allowOwnershipTransfers = ac.G();
			}
		} else if(ac.u("ClientModifiedTime")) {
			if(ac.l()) {
				ae = clientModifiedTime.w();
			} else {
				clientModifiedTime.B(ac.i());
			}
		} else if(ac.u("CreateLinkExpiration")) {
			if(ac.l()) {
				ae = createLinkExpiration.w();
			} else {
				createLinkExpiration.B(ac.i());
			}
		} else if(ac.u("CreateLinkPassword")) {
			if(ac.l()) {
				ae = createLinkPassword.w();
			} else {
				createLinkPassword.B(ac.i());
			}
		} else if(ac.u("CreateLinkVisibility")) {
			if(ac.l()) {
				ae = GetParentName().ToString();
			} else {
				SetCreateLinkVisibility(ac.a());
			}
		} else if(ac.u("DateFormat")) {
			if(ac.l()) {
				ae = this.dateFormat.w();
			} else {
				this.dateFormat.B(ac.i());
			}
		} else if(ac.u("IfRevision")) {
			if(ac.l()) {
				ae = GetRevisionId();
			} else {
				SetRevisionId(ac.i());
			}
		} else if(ac.u("IncludeDeleted")) {
			if(ac.l()) {
				ae = (includeDeleted ? "True" : "False");
			} else {
				includeDeleted = ac.G();
			}
		} else if(ac.u("IncludeMounted")) {
			if(ac.l()) {
				ae = (includeMounted ? "True" : "False");
			} else {
				includeMounted = ac.G();
			}
		} else if(ac.u("ListRevisionsMode")) {
			if(ac.l()) {
				ae = GetListRevisionsMode().ToString();
			} else {
				SetListRevisionsMode(ac.a());
			}
		} else if(ac.u("MaxResults")) {
			if(ac.l()) {
				ae = GetMaxResults().ToString();
			} else {
				SetMaxResults(ac.a());
			}
		} else if(ac.u("MaxRevisionResults")) {
			if(ac.l()) {
				ae = GetMaxRevisionResults().ToString();
			} else {
				SetMaxRevisionResults(ac.a());
			}
		} else if(ac.u("MaxSearchResults")) {
			if(ac.l()) {
				ae = GetSubTree().ToString();
			} else {
				SetMaxSearchResults(ac.a());
			}
		} else if(ac.u("MuteFileUploads")) {
			if(ac.l()) {
				ae = (muteFileUploads ? "True" : "False");
			} else {
				muteFileUploads = ac.G();
			}
		} else if(ac.u("PermanentlyDelete")) {
			if(ac.l()) {
				ae = (permanentlyDelete ? "True" : "False");
			} else {
				permanentlyDelete = ac.G();
			}
		} else if(ac.u("RecurseSubfolders")) {
			if(ac.l()) {
				ae = (recurseSubfolders ? "True" : "False");
			} else {
				recurseSubfolders = ac.G();
			}
		} else if(ac.u("RenameIfExists")) {
			if(ac.l()) {
				ae = (GetRenameIfExists() ? "True" : "False");
			} else {
				SetRenameIfExists(ac.G());
			}
		} else if(ac.u("ThumbnailFormat")) {
			if(ac.l()) {
				ae = GetThumbnailFormat().ToString();
			} else {
				SetThumbnailFormat(ac.a());
			}
		} else if(ac.u("ThumbnailMode")) {
			if(ac.l()) {
				ae = GetText().ToString();
			} else {
				SetThumbnailMode(ac.a());
			}
		} else if(ac.u("ThumbnailSize")) {
			if(ac.l()) {
				ae = GetThumbnailSize().ToString();
			} else {
				SetThumbnailSize(ac.a());
			}
		} else if(authHandler != null && authHandler.e(ac)) {
			ae = authHandler.X(ac);
		} else {
			if(ac.u("LogLevel") && !ac.l()) {
				authHandler.X(ac);
			}
			ae = base.ResolveSetting(ac);
		}
		return ae;
	}
	/// <summary>
	/// The source may be a path or a bare id, but not an id followed by a path. The target accepts
	/// a bare id only when renameIfExists is set. Returns the id from the copy reply's metadata.
	/// </summary>
	public string CopyResource(string ac, string ae) {
		string ag = null;
		TextBuilder ai = new TextBuilder();
		TextBuilder aj = new TextBuilder();
		ValidateResource("FromResource", ac, true, false, true, false, false, ai);
		ValidateResource("ToResourcePath", ae, true, true, renameIfExists, false, false, aj);
		CopyOrMove(ai.w(), aj.w(), true);
		this.SetPathValue("/json/metadata/id");
		ag = base.GetText();
		return ag;
	}
	public string CreateFolder(string ac) {
		string ae = "";
		TextBuilder ag = new TextBuilder();
		// ResolveIdPath turns an id-prefixed path into a real path before it is written into the
		// request.
		ValidateResource("NewFolderPath", ac, true, true, false, false, false, ag);
		ResolveIdPath(ag);
		ResetWriter();
		writer.rM();
		this.WriteNamedString("path", ag.w());
		this.WriteBool("autorename", renameIfExists);
		writer.rx();
		S("https://api.dropboxapi.com/2/files/create_folder_v2", 2, writer.r());
		this.SetPathValue("/json/metadata/id");
		ae = base.GetText();
		return ae;
	}
	public void DeleteResource(string ac) {
		TextBuilder ae = new TextBuilder();
		ValidateResource("Resource", ac, true, true, true, false, false, ae);
		ResetWriter();
		writer.rM();
		this.WriteNamedString("path", ae.w());
		// Substring(4) drops the "rev:" prefix that SetRevisionId requires, so only the raw
		// revision is sent as parent_rev. The field is skipped when no revision beyond the prefix
		// is held.
		WriteConditionalString("parent_rev", revisionId.H() > 4 ? revisionId.w().Substring(4) : "", 2);
		writer.rx();
		// permanentlyDelete picks the permanent-delete endpoint instead of delete_v2. The JSON
		// body is the same for both.
		S((permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2"), 2, writer.r());
	}
	/// <summary>
	/// Looks up metadata for the resource, from the cached listing when possible and by a
	/// get_metadata call otherwise. Folders go to download_zip and need allowFolderDownloads, or
	/// error 607 is thrown. Files with a non-empty ag.p() use the export endpoint when downloadType
	/// is 0.
	/// </summary>
	public void DownloadResource(string ac) {
		TextBuilder ae = new TextBuilder();
		ValidateResource("Resource", ac, true, true, true, true, false, ae);
		FileMetadata ag = new FileMetadata();
		GetMetadata(ae.w(), ag);
		bool ai = false; ai = ag.S() == 1;
		if(ai && !allowFolderDownloads) {
			throw new EdiException(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
		}
		bool aj = ((!ai && ((EmptyBytes)this).V(ag.p()) > 0));
		ResetWriter();
		writer.rM();
		this.WriteNamedString("path", ae.w());
		// Thumbnail format, mode and size are written only for a non-folder with downloadType 1.
		// ae is reused as scratch text for each name.
		bool aq = ((ai || !(this.downloadType == 1)));
		if(!aq) {
			ThumbnailFormatName(thumbnailFormat, ae);
			this.WriteNamedString("format", ae.w());
			ThumbnailModeName(thumbnailMode, ae);
			this.WriteNamedString("mode", ae.w());
			ThumbnailSizeName(thumbnailSize, ae);
			this.WriteNamedString("size", ae.w());
		}
		writer.rx();
		DG("arg", writer.r());
		aq = !ai;
		if(!aq) {
			DownloadContent("https://content.dropboxapi.com/2/files/download_zip", false);
		} else {
			// For an export, when the base.J and base.I condition holds, "." plus ag.p() is
			// appended to base.J unless the suffix comparison already finds it, and the result is
			// passed to EW.
			aq = !(aj && base.J.X() > 0 && base.I == null);
			if(!aq) {
				TextBuilder al = new TextBuilder();
				TextBuilder an = new TextBuilder();
				al.B(".");
				al.G(ag.p());
				al.r();
				an.B(base.J.y());
				an.r();
				aq = an.GC(al.w());
				if(!aq) {
					base.J.k(".");
					base.J.k(ag.p());
					EW(base.J);
				}
			}
			switch(downloadType) {
				case 0:
					// The second argument is true only for plain downloads and false for exports.
					DownloadContent((aj ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download"), !aj);
					break;
				case 1:
					DownloadContent("https://content.dropboxapi.com/2/files/get_thumbnail", false);
					break;
				case 2:
					DownloadContent("https://content.dropboxapi.com/2/files/get_preview", false);
					break;
			}
		}
	}
	/// <summary>
	/// An empty folder value is accepted here, unlike the other operations, so the root can be
	/// listed. Mode 1 lets a held listFolderCursor continue the listing.
	/// </summary>
	public void ListFolder(string ac) {
		TextBuilder ae = new TextBuilder();
		ValidateResource("FolderResource", ac, true, true, true, false, true, ae);
		ListResources(1, ae.w(), "");
	}
	public void MoveResource(string ac, string ae) {
		TextBuilder ag = new TextBuilder();
		TextBuilder ai = new TextBuilder();
		ValidateResource("FromResource", ac, true, false, true, false, false, ag);
		ValidateResource("ToResourcePath", ae, true, true, renameIfExists, false, false, ai);
		CopyOrMove(ag.w(), ai.w(), false);
	}
	/// <summary>
	/// Picks the upload mode. A held revision gives "update". With no revision, "add" is used when
	/// renameIfExists is set or eej is false, and "overwrite" is used otherwise. Example: no
	/// revision, renameIfExists false and eej true gives "overwrite". A bare id target is accepted
	/// only for update and overwrite.
	/// </summary>
	public string UploadFile(string ac) {
		string ae = "";
		TextBuilder ag = new TextBuilder();
		bool ai = revisionId.H() <= 0;
		if(!ai) {
			ag.B("update");
		} else {
			ai = renameIfExists || !eej;
			if(!ai) {
				ag.B("overwrite");
			} else {
				ag.B("add");
			}
		}
		TextBuilder aj = new TextBuilder();
		ValidateResource("NewFileResource", ac, true, true, !ag.GJ("add"), false, false, aj);
		this.UploadResource(aj.w(), ag.w());
		this.SetPathValue("/json/id");
		ae = base.GetText();
		return ae;
	}
	/// <summary>
	/// Builds the upload argument JSON into ai. For a session finish (positive length and een set),
	/// the body is wrapped as a cursor object holding session_id and offset, followed by an open
	/// commit object. That object is closed by the extra rx below, so the two conditions must stay
	/// identical.
	/// </summary>
	private void BuildUploadArg(string ac, string ae, long ag, TextBuilder ai) {
		ResetWriter();
		writer.rM();
		bool aj = ((ag <= 0L || !een));
		if(!aj) {
			aj = !(uploadSessionId.H() == 0);
			if(!aj) {
				throw new EdiException(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
			}
			writer.Tw("cursor");
			writer.rM();
			this.WriteNamedString("session_id", uploadSessionId.w());
			WriteLong("offset", ag);
			writer.rx();
			writer.Tw("commit");
			writer.rM();
		}
		this.WriteNamedString("path", ac);
		aj = !(((EmptyBytes)this).y(ae, "update") == 0);
		// Update mode is written as an object holding the tag and the revision without its prefix.
		// Other modes are written as a plain string.
		if(!aj) {
			writer.Tw("mode");
			writer.rM();
			this.WriteNamedString(".tag", ae);
			this.WriteNamedString("update", revisionId.w().Substring(4));
			writer.rx();
		} else {
			this.WriteNamedString("mode", ae);
		}
		this.WriteBool("autorename", renameIfExists);
		// Converts the user's date text from dateFormat to the ISO form the API expects. If either
		// is empty, FormatDate passes the text through unchanged.
		WriteConditionalString("client_modified", FormatDate(clientModifiedTime.w(), this.dateFormat.w(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
		this.WriteBool("mute", muteFileUploads);
		writer.rx();
		aj = ((ag <= 0L || !een));
		if(!aj) {
			writer.rx();
		}
		ai.B(writer.r());
	}
	/// <summary>
	/// ac is the parameter name used in errors, and ae is the raw value. ag allows a plain path.
	/// ai, aj and al accept an id followed by a path, a bare id and a revision, and these are
	/// copied through unchanged. an accepts empty. The accepted form is written to aq, and error
	/// 604 is thrown otherwise.
	/// </summary>
	private void ValidateResource(string ac, string ae, bool ag, bool ai, bool aj, bool al, bool an, TextBuilder aq) {
		TextBuilder ar = new TextBuilder();
		ar.B(ae);
		bool au = (ar.H() <= 0 || !(ar.GK(ar.H() - 1) == '/'));
		if(!au) {
			ar.a(0, ar.H() - 1);
		}
		// ax is false when one of the enabled special forms matches. Example: with ai set, a value
		// IsIdWithPath accepts is copied as is. A plain value such as "docs/" loses its trailing
		// '/', gets a leading '/' and must then pass IsValidPath.
		bool ax = (((!an || ar.H() != 0)) && ((!ai || !IsIdWithPath(ar.w()))) && ((!aj || !IsIdOnly(ar.w()))) && ((!al || !IsRevision(ar.w()))));
		au = ax;
		if(!au) {
			aq.B(ar.w());
		} else {
			au = (!ag || !(ar.H() > 0));
			if(!au) {
				au = ar.GK(0) == '/';
				if(!au) {
					aq.B("/");
				}
				aq.G(ar.w());
				au = IsValidPath(aq.w());
				if(au) {
					return;
				}
				aq.a();
			}
			string ba = "Invalid value \"%s\" provided for the '%s' parameter.";
			object[] av = new object[] { ae, ac };
			ar.G(ba, av);
			throw new EdiException(604, ar.w());
		}
	}
	/// <summary>
	/// ag true means copy_v2 with the allow_shared_folder flag. False means move_v2 with
	/// allow_ownership_transfer.
	/// </summary>
	private void CopyOrMove(string ac, string ae, bool ag) {
		ResetWriter();
		writer.rM();
		this.WriteNamedString("from_path", ac);
		this.WriteNamedString("to_path", ae);
		this.WriteBool("autorename", renameIfExists);
		this.WriteBool((ag ? "allow_shared_folder" : "allow_ownership_transfer"), (ag ? this.allowCopySharedFolders : allowOwnershipTransfers));
		writer.rx();
		S((ag ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2"), 2, writer.r());
	}
	/// <summary>
	/// The value from cR() is saved in ai and handed back to Ef in finally, so the Range line added
	/// for a resumed download (base.A &gt; 0) applies to this request only. Example: base.A = 1024
	/// adds "Range: bytes=1024-". The line is joined with CRLF after any existing text.
	/// </summary>
	private void DownloadContent(string ac, bool ae) {
		TextBuilder ag = new TextBuilder();
		TextBuilder ai = new TextBuilder();
		try {
			Ra(ae);
			ai.B(cR());
			bool aj = base.A > 0L;
			if(!aj) {
			} else {
				ag.B(cR());
				aj = !(ag.H() > 0 && !ag.GC("\r\n"));
				if(!aj) {
					ag.G("\r\n");
				}
				ag.G("Range: bytes=");
				ag.a(base.A);
				ag.G("-\r\n");
				Ef(ag.w());
			}
			hideContentType = true;
			RB(ae);
			this.xO(ac, 2, "", false);
		} finally {
			Ef(ai.w());
			hR();
		}
		j(content, ae);
	}
	/// <summary>
	/// Returns null for a key where V gives 0. Otherwise it returns the first cached entry for
	/// which any of the three comparisons against the entry's fields yields 0, or null when none
	/// does.
	/// </summary>
	private FileMetadata FindCachedEntry(string ac) {
		FileMetadata ae = null;
		FileMetadata ag = null;
		bool ai = !(((EmptyBytes)this).V(ac) == 0);
		if(!ai) {
		} else {
			int aj = 0;
			while(aj < entries.Count) {
				ag = (FileMetadata)entries[aj];
				ai = ((EmptyBytes)this).y(ac, ag.e()) != 0 && ((EmptyBytes)this).e(ac, ag.B()) != 0 && ((EmptyBytes)this).y(ac, ag.i()) != 0;
				if(!ai) {
					ae = ag;
					break;
				}
				aj++;
			}
		}
		return ae;
	}
	/// <summary>
	/// On a cache hit the cached values are copied into ae with Pu, so the caller's object is
	/// filled either way.
	/// </summary>
	private void GetMetadata(string ac, FileMetadata ae) {
		FileMetadata ag = null;
		ag = FindCachedEntry(ac);
		bool ai = !(ag == null);
		if(!ai) {
			FetchMetadata(ac, ae);
		} else {
			ae.Pu(ag);
		}
	}
	/// <summary>
	/// If any of the three strings gives V of 0, the input is returned unchanged. Uploads convert
	/// from dateFormat to ISO, while ParseMetadata converts ISO to dateFormat, so with no
	/// dateFormat set dates stay as the server sent them.
	/// </summary>
	private string FormatDate(string ac, string ae, string ag) {
		string ai = null;
		bool aj = ((((EmptyBytes)this).V(ac) == 0)) || ((((EmptyBytes)this).V(ae) == 0)) || ((((EmptyBytes)this).V(ag) == 0));
		if(!aj) {
			MessageOriginator al = null;
			al = new MessageOriginator(ac, ae);
			ai = al.o(ag);
		} else {
			ai = ac;
		}
		return ai;
	}
	/// <summary>
	/// Only 1 ("path") and 2 ("id") are valid here. ListResources resolves mode 0 to one of them
	/// before calling, and any other value throws 508.
	/// </summary>
	private void RevisionsModeName(int ac, TextBuilder ae) {
		bool ag = !(ac == 1);
		if(!ag) {
			ae.B("path");
		} else {
			ag = !(ac == 2);
			if(!ag) {
				ae.B("id");
			} else {
				throw new EdiException(508, "Invalid list revisions mode.");
			}
		}
	}
	/// <summary>
	/// 1 maps to "deleted" and every other value to "active", so the default 0 searches active
	/// files.
	/// </summary>
	private void FileStatusName(int ac, TextBuilder ae) {
		bool ag = !(ac == 1);
		if(!ag) {
			ae.B("deleted");
		} else {
			ae.B("active");
		}
	}
	/// <summary>
	/// Unlike GetMetadata this always calls the server. The reply root "/json" is parsed as one
	/// metadata object.
	/// </summary>
	protected internal void FetchMetadata(string ac, FileMetadata ae) {
		ResetWriter();
		writer.rM();
		this.WriteNamedString("path", ac);
		this.WriteBool("include_deleted", includeDeleted);
		writer.rx();
		S("https://api.dropboxapi.com/2/files/get_metadata", 2, writer.r());
		ParseMetadata("/json", ae);
	}
	/// <summary>
	/// 1 gives png and any other value gives jpeg.
	/// </summary>
	private void ThumbnailFormatName(int ac, TextBuilder ae) {
		bool ag = !(ac == 1);
		if(!ag) {
			ae.B("png");
		} else {
			ae.B("jpeg");
		}
	}
	private void ThumbnailModeName(int ac, TextBuilder ae) {
		int ag = ac;
		switch(ag) {
		case 1:;
			ae.B("bestfit");
			break;
		case 2:;
			ae.B("fitone_bestfit");
			break;
		default:;
			ae.B("strict");
			break;
		}
	}
	/// <summary>
	/// Values not listed fall to the default, so size 1 gives w64h64. Example: 4 gives w480h320.
	/// </summary>
	private void ThumbnailSizeName(int ac, TextBuilder ae) {
		int ag = ac;
		switch(ag) {
		case 0:;
			ae.B("w32h32");
			break;
		case 2:;
			ae.B("w128h128");
			break;
		case 3:;
			ae.B("w256h256");
			break;
		case 4:;
			ae.B("w480h320");
			break;
		case 5:;
			ae.B("w640h480");
			break;
		case 6:;
			ae.B("w960h640");
			break;
		case 7:;
			ae.B("w1024h768");
			break;
		case 8:;
			ae.B("w2048h1536");
			break;
		default:;
			ae.B("w64h64");
			break;
		}
	}
	/// <summary>
	/// A value with V of 0 counts as valid. Otherwise V must exceed 1, the G check against "/" must
	/// return 0, and a value containing "id:" is always rejected, which keeps ids out of plain
	/// paths.
	/// </summary>
	private bool IsValidPath(string ac) {
		bool ae = false;
		int ag = ((EmptyBytes)this).V(ac);
		int aj = ag == 0 || ag > 1 && this.G("/", ac, 1) == 0 && !ac.Contains("id:") ? 1 : 0;
		ae = aj != 0;
		return ae;
	}
	private bool IsIdWithPath(string ac) {
		bool ae = false;
		// IndexOf('/', 4) returns -1 when there is no slash, and -1 is less than 4, so a bare id
		// fails this test and only an id followed by '/' passes.
		int ag = ((EmptyBytes)this).V(ac) > 6 && this.G("id:", ac, 3) == 0 && !(ac.IndexOf('/', 4) < 4) ? 1 : 0;
		ae = ag != 0;
		return ae;
	}
	private bool IsIdOnly(string ac) {
		bool ae = false;
		// A bare id must contain no '/' anywhere. This keeps it disjoint from IsIdWithPath.
		int ag = ((EmptyBytes)this).V(ac) > 3 && this.G("id:", ac, 3) == 0 && ac.IndexOf('/') == -1 ? 1 : 0;
		ae = ag != 0;
		return ae;
	}
	private bool IsRevision(string ac) {
		bool ae = false;
		int ag = ((EmptyBytes)this).V(ac) > 4 && this.G("rev:", ac, 4) == 0 ? 1 : 0;
		ae = ag != 0;
		return ae;
	}
	/// <summary>
	/// ac selects the call: 0 and 1 list_folder, 2 list_revisions, 3 search_v2. When a cursor is
	/// held, only the cursor is sent to the matching continue endpoint and al marks the call as a
	/// continuation.
	/// </summary>
	private void ListResources(int ac, string ae, string ag) {
		TextBuilder ai = new TextBuilder();
		TextBuilder aj = new TextBuilder();
		bool al = false;
		bool aq;
		ResetWriter();
		writer.rM();
		switch(ac) {
			case 0:
			case 1:;
				TextBuilder an = new TextBuilder();
				aq = ac == 1;
				if(!aq) {
					al = folderId.H() > 0;
					an.Gr((al ? folderId : folderPath));
				} else {
					al = listFolderCursor.H() > 0;
					an.Gr(listFolderCursor);
				}
				ai.B("https://api.dropboxapi.com/2/files/list_folder");
				aq = an.H() > 0;
				if(!aq) {
					this.WriteNamedString("path", ae);
					this.WriteBool("recursive", recurseSubfolders);
					this.WriteBool("include_deleted", includeDeleted);
					this.WriteBool("include_mounted_folders", includeMounted);
					aq = maxResults > 0;
					if(!aq) {
					} else {
						WriteInt("limit", maxResults);
					}
				} else {
					ai.G("/continue");
					this.WriteNamedString("cursor", an.w());
				}
				break;
			case 2:;
				// Mode 0 means automatic: a bare id lists by "id" (2), and anything else lists by
				// "path" (1).
				int ar = listRevisionsMode != 0 ? listRevisionsMode : (IsIdOnly(ae) ? 2 : 1);
				ai.B("https://api.dropboxapi.com/2/files/list_revisions");
				RevisionsModeName(ar, aj);
				this.WriteNamedString("path", ae);
				this.WriteNamedString("mode", aj.w());
				aq = maxRevisionResults > 0;
				if(!aq) {
				} else {
					WriteInt("limit", maxRevisionResults);
				}
				break;
			case 3:;
				aq = searchCursor.H() > 0;
				if(!aq) {
					StringList au = new StringList();
					ai.B("https://api.dropboxapi.com/2/files/search_v2");
					this.WriteNamedString("query", ag);
					writer.Tw("options");
					writer.rM();
					WriteConditionalString("path", ae, 2);
					FileStatusName(searchFileStatus, aj);
					this.WriteNamedString("file_status", aj.w());
					this.WriteBool("filename_only", searchFilenameOnly);
					// Categories and extensions are split on commas into au, which is reused for
					// both lists.
					this.B(searchFileCategories.w(), ",", au);
					WriteOptional("file_categories", au, 2);
					this.B(this.searchFileExtensions.w(), ",", au);
					WriteOptional("file_extensions", au, 2);
					aq = maxSearchResults > 0;
					if(!aq) {
					} else {
						WriteInt("max_results", maxSearchResults);
					}
					writer.rx();
				} else {
					al = true;
					ai.B("https://api.dropboxapi.com/2/files/search/continue_v2");
					this.WriteNamedString("cursor", searchCursor.w());
				}
				break;
		}
		writer.rx();
		S(ai.w(), 2, writer.r());
		// Pages are appended only when eeb is set, the mode matches the previous call and this
		// call continued a cursor. Any other listing starts entries empty.
		aq = eeb && lastListMode == ac && al;
		if(!aq) {
			entries.Clear();
		}
		ParseEntries();
		aq = ac == 2;
		if(!aq) {
			// A cursor is kept only while has_more is true and a cursor is present, so a finished
			// listing clears it and the next call starts over. Revisions (mode 2) store no cursor.
			bool av = HasName("/json/has_more") && IsTrue();
			switch(ac) {
				case 0:;
					SetFolderId(av && HasName("/json/cursor") ? base.GetText() : "");
					SetFolderPath(!av && HasName("/json/cursor") ? base.GetText() : "");
					break;
				case 1:;
					SetListFolderCursor(av && HasName("/json/cursor") ? base.GetText() : "");
					break;
				case 3:;
					SetSearchCursor(av && HasName("/json/cursor") ? base.GetText() : "");
					break;
			}
		}
		lastListMode = ac;
	}
	/// <summary>
	/// Search replies nest each item at matches/[n]/metadata/metadata, and other replies at
	/// entries/[n]. The indexes are 1-based. A top-level is_deleted true marks every entry deleted.
	/// Each entry is cached and also reported through WriteWide.
	/// </summary>
	private void ParseEntries() {
		TextBuilder ac = new TextBuilder();
		bool ae = HasName("/json/is_deleted") && IsTrue();
		bool ag = HasName("/json/matches");
		if(!ag) {
			this.SetPathValue("/json/entries");
		}
		int ai = GetChildCount(), aj = 1;
		for(; aj <= ai; aj++) { 
			FileMetadata al = new FileMetadata();
			ac.G((ag ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]"), new object[] { aj });
			ParseMetadata(ac.w(), al);
			bool an = !(ae);
			if(!an) {
				al.V(true);
			}
			entries.Add(al);
			WriteWide(al.e(), al.u(), al.B(), al.S(), al.H(), al.k(), al.N(), al.i(), al.y(), al.G());
		}
	}
	/// <summary>
	/// ai stays true unless the .tag comparison with "folder" matches, and Pt receives 0 for files
	/// and 1 for folders. The remaining fields are read only when ae.G() is false.
	/// </summary>
	private void ParseMetadata(string ac, FileMetadata ae) {
		TextBuilder ag = new TextBuilder();
		bool ai = true;
		bool aj = !HasJoinedName(ac, "/.tag");
		if(!aj) {
			ag.B(base.GetText());
			ae.V(ag.GJ("deleted"));
			ai = !ag.GJ("folder");
		}
		ae.Pt((ai ? 0 : 1));
		aj = !HasJoinedName(ac, "/name");
		if(!aj) {
			ae.a(base.GetText());
		}
		aj = !HasJoinedName(ac, "/path_lower");
		if(!aj) {
			ae.Pk(base.GetText());
		}
		aj = !ae.G();
		if(!aj) {
		} else {
			aj = !HasJoinedName(ac, "/id");
			if(!aj) {
				ae.u(base.GetText());
			}
			// Sharing level defaults to 0. traverse_only (2) and no_access (3) are checked only
			// for folders, and read_only (1) is checked only when neither applied.
			ae.k(0);
			aj = !HasJoinedName(ac, "/sharing_info");
			if(!aj) {
				aj = !(ai || !HasJoinedName(ac, "/sharing_info/traverse_only") || !IsTrue());
				if(!aj) {
					ae.k(2);
				} else {
					aj = !(ai || !HasJoinedName(ac, "/sharing_info/no_access") || !IsTrue());
					if(!aj) {
						ae.k(3);
					} else {
						aj = !(HasJoinedName(ac, "/sharing_info/read_only") && IsTrue());
						if(!aj) {
							ae.k(1);
						}
					}
				}
				aj = (ai || !HasJoinedName(ac, "/sharing_info/shared_folder_id"));
				if(!aj) {
					ae.PV(base.GetText());
				}
				aj = !HasJoinedName(ac, "/sharing_info/parent_shared_folder_id");
				if(!aj) {
					ae.z(base.GetText());
				}
			}
			// File-only fields follow. Dates are converted into dateFormat.
			aj = !ai;
			if(!aj) {
				aj = !HasJoinedName(ac, "/client_modified");
				if(!aj) {
					ae.e(FormatDate(base.GetText(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.w()));
				}
				aj = !HasJoinedName(ac, "/export_info/export_as");
				if(!aj) {
					ae.r(base.GetText());
				}
				aj = !HasJoinedName(ac, "/content_hash");
				if(!aj) {
					ae.t(base.GetText());
				}
				aj = !HasJoinedName(ac, "/server_modified");
				if(!aj) {
					ae.B(FormatDate(base.GetText(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.w()));
				}
				aj = !HasJoinedName(ac, "/rev");
				if(!aj) {
					// The revision is stored with the "rev:" prefix, so it can be passed straight
					// back to SetRevisionId. An empty rev value is dropped.
					ag.B("rev:");
					ag.G(base.GetText());
					aj = !(ag.H() > 4);
					if(!aj) {
						ae.Pe(ag.w());
					}
				}
				aj = !HasJoinedName(ac, "/size");
				if(!aj) {
					ae.Pr(ParseLong());
				}
			}
		}
	}
	/// <summary>
	/// For an id followed by a path, the part cut at the '/' found by GM is looked up with
	/// FetchMetadata and replaced in ac by the metadata's B() value. This turns the whole text into
	/// a plain path.
	/// </summary>
	private void ResolveIdPath(TextBuilder ac) {
		bool ae = false; ae = IsIdWithPath(ac.w());
		if(!ae) {
		} else {
			TextBuilder ag = new TextBuilder();
			FileMetadata ai = new FileMetadata();
			ag.B(ac.w());
			ag.a(0, ag.GM('/'));
			FetchMetadata(ag.w(), ai);
			ac.l(ag.w(), ai.B());
		}
	}
	private void UploadResource(string ac, string ae) {
		// Resuming (een set and base.A > 0) needs a known session id, or 609 is thrown before any
		// request is made.
		bool ag = !((een && base.A > 0L && uploadSessionId.H() == 0));
		if(!ag) {
			throw new EdiException(609, "UploadSessionId must be set before attempting to resume an upload.");
		}
		hc();
		TextBuilder ai = new TextBuilder();
		bool aj = false;
		long al = Rg(content);
		// When the content size is not positive and eep is null, or hT() holds, the content is
		// first staged through Rx and JZ and the size is re-measured. aj records this so finally
		// passes the staged name to RM.
		bool an = !((al <= 0L && eep == null || !hT()));
		if(!an) {
			Rx(ai);
			JZ(ai.w(), true, content, eep);
			aj = true;
			al = Re(ai.w());
		}
		TextBuilder aq = new TextBuilder();
		TextBuilder ar = new TextBuilder();
		// The content type, header value and QV() setting are saved here and restored in finally,
		// so the octet-stream type and eer only last for this upload.
		int au = QV();
		try {
			aq.B(cn());
			ar.B(cR());
			RJ();
			Es("application/octet-stream");
			eer = true;
			TextBuilder av = new TextBuilder();
			an = ((al <= 0L || !een));
			// Session path: the chunks are sent by G, which reaches UploadChunk, and then
			// upload_session/finish commits them with the argument built from the total length.
			// The session id is cleared after a successful finish.
			if(!an) {
				Qp(0);
				G(al, content, ai.w());
				BuildUploadArg(ac, ae, al, av);
				DG("arg", av.w());
				S("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
				uploadSessionId.a();
			} else {
				BuildUploadArg(ac, ae, al, av);
				DG("arg", av.w());
				this.UploadSingle(al, ai.w());
			}
		} finally {
			aj = !(aj);
			if(!aj) {
				RM(ai.w());
			}
			Es(aq.w());
			Ef(ar.w());
			Qp(au);
			eer = false;
			ResetRequestFlags();
		}
	}
	/// <summary>
	/// RJ(ae) decides between posting the content bytes directly and calling S with an empty body.
	/// RO in finally runs on both paths.
	/// </summary>
	private void UploadSingle(long ac, string ae) {
		try {
			RF(ac);
			bool ag = RJ(ae);
			bool ai = !ag;
			if(!ai) {
				PostRequest("https://content.dropboxapi.com/2/files/upload", 2, content.w(), content.D(), true);
			} else {
				S("https://content.dropboxapi.com/2/files/upload", 2, "");
			}
		} finally {
			RO();
		}
	}
	/// <summary>
	/// The first chunk, with no session id, calls upload_session/start, and the reply must carry
	/// session_id or 600 is thrown. Later chunks send the session id and base.A as the offset to
	/// append_v2. Example: two 4 MB chunks are sent at offsets 0 and 4 MB, since base.A grows by
	/// each chunk's size.
	/// </summary>
	protected internal override void UploadChunk(FileContent ac, long ae) {
		bool ag = uploadSessionId.H() == 0;
		bool aj = ag;
		if(!aj) {
			TextBuilder ai = new TextBuilder();
			ai.G("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.w(), base.A });
			DG("arg", ai.w());
		}
		PostRequest((ag ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2"), 2, ac.w(), ac.D(), ag);
		aj = !(ag);
		if(!aj) {
			aj = HasName("/json/session_id");
			if(!aj) {
				throw new EdiException(600, "Failed to create upload session.");
			}
			uploadSessionId.B(base.GetText());
		}
		base.A += ac.D();
	}
	/// <summary>
	/// Works only when appendQueryParameters is set. It collects extraParameters and the URL's own
	/// query pairs through DG, cuts the query off, and rebuilds it from this.O, using '?' before
	/// the first pair and '&amp;' before the rest.
	/// </summary>
	private void BuildUrl(string ac, TextBuilder ae) {
		ae.B(ac);
		ae.u();
		bool aj = ((!appendQueryParameters));
		if(!aj) {
			int al = 0;
			while(al < extraParameters.Count) {
				QueryParameter an = (QueryParameter)extraParameters[al];
				DG(an.t(), an.F());
				al++;
			}
			int aq = ae.GM('?');
			aj = !(aq > -1);
			if(!aj) {
				StringList ar = new StringList();
				this.B(ae.GB(aq + 1), "&", ar);
				ae.a(0, aq);
				TextBuilder au = new TextBuilder();
				TextBuilder av = new TextBuilder();
				al = 0;
				while(al < ar.w()) {
					au.B(ar.X(al));
					int aw = au.GM('=');
					// A pair with text on both sides of '=' is split. A pair whose '=' comes first
					// is dropped. A pair with no '=' or a trailing one is passed whole as the name
					// with an empty value.
					aj = !(aw >= 0 && aw < au.H() - 1);
					if(!aj) {
						if(aw > 0) {
							av.B(au.GB(aw + 1));
							au.a(0, aw);
							DG(au.w(), av.w());
						}
					} else {
						av.a();
						DG(au.w(), av.w());
					}
					al++;
				}
			}
			al = 0;
			while(al < this.O.Count) {
				QueryParameter ax = (QueryParameter)this.O[al];
				ae.w((al > 0 ? '&' : '?'));
				ae.Go(ax.t());
				ae.w('=');
				ae.Go(ax.F());
				al++;
			}
		}
	}
	/// <summary>
	/// A negative length means the whole array is sent. When the auth handler is active, the token
	/// is not hidden and no explicit token is held, the handler first refreshes if e() asks for it
	/// and then supplies the token.
	/// </summary>
	protected internal override void PostRequest(string ac, int ae, byte[] ag, int ai, bool aj) {
		bool al = ai >= 0;
		if(!al) {
			ai = ag.Length;
		}
		al = (!authHandler.a() || hideAccessToken || accessToken.H() != 0);
		if(!al) {
			bool an = !authHandler.e();
			if(!an) {
				authHandler.y(false);
			}
			base.SetAccessToken(authHandler.F());
		}
		TextBuilder aq = new TextBuilder();
		TextBuilder ar = new TextBuilder();
		TextBuilder au = new TextBuilder();
		bool av;
		try {
			// The hide flags blank the token or content type for this request only. The saved
			// values are restored in finally, and ResetRequestFlags then clears the flags, so each
			// flag covers one request.
			av = !hideAccessToken;
			if(!av) {
				ar.B(base.GetAccessToken());
				base.SetAccessToken("");
			}
			av = !hideContentType;
			if(!av) {
				au.B(cn());
				Es("");
			}
			BuildUrl(ac, aq);
			eW(aq.w());
			S(ag, 0, ai);
			w(ae, aj);
		} finally {
			av = ar.H() <= 0;
			if(!av) {
				base.SetAccessToken(ar.w());
			}
			av = au.H() <= 0;
			if(!av) {
				Es(au.w());
			}
			av = eer;
			if(!av) {
				RJ();
			}
			RY();
			ResetRequestFlags();
		}
	}
	protected internal override void ResetRequestFlags() {
		hideAccessToken = false;
		hideContentType = false;
		appendQueryParameters = false;
		base.ResetRequestFlags();
	}
	/// <summary>
	/// Always throws. The message uses error/.tag plus user_message, or error_summary when no
	/// user_message is present. Replies whose message mentions an invalid or expired access token
	/// give 603, and everything else gives 600. An unparsable body gets a fixed message.
	/// </summary>
	protected internal override void ThrowServerError(TextBuilder ac) {
		TextBuilder ae = new TextBuilder();
		ResetReader();
		try {
			reader.m(ac.w());
			reader.rr();
			reader.C("/json/error/.tag");
			ae.G("Server Error [%s]", new object[] { base.GetText() });
			bool ag = !(HasName("/json/user_message"));
			if(!ag) {
				ae.k(": %s", new object[] { base.GetText() });
			} else {
				ag = !HasName("/json/error_summary");
				if(!ag) {
					ae.k(": %s", new object[] { base.GetText() });
					ae.GT('.');
				}
			}
		} catch(System.Exception) {
			ae.B("Unable to parse the response error from the received data.");
		}
		bool ai = !ae.Ga("invalid_access_token") && !ae.Ga("expired_access_token");
		if(!ai) {
			throw new EdiException(603, ae.w());
		}
		throw new EdiException(600, ae.w());
	}
	/// <summary>
	/// Forwarded only when a row writer was supplied, and silently dropped otherwise. The two
	/// methods below work the same way.
	/// </summary>
	public override void ReportFlags(int ac, int ae, bool[] ag) {
		bool ai = false; ai = rowWriter == null;
		if(!ai) {
			rowWriter.ReportFlags(ac, ae, ag);
		}
	}
	public void WriteWide(string ac, string ae, string ag, int ai, string aj, long al, int an, string aq, string ar, bool au) {
		bool av = false; av = rowWriter == null;
		if(!av) {
			rowWriter.WriteWide(ac, ae, ag, ai, aj, al, an, aq, ar, au);
		}
	}
	public void WriteShort(string ac, string ae, string ag, string ai, int aj, int al, string an) {
		bool aq = false; aq = rowWriter == null;
		if(!aq) {
			rowWriter.WriteShort(ac, ae, ag, ai, aj, al, an);
		}
	}
}
}
