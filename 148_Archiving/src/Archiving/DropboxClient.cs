/*
 * Sends requests to the Dropbox HTTP API and parses the JSON replies, keeping every option and
 * paging cursor in fields of one client object. Each public operation first checks its path
 * arguments with NormalizeResource. It then writes a JSON body through the inherited
 * primaryWriter, posts it to an endpoint, and reads fields from the reply with MatchesPath and
 * GetCurrentText. Listing, search and shared-link calls fill the entries and sharedLinks lists
 * through ListItems, ParseEntries and ParseSharedLinks, and pass each parsed item to the event
 * sink given to the constructor. The cursor fields decide whether a call starts fresh or
 * continues, and each reply rewrites them. The skip flags last for a single request, because
 * SendRequestContent clears them in its finally block.
 */
using System;
using System.Data.OleDb;
using System.Threading;

namespace Archiving
{
/// <summary>
/// Every option is kept in a field, so ResolveXPathValue can read or set it by name and ResetState
/// can restore all of them at once.
/// </summary>
internal class DropboxClient : JsonXPathWriter, IClientEvents, IBlobRequestTarget, ISecureClient
{

	/// <summary>
	/// LoadAccountDetails fills this from two calls. ResolveXPathValue returns its home namespace,
	/// home path and root namespace values.
	/// </summary>
	private AccountInfo accountInfo= new AccountInfo();

	private bool allowCopySharedFolders;

	private bool allowFolderDownloads;

	private bool allowOwnershipTransfers;

	private ObjectList customHeaders= new ObjectList();

	/// <summary>
	/// Holds 0 to 2 through SetCreateLinkVisibility. CreateSharedLink turns it into text with
	/// FormatVisibility and, for value 2, requires createLinkPassword.
	/// </summary>
	private int createLinkVisibility;

	private ObjectList entries= new ObjectList();

	/// <summary>
	/// DownloadItem picks its endpoint from this value: 0 for download or export, 1 for
	/// get_thumbnail, 2 for get_preview.
	/// </summary>
	private int downloadType;

	private ObjectList sharedLinks= new ObjectList();

	private TextBuffer accessToken= new TextBuffer();

	/// <summary>
	/// ListItems mode 0 continues a folder listing from this cursor. SetFolderPath and
	/// SetListCursor keep it from being held together with changeMarker.
	/// </summary>
	private TextBuffer folderListMarker= new TextBuffer();

	private TextBuffer createLinkExpiration= new TextBuffer();

	private TextBuffer createLinkPassword= new TextBuffer();

	private TextBuffer dateFormat= new TextBuffer();

	private bool includeDeleted;

	private TextBuffer ifRevision= new TextBuffer();

	private bool includeMounted;

	private int listRevisionsMode;

	/// <summary>
	/// A value of -1 means no limit: the request builders write a limit only when the value is
	/// above 0. The same holds for maxRevisionResults and maxSearchResults.
	/// </summary>
	private int maxResults;

	private int maxRevisionResults;

	private int maxSearchResults;

	/// <summary>
	/// Set when a folder listing reports no further pages, or by GetLatestCursor. WaitForChanges
	/// requires it, and ListItems mode 0 continues from it when folderListMarker is empty.
	/// </summary>
	private TextBuffer changeMarker= new TextBuffer();

	private bool muteFileUploads;

	private bool permanentlyDelete;

	private bool recurseSubfolders;

	private bool renameIfExists;

	private ByteBuffer uploadContent= new ByteBuffer();

	/// <summary>
	/// Only ListFolderNext (ListItems mode 1) reads and rewrites this cursor.
	/// </summary>
	private TextBuffer folderCursor= new TextBuffer();

	private TextBuffer searchCategories= new TextBuffer();

	private TextBuffer searchExtensions= new TextBuffer();

	private int searchMode;

	private TextBuffer searchCursor= new TextBuffer();

	private bool searchFilenameOnly;

	private TextBuffer sharedLinksCursor= new TextBuffer();

	private int thumbnailFormat;

	private int thumbnailMode;

	private int thumbnailSize;

	/// <summary>
	/// Set by UploadSessionChunk when the start call returns a session, and cleared after
	/// upload_session/finish succeeds in Upload.
	/// </summary>
	private TextBuffer uploadSessionId= new TextBuffer();

	private AuthSession authSession= null;

	/// <summary>
	/// The three skip flags apply to the next request only. ClearRequestFlags resets them after
	/// each send, so callers set them right before the call they affect.
	/// </summary>
	private bool skipAuthorization;

	private bool skipContentType;

	private bool skipQueryParameters;

	/// <summary>
	/// Holds the ListItems mode of the previous listing, or -1 after ResetState. Entries are kept
	/// between calls only when the same mode continues from a cursor.
	/// </summary>
	private int lastListOperation;

	private TextBuffer clientModifiedTime= new TextBuffer();

	private IClientEvents eventSink= null;

