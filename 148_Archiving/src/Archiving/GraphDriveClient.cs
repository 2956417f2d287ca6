/*
 * Talks to Microsoft Graph drive endpoints: it builds relative request paths from the current
 * drive and item selection, writes JSON bodies through primaryWriter, sends them, and reads
 * responses by JSON path into DriveItemBuilder and DriveItemRecord lists. As each entry is parsed,
 * its values are passed to the owner through the forwarding methods at the end. Settings live in
 * buffer fields that ResolveXPathValue also exposes by name, and ResetState restores their
 * defaults. Four flags (skipAuthorization, isAbsoluteUrl, decodeQueryValues, skipQueryParams) are
 * set just before one request and shape how the dp override and BuildRequestUrl send it. vx then
 * clears them, and dp calls vx in its finally block. Authorization comes from a stored value or
 * from an AuthSession set up with the Microsoft identity authorize and token URLs.
 */
using System;

namespace Archiving
{
/// <summary> 
/// Used to communicate with the Microsoft Graph API. 
/// </summary>
internal class GraphDriveClient : JsonXPathWriter, IClientForwarder, IBlobRequestTarget, ISecureClient
{
	/// <summary>
	/// The forwarder is kept only when the owner implements IClientForwarder; otherwise u, hQ and g
	/// drop their events. The session gets this instance as its third argument, and ResetState then
	/// repeats the same URL setup.
	/// </summary>
	public GraphDriveClient(object owner, object context) : base(owner, context)
	{
		if (owner is IClientForwarder)
		{
			forwarder = (IClientForwarder)owner;
		}
		authSession = new AuthSession(null, context, this);
		authSession.e("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
		ResetState();
	}

	/// <summary>
	/// Restores every setting and result to its default; the constructor and ResetWriter both call
	/// it, so a reset client starts from the same state as a new one.
	/// </summary>
	private void ResetState()
	{
		decodeQueryValues = false;
		skipAuthorization = false;
		isAbsoluteUrl = false;
		skipQueryParams = false;
		// -1 matches none of the list modes 0 to 3, so the first ListItems after a reset clears
		// the resource list instead of appending to it.
		lastListMode = -1;
		listDrivesScope = 0;
		listSharedResources = false;
		// -1 means no limit: ListDrives and ListItems add "$top" only when maxResults is above 0.
		maxResults = -1;
		renameIfExists = false;
		dWo("application/json");
		Ou(1);
		deltaPageUrl.D();
		conflictBehavior.D();
		copiedResourceId.D();
		copyPercentage.dRo("0.0");
		copyStatus.D();
		copyStatusUrl.D();
		copyToDrive.D();
		linkScope.dRo("anonymous");
		driveId.D();
		drives.Clear();
		drivesMarker.D();
		endpoint.dRo("https://graph.microsoft.com");
		groupId.D();
		elj.Clear();
		deltaToken.D();
		relativePath.D();
		remoteId.D();
		remotePath.D();
		resources.Clear();
		resourceData.dSm();
		resourceMarker.D();
		resumeUrl.D();
		searchMarker.D();
		siteId.D();
		userId.D();
		specialFolder.D();
		clientCreatedTime.D();
		clientModifiedTime.D();
		uploadExpDate.D();
		authorization.D();
		// The session is set up again with the same authorize and token URLs as in the
		// constructor, so a reset leaves it pointing at them.
		authSession.e("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
	}

	public override void dWz(string value)
	{
		// A copy of the value is kept so that vQ reports it and dp can re-apply it whenever the
		// base value is empty, such as after BC or a skipAuthorization request blanked it. A
		// non-empty copy also stops dp from taking authorization from the session.
		authorization.dRo(value);
		base.dWz(value);
	}

	public override string vQ()
	{
		// Returns the stored copy rather than the base value, which dp and BC may blank for a
		// single request.
		return authorization.y();
	}

	/// <summary>
	/// The link to the next page of delta results.
	/// </summary>
	public string GetItems()
	{
		return deltaPageUrl.y();
	}

	/// <summary>
	/// Sets the link to the next page of delta results; a non-empty value clears the delta token.
	/// </summary>
	public void SetDeltaPageUrl(string value)
	{
		// The page link and the delta token exclude each other: a non-empty value clears the other
		// field. The nested SetDeltaToken("") passes an empty value, so its own check fails and
		// the two setters cannot recurse into each other.
		if (((AuthenticatorBase)this).b(value) > 0 && ((AuthenticatorBase)this).b(GetDeltaToken()) > 0)
		{
			SetDeltaToken("");
		}
		deltaPageUrl.dRo(value);
	}

	/// <summary>
	/// The ID of the resource created by the last copy operation.
	/// </summary>
	public string GetCopiedResourceId()
	{
		return copiedResourceId.y();
	}

	/// <summary>
	/// The completion percentage of the last copy operation.
	/// </summary>
	public string GetCopyPercentage()
	{
		return copyPercentage.y();
	}

	/// <summary>
	/// The status of the last copy operation.
	/// </summary>
	public string ConfigureWriter()
	{
		return copyStatus.y();
	}

	/// <summary>
	/// The scope of created share links: "anonymous" or "organization".
	/// </summary>
	public string GetLinkScope()
	{
		return linkScope.y();
	}

	/// <summary>
	/// The scope of created share links: "anonymous" or "organization".
	/// </summary>
	public void SetLinkScope(string value)
	{
		// The value is checked on a separate buffer, so a rejected scope leaves linkScope
		// unchanged; the comparison and the stored value both use the buffer after scope.q().
		TextBuffer scope = new TextBuffer();
		scope.dRo(value);
		scope.q();
		if (!scope.dTW("anonymous") && !scope.dTW("organization"))
		{
			throw new EdiException(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
		}
		linkScope.dRo(scope.y());
	}

	/// <summary>
	/// The ID of the selected drive.
	/// </summary>
	public string IsJsonContent()
	{
		return driveId.y();
	}

	/// <summary>
	/// The ID of the selected drive.
	/// </summary>
	public void SetDriveId(string value)
	{
		driveId.dRo(value);
	}

	/// <summary>
	/// The drives returned by the last listing.
	/// </summary>
	public virtual ObjectList GetParentName()
	{
		return drives;
	}

	/// <summary>
	/// The link to the next page of drives.
	/// </summary>
	public string GetDrivesMarker()
	{
		return drivesMarker.y();
	}

	/// <summary>
	/// The link to the next page of drives.
	/// </summary>
	public void SetDrivesMarker(string value)
	{
		drivesMarker.dRo(value);
	}

	/// <summary>
	/// The base URL that request paths are appended to.
	/// </summary>
	public string GetEndpoint()
	{
		return endpoint.y();
	}

	/// <summary>
	/// The base URL that request paths are appended to.
	/// </summary>
	public void SetEndpoint(string value)
	{
		endpoint.dRo(value);
		endpoint.K();
		if (endpoint.j() == 0)
		{
			endpoint.dRo("https://graph.microsoft.com");
		}
		else if (endpoint.dTg("/"))
		{
			endpoint.e(0, endpoint.j() - 1);
		}
	}

	/// <summary>
	/// Whose drives are listed: 0 (current user), 1 (group) or 2 (site).
	/// </summary>
	public int ConfigureSecondaryWriter()
	{
		return listDrivesScope;
	}

	/// <summary>
	/// Whose drives are listed: 0 (current user), 1 (group) or 2 (site).
	/// </summary>
	public void SetListDrivesScope(int value)
	{
		// Only 0, 1 and 2 are accepted; ListDrives treats any other stored value as the default
		// user branch, so this check keeps the field inside the switch's named cases.
		if (value < 0 || value > 2)
		{
			throw new EdiException(202, "ListDrivesScope must be set to 0, 1, or 2.");
		}
		listDrivesScope = value;
	}

	/// <summary>
	/// The maximum number of results requested per page.
	/// </summary>
	public int GetContextValue()
	{
		return maxResults;
	}

	/// <summary>
	/// The maximum number of results requested per page.
	/// </summary>
	public void SetMaxResults(int value)
	{
		// Accepted values are -1 and 1 through 1000: 0, -2 and 1001 throw, while 1000 is kept.
		// With -1 no "$top" parameter is sent.
		if (!((value == -1 || value >= 1) && value <= 1000))
		{
			throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
		}
		maxResults = value;
	}

	/// <summary>
	/// A token representing the last call to Delta.
	/// </summary>
	public string GetDeltaToken()
	{
		return deltaToken.y();
	}

	/// <summary>
	/// A token representing the last call to Delta; a non-empty value clears the delta page link.
	/// </summary>
	public void SetDeltaToken(string value)
	{
		// Mirrors SetDeltaPageUrl: a non-empty token clears a pending page link, and the nested
		// call with "" leaves this token alone.
		if (((AuthenticatorBase)this).b(value) > 0 && ((AuthenticatorBase)this).b(GetItems()) > 0)
		{
			SetDeltaPageUrl("");
		}
		deltaToken.dRo(value);
	}

	/// <summary>
	/// The query parameters added to requests.
	/// </summary>
	public ObjectList GetQueryParams()
	{
		return queryParams;
	}

	/// <summary>
	/// The byte range requested when downloading.
	/// </summary>
	public string GetRange()
	{
		return ela.y();
	}

	/// <summary>
	/// The byte range requested when downloading.
	/// </summary>
	public void SetRange(string value)
	{
		ela.dRo(value);
	}

	/// <summary>
	/// The ID of the selected resource.
	/// </summary>
	public string GetRemoteId()
	{
		return remoteId.y();
	}

	/// <summary>
	/// The ID of the selected resource.
	/// </summary>
	public void SetRemoteId(string value)
	{
		remoteId.dRo(value);
	}

	/// <summary>
	/// The path of the selected resource.
	/// </summary>
	public string GetRemotePath()
	{
		return remotePath.y();
	}

	/// <summary>
	/// The path of the selected resource.
	/// </summary>
	public void WriteNull(string value)
	{
		remotePath.dRo(value);
	}

	/// <summary>
	/// Determines whether a file should be automatically renamed when it is created or given a new 
	/// name.
	/// </summary>
	public bool GetRenameIfExists()
	{
		return renameIfExists;
	}

	/// <summary>
	/// Determines whether a file should be automatically renamed when it is created or given a new 
	/// name.
	/// </summary>
	public void SetRenameIfExists(bool value)
	{
		renameIfExists = value;
	}

	/// <summary>
	/// The data downloaded or to be uploaded.
	/// </summary>
	public byte[] GetResourceData()
	{
		return resourceData.dlv();
	}

	/// <summary>
	/// The data downloaded or to be uploaded.
	/// </summary>
	public void SetResourceData(byte[] value)
	{
		resourceData.dCl(value);
	}

	/// <summary>
	/// The link to the next page of resources.
	/// </summary>
	public string GetResourceMarker()
	{
		return resourceMarker.y();
	}

	/// <summary>
	/// The link to the next page of resources.
	/// </summary>
	public void SetResourceMarker(string value)
	{
		resourceMarker.dRo(value);
	}

	/// <summary>
	/// The resources returned by the last listing.
	/// </summary>
	public virtual ObjectList GetResources()
	{
		return resources;
	}

	/// <summary>
	/// The resume URL of an in progress upload.
	/// </summary>
	public string GetResumeUrl()
	{
		return resumeUrl.y();
	}

	/// <summary>
	/// The resume URL of an in progress upload.
	/// </summary>
	public void SetResumeUrl(string value)
	{
		resumeUrl.dRo(value);
	}

	/// <summary>
	/// The link to the next page of search results.
	/// </summary>
	public string GetSearchMarker()
	{
		return searchMarker.y();
	}

	/// <summary>
	/// The link to the next page of search results.
	/// </summary>
	public void SetSearchMarker(string value)
	{
		searchMarker.dRo(value);
	}

	public AuthResult GetAuthResult()
	{
		return authSession.c();
	}

	/// <summary>
	/// Whether resources shared with the user are listed instead of the selected folder's children.
	/// </summary>
	public bool GetListSharedResources()
	{
		return listSharedResources;
	}

	public override void ResetWriter()
	{
		// The base state is reset first, then this client's fields and its session URLs.
		base.ResetWriter();
		ResetState();
	}

	protected internal override string ResolveXPathValue(ConfigItem item)
	{
		// Each named setting is handled in one branch: when item.dlz() is true the current value
		// is returned, otherwise the item's value is stored and the method ends by returning "".
		// "CopyToDocumentLibrary" and "URL" are aliases of "CopyToDrive" and "Endpoint".
		if (item.dCh("ClientCreatedTime"))
		{
			if (item.dlz())
			{
				return clientCreatedTime.y();
			}
			clientCreatedTime.dRo(item.dSd());
		}
		else if (item.dCh("ClientModifiedTime"))
		{
			if (item.dlz())
			{
				return clientModifiedTime.y();
			}
			clientModifiedTime.dRo(item.dSd());
		}
		else if (item.dCh("CopyStatusUrl"))
		{
			if (item.dlz())
			{
				return copyStatusUrl.y();
			}
			copyStatusUrl.dRo(item.dSd());
		}
		else if (item.dCh("CopyToDrive") || item.dCh("CopyToDocumentLibrary"))
		{
			if (item.dlz())
			{
				return copyToDrive.y();
			}
			copyToDrive.dRo(item.dSd());
		}
		else if (item.dCh("CreateLinkScope"))
		{
			if (item.dlz())
			{
				return GetLinkScope();
			}
			// Goes through SetLinkScope so a named setting gets the same "anonymous" or
			// "organization" check and error 202 as the public setter.
			SetLinkScope(item.dSd());
		}
		else if (item.dCh("Endpoint") || item.dCh("URL"))
		{
			if (item.dlz())
			{
				return GetEndpoint();
			}
			SetEndpoint(item.dSd());
		}
		else if (item.dCh("GroupId"))
		{
			if (item.dlz())
			{
				return groupId.y();
			}
			groupId.dRo(item.dSd());
		}
		else if (item.dCh("ListDrivesScope"))
		{
			if (item.dlz())
			{
				return ConfigureSecondaryWriter().ToString();
			}
			// Uses SetListDrivesScope so values outside 0 to 2 throw instead of being stored.
			SetListDrivesScope(item.dSg());
		}
		else if (item.dCh("ListSharedResources"))
		{
			if (item.dlz())
			{
				return listSharedResources ? "True" : "False";
			}
			// Stored directly; this flag also makes ParseResources read each entry's "remoteItem"
			// object.
			listSharedResources = item.dSi();
		}
		else if (item.dCh("MaxResults"))
		{
			if (item.dlz())
			{
				return GetContextValue().ToString();
			}
			// Uses SetMaxResults so values outside -1 and 1 to 1000 are rejected.
			SetMaxResults(item.dSg());
		}
		else if (item.dCh("RelativePath"))
		{
			if (item.dlz())
			{
				return relativePath.y();
			}
			relativePath.dRo(item.dSd());
		}
		else if (item.dCh("RenameIfExists"))
		{
			if (item.dlz())
			{
				return GetRenameIfExists() ? "True" : "False";
			}
			SetRenameIfExists(item.dSi());
		}
		else if (item.dCh("ResourceClientCreatedTime") && item.dlz())
		{
			int index = item.dlp();
			// The index refers to the current resources list, so valid values are 0 to
			// GetResourceCount() - 1; with 3 resources, 3 throws error 605.
			if (index < 0 || index >= GetResourceCount())
			{
				throw new EdiException(605, "Invalid index.");
			}
			return GetResource(index).zg();
		}
		else if (item.dCh("ResourceClientModifiedTime") && item.dlz())
		{
			int index = item.dlp();
			if (index < 0 || index >= GetResourceCount())
			{
				throw new EdiException(605, "Invalid index.");
			}
			return GetResource(index).zh();
		}
		else if (item.dCh("SiteId"))
		{
			if (item.dlz())
			{
				return siteId.y();
			}
			siteId.dRo(item.dSd());
		}
		else if (item.dCh("SubSites") && item.dlz())
		{
			TextBuffer result = new TextBuffer();
			// Reading this setting sends one request per page of sites, so it costs network calls
			// each time it is read.
			ListSubSites(result);
			return result.y();
		}
		else if (item.dCh("UploadExpDate"))
		{
			if (item.dlz())
			{
				return uploadExpDate.y();
			}
			uploadExpDate.dRo(item.dSd());
		}
		else if (item.dCh("UsersGroups") && item.dlz())
		{
			TextBuffer result = new TextBuffer();
			ListUserGroups(result);
			return result.y();
		}
		else if (item.dCh("Range"))
		{
			if (item.dlz())
			{
				return ela.y();
			}
			// Range and the next two settings take their values from item.dSW(), unlike the other
			// string settings, which use item.dSd().
			ela.dRo(item.dSW());
		}
		else if (item.dCh("UserId"))
		{
			if (item.dlz())
			{
				return userId.y();
			}
			userId.dRo(item.dSW());
		}
		else if (item.dCh("SpecialFolders"))
		{
			if (item.dlz())
			{
				return specialFolder.y();
			}
			specialFolder.dRo(item.dSW());
		}
		else
		{
			// Names not matched above are offered to the authentication session first; only
			// unclaimed names reach the base class.
			if (authSession != null && authSession.b(item))
			{
				return authSession.K(item);
			}
			// A LogLevel assignment is passed to the session and then also to the base class
			// below, so both receive the same level.
			if (item.dCh("LogLevel") && !item.dlz())
			{
				authSession.K(item);
			}
			return base.ResolveXPathValue(item);
		}
		return "";
	}

	/// <summary>
	/// Cancels the upload in progress at the resume URL.
	/// </summary>
	public void AbortUpload()
	{
		// The resume URL is a full upload session URL. It is sent as an absolute URL without
		// authorization, and its own query string is rebuilt with decoded values by
		// BuildRequestUrl.
		this.yT(resumeUrl.y(), "ResumeURL must be set before calling this method.");
		skipAuthorization = isAbsoluteUrl = decodeQueryValues = true;
		this.q(resumeUrl.y(), 6, "", false);
		// Clearing the resume URL, expiry and offset ends the session locally. Upload checks for a
		// non-zero elc without a resume URL, and clearing elc keeps a later Upload from trying to
		// resume the aborted session.
		resumeUrl.D();
		uploadExpDate.D();
		elc = 0L;
	}

	/// <summary>
	/// Adds a query parameter to the requests.
	/// </summary>
	public void MatchesCombinedPath(string name, string value)
	{
		// Parameters stored here are added to every request that does not set skipQueryParams, so
		// they stay in effect until removed from the list.
		r(queryParams, name, value, false);
	}

	/// <summary>
	/// Authorizes the session and applies the resulting authorization.
	/// </summary>
	public void Authorize()
	{
		// base.dWz is called directly, bypassing this class's override, so the authorization copy
		// stays empty. That lets dp keep taking the value from the session and refresh it when
		// authSession.O() reports it.
		authSession.f(true);
		base.dWz(authSession.I());
	}

	/// <summary> 
	/// Copies the selected file or folder. 
	/// </summary> 
	/// <param name="parentId">The ID of the folder in which to store the copy.</param>
	/// <param name="newName">The name of the copy.</param>
	public void CopyResource(string parentId, string newName)
	{
		EnsureResourceSelected();
		// Null is checked before each length test, so passing null for both arguments gives error
		// 604 rather than a failure inside the length check.
		bool hasTarget = newName != null && ((AuthenticatorBase)this).b(newName) != 0 || parentId != null && ((AuthenticatorBase)this).b(parentId) != 0;
		if (!hasTarget)
		{
			throw new EdiException(604, "At least one of NewName or ParentId must be specified when calling this method.");
		}
		// Copy requests use the "copy" action, ask for an asynchronous reply and record the status
		// monitor URL; see CopyOrMove.
		CopyOrMove(parentId, newName, true);
	}

	/// <summary> 
	/// Creates a new folder in the selected folder, or in the root of the drive. 
	/// </summary> 
	/// <returns>The ID of the created folder.</returns> 
	public string AppendRaw(string folderName)
	{
		// The folder is created under the selected item, or under the drive root when nothing is
		// selected, because BuildPath falls back to "/root".
		this.yT(folderName, "FolderName must be specified when calling this method.");
		TextBuffer path = new TextBuffer();
		BuildSelectedItemPath("children", "", path);
		UpdateConflictBehavior();
		base.ConfigureWriter();
		base.primaryWriter.xD();
		// The conflict value in this body comes straight from renameIfExists ("rename" or "fail"),
		// not from the conflictBehavior field set just above.
		base.primaryWriter.y("@microsoft.graph.conflictBehavior", renameIfExists ? "rename" : "fail", 2);
		base.primaryWriter.y("name", folderName, 2);
		// fileSystemInfo is written only when at least one client timestamp is set; an empty
		// timestamp inside it is handled by WriteOptionalString.
		if (clientCreatedTime.j() > 0 || clientModifiedTime.j() > 0)
		{
			base.primaryWriter.dkl("fileSystemInfo");
			base.primaryWriter.xD();
			WriteOptionalString("createdDateTime", clientCreatedTime.y(), 2);
			WriteOptionalString("lastModifiedDateTime", clientModifiedTime.y(), 2);
			base.primaryWriter.Bc();
		}
		base.primaryWriter.y("folder", "{}", 0);
		base.primaryWriter.Bc();
		this.b(path.y(), 2, base.primaryWriter.n());
		// The new folder's ID is read from the "id" field of the creation response.
		base.AppendRaw("/json/id");
		return GetCurrentText();
	}

	/// <summary> 
	/// Creates a sharing link to the selected item. 
	/// </summary> 
	/// <param name="view">True for a view link, false for an edit link.</param>
	/// <returns>The URL of the link.</returns> 
	public string CreateLink(bool view)
	{
		// The link body carries the type ("view" or "edit") and the configured scope; the URL is
		// read from "link/webUrl" in the response.
		EnsureResourceSelected();
		TextBuffer path = new TextBuffer();
		BuildSelectedItemPath("createLink", "", path);
		base.ConfigureWriter();
		base.primaryWriter.xD();
		base.primaryWriter.y("type", view ? "view" : "edit", 2);
		base.primaryWriter.y("scope", linkScope.y(), 2);
		base.primaryWriter.Bc();
		this.b(path.y(), 2, base.primaryWriter.n());
		base.AppendRaw("/json/link/webUrl");
		return GetCurrentText();
	}

	/// <summary> 
	/// Deletes the currently selected file or folder. 
	/// </summary> 
	public void DeleteResource()
	{
		EnsureResourceSelected();
		TextBuffer path = new TextBuffer();
		// No action is appended, so the request targets the item itself, for example
		// "/me/drive/items/ABC".
		BuildSelectedItemPath("", "", path);
		this.b(path.y(), 6, "");
	}

	/// <summary>
	/// Downloads the content of the selected file.
	/// </summary>
	public void DownloadFile()
	{
		EnsureResourceSelected();
		// The item's metadata is fetched first, both to reject folders and to pass its size on to
		// DownloadContent; this costs one extra request per download.
		DriveItemRecord item = new DriveItemRecord();
		FetchResource(GetRemoteId(), GetRemotePath(), relativePath.y(), item);
		if (item.zF() != 0)
		{
			throw new EdiException(607, "The currently selected resource is a folder and cannot be downloaded.");
		}
		DownloadContent(item.za());
	}

	/// <summary>
	/// Requests the latest delta token without listing existing changes.
	/// </summary>
	public void GetLatestDeltaToken()
	{
		// "latest" is a marker for ListItems mode 0, not a real link. It clears any stored delta
		// token, and ListItems turns it into the query parameter token=latest, clears it, and then
		// builds the plain "delta" path because no link or token remains.
		SetDeltaPageUrl("latest");
		ListChanges();
	}

	/// <summary>
	/// Retrieves the selected drive.
	/// </summary>
	public void GetDriveInfo()
	{
		TextBuffer path = new TextBuffer();
		DriveItemBuilder drive = new DriveItemBuilder();
		BuildDrivePath(path);
		// Unlike ListDrives, this drive path follows BuildDrivePath's order (drive, group, site,
		// user, then the current user) and ignores listDrivesScope.
		this.b(path.y(), 1, "");
		ParseDrive("/json", drive);
		// The drive list is replaced by this single drive, and the same drive event as a listing
		// is raised.
		ClearDrives();
		AddDrive(drive);
		RaiseDriveListed(drive.s(), drive.L(), drive.b(), drive.U(), drive.K(), drive.w());
	}

	/// <summary> 
	/// Retrieves the selected resource. 
	/// </summary> 
	public void GetResourceInfo()
	{
		EnsureResourceSelected();
		DriveItemRecord item = new DriveItemRecord();
		// The resource list is replaced by the single fetched item, and its values are passed to g
		// as for a listed item.
		FetchResource(GetRemoteId(), GetRemotePath(), relativePath.y(), item);
		ClearResources();
		AddResource(item);
		g(item.zQ(), item.zC(), item.zY(), item.zT(), item.zF(), item.zk(), item.zu(), item.za(), item.zS(), item.zR());
	}

	/// <summary> 
	/// Lists the changes since the last delta token. 
	/// </summary> 
	public void ListChanges()
	{
		ListItems(0, "");
	}

	/// <summary> 
	/// Lists the drives of the user, group or site selected by the drives scope. 
	/// </summary> 
	public void ListDrives()
	{
		TextBuffer path = new TextBuffer();
		// A stored marker is the server's full next-page URL, so it is sent as is, without the
		// endpoint prefix or extra query parameters.
		if (drivesMarker.j() > 0)
		{
			isAbsoluteUrl = skipQueryParams = true;
			path.dRo(drivesMarker.y());
		}
		else
		{
			switch (listDrivesScope)
			{
			case 1:
				// Scope 1 with no group ID and scope 2 with no site ID fall back to "/drives" and
				// "/sites/root/drives".
				if (groupId.j() > 0)
				{
					path.dRo("/groups/");
					path.dTp(groupId.y());
					path.dRu("/drives");
				}
				else
				{
					path.dRo("/drives");
				}
				break;
			case 2:
				if (siteId.j() > 0)
				{
					path.dRo("/sites/");
					path.dTp(siteId.y());
					path.dRu("/drives");
				}
				else
				{
					path.dRo("/sites/root/drives");
				}
				break;
			default:
				if (userId.j() > 0)
				{
					path.t("/users/%s/drives", new object[] { userId.y() });
				}
				else
				{
					path.dRo("/me/drives");
				}
				break;
			}
			if (maxResults > 0)
			{
				this.yE("$top", maxResults);
			}
		}
		this.b(path.y(), 1, "");
		// Drives from the previous page are kept only when base.p is set and this call followed a
		// marker; otherwise the list starts empty.
		if (!(base.p && drivesMarker.j() != 0))
		{
			ClearDrives();
		}
		ParseDrives();
		// With no next link the marker is cleared, so the next ListDrives call starts again from
		// the first page.
		SetDrivesMarker(MatchesPath("/json/@odata.nextLink") ? GetCurrentText() : "");
	}

	/// <summary> 
	/// Lists the resources of the selected folder, or those shared with the user. 
	/// </summary> 
	public void ListResources()
	{
		// Mode 3 lists items shared with the user; mode 1 lists the children of the selected
		// folder, or of the drive root when none is selected.
		ListItems(listSharedResources ? 3 : 1, "");
	}

	/// <summary> 
	/// Moves the selected item to the specified parent. 
	/// </summary> 
	/// <param name="parentId">The ID of the folder in which to move the selected item.</param>
	public void MoveResource(string parentId)
	{
		EnsureResourceSelected();
		t(parentId, "ParentId must be specified when calling this method.", true);
		// With copy false, CopyOrMove sends the body to the item itself instead of its "copy"
		// action, and no name or asynchronous header is added.
		CopyOrMove(parentId, "", false);
	}

	/// <summary>
	/// Reads the progress of the copy operation at the copy status URL.
	/// </summary>
	public void CheckCopyStatus()
	{
		this.yT(copyStatusUrl.y(), "CopyStatusURL must be set before calling this method.");
		// The status URL is an absolute monitor URL and is requested without authorization.
		skipAuthorization = isAbsoluteUrl = decodeQueryValues = true;
		this.b(copyStatusUrl.y(), 1, "");
		// Either percentage field name is accepted; when both are missing the value falls back to
		// "0.0".
		if (!TryReadText("/json/percentageComplete", copyPercentage) && !TryReadText("/json/percentComplete", copyPercentage))
		{
			copyPercentage.dRo("0.0");
		}
		if (!TryReadText("/json/status", copyStatus))
		{
			copyStatus.D();
		}
		if (!TryReadText("/json/resourceId", copiedResourceId))
		{
			copiedResourceId.D();
		}
		// A returned resource ID counts as completion, and completion forces the percentage to
		// 100. A reply holding only resourceId therefore leaves status "completed", percentage
		// "100.0" and the new item's ID in copiedResourceId.
		if (copiedResourceId.j() > 0)
		{
			copyStatus.dRo("completed");
		}
		if (copyStatus.dTW("completed"))
		{
			copyPercentage.dRo("100.0");
		}
	}

	/// <summary>
	/// Reads the state of the upload at the resume URL.
	/// </summary>
	public void GetUploadStatus()
	{
		// Like AbortUpload, this goes straight to the resume URL without authorization;
		// ParseUploadSession then updates the expiry and the next byte offset.
		this.yT(resumeUrl.y(), "ResumeURL must be set before calling this method.");
		skipAuthorization = isAbsoluteUrl = decodeQueryValues = true;
		this.b(resumeUrl.y(), 1, "");
		ParseUploadSession();
	}

	/// <summary> 
	/// Searches the selected folder for the specified query. 
	/// </summary> 
	public void Search(string query)
	{
		// Mode 2 appends the query to the "search" action of the selected item or root, for
		// example "/me/drive/root/search(q='report')".
		ListItems(2, query);
	}

	/// <summary> 
	/// Sends a custom request. 
	/// </summary> 
	/// <param name="httpMethod">GET, HEAD, POST, PUT, PATCH or DELETE.</param> 
	/// <param name="path">The path relative to the endpoint, or a full URL below it.</param> 
	/// <param name="body">The request body.</param> 
	public void SendCustomRequest(string httpMethod, string path, string body)
	{
		// Only the six method codes listed are accepted, and an empty path is rejected before any
		// URL is built.
		int method = r(httpMethod, 1);
		bool valid = method == 1 || method == 3 || method == 2 || method == 5 || method == 7 || method == 6;
		if (!valid)
		{
			throw new EdiException(202, "HttpMethod must be GET, HEAD, POST, PUT, PATCH, or DELETE.");
		}
		if (((AuthenticatorBase)this).b(path) == 0)
		{
			throw new EdiException(202, "RequestPath must not be empty.");
		}
		TextBuffer url = new TextBuffer();
		if (((AuthenticatorBase)this).b(path) >= endpoint.j() && j(endpoint.y(), path, endpoint.j()) == 0)
		{
			url.dRo(path);
			isAbsoluteUrl = decodeQueryValues = true;
		}
		else
		{
			if (path[0] != '/')
			{
				url.dRz('/');
			}
			url.dRu(path);
		}
		n(false, -1L, false);
		this.q(url.y(), method, body, false);
		// The response body is copied into resourceData; when base.IsJsonContent() holds, it is
		// also read into a text buffer and passed to WriteBufferContent.
		I(resourceData, false);
		if (base.IsJsonContent())
		{
			TextBuffer content = new TextBuffer();
			jH(content);
			WriteBufferContent(content);
		}
	}

	/// <summary> 
	/// Updates the selected resource from its entry in the resources collection. 
	/// </summary> 
	public void UpdateResource()
	{
		EnsureResourceSelected();
		// The selected item must already be in the resources list; its entry there holds the new
		// name, description, parent and eTag to send.
		DriveItemRecord item = FindResource(remoteId.y(), remotePath.y());
		if (item == null)
		{
			TextBuffer message = new TextBuffer();
			message.dRo("Could not find an item in the Resource");
			message.dRu("s collection property");
			message.f(" with the specified resource %s.", new object[] { remoteId.j() > 0 ? "id" : "path" });
			throw new EdiException(604, message.y());
		}
		PatchResource(item);
		// For files the PATCH reply is parsed into a new record and its content is re-uploaded.
		// Upload returns at once for an existing item when resourceData is empty, so an update
		// with no data changes only metadata.
		if (item.zF() == 0)
		{
			DriveItemRecord updated = new DriveItemRecord();
			ParseResource("/json", updated);
			Upload(updated, false);
		}
	}

	/// <summary>
	/// Uploads a new file with the specified name.
	/// </summary>
	/// <returns>The ID of the uploaded file.</returns>
	public string UploadFile(string fileName)
	{
		// The record only carries the name; Upload places the file under the selected folder, or
		// under the root, and the new ID is read from the last response's "id".
		this.yT(fileName, "FileName must be specified when calling this method.");
		DriveItemRecord item = new DriveItemRecord();
		item.xM(fileName);
		Upload(item, true);
		base.AppendRaw("/json/id");
		return GetCurrentText();
	}

	/// <summary>
	/// The list hooks below are virtual, so derived classes can change how drives and resources are
	/// stored; every listing and lookup in this class goes through them.
	/// </summary>
	protected internal virtual void AddDrive(DriveItemBuilder drive)
	{
		drives.Add((object)drive);
	}

	protected internal virtual void ClearDrives()
	{
		drives.Clear();
	}

	protected internal virtual void AddResource(DriveItemRecord item)
	{
		resources.Add((object)item);
	}

	protected internal virtual void ClearResources()
	{
		resources.Clear();
	}

	protected internal virtual int GetResourceCount()
	{
		return resources.Count;
	}

	protected internal virtual DriveItemRecord GetResource(int index)
	{
		// The cast assumes only DriveItemRecord entries were added, which holds for every
		// AddResource call in this class.
		return (DriveItemRecord)resources[index];
	}

	protected internal virtual void RaiseDriveListed(string ac, string ae, string ag, int aj, string am, string an)
	{
		u(ac, ae, ag, aj, am, an);
	}

	private void AppendRelativePath(string relative, TextBuffer path)
	{
		// An empty relative part leaves the path unchanged.
		if (((AuthenticatorBase)this).b(relative) == 0)
		{
			return;
		}
		TextBuffer part = new TextBuffer();
		part.dRo(relative);
		part.K();
		part.JA("\\\\", "/");
		part.JA("\\", "/");
		// Request paths here are relative, so a ":" can only come from an earlier call. The first
		// relative part opens path addressing with ":", and later parts do not repeat it.
		if (!path.dTQ(":"))
		{
			path.dRz(':');
		}
		// The slash between path and part is kept to one: a doubled one is dropped and a missing
		// one is added. "/me/drive/root" plus "Docs/a.txt" gives "/me/drive/root:/Docs/a.txt".
		if (path.dTg("/") && part.dTh("/"))
		{
			part.dTd(1);
		}
		else if (!path.dTg("/") && !part.dTh("/"))
		{
			path.dRz('/');
		}
		path.dTp(part.y());
	}

	private void BuildDrivePath(TextBuffer path)
	{
		// Precedence is driveId, then groupId, then siteId, then userId, then the signed-in user,
		// so a set drive ID overrides every other selection.
		if (driveId.j() > 0)
		{
			path.dRo("/drives/");
			path.dTp(driveId.y());
		}
		else if (groupId.j() > 0)
		{
			path.dRo("/groups/");
			path.dTp(groupId.y());
			path.dRu("/drive");
		}
		else if (siteId.j() > 0)
		{
			path.dRo("/sites/");
			path.dTp(siteId.y());
			path.dRu("/drive");
		}
		else if (userId.j() > 0)
		{
			path.t("/users/%s/drive", new object[] { userId.y() });
		}
		else
		{
			path.dRo("/me/drive");
		}
	}

	private void BuildSelectedItemPath(string action, string name, TextBuffer path)
	{
		BuildPath(action, GetRemoteId(), GetRemotePath(), relativePath.y(), name, path);
	}

	private void BuildItemPath(string action, string id, string itemPath, TextBuffer path)
	{
		BuildPath(action, id, itemPath, "", "", path);
	}

	private void BuildPath(string action, string id, string itemPath, string relative, string name, TextBuffer path)
	{
		BuildDrivePath(path);
		// An item ID wins over a path. The relative path applies only to the ID and special-folder
		// forms; in the path form, the item path itself becomes the relative part.
		if (((AuthenticatorBase)this).b(id) > 0)
		{
			path.dRu("/items/");
			path.dTp(id);
			AppendRelativePath(relative, path);
		}
		else if (((AuthenticatorBase)this).b(itemPath) > 0)
		{
			path.dRu("/root");
			AppendRelativePath(itemPath, path);
		}
		else if (specialFolder.j() > 0)
		{
			path.f("/special/%s", new object[] { specialFolder.y() });
			AppendRelativePath(relative, path);
		}
		else
		{
			path.dRu("/root");
		}
		// The name (used for new uploads) is added after the item part, so a file is addressed
		// inside the selected folder.
		AppendRelativePath(name, path);
		if (((AuthenticatorBase)this).b(action) > 0)
		{
			// With path addressing the path segment must be closed with ":" before the action.
			// "/me/drive/root:/Docs/a.txt" with "content" becomes
			// "/me/drive/root:/Docs/a.txt:/content", while "/me/drive/items/ABC" with "children"
			// becomes "/me/drive/items/ABC/children".
			if (path.dTQ(":"))
			{
				if (path.dTg("/"))
				{
					path.e(0, path.j() - 1);
				}
				path.dRz(':');
			}
			if (!path.dTg("/"))
			{
				path.dRz('/');
			}
			path.dRu(action);
		}
	}

	private void CopyOrMove(string parentId, string name, bool copy)
	{
		TextBuffer path = new TextBuffer();
		TextBuffer headers = new TextBuffer();
		TextBuffer savedHeaders = new TextBuffer();
		// The current headers are saved so the extra header used for this request can be removed
		// again in the finally block.
		savedHeaders.dRo(vC());
		headers.dRo(vC());
		if (copy)
		{
			if (headers.j() > 0 && !headers.dTg("\r\n"))
			{
				headers.dRu("\r\n");
			}
			// The asynchronous preference makes the copy reply carry a Location header with the
			// status monitor URL read at the end.
			headers.dRu("Prefer: respond-async\r\n");
		}
		BuildSelectedItemPath(copy ? "copy" : "", "", path);
		UpdateConflictBehavior();
		base.ConfigureWriter();
		base.primaryWriter.xD();
		base.primaryWriter.y("@microsoft.graph.conflictBehavior", conflictBehavior.y(), 2);
		if (copy)
		{
			WriteOptionalString("name", name, 2);
		}
		if (((AuthenticatorBase)this).b(parentId) > 0)
		{
			TextBuffer previousDrive = new TextBuffer();
			TextBuffer parent = new TextBuffer();
			parent.dRo(parentId);
			base.primaryWriter.dkl("parentReference");
			base.primaryWriter.xD();
			// For a copy to another drive, driveId is switched to the target so ResolveRootId
			// looks up that drive's root. The finally block puts the original drive back even if
			// the lookup throws.
			if (copy && copyToDrive.j() > 0)
			{
				base.primaryWriter.y("driveId", copyToDrive.y(), 2);
				previousDrive.dRo(driveId.y());
				driveId.dRo(copyToDrive.y());
			}
			try
			{
				ResolveRootId(parent);
			}
			finally
			{
				if (copy && copyToDrive.j() > 0)
				{
					driveId.dRo(previousDrive.y());
				}
			}
			base.primaryWriter.y("id", parent.y(), 2);
			base.primaryWriter.Bc();
		}
		base.primaryWriter.Bc();
		try
		{
			// The modified headers are applied only after the root lookup, so that lookup request
			// is sent without the asynchronous header.
			dim(headers.y());
			this.b(path.y(), copy ? 2 : 7, base.primaryWriter.n());
		}
		finally
		{
			dim(savedHeaders.y());
		}
		if (copy)
		{
			// Without a Location header there is no way to follow the copy, so error 600 is
			// raised; CheckCopyStatus reads from copyStatusUrl.
			copyStatusUrl.dRo(jn("Location"));
			if (copyStatusUrl.j() == 0)
			{
				throw new EdiException(600, "Server did not return copy status monitor URL.");
			}
		}
	}

	private void DownloadContent(long size)
	{
		TextBuffer path = new TextBuffer();
		TextBuffer headers = new TextBuffer();
		TextBuffer savedHeaders = new TextBuffer();
		TextBuffer range = new TextBuffer();
		savedHeaders.dRo(vC());
		try
		{
			BuildSelectedItemPath("content", "", path);
			jF(true);
			// A Range header is sent when an offset is recorded in elc or a range was set; jm
			// builds the header value from that state.
			if (elc > 0L || ela.j() > 0)
			{
				headers.dRo(vC());
				if (headers.j() > 0 && !headers.dTg("\r\n"))
				{
					headers.dRu("\r\n");
				}
				jm(range);
				headers.dRu("Range: ");
				headers.dRC(range.P());
				headers.dRu("\r\n");
				dim(headers.y());
			}
			f(true, size);
			this.q(path.y(), 1, "", false);
		}
		finally
		{
			// Headers are restored and this.zF() runs even if the request fails; the downloaded
			// data is copied into resourceData only after a successful request.
			dim(savedHeaders.y());
			this.zF();
		}
		I(resourceData, true);
	}

	private int ParseQuotaState(string state)
	{
		// Quota states map to 0 for "normal", 1 for "nearing", 2 for "critical" and 3 for any
		// other text.
		if (((AuthenticatorBase)this).Ba(state, "normal") == 0)
		{
			return 0;
		}
		if (((AuthenticatorBase)this).Ba(state, "nearing") == 0)
		{
			return 1;
		}
		if (((AuthenticatorBase)this).Ba(state, "critical") == 0)
		{
			return 2;
		}
		return 3;
	}

	private int ParseDriveType(string type)
	{
		// Drive types map to 0 for "personal", 1 for "business" and 2 for anything else.
		if (((AuthenticatorBase)this).Ba(type, "personal") == 0)
		{
			return 0;
		}
		if (((AuthenticatorBase)this).Ba(type, "business") == 0)
		{
			return 1;
		}
		return 2;
	}

	/// <summary>
	/// Matches by id when one is given; otherwise the first item whose path matches is returned.
	/// </summary>
	private DriveItemRecord FindResource(string id, string path)
	{
		// When an ID is given, paths are not compared at all, so a stale ID finds nothing even if
		// the path matches.
		bool byId = ((AuthenticatorBase)this).b(id) > 0;
		int count = GetResourceCount();
		for (int index = 0; index < count; index++)
		{
			DriveItemRecord item = GetResource(index);
			if (byId && ((AuthenticatorBase)this).Ba(id, item.zQ()) == 0)
			{
				return item;
			}
			if (!byId && ((AuthenticatorBase)this).Ba(path, item.zY()) == 0)
			{
				return item;
			}
		}
		return null;
	}

	protected internal void FetchResource(string id, string itemPath, string relative, DriveItemRecord item)
	{
		TextBuffer path = new TextBuffer();
		// Empty action and name give the plain item URL, and the response root "/json" is parsed
		// as one item.
		BuildPath("", id, itemPath, relative, "", path);
		this.b(path.y(), 1, "");
		ParseResource("/json", item);
	}

	/// <summary> 
	/// Gets the IDs of the sites below the selected site, or of all sites, separated by semicolons. 
	/// </summary> 
	private void ListSubSites(TextBuffer result)
	{
		TextBuffer path = new TextBuffer();
		StringList ids = new StringList();
		path.dRo("/sites");
		// With a site selected, the child sites of that site are listed; without one, all sites
		// are searched with an empty "search" parameter.
		if (siteId.j() > 0)
		{
			path.f("/%s/sites", new object[] { siteId.y() });
		}
		else
		{
			yn("search", "");
		}
		yn("$select", "id");
		this.b(path.y(), 1, "");
		base.AppendRaw("/json/value");
		int count = GetItemCount();
		// JSON array positions here start at 1. Each later page comes from the "@odata.nextLink"
		// URL, which is sent as is without the endpoint or extra parameters, and the loop ends
		// when a page has no items or no next link.
		while (count > 0)
		{
			for (int index = 1; index <= count; index++)
			{
				AppendIndexedPath("/json/value", index, "/id");
				ids.dCR(GetCurrentText());
			}
			if (TryReadText("/json/@odata.nextLink", path))
			{
				isAbsoluteUrl = skipQueryParams = true;
				this.b(path.y(), 1, "");
				count = GetItemCount();
			}
			else
			{
				count = 0;
			}
		}
		// The collected IDs are joined with ";", so three sites give "a;b;c" and none gives an
		// empty result.
		w(ids, ";", result);
	}

	/// <summary> 
	/// Gets the IDs of the groups the user belongs to, separated by semicolons. 
	/// </summary> 
	private void ListUserGroups(TextBuffer result)
	{
		TextBuffer path = new TextBuffer();
		StringList ids = new StringList();
		if (userId.j() > 0)
		{
			path.t("/users/%s/memberOf", new object[] { userId.y() });
		}
		else
		{
			path.dRo("/me/memberOf");
		}
		yn("$select", "id");
		this.b(path.y(), 1, "");
		base.AppendRaw("/json/value");
		int count = GetItemCount();
		while (count > 0)
		{
			for (int index = 1; index <= count; index++)
			{
				AppendIndexedPath("/json/value", index, "/@odata.type");
				// Membership lists can contain other directory objects, so only entries whose
				// "@odata.type" is "#microsoft.graph.group" contribute an ID.
				if (((AuthenticatorBase)this).Ba("#microsoft.graph.group", GetCurrentText()) == 0)
				{
					AppendIndexedPath("/json/value", index, "/id");
					ids.dCR(GetCurrentText());
				}
			}
			if (TryReadText("/json/@odata.nextLink", path))
			{
				isAbsoluteUrl = skipQueryParams = true;
				this.b(path.y(), 1, "");
				count = GetItemCount();
			}
			else
			{
				count = 0;
			}
		}
		w(ids, ";", result);
	}

	/// <summary>
	/// Lists changes (0), children (1), search results (2) or shared items (3), following a 
	/// page link when one is set.
	/// </summary>
	private void ListItems(int mode, string query)
	{
		TextBuffer path = new TextBuffer();
		bool isPageLink = true;
		switch (mode)
		{
		case 0:
			// A "latest" page link becomes the token=latest parameter and is cleared, so the delta
			// path built below asks for a current token without past changes.
			if (deltaPageUrl.dTi("latest"))
			{
				yn("token", "latest");
				deltaPageUrl.D();
			}
			if (deltaPageUrl.j() > 0)
			{
				path.dRo(deltaPageUrl.y());
			}
			else if (deltaToken.j() > 0)
			{
				path.dRo(deltaToken.y());
			}
			else
			{
				// The delta path ignores the selected item and starts from the drive root or
				// special folder, for example "/me/drive/root/delta".
				BuildItemPath("delta", "", "", path);
				isPageLink = false;
			}
			break;
		case 1:
			if (resourceMarker.j() > 0)
			{
				path.dRo(resourceMarker.y());
			}
			else
			{
				BuildSelectedItemPath("children", "", path);
				isPageLink = false;
			}
			break;
		case 3:
			if (resourceMarker.j() > 0)
			{
				path.dRo(resourceMarker.y());
			}
			else
			{
				if (userId.j() > 0)
				{
					path.t("/users/%s/drive/sharedWithMe", new object[] { userId.y() });
				}
				else
				{
					path.dRo("/me/drive/sharedWithMe");
				}
				isPageLink = false;
			}
			break;
		case 2:
			if (searchMarker.j() > 0)
			{
				path.dRo(searchMarker.y());
			}
			else
			{
				BuildSelectedItemPath("search", "", path);
				path.dRu("(q='");
				path.dTp(query);
				path.dRu("')");
				isPageLink = false;
			}
			break;
		}
		// Server page links already carry their own parameters, so "$top" is added only to paths
		// built here.
		if (!isPageLink && maxResults > 0)
		{
			this.yE("$top", maxResults);
		}
		// Page links are absolute and must not get the stored query parameters added again.
		isAbsoluteUrl = skipQueryParams = isPageLink;
		this.b(path.y(), 1, "");
		// Results are appended only when base.p is set, the previous call used the same mode and
		// this call followed a link. A search after a children listing therefore clears the list.
		if (!(base.p && lastListMode == mode && isPageLink))
		{
			ClearResources();
		}
		ParseResources();
		switch (mode)
		{
		case 0:
			// The reply has either a next link or a delta link. Setting the page link first and
			// the token second leaves exactly the non-empty one stored, and both empty when
			// neither is present.
			SetDeltaPageUrl(MatchesPath("/json/@odata.nextLink") ? GetCurrentText() : "");
			SetDeltaToken(MatchesPath("/json/@odata.deltaLink") ? GetCurrentText() : "");
			break;
		case 1:
		case 3:
			SetResourceMarker(MatchesPath("/json/@odata.nextLink") ? GetCurrentText() : "");
			break;
		case 2:
			SetSearchMarker(MatchesPath("/json/@odata.nextLink") ? GetCurrentText() : "");
			break;
		}
		// Stored after parsing so the next call can decide whether to append.
		lastListMode = mode;
	}

	private void ParseDrives()
	{
		TextBuffer itemPath = new TextBuffer();
		base.AppendRaw("/json/value");
		int count = GetItemCount();
		for (int index = 1; index <= count; index++)
		{
			DriveItemBuilder drive = new DriveItemBuilder();
			// Positions in the "value" array start at 1, and each parsed drive is added and
			// announced before the next one is read.
			itemPath.t("/json/value/[%d]", new object[] { index });
			ParseDrive(itemPath.y(), drive);
			AddDrive(drive);
			RaiseDriveListed(drive.s(), drive.L(), drive.b(), drive.U(), drive.K(), drive.w());
		}
	}

	private void ParseDrive(string basePath, DriveItemBuilder drive)
	{
		if (base.MatchesCombinedPath(basePath, "/quota/deleted"))
		{
			drive.f(ReadLong());
		}
		if (base.MatchesCombinedPath(basePath, "/description"))
		{
			drive.b(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/id"))
		{
			drive.K(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/name"))
		{
			drive.V(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/owner/user/id"))
		{
			drive.y(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/owner/user/displayName"))
		{
			drive.A(GetCurrentText());
		}
		// User and group owners write to the same two fields; when both appear, the group values,
		// read later, are kept.
		if (base.MatchesCombinedPath(basePath, "/owner/group/id"))
		{
			drive.y(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/owner/group/displayName"))
		{
			drive.A(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/quota/remaining"))
		{
			drive.D(ReadLong());
		}
		if (base.MatchesCombinedPath(basePath, "/quota/state"))
		{
			drive.s(ParseQuotaState(GetCurrentText()));
		}
		if (base.MatchesCombinedPath(basePath, "/quota/total"))
		{
			drive.t(ReadLong());
		}
		if (base.MatchesCombinedPath(basePath, "/driveType"))
		{
			drive.G(ParseDriveType(GetCurrentText()));
		}
		if (base.MatchesCombinedPath(basePath, "/quota/used"))
		{
			drive.q(ReadLong());
		}
	}

	private void ParseResources()
	{
		TextBuffer itemPath = new TextBuffer();
		base.AppendRaw("/json/value");
		int count = GetItemCount();
		for (int index = 1; index <= count; index++)
		{
			DriveItemRecord item = new DriveItemRecord();
			// With shared listings on, each entry's item data is read from its "remoteItem" object
			// instead of the entry itself.
			itemPath.t(listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]", new object[] { index });
			ParseResource(itemPath.y(), item);
			AddResource(item);
			g(item.zQ(), item.zC(), item.zY(), item.zT(), item.zF(), item.zk(), item.zu(), item.za(), item.zS(), item.zR());
		}
	}

	private void ParseResource(string basePath, DriveItemRecord item)
	{
		TextBuffer parentPath = new TextBuffer();
		if (base.MatchesCombinedPath(basePath, "/folder/childCount"))
		{
			item.G(ReadInteger());
		}
		if (base.MatchesCombinedPath(basePath, "/fileSystemInfo/createdDateTime"))
		{
			item.r(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/fileSystemInfo/lastModifiedDateTime"))
		{
			item.M(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/file/hashes/crc32Hash"))
		{
			item.D(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/createdDateTime"))
		{
			item.V(GetCurrentText());
		}
		// The deleted flag is set from whether a "deleted" member exists, not from its contents.
		item.O(base.MatchesCombinedPath(basePath, "/deleted"));
		if (base.MatchesCombinedPath(basePath, "/description"))
		{
			item.f(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/parentReference/driveId"))
		{
			item.t(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/eTag"))
		{
			item.H(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/id"))
		{
			item.Z(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/file/mimeType"))
		{
			item.xG(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/lastModifiedDateTime"))
		{
			item.xr(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/name"))
		{
			item.xM(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/parentReference/id"))
		{
			item.xD(GetCurrentText());
		}
		// The path value is cleared first, so an item without a parent reference path is left with
		// an empty one.
		item.xO("");
		if (base.MatchesCombinedPath(basePath, "/parentReference/path"))
		{
			parentPath.dRo(GetCurrentText());
			// The text after the first ":" of parentReference/path is passed to xV, so
			// "/drive/root:/Docs" gives "/Docs". When the reference path is non-empty, item.zx()
			// and item.zC() joined by "/" are stored via xO.
			item.xV(parentPath.dTx(parentPath.dTT(':') + 1));
			if (parentPath.j() > 0)
			{
				parentPath.t("%s/%s", new object[] { item.zx(), item.zC() });
				item.xO(parentPath.y());
			}
		}
		if (base.MatchesCombinedPath(basePath, "/file/hashes/quickXorHash"))
		{
			item.xf(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/file/hashes/sha1Hash"))
		{
			item.xt(GetCurrentText());
		}
		if (base.MatchesCombinedPath(basePath, "/size"))
		{
			item.xH(ReadLong());
		}
		// Entries with a "file" member get type 0 and everything else 1; DownloadFile,
		// UpdateResource and Upload treat non-zero as not a file.
		item.xK(base.MatchesCombinedPath(basePath, "/file") ? 0 : 1);
		if (base.MatchesCombinedPath(basePath, "/webUrl"))
		{
			item.xZ(GetCurrentText());
		}
		// Indexes 2, 1 and 0 are applied in turn, stopping at the first for which item.zB() is
		// non-empty; if none qualifies, the loop ends with index 0 applied.
		for (int index = 2; index >= 0; index--)
		{
			item.K(index);
			if (((AuthenticatorBase)this).b(item.zB()) > 0)
			{
				break;
			}
		}
	}

	private void ParseUploadSession()
	{
		TextBuffer range = new TextBuffer();
		secondaryWriter.dkg("/json/expirationDateTime");
		uploadExpDate.dRo(secondaryWriter.xf());
		secondaryWriter.dkg("/json/nextExpectedRanges/[1]");
		range.dRo(secondaryWriter.xf());
		// The first expected range has the form "start-" or "start-end", and only the start is
		// kept as the next upload offset, so "26214400-" sets elc to 26214400. A missing dash or
		// one at position 0 throws error 600.
		int dash = range.dTT('-');
		if (dash <= 0)
		{
			throw new EdiException(600, "Could not parse upload response.");
		}
		range.e(0, dash);
		elc = range.O();
	}

	private void UpdateConflictBehavior()
	{
		// renameIfExists takes precedence over ekx, and "fail" is used when neither is set.
		conflictBehavior.dRo(renameIfExists ? "rename" : ekx ? "replace" : "fail");
	}

	private void CreateUploadSession(DriveItemRecord item, bool isNew)
	{
		TextBuffer path = new TextBuffer();
		TextBuffer headers = new TextBuffer();
		TextBuffer savedHeaders = new TextBuffer();
		savedHeaders.dRo(vC());
		headers.dRo(vC());
		if (headers.j() > 0 && !headers.dTg("\r\n"))
		{
			headers.dRu("\r\n");
		}
		// When replacing an existing file, its eTag from item.zS() goes in an If-Match header, so
		// the session is created only if the server copy still has that eTag.
		if (!isNew && ((AuthenticatorBase)this).b(item.zS()) > 0)
		{
			headers.f("If-Match: %s\r\n", new object[] { item.zS() });
		}
		// A new file is addressed by name under the selected folder; an existing one by its own
		// stored path, without ID or selection.
		if (isNew)
		{
			BuildSelectedItemPath("createUploadSession", item.zC(), path);
		}
		else
		{
			BuildItemPath("createUploadSession", "", item.zY(), path);
		}
		UpdateConflictBehavior();
		base.ConfigureWriter();
		base.primaryWriter.xD();
		base.primaryWriter.dkl("item");
		base.primaryWriter.xD();
		// Existing files are always replaced; new files use the computed conflict behavior and may
		// also carry their name and client timestamps.
		base.primaryWriter.y("@microsoft.graph.conflictBehavior", isNew ? conflictBehavior.y() : "replace", 2);
		if (isNew)
		{
			base.primaryWriter.y("name", item.zC(), 2);
			if (clientCreatedTime.j() > 0 || clientModifiedTime.j() > 0)
			{
				base.primaryWriter.dkl("fileSystemInfo");
				base.primaryWriter.xD();
				WriteOptionalString("createdDateTime", clientCreatedTime.y(), 2);
				WriteOptionalString("lastModifiedDateTime", clientModifiedTime.y(), 2);
				base.primaryWriter.Bc();
			}
		}
		base.primaryWriter.Bc();
		base.primaryWriter.Bc();
		try
		{
			dim(headers.y());
			this.b(path.y(), 2, base.primaryWriter.n());
		}
		finally
		{
			dim(savedHeaders.y());
		}
		// Both the expiry and the upload URL must be present. The reply fills uploadExpDate and
		// resumeUrl, which later chunk and whole uploads send their data to.
		if (!(TryReadText("/json/expirationDateTime", uploadExpDate) && TryReadText("/json/uploadUrl", resumeUrl)))
		{
			throw new EdiException(600, "Failed to create upload session.");
		}
	}

	private void ResolveRootId(TextBuffer id)
	{
		// Only a parent given as "root" is resolved; any other value is taken as an item ID and
		// left unchanged.
		if (!id.dTi("root"))
		{
			return;
		}
		TextBuffer path = new TextBuffer();
		BuildDrivePath(path);
		// The lookup requests just the "id" of the current drive's root and writes it back into
		// the given buffer.
		path.dRu("/root");
		yn("$select", "id");
		this.b(path.y(), 1, "");
		base.AppendRaw("/json/id");
		id.dRo(GetCurrentText());
	}

	private void Upload(DriveItemRecord item, bool isNew)
	{
		// Resuming needs a recorded offset and the resume URL of the open session.
		if (ele && elc > 0L && resumeUrl.j() == 0)
		{
			throw new EdiException(609, "ResumeURL must be set before attempting to resume an upload.");
		}
		zY();
		TextBuffer tempFile = new TextBuffer();
		bool createdTempFile = false;
		long length = jk(resourceData);
		// Folders are never uploaded, and an existing item with no data is left untouched; a new
		// file with no data is still created empty.
		if (item.zF() != 0 || (length == 0L && !isNew))
		{
			return;
		}
		// When this.zC() holds and there is data or elh is set, the content is written to a
		// temporary file first and the length is taken from that file.
		if ((length > 0L || elh != null) && this.zC())
		{
			ja(tempFile);
			this.P(tempFile.y(), true, resourceData, elh);
			createdTempFile = true;
			length = jr(tempFile.y());
		}
		TextBuffer savedContentType = new TextBuffer();
		TextBuffer savedHeaders = new TextBuffer();
		// Content type, headers and mode are saved here and restored in the finally block, along
		// with the temporary file, whatever path the upload takes.
		int savedMode = Rn();
		try
		{
			savedContentType.dRo(vN());
			savedHeaders.dRo(vC());
			this.zz();
			// While elk is set, dp skips this.zz() after each request, so state set up for the
			// upload lasts across all of its requests.
			elk = true;
			// Empty files skip the upload session: a single request to the "content" action sends
			// a zero-length body with the conflict behavior as a query parameter.
			if (length == 0L)
			{
				TextBuffer path = new TextBuffer();
				BuildSelectedItemPath("content", item.zC(), path);
				UpdateConflictBehavior();
				yn("@microsoft.graph.conflictBehavior", conflictBehavior.y());
				dWo("application/octet-stream");
				try
				{
					jS(0L);
					this.b(path.y(), 5, "");
				}
				finally
				{
					zp();
				}
			}
			else
			{
				// A new session is created unless an earlier one is being resumed from a recorded
				// offset.
				if (!(ele && elc > 0L))
				{
					CreateUploadSession(item, isNew);
				}
				dWo("application/octet-stream");
				// When ele is set the data goes out in parts through c(...), and BJ sends each
				// part with its own Content-Range; otherwise UploadWhole sends it in one request.
				if (ele)
				{
					Ou(0);
					c(length, resourceData, tempFile.y());
				}
				else
				{
					UploadWhole(length, tempFile.y());
				}
			}
		}
		finally
		{
			if (createdTempFile)
			{
				jc(tempFile.y());
			}
			dWo(savedContentType.y());
			dim(savedHeaders.y());
			Ou(savedMode);
			elk = false;
			vx();
		}
	}

	private void EnsureResourceSelected()
	{
		// Either an ID or a path is enough; BuildPath prefers the ID when both are set.
		if (remoteId.j() == 0 && remotePath.j() == 0)
		{
			throw new EdiException(604, "A resource must be selected using RemoteId or RemotePath before attempting this operation.");
		}
	}

	private void PatchResource(DriveItemRecord item)
	{
		TextBuffer path = new TextBuffer();
		TextBuffer headers = new TextBuffer();
		TextBuffer savedHeaders = new TextBuffer();
		TextBuffer parent = new TextBuffer();
		savedHeaders.dRo(vC());
		headers.dRo(vC());
		if (headers.j() > 0 && !headers.dTg("\r\n"))
		{
			headers.dRu("\r\n");
		}
		// With an eTag on the record, the update applies only if the server item still matches it.
		if (((AuthenticatorBase)this).b(item.zS()) > 0)
		{
			headers.f("If-Match: %s\r\n", new object[] { item.zS() });
		}
		BuildItemPath("", item.zQ(), item.zY(), path);
		UpdateConflictBehavior();
		base.ConfigureWriter();
		base.primaryWriter.xD();
		base.primaryWriter.y("@microsoft.graph.conflictBehavior", conflictBehavior.y(), 2);
		base.primaryWriter.y("name", item.zC(), 2);
		WriteOptionalString("description", item.zT(), 2);
		parent.dRo(item.zJ());
		// A parent ID of "root" is turned into the real root ID before being sent.
		ResolveRootId(parent);
		if (parent.j() > 0)
		{
			base.primaryWriter.dkl("parentReference");
			base.primaryWriter.xD();
			base.primaryWriter.y("id", parent.y(), 2);
			base.primaryWriter.Bc();
		}
		else if (((AuthenticatorBase)this).b(item.zx()) > 0)
		{
			parent.dRo("/drive/root:");
			parent.dRu(item.zx());
			base.primaryWriter.dkl("parentReference");
			base.primaryWriter.xD();
			base.primaryWriter.y("path", parent.y(), 2);
			base.primaryWriter.Bc();
		}
		if (clientCreatedTime.j() > 0 || clientModifiedTime.j() > 0)
		{
			base.primaryWriter.dkl("fileSystemInfo");
			base.primaryWriter.xD();
			WriteOptionalString("createdDateTime", clientCreatedTime.y(), 2);
			WriteOptionalString("lastModifiedDateTime", clientModifiedTime.y(), 2);
			base.primaryWriter.Bc();
		}
		base.primaryWriter.Bc();
		try
		{
			dim(headers.y());
			this.b(path.y(), 7, base.primaryWriter.n());
		}
		finally
		{
			dim(savedHeaders.y());
		}
		// The sent client timestamps are copied back into the record so the resources list matches
		// what the server was told.
		if (clientCreatedTime.j() > 0)
		{
			item.r(clientCreatedTime.y());
		}
		if (clientModifiedTime.j() > 0)
		{
			item.M(clientModifiedTime.y());
		}
	}

	private void UploadWhole(long length, string fileName)
	{
		// The whole content goes in one range: a length of 1000 gives "bytes 0-999/1000".
		AddContentRangeHeader(0L, length - 1L, length);
		bool inMemory = ju(fileName);
		// The request is skipped only when ju(fileName) is true and resourceData.dSd() is 0.
		if (!inMemory || resourceData.dSd() != 0)
		{
			try
			{
				jS(length);
				skipAuthorization = isAbsoluteUrl = decodeQueryValues = true;
				if (inMemory)
				{
					dp(resumeUrl.y(), 5, resourceData.dlv(), resourceData.dSd(), true);
				}
				else
				{
					this.b(resumeUrl.y(), 5, "");
				}
			}
			finally
			{
				zp();
			}
		}
	}

	protected internal override void BJ(ByteBuffer chunk, long totalLength)
	{
		skipAuthorization = isAbsoluteUrl = decodeQueryValues = true;
		// The range starts at the recorded offset: elc 0 with a 327680-byte part of 1000000 gives
		// "bytes 0-327679/1000000".
		AddContentRangeHeader(elc, elc + chunk.dSd() - 1L, totalLength);
		dp(resumeUrl.y(), 5, chunk.dlv(), chunk.dSd(), true);
		// The offset is first set to the total length. A 202 status means more is expected, and
		// ParseUploadSession then replaces it with the server's next start, while a final reply
		// leaves it at the total.
		elc = totalLength;
		TextBuffer status = new TextBuffer();
		status.dRo(this.bz());
		if (status.dTQ("202"))
		{
			ParseUploadSession();
		}
	}

	private void AddContentRangeHeader(long start, long end, long total)
	{
		TextBuffer header = new TextBuffer();
		// The header is passed alone to dim, replacing the current extra headers; callers restore
		// the saved headers afterwards.
		header.dRu("Content-Range: bytes ");
		header.dRF(start);
		header.dRz('-');
		header.dRF(end);
		header.dRz('/');
		header.dRF(total);
		header.dRu("\r\n");
		dim(header.y());
	}

	private void BuildRequestUrl(string path, TextBuffer url)
	{
		if (!isAbsoluteUrl)
		{
			url.dRo(endpoint.y());
			url.dRu("/v1.0");
		}
		url.dRu(path);
		url.e();
		// Page links stop here with their own query untouched and without the stored or
		// per-request parameters.
		if (skipQueryParams)
		{
			return;
		}
		for (int index = 0; index < queryParams.Count; index++)
		{
			QueryParameter param = (QueryParameter)queryParams[index];
			yn(param.f(), param.b());
		}
		// An existing query string is split on "&", cut from the URL and re-added pair by pair. A
		// pair starting with "=" is skipped, and a pair without "=" or ending in "=" keeps its
		// whole text as the name with an empty value.
		int queryStart = url.dTT('?');
		if (queryStart > -1)
		{
			StringList pairs = new StringList();
			e(url.dTx(queryStart + 1), "&", pairs);
			url.e(0, queryStart);
			TextBuffer name = new TextBuffer();
			TextBuffer value = new TextBuffer();
			for (int index = 0; index < pairs.r(); index++)
			{
				name.dRo(pairs.dCh(index));
				int separator = name.dTT('=');
				if (separator >= 0 && separator < name.j() - 1)
				{
					if (separator <= 0)
					{
						continue;
					}
					value.dRo(name.dTx(separator + 1));
					name.e(0, separator);
				}
				else
				{
					value.D();
				}
				// With decoding on, names and values pass through M(), and values for which
				// ByteConverter.wJ holds are rewritten via dRv before being added again.
				if (decodeQueryValues)
				{
					name.M();
					value.M();
					if (ByteConverter.wJ(value.P()))
					{
						value.dRv(value.P());
					}
				}
				yn(name.y(), value.y());
			}
		}
		// The elj parameters are written after the bare path, joined by "?" for the first and "&"
		// for the rest, with their text added as stored.
		for (int index = 0; index < elj.Count; index++)
		{
			QueryParameter param = (QueryParameter)elj[index];
			url.dRz(index > 0 ? '&' : '?');
			url.dTp(param.f());
			url.dRz('=');
			url.dTp(param.b());
		}
	}

	private bool HasQueryParameter(string url, string name)
	{
		TextBuffer key = new TextBuffer();
		TextBuffer rest = new TextBuffer();
		rest.dRo(url);
		// Only the part after "?" is scanned. Each key up to "=" is compared with the name, and a
		// key at position 0 ends the scan, so "?tempauth=x&a=1" finds "tempauth".
		int index = rest.dTR("?");
		if (index < 0)
		{
			return false;
		}
		rest.dTd(index + 1);
		while (rest.j() > 0)
		{
			index = rest.dTR("=");
			if (index <= 0)
			{
				break;
			}
			key.c(rest.y(), index);
			key.e();
			if (key.dTW(name))
			{
				return true;
			}
			index = rest.dTR("&");
			if (index < 0)
			{
				rest.D();
			}
			else
			{
				rest.dTd(index + 1);
			}
		}
		return false;
	}

	protected internal override void dp(string url, int method, byte[] data, int length, bool flag)
	{
		// A negative length means the whole array is sent.
		if (length < 0)
		{
			length = data.Length;
		}
		// A stored authorization value that the base lost, for example through BC, is put back
		// before sending.
		if (!skipAuthorization && authorization.j() > 0 && base.vQ().Length == 0)
		{
			base.dWz(authorization.y());
		}
		// Without a stored value, authorization comes from the session, which is refreshed first
		// when authSession.O() reports it.
		if (authSession.j() && !skipAuthorization && authorization.j() == 0)
		{
			if (authSession.O())
			{
				authSession.f(false);
			}
			base.dWz(authSession.I());
		}
		TextBuffer requestUrl = new TextBuffer();
		TextBuffer savedAuthorization = new TextBuffer();
		try
		{
			// For presigned URLs the base authorization is blanked for this request only and
			// restored in the finally block if it was set.
			if (skipAuthorization)
			{
				savedAuthorization.dRo(base.vQ());
				base.dWz("");
			}
			BuildRequestUrl(url, requestUrl);
			jS(requestUrl.y());
			this.b(data, 0, length);
			Z(method, flag);
		}
		finally
		{
			if (savedAuthorization.j() > 0)
			{
				base.dWz(savedAuthorization.y());
			}
			// Teardown runs even when the request throws. vx clears all four per-request flags, so
			// a flag set by a caller affects just one request.
			if (!elk)
			{
				this.zz();
			}
			zv();
			vx();
		}
	}

	protected internal override void vx()
	{
		// All four request flags return to false before the base teardown.
		decodeQueryValues = skipAuthorization = isAbsoluteUrl = skipQueryParams = false;
		base.vx();
	}

	protected internal override void dii(TextBuffer response)
	{
		TextBuffer message = new TextBuffer();
		base.ConfigureSecondaryWriter();
		try
		{
			// The error body is parsed as JSON into a message such as "Server Error [code]: text",
			// or "Server Error: text" when there is no code.
			secondaryWriter.dhF(response.y());
			secondaryWriter.xt();
			message.dRo("Server Error");
			if (MatchesPath("/json/error/code"))
			{
				message.f(" [%s]: ", new object[] { GetCurrentText() });
			}
			else
			{
				message.dRu(": ");
			}
			secondaryWriter.dkg("/json/error/message");
			message.dRu(secondaryWriter.xf());
		}
		catch (Exception)
		{
			message.dRo("Unable to parse the response error from the received data.");
		}
		// Messages mentioning denied or missing authentication get code 603 and all others 600;
		// this method throws in every case.
		if (message.dTQ("accessDenied") || message.dTQ("unauthenticated") || message.dTQ("Unauthorized"))
		{
			throw new EdiException(603, message.y());
		}
		throw new EdiException(600, message.y());
	}

	public override void BC(string url, bool[] flags)
	{
		// URLs carrying a "tempauth" parameter are already signed, so the base authorization is
		// blanked. The stored copy stays, and dp restores it for later requests.
		if (HasQueryParameter(url, "tempauth"))
		{
			base.dWz("");
		}
		base.BC(url, flags);
	}

	public void u(string ac, string ae, string ag, int aj, string am, string an)
	{
		// Listing events are forwarded only when the owner implements IClientForwarder.
		if (forwarder != null)
		{
			forwarder.u(ac, ae, ag, aj, am, an);
		}
	}

	public override void hQ(int ac, int ae, bool[] ag)
	{
		if (forwarder != null)
		{
			forwarder.hQ(ac, ae, ag);
		}
	}

	public virtual void g(string ac, string ae, string ag, string aj, int am, string an, string ao, long ap, string at, bool au)
	{
		if (forwarder != null)
		{
			forwarder.g(ac, ae, ag, aj, am, an, ao, ap, at, au);
		}
	}

#region Private Members
	private ObjectList drives = new ObjectList();
	private ObjectList queryParams = new ObjectList();
	private ObjectList resources = new ObjectList();
	/// <summary>
	/// Holds the authorization set through dWz; it stays empty when authorization comes from the
	/// session.
	/// </summary>
	private TextBuffer authorization = new TextBuffer();
	/// <summary>
	/// May briefly hold "latest", which ListItems reads as a request for a fresh delta token.
	/// </summary>
	private TextBuffer deltaPageUrl = new TextBuffer();
	private TextBuffer copiedResourceId = new TextBuffer();
	private TextBuffer copyPercentage = new TextBuffer();
	private TextBuffer copyStatus = new TextBuffer();
	private TextBuffer copyStatusUrl = new TextBuffer();
	private TextBuffer copyToDrive = new TextBuffer();
	private TextBuffer linkScope = new TextBuffer();
	private TextBuffer driveId = new TextBuffer();
	private TextBuffer drivesMarker = new TextBuffer();
	private TextBuffer endpoint = new TextBuffer();
	private TextBuffer groupId = new TextBuffer();
	/// <summary>
	/// Holds the full delta link URL, which ListItems sends as an absolute request path.
	/// </summary>
	private TextBuffer deltaToken = new TextBuffer();
	private TextBuffer relativePath = new TextBuffer();
	private TextBuffer remoteId = new TextBuffer();
	private TextBuffer remotePath = new TextBuffer();
	private ByteBuffer resourceData = new ByteBuffer();
	private TextBuffer resourceMarker = new TextBuffer();
	private TextBuffer resumeUrl = new TextBuffer();
	private TextBuffer searchMarker = new TextBuffer();
	private TextBuffer siteId = new TextBuffer();
	private TextBuffer clientCreatedTime = new TextBuffer();
	private TextBuffer clientModifiedTime = new TextBuffer();
	private TextBuffer uploadExpDate = new TextBuffer();
	private TextBuffer userId = new TextBuffer();
	private TextBuffer specialFolder = new TextBuffer();
	private int listDrivesScope;
	private bool listSharedResources;
	private int maxResults;
	private bool renameIfExists;
	private IClientForwarder forwarder = null;
	private AuthSession authSession;
	/// <summary>
	/// Recomputed by UpdateConflictBehavior before each body that uses it.
	/// </summary>
	private TextBuffer conflictBehavior = new TextBuffer();
	/// <summary>
	/// The four flags below apply to one request each: callers set them just before sending, and vx
	/// resets them.
	/// </summary>
	private bool decodeQueryValues;
	private bool skipAuthorization;
	private bool isAbsoluteUrl;
	private bool skipQueryParams;
	/// <summary>
	/// The mode of the last ListItems call, or -1 after a reset; it decides whether a followed page
	/// is appended.
	/// </summary>
	private int lastListMode;
#endregion
}
}
