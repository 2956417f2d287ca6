using fi240S;
using fi240v;
using System;
using System.IO;
using System.Threading;


namespace fi240Q
{
	internal sealed class hx
	{
		internal sealed class m : hZ
		{
			private OGA pool;

			private sV settings;

			private hx owner;

			private bool stopped;

			public m(int threads, hx downloader, sV settings)
			{
				this.owner = downloader;
				this.settings = settings;
				this.pool = new OGA(this, threads);
				this.stopped = false;
			}

			/// <summary>
			/// stopped is set before the pool is shut down, so completions that arrive during
			/// shutdown do not queue new chunks.
			/// </summary>
			public void x()
			{
				this.stopped = true;
				this.pool.m();
				this.pool = null;
			}

			public void C(hx.h task)
			{
				this.pool.F(task);
			}

			public void MU(OhP worker)
			{
			}

			public void Mf(OhP worker)
			{
			}

			public void MX(OhP worker)
			{
			}

			public void MX(OhP worker, CB task)
			{
			}

			/// <summary>
			/// The bytes are copied into an exact-length array before buffer.Q() is called, so the
			/// reported data no longer depends on the pooled buffer. A new chunk is claimed only
			/// here, on success. H does not claim one, so a failed task leaves its thread slot
			/// without a follow-up chunk.
			/// </summary>
			public void Mb(OhP worker, CB task)
			{
				hx.h finished = (hx.h)task;
				hAV buffer = finished.C();
				byte[] data = new byte[buffer.L()];
				htM.F(buffer.C(), 0, data, 0, buffer.L());
				buffer.Q();
				this.owner.ReportChunk(finished.o().H, data);
				if (this.stopped)
				{
					return;
				}
				hh next = this.owner.NextChunk();
				if (next == null)
				{
					return;
				}
				hx.h nextTask = new hx.h(next, this.settings, this.owner);
				this.pool.F(nextTask);
				tj log = this.settings.dW();
				int level = this.settings.Ro();
				if (log != null && level >= 2)
				{
					hdR builder = new hdR();
					builder.GM("Start downloading Chunk#").GM(next.H);
					log.f(2, dW.F, builder.ToString(), new object[0]);
				}
			}

			/// <summary>
			/// Logs at level 2 when enabled, then reports the failure only for tasks of type h.
			/// </summary>
			public void H(OhP worker, CB task, Exception error)
			{
				if (this.settings.dW() != null && this.settings.Ro() >= 2)
				{
					hdR builder = new hdR();
					builder.GM(task.i()).GM(" failed. Error: ").GM(jF.na(error));
					this.settings.dW().f(2, dW.F, builder.ToString(), new object[0]);
				}
				if (task is hx.h)
				{
					hx.h failed = (hx.h)task;
					this.owner.ReportFailure(failed.o().H, error);
				}
			}
		}

		internal sealed class h : hM, CB
		{
			private hh chunk;

			private hAV buffer;

			private hx owner;

			private sV settings;

			private Exception error;

			private long startTime;

			private string chunkFile;

			private hFP chunkWriter;

			public h(hh chunk, sV settings, hx owner)
			{
				this.chunk = chunk;
				this.owner = owner;
				this.settings = settings;
				string text = this.settings.dJ("SaveChunk");
				if (!jF.oI(text))
				{
					this.chunkFile = jF.n(text, string.Concat(chunk.H, ".chunk"));
				}
			}

			public hh o()
			{
				return this.chunk;
			}

			public hAV C()
			{
				return this.buffer;
			}

			public string i()
			{
				return jF.@do("HttpChunkDownloader-{0}", new string[]
				{
					jF.tu(this.chunk.H)
				});
			}

			/// <summary>
			/// Retries only Gj errors, whether thrown directly or nested inside a tW, and rethrows
			/// any other tW. With maxAttempts 3, attempts 1 to 3 retry, and a failure on attempt 4
			/// stops the loop, so up to four tries run. A positive delay from Gj replaces the
			/// current delay and stays in effect for later retries.
			/// </summary>
			public void Mb(OhP worker)
			{
				int attempt = 0;
				int delay = Odh.o(this.settings);
				int maxAttempts = Odh.m(this.settings);
				this.startTime = htM.T();
				this.buffer = this.owner.AcquireBuffer(this.chunk.C);
				while (true)
				{
					try
					{
						attempt++;
						this.error = null;
						this.Download();
						bool flag = false;
						try
						{
							Monitor.Enter(this.chunk, ref flag);
							// State 2 is set under the chunk's own lock before jF.nd is called on
							// the chunk.
							this.chunk.u = 2;
							jF.nd(this.chunk);
						}
						finally
						{
							if (flag)
							{
								Monitor.Exit(this.chunk);
							}
						}
					}
					catch (tW ex)
					{
						Exception caught = ex;
						Gj retryable = null;
						if (caught is Gj)
						{
							retryable = (Gj)caught;
						}
						else if (jF.db(ex, typeof(Gj)))
						{
							Exception inner = ex.InnerException;
							while (inner != null && !(inner is Gj))
							{
								inner = inner.InnerException;
							}
							if (inner != null)
							{
								retryable = (Gj)inner;
							}
						}
						if (retryable == null)
						{
							throw;
						}
						if (attempt > maxAttempts)
						{
							this.error = retryable;
							break;
						}
						if (retryable.u() > 0)
						{
							delay = retryable.u();
						}
						if (this.settings.dW() != null)
						{
							this.settings.dW().f(1, dW.F, "Snowflake: " + xd.WM("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
							{
								attempt,
								jF.na(retryable)
							}), new object[0]);
						}
						Thread.Sleep(delay);
						continue;
					}
					break;
				}
				// error can also come from MJ or W callbacks during a download that returned
				// normally. Such errors are thrown here without a retry.
				if (this.error != null)
				{
					throw this.error;
				}
			}

