/*
 * Result-set cursors over query output. An abstract base binds the query's column expressions to
 * column metadata and tracks a row position that starts at -1. It turns each cell's text into a
 * typed value through per-column converters. One subclass reads cell text from a list of document
 * rows and another from a batch. A caching wrapper chains pages: when the inner cursor runs out,
 * it asks a record reader for the next page, rebinds the inner cursor to it and shifts a running
 * row offset so row numbers keep counting. Inner cursors expose SaveState and RestoreState so the
 * wrapper can keep page snapshots and rewind.
 */
using System;
using System.Collections;
using System.IO;

namespace QueryEngine
{
	/// <summary>
	/// Shared cursor logic; subclasses supply RowCount, ReadColumnText and Rebind for their own row
	/// storage.
	/// </summary>
	internal abstract class ResultSetBase : ReadableResultSet
	{
		protected internal DbObject Source;

		protected internal TableInfo Metadata;

		protected internal NodeList<Expression> Columns;

		protected internal string[] ColumnNames;

		protected internal ExpressionEvaluatorBase Binder;

		/// <summary>
		/// -1 means before the first row, and reads there throw in ReadValue; valid rows run from 0
		/// to RowCount() - 1.
		/// </summary>
		protected internal int RowIndex;

		/// <summary>
		/// Set only through SetMarker and returned by GetMarker; reset to -1 here and in Close.
		/// </summary>
		private int marker;

		private BinderBase recordBinder;

		private ByteArrayValue openStream;

		/// <summary>
		/// Row that cachedValues belongs to; -1 means the cache belongs to no row.
		/// </summary>
		private int cachedRow;

		private int cachedColumn;

		/// <summary>
		/// One slot per column for record-bound values; DBNull.Value marks a value fetched as null,
		/// while null means not fetched yet.
		/// </summary>
		private object[] cachedValues;

		/// <summary>
		/// Supplies values by name for columns that have an entry in ColumnNames, bypassing
		/// ReadColumnText.
		/// </summary>
		private IDocumentNode nameResolver;

		public override abstract int RowCount();

		internal abstract void Rebind(object state);

		protected internal abstract string ReadColumnText(int column);

		protected internal ResultSetBase(ISessionContext context, DbObject source) : base(context, null)
		{
			Source = source;
			// A null source leaves Metadata and Columns null, so BindColumns later creates an
			// empty ColumnInfos array.
			if (source != null)
			{
				Metadata = source.GetTable();
				Columns = source.GetColumnList();
			}
			else
			{
				Metadata = null;
				Columns = null;
			}
			marker = -1;
			RowIndex = -1;
			cachedRow = -1;
			cachedColumn = -1;
			ColumnNames = null;
		}

		public virtual void Initialize(SyncHashtable<string, ColumnMetadataCollection> tables)
		{
			// A binder set earlier through SetBinder is kept; otherwise the default evaluator is
			// built, with strict binding taken from the connection option (false when absent).
			if (Binder == null)
			{
				Binder = new DefaultExpressionEvaluator(Context, Source, tables, Context.GetOptionBool(ConnectionOption.StrictColumnBinding, false));
			}
			// BindColumns runs first because it fills ColumnInfos and stores each expression's
			// spec, which BuildColumnNames and subclass column lookups read later.
			BindColumns(Columns);
			InitializeConverters();
		}

		public void SetMarker(int value)
		{
			marker = value;
		}

		public void SetBinder(ExpressionEvaluatorBase binder)
		{
			Binder = binder;
		}

		public void SetNameResolver(IDocumentNode resolver)
		{
			nameResolver = resolver;
			// Names are built only once; a later call just swaps the resolver. BuildColumnNames
			// reads specs written by BindColumns, so Initialize should come first.
			if (ColumnNames == null)
			{
				BuildColumnNames();
			}
		}

		public virtual object SaveState()
		{
			return null;
		}

		/// <summary>
		/// Puts the cursor before the first row and drops the bound-value cache; subclasses restore
		/// their own row data before calling this.
		/// </summary>
		public virtual void RestoreState(object state)
		{
			RowIndex = -1;
			openStream = null;
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
		}

