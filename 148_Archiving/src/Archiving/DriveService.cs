using System;

namespace Archiving
{
	/// <summary>
	/// Implements IDriveCallback itself so the Read* helpers can pass every parsed item through the
	/// same Forward* methods, which relay to the stored callback only when one was supplied.
	/// </summary>
	internal class DriveService : JsonXPathWriter, IDriveCallback, IAuthSettings, IConfigurable2
	{
		/// <summary>
		/// When true, CreateFolder copies description, starred and times from the first entry of
		/// files into the new folder's body.
		/// </summary>
		private bool includeFolderProperties = false;
		/// <summary>
		/// Defaults to true. ListChanges adds includeItemsFromAllDrives and driveId only while this
		/// is set. ListFilesInternal sends the same flag for scopes 2 and 3 whatever this holds.
		/// </summary>
		private bool includeItemsFromAllDrives = true;
		/// <summary>
		/// 0 lists everything, 1 adds a q clause that excludes folders, and 2 adds one that keeps
		/// only folders. SetListResourcesMode rejects any other value.
		/// </summary>
		private int listResourcesMode = 0;
		/// <summary>
		/// Picks the corpora value in ListFilesInternal through GetCorporaName: 0 user, 1 domain, 2
		/// drive, 3 allDrives. Scope 2 also needs sharedDriveId.
		/// </summary>
		private int listResourcesScope = 0;
		/// <summary>
		/// In this limit and the next three, -1 is the unset state. Each listing call's pageSize
		/// condition is false only for -1.
		/// </summary>
		private int maxPermissionResults = -1;
		private int maxResults = -1;
		private int maxRevisionResults = -1;
		private int maxSharedDriveResults = -1;
		/// <summary>
		/// Rewritten after every file listing from /json/incompleteSearch and exposed read-only as
		/// the SearchIncomplete setting.
		/// </summary>
		private bool searchIncomplete = false;
		/// <summary>
		/// Consulted only by the create and role-change branches of ApplyPermission.
		/// </summary>
		private bool transferOwnership = false;
		/// <summary>
		/// Consulted by the permission, shared-drive and restriction calls, which pass it under the
		/// useDomainAdminAccess name.
		/// </summary>
		private bool useDomainAdminAccess = false;
		/// <summary>
		/// Set up with the OAuth endpoints and the drive scope. ResolveXPathValue routes to it the
		/// settings it claims, and UploadMediaBytes consults it before each request while rootPath
		/// is empty.
		/// </summary>
		private OAuthClient authClient;
		/// <summary>
		/// GetAbout refills this same instance, so a reference taken from GetAboutInfo sees later
		/// refreshes.
		/// </summary>
		private AboutInfo aboutInfo = new AboutInfo();
		/// <summary>
		/// Change entries from ListChanges. They carry over between calls only when base.p is true
		/// and a changes token was sent.
		/// </summary>
		private ObjectList changes = new ObjectList();
		/// <summary>
		/// Results of SearchInFolders only. They are kept apart from files, so a folder search does
		/// not replace the results of an ordinary listing.
		/// </summary>
		private ObjectList folderItems = new ObjectList();
		/// <summary>
		/// When true, BuildRequestUrl uses the request path as a complete URL (the upload session
		/// URL) instead of putting hostName in front. EndRequest and several finally blocks set it
		/// back to false.
		/// </summary>
		private bool absoluteUrl = false;
		/// <summary>
		/// Permissions read by GetPermission and ListPermissions. BatchCreatePermissions also uses
		/// this list as the queue it applies one by one.
		/// </summary>
		private ObjectList permissions = new ObjectList();
		/// <summary>
		/// Caller clauses from AddQueryClause. BuildQueryParameters reads them on every request
		/// without removing them, so they keep applying until ResetState clears the list.
		/// </summary>
		private ObjectList queryClauses = new ObjectList();
		/// <summary>
		/// Holds file listings, batch lookups and revision listings alike. GetFileItem, CopyFileAs,
		/// CreateFolder and the indexed settings read from it.
		/// </summary>
		private ObjectList files = new ObjectList();
		private ObjectList sharedDrives = new ObjectList();
		/// <summary>
		/// True only during the first request of ExportContent, so that EndRequest leaves
		/// absoluteUrl and the base state alone between the two export requests.
		/// </summary>
		private bool suppressEndRequest = false;
		/// <summary>
		/// Kept apart from the base root path. RefreshAuthorization and UploadMediaBytes write the
		/// base value directly, so this field keeps what the caller set, and while it is empty
		/// authClient supplies the base value.
		/// </summary>
		private TextBuffer rootPath = new TextBuffer();
		/// <summary>
		/// The changes and start tokens clear each other through their setters. ListChanges sends
		/// the changes token when it has one and the start token otherwise.
		/// </summary>
		private TextBuffer changesPageToken = new TextBuffer();
		/// <summary>
		/// Paging token for SearchInFolders; nextPageToken plays the same role for ListFiles.
		/// </summary>
		private TextBuffer filesPageToken = new TextBuffer();
		/// <summary>
		/// Each export setting holds an extension such as docx, optionally with a leading dot, or
		/// an "extension,MIME type" pair that GetExportFormat splits.
		/// </summary>
		private TextBuffer docsExportFormat = new TextBuffer();
		private TextBuffer drawingsExportFormat = new TextBuffer();
		private TextBuffer sheetsExportFormat = new TextBuffer();
		private TextBuffer slidesExportFormat = new TextBuffer();
		private TextBuffer startPageToken = new TextBuffer();
		private TextBuffer permissionsPageToken = new TextBuffer();
		/// <summary>
		/// Receives downloaded or exported content and holds the bytes to upload. ExecuteRequest
		/// also stores its reply here.
		/// </summary>
		private ByteBuffer mediaBuffer = new ByteBuffer();
		private TextBuffer nextPageToken = new TextBuffer();
		private TextBuffer revisionsPageToken = new TextBuffer();
		/// <summary>
		/// Session URL taken from the Location header in CreateUploadSession. It must be set before
		/// an upload is resumed or queried.
		/// </summary>
		private TextBuffer resumeUrl = new TextBuffer();
		private TextBuffer sharedDriveId = new TextBuffer();
		private TextBuffer sharedDrivesPageToken = new TextBuffer();
		/// <summary>
		/// "default" selects each call's built-in field list, and "*" is what IncludeAllFields=True
		/// stores. Any other text is sent unchanged as the fields value.
		/// </summary>
		private TextBuffer requestedFields = new TextBuffer();
		/// <summary>
		/// Caller-supplied times. When set they replace the times that a source DriveFile would
		/// contribute to a metadata body.
		/// </summary>
		private TextBuffer clientCreatedTime = new TextBuffer();
		private TextBuffer clientModifiedTime = new TextBuffer();
		/// <summary>
		/// When set, file reads, downloads, deletes and metadata updates address
		/// /revisions/&lt;id&gt; under the file.
		/// </summary>
		private TextBuffer revisionId = new TextBuffer();
		/// <summary>
		/// A comma list of field names that WriteFileMetadata passes as the filter for update
		/// bodies.
		/// </summary>
		private TextBuffer updateResourceFields = new TextBuffer();
		/// <summary>
		/// Null unless the constructor's first argument implements IDriveCallback. While it is
		/// null, each Forward* method drops its item.
		/// </summary>
		private IDriveCallback callback = null;
		private TextBuffer hostName = new TextBuffer();

