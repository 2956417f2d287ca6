/*
 * Splits a statement's row batches into result segments and reads them through a shared row
 * cursor. ResultSegmentCursor walks each batch with one position, so rows marked "@isschema" start
 * a new segment and the data rows after them fill it; ResultSetBuilder turns each segment into a
 * MaterializedResultSet. ResultSetBase holds the cursor state (rowIndex -1 before the first row),
 * column binding and typed value reading, and subclasses supply rows from an IRecordSource or a
 * row list. PagedResultSet wraps one ResultSetBase, swaps a new row source in per page and keeps a
 * running row base so indexes read as global. ResultSetBuilder chains paging, filtering and
 * mapping wrappers around its current collection.
 */
using System;
using System.Collections;
using System.IO;

namespace QueryRewriting {
	/// <summary>
	/// Initialize must run first: CreateResultSet needs both batch and query set, and ReadFirstFlag
	/// and MoveNext both expect the position left by earlier reads, since every segment starts
	/// where the last read stopped.
	/// </summary>
	internal class ResultSegmentCursor : ParameterizedScriptBase, IBoolReader {
		public ResultSegmentCursor(ConnectionBase e, IStatement statement, ConnectionSource source) : base(e, null)
		{
			this.statement = statement;
			this.source = source;
		}

		/// <summary>
		/// The order matters. FetchBatch loads the first batch and sets position 0. ResolveQuery
		/// then runs before CreateResultSet because both result-set paths use the query's name.
		/// Only after that are the item definitions copied into base.d, and only when a result set
		/// was built.
		/// </summary>
		public void Initialize()
		{
			this.FetchBatch();
			this.query = ResultSegmentCursor.ResolveQuery(this.source);
			this.boe = this.CreateResultSet();
			if (this.boe != null) {
				base.d = this.boe.GetAllItems();
			}
		}

		/// <summary>
		/// Moves to the next segment. The current set is cleared, and FetchBatch replaces the batch
		/// only once position has reached its ra() bound. For example, with a batch of 5 rows and
		/// position 3, the same batch is kept and the new set is read from row 3. Returns false
		/// once FetchBatch finds no more rows from the statement.
		/// </summary>
		public bool ReadFirstFlag()
		{
			if (this.boe != null) {
				this.boe.ClearItems();
				this.boe = null;
				base.d = null;
			}
			this.FetchBatch();
			if (this.batch == null) {
				return false;
			}
			this.boe = this.CreateResultSet();
			base.d = this.boe.GetAllItems();
			return true;
		}

		/// <summary>
		/// True only while a current set exists and that set also implements IObjectReader.
		/// </summary>
		public bool ReadSecondFlag()
		{
			return this.boe != null && this.boe is IObjectReader;
		}

		public override bool MovePrevious()
		{
			return base.MovePrevious();
		}

		/// <summary>
		/// Returns true without touching the statement whenever boe.IsReadOnly() holds. Otherwise
		/// it pulls further batches from the statement and builds a data-only set from each
		/// non-empty one. It stops with false at a batch that opens with a schema row, leaving that
		/// batch at position 0 for ReadFirstFlag.
		/// </summary>
		public override bool MoveNext()
		{
			if (this.boe == null) {
				return false;
			}
			if (this.boe.IsReadOnly()) {
				return true;
			}
			// Unread rows left in the current batch start the next result set.
			if (this.batch != null && this.position < this.batch.ra()) {
				return false;
			}
			// Batches for which rows.ra() is not above 0 are passed over, and the loop asks the
			// statement again.
			while (this.statement.HasRows()) {
				ResultList<ResultRow> rows = this.statement.GetParameters();
				if (rows.ra() > 0) {
					// ResetBatch releases the old set before the first row is checked, so a
					// schema-row return leaves boe null and ReadSecondFlag then answers false.
					this.ResetBatch(rows);
					if (rows.LB(0).Br("@isschema") != null) {
						return false;
					}
					// Reuses the columns and query from the last CreateResultSet. ReadDataRows
					// consumes rows only up to the next schema row.
					this.boe = new ResultSetBuilder(this.bof, null).CreateFromParameters(this.columns, this.ReadDataRows(), this.query);
					if (this.boe.IsReadOnly()) {
						return true;
					}
				}
			}
			// The statement is exhausted, so the set is released; later calls then return false at
			// the first null check.
			if (this.boe != null) {
				this.boe.ClearItems();
				this.boe = null;
			}
			return false;
		}

		public override bool Seek(int i)
		{
			return base.Seek(i);
		}

		public override void Close()
		{
			base.Close();
		}

		/// <summary>
		/// The first call takes a batch unconditionally. Later calls keep a partly read batch so
		/// its remaining rows form the next segment. When the statement has no rows left, batch
		/// becomes null, which ReadFirstFlag reads as the end.
		/// </summary>
		private void FetchBatch()
		{
			if (this.batch == null) {
				this.batch = this.statement.GetParameters();
				this.position = 0;
				return;
			}
			if (this.position >= this.batch.ra()) {
				if (!this.statement.HasRows()) {
					this.batch = null;
					return;
				}
				this.batch = this.statement.GetParameters();
				this.position = 0;
			}
		}

		/// <summary>
		/// Consumes schema rows and then data rows from the current position. With no schema rows,
		/// the columns come from statement.GetReader(). With schema rows, the columns are built
		/// from them under the query's name, and the set is created from the source's command text.
		/// </summary>
		private IItemCollection CreateResultSet()
		{
			ResultList<ResultRow> schemaRows = this.ReadSchemaRows();
			ResultList<ResultRow> dataRows = this.ReadDataRows();
			ResultSetBuilder builder = new ResultSetBuilder(this.bof, null);
			if (schemaRows == null) {
				this.columns = this.statement.GetReader();
				// When columns.l() holds, the data rows are wrapped with no query node, so
				// ResultSetBase has null resultSpec and columnDefs and Setup is not called.
				if (this.columns.l()) {
					MaterializedResultSet materialized = new MaterializedResultSet(this.bof, null, dataRows);
					materialized.SetRowOffset(-1);
					return materialized;
				}
				return builder.CreateFromParameters(this.columns, dataRows, this.query);
			} else {
				ColumnInfo2[] array = ColumnResolver2.BuildColumns(this.bof, this.query.GetName(), schemaRows);
				this.columns = new ColumnList2(array);
				return builder.CreateQueryResult(this.source.q(), this.columns, dataRows, this.query);
			}
		}