		public override bool MovePrevious()
		{
			// At row 0 or before the first row there is nothing earlier, so the position stays
			// unchanged.
			if (RowIndex <= 0)
			{
				return false;
			}
			RowIndex--;
			return true;
		}

		public override bool MoveNext()
		{
			int count = RowCount();
			if (Logger != null)
			{
				Logger.WriteEntry(6, "[ |Q-Id]\t[SQL |ResSet] ", "QueryRS.Cursor: " + (RowIndex + 1) + " of " + count, "SQL ", "ResSet");
			}
			// With count 3, RowIndex steps -1, 0, 1, 2, then stays at 2 and returns false. With
			// count 0, -1 >= -1 ends at once.
			if (RowIndex >= count - 1)
			{
				return false;
			}
			RowIndex++;
			return true;
		}

		public override bool MoveToRow(int row)
		{
			int count = RowCount();
			// -1 is accepted and rewinds to before the first row; with count 5 the valid range is
			// -1 to 4.
			if (row < -1 || row >= count)
			{
				throw new CdcException("QueryResultSet", ErrorFactory2.Format("Index out of range: The index must be between 1 and {0}.", new object[] { 0, count }));
			}
			RowIndex = row;
			return true;
		}

		public override void Close()
		{
			Source = null;
			Metadata = null;
			Columns = null;
			marker = -1;
			RowIndex = -1;
			nameResolver = null;
			Binder = null;
			ReleaseStream();
			base.Close();
		}

		public override object GetValue(int column)
		{
			// -99 tells ReadValue to use the column's own data type, and scale -1 tells it to look
			// the scale up.
			return ReadValue(column, -99, -1);
		}

		public override object GetTypedValue(int column, int dataType)
		{
			return ReadValue(column, dataType, -1);
		}

		public override int GetMarker()
		{
			return marker;
		}

		public override int GetRowIndex()
		{
			return RowIndex;
		}

		private void BuildColumnNames()
		{
			// Only columns with an extension get a name; the others stay null, so ReadValue falls
			// through to ReadColumnText for them.
			ColumnNames = new string[Columns.GetCount()];
			for (int i = 0; i < Columns.GetCount(); i++)
			{
				ColumnSpec spec = Columns.Get(i).GetSpec();
				if (!StringUtil.IsNullOrEmpty(spec.Extension))
				{
					ColumnNames[i] = spec.GetColumn().GetColumnName();
				}
			}
		}

		private void BindColumns(NodeList<Expression> expressions)
		{
			// A null expression list yields zero columns.
			int count = expressions == null ? 0 : expressions.GetCount();
			ColumnInfos = new IColumnInfo[count];
			for (int i = 0; i < count; i++)
			{
				Expression expression = expressions.Get(i);
				IColumnInfo column = Binder.Evaluate(Metadata, expression);
				// An unresolved expression stops binding. The message names the alias if there is
				// one, else the expression text.
				if (column == null)
				{
					throw ErrorFactory2.Create("", "The column '{0}' was not found.", new object[] { expression.HasAlias() ? expression.GetAlias() : expression.GetText() });
				}
				string tableName = column.GetTableName();
				string qualifiedName;
				// Columns without a table name get null for both the table and the qualified name.
				if (StringUtil.IsNullOrEmpty(tableName))
				{
					tableName = null;
					qualifiedName = null;
				}
				else
				{
					// The qualified name prefers the expression's own table, then the source
					// table, and falls back to the bare table name when neither exists.
					TableInfo table = expression.GetTable();
					if (table == null)
					{
						table = Source.GetTable();
					}
					qualifiedName = table == null ? tableName : table.GetFullName();
				}
				ColumnInfos[i] = ColumnDefinition3.Create(i, tableName, qualifiedName, column.GetColumnName(), expression.GetAlias(), column);
				// The spec stored on the expression is read later by BuildColumnNames and
				// RowListResultSet.BuildColumnInfos.
				expression.SetSpec(CreateSpec(expression, ColumnInfos[i]));
			}
		}