		/// <summary>
		/// The first argument is also used as the callback when it implements IDriveCallback.
		/// authClient receives the second argument and this instance, and ResetState then brings
		/// every setting to its default.
		/// </summary>
		public DriveService(object ag, object aj) : base(ag, aj)
		{
			bool am = !(ag is IDriveCallback);
			if (!am)
			{
				callback = (IDriveCallback)ag;
			}
			authClient = new OAuthClient(null, aj, this);
			authClient.e("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
			// ResetState repeats the endpoint setup, so construction and ResetWriter both end in
			// the same state.
			ResetState();
		}

		private void ResetState()
		{
			absoluteUrl = false;
			includeFolderProperties = false;
			includeItemsFromAllDrives = true;
			listResourcesMode = 0;
			listResourcesScope = 0;
			maxPermissionResults = -1;
			maxResults = -1;
			maxSharedDriveResults = -1;
			searchIncomplete = false;
			suppressEndRequest = false;
			transferOwnership = false;
			useDomainAdminAccess = false;
			maxRevisionResults = -1;
			dWo("application/json");
			aboutInfo.j();
			changes.Clear();
			folderItems.Clear();
			changesPageToken.D();
			filesPageToken.D();
			docsExportFormat.dRo("docx");
			drawingsExportFormat.dRo("png");
			sheetsExportFormat.dRo("xlsx");
			slidesExportFormat.dRo("pptx");
			hostName.dRo("https://www.googleapis.com");
			startPageToken.D();
			permissions.Clear();
			permissionsPageToken.D();
			queryClauses.Clear();
			files.Clear();
			mediaBuffer.dSm();
			nextPageToken.D();
			requestedFields.dRo("default");
			resumeUrl.D();
			sharedDriveId.D();
			sharedDrives.Clear();
			sharedDrivesPageToken.D();
			clientCreatedTime.D();
			clientModifiedTime.D();
			revisionsPageToken.D();
			revisionId.D();
			rootPath.D();
			updateResourceFields.D();
			authClient.e("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
		}

		/// <summary>
		/// Returns the live object that GetAbout fills, not a copy.
		/// </summary>
		public AboutInfo GetAboutInfo()
		{
			AboutInfo ag = aboutInfo;
			return ag;
		}

		/// <summary>
		/// Stores the value both here and in the base. With rootPath non-empty, UploadMediaBytes
		/// skips its authClient step.
		/// </summary>
		public override void SetRootPath(string ag)
		{
			rootPath.dRo(ag);
			base.SetRootPath(ag);
		}

		/// <summary>
		/// Returns the local copy, which RefreshAuthorization and UploadMediaBytes never write.
		/// </summary>
		public override string GetRootPath()
		{
			string ag = rootPath.y();
			return ag;
		}

		/// <summary>
		/// Hides the base member of the same name and returns the changes page token. Calls made
		/// through a base-typed reference still reach the base version.
		/// </summary>
		public new string GetParentName()
		{
			string ag = changesPageToken.y();
			return ag;
		}

		/// <summary>
		/// Mirror of SetStartPageToken. When b is positive for both the new token and the current
		/// start token, the start token is cleared first through SetStartPageToken(""). That nested
		/// call passes "", so its own check does not call back here.
		/// </summary>
		public void SetChangesPageToken(string ag)
		{
			bool aj = this.b(ag) <= 0 || !(this.b(GetStartPageToken()) > 0);
			if (!aj)
			{
				SetStartPageToken("");
			}
			changesPageToken.dRo(ag);
		}

		/// <summary>
		/// Hides the base method and returns the files page token. Request-building code calls
		/// base.ConfigureWriter() explicitly to reach the writer setup.
		/// </summary>
		public new string ConfigureWriter()
		{
			string ag = filesPageToken.y();
			return ag;
		}

		public void SetFilesPageToken(string ag)
		{
			filesPageToken.dRo(ag);
		}

		public ObjectList GetChangeResults()
		{
			ObjectList ag = changes;
			return ag;
		}

		public ObjectList GetPendingFiles()
		{
			ObjectList ag = folderItems;
			return ag;
		}

		public int GetListResourcesMode()
		{
			int ag = listResourcesMode;
			return ag;
		}

		/// <summary>
		/// The value is checked before it is assigned, so an out-of-range value throws 202 and
		/// keeps the old mode. ResolveXPathValue writes through this setter too.
		/// </summary>
		public void SetListResourcesMode(int ag)
		{
			bool aj = ag >= 0 && !(ag > 2);
			if (!aj)
			{
				throw new ProtocolException(202, "ListResourcesMode must be set to 0, 1, or 2.");
			}
			listResourcesMode = ag;
		}

		public int GetListResourcesScope()
		{
			int ag = listResourcesScope;
			return ag;
		}

		/// <summary>
		/// Accepts 0 to 3. Scope 2 is checked against sharedDriveId only when a listing runs, not
		/// here.
		/// </summary>
		public void SetListResourcesScope(int ag)
		{
			bool aj = ag >= 0 && !(ag > 3);
			if (!aj)
			{
				throw new ProtocolException(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
			}
			listResourcesScope = ag;
		}

		public int GetMaxPermissionResults()
		{
			int ag = maxPermissionResults;
			return ag;
		}

		/// <summary>
		/// Accepts -1, or 1 to 100 inclusive. Both 0 and 101 throw 202 and leave the old value.
		/// </summary>
		public void SetMaxPermissionResults(int ag)
		{
			bool aj = (ag == -1 || ag >= 1) && !(ag > 100);
			if (!aj)
			{
				throw new ProtocolException(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
			}
			maxPermissionResults = ag;
		}

		public int GetMaxResults()
		{
			int ag = maxResults;
			return ag;
		}

		/// <summary>
		/// Accepts -1, or 1 to 1000. ListFiles, SearchInFolders and ListChanges all use this limit.
		/// </summary>
		public void SetMaxResults(int ag)
		{
			bool aj = (ag == -1 || ag >= 1) && !(ag > 1000);
			if (!aj)
			{
				throw new ProtocolException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = ag;
		}

		public void SetRevisionsPageToken(string ag)
		{
			revisionsPageToken.dRo(ag);
		}

		/// <summary>
		/// Hides the base member and returns the shared-drive page limit. ResolveXPathValue reads
		/// MaxSharedDriveResults through it.
		/// </summary>
		public new int GetItems()
		{
			int ag = maxSharedDriveResults;
			return ag;
		}

		public void SetMaxSharedDriveResults(int ag)
		{
			bool aj = (ag == -1 || ag >= 1) && !(ag > 100);
			if (!aj)
			{
				throw new ProtocolException(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
			}
			maxSharedDriveResults = ag;
		}

		public string GetStartPageToken()
		{
			string ag = startPageToken.y();
			return ag;
		}

		/// <summary>
		/// Mirror of SetChangesPageToken. A new start token clears the changes token, read through
		/// GetParentName, when b is positive for both values.
		/// </summary>
		public void SetStartPageToken(string ag)
		{
			bool aj = this.b(ag) <= 0 || !(this.b(GetParentName()) > 0);
			if (!aj)
			{
				SetChangesPageToken("");
			}
			startPageToken.dRo(ag);
		}

		/// <summary>
		/// Hides the base member and returns the permissions page token. ExecuteRequest calls
		/// base.IsJsonContent() to reach the base version.
		/// </summary>
		public new string IsJsonContent()
		{
			string ag = permissionsPageToken.y();
			return ag;
		}

		public void SetPermissionsPageToken(string ag)
		{
			permissionsPageToken.dRo(ag);
		}

		/// <summary>
		/// Hides the base member and returns the permissions list.
		/// </summary>
		public new ObjectList GetCurrentName()
		{
			ObjectList ag = permissions;
			return ag;
		}

		public ObjectList GetQueryClauses()
		{
			ObjectList ag = queryClauses;
			return ag;
		}

		public byte[] GetMediaBytes()
		{
			byte[] ag = mediaBuffer.dlv();
			return ag;
		}

		public void SetMediaBytes(byte[] ag)
		{
			mediaBuffer.dCl(ag);
		}

		public string GetNextPageToken()
		{
			string ag = nextPageToken.y();
			return ag;
		}

		public void SetNextPageToken(string ag)
		{
			nextPageToken.dRo(ag);
		}

		public ObjectList GetFileItems()
		{
			ObjectList ag = files;
			return ag;
		}

		public string GetResumeUrl()
		{
			string ag = resumeUrl.y();
			return ag;
		}

		public void SetResumeUrl(string ag)
		{
			resumeUrl.dRo(ag);
		}

		public string GetSharedDriveId()
		{
			string ag = sharedDriveId.y();
			return ag;
		}

		public void SetSharedDriveId(string ag)
		{
			sharedDriveId.dRo(ag);
		}

		public string GetSharedDrivesPageToken()
		{
			string ag = sharedDrivesPageToken.y();
			return ag;
		}

		public void SetSharedDrivesPageToken(string ag)
		{
			sharedDrivesPageToken.dRo(ag);
		}

		public ObjectList GetSharedDriveItems()
		{
			ObjectList ag = sharedDrives;
			return ag;
		}

		public Credentials GetCredential()
		{
			Credentials ag = authClient.c();
			return ag;
		}

		/// <summary>
		/// Resets the base first, then this class's state, whose last step sets up authClient's
		/// endpoints again.
		/// </summary>
		public override void ResetWriter()
		{
			base.ResetWriter();
			ResetState();
		}

		/// <summary>
		/// Reads or writes one named setting. In each branch, a true dlz() returns the current
		/// value as text; otherwise the reader's value is stored and the method returns "" at the
		/// end. Range-checked settings go through their setters, so a bad ListResourcesMode or
		/// MaxResults throws 202 here too. Names not handled here go to authClient when it claims
		/// them, and otherwise to the base class.
		/// </summary>
		protected internal override string ResolveXPathValue(SettingsReader ag)
		{
			int aj;
			TextBuffer am;
			if (ag.dCh("ClientCreatedTime"))
			{
				if (ag.dlz())
				{
					return clientCreatedTime.y();
				}
				clientCreatedTime.dRo(ag.dSd());
			}
			else if (ag.dCh("ClientModifiedTime"))
			{
				if (ag.dlz())
				{
					return clientModifiedTime.y();
				}
				clientModifiedTime.dRo(ag.dSd());
			}
			else if (ag.dCh("DocsExportFormat"))
			{
				if (ag.dlz())
				{
					return docsExportFormat.y();
				}
				docsExportFormat.dRo(ag.dSd());
			}
			else if (ag.dCh("DrawingsExportFormat"))
			{
				if (ag.dlz())
				{
					return drawingsExportFormat.y();
				}
				drawingsExportFormat.dRo(ag.dSd());
			}
			else if (ag.dCh("HostName") || ag.dCh("URL"))
			{
				if (ag.dlz())
				{
					return hostName.y();
				}
				hostName.dRo(ag.dSd());
			}
			else if (ag.dCh("IconLink") && ag.dlz())
			{
				aj = ag.dlp();
				if (!(aj >= 0 && aj < files.Count))
				{
					throw new ProtocolException(605, "Invalid index.");
				}
				return ((DriveFile)files[aj]).t();
			}
			else if (ag.dCh("IncludeFolderProperties"))
			{
				if (ag.dlz())
				{
					return includeFolderProperties ? "True" : "False";
				}
				includeFolderProperties = ag.dSi();
			}
			else if (ag.dCh("IncludeItemsFromAllDrives"))
			{
				if (ag.dlz())
				{
					return includeItemsFromAllDrives ? "True" : "False";
				}
				includeItemsFromAllDrives = ag.dSi();
			}
			else if (ag.dCh("ListResourcesMode"))
			{
				if (ag.dlz())
				{
					return GetListResourcesMode().ToString();
				}
				SetListResourcesMode(ag.dSg());
			}
			else if (ag.dCh("ListResourcesScope"))
			{
				if (ag.dlz())
				{
					return GetListResourcesScope().ToString();
				}
				SetListResourcesScope(ag.dSg());
			}
			else if (ag.dCh("MaxPermissionResults"))
			{
				if (ag.dlz())
				{
					return GetMaxPermissionResults().ToString();
				}
				SetMaxPermissionResults(ag.dSg());
			}
			else if (ag.dCh("MaxResults"))
			{
				if (ag.dlz())
				{
					return GetMaxResults().ToString();
				}
				SetMaxResults(ag.dSg());
			}
			else if (ag.dCh("MaxSharedDriveResults"))
			{
				if (ag.dlz())
				{
					return GetItems().ToString();
				}
				SetMaxSharedDriveResults(ag.dSg());
			}
			else if (ag.dCh("NormalizedFileName") && ag.dlz())
			{
				aj = ag.dlp();
				if (!(aj >= 0 && aj < files.Count))
				{
					throw new ProtocolException(605, "Invalid index.");
				}
				am = new TextBuffer();
				GetNormalizedFileName((DriveFile)files[aj], am);
				return am.y();
			}
			else if (ag.dCh("ResourceKey") && ag.dlz())
			{
				aj = ag.dlp();
				if (!(aj >= 0 && aj < files.Count))
				{
					throw new ProtocolException(605, "Invalid index.");
				}
				return ((DriveFile)files[aj]).JH();
			}
			else if (ag.dCh("SearchIncomplete") && ag.dlz())
			{
				return searchIncomplete.ToString();
			}
			else if (ag.dCh("SharedDriveId"))
			{
				if (ag.dlz())
				{
					return GetSharedDriveId();
				}
				SetSharedDriveId(ag.dSd());
			}
			else if (ag.dCh("SheetsExportFormat"))
			{
				if (ag.dlz())
				{
					return sheetsExportFormat.y();
				}
				sheetsExportFormat.dRo(ag.dSd());
			}
			else if (ag.dCh("SlidesExportFormat"))
			{
				if (ag.dlz())
				{
					return slidesExportFormat.y();
				}
				slidesExportFormat.dRo(ag.dSd());
			}
			else if (ag.dCh("TransferOwnership"))
			{
				if (ag.dlz())
				{
					return transferOwnership ? "True" : "False";
				}
				transferOwnership = ag.dSi();
			}
			else if (ag.dCh("UseDomainAdminAccess"))
			{
				if (ag.dlz())
				{
					return useDomainAdminAccess ? "True" : "False";
				}
				useDomainAdminAccess = ag.dSi();
			}
			else if (ag.dCh("IncludeAllFields"))
			{
				if (ag.dlz())
				{
					return requestedFields.dTW("*") ? "True" : "False";
				}
				if (ag.dSi())
				{
					requestedFields.dRo("*");
				}
				else
				{
					requestedFields.dRo("default");
				}
			}
			else if (ag.dCh("RequestedFields"))
			{
				if (ag.dlz())
				{
					return requestedFields.y();
				}
				requestedFields.dRo(ag.dSd());
			}
			else if (ag.dCh("RevisionId"))
			{
				if (ag.dlz())
				{
					return revisionId.y();
				}
				revisionId.dRo(ag.dSd());
			}
			else if (ag.dCh("UpdateResourceFields"))
			{
				if (ag.dlz())
				{
					return updateResourceFields.y();
				}
				updateResourceFields.dRo(ag.dSd());
			}
			else if (authClient != null && authClient.b(ag))
			{
				return authClient.K(ag);
			}
			else if (ag.dCh("LogLevel"))
			{
				if (!ag.dlz())
				{
					authClient.K(ag);
				}
				return base.ResolveXPathValue(ag);
			}
			else
			{
				return base.ResolveXPathValue(ag);
			}
			// Reached only by writes, which report nothing back.
			return "";
		}

		/// <summary>
		/// Adds the comma-separated parents in aj without removing any. UpdateParents sends nothing
		/// when aj gives no ids.
		/// </summary>
		public void AddParents(string ag, string aj)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			UpdateParents(ag, "", aj);
		}

		/// <summary>
		/// The clause waits in queryClauses until BuildQueryParameters merges it into each later
		/// request. A q clause is joined to the others with "and".
		/// </summary>
		public void AddQueryClause(string ag, string aj)
		{
			r(queryClauses, ag, aj, false);
		}

		/// <summary>
		/// Creates a permission on item ag for the address ao and returns the new permission id
		/// from /json/id. Role 3 (owner in GetRoleName) is refused, and so is any type above 1, so
		/// only user (0) and group (1) grants are made here.
		/// </summary>
		public string CreatePermission(string ag, int aj, int am, string ao)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			yT(ao, "Must specify an email when calling this method.");
			DrivePermission ap;
			string at;
			bool au = aj >= 0 && aj <= 5 && !(aj == 3);
			if (!au)
			{
				throw new ProtocolException(202, "Invalid role, must be 0, 1, 2, 4, or 5.");
			}
			au = am >= 0 && !(am > 1);
			if (!au)
			{
				throw new ProtocolException(202, "Invalid permission type, must be 0 or 1.");
			}
			ap = new DrivePermission();
			ap.U(aj);
			ap.f(am);
			ap.q(ao);
			ap.c(1);
			ApplyPermission(ag, ap);
			AppendRaw("/json/id");
			at = GetCurrentText();
			return at;
		}

		/// <summary>
		/// Calls authClient.f(true) and writes authClient.I() straight into the base root path,
		/// leaving the local rootPath field as it was.
		/// </summary>
		public void RefreshAuthorization()
		{
			authClient.f(true);
			base.SetRootPath(authClient.I());
		}

		/// <summary>
		/// Copies ag under the new name aj into the comma-separated parents am, with no parents
		/// when am is empty. modifiedTime is added when ClientModifiedTime is set, and the copy's
		/// id is returned from /json/id.
		/// </summary>
		public string CopyFile(string ag, string aj, string am)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			yT(aj, "Must specify a new name when calling this method.");
			TextBuffer ao = new TextBuffer();
			StringList ap = new StringList();
			ao.dRo("/drive/v3/files");
			ao.dRz('/');
			ao.dTp(ag);
			ao.dRu("/copy");
			e(am, ",", ap);
			yn("supportsAllDrives", "true");
			base.ConfigureWriter();
			base.primaryWriter.xD();
			WriteString("name", aj);
			WriteOptionalArray("parents", ap, 2);
			WriteOptionalString("modifiedTime", clientModifiedTime.y(), 2);
			base.primaryWriter.Bc();
			b(ao.y(), 2, base.primaryWriter.n());
			AppendRaw("/json/id");
			string at = GetCurrentText();
			return at;
		}

		/// <summary>
		/// Creates a folder named ag in the comma-separated parents aj and returns its id from
		/// /json/id.
		/// </summary>
		public string CreateFolder(string ag, string aj)
		{
			yT(ag, "Must specify a name when calling this method.");
			StringList am = new StringList();
			e(aj, ",", am);
			yn("supportsAllDrives", "true");
			base.ConfigureWriter();
			base.primaryWriter.xD();
			WriteString("kind", "drive#file");
			WriteString("name", ag);
			WriteString("mimeType", "application/vnd.google-apps.folder");
			WriteOptionalArray("parents", am, 2);
			WriteOptionalString("createdTime", clientCreatedTime.y(), 2);
			WriteOptionalString("modifiedTime", clientModifiedTime.y(), 2);
			DriveFile ao;
			string ap;
			// Runs only when IncludeFolderProperties is on and files has at least one entry; that
			// first entry supplies description, starred and its own times. A set client time takes
			// priority, because the file's matching time is then passed as an empty value.
			bool at = !includeFolderProperties || !(files.Count > 0);
			if (!at)
			{
				ao = (DriveFile)files[0];
				WriteOptionalString("createdTime", clientCreatedTime.j() > 0 ? "" : ao.f(), 2);
				WriteOptionalString("description", ao.c(), 2);
				WriteOptionalString("modifiedTime", clientModifiedTime.j() > 0 ? "" : ao.D(), 2);
				WriteOptionalString("starred", ao.JO() ? "true" : "", 4);
			}
			base.primaryWriter.Bc();
			b("/drive/v3/files", 2, base.primaryWriter.n());
			AppendRaw("/json/id");
			ap = GetCurrentText();
			return ap;
		}

		/// <summary>
		/// Both the name and the request id are required. The id travels as requestId rather than
		/// in the body, and the new drive's id is returned.
		/// </summary>
		public string CreateSharedDrive(string ag, string aj)
		{
			yT(ag, "Must specify a name when calling this method.");
			yT(aj, "Must specify a non-empty request Id when calling this method.");
			yn("requestId", aj);
			base.ConfigureWriter();
			base.primaryWriter.xD();
			WriteString("kind", "drive#drive");
			WriteString("name", ag);
			base.primaryWriter.Bc();
			b("/drive/v3/drives", 2, base.primaryWriter.n());
			AppendRaw("/json/id");
			string am = GetCurrentText();
			return am;
		}

		/// <summary>
		/// Deletes the file ag. When revisionId is set, the revision segment goes onto the same
		/// path, so only that revision is addressed.
		/// </summary>
		public void DeleteFile(string ag)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			TextBuffer aj = new TextBuffer();
			aj.dRo("/drive/v3/files");
			aj.dRz('/');
			aj.dTp(ag);
			yn("supportsAllDrives", "true");
			bool am = revisionId.j() <= 0;
			if (!am)
			{
				aj.dRu("/revisions/");
				aj.dTp(revisionId.y());
			}
			this.b(aj.y(), 6, "");
		}

		public void DeleteSharedDrive(string ag)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer aj = new TextBuffer();
			aj.dRo("/drive/v3/drives");
			aj.dRz('/');
			aj.dTp(ag);
			this.b(aj.y(), 6, "");
		}

		/// <summary>
		/// Reads mimeType and size first, refuses a folder with 607, then either exports or
		/// downloads. A non-empty aj is used as the export MIME type. Otherwise GetExportFormat
		/// turns the file's own MIME type into an export type and extension, and clears both for
		/// types it does not know, which leads to a plain download of the reported size.
		/// </summary>
		public void DownloadFile(string ag, string aj)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			DriveFile am = new DriveFile();
			RequestFileFields(ag, "mimeType,size", am);
			TextBuffer ao, ap, at, au;
			bool av = !(am.JD() == 1);
			if (!av)
			{
				throw new ProtocolException(607, "The specified resource is a folder and cannot be downloaded.");
			}
			ao = new TextBuffer();
			ap = new TextBuffer();
			ao.dRo(aj);
			// An empty aj means no export type was requested, so one is derived from the file's
			// MIME type.
			av = !(ao.j() == 0);
			if (!av)
			{
				ao.dRo(am.e());
				GetExportFormat(ao, ap);
			}
			av = ao.j() <= 0;
			if (!av)
			{
				// ekw.w and diW run only when ekw.D() is positive, an extension was derived, and
				// ekw.K() does not already end with that extension, both sides passed through w()
				// first. A value already ending in .xlsx is therefore not given .xlsx again.
				av = ekw.D() <= 0 || !(ap.j() > 0);
				if (!av)
				{
					at = new TextBuffer();
					au = new TextBuffer();
					at.dRo(ekw.K());
					au.dTN(ap);
					at.w();
					au.w();
					av = at.dTg(au.y());
					if (!av)
					{
						ekw.w(ap.y());
						diW(ekw);
					}
				}
				ExportContent(ag, ao.y());
			}
			else
			{
				DownloadContent(ag, am.Jt());
			}
		}

