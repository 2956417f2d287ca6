/*
 * Streams a paged query result through a ring of page slots while a background thread fetches
 * later pages ahead. Next-page tokens go into the inherited queue K from three sources: the
 * rows@next values seen while a page streams, a state store token list, or DX. The Run thread
 * takes each token, moves it into the pending list D and starts its query in the next slot. The
 * caller alternates ED, which advances readIndex and waits for that slot to load, with LJ, which
 * reads the slot's rows and frees it. A semaphore sized to the slot count caps the pages loaded or
 * loading at once, and bpy guards K and D.
 */
using System;

namespace dwo240f
{
	/// <summary>
	///   <para>Provider that will spawn multiple threads to execute pages</para>
	/// </summary>
	internal sealed class gOM : gOL
	{
		/// <summary>
		/// Ring of page slots whose length equals bpz and the semaphore count; readIndex and
		/// fetchIndex are both taken modulo this length, so the reading and fetching cursors wrap
		/// over the same slots.
		/// </summary>
		private readonly gOM.PageBuffer[] buffers;

		/// <summary>
		/// When set there is a single slot, and Run fetches only after LJ or ED raises fetchSignal,
		/// so pages are fetched one per request instead of ahead.
		/// </summary>
		private readonly bool serialMode;

		/// <summary>
		/// Set by Eg or after a Run failure; every wait loop in Run, FetchPage and ED checks it so
		/// those waits end.
		/// </summary>
		private bool closed;

		/// <summary>
		/// Failure caught by Run and rethrown by ED once closed is seen; volatile because Run
		/// writes it on its own thread and the caller's thread reads it.
		/// </summary>
		private volatile global::System.Exception fetchError;

		protected internal int bpz;

		/// <summary>
		/// Tokens taken by Run whose page has not been read yet; ED counts a non-empty list as more
		/// pages to come, and LJ removes a token once its page is read.
		/// </summary>
		protected internal System.Collections.Generic.LinkedList<string> D;

		/// <summary>
		/// Lock for K and D, and also the object Run waits on for new tokens.
		/// </summary>
		protected internal object bpy = new object();

		/// <summary>
		/// Count of slots ED has moved past; modulo the slot count it names the slot LJ and EJ
		/// read.
		/// </summary>
		private int readIndex;

		/// <summary>
		/// Incremented before each fetch, so FetchPage fills the slot after the one this starts at.
		/// </summary>
		private int fetchIndex;

		private int waitSeconds;

		private bool disposed = false;

		/// <summary>
		/// Set to 1 to let Run fetch one more page in serial mode; Run resets it to 0 after waking.
		/// Changed through Interlocked.
		/// </summary>
		private int fetchSignal = 0;

		/// <summary>
		/// A count is taken per load, by FetchPage or by LJ's own first-page load, and given back
		/// by LJ after reading, so at most bpz pages are loaded or loading.
		/// </summary>
		private System.Threading.Semaphore slots = null;

		/// <summary>
		/// Last token queued through DX or y, used to drop an immediate repeat.
		/// </summary>
		private string lastToken = null;

		private System.Threading.Thread worker = null;

