/*
 * Implements storage clients behind the Ita/Soe contract for Azure Data Lake Gen1 and Gen2, Azure
 * File Storage and Box, plus two wrappers. Each client maps fetch (ivv), list (ivi), delete (ivL)
 * and upload (hk) onto HTTP calls. In these four clients copy and move throw, and ivE/Ya notify
 * the response handler before the transport. Gen2 uploads go through ItQ, which splits the stream
 * into chunks, appends them concurrently as Itr jobs whose completion Itt counts, and then flushes
 * once every job has reported. Iue adds copy as a download to a temp file followed by an upload,
 * and IuC turns folder deletion into per-item deletes.
 */
using System;
using System.IO;
using System.Threading;

namespace rvp220H
{
	/// <summary>
	/// Data Lake Gen1 client that addresses files through a WebHDFS base URL built from the
	/// connection's account; upload goes through Itg rather than the chunked Gen2 path.
	/// </summary>
	internal sealed class ItY : Ita, Soe
	{
		private readonly Iod connection;

		private readonly Ioh handler;

		private readonly ItK client;

		private readonly string baseUrl;

		internal ItY(Iod connection, Ioh handler)
		{
			this.connection = connection;
			// Error paths are registered on the connection settings before any request, so a
			// failure reports the RemoteException message and exception fields.
			bool isNull = this.connection == null;
			if (!isNull)
			{
				IlW settings = this.connection.V();
				string[] paths = new string[1];
				paths[0] = "/json/RemoteException/message";
				string[] messagePaths = paths;
				paths = new string[1];
				paths[0] = "/json/RemoteException/exception";
				ShP.DF(settings, messagePaths, paths);
			}
			this.handler = handler;
			this.client = new ItK();
			this.baseUrl = ShP.bu("https://{0}.azuredatalakestore.net/webhdfs/v1", connection.l("Account"));
		}

		public void ivv(Ion file)
		{
			string account = this.connection.l("account");
			// IrY assembles the request URL from the base URL, the file path and an empty
			// parameter list; K() yields the final string passed to the GET.
			IrY request = new IrY();
			request.e(this.connection.F(), 0);
			request.r(this.baseUrl);
			request.S(file.J());
			request.C(new string[0], new string[0]);
			// The response body is streamed to handler and is not returned.
			this.client.D(this.connection.V(), this.handler, request.K(), account, "GET", null);
		}

		public IuZ ivi(Ion file)
		{
			IuY lister = new IuY();
			// Listing is delegated entirely to IuY with the same base URL.
			IuZ files = lister.b(this.connection, file.J(), this.baseUrl);
			return files;
		}

		/// <summary>
		/// A null handler is allowed; the transport's x() is still called.
		/// </summary>
		public void ivE()
		{
			bool isNull = this.handler == null;
			if (!isNull)
			{
				this.handler.P();
			}
			this.client.x();
		}

		public bool ivL(Ion file)
		{
			try
			{
				// Path, base URL and Recursive=true go to the IrM command as settings. Deletion
				// counts as successful only when at least one row comes back and yO reads that
				// first row's Success as true, with false as the fallback.
				IlW settings = this.connection.V();
				settings.cY("Path", file.J());
				settings.cY("baseurl", ShP.bu("https://{0}.azuredatalakestore.net/webhdfs/v1", this.connection.l("account")));
				settings.cY("Recursive", "true");
				IlW[] rows = this.connection.F().NE(new IrM(), settings);
				return rows != null && rows.Length > 0 && ShP.yO(rows[0].jE("Success"), false);
			}
			catch (Exception ex)
			{
				// Any failure is logged and reported as false rather than thrown.
				IoK.n(this.connection.m(), ex);
				return false;
			}
		}

		public void hf(Ion source, Ion target)
		{
			throw new Snh("The 'COPY' operation is not supported for this storage.");
		}

		public void ht(Ion source, Ion target)
		{
			throw new Snh("The 'MOVE' operation is not supported for this storage.");
		}

		public void hk(Ion file, CoY source)
		{
			new Itg(this.connection).e(file.J(), source);
		}

		public void Ya()
		{
			bool isNull = this.handler == null;
			if (!isNull)
			{
				this.handler.A();
			}
			this.client.n();
		}

		/// <summary>
		/// Returns the single IoF kind this client serves.
		/// </summary>
		public static IoF[] I()
		{
			IoF[] array = new IoF[1];
			array[0] = (IoF)16;
			return array;
		}
	}
	/// <summary>
	/// Uploads one stream to a Gen2 path: it creates the file, appends the chunks in parallel, then
	/// flushes.
	/// </summary>
	internal sealed class ItQ
	{
		private readonly Iod connection;

		/// <summary>
		/// Static, so every upload in the process polls on this one monitor.
		/// </summary>
		private static object SyncRoot = new object();

		public ItQ(Iod connection)
		{
			this.connection = connection;
		}

