using System;

namespace dds240O
{
	// Dropbox file and folder operations over the HTTP API.
	internal class dLz : dtj, dLW, Oqg, Ls
	{
		// Configuration settings.
		private bool allowCopySharedFolders, allowFolderDownloads, allowOwnershipTransfers;
		private int createLinkVisibility, downloadMode;
		private bool skipAuthorization, skipContentType, rebuildQuery;

		private bool includeDeleted;
		private bool includeMounted;
		private int listRevisionsMode;
		private int maxResults;
		private int maxRevisionResults;
		private int maxSearchResults;
		private bool muteFileUploads;
		private bool permanentlyDelete;

		private bool recurseSubfolders;
		private bool renameIfExists;
		private int searchMode;
		private bool searchFilenameOnly;
		private int thumbnailFormat;
		private int thumbnailMode;
		private int thumbnailSize;

		private dge accountInfo = new dge();
		private dRs extraQueryParams = new dRs();
		private dRs entries = new dRs();
		private dRs extraItems = new dRs();
		private WLk authorization = new WLk();
		private WLk continueCursor = new WLk();
		private WLk createLinkExpiration = new WLk();
		private WLk createLinkPassword = new WLk();
		private WLk dateFormat = new WLk();
		private WLk ifRevision = new WLk();
		private WLk latestCursor = new WLk();
		private IIW transferData = new IIW();
		private WLk folderListCursor = new WLk();
		private WLk searchCategories = new WLk();
		private WLk searchExtensions = new WLk();
		private WLk searchCursor = new WLk();
		private WLk extraValue = new WLk();
		private WLk clientModifiedTime = new WLk();
		private WLk uploadSessionId = new WLk();

		private int lastListMode;
		private dgU oauth;

		// Receives forwarded notifications when the owner supports them.
		private dLW parent = null;

