/*
 * Wraps the Dropbox v2 files API for copying, moving, creating folders, deleting, downloading (as
 * a file, export, thumbnail, preview or folder zip), uploading in one request or through an upload
 * session, and listing folders, revisions and search results. Settings arrive through typed
 * setters or through ReadOption, and both land in the private fields below. Each operation checks
 * its resource arguments with NormalizeResource, builds the argument object for one fixed endpoint
 * URL and sends it. List responses are parsed into the shared entries collection, which
 * DownloadItem checks before asking the server for metadata. SendRequest applies one-shot flags
 * that blank the authorization or content type for a single request, then restores them and clears
 * the flags.
 */
namespace Compression
{
	using System;

	/// <summary>
	/// Also implements IDropboxListener; its Forward methods pass events on to the owner only when
	/// the owner implements that interface.
	/// </summary>
	internal class DropboxFilesClient : ApiClientBase, IDropboxListener, IFileRequestHandler, IRequestSettings
	{
		private bool allowCopySharedFolders;
		private bool allowFolderDownloads;
		private bool allowOwnershipTransfers;
		/// <summary>
		/// Range 0-2, enforced by SetCreateLinkVisibility.
		/// </summary>
		private int createLinkVisibility;
		/// <summary>
		/// Chooses the download endpoint in DownloadItem: 0 download or export, 1 thumbnail, 2
		/// preview; any other value sends no content request.
		/// </summary>
		private int downloadType;
		private bool includeDeleted;
		private bool includeMounted;
		/// <summary>
		/// 0 lets ListItems choose the mode from the path's shape; 1 and 2 force "path" and "id".
		/// </summary>
		private int listRevisionsMode;
		/// <summary>
		/// -1 means no "limit" is sent; ListItems adds the limit only for positive values.
		/// </summary>
		private int maxResults;
		private int maxRevisionResults;
		private int maxSearchResults;
		private bool muteFileUploads;
		private bool permanentlyDelete;
		private bool recurseSubfolders;
		private bool renameIfExists;
		/// <summary>
		/// 1 searches deleted files; any other value searches active ones.
		/// </summary>
		private int searchFileStatus;
		private bool searchFilenameOnly;
		/// <summary>
		/// 0 gives "jpeg" and 1 gives "png" in GetThumbnailFormatName.
		/// </summary>
		private int thumbnailFormat;
		private int thumbnailMode;
		/// <summary>
		/// Index 0-8 into the size names in GetThumbnailSizeName; the default 1 maps to "w64h64".
		/// </summary>
		private int thumbnailSize;
		private OAuthClient oauth;
		/// <summary>
		/// These three flags last for one request only: ResetUploadFlags clears them after every
		/// SendRequest and Upload.
		/// </summary>
		private bool omitAuthorization;
		private bool omitContentType;
		private bool useQueryParameters;
		/// <summary>
		/// Stays -1 until the first list call. ListItems compares it with the next list type to
		/// decide whether a continuation page keeps the earlier entries.
		/// </summary>
		private int lastListType;
		private AccountInfo account = new AccountInfo();
		private HeaderCollection queryParameters = new HeaderCollection();
		/// <summary>
		/// Holds MetadataEntry objects from the last list call. FindCachedEntry searches it, so a
		/// download after a listing can skip a metadata request.
		/// </summary>
		private HeaderCollection entries = new HeaderCollection();
		private HeaderCollection otherEntries = new HeaderCollection();
		/// <summary>
		/// Stores only what SetAccessToken received. A token that SendRequest gets from OAuth is
		/// handed to the base class and never copied here.
		/// </summary>
		private TextBuffer accessToken = new TextBuffer();
		/// <summary>
		/// The cursor and folderPath work as alternatives for list type 0; each setter can clear
		/// the other.
		/// </summary>
		private TextBuffer cursor = new TextBuffer();
		private TextBuffer createLinkExpiration = new TextBuffer();
		private TextBuffer createLinkPassword = new TextBuffer();
		private TextBuffer dateFormat = new TextBuffer();
		private TextBuffer revision = new TextBuffer();
		private TextBuffer folderPath = new TextBuffer();
		private ByteBuffer2 uploadBuffer = new ByteBuffer2();
		/// <summary>
		/// Continuation cursor for ListFolder, written after each ListFolder response.
		/// </summary>
		private TextBuffer lastFolderCursor = new TextBuffer();
		private TextBuffer searchCategories = new TextBuffer();
		private TextBuffer searchExtensions = new TextBuffer();
		private TextBuffer searchCursor = new TextBuffer();
		private TextBuffer otherValue = new TextBuffer();
		private TextBuffer clientModifiedTime = new TextBuffer();
		/// <summary>
		/// Stays empty until the first chunk opens an upload session. It is cleared once
		/// upload_session/finish has been sent.
		/// </summary>
		private TextBuffer uploadSessionId = new TextBuffer();
		private IDropboxListener listener = null;

