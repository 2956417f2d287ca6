/*
 * Holds transfer and file-entry state in TextBuffer fields, adapts per-item events from several
 * storage clients into listing entries, and runs container, share and bucket operations over
 * slash-separated remote paths. Each handler keeps a reference to one client and passes entries on
 * to callbacks.g as name, folder flag, size, modified text and an extra string. Clients set flags
 * such as isProbing and isTransferring around internal calls, and the matching handler drops
 * entries while the flag is set. Client methods give a path and two fresh buffers to
 * ChunkedUploadBase.K, apply the first as the container, share or bucket, and use the second as
 * the item name or prefix. Paged listings repeat until StringUtil.T of the continuation marker is
 * no longer positive.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Plain state holder: the constructor and Reset set every numeric field to zero and call i on
	/// each of the nine buffers. Only bytesDone is readable from outside.
	/// </summary>
	internal sealed class TransferState : ICloneable
	{
		private long bytesDone;
		private int partCount;
		private int partIndex;
		private long totalBytes;
		private long offset;
		private TextBuffer fileId = new TextBuffer();
		private TextBuffer fileName = new TextBuffer();
		private TextBuffer bucketId = new TextBuffer();
		private TextBuffer contentType = new TextBuffer();
		private TextBuffer checksum = new TextBuffer();
		private TextBuffer uploadUrl = new TextBuffer();
		private TextBuffer authToken = new TextBuffer();
		private TextBuffer status = new TextBuffer();
		private TextBuffer message = new TextBuffer();

		public TransferState()
		{
			Reset();
		}

		public void Reset()
		{
			bytesDone = 0L;
			partCount = 0;
			partIndex = 0;
			totalBytes = 0L;
			offset = 0L;
			fileId.i();
			fileName.i();
			bucketId.i();
			contentType.i();
			checksum.i();
			uploadUrl.i();
			authToken.i();
			status.i();
			message.i();
		}

		public long GetBytesDone()
		{
			long result = bytesDone;
			return result;
		}

		/// <summary>
		/// MemberwiseClone copies the reference fields as they are, so the copy and the original
		/// share the same TextBuffer instances. Calling Reset, or writing to a buffer through
		/// either object, shows up in both.
		/// </summary>
		public object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}
	}

	/// <summary>
	/// File metadata record of seven value fields and twenty-one TextBuffer fields. Each string
	/// getter returns the buffer's L and each setter passes the value to U.
	/// </summary>
	internal sealed class FileEntry : ICloneable
	{
		private int sizeFlags;
		private bool isFolder;
		private bool isHidden;
		private long modifiedTicks;
		private int permissions;
		private bool isReadOnly;
		private int retryCount;
		private TextBuffer title = new TextBuffer();
		private TextBuffer owner = new TextBuffer();
		private TextBuffer group = new TextBuffer();
		private TextBuffer mode = new TextBuffer();
		private TextBuffer comment = new TextBuffer();
		private TextBuffer target = new TextBuffer();
		private TextBuffer link = new TextBuffer();
		private TextBuffer path = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		private TextBuffer directory = new TextBuffer();
		private TextBuffer created = new TextBuffer();
		private TextBuffer modified = new TextBuffer();
		private TextBuffer accessed = new TextBuffer();
		private TextBuffer contentType = new TextBuffer();
		private TextBuffer checksum = new TextBuffer();
		private TextBuffer version = new TextBuffer();
		private TextBuffer id = new TextBuffer();
		private TextBuffer parentId = new TextBuffer();
		private TextBuffer extra = new TextBuffer();
		private TextBuffer tag = new TextBuffer();
		private TextBuffer metadata = new TextBuffer();

		public FileEntry()
		{
			ResetState();
		}

		/// <summary>
		/// Used by the constructor as well. It zeroes or clears every value field and calls i on
		/// each buffer, so a reused entry carries nothing over from before.
		/// </summary>
		public void ResetState()
		{
			sizeFlags = 0;
			isFolder = false;
			isHidden = false;
			modifiedTicks = 0L;
			permissions = 0;
			isReadOnly = false;
			retryCount = 0;
			title.i();
			owner.i();
			group.i();
			mode.i();
			comment.i();
			target.i();
			link.i();
			path.i();
			name.i();
			directory.i();
			created.i();
			modified.i();
			accessed.i();
			contentType.i();
			checksum.i();
			version.i();
			id.i();
			parentId.i();
			extra.i();
			tag.i();
			metadata.i();
		}

		public string Title()
		{
			string result = title.L();
			return result;
		}

		public void SetTitle(string value)
		{
			title.U(value);
		}

		public string Owner()
		{
			string result = owner.L();
			return result;
		}

		public void SetOwner(string value)
		{
			owner.U(value);
		}

		public string Group()
		{
			string result = group.L();
			return result;
		}

		public void SetGroup(string value)
		{
			group.U(value);
		}

		public string Mode()
		{
			string result = mode.L();
			return result;
		}

		public void SetMode(string value)
		{
			mode.U(value);
		}

		public string Comment()
		{
			string result = comment.L();
			return result;
		}

		public void SetComment(string value)
		{
			comment.U(value);
		}

		public string Target()
		{
			string result = target.L();
			return result;
		}

		public void SetTarget(string value)
		{
			target.U(value);
		}

		public string Link()
		{
			string result = link.L();
			return result;
		}

		public void SetLink(string value)
		{
			link.U(value);
		}

		public string Path()
		{
			string result = path.L();
			return result;
		}

		public void SetPath(string value)
		{
			path.U(value);
		}

		public string Name()
		{
			string result = name.L();
			return result;
		}

		public void SetName(string value)
		{
			name.U(value);
		}

		public string Directory()
		{
			string result = directory.L();
			return result;
		}

		public void SetDirectory(string value)
		{
			directory.U(value);
		}

		public string Created()
		{
			string result = created.L();
			return result;
		}

		public void SetCreated(string value)
		{
			created.U(value);
		}

		public string Modified()
		{
			string result = modified.L();
			return result;
		}

		public void SetModified(string value)
		{
			modified.U(value);
		}

		public string Accessed()
		{
			string result = accessed.L();
			return result;
		}

		public void SetAccessed(string value)
		{
			accessed.U(value);
		}

		public string ContentType()
		{
			string result = contentType.L();
			return result;
		}

		public void SetContentType(string value)
		{
			contentType.U(value);
		}

		public string Checksum()
		{
			string result = checksum.L();
			return result;
		}

		public void SetChecksum(string value)
		{
			checksum.U(value);
		}

		public string Version()
		{
			string result = version.L();
			return result;
		}

		public void SetVersion(string value)
		{
			version.U(value);
		}

		public int GetSizeFlags()
		{
			int result = sizeFlags;
			return result;
		}

		public void SetSizeFlags(int value)
		{
			sizeFlags = value;
		}

		public bool GetIsFolder()
		{
			bool result = isFolder;
			return result;
		}

		public void SetIsFolder(bool value)
		{
			isFolder = value;
		}

		public string Id()
		{
			string result = id.L();
			return result;
		}

		public void SetId(string value)
		{
			id.U(value);
		}

		public string ParentId()
		{
			string result = parentId.L();
			return result;
		}

		public void SetParentId(string value)
		{
			parentId.U(value);
		}

		public bool GetIsHidden()
		{
			bool result = isHidden;
			return result;
		}

		public void SetIsHidden(bool value)
		{
			isHidden = value;
		}

		public long GetModifiedTicks()
		{
			long result = modifiedTicks;
			return result;
		}

		public void SetModifiedTicks(long value)
		{
			modifiedTicks = value;
		}

		public int GetPermissions()
		{
			int result = permissions;
			return result;
		}

		public void SetPermissions(int value)
		{
			permissions = value;
		}

		public string Extra()
		{
			string result = extra.L();
			return result;
		}

		public void SetExtra(string value)
		{
			extra.U(value);
		}

		public bool GetIsReadOnly()
		{
			bool result = isReadOnly;
			return result;
		}

		public void SetIsReadOnly(bool value)
		{
			isReadOnly = value;
		}

		public string Tag()
		{
			string result = tag.L();
			return result;
		}

		public void SetTag(string value)
		{
			tag.U(value);
		}

		public int GetRetryCount()
		{
			int result = retryCount;
			return result;
		}

		public void SetRetryCount(int value)
		{
			retryCount = value;
		}

		public string Metadata()
		{
			string result = metadata.L();
			return result;
		}

		public void SetMetadata(string value)
		{
			metadata.U(value);
		}

		/// <summary>
		/// Unlike TransferState.Clone, this builds a new FileEntry with its own buffers and copies
		/// values through CopyFrom. Later writes to the clone therefore leave the original alone.
		/// </summary>
		public object Clone()
		{
			FileEntry copy = new FileEntry();
			copy.CopyFrom(this);
			return copy;
		}

		/// <summary>
		/// Copies all 28 fields of other through its getters and this object's setters. Any field
		/// added to the class must also be added here, or clones and copies will silently lose it.
		/// </summary>
		public void CopyFrom(FileEntry other)
		{
			SetTitle(other.Title());
			SetOwner(other.Owner());
			SetGroup(other.Group());
			SetMode(other.Mode());
			SetComment(other.Comment());
			SetTarget(other.Target());
			SetLink(other.Link());
			SetPath(other.Path());
			SetName(other.Name());
			SetDirectory(other.Directory());
			SetCreated(other.Created());
			SetModified(other.Modified());
			SetAccessed(other.Accessed());
			SetContentType(other.ContentType());
			SetChecksum(other.Checksum());
			SetVersion(other.Version());
			SetSizeFlags(other.GetSizeFlags());
			SetIsFolder(other.GetIsFolder());
			SetId(other.Id());
			SetParentId(other.ParentId());
			SetIsHidden(other.GetIsHidden());
			SetModifiedTicks(other.GetModifiedTicks());
			SetPermissions(other.GetPermissions());
			SetExtra(other.Extra());
			SetIsReadOnly(other.GetIsReadOnly());
			SetTag(other.Tag());
			SetRetryCount(other.GetRetryCount());
			SetMetadata(other.Metadata());
		}
	}

	/// <summary>
	/// Minimal listing item. Clone is a MemberwiseClone, so clones share the name, path and link
	/// buffers with the original.
	/// </summary>
	internal sealed class FileRecord2 : ICloneable
	{
		private long size;
		private bool isFolder;
		private TextBuffer name = new TextBuffer();
		private TextBuffer path = new TextBuffer();
		private TextBuffer link = new TextBuffer();

		/// <summary>
		/// Leaves the three buffers as freshly constructed; U is never called on them here.
		/// </summary>
		public FileRecord2()
		{
			isFolder = false;
			size = 0L;
		}

		public FileRecord2(string itemName, string itemPath, bool folder, long itemSize, string itemLink)
		{
			name.U(itemName);
			path.U(itemPath);
			isFolder = folder;
			size = itemSize;
			link.U(itemLink);
		}

		public string GetLink()
		{
			string result = link.L();
			return result;
		}

		public object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}
	}

	/// <summary>
	/// Base for the per-client handlers. Each Raise method does nothing when no RequestHandler was
	/// supplied, otherwise it forwards its arguments to the matching callback.
	/// </summary>
	internal abstract class ProtocolHandlerBase
	{
		protected internal RequestHandler callbacks;

		public ProtocolHandlerBase(RequestHandler handler)
		{
			callbacks = handler;
		}

		/// <summary>
		/// Default is never suppressed. Subclasses override this to depend on their client, and
		/// only RaiseStatus, RaiseCount and RaiseChunk consult it.
		/// </summary>
		protected internal virtual bool IsSuppressed()
		{
			bool result = false;
			return result;
		}

		public void RaiseStatus(int status)
		{
			bool skip = callbacks == null || IsSuppressed();
			if (!skip)
			{
				callbacks.GX(status);
			}
		}

		public void RaiseMessage(int code, string message)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.j(code, message);
			}
		}

		/// <summary>
		/// NotifyNothing and NotifyEmpty have empty bodies, so calls to them have no effect.
		/// </summary>
		public void NotifyNothing(int current, int total, bool[] cancel)
		{
		}

		public void NotifyEmpty(string name, string value)
		{
		}

		public void RaiseCode(int code, string name, string value)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.K(code, name, value);
			}
		}

		public void RaiseProgress(int direction, long done, long total, int percent)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.D(direction, done, total, percent);
			}
		}

		public void RaiseData(byte[] data, string name, string value, string info, bool[] flags)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.v(data, name, value, info, flags);
			}
		}

		public void RaiseName(string name)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.Gb(name);
			}
		}

		public void RaiseCount(int count)
		{
			bool skip = callbacks == null || IsSuppressed();
			if (!skip)
			{
				callbacks.GF(count);
			}
		}

		public void RaiseChunk(int index, long offset, int length, byte[] data)
		{
			bool skip = callbacks == null || IsSuppressed();
			if (!skip)
			{
				callbacks.X(index, offset, length, data);
			}
		}
	}

	/// <summary>
	/// Adapts AzureBlobClient events. SetClient must be called before HandleEntry or HandlePath
	/// runs, since both read client.isProbing without a null check.
	/// </summary>
	internal sealed class ListingHandler : ProtocolHandlerBase, IBlobListener, IAuthProvider, IB2Session
	{
		private AzureBlobClient client;

		public ListingHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(AzureBlobClient value)
		{
			client = value;
		}

		/// <summary>
		/// Suppressed only when a client is set and its n() returns false. With no client, the
		/// status, count and chunk events still go through.
		/// </summary>
		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !client.n();
			return result;
		}

		public void HandleEntry(string name, string etag, int type, string contentType, long size, string md5, string created, string modified, string leaseStatus, bool isSealed, bool isEncrypted, int retryCount)
		{
			// While the client is probing an existing blob or listing a folder for deletion,
			// entries must not reach the caller as listing results.
			bool skip = callbacks == null || client.isProbing;
			if (!skip)
			{
				TextBuffer prefix = new TextBuffer();
				prefix.U(client.GetPrefix());
				// When rm reports true for this name, the entry is dropped with no callback.
				// Otherwise processing continues.
				skip = !prefix.rm(name);
				if (!skip)
				{
					return;
				}
				// Folder status comes only from a trailing '/'. For folders, StringHelper2.rF is
				// applied with the range 0 to Length-1 before the prefix step.
				bool isFolder = name.EndsWith("/", StringComparison.Ordinal);
				skip = !isFolder;
				if (!skip)
				{
					name = StringHelper2.rF(name, 0, name.Length - 1);
				}
				// RT is applied only when the prefix is non-empty by K and the name starts with
				// the prefix text. Other names are passed on as they are.
				skip = prefix.K() <= 0 || !name.StartsWith(prefix.L(), StringComparison.Ordinal);
				if (!skip)
				{
					name = StringHelper2.RT(name, prefix.K());
				}
				callbacks.g(name, isFolder, size, modified, "");
			}
		}

		public void HandleCount(string name, int first, int last)
		{
		}

		/// <summary>
		/// Every folder event is reported as a folder with size 0, with no probing check and no
		/// prefix handling.
		/// </summary>
		public void HandleFolder(string name, string modified, string etag, bool isPublic, int count)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.g(name, true, 0L, modified, "");
			}
		}

		public void HandleNothing(string name, string value, string etag, string modified, string info)
		{
		}

		/// <summary>
		/// Same filtering as HandleEntry, but with no size or modified time available; it reports 0
		/// and an empty string.
		/// </summary>
		public void HandlePath(string name)
		{
			bool skip = callbacks == null || client.isProbing;
			if (!skip)
			{
				TextBuffer prefix = new TextBuffer();
				prefix.U(client.GetPrefix());
				skip = !prefix.rm(name);
				if (!skip)
				{
					return;
				}
				bool isFolder = name.EndsWith("/", StringComparison.Ordinal);
				skip = !isFolder;
				if (!skip)
				{
					name = StringHelper2.rF(name, 0, name.Length - 1);
				}
				skip = prefix.K() <= 0 || !name.StartsWith(prefix.L(), StringComparison.Ordinal);
				if (!skip)
				{
					name = StringHelper2.RT(name, prefix.K());
				}
				callbacks.g(name, isFolder, 0L, "", "");
			}
		}
	}

	/// <summary>
	/// Adapts AzureFileClient events. A type value of 1 is reported as a folder, and any other
	/// value as a file.
	/// </summary>
	internal sealed class TransferHandler : ProtocolHandlerBase, ITransferEvents, IAuthProvider, IB2Session
	{
		private AzureFileClient client;

		public TransferHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(AzureFileClient value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !client.n();
			return result;
		}

		public void HandleTransfer(string name, string directory, string share, int type, string etag, long size, string modified)
		{
			bool skip = callbacks == null || client.isProbing;
			if (!skip)
			{
				callbacks.g(name, type == 1, size, "", "");
			}
		}

		/// <summary>
		/// Reports the item as a folder with size 0 and empty modified text, whatever the other
		/// arguments are.
		/// </summary>
		public void HandleTransferStart(string name, string modified, string etag, int quota)
		{
			bool skip = callbacks == null || client.isProbing;
			if (!skip)
			{
				callbacks.g(name, true, 0L, "", "");
			}
		}
	}

	/// <summary>
	/// Adapts CloudClient events. Both forwarding handlers stay silent while client.isTransferring
	/// is set, and SyncFolder sets it around bucket-id resolution.
	/// </summary>
	internal sealed class DirectoryHandler : ProtocolHandlerBase, IB2Listener, IAuthProvider, IB2Session
	{
		private CloudClient client;

		public DirectoryHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(CloudClient value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !((ChunkedUploadBase)client).n();
			return result;
		}

		public void HandleRoot(string accountId, string bucketId, string bucketName, string bucketType, string info, long revision)
		{
		}

		public void HandleDirectoryStart(string bucketId, string bucketName, string bucketType, long revision)
		{
			bool skip = callbacks == null || client.isTransferring;
			if (!skip)
			{
				callbacks.g(bucketName, true, 0L, "", "");
			}
		}

		/// <summary>
		/// Folder status here comes from action being "folder", not from the name. The
		/// trailing-slash step runs only when both that and a trailing '/' hold.
		/// </summary>
		public void HandleDirectory(string fileId, string name, string checksum, long size, string contentType, long uploadTimestamp, long contentLength, string action, string info)
		{
			bool skip = callbacks == null || client.isTransferring;
			if (!skip)
			{
				TextBuffer prefix = new TextBuffer();
				prefix.U(client.GetNamePrefix());
				skip = !prefix.rm(name);
				if (!skip)
				{
					return;
				}
				bool isFolder = action.Equals("folder");
				skip = !isFolder || !name.EndsWith("/", StringComparison.Ordinal);
				if (!skip)
				{
					name = StringHelper2.rF(name, 0, name.Length - 1);
				}
				skip = prefix.K() <= 0 || !name.StartsWith(prefix.L(), StringComparison.Ordinal);
				if (!skip)
				{
					name = StringHelper2.RT(name, prefix.K());
				}
				// The upload timestamp goes through CloudClient.FormatTimestamp. A value of 0
				// yields whatever the cleared timestamp buffer's L returns.
				callbacks.g(name, isFolder, size, client.FormatTimestamp(uploadTimestamp), "");
			}
		}

		public void HandleNone(string fileId, string name, string action, string info)
		{
		}

		public void HandleError(int code, string fileId, long size, long timestamp, string info)
		{
		}
	}

	/// <summary>
	/// Adapts DNW events. HandleObject is dropped while client.r is true, and type 1 marks a
	/// folder.
	/// </summary>
	internal sealed class ObjectHandler : ProtocolHandlerBase, IObjectSink, IAuthProvider, IB2Session
	{
		private DNW client;

		public ObjectHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(DNW value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !((ChunkedUploadBase)client).n();
			return result;
		}

		public void HandleStart(string id, string name, int type, string created, string modified, string info)
		{
		}

		public void HandleObject(string id, string name, string path, int type, string created, string modified, long size, string owner, string etag, string link, bool isShared, string info)
		{
			bool skip = callbacks == null || client.r;
			if (!skip)
			{
				callbacks.g(name, type == 1, size, modified, "");
			}
		}
	}

	/// <summary>
	/// Adapts DirectoryNode events. HandleChannel has no client-flag check, so it forwards whenever
	/// callbacks is set.
	/// </summary>
	internal sealed class ChannelHandler : ProtocolHandlerBase, IChannelSink, IAuthProvider, IB2Session
	{
		private DirectoryNode client;

		public ChannelHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(DirectoryNode value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !((ChunkedUploadBase)client).n();
			return result;
		}

		public void HandleChannel(string id, string name, string path, int type, string modified, long size, int revision, string owner, string info, bool isShared)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.g(name, type == 1, size, modified, "");
			}
		}

		public void HandleChannelEnd(string id, string name, string path, string owner, int count, int total, string info)
		{
		}
	}

	/// <summary>
	/// Adapts CachedFileSystem events. It is the only handler that fills the extra fifth argument
	/// of callbacks.g.
	/// </summary>
	internal sealed class NormalizedHandler : ProtocolHandlerBase, INormalizeSink, IAuthProvider, IB2Session
	{
		private CachedFileSystem client;

		public NormalizedHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(CachedFileSystem value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !((ChunkedUploadBase)client).n();
			return result;
		}

		public void HandleNormalizeStart(string id, string name, bool isFolder, string info, int count)
		{
		}

		public void HandleNormalizeStep(string id, int index, int total, string name, string info, bool isLast)
		{
		}

		public void HandleNormalized(string id, string name, string path, string parentId, int type, string created, string owner, string modified, long size, bool isShared)
		{
			// This checks for a null client, unlike most other handlers, and also drops entries
			// while client.isBusy is set.
			bool skip = callbacks == null || client == null || client.isBusy;
			if (!skip)
			{
				// The key uses the last index of client.m(). For example, a Count of 3 builds
				// "NormalizedFileName[2]", and the string lE returns for that key becomes the
				// extra argument.
				string normalizedName = client.lE("NormalizedFileName[" + (client.m().Count - 1) + "]");
				callbacks.g(name, type == 1, size, modified, normalizedName);
			}
		}

		public void HandleNormalizeEnd(string id, string name, string path, bool isFolder, int index, int total)
		{
		}
	}

	/// <summary>
	/// Adapts FileSystemAdapter events. The modified time is formatted by the client, or left empty
	/// when no client is set.
	/// </summary>
	internal sealed class ProgressHandler : ProtocolHandlerBase, IProgressSource, IAuthProvider, IB2Session
	{
		private FileSystemAdapter client;

		public ProgressHandler(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(FileSystemAdapter value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !((ChunkedUploadBase)client).n();
			return result;
		}

		public void HandleProgress(string name, string path, int type, long modifiedTime, long accessTime, long size, string owner, string group, string permission, int replication)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.g(name, type == 1, size, client != null ? client.FormatTimestamp(modifiedTime) : "", "");
			}
		}
	}

	/// <summary>
	/// Adapts ResourceCursor events. HandleEvent forwards each entry with type 1 as a folder and
	/// has no client-flag check.
	/// </summary>
	internal sealed class EventHandler2 : ProtocolHandlerBase, IEventSource, IAuthProvider, IB2Session
	{
		private ResourceCursor client;

		public EventHandler2(RequestHandler handler)
			: base(handler)
		{
		}

		public void SetClient(ResourceCursor value)
		{
			client = value;
		}

		protected internal override bool IsSuppressed()
		{
			bool result = client != null && !((ChunkedUploadBase)client).n();
			return result;
		}

		public void HandleEventStart(string id, string name, string path, int type, string created, string modified)
		{
		}

		public void HandleEvent(string id, string name, string path, string parentId, int type, string created, string modified, long size, string link, bool isShared)
		{
			bool skip = callbacks == null;
			if (!skip)
			{
				callbacks.g(name, type == 1, size, modified, "");
			}
		}
	}

	/// <summary>
	/// Blob-storage operations keyed by a remote path whose first part becomes the container and
	/// whose remainder becomes the blob name or prefix.
	/// </summary>
	internal sealed class AzureBlobClient : BlobServiceRequest
	{
		/// <summary>
		/// Read by ListingHandler. While true, listing events are not forwarded to callbacks.
		/// </summary>
		public bool isProbing;

		public AzureBlobClient(object owner, object context)
			: base(owner, context)
		{
			isProbing = false;
		}

		/// <summary>
		/// Existence test: it returns true only when GetBlobProperties completes. An
		/// InteropException counts as absent, and isProbing keeps the properties response out of
		/// the listing callbacks.
		/// </summary>
		private bool BlobExists(string blobName)
		{
			bool exists = false;
			isProbing = true;
			try
			{
				GetBlobProperties(blobName);
				exists = true;
			}
			catch (InteropException)
			{
			}
			isProbing = false;
			bool result = exists;
			return result;
		}

		/// <summary>
		/// Throws 604 when the container part is empty by K, so every operation that calls this
		/// needs a container in the path.
		/// </summary>
		private void ApplyContainer(TextBuffer container)
		{
			bool specified = !(container.K() == 0);
			if (!specified)
			{
				throw new InteropException(604, "RemotePath must be specified.");
			}
			SetContainerName(container.L());
		}

		/// <summary>
		/// Despite its name, this requires a non-empty blob part and then calls DeleteBlob on it.
		/// </summary>
		public void CreateFolder(string path)
		{
			TextBuffer container = new TextBuffer();
			TextBuffer blobName = new TextBuffer();
			ChunkedUploadBase.K(path, container, blobName, true);
			ApplyContainer(container);
			bool valid = !(blobName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			DeleteBlob(blobName.L(), 0);
		}

		public void DownloadBlob(string path)
		{
			TextBuffer container = new TextBuffer();
			TextBuffer blobName = new TextBuffer();
			ChunkedUploadBase.K(path, container, blobName, true);
			ApplyContainer(container);
			bool valid = !(blobName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			base.DownloadBlob(blobName.L());
		}

		/// <summary>
		/// An empty container part lists containers page by page. Otherwise blobs in the container
		/// are listed, optionally filtered by prefix.
		/// </summary>
		public void ListFolder(string path, bool recursive)
		{
			TextBuffer container = new TextBuffer();
			TextBuffer prefix = new TextBuffer();
			ChunkedUploadBase.K(path, container, prefix, true);
			bool check = !(container.K() == 0);
			if (!check)
			{
				do
				{
					ListContainers();
					check = ((StringUtil)this).T(GetContainersMarker()) > 0;
				}
				while (check);
			}
			else
			{
				// Non-recursive listings set the delimiter to "/". Recursive ones leave the
				// delimiter as it is.
				SetContainerName(container.L());
				check = recursive;
				if (!check)
				{
					SetDelimiter("/");
				}
				// A non-empty prefix gets "/" through L when rK reports false. The prefix-list
				// option is then enabled along with it.
				check = prefix.K() <= 0;
				if (!check)
				{
					check = prefix.rK("/");
					if (!check)
					{
						prefix.L("/");
					}
					SetPrefix(prefix.L());
					SetStorePrefixList(true);
				}
				// The finally block resets delimiter, prefix and prefix-list even when a page
				// fails, so later calls on this client don't inherit the filter.
				try
				{
					do
					{
						ListBlobs();
						check = ((StringUtil)this).T(GetMarker()) > 0;
					}
					while (check);
				}
				finally
				{
					SetDelimiter("");
					SetPrefix("");
					SetStorePrefixList(false);
				}
			}
		}

		/// <summary>
		/// An empty folder part calls CreateContainer. Otherwise it ensures the trailing "/" as in
		/// ListFolder and creates a blob with that name, 0 and -1.
		/// </summary>
		public void DeleteFolder(string path)
		{
			TextBuffer container = new TextBuffer();
			TextBuffer folder = new TextBuffer();
			ChunkedUploadBase.K(path, container, folder, true);
			ApplyContainer(container);
			bool check = !(folder.K() == 0);
			if (!check)
			{
				CreateContainer();
			}
			else
			{
				check = folder.rK("/");
				if (!check)
				{
					folder.L("/");
				}
				CreateBlob(folder.L(), 0, -1L);
			}
		}

		/// <summary>
		/// An empty folder part deletes the whole container. Otherwise every listed blob under the
		/// folder prefix is deleted, then the folder blob itself.
		/// </summary>
		public void ClearFolder(string path)
		{
			TextBuffer container = new TextBuffer();
			TextBuffer folder = new TextBuffer();
			ChunkedUploadBase.K(path, container, folder, true);
			ApplyContainer(container);
			bool check = !(folder.K() == 0);
			if (!check)
			{
				DeleteContainer();
			}
			else
			{
				check = folder.rK("/");
				if (!check)
				{
					folder.L("/");
				}
				// isProbing keeps the enumeration from reaching the caller as a listing. The
				// finally block restores the flag and prefix even if listing throws.
				isProbing = true;
				try
				{
					SetPrefix(folder.L());
					do
					{
						ListBlobs();
						check = ((StringUtil)this).T(GetMarker()) > 0;
					}
					while (check);
				}
				finally
				{
					isProbing = false;
					SetPrefix("");
				}
				// Each item's GetLeaseStatus value is used as the blob name to delete. Names for
				// which folder.rm reports true are skipped here and removed by the final
				// DeleteBlob.
				for (int index = 0; index < GetBlobs().Count; index++)
				{
					string blobName = ((FileProperties)GetBlobs()[index]).GetLeaseStatus();
					if (!folder.rm(blobName))
					{
						DeleteBlob(blobName, 0);
					}
				}
				DeleteBlob(folder.L(), 0);
			}
		}

		/// <summary>
		/// Uploading to a container root is refused with 604. An existing blob is refused with 608
		/// unless eqz is set.
		/// </summary>
		public void UploadFile(string path)
		{
			TextBuffer container = new TextBuffer();
			TextBuffer blobName = new TextBuffer();
			ChunkedUploadBase.K(path, container, blobName, true);
			ApplyContainer(container);
			bool check = !(blobName.K() == 0);
			if (!check)
			{
				throw new InteropException(604, "Cannot upload files to the root of an AzureBlob account.");
			}
			// When eqz is true, BlobExists is not called at all and CreateBlob runs directly.
			check = eqz || !BlobExists(blobName.L());
			if (!check)
			{
				throw new InteropException(608, "Item with the same name already exists.");
			}
			CreateBlob(blobName.L(), 0, -1L);
		}

		/// <summary>
		/// Both paths must have a container and a name, checked target first and then source.
		/// </summary>
		public void MoveItem(string source, string target)
		{
			TextBuffer sourceContainer = new TextBuffer();
			TextBuffer sourceName = new TextBuffer();
			TextBuffer targetContainer = new TextBuffer();
			TextBuffer targetName = new TextBuffer();
			ChunkedUploadBase.K(source, sourceContainer, sourceName, true);
			ChunkedUploadBase.K(target, targetContainer, targetName, true);
			// The source container is applied last, so it stays the current container. The target
			// container is passed to CopyBlob explicitly.
			ApplyContainer(targetContainer);
			ApplyContainer(sourceContainer);
			bool valid = !(sourceName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			valid = !(targetName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			CopyBlob(sourceName.L(), targetName.L(), targetContainer.L());
		}
	}

	/// <summary>
	/// File-share operations keyed by a remote path whose first part is the share and whose
	/// remainder is the file or directory.
	/// </summary>
	internal sealed class AzureFileClient : CloudFileShareClient
	{
		public bool isProbing;

		public AzureFileClient(object owner, object context)
			: base(owner, context)
		{
			isProbing = false;
		}

		/// <summary>
		/// Same probe pattern as AzureBlobClient.BlobExists. Only an InteropException from
		/// GetFileProperties counts as absent.
		/// </summary>
		private bool FileExists(string fileName)
		{
			bool exists = false;
			isProbing = true;
			try
			{
				GetFileProperties(fileName);
				exists = true;
			}
			catch (InteropException)
			{
			}
			isProbing = false;
			bool result = exists;
			return result;
		}

		private void ApplyShare(TextBuffer share)
		{
			bool specified = !(share.K() == 0);
			if (!specified)
			{
				throw new InteropException(604, "RemotePath must be specified.");
			}
			SetShareName(share.L());
		}

		/// <summary>
		/// Requires a non-empty file part and then calls DeleteFile on it.
		/// </summary>
		public void CreateFolder(string path)
		{
			TextBuffer share = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			ChunkedUploadBase.K(path, share, fileName, true);
			ApplyShare(share);
			bool valid = !(fileName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			DeleteFile(fileName.L());
		}

		/// <summary>
		/// Requires a non-empty file part and then calls DownloadFile on it.
		/// </summary>
		public void CreateFile(string path)
		{
			TextBuffer share = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			ChunkedUploadBase.K(path, share, fileName, true);
			ApplyShare(share);
			bool valid = !(fileName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			DownloadFile(fileName.L());
		}

		/// <summary>
		/// With no share part, shares are listed page by page. Otherwise the remainder is listed as
		/// a directory, possibly empty, until the marker token is exhausted.
		/// </summary>
		public void ListFolder(string path)
		{
			TextBuffer share = new TextBuffer();
			TextBuffer directory = new TextBuffer();
			ChunkedUploadBase.K(path, share, directory, true);
			bool check = !(share.K() == 0);
			if (!check)
			{
				do
				{
					ListShares();
					check = ((StringUtil)this).T(GetListMarker()) > 0;
				}
				while (check);
			}
			else
			{
				SetShareName(share.L());
				do
				{
					ListDirectory(directory.L());
					check = ((StringUtil)this).T(GetMarkerToken()) > 0;
				}
				while (check);
			}
		}

		/// <summary>
		/// An empty remainder calls CreateShare. Otherwise CreateDirectory runs with the remainder.
		/// </summary>
		public void SetAccountName(string path)
		{
			TextBuffer share = new TextBuffer();
			TextBuffer directory = new TextBuffer();
			ChunkedUploadBase.K(path, share, directory, true);
			ApplyShare(share);
			bool check = !(directory.K() == 0);
			if (!check)
			{
				CreateShare();
			}
			else
			{
				CreateDirectory(directory.L());
			}
		}

		/// <summary>
		/// An empty remainder deletes the whole share. Otherwise only the named directory is
		/// deleted.
		/// </summary>
		public void DeleteItem(string path)
		{
			TextBuffer share = new TextBuffer();
			TextBuffer directory = new TextBuffer();
			ChunkedUploadBase.K(path, share, directory, true);
			ApplyShare(share);
			bool check = !(directory.K() == 0);
			if (!check)
			{
				DeleteShare();
			}
			else
			{
				DeleteDirectory(directory.L());
			}
		}

		/// <summary>
		/// When the file exists and eqz is set, the existing file is deleted before upload. Without
		/// eqz it throws 608. Unlike the blob client, the existence probe always runs.
		/// </summary>
		public void UploadFile2(string path)
		{
			TextBuffer share = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			ChunkedUploadBase.K(path, share, fileName, true);
			ApplyShare(share);
			bool check = !(fileName.K() == 0);
			if (!check)
			{
				throw new InteropException(604, "Cannot upload files to the root of an AzureFile account.");
			}
			check = !FileExists(fileName.L());
			if (!check)
			{
				check = !eqz;
				if (!check)
				{
					DeleteFile(fileName.L());
				}
				else
				{
					throw new InteropException(608, "Item with the same name already exists.");
				}
			}
			UploadFile(fileName.L());
		}

		/// <summary>
		/// Same validation and order as AzureBlobClient.MoveItem: the source share ends up current,
		/// and the target share name goes to CopyFile.
		/// </summary>
		public void MoveItem(string source, string target)
		{
			TextBuffer sourceShare = new TextBuffer();
			TextBuffer sourceName = new TextBuffer();
			TextBuffer targetShare = new TextBuffer();
			TextBuffer targetName = new TextBuffer();
			ChunkedUploadBase.K(source, sourceShare, sourceName, true);
			ChunkedUploadBase.K(target, targetShare, targetName, true);
			ApplyShare(targetShare);
			ApplyShare(sourceShare);
			bool valid = !(sourceName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			valid = !(targetName.K() == 0);
			if (!valid)
			{
				throw new InteropException(604, "Invalid file name.");
			}
			CopyFile(sourceName.L(), targetName.L(), targetShare.L());
		}
	}

	/// <summary>
	/// Bucket-based operations. Paths are normalized and split, and bucket names are translated to
	/// ids through a cache held in two parallel lists.
	/// </summary>
	internal sealed class CloudClient : B2Client
	{
		/// <summary>
		/// Set only while SyncFolder resolves a bucket id. DirectoryHandler forwards nothing while
		/// it is true.
		/// </summary>
		public bool isTransferring;

		private TextBuffer pathBuffer = new TextBuffer();

		private DateFormatter2 dateFormatter = new DateFormatter2();

		private TextBuffer timestampBuffer = new TextBuffer();

		/// <summary>
		/// bucketIds and bucketNames are kept index-aligned. Every add and remove touches both at
		/// the same index.
		/// </summary>
		private StringList bucketIds = new StringList();

		private StringList bucketNames = new StringList();

		public CloudClient(object owner, object context)
			: base(owner, context)
		{
			isTransferring = false;
		}
		/// <summary>
		/// Reuses one buffer per instance and returns its L as a string. A ticks value of 0 skips
		/// formatting, and any formatter exception falls back to w with the raw ticks.
		/// </summary>
		public string FormatTimestamp(long ticks)
		{
			timestampBuffer.i();
			bool hasValue = !(ticks == 0L);
			string result;
			if (!hasValue)
			{
				result = timestampBuffer.L();
			}
			else
			{
				try
				{
					dateFormatter.b(ticks);
					dateFormatter.D(timestampBuffer, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
				}
				catch (Exception)
				{
					timestampBuffer.w(ticks);
				}
				result = timestampBuffer.L();
			}
			return result;
		}
		/// <summary>
		/// Works in the shared pathBuffer and applies rL(1) and a trim by m based on '/' checks at
		/// each end. Callers keep the returned string, not the buffer.
		/// </summary>
		private string NormalizePath(string path)
		{
			pathBuffer.U(path);
			bool check = !pathBuffer.re("/");
			if (!check)
			{
				pathBuffer.rL(1);
			}
			check = !pathBuffer.rK("/");
			string result;
			if (check)
			{
				result = pathBuffer.L();
			}
			else
			{
				pathBuffer.m(0, pathBuffer.K() - 1);
				result = pathBuffer.L();
			}
			return result;
		}
		/// <summary>
		/// Names rejected by the T and b checks are not cached. A name already present is not added
		/// again, so the first id seen for a name is kept.
		/// </summary>
		private void CacheBucket(string name, string id)
		{
			bool check = ((StringUtil)this).T(name) != 0 && ((StringUtil)this).b("/", name) != 0;
			if (!check)
			{
				return;
			}
			name = NormalizePath(name);
			check = bucketNames.h(name) < 0;
			if (check)
			{
				bucketNames.L(name);
				bucketIds.L(id);
			}
		}
		/// <summary>
		/// Looks up by id, not name. RemoveRecursive relies on this because by then its bucket
		/// buffer already holds the id.
		/// </summary>
		private void RemoveCachedBucket(string id)
		{
			int index = bucketIds.h(id);
			bool missing = index <= -1;
			if (!missing)
			{
				bucketNames.K(index);
				bucketIds.K(index);
			}
		}
		private bool TryGetCachedBucket(string name, TextBuffer id)
		{
			bool check = ((StringUtil)this).T(name) != 0 && ((StringUtil)this).b("/", name) != 0;
			bool result;
			if (!check)
			{
				result = false;
			}
			else
			{
				name = NormalizePath(name);
				int index = bucketNames.h(name);
				check = index <= -1;
				if (!check)
				{
					id.U(bucketIds.D(index));
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Callers often pass the same buffer as both the bucket name source and id, so on success
		/// that buffer's content is replaced by the bucket id.
		/// </summary>
		private void ResolveBucketId(string name, TextBuffer id)
		{
			TextBuffer normalized = new TextBuffer();
			normalized.U(NormalizePath(name));
			// A cache hit avoids ListBuckets entirely. On a miss, the full bucket list is fetched.
			bool check = TryGetCachedBucket(normalized.L(), id);
			if (!check)
			{
				TextBuffer bucket = new TextBuffer();
				TextBuffer rest = new TextBuffer();
				ChunkedUploadBase.K(normalized.L(), bucket, rest, true);
				ListBuckets();
				bool found = false;
				// Each bucket seen is cached before the comparison. Buckets after the match are
				// not cached because the loop breaks.
				for (int index = 0; index < GetBucketList().Count; index++)
				{
					BucketItem item = (BucketItem)GetBucketList()[index];
					CacheBucket(item.JW(), item.JG());
					check = !bucket.rm(item.JW());
					if (!check)
					{
						id.U(item.JG());
						found = true;
						break;
					}
				}
				// On failure the id buffer is cleared by i before throwing 604. A caller that
				// passed its bucket buffer loses the name.
				check = !found;
				if (check)
				{
					id.i();
					TextBuffer message = new TextBuffer();
					message.U("Bucket not found: ");
					message.L(bucket.L());
					throw new InteropException(604, message.L());
				}
			}
		}
		/// <summary>
		/// Resolves the bucket to its id and then calls DeleteFileVersion with that id and the file
		/// part.
		/// </summary>
		public void ListBucket(string path)
		{
			TextBuffer bucket = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			path = NormalizePath(path);
			ChunkedUploadBase.K(path, bucket, fileName, true);
			ResolveBucketId(bucket.L(), bucket);
			DeleteFileVersion(bucket.L(), fileName.L());
		}
		/// <summary>
		/// Passes the bucket name unresolved, not an id, to DownloadFileByName.
		/// </summary>
		public void GetBucketInfo(string path)
		{
			TextBuffer bucket = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			path = NormalizePath(path);
			ChunkedUploadBase.K(path, bucket, fileName, true);
			DownloadFileByName(bucket.L(), fileName.L());
		}
		/// <summary>
		/// An empty bucket part lists all buckets. Otherwise file names are listed page by page
		/// with optional delimiter and prefix, then the filters and cursor are reset.
		/// </summary>
		public void SyncFolder(string path, bool recursive)
		{
			TextBuffer bucket = new TextBuffer();
			TextBuffer prefix = new TextBuffer();
			path = NormalizePath(path);
			ChunkedUploadBase.K(path, bucket, prefix, true);
			bool check = !(bucket.K() == 0);
			if (!check)
			{
				ListBuckets();
			}
			else
			{
				// isTransferring is raised only around resolution, so bucket events produced
				// during the id lookup stay out of the listing. The finally block lowers it even
				// if the bucket is not found.
				try
				{
					isTransferring = true;
					ResolveBucketId(bucket.L(), bucket);
				}
				finally
				{
					isTransferring = false;
				}
				check = recursive;
				if (!check)
				{
					SetDelimiter("/");
				}
				check = prefix.K() > 0;
				if (check)
				{
					check = prefix.rK("/");
					if (!check)
					{
						prefix.L("/");
					}
					SetNamePrefix(prefix.L());
				}
				// The finally block also clears the next-file cursor, so a later listing does not
				// resume from a stale page.
				try
				{
					do
					{
						ListFileNames(bucket.L());
						check = ((StringUtil)this).T(GetNextFileCursor()) > 0;
					}
					while (check);
				}
				finally
				{
					SetDelimiter("");
					SetNamePrefix("");
					SetNextFileCursor("");
				}
			}
		}
		/// <summary>
		/// An empty folder part creates a bucket and caches its returned id. Otherwise the folder
		/// name gets "/" if needed and UploadFile runs against the resolved bucket id.
		/// </summary>
		public void DownloadItem(string path)
		{
			TextBuffer bucket = new TextBuffer();
			TextBuffer folder = new TextBuffer();
			path = NormalizePath(path);
			ChunkedUploadBase.K(path, bucket, folder, true);
			bool check = !(folder.K() == 0);
			if (!check)
			{
				string id = CreateBucket(bucket.L(), "");
				CacheBucket(bucket.L(), id);
			}
			else
			{
				check = folder.rK("/");
				if (!check)
				{
					folder.L("/");
				}
				ResolveBucketId(bucket.L(), bucket);
				UploadFile(bucket.L(), folder.L());
			}
		}
		/// <summary>
		/// An empty folder part removes every file version in the bucket, then the bucket and its
		/// cache entry. Otherwise only the folder name with a trailing "/" is passed to
		/// DeleteFileVersion.
		/// </summary>
		public void RemoveRecursive(string path)
		{
			TextBuffer bucket = new TextBuffer();
			TextBuffer folder = new TextBuffer();
			path = NormalizePath(path);
			ChunkedUploadBase.K(path, bucket, folder, true);
			ResolveBucketId(bucket.L(), bucket);
			bool check = !(folder.K() == 0);
			if (!check)
			{
				do
				{
					ListFileVersions(bucket.L());
					check = ((StringUtil)this).T(GetContinuationToken()) > 0;
				}
				while (check);
				// Walks the file list from the end. Records whose n() compares equal to "start"
				// under b go to CancelLargeFile, and all others go to DeleteFile, each by X().
				for (int index = GetFileList().Count - 1; index >= 0; index--)
				{
					FileRecord record = (FileRecord)GetFileList()[index];
					check = !(((StringUtil)this).b("start", record.n()) == 0);
					if (!check)
					{
						CancelLargeFile(record.X());
					}
					else
					{
						DeleteFile(record.X());
					}
				}
				DeleteBucket(bucket.L());
				RemoveCachedBucket(bucket.L());
			}
			else
			{
				check = folder.rK("/");
				if (!check)
				{
					folder.L("/");
				}
				DeleteFileVersion(bucket.L(), folder.L());
			}
		}
		/// <summary>
		/// The existence check runs only when overwrite is false, and it uses the bucket name
		/// before resolution. Resolution happens only after the check passes.
		/// </summary>
		public void CreateItem(string path, bool overwrite)
		{
			TextBuffer bucket = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			path = NormalizePath(path);
			ChunkedUploadBase.K(path, bucket, fileName, true);
			bool exists = !overwrite && FileExists(bucket.L(), fileName.L());
			if (exists)
			{
				throw new InteropException(608, "Item with the same name already exists.");
			}
			ResolveBucketId(bucket.L(), bucket);
			UploadFile(bucket.L(), fileName.L());
		}
		/// <summary>
		/// Both buckets are resolved to ids, the source bucket's files are listed fully, and the
		/// source name is replaced by a matching record's X() before copying.
		/// </summary>
		public void MoveRecursive(string source, string target)
		{
			TextBuffer sourceBucket = new TextBuffer();
			TextBuffer sourceName = new TextBuffer();
			TextBuffer targetBucket = new TextBuffer();
			TextBuffer targetName = new TextBuffer();
			source = NormalizePath(source);
			ChunkedUploadBase.K(source, sourceBucket, sourceName, true);
			target = NormalizePath(target);
			ChunkedUploadBase.K(target, targetBucket, targetName, true);
			ResolveBucketId(targetBucket.L(), targetBucket);
			ResolveBucketId(sourceBucket.L(), sourceBucket);
			bool check;
			do
			{
				ListFileNames(sourceBucket.L());
				check = ((StringUtil)this).T(GetNextFileCursor()) > 0;
			}
			while (check);
			// The scan runs from the end and stops at the first record whose h() compares equal
			// under b. With no match, sourceName keeps the path remainder.
			for (int index = GetFileList().Count - 1; index >= 0; index--)
			{
				FileRecord record = (FileRecord)GetFileList()[index];
				check = !(((StringUtil)this).b(sourceName.L(), record.h()) == 0);
				if (!check)
				{
					sourceName.U(record.X());
					break;
				}
			}
			// Arguments are the source file value, the target bucket id and the target name, in
			// that order.
			CopyFile(sourceName.L(), targetBucket.L(), targetName.L());
		}
	}
}