		private ColumnSpec CreateSpec(Expression expression, IColumnInfo column)
		{
			// The name is decided in steps, and each later step overrides earlier ones. It starts
			// as the column name, then becomes the internal column name when that option is on and
			// the table is not a system table. It becomes the alias for any non-ColumnExpression.
			// It also becomes the alias when UseColumnAliases is on, the source table is not a
			// system table and the expression has an alias.
			ColumnSpec spec = new ColumnSpec(column);
			spec.Name = spec.GetColumn().GetColumnName();
			string alias = expression.GetAlias();
			if (StringUtil.IsNullOrEmpty(spec.Name))
			{
				spec.Name = "";
			}
			if (StringUtil.IsNullOrEmpty(alias))
			{
				alias = "";
			}
			// Lowercased, so alias-derived names are lowercase; a missing alias becomes "".
			alias = alias.ToLower();
			string extension = spec.GetColumn().GetProperty("extension");
			if (!StringUtil.IsNullOrEmpty(extension))
			{
				spec.Extension = extension;
			}
			string tableName = spec.GetColumn().GetTableName();
			// The source table's name stands in for the internal-name and system-table check.
			if (StringUtil.IsNullOrEmpty(tableName) && Metadata != null)
			{
				tableName = Metadata.GetName();
			}
			if (Context != null && !StringUtil.IsNullOrEmpty(tableName) && Context.GetOptionBool(ConnectionOption.UseInternalColumnNames, false))
			{
				if (!MetaHelper.IsSystemTable(tableName))
				{
					string internalName = column.GetProperty("internalcolumnname");
					if (!StringUtil.IsNullOrEmpty(internalName))
					{
						spec.Name = internalName;
					}
				}
			}
			// A non-column expression always takes the alias as its name, which is "" when none
			// was given.
			if (!(expression is ColumnExpression))
			{
				spec.Name = alias;
			}
			if (Context.GetOptionBool(ConnectionOption.UseColumnAliases, false) && Metadata != null && !MetaHelper.IsSystemTable(Metadata.GetName()))
			{
				if (expression.HasAlias())
				{
					spec.Name = alias;
				}
			}
			return spec;
		}

