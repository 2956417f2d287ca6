/*
 * Defines storage provider classes built on PacketFactoryBase<ContentHeaders, ObjectOptions,
 * FileEntry3>. Each one creates new request, response and error-info objects on demand and owns
 * three ItemList queues that it hands to the base. All of them except WrappedStorageProvider
 * override ValidateConfig to refuse certain config keys with ArchiveException 202 before passing
 * other keys to the base. Most keep an optional listener, taken from the host when it implements
 * the matching interface, and relay flag and transfer-progress callbacks to it. The file-operation
 * subclasses fill a bucket and a name from a path, select the bucket, then make inherited calls.
 * GoogleCloudStorage also pushes an OAuth access token into the base working directory before
 * chunk writes, and WasabiStorage adds a header-driven copy request.
 */
using System;
namespace DataProvider
{
	/// <summary>
	/// Each of the three metadata overrides ignores its filter arguments and returns the array held
	/// in Q, N or s, so the result depends only on what that member holds at the time of the call.
	/// </summary>
	internal class ProviderDescriptor : DelegatingConnection
	{
		public override ColumnKey[] GetTables(string catalog, string schema, string table, string[] types)
		{
			ColumnKey[] result = Q;
			return result;
		}

		public override FieldGroup[] GetSchemas(string catalog)
		{
			FieldGroup[] result = N;
			return result;
		}

		public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
		{
			ConnectionSettings5[] result = s;
			return result;
		}

		/// <summary>
		/// Static constructor: runs once, before the type is first used, and sets K to false.
		/// </summary>
		static ProviderDescriptor()
		{
			K = false;
		}
	}
	/// <summary>
	/// Minimal provider with no config filtering: it supplies factory objects and queues to the
	/// base and relays callbacks to a ptW host if there is one.
	/// </summary>
	internal sealed class WrappedStorageProvider : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		private ItemList pendingQueue;
		private ItemList activeQueue;
		private ItemList completedQueue;
		private ptW listener;

		/// <summary>
		/// The host decides whether callbacks go anywhere: only a host that implements ptW becomes
		/// the listener, and PrimaryStorageClient is one such host. Any other host, including null
		/// (for which the `is` test is false), leaves listener null.
		/// </summary>
		public WrappedStorageProvider(object host, object context) : base(host, context, 0)
		{
			pendingQueue = new ItemList();
			activeQueue = new ItemList();
			completedQueue = new ItemList();
			listener = null;
			bool notListener = !(host is ptW);
			if (!notListener)
			{
				listener = (ptW)host;
			}
		}

		/// <summary>
		/// Returns a new instance on every call rather than a cached one, so no two requests built
		/// by the base share an object.
		/// </summary>
		protected internal override ContentHeaders CreateRequest()
		{
			ContentHeaders item = new ContentHeaders();
			return item;
		}

		protected internal override ObjectOptions CreateResponse()
		{
			ObjectOptions item = new ObjectOptions();
			return item;
		}

		protected internal override FileEntry3 CreateErrorInfo()
		{
			FileEntry3 item = new FileEntry3();
			return item;
		}

		/// <summary>
		/// The queues are created once in the constructor, and the same instances are returned for
		/// the object's whole lifetime, so the base class always works on these references.
		/// </summary>
		protected internal override ItemList GetPendingQueue()
		{
			ItemList queue = pendingQueue;
			return queue;
		}

		protected internal override ItemList GetActiveQueue()
		{
			ItemList queue = activeQueue;
			return queue;
		}

		protected internal override ItemList GetCompletedQueue()
		{
			ItemList queue = completedQueue;
			return queue;
		}

