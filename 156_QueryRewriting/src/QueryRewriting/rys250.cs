/*
 * Two remote file-system adapters built on shared client base classes, plus a subclass of the
 * second. PathTrackingFileSystem keeps two lists of paths and remote ids, matched by position, and
 * fills them as it goes. It resolves a path by starting at the roots, listing each parent folder
 * and saving every child it sees, so later lookups can skip the network. WebHdfsFileSystem turns
 * WebHDFS operations into requests: it builds the URL with an "op" header, and PrepareUrl moves
 * the extra headers into the query string just before sending. Uploads first ask the server for a
 * data-node location and then send the data there. LegacyWebHdfsFileSystem routes each of its own
 * entry points to one of the base operations.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Path-to-id cache over a drive client, filled lazily by ResolveId. Every public operation
	/// resolves its path through this cache first.
	/// </summary>
	internal sealed class PathTrackingFileSystem : DriveClient
	{
		/// <summary>
		/// client may be null; OnLocalLocationChanged checks for that before forwarding.
		/// </summary>
		public PathTrackingFileSystem(object owner, object context, CloudFileClient client) : base(owner, context)
		{
			this.client = client;
			this.Resolving = false;
		}

		protected internal override void OnLocalLocationChanged(LocalFileInfo info)
		{
			bool flag = this.client != null;
			if (flag)
			{
				this.client.SetLocalFileInfo(info);
			}
		}

		/// <summary>
		/// Rebuilds the cache from the roots for the current list-resources scope. With scope 2 or
		/// 3 and a shared drive id, the drive is loaded and the first entry from GetSharedDrives is
		/// stored under a path built from '/' and that drive's name. Scope 2 also maps the drive id
		/// to "/". For any scope other than 2, the "root" resource is fetched and its id is mapped
		/// to "/". So with scope 3 the cache can hold both the named drive path and the root.
		/// </summary>
		private void InitializeRoots()
		{
			this.ids.t();
			this.paths.t();
			int scope = this.GetListResourcesScope();
			FileResource root = new FileResource();
			bool flag = scope == 2 || scope == 3;
			if (flag)
			{
				string driveId = this.SY();
				flag = base.W(driveId) > 0;
				if (flag)
				{
					this.LoadSharedDrive(driveId);
					ObjectList2 drives = this.GetSharedDrives();
					int count = drives.Count;
					// Only the first shared-drive entry is used, even when more are returned.
					flag = count > 0;
					if (flag)
					{
						string driveName = ((SharedDriveEntry)drives[0]).Y();
						TextBuilder2 drivePath = new TextBuilder2();
						this.ids.F(driveId);
						drivePath.t('/');
						drivePath.R(driveName);
						this.paths.F(drivePath.b());
					}
				}
				flag = scope == 2;
				if (flag)
				{
					this.ids.F(driveId);
					this.paths.F("/");
				}
			}
			flag = scope != 2;
			if (flag)
			{
				this.b("root", "id", root);
				this.ids.F(root.X());
				this.paths.F("/");
			}
		}

		/// <summary>
		/// Adds the pair only when paths.q reports no entry for the path, so a path is never cached
		/// twice. The paths-then-ids order is what keeps positions in both lists matched, and
		/// LookupId and RemovePath depend on that.
		/// </summary>
		private void AddPath(string path, string id)
		{
			bool flag = this.paths.q(path) < 0;
			if (flag)
			{
				this.paths.F(path);
				this.ids.F(id);
			}
		}

		/// <summary>
		/// In recursive mode, every cached path for which yJ(path) holds is removed from both lists
		/// at the same index. Otherwise only the exact entry, if any, is removed.
		/// </summary>
		private void RemovePath(string path, bool recursive)
		{
			bool flag = recursive;
			if (flag)
			{
				TextBuilder2 current = new TextBuilder2();
				int i;
				for (i = 0; i < this.paths.X(); i++)
				{
					current.V(this.paths.c(i));
					flag = current.yJ(path);
					if (flag)
					{
						this.paths.R(i);
						this.ids.R(i);
						// Removing at i moves the next entry into slot i, so stepping back makes
						// sure it is still checked.
						i--;
					}
				}
			}
			else
			{
				int index = this.paths.q(path);
				flag = index > -1;
				if (flag)
				{
					this.paths.R(index);
					this.ids.R(index);
				}
			}
		}

		/// <summary>
		/// An empty path is treated as "/". On a miss, id is left untouched, so callers pass in a
		/// new builder.
		/// </summary>
		private void LookupId(string path, TextBuilder2 id)
		{
			bool flag = base.W(path) == 0;
			if (flag)
			{
				path = "/";
			}
			int index = this.paths.q(path);
			flag = index > -1;
			if (flag)
			{
				id.V(this.ids.c(index));
			}
		}

		private void ResolveId(string path, TextBuilder2 id, bool refresh)
		{
			this.ResolveId(path, id, refresh, false);
		}

		/// <summary>
		/// Resolves recursively. If nothing is cached yet, or refresh is set, the roots are
		/// rebuilt. On a cache miss the path is split, and the parent is resolved into the same id
		/// builder, which may list and cache folders higher up. The parent's children are then
		/// listed page by page, and every child is cached under parent plus '/' plus its name until
		/// one matches path. skipSearch turns off this listing step. If no child matches,
		/// PgpException 604 is thrown.
		/// </summary>
		private void ResolveId(string path, TextBuilder2 id, bool refresh, bool skipSearch)
		{
			bool flag = refresh || this.paths.X() == 0;
			if (flag)
			{
				try
				{
					this.InitializeRoots();
				}
				finally
				{
				}
			}
			this.LookupId(path, id);
			flag = id.S() == 0;
			if (flag)
			{
				TextBuilder2 parent = new TextBuilder2();
				TextBuilder2 name = new TextBuilder2();
				TextBuilder2 childPath = new TextBuilder2();
				TransferCore.SplitPath(path, parent, name, false);
				this.ResolveId(parent.b(), id, false);
				flag = id.S() > 0 && !skipSearch;
				if (flag)
				{
					TextBuilder2 query = new TextBuilder2();
					// The query is set as the "q" parameter before each listing, and the results
					// are read back through GetRevisions.
					this.GetFiles().Clear();
					query.t('\'');
					query.R(id.b());
					query.R("' in parents and trashed=false");
					this.W("q", query.b());
					bool found = false;
					do
					{
						try
						{
							this.ListFolderFiles();
						}
						finally
						{
						}
						for (int i = 0; i < this.GetRevisions().Count; i++)
						{
							FileResource file = (FileResource)this.GetRevisions()[i];
							childPath.V(parent.b());
							childPath.t('/');
							childPath.R(file.ut());
							// Children that do not match are cached as well, so a later lookup of
							// a sibling needs no listing.
							this.AddPath(childPath.b(), file.X());
							flag = childPath.yR(path);
							if (flag)
							{
								id.V(file.X());
								found = true;
								break;
							}
						}
						// Paging goes on while base.W(SS()) is positive and the target has not
						// been found.
						flag = base.W(this.SS()) > 0 && !found;
					}
					while (flag);
					flag = !found;
					if (flag)
					{
						// id is reset before throwing, so callers that catch the exception do not
						// see the parent's id left in it.
						id.c();
						TextBuilder2 message = new TextBuilder2();
						message.V("File not found: ");
						message.R(path);
						throw new PgpException(604, message.b());
					}
				}
			}
		}

		/// <summary>
		/// Scope 2 always gives true. With scope 3 and a shared drive id, the first segment of
		/// path, prefixed with '/', is looked up in the cache and compared with the drive id. Every
		/// other case gives false.
		/// </summary>
		private bool IsSharedDriveRoot(string path)
		{
			bool flag = false;
			int scope = this.GetListResourcesScope();
			flag = (scope == 2);
			bool result;
			if (flag)
			{
				flag = true;
				result = flag;
			}
			else
			{
				flag = (scope == 3);
				if (flag)
				{
					string driveId = this.SY();
					flag = base.W(driveId) > 0;
					if (flag)
					{
						TextBuilder2 first = new TextBuilder2();
						TextBuilder2 second = new TextBuilder2();
						TransferCore.SplitPath(path, first, second, true);
						second.c();
						second.t('/');
						second.R(first.b());
						first.V(second.b());
						second.c();
						this.LookupId(first.b(), second);
						flag = second.yR(driveId);
						if (flag)
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
					else
					{
						result = flag;
					}
				}
				else
				{
					result = flag;
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves without forcing a refresh and passes recursive on as skipSearch. Shared-drive
		/// roots go to Sm and other entries go to DeleteRevision. The cache entries are removed
		/// only after the remote call returns, so a failing call leaves the cache as it was.
		/// </summary>
		private void DeleteEntry(string path, bool recursive)
		{
			TextBuilder2 id = new TextBuilder2();
			this.ResolveId(path, id, false, recursive);
			bool flag = id.S() > 0;
			if (flag)
			{
				bool isDriveRoot = this.IsSharedDriveRoot(path);
				flag = isDriveRoot;
				if (flag)
				{
					this.Sm(id.b());
				}
				else
				{
					this.DeleteRevision(id.b());
				}
				this.RemovePath(path, recursive);
			}
		}

		/// <summary>
		/// Runs the non-recursive DeleteEntry on the path.
		/// </summary>
		public void Track(string path)
		{
			this.DeleteEntry(path, false);
		}

		/// <summary>
		/// Resolves the path, then passes its id to c together with an empty string. A path that
		/// cannot be found throws 604 from ResolveId.
		/// </summary>
		public void RemoveEntry(string path)
		{
			TextBuilder2 id = new TextBuilder2();
			this.ResolveId(path, id, false);
			bool flag = id.S() > 0;
			if (flag)
			{
				this.c(id.b(), "");
			}
		}

		/// <summary>
		/// Only PgpException, such as the 604 from ResolveId, is swallowed and counts as not
		/// existing. Any other exception propagates.
		/// </summary>
		public bool Exists(string path)
		{
			TextBuilder2 id = new TextBuilder2();
			try
			{
				this.ResolveId(path, id, false);
			}
			catch (PgpException)
			{
			}
			return id.S() > 0;
		}

		/// <summary>
		/// Resolving is true only while the path resolves, and the finally block clears it even
		/// when resolution throws. The folder's children are then listed across all pages, but
		/// unlike in ResolveId they are not added to the cache.
		/// </summary>
		public void SearchFolder(string path)
		{
			TextBuilder2 id = new TextBuilder2();
			try
			{
				this.Resolving = true;
				this.ResolveId(path, id, false);
			}
			finally
			{
				this.Resolving = false;
			}
			bool flag = id.S() > 0;
			if (flag)
			{
				TextBuilder2 query = new TextBuilder2();
				this.GetFiles().Clear();
				query.t('\'');
				query.R(id.b());
				query.R("' in parents and trashed=false");
				this.W("q", query.b());
				do
				{
					this.ListFolderFiles();
					flag = base.W(this.SS()) > 0;
				}
				while (flag);
			}
		}

		/// <summary>
		/// The new folder is fetched again with fields "*", and it is cached under the name the
		/// server returned rather than the name argument.
		/// </summary>
		public void CreateFolder(string path, string name)
		{
			TextBuilder2 id = new TextBuilder2();
			this.ResolveId(path, id, false);
			bool flag = id.S() > 0;
			if (flag)
			{
				FileResource folder = new FileResource();
				TextBuilder2 childPath = new TextBuilder2();
				string newId = base.CreateFolder(name, id.b());
				this.b(newId, "*", folder);
				childPath.V(path);
				childPath.t('/');
				childPath.R(folder.ut());
				this.AddPath(childPath.b(), folder.X());
			}
		}

		public void AddRecursive(string path)
		{
			this.DeleteEntry(path, true);
		}

		/// <summary>
		/// Renames the entry: it fetches the resource, sets the new name, places it alone in the
		/// revisions list and calls Sg. The old path is then dropped from the cache and the entry
		/// is cached again under the same parent with the name the server returned.
		/// </summary>
		public void SetPathTarget(string path, string newName)
		{
			TextBuilder2 id = new TextBuilder2();
			this.ResolveId(path, id, false);
			bool flag = id.S() > 0;
			if (flag)
			{
				FileResource file = new FileResource();
				TextBuilder2 parent = new TextBuilder2();
				TextBuilder2 name = new TextBuilder2();
				this.b(id.b(), "*", file);
				file.O(newName);
				this.GetRevisions().Clear();
				this.GetRevisions().Add(file);
				this.Sg(file.X());
				this.RemovePath(path, false);
				TransferCore.SplitPath(path, parent, name, false);
				parent.t('/');
				parent.R(file.ut());
				this.AddPath(parent.b(), file.X());
			}
		}

		/// <summary>
		/// Transfer mode and fragment size are set before the destination resolves. The parent
		/// resource is the only item in GetRevisions while k uploads localFile, and the list is
		/// cleared again afterwards. The new file is then fetched and cached under path plus its
		/// server-side name.
		/// </summary>
		public void Upload(string path, string localFile)
		{
			TextBuilder2 id = new TextBuilder2();
			this.SetTransferring(true);
			this.SetFragmentSize(5242880);
			this.ResolveId(path, id, false);
			bool flag = id.S() > 0;
			if (flag)
			{
				FileResource parent = new FileResource();
				FileResource uploaded = new FileResource();
				TextBuilder2 childPath = new TextBuilder2();
				this.GetRevisions().Clear();
				parent.V(id.b());
				this.GetRevisions().Add(parent);
				string newId = this.k(localFile, "");
				this.GetRevisions().Clear();
				this.b(newId, "*", uploaded);
				childPath.V(path);
				childPath.t('/');
				childPath.R(uploaded.ut());
				this.AddPath(childPath.b(), uploaded.X());
			}
		}

		/// <summary>
		/// Copies the resolved file into the folder part of target, using the name part as the new
		/// name. A folder part without a leading "/" gets one through the "/%s" format. The copy is
		/// cached under target only when CopyFile returns a non-empty id.
		/// </summary>
		public void CreateSymlink(string path, string target)
		{
			TextBuilder2 id = new TextBuilder2();
			TextBuilder2 parentId = new TextBuilder2();
			this.ResolveId(path, id, false);
			bool flag = id.S() > 0;
			if (flag)
			{
				TextBuilder2 parent = new TextBuilder2();
				TextBuilder2 name = new TextBuilder2();
				TransferCore.SplitPath(target, parent, name, false);
				flag = !parent.b().StartsWith("/", StringComparison.Ordinal);
				if (flag)
				{
					parent.Y("/%s", new object[]
					{
						parent.b()
					});
				}
				this.ResolveId(parent.b(), parentId, false);
				string newId = this.CopyFile(id.b(), name.b(), parentId.b());
				flag = base.W(newId) > 0;
				if (flag)
				{
					this.AddPath(target, newId);
				}
			}
		}

		/// <summary>
		/// Gets local-location updates forwarded through OnLocalLocationChanged, when it is set.
		/// </summary>
		private CloudFileClient client;

		/// <summary>
		/// Public flag that is set only while SearchFolder resolves its path.
		/// </summary>
		public bool Resolving;

		/// <summary>
		/// Remote ids, stored at the same positions as their paths in the paths list.
		/// </summary>
		private StringList3 ids = new StringList3();

		private StringList3 paths = new StringList3();
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// WebHDFS client. Each operation builds a URL under basePath with an "op" header, sends it and
	/// reads the JSON reply through the base class.
	/// </summary>
	internal class WebHdfsFileSystem : BoxClientBase, IJournalFlusher, IBoxRequestHandler, IStreamWriter2
	{
		/// <summary>
		/// If the owner implements IJournalFlusher, the parsed listing records are forwarded to it.
		/// Otherwise FlushRecords does nothing.
		/// </summary>
		public WebHdfsFileSystem(object owner, object context) : base(owner, context)
		{
			bool flag = owner is IJournalFlusher;
			if (flag)
			{
				this.journalFlusher = (IJournalFlusher)owner;
			}
			this.ResetFields();
		}

		/// <summary>
		/// Sets the defaults: auth mechanism 0 with RR(3), the same mapping ApplyAuthMechanism uses
		/// for 0; downloadLength -1, so no length is sent; recursive deletes on.
		/// </summary>
		private void ResetFields()
		{
			this.dataNodeRequest = false;
			this.authMechanism = 0;
			this.downloadLength = -1L;
			this.recursiveDelete = true;
			this.RR(3);
			this.permission.c();
			this.requestContext.D();
			this.excludedHost.c();
			this.allowedHost.c();
			this.basePath.c();
			this.userName.c();
			this.dataBuffer.Y();
			this.queryParams.Clear();
			this.fileStatuses.Clear();
		}

		/// <summary>
		/// A value equal to the stored one is ignored. A new value is stored and the auth settings
		/// are applied again.
		/// </summary>
		public void AddExcludedHost(string value)
		{
			bool flag = !this.excludedHost.yR(value);
			if (flag)
			{
				this.excludedHost.V(value);
				this.ApplyAuthMechanism();
			}
		}

		public override int GetAuthMechanism()
		{
			return this.authMechanism;
		}

		/// <summary>
		/// Values outside 0 to 5 throw 202. The settings are applied again only when the value
		/// changes.
		/// </summary>
		public void SetAuthMechanism(int value)
		{
			bool flag = value < 0 || value > 5;
			if (flag)
			{
				throw new PgpException(202, "AuthMechanism must be set to 0, 1, 2, 3, 4, or 5.");
			}
			flag = this.authMechanism != value;
			if (flag)
			{
				this.authMechanism = value;
				this.ApplyAuthMechanism();
			}
		}

		public void AddAllowedHost(string value)
		{
			bool flag = !this.allowedHost.yR(value);
			if (flag)
			{
				this.allowedHost.V(value);
				this.ApplyAuthMechanism();
			}
		}

		public ObjectList2 GetFileStatuses()
		{
			return this.fileStatuses;
		}

		/// <summary>
		/// Every request URL starts from this base. An empty value is stored as it is, and the
		/// trailing "/" and "/webhdfs/v1" checks run only on a non-empty value.
		/// </summary>
		public void NormalizeBasePath(string value)
		{
			this.basePath.V(value);
			bool flag = this.basePath.S() > 0;
			if (flag)
			{
				flag = this.basePath.yc("/");
				if (flag)
				{
					this.basePath.X(0, this.basePath.S() - 1);
				}
				flag = !this.basePath.yt("/webhdfs/v1");
				if (flag)
				{
					this.basePath.R("/webhdfs/v1");
				}
			}
		}

		public void AddUserName(string value)
		{
			bool flag = !this.userName.yR(value);
			if (flag)
			{
				this.userName.V(value);
				this.ApplyAuthMechanism();
			}
		}

		/// <summary>
		/// The base restart runs first, so this class's defaults, including RR(3), are applied
		/// last.
		/// </summary>
		public override void Restart()
		{
			base.Restart();
			this.ResetFields();
		}

		/// <summary>
		/// Handles three options, and every other one goes to the base. When option.k() holds, the
		/// current value is returned; otherwise the option's value is stored and "" is returned.
		/// HomeDir is only handled on that read path, where it sends a GETHOMEDIRECTORY request.
		/// </summary>
		protected internal override string ApplyOption(ConfigReader option)
		{
			bool flag = option.U("CreatePermission");
			string result;
			if (flag)
			{
				flag = option.k();
				if (flag)
				{
					result = this.permission.b();
				}
				else
				{
					this.permission.V(option.J());
					result = "";
				}
			}
			else
			{
				flag = (option.U("HomeDir") && option.k());
				if (flag)
				{
					this.LoadHomeDirectory(this.PendingBuffer);
					result = this.PendingBuffer.b();
				}
				else
				{
					flag = option.U("RecursiveDelete");
					if (flag)
					{
						flag = option.k();
						if (flag)
						{
							result = (this.recursiveDelete ? "True" : "False");
						}
						else
						{
							this.recursiveDelete = option.X();
							result = "";
						}
					}
					else
					{
						result = base.ApplyOption(option);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the DELETE op, with the recursive flag taken from the RecursiveDelete option.
		/// </summary>
		public void DeleteFile(string path)
		{
			this.ValidateNotEmpty(path, "Path must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			this.BuildRequestUrl("DELETE", path, url);
			this.AddExtraHeader("recursive", this.recursiveDelete ? "true" : "false");
			this.SendMessage(url.b(), 6, "");
		}

		/// <summary>
		/// Type 1 is what ReadFileStatus stores for "DIRECTORY", so folders are rejected with 607
		/// before any data is requested.
		/// </summary>
		public void DownloadFile(string path)
		{
			this.ValidateNotEmpty(path, "FilePath must be specified when calling this method.", true);
			FileStatus status = new FileStatus();
			this.LookupFileStatus(path, status);
			bool flag = status.Z() == 1;
			if (flag)
			{
				throw new PgpException(607, "The specified resource is a folder and cannot be downloaded");
			}
			this.DownloadData(path);
		}

		/// <summary>
		/// The cached list is cleared only after the request succeeds, so a failed listing keeps
		/// the earlier results.
		/// </summary>
		public void ListStatus(string path)
		{
			TextBuilder2 url = new TextBuilder2();
			this.BuildRequestUrl("LISTSTATUS", path, url);
			this.SendMessage(url.b(), 1, "");
			this.fileStatuses.Clear();
			this.ParseListStatus(path);
		}

		/// <summary>
		/// Sends MKDIRS with the normalized path and the permission header, if one was configured.
		/// A "false" reply throws 600. Returns the normalized path.
		/// </summary>
		public string CreateDirectory(string path)
		{
			this.ValidateNotEmpty(path, "NewDirPath must be specified when calling this method.", true);
			this.NormalizePath(path, this.PendingBuffer);
			TextBuilder2 url = new TextBuilder2();
			this.BuildRequestUrl("MKDIRS", this.PendingBuffer.b(), url);
			this.AddOptionalHeader("permission", this.permission.b());
			this.SendMessage(url.b(), 5, "");
			this.CheckBooleanResult();
			return this.PendingBuffer.b();
		}

		/// <summary>
		/// Sends RENAME with toPath as the destination header. A "false" reply throws 600.
		/// </summary>
		public void RenameFile(string fromPath, string toPath)
		{
			this.ValidateNotEmpty(fromPath, "FromPath must be specified when calling this method.", true);
			this.ValidateNotEmpty(toPath, "ToPath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			this.BuildRequestUrl("RENAME", fromPath, url);
			this.AddExtraHeader("destination", toPath);
			this.SendMessage(url.b(), 5, "");
			this.CheckBooleanResult();
		}

		/// <summary>
		/// Creates the file without appending and with encryption allowed, then returns the
		/// normalized path.
		/// </summary>
		public string CreateFile(string path)
		{
			this.ValidateNotEmpty(path, "NewFilePath must be specified when calling this method.", true);
			this.NormalizePath(path, this.PendingBuffer);
			this.UploadData(this.PendingBuffer.b(), false, true);
			return this.PendingBuffer.b();
		}

		/// <summary>
		/// The URL is made from basePath, a '/' when base.I reports that path does not start with
		/// one, and the path passed through Rg, followed by the "%2F" to "/" call. The op is added
		/// as an extra header, which PrepareUrl turns into a query parameter.
		/// </summary>
		private void BuildRequestUrl(string operation, string path, TextBuilder2 url)
		{
			TextBuilder2 encodedPath = new TextBuilder2();
			encodedPath.V(path);
			url.V(this.basePath.b());
			bool flag = base.I("/", path, 1) != 0;
			if (flag)
			{
				url.t('/');
			}
			url.Rg(encodedPath.b());
			url.A("%2F", "/");
			this.AddExtraHeader("op", operation);
		}

		/// <summary>
		/// result is reset first, so a reused buffer such as PendingBuffer never keeps earlier
		/// text. The trailing-"/" check runs only when more than one character is present, so "/"
		/// stays as it is.
		/// </summary>
		private void NormalizePath(string path, TextBuilder2 result)
		{
			result.c();
			bool flag = base.I("/", path, 1) != 0;
			if (flag)
			{
				result.t('/');
			}
			result.R(path);
			flag = (result.S() > 1 && result.yc("/"));
			if (flag)
			{
				result.X(0, result.S() - 1);
			}
		}

		/// <summary>
		/// offset is sent only when StartByte is positive, and length only when downloadLength is
		/// not -1. CleanupTransfer always runs, but CompleteDownload is reached only when the
		/// request did not throw.
		/// </summary>
		private void DownloadData(string path)
		{
			try
			{
				TextBuilder2 url = new TextBuilder2();
				this.BuildRequestUrl("OPEN", path, url);
				this.PrepareResume(true);
				bool flag = this.StartByte > 0L;
				if (flag)
				{
					this.AddExtraLongHeader("offset", this.StartByte);
				}
				flag = (this.downloadLength > -1L);
				if (flag)
				{
					this.AddExtraLongHeader("length", this.downloadLength);
				}
				this.StartTransfer(true);
				this.Ri(1);
				this.DispatchMessage(url.b(), 1, "", false);
			}
			finally
			{
				this.CleanupTransfer();
			}
			this.CompleteDownload(this.dataBuffer, true);
		}

		/// <summary>
		/// Linear search of the last listing. Returns null when nothing matches.
		/// </summary>
		private FileStatus FindFileStatus(string name)
		{
			for (int i = 0; i < this.fileStatuses.Count; i++)
			{
				FileStatus status = (FileStatus)this.fileStatuses[i];
				bool flag = this.D(name, status.G()) == 0;
				if (flag)
				{
					return status;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses a copy of the cached status when there is one. Otherwise it sends a GETFILESTATUS
		/// request.
		/// </summary>
		private void LookupFileStatus(string path, FileStatus status)
		{
			FileStatus cached = this.FindFileStatus(path);
			bool flag = cached != null;
			if (flag)
			{
				status.J(cached);
			}
			else
			{
				this.ParseFileStatus(path, status);
			}
		}

		private void LoadHomeDirectory(TextBuilder2 result)
		{
			TextBuilder2 url = new TextBuilder2();
			this.BuildRequestUrl("GETHOMEDIRECTORY", "", url);
			this.SendMessage(url.b(), 1, "");
			base.D("/json/Path");
			result.V(this.D());
		}

		/// <summary>
		/// Fills status from the GETFILESTATUS reply, then stores the normalized path and, when
		/// more than "/" is present, the part after the '/' found by yV.
		/// </summary>
		protected internal void ParseFileStatus(string path, FileStatus status)
		{
			TextBuilder2 normalized = new TextBuilder2();
			TextBuilder2 url = new TextBuilder2();
			this.NormalizePath(path, normalized);
			this.BuildRequestUrl("GETFILESTATUS", normalized.b(), url);
			this.SendMessage(url.b(), 1, "");
			this.ReadFileStatus("/json/FileStatus", status);
			status.H(normalized.b());
			int index = -1;
			bool flag = normalized.S() > 1 && (index = normalized.yV('/')) > -1;
			if (flag)
			{
				normalized.Z(index + 1);
				status.E(normalized.b());
			}
		}

		/// <summary>
		/// Each entry gets the listed directory, made to start and end with '/', and is both cached
		/// and forwarded through FlushRecords. JSON array indices start at 1, so entries are read
		/// as "[1]" through "[count]".
		/// </summary>
		private void ParseListStatus(string path)
		{
			TextBuilder2 directory = new TextBuilder2();
			bool flag = base.I("/", path, 1) != 0;
			if (flag)
			{
				directory.t('/');
			}
			directory.R(path);
			flag = !directory.yc("/");
			if (flag)
			{
				directory.t('/');
			}
			TextBuilder2 entryPath = new TextBuilder2();
			base.D("/json/FileStatuses/FileStatus");
			int count = this.E();
			for (int i = 1; i <= count; i++)
			{
				FileStatus status = new FileStatus();
				entryPath.Y("/json/FileStatuses/FileStatus/[%d]", new object[]
				{
					i
				});
				this.ReadFileStatus(entryPath.b(), status);
				status.W(directory.b());
				this.fileStatuses.Add(status);
				this.FlushRecords(status.F(), status.G(), status.Z(), status.I(), status.t(), status.b(), status.V(), status.D(), status.H(), status.l());
			}
		}

		/// <summary>
		/// Each field is copied only if its element is present, so fields that are missing keep
		/// what status already had. The type maps "DIRECTORY" to 1, "SYMLINK" to 2 and anything
		/// else to 0.
		/// </summary>
		private void ReadFileStatus(string elementPath, FileStatus status)
		{
			bool flag = this.J(elementPath, "/accessTime");
			if (flag)
			{
				status.U(this.Z());
			}
			flag = this.J(elementPath, "/blockSize");
			if (flag)
			{
				status.N(this.Z());
			}
			flag = this.J(elementPath, "/childrenNum");
			if (flag)
			{
				status.m(this.Z());
			}
			flag = this.J(elementPath, "/group");
			if (flag)
			{
				status.I(this.D());
			}
			flag = this.J(elementPath, "/modificationTime");
			if (flag)
			{
				status.b(this.Z());
			}
			flag = this.J(elementPath, "/pathSuffix");
			if (flag)
			{
				TextBuilder2 suffix = new TextBuilder2();
				suffix.V(this.D());
				status.E(suffix.b());
			}
			flag = this.J(elementPath, "/owner");
			if (flag)
			{
				status.G(this.D());
			}
			flag = this.J(elementPath, "/permission");
			if (flag)
			{
				status.t(this.D());
			}
			flag = this.J(elementPath, "/replication");
			if (flag)
			{
				status.q(this.O());
			}
			flag = this.J(elementPath, "/length");
			if (flag)
			{
				status.D(this.Z());
			}
			flag = this.J(elementPath, "/symlink");
			if (flag)
			{
				status.S(this.D());
			}
			flag = this.J(elementPath, "/type");
			if (flag)
			{
				flag = (this.I("DIRECTORY", this.D()) == 0);
				if (flag)
				{
					status.l(1);
				}
				else
				{
					flag = (this.I("SYMLINK", this.D()) == 0);
					if (flag)
					{
						status.l(2);
					}
					else
					{
						status.l(0);
					}
				}
			}
		}

		/// <summary>
		/// The method code is 5 for CREATE, 1 for OPEN and 2 for anything else, such as APPEND.
		/// noredirect=true asks the server to put the data-node address in the JSON body, and a
		/// missing or empty "/json/Location" throws 600. UploadData then sends the data to whatever
		/// url holds after this call.
		/// </summary>
		protected internal void ResolveRedirect(string path, string operation, TextBuilder2 url)
		{
			int method = 2;
			bool flag = this.D(operation, "CREATE") == 0;
			if (flag)
			{
				method = 5;
			}
			else
			{
				flag = (this.D(operation, "OPEN") == 0);
				if (flag)
				{
					method = 1;
				}
			}
			this.BuildRequestUrl(operation, path, url);
			flag = (this.D(operation, "CREATE") == 0);
			if (flag)
			{
				this.AddExtraHeader("overwrite", this.Overwrite ? "true" : "false");
				this.AddOptionalHeader("permission", this.permission.b());
			}
			this.AddExtraHeader("noredirect", "true");
			this.SendMessage(url.b(), method, "");
			flag = (!this.I("/json/Location", url) || url.S() == 0);
			if (flag)
			{
				throw new PgpException(600, "Server didn't redirect to a data node.");
			}
		}

		/// <summary>
		/// Encryption applies only when allowTransform is set, there is data or an upload stream,
		/// and encryption is enabled. In that case the data goes through a temp file, whose length
		/// becomes the progress total. dataNodeRequest makes PrepareUrl send the redirect URL
		/// without adding query parameters. The finally block ends progress, deletes the temp file
		/// and resets state even when the request fails.
		/// </summary>
		private void UploadData(string path, bool append, bool allowTransform)
		{
			this.CheckLocalFileReadable();
			TextBuilder2 tempFile = new TextBuilder2();
			bool usedTempFile = false;
			long length = this.GetRemainingLength(this.dataBuffer);
			bool flag = allowTransform && !(length <= 0L && this.UploadStream == null) && this.IsEncryptionEnabled();
			if (flag)
			{
				this.ReadTempFile(tempFile);
				this.TransformFile(tempFile.b(), true, this.dataBuffer, this.UploadStream);
				usedTempFile = true;
				length = this.GetLocalFileLength(tempFile.b());
			}
			try
			{
				this.SuppressLog = true;
				TextBuilder2 url = new TextBuilder2();
				this.ClearLogs();
				this.ResolveRedirect(path, append ? "APPEND" : "CREATE", url);
				bool hasSource = this.OpenUploadSource(tempFile.b());
				int method = append ? 2 : 5;
				this.dataNodeRequest = true;
				this.BeginProgress(length);
				flag = hasSource;
				if (flag)
				{
					this.SendRequest(url.b(), method, this.dataBuffer.c(), this.dataBuffer.J(), true);
				}
				else
				{
					this.SendMessage(url.b(), method, "");
				}
			}
			finally
			{
				this.SuppressLog = false;
				this.EndProgress();
				flag = usedTempFile;
				if (flag)
				{
					this.DeleteLocalFile(tempFile.b());
				}
				this.ResetState();
			}
		}

		/// <summary>
		/// Throws 600 when the "/json/boolean" reply is false.
		/// </summary>
		private void CheckBooleanResult()
		{
			base.D("/json/boolean");
			bool flag = !this.b();
			if (flag)
			{
				throw new PgpException(600, "The operation failed for an unspecified reason (the server returned 'false')");
			}
		}

		/// <summary>
		/// Mechanisms 0 and 1 use RR(3). Mechanism 5 uses RR(6) with the excluded host. Mechanisms
		/// 2, 3 and 4 use RR(0), RR(4) and RR(5), and then also pass on the user name and the
		/// allowed host.
		/// </summary>
		private void ApplyAuthMechanism()
		{
			bool flag = this.authMechanism == 0 || this.authMechanism == 1;
			if (flag)
			{
				this.RR(3);
			}
			else
			{
				flag = (this.authMechanism == 5);
				if (flag)
				{
					this.RR(6);
					this.dny(this.excludedHost.b());
				}
				else
				{
					flag = (this.authMechanism == 2);
					if (flag)
					{
						this.RR(0);
					}
					else
					{
						flag = (this.authMechanism == 3);
						if (flag)
						{
							this.RR(4);
						}
						else
						{
							flag = (this.authMechanism == 4);
							if (flag)
							{
								this.RR(5);
							}
							else
							{
								throw new PgpException(202, "Unknown AuthMechanism.");
							}
						}
					}
					this.dnP(this.userName.b());
					this.dno(this.allowedHost.b());
				}
			}
		}

		/// <summary>
		/// When skipExisting is set, names already in ExtraHeaders are skipped. The only call shown
		/// passes false.
		/// </summary>
		private void AddQueryParams(bool skipExisting)
		{
			for (int i = 0; i < this.queryParams.Count; i++)
			{
				NameValuePair param = (NameValuePair)this.queryParams[i];
				bool flag = skipExisting && this.ContainsHeader(this.ExtraHeaders, param.D());
				if (!flag)
				{
					this.AddExtraHeader(param.D(), param.I());
				}
			}
		}

		/// <summary>
		/// Data-node requests get no extra processing beyond E(). Other requests gain user.name
		/// when mechanism 1 has a user name, and then the queued parameters. Any query string in
		/// the URL is split on "&amp;" and moved into ExtraHeaders. A part without a usable '=' is
		/// given an empty value, and a part with '=' at position 0 is dropped. All headers are then
		/// written back in order, for example op=LISTSTATUS and user.name=u1 become
		/// "?op=LISTSTATUS&amp;user.name=u1".
		/// </summary>
		private void PrepareUrl(string url, TextBuilder2 result)
		{
			result.V(url);
			result.E();
			bool flag = this.dataNodeRequest;
			if (!flag)
			{
				flag = (this.authMechanism == 1 && this.userName.S() > 0);
				if (flag)
				{
					this.AddExtraHeader("user.name", this.userName.b());
				}
				this.AddQueryParams(false);
				int queryStart = result.yX('?');
				flag = (queryStart > -1);
				if (flag)
				{
					StringList3 parts = new StringList3();
					this.ReadLinesInto(result.RU(queryStart + 1), "&", parts);
					result.X(0, queryStart);
					TextBuilder2 name = new TextBuilder2();
					TextBuilder2 value = new TextBuilder2();
					for (int i = 0; i < parts.X(); i++)
					{
						name.V(parts.c(i));
						int separator = name.yX('=');
						flag = (separator < 0 || separator >= name.S() - 1);
						if (flag)
						{
							value.c();
						}
						else
						{
							flag = (separator > 0);
							if (!flag)
							{
								continue;
							}
							value.V(name.RU(separator + 1));
							name.X(0, separator);
						}
						this.AddExtraHeader(name.b(), value.b());
					}
				}
				for (int j = 0; j < this.ExtraHeaders.Count; j++)
				{
					NameValuePair param = (NameValuePair)this.ExtraHeaders[j];
					result.t((j > 0) ? '&' : '?');
					result.Rg(param.D());
					result.t('=');
					result.Rg(param.I());
				}
			}
		}

		/// <summary>
		/// A negative length means the whole array is sent. The finally block logs every request
		/// and calls ResetState, which clears dataNodeRequest after each send.
		/// </summary>
		protected internal override void SendRequest(string url, int method, byte[] data, int length, bool flag1)
		{
			bool flag = length < 0;
			if (flag)
			{
				length = data.Length;
			}
			TextBuilder2 requestUrl = new TextBuilder2();
			try
			{
				this.PrepareUrl(url, requestUrl);
				this.dji(StringHelper2.Hi(requestUrl.b()) ? "EncodeURL=FALSE" : "EncodeURL=TRUE");
				this.Nd(requestUrl.b());
				this.A(data, 0, length);
				this.ExecuteRequest(method, flag1);
			}
			finally
			{
				flag = this.SuppressLog;
				if (!flag)
				{
					this.ClearLogs();
				}
				this.LogTransaction();
				this.ResetState();
			}
		}

		/// <summary>
		/// dataNodeRequest must be false again before the next request, or PrepareUrl would skip
		/// building its query string.
		/// </summary>
		protected internal override void ResetState()
		{
			this.dataNodeRequest = false;
			this.Ri(0);
			base.ResetState();
		}

		/// <summary>
		/// Reads the RemoteException type and message from the JSON reply. Messages containing
		/// SecurityException or AccessControlException throw 603, and all others throw 600. If the
		/// reply cannot be parsed, a fixed message is used.
		/// </summary>
		protected internal override void HandleErrorResponse(TextBuilder2 response)
		{
			TextBuilder2 message = new TextBuilder2();
			this.l();
			try
			{
				this.C.I(response.b());
				this.C.Tm();
				this.C.O("/json/RemoteException/exception");
				message.Y("Server Error [%s]", new object[]
				{
					this.D()
				});
				bool flag = this.k("/json/RemoteException/message");
				if (flag)
				{
					message.R(": ");
					message.R(this.D());
				}
			}
			catch (Exception)
			{
				message.V("Unable to parse the response error from the received data.");
			}
			bool flag2 = message.yt("SecurityException") || message.yt("AccessControlException");
			if (flag2)
			{
				throw new PgpException(603, message.b());
			}
			throw new PgpException(600, message.b());
		}

		/// <summary>
		/// Does nothing when the owner is not an IJournalFlusher.
		/// </summary>
		public void FlushRecords(string directory, string name, int fileType, long accessTime, long blockSize, long modificationTime, string owner, string group, string permission, int replication)
		{
			bool flag = this.journalFlusher != null;
			if (flag)
			{
				this.journalFlusher.FlushRecords(directory, name, fileType, accessTime, blockSize, modificationTime, owner, group, permission, replication);
			}
		}

		/// <summary>
		/// A value from 0 to 5. SetAuthMechanism enforces the range, and ApplyAuthMechanism maps
		/// the value to the RR setting.
		/// </summary>
		private int authMechanism;

		/// <summary>
		/// -1 means no length parameter is sent with OPEN.
		/// </summary>
		private long downloadLength;

		private bool recursiveDelete;

		/// <summary>
		/// Set only during an upload's data-node send, and cleared by ResetState.
		/// </summary>
		private bool dataNodeRequest;

		private RequestContext2 requestContext = new RequestContext2();

		/// <summary>
		/// Parameters added to every request that is not a data-node request. Only ResetFields
		/// changes it in the code shown.
		/// </summary>
		private ObjectList2 queryParams = new ObjectList2();

		/// <summary>
		/// Holds the results of the last ListStatus call, or the single status cached by the
		/// subclass, and FindFileStatus searches it.
		/// </summary>
		private ObjectList2 fileStatuses = new ObjectList2();

		private TextBuilder2 permission = new TextBuilder2();

		private TextBuilder2 excludedHost = new TextBuilder2();

		private TextBuilder2 allowedHost = new TextBuilder2();

		private TextBuilder2 basePath = new TextBuilder2();

		private TextBuilder2 userName = new TextBuilder2();

		private ByteBuffer3 dataBuffer = new ByteBuffer3();

		private IJournalFlusher journalFlusher = null;
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Entry points that each forward to one of the WebHdfsFileSystem operations. A few of them
	/// hide base methods of the same name.
	/// </summary>
	internal sealed class LegacyWebHdfsFileSystem : WebHdfsFileSystem
	{
		public LegacyWebHdfsFileSystem(object owner, object context, CloudFileClient client) : base(owner, context)
		{
			this.client = client;
		}

		/// <summary>
		/// Uses a single buffer for every call. If formatting throws, the raw value is passed to
		/// the buffer instead.
		/// </summary>
		public string FormatTimestamp(long value)
		{
			this.timestampText.c();
			try
			{
				this.dateFormatter.m(value);
				this.dateFormatter.t(this.timestampText, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
			}
			catch (Exception)
			{
				this.timestampText.X(value);
			}
			return this.timestampText.b();
		}

		/// <summary>
		/// Hides the base AddUserName. Here the name takes a path and deletes it through
		/// DeleteFile.
		/// </summary>
		public void AddUserName(string path)
		{
			this.DeleteFile(path);
		}

		/// <summary>
		/// Hides the base CreateDirectory. It stores a fresh status as the only cached entry, so
		/// DownloadFile's lookup can find it without another request, and then downloads the path.
		/// </summary>
		public void CreateDirectory(string path)
		{
			try
			{
				FileStatus status = new FileStatus();
				this.ParseFileStatus(path, status);
				this.GetFileStatuses().Clear();
				this.GetFileStatuses().Add(status);
			}
			finally
			{
			}
			this.DownloadFile(path);
		}

		/// <summary>
		/// Only PgpException gives false. Any other exception propagates.
		/// </summary>
		public bool TryOpen(string path)
		{
			FileStatus status = new FileStatus();
			bool result;
			try
			{
				this.ParseFileStatus(path, status);
				result = true;
			}
			catch (PgpException)
			{
				result = false;
			}
			return result;
		}

		public void ListPath(string path)
		{
			this.ListStatus(path);
		}

		/// <summary>
		/// Runs the base MKDIRS operation on the path.
		/// </summary>
		public void ExecuteDelete(string path)
		{
			base.CreateDirectory(path);
		}

		/// <summary>
		/// Resolves to this class's AddUserName, so the path gets deleted.
		/// </summary>
		public void LoadPath(string path)
		{
			this.AddUserName(path);
		}

		/// <summary>
		/// Keeps path up to and including the '/' found by yV, adds newName, and renames the entry
		/// to that path.
		/// </summary>
		public void RenameInParent(string path, string newName)
		{
			TextBuilder2 target = new TextBuilder2();
			target.V(path);
			target.X(0, target.yV('/') + 1);
			target.R(newName);
			this.RenameFile(path, target.b());
		}

		/// <summary>
		/// Creates an empty file at the path through the base CreateFile.
		/// </summary>
		public void RemovePathFromTree(string path)
		{
			this.CreateFile(path);
		}

		/// <summary>
		/// Always throws 601.
		/// </summary>
		public void CopyUnsupported(string fromPath, string toPath)
		{
			throw new PgpException(601, "CopyFile is not supported for HadoopDFS.");
		}

		private CloudFileClient client;

		private DateFormatter dateFormatter = new DateFormatter();

		private TextBuilder2 timestampText = new TextBuilder2();
	}
}
