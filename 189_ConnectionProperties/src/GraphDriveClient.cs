/*
 * Talks to Microsoft Graph drive endpoints to list, search, track changes to, create, upload,
 * download, update, copy and delete drive items, and to list sub-sites and the caller's groups.
 * Settings live in TextBuilder fields and are read or written by name through ResolveSetting, and
 * BuildDriveRoot with BuildUrl turns the drive selection and the selected item (RemoteId,
 * RemotePath, RelativePath or a special folder) into a relative Graph path. Before a request, four
 * per-request flags are set; they change how BuildRequestUrl forms the final URL and whether
 * SendRequestBody sends the access token, and EndRequest clears them. Responses are parsed into
 * DriveItem objects kept in Items, and each listed row is handed to the owner when it implements
 * IFormattedWriter. Paging and delta links from one list call are stored and picked up by the next
 * call of the same kind.
 */
using System;
namespace ConnectionProperties
{
	internal class GraphDriveClient : JsonPathNode, IFormattedWriter, IValueWriter, IBlockWriter
	{
		/// <summary>
		/// Kept within 0..2 by SetListDrivesScope; GetParentName returns it.
		/// </summary>
		private int listDrivesScope;
		private bool listSharedResources;
		/// <summary>
		/// -1 or 1..1000 (enforced by SetMaxResults); only a positive value adds $top, and only to
		/// a first-page list request.
		/// </summary>
		private int maxResults;
		/// <summary>
		/// When true, UpdateConflictBehavior picks "rename" ahead of the eej check, and
		/// CreateFolder writes "rename" instead of "fail".
		/// </summary>
		private bool renameIfExists;
		private AuthHandler auth;
		private bool normalizeQuery;
		/// <summary>
		/// Per-request flag: SendRequestBody blanks the base access token for the request and puts
		/// it back afterwards.
		/// </summary>
		private bool omitAuthorization;
		/// <summary>
		/// Per-request flag: BuildRequestUrl does not prefix the base URL and "/v1.0", so the path
		/// passed in must already be a full URL.
		/// </summary>
		private bool urlIsAbsolute;
		/// <summary>
		/// Per-request flag: BuildRequestUrl returns right after the path is set, so the URL's own
		/// query is not split or rebuilt.
		/// </summary>
		private bool parseQuery;
		/// <summary>
		/// -1 after Reset, so the first ListResources call never matches it and always starts with
		/// an empty item list.
		/// </summary>
		private int lastListType;
		private NodeList drives = new NodeList();
		/// <summary>
		/// Each entry is passed to DG at the start of every BuildRequestUrl call, before the URL's
		/// own query pairs.
		/// </summary>
		private NodeList queryParameters = new NodeList();
		/// <summary>
		/// Filled by ReadItems through AddItem; UpdateSelectedItem and the Resource* settings look
		/// items up here, so they depend on an earlier listing.
		/// </summary>
		private NodeList items = new NodeList();
		private TextBuilder accessToken = new TextBuilder();
		/// <summary>
		/// Holds either a next-page URL from a delta listing or the word "latest"; SetDeltaToken
		/// and SetDeltaLink keep it and deltaLink from both being set.
		/// </summary>
		private TextBuilder deltaToken = new TextBuilder();
		private TextBuilder reservedText = new TextBuilder();
		private TextBuilder progressText = new TextBuilder();
		private TextBuilder statusText = new TextBuilder();
		private TextBuilder copyStatusUrl = new TextBuilder();
		private TextBuilder copyToDrive = new TextBuilder();
		private TextBuilder createLinkScope = new TextBuilder();
		private TextBuilder driveId = new TextBuilder();
		private TextBuilder extraText = new TextBuilder();
		private TextBuilder baseUrl = new TextBuilder();
		private TextBuilder groupId = new TextBuilder();
		private TextBuilder deltaLink = new TextBuilder();
		private TextBuilder relativePath = new TextBuilder();
		private TextBuilder remoteId = new TextBuilder();
		private TextBuilder remotePath = new TextBuilder();
		private FileContent content = new FileContent();
		/// <summary>
		/// Next-page URL for children and shared-with-me listings; exposed through
		/// GetParentFolderId and SetParentFolderId.
		/// </summary>
		private TextBuilder listNextLink = new TextBuilder();
		private TextBuilder uploadUrl = new TextBuilder();
		/// <summary>
		/// Next-page URL for search listings; set through the HasName(string) method.
		/// </summary>
		private TextBuilder searchNextLink = new TextBuilder();
		private TextBuilder siteId = new TextBuilder();
		private TextBuilder clientCreatedTime = new TextBuilder();
		private TextBuilder clientModifiedTime = new TextBuilder();
		private TextBuilder uploadExpDate = new TextBuilder();
		private TextBuilder userId = new TextBuilder();
		private TextBuilder specialFolder = new TextBuilder();
		/// <summary>
		/// The owner when it implements IFormattedWriter; with null, WriteRow, ReportFlags and
		/// WriteRowWithFlags do nothing.
		/// </summary>
		private IFormattedWriter rowWriter = null;
		private TextBuilder conflictBehavior = new TextBuilder();
		public GraphDriveClient(object owner, object context) : base(owner, context)
		{
			if (owner is IFormattedWriter)
			{
				rowWriter = (IFormattedWriter)owner;
			}
			// auth must exist before Reset runs, because Reset calls auth.G again with the same
			// authorize and token endpoints of the common tenant.
			auth = new AuthHandler(null, context, this);
			auth.G("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
			Reset();
		}
		/// <summary>
		/// Restores every setting to its default: an empty selection, createLinkScope "anonymous",
		/// progress "0.0", the Graph base URL, no paging links and empty item and drive lists; it
		/// also clears base.O, whose entries become the query in BuildRequestUrl.
		/// </summary>
		private void Reset()
		{
			normalizeQuery = false;
			omitAuthorization = false;
			urlIsAbsolute = false;
			parseQuery = false;
			lastListType = -1;
			listDrivesScope = 0;
			listSharedResources = false;
			maxResults = -1;
			renameIfExists = false;
			Es("application/json");
			Qp(1);
			deltaToken.a();
			conflictBehavior.a();
			reservedText.a();
			progressText.B("0.0");
			statusText.a();
			copyStatusUrl.a();
			copyToDrive.a();
			createLinkScope.B("anonymous");
			driveId.a();
			drives.Clear();
			extraText.a();
			baseUrl.B("https://graph.microsoft.com");
			groupId.a();
			base.O.Clear();
			deltaLink.a();
			relativePath.a();
			remoteId.a();
			remotePath.a();
			items.Clear();
			content.o();
			listNextLink.a();
			uploadUrl.a();
			searchNextLink.a();
			siteId.a();
			userId.a();
			specialFolder.a();
			clientCreatedTime.a();
			clientModifiedTime.a();
			uploadExpDate.a();
			accessToken.a();
			auth.G("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
		}
		/// <summary>
		/// A local copy is kept so SendRequestBody can hand it back to the base class when the base
		/// token has been emptied, for example after ProcessRedirect clears it.
		/// </summary>
		public override void SetAccessToken(string value)
		{
			accessToken.B(value);
			base.SetAccessToken(value);
		}
		public override string GetAccessToken()
		{
			return accessToken.w();
		}
		public string GetDeltaToken()
		{
			return deltaToken.w();
		}
		/// <summary>
		/// A non-empty token clears any stored deltaLink, so the next delta listing continues from
		/// this token.
		/// </summary>
		public void SetDeltaToken(string value)
		{
			if (((EmptyBytes)this).V(value) > 0 && ((EmptyBytes)this).V(GetChildCount()) > 0)
			{
				SetDeltaLink("");
			}
			deltaToken.B(value);
		}
		public string GetCreateLinkScope()
		{
			return createLinkScope.w();
		}
		/// <summary>
		/// The value is checked on a processed copy after X(), and only that copy is stored;
		/// anything other than "anonymous" or "organization" raises error 202.
		/// </summary>
		public void SetCreateLinkScope(string value)
		{
			TextBuilder scope = new TextBuilder();
			scope.B(value);
			scope.X();
			if (!scope.GJ("anonymous") && !scope.GJ("organization"))
			{
				throw new EdiException(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
			}
			createLinkScope.B(scope.w());
		}
		public void SetDriveId(string value)
		{
			driveId.B(value);
		}
		public virtual NodeList GetDrives()
		{
			return drives;
		}
		public string GetBaseUrl()
		{
			return baseUrl.w();
		}
		/// <summary>
		/// After G(), an empty value falls back to the Graph default. Otherwise the GC("/") branch
		/// shortens the value by one character before BuildRequestUrl appends "/v1.0".
		/// </summary>
		public void SetBaseUrl(string value)
		{
			baseUrl.B(value);
			baseUrl.G();
			if (baseUrl.H() == 0)
			{
				baseUrl.B("https://graph.microsoft.com");
			}
			else if (baseUrl.GC("/"))
			{
				baseUrl.a(0, baseUrl.H() - 1);
			}
		}
		public int GetParentName()
		{
			return listDrivesScope;
		}
		/// <summary>
		/// Only 0, 1 and 2 pass; any other value raises error 202 and leaves the stored scope
		/// unchanged.
		/// </summary>
		public void SetListDrivesScope(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new EdiException(202, "ListDrivesScope must be set to 0, 1, or 2.");
			}
			listDrivesScope = value;
		}
		public int GetMaxResults()
		{
			return maxResults;
		}
		/// <summary>
		/// Example: -1 and 1000 pass; 0, -5 and 1001 all raise error 202.
		/// </summary>
		public void SetMaxResults(int value)
		{
			if ((value != -1 && value < 1) || value > 1000)
			{
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}
		public string GetChildCount()
		{
			return deltaLink.w();
		}
		/// <summary>
		/// Mirror of SetDeltaToken: a non-empty link clears a stored delta token.
		/// </summary>
		public void SetDeltaLink(string value)
		{
			if (((EmptyBytes)this).V(value) > 0 && ((EmptyBytes)this).V(GetDeltaToken()) > 0)
			{
				SetDeltaToken("");
			}
			deltaLink.B(value);
		}
		public string GetChildren()
		{
			return remoteId.w();
		}
		public void SetRemoteId(string value)
		{
			remoteId.B(value);
		}
		public string GetRemotePath()
		{
			return remotePath.w();
		}
		public void SetRemotePath(string value)
		{
			remotePath.B(value);
		}
		public bool GetText()
		{
			return renameIfExists;
		}
		public void SetRenameIfExists(bool value)
		{
			renameIfExists = value;
		}
		public string GetParentFolderId()
		{
			return listNextLink.w();
		}
		public void SetParentFolderId(string value)
		{
			listNextLink.B(value);
		}
		public virtual NodeList GetItems()
		{
			return items;
		}
		public void HasName(string value)
		{
			searchNextLink.B(value);
		}
		public bool GetListSharedResources()
		{
			return listSharedResources;
		}
		/// <summary>
		/// Base settings are reset first, then this class's own fields through Reset.
		/// </summary>
		public override void ResetAll()
		{
			base.ResetAll();
			Reset();
		}
		/// <summary>
		/// For each known name, setting.l() selects a read that returns the current value;
		/// otherwise the value from the setting is stored and the method returns an empty string at
		/// the end. The names ResourceClientCreatedTime, ResourceClientModifiedTime, SubSites and
		/// UsersGroups match only when l() is true; a write to them falls through to the final else
		/// branch. CopyToDocumentLibrary and URL are aliases of CopyToDrive and Endpoint.
		/// </summary>
		protected internal override string ResolveSetting(ChannelRequest setting)
		{
			int index;
			TextBuilder result;
			if (setting.u("ClientCreatedTime"))
			{
				if (setting.l())
				{
					return clientCreatedTime.w();
				}
				clientCreatedTime.B(setting.i());
			}
			else if (setting.u("ClientModifiedTime"))
			{
				if (setting.l())
				{
					return clientModifiedTime.w();
				}
				clientModifiedTime.B(setting.i());
			}
			else if (setting.u("CopyStatusUrl"))
			{
				if (setting.l())
				{
					return copyStatusUrl.w();
				}
				copyStatusUrl.B(setting.i());
			}
			else if (setting.u("CopyToDrive") || setting.u("CopyToDocumentLibrary"))
			{
				if (setting.l())
				{
					return copyToDrive.w();
				}
				copyToDrive.B(setting.i());
			}
			else if (setting.u("CreateLinkScope"))
			{
				if (setting.l())
				{
					return GetCreateLinkScope();
				}
				SetCreateLinkScope(setting.i());
			}
			else if (setting.u("Endpoint") || setting.u("URL"))
			{
				if (setting.l())
				{
					return GetBaseUrl();
				}
				SetBaseUrl(setting.i());
			}
			else if (setting.u("GroupId"))
			{
				if (setting.l())
				{
					return groupId.w();
				}
				groupId.B(setting.i());
			}
			else if (setting.u("ListDrivesScope"))
			{
				if (setting.l())
				{
					return GetParentName().ToString();
				}
				SetListDrivesScope(setting.a());
			}
			else if (setting.u("ListSharedResources"))
			{
				if (setting.l())
				{
					return listSharedResources ? "True" : "False";
				}
				listSharedResources = setting.G();
			}
			else if (setting.u("MaxResults"))
			{
				if (setting.l())
				{
					return GetMaxResults().ToString();
				}
				SetMaxResults(setting.a());
			}
			else if (setting.u("RelativePath"))
			{
				if (setting.l())
				{
					return relativePath.w();
				}
				relativePath.B(setting.i());
			}
			else if (setting.u("RenameIfExists"))
			{
				if (setting.l())
				{
					return GetText() ? "True" : "False";
				}
				SetRenameIfExists(setting.G());
			}
			else if (setting.u("ResourceClientCreatedTime") && setting.l())
			{
				// The index refers to the current Items list; anything outside 0..count-1 raises
				// error 605 instead of an index exception.
				index = setting.H();
				if (index < 0 || index >= GetItemCount())
				{
					throw new EdiException(605, "Invalid index.");
				}
				return GetItem(index).i();
			}
			else if (setting.u("ResourceClientModifiedTime") && setting.l())
			{
				index = setting.H();
				if (index < 0 || index >= GetItemCount())
				{
					throw new EdiException(605, "Invalid index.");
				}
				return GetItem(index).y();
			}
			else if (setting.u("SiteId"))
			{
				if (setting.l())
				{
					return siteId.w();
				}
				siteId.B(setting.i());
			}
			else if (setting.u("SubSites") && setting.l())
			{
				// Reading SubSites or UsersGroups sends live requests and returns the ids joined
				// with ";".
				result = new TextBuilder();
				ListSubSites(result);
				return result.w();
			}
			else if (setting.u("UploadExpDate"))
			{
				if (setting.l())
				{
					return uploadExpDate.w();
				}
				uploadExpDate.B(setting.i());
			}
			else if (setting.u("UsersGroups") && setting.l())
			{
				result = new TextBuilder();
				ListUserGroups(result);
				return result.w();
			}
			else if (setting.u("Range"))
			{
				if (setting.l())
				{
					return eek.w();
				}
				eek.B(setting.t());
			}
			else if (setting.u("UserId"))
			{
				if (setting.l())
				{
					return userId.w();
				}
				userId.B(setting.t());
			}
			else if (setting.u("SpecialFolders"))
			{
				if (setting.l())
				{
					return specialFolder.w();
				}
				specialFolder.B(setting.t());
			}
			else
			{
				// Names no branch above matches go to auth first when auth.e accepts them; a
				// LogLevel write is also passed to auth before it reaches the base class.
				if (auth != null && auth.e(setting))
				{
					return auth.X(setting);
				}
				if (setting.u("LogLevel") && !setting.l())
				{
					auth.X(setting);
				}
				return base.ResolveSetting(setting);
			}
			return "";
		}
		/// <summary>
		/// Needs a selected resource and at least one of newName and parentId that is non-null and
		/// non-empty, or error 604 is raised.
		/// </summary>
		public void MoveOrRename(string parentId, string newName)
		{
			CheckResourceSelected();
			bool hasNewName = newName != null && ((EmptyBytes)this).V(newName) != 0;
			bool hasParentId = parentId != null && ((EmptyBytes)this).V(parentId) != 0;
			if (!hasNewName && !hasParentId)
			{
				throw new EdiException(604, "At least one of NewName or ParentId must be specified when calling this method.");
			}
			SendCopyOrMove(parentId, newName, true);
		}
		/// <summary>
		/// Posts a folder description to the selected item's "children" URL (the drive root when
		/// nothing is selected). fileSystemInfo is written only when a client created or modified
		/// time is set. The new folder's id is read from /json/id of the response and returned.
		/// </summary>
		public string CreateFolder(string folderName)
		{
			Dv(folderName, "FolderName must be specified when calling this method.");
			TextBuilder url = new TextBuilder();
			BuildSelectedItemUrl("children", "", url);
			UpdateConflictBehavior();
			ResetWriter();
			writer.rM();
			writer.S("@microsoft.graph.conflictBehavior", renameIfExists ? "rename" : "fail", 2);
			writer.S("name", folderName, 2);
			if (clientCreatedTime.H() > 0 || clientModifiedTime.H() > 0)
			{
				writer.Tw("fileSystemInfo");
				writer.rM();
				WriteConditionalString("createdDateTime", clientCreatedTime.w(), 2);
				WriteConditionalString("lastModifiedDateTime", clientModifiedTime.w(), 2);
				writer.rx();
			}
			writer.S("folder", "{}", 0);
			writer.rx();
			S(url.w(), 2, writer.r());
			SetPathValue("/json/id");
			return base.GetText();
		}
		/// <summary>
		/// Sends a request with an empty body to the selected item's own URL.
		/// </summary>
		public void DeleteItem()
		{
			CheckResourceSelected();
			TextBuilder url = new TextBuilder();
			BuildSelectedItemUrl("", "", url);
			S(url.w(), 6, "");
		}
		/// <summary>
		/// Metadata is fetched first so a folder can be rejected with error 607 and the item size
		/// can be passed to DownloadContent.
		/// </summary>
		public void DownloadItem()
		{
			CheckResourceSelected();
			DriveItem item = new DriveItem();
			GetItemMetadata(GetChildren(), GetRemotePath(), relativePath.w(), item);
			if (item.it() != 0)
			{
				throw new EdiException(607, "The currently selected resource is a folder and cannot be downloaded.");
			}
			DownloadContent(item.iy());
		}
		public void ListChildren()
		{
			// Type 3 lists items shared with the user, type 1 the children of the selected item.
			ListResources(listSharedResources ? 3 : 1, "");
		}
		/// <summary>
		/// The selected item must already be in Items from an earlier listing, matched by id when
		/// RemoteId is set, otherwise by path. Its metadata is updated first; for a file (it() ==
		/// 0), the item read back from the response is passed to Upload, which returns at once when
		/// no content is set.
		/// </summary>
		public void UpdateSelectedItem()
		{
			CheckResourceSelected();
			DriveItem item = FindItem(remoteId.w(), remotePath.w());
			if (item == null)
			{
				TextBuilder message = new TextBuilder();
				message.B("Could not find an item in the Resource");
				message.G("s collection property");
				// With the two parts above, the message reads "...in the Resources collection
				// property with the specified resource id." (or "path").
				message.k(" with the specified resource %s.", new object[] { remoteId.H() > 0 ? "id" : "path" });
				throw new EdiException(604, message.w());
			}
			UpdateItem(item);
			if (item.it() == 0)
			{
				DriveItem updated = new DriveItem();
				ReadDriveItem("/json", updated);
				Upload(updated, false);
			}
		}
		/// <summary>
		/// Uploads the set content as a new item named fileName under the selected location and
		/// returns the id read from /json/id.
		/// </summary>
		public string UploadFile(string fileName)
		{
			Dv(fileName, "FileName must be specified when calling this method.");
			DriveItem item = new DriveItem();
			item.hh(fileName);
			Upload(item, true);
			SetPathValue("/json/id");
			return base.GetText();
		}
		protected internal virtual void AddDrive(Drive drive)
		{
			drives.Add(drive);
		}
		protected internal virtual void ClearDrives()
		{
			drives.Clear();
		}
		protected internal virtual void AddItem(DriveItem item)
		{
			items.Add(item);
		}
		protected internal virtual void ClearItems()
		{
			items.Clear();
		}
		protected internal virtual int GetItemCount()
		{
			return items.Count;
		}
		protected internal virtual DriveItem GetItem(int index)
		{
			return (DriveItem)items[index];
		}
		protected internal virtual void AddResourceEntry(string id, string name, string path, int type, string modified, string size)
		{
			WriteRow(id, name, path, type, modified, size);
		}
		/// <summary>
		/// Graph addresses items by path as "&lt;root&gt;:/a/b", so backslashes become "/", a ':'
		/// is added once, and the join has exactly one '/'. Example: url "/me/drive/root" with
		/// relative "docs\\a.txt" gives "/me/drive/root:/docs/a.txt". An empty relative leaves url
		/// unchanged.
		/// </summary>
		private void AppendRelativePath(string relative, TextBuilder url)
		{
			if (((EmptyBytes)this).V(relative) == 0)
			{
				return;
			}
			TextBuilder path = new TextBuilder();
			path.B(relative);
			path.G();
			path.l("\\\\", "/");
			path.l("\\", "/");
			if (!url.Ga(":"))
			{
				url.w(':');
			}
			if (url.GC("/") && path.Gl("/"))
			{
				path.z(1);
			}
			else if (!url.GC("/") && !path.Gl("/"))
			{
				url.w('/');
			}
			url.Go(path.w());
		}
		/// <summary>
		/// Picks the drive in a fixed order: driveId, then groupId, then siteId, then userId; with
		/// none set it uses "/me/drive".
		/// </summary>
		private void BuildDriveRoot(TextBuilder url)
		{
			if (driveId.H() > 0)
			{
				url.B("/drives/");
				url.Go(driveId.w());
			}
			else if (groupId.H() > 0)
			{
				url.B("/groups/");
				url.Go(groupId.w());
				url.G("/drive");
			}
			else if (siteId.H() > 0)
			{
				url.B("/sites/");
				url.Go(siteId.w());
				url.G("/drive");
			}
			else if (userId.H() > 0)
			{
				url.G("/users/%s/drive", new object[] { userId.w() });
			}
			else
			{
				url.B("/me/drive");
			}
		}
		private void BuildSelectedItemUrl(string action, string extraPath, TextBuilder url)
		{
			BuildUrl(action, GetChildren(), GetRemotePath(), relativePath.w(), extraPath, url);
		}
		private void BuildItemUrl(string action, string itemId, string itemPath, TextBuilder url)
		{
			BuildUrl(action, itemId, itemPath, "", "", url);
		}
		/// <summary>
		/// The item part is chosen in order: itemId gives "/items/&lt;id&gt;" plus relative,
		/// itemPath gives "/root" plus that path, specialFolder gives "/special/&lt;name&gt;" plus
		/// relative, and otherwise "/root" alone, where relative is not used. extraPath is appended
		/// after that in every case.
		/// </summary>
		private void BuildUrl(string action, string itemId, string itemPath, string relative, string extraPath, TextBuilder url)
		{
			BuildDriveRoot(url);
			if (((EmptyBytes)this).V(itemId) > 0)
			{
				url.G("/items/");
				url.Go(itemId);
				AppendRelativePath(relative, url);
			}
			else if (((EmptyBytes)this).V(itemPath) > 0)
			{
				url.G("/root");
				AppendRelativePath(itemPath, url);
			}
			else if (specialFolder.H() > 0)
			{
				url.k("/special/%s", new object[] { specialFolder.w() });
				AppendRelativePath(relative, url);
			}
			else
			{
				url.G("/root");
			}
			AppendRelativePath(extraPath, url);
			// A path-addressed URL (one with ':') must be closed by a second ':' before the
			// action. Example: "/me/drive/root:/docs/a.txt" with "content" becomes
			// "/me/drive/root:/docs/a.txt:/content", while "/drives/D/items/I" with "children"
			// becomes "/drives/D/items/I/children".
			if (((EmptyBytes)this).V(action) > 0)
			{
				if (url.Ga(":"))
				{
					if (url.GC("/"))
					{
						url.a(0, url.H() - 1);
					}
					url.w(':');
				}
				if (!url.GC("/"))
				{
					url.w('/');
				}
				url.G(action);
			}
		}
		/// <summary>
		/// The current extra headers are saved and restored in the finally block, so the Prefer
		/// header added for the request does not remain afterwards.
		/// </summary>
		private void SendCopyOrMove(string parentId, string newName, bool copy)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			savedHeaders.B(cR());
			headers.B(cR());
			if (copy)
			{
				if (headers.H() > 0 && !headers.GC("\r\n"))
				{
					headers.G("\r\n");
				}
				headers.G("Prefer: respond-async\r\n");
			}
			BuildSelectedItemUrl(copy ? "copy" : "", "", url);
			UpdateConflictBehavior();
			ResetWriter();
			writer.rM();
			writer.S("@microsoft.graph.conflictBehavior", conflictBehavior.w(), 2);
			if (copy)
			{
				WriteConditionalString("name", newName, 2);
			}
			if (((EmptyBytes)this).V(parentId) > 0)
			{
				TextBuilder savedDriveId = new TextBuilder();
				TextBuilder parent = new TextBuilder();
				parent.B(parentId);
				writer.Tw("parentReference");
				writer.rM();
				// driveId is swapped to the target drive only while ResolveRootId runs, so a
				// parent id of "root" resolves against the drive the item is copied to; the
				// finally block puts the original back even if that lookup fails.
				if (copy && copyToDrive.H() > 0)
				{
					writer.S("driveId", copyToDrive.w(), 2);
					savedDriveId.B(driveId.w());
					driveId.B(copyToDrive.w());
				}
				try
				{
					ResolveRootId(parent);
				}
				finally
				{
					if (copy && copyToDrive.H() > 0)
					{
						driveId.B(savedDriveId.w());
					}
				}
				writer.S("id", parent.w(), 2);
				writer.rx();
			}
			writer.rx();
			try
			{
				Ef(headers.w());
				S(url.w(), copy ? 2 : 7, writer.r());
			}
			finally
			{
				Ef(savedHeaders.w());
			}
			// The copy runs on the server; its Location header is kept as copyStatusUrl, and a
			// response without it raises error 600.
			if (copy)
			{
				copyStatusUrl.B(RN("Location"));
				if (copyStatusUrl.H() == 0)
				{
					throw new EdiException(600, "Server did not return copy status monitor URL.");
				}
			}
		}
		private void DownloadContent(long size)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			TextBuilder range = new TextBuilder();
			savedHeaders.B(cR());
			try
			{
				BuildSelectedItemUrl("content", "", url);
				Ra(true);
				// A Range header is added when base.A is above zero or the Range setting (eek) is
				// set; the range text comes from RT.
				if (base.A > 0L || eek.H() > 0)
				{
					headers.B(cR());
					if (headers.H() > 0 && !headers.GC("\r\n"))
					{
						headers.G("\r\n");
					}
					RT(range);
					headers.G("Range: ");
					headers.C(range.m());
					headers.G("\r\n");
					Ef(headers.w());
				}
				Q(true, size);
				xO(url.w(), 1, "", false);
			}
			finally
			{
				Ef(savedHeaders.w());
				hR();
			}
			j(content, true);
		}
		/// <summary>
		/// Looks up by id when an id is given, otherwise by path. A path match is not accepted
		/// while looking up by id.
		/// </summary>
		private DriveItem FindItem(string id, string path)
		{
			bool byId = ((EmptyBytes)this).V(id) > 0;
			int count = GetItemCount();
			// The first match in list order wins; null is returned when nothing matches.
			for (int i = 0; i < count; i++)
			{
				DriveItem item = GetItem(i);
				if (byId && ((EmptyBytes)this).y(id, item.N()) == 0)
				{
					return item;
				}
				if (!byId && ((EmptyBytes)this).y(path, item.ii()) == 0)
				{
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Fetches one item's metadata with no action in the URL and reads the /json response into
		/// item.
		/// </summary>
		protected internal void GetItemMetadata(string itemId, string itemPath, string relative, DriveItem item)
		{
			TextBuilder url = new TextBuilder();
			BuildUrl("", itemId, itemPath, relative, "", url);
			S(url.w(), 1, "");
			ReadDriveItem("/json", item);
		}
		private void ListSubSites(TextBuilder result)
		{
			TextBuilder url = new TextBuilder();
			StringList ids = new StringList();
			url.B("/sites");
			if (siteId.H() > 0)
			{
				url.k("/%s/sites", new object[] { siteId.w() });
			}
			else
			{
				DG("search", "");
			}
			DG("$select", "id");
			S(url.w(), 1, "");
			SetPathValue("/json/value");
			int count = base.GetChildCount();
			while (count > 0)
			{
				for (int i = 1; i <= count; i++)
				{
					AppendIndexed("/json/value", i, "/id");
					ids.a(base.GetText());
				}
				// The next link is already a full URL with its own query, hence the two flags for
				// that request.
				if (base.TryReadInto("/json/@odata.nextLink", url))
				{
					urlIsAbsolute = parseQuery = true;
					S(url.w(), 1, "");
					count = base.GetChildCount();
				}
				else
				{
					count = 0;
				}
			}
			w(ids, ";", result);
		}
		private void ListUserGroups(TextBuilder result)
		{
			TextBuilder url = new TextBuilder();
			StringList ids = new StringList();
			if (userId.H() > 0)
			{
				url.G("/users/%s/memberOf", new object[] { userId.w() });
			}
			else
			{
				url.B("/me/memberOf");
			}
			DG("$select", "id");
			S(url.w(), 1, "");
			SetPathValue("/json/value");
			int count = base.GetChildCount();
			while (count > 0)
			{
				for (int i = 1; i <= count; i++)
				{
					AppendIndexed("/json/value", i, "/@odata.type");
					if (((EmptyBytes)this).y("#microsoft.graph.group", base.GetText()) == 0)
					{
						AppendIndexed("/json/value", i, "/id");
						ids.a(base.GetText());
					}
				}
				if (base.TryReadInto("/json/@odata.nextLink", url))
				{
					urlIsAbsolute = parseQuery = true;
					S(url.w(), 1, "");
					count = base.GetChildCount();
				}
				else
				{
					count = 0;
				}
			}
			w(ids, ";", result);
		}
		/// <summary>
		/// listType: 0 is a delta listing, 1 the children of the selected item, 2 a search in the
		/// selected item, and 3 items shared with the user. Each type first tries its stored page
		/// link and otherwise builds a first-page URL.
		/// </summary>
		private void ListResources(int listType, string query)
		{
			TextBuilder url = new TextBuilder();
			bool isNextPage = true;
			switch (listType)
			{
				case 0:
					// A delta token of "latest" becomes the token=latest query parameter and is
					// cleared, so a fresh delta URL is built that asks only for the current state.
					if (deltaToken.GG("latest"))
					{
						DG("token", "latest");
						deltaToken.a();
					}
					if (deltaToken.H() > 0)
					{
						url.B(deltaToken.w());
					}
					else if (deltaLink.H() > 0)
					{
						url.B(deltaLink.w());
					}
					else
					{
						BuildItemUrl("delta", "", "", url);
						isNextPage = false;
					}
					break;
				case 1:
					if (listNextLink.H() > 0)
					{
						url.B(listNextLink.w());
					}
					else
					{
						BuildSelectedItemUrl("children", "", url);
						isNextPage = false;
					}
					break;
				case 3:
					if (listNextLink.H() > 0)
					{
						url.B(listNextLink.w());
					}
					else
					{
						if (userId.H() > 0)
						{
							url.G("/users/%s/drive/sharedWithMe", new object[] { userId.w() });
						}
						else
						{
							url.B("/me/drive/sharedWithMe");
						}
						isNextPage = false;
					}
					break;
				case 2:
					if (searchNextLink.H() > 0)
					{
						url.B(searchNextLink.w());
					}
					else
					{
						BuildSelectedItemUrl("search", "", url);
						url.G("(q='");
						url.Go(query);
						url.G("')");
						isNextPage = false;
					}
					break;
			}
			if (!isNextPage && maxResults > 0)
			{
				((ParameterizedRequest)this).N("$top", maxResults);
			}
			// A next page or delta link is already an absolute URL with its own query, so it must
			// not get the base URL again, and it is used as given.
			urlIsAbsolute = parseQuery = isNextPage;
			S(url.w(), 1, "");
			// Items are appended to the existing list only when eeb is set, the same list type ran
			// last time and this call follows a page link; in every other case the list is cleared
			// first.
			if (!(eeb && lastListType == listType && isNextPage))
			{
				ClearItems();
			}
			ReadItems();
			// Page links are stored per list type. Type 0 keeps both nextLink and deltaLink; only
			// one of them can stay set because each setter clears the other. Type 3 (shared items)
			// shares the type 1 link.
			switch (listType)
			{
				case 0:
					SetDeltaToken(base.HasName("/json/@odata.nextLink") ? base.GetText() : "");
					SetDeltaLink(base.HasName("/json/@odata.deltaLink") ? base.GetText() : "");
					break;
				case 1:
				case 3:
					SetParentFolderId(base.HasName("/json/@odata.nextLink") ? base.GetText() : "");
					break;
				case 2:
					HasName(base.HasName("/json/@odata.nextLink") ? base.GetText() : "");
					break;
			}
			lastListType = listType;
		}
		/// <summary>
		/// Entries of /json/value are addressed 1-based; when ListSharedResources is set, each item
		/// is read from its remoteItem object. Every item is added to Items and reported to the
		/// owner.
		/// </summary>
		private void ReadItems()
		{
			TextBuilder path = new TextBuilder();
			SetPathValue("/json/value");
			int count = base.GetChildCount();
			for (int i = 1; i <= count; i++)
			{
				DriveItem item = new DriveItem();
				path.G(listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]", new object[] { i });
				ReadDriveItem(path.w(), item);
				AddItem(item);
				WriteRowWithFlags(item.N(), item.C(), item.ii(), item.w(), item.it(), item.t(), item.S(), item.iy(), item.m(), item.H());
			}
		}
		/// <summary>
		/// Each field is set only when the response contains it, so an absent value leaves the
		/// DriveItem default. item.hj receives 0 when a file object exists and 1 otherwise;
		/// elsewhere it() != 0 is treated as a folder.
		/// </summary>
		private void ReadDriveItem(string path, DriveItem item)
		{
			TextBuilder parentPath = new TextBuilder();
			if (HasJoinedName(path, "/folder/childCount"))
			{
				item.D(ParseInt());
			}
			if (HasJoinedName(path, "/fileSystemInfo/createdDateTime"))
			{
				item.V(base.GetText());
			}
			if (HasJoinedName(path, "/fileSystemInfo/lastModifiedDateTime"))
			{
				item.j(base.GetText());
			}
			if (HasJoinedName(path, "/file/hashes/crc32Hash"))
			{
				item.r(base.GetText());
			}
			if (HasJoinedName(path, "/createdDateTime"))
			{
				item.B(base.GetText());
			}
			item.S(HasJoinedName(path, "/deleted"));
			if (HasJoinedName(path, "/description"))
			{
				item.m(base.GetText());
			}
			if (HasJoinedName(path, "/parentReference/driveId"))
			{
				item.u(base.GetText());
			}
			if (HasJoinedName(path, "/eTag"))
			{
				item.G(base.GetText());
			}
			if (HasJoinedName(path, "/id"))
			{
				item.w(base.GetText());
			}
			if (HasJoinedName(path, "/file/mimeType"))
			{
				item.z(base.GetText());
			}
			if (HasJoinedName(path, "/lastModifiedDateTime"))
			{
				item.hD(base.GetText());
			}
			if (HasJoinedName(path, "/name"))
			{
				item.hh(base.GetText());
			}
			if (HasJoinedName(path, "/parentReference/id"))
			{
				item.hq(base.GetText());
			}
			item.hc("");
			// The parent path is the part after the first ':' of parentReference/path; when that
			// text is non-empty, a combined parent/name path is also built and stored through hc.
			if (HasJoinedName(path, "/parentReference/path"))
			{
				parentPath.B(base.GetText());
				item.hf(parentPath.GB(parentPath.GM(':') + 1));
				if (parentPath.H() > 0)
				{
					parentPath.G("%s/%s", new object[] { item.ik(), item.C() });
					item.hc(parentPath.w());
				}
			}
			if (HasJoinedName(path, "/file/hashes/quickXorHash"))
			{
				item.hV(base.GetText());
			}
			if (HasJoinedName(path, "/file/hashes/sha1Hash"))
			{
				item.hO(base.GetText());
			}
			if (HasJoinedName(path, "/size"))
			{
				item.hK(ParseLong());
			}
			item.hj(HasJoinedName(path, "/file") ? 0 : 1);
			if (HasJoinedName(path, "/webUrl"))
			{
				item.hr(base.GetText());
			}
			// Calls item.e with 2, then 1, then 0, and stops at the first value for which item.X()
			// is non-empty.
			for (int i = 2; i >= 0; i--)
			{
				item.e(i);
				if (((EmptyBytes)this).V(item.X()) > 0)
				{
					break;
				}
			}
		}
		/// <summary>
		/// Reads the expiration and the first of nextExpectedRanges; the number before '-' becomes
		/// base.A, the offset the next chunk starts at. Example: "327680-" gives 327680. A range
		/// with no '-' or a leading '-' raises error 600.
		/// </summary>
		private void ReadUploadProgress()
		{
			TextBuilder range = new TextBuilder();
			reader.C("/json/expirationDateTime");
			uploadExpDate.B(reader.y());
			reader.C("/json/nextExpectedRanges/[1]");
			range.B(reader.y());
			int dash = range.GM('-');
			if (dash <= 0)
			{
				throw new EdiException(600, "Could not parse upload response.");
			}
			range.a(0, dash);
			base.A = range.e();
		}
		/// <summary>
		/// Precedence: "rename" when renameIfExists is set, then "replace" when eej is set,
		/// otherwise "fail".
		/// </summary>
		private void UpdateConflictBehavior()
		{
			conflictBehavior.B(renameIfExists ? "rename" : eej ? "replace" : "fail");
		}
		/// <summary>
		/// A new item's session URL is the selected location plus the item name; an existing item
		/// is addressed by its own path and is always replaced, guarded by If-Match with its eTag
		/// when one is known. Both expirationDateTime and uploadUrl must come back, or error 600 is
		/// raised.
		/// </summary>
		private void CreateUploadSession(DriveItem item, bool isNew)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			savedHeaders.B(cR());
			headers.B(cR());
			if (headers.H() > 0 && !headers.GC("\r\n"))
			{
				headers.G("\r\n");
			}
			if (!isNew && ((EmptyBytes)this).V(item.m()) > 0)
			{
				headers.k("If-Match: %s\r\n", new object[] { item.m() });
			}
			if (isNew)
			{
				BuildSelectedItemUrl("createUploadSession", item.C(), url);
			}
			else
			{
				BuildItemUrl("createUploadSession", "", item.ii(), url);
			}
			UpdateConflictBehavior();
			ResetWriter();
			writer.rM();
			writer.Tw("item");
			writer.rM();
			writer.S("@microsoft.graph.conflictBehavior", isNew ? conflictBehavior.w() : "replace", 2);
			if (isNew)
			{
				writer.S("name", item.C(), 2);
				if (clientCreatedTime.H() > 0 || clientModifiedTime.H() > 0)
				{
					writer.Tw("fileSystemInfo");
					writer.rM();
					WriteConditionalString("createdDateTime", clientCreatedTime.w(), 2);
					WriteConditionalString("lastModifiedDateTime", clientModifiedTime.w(), 2);
					writer.rx();
				}
			}
			writer.rx();
			writer.rx();
			try
			{
				Ef(headers.w());
				S(url.w(), 2, writer.r());
			}
			finally
			{
				Ef(savedHeaders.w());
			}
			if (!(base.TryReadInto("/json/expirationDateTime", uploadExpDate) && base.TryReadInto("/json/uploadUrl", uploadUrl)))
			{
				throw new EdiException(600, "Failed to create upload session.");
			}
		}
		/// <summary>
		/// Only the literal id "root" is replaced, by the real root id of the current drive,
		/// fetched with $select=id; any other id is left as it is.
		/// </summary>
		private void ResolveRootId(TextBuilder id)
		{
			if (!id.GG("root"))
			{
				return;
			}
			TextBuilder url = new TextBuilder();
			BuildDriveRoot(url);
			url.G("/root");
			DG("$select", "id");
			S(url.w(), 1, "");
			SetPathValue("/json/id");
			id.B(base.GetText());
		}
		/// <summary>
		/// Resuming (een with base.A above zero) needs a stored upload URL, or error 609 is raised.
		/// Folders, and empty content for an existing item, return without sending anything. When
		/// hT() holds, content is first written to a temporary file and the length re-read from it.
		/// </summary>
		private void Upload(DriveItem item, bool isNew)
		{
			if (een && base.A > 0L && uploadUrl.H() == 0)
			{
				throw new EdiException(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			hc();
			TextBuilder tempFile = new TextBuilder();
			bool tempCreated = false;
			long length = Rg(content);
			if (item.it() != 0 || (length == 0L && !isNew))
			{
				return;
			}
			if ((length > 0L || eep != null) && hT())
			{
				Rx(tempFile);
				JZ(tempFile.w(), true, content, eep);
				tempCreated = true;
				length = Re(tempFile.w());
			}
			TextBuilder savedContentType = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			int savedMode = QV();
			try
			{
				savedContentType.B(cn());
				savedHeaders.B(cR());
				RJ();
				eer = true;
				// Zero-length content cannot use an upload session, so it is sent as a direct
				// request to the content URL with the conflict behavior passed through DG.
				if (length == 0L)
				{
					TextBuilder url = new TextBuilder();
					BuildSelectedItemUrl("content", item.C(), url);
					UpdateConflictBehavior();
					DG("@microsoft.graph.conflictBehavior", conflictBehavior.w());
					Es("application/octet-stream");
					try
					{
						RF(0L);
						S(url.w(), 5, "");
					}
					finally
					{
						RO();
					}
				}
				else
				{
					// A new session is created unless an upload is being resumed, in which case
					// the stored upload URL is used.
					if (!(een && base.A > 0L))
					{
						CreateUploadSession(item, isNew);
					}
					Es("application/octet-stream");
					if (een)
					{
						Qp(0);
						G(length, content, tempFile.w());
					}
					else
					{
						UploadSingle(length, tempFile.w());
					}
				}
			}
			finally
			{
				if (tempCreated)
				{
					RM(tempFile.w());
				}
				Es(savedContentType.w());
				Ef(savedHeaders.w());
				Qp(savedMode);
				eer = false;
				EndRequest();
			}
		}
		private void CheckResourceSelected()
		{
			// Both empty means nothing is selected; error 604 is raised before any request is
			// built.
			if (remoteId.H() == 0 && remotePath.H() == 0)
			{
				throw new EdiException(604, "A resource must be selected using RemoteId or RemotePath before attempting this operation.");
			}
		}
		/// <summary>
		/// The item is addressed by id, or by path when its id is empty, with If-Match set from its
		/// eTag. The parent is sent by id (after resolving "root") when known, otherwise as a
		/// "/drive/root:" path. After the request succeeds, the client times are copied onto the
		/// local item.
		/// </summary>
		private void UpdateItem(DriveItem item)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			TextBuilder parent = new TextBuilder();
			savedHeaders.B(cR());
			headers.B(cR());
			if (headers.H() > 0 && !headers.GC("\r\n"))
			{
				headers.G("\r\n");
			}
			if (((EmptyBytes)this).V(item.m()) > 0)
			{
				headers.k("If-Match: %s\r\n", new object[] { item.m() });
			}
			BuildItemUrl("", item.N(), item.ii(), url);
			UpdateConflictBehavior();
			ResetWriter();
			writer.rM();
			writer.S("@microsoft.graph.conflictBehavior", conflictBehavior.w(), 2);
			writer.S("name", item.C(), 2);
			WriteConditionalString("description", item.w(), 2);
			parent.B(item.z());
			ResolveRootId(parent);
			if (parent.H() > 0)
			{
				writer.Tw("parentReference");
				writer.rM();
				writer.S("id", parent.w(), 2);
				writer.rx();
			}
			else if (((EmptyBytes)this).V(item.ik()) > 0)
			{
				parent.B("/drive/root:");
				parent.G(item.ik());
				writer.Tw("parentReference");
				writer.rM();
				writer.S("path", parent.w(), 2);
				writer.rx();
			}
			if (clientCreatedTime.H() > 0 || clientModifiedTime.H() > 0)
			{
				writer.Tw("fileSystemInfo");
				writer.rM();
				WriteConditionalString("createdDateTime", clientCreatedTime.w(), 2);
				WriteConditionalString("lastModifiedDateTime", clientModifiedTime.w(), 2);
				writer.rx();
			}
			writer.rx();
			try
			{
				Ef(headers.w());
				S(url.w(), 7, writer.r());
			}
			finally
			{
				Ef(savedHeaders.w());
			}
			if (clientCreatedTime.H() > 0)
			{
				item.V(clientCreatedTime.w());
			}
			if (clientModifiedTime.H() > 0)
			{
				item.j(clientModifiedTime.w());
			}
		}
		/// <summary>
		/// Sends the whole content in one request to the session URL with range "bytes
		/// 0-(length-1)/length"; a length of 1000 gives "bytes 0-999/1000". When RJ(tempFile)
		/// returns true, content's bytes are sent directly; otherwise an empty body is passed to S.
		/// </summary>
		private void UploadSingle(long length, string tempFile)
		{
			SetContentRange(0L, length - 1L, length);
			bool inMemory = RJ(tempFile);
			if (inMemory && content.D() == 0)
			{
				return;
			}
			try
			{
				RF(length);
				// The session URL is full and is used without the access token.
				omitAuthorization = urlIsAbsolute = normalizeQuery = true;
				if (inMemory)
				{
					SendRequestBody(uploadUrl.w(), 5, content.w(), content.D(), true);
				}
				else
				{
					S(uploadUrl.w(), 5, "");
				}
			}
			finally
			{
				RO();
			}
		}
		/// <summary>
		/// Example: base.A = 0, a chunk of 327680 bytes and total 1000000 give "bytes
		/// 0-327679/1000000". base.A is then set to total, and a 202 status makes
		/// ReadUploadProgress replace it with the server's next expected offset.
		/// </summary>
		protected internal override void UploadChunk(FileContent chunk, long total)
		{
			omitAuthorization = urlIsAbsolute = normalizeQuery = true;
			SetContentRange(base.A, base.A + chunk.D() - 1L, total);
			SendRequestBody(uploadUrl.w(), 5, chunk.w(), chunk.D(), true);
			base.A = total;
			TextBuilder status = new TextBuilder();
			status.B(Qu());
			if (status.Ga("202"))
			{
				ReadUploadProgress();
			}
		}
		/// <summary>
		/// Builds one "Content-Range: bytes first-last/total" line and passes it to Ef.
		/// </summary>
		private void SetContentRange(long first, long last, long total)
		{
			TextBuilder header = new TextBuilder();
			header.G("Content-Range: bytes ");
			header.a(first);
			header.w('-');
			header.a(last);
			header.w('/');
			header.a(total);
			header.G("\r\n");
			Ef(header.w());
		}
		/// <summary>
		/// Builds the final request URL. Unless urlIsAbsolute is set, the path is prefixed with the
		/// base URL and "/v1.0". When parseQuery is set, a page link from the server is used as
		/// given. Otherwise any query string already in the URL is split into name/value pairs and
		/// added again through DG, and the query is rebuilt from base.O. For example,
		/// "...?a=X&amp;b=5" becomes the pairs ("a","X") and ("b","5").
		/// </summary>
		private void BuildRequestUrl(string path, TextBuilder url)
		{
			if (!urlIsAbsolute)
			{
				url.B(baseUrl.w());
				url.G("/v1.0");
			}
			url.G(path);
			url.u();
			if (parseQuery)
			{
				return;
			}
			QueryParameter parameter;
			for (int i = 0; i < queryParameters.Count; i++)
			{
				parameter = (QueryParameter)queryParameters[i];
				DG(parameter.t(), parameter.F());
			}
			// Only the first '?' splits the path from the query. A pair beginning with '=' is
			// skipped, and a pair without '=' gets an empty value.
			int queryStart = url.GM('?');
			if (queryStart > -1)
			{
				StringList pairs = new StringList();
				B(url.GB(queryStart + 1), "&", pairs);
				url.a(0, queryStart);
				TextBuilder name = new TextBuilder();
				TextBuilder value = new TextBuilder();
				for (int i = 0; i < pairs.w(); i++)
				{
					name.B(pairs.X(i));
					int equals = name.GM('=');
					if (equals >= 0 && equals < name.H() - 1)
					{
						if (equals <= 0)
						{
							continue;
						}
						value.B(name.GB(equals + 1));
						name.a(0, equals);
					}
					else
					{
						value.a();
					}
					if (normalizeQuery)
					{
						name.S();
						value.S();
						if (StringUtil.GV(value.m()))
						{
							value.o(value.m());
						}
					}
					DG(name.w(), value.w());
				}
			}
			// The query is written from base.O alone: '?' before the first pair and '&' before
			// each later one, e.g. "?$select=id&$top=10".
			for (int i = 0; i < base.O.Count; i++)
			{
				parameter = (QueryParameter)base.O[i];
				url.w(i > 0 ? '&' : '?');
				url.Go(parameter.t());
				url.w('=');
				url.Go(parameter.F());
			}
		}
		private bool HasQueryParameter(string url, string parameterName)
		{
			TextBuilder name = new TextBuilder();
			TextBuilder query = new TextBuilder();
			query.B(url);
			int index = query.Gh("?");
			if (index < 0)
			{
				return false;
			}
			query.z(index + 1);
			while (query.H() > 0)
			{
				index = query.Gh("=");
				if (index <= 0)
				{
					break;
				}
				name.w(query.w(), index);
				name.u();
				if (name.GJ(parameterName))
				{
					return true;
				}
				index = query.Gh("&");
				if (index < 0)
				{
					query.a();
				}
				else
				{
					query.z(index + 1);
				}
			}
			return false;
		}
		/// <summary>
		/// A negative length means the whole body. When no local token exists and auth.a() holds,
		/// auth.y(false) runs if auth.e() is true, and the token then comes from auth.F().
		/// </summary>
		protected internal override void SendRequestBody(string url, int method, byte[] body, int length, bool flag)
		{
			if (length < 0)
			{
				length = body.Length;
			}
			if (!omitAuthorization && accessToken.H() > 0 && base.GetAccessToken().Length == 0)
			{
				base.SetAccessToken(accessToken.w());
			}
			if (auth.a() && !omitAuthorization && accessToken.H() == 0)
			{
				if (auth.e())
				{
					auth.y(false);
				}
				base.SetAccessToken(auth.F());
			}
			TextBuilder requestUrl = new TextBuilder();
			TextBuilder savedToken = new TextBuilder();
			try
			{
				if (omitAuthorization)
				{
					savedToken.B(base.GetAccessToken());
					base.SetAccessToken("");
				}
				BuildRequestUrl(url, requestUrl);
				eW(requestUrl.w());
				S(body, 0, length);
				w(method, flag);
			}
			finally
			{
				if (savedToken.H() > 0)
				{
					base.SetAccessToken(savedToken.w());
				}
				if (!eer)
				{
					RJ();
				}
				RY();
				EndRequest();
			}
		}
		protected internal override void EndRequest()
		{
			normalizeQuery = omitAuthorization = urlIsAbsolute = parseQuery = false;
			base.EndRequest();
		}
		/// <summary>
		/// The message is "Server Error [code]: text" when an error code is present and "Server
		/// Error: text" otherwise. Example: code "accessDenied" gives error 603. Other responses,
		/// including ones that cannot be parsed, give 600.
		/// </summary>
		protected internal override void ThrowServerError(TextBuilder response)
		{
			TextBuilder message = new TextBuilder();
			ResetReader();
			try
			{
				reader.m(response.w());
				reader.rr();
				message.B("Server Error");
				if (base.HasName("/json/error/code"))
				{
					message.k(" [%s]: ", new object[] { base.GetText() });
				}
				else
				{
					message.G(": ");
				}
				reader.C("/json/error/message");
				message.G(reader.y());
			}
			catch (System.Exception)
			{
				message.B("Unable to parse the response error from the received data.");
			}
			if (message.Ga("accessDenied") || message.Ga("unauthenticated") || message.Ga("Unauthorized"))
			{
				throw new EdiException(603, message.w());
			}
			throw new EdiException(600, message.w());
		}
		/// <summary>
		/// A redirect URL with a tempauth query parameter gets the base access token cleared before
		/// the redirect is followed.
		/// </summary>
		public override void ProcessRedirect(string url, bool[] handled)
		{
			if (HasQueryParameter(url, "tempauth"))
			{
				base.SetAccessToken("");
			}
			base.ProcessRedirect(url, handled);
		}
		/// <summary>
		/// Forwards a row to rowWriter; with no rowWriter the row is dropped.
		/// </summary>
		public void WriteRow(string id, string name, string path, int type, string modified, string size)
		{
			if (rowWriter != null)
			{
				rowWriter.WriteRow(id, name, path, type, modified, size);
			}
		}
		public override void ReportFlags(int code, int value, bool[] flags)
		{
			if (rowWriter != null)
			{
				rowWriter.ReportFlags(code, value, flags);
			}
		}
		public virtual void WriteRowWithFlags(string id, string name, string path, string description, int type, string created, string modified, long size, string eTag, bool deleted)
		{
			if (rowWriter != null)
			{
				rowWriter.WriteRowWithFlags(id, name, path, description, type, created, modified, size, eTag, deleted);
			}
		}
	}
}