		/// <summary>
		/// Targets /drive/v3/files/trash and needs no id.
		/// </summary>
		public void EmptyTrash()
		{
			TextBuffer ag = new TextBuffer();
			ag.dRo("/drive/v3/files");
			ag.dRu("/trash");
			this.b(ag.y(), 6, "");
		}

		/// <summary>
		/// Asks for a fixed field list unless requestedFields was changed. After aboutInfo.j(),
		/// only the paths present in the reply are copied, so a field missing from the reply is not
		/// carried over from an earlier call.
		/// </summary>
		public void GetAbout()
		{
			AddFieldsParameter("canCreateDrives,storageQuota(usageInDrive,limit,usage,usageInDriveTrash),user(emailAddress,displayName,permissionId)");
			this.b("/drive/v3/about", 1, "");
			aboutInfo.j();
			bool ag = !MatchesPath("/json/canCreateDrives");
			if (!ag)
			{
				aboutInfo.V(IsTrueLiteral());
			}
			ag = !MatchesPath("/json/storageQuota/usageInDrive");
			if (!ag)
			{
				aboutInfo.U(ReadLong());
			}
			ag = !MatchesPath("/json/user/emailAddress");
			if (!ag)
			{
				aboutInfo.r(GetCurrentText());
			}
			ag = !MatchesPath("/json/user/displayName");
			if (!ag)
			{
				aboutInfo.G(GetCurrentText());
			}
			ag = !MatchesPath("/json/user/permissionId");
			if (!ag)
			{
				aboutInfo.b(GetCurrentText());
			}
			ag = !MatchesPath("/json/storageQuota/limit");
			if (!ag)
			{
				aboutInfo.y(ReadLong());
			}
			ag = !MatchesPath("/json/storageQuota/usage");
			if (!ag)
			{
				aboutInfo.O(ReadLong());
			}
			ag = !MatchesPath("/json/storageQuota/usageInDriveTrash");
			if (!ag)
			{
				aboutInfo.P(ReadLong());
			}
		}

		/// <summary>
		/// Stores the server's start token through SetStartPageToken, which also clears any changes
		/// token, so the next ListChanges sends this token.
		/// </summary>
		public void FetchStartPageToken()
		{
			TextBuffer ag = new TextBuffer();
			ag.dRo("/drive/v3/changes");
			ag.dRu("/startPageToken");
			yn("supportsAllDrives", "true");
			this.yC("driveId", sharedDriveId.y());
			this.b(ag.y(), 1, "");
			AppendRaw("/json/startPageToken");
			SetStartPageToken(GetCurrentText());
		}

		/// <summary>
		/// Reads one permission and replaces the permissions list with it. The page token is
		/// cleared so a paging loop does not continue from an older listing.
		/// </summary>
		public void GetPermission(string ag, string aj)
		{
			t(ag, "Must specify a file, folder, or shared drive Id when calling this method.", true);
			t(aj, "Must specify a permission Id when calling this method.", true);
			TextBuffer am = new TextBuffer();
			DrivePermission ao = new DrivePermission();
			am.dRo("/drive/v3/files");
			am.dRz('/');
			am.dTp(ag);
			am.dRu("/permissions/");
			am.dTp(aj);
			yn("supportsAllDrives", "true");
			AddFieldsParameter("allowFileDiscovery,domain,emailAddress,id,role,type");
			this.K(useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.b(am.y(), 1, "");
			ReadPermission("/json", ao);
			permissions.Clear();
			SetPermissionsPageToken("");
			permissions.Add((object)ao);
			ForwardPermission(ao.G(), ao.I(), ao.V(), ao.n(), ao.A(), ao.y());
		}

		/// <summary>
		/// Looks up each comma-separated id in ag with its own request. Every lookup finishes into
		/// a local list before files is touched, so a failing id leaves files unchanged. With
		/// revisionId set, each id is read as that revision with the shorter revision field list.
		/// The matching page token is cleared because the result is not a page, and EndRequest runs
		/// even on failure.
		/// </summary>
		public void GetFilesBatch(string ag)
		{
			StringList aj = new StringList();
			bool am = revisionId.j() > 0;
			this.e(ag, ",", aj);
			try
			{
				ObjectList ao = new ObjectList();
				bool aw;
				for (int ap = 0; ap < aj.r(); ap++)
				{
					DriveFile at = new DriveFile();
					TextBuffer au = new TextBuffer();
					aw = !requestedFields.dTW("default");
					if (!aw)
					{
						au.dRo(am ? "id,mimeType,modifiedTime,originalFilename,md5Checksum,size" : "copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink");
					}
					else
					{
						au.dRo(requestedFields.y());
					}
					RequestFileFields(aj.dCh(ap), au.y(), at);
					ao.Add((object)at);
				}
				aw = !am;
				if (!aw)
				{
					files.Clear();
					SetRevisionsPageToken("");
				}
				else
				{
					files.Clear();
					SetNextPageToken("");
				}
				for (int ap = 0; ap < ao.Count; ap++)
				{
					DriveFile av = (DriveFile)ao[ap];
					files.Add((object)av);
					ForwardFile(av.O(), av.r(), av.H(), av.c(), av.JD(), av.Jy(), av.f(), av.D(), av.Jt(), av.Je());
				}
			}
			finally
			{
				EndRequest();
			}
		}

		/// <summary>
		/// Replaces sharedDrives with the single drive read and clears its page token, in the same
		/// way GetPermission does for permissions.
		/// </summary>
		public void GetSharedDrive(string ag)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer aj = new TextBuffer();
			DriveSharedDrive am = new DriveSharedDrive();
			aj.dRo("/drive/v3/drives");
			aj.dRz('/');
			aj.dTp(ag);
			AddFieldsParameter("capabilities,createdTime,hidden,id,name,restrictions");
			this.K(useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.b(aj.y(), 1, "");
			ReadSharedDrive("/json", am);
			sharedDrives.Clear();
			SetSharedDrivesPageToken("");
			sharedDrives.Add((object)am);
			ForwardSharedDrive(am.n(), am.c(), am.V(), am.A(), am.e(), am.r());
		}

		public void GetUploadStatus()
		{
			yT(resumeUrl.y(), "ResumeURL must be set before calling this method.");
			int ag = Rn();
			TextBuffer aj = new TextBuffer();
			TextBuffer am = new TextBuffer();
			aj.dRo(vC());
			am.dRu("Content-Length: 0\r\n");
			am.dRu("Content-Range: bytes */*\r\n");
			Ou(0);
			dim(am.y());
			try
			{
				absoluteUrl = true;
				this.b(resumeUrl.y(), 5, "");
			}
			catch (ProtocolException)
			{
				// ParseResumeRange returns 0 only for a 308 reply with a usable Range, so only
				// that case is treated as success.
				bool ap = ParseResumeRange() <= 0;
				if (!ap)
				{
					throw;
				}
			}
			finally
			{
				Ou(ag);
				this.dim(aj.y());
				absoluteUrl = false;
			}
		}

		/// <summary>
		/// Pages through the change feed, fetching a start token first when neither token is set.
		/// For example, the first call sends start token S. A reply with nextPageToken N stores N
		/// and clears S, so the next call continues from N. A final reply with newStartPageToken T
		/// stores T and clears N for the next poll.
		/// </summary>
		public void ListChanges()
		{
			bool ag = changesPageToken.j() != 0 || startPageToken.j() != 0;
			if (!ag)
			{
				FetchStartPageToken();
			}
			yn("pageToken", changesPageToken.j() > 0 ? changesPageToken.y() : startPageToken.y());
			yn("supportsAllDrives", "true");
			ag = !includeItemsFromAllDrives;
			if (!ag)
			{
				yn("includeItemsFromAllDrives", "true");
				this.yC("driveId", sharedDriveId.y());
			}
			L(!(maxResults == -1), "pageSize", maxResults);
			this.b("/drive/v3/changes", 1, "");
			// Changes are appended only when base.p is true and a changes token was sent;
			// otherwise the list starts over.
			ag = base.p && changesPageToken.j() != 0;
			if (!ag)
			{
				changes.Clear();
			}
			ReadChanges();
			ag = !MatchesPath("/json/nextPageToken");
			if (!ag)
			{
				SetChangesPageToken(GetCurrentText());
			}
			else
			{
				ag = !MatchesPath("/json/newStartPageToken");
				if (!ag)
				{
					SetStartPageToken(GetCurrentText());
				}
			}
		}

		/// <summary>
		/// Lists the children of any of the given folders into folderItems. For example, "a,b"
		/// gives the q value 'a' in parents or 'b' in parents. BuildQueryParameters later wraps
		/// that value in parentheses, so a mode filter joined with "and" applies to the whole
		/// or-list.
		/// </summary>
		public void SearchInFolders(string ag)
		{
			StringList aj = new StringList();
			e(ag, ",", aj);
			TextBuffer am;
			bool ap = !(aj.r() == 0);
			if (!ap)
			{
				// When the id list has no entries, 604 is thrown before any request is sent.
				throw new ProtocolException(604, "Must supply at least one folder Id when calling this method.");
			}
			am = new TextBuffer();
			for (int ao = 0; ao < aj.r(); ao++)
			{
				ap = ao <= 0;
				if (!ap)
				{
					am.dRu(" or ");
				}
				am.dRz('\'');
				am.dRu(aj.dCh(ao));
				am.dRu("' in parents");
			}
			r(elj, "q", am.y(), true);
			ListFilesInternal(true);
		}

		/// <summary>
		/// Replaces files with the parents of ag: one request reads ag's parents list, then
		/// GetFilesBatch looks each parent up.
		/// </summary>
		public void GetFileParents(string ag)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			DriveFile aj = new DriveFile();
			try
			{
				// While elk is true, UploadMediaBytes skips the zz() call it otherwise makes after
				// each request. zz() runs once here, and elk is cleared in finally even when a
				// request fails.
				elk = true;
				zz();
				RequestFileFields(ag, "parents", aj);
				GetFilesBatch(aj.Jc());
			}
			finally
			{
				elk = false;
			}
		}

