/*
 * Wraps a MappedRowReader from a flashback change query and presents it with an extra
 * _cdatasync_end column that always reads as null. When includeOperation is set, it also adds an
 * extra _cdatasync_version column. Positions are translated through columnMap, which GetColumns
 * builds on its first call, so GetColumns must run before any value read; FieldCount reports 0
 * until then.
 */
namespace QueryEngine {
internal sealed class FlashbackCursor : DataReader
{
	private MappedRowReader reader;

	private ColumnDefinition3[] columns;

	/// <summary>
	/// Maps each exposed position to a source position; the end slot holds -1 and is never looked
	/// up, since reads at EndIndex return early.
	/// </summary>
	private int[] columnMap;

	private bool includeOperation;

	/// <summary>
	/// Each index stays -1 until GetColumns finds the matching column.
	/// </summary>
	internal int ActiveIndex;

	internal int StartIndex;

	internal int EndIndex;

	internal int OperationIndex;

	internal int VersionIndex;

	public FlashbackCursor(MappedRowReader reader, bool includeOperation)
	{
		ActiveIndex = -1;
		StartIndex = -1;
		EndIndex = -1;
		OperationIndex = -1;
		VersionIndex = -1;
		this.includeOperation = includeOperation;
		this.reader = reader;
	}

	public bool Read()
	{
		return reader.Read();
	}

	public bool HasRows()
	{
		return reader.HasRows();
	}

	/// <summary>
	/// The end column is always reported null without touching the source.
	/// </summary>
	public bool IsNull(int index)
	{
		return index == EndIndex || reader.IsNull(columnMap[index]);
	}

	public void Close()
	{
		if (reader != null)
		{
			reader.Close();
		}
	}

	public IColumnInfo[] GetColumns()
	{
		if (columns == null)
		{
			IColumnInfo[] source = reader.GetColumns();
			// Catalog, schema and table identity are taken from the first source column and reused
			// for every synthetic column.
			string catalog = source[0].GetCatalog();
			string schema = source[0].GetSchema();
			string table = source[0].GetTable();
			string baseTable = source[0].GetBaseTable();
			// Example: five source columns give six slots, or seven with the operation column.
			int size = includeOperation ? source.Length + 2 : source.Length + 1;
			columns = new ColumnDefinition3[size];
			columnMap = new int[size];
			// The assignments after the loop need the source to include _cdatasync_active and
			// _cdatasync_start; without them the index is -1 and indexing throws.
			if (!includeOperation)
			{
				for (int i = 0; i < source.Length; i++)
				{
					columns[i] = CreateMappedColumn(source[i], catalog, schema, table, baseTable);
					if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), "_cdatasync_start"))
					{
						StartIndex = i;
					}
					else if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), "_cdatasync_active"))
					{
						ActiveIndex = i;
					}
					// A column maps to the first source column with the same name ignoring case,
					// normally its own position, and is rebuilt from that column.
					for (int j = 0; j < source.Length; j++)
					{
						if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), source[j].GetName()))
						{
							columnMap[i] = j;
							columns[i] = CreateColumn(source[j]);
							break;
						}
					}
				}
				// Example: source version, ID, NAME, _cdatasync_active, _cdatasync_start puts
				// ActiveIndex at 3, StartIndex at 4 and the end column at 5.
				EndIndex = source.Length;
				columnMap[EndIndex] = -1;
				// The active, start and end columns are redefined with fixed type codes regardless
				// of what the source reported.
				columns[ActiveIndex] = new ColumnDefinition3(ActiveIndex, catalog, schema, table, baseTable, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[StartIndex] = new ColumnDefinition3(StartIndex, catalog, schema, table, baseTable, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[EndIndex] = new ColumnDefinition3(EndIndex, catalog, schema, table, baseTable, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
			else
			{
				for (int i = 0; i < source.Length; i++)
				{
					columns[i] = CreateMappedColumn(source[i], catalog, schema, table, baseTable);
					EndIndex = source.Length;
					// The version slot sits after the end slot; its map entry points at the source
					// column named like the SCN column or "version", so reading it returns that
					// value.
					VersionIndex = source.Length + 1;
					if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), "_cdatasync_start"))
					{
						StartIndex = i;
					}
					else if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), "_cdatasync_active"))
					{
						ActiveIndex = i;
					}
					else if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), "_cdatasync_operation"))
					{
						OperationIndex = i;
					}
					else if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), LogMinerCdcBase.ScnColumn) || StringUtil.EqualsIgnoreCase(columns[i].GetName(), "version"))
					{
						columnMap[VersionIndex] = i;
					}
					for (int j = 0; j < source.Length; j++)
					{
						if (StringUtil.EqualsIgnoreCase(columns[i].GetName(), source[j].GetName()))
						{
							columnMap[i] = j;
							columns[i] = CreateColumn(source[j]);
							break;
						}
					}
				}
				columnMap[EndIndex] = -1;
				columns[ActiveIndex] = new ColumnDefinition3(ActiveIndex, catalog, schema, table, baseTable, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[StartIndex] = new ColumnDefinition3(StartIndex, catalog, schema, table, baseTable, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[EndIndex] = new ColumnDefinition3(EndIndex, catalog, schema, table, baseTable, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[OperationIndex] = new ColumnDefinition3(OperationIndex, catalog, schema, table, baseTable, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
				// This definition takes the source position as its ordinal rather than the slot
				// index.
				columns[VersionIndex] = new ColumnDefinition3(columnMap[VersionIndex], catalog, schema, table, baseTable, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
		}
		return columns;
	}

	public object GetValue(int index)
	{
		// Reads at the end index yield null; all others go to the mapped source position.
		return (index == EndIndex) ? null : reader.GetValue(columnMap[index]);
	}

	public object GetMappedValue(int index, int type)
	{
		return (index == EndIndex) ? null : reader.GetMappedValue(columnMap[index], type);
	}

	public int FieldCount()
	{
		if (columns != null)
		{
			return columns.Length;
		}
		return 0;
	}

	public int RowCount()
	{
		return reader.RowCount();
	}

	public void ApplyFilter(IVisitor2 visitor)
	{
		reader.ApplyFilter(visitor);
	}

	private ColumnDefinition3 CreateColumn(IColumnInfo column)
	{
		return reader.CreateColumn(column);
	}

	private ColumnDefinition3 CreateMappedColumn(IColumnInfo column, string catalog, string schema, string table, string baseTable)
	{
		return reader.CreateMappedColumn(column, catalog, schema, table, baseTable);
	}
}
} // namespace QueryEngine
