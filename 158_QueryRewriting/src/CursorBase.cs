/*
 * Abstract row cursor that binds a DbObject's column definitions to ColumnDescriptors and reads
 * typed values for the current row. Prepare sets up a resolver if none was given, then BindColumns
 * fills M with one descriptor per definition and attaches metadata to each definition. Subclasses
 * supply the row count, the raw cell value and a way to switch to a new source. ReadValue first
 * tries name-keyed row data, and for one long-text case streams bytes through a reader type taken
 * from configuration and caches them per row. Otherwise it converts the raw value through the base
 * converters. Close and RestoreState reset the position and that per-row cache.
 */
using System;
using System.IO;

namespace QueryRewriting {
	internal abstract class CursorBase : ColumnReaderBase2 {
		protected internal DbObject metadata = null;
		protected internal MappingSpec provider = null;
		protected internal ColumnCollection<NamedReference> columnDefs = null;
		protected internal string[] columnNames = null;
		protected internal ResolverBase context = null;
		/// <summary>
		/// Zero-based current row. -1 means before the first row, and ReadValue refuses to read in
		/// that state.
		/// </summary>
		protected internal int position = -1;
		/// <summary>
		/// PagedCursor sets this when paging is enabled. RowSourceCursor reads it to decide whether
		/// to release its old source on SetSource.
		/// </summary>
		protected internal bool preserveState;
		private int fetchSize;
		/// <summary>
		/// Created lazily by GetDataReader and then reused for every long read.
		/// </summary>
		private Di cachedReader;
		private StreamWrapper openStream;
		/// <summary>
		/// cachedRow and cachedValues hold fetched long values for one row only. An entry of
		/// DBNull.Value records a fetch that produced nothing, so the fetch is not repeated.
		/// </summary>
		private int cachedRow;
		private int cachedColumn;
		private object[] cachedValues;
		/// <summary>
		/// Name-keyed values for the current row, used by ReadValue for any column that has an
		/// entry in columnNames.
		/// </summary>
		private IStringList rowData;

		public abstract override int GetRowCount();

		internal abstract void SetSource(object cache);

		protected internal abstract object ReadRawValue(int index);

		protected internal CursorBase(ConfigSource config, DbObject definition) : base(config, null) {
			metadata = definition;
			if (definition != null) {
				provider = definition.GetIdentifier();
				columnDefs = definition.GetDefinitionColumns();
			} else {
				provider = null;
				columnDefs = null;
			}
			fetchSize = -1;
			position = -1;
			cachedRow = -1;
			this.cachedColumn = -1;
			columnNames = null;
		}

		/// <summary>
		/// A context already supplied through SetContext is kept, which is how ResultSetBuilder
		/// injects its resolver. The context must exist before BindColumns, because every column is
		/// resolved through it.
		/// </summary>
		public virtual void Prepare(LookupTable<string, ColumnMapping> tables) {
			if (context == null) {
				context = new ResultResolver(base.W, metadata, tables, base.W.GetBoolProperty(ConnectionFlag.CaseInsensitiveLookup, false));
			}
			this.BindColumns(columnDefs);
			this.Y();
		}

		public void SetPreserveState(bool preserve) {
			preserveState = preserve;
		}

		public void SetFetchSize(int size) {
			fetchSize = size;
		}

		public void SetContext(ResolverBase resolver) {
			context = resolver;
		}

		/// <summary>
		/// columnNames is built only on the first call. It reads the metadata that BindColumns
		/// attached, so Prepare must run before this.
		/// </summary>
		public void SetRowData(IStringList data) {
			rowData = data;
			if (columnNames == null) {
				this.InitializeColumnNames();
			}
		}

		/// <summary>
		/// The base cursor has nothing to save. InMemoryCursor overrides this to return its rows
		/// and mappings.
		/// </summary>
		public virtual object SaveState() {
			object result = null;
			return result;
		}

		/// <summary>
		/// The argument is ignored here. Position and the long-value cache are cleared so the next
		/// read fetches again, and subclasses restore their own data before calling this.
		/// </summary>
		public virtual void RestoreState(object state) {
			position = -1;
			openStream = null;
			cachedRow = -1;
			this.cachedColumn = -1;
			cachedValues = null;
		}

