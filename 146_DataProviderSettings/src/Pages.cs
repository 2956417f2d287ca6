/*
 * Reads paged query results for a data provider and controls retries and concurrency around those
 * reads. SchemaQueryReader walks pages pulled from an IResultState. It splits each page into
 * schema elements, marked by an @isschema attribute, and the row elements after them, and builds
 * one row iterator per result set. RetryingReader and InvocationProxy.RetryInvoker re-run failed
 * calls whose exception chain holds a RetryException, sleeping between attempts. DirectReader and
 * PagedReader are the two ReaderBase operations. PagedReader limits concurrent iterators per user
 * connection and table with static semaphores and numbered IteratorSlots, taking a permit in
 * Execute and returning it in ReadRows.
 */
using System;
using System.Threading;
namespace DataProviderSettings
{
	/// <summary>
	/// Keeps a cursor (page plus position) over the current page. The schema and row readers
	/// consume elements by advancing position, so EnsurePage, CreateIterator, ReadNextRecord and
	/// MoveNext all share and move the same cursor.
	/// </summary>
	internal sealed class SchemaQueryReader : BaseReader, IFlagged 
	{
		private IResultState repository;
		private RowList<IValueTree> page; // records in current page
		private ParsedStatement query; // Metadata.query expression
		/// <summary>
		/// Column set of the current result set, kept after the iterator is built so that
		/// ReadNextRecord can continue the same set on a later page with the same columns.
		/// </summary>
		private ColumnSet columnSet;
		private ClientInfo catalog; // metadata catalog - schema and catalog for openSchema call
		/// <summary>
		/// Stays -1 until the first page is loaded and is reset to 0 on every new page.
		/// </summary>
		private int position = -1; // index of the next element in current page

		/// <summary>
		/// page and catalog stay null here and are set only by Start, which is why Start must
		/// follow construction.
		/// </summary>
		public SchemaQueryReader(ISession session, IResultState results, ParsedStatement statement) : base(session, null)
		{
			repository = results;
			query = statement;
		}

