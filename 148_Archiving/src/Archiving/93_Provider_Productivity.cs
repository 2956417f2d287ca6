/*
 * Serves query results page by page through IPageProvider implementations that wrap one another.
 * PageProviderBase holds the shared request state and a ReadRows loop that skips empty pages,
 * splits rows marked by "@isschema" from the others and builds column metadata.
 * ThreadedPageProvider runs a worker thread that issues selects, follows "rows@next" tokens
 * through a queue and feeds an iCV object, which PageCursor drains. DualPageProvider forwards
 * calls to a stream or a cache provider, issues CLIENTPAGE tokens and drops repeated rows.
 * FallbackPageProvider moves through an array of plans as each runs dry, and StatementExecutor2
 * applies ColumnWrapRewriter as a rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading;
using System.Net.Sockets;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Transactions;
using System.Management;

using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Windows.Forms.Design;

namespace Archiving {
	/// <summary>
	/// Rule of kind 31 that runs ColumnWrapRewriter over a statement, but only when ApplyRuleBase.n
	/// accepts that statement.
	/// </summary>
	internal sealed class StatementExecutor2 : ApplyRuleBase {
		public StatementExecutor2(IVisitContext exc_p, ItemList2<System.Exception> exceptions_p) : base((RuleKind) 31, exc_p, exceptions_p) {
		}
		public override void Run(SqlStatement2 connection_p) {
			try {
				// The statement is wrapped in a new SqlStatement before rewriting. Any exception
				// goes to c.Add and is not rethrown, so a failing rewrite does not stop the
				// caller.
				new ColumnWrapRewriter().lW(new SqlStatement(connection_p));
			}
			catch (System.Exception lce) {
				c.Add(lce);
			}
		}

		protected internal override bool CanRun(SqlStatement2 table_p) {
			return ApplyRuleBase.n(table_p);
		}
	}

	/// <summary>
	/// Consumer side of a ThreadedPageProvider. The first FetchPage starts the worker, each call
	/// then takes the next page from the provider's iCV reader and logs it, and Close reports the
	/// totals.
	/// </summary>
	internal class PageCursor : PageCursorBase, IPageProvider {

		private ThreadedPageProvider impl;
		private iCV pager;
		private ikP currentRow;
		private EvdeFenConnection eProps;
		private PlanOwner cdOut;
		private int timeout;
		/// <summary>
		/// Holds the Clock.j() value of the first FetchPage. Zero means nothing has been fetched
		/// yet and the worker thread has not been started.
		/// </summary>
		private long after;
		/// <summary>
		/// Running sum of ld() over every page received, reported through ConnectionFactory3.p on
		/// Close.
		/// </summary>
		private long totalRows;

		public PageCursor(DataProviderBase p, EvdeFenConnection cp, IConnectionContext pc, ConnectionSettings paramT, QueryRequest ds, PlanOwner o, Object lk, int queryTimeoutCountdown) {
			eProps = cp;
			impl = new ThreadedPageProvider(p, cp, pc, paramT, ds, o, lk, queryTimeoutCountdown);
			pager = impl.GetReader();
			cdOut = o;

			// The Timeout setting, read through StringUtil.Nc with -1 as fallback, is multiplied
			// by 1000. Any result of zero or less becomes -1: for example -1 gives -1000, which
			// becomes -1.
			timeout = StringUtil.Nc(cp.GetStringSetting("Timeout"), -1) * 1000;
			timeout = (timeout <= 0) ? -1 : timeout;
		}

		/// <summary>
		/// Statistics are reported first, while impl's session is still available. The reader is
		/// then closed with lB, and impl.Close last, which interrupts the worker thread.
		/// </summary>
		public void Close() {
			ConnectionFactory3.p(eProps, cdOut.O(), 0, totalRows, after, impl.GetSession());

			pager.lB();

			impl.Close();
		}

		public ikP CurrentPage() {
			return currentRow;
		}

		/// <summary>
		/// Asks the reader for the next page with Ql and the timeout. A null page ends paging, but
		/// any error the worker stored in GetError2 is thrown first, so a failed background fetch
		/// is not mistaken for a normal end.
		/// </summary>
		public bool FetchPage() {
			long before = Clock.j();
			// after is zero only on the first call, so the worker thread is started here exactly
			// once and no request runs before data is asked for.
			if (after==0) {
				after = before;
				impl.StartWorker();
			}
			currentRow = pager.Ql(timeout);

			if (currentRow != null) {
				string curJobName = impl.GetToken();
				// The token is read before logging so each log entry names the request that
				// produced this page.
				totalRows += currentRow.ld();
				log(curJobName, currentRow.ld(), before);
			} else {
				System.Exception ex = impl.GetError2();
				if (ex != null) {
					throw ex;
				}
			}

			return currentRow != null;
		}

		public string GetToken() {
			return impl.GetToken();
		}

		/// <summary>
		/// Row access goes through CurrentPage or GetRows; this entry point always throws.
		/// </summary>
		public ItemList2<IConfigSource> ReadRows() {
			throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("Feature is not supported.", new object[0]).f());
		}

		public ItemList2<IConfigSource> GetRows() {
			return impl.LastRows();
		}

		public ColumnCollection GetMetadata() {
			return impl.GetMetadata();
		}

		public System.Exception GetError() {
			return impl.GetError();
		}

		/// <summary>
		/// Passes the token, the row count and the Clock.j() value taken at the start of FetchPage
		/// to ConnectionFactory3.b.
		/// </summary>
		private void log(string query, int rows, long before) {
			ConnectionFactory3.b(eProps, query, (long) rows, before);
		}
	}

	/// <summary>
	/// Shared state and result assembly for providers built from a QueryRequest. Subclasses supply
	/// FetchPage, LoadRows, GetToken and SetNextToken, and ReadRows combines them into one result
	/// that is cached in resultRows.
	/// </summary>
	internal abstract class PageProviderBase : IPageProvider, IPageStream, IPageSubscriber {

		protected internal DataProviderBase factory;
		protected internal EvdeFenConnection connection;
		protected internal ConnectionSettings parameters;
		protected internal IConnectionContext registry;
		protected internal object state;
		protected internal QueryRequest statement;
		protected internal PlanOwner source;
		/// <summary>
		/// Fetch size given to the constructor. ArgumentChecks.e and ArgumentChecks.b test it to
		/// choose between an empty result, the first row only, or the whole page.
		/// </summary>
		protected internal int pageMode;
		/// <summary>
		/// Count of rows fetched so far; ThreadedPageProvider adds each page's length to it. Close
		/// passes it to connection.iU().QF.
		/// </summary>
		protected internal int tokenIndex;
		protected internal long lastPageTicks;
		protected internal long startTicks;
		protected internal System.Exception error;
		protected internal bool finished;
		/// <summary>
		/// Cached ReadRows result. Once it is set, later ReadRows calls return it without loading
		/// again.
		/// </summary>
		protected internal ItemList2<IConfigSource> resultRows;
		protected internal ItemList2<IConfigSource> matchedRows;
		protected internal ColumnCollection metadata;
		/// <summary>
		/// Continuation tokens that are waiting to be fetched; ThreadedPageProvider's worker takes
		/// them from the front.
		/// </summary>
		protected internal System.Collections.Generic.Queue<string> pendingTokens;
		/// <summary>
		/// Set only when the connection setting under key 101 yields a FetchMode. DualPageProvider
		/// reads its paging values from it.
		/// </summary>
		protected internal iWa cacheHandle;

		protected internal PageProviderBase(DataProviderBase p, EvdeFenConnection cp, IConnectionContext pc, ConnectionSettings paramT, QueryRequest ds, PlanOwner o, Object lk, int fetchSize) {
			factory = p;
			connection = cp;
			this.parameters = paramT;
			this.statement = ds;
			source = o;
			pageMode = fetchSize;
			this.registry = pc;
			this.state = lk;
			finished = false;
			startTicks = Clock.j();

			pendingTokens = new System.Collections.Generic.Queue<string>();

			// Passes itself to pc.lJ under "pageprovider". DualPageProvider later does the same
			// with itself for both providers it wraps.
			pc.lJ("pageprovider", this);

			FetchMode tl = (FetchMode) connection.GetSetting((ContextKey) 101);
			if (tl != null) {
				cacheHandle = tl.CreateContext();
			}

			// pageCursor is set only when the statement is IProcedureAware and w() is non-null;
			// otherwise GetSession returns null.
			if (this.statement is IProcedureAware && ((IProcedureAware) (object) this.statement).w() != null) {
				pageCursor = ((IProcedureAware) (object) this.statement).w().e();
			}
		}

		public SecretRedactor GetSession() {
			return pageCursor;
		}

		public ItemList2<IConfigSource> LastRows() {
			return matchedRows;
		}

		public ColumnCollection GetMetadata() {
			return metadata;
		}

		public abstract bool FetchPage();
		public abstract string GetToken();
		protected internal abstract ItemList2<IConfigSource> LoadRows();
		public abstract void SetNextToken(string next);

		/// <summary>
		/// Field initializers run before any constructor body, so this null does not overwrite the
		/// value assigned in the constructor.
		/// </summary>
		protected internal SecretRedactor pageCursor = null;
		protected internal bool isOpen = true;

		/// <summary>
		/// Loads the current page. A LogException carrying a message-only exception becomes an
		/// empty page, with the exception kept in error, unless ThrowsKeyNotFound is set; in that
		/// case, or for any other LogException, it is rethrown.
		/// </summary>
		public ItemList2<IConfigSource> ReadRows() {
			if (resultRows!=null) return resultRows;

			ItemList2<IConfigSource> lastPage = null;
			try {
				lastPage = this.LoadRows();
			} catch (LogException kex) {
				bool k = (ExceptionFactory.GetMessageOnlyException(kex) != null);
				if (k && !connection.GetBoolSetting("ThrowsKeyNotFound", false)) {
					lastPage = new ItemList2<IConfigSource>();
					this.error = kex;
				} else {
					throw;
				}
			}

			// On a fresh provider finished is false. Each pass rebuilds resultRows from lastPage.
			// If that page was empty, another page is loaded, and the loop stops at the first
			// non-empty page or when FetchPage returns false.
			if (!finished) {
				while (!finished) {
					// When ConnectionFactory3.G accepts the plan, the object name comes from the
					// node's NN(), or else from the plan's "SpName" entry, or else "DUMMY".
					if (ConnectionFactory3.G(source, connection)) {
						ObjectName sT = null;
						if (source.O().GetNode()==null) {
							sT = (ObjectName)source.L().e("SpName");
						} else {
							sT = source.O().GetNode().NN();
						}
						if (sT == null) {
							sT = ObjectName.U("DUMMY").QT();
						}
						// Metadata is only built from the object's parameters when no row is
						// marked "@isschema"; a marked page clears it.
						if (HasDataRows(lastPage)) {
							metadata = null;
						} else {
							metadata = BuildColumnSchema(sT.V(), sT.n(), sT.H(), lastPage);
						}

						// When ArgumentChecks.e holds the result is empty. When ArgumentChecks.b
						// holds only the first row is kept, and an empty page leaves resultRows
						// unchanged. Otherwise the whole page is returned.
						if (ArgumentChecks.e(pageMode)) {
							resultRows = new ItemList2<IConfigSource>();
						} else if (ArgumentChecks.b(pageMode)) {
							if (lastPage != null && lastPage.GetLength() > 0) {
								ItemList2<IConfigSource> firstRow = new ItemList2<IConfigSource>();
								firstRow.Add(lastPage.GetItem(0));
								resultRows = firstRow;
							}
						} else {
							resultRows = lastPage;
						}
					} else {
						// Marked rows go to matchedRows until the first unmarked row that follows
						// one, after which every row goes to dirtyPm. For example marks S,S,D,S
						// give matchedRows [S,S] and dirtyPm [D,S]. Unmarked rows before any
						// marked row do not end the run: D,S,D gives [S] and [D,D].
						if (HasDataRows(lastPage)) {
							bool k = true;
							matchedRows = new ItemList2<IConfigSource>();
							ItemList2<IConfigSource> dirtyPm = new ItemList2<IConfigSource>();
							for (int i=0;i<lastPage.GetLength();++i) {
								IConfigSource curRowx = lastPage.GetItem(i);
								if (k && curRowx.pi("@isschema")!=null) {
									matchedRows.Add(curRowx);
								} else {
									if (matchedRows.GetLength()>0) k = false;
									dirtyPm.Add(curRowx);
								}
							}

							// The same result shaping as the other branch, applied to the data
							// rows only, so schema rows never appear in resultRows here.
							if (ArgumentChecks.e(pageMode)) {
								resultRows = new ItemList2<IConfigSource>();
							} else if (ArgumentChecks.b(pageMode)) {
								if (dirtyPm != null && dirtyPm.GetLength() > 0) {
									ItemList2<IConfigSource> firstRow = new ItemList2<IConfigSource>();
									firstRow.Add(dirtyPm.GetItem(0));
									resultRows = firstRow;
								}
							} else {
								resultRows = dirtyPm;
							}
						} else {
							// No marked rows: the page is shaped as it stands, with no metadata
							// change.
							if (ArgumentChecks.e(pageMode)) {
								resultRows = new ItemList2<IConfigSource>();
							} else if (ArgumentChecks.b(pageMode)) {
								if (lastPage != null && lastPage.GetLength() > 0) {
									ItemList2<IConfigSource> firstRow = new ItemList2<IConfigSource>();
									firstRow.Add(lastPage.GetItem(0));
									resultRows = firstRow;
								}
							} else {
								resultRows = lastPage;
							}
						}
					}

					// A non-empty page ends the loop. Otherwise the provider is advanced, and when
					// it has no more pages the last result built stands.
					if (lastPage != null && lastPage.GetLength() > 0) {
						finished = true;
					} else {
						if (FetchPage())
							lastPage = LoadRows();
						else
							finished = true;
					}
				}
			} else {
				// When finished was already set, empty pages are skipped without shaping. The
				// result is the first non-empty page, or the last one loaded (possibly null) once
				// FetchPage returns false.
				while (lastPage == null || lastPage.GetLength() == 0) {
					if (!FetchPage())
						break;
					lastPage = LoadRows();
				}
				resultRows = lastPage;
			}

			return resultRows;
		}

		/// <summary>
		/// Runs the request through a RetryPolicy. If any errors were collected, only the first one
		/// is thrown.
		/// </summary>
		protected internal static void Execute(EvdeFenConnection xProps, IRequestContext rs) {
			RetryPolicy e = new RetryPolicy(xProps, rs);
			e.Run();

			ItemList2<LogException> exs = e.GetErrors();
			if (exs.GetLength() > 0) {
				throw (LogException) exs.GetItem(0);
			}
		}

		/// <summary>
		/// Errors are checked after the run, so rows that were returned are discarded whenever any
		/// LogException was recorded.
		/// </summary>
		protected internal ItemList2<IConfigSource> ReadResults(RetryPolicy results_p) {
			ItemList2<IConfigSource> pm = results_p.RunForResult();

			ItemList2<LogException> exs = results_p.GetErrors();
			if (exs.GetLength() > 0) {
				throw (LogException) exs.GetItem(0);
			}

			return pm;
		}

		/// <summary>
		/// Builds a new ConnectionSettings holding every key of the source, so a caller can add
		/// per-page keys such as "rows@next" without changing the shared settings. A null source
		/// gives an empty set.
		/// </summary>
		protected internal static ConnectionSettings CloneParameters(ConnectionSettings paramC) {
			if (paramC == null) {
				return new ConnectionSettings();
			}

			ConnectionSettings copyP = new ConnectionSettings();
			for (ParamEnumerator cm = paramC.aS(); cm.aT(); ) {
				object pk = cm.aR();
				copyP.V(pk, paramC.O(pk));
			}
			return copyP;
		}

		/// <summary>
		/// Clears the cached result, calls lQ on the object registered as "statestore" when there
		/// is one, then passes tokenIndex to connection.iU().QF.
		/// </summary>
		public virtual void Close() {
			if (resultRows != null) {
				resultRows = null;
			}
			CacheBase stateStore = (CacheBase) registry.oo("statestore");
			if (stateStore != null) {
				stateStore.lQ();
			}

			connection.iU().QF(this.tokenIndex);
		}

		public virtual void Cancel() {
			this.isOpen = false;
		}

		public System.Exception GetError() {
			return error;
		}

		protected internal bool HasDataRows(ItemList2<IConfigSource> pm) {
			if (pm != null && pm.GetLength() > 0) {
				for (int i=0;i<pm.GetLength();++i) {
					IConfigSource curRow = pm.GetItem(i);
					try {
						if (curRow.pi("@isschema")!=null)
							return true;
					} catch (LogException)
					{
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds columns first from the object's parameters with direction 6, or also 4 when
		/// MapResultColumnsAsOutParameters is set. Unless wildcard output applies, it then adds a
		/// string column of size "2000" for each field name found in the rows, skipping names
		/// already present.
		/// </summary>
		private ColumnCollection BuildColumnSchema(string catalog, string schema, string table, ItemList2<IConfigSource> optCols) {
			ParameterCollection2 cols = this.connection.t(catalog, schema, table);

			bool extended = this.connection.GetBoolSetting("MapResultColumnsAsOutParameters", false);

			ItemList2<ColumnDefinition> funcCols = new ItemList2<ColumnDefinition>();
			ItemList2<string> names = new ItemList2<string>();
			for (int i = 0; i < cols.G(); ++i) {
				if (cols.GetDirection(i) == 6 || (extended && cols.GetDirection(i) == 4)) {
					string cName = cols.GetCatalogName(i);
					string tName = cols.GetSchemaName(i);
					string cat = cols.GetProcedureName(i);
					string typeName = cols.GetParameterName(i);
					int ordinal = cols.GetPrecision(i);
					int size = cols.GetScale(i);
					int jt = cols.GetOrdinal(i);
					string t3 = MetadataHelpers.GetTypeName(cols.GetSize(i));

					funcCols.Add(MetadataHelpers.BuildColumn(cName, tName, cat, typeName,
						ordinal.ToString(), jt, t3,
						false, true, null, "", "",
						size.ToString(), false, null, false));
					names.Add(typeName);
				}
			}

			// With the setting under key 194 on and a table for which IsOAuthMethod is false, the
			// flag becomes the negation of StringUtil.NR on the first ProcedureInfo's
			// "WildcardOutput" value. When there are no keys the setting stands.
			bool wildcard = this.connection.GetBoolSettingOr((ContextKey) 194, false);
			if (wildcard && !MetadataHelpers.IsOAuthMethod(table)) {
				ProcedureInfo[] cds = this.connection.GetKeys(catalog, schema, table);
				if (cds.Length > 0) {
					wildcard = !StringUtil.NR(cds[0].CT("WildcardOutput"), false);
				}
			}

			if (!wildcard) {
				string cat = catalog;
				// A null catalog or schema falls back to the connection's own value, so
				// row-derived columns always name one.
				if (cat == null) cat = this.connection.GetCatalog();
				string sch = schema;
				if (sch == null) sch = this.connection.GetSchema();

				int jk = 0;
				Hashtable optCol = null;
				// Only the first row is checked. When its Ya() is true, its YF() table supplies
				// the field names and the per-row scan below is skipped.
				if (optCols != null && optCols.GetLength() > 0 && ((BatchItemImpl) (object) optCols.GetItem(0)).Ya()) {
					optCol = ((BatchItemImpl) (object) optCols.GetItem(0)).YF();
				}
				if (optCol != null) {
					iOz xObj = new iOz(optCol);
					xObj.e();

					// Each name from the iOz object is added once, with jk numbering the
					// row-derived columns from 0 in the order they are added.
					for (int i = 0; i < xObj.G(); ++i) {
						string cName = xObj.f(i);
						if (!this.ContainsName(names, cName)) {
							funcCols.Add(MetadataHelpers.BuildColumn(cat, sch, table, xObj.f(i), "2000", jk++, "string",
								false, true, null, "", "",
								"", false, null, false));
							names.Add(cName);
						}
					}
				} else if (optCols != null) {
					foreach (IConfigSource curOptRow in optCols) {
						string[] ns = curOptRow.YY();
						for (int i = 0; i < ns.Length; ++i) {
							string oName = ns[i];
							// groupCount comes from pg(oName). When connection.w() is true it is
							// clamped to 0 or 1, so no numbered columns are made.
							int groupCount = ((optCol != null) ? 1 : curOptRow.pg(oName));
							if (this.connection.w()) {
								groupCount = (groupCount > 0 ? 1 : 0);
							}
							// A name with more than one value gets an extra column named with a
							// trailing "#", plus one column per value built from the name, "#" and
							// StringUtil.lk(j + 1).
							if (groupCount > 1) {
								string extN = string.Concat(oName, "#");
								if (!this.ContainsName(names, extN)) {
									funcCols.Add(MetadataHelpers.BuildColumn(cat, sch, table, extN, "2000", jk++, "string",
										false, true, null, "", "",
										"", false, null, false));
									names.Add(extN);
								}
							}

							for (int j = 0; j < groupCount; ++j) {
								string curN;
								if (groupCount > 1) {
									curN = string.Concat(oName, "#", StringUtil.lk(j + 1));
								} else {
									curN = oName;
								}
								// A name for which StringUtil.Nu matches "rows@next" is skipped,
								// so the continuation token column is not turned into a result
								// column.
								if (StringUtil.Nu(curN, "rows@next")) {
									continue;
								}
								if (!this.ContainsName(names, curN)) {
									funcCols.Add(MetadataHelpers.BuildColumn(cat, sch, table, curN, "2000", jk++, "string",
										false, true, null, "", "",
										"", false, null, false));
									names.Add(curN);
								}
							}
						}
					}
				}
			}

			return new ColumnCollection(funcCols.ToTypedArray(typeof (ColumnDefinition)));
		}

		/// <summary>
		/// Linear scan using StringUtil.Nu, so whether two names count as duplicates is decided by
		/// Nu. Each lookup walks the whole list.
		/// </summary>
		private bool ContainsName(ItemList2<string> names, string ni) {
			foreach (string n in names) {
				if (StringUtil.Nu(n, ni)) {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Each request takes the next queued token, runs a select, writes the chosen fields of every
	/// row into the iCV object and queues the token found in the last row. The worker repeats this
	/// until no tokens remain. FetchPage and LoadRows always throw, so consumers read through
	/// GetReader.
	/// </summary>
	internal sealed class ThreadedPageProvider : PageProviderBase {

		private int timeout;

		private bool firstRun;

		private iCV cache;
		private EvdeFenConnection props;
		private PlanOwner plan;
		/// <summary>
		/// Token of the page being requested. It stays null until a token-based request runs.
		/// </summary>
		private string cur = null;
		/// <summary>
		/// Last token queued through SetNextToken, or the head of the queue after each page.
		/// SetNextToken uses it to drop a token that repeats the previous one.
		/// </summary>
		private string lastToken;
		private System.Threading.Thread thread = null;
		private System.Exception backgroundThreadEx;

		public ThreadedPageProvider(DataProviderBase iep, EvdeFenConnection xProps, IConnectionContext pc, ConnectionSettings finalP, QueryRequest ds, PlanOwner o, Object lk, int n) : base(iep, xProps, pc, finalP, ds, o, lk, n) {
			this.plan = o;
			this.props = xProps;
			// The iCV object is built from the setting under key 102, with 15 when it is absent.
			cache = new iCV(xProps.GetIntSettingOr((ContextKey) 102, 15), xProps);

			timeout = StringUtil.Nc(xProps.GetStringSetting("Timeout"), -1) * 1000;
			timeout = (timeout <= 0) ? -1 : timeout;
			firstRun = true;

			this.ConfigureCache();
		}

		public override bool FetchPage() {
			throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("Feature is not supported.", new object[0]).f());
		}

		public iCV GetReader() {
			return cache;
		}

		public override string GetToken() {
			return cur;
		}

		/// <summary>
		/// The token is ignored when StringUtil.lS(next) is true or when it equals lastToken, so
		/// the same token is not queued twice in a row.
		/// </summary>
		public override void SetNextToken(string next) {
			if (StringUtil.lS(next)) {
				return;
			}
			if (StringUtil.lS(lastToken) || !lastToken.Equals(next)) {
				pendingTokens.Enqueue(next);
				lastToken = next;
			}
		}

		/// <summary>
		/// The base cleanup sits in finally, so the state store and QF calls still run if Interrupt
		/// throws.
		/// </summary>
		public override void Close() {
			try {
				if (thread != null) {
					thread.Interrupt();
				}
			} finally {
				base.Close();
			}
		}

		/// <summary>
		/// Only the first call creates a thread; later calls do nothing. IsBackground keeps the
		/// worker from holding the process open.
		/// </summary>
		public void StartWorker() {
			if (thread == null) {
				thread = new System.Threading.Thread(new ThreadStart(RunWorker))
				{
					IsBackground = true
				};
				thread.Start();
			}
		}

		public System.Exception GetError2() {
			return backgroundThreadEx;
		}

		protected internal override ItemList2<IConfigSource> LoadRows() {
			throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("Feature is not supported.", new object[0]).f());
		}

		private bool HasPendingTokens() {
			return (pendingTokens.Count > 0);
		}

		/// <summary>
		/// With a queued token the request runs on a copy of the settings that carries "rows@next",
		/// and cur is updated. Without a token, as on the first run, the original settings are
		/// used.
		/// </summary>
		private void FetchNextPage() {
			ConnectionSettings cp;
			string oldToken = null;
			if (pendingTokens.Count > 0)
			{
				oldToken = pendingTokens.Dequeue();
			}
			if (!StringUtil.lS(oldToken))
			{
				cp = PageProviderBase.CloneParameters(this.parameters);
				cp.V("rows@next",oldToken);
				cur = oldToken;
			}
			else
			{
				cp = this.parameters;
			}

			// The first page sets lastPageTicks from Clock.j() and resets tokenIndex to 0,
			// starting the count that LogPage and Close use.
			if (lastPageTicks == 0) {
				lastPageTicks = Clock.j();
				tokenIndex = 0;
			}

			ItemList2<IConfigSource> fullPage = null;
			// The object named from ProductInfo.x plus ".paging.nextpage" gets A() before the
			// request and is disposed in finally, even when Execute throws.
			MetadataStatement es = ServiceRegistry.m.G(ProductInfo.x + ".paging.nextpage");
			try
			{
				es.A();
				IRequestContext newRs = factory.CreateSelect(registry, state, cp);
				PageProviderBase.Execute(props, newRs);

				fullPage = newRs.Tp();
				// tokenIndex is cumulative, so "page.size" records the total so far: pages of 100
				// and 50 rows record 100, then 150.
				tokenIndex += fullPage.GetLength();
				es.ix("page.size", tokenIndex.ToString());

				if (fullPage.GetLength() > 0) {
					this.StoreRows(cache, fullPage);

					IConfigSource lastRow = fullPage.GetItem(fullPage.GetLength() - 1);
					string newToken = lastRow.pi("rows@next");
					// The last row's token is queued unless StringUtil.lS rejects it or it equals
					// cur. Without the cur check, a source that returns the same token would be
					// fetched forever.
					if (!StringUtil.lS(newToken) && !(!StringUtil.lS(cur) && cur.Equals(newToken))) {
						pendingTokens.Enqueue(newToken);
					}
				}
			}
			finally
			{
				if (es != null) ((IDisposable) es).Dispose();
			}
			// add remaining pages
			if (registry.oo("statestore") != null) {
				CacheBase ss = (CacheBase) registry.oo("statestore");
				iWG tl = (iWG) ss.QQ("tokenlist");
				if (tl != null) {
					string[] toks = tl.K();
					for (int i=0;i<toks.Length;++i) {
						pendingTokens.Enqueue((string) toks[i]);
					}
				}
			}

			if (pendingTokens.Count > 0) {
				this.lastToken = this.pendingTokens.Peek();
			}
			else {
				this.lastToken = null;
			}
			// This point is reached only after a successful request, since an exception leaves
			// through the finally block and skips the logging.
			this.LogPage(this.lastToken, fullPage.GetLength());

			this.lastPageTicks = Clock.j();

			// After the first pass the worker loop continues only while tokens are queued.
			this.firstRun = false;
		}

		/// <summary>
		/// Cache capacity is PageSize times the number of fields; with PageSize 100 and 3 fields it
		/// holds 300 values. Parse errors leave the cache unconfigured.
		/// </summary>
		private void ConfigureCache() {
			// Statements whose kind is 1 store each field named by the plan's node. Other
			// statements store only the single "AffectRows" value.
			if (plan.O().GetKind()==(StatementKind) 1)
				this.tfields = GetFieldNames();
			else tfields = new string[]{DefaultField};

			string maxRows = props.GetStringSetting("PageSize");
			if (maxRows!=null) {
				try
				{
					int max = int.Parse(maxRows);

					cache.ga(max * this.tfields.Length, this.tfields);
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Copies the node's X() names into an array in order, so the field index j in StoreRows
		/// matches the name's position.
		/// </summary>
		private string[] GetFieldNames() {
			SqlStatement si = plan.O();
			BufferList<string> rNames = si.GetNode().X();
			string[] wcNames = new string[rNames.L()];
			for (int i = 0; i < rNames.L(); ++i) {
				wcNames[i] = rNames.w(i);
			}
			return wcNames;
		}

		/// <summary>
		/// For each row, li() is called before its fields are set by index with gC. Values are
		/// stored through ToString, and null stays null. The filled object is passed to c.QT after
		/// all rows.
		/// </summary>
		private void StoreRows(iCV c, ItemList2<IConfigSource> pm) {
			ikM cr = c.ll();
			foreach (IConfigSource curRow in pm) {
				cr.li();
				for (int j = 0; j < this.tfields.Length; ++j) {
					object val = curRow.pi(this.tfields[j]);
					cr.gC(j, val == null ? null : val.ToString());
				}
			}
			c.QT(cr);
		}

		private void LogPage(string next, int nRows) {
			ConnectionFactory3.b(props, next, (long) nRows, this.lastPageTicks);
		}

		/// <summary>
		/// ConfigureCache assigns this in the constructor; the null initializer has already run by
		/// then.
		/// </summary>
		private string[] tfields = null;
		private static readonly string DefaultField = "AffectRows";

		/// <summary>
		/// Fetches pages in a background thread,
		/// filling the cache asynchronously
		/// </summary>
		private void RunWorker() {
			try
			{
				while (true) {
					// The first pass always runs, even with an empty queue, so the initial request
					// is made without any token.
					if (this.firstRun || this.HasPendingTokens()) {
						this.FetchNextPage();
					} else {
						break;
					}
				}
			}
			catch (System.Exception iexEx)
			{
				// Errors that are not message-only, or any error when ThrowsKeyNotFound is set, go
				// to backgroundThreadEx, which PageCursor.FetchPage throws. Others go to error,
				// and paging ends quietly.
				if (ExceptionFactory.GetMessageOnlyException(iexEx)==null || props.GetBoolSetting("ThrowsKeyNotFound", false)) {
					backgroundThreadEx = iexEx;
				}
				else {
					error = iexEx;
				}
			}
			finally
			{
				// D() is called on success and on failure alike, after the last page.
				cache.D();
			}
		}
	}

	/// <summary>
	/// Forwards each call to the stream or the cache provider according to the log flag. It
	/// requests windows with "CLIENTPAGE=" tokens and removes rows whose wildcard-column values
	/// match rows from the previous read.
	/// </summary>
	internal sealed class DualPageProvider : IPageProvider, IPageStream, IPageSubscriber {
		private static readonly string ClientPagePrefix = "CLIENTPAGE=";
		public static readonly string CustomPrefix = "CUSTOM:";
		/// <summary>
		/// Default for DUPLICATECHECKCOUNT. Half that many rows are examined from the start of each
		/// read and half from the end.
		/// </summary>
		private static readonly int DEFAULTDUPALGORITHM = 100;

		/// <summary>
		/// Offset of the next requested window. With ROWSPERPAGE, REWIND and CURRENTFETCHCOUNT it
		/// decides the start and size of every CLIENTPAGE token.
		/// </summary>
		private int NEXT=0;

		private int ROWSPERPAGE;

		private int REWIND=-1;

		private int CURRENTFETCHCOUNT = 0;

		private PageProviderBase stream;
		private PageProviderBase cache;

		private System.Exception exception;

		private bool rewound = false;
		private bool log = false;

		private bool pendingRequest;

		private ItemList2<string> wildcardColumns;

		private EvdeFenConnection xProps;
		/// <summary>
		/// Keys of the rows kept in the previous ReadRows. Each read compares its rows against
		/// these and then replaces them.
		/// </summary>
		private KeyedStore<string, string> seenKeys;
		private KeyedStore<string, ColumnCollection> resultSetMetadata;
		private int algo;

		public DualPageProvider(EvdeFenConnection cp, PageProviderBase streamSource, PageProviderBase cacheSource) {
			NEXT = 0;
			ROWSPERPAGE=-1;
			stream = streamSource;
			stream.registry.lJ("pageprovider", this);
			cache = cacheSource;
			cache.registry.lJ("pageprovider", this);
			this.xProps = cp;
			seenKeys = new KeyedStore<string, string>();
			algo = StringUtil.Nc(this.xProps.GetStringSetting("DUPLICATECHECKCOUNT"), DEFAULTDUPALGORITHM);
			// Without a cacheHandle, ROWSPERPAGE stays -1, so RequestPage never issues a token.
			// With one, H, V and U supply the window values, and windows are requested at once
			// when O() is true.
			if (cacheSource.cacheHandle != null) {
				ROWSPERPAGE=cacheSource.cacheHandle.H();
				NEXT=cacheSource.cacheHandle.V();
				REWIND=cacheSource.cacheHandle.U();
				rewound = true;
				if (cacheSource.cacheHandle.O()) {
					this.RequestPages(this.cache);
				}
			}
		}

		/// <summary>
		/// When rewound is set, cacheHandle.e() is true and StringUtil.da accepts the token with
		/// "CUSTOM:", StringHelper.e(next, prefix length) goes to the cache provider. Otherwise the
		/// stream provider gets the token, or new windows are requested from the cache and the
		/// token's text is not used.
		/// </summary>
		public void SetNextToken(string next) {
			if (StringUtil.lS(next))
				return;

			bool streamerCache;
			try
			{
				streamerCache = rewound && cache.cacheHandle.e();
			}
			catch (LogException uaeEx)
			{
				throw ExceptionFactory.ToSystemException(uaeEx);
			}
			if(streamerCache && StringUtil.da(next, CustomPrefix, true))
			{
				cache.SetNextToken(StringHelper.e(next, CustomPrefix.Length));
			}
			else
			{
				if (log)
				{
					stream.SetNextToken(next);
				}
				else {
					this.RequestPages(this.cache);
				}
			}
		}

		/// <summary>
		/// The stream is cancelled before closing, and both providers are closed.
		/// </summary>
		public void Close() {
			stream.Cancel();
			stream.Close();
			cache.Close();
		}

		public bool FetchPage() {
			return (this.log) ? stream.FetchPage() : cache.FetchPage();
		}

		public string GetToken() {
			return (this.log) ? stream.GetToken() : cache.GetToken();
		}

		/// <summary>
		/// A message-only LogException without ThrowsKeyNotFound moves to the next page and retries
		/// recursively, one level per consecutive failing page. When no page is left, an empty list
		/// is returned and the exception is kept for GetError.
		/// </summary>
		public ItemList2<IConfigSource> ReadRows() {
			ItemList2<IConfigSource> pm;
			try
			{
				pm = (this.log) ? stream.ReadRows() : cache.ReadRows();
			}
			catch (LogException exEx)
			{
				bool k = (ExceptionFactory.GetMessageOnlyException(exEx) != null);
				if (k && !this.xProps.GetBoolSetting("ThrowsKeyNotFound", false)) {
					if (this.FetchPage()) {
						return this.ReadRows();
					}
					else {
						pm = new ItemList2<IConfigSource>();
						this.exception = exEx;
					}
				}
				else {
					throw;
				}
			}

			// This runs on each read until CollectWildcardColumns assigns resultSetMetadata. If
			// its conditions do not hold, it tries again on the next read.
			if (resultSetMetadata == null && !this.log) {
				this.CollectWildcardColumns();
			}

			// A request put off by RequestPages because every reader thread was busy is issued
			// now.
			if (this.pendingRequest) {
				this.pendingRequest = false;
				this.RequestPages(this.log ? this.stream : this.cache);
			}

			// Duplicates are removed from pm itself, so the list returned is the one that was
			// filtered.
			this.RemoveDuplicates(pm);
			return pm;
		}

		public ItemList2<IConfigSource> LastRows() {
			return (this.log)? stream.LastRows() : cache.LastRows();
		}

		public ColumnCollection GetMetadata() {
			return (this.log) ? stream.GetMetadata() : cache.GetMetadata();
		}

		public System.Exception GetError() {
			return exception;
		}

		/// <summary>
		/// When the cache is a ParallelPageReader, it requests one window per idle thread:
		/// threadCount minus the queued tokens, for example 4 - 1 = 3, all under a lock on the
		/// reader. With no idle thread the request waits for the next ReadRows.
		/// </summary>
		private void RequestPages(PageProviderBase si) {
			if (cache is ParallelPageReader) {
				ParallelPageReader reader = (ParallelPageReader) (object) si;
				lock (reader)
				{
					int cycles = reader.threadCount - reader.pendingTokens2.Count;
					if (cycles > 0) {
						for (int i = 0; i < cycles; ++i) {
							this.RequestPage(si);
						}
					}
					else {
						pendingRequest = true;
					}
				}
			}
			else {
				this.RequestPage(si);
			}
		}

		/// <summary>
		/// Size is ROWSPERPAGE, capped by what REWIND still allows when REWIND is positive. For
		/// example with ROWSPERPAGE 100, REWIND 250 and 200 already requested, the size is 50; at
		/// 250 it is 0 and nothing is sent.
		/// </summary>
		private void RequestPage(PageProviderBase current_p) {
			int RECORDSTORETURN = (this.REWIND > 0)
				? System.Math.Min(this.ROWSPERPAGE, this.REWIND - this.CURRENTFETCHCOUNT) : this.ROWSPERPAGE;

				if (RECORDSTORETURN > 0) {
					// The template and the NEXT and size values are passed to StringUtil.lk to
					// build the token. NEXT then moves past the window, so windows follow one
					// another without overlap.
					string next = ClientPagePrefix + "{0}:{1}";

					string[] rx1 = new string[2];
					rx1[0] = string.Concat((object)this.NEXT);
					rx1[1] = string.Concat((object)RECORDSTORETURN);
					next = StringUtil.lk(next, rx1);
					current_p.SetNextToken(next);

					this.NEXT+=RECORDSTORETURN;
					this.CURRENTFETCHCOUNT+=RECORDSTORETURN;
				}
		}

		/// <summary>
		/// For a ColumnNode statement when HasCachedFlag is false, each metadata entry's unique
		/// columns must each match a ColumnExpression by name, or the clauses must include an
		/// ArgumentPlaceholder. Otherwise wildcardColumns is reset to null and no duplicates are
		/// removed.
		/// </summary>
		private void CollectWildcardColumns() {
			SqlStatement2 t = this.cache.source.O().GetNode();
			if (t is ColumnNode && !this.xProps.HasCachedFlag() && t != null)
			{
				this.resultSetMetadata = this.xProps.GetReferenceMap(t);

				bool complete = true;
				for (ParamEnumerator ks = resultSetMetadata.G(); ks.aT() && complete; ) {
					string sk = (string) ks.aR();
					ColumnCollection ande = resultSetMetadata.e(sk);

					ValueList<string> wildCols = new ValueList<string>();
					for (int i = 0; i < ande.G(); ++i) {
						if (!ande.IsUnique(i)) {
							continue;
						}
						// The list is created only when some entry has a unique column. If none
						// has, wildcardColumns keeps its earlier value.
						if (this.wildcardColumns == null) {
							this.wildcardColumns = new ItemList2<string>();
						}
						wildCols.Add(ande.GetColumnName(i));
					}

					for (int i=0;i<wildCols.n();++i) {
						bool typedColumnFound = false;
						string curWildCol = wildCols.w(i);
						BufferList<Clause> clauses = t.NQ();
						for (int j = 0; j < clauses.L(); ++j) {
							Clause c = clauses.w(j);
							// A placeholder counts as a match but the scan goes on, so a later
							// ColumnExpression can still rename the column when the setting under
							// key 137 is on.
							if (c is ArgumentPlaceholder) {
								typedColumnFound = true;
							}
							else if (c is ColumnExpression && StringUtil.Nu(curWildCol, c.D()))
							{
								if (this.xProps.GetBoolSetting((ContextKey) 137)) {
									wildCols.U(c.U(), i);
									curWildCol = c.U();
								}
								typedColumnFound = true;
								break;
							}
						}

						if (!typedColumnFound) {
							this.wildcardColumns = null;
							complete = false;
							break;
						}
						this.wildcardColumns.Add(curWildCol);
					}
				}
			}
		}

		/// <summary>
		/// Examines the first algo/2 rows and then the last algo/2 rows. With algo 100 and 80 rows
		/// it checks 0 to 49 and then 30 to 79. A second check of a row compares against seenKeys,
		/// not seen, so it does not remove the row.
		/// </summary>
		private void RemoveDuplicates(ItemList2<IConfigSource> pm) {
			if (this.wildcardColumns==null || pm==null || algo<=0) {
				return;
			}

			KeyedStore<string, string> seen = new KeyedStore<string, string>();
			int max;
			for (max=0;(max < pm.GetLength()) && (max < algo/2);++max) {
				int length = pm.GetLength();
				this.FilterRow(pm, max, seen);
				if (pm.GetLength() < length) --max;
			}

			// With fewer rows than algo/2, max stays past the end and the second loop does
			// nothing, so each row is checked once.
			max = algo /2;
			if (pm.GetLength() >= max) {
				max = pm.GetLength() - max;
			}
			for (;max < pm.GetLength();++max) {
				int length = pm.GetLength();
				this.FilterRow(pm, max, seen);
				if (pm.GetLength() < length) --max;
			}

			seenKeys = seen;
		}

		private void FilterRow(ItemList2<IConfigSource> pm, int curPage, KeyedStore<string, string> newResultSetMetadata) {
			IConfigSource curRow = pm.GetItem(curPage);

			// skip schema rows
			if (StringUtil.NR(curRow.pi("@isschema"), false)) {
				return;
			}

			bool modified = false;
			HtmlWriter rowOrGrp = new HtmlWriter();
			for (int i=0;i<wildcardColumns.GetLength();++i) {
				string currentWildCol = curRow.pi(wildcardColumns.GetItem(i));
				if (!StringUtil.lS(currentWildCol)) {
					modified = true;
				}
				rowOrGrp.pF((currentWildCol == null ? 0 : currentWildCol.Length) + ":" + currentWildCol);
			}

			if (modified) {
				string key = rowOrGrp.ToString();
				if (seenKeys.ContainsKey(key)) {
					// The caller steps back after a removal, so the row shifted into this index is
					// still checked.
					pm.Remove(curRow);
				} else {
					newResultSetMetadata.e(key, key);
				}
			}
		}
	}

	/// <summary>
	/// Runs the same request against each PlanOwner in turn. When the current inner provider runs
	/// out of pages, it is closed and replaced by one built for the next plan, until the array is
	/// used up.
	/// </summary>
	internal class FallbackPageProvider : IPageProvider, IPageStream, IPageSubscriber {
		private int recentRow;
		private QueryRequest ds;
		private PlanOwner[] cds;
		private IPageProvider inner;
		private DataProviderBase provider;
		private CommandParameterList parameterList;
		private int recordsPerPage;
		private int timeout;
		private string key;
		private ConnectionSettings paramC;

		public FallbackPageProvider(DataProviderBase owner, QueryRequest ds, PlanOwner[] cds, CommandParameterList iva, int rpp, int timeout, string key, ConnectionSettings paramC) {
			this.recentRow = 0;
			this.key = key;

			this.ds = ds;
			this.cds = cds;
			this.provider = owner;
			this.recordsPerPage = rpp;
			this.timeout = timeout;
			this.paramC = paramC;

			this.parameterList = iva;

			// The constructor creates the provider for the first plan, so the array must have at
			// least one entry.
			this.inner = provider.CreateQuery(ds, cds[this.recentRow], parameterList, recordsPerPage, this.timeout, key, paramC);
		}

		public ItemList2<IConfigSource> ReadRows() {
			ItemList2<IConfigSource> rows;
			try
			{
				// A message-only LogException without ThrowsKeyNotFound moves to the next page or
				// plan and retries recursively. When neither is left, the result is an empty list
				// and the error is not kept.
				rows = this.inner.ReadRows();
			}
			catch (LogException exEx)
			{
				bool k = (ExceptionFactory.GetMessageOnlyException(exEx) != null);
				if (k && !((EvdeFenConnection) this.provider.GetConnection()).GetBoolSetting("ThrowsKeyNotFound", false)) {
					if (this.FetchPage()) {
						rows = this.ReadRows();
					}
					else {
						rows = new ItemList2<IConfigSource>();
					}
				}
				else {
					throw;
				}
			}

			// Empty pages are skipped across plans until rows arrive or FetchPage returns false.
			for (;  (rows == null || rows.GetLength() == 0) && this.FetchPage();  rows = this.inner.ReadRows()) {
			}

			return rows;
		}

		public string GetToken() {
			return this.inner.GetToken();
		}

		public ItemList2<IConfigSource> LastRows() {
			return this.inner.LastRows();
		}

		public ColumnCollection GetMetadata() {
			return this.inner.GetMetadata();
		}

		public bool FetchPage() {
			// Returns true after switching plans, even though the new provider has not fetched
			// anything yet. The next ReadRows reads from it.
			if (this.inner.FetchPage()) {
				return true;
			}
			else if(this.recentRow + 1 >= this.cds.Length) {
				return false;
			}
			else{
				++this.recentRow;
				PlanOwner cdCurrent = this.cds[this.recentRow];
				this.inner.Close();
				this.inner = this.provider.CreateQuery(this.ds, cdCurrent, this.parameterList, this.recordsPerPage, this.timeout, this.key, this.paramC);

				return true;
			}
		}

		public void Close() {
			this.inner.Close();
		}

		/// <summary>
		/// Tokens reach only inner providers of the two types checked; for any other type the token
		/// is dropped.
		/// </summary>
		public void SetNextToken(string token) {
			if (this.inner is PageProviderBase) {
				((PageProviderBase) this.inner).SetNextToken(token);
			}
			else if(this.inner is DualPageProvider) {
				((DualPageProvider) this.inner).SetNextToken(token);
			}
		}

		/// <summary>
		/// Errors come from the current inner provider only, so an error from a plan that has
		/// already been replaced is no longer reported.
		/// </summary>
		public System.Exception GetError() {
			return this.inner.GetError();
		}

	}
}