		private object ReadValue(int column, int dataType, int scale)
		{
			// Reading before moving onto a row throws.
			if (RowIndex == -1)
			{
				throw new CdcException("CBaseResultSet", ErrorFactory2.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			IColumnInfo info = null;
			if (dataType == -99)
			{
				info = ColumnInfos[column];
				dataType = info.GetDataType();
			}
			// For types 7, 8 and 15, a scale of -1 is replaced by the column's scale; other types
			// pass the scale through unchanged.
			switch (dataType)
			{
			case 7:
			case 8:
			case 15:
				if (scale == -1)
				{
					if (info == null)
					{
						info = ColumnInfos[column];
					}
					scale = info.GetScale();
				}
				break;
			}
			// Columns that have a resolver name are read through nameResolver and skip conversion
			// entirely.
			if (ColumnNames != null)
			{
				string name = ColumnNames[column];
				if (!StringUtil.IsNullOrEmpty(name))
				{
					return nameResolver.GetValue(name);
				}
			}
			string text = ReadColumnText(column);
			if (info == null)
			{
				info = ColumnInfos[column];
			}
			// When the requested and declared types are both 1, the storage kind is 3 and a record
			// binder type is configured, the value comes from ReadBoundValue instead of a
			// converter.
			if (dataType == 1 && info.GetDataType() == 1 && info.GetStorageKind() == 3)
			{
				BinderBase binder = GetRecordBinder();
				if (binder != null)
				{
					return ReadBoundValue(binder, info, column, text);
				}
			}
			try
			{
				return Converters[column].Convert(text, dataType, scale);
			}
			catch (Exception ex)
			{
				SqlBuilder message = new SqlBuilder();
				// With HideErrorDetails set, the cell text and the inner exception message are
				// left out of the error.
				if (HideErrorDetails)
				{
					message.Append("Error obtaining value for column '" + info.GetColumnName() + "'. ");
				}
				else
				{
					message.Append("Error obtaining value '" + text + "' for column '" + info.GetColumnName() + "'. ");
				}
				message.Append("Failed to convert  to datatype: '" + MetaHelper.GetTypeName(dataType) + "'. The original datatype of the column is: '" + MetaHelper.GetTypeName(info.GetDataType()) + "'.");
				if (!HideErrorDetails)
				{
					message.Append(" Original Exception: " + StringUtil.GetMessage(ex));
				}
				// When the base class ignores conversion errors for this type, the message is
				// logged and null is returned instead of throwing.
				if (IgnoresConversionError(dataType))
				{
					if (Logger != null)
					{
						Logger.WriteEntry(0, "[ |Q-Id]\t[SQL |Transc] ", message.ToString(), "SQL ", "Transc");
					}
					return null;
				}
				// Hidden details also drop the inner exception from the thrown error.
				if (HideErrorDetails)
				{
					throw new CdcException("", message.ToString());
				}
				throw new CdcException("", message.ToString(), ex);
			}
		}

		private object ReadBoundValue(BinderBase binder, IColumnInfo column, int index, string text)
		{
			object value = null;
			// A hit needs the same row. A cached byte[] or DBNull returns at once without
			// rebinding; an empty slot falls through to binding.
			if (cachedValues != null && cachedRow == GetRowIndex())
			{
				value = cachedValues[index];
				if (value is byte[])
				{
					return value;
				}
				if (value == DBNull.Value)
				{
					return null;
				}
			}
			else
			{
				// Moving to a new row discards every cached value of the previous row.
				cachedValues = new object[GetColumnCount()];
			}
			IDocumentNode record = ResultRowFactory.Create();
			record.SetValue("Value", text);
			// Binding needs a DataConnection context; otherwise value stays null and is cached as
			// DBNull.
			if (Context is DataConnection)
			{
				value = binder.BindRecord((DataConnection)Context, column, record);
			}
			cachedRow = GetRowIndex();
			cachedColumn = index;
			if (value != null)
			{
				// The bound stream is read in 1024-byte chunks until Read returns 0 or less, then
				// closed. It is kept as a byte array so later reads of the same cell reuse the
				// bytes.
				MemoryStream buffer = new MemoryStream();
				ByteArrayValue stream = (ByteArrayValue)value;
				byte[] chunk = new byte[1024];
				while (true)
				{
					int read = stream.Read(chunk, 0, 1024);
					if (read <= 0)
					{
						break;
					}
					buffer.Write(chunk, 0, read);
				}
				stream.Close();
				value = buffer.ToArray();
			}
			// DBNull records a fetched null so the next read of this cell returns null without
			// rebinding.
			cachedValues[index] = value == null ? DBNull.Value : value;
			return value;
		}

		private void ReleaseStream()
		{
			if (openStream != null)
			{
				// Close errors are swallowed, and the finally block clears the reference either
				// way.
				try
				{
					try
					{
						openStream.Close();
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					openStream = null;
				}
			}
			// The value cache is cleared even when no stream was open.
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
		}

		private BinderBase GetRecordBinder()
		{
			// Created once from the configured Type through its parameterless constructor. Without
			// the setting, null is returned and the lookup repeats on the next call.
			if (recordBinder == null)
			{
				object binderType = Context.GetRawSetting(ConnectionOption.RecordBinderType);
				if (binderType != null)
				{
					recordBinder = (BinderBase)Activator.CreateInstance((Type)binderType);
				}
			}
			return recordBinder;
		}
	}

	/// <summary>
	/// Reads cell text from a list of document rows, either by position in flat rows or through a
	/// compiled path into a row's document.
	/// </summary>
	internal sealed class RowListResultSet : ResultSetBase
	{
		/// <summary>
		/// One entry per column, parallel to Columns and ColumnInfos.
		/// </summary>
		private RowListResultSet.ColumnInfo[] columnInfos;

		private ItemList<IDocumentNode> rows;

		/// <summary>
		/// A cell whose text is this very object (reference equality) reads as null.
		/// </summary>
		private object contextValue;

		private bool qualifyNames;

		private bool useOwnerName;

		private bool prefixColumns;

		public RowListResultSet(ISessionContext context, DbObject source, ItemList<IDocumentNode> rows) : base(context, source)
		{
			this.rows = rows;
			qualifyNames = false;
			useOwnerName = true;
			prefixColumns = false;
		}

		public override void Initialize(SyncHashtable<string, ColumnMetadataCollection> tables)
		{
			base.Initialize(tables);
			// Runs after base initialization because it reads the specs that BindColumns stored.
			BuildColumnInfos();
		}

		internal override void Rebind(object state)
		{
			// Column infos are rebuilt because the flat-row index map comes from the new first
			// row. The base reset clears the cache, and MoveToRow(-1) puts the cursor before the
			// first row.
			rows = (ItemList<IDocumentNode>)state;
			columnInfos = null;
			BuildColumnInfos();
			base.RestoreState(null);
			MoveToRow(-1);
		}

		public void SetContext(object value)
		{
			contextValue = value;
		}

		public void SetPrefixColumns(bool value)
		{
			prefixColumns = value;
		}

		public void SetQualifyNames(bool value)
		{
			qualifyNames = value;
		}

		public void SetUseOwnerName(bool value)
		{
			useOwnerName = value;
		}

		public override int RowCount()
		{
			if (rows == null)
			{
				return 0;
			}
			return rows.CountItems();
		}

		/// <summary>
		/// Snapshots rows and column infos but not the position; RestoreState puts the cursor back
		/// at -1.
		/// </summary>
		public override object SaveState()
		{
			RowListResultSet.CursorState state = new RowListResultSet.CursorState();
			state.Columns = columnInfos;
			state.Rows = rows;
			return state;
		}

		public override void RestoreState(object state)
		{
			RowListResultSet.CursorState saved = (RowListResultSet.CursorState)state;
			columnInfos = saved.Columns;
			rows = saved.Rows;
			base.RestoreState(state);
		}

		public override bool MovePrevious()
		{
			if (rows == null)
			{
				return false;
			}
			return base.MovePrevious();
		}

		public override bool MoveNext()
		{
			if (rows == null)
			{
				return false;
			}
			return base.MoveNext();
		}

		public override void Close()
		{
			if (!IsClosed)
			{
				columnInfos = null;
				rows = null;
				base.Close();
			}
		}

		protected internal override string ReadColumnText(int column)
		{
			RowListResultSet.ColumnInfo info = columnInfos[column];
			int index = info.Index;
			string text = null;
			IDocumentNode row = rows.GetAt(RowIndex);
			if (row == null)
			{
				return null;
			}
			// An index of 0 or more means a positional lookup in a flat row, and a short row
			// yields null. Otherwise the compiled path is evaluated on the document; flat rows
			// give null.
			if (index > -1)
			{
				ArrayList values = ((RowWrapper)row).GetValues();
				if (values.Count > index)
				{
					text = (string)values[index];
				}
			}
			else
			{
				if (!row.IsFlat())
				{
					text = ((RowWrapper)row).GetDocument().Select(info.Converter, true);
				}
			}
			if (contextValue != null && object.ReferenceEquals(contextValue, text))
			{
				return null;
			}
			return text;
		}

		private void BuildColumnInfos()
		{
			Hashtable indexes = null;
			// The index map comes from the first row only, and only when it is flat; that one map
			// serves every row.
			if (rows != null && rows.CountItems() > 0 && ((RowWrapper)rows.GetAt(0)).IsFlat())
			{
				indexes = ((RowWrapper)rows.GetAt(0)).GetColumnIndexes();
			}
			if (Columns == null)
			{
				columnInfos = new RowListResultSet.ColumnInfo[0];
				return;
			}
			columnInfos = new RowListResultSet.ColumnInfo[Columns.GetCount()];
			for (int i = 0; i < Columns.GetCount(); i++)
			{
				RowListResultSet.ColumnInfo info = new RowListResultSet.ColumnInfo();
				ColumnSpec spec = Columns.Get(i).GetSpec();
				// Extension columns always use a path compiled from the spec name and are marked
				// with index -2.
				if (!StringUtil.IsNullOrEmpty(spec.Extension))
				{
					info.Index = -2;
					info.Converter = PathCompiler.Compile(spec.Name);
				}
				else if (indexes != null && spec.Name != null)
				{
					string key;
					// The table prefix applies only when prefixColumns is on and qualifyNames is
					// off, using the owner or table name per useOwnerName. For example, "Orders"
					// and "Id" give the key "orders.id".
					if (!qualifyNames && prefixColumns)
					{
						string tableName = useOwnerName ? spec.GetColumn().GetOwnerName() : spec.GetColumn().GetTableName();
						if (StringUtil.IsNullOrEmpty(tableName))
						{
							key = spec.Name.ToLower();
						}
						else
						{
							key = (tableName + "." + spec.Name).ToLower();
						}
					}
					else
					{
						key = spec.Name.ToLower();
					}
					// The lowercased key is tried first, then the name in its exact case; no match
					// leaves index -1.
					object found = null;
					if (indexes.ContainsKey(key))
					{
						found = indexes[key];
					}
					else if (indexes.ContainsKey(spec.Name))
					{
						found = indexes[spec.Name];
					}
					if (found != null)
					{
						info.Index = (int)found;
					}
					else
					{
						info.Index = -1;
					}
				}
				else
				{
					info.Index = -1;
					string path;
					// With prefixing, the table name falls back to the source table, so "Orders"
					// and "Id" give the path "Orders.Id".
					if (prefixColumns)
					{
						string tableName = spec.GetColumn().GetTableName();
						if (tableName == null && Metadata != null)
						{
							tableName = Metadata.GetName();
						}
						path = tableName + "." + spec.Name;
					}
					else
					{
						path = spec.Name;
					}
					if (path != null)
					{
						path = StringUtil.Normalize(path, true);
						info.Converter = PathCompiler.Compile(path);
						// If the normalized path does not compile, the unquoted name is compiled
						// instead, and the spec name is overwritten with it.
						if (info.Converter == null)
						{
							spec.Name = StringUtil.Unquote(spec.Name);
							info.Converter = PathCompiler.Compile(spec.Name);
						}
					}
				}
				columnInfos[i] = info;
			}
		}

		/// <summary>
		/// Index is a position in a flat row when 0 or more, -1 when the path or no position is
		/// used, and -2 for an extension path.
		/// </summary>
		internal sealed class ColumnInfo
		{
			public int Index;

			public CompiledPath Converter;

			public ColumnInfo()
			{
			}
		}

		/// <summary>
		/// Page snapshot kept by CachingResultSet so it can replay a page.
		/// </summary>
		internal sealed class CursorState
		{
			public ItemList<IDocumentNode> Rows;

			public RowListResultSet.ColumnInfo[] Columns;

			public CursorState()
			{
			}
		}
	}

	/// <summary>
	/// Reads cell text from a batch by row and column.
	/// </summary>
	internal sealed class ReaderResultSet : ResultSetBase
	{
		private IBatchInfo batch;

		public ReaderResultSet(ISessionContext context, DbObject source, IBatchInfo batch) : base(context, source)
		{
			this.batch = batch;
		}

		public override void Initialize(SyncHashtable<string, ColumnMetadataCollection> tables)
		{
			base.Initialize(tables);
		}

		public override int RowCount()
		{
			if (batch != null)
			{
				return batch.GetRowCount();
			}
			return 0;
		}

		protected internal override string ReadColumnText(int column)
		{
			if (batch != null)
			{
				return batch.GetCell(RowIndex, column);
			}
			return null;
		}

		internal override void Rebind(object state)
		{
			// Switches to the new batch, clears the cache and places the cursor before the first
			// row.
			batch = (IBatchInfo)state;
			base.RestoreState(null);
			MoveToRow(-1);
		}
	}

	/// <summary>
	/// Forward-only cursor that presents a sequence of pages as one. Inner is cast to ResultSetBase
	/// throughout.
	/// </summary>
	internal sealed class CachingResultSet : ReadableResultSet
	{
		private IReadableRecord reader;

		private ItemList<IVisitor2> observers;

		/// <summary>
		/// Index of the current page, counting from 0.
		/// </summary>
		private int pageNumber;

		/// <summary>
		/// Number of rows in all pages before the current one, added to the inner index to form the
		/// overall row number.
		/// </summary>
		private int rowOffset;

		private CachingResultSet.RowCache cache;

		public CachingResultSet(ISessionContext context, IReadableRecord reader, ResultSetBase inner) : base(context, inner)
		{
			this.reader = reader;
			pageNumber = 0;
			rowOffset = 0;
			observers = new ItemList<IVisitor2>();
		}

		/// <summary>
		/// The first page's snapshot becomes cache item 0; a page size of 0 or less leaves caching
		/// off.
		/// </summary>
		public void StartCaching(int pageSize)
		{
			if (pageSize > 0)
			{
				cache = new CachingResultSet.RowCache(pageSize);
				cache.Add(((ResultSetBase)Inner).SaveState());
			}
		}

		public override bool MoveNext()
		{
			// When the current page is exhausted, the next page is fetched.
			if (Inner.MoveNext())
			{
				return true;
			}
			return FetchNextPage();
		}

		public override bool MoveToRow(int row)
		{
			// A rewind restarts from the cached first page when possible. Without a cache it fails
			// once past the first page, and on the first page it just resets the inner cursor.
			if (row == -1)
			{
				if (cache != null && cache.GetItemCount() > 0)
				{
					return RestartFromCache();
				}
				if (pageNumber > 0)
				{
					return false;
				}
				rowOffset = 0;
				return Inner.MoveToRow(-1);
			}
			// Earlier pages cannot be reached. Later rows are translated, so with rowOffset 100,
			// row 105 maps to inner row 5.
			if (row < rowOffset)
			{
				throw new CdcException("QueryResultSet", ErrorFactory2.Format("Index out of range: The index must be between {0} and {1}.", new object[] { rowOffset, rowOffset + Inner.RowCount() - 1 }));
			}
			return Inner.MoveToRow(row - rowOffset);
		}

		public override void AddObserver(IVisitor2 observer)
		{
			if (observer != null && !observers.Contains(observer))
			{
				observers.Add(observer);
			}
		}

		public override void Close()
		{
			if (!IsClosed)
			{
				// The cache is emptied and reader close errors are logged as warnings, not thrown.
				if (cache != null)
				{
					cache.Reset();
				}
				observers.Clear();
				pageNumber = 0;
				rowOffset = 0;
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception ex)
					{
						if (Logger != null)
						{
							Logger.WriteLine(1, "Warning", StringUtil.GetMessage(ex));
						}
					}
				}
				base.Close();
			}
		}

