/*
 * Presents query results as a row cursor that can move forward, move back and seek.
 * ColumnResultSet is the shared base. Bind resolves the query's columns into metadata and
 * bindings, and ReadValue converts the current row's raw column text through the column readers.
 * ObjectResultSet takes its rows from a list of row records, and ReaderResultSet takes them from a
 * string grid. CachingResultSet wraps one of these and pulls further batches from a row source
 * into it through SetSource, adding rowOffset so positions count across batches. Bind has to run
 * before any read, and MoveNext or SeekRow has to leave Cursor off -1 before reading.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using QueryEngine;

namespace QueryEngine
{
	internal abstract class ColumnResultSet : DataReaderBase
	{
		protected internal IQueryNode Query;

		protected internal QueryField Table;

		protected internal ColumnList<ColumnBase> Columns2;

		protected internal string[] ColumnNames;

		protected internal ColumnResolverBase Resolver;

		/// <summary>
		/// Zero-based index into the current rows; -1 means before the first row, and ReadValue
		/// refuses to read in that state.
		/// </summary>
		protected internal int Cursor;

		/// <summary>
		/// Returned by GetAffectedRows; stays -1 until SetMaxRows is called.
		/// </summary>
		private int maxRows;

		private ValueConverter valueConverter;

		private IByteStream openStream;

		/// <summary>
		/// Row position whose converted binary values cachedValues holds; -1 means nothing is
		/// cached.
		/// </summary>
		private int cachedRow;

		private int cachedColumn;

		/// <summary>
		/// Per-column cache for ConvertBinaryValue: a byte[] is a converted value, DBNull.Value
		/// records a conversion that gave null, and null means not yet converted.
		/// </summary>
		private object[] cachedValues;

		/// <summary>
		/// When ColumnNames has an entry for a column, ReadValue reads that column from this row by
		/// name instead of from the row source.
		/// </summary>
		private ColumnSpec2 currentRow;

		public abstract override int GetPosition();

		internal abstract void SetSource(object source);

		protected internal abstract string GetColumnText(int column);

		/// <summary>
		/// A null query leaves Table and Columns2 null, and BuildColumnMetadata then yields an
		/// empty Columns array.
		/// </summary>
		protected internal ColumnResultSet(IConnectionSettings settings, IQueryNode query)
			: base(settings, null)
		{
			Query = query;
			if (query != null)
			{
				Table = query.bs();
				Columns2 = query.bF();
			}
			else
			{
				Table = null;
				Columns2 = null;
			}
			maxRows = -1;
			Cursor = -1;
			cachedRow = -1;
			cachedColumn = -1;
			ColumnNames = null;
		}

		/// <summary>
		/// A resolver set through SetResolver is kept; a new one is created only when none exists.
		/// Columns is filled before CreateColumnReaders runs.
		/// </summary>
		public virtual void Bind(SynchronizedTable<string, ColumnCollection2> tables)
		{
			if (Resolver == null)
			{
				Resolver = new ColumnResolver(Context, Query, tables, Context.Gy(SettingKey.CaseSensitiveColumns, false));
			}
			BuildColumnMetadata(Columns2);
			CreateColumnReaders();
		}

		public void SetMaxRows(int rows)
		{
			maxRows = rows;
		}

		public void SetResolver(ColumnResolverBase resolver)
		{
			Resolver = resolver;
		}

		public void SetCurrentRow(ColumnSpec2 row)
		{
			currentRow = row;
			// Names are built only on the first call; later rows reuse the same ColumnNames array.
			if (ColumnNames == null)
			{
				BuildColumnNames();
			}
		}

		/// <summary>
		/// The base class keeps no batch state, so there is nothing to save.
		/// </summary>
		public virtual object SaveState()
		{
			object result = null;
			return result;
		}

		/// <summary>
		/// The state argument is ignored here. The cursor returns to before the first row and the
		/// binary cache is dropped, so values from a previous batch are not reused.
		/// </summary>
		public virtual void RestoreState(object state)
		{
			Cursor = -1;
			openStream = null;
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
		}

		/// <summary>
		/// Stops at row 0: from Cursor 0 or -1 it returns false and leaves the cursor where it is.
		/// </summary>
		public override bool MovePrevious()
		{
			bool result;
			if (Cursor > 0)
			{
				Cursor--;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// With 3 rows the cursor goes -1, 0, 1, 2, and the fourth call returns false with Cursor
		/// left at 2. The log line shows Cursor + 1 before the move.
		/// </summary>
		public override bool MoveNext()
		{
			int num = GetPosition();
			bool result;
			if (ErrorLog != null)
			{
				ErrorLog.LogDetail(6, "[ |Q-Id]\t[SQL |ResSet] ", "QueryRS.Cursor: " + (Cursor + 1) + " of " + num, "SQL ", "ResSet");
			}
			if (Cursor < num - 1)
			{
				Cursor++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Accepts -1, which rewinds to before the first row, up to count - 1. Any other row throws
		/// instead of returning false.
		/// </summary>
		public override bool SeekRow(int row)
		{
			int num = GetPosition();
			bool result;
			if (row >= -1 && row < num)
			{
				Cursor = row;
				result = true;
			}
			else
			{
				throw new SinkException("QueryResultSet", ErrorFactory.R("Index out of range: The index must be between 1 and {0}.", new object[2] { 0, num }));
			}
			return result;
		}

		public override void Dispose()
		{
			Query = null;
			Table = null;
			Columns2 = null;
			maxRows = -1;
			Cursor = -1;
			currentRow = null;
			Resolver = null;
			ReleaseStream();
			base.Dispose();
		}

		/// <summary>
		/// -99 tells ReadValue to take the data type from the column metadata, and a scale of -1
		/// tells it to derive the scale.
		/// </summary>
		public override object GetValue(int column)
		{
			object result = this.ReadValue(column, -99, -1);
			return result;
		}

		public override object GetScaledValue(int column, int dataType)
		{
			object result = this.ReadValue(column, dataType, -1);
			return result;
		}

		public override int GetAffectedRows()
		{
			int result = maxRows;
			return result;
		}

		public override int GetPosition2()
		{
			int result = Cursor;
			return result;
		}

		/// <summary>
		/// A column gets a name only when StringUtil.yv(binding.ffb) is false. The other entries
		/// stay null, and ReadValue falls back to GetColumnText for them.
		/// </summary>
		private void BuildColumnNames()
		{
			int num = Columns2.C();
			ColumnNames = new string[num];
			for (int i = 0; i < num; i++)
			{
				ColumnBinding binding = Columns2.t(i).p();
				if (!StringUtil.yv(binding.ffb))
				{
					ColumnNames[i] = binding.n().GetDisplayName();
				}
			}
		}

		/// <summary>
		/// Resolves each query column against Table and throws if one is not found. When the column
		/// has a schema name, the descriptor gets the schema plus the alias of the item's table
		/// (falling back to the query's table, or to the schema itself if there is no table). For
		/// example, schema "S" with table alias "t" gives FromDescriptor(i, "S", "t", ...). The
		/// binding is then attached to the item.
		/// </summary>
		private void BuildColumnMetadata(ColumnList<ColumnBase> items)
		{
			int num = ((items != null) ? items.C() : 0);
			Columns = new ColumnMetadata[num];
			for (int i = 0; i < num; i++)
			{
				ColumnBase item = items.t(i);
				ColumnMetadata column = Resolver.ResolveColumn(Table, item);
				if (column == null)
				{
					string format = "The column '{0}' was not found.";
					object[] array = new object[1];
					object[] array2 = array;
					int num2 = 0;
					object obj;
					// The error message names the explicit alias if there is one; otherwise it
					// uses item.h().
					if (!item.HasExplicitAlias())
					{
						obj = item.h();
					}
					else
					{
						string text = item.n();
						obj = text;
					}
					array2[num2] = obj;
					throw ErrorFactory.q("", format, array);
				}
				string schema = column.GetSchemaName();
				string text2;
				string text3;
				if (StringUtil.yv(schema))
				{
					text2 = null;
					text3 = null;
				}
				else
				{
					QueryField field = item.GetTable();
					if (field == null)
					{
						field = Query.bs();
					}
					text2 = ((field == null) ? schema : field.GetAlias());
					text3 = schema;
				}
				Columns[i] = ExtendedDescriptor.FromDescriptor(i, text3, text2, column.GetDisplayName(), item.n(), column);
				item.O(CreateBinding(item, Columns[i]));
			}
		}

		/// <summary>
		/// binding.x starts as the display name. It may be replaced by the internalcolumnname facet
		/// when UseInternalColumnNames is on and the table name does not start with "sys_". It is
		/// then overwritten with the lower-cased item name for items that are not ResultColumn, or
		/// when UseColumnAliases is on and an explicit alias is given on a non-system table. Later
		/// assignments win, so reordering these steps changes the key.
		/// </summary>
		private ColumnBinding CreateBinding(ColumnBase item, ColumnMetadata column)
		{
			ColumnBinding binding = new ColumnBinding(column);
			binding.x = binding.n().GetDisplayName();
			string text = item.n();
			if (StringUtil.yv(binding.x))
			{
				binding.x = "";
			}
			if (StringUtil.yv(text))
			{
				text = "";
			}
			text = text.ToLower();
			// The extension facet is copied into ffb only when StringUtil.yv rejects it as empty.
			// ObjectResultSet.BuildColumnMaps then gives such columns ordinal -2 and an accessor.
			string text2 = binding.n().GetFacetValue("extension");
			if (!StringUtil.yv(text2))
			{
				binding.ffb = text2;
			}
			string text3 = binding.n().GetSchemaName();
			if (StringUtil.yv(text3) && Table != null)
			{
				text3 = Table.GetColumnName();
			}
			if (Context != null && !StringUtil.yv(text3) && Context.Gy(SettingKey.UseInternalColumnNames, false) && !text3.ToLower().StartsWith("sys_"))
			{
				string text4 = column.GetFacetValue("internalcolumnname");
				if (!StringUtil.yv(text4))
				{
					binding.x = text4;
				}
			}
			if (!(item is ResultColumn))
			{
				binding.x = text;
			}
			if (Context.Gy(SettingKey.UseColumnAliases, false) && Table != null && !SchemaHelper.IsSystemTableName(Table.GetColumnName()) && item.HasExplicitAlias())
			{
				binding.x = text;
			}
			return binding;
		}

		/// <summary>
		/// Fails when no row is current. For type codes 7, 8 and 15 a scale of -1 is replaced by
		/// the metadata's GetStoreIndex value. Named columns from currentRow are returned as
		/// strings with no conversion.
		/// </summary>
		private object ReadValue(int column, int dataType, int scale)
		{
			ColumnMetadata metadata = null;
			if (Cursor == -1)
			{
				throw new SinkException("CBaseResultSet", ErrorFactory.R("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			if (dataType == -99)
			{
				metadata = Columns[column];
				dataType = metadata.GetPrecision();
			}
			int num = dataType;
			if (num == 7 || num == 8 || num == 15)
			{
				if (scale == -1)
				{
					if (metadata == null)
					{
						metadata = Columns[column];
					}
					scale = metadata.GetStoreIndex();
				}
			}
			if (ColumnNames != null)
			{
				string text = ColumnNames[column];
				if (!StringUtil.yv(text))
				{
					return currentRow.GetString(text);
				}
			}
			string text2 = GetColumnText(column);
			if (metadata == null)
			{
				metadata = Columns[column];
			}
			// Type code 1 with precision 1 and scale 3 goes through the configured ValueConverter
			// when there is one. Otherwise it falls through to the ordinary column reader.
			if (dataType == 1 && metadata.GetPrecision() == 1 && metadata.GetScale() == 3)
			{
				ValueConverter converter = GetValueConverter();
				if (converter != null)
				{
					return ConvertBinaryValue(converter, metadata, column, text2);
				}
			}
			try
			{
				return base.ColumnReaders[column].Vl(text2, dataType, scale);
			}
			catch (Exception ex)
			{
				TextBuilder message = new TextBuilder();
				if (HideCustomerData)
				{
					message.NV("Error obtaining value for column '" + metadata.GetDisplayName() + "'. ");
				}
				else
				{
					message.NV("Error obtaining value '" + text2 + "' for column '" + metadata.GetDisplayName() + "'. ");
				}
				message.NV("Failed to convert  to datatype: '" + SchemaHelper.GetTypeName(dataType) + "'. The original datatype of the column is: '" + SchemaHelper.GetTypeName(metadata.GetPrecision()) + "'.");
				if (!HideCustomerData)
				{
					message.NV(" Original Exception: " + StringUtil.vb(ex));
				}
				if (IsIgnoredType(dataType))
				{
					if (ErrorLog != null)
					{
						ErrorLog.LogDetail(0, "[ |Q-Id]\t[SQL |Transc] ", message.ToString(), "SQL ", "Transc");
					}
					return null;
				}
				if (HideCustomerData)
				{
					throw new SinkException("", message.ToString());
				}
				throw new SinkException("", message.ToString(), ex);
			}
		}

		/// <summary>
		/// Results are cached per row: moving to another row allocates a fresh array sized to the
		/// column count. A repeat read in the same row returns the cached byte[], or null for a
		/// cached DBNull, without calling the converter again. The converter runs only when Context
		/// is a DataConnection. Its stream is drained in 1024-byte chunks into one array.
		/// </summary>
		private object ConvertBinaryValue(ValueConverter converter, ColumnMetadata column, int index, string text)
		{
			object obj = null;
			if (cachedValues == null || cachedRow != GetPosition2())
			{
				cachedValues = new object[GetColumnCount()];
			}
			else
			{
				obj = cachedValues[index];
				if (obj is byte[])
				{
					return obj;
				}
				if (obj == DBNull.Value)
				{
					return null;
				}
			}
			ColumnSpec2 parameters = SchemaFactory.CreateReader();
			parameters.SetValue("Value", text);
			if (Context is DataConnection)
			{
				obj = converter.VG(Context as DataConnection, column, parameters);
			}
			cachedRow = GetPosition2();
			cachedColumn = index;
			if (obj != null)
			{
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				IByteStream stream = (IByteStream)obj;
				byte[] buffer = new byte[1024];
				while (true)
				{
					int num = stream.d(buffer, 0, 1024);
					if (num <= 0)
					{
						break;
					}
					memoryStream.Write(buffer, 0, num);
				}
				stream.NK();
				obj = memoryStream.ToArray();
			}
			// null is stored as DBNull.Value so that "converted to null" can be told apart from
			// "not converted yet".
			cachedValues[index] = ((obj == null) ? DBNull.Value : obj);
			return obj;
		}

		/// <summary>
		/// Any exception from the stream call is swallowed and the field is cleared regardless, so
		/// Dispose always reaches base.Dispose.
		/// </summary>
		private void ReleaseStream()
		{
			if (openStream != null)
			{
				try
				{
					openStream.NK();
				}
				catch (Exception)
				{
				}
				finally
				{
					openStream = null;
				}
			}
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
		}

		/// <summary>
		/// The converter is created once from the type in the settings. If no type is set, null is
		/// returned and the setting is checked again on each call.
		/// </summary>
		private ValueConverter GetValueConverter()
		{
			if (valueConverter == null)
			{
				object type = ((AdapterOptions)Context).HD(SettingKey.ValueConverterType);
				if (type != null)
				{
					valueConverter = (ValueConverter)Activator.CreateInstance((Type)type);
				}
			}
			return valueConverter;
		}
	}
	/// <summary>
	/// Reads rows from a list of records. Each column is mapped by BuildColumnMaps either to a
	/// position in a list row or to an accessor on the row's record.
	/// </summary>
	internal sealed class ObjectResultSet : ColumnResultSet
	{
		internal sealed class ColumnMap
		{
			/// <summary>
			/// A value of 0 or more indexes the row's array list. Negative values (-1 for a named
			/// lookup, -2 for extension columns) read through Accessor, and only for rows that are
			/// not list items.
			/// </summary>
			public int Ordinal;

			public KnownAttribute Accessor;

			public ColumnMap()
			{
			}
		}

		/// <summary>
		/// Snapshot returned by SaveState and stored per batch by CachingResultSet, so that a batch
		/// can be restored without rebuilding its maps.
		/// </summary>
		internal sealed class ResultSetState
		{
			public TypedList<ColumnSpec2> Rows;

			public ObjectResultSet.ColumnMap[] ColumnMaps;

			public ResultSetState()
			{
			}
		}

		private ColumnMap[] columnMaps;

		private TypedList<ColumnSpec2> rows;

		/// <summary>
		/// Compared by reference only: a text value that is this exact object is returned as null.
		/// </summary>
		private object nullMarker;

		private bool unqualifiedNames;

		private bool useSchemaQualifier;

		private bool qualifyColumns;

		public ObjectResultSet(IConnectionSettings settings, IQueryNode query, TypedList<ColumnSpec2> items)
			: base(settings, query)
		{
			rows = items;
			unqualifiedNames = false;
			useSchemaQualifier = true;
			qualifyColumns = false;
		}

		public override void Bind(SynchronizedTable<string, ColumnCollection2> tables)
		{
			base.Bind(tables);
			BuildColumnMaps();
		}

		/// <summary>
		/// Maps are rebuilt because list ordinals come from the new first row's hashtable. The
		/// cursor is then reset to before the first row.
		/// </summary>
		internal override void SetSource(object source)
		{
			rows = (TypedList<ColumnSpec2>)source;
			columnMaps = null;
			BuildColumnMaps();
			base.RestoreState(null);
			SeekRow(-1);
		}

		public void SetNullMarker(object marker)
		{
			nullMarker = marker;
		}

		public void SetQualifyColumns(bool value)
		{
			qualifyColumns = value;
		}

		public void SetUnqualifiedNames(bool value)
		{
			unqualifiedNames = value;
		}

		public void SetUseSchemaQualifier(bool value)
		{
			useSchemaQualifier = value;
		}

		public override int GetPosition()
		{
			int result = ((rows != null) ? rows.CountItems() : 0);
			return result;
		}

		public override object SaveState()
		{
			ResultSetState value = new ResultSetState
			{
				ColumnMaps = columnMaps,
				Rows = rows
			};
			object result = value;
			return result;
		}

		public override void RestoreState(object state)
		{
			ResultSetState saved = (ResultSetState)state;
			columnMaps = saved.ColumnMaps;
			rows = saved.Rows;
			base.RestoreState(state);
		}

		public override bool MovePrevious()
		{
			bool result;
			if (rows == null)
			{
				result = false;
			}
			else
			{
				result = base.MovePrevious();
			}
			return result;
		}

		public override bool MoveNext()
		{
			bool result;
			if (rows == null)
			{
				result = false;
			}
			else
			{
				result = base.MoveNext();
			}
			return result;
		}

		public override void Dispose()
		{
			if (!IsDisposed)
			{
				columnMaps = null;
				rows = null;
				base.Dispose();
			}
		}

		/// <summary>
		/// Returns null when the row is missing, when the ordinal is beyond the list's length, or
		/// for a list row whose ordinal is negative.
		/// </summary>
		protected internal override string GetColumnText(int column)
		{
			ColumnMap map = columnMaps[column];
			int ordinal = map.Ordinal;
			string text = null;
			ColumnSpec2 row = rows.GetAt(Cursor);
			string result;
			if (row == null)
			{
				result = null;
			}
			else
			{
				if (ordinal > -1)
				{
					ArrayList arrayList = ((RecordItem)row).GetArrayList();
					if (arrayList.Count > ordinal)
					{
						text = (string)arrayList[ordinal];
					}
				}
				else if (!row.IsListItem())
				{
					text = ((RecordItem)row).GetRecord().HK(map.Accessor, true);
				}
				if (this.nullMarker != null && object.ReferenceEquals(this.nullMarker, text))
				{
					result = null;
				}
				else
				{
					result = text;
				}
			}
			return result;
		}

		/// <summary>
		/// The hashtable comes from the first row only when that row is a list item. Lookup tries
		/// the lower-cased key first and then binding.x as it is. For example, with qualifyColumns
		/// on, unqualifiedNames off and useSchemaQualifier on, catalog "Sales" and x "Amount" give
		/// the key "sales.amount". Without a hashtable, the accessor is built from the (optionally
		/// qualified) name. If that yields null, binding.x is rewritten through StringUtil.yu and
		/// tried again.
		/// </summary>
		private void BuildColumnMaps()
		{
			Hashtable hashtable = null;
			if (rows != null && rows.CountItems() > 0 && ((RecordItem)rows.GetAt(0)).IsListItem())
			{
				hashtable = ((RecordItem)rows.GetAt(0)).GetHashtable();
			}
			if (Columns2 == null)
			{
				columnMaps = new ColumnMap[0];
				return;
			}
			columnMaps = new ColumnMap[Columns2.C()];
			for (int i = 0; i < Columns2.C(); i++)
			{
				ColumnMap map = new ColumnMap();
				ColumnBinding binding = Columns2.t(i).p();
				if (!StringUtil.yv(binding.ffb))
				{
					map.Ordinal = -2;
					map.Accessor = Helpers.HB(binding.x);
				}
				else if (hashtable != null && binding.x != null)
				{
					string key;
					if (!unqualifiedNames && qualifyColumns)
					{
						string qualifier = (useSchemaQualifier ? binding.n().GetCatalogName() : binding.n().GetSchemaName());
						if (StringUtil.yv(qualifier))
						{
							key = binding.x.ToLower();
						}
						else
						{
							key = (qualifier + "." + binding.x).ToLower();
						}
					}
					else
					{
						key = binding.x.ToLower();
					}
					object obj = null;
					if (hashtable.ContainsKey(key))
					{
						obj = hashtable[key];
					}
					else if (hashtable.ContainsKey(binding.x))
					{
						obj = hashtable[binding.x];
					}
					if (obj != null)
					{
						map.Ordinal = (int)obj;
					}
					else
					{
						map.Ordinal = -1;
					}
				}
				else
				{
					map.Ordinal = -1;
					string text;
					if (qualifyColumns)
					{
						string text2 = binding.n().GetSchemaName();
						if (text2 == null)
						{
							if (Table != null)
							{
								text2 = Table.GetColumnName();
							}
						}
						text = text2 + "." + binding.x;
					}
					else
					{
						text = binding.x;
					}
					if (text != null)
					{
						text = StringUtil.Au(text, true);
						if (binding != null && (map.Accessor = Helpers.HB(text)) == null)
						{
							binding.x = StringUtil.yu(binding.x);
							map.Accessor = Helpers.HB(binding.x);
						}
					}
				}
				columnMaps[i] = map;
			}
		}
	}
	/// <summary>
	/// Reads rows from a string grid: the grid supplies the row count, and the text at (Cursor,
	/// column).
	/// </summary>
	internal sealed class ReaderResultSet : ColumnResultSet
	{
		private StringGrid grid;

		public ReaderResultSet(IConnectionSettings settings, IQueryNode query, StringGrid source)
			: base(settings, query)
		{
			grid = source;
		}

		public override void Bind(SynchronizedTable<string, ColumnCollection2> tables)
		{
			base.Bind(tables);
		}

		public override int GetPosition()
		{
			int result;
			if (grid != null)
			{
				result = grid.Fe();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		protected internal override string GetColumnText(int column)
		{
			string result;
			if (grid != null)
			{
				result = grid.Im(Cursor, column);
			}
			else
			{
				result = null;
			}
			return result;
		}

		internal override void SetSource(object source)
		{
			// Switching grids resets the cursor and the binary cache so that the next MoveNext
			// starts at row 0.
			grid = (StringGrid)source;
			base.RestoreState(null);
			SeekRow(-1);
		}
	}
	internal sealed class CachingResultSet : DataReaderBase
	{
		/// <summary>
		/// Saved batch states in fetch order. validCount becomes the larger of its old value and
		/// count - fetchSize; for example, 5 states with fetchSize 2 give 3. States are never
		/// removed, and a non-zero validCount blocks rewinding through IsActive.
		/// </summary>
		internal sealed class RowCache
		{
			private TypedList<object> states;

			private int fetchSize;

			private int validCount;

			public RowCache(int size)
			{
				fetchSize = size;
				states = new TypedList<object>();
				validCount = 0;
			}

			public int GetValidCount()
			{
				int result = validCount;
				return result;
			}

			public void SetFetchSize(int size)
			{
				fetchSize = size;
				Trim();
			}

			public int GetFetchSize()
			{
				int result = fetchSize;
				return result;
			}

			public void Add(object state)
			{
				states.Add(state);
				Trim();
			}

			public object GetItem(int index)
			{
				object result = states.GetAt(index);
				return result;
			}

			public int GetCount()
			{
				int result = states.CountItems();
				return result;
			}

			private void Trim()
			{
				if (fetchSize <= 0)
				{
					return;
				}
				for (int i = validCount; i < GetCount() - fetchSize; i++)
				{
					validCount = i + 1;
				}
			}

			public void Reset()
			{
				states = new TypedList<object>();
				validCount = 0;
			}
		}

		private ReaderBase source;

		private TypedList<IStateSink> stateSinks;

		/// <summary>
		/// Index of the batch currently loaded into inner; 0 is the first batch.
		/// </summary>
		private int batchIndex;

		/// <summary>
		/// Total rows in the batches before the current one, added to inner's cursor to give the
		/// overall position.
		/// </summary>
		private int rowOffset;

		private CachingResultSet.RowCache cache;

		public CachingResultSet(IConnectionSettings settings, ReaderBase reader, ColumnResultSet resultSet)
			: base(settings, resultSet)
		{
			source = reader;
			batchIndex = 0;
			rowOffset = 0;
			stateSinks = new TypedList<IStateSink>();
		}

		/// <summary>
		/// A positive size enables batch caching and saves inner's current state as batch 0.
		/// Without it, rewinding is only possible on the first batch.
		/// </summary>
		public new void IsIgnoredType(int fetchSize)
		{
			if (fetchSize > 0)
			{
				cache = new RowCache(fetchSize);
				cache.Add(((ColumnResultSet)inner).SaveState());
			}
		}

		public override bool MoveNext()
		{
			bool result;
			if (inner.MoveNext())
			{
				result = true;
			}
			else
			{
				result = FetchNextBatch();
			}
			return result;
		}

		/// <summary>
		/// -1 rewinds through the cache when one exists; without a cache it works only while still
		/// on batch 0. Other rows become batch-local: with rowOffset 100, row 105 seeks inner row
		/// 5. Rows before the current batch throw, and rows past it throw from inner.
		/// </summary>
		public override bool SeekRow(int row)
		{
			bool result;
			if (row == -1)
			{
				if (cache != null && cache.GetCount() > 0)
				{
					result = IsActive();
				}
				else if (batchIndex > 0)
				{
					result = false;
				}
				else
				{
					rowOffset = 0;
					result = inner.SeekRow(-1);
				}
			}
			else
			{
				if (row < rowOffset)
				{
					throw new SinkException("QueryResultSet", ErrorFactory.R("Index out of range: The index must be between {0} and {1}.", new object[2]
					{
						rowOffset,
						rowOffset + ((DataReaderBase)inner).GetPosition() - 1
					}));
				}
				int b = row - rowOffset;
				result = inner.SeekRow(b);
			}
			return result;
		}

		/// <summary>
		/// Sinks are kept without duplicates and are passed this reader each time a new source row
		/// is read.
		/// </summary>
		public override void SetWarnings(IStateSink sink)
		{
			if (sink != null && !stateSinks.Contains(sink))
			{
				stateSinks.Add(sink);
			}
		}

		/// <summary>
		/// A failure while finishing the source is logged as a warning rather than rethrown, so
		/// base.Dispose still runs.
		/// </summary>
		public override void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}
			if (cache != null)
			{
				cache.Reset();
			}
			stateSinks.Clear();
			batchIndex = 0;
			rowOffset = 0;
			if (source != null)
			{
				try
				{
					source.Fo();
				}
				catch (Exception ex)
				{
					if (ErrorLog != null)
					{
						ErrorLog.LogText(1, "Warning", StringUtil.vb(ex));
					}
				}
			}
			base.Dispose();
		}

		public override int GetColumnCount()
		{
			int result = inner.GetColumnCount();
			return result;
		}

		public override ColumnMetadata[] GetColumns()
		{
			ColumnMetadata[] result = inner.GetColumns();
			return result;
		}

		/// <summary>
		/// Overall position, for example rowOffset 100 plus inner cursor 4 gives 104.
		/// </summary>
		public override int GetPosition2()
		{
			int result = rowOffset + ((ColumnResultSet)inner).GetPosition2();
			return result;
		}

		/// <summary>
		/// Takes a batch-local row. When it lies within the current batch, this also moves inner's
		/// cursor there.
		/// </summary>
		public override bool Contains(int row)
		{
			bool result;
			if (row >= -1 && row < GetLow())
			{
				inner.SeekRow(row);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override int GetLow()
		{
			int result = ((ColumnResultSet)inner).GetPosition();
			return result;
		}

		/// <summary>
		/// Changing the fetch size can raise validCount at once, which disables rewinding.
		/// </summary>
		public override void SetLow(int size)
		{
			if (cache != null)
			{
				cache.SetFetchSize(size);
			}
		}

		public override int GetHigh()
		{
			int result;
			if (cache != null)
			{
				result = cache.GetFetchSize();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Restores batch 0 and clears the offsets, but only while validCount is still 0.
		/// </summary>
		public override bool IsActive()
		{
			bool result;
			if (cache != null && cache.GetValidCount() == 0)
			{
				object value = cache.GetItem(0);
				((ColumnResultSet)inner).RestoreState(value);
				batchIndex = 0;
				rowOffset = 0;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override bool IsPaused()
		{
			bool result = FetchNextBatch();
			return result;
		}

		public override bool IsDone()
		{
			bool result = true;
			return result;
		}

		public ReaderBase GetRowSource()
		{
			ReaderBase result = source;
			return result;
		}

		/// <summary>
		/// Leaving a batch adds its row count to rowOffset before the next batch replaces it. A
		/// state already cached at the new index is restored. Otherwise the next source value is
		/// loaded; an empty batch triggers a recursive call that skips it, and a non-empty batch is
		/// added to the cache. Returns false once the source is exhausted.
		/// </summary>
		private bool FetchNextBatch()
		{
			batchIndex++;
			ColumnResultSet resultSet = (ColumnResultSet)inner;
			bool result;
			if (cache != null && batchIndex < cache.GetCount())
			{
				rowOffset += resultSet.GetPosition();
				resultSet.RestoreState(cache.GetItem(batchIndex));
				result = inner.MoveNext();
			}
			else
			{
				object obj = ReadNextSource();
				if (obj == null)
				{
					result = false;
				}
				else
				{
					rowOffset += resultSet.GetPosition();
					resultSet.SetSource(obj);
					if (!resultSet.MoveNext())
					{
						result = FetchNextBatch();
					}
					else
					{
						if (cache != null)
						{
							cache.Add(((ColumnResultSet)inner).SaveState());
						}
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when there is no source or it reports no more rows. Sinks are notified
		/// before the value is taken. Any exception is logged and rethrown wrapped in a
		/// SinkException.
		/// </summary>
		private object ReadNextSource()
		{
			if (source == null)
			{
				return null;
			}
			try
			{
				if (!source.Fm())
				{
					return null;
				}
				for (int num = 0; num < stateSinks.CountItems(); num++)
				{
					stateSinks.GetAt(num).Receive(this);
				}
				if (source is ExtendedRowSource)
				{
					return ((ExtendedRowSource)source).FD();
				}
				return source.FF();
			}
			catch (Exception ex)
			{
				if (ErrorLog != null)
				{
					ErrorLog.LogError(0, "", ex);
				}
				throw new SinkException("", ExceptionFormatter.R(ex), ex);
			}
		}
	}
}