		/// <summary>
		/// Passes code, flags and the handled array to the listener's Vh unchanged. With no
		/// listener the call does nothing, so handled stays as the caller filled it.
		/// </summary>
		public override void ForwardFlags(int code, int flags, bool[] handled)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.Vh(code, flags, handled);
			}
		}

		public override void ForwardTransferProgress(int status, string bucket, string key, long size, string modified, string etag, string storageClass)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.R(status, bucket, key, size, modified, etag, storageClass);
			}
		}
	}
	/// <summary>
	/// Adds no members and only hands client to ptS. Because it declares ptW, an instance passed as
	/// host to WrappedStorageProvider becomes that provider's listener.
	/// </summary>
	internal sealed class PrimaryStorageClient : ptS<ContentHeaders, ObjectOptions, FileEntry3>, ptW, SVf, ExtendedEventSink, IBoxApiSession, IChunkSink
	{
		public PrimaryStorageClient(TransferClient client) : base(client)
		{
		}
	}
	/// <summary>
	/// Declares ptr, the interface StorageClassAwareProvider checks its host for.
	/// </summary>
	internal sealed class SecondaryStorageClient : ptS<ContentHeaders, ObjectOptions, FileEntry3>, ptr, SVf, ExtendedEventSink, IBoxApiSession, IChunkSink
	{
		public SecondaryStorageClient(TransferClient client) : base(client)
		{
		}
	}
	/// <summary>
	/// Declares ptL and, unlike its siblings here, does not list SVf.
	/// </summary>
	internal sealed class TertiaryStorageClient : ptS<ContentHeaders, ObjectOptions, FileEntry3>, ptL, ExtendedEventSink, IBoxApiSession, IChunkSink
	{
		public TertiaryStorageClient(TransferClient client) : base(client)
		{
		}
	}
	/// <summary>
	/// Declares pty, so IbmStorageProviderBase and IbmCloudStorage accept an instance as their
	/// listener.
	/// </summary>
	internal sealed class QuaternaryStorageClient : ptS<ContentHeaders, ObjectOptions, FileEntry3>, pty, SVf, ExtendedEventSink, IBoxApiSession, IChunkSink
	{
		public QuaternaryStorageClient(TransferClient client) : base(client)
		{
		}
	}
	/// <summary>
	/// Declares ptZ, the interface LinodeStorageBase checks its host for.
	/// </summary>
	internal sealed class QuinaryStorageClient : ptS<ContentHeaders, ObjectOptions, FileEntry3>, ptZ, SVf, ExtendedEventSink, IBoxApiSession, IChunkSink
	{
		public QuinaryStorageClient(TransferClient client) : base(client)
		{
		}
	}
	/// <summary>
	/// Declares pfS, the interface WasabiStorage checks its host for.
	/// </summary>
	internal sealed class SenaryStorageClient : ptS<ContentHeaders, ObjectOptions, FileEntry3>, pfS, SVf, ExtendedEventSink, IBoxApiSession, IChunkSink
	{
		public SenaryStorageClient(TransferClient client) : base(client)
		{
		}
	}
	/// <summary>
	/// Keeps two working-directory values: the caller's value in workingDirectory, and the value
	/// held by the base, which WriteChunk may replace with an OAuth access token. It has no
	/// listener field.
	/// </summary>
	internal class GoogleCloudStorage : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		private ItemList pendingQueue;
		private ItemList activeQueue;
		private ItemList completedQueue;
		/// <summary>
		/// Holds the value callers set. GetWorkingDirectory reads only this value, never the
		/// base's.
		/// </summary>
		private TextBuilder workingDirectory;
		private OAuthClient oauthClient;

		public GoogleCloudStorage(object host, object context) : base(host, context, 2)
		{
			pendingQueue = new ItemList();
			activeQueue = new ItemList();
			completedQueue = new ItemList();
			workingDirectory = new TextBuilder();
			// The OAuth client gets a null first argument, the shared context and this provider.
			// SetAuthParams then supplies the authorization endpoint, the token endpoint and the
			// scope.
			oauthClient = new OAuthClient(null, context, this);
			oauthClient.SetAuthParams("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
		}

		protected internal override ContentHeaders CreateRequest()
		{
			ContentHeaders item = new ContentHeaders();
			return item;
		}

		protected internal override ObjectOptions CreateResponse()
		{
			ObjectOptions item = new ObjectOptions();
			return item;
		}

		protected internal override FileEntry3 CreateErrorInfo()
		{
			FileEntry3 item = new FileEntry3();
			return item;
		}

		protected internal override ItemList GetPendingQueue()
		{
			ItemList queue = pendingQueue;
			return queue;
		}

		protected internal override ItemList GetActiveQueue()
		{
			ItemList queue = activeQueue;
			return queue;
		}

		protected internal override ItemList GetCompletedQueue()
		{
			ItemList queue = completedQueue;
			return queue;
		}

		/// <summary>
		/// Stores the value locally first and then in the base, so both hold the caller's value
		/// until WriteChunk overwrites the base copy.
		/// </summary>
		public override void SetWorkingDirectory(string value)
		{
			workingDirectory.C(value);
			base.SetWorkingDirectory(value);
		}

		/// <summary>
		/// Reads the local copy, so a token that WriteChunk wrote into the base is never reported
		/// back to callers.
		/// </summary>
		public override string GetWorkingDirectory()
		{
			string value = workingDirectory.E();
			return value;
		}

		/// <summary>
		/// Resets base state first, then clears the local directory with s() and re-applies the
		/// constructor's auth settings, leaving the auth setup as it was right after construction.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			workingDirectory.s();
			oauthClient.SetAuthParams("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
		}

		/// <summary>
		/// Checks keys in this order: AccessKey, SecretKey, the refused list, keys the OAuth client
		/// claims, LogLevel, then everything else through the base. For AccessKey and SecretKey, a
		/// bare key returns K() or ny(). A key with a value is stored through Y or Ks, and the
		/// method then returns an empty string.
		/// </summary>
		protected internal override string ValidateConfig(ConfigEntry entry)
		{
			bool skip = !entry.KeyIs("AccessKey");
			if (!skip)
			{
				skip = !entry.IsBareKey();
				if (!skip)
				{
					return K();
				}
				Y(entry.GetValue());
			}
			else
			{
				skip = !entry.KeyIs("SecretKey");
				if (!skip)
				{
					skip = !entry.IsBareKey();
					if (!skip)
					{
						return ny();
					}
					Ks(entry.GetValue());
				}
				else
				{
					// Any key in this list is refused with error 202. For example, MaxParts=5
					// throws here instead of reaching base.ValidateConfig.
					skip = !entry.KeyIs("CopyPartRange") && !entry.KeyIs("EnableTransferAcceleration") && !entry.KeyIs("IncludePartMD5") && !entry.KeyIs("MaxParts") && !entry.KeyIs("PartNumberMarker") && !entry.KeyIs("ProductToken") && !entry.KeyIs("ResponseCacheControl") && !entry.KeyIs("ResponseContentDisposition") && !entry.KeyIs("ResponseContentEncoding") && !entry.KeyIs("ResponseContentLanguage") && !entry.KeyIs("ResponseContentType") && !entry.KeyIs("ResponseExpires") && !entry.KeyIs("SessionToken") && !entry.KeyIs("SimpleUploadLimit") && !entry.KeyIs("UserToken") && !entry.KeyIs("UseServerSideEncryption") && !entry.KeyIs("UseTransferAcceleration");
					if (!skip)
					{
						throw new ArchiveException(202, "Unknown config property name \"" + entry.GetKey() + "\".");
					}
					// When IsUnsupportedParam reports the entry, ApplyParam's result is returned
					// and the base never sees the entry.
					skip = oauthClient == null || !oauthClient.IsUnsupportedParam(entry);
					if (!skip)
					{
						return oauthClient.ApplyParam(entry);
					}
					// A bare LogLevel key goes only to the base. An assignment is applied to the
					// OAuth client first and then to the base, so both receive the new value.
					skip = !entry.KeyIs("LogLevel");
					if (!skip)
					{
						skip = !entry.IsBareKey();
						if (!skip)
						{
							return base.ValidateConfig(entry);
						}
						oauthClient.ApplyParam(entry);
						return base.ValidateConfig(entry);
					}
					return base.ValidateConfig(entry);
				}
			}
			return "";
		}

		/// <summary>
		/// Before each chunk is written, if HasValidToken() is true and x() on workingDirectory
		/// returns 0, the access token is placed in the base working directory. Otherwise the write
		/// proceeds untouched.
		/// </summary>
		protected internal override void WriteChunk(string path, int method, byte[] data, int length, bool flag)
		{
			bool skip = !oauthClient.HasValidToken() || workingDirectory.x() != 0;
			if (!skip)
			{
				// If the OAuth client is enabled, a token is fetched first with false passed to
				// FetchAccessToken. GetAccessToken is read in either case.
				skip = !oauthClient.IsEnabled();
				if (!skip)
				{
					oauthClient.FetchAccessToken(false);
				}
				// Calls the base setter directly, bypassing this class's override, so the local
				// workingDirectory is not overwritten with the token.
				base.SetWorkingDirectory(oauthClient.GetAccessToken());
			}
			base.WriteChunk(path, method, data, length, flag);
		}

		/// <summary>
		/// Empty body: transfer progress reported to this provider is discarded.
		/// </summary>
		public override void ForwardTransferProgress(int status, string bucket, string key, long size, string modified, string etag, string storageClass)
		{
		}
	}
	/// <summary>
	/// Adds path-based bucket operations. Each public method builds new TextBuilder parts from its
	/// own argument, so no call depends on parts left over from another call.
	/// </summary>
	internal sealed class GoogleCloudFileOperations : GoogleCloudStorage
	{
		private TransferClient transferClient;

		public GoogleCloudFileOperations(object host, object context, TransferClient client) : base(host, context)
		{
			transferClient = client;
		}

		/// <summary>
		/// Reports existence by whether KG(name) returns normally. Any ArchiveException means
		/// false, while exceptions of other types propagate to the caller.
		/// </summary>
		private bool ItemExists(string name)
		{
			bool exists;
			try
			{
				KG(name);
				exists = true;
			}
			catch (ArchiveException)
			{
				exists = false;
			}
			return exists;
		}

		/// <summary>
		/// Shared guard: when x() on bucket returns 0, ArchiveException 604 is thrown before any
		/// request is made. Otherwise the bucket text goes to C.
		/// </summary>
		private void SelectBucket(TextBuilder bucket)
		{
			bool hasBucket = !(bucket.x() == 0);
			if (!hasBucket)
			{
				throw new ArchiveException(604, "RemotePath must be specified.");
			}
			C(bucket.E());
		}

		/// <summary>
		/// SplitLastSegment fills bucket and name from path. A bucket is required, and the name
		/// part goes to KI.
		/// </summary>
		public void CreateFolder(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			KI(name.E());
		}

		public void DeleteFolder(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			KP(name.E());
		}

		/// <summary>
		/// With no bucket part, nI() is called and no listing options are touched. Otherwise C is
		/// called directly rather than through SelectBucket, so this method never raises 604.
		/// </summary>
		public void ScanDirectory(string path, bool recursive)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder prefix = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, prefix, true);
			bool hasBucket = !(bucket.x() == 0);
			if (!hasBucket)
			{
				nI();
			}
			else
			{
				C(bucket.E());
				// A non-recursive scan calls o("/") before listing, while a recursive scan leaves
				// o alone.
				hasBucket = recursive;
				if (!hasBucket)
				{
					base.o("/");
				}
				// A non-empty prefix has q("/") applied when Nl("/") is false, and is then passed
				// to KK together with Kq(true).
				bool hasPrefix = prefix.x() > 0;
				if (hasPrefix)
				{
					bool endsWithSlash = prefix.Nl("/");
					if (!endsWithSlash)
					{
						prefix.q("/");
					}
					KK(prefix.E());
					Kq(true);
				}
				// nS() runs at least once and repeats while m(nK()) is greater than 0.
				try
				{
					do
					{
						nS();
					} while (((ByteConstants)this).m(nK()) > 0);
				}
				finally
				{
					// This finally block runs even when nS() throws. It sets o, KK and KY back to
					// empty strings and Kq to false, so the next operation on this object does not
					// inherit this scan's settings.
					base.o("");
					KK("");
					KY("");
					Kq(false);
				}
			}
		}

		/// <summary>
		/// An empty name calls nB() on the selected bucket. Otherwise the name has q("/") applied
		/// if Nl("/") is false and is passed to KN.
		/// </summary>
		public void DeleteItem(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool hasName = !(name.x() == 0);
			if (!hasName)
			{
				nB();
			}
			else
			{
				hasName = name.Nl("/");
				if (!hasName)
				{
					name.q("/");
				}
				KN(name.E());
			}
		}

		/// <summary>
		/// Without a name, each entry the listing places in the active queue has its
		/// GetContentType() value passed to KI, and nc() runs at the end. With a name, only that
		/// name goes to KI.
		/// </summary>
		public void ListFiles(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool hasName = !(name.x() == 0);
			if (!hasName)
			{
				nS();
				// Trace: if nS() leaves three items, indices 0, 1 and 2 are handled. At index 3,
				// m(nK()) is checked; if it is greater than 0, nS() runs again and index restarts
				// at 0 for the new contents.
				int index = 0;
				while (true)
				{
					if (index >= GetActiveQueue().Count)
					{
						if (((ByteConstants)this).m(nK()) > 0)
						{
							nS();
							index = 0;
							continue;
						}
						break;
					}
					KI(((ObjectOptions)GetActiveQueue()[index]).GetContentType());
					index++;
				}
				nc();
			}
			else
			{
				hasName = name.Nl("/");
				if (!hasName)
				{
					name.q("/");
				}
				KI(name.E());
			}
		}

		/// <summary>
		/// Always throws ArchiveException 601; neither argument is examined.
		/// </summary>
		public void RenameFile(string source, string destination)
		{
			throw new ArchiveException(601, "RenameFile is not supported for GoogleStorage.");
		}

		/// <summary>
		/// With overwrite true, the || short-circuits past ItemExists, so KG is never called. With
		/// overwrite false, an existing name raises 608 before KN runs.
		/// </summary>
		public void UploadFile(string path, bool overwrite)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool allowed = overwrite || !ItemExists(name.E());
			if (!allowed)
			{
				throw new ArchiveException(608, "Item with the same name already exists.");
			}
			KN(name.E());
		}

		/// <summary>
		/// Both paths are split first. The target bucket is checked before the source, so an empty
		/// destination bucket raises 604 even when the source is valid. SelectBucket(sourceBucket)
		/// runs last, so C's last argument is the source bucket when d receives the source name
		/// plus the target bucket and name.
		/// </summary>
		public void MoveFile(string source, string destination)
		{
			TextBuilder sourceBucket = new TextBuilder();
			TextBuilder sourceName = new TextBuilder();
			TextBuilder targetBucket = new TextBuilder();
			TextBuilder targetName = new TextBuilder();
			TransferBase.SplitLastSegment(source, sourceBucket, sourceName, true);
			TransferBase.SplitLastSegment(destination, targetBucket, targetName, true);
			SelectBucket(targetBucket);
			SelectBucket(sourceBucket);
			d(sourceName.E(), targetBucket.E(), targetName.E());
		}
	}
	/// <summary>
	/// Same factory and queue setup as WrappedStorageProvider, but it takes its listener from a pty
	/// host and filters config keys.
	/// </summary>
	internal class IbmStorageProviderBase : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		private ItemList pendingQueue;
		private ItemList activeQueue;
		private ItemList completedQueue;
		private pty listener;

		public IbmStorageProviderBase(object host, object context) : base(host, context, 7)
		{
			pendingQueue = new ItemList();
			activeQueue = new ItemList();
			completedQueue = new ItemList();
			listener = null;
			bool notListener = !(host is pty);
			if (!notListener)
			{
				listener = (pty)host;
			}
		}

		protected internal override ContentHeaders CreateRequest()
		{
			ContentHeaders item = new ContentHeaders();
			return item;
		}

		protected internal override ObjectOptions CreateResponse()
		{
			ObjectOptions item = new ObjectOptions();
			return item;
		}

		protected internal override FileEntry3 CreateErrorInfo()
		{
			FileEntry3 item = new FileEntry3();
			return item;
		}

		protected internal override ItemList GetPendingQueue()
		{
			ItemList queue = pendingQueue;
			return queue;
		}

		protected internal override ItemList GetActiveQueue()
		{
			ItemList queue = activeQueue;
			return queue;
		}

		protected internal override ItemList GetCompletedQueue()
		{
			ItemList queue = completedQueue;
			return queue;
		}

		/// <summary>
		/// Refuses these five keys with error 202 and passes every other entry to the base. For
		/// example, UserToken throws while LogLevel reaches base.ValidateConfig.
		/// </summary>
		protected internal override string ValidateConfig(ConfigEntry entry)
		{
			string result;
			bool unsupported = !entry.KeyIs("EnableTransferAcceleration") && !entry.KeyIs("UseTransferAcceleration") && !entry.KeyIs("ProductToken") && !entry.KeyIs("UserToken") && !entry.KeyIs("UseServerSideEncryption");
			if (!unsupported)
			{
				throw new ArchiveException(202, "Unknown config property name \"" + entry.GetKey() + "\".");
			}
			result = base.ValidateConfig(entry);
			return result;
		}

		/// <summary>
		/// Relays to Vh only when the host given to the constructor implemented pty.
		/// </summary>
		public override void ForwardFlags(int code, int flags, bool[] handled)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.Vh(code, flags, handled);
			}
		}

		public override void ForwardTransferProgress(int status, string bucket, string key, long size, string modified, string etag, string storageClass)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.R(status, bucket, key, size, modified, etag, storageClass);
			}
		}
	}
	/// <summary>
	/// Offers the same path operations as GoogleCloudFileOperations, on top of
	/// IbmStorageProviderBase's config filter and listener instead of the OAuth-backed provider.
	/// </summary>
	internal sealed class IbmCloudStorage : IbmStorageProviderBase
	{
		private TransferClient transferClient;

		public IbmCloudStorage(object host, object context, TransferClient client) : base(host, context)
		{
			transferClient = client;
		}

		/// <summary>
		/// As in the other ItemExists, only ArchiveException counts as not found.
		/// </summary>
		private bool ItemExists(string name)
		{
			bool exists;
			try
			{
				KG(name);
				exists = true;
			}
			catch (ArchiveException)
			{
				exists = false;
			}
			return exists;
		}

		private void SelectBucket(TextBuilder bucket)
		{
			bool hasBucket = !(bucket.x() == 0);
			if (!hasBucket)
			{
				throw new ArchiveException(604, "RemotePath must be specified.");
			}
			base.C(bucket.E());
		}

		public void CreateFolder(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			KI(name.E());
		}

		public void DeleteFolder(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			KP(name.E());
		}

		/// <summary>
		/// Bucket-less paths go to nI(). For a real bucket, the finally block restores o, KK, KY
		/// and Kq whether or not the listing loop throws.
		/// </summary>
		public void ScanDirectory(string path, bool recursive)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder prefix = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, prefix, true);
			bool hasBucket = !(bucket.x() == 0);
			if (!hasBucket)
			{
				nI();
			}
			else
			{
				base.C(bucket.E());
				hasBucket = recursive;
				if (!hasBucket)
				{
					o("/");
				}
				bool hasPrefix = prefix.x() > 0;
				if (hasPrefix)
				{
					bool endsWithSlash = prefix.Nl("/");
					if (!endsWithSlash)
					{
						prefix.q("/");
					}
					KK(prefix.E());
					Kq(true);
				}
				try
				{
					do
					{
						nS();
					} while (((ByteConstants)this).m(nK()) > 0);
				}
				finally
				{
					o("");
					KK("");
					KY("");
					Kq(false);
				}
			}
		}

		public void DeleteItem(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool hasName = !(name.x() == 0);
			if (!hasName)
			{
				nB();
			}
			else
			{
				hasName = name.Nl("/");
				if (!hasName)
				{
					name.q("/");
				}
				KN(name.E());
			}
		}

		/// <summary>
		/// Each active-queue batch is consumed in index order. When m(nK()) is greater than 0, nS()
		/// refills the queue and index starts again at 0.
		/// </summary>
		public void ListFiles(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool hasName = !(name.x() == 0);
			if (!hasName)
			{
				nS();
				int index = 0;
				while (true)
				{
					if (index >= GetActiveQueue().Count)
					{
						if (((ByteConstants)this).m(nK()) > 0)
						{
							nS();
							index = 0;
							continue;
						}
						break;
					}
					KI(((ObjectOptions)GetActiveQueue()[index]).GetContentType());
					index++;
				}
				nc();
			}
			else
			{
				hasName = name.Nl("/");
				if (!hasName)
				{
					name.q("/");
				}
				KI(name.E());
			}
		}

		/// <summary>
		/// Unsupported here: throws 601 whatever the input.
		/// </summary>
		public void RenameFile(string source, string destination)
		{
			throw new ArchiveException(601, "RenameFile is not supported for IBMStorage.");
		}

		/// <summary>
		/// The existence check runs only when overwrite is false, and a hit raises 608 before KN is
		/// called.
		/// </summary>
		public void UploadFile(string path, bool overwrite)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool allowed = overwrite || !ItemExists(name.E());
			if (!allowed)
			{
				throw new ArchiveException(608, "Item with the same name already exists.");
			}
			KN(name.E());
		}

		/// <summary>
		/// Validates the destination bucket before the source, and leaves the source bucket
		/// selected when d is called.
		/// </summary>
		public void MoveFile(string source, string destination)
		{
			TextBuilder sourceBucket = new TextBuilder();
			TextBuilder sourceName = new TextBuilder();
			TextBuilder targetBucket = new TextBuilder();
			TextBuilder targetName = new TextBuilder();
			TransferBase.SplitLastSegment(source, sourceBucket, sourceName, true);
			TransferBase.SplitLastSegment(destination, targetBucket, targetName, true);
			SelectBucket(targetBucket);
			SelectBucket(sourceBucket);
			d(sourceName.E(), targetBucket.E(), targetName.E());
		}
	}
	/// <summary>
	/// Same structure as IbmStorageProviderBase, except the listener comes from a ptZ host.
	/// </summary>
	internal class LinodeStorageBase : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		private ItemList pendingQueue;
		private ItemList activeQueue;
		private ItemList completedQueue;
		private ptZ listener;

		public LinodeStorageBase(object host, object context) : base(host, context, 9)
		{
			pendingQueue = new ItemList();
			activeQueue = new ItemList();
			completedQueue = new ItemList();
			listener = null;
			bool notListener = !(host is ptZ);
			if (!notListener)
			{
				listener = (ptZ)host;
			}
		}

		protected internal override ContentHeaders CreateRequest()
		{
			ContentHeaders item = new ContentHeaders();
			return item;
		}

		protected internal override ObjectOptions CreateResponse()
		{
			ObjectOptions item = new ObjectOptions();
			return item;
		}

		protected internal override FileEntry3 CreateErrorInfo()
		{
			FileEntry3 item = new FileEntry3();
			return item;
		}

		protected internal override ItemList GetPendingQueue()
		{
			ItemList queue = pendingQueue;
			return queue;
		}

		protected internal override ItemList GetActiveQueue()
		{
			ItemList queue = activeQueue;
			return queue;
		}

		protected internal override ItemList GetCompletedQueue()
		{
			ItemList queue = completedQueue;
			return queue;
		}

		/// <summary>
		/// Refuses the same five keys as IbmStorageProviderBase with error 202; all other keys
		/// reach the base.
		/// </summary>
		protected internal override string ValidateConfig(ConfigEntry entry)
		{
			string result;
			bool unsupported = !entry.KeyIs("EnableTransferAcceleration") && !entry.KeyIs("UseTransferAcceleration") && !entry.KeyIs("ProductToken") && !entry.KeyIs("UserToken") && !entry.KeyIs("UseServerSideEncryption");
			if (!unsupported)
			{
				throw new ArchiveException(202, "Unknown config property name \"" + entry.GetKey() + "\".");
			}
			result = base.ValidateConfig(entry);
			return result;
		}

		public override void ForwardFlags(int code, int flags, bool[] handled)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.Vh(code, flags, handled);
			}
		}

		public override void ForwardTransferProgress(int status, string bucket, string key, long size, string modified, string etag, string storageClass)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.R(status, bucket, key, size, modified, etag, storageClass);
			}
		}
	}
	/// <summary>
	/// Path operations identical in flow to IbmCloudStorage, running over LinodeStorageBase.
	/// </summary>
	internal sealed class LinodeFileOperations : LinodeStorageBase
	{
		private TransferClient transferClient;

		public LinodeFileOperations(object host, object context, TransferClient client) : base(host, context)
		{
			transferClient = client;
		}

		private bool ItemExists(string name)
		{
			bool exists;
			try
			{
				KG(name);
				exists = true;
			}
			catch (ArchiveException)
			{
				exists = false;
			}
			return exists;
		}

		/// <summary>
		/// Throws 604 for an empty bucket. Every operation below except ScanDirectory relies on
		/// this check.
		/// </summary>
		private void SelectBucket(TextBuilder bucket)
		{
			bool hasBucket = !(bucket.x() == 0);
			if (!hasBucket)
			{
				throw new ArchiveException(604, "RemotePath must be specified.");
			}
			C(bucket.E());
		}

		public void CreateFolder(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			KI(name.E());
		}

		public void DeleteFolder(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			KP(name.E());
		}

		public void ScanDirectory(string path, bool recursive)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder prefix = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, prefix, true);
			bool hasBucket = !(bucket.x() == 0);
			if (!hasBucket)
			{
				nI();
			}
			else
			{
				C(bucket.E());
				hasBucket = recursive;
				if (!hasBucket)
				{
					o("/");
				}
				bool hasPrefix = prefix.x() > 0;
				if (hasPrefix)
				{
					bool endsWithSlash = prefix.Nl("/");
					if (!endsWithSlash)
					{
						prefix.q("/");
					}
					KK(prefix.E());
					Kq(true);
				}
				try
				{
					do
					{
						nS();
					} while (((ByteConstants)this).m(nK()) > 0);
				}
				finally
				{
					// Clearing happens in finally, so a failed scan still leaves o, KK, KY and Kq
					// at their empty defaults.
					o("");
					KK("");
					KY("");
					Kq(false);
				}
			}
		}

		public void DeleteItem(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool hasName = !(name.x() == 0);
			if (!hasName)
			{
				nB();
			}
			else
			{
				hasName = name.Nl("/");
				if (!hasName)
				{
					name.q("/");
				}
				KN(name.E());
			}
		}

		public void ListFiles(string path)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			bool hasName = !(name.x() == 0);
			// An empty name takes the listing path, which walks every batch of results. A
			// non-empty name is passed to KI once.
			if (!hasName)
			{
				nS();
				int index = 0;
				while (true)
				{
					if (index >= GetActiveQueue().Count)
					{
						if (((ByteConstants)this).m(nK()) > 0)
						{
							nS();
							index = 0;
							continue;
						}
						break;
					}
					KI(((ObjectOptions)GetActiveQueue()[index]).GetContentType());
					index++;
				}
				nc();
			}
			else
			{
				hasName = name.Nl("/");
				if (!hasName)
				{
					name.q("/");
				}
				KI(name.E());
			}
		}

		public void RenameFile(string source, string destination)
		{
			throw new ArchiveException(601, "RenameFile is not supported for Linode.");
		}

		public void UploadFile(string path, bool overwrite)
		{
			TextBuilder bucket = new TextBuilder();
			TextBuilder name = new TextBuilder();
			TransferBase.SplitLastSegment(path, bucket, name, true);
			SelectBucket(bucket);
			// Short-circuit: ItemExists, and so KG, runs only when overwrite is false.
			bool allowed = overwrite || !ItemExists(name.E());
			if (!allowed)
			{
				throw new ArchiveException(608, "Item with the same name already exists.");
			}
			KN(name.E());
		}

		public void MoveFile(string source, string destination)
		{
			TextBuilder sourceBucket = new TextBuilder();
			TextBuilder sourceName = new TextBuilder();
			TextBuilder targetBucket = new TextBuilder();
			TextBuilder targetName = new TextBuilder();
			TransferBase.SplitLastSegment(source, sourceBucket, sourceName, true);
			TransferBase.SplitLastSegment(destination, targetBucket, targetName, true);
			// An empty target bucket fails first, then an empty source bucket. The source bucket
			// is selected last, before d runs.
			SelectBucket(targetBucket);
			SelectBucket(sourceBucket);
			d(sourceName.E(), targetBucket.E(), targetName.E());
		}
	}
	/// <summary>
	/// Same factory and queue setup as WrappedStorageProvider, with a ptr host as listener and a
	/// config filter.
	/// </summary>
	internal sealed class StorageClassAwareProvider : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		private ItemList pendingQueue;
		private ItemList activeQueue;
		private ItemList completedQueue;
		private ptr listener;

		public StorageClassAwareProvider(object host, object context) : base(host, context, 1)
		{
			pendingQueue = new ItemList();
			activeQueue = new ItemList();
			completedQueue = new ItemList();
			listener = null;
			bool notListener = !(host is ptr);
			if (!notListener)
			{
				listener = (ptr)host;
			}
		}

		protected internal override ContentHeaders CreateRequest()
		{
			ContentHeaders item = new ContentHeaders();
			return item;
		}

		protected internal override ObjectOptions CreateResponse()
		{
			ObjectOptions item = new ObjectOptions();
			return item;
		}

		protected internal override FileEntry3 CreateErrorInfo()
		{
			FileEntry3 item = new FileEntry3();
			return item;
		}

		protected internal override ItemList GetPendingQueue()
		{
			ItemList queue = pendingQueue;
			return queue;
		}

		protected internal override ItemList GetActiveQueue()
		{
			ItemList queue = activeQueue;
			return queue;
		}

		protected internal override ItemList GetCompletedQueue()
		{
			ItemList queue = completedQueue;
			return queue;
		}

		protected internal override string ValidateConfig(ConfigEntry entry)
		{
			string result;
			// Matches the IBM and Linode filters except that StorageClass is also refused, making
			// six rejected keys.
			bool unsupported = !entry.KeyIs("EnableTransferAcceleration") && !entry.KeyIs("UseTransferAcceleration") && !entry.KeyIs("StorageClass") && !entry.KeyIs("ProductToken") && !entry.KeyIs("UserToken") && !entry.KeyIs("UseServerSideEncryption");
			if (!unsupported)
			{
				throw new ArchiveException(202, "Unknown config property name \"" + entry.GetKey() + "\".");
			}
			result = base.ValidateConfig(entry);
			return result;
		}

		public override void ForwardFlags(int code, int flags, bool[] handled)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.Vh(code, flags, handled);
			}
		}

		public override void ForwardTransferProgress(int status, string bucket, string key, long size, string modified, string etag, string storageClass)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.R(status, bucket, key, size, modified, etag, storageClass);
			}
		}
	}
	/// <summary>
	/// Adds an OverwriteOnRename option and a copy request to the common provider setup, and relays
	/// callbacks to a pfS host.
	/// </summary>
	internal sealed class WasabiStorage : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		private ItemList pendingQueue;
		private ItemList activeQueue;
		private ItemList completedQueue;
		private pGG extraOptions;
		private pGV extraState;
		private pfS listener;
		/// <summary>
		/// Defaults to true through ResetOptions. It decides whether CopyObject sends the Overwrite
		/// header.
		/// </summary>
		private bool overwriteOnRename;

		public WasabiStorage(object host, object context) : base(host, context, 3)
		{
			pendingQueue = new ItemList();
			activeQueue = new ItemList();
			completedQueue = new ItemList();
			extraOptions = new pGG();
			extraState = new pGV();
			listener = null;
			bool notListener = !(host is pfS);
			if (!notListener)
			{
				listener = (pfS)host;
			}
			// Called last, after both option objects exist, because ResetOptions calls T() and K()
			// on them.
			ResetOptions();
		}

		/// <summary>
		/// Restores overwriteOnRename to true and calls T() and K() on the two option objects. It
		/// is used both at construction and on Reset.
		/// </summary>
		private void ResetOptions()
		{
			overwriteOnRename = true;
			extraOptions.T();
			extraState.K();
		}

		protected internal override ContentHeaders CreateRequest()
		{
			ContentHeaders item = new ContentHeaders();
			return item;
		}

		protected internal override ObjectOptions CreateResponse()
		{
			ObjectOptions item = new ObjectOptions();
			return item;
		}

		protected internal override FileEntry3 CreateErrorInfo()
		{
			FileEntry3 item = new FileEntry3();
			return item;
		}

		protected internal override ItemList GetPendingQueue()
		{
			ItemList queue = pendingQueue;
			return queue;
		}

		protected internal override ItemList GetActiveQueue()
		{
			ItemList queue = activeQueue;
			return queue;
		}

		protected internal override ItemList GetCompletedQueue()
		{
			ItemList queue = completedQueue;
			return queue;
		}

		/// <summary>
		/// Base state is reset first, then this class's options go back to their defaults.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			ResetOptions();
		}

		/// <summary>
		/// A bare OverwriteOnRename key returns the current value as text. Otherwise the value from
		/// GetBoolean is stored and an empty string is returned. The same six keys as
		/// StorageClassAwareProvider are refused with 202, and any other key goes to the base.
		/// </summary>
		protected internal override string ValidateConfig(ConfigEntry entry)
		{
			bool skip = !entry.KeyIs("OverwriteOnRename");
			if (!skip)
			{
				skip = !entry.IsBareKey();
				if (!skip)
				{
					// string.Concat formats the bool with ToString, so the result is "True" or
					// "False", for example "True" right after construction.
					return string.Concat(new object[]
					{
						overwriteOnRename
					});
				}
				overwriteOnRename = entry.GetBoolean();
			}
			else
			{
				skip = !entry.KeyIs("EnableTransferAcceleration") && !entry.KeyIs("UseTransferAcceleration") && !entry.KeyIs("StorageClass") && !entry.KeyIs("ProductToken") && !entry.KeyIs("UserToken") && !entry.KeyIs("UseServerSideEncryption");
				if (!skip)
				{
					throw new ArchiveException(202, "Unknown config property name \"" + entry.GetKey() + "\".");
				}
				return base.ValidateConfig(entry);
			}
			return "";
		}

		/// <summary>
		/// Public entry point: always copies with isPrefix false.
		/// </summary>
		public void CopyObject(string source, string destination)
		{
			this.CopyObject(source, destination, false);
		}

		/// <summary>
		/// Calls Ka(), then E fills url from esc.E() and source. Destination is always set as a
		/// header. Overwrite: true is added only when overwriteOnRename is set, and
		/// X-Wasabi-Prefix: true only when isPrefix is true. The request is then sent with method
		/// code 8 and an empty body string.
		/// </summary>
		private void CopyObject(string source, string destination, bool isPrefix)
		{
			Ka();
			TextBuilder url = new TextBuilder();
			E(esc.E(), source, url);
			SetHeader("Destination", destination);
			bool skip = !overwriteOnRename;
			if (!skip)
			{
				SetHeader("Overwrite", "true");
			}
			skip = !isPrefix;
			if (!skip)
			{
				SetHeader("X-Wasabi-Prefix", "true");
			}
			SendRequest(url.E(), 8, "");
		}

		public override void ForwardFlags(int code, int flags, bool[] handled)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.Vh(code, flags, handled);
			}
		}

		/// <summary>
		/// With no pfS host, progress callbacks are dropped.
		/// </summary>
		public override void ForwardTransferProgress(int status, string bucket, string key, long size, string modified, string etag, string storageClass)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.R(status, bucket, key, size, modified, etag, storageClass);
			}
		}
	}
}