		// implementation
		public void Start() // This call must be made right after the constructor.
		{
			// make sure we have a first page
			this.EnsurePage();
			// get schema and catalog of the query for get schema operations
			catalog = GetCatalog(query);
			// get the iterator to the first query result record
			bbw = this.CreateIterator();
			// By this point EnsurePage has loaded the page and GetCatalog has set catalog, and
			// CreateIterator needs both; bei is then taken from the new iterator so the two stay
			// paired.
			if (bbw != null)
			{
				// initialize metadata
				bei = bbw.GetColumns();
			}
		}
		// interface IFlagged
		public bool MoveNext()
		{
			// iterator done, close it
			if (bbw != null)
			{
				// Closing first releases the previous result set's iterator, and clearing bei with
				// it means no stale columns remain if no further set exists.
				bbw.CloseSource();
				bbw = null;
				bei = null;
			}
			// make sure we have the page
			this.EnsurePage();
			// any more items?
			if (page == null)
			{
				// page is null here when EnsurePage found the current page used up and gF()
				// returned false.
				return false;
			}
			// get iterator for next page
			bbw = this.CreateIterator();
			// initialize metadata
			bei = bbw.GetColumns();
			// Example: on page [S(@start), S, R1, R2, S(@start), R3], Start builds a set from
			// schema elements 0–1 with rows R1 and R2, leaving position 4. MoveNext keeps the page
			// because 4 has not reached page.sB(), then builds the second set from element 4 with
			// row R3.
			return true;
		}
		public bool NeedsSchemaReader()
		{
			// True only while an iterator is open and that iterator also implements IFieldList;
			// false once ReadNextRecord or MoveNext has cleared it.
			return bbw != null && bbw is IFieldList;
		}
		public override bool Prepare()
		{
			bool prepared = base.Prepare();
			return prepared;
		}
		/// <summary>
		/// Returns true while the current result set has a row. It moves on to later pages only
		/// when the current page is fully read, so a set split over pages reads as one set, while a
		/// page that opens with a schema element ends the set and is left for MoveNext.
		/// </summary>
		public override bool ReadNextRecord()
		{
			if (bbw == null)
			{
				// bbw is null after an earlier call ran out of pages, so later calls keep
				// returning false until MoveNext builds a new iterator.
				return false;
			}
			if (bbw.MoveNext())
			{
				return true;
			}
			// Unread elements left on the current page start the next result set.
			if (this.page != null && this.position < this.page.sB())
			{
				return false;
			}
			// Empty pages are skipped. Each non-empty page replaces the current one through
			// SetPage, which also closes the exhausted iterator.
			while (repository.gF())
			{
				RowList<IValueTree> nextPage = repository.go();
				if (nextPage.sB() <= 0)
				{
					continue;
				}
				this.SetPage(nextPage);
				// check for [metadata] element
				if (nextPage.Nx(0).tH("@isschema") != null)
				{
					// A page that opens with a schema element begins a new result set. It stays
					// loaded at position 0, so the next MoveNext's EnsurePage keeps it and
					// CreateIterator reads its schema.
					return false;
				}
				// Continues the same result set: the rows from position 0 up to any schema element
				// are wrapped with the columnSet kept from the earlier page. If that yields no
				// row, the loop tries the next page.
				bbw = new ResultBuilder(this.f, null).k(this.columnSet, this.ReadRemainingElements(), catalog);
				if (bbw.MoveNext())
				{
					return true;
				}
			}
			// Pages ran out, so the last iterator is closed and nulled; later calls then return
			// false at the top, and MoveNext skips a second close.
			if (bbw != null)
			{
				bbw.CloseSource();
				bbw = null;
			}
			return false;
		}
		public override bool SeekTo(int index)
		{
			bool found = base.SeekTo(index);
			return found;
		}
		public override void Close()
		{
			base.Close();
		}
		// private implementation
		private void EnsurePage() // ensure that a page is loaded
		{
			// The first load calls go() without checking gF(), unlike the later branch.
			if (this.page == null)
			{
				this.page = this.repository.go();
				this.position = 0;
			}
			else if (this.position >= this.page.sB())
			{
				// A page with unread elements is kept as it is. Once position reaches page.sB(),
				// the page is replaced by the next one or set to null, and MoveNext reads that
				// null as no further result set.
				if (this.repository.gF())
				{
					this.page = this.repository.go();
					this.position = 0;
				}
				else
				{
					this.page = null;
				}
			}
		}
		private IRowSet CreateIterator()
		{
			// Order matters: ReadSchemaElements moves position past the schema group and
			// ReadRemainingElements continues from there, so together they read one contiguous run
			// of the page.
			RowList<IValueTree> schemaElements = this.ReadSchemaElements();
			RowList<IValueTree> rows = this.ReadRemainingElements();
			ResultBuilder builder = new ResultBuilder(this.f, null);
			IRowSet result;
			// schemaElements is null when the element at position has no @isschema attribute; such
			// a set has no schema of its own and takes its columns from repository.Nj().
			if (schemaElements != null)
			{
				// The columns are built from this set's schema elements and the catalog's v()
				// value. The new columnSet replaces the previous one and is what ReadNextRecord
				// reuses on later pages.
				ColumnInfo[] columns = pY.T(this.f, this.catalog.v(), schemaElements);
				this.columnSet = new ColumnSet(columns);
				result = builder.X(this.query, this.columnSet, rows, this.catalog);
			}
			else
			{
				this.columnSet = this.repository.Nj();
				// When columnSet.X() is true, the code takes the branch it marks as an empty
				// result and returns a SelectPlan over the rows instead of a builder iterator.
				if (!this.columnSet.X())
				{
					result = builder.k(this.columnSet, rows, this.catalog);
				}
				else
				{
					// empty result
					SelectPlan emptyResult = new SelectPlan(this.f, null, rows);
					emptyResult.n(-1);
					result = emptyResult;
				}
			}
			return result;
		}
		private void SetPage(RowList<IValueTree> newPage)
		{
			this.page = newPage;
			this.position = 0;
			// Errors from closing the old iterator are swallowed so that moving to a new page
			// cannot fail on it; the finally block still nulls bbw so the closed iterator is not
			// used again.
			if (bbw != null)
			{
				try
				{
					bbw.CloseSource();
				}
				catch (System.Exception)
				{
				}
				finally
				{
					bbw = null;
				}
			}
		}
		// get elements up to and including [metadata]
		private RowList<IValueTree> ReadSchemaElements()
		{
			// Returns null rather than an empty list when the first element has no @isschema
			// attribute, and CreateIterator relies on that null to choose the schema-less branch.
			RowList<IValueTree> vec = null;
			for (; this.position < this.page.sB(); this.position++)
			{
				IValueTree param = this.page.Nx(this.position);
				if (param.tH("@isschema") == null)
				{
					break;
				}
				if (vec == null)
				{
					vec = new RowList<IValueTree>();
				}
				// A second @start element, after at least one has been collected, begins another
				// schema group, so the loop stops and leaves position on it. Example: [S(@start),
				// S, S(@start)] collects positions 0 and 1 only.
				if (param.tH("@start") != null && vec.sB() > 0)
				{
					break;
				}
				vec.Add(param);
			}
			return vec;
		}
		// Get elements after [metadata].
		// It is also possible that the array is empty.
		private RowList<IValueTree> ReadRemainingElements()
		{
			// Stops at the next @isschema element without consuming it, so the next set's schema
			// stays at position for MoveNext; reaching the end of the page also ends the run.
			RowList<IValueTree> vec = new RowList<IValueTree>();
			for (; this.position < this.page.sB(); this.position++)
			{
				IValueTree param = this.page.Nx(this.position);
				if (param.tH("@isschema") != null)
				{
					break;
				}
				vec.Add(param);
			}
			return vec;
		}
		private static ClientInfo GetCatalog(ParsedStatement statement)
		{
			ClientInfo result;
			// Alter and drop model statements supply their catalog through sK(). Any other
			// statement has its source text parsed by SqlParser.sx, and the first three parts
			// become the ClientInfo.
			if (statement.AsAlterModel() != null)
			{
				result = statement.AsAlterModel().sK();
			}
			else if (statement.AsDropModel() != null)
			{
				result = statement.AsDropModel().sK();
			}
			else
			{
				string[] parts = null;
				try
				{
					parts = SqlParser.sx(new CommandParser(statement.GetSourceText()));
				}
				catch (System.Exception)
				{
					// A parse failure is not propagated; a one-argument ClientInfo is returned
					// instead, so Start still completes.
					return new ClientInfo("DUMMY");
				}
				result = new ClientInfo(parts[0], parts[1], parts[2]);
			}
			return result;
		}
	}
	/// <summary>
	/// Wraps another IPartQueue and repeats Execute or ReadRows while errors carry a
	/// RetryException. The retry count and the wait time are shared by both methods and reset after
	/// each success.
	/// </summary>
	internal class RetryingReader : IPartQueue {
		private IDataSource dataSource;
		private int retryCount; // how many times we've already retried the operation
		private int waitTime; // how long to wait (in millis) before the next retry
		private int maxRetries; // max times to retry the operation
		/// <summary>
		/// Because of the reopenCount &lt; 1 checks, a transient-error reopen happens at most once
		/// per RetryingReader, counted across all calls.
		/// </summary>
		private int reopenCount; // how many times we've retried the operation after closing and reopening the cursor
		private IPartQueue inner; // the underneath operation
		/// <summary>
		/// Kept across failed attempts and cleared only when a call succeeds; callers read it
		/// through GetErrors.
		/// </summary>
		private RowList<RetryException> errors; // the list of connection exceptions that we got so far

		public RetryingReader(IDataSource source, IPartQueue operation)
		{
			this.dataSource = source;
			this.inner = operation;
			this.errors = new RowList<RetryException>();
			this.retryCount = 0;
			// Both limits are read here from the data source's settings; a later success re-reads
			// only the wait time.
			this.waitTime = RetryingReader.GetRetryWaitTime(source);
			this.maxRetries = RetryingReader.GetMaxRetries(source);
			this.reopenCount = 0;
		}