		/// <summary>
		/// Fills permissions for item ag one page at a time. The page is appended only when base.p
		/// is true and a page token was sent, and the reply's nextPageToken, or "" when absent,
		/// becomes the next token.
		/// </summary>
		public void ListPermissions(string ag)
		{
			t(ag, "Must specify a file, folder, or shared drive Id when calling this method.", true);
			TextBuffer aj = new TextBuffer();
			aj.dRo("/drive/v3/files");
			aj.dRz('/');
			aj.dTp(ag);
			aj.dRu("/permissions");
			yn("supportsAllDrives", "true");
			AddFieldsParameter("permissions(allowFileDiscovery,domain,emailAddress,id,role,type),nextPageToken");
			this.yC("pageToken", permissionsPageToken.y());
			L(!(maxPermissionResults == -1), "pageSize", maxPermissionResults);
			K(useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.b(aj.y(), 1, "");
			bool am = base.p && permissionsPageToken.j() != 0;
			if (!am)
			{
				permissions.Clear();
			}
			ReadPermissions();
			SetPermissionsPageToken(MatchesPath("/json/nextPageToken") ? GetCurrentText() : "");
		}

		/// <summary>
		/// Lists into files using the mode, scope and limit settings, paging with nextPageToken.
		/// </summary>
		public void ListFiles()
		{
			ListFilesInternal(false);
		}

		/// <summary>
		/// Reads the revisions of file ag into files through ReadRevision, paging with
		/// revisionsPageToken and limited by maxRevisionResults.
		/// </summary>
		public void ListRevisions(string ag)
		{
			t(ag, "Must specify a file Id when calling this method.", true);
			TextBuffer aj = new TextBuffer();
			aj.dRo("/drive/v3/files");
			aj.dRz('/');
			aj.dTp(ag);
			aj.dRu("/revisions");
			L(!(maxRevisionResults == -1), "pageSize", maxRevisionResults);
			this.yC("pageToken", revisionsPageToken.y());
			AddFieldsParameter("revisions(id,mimeType,modifiedTime,originalFilename,md5Checksum,size),nextPageToken");
			this.b(aj.y(), 1, "");
			bool am = base.p && revisionsPageToken.j() != 0;
			if (!am)
			{
				files.Clear();
			}
			ReadRevisions();
			SetRevisionsPageToken(MatchesPath("/json/nextPageToken") ? GetCurrentText() : "");
		}

		/// <summary>
		/// Same paging pattern as ListPermissions, for sharedDrives and sharedDrivesPageToken.
		/// </summary>
		public void ListSharedDrives()
		{
			AddFieldsParameter("drives(capabilities,createdTime,hidden,id,name,restrictions),nextPageToken");
			this.yC("pageToken", sharedDrivesPageToken.y());
			L(!(maxSharedDriveResults == -1), "pageSize", maxSharedDriveResults);
			this.K(useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.b("/drive/v3/drives", 1, "");
			bool ag = base.p && sharedDrivesPageToken.j() != 0;
			if (!ag)
			{
				sharedDrives.Clear();
			}
			ReadSharedDrives();
			SetSharedDrivesPageToken(MatchesPath("/json/nextPageToken") ? GetCurrentText() : "");
		}

		/// <summary>
		/// Reads ag's current parents, then in one update removes them all and adds the
		/// comma-separated list aj. For example, parents p1,p2 with aj p3 remove p1 and p2 and add
		/// p3.
		/// </summary>
		public void MoveFile(string ag, string aj)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			DriveFile am = new DriveFile();
			try
			{
				elk = true;
				zz();
				RequestFileFields(ag, "parents", am);
				UpdateParents(ag, am.Jc(), aj);
			}
			finally
			{
				elk = false;
			}
		}

		/// <summary>
		/// Removes the parents listed in aj and adds none.
		/// </summary>
		public void RemoveParents(string ag, string aj)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			UpdateParents(ag, aj, "");
		}

		/// <summary>
		/// Calls c(3) on a permission that holds only the id aj and passes it to ApplyPermission,
		/// whose branch on f() decides what is sent.
		/// </summary>
		public void UpdateSharedDrivePermission(string ag, string aj)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			t(aj, "Must specify a permission Id when calling this method.", true);
			DrivePermission am = new DrivePermission();
			am.H(aj);
			am.c(3);
			ApplyPermission(ag, am);
		}