	/// <summary>
	/// Stores ac as the event sink only when it implements IClientEvents; otherwise events are
	/// dropped.
	/// </summary>
	public DropboxClient(object ac, object ae): base(ac, ae)
	{
		if (ac is IClientEvents)
		{
			eventSink= (IClientEvents)ac;
		}
		authSession= new AuthSession(null, ae, this);
		// ResetState issues the same call again, so these authorize and token endpoints are also
		// restored on every ResetWriter.
		authSession.e("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
		ResetState();
	}

	/// <summary>
	/// Restores every option to its default. includeMounted starts true, and thumbnailSize starts
	/// at 1, which FormatThumbnailSize maps to w64h64 through its default branch.
	/// </summary>
	private void ResetState()
	{
		allowCopySharedFolders= false;
		allowFolderDownloads= false;
		allowOwnershipTransfers= false;
		createLinkVisibility= 0;
		downloadType= 0;
		skipAuthorization= false;
		skipContentType= false;
		skipQueryParameters= false;
		includeDeleted= false;
		includeMounted= true;
		lastListOperation= -1;
		listRevisionsMode= 0;
		maxResults= -1;
		maxRevisionResults= -1;
		maxSearchResults= -1;
		muteFileUploads= false;
		permanentlyDelete= false;
		recurseSubfolders= false;
		renameIfExists= false;
		searchMode= 0;
		searchFilenameOnly= false;
		thumbnailFormat= 0;
		this.thumbnailMode= 0;
		thumbnailSize= 1;
		dWo("application/json");
		accountInfo.zd();
		folderListMarker.D();
		createLinkExpiration.D();
		this.createLinkPassword.D();
		this.dateFormat.D();
		ifRevision.D();
		changeMarker.D();
		customHeaders.Clear();
		entries.Clear();
		this.uploadContent.dSm();
		folderCursor.D();
		searchCategories.D();
		searchExtensions.D();
		searchCursor.D();
		this.sharedLinks.Clear();
		sharedLinksCursor.D();
		this.clientModifiedTime.D();
		uploadSessionId.D();
		accessToken.D();
		authSession.e("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
	}

	public AccountInfo GetAccountInfo()
	{
		AccountInfo ac= accountInfo;
		return ac;
	}

	public override void SetAccessToken(string ac)
	{
		accessToken.dRo(ac);
		base.SetAccessToken(ac);
	}

	public override string GetAccessToken()
	{
		string ac= accessToken.y();
		return ac;
	}

	/// <summary>
	/// Returns folderListMarker, the cursor for continuing a folder listing.
	/// </summary>
	public string GetParentName()
	{
		string ac= folderListMarker.y();
		return ac;
	}

	/// <summary>
	/// When neither check fails (b of the new value above 0, and b of GetItems above 0),
	/// changeMarker is emptied through SetListCursor before folderListMarker is stored. This keeps
	/// the two markers from both holding cursors.
	/// </summary>
	public void SetFolderPath(string ac)
	{
		bool ae= this.b(ac) <= 0 || !(this.b(this.GetItems()) > 0);
		if (!ae)
		{
			SetListCursor("");
		}
		folderListMarker.dRo(ac);
	}

	/// <summary>
	/// Returns createLinkVisibility. This is a different member from base.ConfigureWriter, which
	/// the request builders call to start a JSON body.
	/// </summary>
	public int ConfigureWriter()
	{
		int ac= createLinkVisibility;
		return ac;
	}

	public void SetCreateLinkVisibility(int ac)
	{
		bool ae= ac >= 0 && !(ac > 2);
		if (!ae)
		{
			throw new EdiException(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
		}
		createLinkVisibility= ac;
	}

	public int GetDownloadType()
	{
		int ac= downloadType;
		return ac;
	}

	public void SetDownloadType(int ac)
	{
		bool ae= ac >= 0 && !(ac > 2);
		if (!ae)
		{
			throw new EdiException(202, "DownloadType must be set to 0, 1, or 2.");
		}
		downloadType= ac;
	}

	public string GetRevisionId()
	{
		string ac= ifRevision.y();
		return ac;
	}

	public void SetRevisionId(string ac)
	{
		// An empty value clears the revision. Any other value must pass IsRevision, which requires
		// the rev: prefix; DeleteItem and BuildUploadArgs later cut that prefix off with
		// Substring(4).
		bool ae= this.b(ac) <= 0 || IsRevision(ac);
		if (!ae)
		{
			throw new EdiException(202, "Invalid revision Id, must start with \"rev:\".");
		}
		ifRevision.dRo(ac);
	}

	public int GetListRevisionsMode()
	{
		int ac= listRevisionsMode;
		return ac;
	}

	public void SetListRevisionsMode(int ac)
	{
		bool ae= ac >= 0 && !(ac > 2);
		if (!ae)
		{
			throw new EdiException(202, "ListRevisionsMode must be set to 0, 1, or 2.");
		}
		listRevisionsMode= ac;
	}

	public int GetMaxResults()
	{
		int ac= maxResults;
		return ac;
	}

	public void SetMaxResults(int ac)
	{
		// For example, -1 and 2000 pass, while 0 and 2001 throw code 202.
		bool ae= (ac == -1 || ac >= 1) && !(ac > 2000);
		if (!ae)
		{
			throw new EdiException(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
		}
		maxResults= ac;
	}

	public int GetMaxRevisionResults()
	{
		int ac= maxRevisionResults;
		return ac;
	}

	public void SetMaxRevisionResults(int ac)
	{
		bool ae= (ac == -1 || ac >= 1) && !(ac > 100);
		if (!ae)
		{
			throw new EdiException(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
		}
		maxRevisionResults= ac;
	}

	public int GetMaxSearchResults()
	{
		int ac= maxSearchResults;
		return ac;
	}

	public void SetMaxSearchResults(int ac)
	{
		bool ae= (ac == -1 || ac >= 1) && !(ac > 1000);
		if (!ae)
		{
			throw new EdiException(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
		}
		maxSearchResults= ac;
	}

	/// <summary>
	/// Returns changeMarker, the cursor that WaitForChanges long-polls.
	/// </summary>
	public string GetItems()
	{
		string ac= changeMarker.y();
		return ac;
	}

	public void SetListCursor(string ac)
	{
		// Mirrors SetFolderPath: unless b of the new value or b of GetParentName is not above 0,
		// folderListMarker is emptied before changeMarker is stored.
		bool ae= this.b(ac) <= 0 || !(this.b(this.GetParentName()) > 0);
		if (!ae)
		{
			SetFolderPath("");
		}
		changeMarker.dRo(ac);
	}

	public ObjectList GetCustomHeaders()
	{
		ObjectList ac= customHeaders;
		return ac;
	}

	/// <summary>
	/// Returns renameIfExists. This differs from base.IsJsonContent, which SendRequest checks.
	/// </summary>
	public bool IsJsonContent()
	{
		bool ac= renameIfExists;
		return ac;
	}

	public void SetRenameIfExists(bool ac)
	{
		renameIfExists= ac;
	}

	/// <summary>
	/// Returns the bytes held in uploadContent, the same buffer that SetUploadContent writes and
	/// that uploads send.
	/// </summary>
	public byte[] GetCurrentName()
	{
		byte[] ac= this.uploadContent.dlv();
		return ac;
	}

	public void SetUploadContent(byte[] ac)
	{
		this.uploadContent.dCl(ac);
	}

	public string GetFolderCursor()
	{
		string ac= folderCursor.y();
		return ac;
	}

	public void SetFolderCursor(string ac)
	{
		folderCursor.dRo(ac);
	}

	public ObjectList GetEntries()
	{
		ObjectList ac= entries;
		return ac;
	}

	public string GetSearchCategories()
	{
		string ac= searchCategories.y();
		return ac;
	}

	public void SetSearchCategories(string ac)
	{
		searchCategories.dRo(ac);
	}

	public string GetSearchExtensions()
	{
		string ac= searchExtensions.y();
		return ac;
	}

	public void SetSearchExtensions(string ac)
	{
		searchExtensions.dRo(ac);
	}

	public int GetSearchMode()
	{
		int ac= searchMode;
		return ac;
	}

	public void SetSearchMode(int ac)
	{
		bool ae= ac >= 0 && !(ac > 1);
		if (!ae)
		{
			throw new EdiException(202, "SearchMode must be set to 0 or 1.");
		}
		searchMode= ac;
	}

	public string GetSearchCursor()
	{
		string ac= searchCursor.y();
		return ac;
	}

	public void SetSearchCursor(string ac)
	{
		searchCursor.dRo(ac);
	}

	public bool GetSearchFilenameOnly()
	{
		bool ac= searchFilenameOnly;
		return ac;
	}

	public void SetSearchFilenameOnly(bool ac)
	{
		searchFilenameOnly= ac;
	}

	public string GetSharedLinksCursor()
	{
		string ac= sharedLinksCursor.y();
		return ac;
	}

	public void SetSharedLinksCursor(string ac)
	{
		sharedLinksCursor.dRo(ac);
	}

	public ObjectList GetSharedLinks()
	{
		ObjectList ac= this.sharedLinks;
		return ac;
	}

	public int GetThumbnailFormat()
	{
		int ac= thumbnailFormat;
		return ac;
	}

	public void SetThumbnailFormat(int ac)
	{
		bool ae= ac >= 0 && !(ac > 1);
		if (!ae)
		{
			throw new EdiException(202, "ThumbnailFormat must be set to 0 or 1");
		}
		thumbnailFormat= ac;
	}

	public int GetThumbnailMode()
	{
		int ac= this.thumbnailMode;
		return ac;
	}

	public void SetThumbnailMode(int ac)
	{
		bool ae= ac >= 0 && !(ac > 2);
		if (!ae)
		{
			throw new EdiException(202, "ThumbnailMode must be set to 0, 1, or 2.");
		}
		this.thumbnailMode= ac;
	}

	public int GetThumbnailSize()
	{
		int ac= thumbnailSize;
		return ac;
	}

	public void SetThumbnailSize(int ac)
	{
		bool ae= ac >= 0 && !(ac > 8);
		if (!ae)
		{
			throw new EdiException(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
		}
		thumbnailSize= ac;
	}

	public string GetUploadSessionId()
	{
		string ac= uploadSessionId.y();
		return ac;
	}

	public void SetUploadSessionId(string ac)
	{
		uploadSessionId.dRo(ac);
	}

	public AuthResult GetAuthResult()
	{
		AuthResult ac= authSession.c();
		return ac;
	}

	public override void ResetWriter()
	{
		base.ResetWriter();
		ResetState();
	}

	/// <summary>
	/// For each known item, dlz chooses between two paths. On one path the value is returned as
	/// text, with booleans as True or False. On the other it is parsed with dSi, dSd or dSg and
	/// stored, and the method then ends by returning an empty string. Integer items go through the
	/// public setters, so the range checks apply here too.
	/// </summary>
	protected internal override string ResolveXPathValue(ConfigItem ac)
	{
		// These three account items are answered only when dlz holds. In any other case the name
		// goes down the chain to the final else, and then to authSession and the base class.
		if (ac.dCh("AccountHomeNamespace") && ac.dlz())
		{
			return accountInfo.zk();
		}
		if (ac.dCh("AccountHomePath") && ac.dlz())
		{
			return accountInfo.zR();
		}
		if (ac.dCh("AccountRootNamespace") && ac.dlz())
		{
			return accountInfo.zS();
		}
		if (ac.dCh("AllowCopySharedFolders"))
		{
			if (ac.dlz())
			{
				return allowCopySharedFolders ? "True" : "False";
			}
			allowCopySharedFolders= ac.dSi();
		}
		else if (ac.dCh("AllowFolderDownloads"))
		{
			if (ac.dlz())
			{
				return allowFolderDownloads ? "True" : "False";
			}
			allowFolderDownloads= ac.dSi();
		}
		else if (ac.dCh("AllowOwnershipTransfers"))
		{
			if (ac.dlz())
			{
				return allowOwnershipTransfers ? "True" : "False";
			}
			allowOwnershipTransfers= ac.dSi();
		}
		else if (ac.dCh("ClientModifiedTime"))
		{
			if (ac.dlz())
			{
				return this.clientModifiedTime.y();
			}
			this.clientModifiedTime.dRo(ac.dSd());
		}
		else if (ac.dCh("CreateLinkExpiration"))
		{
			if (ac.dlz())
			{
				return createLinkExpiration.y();
			}
			createLinkExpiration.dRo(ac.dSd());
		}
		else if (ac.dCh("CreateLinkPassword"))
		{
			if (ac.dlz())
			{
				return this.createLinkPassword.y();
			}
			this.createLinkPassword.dRo(ac.dSd());
		}
		else if (ac.dCh("CreateLinkVisibility"))
		{
			if (ac.dlz())
			{
				return string.Concat(ConfigureWriter());
			}
			SetCreateLinkVisibility(ac.dSg());
		}
		else if (ac.dCh("DateFormat"))
		{
			if (ac.dlz())
			{
				return this.dateFormat.y();
			}
			this.dateFormat.dRo(ac.dSd());
		}
		else if (ac.dCh("IfRevision"))
		{
			if (ac.dlz())
			{
				return GetRevisionId();
			}
			SetRevisionId(ac.dSd());
		}
		else if (ac.dCh("IncludeDeleted"))
		{
			if (ac.dlz())
			{
				return includeDeleted ? "True" : "False";
			}
			includeDeleted= ac.dSi();
		}
		else if (ac.dCh("IncludeMounted"))
		{
			if (ac.dlz())
			{
				return includeMounted ? "True" : "False";
			}
			includeMounted= ac.dSi();
		}
		else if (ac.dCh("ListRevisionsMode"))
		{
			if (ac.dlz())
			{
				return string.Concat(GetListRevisionsMode());
			}
			SetListRevisionsMode(ac.dSg());
		}
		else if (ac.dCh("MaxResults"))
		{
			if (ac.dlz())
			{
				return string.Concat(this.GetMaxResults());
			}
			SetMaxResults(ac.dSg());
		}
		else if (ac.dCh("MaxRevisionResults"))
		{
			if (ac.dlz())
			{
				return string.Concat(GetMaxRevisionResults());
			}
			SetMaxRevisionResults(ac.dSg());
		}
		else if (ac.dCh("MaxSearchResults"))
		{
			if (ac.dlz())
			{
				return string.Concat(GetMaxSearchResults());
			}
			SetMaxSearchResults(ac.dSg());
		}
		else if (ac.dCh("MuteFileUploads"))
		{
			if (ac.dlz())
			{
				return muteFileUploads ? "True" : "False";
			}
			muteFileUploads= ac.dSi();
		}
		else if (ac.dCh("PermanentlyDelete"))
		{
			if (ac.dlz())
			{
				return permanentlyDelete ? "True" : "False";
			}
			permanentlyDelete= ac.dSi();
		}
		else if (ac.dCh("RecurseSubfolders"))
		{
			if (ac.dlz())
			{
				return recurseSubfolders ? "True" : "False";
			}
			recurseSubfolders= ac.dSi();
		}
		else if (ac.dCh("RenameIfExists"))
		{
			if (ac.dlz())
			{
				return IsJsonContent() ? "True" : "False";
			}
			SetRenameIfExists(ac.dSi());
		}
		else if (ac.dCh("ThumbnailFormat"))
		{
			if (ac.dlz())
			{
				return string.Concat(GetThumbnailFormat());
			}
			SetThumbnailFormat(ac.dSg());
		}
		else if (ac.dCh("ThumbnailMode"))
		{
			if (ac.dlz())
			{
				return string.Concat(GetThumbnailMode());
			}
			SetThumbnailMode(ac.dSg());
		}
		else if (ac.dCh("ThumbnailSize"))
		{
			if (ac.dlz())
			{
				return string.Concat(GetThumbnailSize());
			}
			SetThumbnailSize(ac.dSg());
		}
		else
		{
			// Names the auth session recognizes are answered by it alone and never reach the base
			// class.
			if (authSession != null && authSession.b(ac))
			{
				return authSession.K(ac);
			}
			// A LogLevel value being set goes to authSession, then still continues to the base
			// class below, so both receive it.
			if (ac.dCh("LogLevel") && !ac.dlz())
			{
				authSession.K(ac);
			}
			return base.ResolveXPathValue(ac);
		}
		return "";
	}

	/// <summary>
	/// BuildUrl passes every stored pair to yn on each request.
	/// </summary>
	public void AddCustomHeader(string ac, string ae)
	{
		r(customHeaders, ac, ae, false);
	}

	/// <summary>
	/// Forces a session refresh and copies the new token into the base class only. The accessToken
	/// field does not change, so the check in SendRequestContent still sees its old state.
	/// </summary>
	public void RefreshAccessToken()
	{
		authSession.f(true);
		base.SetAccessToken(authSession.I());
	}

	/// <summary>
	/// The source may be a path or a bare id, but not an id: path. The destination may be a path or
	/// an id: path, and a bare id only when renameIfExists is on. Returns metadata.id from the
	/// copy_v2 reply.
	/// </summary>
	public string CopyItem(string ac, string ae)
	{
		TextBuffer ag= new TextBuffer();
		TextBuffer aj= new TextBuffer();
		NormalizeResource("FromResource", ac, true, false, true, false, false, ag);
		NormalizeResource("ToResourcePath", ae, true, true, renameIfExists, false, false, aj);
		CopyOrMove(ag.y(), aj.y(), true);
		AppendRaw("/json/metadata/id");
		string am= this.GetCurrentText();
		return am;
	}

	public string CreateFolder(string ac)
	{
		TextBuffer ae= new TextBuffer();
		// Accepts a path or an id: path but not a bare id. ResolveIdPath then rewrites an id: path
		// into a real path before the body is written.
		NormalizeResource("NewFolderPath", ac, true, true, false, false, false, ae);
		ResolveIdPath(ae);
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("path", ae.y());
		WriteBoolean("autorename", renameIfExists);
		base.primaryWriter.Bc();
		this.b("https://api.dropboxapi.com/2/files/create_folder_v2", 2, base.primaryWriter.n());
		AppendRaw("/json/metadata/id");
		string ag= this.GetCurrentText();
		return ag;
	}

	public string CreateSharedLink(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("Resource", ac, true, true, true, false, false, ae);
		// Password visibility is refused without a password, before any request is built.
		if (createLinkVisibility == 2 && this.createLinkPassword.j() == 0)
		{
			throw new EdiException(202, "Must set CreateLinkPassword before calling this method when CreateLinkVisibility is set to 2.");
		}
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("path", ae.y());
		base.primaryWriter.dkl("settings");
		base.primaryWriter.xD();
		FormatVisibility(createLinkVisibility, ae);
		this.WriteString("requested_visibility", ae.y());
		// The buffer ae is reused: after holding the visibility text, it holds the password for
		// visibility 2 and is empty otherwise.
		ae.dRo(createLinkVisibility == 2 ? this.createLinkPassword.y() : "");
		WriteOptionalString("link_password", ae.y(), 2);
		WriteOptionalString("expires", createLinkExpiration.y(), 2);
		base.primaryWriter.Bc();
		base.primaryWriter.Bc();
		this.b("https://api.dropboxapi.com/2/sharing/create_shared_link_with_settings", 2, base.primaryWriter.n());
		AppendRaw("/json/url");
		string ag= this.GetCurrentText();
		return ag;
	}

	public void DeleteItem(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("Resource", ac, true, true, true, false, false, ae);
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("path", ae.y());
		// parent_rev is the IfRevision value without its four-character rev: prefix, and is empty
		// when no revision is set.
		WriteOptionalString("parent_rev", ifRevision.j() > 4 ? ifRevision.y().Substring(4) : "", 2);
		base.primaryWriter.Bc();
		// PermanentlyDelete switches the endpoint from delete_v2 to permanently_delete.
		this.b(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, base.primaryWriter.n());
	}

	public void DownloadItem(string ac)
	{
		TextBuffer ae= new TextBuffer();
		// The revision flag is true here, so a rev: value is also accepted as the resource.
		NormalizeResource("Resource", ac, true, true, true, true, false, ae);
		EntryMetadata ag= new EntryMetadata();
		// When the item was listed earlier, its metadata comes from the entries cache. Otherwise
		// it is fetched with get_metadata.
		LoadEntryMetadata(ae.y(), ag);
		// The exception text treats iG() == 1 as a folder. Folders need AllowFolderDownloads and
		// are fetched from download_zip.
		if (ag.iG() == 1 && !allowFolderDownloads)
		{
			throw new EdiException(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
		}
		// aj marks the export case: the iG() == 1 case is excluded, and ag.b() must give a b value
		// above 0. Such items go to files/export instead of files/download.
		bool aj= ag.iG() != 1 && this.b(ag.b()) > 0;
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("path", ae.y());
		// Thumbnail options are written only for non-folders when DownloadType is 1. A preview
		// (type 2) sends only the path.
		if (ag.iG() != 1 && downloadType == 1)
		{
			FormatThumbnailFormat(thumbnailFormat, ae);
			this.WriteString("format", ae.y());
			FormatThumbnailMode(this.thumbnailMode, ae);
			this.WriteString("mode", ae.y());
			this.FormatThumbnailSize(thumbnailSize, ae);
			this.WriteString("size", ae.y());
		}
		base.primaryWriter.Bc();
		// The JSON goes out as the arg value through yn, not as the body, because DownloadFrom
		// always posts an empty body.
		yn("arg", base.primaryWriter.n());
		if (ag.iG() == 1)
		{
			DownloadFrom("https://content.dropboxapi.com/2/files/download_zip", false);
		}
		else
		{
			// When aj holds, ekw.D() is above 0 and elg is null, a dot and the ag.b() value are
			// appended to ekw, unless dTg finds that suffix already there. The result is then
			// passed to diW.
			if (aj && ekw.D() > 0 && elg == null)
			{
				TextBuffer am;
				TextBuffer an;
				am= new TextBuffer();
				an= new TextBuffer();
				am.dRo(".");
				am.dRu(ag.b());
				am.w();
				an.dRo(ekw.K());
				an.w();
				if (!(an.dTg(am.y())))
				{
					ekw.w(".");
					ekw.w(ag.b());
					diW(ekw);
				}
			}
			switch (downloadType)
			{
			case 0:
				// Only the plain download passes true as the ae flag of DownloadFrom. Export,
				// thumbnail and preview pass false.
				DownloadFrom(aj ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !aj);
				break;
			case 1:
				DownloadFrom("https://content.dropboxapi.com/2/files/get_thumbnail", false);
				break;
			case 2:
				DownloadFrom("https://content.dropboxapi.com/2/files/get_preview", false);
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// elk stays true across both calls, so SendRequestContent skips its zz call between them. The
	/// finally block resets elk even when a call throws.
	/// </summary>
	public void LoadAccountDetails()
	{
		try
		{
			elk= true;
			this.zz();
			accountInfo.zd();
			// Set again before the second call, because SendRequestContent clears skipContentType
			// after every request. Both endpoints take no body.
			skipContentType= true;
			this.b("https://api.dropboxapi.com/2/users/get_current_account", 2, "");
			ParseAccount(accountInfo);
			skipContentType= true;
			this.b("https://api.dropboxapi.com/2/users/get_space_usage", 2, "");
			ParseSpaceUsage(accountInfo);
		}
		finally
		{
			elk= false;
		}
	}

	/// <summary>
	/// Builds the same options as a fresh folder listing but sends them to
	/// list_folder/get_latest_cursor. No entries are read. The reply cursor, or empty when absent,
	/// goes into changeMarker.
	/// </summary>
	public void GetLatestCursor(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("FolderResource", ac, true, true, true, false, true, ae);
		TextBuffer ag= new TextBuffer();
		ag.dRo("https://api.dropboxapi.com/2/files/list_folder");
		ag.dRu("/get_latest_cursor");
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("path", ae.y());
		WriteBoolean("recursive", recurseSubfolders);
		WriteBoolean("include_deleted", includeDeleted);
		WriteBoolean("include_mounted_folders", includeMounted);
		if (maxResults > 0)
		{
			WriteInteger("limit", maxResults);
		}
		base.primaryWriter.Bc();
		this.b(ag.y(), 2, base.primaryWriter.n());
		SetListCursor(MatchesPath("/json/cursor") ? this.GetCurrentText() : "");
	}

	/// <summary>
	/// Replaces entries with this single item and raises one RaiseEntry for it.
	/// </summary>
	public void GetMetadata(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("Resource", ac, true, true, true, true, false, ae);
		EntryMetadata ag= new EntryMetadata();
		this.GetMetadataByPath(ae.y(), ag);
		entries.Clear();
		entries.Add(ag);
		RaiseEntry(ag.O(), ag.M(), ag.q(), ag.iG(), ag.P(), ag.ir(), ag.U(), ag.iV(), ag.y(), ag.G());
	}

	/// <summary>
	/// ListItems mode 0. The folder path may be empty, since the empty flag is true.
	/// </summary>
	public void ListFolderContents(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("FolderResource", ac, true, true, true, false, true, ae);
		this.ListItems(0, ae.y(), "");
	}

	/// <summary>
	/// ListItems mode 1, which continues from folderCursor when it is set.
	/// </summary>
	public void ListFolderNext(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("FolderResource", ac, true, true, true, false, true, ae);
		this.ListItems(1, ae.y(), "");
	}

	/// <summary>
	/// ListItems mode 2. The file resource may not be empty.
	/// </summary>
	public void ListRevisions(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("FileResource", ac, true, true, true, false, false, ae);
		this.ListItems(2, ae.y(), "");
	}

	/// <summary>
	/// The body holds cursor when sharedLinksCursor is set, path when one was given, and nothing
	/// otherwise. With no body, skipContentType is set for this one request.
	/// </summary>
	public void ListSharedLinks(string ac)
	{
		TextBuffer ae= new TextBuffer();
		NormalizeResource("Resource", ac, true, true, true, false, true, ae);
		base.ConfigureWriter();
		if (sharedLinksCursor.j() > 0)
		{
			base.primaryWriter.xD();
			this.WriteString("cursor", sharedLinksCursor.y());
			base.primaryWriter.Bc();
		}
		else
		{
			if (ae.j() > 0)
			{
				base.primaryWriter.xD();
				this.WriteString("path", ae.y());
				base.primaryWriter.Bc();
			}
			else
			{
				skipContentType= true;
			}
		}
		this.b("https://api.dropboxapi.com/2/sharing/list_shared_links", 2, base.primaryWriter.n());
		// sharedLinks keeps earlier pages only when base.p holds and a cursor was sent, so
		// continued pages append to the list.
		if (!base.p || sharedLinksCursor.j() == 0)
		{
			this.sharedLinks.Clear();
		}
		ParseSharedLinks();
		// The cursor is kept only while has_more is true, so an empty cursor means the next call
		// starts over.
		SetSharedLinksCursor(MatchesPath("/json/has_more") && this.IsTrueLiteral() && MatchesPath("/json/cursor") ? this.GetCurrentText() : "");
	}

	/// <summary>
	/// Takes the same arguments as CopyItem but calls move_v2 with allow_ownership_transfer, and
	/// returns nothing.
	/// </summary>
	public void MoveItem(string ac, string ae)
	{
		TextBuffer ag= new TextBuffer();
		TextBuffer aj= new TextBuffer();
		NormalizeResource("FromResource", ac, true, false, true, false, false, ag);
		NormalizeResource("ToResourcePath", ae, true, true, renameIfExists, false, false, aj);
		CopyOrMove(ag.y(), aj.y(), false);
	}

	public string RestoreRevision(string ac, string ae)
	{
		TextBuffer ag= new TextBuffer();
		TextBuffer aj= new TextBuffer();
		// Only the revision flag is true for the first argument, so it must pass IsRevision. The
		// destination must be a plain path.
		NormalizeResource("Revision", ac, false, false, false, true, false, ag);
		NormalizeResource("ToResourcePath", ae, true, false, false, false, false, aj);
		ag.dTd(4);
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("rev", ag.y());
		this.WriteString("path", aj.y());
		base.primaryWriter.Bc();
		this.b("https://api.dropboxapi.com/2/files/restore", 2, base.primaryWriter.n());
		AppendRaw("/json/id");
		string am= this.GetCurrentText();
		return am;
	}

	public void RevokeSharedLink(string ac)
	{
		// yT checks the link value before the body is built. The URL is sent as given, without
		// NormalizeResource.
		this.yT(ac, "Invalid value provided for SharedLink.");
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("url", ac);
		base.primaryWriter.Bc();
		this.q("https://api.dropboxapi.com/2/sharing/revoke_shared_link", 2, base.primaryWriter.n(), false);
	}

	/// <summary>
	/// ListItems mode 3, with ae as the query. An empty folder omits the path option.
	/// </summary>
	public void SearchFiles(string ac, string ae)
	{
		TextBuffer ag= new TextBuffer();
		NormalizeResource("FolderResource", ac, true, true, true, false, true, ag);
		this.ListItems(3, ag.y(), ae);
	}

	/// <summary>
	/// Sends a raw call under the API's /2 base path. Only the results 1 and 2 from r are accepted,
	/// which the error text names GET and POST. A path with no leading slash gets one, so
	/// users/get_current_account is appended as /users/get_current_account.
	/// </summary>
	public void SendRequest(string ac, string ae, string ag)
	{
		int aj= r(ac, 2);
		if (aj != 1 && aj != 2)
		{
			throw new EdiException(202, "HttpMethod must be GET or POST.");
		}
		if (this.b(ae) == 0)
		{
			throw new EdiException(202, "RequestPath must not be empty.");
		}
		TextBuffer am;
		am= new TextBuffer();
		am.dRo("https://api.dropboxapi.com/2");
		if (ae[0] != '/')
		{
			am.dRz('/');
		}
		am.dRu(ae);
		if (this.b(ag) == 0)
		{
			// An empty body sets skipContentType, so this request carries no content type.
			skipContentType= true;
		}
		n(false, -1L, false);
		this.q(am.y(), aj, ag, false);
		I(this.uploadContent, false);
		// When the reply is JSON, it is also copied into a buffer by jH and passed to
		// WriteBufferContent.
		if (base.IsJsonContent())
		{
			TextBuffer an;
			an= new TextBuffer();
			jH(an);
			WriteBufferContent(an);
		}
	}

	public string UploadFile(string ac)
	{
		TextBuffer ae= new TextBuffer();
		// Chooses the write mode: update when IfRevision is set; otherwise overwrite when
		// renameIfExists is on or ekx is false, else add. For example, no revision, renameIfExists
		// off and ekx true give add.
		if (ifRevision.j() > 0)
		{
			ae.dRo("update");
		}
		else
		{
			if (renameIfExists || !ekx)
			{
				ae.dRo("overwrite");
			}
			else
			{
				ae.dRo("add");
			}
		}
		TextBuffer ag;
		ag= new TextBuffer();
		// A bare id destination is accepted only when the mode is not add.
		NormalizeResource("NewFileResource", ac, true, true, !ae.dTW("add"), false, false, ag);
		this.Upload(ag.y(), ae.y());
		AppendRaw("/json/id");
		string aj= this.GetCurrentText();
		return aj;
	}

	public bool WaitForChanges(int ac)
	{
		// The bounds are inclusive: 30 and 480 pass, while 29 and 481 throw.
		if (ac < 30 || ac > 480)
		{
			throw new EdiException(202, "Timeout must be a value in the range 30-480 (inclusive).");
		}
		if (changeMarker.j() == 0)
		{
			throw new EdiException(202, "NextChangeMarker must be populated before calling this method.");
		}
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("cursor", changeMarker.y());
		WriteInteger("timeout", ac);
		base.primaryWriter.Bc();
		bool ae;
		ae= false;
		// The value from pd is saved here and restored in finally, even when the call throws.
		// During the call, ddE receives ac + 90, so a 30 second wait passes 120.
		int ag= pd();
		try
		{
			ddE(ac + 90);
			// With this flag set, SendRequestContent blanks the base access token for this call
			// and restores it afterwards.
			skipAuthorization= true;
			this.b("https://notify.dropboxapi.com/2/files/list_folder/longpoll", 2, base.primaryWriter.n());
			ae= MatchesPath("/json/changes") && this.IsTrueLiteral();
		}
		finally
		{
			ddE(ag);
		}
		bool aj= ae;
		return aj;
	}

	/// <summary>
	/// Writes the upload arguments into aj. For a session commit (ag above 0 and ele set), the
	/// fields are wrapped as cursor {session_id, offset} plus a commit object. Otherwise they sit
	/// at the top level.
	/// </summary>
	private void BuildUploadArgs(string ac, string ae, long ag, TextBuffer aj)
	{
		base.ConfigureWriter();
		base.primaryWriter.xD();
		if (ag > 0L && ele)
		{
			if (uploadSessionId.j() == 0)
			{
				throw new EdiException(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
			}
			base.primaryWriter.dkl("cursor");
			base.primaryWriter.xD();
			this.WriteString("session_id", uploadSessionId.y());
			WriteLong("offset", ag);
			base.primaryWriter.Bc();
			base.primaryWriter.dkl("commit");
			base.primaryWriter.xD();
		}
		this.WriteString("path", ac);
		// Update mode becomes a nested mode object holding .tag and the revision without rev:. Add
		// and overwrite are written as a plain string.
		if (Ba(ae, "update") == 0)
		{
			base.primaryWriter.dkl("mode");
			base.primaryWriter.xD();
			this.WriteString(".tag", ae);
			this.WriteString("update", ifRevision.y().Substring(4));
			base.primaryWriter.Bc();
		}
		else
		{
			this.WriteString("mode", ae);
		}
		WriteBoolean("autorename", renameIfExists);
		// client_modified is converted from the DateFormat pattern to yyyy-MM-ddTHH:mm:ssZ.
		// ConvertDate returns the value unchanged when b of the value or of either pattern is 0.
		WriteOptionalString("client_modified", ConvertDate(this.clientModifiedTime.y(), this.dateFormat.y(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
		WriteBoolean("mute", muteFileUploads);
		base.primaryWriter.Bc();
		// Closes the commit object opened in the session branch above.
		if (ag > 0L && ele)
		{
			base.primaryWriter.Bc();
		}
		aj.dRo(base.primaryWriter.n());
	}

	/// <summary>
	/// ag allows paths, aj id: paths, am bare ids, an rev: values and ao an empty value. Anything
	/// accepted goes into ap, and anything else throws 604 with the parameter name.
	/// </summary>
	private void NormalizeResource(string ac, string ae, bool ag, bool aj, bool am, bool an, bool ao, TextBuffer ap)
	{
		TextBuffer at;
		at= new TextBuffer();
		at.dRo(ae);
		// A value whose last character is / is trimmed by at.e before the checks.
		if (at.j() > 0 && at.dTa(at.j() - 1) == '/')
		{
			at.e(0, at.j() - 1);
		}
		if ((ao && at.j() == 0) || (aj && IsIdPath(at.y())) || (am && IsId(at.y())) || (an && IsRevision(at.y())))
		{
			ap.dRo(at.y());
		}
		else
		{
			// A path gets a leading slash when it lacks one. Callers pass a new ap, which matters
			// because a value that already starts with / is appended to ap's existing content.
			if (ag && at.j() > 0)
			{
				if (at.dTa(0) != '/')
				{
					ap.dRo("/");
				}
				ap.dRu(at.y());
				if (IsValidPath(ap.y()))
				{
					return;
				}
				// ap is cleared when the path fails, so no rejected value is left in the output
				// buffer.
				ap.D();
			}
			at.t("Invalid value \"%s\" provided for the '%s' parameter.", ae, ac);
			throw new EdiException(604, at.y());
		}
	}

	/// <summary>
	/// ag chooses copy_v2 with allow_shared_folder, or move_v2 with allow_ownership_transfer.
	/// </summary>
	private void CopyOrMove(string ac, string ae, bool ag)
	{
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("from_path", ac);
		this.WriteString("to_path", ae);
		WriteBoolean("autorename", renameIfExists);
		WriteBoolean(ag ? "allow_shared_folder" : "allow_ownership_transfer", ag ? allowCopySharedFolders : allowOwnershipTransfers);
		base.primaryWriter.Bc();
		this.b(ag ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, base.primaryWriter.n());
	}

	private void DownloadFrom(string ac, bool ae)
	{
		TextBuffer ag= new TextBuffer();
		TextBuffer aj= new TextBuffer();
		try
		{
			jF(ae);
			aj.dRo(vC());
			// When elc is above 0, a Range line is added for resuming, starting a new line if
			// needed. For example, elc 1000 gives Range: bytes=1000-.
			if (elc > 0L)
			{
				ag.dRo(vC());
				if (ag.j() > 0 && !(ag.dTg("\r\n")))
				{
					ag.dRu("\r\n");
				}
				ag.dRu("Range: bytes=");
				ag.dRF(elc);
				ag.dRu("-\r\n");
				dim(ag.y());
			}
			skipContentType= true;
			jw(ae);
			this.q(ac, 2, "", false);
		}
		finally
		{
			// Restores the value saved from vC and calls zF even when the request fails. The data
			// then goes to uploadContent only after a successful call.
			dim(aj.y());
			this.zF();
		}
		I(this.uploadContent, ae);
	}

	/// <summary>
	/// Returns the first cached entry whose O() or iV() value matches ac under Ba, or whose q()
	/// value matches under BF. Returns null when b(ac) is 0 or nothing matches.
	/// </summary>
	private EntryMetadata FindCachedEntry(string ac)
	{
		if (this.b(ac) == 0)
		{
			return null;
		}
		for (int ae= 0; ae < entries.Count; ae++)
		{
			EntryMetadata ag= (EntryMetadata)entries[ae];
			if (Ba(ac, ag.O()) == 0 || BF(ac, ag.q()) == 0 || Ba(ac, ag.iV()) == 0)
			{
				return ag;
			}
		}
		return null;
	}

	private void LoadEntryMetadata(string ac, EntryMetadata ae)
	{
		EntryMetadata ag= FindCachedEntry(ac);
		if (ag != null)
		{
			ae.jj(ag);
		}
		else
		{
			this.GetMetadataByPath(ac, ae);
		}
	}

	/// <summary>
	/// Converts ac from pattern ae to pattern ag only when b gives a non-zero value for all three.
	/// Otherwise ac is returned unchanged.
	/// </summary>
	private string ConvertDate(string ac, string ae, string ag)
	{
		string am;
		if (this.b(ac) != 0 && this.b(ae) != 0 && this.b(ag) != 0)
		{
			DateFormatter aj;
			aj= new DateFormatter(ac, ae);
			am= aj.M(ag);
		}
		else
		{
			am= ac;
		}
		return am;
	}

	/// <summary>
	/// Maps basic to 0 and pro to 1. Any other tag gives 2.
	/// </summary>
	private int ParseAccountType(string ac)
	{
		int ae;
		if (Ba(ac, "basic") == 0)
		{
			ae= 0;
		}
		else
		{
			if (Ba(ac, "pro") == 0)
			{
				ae= 1;
			}
			else
			{
				ae= 2;
			}
		}
		return ae;
	}

	/// <summary>
	/// Any unlisted tag gives 4. This includes shared_folder_only, which FormatVisibility writes
	/// for 4.
	/// </summary>
	private int ParseVisibility(string ac)
	{
		int ae;
		if (Ba(ac, "public") == 0)
		{
			ae= 0;
		}
		else
		{
			if (Ba(ac, "team_only") == 0)
			{
				ae= 1;
			}
			else
			{
				if (Ba(ac, "password") == 0)
				{
					ae= 2;
				}
				else
				{
					if (Ba(ac, "team_and_password") == 0)
					{
						ae= 3;
					}
					else
					{
						ae= 4;
					}
				}
			}
		}
		return ae;
	}

	private void FormatVisibility(int ac, TextBuffer ae)
	{
		int ag;
		ag= ac;
		switch (ag)
		{
		case 1:
			ae.dRo("team_only");
			break;
		case 2:
			ae.dRo("password");
			break;
		case 3:
			ae.dRo("team_and_password");
			break;
		case 4:
			ae.dRo("shared_folder_only");
			break;
		default:
			ae.dRo("public");
			break;
		}
	}

	/// <summary>
	/// ListItems changes mode 0 into 1 or 2 before calling this, so the 508 exception is reached
	/// only for other values.
	/// </summary>
	private void FormatRevisionsMode(int ac, TextBuffer ae)
	{
		if (ac == 1)
		{
			ae.dRo("path");
		}
		else
		{
			if (ac == 2)
			{
				ae.dRo("id");
			}
			else
			{
				throw new EdiException(508, "Invalid list revisions mode.");
			}
		}
	}

	private void FormatSearchStatus(int ac, TextBuffer ae)
	{
		if (ac == 1)
		{
			ae.dRo("deleted");
		}
		else
		{
			ae.dRo("active");
		}
	}

	/// <summary>
	/// Fetches get_metadata for a path or id and parses the whole reply root into ae.
	/// </summary>
	protected internal void GetMetadataByPath(string ac, EntryMetadata ae)
	{
		base.ConfigureWriter();
		base.primaryWriter.xD();
		this.WriteString("path", ac);
		WriteBoolean("include_deleted", includeDeleted);
		base.primaryWriter.Bc();
		this.b("https://api.dropboxapi.com/2/files/get_metadata", 2, base.primaryWriter.n());
		ParseEntry("/json", ae);
	}

	private void FormatThumbnailFormat(int ac, TextBuffer ae)
	{
		if (ac == 1)
		{
			ae.dRo("png");
		}
		else
		{
			ae.dRo("jpeg");
		}
	}

	private void FormatThumbnailMode(int ac, TextBuffer ae)
	{
		int ag;
		ag= ac;
		switch (ag)
		{
		case 1:
			ae.dRo("bestfit");
			break;
		case 2:
			ae.dRo("fitone_bestfit");
			break;
		default:
			ae.dRo("strict");
			break;
		}
	}

	/// <summary>
	/// Size 1 has no case and falls to the default w64h64, as do any values outside 0 to 8.
	/// </summary>
	private void FormatThumbnailSize(int ac, TextBuffer ae)
	{
		int ag;
		ag= ac;
		switch (ag)
		{
		case 0:
			ae.dRo("w32h32");
			break;
		case 2:
			ae.dRo("w128h128");
			break;
		case 3:
			ae.dRo("w256h256");
			break;
		case 4:
			ae.dRo("w480h320");
			break;
		case 5:
			ae.dRo("w640h480");
			break;
		case 6:
			ae.dRo("w960h640");
			break;
		case 7:
			ae.dRo("w1024h768");
			break;
		case 8:
			ae.dRo("w2048h1536");
			break;
		default:
			ae.dRo("w64h64");
			break;
		}
	}

	/// <summary>
	/// Accepts an empty value, or one of at least two characters that passes the O check against /
	/// and contains no id:. A lone / fails.
	/// </summary>
	private bool IsValidPath(string ac)
	{
		int ae= this.b(ac);
		bool ag= ae == 0 || (ae > 1 && this.O("/", ac, 1) == 0 && !(ac.Contains("id:")));
		return ag;
	}

	private bool IsIdPath(string ac)
	{
		// Needs more than six characters, the id: prefix under O, and a / found at index 4 or
		// later. For example, id:abc/x passes and id:abc fails.
		bool ae= this.b(ac) > 6 && this.O("id:", ac, 3) == 0 && !(ac.IndexOf('/', 4) < 4);
		return ae;
	}

	private bool IsId(string ac)
	{
		// Needs more than three characters, the id: prefix under O, and no / anywhere. For
		// example, id:abc passes.
		bool ae= this.b(ac) > 3 && this.O("id:", ac, 3) == 0 && ac.IndexOf('/') == -1;
		return ae;
	}

	private bool IsRevision(string ac)
	{
		bool ae= this.b(ac) > 4 && this.O("rev:", ac, 4) == 0;
		return ae;
	}

	/// <summary>
	/// Shared by four modes: 0 lists a folder, 1 continues it with folderCursor, 2 lists revisions
	/// and 3 searches. an records whether a cursor continued an earlier listing of this kind, which
	/// decides below whether entries are kept.
	/// </summary>
	private void ListItems(int ac, string ae, string ag)
	{
		TextBuffer aj= new TextBuffer();
		TextBuffer am= new TextBuffer();
		bool an= false;
		base.ConfigureWriter();
		base.primaryWriter.xD();
		switch (ac)
		{
		case 0:
		case 1:
			{
				TextBuffer ao= new TextBuffer();
				if (ac == 1)
				{
					an= folderCursor.j() > 0;
					ao.dTN(folderCursor);
				}
				else
				{
					an= folderListMarker.j() > 0;
					// Mode 0 continues from changeMarker when folderListMarker is empty. an stays
					// false in that case, so the entries are cleared instead of appended.
					ao.dTN(an ? folderListMarker : changeMarker);
				}
				aj.dRo("https://api.dropboxapi.com/2/files/list_folder");
				if (ao.j() > 0)
				{
					aj.dRu("/continue");
					this.WriteString("cursor", ao.y());
				}
				else
				{
					this.WriteString("path", ae);
					WriteBoolean("recursive", recurseSubfolders);
					WriteBoolean("include_deleted", includeDeleted);
					WriteBoolean("include_mounted_folders", includeMounted);
					if (maxResults > 0)
					{
						WriteInteger("limit", maxResults);
					}
				}
				break;
			}
		case 2:
			{
				// Mode 0 picks id mode (2) for a bare id and path mode (1) for anything else.
				int ap= listRevisionsMode != 0 ? listRevisionsMode : IsId(ae) ? 2 : 1;
				aj.dRo("https://api.dropboxapi.com/2/files/list_revisions");
				this.FormatRevisionsMode(ap, am);
				this.WriteString("path", ae);
				this.WriteString("mode", am.y());
				if (maxRevisionResults > 0)
				{
					WriteInteger("limit", maxRevisionResults);
				}
				break;
			}
		case 3:
			{
				if (searchCursor.j() > 0)
				{
					an= true;
					aj.dRo("https://api.dropboxapi.com/2/files/search/continue_v2");
					this.WriteString("cursor", searchCursor.y());
				}
				else
				{
					StringList at;
					at= new StringList();
					aj.dRo("https://api.dropboxapi.com/2/files/search_v2");
					this.WriteString("query", ag);
					base.primaryWriter.dkl("options");
					base.primaryWriter.xD();
					WriteOptionalString("path", ae, 2);
					FormatSearchStatus(searchMode, am);
					this.WriteString("file_status", am.y());
					WriteBoolean("filename_only", searchFilenameOnly);
					// The same list at is passed to e for both the category and the extension
					// lists.
					e(searchCategories.y(), ",", at);
					WriteOptionalArray("file_categories", at, 2);
					e(searchExtensions.y(), ",", at);
					WriteOptionalArray("file_extensions", at, 2);
					if (maxSearchResults > 0)
					{
						WriteInteger("max_results", maxSearchResults);
					}
					base.primaryWriter.Bc();
				}
				break;
			}
		default:
			break;
		}
		base.primaryWriter.Bc();
		this.b(aj.y(), 2, base.primaryWriter.n());
		// Entries are kept only when base.p holds, the same mode ran last time, and a cursor was
		// continued. Otherwise this page replaces them.
		if (!(base.p && lastListOperation == ac && an))
		{
			entries.Clear();
		}
		ParseEntries();
		// Revision listings have no paging cursor.
		if (ac != 2)
		{
			bool au;
			au= MatchesPath("/json/has_more") && this.IsTrueLiteral();
			switch (ac)
			{
			case 0:
				// When has_more holds, the cursor goes to folderListMarker and changeMarker
				// becomes empty. On the last page it goes to changeMarker for WaitForChanges, and
				// folderListMarker becomes empty.
				SetFolderPath(au && MatchesPath("/json/cursor") ? this.GetCurrentText() : "");
				SetListCursor(!(au) && MatchesPath("/json/cursor") ? this.GetCurrentText() : "");
				break;
			case 1:
				SetFolderCursor(au && MatchesPath("/json/cursor") ? this.GetCurrentText() : "");
				break;
			case 3:
				SetSearchCursor(au && MatchesPath("/json/cursor") ? this.GetCurrentText() : "");
				break;
			default:
				break;
			}
		}
		lastListOperation= ac;
	}

	private void ParseAccount(AccountInfo ac)
	{
		if (MatchesPath("/json/country"))
		{
			ac.j(this.GetCurrentText());
		}
		if (MatchesPath("/json/name/display_name"))
		{
			ac.O(this.GetCurrentText());
		}
		if (MatchesPath("/json/email"))
		{
			ac.I(this.GetCurrentText());
		}
		if (MatchesPath("/json/name/given_name"))
		{
			ac.c(this.GetCurrentText());
		}
		if (MatchesPath("/json/root_info/home_path"))
		{
			ac.w(this.GetCurrentText());
		}
		if (MatchesPath("/json/root_info/home_namespace_id"))
		{
			ac.r(this.GetCurrentText());
		}
		if (MatchesPath("/json/account_id"))
		{
			ac.G(this.GetCurrentText());
		}
		if (MatchesPath("/json/name/surname"))
		{
			ac.V(this.GetCurrentText());
		}
		if (MatchesPath("/json/root_info/root_namespace_id"))
		{
			ac.H(this.GetCurrentText());
		}
		if (MatchesPath("/json/team/id"))
		{
			ac.q(this.GetCurrentText());
		}
		if (MatchesPath("/json/team_member_id"))
		{
			ac.P(this.GetCurrentText());
		}
		if (MatchesPath("/json/team/name"))
		{
			ac.n(this.GetCurrentText());
		}
		if (MatchesPath("/json/account_type/.tag"))
		{
			ac.jO(ParseAccountType(this.GetCurrentText()));
		}
	}

	/// <summary>
	/// For an individual allocation, allocated goes to jj. For team allocations, jj takes
	/// user_within_team_space_allocated and falls back to zE() when zC() is still 0.
	/// </summary>
	private void ParseSpaceUsage(AccountInfo ac)
	{
		if (MatchesPath("/json/used"))
		{
			ac.jx(this.ReadLong());
		}
		AppendRaw("/json/allocation/.tag");
		if (Ba("individual", this.GetCurrentText()) == 0)
		{
			if (MatchesPath("/json/allocation/allocated"))
			{
				ac.jj(this.ReadLong());
			}
		}
		else
		{
			if (MatchesPath("/json/allocation/allocated"))
			{
				ac.Z(this.ReadLong());
			}
			if (MatchesPath("/json/allocation/used"))
			{
				ac.jl(this.ReadLong());
			}
			if (MatchesPath("/json/allocation/user_within_team_space_allocated"))
			{
				ac.jj(this.ReadLong());
			}
			if (ac.zC() == 0L)
			{
				ac.jj(ac.zE());
			}
		}
	}

	/// <summary>
	/// Search replies list items under /json/matches/[n]/metadata/metadata, and all other replies
	/// under /json/entries/[n]. n runs from 1 to GetItemCount.
	/// </summary>
	private void ParseEntries()
	{
		TextBuffer ac= new TextBuffer();
		// A top-level is_deleted of true marks every entry on this page through I(true).
		bool ae= MatchesPath("/json/is_deleted") && this.IsTrueLiteral();
		bool ag= MatchesPath("/json/matches");
		if (!ag)
		{
			AppendRaw("/json/entries");
		}
		int aj= GetItemCount();
		for (int am= 1; am <= aj; am++)
		{
			EntryMetadata an;
			an= new EntryMetadata();
			ac.t(ag ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", am);
			ParseEntry(ac.y(), an);
			if (ae)
			{
				an.I(true);
			}
			entries.Add(an);
			RaiseEntry(an.O(), an.M(), an.q(), an.iG(), an.P(), an.ir(), an.U(), an.iV(), an.y(), an.G());
		}
	}

	private void ParseEntry(string ac, EntryMetadata ae)
	{
		TextBuffer ag= new TextBuffer();
		bool aj= true;
		// A deleted tag sets I(true). Any tag except folder, or no tag at all, leaves aj true, and
		// jl then records 0 or 1.
		if (MatchesCombinedPath(ac, "/.tag"))
		{
			ag.dRo(this.GetCurrentText());
			ae.I(ag.dTW("deleted"));
			aj= !(ag.dTW("folder"));
		}
		ae.jl(aj ? 0 : 1);
		if (MatchesCombinedPath(ac, "/name"))
		{
			ae.V(this.GetCurrentText());
		}
		if (MatchesCombinedPath(ac, "/path_lower"))
		{
			ae.q(this.GetCurrentText());
		}
		// When ae.G() holds, only the tag, name and path_lower are read.
		if (ae.G())
		{
			return;
		}
		if (MatchesCombinedPath(ac, "/id"))
		{
			ae.w(this.GetCurrentText());
		}
		ae.j(0);
		if (MatchesCombinedPath(ac, "/sharing_info"))
		{
			// Checked in order: traverse_only (2) and no_access (3) only for folders, then
			// read_only (1). The value stays 0 when none of them is true.
			if (!(aj) && MatchesCombinedPath(ac, "/sharing_info/traverse_only") && this.IsTrueLiteral())
			{
				ae.j(2);
			}
			else
			{
				if (!(aj) && MatchesCombinedPath(ac, "/sharing_info/no_access") && this.IsTrueLiteral())
				{
					ae.j(3);
				}
				else
				{
					if (MatchesCombinedPath(ac, "/sharing_info/read_only") && this.IsTrueLiteral())
					{
						ae.j(1);
					}
				}
			}
			if (!(aj) && MatchesCombinedPath(ac, "/sharing_info/shared_folder_id"))
			{
				ae.n(this.GetCurrentText());
			}
			if (MatchesCombinedPath(ac, "/sharing_info/parent_shared_folder_id"))
			{
				ae.H(this.GetCurrentText());
			}
		}
		// Dates, hashes, revision and size are read only for non-folders. Dates are converted into
		// the DateFormat pattern.
		if (aj)
		{
			if (MatchesCombinedPath(ac, "/client_modified"))
			{
				ae.O(ConvertDate(this.GetCurrentText(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.y()));
			}
			if (MatchesCombinedPath(ac, "/export_info/export_as"))
			{
				ae.c(this.GetCurrentText());
			}
			if (MatchesCombinedPath(ac, "/content_hash"))
			{
				ae.r(this.GetCurrentText());
			}
			if (MatchesCombinedPath(ac, "/server_modified"))
			{
				ae.G(ConvertDate(this.GetCurrentText(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.y()));
			}
			if (MatchesCombinedPath(ac, "/rev"))
			{
				ag.dRo("rev:");
				ag.dRu(this.GetCurrentText());
				// A rev is stored with the rev: prefix added, and only when text follows the
				// prefix.
				if (ag.j() > 4)
				{
					ae.P(ag.y());
				}
			}
			if (MatchesCombinedPath(ac, "/size"))
			{
				ae.Z(this.ReadLong());
			}
		}
	}

	private void ParseSharedLinks()
	{
		TextBuffer ac= new TextBuffer();
		AppendRaw("/json/links");
		int ae= GetItemCount();
		for (int ag= 1; ag <= ae; ag++)
		{
			SharedLinkInfo aj;
			aj= new SharedLinkInfo();
			ac.t("/json/links/[%d]", ag);
			this.ParseSharedLink(ac.y(), aj);
			this.sharedLinks.Add(aj);
			this.RaiseLink(aj.zT(), aj.zh(), aj.zg(), aj.zk(), aj.zR(), aj.zl(), aj.zi());
		}
	}

	private void ParseSharedLink(string ac, SharedLinkInfo ae)
	{
		// A link without a .tag throws 600. A file tag gives 0, and any other tag gives 1.
		if (!(MatchesCombinedPath(ac, "/.tag")))
		{
			throw new EdiException(600, "Cannot parse shared link.");
		}
		ae.K(Ba("file", this.GetCurrentText()) == 0 ? 0 : 1);
		if (MatchesCombinedPath(ac, "/link_permissions/can_revoke"))
		{
			ae.n(this.IsTrueLiteral());
		}
		if (MatchesCombinedPath(ac, "/expires"))
		{
			ae.c(this.GetCurrentText());
		}
		if (MatchesCombinedPath(ac, "/id"))
		{
			ae.b(this.GetCurrentText());
		}
		if (MatchesCombinedPath(ac, "/name"))
		{
			ae.s(this.GetCurrentText());
		}
		if (MatchesCombinedPath(ac, "/path_lower"))
		{
			ae.L(this.GetCurrentText());
		}
		if (MatchesCombinedPath(ac, "/url"))
		{
			ae.w(this.GetCurrentText());
		}
		if (MatchesCombinedPath(ac, "/link_permissions/resolved_visibility/.tag"))
		{
			ae.e(ParseVisibility(this.GetCurrentText()));
		}
	}

	/// <summary>
	/// For an id: path, the part up to dTT('/') is looked up with get_metadata. JA then replaces
	/// that part with the entry's q() value.
	/// </summary>
	private void ResolveIdPath(TextBuffer ac)
	{
		if (IsIdPath(ac.y()))
		{
			TextBuffer ae;
			EntryMetadata ag;
			ae= new TextBuffer();
			ag= new EntryMetadata();
			ae.dRo(ac.y());
			ae.e(0, ae.dTT('/'));
			this.GetMetadataByPath(ae.y(), ag);
			ac.JA(ae.y(), ag.q());
		}
	}

	private void Upload(string ac, string ae)
	{
		// A resume (ele set and elc above 0) needs the session id from earlier chunks.
		if (ele && elc > 0L && uploadSessionId.j() == 0)
		{
			throw new EdiException(609, "UploadSessionId must be set before attempting to resume an upload.");
		}
		zY();
		TextBuffer ag;
		ag= new TextBuffer();
		bool aj;
		aj= false;
		long am= jk(this.uploadContent);
		// When zC holds and am is above 0 or elh is set, the data goes through ja and P, am is
		// taken from jr, and jc releases it in finally.
		if (!(am <= 0L && elh == null) && this.zC())
		{
			ja(ag);
			this.P(ag.y(), true, this.uploadContent, elh);
			aj= true;
			am= jr(ag.y());
		}
		TextBuffer an, ao;
		an= new TextBuffer();
		ao= new TextBuffer();
		int ap= Rn();
		TextBuffer at;
		try
		{
			an.dRo(vN());
			ao.dRo(vC());
			this.zz();
			// The upload body uses octet-stream. The content type saved from vN is restored in
			// finally, together with the values from vC and Rn and the elk flag.
			dWo("application/octet-stream");
			elk= true;
			at= new TextBuffer();
			// With content and ele set, chunks are sent through c, then upload_session/finish
			// commits them and the session id is cleared. Otherwise a single upload runs.
			if (am > 0L && ele)
			{
				Ou(0);
				c(am, this.uploadContent, ag.y());
				BuildUploadArgs(ac, ae, am, at);
				yn("arg", at.y());
				this.b("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
				uploadSessionId.D();
			}
			else
			{
				BuildUploadArgs(ac, ae, am, at);
				yn("arg", at.y());
				UploadSimple(am, ag.y());
			}
		}
		finally
		{
			if (aj)
			{
				jc(ag.y());
			}
			dWo(an.y());
			dim(ao.y());
			Ou(ap);
			elk= false;
			ClearRequestFlags();
		}
	}

	private void UploadSimple(long ac, string ae)
	{
		try
		{
			jS(ac);
			// When ju holds, the bytes in uploadContent go out directly. Otherwise b is called
			// with an empty body.
			bool ag= ju(ae);
			if (ag)
			{
				SendRequestContent("https://content.dropboxapi.com/2/files/upload", 2, this.uploadContent.dlv(), this.uploadContent.dSd(), true);
			}
			else
			{
				this.b("https://content.dropboxapi.com/2/files/upload", 2, "");
			}
		}
		finally
		{
			zp();
		}
	}

	/// <summary>
	/// The first chunk, with no session yet, goes to upload_session/start and stores the returned
	/// session_id. Later chunks go to append_v2, with a cursor arg built from elc as the offset.
	/// </summary>
	protected internal override void UploadSessionChunk(ByteBuffer ac, long ae)
	{
		bool ag= uploadSessionId.j() == 0;
		if (!ag)
		{
			TextBuffer aj;
			aj= new TextBuffer();
			aj.t("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", uploadSessionId.y(), elc);
			yn("arg", aj.y());
		}
		SendRequestContent(ag ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, ac.dlv(), ac.dSd(), ag);
		if (ag)
		{
			if (!(MatchesPath("/json/session_id")))
			{
				throw new EdiException(600, "Failed to create upload session.");
			}
			uploadSessionId.dRo(this.GetCurrentText());
		}
		// elc grows by each chunk's dSd(). For 4 MiB chunks, the second append carries offset
		// 4194304.
		elc += ac.dSd();
	}

	/// <summary>
	/// When skipQueryParameters is set, only the bare URL is copied into ae, and no custom or query
	/// pairs are added.
	/// </summary>
	private void BuildUrl(string ac, TextBuffer ae)
	{
		ae.dRo(ac);
		ae.e();
		if (skipQueryParameters)
		{
			return;
		}
		for (int ag= 0; ag < customHeaders.Count; ag++)
		{
			QueryParameter aj;
			aj= (QueryParameter)customHeaders[ag];
			yn(aj.f(), aj.b());
		}
		// A query string already on ac is cut off at ?, split on &, and each piece re-added
		// through yn. For a=1&b, this gives (a, 1) and (b, empty). A piece that starts with = is
		// skipped.
		int am= ae.dTT('?');
		if (am > -1)
		{
			StringList an;
			an= new StringList();
			e(ae.dTx(am + 1), "&", an);
			ae.e(0, am);
			TextBuffer ao, ap;
			ao= new TextBuffer();
			ap= new TextBuffer();
			for (int ag= 0; ag < an.r(); ag++)
			{
				ao.dRo(an.dCh(ag));
				int at;
				at= ao.dTT('=');
				if (at < 0 || at >= ao.j() - 1)
				{
					ap.D();
				}
				else if (at > 0)
				{
					ap.dRo(ao.dTx(at + 1));
					ao.e(0, at);
				}
				else
				{
					continue;
				}
				yn(ao.y(), ap.y());
			}
		}
		// The URL is rebuilt from elj as ?k=v&k2=v2, with each name and value passed through dTp.
		for (int ag= 0; ag < elj.Count; ag++)
		{
			QueryParameter aj;
			aj= (QueryParameter)elj[ag];
			ae.dRz(ag > 0 ? '&' : '?');
			ae.dTp(aj.f());
			ae.dRz('=');
			ae.dTp(aj.b());
		}
	}

	protected internal override void SendRequestContent(string ac, int ae, byte[] ag, int aj, bool am)
	{
		// A negative length means the whole array is sent.
		if (aj < 0)
		{
			aj= ag.Length;
		}
		// Unless authorization is skipped, the base token is filled from authSession whenever the
		// accessToken field is empty. The session is refreshed first when O() reports it needs
		// one.
		if (authSession.j() && !(skipAuthorization) && accessToken.j() == 0)
		{
			if (authSession.O())
			{
				authSession.f(false);
			}
			base.SetAccessToken(authSession.I());
		}
		TextBuffer an, ao, ap;
		an= new TextBuffer();
		ao= new TextBuffer();
		ap= new TextBuffer();
		try
		{
			// The skip flags blank the base token or the content type for this one call. Non-empty
			// saved values are restored in finally, even when sending fails.
			if (skipAuthorization)
			{
				ao.dRo(base.GetAccessToken());
				base.SetAccessToken("");
			}
			if (skipContentType)
			{
				ap.dRo(vN());
				dWo("");
			}
			this.BuildUrl(ac, an);
			jS(an.y());
			this.b(ag, 0, aj);
			Z(ae, am);
		}
		finally
		{
			if (ao.j() > 0)
			{
				base.SetAccessToken(ao.y());
			}
			if (ap.j() > 0)
			{
				dWo(ap.y());
			}
			// zz runs after every request except while elk is set, as in LoadAccountDetails and
			// Upload.
			if (!(elk))
			{
				this.zz();
			}
			zv();
			ClearRequestFlags();
		}
	}

	/// <summary>
	/// Clears the three request flags and then the base class flags. SendRequestContent and Upload
	/// call this in finally blocks.
	/// </summary>
	protected internal override void ClearRequestFlags()
	{
		skipAuthorization= false;
		skipContentType= false;
		skipQueryParameters= false;
		base.ClearRequestFlags();
	}

	/// <summary>
	/// Builds the message as Server Error [tag], followed by user_message or else error_summary. An
	/// unreadable reply gets a fixed text.
	/// </summary>
	protected internal override void ThrowApiError(TextBuffer ac)
	{
		TextBuffer ae;
		ae= new TextBuffer();
		this.ConfigureSecondaryWriter();
		try
		{
			secondaryWriter.dhF(ac.y());
			secondaryWriter.xt();
			secondaryWriter.dkg("/json/error/.tag");
			ae.t("Server Error [%s]", this.GetCurrentText());
			if (MatchesPath("/json/user_message"))
			{
				ae.f(": %s", this.GetCurrentText());
			}
			else
			{
				if (MatchesPath("/json/error_summary"))
				{
					ae.f(": %s", this.GetCurrentText());
					ae.dTE('.');
				}
			}
		}
		catch (System.Exception)
		{
			ae.dRo("Unable to parse the response error from the received data.");
		}
		// Token errors, such as expired_access_token in the tag, throw 603. All other errors throw
		// 600.
		if (ae.dTQ("invalid_access_token") || ae.dTQ("expired_access_token"))
		{
			throw new EdiException(603, ae.y());
		}
		throw new EdiException(600, ae.y());
	}

	/// <summary>
	/// Forwarded only when the constructor received a sink, as are RaiseEntry and RaiseLink;
	/// without one, all three do nothing.
	/// </summary>
	public override void OnStatus(int ac, int ae, bool[] ag)
	{
		if (eventSink != null)
		{
			eventSink.OnStatus(ac, ae, ag);
		}
	}

	public void RaiseEntry(string ac, string ae, string ag, int aj, string am, long an, int ao, string ap, string at, bool au)
	{
		if (eventSink != null)
		{
			eventSink.RaiseEntry(ac, ae, ag, aj, am, an, ao, ap, at, au);
		}
	}

	public void RaiseLink(string ac, string ae, string ag, string aj, int am, int an, string ao)
	{
		if (eventSink != null)
		{
			eventSink.RaiseLink(ac, ae, ag, aj, am, an, ao);
		}
	}

}

}