		public void b(string path, CoY source)
		{
			// Chunk size in megabytes comes from l("ChunkSize"), falling back to W("ChunkSize")
			// and then to 10; 10 gives 10 * 1024 * 1024 = 10485760 bytes.
			int chunkMegabytes = ShP.yR(this.connection.l("ChunkSize"), ShP.yR(this.connection.W("ChunkSize"), 10));
			int chunkSize = chunkMegabytes * 1024 * 1024;
			string filePath = ItW.u(this.connection.m("ADLGen2FileSystem"), path, false);
			string url = this.connection.m("ADLGen2Domain") + filePath;
			ItK client = new ItK();
			// PUT with resource=file creates the empty target, and it must come before any append.
			client.J(this.connection.V(), url + "?resource=file&timeout=901", this.connection.m("ADLGen2Account"), "PUT", null);
			long position = 0L;
			int jobCount = 0;
			Itt listener = new Itt();
			// Jobs run on the pump, and listener counts each job as it finishes.
			eKv pump = new eKv(listener, this.connection.y());
			while (true)
			{
				// A new buffer is needed for each chunk because the queued Itr keeps a reference
				// to its array while the loop reads the next chunk.
				byte[] buffer = new byte[chunkSize];
				try
				{
					int read = source.T(buffer, 0, chunkSize);
					if (read > 0)
					{
						// A short final read is copied into an array of exactly that size, so the
						// append sends only the bytes actually read.
						if (read != chunkSize)
						{
							MemoryStream memoryStream = new MemoryStream();
							memoryStream.Write(buffer, 0, read);
							buffer = memoryStream.ToArray();
						}
						// Each job carries its byte offset. Example with 10 MB chunks and a 25 MB
						// stream: offsets 0, 10485760 and 20971520, and the last job holds 5242880
						// bytes.
						pump.H(new Itr(++jobCount, url, buffer, position, this.connection));
						// position ends as the total byte count, which the flush needs.
						position += read;
					}
					else
					{
						// At end of stream, poll in short waits until every queued job has
						// reported success or failure.
						do
						{
							lock (ItQ.SyncRoot)
							{
								ShP.bd(ItQ.SyncRoot, 20);
							}
						}
						while (listener.n() < jobCount);
						// If any append failed, the flush is skipped and the failure is raised.
						if (listener.u() != null)
						{
							throw new SFC("AzureDataLakeGen2ConcurrentUploadManager", ShP.YR(listener.u()));
						}
						// Flushing at the total length commits the appended data; in the 25 MB
						// example position is 26214400.
						client.J(this.connection.V(), url + "?action=flush&position=" + position.ToString() + "&retainUncommittedData=false&timeout=901", this.connection.m("ADLGen2Account"), "PATCH", null);
						return;
					}
				}
				catch (IOException ex)
				{
					// Read errors are logged and rethrown as SFC without waiting for the jobs
					// already queued.
					IoK.n(this.connection.m(), ex);
					throw new SFC("AzureDataLakeGen2ConcurrentUploadManager", ShP.YR(ex));
				}
			}
		}
	}
	/// <summary>
	/// One append request: a PATCH with action=append at this chunk's offset.
	/// </summary>
	internal sealed class Itr : eXt
	{
		private readonly int index;
		private readonly string url;
		private readonly long position;
		private readonly byte[] data;
		private readonly Iod connection;

		public Itr(int index, string url, byte[] data, long position, Iod connection)
		{
			this.index = index;
			this.url = url;
			this.position = position;
			this.data = data;
			this.connection = connection;
		}

		public void OR(ear pump)
		{
			// Each job builds its own ItK, so concurrent jobs share no transport object.
			ItK client = new ItK();
			client.H(this.connection.V(), this.url + "?action=append&position=" + this.position.ToString() + "&timeout=901", this.connection.m("ADLGen2Account"), "PATCH", null, this.data);
		}

		/// <summary>
		/// Jobs are numbered from 1 because ItQ pre-increments its counter; the third chunk is job
		/// 3.
		/// </summary>
		public string Mi()
		{
			return "AzureDataLakeGen2AppendSessionJob-" + this.index.ToString();
		}
	}
	/// <summary>
	/// Tracks pump outcomes for ItQ; only the finish callbacks record anything, and the others are
	/// no-ops.
	/// </summary>
	internal sealed class Itt : eXu
	{
		private Exception error;

		private int completedCount = 0;

		public void Oj(ear pump)
		{
		}

		public void Os(ear pump)
		{
		}

		public void OZ(ear pump)
		{
		}

		public void tZ(ear pump, eXt job)
		{
		}

		public void kv(ear pump, eXt job)
		{
			// Interlocked keeps the count exact if callbacks arrive concurrently.
			Interlocked.Increment(ref this.completedCount);
		}

		/// <summary>
		/// Failures also count as completed, so ItQ's wait still ends; only the most recent error
		/// is kept.
		/// </summary>
		public void fG(ear pump, eXt job, Exception ex)
		{
			Interlocked.Increment(ref this.completedCount);
			this.error = ex;
		}

		public Exception u()
		{
			Exception error = this.error;
			return error;
		}

		public int n()
		{
			int count = this.completedCount;
			return count;
		}
	}
	/// <summary>
	/// Data Lake Gen2 client that addresses items as ADLGen2Domain followed by the file system and
	/// path.
	/// </summary>
	internal sealed class Itu : Ita, Soe
	{
		private readonly Iod connection;

		private readonly Ioh handler;

		private readonly ItK client;

		internal Itu(Iod connection, Ioh handler)
		{
			this.connection = connection;
			bool isNull = this.connection == null;
			if (!isNull)
			{
				IlW settings = this.connection.V();
				string[] paths = new string[1];
				paths[0] = "/json/error/message";
				string[] messagePaths = paths;
				paths = new string[1];
				paths[0] = "/json/error/code";
				ShP.DF(settings, messagePaths, paths);
			}
			this.handler = handler;
			this.client = new ItK();
		}

		public void ivv(Ion file)
		{
			// ItW.u joins the path onto the file system, and the result is appended directly to
			// the domain.
			string filePath = ItW.u(this.connection.m("ADLGen2FileSystem"), file.J(), false);
			string url = this.connection.m("ADLGen2Domain") + filePath;
			this.client.D(this.connection.V(), this.handler, url, this.connection.m("ADLGen2Account"), "GET", null);
		}