		/// <summary>
		/// A failure from ClearItems is swallowed so it can't block the switch to the new batch;
		/// the finally block nulls boe in every case.
		/// </summary>
		private void ResetBatch(ResultList<ResultRow> rows)
		{
			this.batch = rows;
			this.position = 0;
			if (this.boe != null) {
				try {
					this.boe.ClearItems();
				}
				catch (Exception) {
				}
				finally {
					this.boe = null;
				}
			}
		}

		private ResultList<ResultRow> ReadSchemaRows()
		{
			ResultList<ResultRow> rows = null;
			while (this.position < this.batch.ra()) {
				ResultRow row = this.batch.LB(this.position);
				if (row.Br("@isschema") == null) {
					break;
				}
				if (rows == null) {
					rows = new ResultList<ResultRow>();
				}
				if (row.Br("@start") != null && rows.ra() > 0) {
					break;
				}
				rows.Add(row);
				this.position++;
			}
			return rows;
		}

		private ResultList<ResultRow> ReadDataRows()
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			while (this.position < this.batch.ra()) {
				ResultRow row = this.batch.LB(this.position);
				if (row.Br("@isschema") != null) {
					break;
				}
				rows.Add(row);
				this.position++;
			}
			return rows;
		}

		/// <summary>
		/// Tries SX(), then ST(), and then the "SpName" value from source.E() cast to SelectQuery.
		/// Any exception in that last lookup or cast falls back to a query started with
		/// StartBuilder("DUMMY").
		/// </summary>
		private static SelectQuery ResolveQuery(ConnectionSource source)
		{
			ICommandText commandText = source.q();
			if (commandText.SX() != null) {
				return commandText.SX().Tv();
			}
			if (commandText.ST() != null) {
				return commandText.ST().Tv();
			}
			SelectQuery result;
			try {
				result = (SelectQuery)source.E().Y("SpName");
			}
			catch (Exception) {
				result = SelectQuery.StartBuilder("DUMMY").S();
			}
			return result;
		}

		private IStatement statement;

		/// <summary>
		/// Current batch from GetParameters; becomes null after FetchBatch finds the statement has
		/// no rows left.
		/// </summary>
		private ResultList<ResultRow> batch;

		private ConnectionSource source;

		/// <summary>
		/// Columns of the last segment built by CreateResultSet; MoveNext reuses them for batches
		/// that carry only data rows.
		/// </summary>
		private ColumnList2 columns;

		private SelectQuery query;