		public override int GetColumnCount()
		{
			return Inner.GetColumnCount();
		}

		public override IColumnInfo[] GetColumns()
		{
			return Inner.GetColumns();
		}

		public override int GetRowIndex()
		{
			// With offset 100 and inner index 4, the overall index is 104.
			return rowOffset + ((ResultSetBase)Inner).GetRowIndex();
		}

		public override bool TryMoveTo(int row)
		{
			if (row < -1 || row >= GetRowCount())
			{
				return false;
			}
			Inner.MoveToRow(row);
			return true;
		}

		/// <summary>
		/// Counts only the rows of the current page.
		/// </summary>
		public override int GetRowCount()
		{
			return ((ResultSetBase)Inner).RowCount();
		}

		public override void SetRowIndex(int pageSize)
		{
			if (cache != null)
			{
				cache.SetPageSize(pageSize);
			}
		}

		public override int GetPageSize()
		{
			if (cache != null)
			{
				return cache.GetPageSizeValue();
			}
			return 0;
		}

		public override bool RestartFromCache()
		{
			// A restart is refused once readCount is above 0, which happens after more snapshots
			// exist than the page size allows.
			if (cache == null || cache.GetReadCount() != 0)
			{
				return false;
			}
			object state = cache.GetItem(0);
			((ResultSetBase)Inner).RestoreState(state);
			pageNumber = 0;
			rowOffset = 0;
			return true;
		}