		public gOM(hf f, fk j, MelmeTro.RSBContext k, JAC l, kY m, DJC o, object p, int r) : base(f, j, k, l, m, o, p, r)
		{
			this.readIndex = 0;
			// With bpx.o() of 5 and five slots, a start of 4 means the first fetch increments to 5
			// and lands in slot 0.
			this.fetchIndex = gOM.InitialFetchIndex(base.bpx);
			this.serialMode = IO.i(j);
			if (this.serialMode)
			{
				this.bpz = 1;
			}
			else
			{
				// Slot count is bpx.o() when bpx is set, otherwise the MaxThreads setting with
				// default 5, and never below 1; a MaxThreads of 0 gives one slot.
				this.bpz = global::System.Math.Max((base.bpx != null) ? base.bpx.o() : j.JD("MaxThreads", 5), 1);
			}
			this.buffers = new gOM.PageBuffer[this.bpz];
			int num = base.s.BN();
			// A BN() value of 0 or less falls back to 30 seconds, the limit LJ waits on an
			// already-read slot.
			this.waitSeconds = ((num > 0) ? num : 30);
			this.D = new System.Collections.Generic.LinkedList<string>();
			// Starts with every count free, one per slot.
			this.slots = new System.Threading.Semaphore(this.bpz, this.bpz);
			for (int i = 0; i < this.bpz; i++)
			{
				this.buffers[i] = new gOM.PageBuffer(this);
				this.buffers[i].Index = i;
			}
			if (this.worker == null)
			{
				// Run begins waiting for tokens immediately; as a background thread it does not
				// keep the process alive.
				this.worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
				this.worker.IsBackground = true;
				this.worker.Start();
			}
		}

		/// <summary>
		/// Returns bpx.o() - 1 when bpx reports R() equal to gOT.O, otherwise 0. A start of 0 puts
		/// the first fetched page in slot 1, leaving slot 0 for the page LJ loads itself.
		/// </summary>
		private static int InitialFetchIndex(gOT f)
		{
			if (f != null && f.R() == gOT.O)
			{
				return f.o() - 1;
			}
			return 0;
		}

		/// <summary>
		/// Reads the page in the current slot. It loads the page first when the slot was never
		/// filled, returns null when the slot stays read past waitSeconds, and otherwise returns
		/// its rows and marks the slot read.
		/// </summary>
		protected internal override gEA<MelmeTro.RSBItem> LJ()
		{
			// In serial mode with bpx.G() true, Run fetches the page this call is about to wait
			// for only after this signal.
			if (this.serialMode && base.bpx != null && base.bpx.G())
			{
				System.Threading.Interlocked.Exchange(ref this.fetchSignal, 1);
			}
			int num = this.readIndex % this.buffers.Length;
			gOM.PageBuffer buffer = this.buffers[num];
			object syncRoot = buffer;
			bool flag = false;
			gEA<MelmeTro.RSBItem> result;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref flag);
				// When bpx.G() is true the first page also comes from Run, so this waits in 100 ms
				// steps until the slot leaves state 0.
				if (base.bpx != null && base.bpx.G())
				{
					while (buffer.State == 0)
					{
						JEJ.U(buffer, 100);
					}
				}
				if (buffer.State == 0)
				{
					// State 0 means nothing was loaded here; LJ runs the base query itself with
					// bpq, which carries no rows@next, and takes a semaphore count exactly as
					// FetchPage does.
					this.slots.WaitOne();
					buffer.NextToken = null;
					buffer.StartTime = JAA.t();
					buffer.Span = Ph.c.S(gOJ.o + ".paging.nextpage");
					buffer.Span.U("page.threadindex", global::System.Convert.ToString(buffer.Index));
					buffer.Span.U();
					// The slot is passed to the query so its Vh callback can report rows@next
					// values to y while the page streams.
					gDu query = base.y.Q(base.D, base.bpr, base.M, base.bpq, buffer);
					buffer.Reader = new gqW(base.s, query);
					buffer.Reader.p();
					buffer.Span.i();
					buffer.Query = query;
					buffer.State = 1;
				}
				else
				{
					if (buffer.State == 2)
					{
						// State 2 means this slot's page was already read; with 30 seconds the
						// deadline is now plus 30000 ms for a fetch to reload it, after which null
						// is returned.
						long num2 = global::System.Convert.ToInt64(this.waitSeconds) * 1000L + JAA.t();
						while (buffer.State == 2 && JAA.t() < num2)
						{
							JEJ.U(buffer, 20);
						}
						if (buffer.State == 2)
						{
							result = null;
							return result;
						}
					}
				}
				try
				{
					buffer.Rows = this.w(buffer.Reader);
					result = buffer.Rows;
					// Queues any tokens the state store's token list holds after this page.
					this.w();
				}
				catch (MelmeTro.RSBException ex)
				{
					// A gJT error with ThrowsKeyNotFound off ends the page quietly: the error goes
					// to bpw and an empty list is returned. Any other error propagates after the
					// finally block below.
					bool flag2 = LA.TM(ex, typeof(gJT));
					if (flag2 && !base.s.Jg("ThrowsKeyNotFound", false))
					{
						buffer.State = 2;
						base.bpw = ex;
						result = new gEA<MelmeTro.RSBItem>();
					}
					else
					{
						throw;
					}
				}
				finally
				{
					// Runs on success and on error: the token leaves the pending list, the slot is
					// marked read and its count returned, so ED stops expecting it and FetchPage
					// can reuse the slot.
					if (!LA.Gh(buffer.Token))
					{
						this.RemovePending(buffer.Token);
					}
					buffer.State = 2;
					try
					{
						this.slots.Release(1);
					}
					catch (global::System.Exception ex)
					{
						throw new global::System.Exception("[PageProvider] Failed to release semaphore, error: " + LA.hx(ex), ex);
					}
				}
				// Reached only when no exception escaped; the row count is logged before the
				// slot's rows are dropped.
				this.CompletePage(buffer);
				buffer.Rows = null;
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the rows@next value that y recorded for the slot at readIndex, or null when none
		/// was seen.
		/// </summary>
		public override string EJ()
		{
			int num = this.readIndex;
			int num2 = num % this.buffers.Length;
			gOM.PageBuffer buffer = this.buffers[num2];
			string result = buffer.NextToken;
			return result;
		}

