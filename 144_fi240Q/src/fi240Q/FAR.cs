/*
 * Presents the rows of many horizontally sliced queries as a single result set. FAM opens an FAR
 * over the current slice fields and, when that set runs dry, asks the statement for pending slices
 * of its table and opens another FAR. FAR chains SliceBatch objects. Each batch executes its
 * queries one after another or on threads, then pages their rows into a shared row store, grouped
 * by key columns when metadata allows. The rest of the file holds helpers: a two-table join
 * rewriter (FAe), single-argument aggregates with a DISTINCT filter (FAN, FAY), and a one-row
 * constant result set (FAL).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace fi240Q
{
	/// <summary>
	/// Result set over a list of slice queries: rows come from a chain of SliceBatch objects read
	/// in order, started by A and moved along by s, with currentBatch as the cursor.
	/// </summary>
	internal sealed class FAR : PY
	{
		/// <summary>
		/// When true, slices that are not fetched in full go through wrapper.Wd instead of being
		/// pushed straight to the driver (see ExecuteSlice).
		/// </summary>
		public static bool B = false;
		/// <summary>
		/// Multiplier turning JobPool.WaitFor seconds into the milliseconds Monitor.Wait takes;
		/// with 1000 and one second, a waiting Take wakes after 1000 ms and rechecks.
		/// </summary>
		public static int cmw = 1000;
		/// <summary>
		/// Head of the chain; stays null when queries is empty or when metaNeeded is set and no
		/// candidate head yields metadata.
		/// </summary>
		private SliceBatch firstBatch;
		/// <summary>
		/// Null before A and after the chain ends.
		/// </summary>
		private SliceBatch currentBatch;
		/// <summary>
		/// Column metadata from the head's first slice; stays null when metaNeeded is false.
		/// </summary>
		private FFt[] columns;
		/// <summary>
		/// Row store shared with every batch; FillRows builds the buffered rows through it.
		/// </summary>
		private Fse rowStore;
		public FAR(OGI<OZA> queries, jL drv, FeN wrapper, int retryLimit, FMO statement, bool fetchAll, Fse rowStore, bool metaNeeded)
		{
			this.rowStore = rowStore;
			this.firstBatch = null;
			// Record base of the batch being filled: the number of queries placed before it, added
			// to slice indexes when each slice is logged.
			int n1stRec = 0;
			// Slices are packed into a chain of batches of at most batchSize queries each (no
			// limit when batchSize <= 0). Only the first batch, or a batch that replaces it because
			// it gave no metadata, is asked to detect key columns from metadata.
			SliceBatch curr = new SliceBatch(drv, wrapper, retryLimit, statement, n1stRec, fetchAll, true);
			OZA slQry;
			{
				hdC<OZA> enn = queries.w();
				try
				{
					while (enn.MoveNext())
					{
						slQry = enn.Current;
						// TryAdd is only tried while curr is not the head, so once the head is
						// chosen it keeps its single query and the next query goes to the else
						// branch. Trace with batchSize 10, 25 queries and no metadata: query 0
						// forms head A, queries 1-10 go to B (base 1), 11-20 to C (base 11), and
						// 21-24 to D (base 21).
						if (curr != this.firstBatch && curr.TryAdd(slQry))
						{
							if (this.firstBatch != null)
								continue;
							if (metaNeeded)
							{
								// Runs the batch's first slice now to learn the columns; the batch
								// keeps that result and hands it over on its first Open, so the
								// slice is not executed twice.
								this.columns = curr.LoadMetadata();
								if (this.columns != null)
									this.firstBatch = curr;
								else
								{
									// No metadata: the candidate is dropped without being linked,
									// its query is not run again, and the record base moves past
									// it. The next query starts a new candidate head that also
									// detects keys.
									n1stRec += curr.Count();
									curr = new SliceBatch(drv, wrapper, retryLimit, statement, n1stRec, fetchAll, true);
								}
							}
							else
								this.firstBatch = curr;
						}
						else  
						{
							n1stRec += curr.Count();
							// Link returns the new batch, so curr moves to the tail. Later batches
							// are built with useMetadata false and get key flags and columns from
							// their predecessor in Advance.
							curr = curr.Link(new SliceBatch(drv, wrapper, retryLimit, statement, n1stRec, fetchAll, false));
							curr.TryAdd(slQry);
						}
					}
				}
				finally
				{
					if (enn != null)
					{
						enn.Dispose();
					}
				}
			}
		}
		public bool WH()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// MoveNext pages more rows into the current batch; when it fails, s closes that batch and
		/// starts the next, and the recursive call reads from it. Since Start always returns true,
		/// s fails only when currentBatch is null, so false comes back only after the chain has
		/// ended (or before A was called).
		/// </summary>
		public bool WK()
		{
			while (true)
			{
				if (this.currentBatch != null && this.currentBatch.MoveNext(this.rowStore))
					return true;
				if (this.s() && this.WK())
					return true;
				if (this.currentBatch == null)
					break;
			}
			return false;
		}
		/// <summary>
		/// -1 restarts at the head and, while the current batch buffered no rows, advances with s
		/// until one has rows or the chain ends. -2 only rewinds the current batch's row cursor.
		/// Any other value returns false.
		/// </summary>
		public bool WN(int recNo)
		{
			if (recNo == -1 && this.A())
			{
				while (true)
				{
					if (this.currentBatch != null && this.currentBatch.RowCount() > 0)
						return true;
					if (!this.s())
						break;
				}
			}
			else
				if (recNo == -2 && this.currentBatch != null)
					return this.currentBatch.Rewind();
			return false;
		}
		/// <summary>
		/// Closes every batch from the head and keeps the chain. A later A opens the head again,
		/// which executes its slices anew because Close dropped the kept metadata result.
		/// </summary>
		public void Wa()
		{
			SliceBatch curr = this.firstBatch;
			while (curr != null)
			{
				curr.Close();
				curr = curr.Next();
			}
		}
		public FFt[] Wi()
		{
			FFt[] result = this.columns;
			return result;
		}
		/// <summary>
		/// currentBatch must be non-null, that is, A has run and the chain has not ended.
		/// </summary>
		public Object WZ(int colNo)
		{
			Object result = currentBatch.GetValue(colNo);
			return result;
		}
		/// <summary>
		/// recNo is passed on, but GetValueAt reads the current row.
		/// </summary>
		public Object JK(int recNo, int colNo)
		{
			Object result = currentBatch.GetValueAt(recNo, colNo);
			return result;
		}
		public int WN()
		{
			int result = columns == null ? 0 : columns.Length;
			return result;
		}
		/// <summary>
		/// Counts only the rows buffered in the current page of the current batch.
		/// </summary>
		public int WZ()
		{
			int result = currentBatch == null ? 0 : currentBatch.RowCount();
			return result;
		}
		/// <summary>
		/// Each batch applies the expander to its result sets as they are attached, so it must be
		/// set before those batches open.
		/// </summary>
		public void dc(xU expd)
		{
			SliceBatch curr = this.firstBatch;
			while (curr != null)
			{
				curr.SetExpander(expd);
				curr = curr.Next();
			}
		}
		/// <summary>
		/// Start opens the head, which runs its slice or reuses the metadata result and loads the
		/// first page. Returns false only when there is no head.
		/// </summary>
		public bool A()
		{
			currentBatch = this.firstBatch;
			bool result = this.firstBatch == null ? false : this.firstBatch.Start(this.rowStore);
			return result;
		}
		/// <summary>
		/// Closing first releases the finished batch's result sets. Advance copies key flags and
		/// columns onto the next batch, so AttachResult there skips key detection.
		/// </summary>
		public bool s()
		{
			if (this.currentBatch != null)
			{
				this.currentBatch.Close();
				this.currentBatch = this.currentBatch.Advance();
			}
			bool result = this.currentBatch == null ? false : this.currentBatch.Start(this.rowStore);
			return result;
		}
		/// <summary>
		/// Holds slice queries that run together on Open; rows of all its result sets are appended,
		/// in result order, into one page buffer that is read with MoveNext.
		/// </summary>
		private sealed class SliceBatch
		{
			/// <summary>
			/// Result of the first slice run early by LoadMetadata; the next Open consumes it.
			/// </summary>
			private PY metadataResult = null;
			private FeN wrapper;
			private jL driver;
			private int retryLimit;
			private FMO statement;
			private FFt[] columns = null;
			private SliceBatch next = null;
			private xU expander = null;
			private bool fetchAll;
			/// <summary>
			/// When false, a tW that jF.db matches against OhA makes ExecuteSlice return null, so
			/// that slice contributes no rows.
			/// </summary>
			private bool throwsKeyNotFound;
			private OGI<OZA> queries = new OGI<OZA>();
			private OGI<FRV> rows = new OGI<FRV>();
			private OGI<PY> results = new OGI<PY>();
			/// <summary>
			/// Set when Open's first page came back empty, so repeated Starts do not execute again;
			/// Close resets it.
			/// </summary>
			private bool exhausted = false;
			/// <summary>
			/// One entry per column, 1 for key columns. It is non-null only when the key count
			/// checked out, and FillRows then builds rows with it.
			/// </summary>
			private int[] keyFlags = null;
			private bool useMetadata = false;
			/// <summary>
			/// -1 means the cursor is before the first buffered row.
			/// </summary>
			private int rowIndex = -1;
			/// <summary>
			/// int.MaxValue marks the page size as unknown until EnsurePageSize replaces it on the
			/// first row.
			/// </summary>
			private int pageSize = 0x7fffffff;
			/// <summary>
			/// Defaults to 10; the config list may replace it, and zero or less removes the limit
			/// in TryAdd.
			/// </summary>
			private int batchSize = 10;
			private bool runAsync = false;
			private int recordBase = 0;
			public SliceBatch(jL drv, FeN rem, int succRetries, FMO stmnt, int recFilterBase, bool fetchAll, bool useMetadata)
			{
				wrapper = rem;
				driver = drv;
				retryLimit = succRetries;
				statement = stmnt;
				this.fetchAll = fetchAll;
				this.useMetadata = useMetadata;
				recordBase = recFilterBase;
				FsB cfgList = wrapper.Si();
				if (cfgList != null)
				{
					runAsync = cfgList.e();
					batchSize = cfgList.s();
				}
				throwsKeyNotFound = wrapper.SK().qc("ThrowsKeyNotFound", false);
			}
			/// <summary>
			/// Runs at most once per batch, because useMetadata is cleared at the end. Counts the
			/// result columns RL flags as keys and compares that with the key columns JP reports
			/// for the table reached from the query. No keys or any mismatch leaves keyFlags null,
			/// so rows are not grouped; for example, 2 key columns in the result against 3 in the
			/// table gives null.
			/// </summary>
			private void DetectKeys(OZA rq, FFt[] metadata)
			{
				if (useMetadata)
				{
					keyFlags = new int[metadata.Length];
					int foundKCount = 0;
					int j = 0;
					while (j < metadata.Length)
					{
						if (metadata[j].RL())
						{
							keyFlags[j] = 1;
							++foundKCount;
						}
						++j;
					}
					if (foundKCount > 0)
					{
						int actualKCount = 0;
						FBO table = rq.bf();
						RK hmap = wrapper.SK();
						while (table != null)
						{
							if (!table.eR())
							{
								FFt[] tableColumns = hmap.JP(table.e(), table.j(), table.u());
								foreach (FFt column in tableColumns)
								{
									if (column.RL())
										++actualKCount;
								}
							}
							// The walk moves on through s().s() only past tables where eR is true,
							// and those are not counted. The first table with eR false is counted
							// and ends the walk.
							table = table.eR() ? table.s().s() : null;
						}
						if (foundKCount != actualKCount)
						{
							keyFlags = null;
						}
					}
					else
					{
						keyFlags = null;
					}
					useMetadata = false;
				}
			}
			/// <summary>
			/// Builds the slice's full query from the statement and the slice and logs it under the
			/// global number compIndex + recordBase. It runs through wrapper.MU when fetching all,
			/// otherwise through wrapper.Wd or the driver depending on FAR.B. The finally block
			/// always reports to crPub.PM; a swallowed key-not-found case reaches it with no
			/// exception and a null result.
			/// </summary>
			private PY ExecuteSlice(OZA inp, int compIndex)
			{
				Fex fFull = wrapper.JX(statement.VY().RS(), new OZW(inp), null, statement.VY().RK());
				PY rslt = null;
				Exception e = null;
				{
					FZI crPub = FeY.h(fFull);
					try
					{
						crPub.Wf(fFull, "Slice execution", compIndex + recordBase);
						if (fetchAll)
							rslt = wrapper.MU(fFull, fFull.EP(), retryLimit);
						else
							rslt = FAR.B ? wrapper.Wd(fFull, retryLimit, false) : PushToDriver(fFull);
					}
					catch (tW tbLog)
					{
						if (jF.db(tbLog, typeof(OhA)) && !throwsKeyNotFound)
							return null;
						e = tbLog;
						throw;
					}
					catch (Exception exc)
					{
						e = exc;
						throw;
					}
					finally
					{
						crPub.PM(e, rslt);
					}
				}
				return rslt;
			}
			/// <summary>
			/// Every result gets the expander. Only the first result attached to a batch without
			/// columns sets them and triggers key detection, and that grouping decision is logged
			/// unless the logger is an FZt.
			/// </summary>
			private void AttachResult(OZA rq, PY crRes)
			{
				if (crRes == null)
					return;
				crRes.dc(expander);
				if (columns == null)
				{
					FZI crLog;
					columns = crRes.Wi();
					DetectKeys(rq, columns);
					crLog = FeY.h(statement.VY().RS());
					if (crLog is FZt == false)
					{
						if (keyFlags != null)
						{
							hdR sbMsg = new hdR();
							for (int j = 0; j < columns.Length; ++j)
							{
								if (columns[j].RL())
								{
									if (sbMsg.o() > 0)
									{
										sbMsg.GM("|");
									}
									sbMsg.GM(columns[j].D());
								}
							}
							crLog.PJ("Sliced result set will be grouped by key value: " + sbMsg, (FZV)0);
						}
						else
							crLog.PJ("Sliced result set will be fully united [unknown key value to group by]", (FZV)2);
					}
				}
			}
			/// <summary>
			/// Always returns true: it sits in FillRows' loop condition only to fix pageSize from
			/// FLU.Q of the first result that yields a row, falling back to FsB.X when that is zero
			/// or less.
			/// </summary>
			private bool EnsurePageSize(PY crRes)
			{
				if (pageSize == 0x7fffffff)
				{
					int ver = FLU.Q(crRes);
					pageSize = ver > 0 ? ver : FsB.X;
				}
				return true;
			}
			/// <summary>
			/// Moves rows from one result into the page until the result ends (false) or the page
			/// reaches pageSize (true, leaving the result positioned for the next page). With key
			/// flags, store.B may return null for a row, which is skipped and not counted.
			/// </summary>
			private bool FillRows(PY curMatrix, Fse store)
			{
				while (curMatrix.WK() && EnsurePageSize(curMatrix))
				{
					FRV n1;
					if (keyFlags != null)
					{
						n1 = store.B(curMatrix, keyFlags);
						if (n1 == null)
							continue;
					}
					else
						n1 = store.B(curMatrix);
					rows.Add(n1);
					if (rows.fU() >= pageSize)
						return true;
				}
				return false;
			}
			/// <summary>
			/// Refills the page from the pending results in order. A result that runs dry is
			/// closed, ignoring close errors, and removed, and the next one continues the same
			/// page. Example with pageSize 100 and results of 30 and 120 rows: the first page holds
			/// 30 + 70 rows, and the second result stays at index 0 with 50 left.
			/// </summary>
			private bool LoadPage(Fse store)
			{
				rows.Clear();
				rowIndex = -1;
				while (results.fU() > 0)
				{
					PY f0 = results.US(0);
					if (FillRows(f0, store))
						return true;
					try
					{
						f0.Wa();
					}
					catch (Exception)
					{
					}
					results.RemoveAt(0);
				}
				return rows.fU() > 0;
			}
			/// <summary>
			/// Slices run one after another, and results keep query order; null results are
			/// skipped.
			/// </summary>
			private void ExecuteAll()
			{
				for (int j = 0; j < queries.fU(); ++j)
				{
					OZA query = queries.US(j);
					PY crRes = ExecuteSlice(query, j);
					if (crRes != null)
					{
						AttachResult(query, crRes);
						results.Add(crRes);
					}
				}
			}
			/// <summary>
			/// Starts one thread per query, then takes as many finished jobs as were started, in
			/// completion order, so the order of results follows which slice finished first.
			/// Failures are collected instead of stopping the loop, and after every job is taken
			/// they become one exception listing each message on its own line.
			/// </summary>
			private void ExecuteAllAsync()
			{
				JobPool th = new JobPool();
				for (int j = 0; j < queries.fU(); ++j)
					th.Start(new SliceJob(j, queries.US(j), this));
				OGI<Exception> asyncEx = null;
				for (int j = 0; j < queries.fU(); ++j)
				{
					try
					{
						SliceJob job = th.Take();
						if (job == null)
							break;
						if (job.Error() != null)
							throw job.Error();
						PY crRes = job.Result();
						if (crRes != null)
						{
							AttachResult(job.Query(), crRes);
							this.results.Add(crRes);
						}
					}
					catch (Exception exc)
					{
						if (asyncEx == null)
							asyncEx = new OGI<Exception>();
						asyncEx.Add(exc);
					}
				}
				if (asyncEx != null)
				{
					hdR sbMsg = new hdR();
					hdC<Exception> eenn = asyncEx.w();
					try
					{
						while (eenn.MoveNext())
						{
							Exception exc = eenn.Current;
							String msg = exc.Message;
							sbMsg.GM(msg == null ? exc.ToString() : msg).GM("\n");
						}
					}
					finally
					{
						if (eenn != null)
						{
							eenn.Dispose();
						}
					}
					throw new Exception(sbMsg.ToString());
				}
			}
			/// <summary>
			/// Does nothing while a page is buffered or after an Open that found no rows. A result
			/// kept by LoadMetadata replaces execution; the head that holds it has one query (see
			/// the FAR constructor). The first page is loaded afterwards.
			/// </summary>
			private void Open(Fse store)
			{
				if (rows.fU() > 0 || exhausted)
					return;
				Exception e = null;
				{
					FZI crPub = FeY.h(statement.VY().RS());
					try
					{
						crPub.Sb("Slicing a bunch of queries " + (runAsync ? "asynchronously" : "synchronously"));
						if (metadataResult != null)
						{
							AttachResult(queries.US(0), metadataResult);
							this.results.Add(metadataResult);
							metadataResult = null;
						}
						else
						{
							if (runAsync)
								ExecuteAllAsync();
							else
								ExecuteAll();
						}
					}
					catch (Exception exc)
					{
						e = exc;
						throw;
					}
					finally
					{
						crPub.PM(e, null);
					}
				}
				exhausted = !LoadPage(store);
			}
			private PY PushToDriver(Fex fFull)
			{
				FZI crLog = FeY.h(statement.VY().RS());
				crLog.PJ("Pushing slice query to the driver", (FZV)1);
				crLog.St(fFull);
				return driver.MU(fFull, fFull.EP(), retryLimit);
			}
			/// <summary>
			/// Executes only the first query; returns null when that slice was swallowed as
			/// key-not-found.
			/// </summary>
			public FFt[] LoadMetadata()
			{
				FZI crLog = FeY.h(statement.VY().RS());
				crLog.PJ("Initializing metadata for the slices", (FZV)1);
				metadataResult = ExecuteSlice(queries.US(0), 0);
				return metadataResult == null ? null : metadataResult.Wi();
			}
			public SliceBatch Link(SliceBatch nRef)
			{
				next = nRef;
				return next;
			}
			public SliceBatch Next()
			{
				return next;
			}
			public int Count()
			{
				return queries.fU();
			}
			public bool TryAdd(OZA rQ)
			{
				if (batchSize <= 0 || queries.fU() < batchSize)
				{
					queries.Add(rQ);
					return true;
				}
				return false;
			}
			public bool Rewind()
			{
				rowIndex = -1;
				return true;
			}
			/// <summary>
			/// Because Open does nothing while rows are buffered, restarting a batch mid-read keeps
			/// its current page and only resets the cursor.
			/// </summary>
			public bool Start(Fse store)
			{
				Open(store);
				rowIndex = -1;
				return true;
			}
			/// <summary>
			/// Steps within the page. At its end, LoadPage fetches the next page from the remaining
			/// results and the recursive call lands on its first row; returns false once LoadPage
			/// finds nothing.
			/// </summary>
			public bool MoveNext(Fse store)
			{
				int j = rowIndex + 1;
				if (j < rows.fU())
				{
					rowIndex++;
					return true;
				}
				return LoadPage(store) && this.MoveNext(store);
			}
			/// <summary>
			/// Errors are swallowed so that each result and the metadata result all get closed.
			/// Clearing exhausted lets a later Open execute again.
			/// </summary>
			public void Close()
			{
				hdC<PY> enn = this.results.w();
				try
				{
					while (enn.MoveNext())
					{
						PY f0 = enn.Current;
						try
						{
							if (f0 != null)
							{
								f0.Wa();
							}
						}
						catch (Exception)
						{
						}
					}
				}
				finally
				{
					if (enn != null)
					{
						enn.Dispose();
					}
				}
				try
				{
					if (metadataResult != null)
					{
						metadataResult.Wa();
					}
				}
				catch (Exception)
				{
				}
				metadataResult = null;
				this.results.Clear();
				exhausted = false;
				this.rows.Clear();
			}
			public void SetExpander(xU expd)
			{
				expander = expd;
			}
			public Object GetValue(int colNo)
			{
				// Returns null when rowIndex is not below the number of buffered rows.
				Object result = this.rowIndex < rows.fU() ? rows.US(rowIndex).US(colNo).tH() : null;
				return result;
			}
			public Object GetValueAt(int recNo, int colNo)
			{
				Object result = GetValue(colNo);
				return result;
			}
			public int RowCount()
			{
				int result = rows.fU();
				return result;
			}
			public SliceBatch Advance()
			{
				if (next != null)
				{
					next.keyFlags = keyFlags;
					next.columns = columns;
				}
				return next;
			}
			/// <summary>
			/// One slice run on its own thread; an exception is kept, and the job reports to its
			/// pool either way, so Take still receives failed jobs.
			/// </summary>
			private sealed class SliceJob
			{
				private int index;
				private OZA query;
				private SliceBatch batch;
				private JobPool pool;
				private PY result = null;
				private Exception error = null;
				public SliceJob(int jobNo, OZA rq, SliceBatch rcr)
				{
					this.index = jobNo;
					this.query = rq;
					this.batch = rcr;
				}
				public void Run()
				{
					try
					{
						result = batch.ExecuteSlice(query, index);
					}
					catch (Exception exc)
					{
						this.error = exc;
					}
					pool.Complete(this);
				}
				public Exception Error()
				{
					return error;
				}
				public OZA Query()
				{
					return query;
				}
				public PY Result()
				{
					return result;
				}
				public void SetPool(JobPool rWwl)
				{
					this.pool = rWwl;
				}
			}
			/// <summary>
			/// pending counts started jobs not yet taken; worker threads fill finished and Take
			/// drains it, all under sync.
			/// </summary>
			private sealed class JobPool
			{
				private Object sync = new object();
				private Queue<SliceJob> finished = new Queue<SliceJob>();
				private int pending = 0;
				private static void WaitFor(Object lockObj, int sleepSec)
				{
					Monitor.Wait(lockObj, FAR.cmw * sleepSec);
				}
				private static void Signal(object lockObj)
				{
					Monitor.Pulse(lockObj);
				}
				public void Start(SliceJob job)
				{
					job.SetPool(this);
					Thread th = new Thread(job.Run);
					// pending is raised before the thread starts, so Take cannot see zero while
					// the job is still running.
					lock (sync)
					{
						++pending;
					}
					th.Start();
				}
				public SliceJob Take()
				{
					lock (sync)
					{
						// Returns null at once when nothing is pending. Otherwise it waits, waking
						// at least every cmw milliseconds to recheck; Monitor.Wait releases the
						// lock so Complete can enqueue.
						if (pending <= 0)
							return null;
						try
						{
							while (finished.Count == 0)
								WaitFor(sync, 1);
							return finished.Dequeue();
						}
						finally
						{
							// pending drops in finally, so it also falls if Wait throws.
							--pending;
						}
					}
				}
				public void Complete(SliceJob job)
				{
					lock (sync)
					{
						this.finished.Enqueue(job);
						Signal(sync);
					}
				}
			}
		}
	}
	/// <summary>
	/// Presents sliced execution as one result set: when the current FAR runs dry, the pending
	/// slices of the table open another, and successive rounds are read as one sequence.
	/// </summary>
	internal sealed class FAM : PY, ZI
	{
		private PY slices;
		private FMO statement;
		private bool sqlCheckRequired;
		private FBO table;
		private jL driver;
		private FeN wrapper;
		private int retryLimit;
		private bool fetchAll;
		private FFt[] columns;
		private xU expander;
		private Fse rowStore;
		public FAM(FMO fstmnt, OZW[] pfFlds, FBO ptbRef, bool sqlCheckReq, jL drv, FeN wrp, int succRetLimit, bool fetchAll)
		{
			this.statement = fstmnt;
			this.sqlCheckRequired = sqlCheckReq;
			this.table = ptbRef;
			this.driver = drv;
			this.wrapper = wrp;
			this.retryLimit = succRetLimit;
			this.fetchAll = fetchAll;
			// One row store shared by every FAR this set opens; Wa clears it.
			rowStore = new Fse(fstmnt.VY());
			// While an FAR yields no metadata, the constructor moves on to the pending slices
			// until one does or none remain. Columns come from that set and stay fixed for later
			// rounds.
			while (pfFlds != null && !OpenSlices(pfFlds, true))
				pfFlds = this.NextPendingSlices();
			this.columns = this.slices == null ? (FFt[])null : this.slices.Wi();
		}

		private bool OpenSlices(OZW[] pfFlds, bool meta)
		{
			FxF queryList = new Fxh();
			FZI log = FeY.h(statement.VY().RS());
			log.PJ("Executing h-sliced query! Composing united result set with slices", (FZV)1);
			for (int j = 0; j < pfFlds.Length; ++j)
			{
				OZW psf = pfFlds[j];
				queryList.s(psf.I());
				log.PJ(j, psf.B().ToString());
			}
			FAR slQry = new FAR(queryList.OR(), driver, wrapper, this.retryLimit, statement, fetchAll, rowStore, meta);
			// With meta, a set without columns is discarded and slices stays null; without meta
			// the set is kept as is.
			this.slices = meta && slQry.Wi() == null ? null : slQry;
			return this.slices != null;
		}

		/// <summary>
		/// Returns null when the statement reports no pending slices for this table or qN yields
		/// none; otherwise returns the field list for the next round.
		/// </summary>
		private OZW[] NextPendingSlices()
		{
			FZI log = FeY.h(statement.VY().RS());
			if (statement.VY().VP(this.table.D()) == false)
			{
				log.PJ("There are no pending slices", (FZV)0);
				return null;
			}
			else
			{
				log.PJ("Continue with pending slices", (FZV)0);
				FMh unseenFlds = statement.qN(this.sqlCheckRequired, true, this.table);
				OZW[] pending = unseenFlds.VG();
				return pending == null || pending.Length == 0 ? null : pending;
			}
		}
		public bool WH()
		{
			return false;
		}
		/// <summary>
		/// When the current set is exhausted, it is closed and the next round opens without asking
		/// for metadata, since the first round fixed the columns. Returns false only when no round
		/// remains.
		/// </summary>
		public bool WK()
		{
			while (this.slices != null)
			{
				if (this.slices.WK())
					return true;
				this.slices.Wa();
				this.slices = null;
				bool reopened = false;
				Exception error = null;
				{
					FZI testLog = FeY.h(statement.VY().RS());
					try
					{
						testLog.Sb("Look for pending slices.");
						OZW[] pfFlds = NextPendingSlices();
						reopened = pfFlds != null && OpenSlices(pfFlds, false) && this.slices != null;
					}
					catch (Exception exc)
					{
						error = exc;
						throw;
					}
					finally
					{
						testLog.PM(error, null);
					}
				}
				if (reopened)
				{
					// A freshly opened set must be given the current expander before it is started
					// with -1, which runs its first slice.
					this.slices.dc(this.expander);
					this.slices.WN(-1);
				}
			}
			return false;
		}
		/// <summary>
		/// Only -1 is accepted, and it restarts the current set. If that set has no rows, WK moves
		/// to later rounds and -2 rewinds the new set's cursor, so the row WK just reached is
		/// returned again by the next WK.
		/// </summary>
		public bool WN(int recNo)
		{
			return recNo == -1 ? (this.slices != null && this.slices.WN(recNo) ? true : (this.WK() ? this.slices != null && this.slices.WN(-2) : false)) : false;
		}
		public void Wa()
		{
			this.rowStore.Clear();
			if (this.slices != null)
			{
				this.slices.Wa();
				this.slices = null;
			}
			// VU receives the same table name that VP checks for pending slices.
			statement.VY().VU(table.D());
		}
		public FFt[] Wi()
		{
			return this.columns;
		}
		public Object WZ(int colNo)
		{
			return this.slices != null ? this.slices.WZ(colNo) : (Object)null;
		}
		public Object JK(int recNo, int colNo)
		{
			return this.slices != null ? this.slices.JK(recNo, colNo) : (Object)null;
		}
		public int WN()
		{
			return this.columns != null ? this.columns.Length : 0;
		}
		public int WZ()
		{
			return this.slices != null ? this.slices.WZ() : 0;
		}
		public void dc(xU expd)
		{
			this.expander = expd;
			if (this.slices != null)
				this.slices.dc(expd);
		}
		public bool lH(int drvValue)
		{
			return drvValue == -1;
		}
		public int PW()
		{
			return this.slices == null ? 0 : this.slices.WZ();
		}
		public void lK(int drvValue)
		{
		}
		public int Pd()
		{
			return 1;
		}
		public bool PE()
		{
			return this.slices == null == false;
		}
		public bool Pl()
		{
			return this.slices == null == false;
		}
		public bool PP()
		{
			return true;
		}
	}
	/// <summary>
	/// Remembers its constructor value: a tZ copy keeps that value and the current one, and tN
	/// restores it.
	/// </summary>
	internal class FAA : FQL
	{
		private Object initialValue;
		public FAA(Object @val) : base(@val)
		{
			this.initialValue = @val;
		}
		protected override FQL tZ()
		{
			FAA wr = new FAA(this.initialValue);
			wr.XZ(this.tH());
			return wr;
		}
		protected override void tN()
		{
			this.XZ(this.initialValue);
		}
	}
	/// <summary>
	/// Swaps the sides of a two-table join. Tables exchange places, join types flip between rYI and
	/// p, table references are rebuilt for the other side, and a bare * in the join's list is split
	/// per table.
	/// </summary>
	internal sealed class FAe : PO
	{
		private OZY join;
		private FBO leftTable;
		private FBO rightTable;
		private static bool SameName(FBO x, FBO y)
		{
			return Fxe.T(x.u(), y.u());
		}
		public FAe(OYN join, FLC jCond, FZI crLog)
		{
			crLog.PJ("2-tables join inversion required to proceed with optimization.", (FZV)2);
			FAs tn = (FAs)jCond.n();
			this.leftTable = tn.o();
			this.rightTable = tn.C();
			// The join must be an OZY whose bf table has the same u name as the condition's left
			// table.
			if (!(join is OZY && this.leftTable != null && this.rightTable != null && SameName(join.bf(), this.leftTable)))
				throw new Exception("Internal join modification error.");
			this.join = (OZY)join;
		}

		/// <summary>
		/// rYI and p swap, C and rYF stay the same, and any other type throws.
		/// </summary>
		private OYK InvertJoinType(OYK x)
		{
			if (x == OYK.rYI)
				return OYK.p;
			else
				if (x == OYK.p)
					return OYK.rYI;
				else
					if (x != OYK.C && x != OYK.rYF)
						throw new Exception("Internal join modification error.");
					else
						return x;
		}
		/// <summary>
		/// Handles the first * item with no table, passing items for leftTable and then rightTable
		/// to j and e at its index. It returns true after each replacement, so the caller loops
		/// until none remain.
		/// </summary>
		private bool ExpandWildcard(OLd<OYZ> cp)
		{
			for (int j = 0; j < cp.B(); ++j)
			{
				OYZ jM = cp.Q(j);
				FBO nmR = jM.bR();
				if (nmR != null || jM.C().Equals("*") == false)
					continue;
				FBR rightAll = new FBR(rightTable);
				FBR leftAll = new FBR(leftTable);
				cp.j(j, leftAll);
				cp.e(j, rightAll);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Any OZY node gets its first two tables exchanged; other nodes go to the base rewrite.
		/// After a change on the join node itself, its * items are expanded.
		/// </summary>
		protected override bool Wl(OYN node)
		{
			bool changed = false;
			if (node is OZY)
			{
				OLd<FBO> tables = ((OZY)node).e();
				if (tables.B() > 1)
				{
					FBO first = tables.Q(0);
					FBO second = tables.Q(1);
					tables.j(0, second);
					tables.j(1, first);
					changed = true;
				}
			}
			if (!changed)
				changed = base.Wl(node);
			if (changed == true && node == join)
			{
				OLd<OYZ> cp = join.bX();
				while (ExpandWildcard(cp)) ;
			}
			return changed;
		}
		/// <summary>
		/// Rebuilds the chain recursively through s, flipping each link's join type.
		/// </summary>
		protected override OxR WE(OxR val)
		{
			if (val == null)
				return null;
			OLM p = val.k();
			return new OxR(this.InvertJoinType(val.L()), this.WE(val.s()), p, val.j(), val.p());
		}
		/// <summary>
		/// Matches by reference. A match is rebuilt from the other side's table with the rewritten
		/// s chain, and the field then points to the new object.
		/// </summary>
		protected override FBO WE(FBO val)
		{
			if (val == leftTable)
			{
				FBO swapped = new FBO.Ou(rightTable).I(this.WE(val.s())).B();
				this.leftTable = swapped;
				return swapped;
			}
			else
				if (val == rightTable)
				{
					FBO swapped = new FBO.Ou(leftTable).I(this.WE(val.s())).B();
					this.rightTable = swapped;
					return swapped;
				}

			return val;
		}

	}
	/// <summary>
	/// Pair of tables from a join condition: o returns the left one, C the right one.
	/// </summary>
	internal sealed class FAs
	{
		private FBO left;
		private FBO right;
		public FAs(FBO x, FBO y)
		{
			this.left = x;
			this.right = y;
		}
		public FBO o()
		{
			return this.left;
		}
		public FBO C()
		{
			return this.right;
		}
	}
	/// <summary>
	/// Aggregate over a single argument: El keeps only the grouping argument, YJ lazily wraps it in
	/// a one-element list, and values pass through Yb and Yt.
	/// </summary>
	internal abstract class FAN : FRj
	{
		private FRK argument;
		private OGI<FRK> arguments;
		protected FAN(string name, FRC fnRef) : base(name, fnRef)
		{
		}
		protected FRC u()
		{
			return this.argument;
		}
		public override void El(FRK args, FRK grpArgs)
		{
			// args is ignored; resetting arguments makes YJ rebuild the list around the new
			// argument.
			this.argument = grpArgs;
			arguments = null;
		}
		public override OGI<FRK> YJ()
		{
			if (arguments != null)
				return arguments;
			if (argument != null)
			{
				arguments = new OGI<FRK>();
				arguments.Add(argument);
			}
			return arguments;
		}
		public override bool Yq()
		{
			return this.argument.Yq();
		}
		public override string Yt()
		{
			return this.argument.Yt();
		}
		public override void bE(FNO S)
		{
			this.argument.bE(S);
		}
		protected override FQs bY(FRV group)
		{
			return this.Yb(argument.bl(group));
		}
		public override FQs bP(FRV group)
		{
			return this.Yt(this.argument.bP(group));
		}
		protected override FFt Ef(int colrecNo, int colNo)
		{
			// Without an argument, the column comes from F(colrecNo).
			return this.argument == null ? this.F(colrecNo) : this.argument.EP(colrecNo, colNo);
		}
		protected abstract FQs Yb(FQs value);
		protected abstract FQs Yt(FQs value);
	}
	/// <summary>
	/// DISTINCT filter: Yb passes each value once per group and returns EmptyValue for nulls and
	/// repeats; bE clears every seen set.
	/// </summary>
	internal class FAY : FAN
	{
		private static FQs EmptyValue = FRU.R;
		private static FRV DefaultGroup = new FRP(0);
		private FMP<int, FMP<Object, Object>> distinctValues = new FMP<int, FMP<object, object>>();
		public FAY(OLB funcArgs, FRC fRef) : base("DISTINCT", fRef)
		{
			this.bM(funcArgs);
		}
		public override void El(FRK fnRef, FRK grpFn)
		{
			// A grouping argument of * is rejected.
			if (grpFn != null && grpFn is FMd)
			{
				if (Fxe.T(((FMd)grpFn).VZ(), "*"))
					throw new Exception("Incorrect syntax near '*': " + this.Yc());
			}
			base.El(fnRef, grpFn);
		}
		public override void bE(FNO S)
		{
			base.bE(S);
			foreach (FMP<Object, Object> distinctVals in distinctValues.Values)
				distinctVals.Clear();
		}
		public override void bd(int position)
		{
			if (this.YM() != null)
				this.YM().bd(position);
		}
		protected override FQs Yb(FQs value)
		{
			int valRef;
			if (value == null || value.tK())
				return FAY.EmptyValue;
			// The group key comes from YM's grouping when Yl holds, otherwise from the fixed group
			// 0, so ungrouped use shares one seen set. Example: the values 5, 5, 7 in one group
			// give 5, EmptyValue, 7.
			valRef = this.YM() != null && this.YM().Yl() ? ((FRt)this.YM()).Yi().VJ() : DefaultGroup.VJ();
			if (!distinctValues.ContainsKey(valRef))
				distinctValues.T(valRef, new FMP<Object, Object>());
			FMP<object, object> seen = distinctValues.u(valRef);
			if (seen.ContainsKey(value.tH()))
				return FAY.EmptyValue;
			seen.T(value.tH(), FAY.EmptyValue);
			return value;
		}
		protected override FQs Yt(FQs value)
		{
			return value;
		}
	}
	/// <summary>
	/// Constant result set with one row and one column named id holding "1".
	/// </summary>
	internal class FAL : PY
	{
		public static FAL T()
		{
			return new FAL();
		}
		private int position = -1;
		private Object[] rows;
		private FFt[] columns;
		private FAL()
		{
			this.rows = new object[1];
			this.rows[0] = new object[1] {
				"1"
			};
			this.columns = new FFt[1] {
				Fht.l(0, "#dummy", "#dummy", "id", "id", new FFt("id", 16, 0))
			};
		}
		public static bool B(FBO jT)
		{
			return F(jT.u());
		}
		public static bool F(string dq)
		{
			return FBG.L(dq);
		}
		public static PY y()
		{
			return T();
		}
		public bool WH()
		{
			return false;
		}
		public bool WK()
		{
			// position goes from -1 to 0 on the first call after construction or WN(-1), giving
			// true, and rises past 0 on every later call, giving false.
			return (this.position += 1) == 0;
		}
		public bool WN(int drvValue)
		{
			if (drvValue == -1)
			{
				this.position = -1;
				return true;
			}
			return false;
		}
		public void Wa()
		{
		}
		public FFt[] Wi()
		{
			return this.columns;
		}
		public Object WZ(int colNo)
		{
			return colNo >= 0 && colNo < this.WN() ? ((Object[])this.rows[0])[colNo] : null;
		}
		public Object JK(int recNo, int colNo)
		{
			return recNo >= 0 && recNo < this.WN() ? ((Object[])this.rows[0])[recNo] : null;
		}
		public int WN()
		{
			return this.columns.Length;
		}
		public int WZ()
		{
			return -1;
		}
		public void dc(xU expn)
		{
		}
	}
}