		public IuZ ivi(Ion file)
		{
			// Ito shares this client, so paging headers are read from the same transport that ivE
			// and Ya control.
			Ito lister = new Ito(this.client, this.connection);
			IuZ files = lister.I(file.J());
			return files;
		}

		public void ivE()
		{
			bool isNull = this.handler == null;
			if (!isNull)
			{
				this.handler.P();
			}
			this.client.x();
		}

		public bool ivL(Ion file)
		{
			try
			{
				// A trailing slash is trimmed, so a folder path such as "dir/" addresses "dir".
				string path = file.J();
				bool flag = !path.EndsWith("/");
				if (!flag)
				{
					path = ICY.F(path, 0, path.Length - 1);
				}
				string continuation = null;
				// Deletion is paged: while the response carries x-ms-continuation, the DELETE is
				// sent again with that token.
				do
				{
					string filePath = ItW.u(this.connection.m("ADLGen2FileSystem"), path, false);
					string url = this.connection.m("ADLGen2Domain") + filePath + "?recursive=true";
					// Timeout is appended only when l("Timeout") is non-empty.
					flag = ShP.wL(this.connection.l("Timeout"));
					if (!flag)
					{
						url = url + "&timeout=" + this.connection.l("Timeout");
					}
					if (continuation != null)
					{
						url = url + "&continuation=" + continuation;
					}
					this.client.J(this.connection.V(), url, this.connection.m("ADLGen2Account"), "DELETE", null);
					ICb headers = this.client.b();
					continuation = null;
					flag = headers == null || !headers.ContainsKey("x-ms-continuation");
					if (!flag)
					{
						continuation = (string)headers.A("x-ms-continuation");
					}
				}
				while (continuation != null);
				// Reaching this point means every page succeeded.
				return true;
			}
			catch (Exception ex)
			{
				IoK.n(this.connection.m(), ex);
				return false;
			}
		}

		public void hf(Ion source, Ion target)
		{
			throw new Snh("The 'COPY' operation is not supported for this storage.");
		}

		public void ht(Ion source, Ion target)
		{
			throw new Snh("The 'MOVE' operation is not supported for this storage.");
		}

		public void hk(Ion file, CoY source)
		{
			// Uploads use the chunked concurrent path in ItQ.
			new ItQ(this.connection).b(file.J(), source);
		}

		public void Ya()
		{
			bool isNull = this.handler == null;
			if (!isNull)
			{
				this.handler.A();
			}
			this.client.n();
		}

		/// <summary>
		/// Returns the two IoF kinds this client serves; 14 is also the kind Ito stamps on listed
		/// items.
		/// </summary>
		public static IoF[] J()
		{
			IoF[] array = new IoF[2];
			array[0] = (IoF)14;
			array[1] = (IoF)15;
			return array;
		}
	}
	/// <summary>
	/// Builds a Gen2 listing by acting as the row listener for SjM; items is reset on each call to
	/// I.
	/// </summary>
	internal sealed class Ito : Sbo
	{
		private readonly ItK client;

		private readonly Iod connection;

		private IuZ items;

		public Ito(ItK client, Iod connection)
		{
			this.client = client;
			this.connection = connection;
		}

		public IuZ I(string path)
		{
			this.items = IoK.x(this.connection);
			string continuation = null;
			// An empty path yields only the file system, because the directory goes in the query
			// instead.
			string fileSystem = ItW.u(this.connection.m("ADLGen2FileSystem"), "", false);
			IuZ result;
			do
			{
				// IncludeSubDirectories controls recursive listing and defaults to false.
				string url = this.connection.m("ADLGen2Domain") + fileSystem + this.BuildQuery(path, continuation, ShP.yO(this.connection.l("IncludeSubDirectories"), false));
				string response = this.client.J(this.connection.V(), url, this.connection.m("ADLGen2Account"), "GET", null);
				continuation = null;
				ICb headers = this.client.b();
				bool hasNoContinuation = headers == null || !headers.ContainsKey("x-ms-continuation");
				if (!hasNoContinuation)
				{
					continuation = (string)headers.A("x-ms-continuation");
				}
				// The rows of each page under /json/paths/ are fed to NG, which appends them to
				// items.
				SjM parser = new SjM(this.connection.F());
				parser.S(this);
				parser.e(response, "/json/paths/");
			}
			while (continuation != null);
			// A single non-folder item that matches the requested path (by yW) means a file rather
			// than a folder was listed, so an empty collection is returned instead.
			bool keepItems = this.items.Gs() != 1 || this.items.GL(0).W() || !ShP.yW(this.items.GL(0).J(), path);
			if (keepItems)
			{
				result = this.items;
			}
			else
			{
				result = IoK.x(this.connection);
			}
			return result;
		}

		/// <summary>
		/// A directory of "/" means the file system root, so no directory parameter is sent. A
		/// trailing slash is trimmed on every request, paged requests included.
		/// </summary>
		private string BuildQuery(string directory, string continuation, bool recursive)
		{
			bool flag = !directory.Equals("/");
			if (!flag)
			{
				directory = "";
			}
			eKe<ShC> parameters = new eKe<ShC>();
			// recursive is lowercased, so true is sent as "true".
			parameters.Add(new ShC("recursive", ShP.hj(recursive).ToLower()));
			parameters.Add(new ShC("resource", "filesystem"));
			parameters.Add(new ShC("timeout", "901"));
			// When both directory and continuation are present, both are sent; otherwise only the
			// non-empty one is added.
			flag = (ShP.wL(directory) || ShP.wL(continuation));
			if (!flag)
			{
				parameters.Add(new ShC("continuation", continuation));
				// ItW.K drops a trailing slash or backslash, so "logs/" is sent as "logs".
				parameters.Add(new ShC("directory", ItW.K(directory)));
			}
			else
			{
				flag = ShP.wL(directory);
				if (!flag)
				{
					parameters.Add(new ShC("directory", ItW.K(directory)));
				}
				else
				{
					flag = ShP.wL(continuation);
					if (!flag)
					{
						parameters.Add(new ShC("continuation", continuation));
					}
				}
			}
			return SoS.z(parameters);
		}