		public void UntrashFile(string ag)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			SetTrashed(ag, false);
		}

		/// <summary>
		/// Sends a raw request under /drive/v3. Only codes 1, 2, 3, 5, 6 and 7 from r(ag, 1) pass,
		/// matching the six methods named in the error. The reply goes into mediaBuffer, and when
		/// base.IsJsonContent() is true it is also written through WriteBufferContent.
		/// </summary>
		public void ExecuteRequest(string ag, string aj, string am)
		{
			int ao = r(ag, 1);
			bool av = ao == 1 || ao == 3 || ao == 2 || ao == 5 || ao == 7 || ao == 6;
			TextBuffer ap, at;
			bool au = av;
			if (!au)
			{
				throw new ProtocolException(202, "HttpMethod must be GET, HEAD, POST, PUT, PATCH, or DELETE.");
			}
			au = !(b(aj) == 0);
			if (!au)
			{
				throw new ProtocolException(202, "RequestPath must not be empty.");
			}
			ap = new TextBuffer();
			ap.dRo("/drive/v3");
			// aj[0] is read only after the empty-path check. A path without a leading slash gets
			// one, so "files/abc" becomes /drive/v3/files/abc.
			au = aj[0] == '/';
			if (!au)
			{
				ap.dRz('/');
			}
			ap.dRu(aj);
			n(false, -1L, false);
			q(ap.y(), ao, am, false);
			I(mediaBuffer, false);
			au = !(base.IsJsonContent());
			if (!au)
			{
				at = new TextBuffer();
				jH(at);
				WriteBufferContent(at);
			}
		}

		/// <summary>
		/// One call serves both directions: true appends /hide and false appends /unhide to the
		/// drive's path.
		/// </summary>
		public void HideSharedDrive(string ag, bool aj)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer am = new TextBuffer();
			am.dRo("/drive/v3/drives");
			am.dRz('/');
			am.dTp(ag);
			am.dRu(aj ? "/hide" : "/unhide");
			b(am.y(), 2, "");
		}

		public void TrashFile(string ag)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			SetTrashed(ag, true);
		}

		/// <summary>
		/// Applies each DrivePermission in permissions to item ag, in order. On the first failure,
		/// elk is cleared and a ProtocolException with the original code is thrown, its message
		/// naming the index, such as "...at index 2: &lt;original message&gt;". Entries before that
		/// index have already been applied.
		/// </summary>
		public void BatchCreatePermissions(string ag)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			zz();
			elk = true;
			for (int aj = 0; aj < permissions.Count; aj++)
			{
				DrivePermission am = (DrivePermission)permissions[aj];
				TextBuffer ap;
				try
				{
					ApplyPermission(ag, am);
				}
				catch (Exception ex)
				{
					elk = false;
					ap = new TextBuffer();
					ap.dRo("The following error occurred while processing the Permission item at index ");
					ap.dRJ(aj);
					ap.dRu(": ");
					ap.dRu(ProtocolException.j(ex));
					throw new ProtocolException(ProtocolException.O(ex), ap.y());
				}
			}
			elk = false;
		}

		/// <summary>
		/// Sends the metadata of the files entry whose id matches ag through UploadFile's update
		/// path, with media when jk(mediaBuffer) reports a positive size. No matching entry gives
		/// 604.
		/// </summary>
		public void GetFileItem(string ag)
		{
			t(ag, "Must specify a resource Id when calling this method.", true);
			DriveFile aj = FindFileItem(ag);
			TextBuffer am;
			bool ao = !(aj == null);
			if (!ao)
			{
				am = new TextBuffer();
				am.dRo("Could not find an item in the Resource");
				am.dRu("s collection property");
				am.dRu(" with the specified resource Id.");
				throw new ProtocolException(604, am.y());
			}
			UploadFile("", "", aj, true);
		}

		/// <summary>
		/// Updates the name and restriction flags of shared drive ag in one request; with b(aj) at
		/// 0 and both masks 0, nothing is sent. The masks use bit 1 for adminManagedRestrictions, 2
		/// for copyRequiresWriterPermission, 4 for domainUsersOnly and 8 for driveMembersOnly, the
		/// same bits ReadSharedDrive uses.
		/// </summary>
		public void UpdateSharedDriveRestrictions(string ag, string aj, int am, int ao)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer ap;
			int at;
			bool au = this.b(aj) != 0 || am != 0 || ao != 0;
			if (au)
			{
				// (mask | 15) == 15 holds only when no bit above 8 is set, so for example 16
				// throws.
				au = (am | 15) == 15;
				if (!au)
				{
					throw new ProtocolException(202, "Invalid flag present in SetRestrictions value.");
				}
				au = (ao | 15) == 15;
				if (!au)
				{
					throw new ProtocolException(202, "Invalid flag present in UnsetRestrictions value.");
				}
				// A flag cannot be both set and unset: masks 3 and 2 share bit 2 and throw.
				au = (am & ao) == 0;
				if (!au)
				{
					throw new ProtocolException(202, "No flag may be present in both SetRestrictions and UnsetRestrictions.");
				}
				ap = new TextBuffer();
				ap.dRo("/drive/v3/drives");
				ap.dRz('/');
				ap.dTp(ag);
				K(useDomainAdminAccess, "useDomainAdminAccess", "true");
				base.ConfigureWriter();
				base.primaryWriter.xD();
				WriteOptionalString("name", aj, 2);
				au = am == 0 && ao == 0;
				if (!au)
				{
					base.primaryWriter.dkl("restrictions");
					base.primaryWriter.xD();
					// Only flags present in either mask are written, true when in the set mask and
					// false when in the unset mask. For example, set 1 and unset 4 write
					// adminManagedRestrictions true and domainUsersOnly false and leave the other
					// two out.
					at = am | ao;
					au = !(yo(at, 1));
					if (!au)
					{
						WriteBoolean("adminManagedRestrictions", yo(am, 1));
					}
					au = !(yo(at, 2));
					if (!au)
					{
						WriteBoolean("copyRequiresWriterPermission", yo(am, 2));
					}
					au = !(yo(at, 4));
					if (!au)
					{
						WriteBoolean("domainUsersOnly", yo(am, 4));
					}
					au = !(yo(at, 8));
					if (!au)
					{
						WriteBoolean("driveMembersOnly", yo(am, 8));
					}
					base.primaryWriter.Bc();
				}
				base.primaryWriter.Bc();
				b(ap.y(), 7, base.primaryWriter.n());
			}
		}

		/// <summary>
		/// Changes the role of permission aj on ag. Owner (3) is refused here, as in
		/// CreatePermission.
		/// </summary>
		public void SetPermissionRole(string ag, string aj, int am)
		{
			t(ag, "Must specify a shared drive Id when calling this method.", true);
			t(aj, "Must specify a permission Id when calling this method.", true);
			DrivePermission ao;
			bool ap = am >= 0 && am <= 5 && !(am == 3);
			if (!ap)
			{
				throw new ProtocolException(202, "Invalid role, must be 0, 1, 2, 4, or 5.");
			}
			ao = new DrivePermission();
			ao.H(aj);
			ao.U(am);
			ao.c(2);
			ApplyPermission(ag, ao);
		}

		/// <summary>
		/// Creates a file named ag with MIME type aj through UploadFile's create path, taking the
		/// other metadata from files[0] when files is not empty, and returns the new id. That id is
		/// also written into files[0] with O(), the value FindFileItem matches, so a later
		/// GetFileItem with the new id finds this entry.
		/// </summary>
		public string CopyFileAs(string ag, string aj)
		{
			yT(ag, "Must specify a file name to use as the new resource name when calling this method.");
			DriveFile am = files.Count > 0 ? (DriveFile)files[0] : null;
			UploadFile(ag, aj, am, false);
			AppendRaw("/json/id");
			string ao;
			bool ap = am == null;
			if (!ap)
			{
				am.O(GetCurrentText());
			}
			ao = GetCurrentText();
			return ao;
		}

		/// <summary>
		/// "default" sends the caller's built-in field list; any other requestedFields value, "*"
		/// included, replaces it.
		/// </summary>
		private void AddFieldsParameter(string ag)
		{
			bool aj = !requestedFields.dTW("default");
			if (!aj)
			{
				yn("fields", ag);
			}
			else
			{
				this.yC("fields", requestedFields.y());
			}
		}

		/// <summary>
		/// Branches on aj.f(). 0 sends nothing. 1 creates a permission under .../permissions,
		/// writing role, type, and emailAddress for types 0 and 1 or allowFileDiscovery (plus
		/// domain for type 2) above that. 2 sends only the role to .../permissions/&lt;id&gt;, and
		/// any other value addresses .../permissions/&lt;id&gt; with no body. Afterwards aj.c(0) is
		/// called, and for 1 the new id from /json/id is stored with H(), the setter ReadPermission
		/// uses for /id.
		/// </summary>
		private void ApplyPermission(string ag, DrivePermission aj)
		{
			int am = aj.f();
			TextBuffer ao, ap;
			int at;
			bool au = !(am == 0);
			if (au)
			{
				ao = new TextBuffer();
				ao.dRo("/drive/v3/files");
				ao.dRz('/');
				ao.dTp(ag);
				ao.dRu("/permissions");
				au = am < 2;
				if (!au)
				{
					ao.dRz('/');
					ao.dTp(aj.G());
				}
				yn("supportsAllDrives", "true");
				this.K(useDomainAdminAccess, "useDomainAdminAccess", "true");
				base.ConfigureWriter();
				au = am != 1 && !(am == 2);
				if (!au)
				{
					this.K(transferOwnership, "transferOwnership", "true");
					ap = new TextBuffer();
					base.primaryWriter.xD();
					GetRoleName(aj.I(), ap);
					WriteString("role", ap.y());
					au = !(am == 1);
					if (!au)
					{
						GetPermissionTypeName(aj.V(), ap);
						WriteString("type", ap.y());
						au = aj.V() > 1;
						if (!au)
						{
							WriteString("emailAddress", aj.n());
						}
						else
						{
							au = !(aj.V() == 2);
							if (!au)
							{
								WriteString("domain", aj.A());
							}
							WriteBoolean("allowFileDiscovery", aj.y());
						}
					}
					base.primaryWriter.Bc();
				}
				// The request code follows the branch: 2 for value 1, 7 for value 2 and 6
				// otherwise.
				at = am == 1 ? 2 : (am == 2 ? 7 : 6);
				b(ao.y(), at, base.primaryWriter.n());
				aj.c(0);
				au = !(am == 1);
				if (!au)
				{
					AppendRaw("/json/id");
					aj.H(GetCurrentText());
				}
			}
		}

		/// <summary>
		/// Writes the JSON body for creating (ao false) or updating (ao true) file metadata. On
		/// update, fields go through the filtered writers with the updateResourceFields list and
		/// trashed may be sent. On create, createdTime and parents come from the source file am.
		/// Folders skip copyRequiresWriterPermission, and a set client time blanks the source's
		/// time, with the client value written at the end instead.
		/// </summary>
		private void WriteFileMetadata(string ag, string aj, DriveFile am, bool ao)
		{
			StringList ap = new StringList();
			StringList at;
			bool au = !ao;
			if (!au)
			{
				e(updateResourceFields.y(), ",", ap);
			}
			base.ConfigureWriter();
			base.primaryWriter.xD();
			WriteString("kind", "drive#file");
			WriteString("name", ag);
			WriteOptionalStringFiltered("mimeType", aj, 2, ap);
			au = am == null;
			if (!au)
			{
				au = am.JD() == 1;
				if (!au)
				{
					WriteBooleanFiltered("copyRequiresWriterPermission", am.w(), ap);
				}
				WriteOptionalStringFiltered("description", am.c(), 2, ap);
				WriteOptionalStringFiltered("modifiedTime", clientModifiedTime.j() > 0 ? "" : am.D(), 2, ap);
				WriteBooleanFiltered("starred", am.JO(), ap);
				au = ao;
				if (!au)
				{
					at = new StringList();
					WriteOptionalString("createdTime", clientCreatedTime.j() > 0 ? "" : am.f(), 2);
					e(am.Jc(), ",", at);
					WriteOptionalArray("parents", at, 2);
				}
				au = !ao;
				if (!au)
				{
					WriteBooleanFiltered("trashed", am.Je(), ap);
				}
			}
			au = ao;
			if (!au)
			{
				WriteOptionalString("createdTime", clientCreatedTime.y(), 2);
			}
			WriteOptionalStringFiltered("modifiedTime", clientModifiedTime.y(), 2, ap);
			base.primaryWriter.Bc();
		}

		/// <summary>
		/// Downloads the bytes of file ag, or of revisionId, with alt=media; aj is the size handed
		/// to f. When elc is positive a Range header continues from that offset, so elc 1048576
		/// adds Range: bytes=1048576-. The header text captured first is handed back to dim in
		/// finally. I(mediaBuffer, true) runs only after the request succeeds.
		/// </summary>
		private void DownloadContent(string ag, long aj)
		{
			TextBuffer am = new TextBuffer();
			TextBuffer ao = new TextBuffer();
			TextBuffer ap = new TextBuffer();
			try
			{
				ap.dRo(vC());
				am.dRo("/drive/v3/files");
				am.dRz('/');
				am.dTp(ag);
				yn("alt", "media");
				yn("supportsAllDrives", "true");
				jF(true);
				bool at = revisionId.j() <= 0;
				if (!at)
				{
					am.dRu("/revisions/");
					am.dTp(revisionId.y());
				}
				at = elc <= 0L;
				if (!at)
				{
					ao.dRo(vC());
					// A CRLF is added first only when the existing header text does not already
					// end in one, so the Range line starts on its own line.
					at = ao.j() <= 0 || ao.dTg("\r\n");
					if (!at)
					{
						ao.dRu("\r\n");
					}
					ao.dRu("Range: bytes=");
					ao.dRF(elc);
					ao.dRu("-\r\n");
					dim(ao.y());
				}
				f(true, aj);
				q(am.y(), 1, "", false);
			}
			finally
			{
				dim(ap.y());
				zF();
			}
			I(mediaBuffer, true);
		}

		/// <summary>
		/// Exports file ag as MIME type aj with two requests to .../export: a code 3 request whose
		/// Content-Length header is passed to f, then a code 1 request for the content.
		/// suppressEndRequest keeps EndRequest from running its reset between the two. Range
		/// bytes=0- and Accept-Encoding identity go with them.
		/// </summary>
		private void ExportContent(string ag, string aj)
		{
			za();
			TextBuffer am = new TextBuffer();
			try
			{
				am.dRo("/drive/v3/files");
				am.dRz('/');
				am.dTp(ag);
				am.dRu("/export");
				yn("mimeType", aj);
				yn("supportsAllDrives", "true");
				yr("Range", "bytes=0-");
				yr("Accept-Encoding", "identity");
				suppressEndRequest = true;
				q(am.y(), 3, "", false);
				suppressEndRequest = false;
				f(false, M(jn("Content-Length")));
				q(am.y(), 1, "", false);
			}
			finally
			{
				suppressEndRequest = false;
				zF();
			}
			// jd(mediaBuffer) runs only when ekw.D() is 0 and elg is null.
			bool ao = ekw.D() != 0 || elg != null;
			if (!ao)
			{
				jd(mediaBuffer);
			}
		}

		/// <summary>
		/// Linear search of files for the first entry whose O() compares equal to ag by Ba. Returns
		/// null when nothing matches, which GetFileItem turns into 604.
		/// </summary>
		protected internal DriveFile FindFileItem(string ag)
		{
			for (int aj = 0; aj < files.Count; aj++)
			{
				DriveFile am = (DriveFile)files[aj];
				if (Ba(ag, am.O()) == 0)
				{
					return am;
				}
			}
			return null;
		}

		/// <summary>
		/// 1 when Ba compares ag equal to "drive", 0 for any other value, unknown ones included.
		/// </summary>
		private int ParseChangeType(string ag)
		{
			int am;
			if (Ba(ag, "drive") != 0)
			{
				am = 0;
			}
			else
			{
				am = 1;
			}
			int aj = am;
			return aj;
		}

		/// <summary>
		/// Maps the listing scope to a corpora name. Values outside 1 to 3 give user, though the
		/// setter already limits the scope to 0 to 3.
		/// </summary>
		private void GetCorporaName(int ag, TextBuffer aj)
		{
			int am = ag;
			switch (am)
			{
				case 3:
					aj.dRo("allDrives");
					break;
				case 2:
					aj.dRo("drive");
					break;
				case 1:
					aj.dRo("domain");
					break;
				default:
					aj.dRo("user");
					break;
			}
		}

		/// <summary>
		/// Starts from r() and appends the export extension when the MIME type from e() maps to
		/// one. The extension is skipped when the name already ends with it, both sides passed
		/// through w() first. For example, a Google document whose r() is Notes, with
		/// DocsExportFormat docx, gives Notes.docx, while Notes.docx stays as it is.
		/// </summary>
		private void GetNormalizedFileName(DriveFile ag, TextBuffer aj)
		{
			TextBuffer am = new TextBuffer();
			TextBuffer ao = new TextBuffer();
			aj.dRo(ag.r());
			am.dRo(ag.e());
			TextBuffer ap, at;
			bool au = aj.j() <= 0 || !(am.j() > 0);
			if (!au)
			{
				GetExportFormat(am, ao);
				au = am.j() <= 0 || !(ao.j() > 0);
				if (!au)
				{
					ap = new TextBuffer();
					at = new TextBuffer();
					ap.dTN(aj);
					at.dTN(ao);
					ap.w();
					at.w();
					au = ap.dTg(at.y());
					if (!au)
					{
						aj.dRu(ao.y());
					}
				}
			}
		}

		/// <summary>
		/// Inverse of GetRoleName for organizer 5, fileOrganizer 4, owner 3, writer 2 and commenter
		/// 1. Every other name, reader included, gives 0.
		/// </summary>
		private int ParseRole(string ag)
		{
			int aj;
			bool am = !(Ba(ag, "organizer") == 0);
			if (!am)
			{
				aj = 5;
			}
			else
			{
				am = !(Ba(ag, "fileOrganizer") == 0);
				if (!am)
				{
					aj = 4;
				}
				else
				{
					am = !(Ba(ag, "owner") == 0);
					if (!am)
					{
						aj = 3;
					}
					else
					{
						am = !(Ba(ag, "writer") == 0);
						if (!am)
						{
							aj = 2;
						}
						else
						{
							am = !(Ba(ag, "commenter") == 0);
							if (!am)
							{
								aj = 1;
							}
							else
							{
								aj = 0;
							}
						}
					}
				}
			}
			return aj;
		}

		/// <summary>
		/// 0 and any code outside 1 to 5 give reader.
		/// </summary>
		private void GetRoleName(int ag, TextBuffer aj)
		{
			int am = ag;
			switch (am)
			{
				case 5:
					aj.dRo("organizer");
					break;
				case 4:
					aj.dRo("fileOrganizer");
					break;
				case 3:
					aj.dRo("owner");
					break;
				case 2:
					aj.dRo("writer");
					break;
				case 1:
					aj.dRo("commenter");
					break;
				default:
					aj.dRo("reader");
					break;
			}
		}

		/// <summary>
		/// Inverse of GetPermissionTypeName: anyone 3, domain 2, group 1, and anything else 0
		/// (user).
		/// </summary>
		private int ParsePermissionType(string ag)
		{
			int aj;
			bool am = !(Ba(ag, "anyone") == 0);
			if (!am)
			{
				aj = 3;
			}
			else
			{
				am = !(Ba(ag, "domain") == 0);
				if (!am)
				{
					aj = 2;
				}
				else
				{
					am = !(Ba(ag, "group") == 0);
					if (!am)
					{
						aj = 1;
					}
					else
					{
						aj = 0;
					}
				}
			}
			return aj;
		}

		private void GetPermissionTypeName(int ag, TextBuffer aj)
		{
			int am = ag;
			switch (am)
			{
				case 3:
					aj.dRo("anyone");
					break;
				case 2:
					aj.dRo("domain");
					break;
				case 1:
					aj.dRo("group");
					break;
				default:
					aj.dRo("user");
					break;
			}
		}

		/// <summary>
		/// Same lookup as RequestFileFields, wrapped so zz() runs once and elk keeps
		/// UploadMediaBytes from calling zz() again until finally clears it.
		/// </summary>
		protected internal void GetFileFields(string ag, string aj, DriveFile am)
		{
			try
			{
				elk = true;
				zz();
				RequestFileFields(ag, aj, am);
			}
			finally
			{
				elk = false;
			}
		}

		/// <summary>
		/// Reads fields aj of file ag into am. The fields value is always the given list, not
		/// requestedFields. With revisionId set, the revision is read through ReadRevision and
		/// supportsAllDrives is left off; otherwise ReadFile fills am.
		/// </summary>
		private void RequestFileFields(string ag, string aj, DriveFile am)
		{
			TextBuffer ao = new TextBuffer();
			ao.dRo("/drive/v3/files");
			ao.dRz('/');
			ao.dTp(ag);
			this.yC("fields", aj);
			bool ap = revisionId.j() <= 0;
			if (!ap)
			{
				ao.dRu("/revisions/");
				ao.dTp(revisionId.y());
			}
			else
			{
				yn("supportsAllDrives", "true");
			}
			this.b(ao.y(), 1, "");
			ap = revisionId.j() <= 0;
			if (!ap)
			{
				ReadRevision("/json", am);
			}
			else
			{
				ReadFile("/json", am);
			}
		}

		/// <summary>
		/// Shared by ListFiles (ag false: results in files, paging through nextPageToken) and
		/// SearchInFolders (ag true: results in folderItems, paging through filesPageToken).
		/// </summary>
		private void ListFilesInternal(bool ag)
		{
			TextBuffer aj;
			// Scope 2 addresses one shared drive, so it fails with 604 before sending when
			// sharedDriveId has no value.
			bool am = listResourcesScope != 2 || sharedDriveId.j() != 0;
			if (!am)
			{
				throw new ProtocolException(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
			}
			aj = new TextBuffer();
			yn("supportsAllDrives", "true");
			GetCorporaName(listResourcesScope, aj);
			yn("corpora", aj.y());
			AddFieldsParameter("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
			this.yC("pageToken", ag ? filesPageToken.y() : nextPageToken.y());
			L(!(maxResults == -1), "pageSize", maxResults);
			// Scopes 2 and 3 always include all drives, whatever IncludeItemsFromAllDrives says.
			K(listResourcesScope >= 2 || includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
			K(listResourcesScope == 2, "driveId", sharedDriveId.y());
			// Mode filters are added as further q clauses, and BuildQueryParameters joins them
			// with any others using "and".
			am = !(listResourcesMode == 1);
			if (!am)
			{
				r(elj, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
			}
			else
			{
				am = !(listResourcesMode == 2);
				if (!am)
				{
					r(elj, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
				}
			}
			b("/drive/v3/files", 1, "");
			// A folder search clears folderItems unless base.p is true and filesPageToken is set;
			// a plain listing clears files unless base.p is true and nextPageToken is set. Either
			// way, following pages append.
			am = !ag || base.p && filesPageToken.j() != 0;
			if (!am)
			{
				folderItems.Clear();
			}
			else
			{
				am = base.p && nextPageToken.j() != 0;
				if (!am)
				{
					files.Clear();
				}
			}
			ReadFiles(ag);
			am = !ag;
			if (!am)
			{
				SetFilesPageToken(MatchesPath("/json/nextPageToken") ? GetCurrentText() : "");
			}
			else
			{
				SetNextPageToken(MatchesPath("/json/nextPageToken") ? GetCurrentText() : "");
			}
			// True only when incompleteSearch is present and a true literal; otherwise false.
			searchIncomplete = MatchesPath("/json/incompleteSearch") && IsTrueLiteral();
		}

		/// <summary>
		/// Changes the parents of ag in one request: aj lists parents to remove and am parents to
		/// add, both comma-separated and converted by A. When both convert to empty, nothing is
		/// sent. The body carries modifiedTime only when ClientModifiedTime is set.
		/// </summary>
		private void UpdateParents(string ag, string aj, string am)
		{
			TextBuffer ao = new TextBuffer();
			TextBuffer ap = new TextBuffer();
			this.A(aj, ",", ao);
			this.A(am, ",", ap);
			TextBuffer at;
			bool au = ao.j() != 0 || ap.j() != 0;
			if (au)
			{
				at = new TextBuffer();
				at.dRo("/drive/v3/files");
				at.dRz('/');
				at.dTp(ag);
				yn("supportsAllDrives", "true");
				yn("fields", "id,parents");
				this.yC("removeParents", ao.y());
				this.yC("addParents", ap.y());
				base.ConfigureWriter();
				au = clientModifiedTime.j() <= 0;
				if (!au)
				{
					base.primaryWriter.xD();
					WriteOptionalString("modifiedTime", clientModifiedTime.y(), 2);
					base.primaryWriter.Bc();
				}
				b(at.y(), 7, base.primaryWriter.n());
			}
		}

		/// <summary>
		/// Reads the count under /json/changes, then each item at a 1-based path, so the third is
		/// /json/changes/[3]. Each item is appended to changes and forwarded.
		/// </summary>
		private void ReadChanges()
		{
			TextBuffer ag = new TextBuffer();
			ag.dRo("/json/changes");
			AppendRaw(ag.y());
			int aj = GetItemCount();
			for (int am = 0; am < aj; am++)
			{
				DriveChange ao = new DriveChange();
				ag.dRo("/json/changes");
				ag.dRu("/[");
				ag.dRJ(am + 1);
				ag.dRz(']');
				ReadChange(ag.y(), ao);
				changes.Add((object)ao);
				ForwardChange(ao.w(), ao.K(), ao.U(), ao.s(), ao.H());
			}
		}

		private void ReadChange(string ag, DriveChange aj)
		{
			bool am = !MatchesCombinedPath(ag, "/removed");
			if (!am)
			{
				aj.O(IsTrueLiteral());
			}
			am = !MatchesCombinedPath(ag, "/fileId");
			if (!am)
			{
				aj.q(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/driveId");
			if (!am)
			{
				aj.L(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/time");
			if (!am)
			{
				aj.s(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/changeType");
			if (!am)
			{
				aj.D(ParseChangeType(GetCurrentText()));
			}
		}

		private void ReadPermissions()
		{
			TextBuffer ag = new TextBuffer();
			ag.dRo("/json/permissions");
			AppendRaw(ag.y());
			int aj = GetItemCount();
			for (int am = 0; am < aj; am++)
			{
				DrivePermission ao = new DrivePermission();
				ag.dRo("/json/permissions");
				ag.dRu("/[");
				ag.dRJ(am + 1);
				ag.dRz(']');
				ReadPermission(ag.y(), ao);
				permissions.Add((object)ao);
				ForwardPermission(ao.G(), ao.I(), ao.V(), ao.n(), ao.A(), ao.y());
			}
		}

		/// <summary>
		/// Calls aj.c(0) first, then copies only the fields present. Role and type text become
		/// codes through ParseRole and ParsePermissionType.
		/// </summary>
		private void ReadPermission(string ag, DrivePermission aj)
		{
			aj.c(0);
			bool am = !MatchesCombinedPath(ag, "/allowFileDiscovery");
			if (!am)
			{
				aj.O(IsTrueLiteral());
			}
			am = !MatchesCombinedPath(ag, "/domain");
			if (!am)
			{
				aj.r(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/emailAddress");
			if (!am)
			{
				aj.q(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/id");
			if (!am)
			{
				aj.H(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/role");
			if (!am)
			{
				aj.U(ParseRole(GetCurrentText()));
			}
			am = !MatchesCombinedPath(ag, "/type");
			if (!am)
			{
				aj.f(ParsePermissionType(GetCurrentText()));
			}
		}

		private void ReadRevisions()
		{
			TextBuffer ag = new TextBuffer();
			ag.dRo("/json/revisions");
			AppendRaw(ag.y());
			int aj = GetItemCount();
			for (int am = 0; am < aj; am++)
			{
				DriveFile ao = new DriveFile();
				ag.dRo("/json/revisions");
				ag.dRu("/[");
				ag.dRJ(am + 1);
				ag.dRz(']');
				ReadRevision(ag.y(), ao);
				files.Add((object)ao);
				ForwardFile(ao.O(), ao.r(), ao.H(), ao.c(), ao.JD(), ao.Jy(), ao.f(), ao.D(), ao.Jt(), ao.Je());
			}
		}

		/// <summary>
		/// Calls MC(2) first, whereas ReadFile calls MC with 1 for the folder MIME type and 0
		/// otherwise. Only the revision fields present are copied.
		/// </summary>
		private void ReadRevision(string ag, DriveFile aj)
		{
			aj.MC(2);
			bool am = !MatchesCombinedPath(ag, "/id");
			if (!am)
			{
				aj.O(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/mimeType");
			if (!am)
			{
				aj.A(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/modifiedTime");
			if (!am)
			{
				aj.L(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/originalFilename");
			if (!am)
			{
				aj.w(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/md5Checksum");
			if (!am)
			{
				aj.y(GetCurrentText());
			}
			am = !MatchesCombinedPath(ag, "/size");
			if (!am)
			{
				aj.MM(ReadLong());
			}
		}

		/// <summary>
		/// With ag true each entry goes to folderItems instead of files; every entry is forwarded
		/// either way.
		/// </summary>
		private void ReadFiles(bool ag)
		{
			TextBuffer aj = new TextBuffer();
			aj.dRo("/json/files");
			AppendRaw(aj.y());
			int am = GetItemCount();
			for (int ao = 0; ao < am; ao++)
			{
				DriveFile ap = new DriveFile();
				aj.dRo("/json/files");
				aj.dRu("/[");
				aj.dRJ(ao + 1);
				aj.dRz(']');
				ReadFile(aj.y(), ap);
				bool at = !ag;
				if (!at)
				{
					folderItems.Add((object)ap);
				}
				else
				{
					files.Add((object)ap);
				}
				ForwardFile(ap.O(), ap.r(), ap.H(), ap.c(), ap.JD(), ap.Jy(), ap.f(), ap.D(), ap.Jt(), ap.Je());
			}
		}

		/// <summary>
		/// Only paths present are copied, so a reply narrowed by RequestedFields leaves the other
		/// properties at their defaults. Only the first owner is read.
		/// </summary>
		private void ReadFile(string ag, DriveFile aj)
		{
			TextBuffer am;
			StringList ao;
			int ap, at;
			bool au = !MatchesCombinedPath(ag, "/copyRequiresWriterPermission");
			if (!au)
			{
				aj.j(!IsTrueLiteral());
			}
			au = !MatchesCombinedPath(ag, "/createdTime");
			if (!au)
			{
				aj.M(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/description");
			if (!au)
			{
				aj.G(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/fullFileExtension");
			if (!au)
			{
				aj.b(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/iconLink");
			if (!au)
			{
				aj.K(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/id");
			if (!au)
			{
				aj.O(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/md5Checksum");
			if (!au)
			{
				aj.y(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/mimeType");
			if (!au)
			{
				aj.A(GetCurrentText());
				DriveFile av = aj;
				int aw;
				if (Ba(aj.e(), "application/vnd.google-apps.folder") != 0)
				{
					aw = 0;
				}
				else
				{
					aw = 1;
				}
				av.MC(aw);
			}
			au = !MatchesCombinedPath(ag, "/modifiedTime");
			if (!au)
			{
				aj.L(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/name");
			if (!au)
			{
				aj.P(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/originalFilename");
			if (!au)
			{
				aj.w(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/owners/[1]/displayName");
			if (!au)
			{
				aj.H(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/owners/[1]/emailAddress");
			if (!au)
			{
				aj.e(GetCurrentText());
			}
			// The parents array is read item by item from index 1 and joined with commas, so
			// ["p1","p2"] becomes p1,p2, the same form MoveFile and UpdateParents take.
			au = !MatchesCombinedPath(ag, "/parents");
			if (!au)
			{
				am = new TextBuffer();
				am.dRo(ag);
				am.dRu("/parents");
				ao = new StringList();
				ap = GetItemCount();
				for (at = 1; at <= ap; at++)
				{
					AppendIndexed(am.y(), at);
					ao.dCR(GetCurrentText());
				}
				w(ao, ",", am);
				aj.q(am.y());
			}
			au = !MatchesCombinedPath(ag, "/driveId");
			if (!au)
			{
				aj.MG(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/resourceKey");
			if (!au)
			{
				aj.Mj(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/size");
			if (!au)
			{
				aj.MM(ReadLong());
			}
			au = !MatchesCombinedPath(ag, "/starred");
			if (!au)
			{
				aj.Md(IsTrueLiteral());
			}
			au = !MatchesCombinedPath(ag, "/trashed");
			if (!au)
			{
				aj.Mu(IsTrueLiteral());
			}
			au = !MatchesCombinedPath(ag, "/viewedByMe");
			if (!au)
			{
				aj.MN(IsTrueLiteral());
			}
			au = !MatchesCombinedPath(ag, "/webViewLink");
			if (!au)
			{
				aj.Mb(GetCurrentText());
			}
		}

		private void ReadSharedDrives()
		{
			TextBuffer ag = new TextBuffer();
			ag.dRo("/json/drives");
			AppendRaw(ag.y());
			int aj = GetItemCount();
			for (int am = 0; am < aj; am++)
			{
				DriveSharedDrive ao = new DriveSharedDrive();
				ag.dRo("/json/drives");
				ag.dRu("/[");
				ag.dRJ(am + 1);
				ag.dRz(']');
				ReadSharedDrive(ag.y(), ao);
				sharedDrives.Add((object)ao);
				ForwardSharedDrive(ao.n(), ao.c(), ao.V(), ao.A(), ao.e(), ao.r());
			}
		}

		/// <summary>
		/// Capabilities and restrictions are packed into bit masks, with each flag that reads as a
		/// true literal ORing in its bit.
		/// </summary>
		private void ReadSharedDrive(string ag, DriveSharedDrive aj)
		{
			TextBuffer am;
			int ao;
			TextBuffer ap;
			int at;
			bool au = !MatchesCombinedPath(ag, "/capabilities");
			if (!au)
			{
				am = new TextBuffer();
				am.dRo(ag);
				am.dRu("/capabilities");
				// Capability bits run from 1 for canAddChildren to 131072 for canTrashChildren, in
				// the order below. For example, only canCopy and canShare true give 64 | 65536 =
				// 65600.
				ao = 0;
				au = !MatchesCombinedPath(am.y(), "/canAddChildren") || !IsTrueLiteral();
				if (!au) { ao |= 1; }
				au = !MatchesCombinedPath(am.y(), "/canChangeCopyRequiresWriterPermissionRestriction") || !IsTrueLiteral();
				if (!au) { ao |= 2; }
				au = !MatchesCombinedPath(am.y(), "/canChangeDomainUsersOnlyRestriction") || !IsTrueLiteral();
				if (!au) { ao |= 4; }
				au = !MatchesCombinedPath(am.y(), "/canChangeDriveBackground") || !IsTrueLiteral();
				if (!au) { ao |= 8; }
				au = !MatchesCombinedPath(am.y(), "/canChangeDriveMembersOnlyRestriction") || !IsTrueLiteral();
				if (!au) { ao |= 16; }
				au = !MatchesCombinedPath(am.y(), "/canComment") || !IsTrueLiteral();
				if (!au) { ao |= 32; }
				au = !MatchesCombinedPath(am.y(), "/canCopy") || !IsTrueLiteral();
				if (!au) { ao |= 64; }
				au = !MatchesCombinedPath(am.y(), "/canDeleteChildren") || !IsTrueLiteral();
				if (!au) { ao |= 128; }
				au = !MatchesCombinedPath(am.y(), "/canDeleteDrive") || !IsTrueLiteral();
				if (!au) { ao |= 256; }
				au = !MatchesCombinedPath(am.y(), "/canDownload") || !IsTrueLiteral();
				if (!au) { ao |= 512; }
				au = !MatchesCombinedPath(am.y(), "/canEdit") || !IsTrueLiteral();
				if (!au) { ao |= 1024; }
				au = !MatchesCombinedPath(am.y(), "/canListChildren") || !IsTrueLiteral();
				if (!au) { ao |= 2048; }
				au = !MatchesCombinedPath(am.y(), "/canManageMembers") || !IsTrueLiteral();
				if (!au) { ao |= 4096; }
				au = !MatchesCombinedPath(am.y(), "/canReadRevisions") || !IsTrueLiteral();
				if (!au) { ao |= 8192; }
				au = !MatchesCombinedPath(am.y(), "/canRename") || !IsTrueLiteral();
				if (!au) { ao |= 16384; }
				au = !MatchesCombinedPath(am.y(), "/canRenameDrive") || !IsTrueLiteral();
				if (!au) { ao |= 32768; }
				au = !MatchesCombinedPath(am.y(), "/canShare") || !IsTrueLiteral();
				if (!au) { ao |= 65536; }
				au = !MatchesCombinedPath(am.y(), "/canTrashChildren") || !IsTrueLiteral();
				if (!au) { ao |= 131072; }
				aj.r(ao);
			}
			au = !MatchesCombinedPath(ag, "/createdTime");
			if (!au)
			{
				aj.y(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/hidden");
			if (!au)
			{
				aj.A(IsTrueLiteral());
			}
			au = !MatchesCombinedPath(ag, "/id");
			if (!au)
			{
				aj.n(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/name");
			if (!au)
			{
				aj.G(GetCurrentText());
			}
			au = !MatchesCombinedPath(ag, "/restrictions");
			if (!au)
			{
				ap = new TextBuffer();
				ap.dRo(ag);
				ap.dRu("/restrictions");
				// Restriction bits 1, 2, 4 and 8 match the masks UpdateSharedDriveRestrictions
				// accepts.
				at = 0;
				au = !MatchesCombinedPath(ap.y(), "/adminManagedRestrictions") || !IsTrueLiteral();
				if (!au) { at |= 1; }
				au = !MatchesCombinedPath(ap.y(), "/copyRequiresWriterPermission") || !IsTrueLiteral();
				if (!au) { at |= 2; }
				au = !MatchesCombinedPath(ap.y(), "/domainUsersOnly") || !IsTrueLiteral();
				if (!au) { at |= 4; }
				au = !MatchesCombinedPath(ap.y(), "/driveMembersOnly") || !IsTrueLiteral();
				if (!au) { at |= 8; }
				aj.f(at);
			}
		}

		/// <summary>
		/// Returns 0 and moves elc past the stored bytes when the bz() text holds "308" after its
		/// first character and the Range header has a '-' past position 0; otherwise returns 600.
		/// For example, Range bytes=0-524287 sets elc to 524288. Callers rethrow their exception on
		/// any nonzero result.
		/// </summary>
		private int ParseResumeRange()
		{
			TextBuffer ag = new TextBuffer();
			TextBuffer aj = new TextBuffer();
			aj.dRo(this.bz());
			int am;
			bool ap = aj.dTR("308") <= 0;
			if (!ap)
			{
				ag.dRo(jn("Range"));
				ap = ag.j() <= 0;
				if (!ap)
				{
					am = ag.dTR("-");
					ap = am <= 0;
					if (!ap)
					{
						ag.dTd(am + 1);
						elc = ag.O() + 1L;
						return 0;
					}
				}
			}
			return 600;
		}

		/// <summary>
		/// Opens a resumable session by sending the metadata body in primaryWriter with
		/// uploadType=resumable: to /upload/drive/v3/files for a new file (code 2) or
		/// /upload/drive/v3/files/&lt;am&gt; for an existing one (code 7). X-Upload-Content-Length
		/// is added when ele is true, and X-Upload-Content-Type when aj is given. The Location
		/// header becomes resumeUrl, and an empty one gives 600. The header text captured first
		/// goes back to dim afterwards.
		/// </summary>
		private void CreateUploadSession(long ag, string aj, string am)
		{
			TextBuffer ao = new TextBuffer();
			TextBuffer ap = new TextBuffer();
			TextBuffer at = new TextBuffer();
			at.dRo(vC());
			ap.dRo(vC());
			bool au = ap.j() <= 0 || ap.dTg("\r\n");
			if (!au)
			{
				ap.dRu("\r\n");
			}
			au = !ele;
			if (!au)
			{
				ap.dRu("X-Upload-Content-Length");
				ap.dRu(": ");
				ap.dRF(ag);
				ap.dRu("\r\n");
			}
			au = b(aj) == 0;
			if (!au)
			{
				ap.dRu("X-Upload-Content-Type");
				ap.dRu(": ");
				ap.dRu(aj);
				ap.dRu("\r\n");
			}
			ao.dRo("/upload/drive/v3/files");
			au = b(am) <= 0;
			if (!au)
			{
				ao.dRz('/');
				ao.dTp(am);
			}
			yn("supportsAllDrives", "true");
			yn("uploadType", "resumable");
			this.dim(ap.y());
			try
			{
				q(ao.y(), (this.b(am) == 0 ? 2 : 7), base.primaryWriter.n(), false);
			}
			finally
			{
				dim(at.y());
			}
			resumeUrl.dRo(jn("Location"));
			au = !(resumeUrl.j() == 0);
			if (!au)
			{
				throw new ProtocolException(600, "Failed to create upload session.");
			}
		}

		/// <summary>
		/// Sends file metadata and, when there is media, its bytes: ao true updates the existing
		/// item am, false creates file ag of type aj. Resuming (ele true with elc &gt; 0) requires
		/// resumeUrl, else 609. Without media the metadata alone goes to /drive/v3/files, or for
		/// updates to /&lt;id&gt;[/revisions/&lt;rev&gt;]. Otherwise a session is opened unless
		/// resuming, then the bytes go in chunks through c when ele is true, or in one piece
		/// through UploadAll.
		/// </summary>
		private void UploadFile(string ag, string aj, DriveFile am, bool ao)
		{
			TextBuffer ap;
			bool at;
			long au;
			TextBuffer av, aw;
			int be;
			TextBuffer bg;
			bool bo = !ele || elc <= 0L || resumeUrl.j() != 0;
			if (!bo)
			{
				throw new ProtocolException(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			zY();
			ap = new TextBuffer();
			at = false;
			au = jk(mediaBuffer);
			bo = au <= 0L && elh == null || !this.zC();
			if (!bo)
			{
				ja(ap);
				P(ap.y(), true, mediaBuffer, elh);
				at = true;
				au = jr(ap.y());
			}
			av = new TextBuffer();
			aw = new TextBuffer();
			be = Rn();
			try
			{
				av.dRo(vN());
				aw.dRo(vC());
				zz();
				elk = true;
				bo = !ao;
				if (!bo)
				{
					// For an update, the MIME type is sent only when there is media to upload.
					WriteFileMetadata(am.r(), au > 0L ? am.e() : "", am, true);
				}
				else
				{
					WriteFileMetadata(ag, aj, am, false);
				}
				bo = !(au == 0L);
				if (!bo)
				{
					bg = new TextBuffer();
					bg.dRo("/drive/v3/files");
					bo = !ao;
					if (!bo)
					{
						bg.dRz('/');
						bg.dTp(am.O());
						bo = revisionId.j() <= 0;
						if (!bo)
						{
							bg.dRu("/revisions/");
							bg.dTp(revisionId.y());
						}
					}
					else
					{
						jS(0L);
					}
					yn("supportsAllDrives", "true");
					b(bg.y(), (ao ? 7 : 2), base.primaryWriter.n());
				}
				else
				{
					bo = ele && elc > 0L;
					if (!bo)
					{
						CreateUploadSession(au, aj, ao ? am.O() : "");
					}
					dWo(aj);
					bo = !ele;
					if (!bo)
					{
						Ou(0);
						c(au, mediaBuffer, ap.y());
					}
					else
					{
						UploadAll(au, ap.y());
					}
				}
			}
			finally
			{
				bo = !at;
				if (!bo)
				{
					jc(ap.y());
				}
				dWo(av.y());
				dim(aw.y());
				Ou(be);
				elk = false;
				EndRequest();
			}
		}

		private void SetTrashed(string ag, bool aj)
		{
			TextBuffer am = new TextBuffer();
			am.dRo("/drive/v3/files");
			am.dRz('/');
			am.dTp(ag);
			yn("supportsAllDrives", "true");
			yn("fields", "id,trashed");
			base.ConfigureWriter();
			base.primaryWriter.xD();
			WriteBoolean("trashed", aj);
			base.primaryWriter.Bc();
			b(am.y(), 7, base.primaryWriter.n());
		}

		private void GetExportFormat(TextBuffer ag, TextBuffer aj)
		{
			TextBuffer am = new TextBuffer();
			int ao;
			bool ap;
			if (ag.dTW("application/vnd.google-apps.document"))
			{
				am.dRo(docsExportFormat.y());
				ap = !(am.dTT('.') == 0);
				if (!ap)
				{
					am.dTd(1);
				}
				ap = (ao = am.dTT(',')) == -1;
				if (!ap)
				{
					ag.dRo(am.dTx(ao + 1));
					am.e(0, ao);
				}
				else if (BF(am.y(), "docx") == 0)
				{
					ag.dRo("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
				}
				else if (BF(am.y(), "epub") == 0)
				{
					ag.dRo("application/epub+zip");
				}
				else if (BF(am.y(), "htm") == 0 || BF(am.y(), "html") == 0)
				{
					ag.dRo("text/html");
				}
				else if (BF(am.y(), "odt") == 0)
				{
					ag.dRo("application/vnd.oasis.opendocument.text");
				}
				else if (BF(am.y(), "pdf") == 0)
				{
					ag.dRo("application/pdf");
				}
				else if (BF(am.y(), "rtf") == 0)
				{
					ag.dRo("application/rtf");
				}
				else if (BF(am.y(), "txt") == 0)
				{
					ag.dRo("text/plain");
				}
				else if (BF(am.y(), "zip") == 0)
				{
					ag.dRo("application/zip");
				}
				else
				{
					throw new ProtocolException(202, "Invalid value set for DocsExportFormat setting.");
				}
			}
			else if (ag.dTW("application/vnd.google-apps.drawing"))
			{
				am.dRo(drawingsExportFormat.y());
				ap = !(am.dTT('.') == 0);
				if (!ap)
				{
					am.dTd(1);
				}
				ap = (ao = am.dTT(',')) == -1;
				if (!ap)
				{
					ag.dRo(am.dTx(ao + 1));
					am.e(0, ao);
				}
				else if (BF(am.y(), "jpg") == 0 || BF(am.y(), "jpeg") == 0)
				{
					ag.dRo("image/jpeg");
				}
				else if (BF(am.y(), "pdf") == 0)
				{
					ag.dRo("application/pdf");
				}
				else if (BF(am.y(), "png") == 0)
				{
					ag.dRo("image/png");
				}
				else if (BF(am.y(), "svg") == 0)
				{
					ag.dRo("image/svg+xml");
				}
				else
				{
					throw new ProtocolException(202, "Invalid value set for DrawingsExportFormat setting.");
				}
			}
			else if (ag.dTW("application/vnd.google-apps.form"))
			{
				ag.dRo("application/zip");
				am.dRo("zip");
			}
			else if (ag.dTW("application/vnd.google-apps.script"))
			{
				ag.dRo("application/vnd.google-apps.script+json");
				am.dRo("json");
			}
			else if (ag.dTW("application/vnd.google-apps.spreadsheet"))
			{
				am.dRo(sheetsExportFormat.y());
				ap = !(am.dTT('.') == 0);
				if (!ap)
				{
					am.dTd(1);
				}
				ap = (ao = am.dTT(',')) == -1;
				if (!ap)
				{
					ag.dRo(am.dTx(ao + 1));
					am.e(0, ao);
				}
				else if (BF(am.y(), "csv") == 0)
				{
					ag.dRo("text/csv");
				}
				else if (BF(am.y(), "ods") == 0)
				{
					ag.dRo("application/vnd.oasis.opendocument.spreadsheet");
				}
				else if (BF(am.y(), "pdf") == 0)
				{
					ag.dRo("application/pdf");
				}
				else if (BF(am.y(), "tsv") == 0)
				{
					ag.dRo("text/tab-separated-values");
				}
				else if (BF(am.y(), "xlsx") == 0)
				{
					ag.dRo("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
				}
				else if (BF(am.y(), "zip") == 0)
				{
					ag.dRo("application/zip");
				}
				else
				{
					throw new ProtocolException(202, "Invalid value set for SheetsExportFormat setting.");
				}
			}
			else if (ag.dTW("application/vnd.google-apps.presentation"))
			{
				am.dRo(slidesExportFormat.y());
				ap = !(am.dTT('.') == 0);
				if (!ap)
				{
					am.dTd(1);
				}
				ap = (ao = am.dTT(',')) == -1;
				if (!ap)
				{
					ag.dRo(am.dTx(ao + 1));
					am.e(0, ao);
				}
				else if (BF(am.y(), "odp") == 0)
				{
					ag.dRo("application/vnd.oasis.opendocument.presentation");
				}
				else if (BF(am.y(), "pdf") == 0)
				{
					ag.dRo("application/pdf");
				}
				else if (BF(am.y(), "pptx") == 0)
				{
					ag.dRo("application/vnd.openxmlformats-officedocument.presentationml.presentation");
				}
				else if (BF(am.y(), "txt") == 0)
				{
					ag.dRo("text/plain");
				}
				else
				{
					throw new ProtocolException(202, "Invalid value set for SlidesExportFormat setting.");
				}
			}
			else
			{
				ag.D();
				aj.D();
			}
			ap = am.j() <= 0;
			if (!ap)
			{
				aj.dRo(".");
				aj.dRu(am.y());
			}
		}

		/// <summary>
		/// Sends all ag bytes in one request to resumeUrl with Content-Range bytes 0-(ag-1)/ag, so
		/// 5000 bytes give Content-Length: 5000 and Content-Range: bytes 0-4999/5000. Nothing is
		/// sent when ju(aj) is true and mediaBuffer.dSd() is 0. When ju(aj) is false, the request
		/// is sent without the mediaBuffer bytes.
		/// </summary>
		private void UploadAll(long ag, string aj)
		{
			SetContentRangeHeaders(ag, 0L, ag - 1L, ag);
			bool am = ju(aj);
			bool ao = !am || mediaBuffer.dSd() != 0;
			if (ao)
			{
				try
				{
					jS(ag);
					absoluteUrl = true;
					ao = !am;
					if (!ao)
					{
						UploadMediaBytes(resumeUrl.y(), 5, mediaBuffer.dlv(), mediaBuffer.dSd(), true);
					}
					else
					{
						b(resumeUrl.y(), 5, "");
					}
				}
				finally
				{
					zp();
				}
			}
		}

		/// <summary>
		/// Sends one chunk at offset elc. For example, elc 0, a 262144-byte chunk and aj 1000000
		/// give Content-Range bytes 0-262143/1000000. A ProtocolException that ParseResumeRange
		/// reads as a 308 with Range is absorbed after elc is set from it; any other is rethrown.
		/// </summary>
		protected internal override void UploadChunk(ByteBuffer ag, long aj)
		{
			absoluteUrl = true;
			SetContentRangeHeaders(ag.dSd(), elc, elc + ag.dSd() - 1L, aj);
			try
			{
				UploadMediaBytes(resumeUrl.y(), 5, ag.dlv(), ag.dSd(), true);
				elc = aj;
			}
			catch (ProtocolException)
			{
				absoluteUrl = false;
				bool ao = ParseResumeRange() <= 0;
				if (!ao)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Sets two header lines through dim: Content-Length ag and Content-Range bytes aj-am/ao,
		/// each ending in CRLF.
		/// </summary>
		private void SetContentRangeHeaders(long ag, long aj, long am, long ao)
		{
			TextBuffer ap = new TextBuffer();
			ap.dRo("Content-Length: ");
			ap.dRF(ag);
			ap.dRu("\r\nContent-Range: bytes ");
			ap.dRF(aj);
			ap.dRz('-');
			ap.dRF(am);
			ap.dRz('/');
			ap.dRF(ao);
			ap.dRu("\r\n");
			this.dim(ap.y());
		}

		/// <summary>
		/// Gathers the pending q entries of elj, scanning from the end, into one value in which
		/// each is parenthesized and joined with "and", and removes them from elj. For example,
		/// pending q clauses A then B become (B) and (A). ao records elj.Count just before that
		/// value goes to yn. A later caller q clause C is merged into elj[ao] as ((B) and (A)) and
		/// (C), and empty ones are skipped. Without a pending q, the first caller q clause takes
		/// that place. Non-q caller clauses pass to yn unchanged.
		/// </summary>
		private void BuildQueryParameters()
		{
			TextBuffer ag = new TextBuffer();
			QueryClause am;
			QueryClause ap;
			TextBuffer at;
			bool au;
			for (int aj = elj.Count - 1; aj >= 0; aj--)
			{
				am = (QueryClause)elj[aj];
				au = Ba(am.f(), "q") == 0;
				if (au)
				{
					au = ag.j() <= 0;
					if (!au)
					{
						ag.dRu(" and ");
					}
					ag.dRz('(');
					ag.dRu(am.b());
					ag.dRz(')');
					elj.RemoveAt(aj);
				}
			}
			int ao = -1;
			au = ag.j() <= 0;
			if (!au)
			{
				ao = elj.Count;
				yn("q", ag.y());
			}
			for (int aj = 0; aj < queryClauses.Count; aj++)
			{
				am = (QueryClause)queryClauses[aj];
				au = !(Ba(am.f(), "q") == 0);
				if (!au)
				{
					au = ao < 0;
					if (!au)
					{
						au = b(am.b()) <= 0;
						if (!au)
						{
							ap = (QueryClause)elj[ao];
							at = new TextBuffer();
							at.dRz('(');
							at.dRu(ap.b());
							at.dRu(") and (");
							at.dRu(am.b());
							at.dRz(')');
							ap.n(at.y());
						}
						continue;
					}
					ao = elj.Count;
				}
				yn(am.f(), am.b());
			}
		}

		/// <summary>
		/// Starts from hostName without its trailing slash, or from nothing when absoluteUrl is
		/// set, then appends the path. Text after a '?' in the path is split at '&amp;'. Each pair
		/// goes to yn, with an empty value when '=' is missing or last, and is dropped when '='
		/// comes first. All elj entries are then written as name=value after '?' and '&amp;'
		/// through dTp.
		/// </summary>
		private void BuildRequestUrl(string ag, TextBuffer aj)
		{
			int am;
			StringList ao;
			TextBuffer ap, at;
			int av;
			QueryClause aw;
			bool be = absoluteUrl;
			if (!be)
			{
				aj.dRo(hostName.y());
				be = !aj.dTg("/");
				if (!be)
				{
					aj.e(0, aj.j() - 1);
				}
			}
			else
			{
				aj.D();
			}
			aj.dRu(ag);
			aj.e();
			BuildQueryParameters();
			am = aj.dTT('?');
			be = am <= -1;
			if (!be)
			{
				ao = new StringList();
				e(aj.dTx(am + 1), "&", ao);
				aj.e(0, am);
				ap = new TextBuffer();
				at = new TextBuffer();
				for (int au = 0; au < ao.r(); au++)
				{
					ap.dRo(ao.dCh(au));
					av = ap.dTT('=');
					be = av >= 0 && av < ap.j() - 1;
					if (!be)
					{
						at.D();
					}
					else
					{
						be = av <= 0;
						if (be)
						{
							continue;
						}
						at.dRo(ap.dTx(av + 1));
						ap.e(0, av);
					}
					yn(ap.y(), at.y());
				}
			}
			for (int au = 0; au < elj.Count; au++)
			{
				aw = (QueryClause)elj[au];
				aj.dRz(au > 0 ? '&' : '?');
				aj.dTp(aw.f());
				aj.dRz('=');
				aj.dTp(aw.b());
			}
		}

		/// <summary>
		/// Common sending step; a negative ao sends the whole array. While rootPath is empty and
		/// authClient.j() is true, authClient.f(false) runs when authClient.O() is false, and
		/// authClient.I() goes into the base root path. An explicit SetRootPath skips that step. In
		/// finally, zz() runs unless elk is set, then zv() and EndRequest, even after a failure.
		/// </summary>
		protected internal override void UploadMediaBytes(string ag, int aj, byte[] am, int ao, bool ap)
		{
			TextBuffer at;
			bool au = ao >= 0;
			if (!au)
			{
				ao = am.Length;
			}
			au = !(authClient.j()) || rootPath.j() != 0;
			if (!au)
			{
				au = !(authClient.O());
				if (!au)
				{
					authClient.f(false);
				}
				base.SetRootPath(authClient.I());
			}
			at = new TextBuffer();
			try
			{
				BuildRequestUrl(ag, at);
				base.jS(at.y());
				b(am, 0, ao);
				Z(aj, ap);
			}
			finally
			{
				au = elk;
				if (!au)
				{
					zz();
				}
				zv();
				EndRequest();
			}
		}

		/// <summary>
		/// Does nothing while suppressEndRequest is true; otherwise clears absoluteUrl before the
		/// base reset.
		/// </summary>
		protected internal override void EndRequest()
		{
			bool ag = suppressEndRequest;
			if (!ag)
			{
				absoluteUrl = false;
				base.EndRequest();
			}
		}

		/// <summary>
		/// Always throws. The message is the reply's /json/error/message text, or a fixed message
		/// when that cannot be read. Text matched by dTQ for Invalid Credentials or Login Required
		/// gives 603, and anything else gives 600.
		/// </summary>
		protected internal override void ThrowResponseError(TextBuffer ag)
		{
			TextBuffer aj = new TextBuffer();
			ConfigureSecondaryWriter();
			try
			{
				secondaryWriter.dhF(ag.y());
				secondaryWriter.xt();
				secondaryWriter.dkg("/json/error/message");
				aj.dRo(secondaryWriter.xf());
			}
			catch (Exception)
			{
				aj.dRo("Unable to parse the response error from the received data.");
			}
			bool ao = !aj.dTQ("Invalid Credentials") && !aj.dTQ("Login Required");
			if (!ao)
			{
				throw new ProtocolException(603, aj.y());
			}
			throw new ProtocolException(600, aj.y());
		}

		/// <summary>
		/// Relays to the callback only when the constructor received one; otherwise the change is
		/// dropped without notice. The other Forward* methods below follow the same rule.
		/// </summary>
		public void ForwardChange(string ag, string aj, bool am, string ao, int ap)
		{
			bool at = callback == null;
			if (!at)
			{
				callback.ForwardChange(ag, aj, am, ao, ap);
			}
		}

		/// <summary>
		/// Overrides the base method so flag events also reach the callback when one exists.
		/// </summary>
		public override void ForwardFlags(int ag, int aj, bool[] am)
		{
			bool ao = callback == null;
			if (!ao)
			{
				callback.ForwardFlags(ag, aj, am);
			}
		}

		public void ForwardPermission(string ag, int aj, int am, string ao, string ap, bool at)
		{
			bool au = callback == null;
			if (!au)
			{
				callback.ForwardPermission(ag, aj, am, ao, ap, at);
			}
		}

		public void ForwardFile(string ag, string aj, string am, string ao, int ap, string at, string au, string av, long aw, bool be)
		{
			bool bg = callback == null;
			if (!bg)
			{
				callback.ForwardFile(ag, aj, am, ao, ap, at, au, av, aw, be);
			}
		}

		public void ForwardSharedDrive(string ag, string aj, string am, bool ao, int ap, int at)
		{
			bool au = callback == null;
			if (!au)
			{
				callback.ForwardSharedDrive(ag, aj, am, ao, ap, at);
			}
		}
	}
}