		public override bool ED()
		{
			if (this.serialMode)
			{
				System.Threading.Interlocked.Exchange(ref this.fetchSignal, 1);
			}
			bool hasMore;
			lock (this.bpy)
			{
				// With nothing queued and nothing pending no further page can arrive, so ED
				// returns false without moving.
				hasMore = this.K.Count != 0 || this.D.Count != 0;
			}
			bool result;
			if (!hasMore)
			{
				result = false;
				return result;
			}
			int num = 0;
			// Moves to the next ring slot, then polls every 20 ms under the buffer lock until the
			// worker has loaded it or has stopped.
			System.Threading.Interlocked.Increment(ref this.readIndex);
			num = this.readIndex;
			int num2 = num % this.buffers.Length;
			gOM.PageBuffer buffer = this.buffers[num2];
			object syncRoot = buffer;
			while (buffer.State != 1)
			{
				if (this.closed)
				{
					// If Run stopped on an error, that error surfaces here wrapped in
					// RSBException; a plain close yields false.
					if (this.fetchError != null)
					{
						throw new MelmeTro.RSBException(global::System.String.Empty, JED.d(this.fetchError), this.fetchError);
					}
					result = false;
					return result;
				}
				bool flag = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot = buffer, ref flag);
					JEJ.U(buffer, 20);
				}
				finally
				{
					if (flag)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			base.d = null;
			result = true;
			return result;
		}

		/// <summary>
		/// Runs once: logs totals, stops the waits through closed, and lets slots still holding a
		/// started query finish through Es with errors ignored. It then closes the result set
		/// through the close script and the base provider. disposed is set in finally, so a failure
		/// part way still blocks a second run.
		/// </summary>
		public override void Eg()
		{
			if (this.disposed)
			{
				return;
			}
			IO.Q(base.s, base.M.BM(), 0, (long)this.bpt, this.bpv);
			// Set before taking bpy so Run and FetchPage leave their wait loops.
			this.closed = true;
			bool flag = false;
			object syncRoot = this.bpy;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = this.bpy, ref flag);
				try
				{
					for (int i = 0; i < this.buffers.Length; i++)
					{
						if (this.buffers[i].State == 1)
						{
							try
							{
								this.buffers[i].Query.Es();
							}
							catch (global::System.Exception)
							{
							}
						}
					}
					gqE.S(base.s, base.M.BN());
					this.CloseResultSet();
					base.Eg();
				}
				finally
				{
					this.disposed = true;
				}
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Queues an outside token unless closed, empty or equal to lastToken, so a repeated token
		/// is fetched only once in a row.
		/// </summary>
		public override void DX(string f)
		{
			if (this.closed)
			{
				return;
			}
			if (LA.Gh(f))
			{
				return;
			}
			if (!LA.Gh(this.lastToken) && this.lastToken.Equals(f))
			{
				return;
			}
			this.n(f);
			this.lastToken = f;
		}

