/*
 * Downloads a set of Arrow batch chunks concurrently and hands each finished chunk's bytes to an
 * IBatchPrefetcher. Start queues up to MaxThreads ChunkDownloader jobs on a WorkerPool. Each
 * successful response in DownloadRequestHandler copies the chunk bytes out, reports them and
 * queues the next chunk from NextChunk, so the pool stays fed until the list runs out. nextIndex
 * is shared across worker threads under syncRoot, and completedCount is incremented atomically.
 * Callers run Start, then WaitAll, then Shutdown, which also tears down the buffer pool created in
 * Start.
 */
using System;
using System.IO;
using System.Threading;
using DataProviders.h;
using DataProviders.pQ;

namespace DataProviders
{
	internal sealed class ParallelChunkDownloader
	{
		/// <summary>
		/// Callback sink for the worker pool: a success schedules the next chunk, and an error is
		/// passed to the prefetcher.
		/// </summary>
		internal sealed class DownloadRequestHandler : IDownloadCallback
		{
			private WorkerPool workerPool;

			private DatabaseContext context;

			private ParallelChunkDownloader owner;

			private bool stopped;

			public DownloadRequestHandler(int maxThreads, ParallelChunkDownloader owner, DatabaseContext context)
			{
				this.owner = owner;
				this.context = context;
				workerPool = new WorkerPool(this, maxThreads);
				stopped = false;
			}

			/// <summary>
			/// After Stop, OnResponse still delivers data for a chunk that finishes but returns
			/// before touching the cleared pool.
			/// </summary>
			public void Stop()
			{
				stopped = true;
				workerPool.W();
				workerPool = null;
			}

			public void Enqueue(ChunkDownloader downloader)
			{
				workerPool.K(downloader);
			}

			public void OnStart(IValueHolder holder)
			{
			}

			public void OnFinish(IValueHolder holder)
			{
			}

			public void OnHeaders(IValueHolder holder)
			{
			}

			public void OnBodyStart(IValueHolder holder, IOperationListener listener)
			{
			}

			public void OnResponse(IValueHolder holder, IOperationListener listener)
			{
				ChunkDownloader downloader = (ChunkDownloader)listener;
				ByteBuffer buffer = downloader.GetBuffer();
				// Copies exactly the bytes written so far, taken from the buffer position, then
				// resets the buffer before reporting the chunk.
				byte[] data = new byte[buffer.GetPosition()];
				ArrayCopier.O(buffer.GetData(), 0, data, 0, buffer.GetPosition());
				buffer.Reset();
				owner.OnChunkCompleted(downloader.GetChunk().Q, data);
				if (stopped)
				{
					return;
				}
				// Pulling the next chunk here keeps the number of downloads in flight at the
				// seeded count: one finishes and one starts.
				ArrowBatchDescriptor next = owner.NextChunk();
				if (next != null)
				{
					ChunkDownloader nextDownloader = new ChunkDownloader(next, context, owner);
					workerPool.K(nextDownloader);
					IErrorHandler handler = context.Ly();
					int level = context.OA();
					if (handler != null && level >= 2)
					{
						SqlStringBuilder builder = new SqlStringBuilder();
						builder.SL("Start downloading Chunk#").SL(next.Q);
						handler.ReportError(2, LogLevel.k, builder.ToString());
					}
				}
			}

			public void OnError(IValueHolder holder, IOperationListener listener, Exception error)
			{
				if (context.Ly() != null && context.OA() >= 2)
				{
					SqlStringBuilder builder = new SqlStringBuilder();
					builder.SL(listener.GetDescription()).SL(" failed. Error: ").SL(KeywordValidator.hJ(error));
					context.Ly().ReportError(2, LogLevel.k, builder.ToString());
				}
				// A failed chunk is reported to the prefetcher but not counted in completedCount,
				// and no further chunk is queued from this path.
				if (listener is ChunkDownloader)
				{
					ChunkDownloader downloader = (ChunkDownloader)listener;
					owner.OnChunkFailed(downloader.GetChunk().Q, error);
				}
			}
		}

		internal sealed class ChunkDownloader : DownloadListener, IOperationListener
		{
			private ArrowBatchDescriptor chunk;

			private ByteBuffer buffer;

			private ParallelChunkDownloader owner;

			private DatabaseContext context;

			private Exception error;

			private long startTime;

			private string chunkFilePath;

			private ReadableStream chunkFile;