		// Constructor.
		public dLz(object owner, object context) : base(owner, context)
		{
			if (owner is dLW)
			{
				parent = (dLW)owner;
			}

			// Initialize the OAuth settings and internal members.
			oauth = new dgU(null, context, this);
			oauth.g("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
			ResetSettings();
		}

		// Reset the settings and cached values to their defaults.
		private void ResetSettings()
		{
			allowCopySharedFolders = false;
			allowFolderDownloads = false;
			allowOwnershipTransfers = false;
			createLinkVisibility = 0;
			downloadMode = 0;
			includeDeleted = false;
			includeMounted = true;
			listRevisionsMode = 0;
			maxResults = -1;
			maxRevisionResults = -1;
			maxSearchResults = -1;
			muteFileUploads = false;
			permanentlyDelete = false;
			recurseSubfolders = false;
			renameIfExists = false;
			searchMode = 0;
			searchFilenameOnly = false;
			thumbnailFormat = 0;
			thumbnailMode = 0;
			thumbnailSize = 1;

			// Reset the inherited connection settings.
			this.yI("application/json");
			skipAuthorization = false;
			skipContentType = false;
			rebuildQuery = false;

			// Reset the internal members.
			lastListMode = -1;
			accountInfo.F();
			continueCursor.h();
			createLinkExpiration.h();
			createLinkPassword.h();
			dateFormat.h();
			ifRevision.h();
			latestCursor.h();
			extraQueryParams.Clear();
			entries.Clear();
			transferData.B();
			folderListCursor.h();
			searchCategories.h();
			searchExtensions.h();
			searchCursor.h();
			extraItems.Clear();
			extraValue.h();
			clientModifiedTime.h();
			uploadSessionId.h();
			authorization.h();
			oauth.g("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
		}

		// Set the Authorization header.
		public override void Vp(string value)
		{
			authorization.J(value);
			base.Vp(value);
		}

		// Return the Authorization header.
		public override string fO()
		{
			return authorization.R();
		}

		/// <summary>
		/// <para>Returns the cursor used to continue an unfinished folder listing.</para>
		/// </summary>
		public string x()
		{
			return continueCursor.R();
		}

		/// <summary>
		/// <para>Sets the cursor used to continue an unfinished folder listing.</para>
		/// </summary>
		public void T(string cursor)
		{
			// Only one of the two cursors may be set at a time; a non-empty continue cursor clears
			// the latest cursor, and g does the reverse.
			if (((Ozk)this).U(cursor) > 0 && ((Ozk)this).U(this.a()) > 0)
			{
				g("");
			}
			continueCursor.J(cursor);
		}

		/// <summary>
		/// <para>Returns the value of the CreateLinkVisibility config.</para>
		/// </summary>
		public int Q()
		{
			return createLinkVisibility;
		}

		/// <summary>
		/// <para>Sets the value of the CreateLinkVisibility config.</para>
		/// <para>Valid values: 0, 1, or 2.</para>
		/// </summary>
		public void P(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new WIk(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
			}
			createLinkVisibility = value;
		}

		/// <summary>
		/// <para>Returns the value of the IfRevision configuration setting.</para>
		/// </summary>
		public string F()
		{
			return ifRevision.R();
		}

		/// <summary>
		/// <para>Sets the value of the IfRevision configuration setting.</para>
		/// <para>Valid values: "rev:" string identifying a specific revision.</para>
		/// </summary>
		public void w(string revision)
		{
			if (((Ozk)this).U(revision) > 0 && !IsRevision(revision))
			{
				throw new WIk(202, "Invalid revision Id, must start with \"rev:\".");
			}
			ifRevision.J(revision);
		}

		/// <summary>
		/// <para>Returns the value of the ListRevisionsMode config.</para>
		/// </summary>
		public int d()
		{
			return listRevisionsMode;
		}

		/// <summary>
		/// <para>Sets the value of the ListRevisionsMode config.</para>
		/// <para>Valid values: 0 (detect from the resource), 1 (Path), 2 (Id).</para>
		/// </summary>
		public void n(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new WIk(202, "ListRevisionsMode must be set to 0, 1, or 2.");
			}
			listRevisionsMode = value;
		}

		/// <summary>
		/// <para>Returns the value of the MaxResults config.</para>
		/// </summary>
		public int B()
		{
			return maxResults;
		}

		/// <summary>
		/// <para>Sets the value of the MaxResults config.</para>
		/// <para>Valid values: -1 or 1-2000 (inclusive).</para>
		/// </summary>
		public void i(int value)
		{
			if ((value != -1 && value < 1) || value > 2000)
			{
				throw new WIk(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
			}
			maxResults = value;
		}

		/// <summary>
		/// <para>Returns the value of the MaxRevisionResults config.</para>
		/// </summary>
		public int l()
		{
			return maxRevisionResults;
		}

		/// <summary>
		/// <para>Sets the value of the MaxRevisionResults config.</para>
		/// <para>Valid values: -1 or 1-100 (inclusive).</para>
		/// </summary>
		public void R(int value)
		{
			if ((value != -1 && value < 1) || value > 100)
			{
				throw new WIk(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
			}
			maxRevisionResults = value;
		}

		/// <summary>
		/// <para>Returns the value of the MaxSearchResults config.</para>
		/// </summary>
		public int J()
		{
			return maxSearchResults;
		}

		/// <summary>
		/// <para>Sets the value of the MaxSearchResults config.</para>
		/// <para>Valid values: -1 or 1-1000 (inclusive).</para>
		/// </summary>
		public void B(int value)
		{
			if ((value != -1 && value < 1) || value > 1000)
			{
				throw new WIk(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
			}
			maxSearchResults = value;
		}

		/// <summary>
		/// <para>Returns the cursor returned by the last complete folder listing.</para>
		/// </summary>
		public string a()
		{
			return latestCursor.R();
		}

		/// <summary>
		/// <para>Sets the cursor returned by the last complete folder listing.</para>
		/// </summary>
		public void g(string cursor)
		{
			// Same rule from the other side: setting the latest cursor drops any unfinished
			// continue cursor.
			if (((Ozk)this).U(cursor) > 0 && ((Ozk)this).U(this.x()) > 0)
			{
				T("");
			}
			latestCursor.J(cursor);
		}

		/// <summary>
		/// <para>Returns the value of the RenameIfExists config.</para>
		/// </summary>
		public bool Y()
		{
			return renameIfExists;
		}

		/// <summary>
		/// <para>Sets the value of the RenameIfExists config.</para>
		/// </summary>
		public void m(bool value)
		{
			renameIfExists = value;
		}

		/// <summary>
		/// <para>Returns the cursor used to continue listing the folder resource.</para>
		/// </summary>
		public string g()
		{
			return folderListCursor.R();
		}

		/// <summary>
		/// <para>Sets the cursor used to continue listing the folder resource.</para>
		/// </summary>
		public void v(string cursor)
		{
			folderListCursor.J(cursor);
		}

		/// <summary>
		/// <para>Returns the entries collected by the listings.</para>
		/// </summary>
		public dRs k()
		{
			return entries;
		}

		/// <summary>
		/// <para>Sets the cursor used to continue a search.</para>
		/// </summary>
		public void s(string cursor)
		{
			searchCursor.J(cursor);
		}

		/// <summary>
		/// <para>Returns the value of the ThumbnailFormat config.</para>
		/// </summary>
		public int R()
		{
			return thumbnailFormat;
		}

		/// <summary>
		/// <para>Sets the value of the ThumbnailFormat config.</para>
		/// <para>Valid values: 0 (JPEG), 1 (PNG).</para>
		/// </summary>
		public void Y(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new WIk(202, "ThumbnailFormat must be set to 0 or 1");
			}
			thumbnailFormat = value;
		}

		/// <summary>
		/// <para>Returns the value of the ThumbnailMode config.</para>
		/// </summary>
		public int Z()
		{
			return thumbnailMode;
		}

		/// <summary>
		/// <para>Sets the value of the ThumbnailMode config.</para>
		/// <para>Valid values: 0 (Strict), 1 (BestFit), 2 (FitOneBestFit).</para>
		/// </summary>
		public void U(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new WIk(202, "ThumbnailMode must be set to 0, 1, or 2.");
			}
			thumbnailMode = value;
		}

		/// <summary>
		/// <para>Returns the value of the ThumbnailSize config.</para>
		/// </summary>
		public int tv()
		{
			return thumbnailSize;
		}

		/// <summary>
		/// <para>Sets the value of the ThumbnailSize config.</para>
		/// <para>Valid values: 0 (W32H32), 1 (W64H64), 2 (W128H128), 3 (W256H256), 4 (W480H320), 5 (W640H480), 6 (W960H640), 7 (W1024H768), 8 (W2048H1536).</para>
		/// </summary>
		public void TD(int value)
		{
			if (value < 0 || value > 8)
			{
				throw new WIk(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
			}
			thumbnailSize = value;
		}

		/// <summary>
		/// <para>Resets the component and all of its settings to their defaults.</para>
		/// </summary>
		public override void yI()
		{
			base.yI();
			ResetSettings();
		}

		// Gets or sets the named configuration setting and returns its value as a string.
		protected internal override string Gc(IWP setting)
		{
			if (setting.F("AccountHomeNamespace") && setting.a())
			{
				return accountInfo.h();
			}
			if (setting.F("AccountHomePath") && setting.a())
			{
				return accountInfo.P();
			}
			if (setting.F("AccountRootNamespace") && setting.a())
			{
				return accountInfo.C();
			}

			if (setting.F("AllowCopySharedFolders"))
			{
				if (setting.a())
				{
					return allowCopySharedFolders ? "True" : "False";
				}
				allowCopySharedFolders = setting.R();
			}
			else if (setting.F("AllowFolderDownloads"))
			{
				if (setting.a())
				{
					return allowFolderDownloads ? "True" : "False";
				}
				allowFolderDownloads = setting.R();
			}
			else if (setting.F("AllowOwnershipTransfers"))
			{
				if (setting.a())
				{
					return allowOwnershipTransfers ? "True" : "False";
				}
				allowOwnershipTransfers = setting.R();
			}
			else if (setting.F("ClientModifiedTime"))
			{
				if (setting.a())
				{
					return clientModifiedTime.R();
				}
				clientModifiedTime.J(setting.d());
			}
			else if (setting.F("CreateLinkExpiration"))
			{
				if (setting.a())
				{
					return createLinkExpiration.R();
				}
				createLinkExpiration.J(setting.d());
			}
			else if (setting.F("CreateLinkPassword"))
			{
				if (setting.a())
				{
					return createLinkPassword.R();
				}
				createLinkPassword.J(setting.d());
			}
			else if (setting.F("CreateLinkVisibility"))
			{
				if (setting.a())
				{
					return "" + Q();
				}
				P(setting.s());
			}
			else if (setting.F("DateFormat"))
			{
				if (setting.a())
				{
					return dateFormat.R();
				}
				dateFormat.J(setting.d());
			}
			else if (setting.F("IfRevision"))
			{
				if (setting.a())
				{
					return this.F();
				}
				w(setting.d());
			}
			else if (setting.F("IncludeDeleted"))
			{
				if (setting.a())
				{
					return includeDeleted ? "True" : "False";
				}
				includeDeleted = setting.R();
			}
			else if (setting.F("IncludeMounted"))
			{
				if (setting.a())
				{
					return includeMounted ? "True" : "False";
				}
				includeMounted = setting.R();
			}
			else if (setting.F("ListRevisionsMode"))
			{
				if (setting.a())
				{
					return "" + this.d();
				}
				this.n(setting.s());
			}
			else if (setting.F("MaxResults"))
			{
				if (setting.a())
				{
					return "" + this.B();
				}
				i(setting.s());
			}
			else if (setting.F("MaxRevisionResults"))
			{
				if (setting.a())
				{
					return "" + l();
				}
				this.R(setting.s());
			}
			else if (setting.F("MaxSearchResults"))
			{
				if (setting.a())
				{
					return "" + J();
				}
				this.B(setting.s());
			}
			else if (setting.F("MuteFileUploads"))
			{
				if (setting.a())
				{
					return muteFileUploads ? "True" : "False";
				}
				muteFileUploads = setting.R();
			}
			else if (setting.F("PermanentlyDelete"))
			{
				if (setting.a())
				{
					return permanentlyDelete ? "True" : "False";
				}
				permanentlyDelete = setting.R();
			}
			else if (setting.F("RecurseSubfolders"))
			{
				if (setting.a())
				{
					return recurseSubfolders ? "True" : "False";
				}
				recurseSubfolders = setting.R();
			}
			else if (setting.F("RenameIfExists"))
			{
				if (setting.a())
				{
					return Y() ? "True" : "False";
				}
				m(setting.R());
			}
			else if (setting.F("ThumbnailFormat"))
			{
				if (setting.a())
				{
					return "" + this.R();
				}
				Y(setting.s());
			}
			else if (setting.F("ThumbnailMode"))
			{
				if (setting.a())
				{
					return "" + Z();
				}
				U(setting.s());
			}
			else if (setting.F("ThumbnailSize"))
			{
				if (setting.a())
				{
					return "" + tv();
				}
				TD(setting.s());
			}
			else
			{
				// Names not handled here go to OAuth first; LogLevel is also passed to OAuth on
				// set before the base class receives it.
				if (oauth != null && oauth.Q(setting))
				{
					return oauth.m(setting);
				}
				if (setting.F("LogLevel") && !setting.a())
				{
					oauth.m(setting);
				}
				return base.Gc(setting);
			}
			return "";
		}

		/// <summary>
		/// <para>Copies a file or folder to a new location and returns the id of the copy.</para>
		/// </summary>
		public string T(string fromResource, string toResourcePath)
		{
			WLk fromPath = new WLk();
			WLk toPath = new WLk();
			// The source may be a path or a bare id, but not id-with-path; the target allows
			// id-with-path, and a bare id only when renaming is on.
			NormalizeResourcePath("FromResource", fromResource, true, false, true, false, false, fromPath);
			NormalizeResourcePath("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
			CopyOrMove(fromPath.R(), toPath.R(), true);
			base.v("/json/metadata/id");
			return base.J();
		}

		/// <summary>
		/// <para>Creates a new folder at the given path and returns its id.</para>
		/// </summary>
		public string TT(string newFolderPath)
		{
			WLk path = new WLk();
			NormalizeResourcePath("NewFolderPath", newFolderPath, true, true, false, false, false, path);
			ResolveIdPath(path);
			base.a();
			this.j.xt();
			v("path", path.R());
			this.d("autorename", renameIfExists);
			this.j.xh();
			m("https://api.dropboxapi.com/2/files/create_folder_v2", 2, this.j.x());
			base.v("/json/metadata/id");
			return base.J();
		}

		/// <summary>
		/// <para>Deletes a file or folder at the specified path.</para>
		/// </summary>
		public void Tj(string resource)
		{
			WLk path = new WLk();
			NormalizeResourcePath("Resource", resource, true, true, true, false, false, path);
			base.a();
			this.j.xt();
			v("path", path.R());
			// parent_rev is sent only when a revision is set, so the delete fails if the file has
			// changed since then.
			this.C("parent_rev", ifRevision.l() > 4 ? ifRevision.R().Substring(4) : "", 2);
			this.j.xh();
			m(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, this.j.x());
		}

		/// <summary>
		/// <para>Downloads the contents of an existing file or folder.</para>
		/// </summary>
		public void TA(string resource)
		{
			WLk path = new WLk();
			NormalizeResourcePath("Resource", resource, true, true, true, true, false, path);
			dgn metadata = new dgn();
			GetMetadata(path.R(), metadata);

			bool isFolder = metadata.KF() == 1;
			if (isFolder && !allowFolderDownloads)
			{
				throw new WIk(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
			}
			// A file whose metadata carries an export format cannot be downloaded directly and
			// must be fetched through the export endpoint.
			bool isExport = !isFolder && ((Ozk)this).U(metadata.o()) > 0;
			base.a();
			this.j.xt();
			v("path", path.R());
			// Thumbnail options are added only for files in thumbnail mode; folders always
			// download as a zip.
			if (!isFolder && downloadMode == 1)
			{
				WLk option = new WLk();
				GetThumbnailFormatName(thumbnailFormat, option);
				v("format", option.R());
				GetThumbnailModeName(thumbnailMode, option);
				v("mode", option.R());
				GetThumbnailSizeName(thumbnailSize, option);
				v("size", option.R());
			}

			this.j.xh();
			Y("arg", this.j.x());
			if (isFolder)
			{
				DownloadRepresentation("https://content.dropboxapi.com/2/files/download_zip", false);
			}
			else
			{
				// When saving exported content to a file, the export extension is appended unless
				// the local name already ends with it, compared after both are lowercased.
				if (isExport && ((OzX)this).B.F() > 0 && efe == null)
				{
					WLk extension = new WLk();
					WLk fileName = new WLk();
					extension.J(".");
					extension.T(metadata.o());
					extension.i();
					fileName.J(((OzX)this).B.R());
					fileName.i();
					if (!fileName.TT(extension.R()))
					{
						((OzX)this).B.F(".");
						((OzX)this).B.F(metadata.o());
						this.VO(((OzX)this).B);
					}
				}

				switch (downloadMode)
				{
				case 0:
					// Only plain downloads may resume; export, zip, thumbnail and preview
					// responses are fetched whole.
					DownloadRepresentation(isExport ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download", !isExport);
					break;
				case 1:
					DownloadRepresentation("https://content.dropboxapi.com/2/files/get_thumbnail", false);
					break;
				case 2:
					DownloadRepresentation("https://content.dropboxapi.com/2/files/get_preview", false);
					break;
				}
			}
		}

		/// <summary>
		/// <para>Lists the contents of a specified folder.</para>
		/// </summary>
		public void Tq(string folderResource)
		{
			WLk path = new WLk();
			NormalizeResourcePath("FolderResource", folderResource, true, true, true, false, true, path);
			ListItems(1, path.R(), "");
		}

		/// <summary>
		/// <para>Moves a file or folder to a new location.</para>
		/// </summary>
		public void C(string fromResource, string toResourcePath)
		{
			WLk fromPath = new WLk();
			WLk toPath = new WLk();
			NormalizeResourcePath("FromResource", fromResource, true, false, true, false, false, fromPath);
			NormalizeResourcePath("ToResourcePath", toResourcePath, true, true, renameIfExists, false, false, toPath);
			CopyOrMove(fromPath.R(), toPath.R(), false);
		}

		/// <summary>
		/// <para>Uploads a file to the specified path and returns its id.</para>
		/// </summary>
		public string TX(string newFileResource)
		{
			WLk mode = new WLk();
			// A set IfRevision means update; otherwise overwrite is used only when renaming is off
			// and base.i is set; every other case adds a new file.
			if (ifRevision.l() > 0)
			{
				mode.J("update");
			}
			else if (!renameIfExists && base.i)
			{
				mode.J("overwrite");
			}
			else
			{
				mode.J("add");
			}

			WLk path = new WLk();
			// An id reference is accepted only when the mode is not add, since adding needs a
			// target path, not an existing item.
			NormalizeResourcePath("NewFileResource", newFileResource, true, true, !mode.d("add"), false, false, path);
			UploadFile(path.R(), mode.R());
			base.v("/json/id");
			return base.J();
		}

		// Helper function to build the commit arguments of an upload.
		private void BuildCommitArgs(string path, string mode, long size, WLk result)
		{
			base.a();
			this.j.xt();
			// Only a non-empty upload with efd set goes through a session, and then the commit
			// arguments are wrapped in a cursor/commit pair instead of sent flat.
			bool resuming = size > 0L && efd;
			if (resuming)
			{
				if (uploadSessionId.l() == 0)
				{
					throw new WIk(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
				}
				this.j.v("cursor");
				this.j.xt();
				v("session_id", uploadSessionId.R());
				// The commit offset is the total size, which must match the bytes appended to the
				// session; for a 10000-byte file it is 10000.
				this.F("offset", size);
				this.j.xh();
				this.j.v("commit");
				this.j.xt();
			}
			v("path", path);
			// An update names the revision inside a nested mode object; overwrite and add are sent
			// as a plain string.
			if (((Ozk)this).n(mode, "update") == 0)
			{
				this.j.v("mode");
				this.j.xt();
				v(".tag", mode);
				v("update", ifRevision.R().Substring(4));
				this.j.xh();
			}
			else
			{
				v("mode", mode);
			}
			this.d("autorename", renameIfExists);
			this.C("client_modified", ConvertDate(clientModifiedTime.R(), dateFormat.R(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
			this.d("mute", muteFileUploads);
			this.j.xh();
			// This closes the extra "commit" object opened for the resumable shape, so the
			// brackets balance in both layouts.
			if (resuming)
			{
				this.j.xh();
			}
			result.J(this.j.x());
		}

		// Helper function to validate a resource parameter and normalize it to a path, id or revision.
		private void NormalizeResourcePath(string paramName, string value, bool allowPath, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, WLk result)
		{
			WLk path = new WLk();
			path.J(value);
			// One trailing slash is dropped so that "/docs/" and "/docs" give the same path; only
			// one is removed.
			if (path.l() > 0 && path.TV(path.l() - 1) == '/')
			{
				path.s(0, path.l() - 1);
			}

			// Empty, "id:x/path", "id:x" and "rev:x" values are passed on unchanged when the
			// caller allows them; anything else must become a valid path.
			bool takeAsIs = (allowEmpty && path.l() == 0)
				|| (allowIdPath && IsIdWithPath(path.R()))
				|| (allowId && IsId(path.R()))
				|| (allowRevision && IsRevision(path.R()));
			if (takeAsIs)
			{
				result.J(path.R());
				return;
			}

			if (allowPath && path.l() > 0)
			{
				// A relative name gets a leading slash, so "docs/a.txt" becomes "/docs/a.txt".
				if (path.TV(0) != '/')
				{
					result.J("/");
				}
				result.T(path.R());
				if (IsValidPath(result.R()))
				{
					return;
				}
				// The partly built result is cleared before the error, so the caller's buffer is
				// left empty on failure.
				result.h();
			}
			path.P("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, paramName });
			throw new WIk(604, path.R());
		}

		// Helper function to move or copy a file or folder within a Dropbox account.
		private void CopyOrMove(string fromPath, string toPath, bool copy)
		{
			base.a();
			this.j.xt();
			v("from_path", fromPath);
			v("to_path", toPath);
			this.d("autorename", renameIfExists);
			// Copy and move send different permission flags; each takes the value of its own
			// setting.
			this.d(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? allowCopySharedFolders : allowOwnershipTransfers);
			this.j.xh();
			m(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, this.j.x());
		}

		// Helper function to download a specified representation from Dropbox.
		private void DownloadRepresentation(string url, bool resumable)
		{
			WLk headers = new WLk();
			WLk savedHeaders = new WLk();
			try
			{
				this.Ps(resumable);

				// A non-zero efb resumes a partial download with a Range header from that byte,
				// after a CRLF is added so the line is separate from existing headers.
				savedHeaders.J(fM());
				if (efb > 0L)
				{
					headers.J(fM());
					if (headers.l() > 0 && !headers.TT("\r\n"))
					{
						headers.T("\r\n");
					}
					headers.T("Range: bytes=");
					headers.m(efb);
					headers.T("-\r\n");
					this.Vt(headers.R());
				}

				// The download endpoints take their argument as a header, so no content type is
				// sent; fr resets this flag after the request.
				skipContentType = true;
				this.Pg(resumable);
				this.d(url, 2, "", false);
			}
			finally
			{
				// The original headers are put back even if the request throws, so the Range line
				// never leaks into later calls.
				this.Vt(savedHeaders.R());
				xV();
			}
			U(transferData, resumable);
		}

		// Helper function to fetch cached metadata if available.
		private dgn FindCachedMetadata(string path)
		{
			if (((Ozk)this).U(path) == 0)
			{
				return null;
			}
			for (int index = 0; index < entries.Count; index++)
			{
				dgn entry = (dgn)entries[index];
				// Cached entries match by id, by path or by the third field of the entry, with the
				// path compared through this.B, so a listed item needs no extra metadata request.
				if (((Ozk)this).n(path, entry.C()) == 0 || this.B(path, entry.w()) == 0 || ((Ozk)this).n(path, entry.Z()) == 0)
				{
					return entry;
				}
			}
			return null;
		}

		// Helper function to retrieve metadata for a given path.
		private void GetMetadata(string path, dgn metadata)
		{
			dgn cached = FindCachedMetadata(path);
			if (cached != null)
			{
				metadata.xK(cached);
			}
			else
			{
				h(path, metadata);
			}
		}

		// Helper function to transform the format of a date, if possible.
		private string ConvertDate(string value, string fromFormat, string toFormat)
		{
			if (((Ozk)this).U(value) == 0 || ((Ozk)this).U(fromFormat) == 0 || ((Ozk)this).U(toFormat) == 0)
			{
				return value;
			}
			dRz date = new dRz(value, fromFormat);
			return date.B(toFormat);
		}

		// Helper function to get the API name of a list revisions mode.
		private void GetListRevisionsModeName(int mode, WLk result)
		{
			if (mode == 1)
			{
				result.J("path");
			}
			else if (mode == 2)
			{
				result.J("id");
			}
			else
			{
				throw new WIk(508, "Invalid list revisions mode.");
			}
		}

		// Helper function to get the API name of a search file status.
		private void GetSearchStatusName(int mode, WLk result)
		{
			if (mode == 1)
			{
				result.J("deleted");
			}
			else
			{
				result.J("active");
			}
		}

		// Helper function to retrieve non-cached metadata for a given path.
		protected internal void h(string path, dgn metadata)
		{
			base.a();
			this.j.xt();
			v("path", path);
			this.d("include_deleted", includeDeleted);
			this.j.xh();
			m("https://api.dropboxapi.com/2/files/get_metadata", 2, this.j.x());
			ParseMetadata("/json", metadata);
		}

		// Helper function to get the API name of a thumbnail format.
		private void GetThumbnailFormatName(int format, WLk result)
		{
			if (format == 1)
			{
				result.J("png");
			}
			else
			{
				result.J("jpeg");
			}
		}

		// Helper function to get the API name of a thumbnail mode.
		private void GetThumbnailModeName(int mode, WLk result)
		{
			switch (mode)
			{
				case 1:
					result.J("bestfit");
					break;
				case 2:
					result.J("fitone_bestfit");
					break;
				default:
					result.J("strict");
					break;
			}
		}

		// Helper function to get the API name of a thumbnail size.
		private void GetThumbnailSizeName(int size, WLk result)
		{
			switch (size)
			{
				case 0:
					result.J("w32h32");
					break;
				case 2:
					result.J("w128h128");
					break;
				case 3:
					result.J("w256h256");
					break;
				case 4:
					result.J("w480h320");
					break;
				case 5:
					result.J("w640h480");
					break;
				case 6:
					result.J("w960h640");
					break;
				case 7:
					result.J("w1024h768");
					break;
				case 8:
					result.J("w2048h1536");
					break;
				default:
					result.J("w64h64");
					break;
			}
		}

		// Helper function to validate a path. A path may be empty, or must start
		// with '/', be longer than one character and contain no "id:" reference.
		private bool IsValidPath(string path)
		{
			int length = ((Ozk)this).U(path);
			// A lone "/" has length 1 and is rejected; an empty path is accepted and stands for
			// the root in the calls that allow it.
			return length == 0 || (length > 1 && U("/", path, 1) == 0 && !path.Contains("id:"));
		}

		// Helper function to validate a string using the format "id:[id]/[path]".
		private bool IsIdWithPath(string value)
		{
			// The check needs more than six characters and a slash at position 4 or later, so
			// "id:abc/x" passes and "id:/x" does not.
			return ((Ozk)this).U(value) > 6 && U("id:", value, 3) == 0 && !(value.IndexOf('/', 4) < 4);
		}

		// Helper function to validate a string using the format "id:[id]".
		private bool IsId(string value)
		{
			// A bare id has something after "id:" and contains no slash at all.
			return ((Ozk)this).U(value) > 3 && U("id:", value, 3) == 0 && value.IndexOf('/') == -1;
		}

		// Helper function to validate a string using the format "rev:[rev]".
		private bool IsRevision(string value)
		{
			// "rev:" by itself is rejected; at least one character must follow it.
			return ((Ozk)this).U(value) > 4 && U("rev:", value, 4) == 0;
		}

		// Helper function to run a folder listing, revision listing or search request.
		private void ListItems(int mode, string path, string query)
		{
			WLk url = new WLk();
			WLk option = new WLk();
			bool continuing = false;
			base.a();
			this.j.xt();
			switch (mode)
			{
				case 0:
				case 1:
					WLk cursor = new WLk();
					if (mode == 1)
					{
						continuing = folderListCursor.l() > 0;
						cursor.TG(folderListCursor);
					}
					else
					{
						continuing = continueCursor.l() > 0;
						// In mode 0 an unfinished listing continues with its cursor; otherwise the
						// latest cursor resumes from the last complete listing to return later
						// changes.
						cursor.TG(continuing ? continueCursor : latestCursor);
					}
					url.J("https://api.dropboxapi.com/2/files/list_folder");
					// With any cursor the request goes to list_folder/continue and carries only
					// the cursor, so the path and options are not sent.
					if (cursor.l() > 0)
					{
						url.T("/continue");
						v("cursor", cursor.R());
					}
					else
					{
						v("path", path);
						this.d("recursive", recurseSubfolders);
						this.d("include_deleted", includeDeleted);
						this.d("include_mounted_folders", includeMounted);
						if (maxResults > 0)
						{
							T("limit", maxResults);
						}
					}
					break;
				case 2:
					// Mode 0 picks the revision lookup from the input: a bare "id:" value lists by
					// id, anything else by path.
					int revisionsMode = listRevisionsMode != 0 ? listRevisionsMode : IsId(path) ? 2 : 1;
					url.J("https://api.dropboxapi.com/2/files/list_revisions");
					GetListRevisionsModeName(revisionsMode, option);
					v("path", path);
					v("mode", option.R());
					if (maxRevisionResults > 0)
					{
						T("limit", maxRevisionResults);
					}
					break;
				case 3:
					if (searchCursor.l() > 0)
					{
						continuing = true;
						url.J("https://api.dropboxapi.com/2/files/search/continue_v2");
						v("cursor", searchCursor.R());
					}
					else
					{
						IIk list = new IIk();
						url.J("https://api.dropboxapi.com/2/files/search_v2");
						v("query", query);
						this.j.v("options");
						this.j.xt();
						this.C("path", path, 2);
						GetSearchStatusName(searchMode, option);
						v("file_status", option.R());
						this.d("filename_only", searchFilenameOnly);
						U(searchCategories.R(), ",", list);
						this.d("file_categories", list, 2);
						U(searchExtensions.R(), ",", list);
						this.d("file_extensions", list, 2);
						if (maxSearchResults > 0)
						{
							T("max_results", maxSearchResults);
						}
						this.j.xh();
					}
					break;
			}
			this.j.xh();
			m(url.R(), 2, this.j.x());

			// Entries build up only when eer is set and this call continues a listing of the same
			// mode; any new listing starts with an empty collection.
			if (!(eer && lastListMode == mode && continuing))
			{
				entries.Clear();
			}
			ParseEntries();
			if (mode != 2)
			{
				// A cursor is kept only while has_more is true, so a finished listing leaves the
				// continue cursor empty and the next call starts over.
				bool hasMore = this.F("/json/has_more") && base.g();
				switch (mode)
				{
				case 0:
					T(hasMore && this.F("/json/cursor") ? base.J() : "");
					// In mode 0 the cursor of a complete listing is kept as the latest cursor for
					// change polling.
					g(!hasMore && this.F("/json/cursor") ? base.J() : "");
					break;
				case 1:
					v(hasMore && this.F("/json/cursor") ? base.J() : "");
					break;
				case 3:
					s(hasMore && this.F("/json/cursor") ? base.J() : "");
					break;
				}
			}
			// The mode is recorded after a successful request, so a failed call does not count for
			// the accumulation check above.
			lastListMode = mode;
		}

		// Helper function to parse the metadata response of list_folder and search.
		private void ParseEntries()
		{
			WLk entryPath = new WLk();
			// When a deleted flag appears at the top of the response, every parsed entry is marked
			// deleted as well.
			bool deleted = this.F("/json/is_deleted") && base.g();
			bool isSearch = this.F("/json/matches");
			if (!isSearch)
			{
				base.v("/json/entries");
			}
			int count = base.Q();
			// Response array positions start at 1 in this path syntax.
			for (int index = 1; index <= count; index++)
			{
				dgn entry = new dgn();
				entryPath.P(isSearch ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[] { index });
				ParseMetadata(entryPath.R(), entry);
				if (deleted)
				{
					entry.h(true);
				}
				entries.Add(entry);
				p(entry.C(), entry.T(), entry.w(), entry.KF(), entry.l(), entry.Ka(), entry.a(), entry.Z(), entry.v(), entry.P());
			}
		}

		// Helper function to parse the metadata response for a single item.
		private void ParseMetadata(string basePath, dgn entry)
		{
			WLk value = new WLk();
			bool isFile = true;
			if (J(basePath, "/.tag"))
			{
				value.J(base.J());
				entry.h(value.d("deleted"));
				isFile = !value.d("folder");
			}
			entry.xW(isFile ? 0 : 1);

			if (J(basePath, "/name"))
			{
				entry.a(base.J());
			}

			if (J(basePath, "/path_lower"))
			{
				entry.U(base.J());
			}

			// Deleted entries carry only name and path, so the id, sharing and file fields are
			// read only for live items.
			if (!entry.P())
			{
				if (J(basePath, "/id"))
				{
					entry.C(base.J());
				}

				entry.R(0);

				if (J(basePath, "/sharing_info"))
				{
					// Traverse-only and no-access apply only to folders and take precedence over
					// read-only; access 0 means none of the flags was set.
					if (!isFile && J(basePath, "/sharing_info/traverse_only") && base.g())
					{
						entry.R(2);
					}
					else if (!isFile && J(basePath, "/sharing_info/no_access") && base.g())
					{
						entry.R(3);
					}
					else if (J(basePath, "/sharing_info/read_only") && base.g())
					{
						entry.R(1);
					}

					if (!isFile && J(basePath, "/sharing_info/shared_folder_id"))
					{
						entry.xR(base.J());
					}

					if (J(basePath, "/sharing_info/parent_shared_folder_id"))
					{
						entry.v(base.J());
					}
				}

				if (isFile)
				{
					if (J(basePath, "/client_modified"))
					{
						entry.x(ConvertDate(base.J(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.R()));
					}

					if (J(basePath, "/export_info/export_as"))
					{
						entry.l(base.J());
					}

					if (J(basePath, "/content_hash"))
					{
						entry.m(base.J());
					}

					if (J(basePath, "/server_modified"))
					{
						entry.i(ConvertDate(base.J(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.R()));
					}

					if (J(basePath, "/rev"))
					{
						value.J("rev:");
						value.T(base.J());
						// The revision is stored only when the server returned a non-empty value;
						// a bare "rev:" prefix is discarded.
						if (value.l() > 4)
						{
							entry.B(value.R());
						}
					}

					if (J(basePath, "/size"))
					{
						entry.xx(base.R());
					}
				}
			}
		}

		// Helper function to replace the "id:[id]" prefix of a path with the path of that item.
		private void ResolveIdPath(WLk path)
		{
			if (IsIdWithPath(path.R()))
			{
				WLk id = new WLk();
				dgn metadata = new dgn();
				id.J(path.R());
				// The part from the first slash onward is removed, leaving just "id:x", which is
				// looked up to get its path.
				id.s(0, id.TY('/'));
				h(id.R(), metadata);
				// The id prefix is replaced by the item's path, so "id:x/new" becomes
				// "/parent/new" before create_folder_v2 is called.
				path.xB(id.R(), metadata.w());
			}
		}

		// Helper function to upload a file to Dropbox.
		private void UploadFile(string path, string mode)
		{
			// Resuming from a non-zero offset needs the session that bytes were already appended
			// to, so it is refused before any request is sent.
			if (efd && efb > 0L && uploadSessionId.l() == 0)
			{
				throw new WIk(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
			xy();
			WLk stagedFile = new WLk();
			bool usingStagedFile = false;
			long size = this.PH(transferData);
			// When staging applies, the content is first written to a temporary file and its size
			// is taken from that file, because the staged size can differ from the size reported
			// by the source.
			if ((size > 0L || eff != null) && xQ())
			{
				Px(stagedFile);
				g(stagedFile.R(), true, transferData, eff);
				usingStagedFile = true;
				size = this.Pk(stagedFile.R());
			}
			WLk savedContentType = new WLk();
			WLk savedHeaders = new WLk();
			int savedSetting = AZ();
			try
			{
				savedContentType.J(fX());
				savedHeaders.J(fM());
				xC();
				this.yI("application/octet-stream");
				base.A = true;

				WLk args = new WLk();
				if (size > 0L && efd)
				{
					// This setting is cleared for the chunked transfer and restored from
					// savedSetting in the finally block.
					this.kt(0);
					Y(size, transferData, stagedFile.R());
					BuildCommitArgs(path, mode, size, args);
					Y("arg", args.R());
					m("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
					// After a successful finish the session is spent, so the id is cleared and the
					// next upload starts a new session.
					uploadSessionId.h();
				}
				else
				{
					BuildCommitArgs(path, mode, size, args);
					Y("arg", args.R());
					SimpleUpload(size, stagedFile.R());
				}
			}
			finally
			{
				// The staged file is deleted whether or not the upload succeeded.
				if (usingStagedFile)
				{
					this.Pm(stagedFile.R());
				}
				// Content type and headers were switched to raw octet-stream for the upload;
				// restoring them keeps later JSON calls intact.
				this.yI(savedContentType.R());
				this.Vt(savedHeaders.R());
				this.kt(savedSetting);
				// base.A stays true during the upload so that pp does not clear the request state
				// between session requests; it is reset only here.
				base.A = false;
				fr();
			}
		}

		// Helper function to perform a regular upload request to the Dropbox endpoint.
		private void SimpleUpload(long size, string file)
		{
			try
			{
				this.PA(size);
				if (PI(file))
				{
					pp("https://content.dropboxapi.com/2/files/upload", 2, transferData.Y(), transferData.J(), true);
				}
				else
				{
					m("https://content.dropboxapi.com/2/files/upload", 2, "");
				}
			}
			finally
			{
				xU();
			}
		}

		// Helper function to initiate or resume a chunked upload session.
		protected internal override void jI(IIW chunk, long size)
		{
			// An empty session id means no session exists yet, so this chunk opens one with
			// upload_session/start and the id is read back from that response.
			bool starting = uploadSessionId.l() == 0;
			if (!starting)
			{
				WLk args = new WLk();
				// Continuing an existing session must tell the server the byte offset already
				// sent; efb grows by each chunk's length, so after two 4096-byte chunks the next
				// append carries offset 8192.
				args.P("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[] { uploadSessionId.R(), efb });
				Y("arg", args.R());
			}
			pp(starting ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, chunk.Y(), chunk.J(), starting);
			if (starting)
			{
				// Without a session id every later append and the final commit would have nothing
				// to name, so the upload stops here.
				if (!this.F("/json/session_id"))
				{
					throw new WIk(600, "Failed to create upload session.");
				}
				uploadSessionId.J(base.J());
			}
			// The offset advances only after the request returns, so a failed append leaves efb at
			// the last confirmed position and the same chunk can be sent again.
			efb += chunk.J();
		}

		// Helper function to format the request URL.
		private void FormatUrl(string url, WLk result)
		{
			result.J(url);
			result.C();

			// The query is rebuilt only when asked; otherwise the URL is used exactly as given.
			if (!rebuildQuery)
			{
				return;
			}

			for (int index = 0; index < extraQueryParams.Count; index++)
			{
				dOd param = (dOd)extraQueryParams[index];
				Y(param.g(), param.s());
			}

			int queryStart = result.TY('?');
			if (queryStart > -1)
			{
				IIk pairs = new IIk();
				U(result.TJ(queryStart + 1), "&", pairs);
				result.s(0, queryStart);
				WLk name = new WLk();
				WLk value = new WLk();
				for (int index = 0; index < pairs.x(); index++)
				{
					name.J(pairs.Y(index));
					int separator = name.TY('=');
					// A pair with an empty name such as "=x" is skipped; "a" or "a=" is kept with
					// an empty value.
					if (separator >= 0 && separator < name.l() - 1)
					{
						if (separator <= 0)
						{
							continue;
						}
						value.J(name.TJ(separator + 1));
						name.s(0, separator);
					}
					else
					{
						value.h();
					}
					Y(name.R(), value.R());
				}
			}

			for (int index = 0; index < efh.Count; index++)
			{
				dOd param = (dOd)efh[index];
				// The first parameter opens the query with '?' and the rest are joined with '&'.
				result.o(index > 0 ? '&' : '?');
				result.To(param.g());
				result.o('=');
				result.To(param.s());
			}
		}

		// Helper function to send an HTTP request.
		protected internal override void pp(string url, int method, byte[] data, int length, bool parseResponse)
		{
			if (length < 0)
			{
				length = data.Length;
			}

			// With OAuth configured and no explicit Authorization header, the token is refreshed
			// if needed and attached before each request.
			if (oauth.m() && !skipAuthorization && authorization.l() == 0)
			{
				if (oauth.J())
				{
					oauth.P(false);
				}
				base.Vp(oauth.a());
			}

			WLk fullUrl = new WLk();
			WLk savedAuthorization = new WLk();
			WLk savedContentType = new WLk();
			try
			{
				// Some calls must go without credentials; the header is saved, blanked, and
				// restored in the finally block.
				if (skipAuthorization)
				{
					savedAuthorization.J(base.fO());
					base.Vp("");
				}
				if (skipContentType)
				{
					savedContentType.J(fX());
					this.yI("");
				}

				FormatUrl(url, fullUrl);
				this.yC(fullUrl.R());
				Y(data, 0, length);
				J(method, parseResponse);
			}
			finally
			{
				if (savedAuthorization.l() > 0)
				{
					base.Vp(savedAuthorization.R());
				}
				if (savedContentType.l() > 0)
				{
					this.yI(savedContentType.R());
				}
				// Request state is cleared after each call except during an upload, which spans
				// several requests.
				if (!base.A)
				{
					xC();
				}
				xI();
				fr();
			}
		}

		// Reset the settings that may have been changed by an executing method.
		protected internal override void fr()
		{
			skipAuthorization = false;
			skipContentType = false;
			rebuildQuery = false;
			base.fr();
		}

		// Parses the error response and throws an exception with its detail.
		protected internal override void VL(WLk response)
		{
			WLk message = new WLk();
			base.Y();
			try
			{
				base.E.i(response.R());
				base.E.xK();
				base.E.m("/json/error/.tag");
				message.P("Server Error [%s]", new object[] { base.J() });
				if (this.F("/json/user_message"))
				{
					message.T(": %s", new object[] { base.J() });
				}
				else if (this.F("/json/error_summary"))
				{
					message.T(": %s", new object[] { base.J() });
					message.TS('.');
				}
			}
			catch (System.Exception)
			{
				// If the error body cannot be parsed, a fixed message takes its place so the
				// exception is still thrown.
				message.J("Unable to parse the response error from the received data.");
			}
			// Token errors get their own code 603 so callers can tell an expired or invalid token
			// from other server errors, which use 600.
			if (message.TF("invalid_access_token") || message.TF("expired_access_token"))
			{
				throw new WIk(603, message.R());
			}
			throw new WIk(600, message.R());
		}

		/// <summary>
		/// <para>Forwards the notification to the parent component.</para>
		/// </summary>
		public override void LK(int code, int level, bool[] flags)
		{
			if (parent != null)
			{
				parent.LK(code, level, flags);
			}
		}

		/// <summary>
		/// <para>Reports a listed entry to the parent component.</para>
		/// </summary>
		public void p(string id, string name, string path, int type, string value1, long size, int access, string value2, string value3, bool deleted)
		{
			if (parent != null)
			{
				parent.p(id, name, path, type, value1, size, access, value2, value3, deleted);
			}
		}

		/// <summary>
		/// <para>Forwards the notification to the parent component.</para>
		/// </summary>
		public void M(string value1, string value2, string value3, string value4, int number1, int number2, string value5)
		{
			if (parent != null)
			{
				parent.M(value1, value2, value3, value4, number1, number2, value5);
			}
		}
	}
}