			public void Mc(int a, string b)
			{
			}

			public void V(string a, int b, string d)
			{
			}

			public void MM(int a, string b)
			{
			}

			public void MJ(int code, string description)
			{
				hdR builder = new hdR();
				builder.GM("Connection error: ").GM(code).GM("description: ").GM(description);
				if (this.settings.dW() != null)
				{
					this.settings.dW().f(2, dW.F, builder.ToString(), new object[0]);
				}
				this.error = new tW("CoreException", jF.@do("Code: {0}, description: {1}", new string[]
				{
					jF.tu(code),
					description
				}));
			}

			public void Mq(string a, string b)
			{
			}

			public void S(int a, string b, string d)
			{
			}

			public void MW(string a, bool[] b)
			{
			}

			public void J(string a, string b, string d, string e, string f, bool g)
			{
			}

			public void W(byte[] a, string b, string d, string e, bool[] f)
			{
			}

			public void Z(string a)
			{
			}

			/// <summary>
			/// Only direction 1 is buffered and written to the chunk file. If the chunk file fails
			/// to open, the download continues without it.
			/// </summary>
			public void Mc(int direction)
			{
				if (direction == 1)
				{
					this.buffer.Gi(0);
					if (!jF.oI(this.chunkFile))
					{
						try
						{
							this.chunkWriter = new hds(this.chunkFile);
						}
						catch (IOException)
						{
						}
					}
				}
			}

			public void N(int direction)
			{
				if (direction == 1 && this.chunkWriter != null)
				{
					try
					{
						this.chunkWriter.GE();
					}
					catch (IOException)
					{
					}
					this.chunkWriter = null;
				}
			}

			public void R(string a, int b, string d)
			{
			}

			/// <summary>
			/// A write failure is stored in error instead of thrown, so it surfaces when Mb
			/// finishes.
			/// </summary>
			public void W(int direction, byte[] data, int offset, int length)
			{
				if (direction == 1)
				{
					try
					{
						this.buffer.C(data, offset, length);
						if (this.chunkWriter != null)
						{
							this.chunkWriter.I(data, offset, length);
						}
					}
					catch (Exception ex)
					{
						this.error = ex;
					}
				}
			}

			private void Download()
			{
				// A zero or negative chunk.I means no expiry. Otherwise the download is refused
				// once the current time has passed it.
				if (this.chunk.I > 0L && this.chunk.I < htM.T())
				{
					throw new tW("DOWNLOAD_LINK_EXPIRED", "Download link expired, details: " + this.chunk.D());
				}
				hs client = this.CreateClient();
				hC request = new hC(client);
				try
				{
					request.x(this);
					long started = htM.T();
					request.m();
					if (this.settings.dW() != null && this.settings.Ro() >= 2)
					{
						// Speed is chunk.C in KB divided by the elapsed time units over 1000. For
						// example, 2,097,152 bytes over 500 units is 2048 KB in 0.5, or 4096.00
						// KB/S. A zero elapsed time gives infinity rather than an exception, since
						// this is double arithmetic.
						double num = this.chunk.C / 1024.0;
						double num2 = (double)(htM.T() - started) / 1000.0;
						double num3 = num / num2;
						hdR builder = new hdR();
						builder.GM("Download Chunk#").GM(this.chunk.H).GM(" ").GM(num3.ToString("#.00")).GM("(KB/S)").GM(" total: ").GM(num.ToString("#.00")).GM("(KB), RowCount ").GM(this.chunk.xw).GM(".");
						this.settings.dW().f(2, dW.F, builder.ToString(), new object[0]);
					}
				}
				finally
				{
					request.I();
				}
			}

			/// <summary>
			/// Points the client at chunk.w, applies DownloadTimeout only when that setting is
			/// present, and copies every entry of chunk.xy onto the client as a name-value pair.
			/// </summary>
			private hs CreateClient()
			{
				hIA hIA = OdA.F();
				NB.B(hIA, this.settings);
				hs result = new hs(hIA, this.settings.dW());
				result.jY(this.chunk.w);
				object obj = this.settings.dW(FFe.DownloadTimeout);
				if (obj != null)
				{
					result.jN((int)obj);
				}
				if (this.chunk.xy.Count != 0)
				{
					htx enumerator = this.chunk.xy.u();
					while (enumerator.HE())
					{
						string text = (string)enumerator.Hd();
						string text2 = this.chunk.xy.u(text);
						result.j(text, text2);
					}
				}
				return result;
			}
		}