		/// <summary>
		/// Builds a sys_resultset_close.rsd request carrying the tokens of slots still in state 1
		/// as pagetoken and the gqE.K ids as iteratorid, each only when present. When the engine
		/// finds the script, it runs it with D's statestore; without the script nothing happens.
		/// </summary>
		private void CloseResultSet()
		{
			gEA<string> tokens = null;
			for (int i = 0; i < this.buffers.Length; i++)
			{
				gOM.PageBuffer buffer = this.buffers[i];
				if (buffer.State == 1)
				{
					if (tokens == null)
					{
						tokens = new gEA<string>();
					}
					tokens.Add(this.buffers[i].Token);
				}
			}
			JAC parameters = new JAC();
			if (tokens != null)
			{
				parameters.j("pagetoken", tokens);
			}
			gEA<string> iteratorId = gqE.K(base.s);
			if (iteratorId != null)
			{
				parameters.j("iteratorid", iteratorId);
			}
			hO request = new hO(null, base.M, null, 0, "sys_resultset_close.rsd", -1, 0, parameters);
			hV engine = base.y.H();
			string scriptName = request.l();
			SchemaFile script = engine.AO(scriptName);
			if (script != null)
			{
				MelmeTro.RSBContext context = engine.Vs(request, null);
				context.SetObject("statestore", base.D.GetObject("statestore"));
				engine.VD(context, script);
			}
		}

		/// <summary>
		/// Enqueues one token under bpy, then calls JEJ.K on bpy, the object Run waits on.
		/// </summary>
		protected internal void n(string f)
		{
			bool flag = false;
			object syncRoot = this.bpy;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = this.bpy, ref flag);
				this.K.Enqueue(f);
				JEJ.K(this.bpy);
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Same as n for a batch, with one JEJ.K call after all tokens are queued.
		/// </summary>
		protected internal void d(string[] f)
		{
			bool flag = false;
			object syncRoot = this.bpy;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = this.bpy, ref flag);
				string[] array = f;
				for (int j = 0; j < array.Length; j++)
				{
					string item = array[j];
					this.K.Enqueue(item);
				}
				JEJ.K(this.bpy);
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Queues the tokenlist entries when D holds a statestore that has one; otherwise does
		/// nothing.
		/// </summary>
		protected internal void w()
		{
			if (base.D.GetObject("statestore") != null)
			{
				gJE stateStore = (gJE)base.D.GetObject("statestore");
				gOf tokenList = (gOf)stateStore.qY("tokenlist");
				if (tokenList != null)
				{
					string[] f = tokenList.i();
					this.d(f);
				}
			}
		}

		/// <summary>
		/// Called through PageBuffer.Vh while a page's rows arrive. A new rows@next value becomes
		/// the slot's NextToken and is queued, so Run can start the next page before this one is
		/// read. The value is skipped when Yq reports u, when closed, or when it matches lastToken
		/// or the slot's NextToken.
		/// </summary>
		protected internal void y(gOM.PageBuffer f, JJY j)
		{
			if (Yq.e(this.u) || Yq.o(this.u))
			{
				return;
			}
			string text = j.qI("rows@next", false);
			if (LA.Gh(text) || this.closed)
			{
				return;
			}
			if (!LA.Gh(this.lastToken) && this.lastToken.Equals(text))
			{
				return;
			}
			if (f.NextToken != null && f.NextToken.Equals(text))
			{
				return;
			}
			f.NextToken = text;
			this.lastToken = text;
			this.n(text);
		}