			public ChunkDownloader(ArrowBatchDescriptor chunk, DatabaseContext context, ParallelChunkDownloader owner)
			{
				this.chunk = chunk;
				this.owner = owner;
				this.context = context;
				string directory = this.context.LL("SaveChunk");
				// When the SaveChunk option is set, each chunk is also written to a file in that
				// directory named from chunk.Q; for example, 7 gives "7.chunk".
				if (!KeywordValidator.uh(directory))
				{
					chunkFilePath = KeywordValidator.F(directory, chunk.Q + ".chunk");
				}
			}

			public ArrowBatchDescriptor GetChunk()
			{
				return chunk;
			}

			public ByteBuffer GetBuffer()
			{
				return buffer;
			}

			public string GetDescription()
			{
				return KeywordValidator.YZ("HttpChunkDownloader-{0}", KeywordValidator.uT(chunk.Q));
			}

			/// <summary>
			/// Downloads a specific chunk in memory.
			/// </summary>
			/// <exception cref="T:DataProviders.NotSupportedException2"></exception>
			public void Download(IValueHolder holder)
			{
				// Retries only failures that are, or wrap, a StorageException; other
				// NotSupportedException2 errors propagate at once. With maxRetries 3, attempts 1
				// to 3 may retry, and the fourth failure leaves the loop and is thrown.
				int attempt = 0;
				int retryDelay = ConfigHelper.X(context);
				int maxRetries = ConfigHelper.j(context);
				startTime = ArrayCopier.O();
				// The buffer is taken from the pool once and reused across retries; OpenChunkFile
				// rewinds it when part 1 opens.
				buffer = owner.AcquireBuffer(chunk.E);
				while (true)
				{
					try
					{
						attempt++;
						// Cleared on each attempt, so an error that a callback recorded during an
						// earlier attempt is not thrown later.
						error = null;
						ExecuteRequest();
						// The state change on chunk is made under a lock on the chunk object
						// itself.
						lock (chunk)
						{
							chunk.m = 2;
							KeywordValidator.hZ(chunk);
						}
						break;
					}
					catch (NotSupportedException2 ex)
					{
						StorageException storageError = null;
						if (ex is StorageException)
						{
							storageError = (StorageException)ex;
						}
						else if (KeywordValidator.Ea(ex, typeof(StorageException)))
						{
							Exception inner = ex.InnerException;
							while (inner != null)
							{
								if (inner is StorageException)
								{
									storageError = (StorageException)inner;
									break;
								}
								inner = inner.InnerException;
							}
						}
						if (storageError == null)
						{
							throw;
						}
						if (attempt > maxRetries)
						{
							error = storageError;
							break;
						}
						// A positive delay from the StorageException replaces the configured one
						// and keeps applying to later retries.
						if (storageError.Y() > 0)
						{
							retryDelay = storageError.Y();
						}
						if (context.Ly() != null)
						{
							IErrorHandler handler = context.Ly();
							handler.ReportError(1, LogLevel.k, "Snowflake: " + Formatter.r("Retrying the request attempt number [{0}] after finding error: {1}", attempt, KeywordValidator.hJ(storageError)));
						}
						// retryDelay is taken as milliseconds, the unit Thread.Sleep uses.
						Thread.Sleep(retryDelay);
					}
				}
				// Also surfaces errors that WriteChunkData or OnConnectionError stored during the
				// last attempt, even after ExecuteRequest returned normally.
				if (error != null)
				{
					throw error;
				}
			}

			public void OnStatusLine(int code, string message)
			{
			}

			public void OnHeaderLine(string name, int index, string value)
			{
			}

			public void OnHeaderValue(int index, string value)
			{
			}

			public void OnConnectionError(int code, string description)
			{
				SqlStringBuilder builder = new SqlStringBuilder();
				builder.SL("Connection error: ").SL(code).SL("description: ")
					.SL(description);
				if (context.Ly() != null)
				{
					context.Ly().ReportError(2, LogLevel.k, builder.ToString());
				}
				// Records the failure in error instead of throwing, so Download throws it once its
				// loop ends.
				error = new NotSupportedException2("CoreException", KeywordValidator.YZ("Code: {0}, description: {1}", KeywordValidator.uT(code), description));
			}

			public void OnRedirect(string location, string target)
			{
			}

			public void OnAuthChallenge(int code, string scheme, string realm)
			{
			}

			public void OnCookies(string cookies, bool[] handled)
			{
			}

			public void OnRequestSent(string method, string url, string headers, string body, string version, bool secure)
			{
			}

			public void OnPayload(byte[] data, string type, string name, string value, bool[] handled)
			{
			}

			public void OnNotice(string message)
			{
			}