		public override bool MovePrevious() {
			bool result;
			if (this.position > 0) {
				this.position--;
				result = true;
			} else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// With 3 rows, successive calls move position -1→0→1→2. The fourth call returns false and
		/// leaves position at 2. The level-6 log line shows the position before the move, counted
		/// from one.
		/// </summary>
		public override bool MoveNext() {
			int rowCount = this.GetRowCount();
			if (q != null && q.Vb() >= 6) {
				q.VV(6, LogCategory.SqlResultSet, "QueryRS.Cursor: {0} of {1}", new object[]
				{
					this.position + 1,
					rowCount
				});
			}
			bool result;
			if (this.position < rowCount - 1) {
				this.position++;
				result = true;
			} else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Accepts -1 through rowCount - 1. Any other index throws instead of returning false.
		/// </summary>
		public override bool SetPosition(int index) {
			int rowCount = this.GetRowCount();
			bool result;
			if (index >= -1 && index < rowCount) {
				this.position = index;
				result = true;
			} else {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "Index out of range: The index must be between 1 and {0}.", new object[]
				{
					0,
					rowCount
				});
			}
			return result;
		}

		/// <summary>
		/// Clears definitions and position, then closes any open stream through ReleaseCache before
		/// the base class closes.
		/// </summary>
		public override void Close() {
			metadata = null;
			provider = null;
			columnDefs = null;
			fetchSize = -1;
			position = -1;
			rowData = null;
			context = null;
			this.ReleaseCache();
			base.Close();
		}

		public override object GetValue(int index) {
			// -99 tells ReadValue to use the column's own type code, and scale -1 tells it to use
			// the column's offset where that applies.
			object result = this.ReadValue(index, -99, -1);
			return result;
		}

		public override object GetValueAs(int index, int targetType) {
			object result = this.ReadValue(index, targetType, -1);
			return result;
		}

		public override int GetFetchSize() {
			int result = fetchSize;
			return result;
		}

		public override int GetPosition() {
			int result = position;
			return result;
		}

		/// <summary>
		/// Only columns whose metadata has a non-empty chx get a name here. chx is set by
		/// CreateMetadata from the descriptor's "extension" property, and the other entries stay
		/// null so ReadValue falls back to ReadRawValue.
		/// </summary>
		private void InitializeColumnNames() {
			int count = columnDefs.j();
			columnNames = new string[count];
			for (int i = 0; i < columnDefs.j(); i++) {
				ColumnMetadata2 tableColumn = columnDefs.N(i).GetMetadata();
				if (!StringUtil.uu(tableColumn.chx)) {
					columnNames[i] = tableColumn.E().GetNativeTypeName();
				}
			}
		}

		/// <summary>
		/// A column the context cannot resolve throws, naming its alias if it is delimited or its
		/// name otherwise. A null list yields an empty M.
		/// </summary>
		public void BindColumns(ColumnCollection<NamedReference> columns) {
			int num = (columns == null) ? 0 : columns.j();
			M = new ColumnDescriptor[num];
			for (int i = 0; i < num; i++) {
				NamedReference tableColumn = columns.N(i);
				ColumnDescriptor colDesc = context.dI(provider, tableColumn);
				if (colDesc == null) {
					throw CacheErrorFactory.W(ErrorCode.QueryError, "The column '{0}' was not found.", new object[]
					{
						tableColumn.IsDelimited() ? tableColumn.GetAlias() : tableColumn.GetName()
					});
				}
				string dataSourceColumnName = colDesc.GetSchemaName();
				string header;
				// Without a schema name, both the source column name and the header are null.
				// Otherwise the header comes from the column's owner, then from the definition's
				// identifier, and only then from the schema name itself.
				if (StringUtil.uu(dataSourceColumnName)) {
					dataSourceColumnName = null;
					header = null;
				} else {
					MappingSpec textReference = tableColumn.GetOwner();
					if (textReference == null) {
						textReference = metadata.GetIdentifier();
					}
					header = ((textReference == null) ? dataSourceColumnName : textReference.v());
				}
				M[i] = ErrorInfo.FromErrorData(i, dataSourceColumnName, header, colDesc.GetNativeTypeName(), tableColumn.GetAlias(), colDesc);
				tableColumn.SetMetadata(this.CreateMetadata(tableColumn, M[i]));
			}
		}

		/// <summary>
		/// f starts as the descriptor's native type name, and later steps overwrite it in order.
		/// First comes the internal column name, when UseInternalColumnNames is on and the table
		/// name fails DefaultValues2.h. Next the select alias replaces it for any reference that is
		/// not a NamedExpression. Finally the alias replaces it again for delimited references
		/// under UseQuotedAliases. For a plain column aliased "Total" without PreserveColumnCase, f
		/// ends as "total".
		/// </summary>
		private ColumnMetadata2 CreateMetadata(NamedReference reference, ColumnDescriptor descriptor) {
			ColumnMetadata2 tableColumn = new ColumnMetadata2(descriptor);
			tableColumn.f = tableColumn.E().GetNativeTypeName();
			string columnNameFromSelect = reference.GetAlias();
			if (StringUtil.uu(tableColumn.f)) {
				tableColumn.f = "";
			}
			if (StringUtil.uu(columnNameFromSelect)) {
				columnNameFromSelect = "";
			}
			if (!base.W.GetBoolProperty(ConnectionFlag.PreserveColumnCase, false)) {
				columnNameFromSelect = columnNameFromSelect.ToLower();
			}
			string extName = tableColumn.E().GetStringProperty("extension");
			if (!StringUtil.uu(extName)) {
				tableColumn.chx = extName;
			}
			string tbl = tableColumn.E().GetSchemaName();
			// The table name falls back to provider.M() when the descriptor carries no schema
			// name.
			if (StringUtil.uu(tbl) && provider != null) {
				tbl = provider.M();
			}
			if (base.W != null && !StringUtil.uu(tbl) && base.W.GetBoolProperty(ConnectionFlag.UseInternalColumnNames, false) && !DefaultValues2.h(tbl)) {
				string internalColumnName = descriptor.GetStringProperty("internalcolumnname");
				if (!StringUtil.uu(internalColumnName)) {
					tableColumn.f = internalColumnName;
				}
			}
			if (!(reference is NamedExpression)) {
				tableColumn.f = columnNameFromSelect;
			}
			if (base.W.GetBoolProperty(ConnectionFlag.UseQuotedAliases, false) && provider != null && !DefaultValues2.h(provider.M()) && reference.IsDelimited()) {
				tableColumn.f = columnNameFromSelect;
			}
			return tableColumn;
		}

		private object ReadValue(int index, int targetType, int scale) {
			if (this.position == -1) {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "You must iterate through the result set and check for the next row before reading from it.", new object[0]);
			}
			ColumnDescriptor colDesc = M[index];
			// The value from GetColumnSize serves as the source type code that targetType is
			// compared against.
			int dataSrcT = colDesc.GetColumnSize();
			if (targetType == -99) {
				targetType = dataSrcT;
			}
			object value;
			// For type code 7, a scale of -1 is replaced by the descriptor's offset.
			if (dataSrcT == 7) {
				if (scale == -1) {
					scale = colDesc.GetOffset();
				}
			}
			// A value found in row data under the column's name is returned as it stands, with no
			// conversion.
			if (columnNames != null) {
				string colName = columnNames[index];
				if (!StringUtil.uu(colName)) {
					value = rowData.Hg(colName);
					return value;
				}
			}
			value = this.ReadRawValue(index);
			// When type 1 is requested from a type-1 column with precision 3 and a reader type is
			// configured, the raw string goes to ReadLongValue, and the resulting bytes are
			// returned without conversion.
			if (targetType == 1) {
				if (dataSrcT == 1 && colDesc.GetPrecision() == 3) {
					Di dataReader = this.GetDataReader();
					if (dataReader != null && value is string) {
						value = this.ReadLongValue(dataReader, colDesc, index, (string)value);
						return value;
					}
				}
			} else if (targetType == 14 && dataSrcT == 1) {
				throw CacheErrorFactory.W(ErrorCode.QueryError, MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					DefaultValues2.k(dataSrcT),
					DefaultValues2.k(targetType)
				}), new object[0]);
			}
			try {
				// For columns marked IsUnsigned, the target becomes TypeResolver2.i of the source
				// type. This happens when the caller asked for the source type itself or when
				// Comparison.x matches the target against it.
				bool isUnsigned = StringUtil.nw(colDesc.GetStringProperty("IsUnsigned"), false);
				if (isUnsigned) {
					int dtUnsigned = TypeResolver2.i(dataSrcT);
					if (targetType == dataSrcT || Comparison.x(targetType, dtUnsigned)) {
						targetType = dtUnsigned;
					}
				}
				value = base.G[index].Kw(value, targetType, scale);
				return value;
			} catch (Exception err) {
				// When j(targetType) holds, a failed conversion is logged and yields null.
				// Otherwise it throws, and when w is set the inner exception is not attached.
				if (this.j(targetType)) {
					if (q != null && q.Kd(0, LogCategory.SqlTransaction)) {
						q.VV(0, LogCategory.SqlTransaction, this.BuildConversionError(colDesc, value, targetType, dataSrcT, err), new object[0]);
					}
					value = null;
					return value;
				}
				string tempStr = this.BuildConversionError(colDesc, value, targetType, dataSrcT, err);
				if (base.w) {
					throw CacheErrorFactory.W(ErrorCode.QueryError, tempStr, new object[0]);
				}
				throw CacheErrorFactory.t(ErrorCode.QueryError, err, tempStr, new object[0]);
			}
		}

		/// <summary>
		/// When w is set, the offending value and the original exception text are left out of the
		/// message.
		/// </summary>
		private string BuildConversionError(ColumnDescriptor column, object value, int targetType, int sourceType, Exception error) {
			TextBuilder tempStr = new TextBuilder();
			if (base.w) {
				tempStr.ZT("Error obtaining value for column '").ZT(column.GetNativeTypeName()).ZT("'. ");
			} else {
				tempStr.ZT("Error obtaining value '").ZT(value).ZT("' for column '").ZT(column.GetNativeTypeName()).ZT("'. ");
			}
			tempStr.ZT("Failed to convert  to datatype: '").ZT(DefaultValues2.k(targetType)).ZT("'. The original datatype of the column is: '").ZT(DefaultValues2.k(sourceType)).ZT("'.");
			if (!base.w) {
				tempStr.ZT(" Original Exception: ").ZT(StringUtil.hR(error));
			}
			return tempStr.ToString();
		}

		/// <summary>
		/// On a repeat read of the same row, a cached byte[] or DBNull is returned directly.
		/// Anything else, or a move to a new row, triggers a fetch, and a new row replaces the
		/// whole cache array. The reader is called only when the connection is a DataConnection.
		/// </summary>
		private object ReadLongValue(Di reader, ColumnDescriptor column, int index, string text) {
			object value = null;
			if (cachedValues != null && cachedRow == this.GetPosition()) {
				value = cachedValues[index];
				if (value is byte[]) {
					return value;
				}
				if (value == DBNull.Value) {
					value = null;
					return value;
				}
			} else {
				cachedValues = new object[this.GetColumnCount()];
			}
			IStringList tab = StatementFactory.t();
			tab.QU("Value", text);
			if (base.W is DataConnection) {
				value = reader.Ky((DataConnection)base.W, column, tab);
			}
			cachedRow = this.GetPosition();
			this.cachedColumn = index;
			if (value != null) {
				MemoryStream memStream = new MemoryStream();
				StreamWrapper stream = (StreamWrapper)value;
				byte[] buffer = new byte[1024];
				// The stream is drained 1024 bytes at a time into memory and closed, so the caller
				// receives a plain byte array.
				while (true) {
					int nRead = stream.ReadInto(buffer, 0, 1024);
					if (nRead <= 0) {
						break;
					}
					memStream.Write(buffer, 0, nRead);
				}
				stream.CloseStream();
				value = memStream.ToArray();
			}
			// DBNull marks a fetch that produced null, so the next read of this row skips the
			// fetch.
			cachedValues[index] = ((value == null) ? DBNull.Value : value);
			return value;
		}

		/// <summary>
		/// Errors from closing the open stream are swallowed, and the field is cleared either way.
		/// </summary>
		private void ReleaseCache() {
			if (openStream != null) {
				try {
					openStream.CloseStream();
				} catch (Exception) {
				} finally {
					openStream = null;
				}
			}
			cachedRow = -1;
			this.cachedColumn = -1;
			cachedValues = null;
		}

		/// <summary>
		/// The type comes from the DataReaderType property and is created with its parameterless
		/// constructor. With no type configured this returns null, and ReadValue then converts the
		/// value normally.
		/// </summary>
		private Di GetDataReader() {
			if (cachedReader == null) {
				object dataReaderClass = base.W.ReadRawProperty(ConnectionFlag.DataReaderType);
				if (dataReaderClass != null) {
					cachedReader = (Di)Activator.CreateInstance((Type)dataReaderClass);
				}
			}
			return cachedReader;
		}

	}
}