		private void RemovePending(string f)
		{
			bool flag = false;
			object syncRoot = this.bpy;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = this.bpy, ref flag);
				this.D.Remove(f);
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Moves the oldest queued token to the front of the pending list under one lock, so ED
		/// still sees more pages between dequeue and read; returns null on an empty queue.
		/// </summary>
		private string TakeNextToken()
		{
			string result = null;
			bool flag = false;
			object syncRoot = this.bpy;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = this.bpy, ref flag);
				if (this.K.Count > 0)
				{
					result = this.K.Dequeue();
					this.D.AddFirst(result);
				}
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return result;
		}

		/// <summary>
		/// Runs on the Run thread. It locks the slot array so fetches go one at a time, picks the
		/// next slot, and waits for a semaphore count and for that slot's page to be read. It then
		/// starts the token's query in that slot.
		/// </summary>
		private void FetchPage(string f)
		{
			if (LA.Gh(f))
			{
				return;
			}
			bool acquired = false;
			try
			{
				gOM.PageBuffer[] allBuffers = this.buffers;
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(allBuffers, ref lockTaken);
					int index = System.Threading.Interlocked.Increment(ref this.fetchIndex);
					gOM.PageBuffer buffer = this.buffers[index % this.buffers.Length];
					// Waits in 200 ms steps so a close is noticed; returning here has taken no
					// count.
					while (!this.slots.WaitOne(200))
					{
						if (this.closed)
						{
							return;
						}
					}
					acquired = true;
					object syncRoot = buffer;
					// State 1 means the slot's previous page is still unread; on close, the count
					// taken above is given back before returning.
					while (buffer.State == 1)
					{
						if (this.closed)
						{
							this.slots.Release(1);
							return;
						}
						bool flag = false;
						try
						{
							System.Threading.Monitor.Enter(syncRoot = buffer, ref flag);
							JEJ.U(buffer, 20);
						}
						finally
						{
							if (flag)
							{
								System.Threading.Monitor.Exit(syncRoot);
							}
						}
					}
					bool flag2 = false;
					object syncRoot2 = buffer;
					try
					{
						System.Threading.Monitor.Enter(syncRoot2 = buffer, ref flag2);
						this.bpu = JAA.t();
						// Parameters come from bpq through gOL.a with rows@next set to this token.
						JAC jAC = gOL.a(base.bpq);
						jAC.j("rows@next", f);
						buffer.NextToken = null;
						buffer.Token = f;
						buffer.StartTime = JAA.t();
						buffer.Span = Ph.c.S(gOJ.o + ".paging.nextpage");
						buffer.Span.U("page.threadindex", global::System.Convert.ToString(buffer.Index));
						buffer.Span.U();
						gDu query = base.y.Q(base.D, base.bpr, base.M, jAC, buffer);
						buffer.Reader = new gqW(base.s, query);
						buffer.Reader.p();
						buffer.Span.i();
						buffer.Query = query;
						buffer.State = 1;
					}
					finally
					{
						if (flag2)
						{
							System.Threading.Monitor.Exit(syncRoot2);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(allBuffers);
					}
				}
			}
			catch (global::System.Exception e)
			{
				// Gives back the count only when it was taken, then rethrows wrapped so Run stores
				// the error and closes.
				this.LogError(e);
				if (acquired)
				{
					this.slots.Release(1);
				}
				throw new MelmeTro.RSBException(global::System.String.Empty, JED.d(e), e);
			}
		}

		private void LogError(global::System.Exception f)
		{
			base.s.WO().gW(0, qC.Q, f);
		}