			public void OpenChunkFile(int part)
			{
				// Only part 1 is handled: it rewinds the buffer and, when a save path was
				// configured, opens the file. An IOException just leaves saving off for this
				// attempt.
				if (part == 1)
				{
					buffer.SetPosition(0);
					if (!KeywordValidator.uh(chunkFilePath))
					{
						try
						{
							chunkFile = new FileWriter(chunkFilePath);
						}
						catch (IOException)
						{
						}
					}
				}
			}

			public void CloseChunkFile(int part)
			{
				if (part == 1 && chunkFile != null)
				{
					try
					{
						chunkFile.Sd();
					}
					catch (IOException)
					{
					}
					// Cleared even when closing fails, so a later open starts a fresh file.
					chunkFile = null;
				}
			}

			public void OnWarning(string message, int code, string detail)
			{
			}

			public void WriteChunkData(int part, byte[] data, int offset, int count)
			{
				// Data for other parts is dropped. A write failure is stored in error rather than
				// thrown from the callback.
				if (part == 1)
				{
					try
					{
						buffer.Write(data, offset, count);
						if (chunkFile != null)
						{
							chunkFile.v(data, offset, count);
						}
					}
					catch (Exception ex)
					{
						error = ex;
					}
				}
			}

			private void ExecuteRequest()
			{
				// A positive chunk.aao below ArrayCopier.O() fails fast with DOWNLOAD_LINK_EXPIRED
				// before any request is built; a zero or negative value skips the check.
				if (chunk.aao > 0 && chunk.aao < ArrayCopier.O())
				{
					throw new NotSupportedException2("DOWNLOAD_LINK_EXPIRED", "Download link expired, details: " + chunk.x());
				}
				HttpRequestWrapper requestWrapper = BuildRequest();
				PendingRequest request = new PendingRequest(requestWrapper);
				try
				{
					request.v(this);
					long started = ArrayCopier.O();
					request.X();
					if (context.Ly() != null && context.OA() >= 2)
					{
						// For example, a chunk.E of 2097152 fetched in 2000 gives 2048.00 KB at
						// 1024.00 KB/S. A zero duration divides as double and gives Infinity
						// rather than throwing.
						double sizeKb = (double)chunk.E / 1024.0;
						double seconds = (double)(ArrayCopier.O() - started) / 1000.0;
						double speed = sizeKb / seconds;
						SqlStringBuilder builder = new SqlStringBuilder();
						builder.SL("Download Chunk#").SL(chunk.Q).SL(" ").SL(speed.ToString("#.00"))
							.SL("(KB/S)")
							.SL(" total: ")
							.SL(sizeKb.ToString("#.00"))
							.SL("(KB), RowCount ")
							.SL(chunk.Y)
							.SL(".");
						context.Ly().ReportError(2, LogLevel.k, builder.ToString());
					}
				}
				finally
				{
					// The no-argument v() runs whether or not X() throws.
					request.v();
				}
			}

			private HttpRequestWrapper BuildRequest()
			{
				HttpRequestTemplate template = RequestFactory.W();
				RequestPopulator.of(template, context);
				HttpRequestWrapper requestWrapper = new HttpRequestWrapper(template, context.Ly());
				requestWrapper.fc(chunk.aan);
				// The ConnectTimeout value is unboxed with an int cast, so any other stored type
				// throws InvalidCastException.
				object timeout = context.Lp(ConfigKey.ConnectTimeout);
				if (timeout != null)
				{
					requestWrapper.ft((int)timeout);
				}
				// Every name/value pair in chunk.P is copied onto the request through e().
				if (chunk.P.Count != 0)
				{
					KeyEnumerator keys = chunk.P.B();
					while (keys.fd())
					{
						string name = (string)keys.fL();
						string value = chunk.P.B(name);
						requestWrapper.e(name, value);
					}
				}
				return requestWrapper;
			}
		}

		private ItemList<ArrowBatchDescriptor> chunks;

		private int startedCount;

		private int nextIndex;

		private BufferPool bufferPool;

		private DownloadRequestHandler requestHandler;

		private DatabaseContext context;

		private int maxThreads;

		/// <summary>
		/// Guards nextIndex so that each chunk is handed out exactly once across worker threads.
		/// </summary>
		private readonly object syncRoot = new object();

		private IBatchPrefetcher prefetcher;

		private int timeoutMillis;

		/// <summary>
		/// Created in Start with a maximum equal to the chunk count; OnChunkCompleted releases one
		/// count per finished chunk.
		/// </summary>
		private Semaphore completionSignal;

		private int completedCount = 0;