		/// <summary>
		/// The owner becomes the event listener when it implements IDropboxListener. The OAuth
		/// client is given Dropbox's authorize and token URLs before Reset sets the defaults.
		/// </summary>
		public DropboxFilesClient(object owner, object context) : base(owner, context)
		{
			if (owner is IDropboxListener)
			{
				listener = (IDropboxListener)owner;
			}
			oauth = new OAuthClient(null, context, this);
			oauth.l("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
			this.Reset();
		}

		/// <summary>
		/// Restores every setting to its default: includeMounted true, thumbnailSize 1, all result
		/// limits -1 and a JSON content type. It also clears the cached entries, cursors, session
		/// id and stored token, and gives the OAuth client the same URLs again.
		/// </summary>
		private void Reset()
		{
			allowCopySharedFolders = false;
			allowFolderDownloads = false;
			allowOwnershipTransfers = false;
			createLinkVisibility = 0;
			downloadType = 0;
			omitAuthorization = false;
			omitContentType = false;
			useQueryParameters = false;
			includeDeleted = false;
			includeMounted = true;
			lastListType = -1;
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
			tK("application/json");
			account.a();
			cursor.D();
			createLinkExpiration.D();
			createLinkPassword.D();
			dateFormat.D();
			revision.D();
			folderPath.D();
			queryParameters.Clear();
			entries.Clear();
			uploadBuffer.a();
			lastFolderCursor.D();
			searchCategories.D();
			searchExtensions.D();
			searchCursor.D();
			otherEntries.Clear();
			otherValue.D();
			clientModifiedTime.D();
			uploadSessionId.D();
			accessToken.D();
			oauth.l("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
		}

		public override void SetAccessToken(string value)
		{
			// The local copy is stored before the base class receives the token, so GetAccessToken
			// returns what the caller set.
			accessToken.o(value);
			base.SetAccessToken(value);
		}

		public override string GetAccessToken()
		{
			return accessToken.e();
		}

		public string GetCursor()
		{
			return cursor.e();
		}

		public void SetCursor(string value)
		{
			// When the check passes for both the new cursor and the current folder path, the
			// folder path is cleared first. SetFolderPath mirrors this rule. Each clearing call
			// passes "", the same value the constructor-free default paths use.
			if (((ByteDefaults)this).P(value) > 0 && ((ByteDefaults)this).P(GetFolderPath()) > 0)
			{
				SetFolderPath("");
			}
			cursor.o(value);
		}

		public int GetCreateLinkVisibility()
		{
			return createLinkVisibility;
		}

		public void SetCreateLinkVisibility(int value)
		{
			// Only 0, 1 and 2 pass; for example 3 or -1 throws PgpException code 202.
			if (value < 0 || value > 2)
			{
				throw new PgpException(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
			}
			createLinkVisibility = value;
		}

		public string GetRevision()
		{
			return revision.e();
		}

		public void SetRevision(string value)
		{
			// A value that IsRevisionId rejects throws code 202. DeleteItem and
			// BuildUploadArguments later drop the first four characters, the length of "rev:",
			// before sending the revision.
			if (((ByteDefaults)this).P(value) > 0 && !IsRevisionId(value))
			{
				throw new PgpException(202, "Invalid revision Id, must start with \"rev:\".");
			}
			revision.o(value);
		}

		public int GetListRevisionsMode()
		{
			return listRevisionsMode;
		}

		public void SetListRevisionsMode(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new PgpException(202, "ListRevisionsMode must be set to 0, 1, or 2.");
			}
			listRevisionsMode = value;
		}

		public int GetMaxResults()
		{
			return maxResults;
		}

		public void SetMaxResults(int value)
		{
			// Accepts -1 or 1 to 2000. For example, 0 and 2001 throw, while 2000 passes.
			if ((value != -1 && value < 1) || value > 2000)
			{
				throw new PgpException(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
			}
			maxResults = value;
		}

		public int GetMaxRevisionResults()
		{
			return maxRevisionResults;
		}

		public void SetMaxRevisionResults(int value)
		{
			// Same rule as MaxResults with an upper bound of 100.
			if ((value != -1 && value < 1) || value > 100)
			{
				throw new PgpException(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
			}
			maxRevisionResults = value;
		}

		public int GetMaxSearchResults()
		{
			return maxSearchResults;
		}

		public void SetMaxSearchResults(int value)
		{
			// Same rule with an upper bound of 1000.
			if ((value != -1 && value < 1) || value > 1000)
			{
				throw new PgpException(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
			}
			maxSearchResults = value;
		}

		public string GetFolderPath()
		{
			return folderPath.e();
		}

		public void SetFolderPath(string value)
		{
			// Mirror of SetCursor: a folder path and a cursor are not kept together.
			if (((ByteDefaults)this).P(value) > 0 && ((ByteDefaults)this).P(this.GetCursor()) > 0)
			{
				SetCursor("");
			}
			folderPath.o(value);
		}

		public bool IsRenameIfExists()
		{
			return renameIfExists;
		}

		public void SetRenameIfExists(bool value)
		{
			renameIfExists = value;
		}

		public string GetLastFolderCursor()
		{
			return lastFolderCursor.e();
		}

		public void SetLastFolderCursor(string value)
		{
			lastFolderCursor.o(value);
		}

		public HeaderCollection GetEntries()
		{
			return entries;
		}

		public void SetSearchCursor(string value)
		{
			this.searchCursor.o(value);
		}

		public int GetThumbnailFormat()
		{
			return thumbnailFormat;
		}

		public void SetThumbnailFormat(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new PgpException(202, "ThumbnailFormat must be set to 0 or 1");
			}
			thumbnailFormat = value;
		}

		public int GetThumbnailMode()
		{
			return thumbnailMode;
		}

		public void SetThumbnailMode(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new PgpException(202, "ThumbnailMode must be set to 0, 1, or 2.");
			}
			thumbnailMode = value;
		}

		public int GetThumbnailSize()
		{
			return thumbnailSize;
		}

		public void SetThumbnailSize(int value)
		{
			// 0-8 matches the nine names in GetThumbnailSizeName.
			if (value < 0 || value > 8)
			{
				throw new PgpException(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
			}
			thumbnailSize = value;
		}

		public override void ClearAccessToken()
		{
			base.ClearAccessToken();
			// Clearing the token also runs Reset, so every other setting and cached result returns
			// to its default as well.
			this.Reset();
		}

		/// <summary>
		/// Dispatches on the option name. In each branch, when option.X() holds, the current value
		/// comes back as a string (booleans as "True"/"False"). Otherwise the option's value is
		/// stored, and numeric values pass through the validating setters, so bad values throw the
		/// same code 202. A branch that stores a value returns "".
		/// </summary>
		protected internal override string ReadOption(ConfigReader option)
		{
			// The three Account options answer only in the reading case. In the writing case they
			// fall through the else-if chain to the final branch and reach the OAuth client or
			// base.ReadOption.
			if (option.a("AccountHomeNamespace") && option.X())
			{
				return account.c();
			}
			if (option.a("AccountHomePath") && option.X())
			{
				return account.k();
			}
			if (option.a("AccountRootNamespace") && option.X())
			{
				return account.P();
			}
			if (option.a("AllowCopySharedFolders"))
			{
				if (option.X())
				{
					return allowCopySharedFolders ? "True" : "False";
				}
				allowCopySharedFolders = option.a();
			}
			else if (option.a("AllowFolderDownloads"))
			{
				if (option.X())
				{
					return allowFolderDownloads ? "True" : "False";
				}
				allowFolderDownloads = option.a();
			}
			else if (option.a("AllowOwnershipTransfers"))
			{
				if (option.X())
				{
					return allowOwnershipTransfers ? "True" : "False";
				}
				allowOwnershipTransfers = option.a();
			}
			else if (option.a("ClientModifiedTime"))
			{
				if (option.X())
				{
					return clientModifiedTime.e();
				}
				clientModifiedTime.o(option.m());
			}
			else if (option.a("CreateLinkExpiration"))
			{
				if (option.X())
				{
					return createLinkExpiration.e();
				}
				createLinkExpiration.o(option.m());
			}
			else if (option.a("CreateLinkPassword"))
			{
				if (option.X())
				{
					return createLinkPassword.e();
				}
				createLinkPassword.o(option.m());
			}
			else if (option.a("CreateLinkVisibility"))
			{
				if (option.X())
				{
					return this.GetCreateLinkVisibility().ToString();
				}
				this.SetCreateLinkVisibility(option.e());
			}
			else if (option.a("DateFormat"))
			{
				if (option.X())
				{
					return this.dateFormat.e();
				}
				this.dateFormat.o(option.m());
			}
			else if (option.a("IfRevision"))
			{
				if (option.X())
				{
					return this.GetRevision();
				}
				SetRevision(option.m());
			}
			else if (option.a("IncludeDeleted"))
			{
				if (option.X())
				{
					return includeDeleted ? "True" : "False";
				}
				includeDeleted = option.a();
			}
			else if (option.a("IncludeMounted"))
			{
				if (option.X())
				{
					return includeMounted ? "True" : "False";
				}
				includeMounted = option.a();
			}
			else if (option.a("ListRevisionsMode"))
			{
				if (option.X())
				{
					return GetListRevisionsMode().ToString();
				}
				SetListRevisionsMode(option.e());
			}
			else if (option.a("MaxResults"))
			{
				if (option.X())
				{
					return GetMaxResults().ToString();
				}
				SetMaxResults(option.e());
			}
			else if (option.a("MaxRevisionResults"))
			{
				if (option.X())
				{
					return this.GetMaxRevisionResults().ToString();
				}
				SetMaxRevisionResults(option.e());
			}
			else if (option.a("MaxSearchResults"))
			{
				if (option.X())
				{
					return GetMaxSearchResults().ToString();
				}
				SetMaxSearchResults(option.e());
			}
			else if (option.a("MuteFileUploads"))
			{
				if (option.X())
				{
					return muteFileUploads ? "True" : "False";
				}
				muteFileUploads = option.a();
			}
			else if (option.a("PermanentlyDelete"))
			{
				if (option.X())
				{
					return permanentlyDelete ? "True" : "False";
				}
				permanentlyDelete = option.a();
			}
			else if (option.a("RecurseSubfolders"))
			{
				if (option.X())
				{
					return recurseSubfolders ? "True" : "False";
				}
				recurseSubfolders = option.a();
			}
			else if (option.a("RenameIfExists"))
			{
				if (option.X())
				{
					return IsRenameIfExists() ? "True" : "False";
				}
				SetRenameIfExists(option.a());
			}
			else if (option.a("ThumbnailFormat"))
			{
				if (option.X())
				{
					return this.GetThumbnailFormat().ToString();
				}
				SetThumbnailFormat(option.e());
			}
			else if (option.a("ThumbnailMode"))
			{
				if (option.X())
				{
					return GetThumbnailMode().ToString();
				}
				SetThumbnailMode(option.e());
			}
			else if (option.a("ThumbnailSize"))
			{
				if (option.X())
				{
					return GetThumbnailSize().ToString();
				}
				SetThumbnailSize(option.e());
			}
			else
			{
				// Names not listed above go first to the OAuth client, if it claims them. A
				// LogLevel write is also passed to the OAuth client before the base class handles
				// it.
				if (oauth != null && oauth.D(option))
				{
					return oauth.v(option);
				}
				if (option.a("LogLevel") && !option.X())
				{
					oauth.v(option);
				}
				return base.ReadOption(option);
			}
			return "";
		}

		public string CopyItem(string fromResource, string toResourcePath)
		{
			TextBuffer from = new TextBuffer();
			TextBuffer to = new TextBuffer();
			// The source may be an item id but not an id-relative path. The destination may be an
			// id-relative path, and a bare id is accepted for it only while renameIfExists is
			// true.
			NormalizeResource("FromResource", fromResource, true, false, true, false, false, from);
			NormalizeResource("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, to);
			this.CopyOrMove(from.e(), to.e(), true);
			// The result string is read from "/json/metadata/id" of the copy_v2 response.
			a("/json/metadata/id");
			return T();
		}

		public string CreateFolder(string newFolderPath)
		{
			TextBuffer path = new TextBuffer();
			NormalizeResource("NewFolderPath", newFolderPath, true, true, false, false, false, path);
			// An "id:..." relative path is resolved into a real path before the request. This
			// costs one extra get_metadata call.
			this.ResolveIdPath(path);
			this.f();
			S.di();
			base.m("path", path.e());
			e("autorename", renameIfExists);
			S.@do();
			N("https://api.dropboxapi.com/2/files/create_folder_v2", 2, S.e());
			a("/json/metadata/id");
			return T();
		}

		public void DeleteItem(string resource)
		{
			TextBuffer path = new TextBuffer();
			NormalizeResource("Resource", resource, true, true, true, false, false, path);
			this.f();
			S.di();
			base.m("path", path.e());
			// parent_rev is sent only when a revision is set; the value is the revision without
			// its "rev:" prefix.
			G("parent_rev", revision.a() > 4 ? revision.e().Substring(4) : "", 2);
			S.@do();
			// PermanentlyDelete switches to a different endpoint; the argument body is the same
			// for both.
			N(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, S.e());
		}

		public void DownloadItem(string resource)
		{
			TextBuffer path = new TextBuffer();
			// A revision id is allowed here, because a download can name an older revision
			// directly.
			NormalizeResource("Resource", resource, true, true, true, true, false, path);
			MetadataEntry metadata = new MetadataEntry();
			// Uses a cached entry from the last listing when one matches, and otherwise makes a
			// get_metadata request.
			GetMetadata(path.e(), metadata);
			bool isFolder = metadata.tm() == 1;
			// A folder can only be fetched as a zip, and only after AllowFolderDownloads is
			// enabled; otherwise code 607 is thrown.
			if (isFolder && !allowFolderDownloads)
			{
				throw new PgpException(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
			}
			bool isExport = !isFolder && ((ByteDefaults)this).P(metadata.v()) > 0;
			this.f();
			S.di();
			// The path argument is added before the path buffer is reused to hold the thumbnail
			// format, mode and size names, so this order must stay.
			base.m("path", path.e());
			if (!isFolder && downloadType == 1)
			{
				GetThumbnailFormatName(thumbnailFormat, path);
				base.m("format", path.e());
				GetThumbnailModeName(thumbnailMode, path);
				base.m("mode", path.e());
				this.GetThumbnailSizeName(thumbnailSize, path);
				base.m("size", path.e());
			}
			S.@do();
			tW("arg", S.e());
			if (isFolder)
			{
				DownloadContent("https://content.dropboxapi.com/2/files/download_zip", false);
				return;
			}
			// For an export, the local target name may gain "." plus the value from the metadata
			// when the name does not already end in it.
			if (isExport && esg.w() > 0 && esr == null)
			{
				TextBuffer extension = new TextBuffer();
				TextBuffer fileName = new TextBuffer();
				extension.o(".");
				extension.w(metadata.v());
				extension.P();
				fileName.o(esg.y());
				fileName.P();
				if (!fileName.f(extension.e()))
				{
					esg.s(".");
					esg.s(metadata.v());
					tU(esg);
				}
			}
			switch (downloadType)
			{
			case 0:
				// Only plain downloads are passed verify=true. Exports, thumbnails, previews and
				// zips are passed false.
				DownloadContent(isExport ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !isExport);
				break;
			case 1:
				DownloadContent("https://content.dropboxapi.com/2/files/get_thumbnail", false);
				break;
			case 2:
				DownloadContent("https://content.dropboxapi.com/2/files/get_preview", false);
				break;
			}
		}

		public void ListFolder(string folderResource)
		{
			TextBuffer path = new TextBuffer();
			// An empty resource is accepted here, which lists the root.
			NormalizeResource("FolderResource", folderResource, true, true, true, false, true, path);
			// List type 1 continues from lastFolderCursor when one is stored, so calling
			// ListFolder again fetches the next page until the cursor is cleared.
			this.ListItems(1, path.e(), "");
		}

		public void MoveItem(string fromResource, string toResourcePath)
		{
			TextBuffer from = new TextBuffer();
			TextBuffer to = new TextBuffer();
			NormalizeResource("FromResource", fromResource, true, false, true, false, false, from);
			NormalizeResource("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, to);
			// Same argument rules as CopyItem. The allow_ownership_transfer flag is sent instead
			// of allow_shared_folder, and no id is returned.
			this.CopyOrMove(from.e(), to.e(), false);
		}

		public string UploadFile(string newFileResource)
		{
			TextBuffer mode = new TextBuffer();
			// The write mode is chosen in order: a set revision gives "update", then overwrite
			// when renaming is off and esh holds, and otherwise "add". In "add" mode a bare id is
			// not accepted as the target.
			if (revision.a() > 0)
			{
				mode.o("update");
			}
			else if (!renameIfExists && esh)
			{
				mode.o("overwrite");
			}
			else
			{
				mode.o("add");
			}
			TextBuffer path = new TextBuffer();
			NormalizeResource("NewFileResource", newFileResource, true, true, !mode.u("add"), false, false, path);
			Upload(path.e(), mode.e());
			// The new file's id is read from "/json/id" of the upload response.
			a("/json/id");
			return T();
		}

		private void BuildUploadArguments(string path, string mode, long size, TextBuffer output)
		{
			this.f();
			S.di();
			// A resumable commit wraps the normal arguments under "commit", after a "cursor" part
			// holding session_id and offset. This is the argument shape upload_session/finish
			// expects. The offset is the total size, which is what every appended chunk adds up
			// to.
			bool resumable = size > 0L && esp;
			if (resumable)
			{
				if (uploadSessionId.a() == 0)
				{
					// Code 508 is thrown for a resumable commit with no session id.
					throw new PgpException(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
				}
				S.tm("cursor");
				S.di();
				base.m("session_id", uploadSessionId.e());
				h("offset", size);
				S.@do();
				S.tm("commit");
				S.di();
			}
			base.m("path", path);
			// "update" mode is sent as an object holding ".tag" and the revision without "rev:".
			// The other modes are sent as a plain string.
			if (this.j(mode, "update") == 0)
			{
				S.tm("mode");
				S.di();
				base.m(".tag", mode);
				base.m("update", revision.e().Substring(4));
				S.@do();
			}
			else
			{
				base.m("mode", mode);
			}
			e("autorename", renameIfExists);
			// The ClientModifiedTime value is converted from the caller's DateFormat into the ISO
			// form Dropbox expects. With no DateFormat, ConvertDate returns it unchanged.
			G("client_modified", ConvertDate(clientModifiedTime.e(), this.dateFormat.e(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
			e("mute", muteFileUploads);
			S.@do();
			// A second close is needed only in the resumable case, to end the extra "commit" level
			// opened above.
			if (resumable)
			{
				S.@do();
			}
			output.o(S.e());
		}

		/// <summary>
		/// Checks a resource argument and writes its accepted form to output. First a trailing '/'
		/// is dropped. The value then passes unchanged if it matches any special form the flags
		/// allow: empty, id-relative path, item id or revision id. Otherwise a leading '/' is added
		/// when missing, and the result must pass IsValidPath. Anything else throws code 604, with
		/// a message naming the value and the parameter.
		/// </summary>
		private void NormalizeResource(string parameterName, string value, bool addLeadingSlash, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, TextBuffer output)
		{
			TextBuffer input = new TextBuffer();
			input.o(value);
			if (input.a() > 0 && input.gu(input.a() - 1) == '/')
			{
				input.r(0, input.a() - 1);
			}
			bool accepted = (allowEmpty && input.a() == 0)
				|| (allowIdPath && IsIdRelativePath(input.e()))
				|| (allowId && IsItemId(input.e()))
				|| (allowRevision && IsRevisionId(input.e()));
			if (accepted)
			{
				output.o(input.e());
				return;
			}
			if (addLeadingSlash && input.a() > 0)
			{
				if (input.gu(0) != '/')
				{
					output.o("/");
				}
				output.w(input.e());
				if (IsValidPath(output.e()))
				{
					return;
				}
				// The output is cleared before the throw, so no half-built path is left behind.
				output.D();
			}
			input.P("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, parameterName });
			throw new PgpException(604, input.e());
		}

		private void CopyOrMove(string fromPath, string toPath, bool copy)
		{
			this.f();
			S.di();
			base.m("from_path", fromPath);
			base.m("to_path", toPath);
			e("autorename", renameIfExists);
			// Copy and move each send one of their own permission flags under a different key.
			e(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? this.allowCopySharedFolders : allowOwnershipTransfers);
			S.@do();
			N(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, S.e());
		}

		/// <summary>
		/// Sends a content request and stores the response body in uploadBuffer. The header text is
		/// saved first and restored in finally, so the Range header added for this request does not
		/// stay for later ones.
		/// </summary>
		private void DownloadContent(string url, bool verify)
		{
			TextBuffer rangeHeaders = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			try
			{
				tx(verify);
				savedHeaders.o(this.LY());
				// esm is the byte offset that AppendUploadChunk advances. A positive value resumes
				// the download with an open-ended HTTP range; for example, esm=1024 adds "Range:
				// bytes=1024-".
				if (esm > 0L)
				{
					rangeHeaders.o(this.LY());
					if (rangeHeaders.a() > 0 && !rangeHeaders.f("\r\n"))
					{
						rangeHeaders.w("\r\n");
					}
					rangeHeaders.w("Range: bytes=");
					rangeHeaders.P(esm);
					rangeHeaders.w("-\r\n");
					tC(rangeHeaders.e());
				}
				// Content endpoints take their argument in a header, so SendRequest blanks the
				// content type for this one request.
				omitContentType = true;
				td(verify);
				v(url, 2, "", false);
			}
			finally
			{
				tC(savedHeaders.e());
				tG();
			}
			P(uploadBuffer, verify);
		}

		private MetadataEntry FindCachedEntry(string path)
		{
			// An empty path is not searched and returns null, so GetMetadata fetches from the
			// server.
			if (((ByteDefaults)this).P(path) == 0)
			{
				return null;
			}
			for (int index = 0; index < entries.Count; index++)
			{
				MetadataEntry entry = (MetadataEntry)entries[index];
				// The first cached entry whose id, path or third value matches the path wins.
				if (this.j(path, entry.l()) == 0 || o(path, entry.k()) == 0 || this.j(path, entry.Q()) == 0)
				{
					return entry;
				}
			}
			return null;
		}

		private void GetMetadata(string path, MetadataEntry metadata)
		{
			MetadataEntry cached = FindCachedEntry(path);
			if (cached != null)
			{
				metadata.cd(cached);
			}
			else
			{
				LoadMetadata(path, metadata);
			}
		}

		private string ConvertDate(string value, string fromFormat, string toFormat)
		{
			// If any argument fails the guard, the value is returned unchanged. Otherwise DateUtil
			// parses it with fromFormat and renders it in toFormat.
			if (((ByteDefaults)this).P(value) == 0 || ((ByteDefaults)this).P(fromFormat) == 0 || ((ByteDefaults)this).P(toFormat) == 0)
			{
				return value;
			}
			DateUtil date = new DateUtil(value, fromFormat);
			return date.j(toFormat);
		}

		private void GetRevisionsModeName(int mode, TextBuffer output)
		{
			if (mode == 1)
			{
				output.o("path");
			}
			else if (mode == 2)
			{
				output.o("id");
			}
			else
			{
				// Mode 0 never reaches here, because ListItems replaces it with 1 or 2 first; any
				// other value throws code 508.
				throw new PgpException(508, "Invalid list revisions mode.");
			}
		}

		private void GetFileStatusName(int status, TextBuffer output)
		{
			if (status == 1)
			{
				output.o("deleted");
			}
			else
			{
				output.o("active");
			}
		}

		protected internal void LoadMetadata(string path, MetadataEntry metadata)
		{
			this.f();
			S.di();
			base.m("path", path);
			e("include_deleted", includeDeleted);
			S.@do();
			N("https://api.dropboxapi.com/2/files/get_metadata", 2, S.e());
			// Fills the entry from the top-level "/json" object of the get_metadata response.
			this.ParseMetadata("/json", metadata);
		}

		private void GetThumbnailFormatName(int format, TextBuffer output)
		{
			if (format == 1)
			{
				output.o("png");
			}
			else
			{
				output.o("jpeg");
			}
		}

		private void GetThumbnailModeName(int mode, TextBuffer output)
		{
			switch (mode)
			{
			case 1:
				output.o("bestfit");
				break;
			case 2:
				output.o("fitone_bestfit");
				break;
			default:
				output.o("strict");
				break;
			}
		}

		private void GetThumbnailSizeName(int size, TextBuffer output)
		{
			switch (size)
			{
			case 0:
				output.o("w32h32");
				break;
			case 2:
				output.o("w128h128");
				break;
			case 3:
				output.o("w256h256");
				break;
			case 4:
				output.o("w480h320");
				break;
			case 5:
				output.o("w640h480");
				break;
			case 6:
				output.o("w960h640");
				break;
			case 7:
				output.o("w1024h768");
				break;
			case 8:
				output.o("w2048h1536");
				break;
			default:
				output.o("w64h64");
				break;
			}
		}

		/// <summary>
		/// Rejects any text containing "id:". Id forms must be accepted by NormalizeResource's
		/// earlier checks instead.
		/// </summary>
		private bool IsValidPath(string value)
		{
			int length = ((ByteDefaults)this).P(value);
			return length == 0 || length > 1 && e("/", value, 1) == 0 && !value.Contains("id:");
		}

		private bool IsIdRelativePath(string value)
		{
			// Needs "id:" at the start and a '/' at index 4 or later; IndexOf returns -1 when none
			// is found. For example, "id:abc/file.txt" passes and "id:abc" does not.
			return ((ByteDefaults)this).P(value) > 6 && e("id:", value, 3) == 0 && !(value.IndexOf('/', 4) < 4);
		}

		private bool IsItemId(string value)
		{
			// An item id has no '/' anywhere, so "id:abc" passes and "id:abc/x" fails.
			return ((ByteDefaults)this).P(value) > 3 && e("id:", value, 3) == 0 && value.IndexOf('/') == -1;
		}

		private bool IsRevisionId(string value)
		{
			return ((ByteDefaults)this).P(value) > 4 && e("rev:", value, 4) == 0;
		}

		/// <summary>
		/// Types: 0 is the generic list driven by cursor or folderPath, 1 is ListFolder, 2 is
		/// revisions and 3 is search. Type 2 never stores a cursor.
		/// </summary>
		private void ListItems(int listType, string path, string query)
		{
			TextBuffer url = new TextBuffer();
			TextBuffer modeName = new TextBuffer();
			bool isContinuation = false;
			this.f();
			S.di();
			switch (listType)
			{
			case 0:
			case 1:
				{
					TextBuffer listCursor = new TextBuffer();
					if (listType == 1)
					{
						isContinuation = lastFolderCursor.a() > 0;
						listCursor.gr(lastFolderCursor);
					}
					else
					{
						isContinuation = cursor.a() > 0;
						listCursor.gr(isContinuation ? cursor : folderPath);
					}
					url.o("https://api.dropboxapi.com/2/files/list_folder");
					if (listCursor.a() > 0)
					{
						url.w("/continue");
						base.m("cursor", listCursor.e());
					}
					else
					{
						base.m("path", path);
						e("recursive", recurseSubfolders);
						e("include_deleted", includeDeleted);
						e("include_mounted_folders", includeMounted);
						if (maxResults > 0)
						{
							base.G("limit", maxResults);
						}
					}
					break;
				}
			case 2:
				{
					// Mode 0 is resolved from the path: an item id lists by "id" (2) and anything
					// else by "path" (1).
					int mode = listRevisionsMode != 0 ? listRevisionsMode : IsItemId(path) ? 2 : 1;
					url.o("https://api.dropboxapi.com/2/files/list_revisions");
					GetRevisionsModeName(mode, modeName);
					base.m("path", path);
					base.m("mode", modeName.e());
					if (maxRevisionResults > 0)
					{
						base.G("limit", maxRevisionResults);
					}
					break;
				}
			case 3:
				{
					if (this.searchCursor.a() > 0)
					{
						isContinuation = true;
						url.o("https://api.dropboxapi.com/2/files/search/continue_v2");
						base.m("cursor", this.searchCursor.e());
					}
					else
					{
						CertificateInfo values = new CertificateInfo();
						url.o("https://api.dropboxapi.com/2/files/search_v2");
						base.m("query", query);
						S.tm("options");
						S.di();
						G("path", path, 2);
						GetFileStatusName(searchFileStatus, modeName);
						base.m("file_status", modeName.e());
						e("filename_only", searchFilenameOnly);
						// Comma-separated categories and extensions are split into lists before
						// being added. The same values collection is reused for both.
						z(searchCategories.e(), ",", values);
						e("file_categories", values, 2);
						z(searchExtensions.e(), ",", values);
						e("file_extensions", values, 2);
						if (maxSearchResults > 0)
						{
							base.G("max_results", maxSearchResults);
						}
						S.@do();
					}
					break;
				}
			}
			S.@do();
			N(url.e(), 2, S.e());
			// Entries are kept only when ery holds, the list type matches the previous call and
			// this is a continuation page. In every other case the cache is rebuilt from this
			// response.
			if (!(ery && lastListType == listType && isContinuation))
			{
				entries.Clear();
			}
			this.ParseEntries();
			if (listType != 2)
			{
				bool hasMore = P("/json/has_more") && this.D();
				switch (listType)
				{
				case 0:
					// A cursor is stored only while has_more is true. Clearing it when the listing
					// ends is what stops the next call from continuing.
					SetCursor(hasMore && P("/json/cursor") ? T() : "");
					this.SetFolderPath(!hasMore && P("/json/cursor") ? T() : "");
					break;
				case 1:
					SetLastFolderCursor(hasMore && P("/json/cursor") ? T() : "");
					break;
				case 3:
					SetSearchCursor(hasMore && P("/json/cursor") ? T() : "");
					break;
				}
			}
			lastListType = listType;
		}

		private void ParseEntries()
		{
			TextBuffer entryPath = new TextBuffer();
			// A top-level is_deleted flag marks every parsed entry as deleted.
			bool isDeleted = P("/json/is_deleted") && this.D();
			bool isSearch = P("/json/matches");
			if (!isSearch)
			{
				a("/json/entries");
			}
			int count = base.k();
			// Item indexes start at 1. Search results sit two "metadata" levels down under each
			// match, while folder listings sit directly under "entries".
			for (int index = 1; index <= count; index++)
			{
				MetadataEntry entry = new MetadataEntry();
				entryPath.P(isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[] { index });
				this.ParseMetadata(entryPath.e(), entry);
				if (isDeleted)
				{
					entry.k(true);
				}
				entries.Add(entry);
				// Each entry is both cached and forwarded to the listener as soon as it is parsed.
				this.ForwardEntry(entry.l(), entry.r(), entry.k(), entry.tm(), entry.B(), entry.z(), entry.e(), entry.Q(), entry.P(), entry.h());
			}
		}

		private void ParseMetadata(string basePath, MetadataEntry metadata)
		{
			TextBuffer text = new TextBuffer();
			bool isFile = true;
			if (B(basePath, "/.tag"))
			{
				text.o(T());
				metadata.k(text.u("deleted"));
				isFile = !text.u("folder");
			}
			// The entry type is 0 for files and deleted items and 1 for folders, based on the
			// ".tag" value.
			metadata.cM(isFile ? 0 : 1);
			if (B(basePath, "/name"))
			{
				metadata.w(T());
			}
			if (B(basePath, "/path_lower"))
			{
				metadata.z(T());
			}
			// When metadata.h() holds, parsing ends here, and the entry keeps only its tag, name
			// and lower-case path.
			if (metadata.h())
			{
				return;
			}
			if (B(basePath, "/id"))
			{
				metadata.h(T());
			}
			// Access defaults to 0. traverse_only (2) and no_access (3) apply only to folders and
			// are checked before read_only (1), so the first true flag wins.
			metadata.a(0);
			if (B(basePath, "/sharing_info"))
			{
				if (!isFile && B(basePath, "/sharing_info/traverse_only") && this.D())
				{
					metadata.a(2);
				}
				else if (!isFile && B(basePath, "/sharing_info/no_access") && this.D())
				{
					metadata.a(3);
				}
				else if (B(basePath, "/sharing_info/read_only") && this.D())
				{
					metadata.a(1);
				}
				if (!isFile && B(basePath, "/sharing_info/shared_folder_id"))
				{
					metadata.cc(T());
				}
				if (B(basePath, "/sharing_info/parent_shared_folder_id"))
				{
					metadata.s(T());
				}
			}
			if (isFile)
			{
				if (B(basePath, "/client_modified"))
				{
					metadata.c(ConvertDate(T(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.e()));
				}
				if (B(basePath, "/export_info/export_as"))
				{
					metadata.P(T());
				}
				if (B(basePath, "/content_hash"))
				{
					metadata.y(T());
				}
				if (B(basePath, "/server_modified"))
				{
					metadata.j(ConvertDate(T(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.e()));
				}
				if (B(basePath, "/rev"))
				{
					// "rev:" is added to the server revision so it matches the form SetRevision
					// requires. An empty rev from the server is not stored.
					text.o("rev:");
					text.w(T());
					if (text.a() > 4)
					{
						metadata.ca(text.e());
					}
				}
				if (B(basePath, "/size"))
				{
					metadata.ck(this.HX());
				}
			}
		}

		/// <summary>
		/// For an "id:xxx/rest" path, the id part is looked up with get_metadata and replaced by
		/// that item's path, leaving the remainder after it. Other paths return untouched.
		/// </summary>
		private void ResolveIdPath(TextBuffer path)
		{
			if (!IsIdRelativePath(path.e()))
			{
				return;
			}
			TextBuffer id = new TextBuffer();
			MetadataEntry metadata = new MetadataEntry();
			id.o(path.e());
			id.r(0, id.gT('/'));
			LoadMetadata(id.e(), metadata);
			path.Q(id.e(), metadata.k());
		}

		private void Upload(string path, string mode)
		{
			// Resuming at a non-zero offset needs the session from the earlier chunks; without it,
			// code 609 is thrown.
			if (esp && esm > 0L && uploadSessionId.a() == 0)
			{
				throw new PgpException(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
			tm();
			TextBuffer tempFile = new TextBuffer();
			bool tempFileCreated = false;
			long size = tv(uploadBuffer);
			// When a temporary file is created, the size is measured from that file, and the
			// finally block deletes it.
			if ((size > 0L || ess != null) && Q())
			{
				tG(tempFile);
				this.X(tempFile.e(), true, uploadBuffer, ess);
				tempFileCreated = true;
				size = th(tempFile.e());
			}
			TextBuffer savedContentType = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			int savedTimeout = mh();
			try
			{
				savedContentType.o(this.Lb());
				savedHeaders.o(this.LY());
				tl();
				tK("application/octet-stream");
				// esv stays true for the whole upload, so SendRequest skips its tl() step between
				// the requests made here.
				esv = true;
				TextBuffer arguments = new TextBuffer();
				if (size > 0L && esp)
				{
					this.jg(0);
					y(size, uploadBuffer, tempFile.e());
					BuildUploadArguments(path, mode, size, arguments);
					tW("arg", arguments.e());
					// After the chunks are sent, the finish call commits them. The session id is
					// then cleared, so the next upload opens a new session.
					N("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
					uploadSessionId.D();
				}
				else
				{
					BuildUploadArguments(path, mode, size, arguments);
					tW("arg", arguments.e());
					UploadSingle(size, tempFile.e());
				}
			}
			finally
			{
				if (tempFileCreated)
				{
					te(tempFile.e());
				}
				tK(savedContentType.e());
				tC(savedHeaders.e());
				this.jg(savedTimeout);
				esv = false;
				// Content type, headers and the saved value are restored, and the one-shot flags
				// are cleared, even when the upload throws.
				this.ResetUploadFlags();
			}
		}

		private void UploadSingle(long size, string tempFile)
		{
			try
			{
				tB(size);
				// Chooses between sending the in-memory buffer directly and the N path, based on
				// tP(tempFile).
				if (tP(tempFile))
				{
					SendRequest("https://content.dropboxapi.com/2/files/upload", 2, uploadBuffer.v(), uploadBuffer.f(), true);
				}
				else
				{
					N("https://content.dropboxapi.com/2/files/upload", 2, "");
				}
			}
			finally
			{
				tv();
			}
		}

		protected internal override void AppendUploadChunk(ByteBuffer2 chunk, long offset)
		{
			// The first chunk opens a session, and its response must contain session_id or code
			// 600 is thrown. Later chunks go to append_v2 with a cursor argument holding the
			// session id and the current offset.
			bool isStart = uploadSessionId.a() == 0;
			if (!isStart)
			{
				TextBuffer arguments = new TextBuffer();
				arguments.P("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.e(), esm });
				tW("arg", arguments.e());
			}
			SendRequest(isStart ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, chunk.v(), chunk.f(), isStart);
			if (isStart)
			{
				if (!P("/json/session_id"))
				{
					throw new PgpException(600, "Failed to create upload session.");
				}
				uploadSessionId.o(T());
			}
			// The offset grows by each chunk's length. For example, two 4096-byte chunks send
			// offsets 0 and 4096 and leave esm at 8192.
			esm += chunk.f();
		}

		private void BuildUrl(string baseUrl, TextBuffer url)
		{
			url.o(baseUrl);
			url.h();
			// Without useQueryParameters the base URL is used as given.
			if (!useQueryParameters)
			{
				return;
			}
			for (int index = 0; index < queryParameters.Count; index++)
			{
				NameValuePair parameter = (NameValuePair)queryParameters[index];
				tW(parameter.a(), parameter.c());
			}
			// An existing query string is split on '&' and its parts are added again as
			// parameters. The URL is then rebuilt from esu, with '?' before the first parameter
			// and '&' before the rest.
			int queryStart = url.gT('?');
			if (queryStart > -1)
			{
				CertificateInfo parts = new CertificateInfo();
				z(url.gs(queryStart + 1), "&", parts);
				url.r(0, queryStart);
				TextBuffer name = new TextBuffer();
				TextBuffer value = new TextBuffer();
				for (int index = 0; index < parts.a(); index++)
				{
					name.o(parts.w(index));
					int separator = name.gT('=');
					if (separator >= 0 && separator < name.a() - 1)
					{
						// A part that starts with '=' has no name and is skipped.
						if (separator <= 0)
						{
							continue;
						}
						value.o(name.gs(separator + 1));
						name.r(0, separator);
					}
					else
					{
						value.D();
					}
					tW(name.e(), value.e());
				}
			}
			for (int index = 0; index < esu.Count; index++)
			{
				NameValuePair parameter = (NameValuePair)esu[index];
				url.i(index > 0 ? '&' : '?');
				url.gX(parameter.a());
				url.i('=');
				url.gX(parameter.c());
			}
		}

		protected internal override void SendRequest(string url, int method, byte[] data, int length, bool parseResponse)
		{
			if (length < 0)
			{
				// A negative length means the whole data array is sent.
				length = data.Length;
			}
			// When OAuth is configured and no explicit token was set, the OAuth client supplies
			// the token unless authorization is being omitted.
			if (oauth.X() && !omitAuthorization && accessToken.a() == 0)
			{
				if (oauth.P())
				{
					oauth.k(false);
				}
				base.SetAccessToken(oauth.k());
			}
			TextBuffer fullUrl = new TextBuffer();
			TextBuffer savedToken = new TextBuffer();
			TextBuffer savedContentType = new TextBuffer();
			try
			{
				// Blanked values are restored in finally only if they were non-empty, so an empty
				// original is not written back.
				if (omitAuthorization)
				{
					savedToken.o(base.GetAccessToken());
					base.SetAccessToken("");
				}
				if (omitContentType)
				{
					savedContentType.o(this.Lb());
					tK("");
				}
				BuildUrl(url, fullUrl);
				this.jV(fullUrl.e());
				N(data, 0, length);
				B(method, parseResponse);
			}
			finally
			{
				if (savedToken.a() > 0)
				{
					base.SetAccessToken(savedToken.e());
				}
				if (savedContentType.a() > 0)
				{
					tK(savedContentType.e());
				}
				if (!esv)
				{
					tl();
				}
				tP();
				// The one-shot flags end here, so each flag affects only the request that set it.
				this.ResetUploadFlags();
			}
		}

		protected internal override void ResetUploadFlags()
		{
			omitAuthorization = false;
			omitContentType = false;
			useQueryParameters = false;
			base.ResetUploadFlags();
		}

		protected internal override void ParseErrorResponse(TextBuffer response)
		{
			TextBuffer message = new TextBuffer();
			this.m();
			try
			{
				base.y.e(response.e());
				base.y.dj();
				// The message starts as "Server Error [tag]" and adds user_message when present,
				// or else error_summary.
				base.y.k("/json/error/.tag");
				message.P("Server Error [%s]", new object[] { T() });
				if (P("/json/user_message"))
				{
					message.G(": %s", new object[] { T() });
				}
				else if (P("/json/error_summary"))
				{
					message.G(": %s", new object[] { T() });
					message.go('.');
				}
			}
			catch (System.Exception)
			{
				message.o("Unable to parse the response error from the received data.");
			}
			// Invalid or expired token errors throw code 603 so callers can tell them apart; all
			// other errors throw code 600.
			if (message.gP("invalid_access_token") || message.gP("expired_access_token"))
			{
				throw new PgpException(603, message.e());
			}
			throw new PgpException(600, message.e());
		}

		public override void ForwardStatus(int kind, int value, bool[] cancel)
		{
			// Without a listener, status, entry and message events are dropped.
			if (listener != null)
			{
				listener.ForwardStatus(kind, value, cancel);
			}
		}

		public void ForwardEntry(string id, string name, string path, int entryType, string first, long size, int access, string second, string third, bool deleted)
		{
			if (listener != null)
			{
				listener.ForwardEntry(id, name, path, entryType, first, size, access, second, third, deleted);
			}
		}

		public void ForwardMessage(string first, string second, string third, string fourth, int code, int kind, string message)
		{
			if (listener != null)
			{
				listener.ForwardMessage(first, second, third, fourth, code, kind, message);
			}
		}
	}
}
