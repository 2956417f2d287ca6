/*
 * Serves query results from an in-memory buffer of rows. CurrentIndex walks the current buffer,
 * and when it runs past the end the next buffer comes from one of three places: the history of
 * pages already seen, a RowPager chain, or a re-run of the query through the QueryContext
 * continuation. rowOffset keeps the absolute position of the buffer's first row, so absolute and
 * buffer-relative indexes can be translated both ways. Each new buffer gets fresh columnSlots from
 * InitializeColumnMap, and ConvertValue uses them to pull a column's text out of the current row
 * and convert it. Registered ICompletable listeners are notified through Complete and again before
 * every refetch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;
namespace QueryEngine
{
	/// <summary>
	/// Being an ICompletable itself lets this result set be registered as another reader's
	/// listener; Complete passes the call on to its own listeners.
	/// </summary>
	internal class BufferedResultSet : CachedReaderBase, ICompletable
	
	{
		/// <summary>
		/// The buffer the cursor is in now; each page load replaces it. Reset sets it to null, and
		/// after that HasRows and IsAtEnd return false.
		/// </summary>
		protected internal ResultList<IRequestParameters> Rows;
		#region Member Data
		/// <summary>
		/// Returned as-is by GetColumnCount; -1 means not set, which is both the default and the
		/// value after Reset.
		/// </summary>
		private int size = -1;
		/// <summary>
		/// Absolute index of the current buffer's first row; each page move adds the previous
		/// buffer's h(). For example, after one page whose h() is 50, rowOffset is 50 and
		/// CurrentIndex 3 maps to row 53.
		/// </summary>
		private int rowOffset = 0;
		/// <summary>
		/// Copied from connection.Handle, or -1 without a connection. When it is not -1,
		/// ConvertValue replaces dbtype 16 values in rows whose buffer index is at or beyond it.
		/// </summary>
		private int trialRowLimit = -1;
		/// <summary>
		/// Buffer-relative cursor; -1 means before the first row, and ConvertValue refuses to read
		/// while it is -1.
		/// </summary>
		protected internal int CurrentIndex = -1;
		/// <summary>
		/// Position of the current buffer in history; each move past a buffer's end increments it.
		/// </summary>
		private int pageIndex = 0;
		private RowPager pager;
		private QueryContext queryContext;
		/// <summary>
		/// One slot per metadata column, rebuilt for every new buffer and stored with each cached
		/// page, because ordinals can differ between pages.
		/// </summary>
		private BufferedResultSet.ColumnSlot[] columnSlots;
		private string dateTimeFormat;
		/// <summary>
		/// Exists only when a connection was given and maintainHistory was true. Entry 0 holds the
		/// initial buffer, so MoveToIndex(-1) can rewind and later pages are replayed without a
		/// refetch.
		/// </summary>
		private ResultList<BufferedResultSet.CachedPage> history;
		private bool useColumnLabels;
		private bool alwaysAllowFullDecimalDigits;
		private bool usePager;
		protected internal ResultList<ICompletable> Listeners = new ResultList<ICompletable>();
		#endregion
		#region Constructors
		/// <summary>
		/// Used by Clone, which fills the new instance through CopyTo.
		/// </summary>
		public BufferedResultSet()
{
}
		/// <summary>
		/// Defaults: size -1, no history, no column labels, and alwaysAllowFullDecimalDigits true.
		/// </summary>
		public BufferedResultSet(ResultList<IRequestParameters> rows, ISqlExpression Columns, ConnectionBase connection, QueryStatement source)
			: 
				this(rows, Columns, connection, source, ( - 1), false, false, true)
		{
		}
		public BufferedResultSet(ResultList<IRequestParameters> rows, ISqlExpression Columns, ConnectionBase connection, QueryStatement source, int size, bool maintainHistory, bool useColumnLabels, bool alwaysAllowFullDecimalDigits)
		: 
				base(Columns, connection, source)
		{
			this.Rows = rows;
			this.size = size;
			this.trialRowLimit = ((connection == null) ? ( - 1) : connection.Handle);
			this.dateTimeFormat = ((connection == null) ? null : connection.GetStringSetting("DateTimeStringFormat"));
			this.useColumnLabels = useColumnLabels;
			this.alwaysAllowFullDecimalDigits = alwaysAllowFullDecimalDigits;
			// Must run after Rows and the label and decimal flags are assigned, because it reads
			// all of them.
			InitializeColumnMap();
			if((connection != null 
						&& maintainHistory)) {
				this.history = new ResultList<BufferedResultSet.CachedPage>();
				this.history.Add(new BufferedResultSet.CachedPage(columnSlots, Rows));
			}
			// With usePager false, IsAtEnd takes the FetchNextBatch route; nothing in this class
			// sets pager.
			usePager = false;
		}

		#endregion
		#region Public Methods
		/// <summary>
		/// Null listeners and listeners already in the list are ignored, so each listener is
		/// notified once per Complete.
		/// </summary>
		public override void Accept(ICompletable listener)
		{
			if(((listener == null) 
						|| Listeners.Contains(listener))) {
			}
			else {
				Listeners.Add(listener);
			}
		}
		/// <summary>
		/// Moves the cursor back one row and returns true only when it is past the first buffered
		/// row; at index 0 or -1 it returns false and leaves the cursor alone.
		/// </summary>
		public override bool HasRows()
		{
			if((Rows == null)) {
				return false;
			}
			if((CurrentIndex > 0)) {
				CurrentIndex = (CurrentIndex - 1);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Advances to the next row, loading another buffer if needed, and returns true when a row
		/// is now current.
		/// </summary>
		public override bool IsAtEnd()
		{
			if((usePager != true)) {
				return FetchNextBatch();
			}
			else {
				return FetchNextPage();
			}
		}
		/// <summary>
		/// Takes an absolute index. -1 rewinds: with history, the first page and its column slots
		/// are restored; without history only the counters are reset and the current buffer stays.
		/// The index is then made buffer-relative and must fall in [-1, Rows.h()), otherwise a
		/// MetadataException is thrown.
		/// </summary>
		public override bool MoveToIndex(int index)
		{
			if(((history != null) 
						&& ((index == ( - 1)) 
						&& (history.h() > 0)))) {
				this.columnSlots = history.Ru(0).Columns;
				this.Rows = history.Ru(0).Rows;
				this.pageIndex = 0;
				this.rowOffset = 0;
				this.CurrentIndex = ( - 1);
			}
			else if((index == ( - 1))) {
				this.pageIndex = 0;
				this.rowOffset = 0;
				this.CurrentIndex = ( - 1);
			}
			// Absolute to buffer-relative: with rowOffset 50, index 53 becomes 3. A rewind call
			// ends up as -1 here, which is accepted.
			index = (index - this.rowOffset);
			if(((index >= ( - 1)) 
						&& (index < Rows.h()))) {
				CurrentIndex = index;
				return true;
			}
			throw new MetadataException("QueryResultSet", ErrorFactory.G("Index out of range: The index must be between 1 and {0}.", new object[] {
								0,
								Rows.h()}));

		}
		/// <summary>
		/// Drops the buffer, column slots and history and zeroes the counters. The listeners and
		/// the pager stay as they are.
		/// </summary>
		public override void Reset()
		{
			this.columnSlots = null;
			this.Rows = null;
			this.CurrentIndex = ( - 1);
			this.rowOffset = 0;
			this.history = null;
			this.pageIndex = 0;
			this.size = ( - 1);
			base.Reset();
		}
		/// <summary>
		/// Absolute row number, the inverse of the translation in MoveToIndex.
		/// </summary>
		public override int GetRow()
{
	int result = rowOffset + CurrentIndex;
	return result;
}
		/// <summary>
		/// The copy shares this instance's Rows, history and column slot references. Private
		/// settings that CopyTo does not assign, such as dateTimeFormat, trialRowLimit and
		/// useColumnLabels, keep their defaults in the clone.
		/// </summary>
		public override CachedReaderBase Clone()
		{
			BufferedResultSet result = new BufferedResultSet();
			this.CopyTo(result);
			return result;
		}
		public override int GetColumnCount()
{
	int result = this.size;
	return result;
}
		/// <summary>
		/// Notifies each registered listener in the order it was added.
		/// </summary>
		public void Complete()
		{
			for(int i = 0; (i < Listeners.h()); i++) {
				Listeners.Ru(i).Complete();
			}
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// The parameter is the target: this instance's cursor state is written into it, then the
		/// base class copies its own part.
		/// </summary>
		protected internal override void CopyTo(CachedReaderBase src)
		{
			BufferedResultSet csrc = ((BufferedResultSet)(src));
			csrc.size = size;
			csrc.Rows = Rows;
			csrc.queryContext = queryContext;
			csrc.columnSlots = columnSlots;
			csrc.CurrentIndex = CurrentIndex;
			csrc.rowOffset = rowOffset;
			csrc.history = history;
			csrc.pageIndex = pageIndex;
			base.CopyTo(src);
		}
		/// <summary>
		/// Needs a current row. Returns null when the column has no binding or the current row is
		/// missing; otherwise reads the column's text, adjusts it for key columns and default
		/// values, and converts the result to dbtype.
		/// </summary>
		protected internal override object ConvertValue(int col, int dbtype, int skipTrailingSpaces)
		{
			if((CurrentIndex == ( - 1))) {
				throw new MetadataException("CBaseResultSet", ErrorFactory.G("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			NamedExpression expression = this.metadata.Qg().E(col);
			ColumnBinding binding = expression.GetBinding();
			if((((binding == null) 
						|| (Rows == null)) 
						|| (Rows.Ru(CurrentIndex) == null))) {
				return null;
			}
			BufferedResultSet.ColumnSlot slot = columnSlots[col];
			int id = slot.Ordinal;
			string st = null;
			IRequestParameters row = Rows.Ru(CurrentIndex);
			// A non-negative ordinal reads the text straight from the row's value list; an ordinal
			// beyond the list's end leaves st null.
			if((id > ( - 1))) {
				ArrayList values = ((DataRow2)(row)).GetList();
				if((values.Count > id)) {
					st = ((string)(values[id]));
					if((trialRowLimit != ( - 1))) {
						if(((dbtype == 16) 
									&& (CurrentIndex >= trialRowLimit))) {
							st = "N/A-Trial Version";
						}
					}
				}
			}
			else if((row.HasFlag() == false)) {
				st = ((DataRow2)(row)).l().Sz(slot.Binding, true);
			}
			// For key columns the value is evaluated from the row. It is returned unconverted when
			// its definition code equals dbtype; otherwise it is formatted back to text and goes
			// through the conversion below. Without a definition, code stays -1.
			if((((binding.column != null) 
						&& binding.isKey))) {
				try {
					int code = ( - 1);
					IInvoker invoker = binding.column.GetDefinition();
					if((invoker != null)) {
						code = binding.column.GetDefinition().GetCode();
					}
					object value = binding.column.Evaluate(row);
					if((code == dbtype)) {
						return value;
					}
					else {
						st = converter.k(value);
					}
				}
				catch (System.Exception ex) {
					throw new MetadataException("", ExceptionMapper.n(ex));
				}
			}
			else if((((binding.defaultValue != null) 
						&& binding.isVisible))) {
				st = binding.defaultValue.GetText(null);
			}
			// dbtype 16 with a format set, on a table whose o() is 5 or 6, is parsed with the
			// table's code and then formatted as text. dbtype 5 or 6 on such a table converts with
			// the table's code instead of the requested one. All other cases convert with dbtype.
			try {
				if(((dbtype == 16) 
							&& (this.dateTimeFormat != null))) {
					ColumnInfo table = binding.GetTable();
					if((table != null)) {
						int typeCode = table.o();
						if(((typeCode == 5) 
									|| (typeCode == 6))) {
							DateTimeValue dateValue = ((DateTimeValue)(converter.q(st, typeCode, skipTrailingSpaces)));
							return dateValue.Af(this.dateTimeFormat);
						}
					}
				}
				else if(((dbtype == 5) 
							|| (dbtype == 6))) {
					ColumnInfo table = binding.GetTable();
					if((table != null)) {
						int typeCode = table.o();
						if(((typeCode == 5) 
									|| (typeCode == 6))) {
							return converter.q(st, typeCode, skipTrailingSpaces);
						}
					}
				}
				return converter.q(st, dbtype, skipTrailingSpaces);
			}
			catch (System.Exception ex) {
				// For types IsIgnored accepts, a conversion failure is traced and gives null
				// instead of an exception.
				if((IsIgnored(dbtype) == true)) {
					if((this.connectionOwner != null)) {
						this.connectionOwner.WriteTrace(ExceptionMapper.n(ex), 0);
					}
					return null;
				}
				else {
					throw ex;
				}
			}
		}
		internal ResultList<IRequestParameters> GetRows()
{
	ResultList<IRequestParameters> result = this.Rows;
	return result;
}
		/// <summary>
		/// Returns Rows.h() for the current buffer only, or 0 after Reset.
		/// </summary>
		public override int GetCursorType()
		{
			int result = ((this.Rows == null) ? 0 : Rows.h());
			return result;
		}
		internal override QueryContext GetDescriptor()
{
	QueryContext result = this.queryContext;
	return result;
}
		/// <summary>
		/// Holds the continuation FetchNextBatch uses to get more rows; FetchRows replaces it after
		/// each batch, or sets it to null when a batch is empty.
		/// </summary>
		internal override void SetDescriptor(QueryContext value)
		{
			this.queryContext = value;
		}
		#endregion
		#region Protected Internal Methods

		#region Protected Internal Methods
		/// <summary>
		/// Builds columnSlots for the current buffer. If the first row has HasFlag set, its
		/// GetTable map supplies ordinals by name. Without metadata the slot array is empty.
		/// </summary>
		protected internal void InitializeColumnMap()
		{
			Hashtable ColumnNameToIndexMap = null;
			if(((Rows != null) 
						&& ((Rows.h() > 0) 
						&& ((DataRow2)(Rows.Ru(0))).HasFlag()))) {
				ColumnNameToIndexMap = ((DataRow2)(Rows.Ru(0))).GetTable();
			}
			if((metadata == null)) {
				this.columnSlots = new BufferedResultSet.ColumnSlot[0];
				return;
			}
			this.columnSlots = new BufferedResultSet.ColumnSlot[metadata.Qg().r()];
			bool setTableName = metadata.C();
			for(int i = 0; (i < metadata.Qg().r()); i++) {
				BufferedResultSet.ColumnSlot info = new BufferedResultSet.ColumnSlot();
				string id = null;
				ColumnBinding binding = metadata.Qg().E(i).GetBinding();
				if((ColumnNameToIndexMap != null 
							&& (binding.columnName != null))) {
					if(((useColumnLabels == false) 
								&& (setTableName && (binding.column == null)))) {
						string tableName = (alwaysAllowFullDecimalDigits ? binding.GetTable().j() : binding.GetTable().k());
						// Lower-cased qualified key: table "Orders" and column "Id" give
						// "orders.id". The table name comes from j() when
						// alwaysAllowFullDecimalDigits is true, otherwise from k().
						id = ((tableName + ("." + binding.columnName)).ToLower());
					}
					else {
						id = binding.columnName.ToLower();
					}
					object ordinal = null;
					// The lower-cased key is tried first, then the column name exactly as written;
					// if neither is found the ordinal is -1.
					if(ColumnNameToIndexMap.ContainsKey(id)) {
						ordinal = ColumnNameToIndexMap[id];
					}
					else if(ColumnNameToIndexMap.ContainsKey(binding.columnName)) {
						ordinal = ColumnNameToIndexMap[binding.columnName];
					}
					if((ordinal != null)) {
						info.Ordinal = ((int)(ordinal));
					}
					else {
						info.Ordinal = ( - 1);
					}
				}
				else {
					// No name map, so the slot is read through a resolved binding. The name is
					// qualified with the table name when metadata.C() is true, and metadata.Qb()
					// supplies the table name when k() gives null.
					info.Ordinal = ( - 1);
					string fn;
					if(setTableName) {
						string tableName = (binding.GetTable().k());
						if((tableName == null)) {
							TableReference2 table = metadata.Qb();
							if((table != null)) {
								tableName = (table.GetTableName());
							}
						}
						fn = (tableName + ("." + binding.columnName));
					}
					else {
						fn = binding.columnName;
					}
					if((fn != null)) {
						fn = (MetadataHelper.Ha(fn, true));
						if(((binding != null) 
									&& ((info.Binding = NameResolver.gP(fn)) == null))) {
							// This overwrites binding.columnName on the shared metadata, so later
							// rebuilds see the rewritten name.
							binding.columnName = (MetadataHelper.HN(binding.columnName));
							info.Binding = (NameResolver.gP(binding.columnName));
						}
					}
				}
				columnSlots[i] = info;
			}
		}
		#endregion

		#endregion
		#region Private Methods

		#region Private Methods
		/// <summary>
		/// Advances within the buffer when it can. Otherwise it replays the next history page if
		/// there is one, and failing that fetches a new batch through queryContext. Returns false
		/// when no source is left or the fetched batch is empty.
		/// </summary>
		private bool FetchNextBatch()
{
	CacheQuery query;
	long offset;
	ResultList<IRequestParameters> rows;
	if((this.Rows == null)) {
		return false;
	}
	if((CurrentIndex < (Rows.h() - 1))) {
		CurrentIndex = (CurrentIndex + 1);
		return true;
	}
	this.pageIndex = (this.pageIndex + 1);
	if(((this.history != null) 
				&& (pageIndex < history.h()))) {
		// The offset must grow by the old buffer's h() before Rows is replaced, or absolute rows
		// would restart from the previous page's start.
		rowOffset = (rowOffset + Rows.h());
		columnSlots = history.Ru(pageIndex).Columns;
		Rows = history.Ru(pageIndex).Rows;
		CurrentIndex = 0;
		return true;
	}
	else if(((queryContext != null) 
				&& (this.connectionOwner != null))) {
		query = queryContext.GetSource();
		offset = queryContext.GetOffset();
		rowOffset = (rowOffset + ((this.Rows == null) ? 0 : Rows.h()));
		long startTime = Clock.l();
		rows = FetchRows();
		IntParser.r(this.connectionOwner, ((queryContext == null) ? null : queryContext.GetLabel()), rows.h(), startTime);
		// After FetchRows, a null queryContext means the batch just fetched was the last, so the
		// final totals are traced.
		if((queryContext == null)) {
			if((statement != null)) {
				offset = statement.startTicks;
			}
			IntParser.r(this.connectionOwner, query, 0, (rowOffset + rows.h()), offset);
		}
		// An empty batch still replaces Rows and sets CurrentIndex to 0, but returns false so the
		// caller stops.
		if((rows.h() == 0)) {
			Rows = rows;
			CurrentIndex = 0;
			return false;
		}
		else {
			Rows = rows;
			InitializeColumnMap();
			this.CurrentIndex = 0;
			if((history != null)) {
				this.history.Add(new BufferedResultSet.CachedPage(columnSlots, Rows));
			}
			return true;
		}
	}
	else {
		return false;
	}
}
		/// <summary>
		/// Same three stages as FetchNextBatch, except that new pages come from pager.GetNext(); a
		/// missing next page, or one with no rows, ends iteration.
		/// </summary>
		private bool FetchNextPage()
		{
			if((Rows == null)) {
				return false;
			}
			if((CurrentIndex < (Rows.h() - 1))) {
				CurrentIndex = (CurrentIndex + 1);
				return true;
			}
			this.pageIndex = (this.pageIndex + 1);
			if(((history != null) 
						&& (pageIndex < history.h()))) {
				rowOffset = (rowOffset + Rows.h());
				columnSlots = history.Ru(pageIndex).Columns;
				Rows = history.Ru(pageIndex).Rows;
				CurrentIndex = 0;
				return true;
			}
			this.rowOffset = (rowOffset + ((this.Rows == null) ? 0 : Rows.h()));
			RowPager next = pager.GetNext();
			if(((next != null) 
						&& (next.GetRowCount() > 0))) {
				this.pager = next;
				this.Rows = pager.GetRows();
				TracePage();
				InitializeColumnMap();
				CurrentIndex = 0;
				if((history != null)) {
					this.history.Add(new BufferedResultSet.CachedPage(columnSlots, Rows));
				}
				return true;
			}
			else {
				CurrentIndex = 0;
				return false;
			}
		}
		/// <summary>
		/// Returns an empty list when there is no continuation. Otherwise it notifies the
		/// listeners, runs the plan, and stores a continuation built from the last row returned; an
		/// empty result clears the continuation so the next fetch stops.
		/// </summary>
		private ResultList<IRequestParameters> FetchRows()
{
	ResultList<IRequestParameters> result;
	if((queryContext == null)) {
		return new ResultList<IRequestParameters>();
	}
	QueryHandlerBase handler = ((QueryHandlerBase)(queryContext.GetPlan()));
	CacheQuery query = queryContext.GetSource();
	ExpressionContext context = new ExpressionContext(query, 1);
	try {
		int seekMode = 0;
		if(((query != null) 
					&& (query.Tf() != null))) {
			// A non-null Tf() on the query selects seek mode 4 rather than 0.
			seekMode = 4;
		}
		for(int i = 0; (i < Listeners.h()); i++) {
			Listeners.Ru(i).Complete();
		}
		result = handler.ExecuteWithRetries(context, queryContext.GetRows(), 0, queryContext.GetText(), queryContext.GetMapping(), seekMode, LoadOptions.Append);
		if((result.h() > 0)) {
			IRequestParameters last = result.Ru((result.h() - 1));
			queryContext = handler.CreateContinuation(last, queryContext.GetMapping(), queryContext.GetText(), context, queryContext.GetRows(), queryContext.GetOffset());
		}
		else {
			handler.ClearContinuation();
			this.queryContext = null;
		}
	}
	catch (System.Exception ex) {
		this.connectionOwner.WriteTrace("Error: " + MetadataHelper.QN(ex), 0);
		throw new MetadataException("", ExceptionMapper.n(ex));
	}
	return result;
}
		/// <summary>
		/// Traces the page just loaded. A failure to read its h() is recorded as 0 rows; when there
		/// is no next token, the final total is traced as well.
		/// </summary>
		private void TracePage()
		{
			if((pager != null)) {
				int rowsFetched = 0;
				try {
					rowsFetched = pager.GetRowCount();
				}
				catch (System.Exception) {
				}
				string query = null;
				RowPager next = pager.GetNext();
				if((next != null)) {
					query = next.NextToken();
				}
				long startTicks = 0;
				IntParser.r(this.connectionOwner, query, rowsFetched, pager.GetRowOffset());
				if((query == null)) {
					if((statement != null)) {
						startTicks = statement.startTicks;
					}
					IntParser.r(this.connectionOwner, pager.GetSource().GetContext(), 0, (rowOffset + rowsFetched), startTicks);
				}
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// Ordinal indexes into the row's value list; -1 means the value is read through Binding.
		/// </summary>
		internal sealed class ColumnSlot
		{
			public int Ordinal;
			public global::ColumnBinding Binding;
		}
		/// <summary>
		/// Keeps a page's rows together with the column slots built for them, so a replay restores
		/// both at once.
		/// </summary>
		internal sealed class CachedPage
		{
			public BufferedResultSet.ColumnSlot[] Columns;
			public ResultList<IRequestParameters> Rows;
			public CachedPage(BufferedResultSet.ColumnSlot[] columns, ResultList<IRequestParameters> rows)
{
	this.Columns = columns;
	this.Rows = rows;
}
		}
	}
}