		// IPartQueue
		public void Execute()
		{
			bool succeeded = false;
			// Example with the defaults (wait 2000, max 4) and a negative h() on every
			// RetryException: four failed attempts are followed by sleeps of 2000, 4000, 8000 and
			// 16000 ms. retryCount is then 4, the loop ends without throwing, and errors keeps all
			// four.
			while (!this.HasExhaustedRetries())
			{
				RetryException retryError = null;
				try
				{
					this.inner.Execute();
					succeeded = true;
					// reset the retry count and the wait time
					this.retryCount = 0;
					this.waitTime = RetryingReader.GetRetryWaitTime(this.dataSource);
					break;
				}
				catch (RetryException exp)
				{
					retryError = exp;
				}
				catch (ProviderException exp2)
				{
					// The reopen path does not count as a retry: retryCount is unchanged and
					// retryError stays null, so there is no sleep. ExecuteInner runs the inner
					// operation at once, and the loop runs it again on its next pass.
					if (KeywordHelper.IL(exp2, typeof(TransientErrorException)) && this.reopenCount < 1)
					{
						// seems that the server didn't like the cursor or the
						// position.  So we close the cursor and reposition
						// the cursor again.
						bQ reopen = new bQ(this.dataSource, null);
						reopen.n(bJ.NA);
						this.ExecuteInner();
						this.reopenCount++;
					}
					else
					{
						// note! we rely on the fact that the exception is
						// wrapping up a non-public class that will allow us to
						// discover the nested exception.
						retryError = this.FindRetryException(exp2);
						if (retryError == null)
						{
							throw;
						}
					}
				}
				if (retryError != null)
				{
					// A positive h() from the error sets the wait for this sleep. RecordRetry then
					// doubles the wait only when h() is negative, so an h() of zero neither sets
					// nor doubles it.
					if (retryError.h() > 0)
					{
						this.waitTime = retryError.h();
					}
					Thread.Sleep(this.waitTime);
					// put the connection exception in a list for future reference
					// in case of follow-up exceptions
					this.RecordRetry(retryError);
				}
			}
			if (succeeded)
			{
				// clear the list of connection exceptions because the last operation
				// was successful.
				this.errors.Clear();
			}
		}
		/// <summary>
		/// Calls the inner Execute with no retry handling; it serves the reopen path and redoes
		/// setup before a retried read.
		/// </summary>
		public void ExecuteInner()
		{
			this.inner.Execute();
		}
		/// <summary>
		/// Runs the same retry loop as Execute but returns the inner rows, or null when every
		/// attempt fails with a retryable error.
		/// </summary>
		public RowList<IValueTree> ReadRows()
		{
			bool succeeded = false;
			RowList<IValueTree> result = null;
			while (!this.HasExhaustedRetries())
			{
				RetryException retryError = null;
				try
				{
					result = this.inner.ReadRows();
					succeeded = true;
					// reset the retry count and the wait time
					this.retryCount = 0;
					this.waitTime = RetryingReader.GetRetryWaitTime(this.dataSource);
					break;
				}
				catch (RetryException exp)
				{
					retryError = exp;
				}
				catch (ProviderException exp2)
				{
					if (KeywordHelper.IL(exp2, typeof(TransientErrorException)) && this.reopenCount < 1)
					{
						// seems that the server didn't like the cursor or the
						// position.  So we close the cursor and reposition
						// the cursor again.
						bQ reopen = new bQ(this.dataSource, null);
						reopen.n(bJ.NA);
						this.ExecuteInner();
						this.reopenCount++;
					}
					else
					{
						// note! we rely on the fact that the exception is
						// wrapping up a non-public class that will allow us to
						// discover the nested exception.
						retryError = this.FindRetryException(exp2);
						if (retryError == null)
						{
							throw;
						}
					}
				}
				if (retryError != null)
				{
					if (retryError.h() > 0)
					{
						this.waitTime = retryError.h();
					}
					System.Threading.Thread.Sleep(this.waitTime);
					// put the connection exception in a list for future reference
					// in case of follow-up exceptions
					this.RecordRetry(retryError);
					// retry the operation
					if (!this.HasExhaustedRetries())
					{
						// A read is retried only after the inner operation has been executed
						// again, so each retried ReadRows follows a fresh Execute. When no
						// attempts remain this step is skipped and the loop exits.
						this.ExecuteInner();
					}
				}
			}
			if (succeeded)
			{
				// clear the list of connection exceptions because the last operation
				// was successful.
				this.errors.Clear();
			}
			return result;
		}
		public RowList<RetryException> GetErrors()
		{
			return this.errors;
		}
		// implementation
		private bool HasExhaustedRetries()
		{
			// retryCount counts the failures recorded by RecordRetry. GetMaxRetries makes
			// maxRetries at least 1, so the first attempt always runs.
			bool exhausted = this.retryCount >= this.maxRetries;
			return exhausted;
		}
		private void RecordRetry(RetryException error)
		{
			this.retryCount++;
			// Doubling applies only to errors without a delay of their own, so 2000 becomes 4000
			// and then 8000; the log line below is written only for the connection type checked
			// there.
			if (error.h() < 0)
			{
				this.waitTime = this.waitTime * 2;
			}
			this.errors.Add(error);
			if (this.dataSource is SageConnection)
			{
				SageConnection connection = (SageConnection)this.dataSource;
				connection.LogMessage(StringFormatter.S("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
				{
					this.retryCount,
					KeywordHelper.WA(error)
				}), 2, "INFO", "Connec");
			}
		}
		// static
		public static int GetRetryWaitTime(IDataSource source)
		{
			int result;
			int num = 0;
			try
			{
				// The setting comes first: a RetryWaitTime value above -1 wins, zero included, and
				// a ProviderException while reading it counts as unset. Next comes the
				// LicenseCatalog value if it is above -1, and otherwise 2000 ms.
				num = KeywordHelper.nm(source.GetStringSetting("RetryWaitTime"), -1);
			}
			catch (ProviderException)
			{
				num = -1;
			}
			if (num > -1)
			{
				result = num;
			}
			else if (ProviderSetup.LicenseCatalog.J(CacheFeature.RetryWaitTime) > -1)
			{
				result = ProviderSetup.LicenseCatalog.J(CacheFeature.RetryWaitTime);
			}
			else
			{
				result = 2000;
			}
			return result;
		}
		public static int GetMaxRetries(IDataSource source)
		{
			int result;
			int num = 0;
			try
			{
				num = KeywordHelper.nm(source.GetStringSetting("MaximumRequestRetries"), -1);
			}
			catch (ProviderException)
			{
				num = -1;
			}
			if (num > -1)
			{
				result = num;
			}
			else if (ProviderSetup.LicenseCatalog.J(CacheFeature.MaximumRequestRetries) > -1)
			{
				result = ProviderSetup.LicenseCatalog.J(CacheFeature.MaximumRequestRetries);
			}
			else
			{
				result = 4;
			}
			// Example: MaximumRequestRetries set to 0 gives a result of 0, which is raised here to
			// 1 so that at least one attempt is made; a catalog value of 0 is raised the same way.
			if (result <= 0)
			{
				result = 1;
			}
			return result;
		}
		/// <summary>
		/// The search starts below the error itself and follows InnerException until it finds a
		/// RetryException or reaches the end of the chain; null tells the caller to rethrow.
		/// </summary>
		private RetryException FindRetryException(ProviderException error)
		{
			System.Exception innerException = error.InnerException;
			while (innerException != null)
			{
				if (innerException is RetryException)
				{
					return (RetryException)innerException;
				}
				innerException = innerException.InnerException;
			}
			return null;
		}
	}
	/// <summary>
	/// Every ProviderContext member except Refresh and GetInner goes through retryInvoker when one
	/// is set and calls inner directly otherwise. The retry path wraps the inner method in a
	/// matching private delegate, packs the arguments into an object array in parameter order, and
	/// casts the boxed result back.
	/// </summary>
	internal class InvocationProxy : ProviderContext
	{
		private ProviderContext inner;
		private InvocationProxy.RetryInvoker retryInvoker;
		public ProviderContext GetInner()
		{
			return this.inner;
		}
		public int GetCount()
		{
			bool hasInvoker = this.retryInvoker != null;
			int result;
			if (hasInvoker)
			{
				InvocationProxy.GetCountHandler handler = new InvocationProxy.GetCountHandler(this.inner.GetCount);
				// Value-type results come back from InvokeWithRetry boxed as object and are
				// unboxed by this cast.
				result = (int)this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				result = this.inner.GetCount();
			}
			return result;
		}
		public bool HasRows()
		{
			bool hasInvoker = this.retryInvoker != null;
			bool result;
			if (hasInvoker)
			{
				InvocationProxy.HasRowsHandler handler = new InvocationProxy.HasRowsHandler(this.inner.HasRows);
				result = (bool)this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				result = this.inner.HasRows();
			}
			return result;
		}
		public CatalogInfo[] GetColumns()
		{
			bool hasInvoker = this.retryInvoker != null;
			CatalogInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.GetColumnsHandler handler = new InvocationProxy.GetColumnsHandler(this.inner.GetColumns);
				result = (CatalogInfo[])this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				result = this.inner.GetColumns();
			}
			return result;
		}
		public SchemaInfo2[] GetIndexes(string table)
		{
			bool hasInvoker = this.retryInvoker != null;
			SchemaInfo2[] result;
			if (hasInvoker)
			{
				InvocationProxy.GetIndexesHandler handler = new InvocationProxy.GetIndexesHandler(this.inner.GetIndexes);
				object[] array = new object[1];
				array[0] = table;
				result = (SchemaInfo2[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.GetIndexes(table);
			}
			return result;
		}
		public TableInfo[] ExecuteQuery(string catalog, string schema, string table, string[] columns)
		{
			bool hasInvoker = this.retryInvoker != null;
			TableInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.ExecuteQueryHandler handler = new InvocationProxy.ExecuteQueryHandler(this.inner.ExecuteQuery);
				// Element order must match ExecuteQueryHandler's parameters because DynamicInvoke
				// binds arguments by position; the columns array goes in as one element.
				object[] array = new object[4];
				array[0] = catalog;
				array[1] = schema;
				array[2] = table;
				array[3] = columns;
				result = (TableInfo[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.ExecuteQuery(catalog, schema, table, columns);
			}
			return result;
		}
		public ColumnInfo[] GetMetadata(string catalog, string schema, string name)
		{
			bool hasInvoker = this.retryInvoker != null;
			ColumnInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.GetMetadataHandler handler = new InvocationProxy.GetMetadataHandler(this.inner.GetMetadata);
				object[] array = new object[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = name;
				result = (ColumnInfo[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.GetMetadata(catalog, schema, name);
			}
			return result;
		}
		public ForeignKeyInfo[] Query(string catalog, string schema, string table, int mode)
		{
			bool hasInvoker = this.retryInvoker != null;
			ForeignKeyInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.QueryHandler handler = new InvocationProxy.QueryHandler(this.inner.Query);
				object[] array = new object[4];
				array[0] = catalog;
				array[1] = schema;
				array[2] = table;
				// mode is boxed as an int, and DynamicInvoke unboxes it for QueryHandler's int
				// parameter.
				array[3] = mode;
				result = (ForeignKeyInfo[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.Query(catalog, schema, table, mode);
			}
			return result;
		}
		public IndexInfo[] GetSchema(string catalog, string schema, string name)
		{
			bool hasInvoker = this.retryInvoker != null;
			IndexInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.GetSchemaHandler handler = new InvocationProxy.GetSchemaHandler(this.inner.GetSchema);
				object[] array = new object[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = name;
				result = (IndexInfo[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.GetSchema(catalog, schema, name);
			}
			return result;
		}
		public ProcedureParameterInfo[] GetRows(string catalog, string schema, string name)
		{
			bool hasInvoker = this.retryInvoker != null;
			ProcedureParameterInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.GetRowsHandler handler = new InvocationProxy.GetRowsHandler(this.inner.GetRows);
				object[] array = new object[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = name;
				result = (ProcedureParameterInfo[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.GetRows(catalog, schema, name);
			}
			return result;
		}
		public ProcedureInfo[] GetTables(string catalog, string schema, string name)
		{
			bool hasInvoker = this.retryInvoker != null;
			ProcedureInfo[] result;
			if (hasInvoker)
			{
				InvocationProxy.GetTablesHandler handler = new InvocationProxy.GetTablesHandler(this.inner.GetTables);
				object[] array = new object[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = name;
				result = (ProcedureInfo[])this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.GetTables(catalog, schema, name);
			}
			return result;
		}
		public IDocumentContext Resolve(CommandRequest request)
		{
			bool hasInvoker = this.retryInvoker != null;
			IDocumentContext result;
			if (hasInvoker)
			{
				InvocationProxy.ResolveHandler handler = new InvocationProxy.ResolveHandler(this.inner.Resolve);
				object[] array = new object[1];
				array[0] = request;
				result = (IDocumentContext)this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.Resolve(request);
			}
			return result;
		}
		public PreparedStatement GetConfig(IDocumentContext document)
		{
			bool hasInvoker = this.retryInvoker != null;
			PreparedStatement result;
			if (hasInvoker)
			{
				InvocationProxy.GetConfigHandler handler = new InvocationProxy.GetConfigHandler(this.inner.GetConfig);
				object[] array = new object[1];
				array[0] = document;
				result = (PreparedStatement)this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.GetConfig(document);
			}
			return result;
		}
		public IRowSet CreateReader(IDocumentContext document, ColumnBinder binder, int maxRows)
		{
			bool hasInvoker = this.retryInvoker != null;
			IRowSet result;
			if (hasInvoker)
			{
				InvocationProxy.CreateReaderHandler handler = new InvocationProxy.CreateReaderHandler(this.inner.CreateReader);
				object[] array = new object[3];
				array[0] = document;
				array[1] = binder;
				array[2] = maxRows;
				result = (IRowSet)this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				result = this.inner.CreateReader(document, binder, maxRows);
			}
			return result;
		}
		public void Reset()
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.ResetHandler handler = new InvocationProxy.ResetHandler(this.inner.Reset);
				// Void methods ignore InvokeWithRetry's return value; only a thrown failure
				// reaches the caller.
				this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				this.inner.Reset();
			}
		}
		public void Commit()
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.CommitHandler handler = new InvocationProxy.CommitHandler(this.inner.Commit);
				this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				this.inner.Commit();
			}
		}
		public void Refresh()
		{
			// Refresh always calls the inner context directly, even when a retry invoker is set.
			this.inner.Refresh();
		}
		public void Lock()
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.LockHandler handler = new InvocationProxy.LockHandler(this.inner.Lock);
				this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				this.inner.Lock();
			}
		}
		public void SetFlag(bool flag)
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.SetFlagHandler handler = new InvocationProxy.SetFlagHandler(this.inner.SetFlag);
				object[] array = new object[1];
				array[0] = flag;
				this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				this.inner.SetFlag(flag);
			}
		}
		public void Release()
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.ReleaseHandler handler = new InvocationProxy.ReleaseHandler(this.inner.Release);
				this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				this.inner.Release();
			}
		}
		public void Flush()
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.FlushHandler handler = new InvocationProxy.FlushHandler(this.inner.Flush);
				this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				this.inner.Flush();
			}
		}
		public void Unlock()
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.UnlockHandler handler = new InvocationProxy.UnlockHandler(this.inner.Unlock);
				this.retryInvoker.InvokeWithRetry(handler, null);
			}
			else
			{
				this.inner.Unlock();
			}
		}
		public void SetTimeout(int timeout)
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.SetTimeoutHandler handler = new InvocationProxy.SetTimeoutHandler(this.inner.SetTimeout);
				object[] array = new object[1];
				array[0] = timeout;
				this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				this.inner.SetTimeout(timeout);
			}
		}
		public void Assign(IDocumentContext document)
		{
			bool hasInvoker = this.retryInvoker != null;
			if (hasInvoker)
			{
				InvocationProxy.AssignHandler handler = new InvocationProxy.AssignHandler(this.inner.Assign);
				object[] array = new object[1];
				array[0] = document;
				this.retryInvoker.InvokeWithRetry(handler, array);
			}
			else
			{
				this.inner.Assign(document);
			}
		}
		/// <summary>
		/// Calls a delegate again and again until it returns, the error is not retryable,
		/// maxRetries is passed, or failureHandler.h declines. Between calls it sleeps a fixed wait
		/// that a positive h() on the error replaces, without doubling.
		/// </summary>
		internal sealed class RetryInvoker
		{
			private int initialWaitTime;
			private int maxRetries;
			private IFailureHandler failureHandler;
			private IDataSource dataSource;
			public object InvokeWithRetry(System.Delegate method, object[] args)
			{
				object result = null;
				int attempt = 0;
				int waitTime = this.initialWaitTime;
				System.Exception failure = null;
				RetryException retryError = null;
				for (;;)
				{
					try
					{
						// attempt counts calls. With maxRetries 2, calls 1 and 2 may be retried
						// and a failure on call 3 is final, so up to maxRetries + 1 calls are
						// made.
						attempt++;
						result = method.DynamicInvoke(args);
						failure = null;
						break;
					}
					catch (System.Exception e)
					{
						// Failures that are not retryable or are over the limit go to
						// failureHandler.d and are rethrown after the loop.
						if (attempt > this.maxRetries || !KeywordHelper.IL(e, typeof(RetryException)))
						{
							this.failureHandler.d(e);
							failure = e;
							break;
						}
						// DynamicInvoke reports an exception from the target wrapped in
						// TargetInvocationException, so the search starts at e and walks down its
						// InnerException chain.
						retryError = this.FindRetryException(e);
						if (retryError != null)
						{
							if (retryError.h() > 0)
							{
								waitTime = retryError.h();
							}
						}
						else
						{
							this.failureHandler.d(e);
							break;
						}
						if (this.dataSource.GetLogger() != null)
						{
							ITraceSink trace = this.dataSource.GetLogger();
							trace.CI(1, "Core ", StringFormatter.S("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
							{
								attempt,
								KeywordHelper.WA(retryError)
							}));
						}
						Thread.Sleep(waitTime);
						// failureHandler.h sees each retryable error after the sleep; a false
						// result stops retrying, and e is rethrown.
						if (!this.failureHandler.h(retryError))
						{
							failure = e;
							break;
						}
					}
				}
				if (failure != null)
				{
					throw failure;
				}
				return result;
			}
			private RetryException FindRetryException(System.Exception error)
			{
				System.Exception innerException = error;
				while (innerException != null)
				{
					if (innerException is RetryException)
					{
						return (RetryException)innerException;
					}
					innerException = innerException.InnerException;
				}
				return null;
			}
		}
		/// <summary>
		/// Each delegate mirrors one ProviderContext method signature so that the method group
		/// converts to it for DynamicInvoke; the parameter names are positional only.
		/// </summary>
		private delegate void ResetHandler();
		private delegate TableInfo[] ExecuteQueryHandler(string p0, string p1, string p2, string[] p3);
		private delegate void SetFlagHandler(bool p0);
		private delegate void UnlockHandler();
		private delegate ColumnInfo[] GetMetadataHandler(string p0, string p1, string p2);
		private delegate void SetTimeoutHandler(int p0);
		private delegate ProcedureParameterInfo[] GetRowsHandler(string p0, string p1, string p2);
		private delegate void FlushHandler();
		private delegate PreparedStatement GetConfigHandler(IDocumentContext p0);
		private delegate void ReleaseHandler();
		private delegate ProcedureInfo[] GetTablesHandler(string p0, string p1, string p2);
		private delegate IDocumentContext ResolveHandler(CommandRequest p0);
		private delegate void AssignHandler(IDocumentContext p0);
		private delegate IndexInfo[] GetSchemaHandler(string p0, string p1, string p2);
		private delegate void CommitHandler();
		private delegate IRowSet CreateReaderHandler(IDocumentContext p0, ColumnBinder p1, int p2);
		private delegate void LockHandler();
		private delegate ForeignKeyInfo[] QueryHandler(string p0, string p1, string p2, int p3);
		private delegate CatalogInfo[] GetColumnsHandler();
		private delegate SchemaInfo2[] GetIndexesHandler(string p0);
		private delegate bool HasRowsHandler();
		private delegate int GetCountHandler();
	}
	/// <summary>
	/// Holds what both reader kinds share: the connection, the query context, the source and the
	/// iterator arguments.
	/// </summary>
	internal abstract class ReaderBase : IPartQueue
	{
		protected internal SageConnection logger;
		protected internal Dn connection;
		protected internal IEntryTree queryContext;
		protected internal object source;
		protected internal ConfigSection iteratorArgs;
		public abstract void Execute();
		public abstract RowList<IValueTree> ReadRows();
		/// <summary>
		/// The logger is taken from the connection during construction, so dataConnection must not
		/// be null.
		/// </summary>
		protected internal ReaderBase(Dn dataConnection, IEntryTree context, object dataSource, ConfigSection args)
		{
			this.queryContext = context;
			this.source = dataSource;
			this.iteratorArgs = args;
			this.connection = dataConnection;
			this.logger = this.connection.u();
		}
		public SageConnection GetLogger()
		{
			return this.logger;
		}
	}
	/// <summary>
	/// Execute runs the query on the connection while a collector attached to the query context
	/// gathers the rows it produces; ReadRows hands those rows over afterwards.
	/// </summary>
	internal sealed class DirectReader : ReaderBase 
	{
		private ColumnCollection2 collector;
		public DirectReader(Dn dataConnection, IEntryTree context, object dataSource, ConfigSection args) : base(dataConnection, context, dataSource, args)
		{
		}
		public override void Execute()
		{
			DM document = null;
			// A string source is resolved through connection.n. If it resolves to null, or the
			// source is any other type but IPathProvider, Execute does nothing and ReadRows
			// returns an empty list.
			if (this.source is string)
			{
				document = this.connection.n((string)this.source);
			}
			if (document != null || this.source is IPathProvider)
			{
				// The collector is attached before the run starts so that rows produced during the
				// run reach it; queryContext must be a kQi here, or the cast throws.
				this.collector = new ColumnCollection2();
				((kQi)this.queryContext).W().mW(new knc(this.collector));
			}
			if (this.source is IPathProvider)
			{
				this.connection.f(this.queryContext, (IPathProvider)this.source, this.iteratorArgs);
			}
			else if (document != null)
			{
				this.connection.L(this.queryContext, document, this.iteratorArgs);
			}
		}
		public override RowList<IValueTree> ReadRows()
		{
			RowList<IValueTree> rows = null;
			if (this.collector != null)
			{
				// Returns an empty list instead of null when there is no collector or it yields
				// null, so callers can always iterate the result.
				rows = this.collector.TakeItems();
			}
			RowList<IValueTree> result;
			if (rows == null)
			{
				result = new RowList<IValueTree>();
			}
			else
			{
				result = rows;
			}
			return result;
		}
	}
	/// <summary>
	/// Runs a query through a page iterator. It holds one semaphore permit and one IteratorSlots
	/// index, both tied to the user connection, from Execute until ReadRows, and passes the slot
	/// index to the query as iterator@key.
	/// </summary>
	internal sealed class PagedReader : ReaderBase
	{
		private voo pageOptions;
		private kfv pageIterator; // resultset / page iterator
		private string tableName; // the table where the result is coming from
		private int semaphoreIndex; // index of the acquired iterator slot
		private System.Threading.Semaphore acquiredSemaphore; // the semaphore the slot was taken from
		public PagedReader(Dn dataConnection, IEntryTree context, object dataSource, ConfigSection args, CommandRequest request, voo options) : base(dataConnection, context, dataSource, args)
		{
			this.pageOptions = options;
			// A null request leaves tableName empty, so every reader built that way on the same
			// user connection shares one semaphore key.
			if (request != null)
			{
				this.tableName = request.J();
			}
			else
			{
				this.tableName = "";
			}
		}
		public override void Execute()
		{
			// The semaphore taken here is released in the finally block of ReadRows, or here if
			// Execute fails. Every successful Execute must therefore be followed by exactly one
			// ReadRows, or the slot and the permit stay held.
			this.semaphoreIndex = PagedReader.AcquireIterator(this.logger, this.tableName, out this.acquiredSemaphore);
			try
			{
			DM document = null;
			ConfigSection args = null;
			if (this.source is string)
			{
				document = this.connection.n((string)this.source);
			}
			if (document != null || this.source is IPathProvider)
			{
				args = this.iteratorArgs;
				if (args == null)
				{
					args = new ConfigSection();
				}
				// The slot index is written into the arguments as a decimal string; when
				// iteratorArgs was supplied, that same ConfigSection is changed in place.
				args.d("iterator@key", string.Concat(this.semaphoreIndex));
			}
			if (this.source is IPathProvider)
			{
				this.pageIterator = this.connection.m(this.queryContext, (IPathProvider)this.source, args, this.pageOptions);
			}
			else if (document != null)
			{
				this.pageIterator = this.connection.n(this.queryContext, document, args, this.pageOptions);
			}
			if (this.pageIterator != null)
			{
				// The page timeout comes from the connection's PageTimeout option, with 5000 used
				// when it is unset; the vov-specific call happens only for options of that type.
				this.pageIterator.X(this.GetLogger().GetIntOption(CacheFeature.PageTimeout, 5000));
				this.pageIterator.G(1);
				this.pageIterator.v(-1);
				if (this.pageOptions is vov)
				{
					this.pageIterator.h((vov)this.pageOptions);
				}
			}
			}
			catch
			{
				PagedReader.ReleaseIterator(this.logger, this.tableName, this.semaphoreIndex, this.acquiredSemaphore);
				throw;
			}
		}
		public override RowList<IValueTree> ReadRows()
		{
			RowList<IValueTree> rows;
			try
			{
				rows = new RowList<IValueTree>();
				// A null pageIterator, left when the source was neither an IPathProvider nor a
				// string that resolved, yields an empty list while the finally block still returns
				// the slot and the permit.
				if (this.pageIterator == null)
				{
					return rows;
				}
				// Collects every remaining record in one call, stopping when S() is true or J(-1)
				// returns false.
				while (!this.pageIterator.S() && this.pageIterator.J(-1))
				{
					rows.Add(this.pageIterator.p());
				}
			}
			finally
			{
				// Runs on success, early return and exception alike, ending the hold that Execute
				// began.
				PagedReader.ReleaseIterator(this.logger, this.tableName, this.semaphoreIndex, this.acquiredSemaphore);
			}
			return rows;
		}
		// connection level resources
		private static ColumnMap<string, IteratorSlots> resourceMap = new ColumnMap<string, IteratorSlots>(); // user connection -> resource map
		/// <summary>
		/// Both maps are static, so the limits apply to all readers in the process that share a
		/// _userconnection. Each map is guarded by locking the map itself, and no method holds both
		/// locks at once.
		/// </summary>
		private static ColumnMap<string, System.Threading.Semaphore> semaphoreMap = new ColumnMap<string, System.Threading.Semaphore>(); // user connection + table name -> semaphore map
		public static RowList<string> GetActiveKeys(IDataSource source)
		{
			string userConnection = source.GetStringSetting("_userconnection");
			// Only the slots of this user connection are listed, and the Free slots listed become
			// Reserved until ReleaseAll or Reset.
			if (KeywordHelper.Qk(userConnection))
			{
				throw ErrorFactory.h("CoreException", "Unknown connection: _userconnection is not defined", new object[0]);
			}
			lock (PagedReader.resourceMap)
			{
				if (PagedReader.resourceMap.ContainsKey(userConnection))
				{
					return PagedReader.resourceMap.L(userConnection).GetKeys();
				}
			}
			return new RowList<string>();
		}
		private static int GetMaxThreads(IDataSource source)
		{
			// The default is 5, which is also used when reading MaxThreads throws a
			// ProviderException.
			int result = 5;
			string value = source.GetStringSetting("MaxThreads");
			try
			{
				result = KeywordHelper.nm(value, 5);
			}
			catch (ProviderException)
			{
				result = 5;
			}
			return result;
		}
		private static int AcquireIterator(IDataSource source, string table, out System.Threading.Semaphore semaphore)
		{
			semaphore = null;
			string userConnection = source.GetStringSetting("_userconnection");
			if (KeywordHelper.Qk(userConnection))
			{
				throw ErrorFactory.h("rsb:pageresult:acquire page", "Unknown connection: _userconnection is not defined", new object[0]);
			}
			// The key joins the user connection and the table: connection "u1" with table "Orders"
			// gives "u1:Orders". The first reader for a key creates its semaphore with MaxThreads
			// free permits.
			string semaphoreKey = userConnection + ":" + table;
			lock (PagedReader.semaphoreMap)
			{
				if (!PagedReader.semaphoreMap.ContainsKey(semaphoreKey))
				{
					int maxThreads = PagedReader.GetMaxThreads(source);
					semaphore = new System.Threading.Semaphore(maxThreads, maxThreads);
					PagedReader.semaphoreMap.L(semaphoreKey, semaphore);
				}
				else
				{
					semaphore = PagedReader.semaphoreMap.L(semaphoreKey);
				}
			}
			IteratorSlots slots = null;
			lock (PagedReader.resourceMap)
			{
				if (!PagedReader.resourceMap.ContainsKey(userConnection))
				{
					slots = new IteratorSlots();
					PagedReader.resourceMap.L(userConnection, slots);
				}
				else
				{
					slots = PagedReader.resourceMap.L(userConnection);
				}
			}
			try
			{
				// The wait happens outside both locks, so a blocked reader does not stop others
				// from releasing. With MaxThreads 2 and two readers held, a third waits up to
				// 120000 ms. The timeout error is caught by the catch below, so the caller gets
				// the acquire-failure error wrapping it.
				if (!semaphore.WaitOne(120000))
				{
					throw ErrorFactory.h("rsb:iterator", "Timeout when acquiring iterator semaphore.", new object[0]);
				}
			}
			catch (System.Exception ex)
			{
				throw ErrorFactory.d("rsb:iterator", "Failed to acquire iterator semaphore.", ex, new object[0]);
			}
			// The slot is taken only after the permit, so each InUse slot taken here has a
			// matching permit.
			int result = slots.AcquireIndex();
			return result;
		}
		private static void ReleaseIterator(IDataSource source, string table, int index, System.Threading.Semaphore acquired)
		{
			System.Threading.Semaphore semaphore = null;
			string userConnection = source.GetStringSetting("_userconnection");
			string semaphoreKey = userConnection + ":" + table;
			lock (PagedReader.semaphoreMap)
			{
				// Only the semaphore this reader took is released, never a newer one made after a dispose.
				if (PagedReader.semaphoreMap.ContainsKey(semaphoreKey) && PagedReader.semaphoreMap.L(semaphoreKey) == acquired)
				{
					semaphore = acquired;
				}
			}
			lock (PagedReader.resourceMap)
			{
				// The slot is freed even when no permit is returned, for example after
				// DisposeIterator removed the semaphore this reader took.
				if (PagedReader.resourceMap.ContainsKey(userConnection))
				{
					IteratorSlots slots = PagedReader.resourceMap.L(userConnection);
					slots.Release(index);
				}
			}
			if (semaphore != null)
			{
				semaphore.Release(1);
			}
		}
		/// <summary>
		/// Drops every semaphore keyed for this user connection, so later readers start with fresh
		/// ones. Slots still InUse survive Reset and are freed by their own ReleaseIterator.
		/// </summary>
		public static void DisposeConnection(IDataSource source)
		{
			string userConnection = source.GetStringSetting("_userconnection");
			lock (PagedReader.semaphoreMap)
			{
				IMetaObject keys = PagedReader.semaphoreMap.k();
				while (keys.wV())
				{
					string key = (string)keys.wj();
					if (key.StartsWith(userConnection + ":"))
					{
						PagedReader.semaphoreMap.y(key);
					}
				}
			}
			lock (PagedReader.resourceMap)
			{
				IMetaObject keys = PagedReader.resourceMap.k();
				while (keys.wV())
				{
					string key = (string)keys.wj();
					if (key == userConnection)
					{
						IteratorSlots slots = PagedReader.resourceMap.L(key);
						slots.Reset();
					}
				}
			}
		}
		/// <summary>
		/// Removes the semaphore for one table, but ReleaseAll acts on the whole slot list of the
		/// connection and turns every Reserved slot Free.
		/// </summary>
		public static void DisposeIterator(IDataSource source, string table)
		{
			string userConnection = source.GetStringSetting("_userconnection");
			string semaphoreKey = userConnection + ":" + table;
			lock (PagedReader.semaphoreMap)
			{
				if (PagedReader.semaphoreMap.ContainsKey(semaphoreKey))
				{
					PagedReader.semaphoreMap.y(semaphoreKey);
				}
			}
			lock (PagedReader.resourceMap)
			{
				if (PagedReader.resourceMap.ContainsKey(userConnection))
				{
					PagedReader.resourceMap.L(userConnection).ReleaseAll();
				}
			}
		}
	}
	/// <summary>
	/// Numbered slots for one user connection, each InUse, Reserved or Free and indexed by its
	/// position in states; every access locks sync.
	/// </summary>
	internal sealed class IteratorSlots
	{
		private static int InUse = 1;
		private static int Reserved = 2;
		private static int Free = 3;
		private RowList<int> states;
		private object sync;
		public IteratorSlots()
		{
			this.sync = new object();
			this.states = new RowList<int>();
		}
		public RowList<string> GetKeys() // list free slots and mark them reserved
		{
			RowList<string> keys = new RowList<string>();
			lock (this.sync)
			{
				for (int num = 0; num < this.states.sB(); num++)
				{
					if (this.states.Nx(num) == IteratorSlots.Free)
					{
						keys.Add(KeywordHelper.QB(num));
						this.states.f(num, IteratorSlots.Reserved);
					}
				}
			}
			return keys;
		}
		/// <summary>
		/// Reuses the lowest Free slot and skips Reserved ones; if none is Free, a new slot is
		/// appended. Example: [InUse, Reserved, Free] returns 2, and [InUse, Reserved] appends a
		/// slot and returns 2.
		/// </summary>
		public int AcquireIndex()
		{
			int index = -1;
			lock (this.sync)
			{
				for (int num = 0; num < this.states.sB(); num++)
				{
					if (this.states.Nx(num) == IteratorSlots.Free)
					{
						index = num;
						break;
					}
				}
				if (index < 0)
				{
					this.states.Add(IteratorSlots.InUse);
					index = this.states.sB() - 1;
				}
				else
				{
					this.states.f(index, IteratorSlots.InUse);
				}
			}
			return index;
		}
		public void Release(int index)
		{
			lock (this.sync)
			{
				// An index outside the list throws; any slot in range becomes Free, whether it was
				// InUse or Reserved.
				if (index < 0 || index >= this.states.sB())
				{
					throw ErrorFactory.h("RSBIterator", "Should not happen.", new object[0]);
				}
				this.states.f(index, IteratorSlots.Free);
			}
		}
		/// <summary>
		/// Only Reserved slots change; InUse slots stay that way until their own Release.
		/// </summary>
		public void ReleaseAll()
		{
			lock (this.sync)
			{
				for (int num = 0; num < this.states.sB(); num++)
				{
					if (this.states.Nx(num) == IteratorSlots.Reserved)
					{
						this.states.f(num, IteratorSlots.Free);
					}
				}
			}
		}
		public void Reset() // free all slots not in use
		{
			lock (this.sync)
			{
				// Slots still in use keep their numbers until released, so a later Release of an
				// old number cannot free a slot handed out after the reset.
				RowList<int> old = this.states;
				// Example: [InUse, Free, Reserved, InUse, Free] gives last = 3 and becomes [InUse,
				// Free, Free, InUse]. Slots after the last InUse one are dropped, so a list with
				// no InUse slot becomes empty.
				int last = -1;
				for (int num = 0; num < old.sB(); num++)
				{
					if (old.Nx(num) == IteratorSlots.InUse)
					{
						last = num;
					}
				}
				this.states = new RowList<int>();
				for (int num = 0; num <= last; num++)
				{
					this.states.Add(old.Nx(num) == IteratorSlots.InUse ? IteratorSlots.InUse : IteratorSlots.Free);
				}
			}
		}
	}
}