		/// <summary>
		/// Index of the next unread row in batch; stays -1 until the first FetchBatch sets it to 0.
		/// </summary>
		private int position = -1;
	}

	/// <summary>
	/// Subclasses supply RowCount and ReadRawValue for the current rowIndex. ReadValue indexes
	/// base.d, so columns must be bound through Setup or BindColumns before any value is read.
	/// </summary>
	internal abstract class ResultSetBase : ParameterizedScriptBase {
		public abstract override int RowCount();

		internal abstract void SetSource(object obj);

		protected internal abstract object ReadRawValue(int i);

		/// <summary>
		/// A null query leaves resultSpec and columnDefs null, and BindColumns then binds zero
		/// columns.
		/// </summary>
		protected internal ResultSetBase(ConnectionBase e, QueryNode query) : base(e, null)
		{
			this.sourceQuery = query;
			if (this.sourceQuery != null) {
				this.resultSpec = this.sourceQuery.Tv();
				this.columnDefs = this.sourceQuery.Th();
			} else {
				this.resultSpec = null;
				this.columnDefs = null;
			}
			this.rowOffset = -1;
			this.rowIndex = -1;
			this.cachedRowIndex = -1;
			this.cachedColumn = -1;
			this.columnNames = null;
		}

		/// <summary>
		/// A MappedValueReader is created only when none was set, so a reader given through
		/// SetValueReader takes precedence. BindColumns needs valueReader to be non-null.
		/// </summary>
		public virtual void Setup(PropertyDictionary<string, ColumnList2> tables)
		{
			if (this.valueReader == null) {
				this.valueReader = new MappedValueReader(this.bof, this.sourceQuery, tables, this.bof.PQ((OptionKey)66, false));
			}
			this.BindColumns(this.columnDefs);
			this.X();
		}

		public void SetCacheEnabled(bool b)
		{
			this.cacheEnabled = b;
		}

		public void SetRowOffset(int i)
		{
			this.rowOffset = i;
		}

		public void SetValueReader(IValueReader reader)
		{
			this.valueReader = reader;
		}

		/// <summary>
		/// Column names are built once, on the first record. When present, ReadValue reads named
		/// columns from this record instead of calling ReadRawValue.
		/// </summary>
		public void SetCurrentRecord(ResultRow row)
		{
			this.currentRecord = row;
			if (this.columnNames == null) {
				this.BuildColumnNames();
			}
		}

		/// <summary>
		/// The base version returns null; PagedResultSet stores whatever a subclass returns here as
		/// a page's buffered state.
		/// </summary>
		public virtual object SaveState()
		{
			return null;
		}

		/// <summary>
		/// The base version ignores obj and only rewinds: rowIndex goes to -1 and the joined-value
		/// cache is dropped, so the next MoveNext lands on row 0.
		/// </summary>
		public virtual void RestoreState(object obj)
		{
			this.rowIndex = -1;
			this.openStream = null;
			this.cachedRowIndex = -1;
			this.cachedColumn = -1;
			this.cachedValues = null;
		}

		public override bool MovePrevious()
		{
			if (this.rowIndex > 0) {
				this.rowIndex--;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Advances only while rowIndex &lt; RowCount() - 1. For example, with RowCount 3, rowIndex
		/// moves -1→0→1→2 returning true each time, then returns false and stays at 2.
		/// </summary>
		public override bool MoveNext()
		{
			int w_int = this.RowCount();
			if (bog != null) {
				bog.Log(6, LogCategory.SqlResultSet, "QueryRS.Cursor: {0} of {1}", new object[]
				{
					this.rowIndex + 1,
					w_int
				});
			}
			if (this.rowIndex < w_int - 1) {
				this.rowIndex++;
				return true;
			}
			return false;
		}

		/// <summary>
		/// -1 is accepted as before-first, and 0 to RowCount()-1 are valid positions; anything else
		/// throws. With RowCount 0, only -1 passes.
		/// </summary>
		public override bool Seek(int indx)
		{
			int w_int = this.RowCount();
			if (indx < -1 || indx >= w_int) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Index out of range: The index must be between 1 and {0}.", new object[]
				{
					0,
					w_int
				});
			}
			this.rowIndex = indx;
			return true;
		}

		public override void Close()
		{
			this.sourceQuery = null;
			this.resultSpec = null;
			this.columnDefs = null;
			this.rowOffset = -1;
			this.rowIndex = -1;
			this.currentRecord = null;
			this.valueReader = null;
			this.ReleaseStream();
			base.Close();
		}

		/// <summary>
		/// Passing -99 tells ReadValue to take the target type code from column.m().
		/// </summary>
		public override object GetValue(int i)
		{
			return this.ReadValue(i, -99, -1);
		}

		public override object GetValueAs(int i, int j)
		{
			return this.ReadValue(i, j, -1);
		}

		public override int GetRowOffset()
		{
			return this.rowOffset;
		}

		public override int GetRowIndex()
		{
			return this.rowIndex;
		}

		/// <summary>
		/// A name is set only for columns where StringUtil2.CZ(descriptor.F) is false; the other
		/// entries stay null and those columns fall through to ReadRawValue.
		/// </summary>
		private void BuildColumnNames()
		{
			int w_int = this.columnDefs.l();
			this.columnNames = new string[w_int];
			for (int i = 0; i < this.columnDefs.l(); i++) {
				ColumnDescriptor descriptor = this.columnDefs.t(i).q();
				if (!StringUtil2.CZ(descriptor.F)) {
					this.columnNames[i] = descriptor.N().J();
				}
			}
		}

		/// <summary>
		/// Each output expression is resolved through valueReader.PC, and an unresolved one throws
		/// with the expression's text. The alias is the expression's own query alias, then the
		/// source query's, then the column's Y() text, and it is null when that text fails CZ. Each
		/// expression then gets a fresh descriptor from BuildDescriptor.
		/// </summary>
		public void BindColumns(ExpressionList<Expression2> outputColumns)
		{
			int w_int = ((outputColumns == null) ? 0 : outputColumns.l());
			base.d = new ColumnInfo2[w_int];
			for (int i = 0; i < w_int; i++) {
				Expression2 expression = outputColumns.t(i);
				ColumnInfo2 column = this.valueReader.PC(this.resultSpec, expression);
				if (column == null) {
					throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "The column '{0}' was not found.", new object[]
					{
						expression.A() ? expression.t() : expression.F()
					});
				}
				string w_string = column.Y();
				if (StringUtil2.CZ(w_string)) {
					w_string = null;
				}
				string w_string2;
				if (StringUtil2.CZ(w_string)) {
					w_string2 = null;
				} else {
					SelectQuery query = expression.TB();
					if (query == null) {
						query = this.sourceQuery.Tv();
					}
					w_string2 = ((query == null) ? w_string : query.GetAlias());
				}
				base.d[i] = ColumnInfo3.FromDescriptor(i, w_string, w_string2, column.J(), expression.t(), column);
				expression.t(this.BuildDescriptor(expression, base.d[i]));
			}
		}

		/// <summary>
		/// Starts descriptor.e from N().J(), and later rules override it in order, so the last
		/// match wins. First comes the "internalcolumnname" text under option 182 when TypeMapper.E
		/// rejects the table name. Next, any expression that isn't a ColumnReference gets its
		/// lower-cased text. Last, under option 143, an expression for which A() holds gets that
		/// same text.
		/// </summary>
		private ColumnDescriptor BuildDescriptor(Expression2 expression, ColumnInfo2 column)
		{
			ColumnDescriptor descriptor = new ColumnDescriptor(column);
			descriptor.e = descriptor.N().J();
			string w_string = expression.t();
			if (StringUtil2.CZ(descriptor.e)) {
				descriptor.e = "";
			}
			if (StringUtil2.CZ(w_string)) {
				w_string = "";
			}
			// Lower-cased once here, so both overrides below use the lower-cased text.
			w_string = w_string.ToLower();
			string w_string2 = descriptor.N().ResolveText("extension");
			if (!StringUtil2.CZ(w_string2)) {
				descriptor.F = w_string2;
			}
			string w_string3 = descriptor.N().Y();
			if (StringUtil2.CZ(w_string3) && this.resultSpec != null) {
				w_string3 = this.resultSpec.GetName();
			}
			if (this.bof != null && !StringUtil2.CZ(w_string3) && this.bof.PQ((OptionKey)182, false)) {
				if (!TypeMapper.E(w_string3)) {
					string w_string4 = column.ResolveText("internalcolumnname");
					if (!StringUtil2.CZ(w_string4)) {
						descriptor.e = w_string4;
					}
				}
			}
			if (!(expression is ColumnReference)) {
				descriptor.e = w_string;
			}
			if (this.bof.PQ((OptionKey)143, false) && this.resultSpec != null && !TypeMapper.E(this.resultSpec.GetName()) && expression.A()) {
				descriptor.e = w_string;
			}
			return descriptor;
		}

		/// <summary>
		/// Throws until MoveNext or Seek has moved off -1. A name lookup on currentRecord returns
		/// the value with no conversion at all. Otherwise the raw value goes through base.w[i].ni
		/// with target type j and scale k, where k comes from column.U() for type 7 when the caller
		/// passed -1.
		/// </summary>
		private object ReadValue(int i, int j, int k)
		{
			if (this.rowIndex == -1) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "You must iterate through the result set and check for the next row before reading from it.", new object[0]);
			}
			ColumnInfo2 column = base.d[i];
			if (j == -99) {
				j = column.m();
			}
			int w_int = column.m();
			if (w_int == 7 && k == -1) {
				k = column.U();
			}
			object obj;
			if (this.columnNames != null) {
				string w_string = this.columnNames[i];
				if (!StringUtil2.CZ(w_string)) {
					return this.currentRecord.Br(w_string);
				}
			}
			obj = this.ReadRawValue(i);
			// When both j and m() are 1, X() is 3 and the raw value is a string, the value is
			// produced by the join builder instead of being converted.
			if (j == 1 && column.m() == 1 && column.X() == 3) {
				IJoinBuilder joinBuilder = this.GetJoinBuilder();
				if (joinBuilder != null && obj is string) {
					return this.ReadJoinedValue(joinBuilder, column, i, (string)obj);
				}
			}
			try {
				// For IsUnsigned columns, the target type becomes TypeMapper.D(column.m()) when j
				// is the column's own type or matches that type in TypeCodeTable.
				bool w_bool = StringUtil2.uD(column.ResolveText("IsUnsigned"), false);
				if (w_bool) {
					int w_int2 = global::TypeMapper.D(column.m());
					if (j == column.m() || TypeCodeTable.MatchesTypeCode(j, w_int2)) {
						j = w_int2;
					}
				}
				obj = base.w[i].ni(obj, j, k);
			}
			catch (Exception ex) {
				TextBuilder textBuilder = new TextBuilder();
				// When M is set, the failing value and the original exception text are left out of
				// the message.
				if (this.M) {
					textBuilder.Md("Error obtaining value for column '" + column.J() + "'. ");
				} else {
					textBuilder.Md(string.Concat(new object[]
					{
						"Error obtaining value '",
						obj,
						"' for column '",
						column.J(),
						"'. "
					}));
				}
				textBuilder.Md(string.Concat(new string[]
				{
					"Failed to convert  to datatype: '",
					TypeMapper.J(j),
					"'. The original datatype of the column is: '",
					TypeMapper.J(column.m()),
					"'."
				}));
				if (!this.M) {
					textBuilder.Md(" Original Exception: " + StringUtil2.xq(ex));
				}
				// When base.b(j) holds, a failed conversion is logged and the value reads as null;
				// otherwise it throws, wrapping the original exception only when M is false.
				if (base.b(j)) {
					if (bog != null) {
						bog.Log(0, LogCategory.SqlTranscript, textBuilder.ToString(), new object[0]);
					}
					obj = null;
				} else {
					if (this.M) {
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, textBuilder.ToString(), new object[0]);
					}
					throw SqlExceptionFactory.WrapException((ErrorCode)12, ex, textBuilder.ToString(), new object[0]);
				}
			}
			return obj;
		}

		/// <summary>
		/// Caches per row: cachedValues is recreated whenever the row index changes. Each slot
		/// holds a byte array, or DBNull.Value for a null result, and a null slot means the column
		/// hasn't been read on this row yet. The stream is drained in 1024-byte blocks into one
		/// array and then closed.
		/// </summary>
		private object ReadJoinedValue(IJoinBuilder joinBuilder, ColumnInfo2 column, int i, string s)
		{
			object result = null;
			if (this.cachedValues != null && this.cachedRowIndex == this.GetRowIndex()) {
				result = this.cachedValues[i];
				if (result is byte[]) {
					return result;
				}
				if (result == System.DBNull.Value) {
					return null;
				}
			} else {
				this.cachedValues = new object[this.ColumnCount()];
			}
			ResultRow row = RowFactory.CreateRow();
			row.sf("Value", s);
			// BuildJoin runs only when bof is a Connection; any other type caches DBNull.Value for
			// the column.
			if (this.bof is Connection) {
				result = joinBuilder.BuildJoin((Connection)this.bof, column, row);
			}
			this.cachedRowIndex = this.GetRowIndex();
			this.cachedColumn = i;
			if (result != null) {
				MemoryStream memoryStream = new MemoryStream();
				StreamAdapter stream = (StreamAdapter)result;
				byte[] array = new byte[1024];
				for (; ; ) {
					int w_int = stream.ReadBlock(array, 0, 1024);
					if (w_int <= 0) {
						break;
					}
					memoryStream.Write(array, 0, w_int);
				}
				stream.CloseStream();
				result = memoryStream.ToArray();
			}
			this.cachedValues[i] = ((result == null) ? System.DBNull.Value : result);
			return result;
		}

		/// <summary>
		/// A close failure is swallowed, openStream is cleared in finally, and the joined-value
		/// cache is reset either way.
		/// </summary>
		private void ReleaseStream()
		{
			if (this.openStream != null) {
				try {
					this.openStream.CloseStream();
				}
				catch (Exception) {
				}
				finally {
					this.openStream = null;
				}
			}
			this.cachedRowIndex = -1;
			this.cachedColumn = -1;
			this.cachedValues = null;
		}

		/// <summary>
		/// Lazily creates an instance of the Type stored under option 20 through its parameterless
		/// constructor. When the option yields null, the field stays null and the next call tries
		/// again.
		/// </summary>
		private IJoinBuilder GetJoinBuilder()
		{
			if (this.joinBuilder == null) {
				object w_object = this.bof.ra((OptionKey)20);
				if (w_object != null) {
					this.joinBuilder = (IJoinBuilder)Activator.CreateInstance((Type)w_object);
				}
			}
			return this.joinBuilder;
		}

		protected internal QueryNode sourceQuery;

		protected internal SelectQuery resultSpec;

		protected internal ExpressionList<Expression2> columnDefs;

		/// <summary>
		/// Null until SetCurrentRecord; then holds one entry per column of columnDefs.
		/// </summary>
		protected internal string[] columnNames;

		protected internal IValueReader valueReader;

		protected internal int rowIndex;

		/// <summary>
		/// When true, DelegatedResultSet.SetSource leaves the old source un-reset; SetPageSize on
		/// PagedResultSet turns it on.
		/// </summary>
		protected internal bool cacheEnabled;

		private int rowOffset;

		private IJoinBuilder joinBuilder;

		private StreamAdapter openStream;

		/// <summary>
		/// Row whose joined values sit in cachedValues; -1 when nothing is cached.
		/// </summary>
		private int cachedRowIndex;

		private int cachedColumn;

		private object[] cachedValues;

		private ResultRow currentRecord;
	}

	/// <summary>
	/// RowCount comes from GetMaxIndex, and a null source counts as zero rows, so MoveNext then
	/// always returns false.
	/// </summary>
	internal class DelegatedResultSet : ResultSetBase {
		public DelegatedResultSet(ConnectionBase e, QueryNode query, IRecordSource records) : base(e, query)
		{
			this.records = records;
		}

		public override void Setup(PropertyDictionary<string, ColumnList2> tables)
		{
			base.Setup(tables);
		}

		public override int RowCount()
		{
			if (this.records != null) {
				return this.records.GetMaxIndex();
			}
			return 0;
		}

		protected internal override object ReadRawValue(int i)
		{
			if (this.records != null) {
				return this.records.GetValueAt(this.rowIndex, i);
			}
			return null;
		}

		/// <summary>
		/// The old source is reset only while cacheEnabled is false. The set then rewinds through
		/// RestoreState and Seek(-1), which succeeds for any row count.
		/// </summary>
		internal override void SetSource(object obj)
		{
			if (this.records != null && !base.cacheEnabled) {
				this.records.Reset();
			}
			this.records = (IRecordSource)obj;
			base.RestoreState(null);
			base.Seek(-1);
		}

		private IRecordSource records;
	}

	/// <summary>
	/// Exposes a series of pages as one cursor. boe is the wrapped ResultSetBase, whose source is
	/// swapped for each page, and rowBase counts the rows on earlier pages. For example, with pages
	/// of 10 and 7 rows, on local row 3 of page two rowBase is 10 and GetRowIndex returns 13.
	/// </summary>
	internal class PagedResultSet : ParameterizedScriptBase {
		public PagedResultSet(ConnectionBase e, IStatement statement, ResultSetBase resultSet) : base(e, resultSet)
		{
			this.statement = statement;
			this.pageIndex = 0;
			this.rowBase = 0;
			this.sinks = new ResultList<IMessageSink>();
		}

		/// <summary>
		/// A positive size turns buffering on: caching is enabled on the wrapped set and its
		/// first-page state is stored at slot 0 for Seek(-1). Zero or less leaves pageBuffer null,
		/// so paging only moves forward.
		/// </summary>
		public void SetPageSize(int pageSize)
		{
			if (pageSize > 0) {
				((ResultSetBase)this.boe).SetCacheEnabled(true);
				this.pageBuffer = new PagedResultSet.PageBuffer(pageSize);
				this.pageBuffer.Add(((ResultSetBase)this.boe).SaveState());
			}
		}

		/// <summary>
		/// When boe.IsReadOnly() is false, moves on by loading the next page.
		/// </summary>
		public override bool MoveNext()
		{
			if (this.boe.IsReadOnly()) {
				return true;
			}
			return this.LoadNextPage();
		}

		/// <summary>
		/// For -1, the buffered first page is restored when one exists; past page 0 with no buffer
		/// the method returns false; otherwise it rewinds boe. Other indexes are global: below
		/// rowBase they throw, and the rest are made local, so rowBase 20 with indx 25 gives local
		/// index 5.
		/// </summary>
		public override bool Seek(int indx)
		{
			if (indx == -1) {
				if (this.pageBuffer != null && this.pageBuffer.Count() > 0) {
					return this.LoadBufferedPage();
				}
				if (this.pageIndex > 0) {
					return false;
				}
				this.rowBase = 0;
				return this.boe.ContainsIndex(-1);
			} else {
				if (indx < this.rowBase) {
					throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Index out of range: The index must be between {0} and {1}.", new object[]
					{
						this.rowBase,
						this.rowBase + ((ParameterizedScriptBase)this.boe).RowCount() - 1
					});
				}
				int startAt = indx - this.rowBase;
				return this.boe.ContainsIndex(startAt);
			}
		}

		/// <summary>
		/// Each sink is added only once; FetchNext calls Receive on every tracked sink before
		/// fetching each page.
		/// </summary>
		public override void TrackHandle(IMessageSink sink)
		{
			if (sink != null && !this.sinks.Contains(sink)) {
				this.sinks.Add(sink);
			}
		}

		/// <summary>
		/// Runs only while base.D is false. A failure from statement.Execute is logged as a warning
		/// rather than thrown, so base.Close still runs.
		/// </summary>
		public override void Close()
		{
			if (!base.D) {
				if (this.pageBuffer != null) {
					this.pageBuffer.Clear();
				}
				this.sinks.Clear();
				this.pageIndex = 0;
				this.rowBase = 0;
				if (this.statement != null) {
					try {
						this.statement.Execute();
					}
					catch (Exception ex) {
						bog.Log(1, LogCategory.ExecPage.ChainValue("Warning"), StringUtil2.xq(ex), new object[0]);
					}
				}
				base.Close();
			}
		}

		public override int ColumnCount()
		{
			return this.boe.GetItemCount();
		}

		public override ColumnInfo2[] GetColumnDefs()
		{
			return this.boe.GetAllItems();
		}

		/// <summary>
		/// Global index: rows on earlier pages plus the position inside the current page.
		/// </summary>
		public override int GetRowIndex()
		{
			return this.rowBase + ((ResultSetBase)this.boe).GetRowIndex();
		}

		/// <summary>
		/// Bounds are checked against TotalRowCount, which is the current page's RowCount; the
		/// result of ContainsIndex is not used.
		/// </summary>
		public override bool TrySeek(int i)
		{
			if (i >= -1 && i < this.TotalRowCount()) {
				this.boe.ContainsIndex(i);
				return true;
			}
			return false;
		}

		public override int TotalRowCount()
		{
			return ((ResultSetBase)this.boe).RowCount();
		}

		public override void SetBufferSize(int index)
		{
			if (this.pageBuffer != null) {
				this.pageBuffer.SetPageSize(index);
			}
		}

		public override int GetBufferSize()
		{
			if (this.pageBuffer != null) {
				return this.pageBuffer.GetPageSize();
			}
			return 0;
		}

		/// <summary>
		/// Possible only while readPosition is still 0, meaning Trim hasn't moved past slot 0.
		/// Restores page 0's state and resets both counters.
		/// </summary>
		public override bool LoadBufferedPage()
		{
			if (this.pageBuffer != null && this.pageBuffer.GetReadPosition() == 0) {
				object obj = this.pageBuffer.GetItem(0);
				((ResultSetBase)this.boe).RestoreState(obj);
				this.pageIndex = 0;
				this.rowBase = 0;
				return true;
			}
			return false;
		}

		public override bool MoveNextPage()
		{
			return this.LoadNextPage();
		}

		public override bool SupportsPaging()
		{
			return true;
		}

		public IStatement GetRowSource()
		{
			return this.statement;
		}

		/// <summary>
		/// pageIndex is increased first. Past the buffered pages, a new source is fetched; a page
		/// with no first row recurses, so empty pages are skipped until one has rows or FetchNext
		/// gives null. Within the buffer, the saved state is restored instead.
		/// </summary>
		private bool LoadNextPage()
		{
			this.pageIndex++;
			ResultSetBase current = (ResultSetBase)this.boe;
			if (this.pageBuffer == null || this.pageIndex >= this.pageBuffer.Count()) {
				object obj = this.FetchNext();
				if (obj == null) {
					return false;
				}
				// Added before SetSource because RowCount must still read the outgoing page.
				this.rowBase += current.RowCount();
				current.SetSource(obj);
				if (current.MoveNext()) {
					if (this.pageBuffer != null) {
						// Stored after MoveNext succeeds, so only pages with at least one row
						// enter the buffer.
						this.pageBuffer.Add(((ResultSetBase)this.boe).SaveState());
					}
					return true;
				}
				return this.LoadNextPage();
			} else {
				object cacheObject = this.pageBuffer.GetItem(this.pageIndex);
				this.rowBase += current.RowCount();
				current.RestoreState(cacheObject);
				return this.boe.IsReadOnly();
			}
		}

		/// <summary>
		/// Null means no more pages, either because there is no statement or because HasRows is
		/// false. Prepared statements supply the page through Prepare, others through
		/// GetParameters. Any exception is logged and rethrown through ExceptionConverter.
		/// </summary>
		private object FetchNext()
		{
			if (this.statement == null) {
				return null;
			}
			object result;
			try {
				if (!this.statement.HasRows()) {
					result = null;
				} else {
					for (int i = 0; i < this.sinks.ra(); i++) {
						IMessageSink sink = this.sinks.LB(i);
						sink.Receive(this);
					}
					if (this.statement is IPreparedStatement) {
						result = ((IPreparedStatement)this.statement).Prepare();
					} else {
						result = this.statement.GetParameters();
					}
				}
			}
			catch (Exception ex) {
				if (bog != null) {
					bog.Log(0, LogCategory.SqlResultSet, ex);
				}
				throw ExceptionConverter.ConvertToBase(ex);
			}
			return result;
		}

		private IStatement statement;

		private ResultList<IMessageSink> sinks;

		/// <summary>
		/// Zero-based count of pages moved past; also the slot used for buffered states.
		/// </summary>
		private int pageIndex;

		private int rowBase;

		private PagedResultSet.PageBuffer pageBuffer;

		/// <summary>
		/// Every added state stays in pages, and pageSize limits how many lie at or after
		/// readPosition; Trim advances readPosition rather than removing entries. For example, with
		/// pageSize 2, after 5 adds readPosition is 3.
		/// </summary>
		internal sealed class PageBuffer {
			public PageBuffer(int pageSize)
			{
				this.pageSize = pageSize;
				this.pages = new ResultList<object>();
				this.readPosition = 0;
			}

			public int GetReadPosition()
			{
				return this.readPosition;
			}

			/// <summary>
			/// Re-trims at once. Shrinking the size can move readPosition forward, but growing it
			/// never moves readPosition back.
			/// </summary>
			public void SetPageSize(int offset)
			{
				this.pageSize = offset;
				this.Trim();
			}

			public int GetPageSize()
			{
				return this.pageSize;
			}

			public void Add(object obj)
			{
				this.pages.Add(obj);
				this.Trim();
			}

			/// <summary>
			/// Indexes are absolute, so slots before readPosition are still returned.
			/// </summary>
			public object GetItem(int pageIndex)
			{
				return this.pages.LB(pageIndex);
			}

			public int Count()
			{
				return this.pages.ra();
			}

			private void Trim()
			{
				if (this.pageSize <= 0) {
					return;
				}
				for (int i = this.readPosition; i < this.Count() - this.pageSize; i++) {
					this.readPosition++;
				}
			}

			public void Clear()
			{
				this.pages.Clear();
				this.readPosition = 0;
			}

			private ResultList<object> pages;

			private int pageSize;

			private int readPosition;
		}
	}

	/// <summary>
	/// Each Create or Apply call replaces current, so calls chain and GetResult returns the
	/// outermost wrapper. The Apply methods throw when nothing has been created yet.
	/// </summary>
	internal class ResultSetBuilder {
		public ResultSetBuilder(ConnectionBase e, IItemCollection items)
		{
			this.connection = e;
			this.current = items;
		}

		/// <summary>
		/// Only a ResultSetBase can be paged; maxRows becomes the buffer size, and 0 or less
		/// disables buffering.
		/// </summary>
		public ResultSetBuilder ApplyPaging(IStatement q, int maxRows)
		{
			if (this.current == null) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Result set is not ready.", new object[0]);
			}
			if (!(this.current is ResultSetBase)) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "The paging is not supported for this type of ResultSet.", new object[0]);
			}
			PagedResultSet paged = new PagedResultSet(this.connection, q, (ResultSetBase)this.current);
			paged.SetPageSize(maxRows);
			this.current = paged;
			return this;
		}

		/// <summary>
		/// Resolves the current set's columns, with case preservation set by b, and wraps them in a
		/// FilteredResultSet; ApplyWrapper does the same with a MappedDataReader.
		/// </summary>
		public ResultSetBuilder ApplyFilter(FormulaFactory factory, QueryNode query, bool b)
		{
			if (this.current == null) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Result set is not ready.", new object[0]);
			}
			ColumnResolver2 resolver = new ColumnResolver2(this.current.GetAllItems());
			resolver.SetPreserveCase(b);
			FilteredResultSet filtered = new FilteredResultSet(this.connection, query, this.current);
			filtered.SetColumnMapping(factory);
			filtered.SetDataSource(resolver);
			filtered.SetUseSourceName(b);
			filtered.Initialize();
			this.current = filtered;
			return this;
		}

		public ResultSetBuilder ApplyWrapper(FormulaFactory factory, QueryNode query, bool b)
		{
			if (this.current == null) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Result set is not ready.", new object[0]);
			}
			ColumnResolver2 resolver = new ColumnResolver2(this.current.GetAllItems());
			resolver.SetPreserveCase(b);
			MappedDataReader mapped = new MappedDataReader(this.connection, query, this.current);
			mapped.SetColumnMapping(factory);
			mapped.SetDataSource(resolver);
			mapped.SetUseSourceName(b);
			mapped.Initialize();
			this.current = mapped;
			return this;
		}

		/// <summary>
		/// Uses the given reader as the data source in place of a ColumnResolver2 built from the
		/// current items.
		/// </summary>
		public ResultSetBuilder ApplyFilterWithReader(FormulaFactory factory, IValueReader reader, QueryNode query, bool b)
		{
			if (this.current == null) {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Result set is not ready.", new object[0]);
			}
			FilteredResultSet filtered = new FilteredResultSet(this.connection, query, this.current);
			filtered.SetColumnMapping(factory);
			filtered.SetDataSource(reader);
			filtered.SetUseSourceName(b);
			filtered.Initialize();
			this.current = filtered;
			return this;
		}

		public ResultSetBuilder CreateEmptyResult()
		{
			SimpleResultSet simple = new SimpleResultSet(this.connection, -2);
			simple.N();
			this.current = simple;
			return this;
		}

		public ResultSetBuilder CreateSizedResult(int rows)
		{
			SimpleResultSet simple = new SimpleResultSet(this.connection, rows);
			simple.N();
			this.current = simple;
			return this;
		}

		public ResultSetBuilder CreateFromColumns(ColumnInfo2[] columns, ColumnList<RowValues> values)
		{
			SimpleResultSet simple = new SimpleResultSet(this.connection, columns, values);
			simple.N();
			this.current = simple;
			return this;
		}

		/// <summary>
		/// Wraps a single RowValues in a one-row list.
		/// </summary>
		public ResultSetBuilder CreateFromSingleParameter(ColumnInfo2[] columns, RowValues values)
		{
			ColumnList<RowValues> rows = new ColumnList<RowValues>();
			rows.Add(values);
			SimpleResultSet simple = new SimpleResultSet(this.connection, columns, rows);
			simple.N();
			this.current = simple;
			return this;
		}

		/// <summary>
		/// The ColumnRouter is set before Setup, so Setup keeps it and needs no tables, hence the
		/// null.
		/// </summary>
		public IItemCollection CreateQueryResult(ICommandText commandText, ColumnList2 q, ResultList<ResultRow> nodes, SelectQuery expName)
		{
			QueryNode query = commandText.c();
			QueryNode node = ColumnResolver2.BuildSchema(q.ToArray(), expName, false, query);
			MaterializedResultSet materialized = new MaterializedResultSet(this.connection, node, nodes);
			materialized.SetValueReader(new ColumnRouter(node.Th(), q.ToArray()));
			materialized.Setup(null);
			return materialized;
		}

		/// <summary>
		/// Columns are registered under the lower-cased query name, so a query named "Orders" is
		/// stored under "orders"; the same dictionary then goes to Setup.
		/// </summary>
		public IItemCollection CreateFromParameters(ColumnList2 q, ResultList<ResultRow> nodes, SelectQuery expName)
		{
			PropertyDictionary<string, ColumnList2> tables = new PropertyDictionary<string, ColumnList2>();
			tables.W(expName.GetName().ToLower(), q);
			ColumnSetNode node = ColumnResolver2.CreateTableSchema(q, expName.GetName(), false).l();
			IValueReader reader = new MappedValueReader(this.connection, node, tables, false);
			MaterializedResultSet materialized = new MaterializedResultSet(this.connection, node, nodes);
			materialized.SetValueReader(reader);
			materialized.Setup(tables);
			return materialized;
		}

		public IItemCollection GetResult()
		{
			return this.current;
		}

		private ConnectionBase connection;

		private IItemCollection current;
	}

	/// <summary>
	/// Per column, a ColumnInfo tells ReadRawValue where to read. An Ordinal of 0 or more is a
	/// position in xP(). Any negative Ordinal reads through ColumnKey from U(), unless xd() holds
	/// for the row.
	/// </summary>
	internal class MaterializedResultSet : ResultSetBase {
		public MaterializedResultSet(ConnectionBase e, QueryNode query, ResultList<ResultRow> rows) : base(e, query)
		{
			this.rows = rows;
			this.useLabels = false;
			this.useSchemaPrefix = true;
			this.useColumnPrefix = false;
		}

		public override void Setup(PropertyDictionary<string, ColumnList2> tables)
		{
			base.Setup(tables);
			this.BuildColumnInfos();
		}

		/// <summary>
		/// Column infos are rebuilt because the ordinal map depends on the new first row; the set
		/// then rewinds to before-first.
		/// </summary>
		internal override void SetSource(object obj)
		{
			this.rows = (ResultList<ResultRow>)obj;
			this.columnInfos = null;
			this.BuildColumnInfos();
			base.RestoreState(null);
			this.Seek(-1);
		}

		public void SetNullValue(object value)
		{
			this.nullValue = value;
		}

		public void SetUseColumnPrefix(bool b)
		{
			this.useColumnPrefix = b;
		}

		public void SetUseLabels(bool b)
		{
			this.useLabels = b;
		}

		public void SetUseSchemaPrefix(bool b)
		{
			this.useSchemaPrefix = b;
		}

		public override int RowCount()
		{
			if (this.rows == null) {
				return 0;
			}
			return this.rows.ra();
		}

		/// <summary>
		/// Stores references to the current list and array; rowIndex is not part of the saved
		/// state.
		/// </summary>
		public override object SaveState()
		{
			MaterializedResultSet.SavedState state = new MaterializedResultSet.SavedState();
			state.ColumnInfos = this.columnInfos;
			state.Rows = this.rows;
			return state;
		}

		public override void RestoreState(object obj)
		{
			MaterializedResultSet.SavedState state = (MaterializedResultSet.SavedState)obj;
			this.columnInfos = state.ColumnInfos;
			this.rows = state.Rows;
			base.RestoreState(obj);
		}

		public override bool MovePrevious()
		{
			if (this.rows == null) {
				return false;
			}
			return base.MovePrevious();
		}

		public override bool MoveNext()
		{
			if (this.rows == null) {
				return false;
			}
			return base.MoveNext();
		}

		/// <summary>
		/// Runs only while base.D is false.
		/// </summary>
		public override void Close()
		{
			if (!base.D) {
				this.columnInfos = null;
				this.rows = null;
				base.Close();
			}
		}

		/// <summary>
		/// The positional read returns null when values has no entry at ordinal. The nullValue
		/// check compares references, so only that exact instance maps to null, not an equal
		/// string.
		/// </summary>
		protected internal override object ReadRawValue(int i)
		{
			MaterializedResultSet.ColumnInfo info = this.columnInfos[i];
			int ordinal = info.Ordinal;
			string value = null;
			ResultRow row = this.rows.LB(this.rowIndex);
			if (row == null) {
				return null;
			}
			if (ordinal > -1) {
				ArrayList values = ((RowResult)row).xP();
				if (values.Count > ordinal) {
					value = (string)values[ordinal];
				}
			} else if (!row.xd()) {
				value = ((RowResult)row).U().sy(info.ColumnKey, true);
			}
			if (this.nullValue != null && object.ReferenceEquals(this.nullValue, value)) {
				return null;
			}
			return value;
		}

		/// <summary>
		/// The ordinal map comes from the first row, and only when xd() holds for it. Columns with
		/// F set get -2 and a key from e. With a map, the lookup tries the prefixed key and then
		/// raw e, and a miss gives -1. Otherwise the key comes from e, optionally prefixed by Y()
		/// or the result spec's name; with prefix "t" and e "id" the text is "t.id".
		/// </summary>
		private void BuildColumnInfos()
		{
			Hashtable ordinals = null;
			if (this.rows != null && this.rows.ra() > 0 && ((RowResult)this.rows.LB(0)).xd()) {
				ordinals = ((RowResult)this.rows.LB(0)).xn();
			}
			if (this.columnDefs == null) {
				this.columnInfos = new MaterializedResultSet.ColumnInfo[0];
				return;
			}
			this.columnInfos = new MaterializedResultSet.ColumnInfo[this.columnDefs.l()];
			for (int i = 0; i < this.columnDefs.l(); i++) {
				MaterializedResultSet.ColumnInfo info = new MaterializedResultSet.ColumnInfo();
				ColumnDescriptor descriptor = this.columnDefs.t(i).q();
				if (!StringUtil2.CZ(descriptor.F)) {
					info.Ordinal = -2;
					info.ColumnKey = ColumnKeyUtil.YI(descriptor.e);
				} else if (ordinals != null && descriptor.e != null) {
					string key;
					if (!this.useLabels && this.useColumnPrefix) {
						string prefix = this.useSchemaPrefix ? descriptor.N().GetTypeName() : descriptor.N().Y();
						if (StringUtil2.CZ(prefix)) {
							key = StringUtil2.Ct(descriptor.e);
						} else {
							key = StringUtil2.Ct(prefix + "." + descriptor.e);
						}
					} else {
						key = StringUtil2.Ct(descriptor.e);
					}
					object position = null;
					if (ordinals.ContainsKey(key)) {
						position = ordinals[key];
					} else if (ordinals.ContainsKey(descriptor.e)) {
						position = ordinals[descriptor.e];
					}
					info.Ordinal = (position == null) ? -1 : (int)position;
				} else {
					info.Ordinal = -1;
					string name;
					if (this.useColumnPrefix) {
						string prefix = descriptor.N().Y();
						if (prefix == null && this.resultSpec != null) {
							prefix = this.resultSpec.GetName();
						}
						name = prefix + "." + descriptor.e;
					} else {
						name = descriptor.e;
					}
					if (name != null) {
						name = StringUtil2.kr(name, true);
						info.ColumnKey = ColumnKeyUtil.YI(name);
						if (info.ColumnKey == null) {
							// This rewrites e on the descriptor held by columnDefs, so later reads
							// of that descriptor see the new text.
							descriptor.e = StringUtil2.vv(descriptor.e);
							info.ColumnKey = ColumnKeyUtil.YI(descriptor.e);
						}
					}
				}
				this.columnInfos[i] = info;
			}
		}

		private MaterializedResultSet.ColumnInfo[] columnInfos;

		private ResultList<ResultRow> rows;

		private object nullValue;

		private bool useLabels;

		private bool useSchemaPrefix;

		private bool useColumnPrefix;

		internal sealed class ColumnInfo {
			/// <summary>
			/// 0 or more is a position in the row's value list; -1 and -2 mean the value is read
			/// through ColumnKey.
			/// </summary>
			public int Ordinal;

			public ColumnKey ColumnKey;
		}

		internal sealed class SavedState {
			public ResultList<ResultRow> Rows;

			public MaterializedResultSet.ColumnInfo[] ColumnInfos;
		}
	}

	internal class FilteredResultSet : MappedDataReader {
		public FilteredResultSet(ConnectionBase e, QueryNode opnCtx, IItemCollection source) : base(e, opnCtx, source)
		{
		}

		protected internal override ColumnInfo2 CreateColumnDescriptor(int indx, string expName, Expression2 expression, IQueryExecutor executor)
		{
			ColumnInfo2 result = this.BuildColumnSchema(indx, expression, executor);
			return result;
		}

		protected internal override bool ShouldSkipColumn()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Columns with ordinals[idx] &gt; -1 are read through ReadTypedValue; the rest are
		/// computed by their executor from rowSource and boe. For -99 the computed object is
		/// returned as is; otherwise it is converted only when the executor's type, mapped by
		/// TypeMapper.I, differs from sqlType.
		/// </summary>
		protected internal override object ReadColumnValue(int idx, int sqlType, int dataTypeIndex)
		{
			if (this.boe == null) {
				return null;
			}
			int dataType = this.ordinals[idx];
			if (dataType > -1) {
				return this.ReadTypedValue(idx, sqlType, dataType);
			}
			IQueryExecutor executor = this.fieldAccessors[idx];
			object obj;
			try {
				obj = executor.Execute(this.rowSource, this.boe);
			}
			catch (Exception ex) {
				if (bog != null) {
					bog.Log(0, LogCategory.SqlResultSet, ex);
				}
				throw ExceptionConverter.ConvertToBase(ex);
			}
			if (sqlType == -99) {
				return obj;
			}
			TypeDescriptor descriptor;
			try {
				descriptor = executor.GetResultSet(this.rowSource);
			}
			catch (Exception ex) {
				if (bog != null) {
					bog.Log(0, LogCategory.SqlResultSet, ex);
				}
				throw ExceptionConverter.ConvertToBase(ex);
			}
			int w_int = global::TypeMapper.I(descriptor.f);
			if (sqlType == w_int) {
				return obj;
			}
			return this.ConvertColumnValue(sqlType, dataTypeIndex, obj, executor, w_int);
		}
	}
}