		public void NG(CWh row)
		{
			// Folders get a trailing slash in their path and are marked as not files; the name is
			// the last segment of the slash-split path.
			IlW values = row.sU();
			bool isDirectory = ShP.yO(values.jE("isDirectory"), false);
			string path = values.jE("name");
			string[] parts = ShP.Di(path, true, "/");
			string name = parts[parts.Length - 1];
			// A missing lastmodified yields -1.
			long lastModified = (!ShP.wL(values.jE("lastmodified"))) ? SFP.r(values.jE("lastmodified")).Xi() : -1L;
			this.items.Add(new Ion((IoF)14, path + (isDirectory ? "/" : ""), name, !isDirectory, lastModified));
		}
	}
	internal sealed class ItW
	{
		public static string K(string path)
		{
			string result;
			bool flag = !path.EndsWith("/") && !path.EndsWith("\\");
			if (!flag)
			{
				result = ICY.F(path, 0, path.Length - 1);
			}
			else
			{
				result = path;
			}
			return result;
		}

		/// <summary>
		/// Joins file system and path with a slash unless the path is empty or already starts with
		/// one; leadingSlash adds a slash before the file system if it has none. Example: ("fs",
		/// "a/b", false) gives "fs/a/b" before wk is applied.
		/// </summary>
		public static string u(string fileSystem, string path, bool leadingSlash)
		{
			string value = ShP.wk(ShP.by("{0}{1}{2}", new string[] {
				((leadingSlash && !fileSystem.StartsWith("/")) ? "/" : "") + fileSystem,
				(path.StartsWith("/") || path.Length == 0) ? "" : "/",
				path
			}));
			return value;
		}

		public static string A(string uri, string account, string environment)
		{
			string value = ShP.by("http{0}://{1}.{2}/", new string[] {
				uri.StartsWith("abfss://") ? "s" : "",
				account,
				GetDfsDomain(environment)
			});
			return value;
		}

