/*
 * Presents an in-memory list of HOT rows as a forward-only reader. Columns are either supplied by
 * the caller or derived from the rows' attribute names, sized from matching
 * connection.GetProcedureListing entries. MoveNext advances position from -1, and GetValue reads
 * the current row's attribute named by the column's ColumnName, joining multi-valued attributes
 * into one string.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal class QueryDataReader : DataReaderBase
{
	private RowList<HOT> columns = new RowList<HOT>();
	private RowList<HOT> rows = null;
	private RowList<HOT> procedureColumns = new RowList<HOT>();
	private int position = -1;
	private string separator = ";";
	private CacheConnection connection;
	private EntityMap<int, int> ordinalMap = new EntityMap<int, int>();
	public QueryDataReader(string tableName, RowList<HOT> columns, RowList<HOT> rows, CacheConnection connection)
	{
		this.rows = rows;
		this.connection = connection;
		try
		{
			// A failed listing is ignored; procedureColumns then keeps the empty list from its
			// initializer, and every column gets the defaults in CreateColumn.
			this.procedureColumns = connection.GetProcedureListing(tableName);
		}
		catch (Exception)
		{
		}
		// The connection's read-only mode decides whether each attribute contributes at most one
		// column.
		this.Initialize(tableName, columns, connection.IsReadOnlyMode());
	}

	private void Initialize(string tableName, RowList<HOT> columns, bool singleValues)
	{
		this.columns.Clear();
		bool hasColumns = columns.M() > 0;
		if (hasColumns)
		{
			// A supplied list with entries replaces the field outright; otherwise columns are
			// built from the rows.
			this.columns = columns;
		}
		else
		{
			this.BuildColumnsFromRows(tableName, singleValues);
		}
	}

	/// <summary>
	/// Walks every attribute of every row in order and adds each column name once, so ordinals
	/// follow first appearance across all rows. An attribute with several values yields a group
	/// column named attribute + "#" plus one column per value index built from StringUtil.ej(k +
	/// 1); an attribute with one value yields a column of its own name.
	/// </summary>
	private void BuildColumnsFromRows(string tableName, bool singleValues)
	{
		bool noRows = this.rows.M() == 0;
		if (!noRows)
		{
			int ordinal = 0;
			RowList<string> seen = new RowList<string>();
			for (int i = 0; i < this.rows.M(); i++)
			{
				HOT row = this.rows.s(i);
				string[] attributes = row.ListAttrs();
				for (int j = 0; j < attributes.Length; j++)
				{
					string attribute = attributes[j];
					int count = row.GetAttrCount(attribute);
					if (singleValues)
					{
						// With singleValues the count is clamped to 0 or 1, so no "#" columns
						// appear; a count of 3 becomes 1.
						count = ((count <= 0) ? 0 : 1);
					}
					bool isMultiValued = count > 1;
					if (isMultiValued)
					{
						string groupName = attribute + "#";
						bool isNew = !seen.Contains(groupName);
						if (isNew)
						{
							HOT column = this.CreateColumn(tableName, groupName, ordinal++);
							this.columns.Add(column);
							seen.Add(groupName);
						}
					}
					for (int k = 0; k < count; k++)
					{
						string columnName;
						bool indexed = count > 1;
						if (indexed)
						{
							columnName = attribute + "#" + StringUtil.ej(k + 1);
						}
						else
						{
							columnName = attribute;
						}
						bool isNew = !seen.Contains(columnName);
						if (isNew)
						{
							HOT column = this.CreateColumn(tableName, columnName, ordinal++);
							this.columns.Add(column);
							seen.Add(columnName);
						}
					}
				}
			}
		}
	}

	private HOT CreateColumn(string tableName, string columnName, int ordinal)
	{
		// A described entry supplies both the column name ("info:name") and the size
		// ("info:columnsize"); without one, the requested name and a size of "2000" are used.
		// Every column is typed "string".
		HOT described = this.FindProcedureColumn(columnName);
		string columnSize = null;
		bool isDescribed = described != null;
		if (isDescribed)
		{
			columnSize = described.GetAttr("info:columnsize");
		}
		bool noSize = columnSize == null || columnSize.Length <= 0;
		if (noSize)
		{
			columnSize = "2000";
		}
		HOT result = SchemaHelper.BuildColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), tableName, isDescribed ? described.GetAttr("info:name") : columnName, columnSize, ordinal, "string", false, true, null, "", "", "", false, null, false);
		return result;
	}

	private HOT FindProcedureColumn(string columnName)
	{
		ColumnEnumerator<HOT> enumerator = this.procedureColumns.t();
		HOT result;
		try
		{
			while (enumerator.MoveNext())
			{
				HOT candidate = enumerator.Current;
				// Matching uses TextUtil.e against "info:name", and the first match wins.
				bool differs = !TextUtil.e(columnName, candidate.GetAttr("info:name"));
				if (!differs)
				{
					result = candidate;
					return result;
				}
			}
		}
		finally
		{
			bool noEnumerator = enumerator == null;
			if (!noEnumerator)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		result = null;
		return result;
	}

	public override List<HOT> GetColumnList()
	{
		List<HOT> result = this.columns;
		return result;
	}

	public override DataTable GetScriptSchema()
	{
		DataTable result = MetadataQuery.BuildTable(this.columns);
		return result;
	}

	public override bool MoveNext()
	{
		bool result;
		bool noRows = this.rows == null;
		if (noRows)
		{
			result = false;
		}
		else
		{
			this.position++;
			// Each call advances even past the end, so once false, later calls keep returning
			// false.
			result = (this.position < this.rows.M());
		}
		return result;
	}

	public override bool HasCurrent()
	{
		bool result;
		bool noRows = this.rows == null;
		if (noRows)
		{
			result = false;
		}
		else
		{
			bool beforeFirst = this.position < 0;
			if (beforeFirst)
			{
				result = false;
			}
			else
			{
				bool pastLast = this.position >= this.rows.M();
				if (pastLast)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
		}
		return result;
	}

	public override object GetValue(int columnId)
	{
		// Only the column index is checked; the row is taken at the current position.
		bool outOfRange = columnId < 0 || columnId >= this.columns.M();
		if (outOfRange)
		{
			throw new Exception("IndexOutOfRangeException");
		}
		HOT column = this.columns.s(columnId);
		HOT row = this.rows.s(this.position);
		string attribute = column.GetAttr("ColumnName", 0);
		bool isVector = row.IsVectorItem();
		if (isVector)
		{
			// For vector items the ColumnName is lowercased before lookup.
			attribute = attribute.ToLower();
		}
		object value = null;
		int attrCount = row.GetAttrCount(attribute);
		bool isEmpty = attrCount == 0;
		if (isEmpty)
		{
			value = null;
		}
		else
		{
			bool isSingle = attrCount == 1;
			if (isSingle)
			{
				value = row.GetAttr(attribute);
			}
			else
			{
				// Every value is followed by the separator, including the last one: values "a" and
				// "b" give "a;b;".
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < attrCount; i++)
				{
					builder.UC(row.GetAttr(attribute, i));
					builder.UC(this.separator);
				}
				value = builder.ToString();
			}
		}
		return value;
	}

	public override void Close()
	{
		// After Close, MoveNext and HasCurrent return false because rows is null.
		this.rows = null;
		this.position = -1;
	}

	public override bool GetHasRows()
	{
		int count = this.rows.M();
		bool result = count > 0;
		return result;
	}

	public override int GetResultCount()
	{
		int result = this.rows.M();
		return result;
	}
}