		public ParallelChunkDownloader(IBatchPrefetcher prefetcher, DatabaseContext context)
		{
			this.prefetcher = prefetcher;
			startedCount = 0;
			nextIndex = 0;
			chunks = new ItemList<ArrowBatchDescriptor>();
			this.context = context;
			// Timeout is read in seconds and defaults to 60, which gives 60000 ms; MaxThreads
			// defaults to 5.
			timeoutMillis = context.on("Timeout", 60) * 1000;
			maxThreads = context.on("MaxThreads", 5);
			requestHandler = new DownloadRequestHandler(maxThreads, this, this.context);
		}

		public void Start(ArrowBatchDescriptor[] batches)
		{
			int maxSize = 0;
			for (int i = 0; i < batches.Length; i++)
			{
				ArrowBatchDescriptor batch = batches[i];
				maxSize = Math.Max(maxSize, batch.E);
				chunks.Add(batch);
			}
			// Start needs at least one batch, because Semaphore rejects a maximum count of zero.
			completionSignal = new Semaphore(0, chunks.CountItems());
			// Pool sizes follow the largest chunk; for example, a 1000-byte maximum gives the
			// arguments 500, 1000 and 3048.
			bufferPool = new BufferPool(maxSize / 2, maxSize, maxSize + 2048);
			IErrorHandler handler = context.Ly();
			if (handler != null && context.OA() >= 2)
			{
				handler.ReportError(1, LogLevel.k, "Starting parallel downloader, chunk number: " + chunks.CountItems());
			}
			// Seeds the pool with at most MaxThreads jobs. For example, with 12 chunks and 5
			// threads, 5 start here and the other 7 are queued from OnResponse.
			for (int j = 0; j < chunks.Count && j < maxThreads; j++)
			{
				ArrowBatchDescriptor next = NextChunk();
				if (next == null)
				{
					break;
				}
				requestHandler.Enqueue(new ChunkDownloader(next, context, this));
			}
		}

		/// <summary>
		/// Polls in 20 ms steps so the deadline is checked between waits; a timeout of zero or less
		/// waits with no deadline. Returns when every chunk has completed or as soon as one WaitOne
		/// succeeds.
		/// </summary>
		public void WaitAll()
		{
			long deadline = -1L;
			if (timeoutMillis > 0)
			{
				deadline = ArrayCopier.O() + timeoutMillis;
			}
			while (completedCount < chunks.CountItems())
			{
				if (deadline > 0 && ArrayCopier.O() >= deadline)
				{
					throw new NotSupportedException2("CoreException", "It's timed out to download Arrow data");
				}
				bool signaled = false;
				try
				{
					// An interrupted wait leaves signaled false, and the loop keeps polling.
					signaled = completionSignal.WaitOne(20);
				}
				catch (ThreadInterruptedException)
				{
				}
				if (signaled)
				{
					break;
				}
			}
		}

		public void Shutdown()
		{
			// Each part runs once, and its reference is nulled afterwards so that a second call
			// skips it.
			if (requestHandler != null)
			{
				IErrorHandler handler = context.Ly();
				if (handler != null && context.OA() >= 2)
				{
					handler.ReportError(1, LogLevel.k, "Shutting down parallel downloader");
				}
				requestHandler.Stop();
				requestHandler = null;
			}
			if (bufferPool != null)
			{
				bufferPool.r();
				bufferPool = null;
			}
		}

		private ArrowBatchDescriptor NextChunk()
		{
			// The unlocked check skips the lock once the list is exhausted. It is repeated under
			// the lock because another worker may take the last chunk in between.
			if (nextIndex >= chunks.Count)
			{
				return null;
			}
			ArrowBatchDescriptor result = null;
			lock (syncRoot)
			{
				if (nextIndex >= chunks.Count)
				{
					return null;
				}
				result = chunks.GetItemAt(nextIndex);
				nextIndex++;
				return result;
			}
		}

		private ByteBuffer AcquireBuffer(int size)
		{
			// Requires Start to have created bufferPool first.
			return bufferPool.r(size);
		}

		private void OnChunkFailed(int index, Exception error)
		{
			if (prefetcher != null)
			{
				prefetcher.Ju(index, error);
			}
		}

		private void OnChunkCompleted(int index, byte[] data)
		{
			// Interlocked.Increment keeps the count exact across workers. The prefetcher's last
			// argument is true only for the call that completes the final chunk, for example the
			// 8th of 8.
			int completed = Interlocked.Increment(ref completedCount);
			if (prefetcher != null)
			{
				prefetcher.q(index, data, completed == chunks.CountItems());
				// The semaphore is released only inside the prefetcher check, so without a
				// prefetcher WaitAll relies on completedCount alone.
				completionSignal.Release();
			}
		}
	}
}