		public override bool AdvanceRow()
		{
			return FetchNextPage();
		}

		public override bool IsForwardOnly()
		{
			return true;
		}

		public IReadableRecord GetProducer()
		{
			return reader;
		}

		private bool FetchNextPage()
		{
			// A page already in the cache, as after a rewind, is replayed from its snapshot.
			// Otherwise a new page is read. The offset grows by the old page's count before the
			// inner cursor is replaced, since RowCount then still reports the old page.
			pageNumber++;
			ResultSetBase page = (ResultSetBase)Inner;
			if (cache != null && pageNumber < cache.GetItemCount())
			{
				object state = cache.GetItem(pageNumber);
				rowOffset += page.RowCount();
				page.RestoreState(state);
				return Inner.MoveNext();
			}
			object next = ReadNextPage();
			if (next == null)
			{
				return false;
			}
			rowOffset += page.RowCount();
			page.Rebind(next);
			// An empty page is skipped by recursing, which advances pageNumber again.
			if (!page.MoveNext())
			{
				return FetchNextPage();
			}
			if (cache != null)
			{
				// Only pages that have rows are snapshotted, keeping cache positions aligned with
				// pageNumber.
				cache.Add(((ResultSetBase)Inner).SaveState());
			}
			return true;
		}

		private object ReadNextPage()
		{
			// No reader or a failed AdvancePage means no more pages.
			if (reader == null)
			{
				return null;
			}
			try
			{
				if (!reader.AdvancePage())
				{
					return null;
				}
				// Observers are visited after each successful advance and before the rows are
				// read.
				for (int i = 0; i < observers.CountItems(); i++)
				{
					observers.GetAt(i).Visit(this);
				}
				// A page from IPageSource is preferred over ReadRows.
				if (reader is IPageSource)
				{
					return ((IPageSource)reader).CurrentPage();
				}
				return reader.ReadRows();
			}
			catch (Exception ex)
			{
				// Errors are logged, then rethrown wrapped in a CdcException carrying the
				// formatted message.
				if (Logger != null)
				{
					Logger.WriteException(0, "", ex);
				}
				throw new CdcException("", ExceptionFormatter.Format(ex), ex);
			}
		}