		/// <summary>
		/// Adds the page's row count, 0 when Rows is null, to bpt, tags and ends the span with
		/// page.size, then logs the page.
		/// </summary>
		private void CompletePage(gOM.PageBuffer f)
		{
			int num = (f.Rows != null) ? f.Rows.Lq() : 0;
			this.bpt += num;
			f.Span.U("page.size", global::System.Convert.ToString(num));
			f.Span.v();
			if (!LA.Gh(f.NextToken) && this.bpv > 0L)
			{
				gOM.LogPage(base.s, f);
				return;
			}
			gOM.LogPage(base.s, f);
		}

		/// <summary>
		/// Elapsed time is EndTime minus StartTime, and EndTime stays 0 unless PageBuffer.EO(3)
		/// ran; the next token passes through EI.K before it is logged.
		/// </summary>
		private static void LogPage(fk f, gOM.PageBuffer j)
		{
			int num = (j.Rows != null) ? j.Rows.Lq() : 0;
			JqO message = new JqO();
			string text = "Page successful: {0} results ({1} ms)";
			object[] array = new object[2];
			array[0] = num;
			array[1] = j.EndTime - j.StartTime;
			message.Pu(hB.Q(text, array));
			if (j.NextToken != null)
			{
				EI eI = new EI();
				string text2 = eI.K(j.NextToken, "key_value", EI.T);
				JqO builder = message.Pu(" ");
				string text3 = "NextPage: [{0}]";
				object[] array2 = new object[1];
				array2[0] = text2;
				builder.Pu(hB.Q(text3, array2));
			}
			f.gW(2, qC.c, message.ToString(), new object[0]);
		}

		/// <summary>
		/// Waits in 200 ms steps under bpy for a queued token, and in serial mode also for
		/// fetchSignal, which it then resets to 0. It exits once closed and otherwise fetches the
		/// next token. An exception is stored in fetchError and sets closed, so the next pass exits
		/// and ED rethrows it.
		/// </summary>
		private void Run()
		{
			while (true)
			{
				try
				{
					bool flag = false;
					object syncRoot = this.bpy;
					try
					{
						System.Threading.Monitor.Enter(syncRoot = this.bpy, ref flag);
						while (!this.closed && this.K.Count == 0)
						{
							JEJ.U(this.bpy, 200);
						}
						if (this.serialMode)
						{
							while (!this.closed && this.fetchSignal == 0)
							{
								JEJ.U(this.bpy, 200);
							}
							System.Threading.Interlocked.Exchange(ref this.fetchSignal, 0);
						}
					}
					finally
					{
						if (flag)
						{
							System.Threading.Monitor.Exit(syncRoot);
						}
					}
					if (this.closed)
					{
						break;
					}
					this.FetchPage(this.TakeNextToken());
				}
				catch (global::System.Exception f)
				{
					this.fetchError = f;
					this.closed = true;
					this.LogError(f);
				}
			}
		}

		/// <summary>Holds one query page buffer</summary>
		internal sealed class PageBuffer : gOu, gOB
		{
			private gOM owner;

			/// <summary>
			/// 0 means never loaded, 1 means a query was started and not yet read, and 2 means read
			/// by LJ; LJ and FetchPage branch on these three values.
			/// </summary>
			public int State = 0;

			public gDu Query = null;

			public gqW Reader = null;

			public gEA<MelmeTro.RSBItem> Rows = new gEA<MelmeTro.RSBItem>();

			public string NextToken = null;

			public string Token = null;

			public int Index = 0;

			public long StartTime = 0L;

			public long EndTime = 0L;

			public PZ Span;

			public PageBuffer(gOM f)
			{
				this.owner = f;
			}

			/// <summary>
			/// Forwards each reported item to the owner's y with this slot, which is how rows@next
			/// values reach the queue.
			/// </summary>
			public void Vh(JWW f, JJY j)
			{
				this.owner.y(this, j);
			}

			/// <summary>
			/// Only code 3 records EndTime, which LogPage uses for the elapsed time.
			/// </summary>
			public void EO(int f)
			{
				if (f == 3)
				{
					this.EndTime = JAA.t();
				}
			}
		}
	}
}
