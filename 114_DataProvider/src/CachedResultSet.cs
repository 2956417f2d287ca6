/*
 * Serves query results from lists of property-bag rows, one page at a time, and converts each
 * stored value to the type the caller asks for. Rows come either from a fixed list or from an
 * IRowProvider that is advanced batch by batch, with registered filters refreshed before each new
 * batch. rowIndex is relative to the current page and rowOffset counts rows in earlier pages, so
 * GetDepth gives the absolute position. With page caching on, pages are kept in a BatchQueue so
 * moving to position -1 can replay them from the start. InitializeColumns maps each result column
 * either to a slot in an indexed row or to a parsed descriptor, and ReadRaw uses that map.
 */
using System;
using System.Collections;
using System.IO;
namespace DataProvider
{
	internal class CachedResultSet : CachedResultBase, FilterSpec, IBufferedState
	{
		private ItemList<IPropertyBag> rows;
		private IRowProvider provider;
		private CachedResultSet.ColumnInfo[] columns;
		private BatchQueue pageQueue;
		private bool qualifyNames;
		private bool useBaseTableName;
		private bool traceCursor;
		private ColumnValue openStream;
		private int blobRowIndex;
		private int blobColumnIndex;
		private object[] blobCache;
		/// <summary>
		/// -1 means no result index was given.
		/// </summary>
		private int resultIndex = -1;
		private int rowOffset = 0;
		/// <summary>
		/// Taken from the connection's cacheLevel; -1 turns off the placeholder text ReadRaw
		/// returns past this depth.
		/// </summary>
		private int rowLimit = -1;
		/// <summary>
		/// Position within the current page; -1 means before the first row.
		/// </summary>
		protected internal int rowIndex = -1;
		/// <summary>
		/// Counts pages fetched so far; it rises even when no page follows.
		/// </summary>
		private int pageIndex = 0;
		/// <summary>
		/// Filters registered through SetOptions, refreshed before each provider batch is read.
		/// </summary>
		protected internal ItemList<FilterSpec> pendingItems = new ItemList<FilterSpec>();
		public CachedResultSet()
		{
		}
		/// <summary>
		/// Uses no result index, no page caching, unqualified names and base table names.
		/// </summary>
		public CachedResultSet(ItemList<IPropertyBag> rows, CacheScope scope, MongoConnection connection, StatementBase statement) : this(rows, scope, connection, statement, -1, false, false, true)
		{
		}
		public CachedResultSet(ItemList<IPropertyBag> rows, CacheScope scope, MongoConnection connection, StatementBase statement, int resultIndex, bool cachePages, bool qualifyNames, bool useBaseTableName) : base(scope, connection, statement)
		{
			this.rows = rows;
			this.resultIndex = resultIndex;
			// The row limit is read before columns are mapped; a null connection leaves every row
			// readable.
			this.rowLimit = ((connection == null) ? -1 : connection.cacheLevel);
			this.qualifyNames = qualifyNames;
			this.useBaseTableName = useBaseTableName;
			this.blobRowIndex = -1;
			this.blobColumnIndex = -1;
			this.traceCursor = false;
			this.InitializeColumns();
			if (connection != null)
			{
				if (cachePages)
				{
					this.pageQueue = new BatchQueue();
					this.pageQueue.Enqueue(new CachedResultSet.CachedPage(this.columns, this.rows));
				}
				// Cursor tracing needs verbosity 5 or more and a log file name.
				this.traceCursor = (connection.GetVerbosity() >= 5 && !NameUtil.IsEmpty(connection.GetLogFileName()));
			}
		}
		public CachedResultSet(IRowProvider provider, CacheScope scope, MongoConnection connection, StatementBase statement, int resultIndex, bool cachePages, bool qualifyNames, bool useBaseTableName) : base(scope, connection, statement)
		{
			this.provider = provider;
			// The provider's current rows become the first page; later pages come from
			// ReadNextBatch. This constructor never turns on cursor tracing.
			this.rows = this.provider.GetRows();
			this.resultIndex = resultIndex;
			this.rowLimit = ((connection == null) ? -1 : connection.cacheLevel);
			this.qualifyNames = qualifyNames;
			this.useBaseTableName = useBaseTableName;
			this.blobRowIndex = -1;
			this.blobColumnIndex = -1;
			this.InitializeColumns();
			if (connection != null && cachePages)
			{
				this.pageQueue = new BatchQueue();
				this.pageQueue.Enqueue(new CachedResultSet.CachedPage(this.columns, this.rows));
			}
		}
		public override void SetOptions(FilterSpec filter)
		{
			// Null and already registered filters are ignored, so each filter is refreshed once
			// per batch.
			if (filter == null)
			{
				return;
			}
			if (this.pendingItems.Contains(filter))
			{
				return;
			}
			this.pendingItems.Add(filter);
		}
		public override bool MovePrevious()
		{
			bool result;
			if (this.rows == null)
			{
				result = false;
			}
			else
			{
				// Moving back never crosses into an earlier page; at row 0 it reports false.
				if (this.rowIndex > 0)
				{
					this.rowIndex--;
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		public override bool MoveNext()
		{
			if (this.traceCursor)
			{
				int count = (this.rows == null) ? 0 : this.rows.Size();
				this.Options.Log("QueryRS.Cursor: " + (this.rowIndex + 1).ToString() + " of " + count.ToString(), 6);
			}
			bool result;
			if (this.rows == null)
			{
				result = false;
			}
			else
			{
				// At the last row of a page the cursor moves on to the next page instead of
				// failing.
				if (this.rowIndex < this.rows.Size() - 1)
				{
					this.rowIndex++;
					result = true;
				}
				else
				{
					result = this.FetchNextPage();
				}
			}
			return result;
		}
		public override bool MoveAbsolute(int position)
		{
			bool result;
			// With cached pages, position -1 rewinds to the first page through LoadCachedPage.
			if (this.pageQueue != null && position == -1 && this.pageQueue.GetCount() > 0)
			{
				result = this.LoadCachedPage();
			}
			else
			{
				if (position == -1)
				{
					// Without a queue, only the first page can be rewound; once pageIndex has
					// moved on, even after reaching the end, -1 reports false.
					if (this.pageIndex > 0)
					{
						result = false;
						return result;
					}
					this.pageIndex = 0;
					this.rowOffset = 0;
					this.rowIndex = -1;
				}
				// Positions are absolute, so the page offset is taken off. Example: rowOffset 10
				// and position 13 give rowIndex 3 when the page holds at least 4 rows.
				int index = position - this.rowOffset;
				if (index >= -1 && index < this.rows.Size())
				{
					this.rowIndex = index;
					result = true;
				}
				else
				{
					throw new DataAccessException("QueryResultSet", CacheErrors.Format("Index out of range: The index must be between 1 and {0}.", new object[]
					{
						0,
						this.rows.Size()
					}));
				}
			}
			return result;
		}
		public override void Close()
		{
			this.columns = null;
			this.rows = null;
			this.rowIndex = -1;
			this.rowOffset = 0;
			this.pageQueue = null;
			this.pageIndex = 0;
			this.resultIndex = -1;
			// Clears any open stream and the blob cache before closing the provider, so a closed
			// set keeps no binary data.
			this.ReleaseStream();
			if (this.provider != null)
			{
				this.provider.Close();
			}
			base.Close();
		}
		public override int GetDepth()
		{
			// Example: on the second of two 10-row pages at rowIndex 3, this returns 13.
			int result = this.rowOffset + this.rowIndex;
			return result;
		}
		public override CachedResultBase Clone()
		{
			CachedResultBase clone = new CachedResultSet();
			this.CopyTo(clone);
			return clone;
		}
		public override int GetResultIndex()
		{
			int result = this.resultIndex;
			return result;
		}
		public void RefreshItems()
		{
			for (int i = 0; i < this.pendingItems.Size(); i++)
			{
				this.pendingItems.ItemAt(i).RefreshItems();
			}
		}
		public bool TrySetIndex(int index)
		{
			bool result;
			// Same bounds as MoveAbsolute but relative to the current page, and out-of-range input
			// returns false rather than throwing.
			if (index >= -1 && index < this.GetRowCount())
			{
				this.rowIndex = index;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public void TrimCache(int size)
		{
			if (this.pageQueue != null)
			{
				this.pageQueue.SetBatchSize(size);
			}
		}
		public int GetCachedCount()
		{
			int result;
			if (this.pageQueue != null)
			{
				result = this.pageQueue.GetBatchSize();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public int GetRowCount()
		{
			int result;
			if (this.rows != null)
			{
				result = this.rows.Size();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public bool LoadCachedPage()
		{
			bool result;
			// A rewind is refused when there is no queue or its GetPendingCount is not zero.
			if (this.pageQueue == null || this.pageQueue.GetPendingCount() != 0)
			{
				result = false;
			}
			else
			{
				CachedResultSet.CachedPage page = (CachedResultSet.CachedPage)this.pageQueue.GetItemAt(0);
				this.columns = page.Columns;
				this.rows = page.Rows;
				this.pageIndex = 0;
				this.rowOffset = 0;
				this.rowIndex = -1;
				result = true;
			}
			return result;
		}
		public bool AdvancePage()
		{
			return this.FetchNextPage();
		}
		public bool SupportsPositioning()
		{
			bool result = true;
			return result;
		}
		public IPropertyBag GetCurrentRow()
		{
			IPropertyBag result;
			if (this.rows == null)
			{
				result = null;
			}
			else
			{
				// Before the first MoveNext there is no current row.
				if (this.rowIndex == -1)
				{
					result = null;
				}
				else
				{
					result = this.rows.ItemAt(this.rowIndex);
				}
			}
			return result;
		}
		protected internal override void CopyTo(CachedResultBase target)
		{
			// The copy receives a new row list filled by AddAll, while the column map and page
			// queue are shared with this instance.
			CachedResultSet copy = (CachedResultSet)target;
			copy.resultIndex = this.resultIndex;
			copy.rows = new ItemList<IPropertyBag>();
			copy.rows.AddAll(this.rows);
			copy.columns = this.columns;
			copy.rowIndex = this.rowIndex;
			copy.rowOffset = this.rowOffset;
			copy.pageQueue = this.pageQueue;
			copy.pageIndex = this.pageIndex;
			base.CopyTo(target);
		}
		protected internal override object ReadRaw(int columnIndex, int typeCode, int format)
		{
			// Reading requires a current row, so callers must call MoveNext first.
			if (this.rowIndex == -1)
			{
				throw new DataAccessException("CBaseResultSet", CacheErrors.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			ColumnDefinition definition = this.Connection.GetColumns().ItemAt(columnIndex);
			ColumnRef reference = definition.GetReference();
			// A column with no resolved reference, or a missing row, reads as null without any
			// conversion.
			if (reference == null || this.rows == null || this.rows.ItemAt(this.rowIndex) == null)
			{
				return null;
			}
			CachedResultSet.ColumnInfo info = this.columns[columnIndex];
			int ordinal = info.Ordinal;
			string text = null;
			IPropertyBag row = this.rows.ItemAt(this.rowIndex);
			// Once the absolute depth reaches rowLimit, type-16 reads of non-binary columns return
			// fixed placeholder text instead of data, cut to the column length minus one when the
			// column is shorter.
			if (this.rowLimit != -1 && this.GetDepth() >= this.rowLimit && typeCode == 16 && !reference.GetColumnInfo().IsBinary())
			{
				text = "N/A-Trial Version";
				if (reference.GetColumnInfo().GetLength() < "N/A-Trial Version".Length)
				{
					text = "N/A-Trial Version".Substring(0, reference.GetColumnInfo().GetLength() - 1);
				}
			}
			else
			{
				// A mapped ordinal reads straight from the row's value list; an ordinal past the
				// end leaves the text null. Unmapped columns are read from the row's document
				// through the descriptor, and only when the row is not indexed.
				if (ordinal > -1)
				{
					ArrayList values = ((CacheRowWriter)row).GetValues();
					if (values.Count > ordinal)
					{
						text = (string)values[ordinal];
					}
				}
				else
				{
					if (!row.IsIndexed())
					{
						text = ((CacheRowWriter)row).GetDocument().GetText(info.Descriptor, true);
					}
				}
			}
			// A computed expression replaces the stored text. When its declared result type equals
			// the requested type, the raw value is returned; otherwise, including when no result
			// type is declared (-99), it is turned into text and converted below.
			if (reference.Expression != null && reference.IsComputed)
			{
				try
				{
					int resultType = -99;
					if (reference.Expression.GetResultType() != null)
					{
						resultType = reference.Expression.GetResultType().GetTypeCode();
					}
					object value = reference.Expression.Evaluate(row);
					if (resultType == typeCode)
					{
						return value;
					}
					text = this.SecondaryState.ToText(value);
				}
				catch (Exception ex)
				{
					throw new DataAccessException("", ErrorMessages2.FromException(ex));
				}
			}
			else
			{
				// A default expression, evaluated with no row, replaces the stored text for
				// columns that declare one.
				if (reference.DefaultValue != null && reference.HasDefault)
				{
					text = reference.DefaultValue.Evaluate(null);
				}
			}
			DataProvider.ColumnInfo column = reference.GetColumnInfo();
			if (typeCode == 1)
			{
				// Type 1 reads of columns with data type 1 and subtype 3 go through ReadBinary
				// only when a source reader exists; otherwise they fall through to normal
				// conversion.
				if (column.GetDataType() == 1 && column.GetSubType() == 3)
				{
					ReaderBase reader = (this.Source == null) ? null : this.Source.GetReader();
					if (reader != null)
					{
						return this.ReadBinary(reader, column, columnIndex, text);
					}
				}
			}
			object result;
			try
			{
				// Type 16 output is formatted by the column's data type: 6 with the default
				// format, using local conversion when useIndependentTime is set; 5 as yyyy-MM-dd;
				// 17 as HH:mm:ss, with .fff added only when milliseconds are above zero; 1 as the
				// raw text. A null column falls through to the general conversion.
				if (typeCode == 16)
				{
					if (column != null)
					{
						int dataType = column.GetDataType();
						if (dataType == 6)
						{
							DateFormatter timestamp;
							if (NameUtil.ToBoolean(column.GetProperty("useIndependentTime"), false))
							{
								timestamp = (DateFormatter)this.SecondaryState.ConvertLocal(text, dataType, format, false);
							}
							else
							{
								timestamp = (DateFormatter)this.SecondaryState.Convert(text, dataType, format);
							}
							result = this.PrimaryState.Format(timestamp);
							return result;
						}
						if (dataType == 5)
						{
							DateFormatter date = (DateFormatter)this.SecondaryState.Convert(text, dataType, format);
							result = this.PrimaryState.Format(date, "yyyy-MM-dd");
							return result;
						}
						if (dataType == 17)
						{
							DateFormatter time = (DateFormatter)this.SecondaryState.Convert(text, dataType, format);
							string pattern;
							if (time.GetMilliseconds() > 0)
							{
								pattern = "HH:mm:ss.fff";
							}
							else
							{
								pattern = "HH:mm:ss";
							}
							result = this.PrimaryState.Format(time, pattern);
							return result;
						}
						if (dataType == 1)
						{
							result = text;
							return result;
						}
						object converted = this.SecondaryState.Convert(text, dataType, format);
						result = this.PrimaryState.Format(converted);
						return result;
					}
				}
				else
				{
					if ((typeCode == 5 || typeCode == 6 || typeCode == 17) && column != null)
					{
						// Empty or null text for types 5, 6 and 17 gives year 1, month 1, day 1
						// when MinimumDateTime is set; otherwise null for nullable columns and
						// that same minimum value for others.
						if (text == null || text.Equals(""))
						{
							if (this.Options.GetBoolSetting("MinimumDateTime", false))
							{
								result = new DateFormatter(1, 1, 1, 0, 0, 0, 0);
								return result;
							}
							if (column.IsNullable())
							{
								result = null;
								return result;
							}
							result = new DateFormatter(1, 1, 1, 0, 0, 0, 0);
							return result;
						}
						else
						{
							int dataType = column.GetDataType();
							bool independentTime = false;
							if (dataType == 6)
							{
								independentTime = NameUtil.ToBoolean(column.GetProperty("useIndependentTime"), false);
							}
							if (independentTime)
							{
								result = this.SecondaryState.ConvertLocal(text, dataType, format, false);
								return result;
							}
							// Other data types under these requests are converted by the requested
							// type code below.
							if (dataType == 5 || dataType == 6)
							{
								result = this.SecondaryState.Convert(text, dataType, format);
								return result;
							}
						}
					}
				}
				result = this.SecondaryState.Convert(text, typeCode, format);
			}
			catch (Exception ex2)
			{
				// Conversion errors for type codes that IsIgnored accepts are logged and read as
				// null; any other error propagates.
				if (this.IsIgnored(typeCode))
				{
					if (this.Options != null)
					{
						this.Options.Log(ErrorMessages2.FromException(ex2), 0);
					}
					result = null;
				}
				else
				{
					throw ex2;
				}
			}
			return result;
		}
		internal ItemList<IPropertyBag> GetRows()
		{
			return this.rows;
		}
		public override int GetFieldCount()
		{
			// Counts rows in the current page, not columns.
			int result = (this.rows == null) ? 0 : this.rows.Size();
			return result;
		}
		protected internal void InitializeColumns()
		{
			Hashtable columnIndex = null;
			// Indexed rows carry a name-to-position table; only the first row's table is used, so
			// every row in the page is taken to share that layout.
			if (this.rows != null && this.rows.Size() > 0 && ((CacheRowWriter)this.rows.ItemAt(0)).IsIndexed())
			{
				columnIndex = ((CacheRowWriter)this.rows.ItemAt(0)).GetColumnIndex();
			}
			if (this.Connection == null)
			{
				this.columns = new CachedResultSet.ColumnInfo[0];
				return;
			}
			this.columns = new CachedResultSet.ColumnInfo[this.Connection.GetColumns().Size()];
			bool multipleTables = this.Connection.HasMultipleTables();
			for (int i = 0; i < this.Connection.GetColumns().Size(); i++)
			{
				CachedResultSet.ColumnInfo info = new CachedResultSet.ColumnInfo();
				ColumnRef reference = this.Connection.GetColumns().ItemAt(i).GetReference();
				if (columnIndex != null && reference.Name != null)
				{
					string key;
					// With several tables and unqualified names, a plain column is looked up as
					// lowercase "table.column". Example: base table Orders and column Id give
					// "orders.id". When the lowercase key is missing, the exact column name is
					// tried next.
					if (!this.qualifyNames && multipleTables && reference.Expression == null)
					{
						string tableName;
						if (this.useBaseTableName)
						{
							tableName = reference.GetColumnInfo().GetBaseTableName();
						}
						else
						{
							tableName = reference.GetColumnInfo().GetTableName();
						}
						key = (tableName + "." + reference.Name).ToLower();
					}
					else
					{
						key = reference.Name.ToLower();
					}
					object position = null;
					if (columnIndex.ContainsKey(key))
					{
						position = columnIndex[key];
					}
					else
					{
						if (columnIndex.ContainsKey(reference.Name))
						{
							position = columnIndex[reference.Name];
						}
					}
					if (position != null)
					{
						info.Ordinal = (int)position;
					}
					else
					{
						info.Ordinal = -1;
					}
				}
				else
				{
					info.Ordinal = -1;
					string path;
					// Without an index the column is found by path. For multiple tables a missing
					// table name falls back to the connection's table.
					if (multipleTables)
					{
						path = reference.GetColumnInfo().GetTableName();
						if (path == null)
						{
							TableRef table = this.Connection.GetTable();
							if (table != null)
							{
								path = table.GetName();
							}
						}
						path = path + "." + reference.Name;
					}
					else
					{
						path = reference.Name;
					}
					if (path != null)
					{
						path = NameUtil.NormalizeName(path, true);
						// When the normalized path does not parse, quotes are stripped from the
						// reference's own Name, which changes the shared reference, and the bare
						// name is parsed instead.
						if (reference != null && (info.Descriptor = Utilities.ParseColumn(path)) == null)
						{
							reference.Name = NameUtil.StripQuotes(reference.Name);
							info.Descriptor = Utilities.ParseColumn(reference.Name);
						}
					}
				}
				this.columns[i] = info;
			}
		}
		private bool FetchNextPage()
		{
			this.pageIndex++;
			// Pages already in the queue are replayed before the provider is asked for more, so a
			// rewound cursor does not read the provider again.
			if (this.pageQueue != null && this.pageIndex < this.pageQueue.GetCount())
			{
				CachedResultSet.CachedPage page = (CachedResultSet.CachedPage)this.pageQueue.GetItemAt(this.pageIndex);
				this.rowOffset += ((this.rows == null) ? 0 : this.rows.Size());
				this.columns = page.Columns;
				this.rows = page.Rows;
				this.rowIndex = 0;
				return true;
			}
			ItemList<IPropertyBag> nextRows = this.ReadNextBatch();
			// At the end the page becomes an empty list so later reads find no rows; rowOffset is
			// left unchanged.
			if (nextRows == null || nextRows.Size() == 0)
			{
				this.rows = new ItemList<IPropertyBag>();
				this.rowIndex = 0;
				return false;
			}
			this.rowOffset += ((this.rows == null) ? 0 : this.rows.Size());
			this.rows = nextRows;
			// Each new batch is mapped again, since its rows may be indexed differently.
			this.InitializeColumns();
			this.rowIndex = 0;
			if (this.pageQueue != null)
			{
				this.pageQueue.Enqueue(new CachedResultSet.CachedPage(this.columns, this.rows));
			}
			return true;
		}
		private ItemList<IPropertyBag> ReadNextBatch()
		{
			ItemList<IPropertyBag> result;
			if (this.provider == null)
			{
				result = null;
			}
			else
			{
				try
				{
					if (!this.provider.Advance())
					{
						result = null;
					}
					else
					{
						// Filters are refreshed only after Advance succeeds and before the new
						// rows are taken.
						for (int i = 0; i < this.pendingItems.Size(); i++)
						{
							this.pendingItems.ItemAt(i).RefreshItems();
						}
						result = this.provider.GetRows();
					}
				}
				catch (Exception ex)
				{
					this.Options.Log("Error: " + NameUtil.GetMessage(ex), 0);
					throw new DataAccessException("", ErrorMessages2.FromException(ex));
				}
			}
			return result;
		}
		private object ReadBinary(ReaderBase reader, DataProvider.ColumnInfo column, int columnIndex, string text)
		{
			// Binary values are kept per row; moving to another row throws away the whole cache.
			if (this.blobCache == null || this.blobRowIndex != this.GetDepth())
			{
				this.blobCache = new object[this.GetColumnCount()];
			}
			else
			{
				object cached = this.blobCache[columnIndex];
				if (cached is byte[])
				{
					return cached;
				}
				// DBNull marks a value already read as null, so the stream is not opened again.
				if (cached == DBNull.Value)
				{
					return null;
				}
			}
			IPropertyBag arguments = RowFactory.Create();
			arguments.Set("Value", text);
			object value = reader.OpenStream(this.Options, column, arguments);
			this.blobRowIndex = this.GetDepth();
			this.blobColumnIndex = columnIndex;
			if (value != null)
			{
				MemoryStream memoryStream = new MemoryStream();
				ColumnValue stream = (ColumnValue)value;
				// The stream is copied into memory in 1024-byte chunks and closed, and the byte
				// array is returned in its place.
				byte[] buffer = new byte[1024];
				while (true)
				{
					int read = stream.Read(buffer, 0, 1024);
					if (read <= 0)
					{
						break;
					}
					memoryStream.Write(buffer, 0, read);
				}
				stream.Close();
				value = memoryStream.ToArray();
			}
			this.blobCache[columnIndex] = ((value == null) ? DBNull.Value : value);
			return value;
		}
		private void ReleaseStream()
		{
			if (this.openStream != null)
			{
				try
				{
					// Close errors are ignored, and the field is cleared in any case.
					try
					{
						this.openStream.Close();
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					this.openStream = null;
				}
			}
			this.blobRowIndex = -1;
			this.blobColumnIndex = -1;
			this.blobCache = null;
		}
		internal sealed class ColumnInfo
		{
			/// <summary>
			/// Position in the indexed row's value list, or -1 when the column is read through
			/// Descriptor.
			/// </summary>
			public int Ordinal;
			public Column Descriptor;
			public ColumnInfo()
			{
			}
		}
		internal sealed class CachedPage : BatchItem
		{
			public CachedResultSet.ColumnInfo[] Columns;
			public ItemList<IPropertyBag> Rows;
			private int rowCount;
			public CachedPage(CachedResultSet.ColumnInfo[] columns, ItemList<IPropertyBag> rows)
			{
				this.Columns = columns;
				this.Rows = rows;
				// The count is taken at construction, so the priority stays the same after Flush
				// drops the rows.
				this.rowCount = rows.Size();
			}
			public override void Flush()
			{
				this.Rows = null;
			}
			public override int GetPriority()
			{
				int result = this.rowCount;
				return result;
			}
		}
	}
}