		/// <summary>
		/// Ordered list of page snapshots, plus readCount, which counts the leading snapshots
		/// beyond the newest pageSize ones.
		/// </summary>
		internal sealed class RowCache
		{
			private ItemList<object> items;

			private int pageSize;

			private int readCount;

			public RowCache(int pageSize)
			{
				this.pageSize = pageSize;
				items = new ItemList<object>();
				readCount = 0;
			}

			public int GetReadCount()
			{
				return readCount;
			}

			public void SetPageSize(int value)
			{
				pageSize = value;
				UpdateReadCount();
			}

			public int GetPageSizeValue()
			{
				return pageSize;
			}

			public void Add(object item)
			{
				items.Add(item);
				UpdateReadCount();
			}

			public object GetItem(int index)
			{
				return items.GetAt(index);
			}

			public int GetItemCount()
			{
				return items.CountItems();
			}

			private void UpdateReadCount()
			{
				if (pageSize <= 0)
				{
					return;
				}
				// readCount only grows: with pageSize 2 and 3 items, i runs from 0 while below 1,
				// giving readCount 1.
				for (int i = readCount; i < GetItemCount() - pageSize; i++)
				{
					readCount = i + 1;
				}
			}

			/// <summary>
			/// Drops all snapshots and sets readCount back to 0, which lets RestartFromCache
			/// succeed again.
			/// </summary>
			public void Reset()
			{
				items = new ItemList<object>();
				readCount = 0;
			}
		}
	}
}