		private static string GetDfsDomain(string environment)
		{
			string result;
			// Only USGOVT, compared with yW, selects the government domain; any other value gets
			// the public one.
			bool isNotGovernment = !ShP.yW(environment, "USGOVT");
			if (!isNotGovernment)
			{
				result = "dfs.core.usgovcloudapi.net";
			}
			else
			{
				result = "dfs.core.windows.net";
			}
			return result;
		}
	}
	/// <summary>
	/// Azure File Storage client built on Iul; paths take the form share/path.
	/// </summary>
	internal class ItZ : Ita, Soe
	{
		private Iul client;
		private readonly Iod connection;
		private readonly Ioh handler;
		public ItZ(Iod connection, Ioh handler)
		{
			this.connection = connection;
			this.handler = handler;
			this.Initialize(connection);
		}
		public void ivv(Ion file)
		{
			// The first segment is the share and the rest is the file path; an empty remainder
			// throws.
			string share = ItZ.GetPathPart(file.J(), true);
			string path = ItZ.GetPathPart(file.J(), false);
			bool flag = !ShP.wL(path);
			if (!flag)
			{
				throw new Snh("Could not find resource path!");
			}
			// Selects the share, attaches the handler as event sink, then downloads the path.
			this.client.T(share);
			this.client.u(this.handler);
			this.client.W(path);
		}
		public IuZ ivi(Ion file)
		{
			string share = ItZ.GetPathPart(file.J(), true);
			string path = ItZ.GetPathPart(file.J(), false);
			this.client.T(share);
			// Item paths are built from the requested path with a trailing slash, so "share/dir"
			// plus "f.txt" gives "share/dir/f.txt".
			string basePath = file.J();
			bool flag = !basePath.EndsWith("/");
			if (flag)
			{
				basePath += "/";
			}
			IuZ result = IoK.x(this.connection);
			try
			{
				// m(path) fetches a page, and the loop repeats while u() is non-empty.
				do
				{
					this.client.m(path);
					for (int i = 0; i < this.client.n(); i++)
					{
						string name = this.client.P(i);
						flag = !ShP.wL(name);
						if (flag)
						{
							long lastModified = !ShP.wL(this.client.r(i)) ? SFP.r(this.client.r(i)).Xi() : -1L;
							// K(i) == 0 marks an entry as a file.
							result.Add(new Ion(this.connection.T(), basePath + name, name, this.client.K(i) == 0, lastModified));
						}
					}
					flag = !ShP.wL(this.client.u());
				}
				while (flag);
			}
			catch (Exception ex)
			{
				IoK.n(this.connection.m(), ex);
				// ResourceNotFound errors return what was gathered so far; other errors are
				// rethrown as Snh.
				flag = ShP.YR(ex).Contains("ResourceNotFound");
				if (!flag)
				{
					throw new Snh(ex);
				}
			}
			return result;
		}
		public void ivE()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.P();
			}
			this.client.D();
		}
		/// <summary>
		/// No delete request is made for file shares; the call reports false.
		/// </summary>
		public bool ivL(Ion file)
		{
			bool result = false;
			return result;
		}
		public void hf(Ion source, Ion target)
		{
			throw new Snh("The 'COPY' operation is not supported for this storage.");
		}
		public void ht(Ion source, Ion target)
		{
			throw new Snh("The 'MOVE' operation is not supported for this storage.");
		}
		public void hk(Ion file, CoY source)
		{
			throw new Snh("The 'UPLOAD' operation is not supported for this storage.");
		}
		public void Ya()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.A();
			}
			this.client.Dispose();
		}
		public static IoF[] e()
		{
			IoF[] result = new IoF[]
			{
				(IoF)23
			};
			return result;
		}
		/// <summary>
		/// Requires AzureStorageAccount. It authenticates with AzureAccessKey when that is set,
		/// otherwise with AzureSharedAccessSignature, and throws if neither is set. The key is
		/// decoded with Yv only to reject a non-base-64 value before use.
		/// </summary>
		private void Initialize(Iod settings)
		{
			this.client = new Iul(settings);
			this.client.aw("FollowRedirects=1");
			// Timeout falls back to 60 when W("Timeout") gives no number.
			this.client.y(ShP.yR(this.connection.W("Timeout"), 60));
			this.client.aw("KeepAlive=" + ShP.hj(ShP.yO(settings.W("UseHTTPKeepAlive"), true)));
			this.client.aw("TransferredDataLimit=10000000");
			string account = this.connection.W("AzureStorageAccount");
			string accessKey = this.connection.W("AzureAccessKey");
			string sharedAccessSignature = this.connection.W("AzureSharedAccessSignature");
			bool flag = !ShP.wL(account);
			if (!flag)
			{
				throw new Snh("AzureStorageAccount is required to connect to Azure File Storage.");
			}
			this.client.o(account);
			flag = !ShP.wL(accessKey);
			if (flag)
			{
				try
				{
					ShP.Yv(accessKey);
				}
				catch (Exception)
				{
					throw new Snh("The provided AzureAccessKey is not a valid Base-64 string.");
				}
				this.client.A(accessKey);
			}
			else
			{
				flag = !ShP.wL(sharedAccessSignature);
				if (flag)
				{
					this.client.aw("SharedAccessSignature=" + sharedAccessSignature);
				}
				else
				{
					throw new Snh("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature");
				}
			}
			// The endpoint and the Itj options are applied after the credentials.
			ItZ.ApplyEndpoint(this.client, settings);
			Itj.D(this.client, settings);
			Itj.b(this.client, settings);
			Itj.A((Itj.Jb)this.client, settings);
			Itj.o(this.client, settings);
		}
		/// <summary>
		/// Splits at the first slash: share=true returns the part before it, share=false the part
		/// after. Example: "docs/a/b.txt" gives "docs" and "a/b.txt". With no slash both calls
		/// return null, and a leading slash leaves the share empty, which throws.
		/// </summary>
		private static string GetPathPart(string fullPath, bool share)
		{
			string text = null;
			int index = fullPath.IndexOf("/");
			string result;
			bool flag = index == -1;
			if (!flag)
			{
				flag = !share;
				if (!flag)
				{
					text = ICY.F(fullPath, 0, index);
					flag = !ShP.wL(text);
					if (!flag)
					{
						throw new Snh("Could not find Azure file share!");
					}
				}
				else
				{
					text = ICY.J(fullPath, index + 1);
				}
			}
			result = text;
			return result;
		}
		private static void ApplyEndpoint(Iul client, Iod settings)
		{
			// Environment defaults to GLOBAL, and unrecognised values keep the public suffix.
			string environment = ShP.yP(settings.l("AzureEnvironment"), "GLOBAL");
			string value = ".core.windows.net";
			bool flag = ShP.yW(environment, "USGOVT") || ShP.yW(environment, "USGOVTDOD");
			if (flag)
			{
				value = ".core.usgovcloudapi.net";
			}
			else
			{
				flag = ShP.yW(environment, "GERMANY");
				if (flag)
				{
					value = ".core.cloudapi.de";
				}
				else
				{
					flag = ShP.yW(environment, "CHINA");
					if (flag)
					{
						value = ".core.chinacloudapi.cn";
					}
				}
			}
			client.aw("Endpoint=" + value);
		}
	}
	/// <summary>
	/// Transport for Azure File Storage that sends logging and certificate checks to an event sink
	/// when one is attached, and otherwise to local configuration.
	/// </summary>
	internal sealed class Iul : SPC, Itj.Jb, Itj.Js, Itj.JD, Itj.JE
	{
		private readonly string serverCert;

		private readonly string logFile;

		private readonly Iod connection;

		private readonly eKe<string> logModes;

		private SPe eventSink;

		public Iul(Iod connection)
		{
			this.connection = connection;
			// SSLCert is the fallback when SSLServerCert is not set.
			this.serverCert = ShP.yP(connection.l("SSLServerCert"), connection.l("SSLCert"));
			this.logFile = connection.l("Logfile");
			this.logModes = Itj.n(connection);
		}

		public void u(object sink)
		{
			this.eventSink = (SPe)sink;
			// A reference is kept so f and N can tell whether a sink is attached.
			base.u(this.eventSink);
		}

		public override void f(int level, string message, string type)
		{
			bool flag = this.eventSink != null;
			if (flag)
			{
				this.eventSink.@is(level, message, type);
			}
			else
			{
				// Without a sink, messages are written only when a Logfile is configured and are
				// dropped otherwise.
				flag = !ShP.wL(this.logFile);
				if (flag)
				{
					Itj.J(this.connection, this.logModes, this.logFile, level, message, type);
				}
			}
		}

		public override void N(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			bool flag = this.eventSink != null;
			if (flag)
			{
				this.eventSink.iL(certEncoded, certSubject, certIssuer, status, accept);
			}
			else
			{
				// Only a certificate not yet accepted is checked against serverCert through Sbg.D;
				// an SFC there leaves it rejected.
				flag = !accept[0];
				if (flag)
				{
					try
					{
						accept[0] = Sbg.D(this.serverCert, this.logFile, certEncoded, false);
					}
					catch (SFC)
					{
					}
				}
			}
		}
	}
	/// <summary>
	/// Box client that works with items by Id and resolves paths to Ids by walking folder listings.
	/// </summary>
	internal sealed class IuS : Ita, Soe
	{
		private readonly Iod connection;
		private readonly Ioh handler;
		/// <summary>
		/// Holds the most recent request so ivE and Ya can act on it; every Execute replaces it.
		/// </summary>
		private SaW request;

		internal IuS(Iod connection, Ioh handler)
		{
			this.connection = connection;
			this.handler = handler;
		}

		public void ivv(Ion file)
		{
			file = this.Resolve(file);
			bool flag = file != null && file.y();
			if (flag)
			{
				// Only files are downloaded; a folder or an unresolved path does nothing.
				this.Send("https://api.box.com/2.0/files/" + file.e("Id") + "/content", this.handler, "GET");
			}
		}

		public IuZ ivi(Ion file)
		{
			file = this.Resolve(file);
			IuZ result;
			bool flag = file != null && file.W();
			if (flag)
			{
				IuS.ItemCollector collector = new IuS.ItemCollector(file.J(), this.connection);
				// Lists every page of the folder by its Id.
				this.ListFolder(file.e("Id"), null, collector, true);
				result = collector.GetItems();
			}
			else
			{
				// Files and unresolved paths yield an empty collection.
				result = IoK.x(this.connection);
			}
			return result;
		}

		public void ivE()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.P();
			}
			flag = (this.request != null);
			if (flag)
			{
				this.request.u();
			}
		}

		public bool ivL(Ion file)
		{
			bool result;
			try
			{
				file = this.Resolve(file);
				bool flag = file != null;
				if (flag)
				{
					// Files and folders use different endpoints, chosen by y().
					this.Send((file.y() ? "https://api.box.com/2.0/files" : "https://api.box.com/2.0/folders") + "/" + file.e("Id"), "DELETE");
					result = true;
					return result;
				}
			}
			catch (SFC ex)
			{
				// Only SFC failures are turned into false; other exceptions propagate.
				IoK.n(this.connection.m(), ex);
			}
			result = false;
			return result;
		}

		public void hf(Ion source, Ion target)
		{
			throw new Snh("The 'COPY' operation is not supported for this storage.");
		}

		public void ht(Ion source, Ion target)
		{
			throw new Snh("The 'MOVE' operation is not supported for this storage.");
		}

		public void hk(Ion file, CoY source)
		{
			throw new Snh("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void Ya()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.A();
			}
			flag = (this.request != null);
			if (flag)
			{
				this.request.K();
			}
		}

		public static IoF[] u()
		{
			IoF[] result = new IoF[]
			{
				(IoF)6
			};
			return result;
		}

		/// <summary>
		/// Returns the last marker; with allPages false it stops after one page, so Resolve can
		/// stop paging once it finds a match.
		/// </summary>
		private string ListFolder(string folderId, string marker, Sbo listener, bool allPages)
		{
			string result;
			bool flag;
			do
			{
				eKe<ShC> parameters = new eKe<ShC>();
				parameters.Add(new ShC("usemarker", "true"));
				parameters.Add(new ShC("fields", "id,name,type,created_at,modified_at"));
				flag = !ShP.wL(marker);
				if (flag)
				{
					parameters.Add(new ShC("marker", marker));
				}
				string url = "https://api.box.com/2.0/folders/" + folderId + "/items" + SoS.z(parameters);
				// Execute parses the /json/entries rows into listener and returns the next_marker
				// value.
				marker = this.Execute(url, "/json/entries", listener, null, "GET");
				flag = (allPages && !ShP.wL(marker));
			}
			while (flag);
			result = marker;
			return result;
		}

		/// <summary>
		/// Maps a path to an item with an Id. An empty path is the root, with Id "0", and an item
		/// that already has an Id is kept. Otherwise each segment is looked up in its parent folder
		/// page by page: for "a/b", "a" is found in folder 0 and then "b" in a's folder. Any
		/// missing segment yields null.
		/// </summary>
		private Ion Resolve(Ion file)
		{
			bool flag = ShP.wL(file.J());
			Ion result;
			if (flag)
			{
				file = new Ion((IoF)6, "", "", false);
				file.J("Id", "0");
				result = file;
			}
			else
			{
				flag = !ShP.wL(file.e("Id"));
				if (!flag)
				{
					int index = 0;
					string[] segments = ShP.Di(file.J(), true, "/");
					string folderId = "0";
					Ion match;
					do
					{
						string marker = null;
						match = null;
						do
						{
							IuS.ItemCollector collector = new IuS.ItemCollector(null, this.connection);
							marker = this.ListFolder(folderId, marker, collector, false);
							using (ICM<Ion> enumerator = collector.GetItems().l())
							{
								while (enumerator.MoveNext())
								{
									Ion current = enumerator.Current;
									// Names are compared with yW; the first match wins and ends
									// the paging.
									flag = ShP.yW(current.S(), segments[index]);
									if (flag)
									{
										folderId = current.e("Id");
										match = current;
										break;
									}
								}
							}
							flag = (!ShP.wL(marker) && match == null);
						}
						while (flag);
						index++;
						flag = (index < segments.Length && match != null);
					}
					while (flag);
					flag = (match != null);
					if (flag)
					{
						// The match takes the requested path, because the collector used here had
						// an empty base path.
						match.C(file.J());
						file = match;
					}
					else
					{
						file = null;
					}
				}
				flag = (file != null);
				if (flag)
				{
					string path = file.J();
					// A resolved path always ends with a slash, even for a file.
					path = (path.EndsWith("/") ? path : (path + "/"));
					file.C(path);
				}
				result = file;
			}
			return result;
		}

		private string Send(string url, string method)
		{
			string result = this.Send(url, null, method);
			return result;
		}

		private string Send(string url, Ioh responseHandler, string method)
		{
			string result = this.Execute(url, null, null, responseHandler, method);
			return result;
		}

		private string Execute(string url, string rowPath, Sbo listener, Ioh responseHandler, string method)
		{
			// Each call builds fresh settings: a bearer token from l("token"), a JSON content
			// type, and the error code and message paths.
			Sbv settings = new Sbv(this.connection.V());
			settings.og(url);
			settings.wj("Bearer " + this.connection.l("token"));
			settings.x("application/json");
			Cdl<string, string[]> errorPaths = new Cdl<string, string[]>();
			errorPaths.pZ("errorcodepath", new string[] { "/json/code" });
			errorPaths.pZ("errormessagepath", new string[] { "/json/message" });
			settings.wC(errorPaths);
			this.request = new SaW(settings);
			string result;
			try
			{
				bool flag = responseHandler != null;
				if (flag)
				{
					this.request.F(responseHandler);
				}
				flag = (listener != null);
				if (flag)
				{
					// Listing calls always use GET, whatever the method argument.
					string json = new Sbn().e(this.request, "GET");
					SjM parser = new SjM(this.connection.F());
					parser.I("/json/next_marker");
					parser.l(false);
					parser.g(rowPath);
					parser.S(listener);
					parser.J(json);
					result = parser.o();
					return result;
				}
				// Non-listing calls send the given method and return null.
				this.request.r(method);
			}
			finally
			{
				// K() runs on every path, including after a listing returns.
				this.request.K();
			}
			result = null;
			return result;
		}

		private sealed class ItemCollector : Sbo
		{
			private readonly string basePath;

			private readonly IuZ items;

			public ItemCollector(string basePath, Iod connection)
			{
				this.basePath = ShP.yP(basePath, "");
				this.items = IoK.x(connection);
			}

			public IuZ GetItems()
			{
				return this.items;
			}

			public void NG(CWh row)
			{
				IlW values = row.sU();
				// Entries whose type is neither file nor folder are skipped.
				bool flag = !ShP.yW(values.jE("type"), "file") && !ShP.yW(values.jE("type"), "folder");
				if (!flag)
				{
					string name = values.jE("name");
					string path = this.basePath + name;
					// Missing timestamps become -1.
					long lastModified = (!ShP.wL(values.jE("modified_at"))) ? SFP.r(values.jE("modified_at")).Xi() : -1L;
					long created = (!ShP.wL(values.jE("created_at"))) ? SFP.r(values.jE("created_at")).Xi() : -1L;
					Ion item = new Ion((IoF)6, path, name, ShP.yW(values.jE("type"), "file"), lastModified, created);
					item.J("Id", values.jE("id"));
					this.items.Add(item);
				}
			}
		}
	}
	/// <summary>
	/// Forwards every operation to inner except copy, which it carries out as a download followed
	/// by an upload.
	/// </summary>
	internal class Iue : Ita, Soe
	{
		private readonly Ita inner;

		private readonly Ioh handler;

		private readonly Iod connection;

		public Iue(Ita inner, Ioh handler, Iod connection)
		{
			this.inner = inner;
			this.handler = handler;
			this.connection = connection;
		}

		public void ivv(Ion file)
		{
			this.inner.ivv(file);
		}

		public IuZ ivi(Ion file)
		{
			IuZ result = this.inner.ivi(file);
			return result;
		}

		public void ivE()
		{
			this.inner.ivE();
		}

		public bool ivL(Ion file)
		{
			bool result = this.inner.ivL(file);
			return result;
		}

		public void hf(Ion source, Ion target)
		{
			// Temp file name is D(), a backslash, l(), an underscore and the source name.
			string tempPath = ShP.D() + "\\" + ShP.l() + "_" + source.S();
			Itl previousTarget = this.handler.I();
			CoY tempStream = null;
			Ite tempTarget = null;
			try
			{
				tempTarget = new Ite(tempPath);
				// Pointing the handler at a temp file target makes ivv write the download into
				// that file.
				this.handler.I(tempTarget);
				tempStream = new ICZ(tempPath);
				this.ivv(source);
				// Target is treated as a folder: the source name is appended to the passed
				// object's path, which changes that object.
				target.C(target.J() + "/" + source.S());
				// Uploads through this.hk, which forwards to inner.
				this.hk(target, tempStream);
			}
			catch (Exception ex)
			{
				IoK.n(this.connection.m(), ex);
				throw new Snh(ShP.YR(ex));
			}
			finally
			{
				// The handler target is restored and temp resources are closed even on failure;
				// close errors are only logged, and then the temp file is removed.
				this.handler.I(previousTarget);
				try
				{
					bool flag = tempStream != null;
					if (flag)
					{
						tempStream.sv();
					}
					flag = (tempTarget != null);
					if (flag)
					{
						tempTarget.Ya();
					}
				}
				catch (IOException ex2)
				{
					IoK.n(this.connection.m(), ex2);
				}
				ShP.ht(tempPath);
			}
		}

		public void ht(Ion source, Ion target)
		{
			this.inner.ht(source, target);
		}

		public void hk(Ion file, CoY source)
		{
			this.inner.hk(file, source);
		}

		public void Ya()
		{
			this.inner.Ya();
		}
	}
	/// <summary>
	/// Adds folder deletion to inner, either as a depth-first delete or as a delete of only the
	/// files in the tree.
	/// </summary>
	internal sealed class IuC : Ita, Soe
	{
		private readonly Ita inner;

		private readonly Iod connection;

		private readonly bool recursive;

		/// <summary>
		/// Defaults to recursive deletion.
		/// </summary>
		public IuC(Ita inner, Iod connection) : this(inner, connection, true)
		{
		}

		public IuC(Ita inner, Iod connection, bool recursive)
		{
			this.inner = inner;
			this.connection = connection;
			this.recursive = recursive;
		}

		public void ivv(Ion file)
		{
			this.inner.ivv(file);
		}

		public IuZ ivi(Ion file)
		{
			IuZ result = this.inner.ivi(file);
			return result;
		}

		public void ivE()
		{
			this.inner.ivE();
		}

		public bool ivL(Ion file)
		{
			bool result;
			// Files go straight to inner; folders are expanded here.
			bool isFile = !file.W();
			if (!isFile)
			{
				bool flag = this.recursive;
				if (flag)
				{
					result = this.DeleteRecursively(file);
				}
				else
				{
					result = this.DeleteFilesInTree(file);
				}
			}
			else
			{
				result = this.inner.ivL(file);
			}
			return result;
		}

		private bool DeleteRecursively(Ion folder)
		{
			bool result;
			try
			{
				bool success = true;
				// The four listing filters are saved so the listing below can override them and
				// restore them afterwards.
				bool includeSubdirectories = ShP.yO(this.connection.l("IncludeSubdirectories"), false);
				int depth = ShP.yR(this.connection.l("DirectoryRetrievalDepth"), -1);
				string includeFiles = this.connection.l("IncludeFiles");
				string excludeFiles = this.connection.l("ExcludeFiles");
				eKe<Ion> children;
				try
				{
					// Depth 0, no subdirectories and all files lists one level of children.
					this.connection.l("DirectoryRetrievalDepth", "0");
					this.connection.l("IncludeSubdirectories", "false");
					this.connection.l("IncludeFiles", "*");
					this.connection.l("ExcludeFiles", "");
					children = this.inner.ivi(folder);
				}
				finally
				{
					this.connection.l("IncludeSubdirectories", includeSubdirectories.ToString());
					this.connection.l("DirectoryRetrievalDepth", depth.ToString());
					this.connection.l("IncludeFiles", includeFiles);
					this.connection.l("ExcludeFiles", excludeFiles);
				}
				bool flag = children != null;
				if (flag)
				{
					using (ICM<Ion> enumerator = children.l())
					{
						while (enumerator.MoveNext())
						{
							Ion current = enumerator.Current;
							flag = current.y();
							if (flag)
							{
								// File delete results are not checked; only subfolder results feed
								// success.
								this.inner.ivL(current);
							}
							else
							{
								success = (success && this.DeleteRecursively(current));
							}
						}
					}
				}
				// The folder itself is deleted last, and only if all subfolders succeeded.
				result = (success && this.inner.ivL(folder));
			}
			catch (Exception ex)
			{
				IoK.n(this.connection.m(), ex);
				result = false;
			}
			return result;
		}

		private bool DeleteFilesInTree(Ion folder)
		{
			bool result;
			try
			{
				bool includeSubdirectories = ShP.yO(this.connection.l("IncludeSubdirectories"), false);
				int depth = ShP.yR(this.connection.l("DirectoryRetrievalDepth"), -1);
				string includeFiles = this.connection.l("IncludeFiles");
				string excludeFiles = this.connection.l("ExcludeFiles");
				eKe<Ion> children;
				try
				{
					// Depth -1 with subdirectories lists the whole tree.
					this.connection.V().cY("DirectoryRetrievalDepth", "-1");
					this.connection.V().cY("IncludeSubdirectories", "true");
					this.connection.l("IncludeFiles", "*");
					this.connection.l("ExcludeFiles", "");
					children = this.inner.ivi(folder);
				}
				finally
				{
					this.connection.V().cY("IncludeSubdirectories", includeSubdirectories.ToString());
					this.connection.V().cY("DirectoryRetrievalDepth", depth.ToString());
					this.connection.l("IncludeFiles", includeFiles);
					this.connection.l("ExcludeFiles", excludeFiles);
				}
				bool flag = children != null;
				if (flag)
				{
					// An empty folder is deleted itself; otherwise only its files are deleted and
					// its folders are left.
					flag = (children.Gs() == 0);
					if (flag)
					{
						result = this.inner.ivL(folder);
						return result;
					}
					using (ICM<Ion> enumerator = children.l())
					{
						while (enumerator.MoveNext())
						{
							Ion current = enumerator.Current;
							// Folders are skipped, and the first failed file delete returns false.
							flag = (!current.y() || this.inner.ivL(current));
							if (!flag)
							{
								result = false;
								return result;
							}
						}
					}
				}
				result = true;
			}
			catch (Exception ex)
			{
				IoK.n(this.connection.m(), ex);
				result = false;
			}
			return result;
		}

		public void hf(Ion source, Ion target)
		{
			this.inner.hf(source, target);
		}

		public void ht(Ion source, Ion target)
		{
			this.inner.ht(source, target);
		}

		public void hk(Ion file, CoY source)
		{
			this.inner.hk(file, source);
		}

		public void Ya()
		{
			this.inner.Ya();
		}
	}
}