		private OGI<hh> chunks;

		private int count;

		private int nextIndex;

		private hAd bufferPool;

		private hx.m downloader;

		private sV settings;

		private int maxThreads;

		private hN listener;

		private int timeout;

		private Semaphore completedSignal;

		private int completed = 0;

		private readonly object syncRoot = new object();

		public hx(hN listener, sV settings)
		{
			this.listener = listener;
			this.count = 0;
			this.nextIndex = 0;
			this.chunks = new OGI<hh>();
			this.settings = settings;
			// Timeout is read in seconds and stored times 1000. The default of 60 becomes 60000.
			this.timeout = settings.qM("Timeout", 60) * 1000;
			this.maxThreads = settings.qM("MaxThreads", 5);
			this.downloader = new hx.m(this.maxThreads, this, this.settings);
		}

		public void v(hh[] items)
		{
			int num = 0;
			for (int i = 0; i < items.Length; i++)
			{
				hh hh = items[i];
				num = System.Math.Max(num, hh.C);
				this.chunks.Add(hh);
			}
			// The semaphore starts at zero and allows at most one release per chunk. An empty
			// items array makes the constructor throw, because the maximum count must be at least
			// 1.
			this.completedSignal = new Semaphore(0, this.chunks.fU());
			// Sizes come from the largest chunk. A largest chunk of 8,000,000 gives hAd(4,000,000,
			// 8,000,000, 8,002,048).
			this.bufferPool = new hAd(num / 2, num, num + 2048);
			tj log = this.settings.dW();
			int level = this.settings.Ro();
			if (log != null && level >= 2)
			{
				log.f(1, dW.F, "Starting parallel downloader, chunk number: " + this.chunks.fU(), new object[0]);
			}
			// Starts at most min(chunk count, maxThreads) tasks. Later chunks are queued one per
			// successful completion in m.Mb.
			for (int j = 0; j < this.chunks.get_Count() && j < this.maxThreads; j++)
			{
				hh next = this.NextChunk();
				if (next == null)
				{
					break;
				}
				this.downloader.C(new hx.h(next, this.settings, this));
			}
		}

		public void D()
		{
			long deadline = -1L;
			if (this.timeout > 0)
			{
				// A timeout of zero or less leaves deadline at -1, so the wait never times out.
				deadline = htM.T() + (long)this.timeout;
			}
			while (this.completed < this.chunks.fU())
			{
				if (deadline > 0L && htM.T() >= deadline)
				{
					throw new tW("CoreException", "It's timed out to download Arrow data");
				}
				bool flag = false;
				try
				{
					// Polls in 20 ms steps so the deadline is checked between waits. An interrupt
					// is swallowed and the loop simply continues.
					flag = this.completedSignal.WaitOne(20);
				}
				catch (ThreadInterruptedException)
				{
				}
				// Returns after any single signal, so the caller can take each chunk as it arrives.
				if (flag)
				{
					break;
				}
			}
		}

		public void I()
		{
			if (this.downloader != null)
			{
				tj log = this.settings.dW();
				int level = this.settings.Ro();
				if (log != null && level >= 2)
				{
					log.f(1, dW.F, "Shutting down parallel downloader", new object[0]);
				}
				// Stops the worker pool before releasing the buffer pool.
				this.downloader.x();
				this.downloader = null;
			}
			if (this.bufferPool != null)
			{
				this.bufferPool.r();
				this.bufferPool = null;
			}
		}

		private hh NextChunk()
		{
			// This bounds check runs before taking the lock, so it is repeated under the lock when
			// one chunk is left.
			if (this.nextIndex >= this.chunks.get_Count())
			{
				return null;
			}
			hh result = null;
			bool flag = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref flag);
				if (this.nextIndex < this.chunks.get_Count())
				{
					result = this.chunks.US(this.nextIndex);
					this.nextIndex++;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			return result;
		}

		private hAV AcquireBuffer(int size)
		{
			return this.bufferPool.F(size);
		}

		private void ReportFailure(int chunkId, Exception error)
		{
			if (this.listener != null)
			{
				this.listener.Mf(chunkId, error);
			}
		}

		private void ReportChunk(int chunkId, byte[] data)
		{
			// The increment returns the new count, so with three chunks the third report passes
			// true as the last flag. The semaphore is released after the listener returns, and
			// only when a listener is set.
			int num = Interlocked.Increment(ref this.completed);
			if (this.listener != null)
			{
				this.listener.G(chunkId, data, num == this.chunks.fU());
				this.completedSignal.Release();
			}
		}
	}
}
