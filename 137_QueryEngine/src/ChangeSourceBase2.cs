/*
 * Serves row changes for one table from the database's row-version history, using a per-table
 * cache of the lowest and highest version numbers. GetVersionInfo fills the cache on first use: it
 * checks that the table is registered for flashback archiving, then reads its version range. The
 * version-check methods and GetChanges read from that cache, and GetChanges and Invalidate drop
 * the entry so the next lookup reloads a fresh range. Subclasses supply only the SQL text through
 * BuildQuery, which GetChanges runs in place of the cursor's original select.
 */
using System;

namespace QueryEngine {
internal abstract class ChangeSourceBase2 : IChangeSource
{
	/// <summary>
	/// Cached state for one table, matched by its quoted name ignoring case; both versions stay 0
	/// when the range query fails or returns nulls.
	/// </summary>
	public sealed class TableVersionInfo
	{
		public string QualifiedName;

		public long MinVersion;

		public long MaxVersion;

		public bool IsFlashbackEnabled = false;
	}

	private DatabaseMetaDataBase metadata;

	/// <summary>
	/// Cache searched linearly; entries are added by GetVersionInfo and removed by
	/// RemoveVersionInfo.
	/// </summary>
	private ItemList<TableVersionInfo> versionInfos = new ItemList<TableVersionInfo>();

	/// <summary>
	/// Returns the SQL that GetChanges executes; columns holds one entry per selected expression in
	/// select order, and info carries the version range to query.
	/// </summary>
	protected internal abstract string BuildQuery(TableVersionInfo info, IColumnInfo[] columns);

	public ChangeSourceBase2(DatabaseMetaDataBase metadata)
	{
		this.metadata = metadata;
	}

	public void OnAcknowledged(object sender, object state)
	{
	}

	/// <summary>
	/// Loads the cache entry if absent, so the first call for a table runs the flashback check and
	/// the range query.
	/// </summary>
	public string GetMinVersion(string catalog, string schema, string table)
	{
		return StringUtil.ToText(GetVersionInfo(catalog, schema, table).MinVersion);
	}

	public string GetCurrentVersion(string catalog, string schema, string table)
	{
		return StringUtil.ToText(GetVersionInfo(catalog, schema, table).MaxVersion);
	}

	public string GetVersionColumn(string catalog, string schema, string table)
	{
		return "version";
	}

	public virtual DataReader GetChanges(IResultCursor cursor, ExecutionContext context)
	{
		DataReader result = null;
		IColumnInfo[] array = null;
		// Only a cursor backed by a select statement is rewritten; otherwise nothing is executed
		// and the returned reader is built over a null result and null columns.
		if (cursor != null && cursor.GetTable() != null && cursor.GetTable().GetStatement() != null && cursor.GetTable().GetStatement().AsSelect() != null)
		{
			TableInfo table = cursor.GetTable().GetStatement().AsSelect().GetTable();
			TableVersionInfo info = GetVersionInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
			// A table that is not archived fails with a CdcException before any query runs.
			if (info != null && info.IsFlashbackEnabled)
			{
				// The full column list of the table is both the pool for name matching and the
				// column set handed to the returned reader.
				array = metadata.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
				NodeList<Expression> selected = cursor.GetTable().GetStatement().AsSelect().GetColumns();
				IColumnInfo[] array2 = new IColumnInfo[selected.ItemCount()];
				for (int i = 0; i < selected.ItemCount(); i++)
				{
					Expression column = selected.GetItem(i);
					// A wildcard must be the only selected item; with it, every table column is
					// selected in metadata order.
					if (column is ProjectionClause)
					{
						if (selected.ItemCount() > 1)
						{
							throw new CdcException("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
						}
						array2 = array;
						continue;
					}
					// Names are matched ignoring case; a selected name with no table column leaves
					// a null entry in array2.
					IColumnInfo[] array3 = array;
					foreach (IColumnInfo columnInfo in array3)
					{
						if (StringUtil.EqualsIgnoreCase(columnInfo.GetName(), column.GetName()))
						{
							array2[i] = columnInfo;
						}
					}
				}
				// A version bound in the where clause moves the lower end of the range. Example: a
				// filter on version bound to "1500" sets MinVersion to 1500, so the built query
				// asks for versions above 1500; text that does not parse keeps the cached minimum.
				CaptureFilter filter = cursor.GetTable().GetStatement().AsSelect().GetWhere();
				if (filter != null)
				{
					IParameterItem parameter = DbUtilities.FindMatchingParameter(context, (BoolConstant)DbUtilities.FindFirstMatch(filter, "version", false));
					info.MinVersion = StringUtil.ParseLong(parameter.GetStringValue(), info.MinVersion);
				}
				string query = BuildQuery(info, array2);
				// The cursor's table is replaced by the raw query, so the execution below runs the
				// built SQL instead of the original select.
				cursor.SetTable(new DbRequest(CommandParameter.FromSql(query), 1));
			}
			else
			{
				throw new CdcException("OracleFlashBack", "The feature is disabled");
			}
			result = metadata.ExecuteCursor(cursor, null, 0);
			// The range is dropped after each fetch so the next call reads a new maximum from the
			// database.
			RemoveVersionInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
		}
		return new MappedRowReader(result, array);
	}

	/// <summary>
	/// Classifies a version string against the cached range. Example with range 100 to 200: "250"
	/// or "50" is expired, "200" is current, "150" is valid; text that does not parse becomes -1,
	/// which is expired whenever the minimum is not negative.
	/// </summary>
	public int CheckVersion(string catalog, string schema, string table, object version)
	{
		if (version == null)
		{
			return DatabaseMetaDataBase.VersionValid;
		}
		long min = GetVersionInfo(catalog, schema, table).MinVersion;
		long max = GetVersionInfo(catalog, schema, table).MaxVersion;
		long num = StringUtil.ParseLong((string)version, -1L);
		if (num < min || num > max)
		{
			return DatabaseMetaDataBase.VersionExpired;
		}
		if (num == max)
		{
			return DatabaseMetaDataBase.VersionCurrent;
		}
		return DatabaseMetaDataBase.VersionValid;
	}

	/// <summary>
	/// Only the cached range is discarded; the version argument is not used.
	/// </summary>
	public void Invalidate(string catalog, string schema, string table, object version)
	{
		RemoveVersionInfo(catalog, schema, table);
	}

	public bool SupportsTruncate()
	{
		bool result = false;
		return result;
	}

	public bool SupportsBulkCopy()
	{
		bool result = false;
		return result;
	}

	public bool RequiresKeyColumns()
	{
		bool result = true;
		return result;
	}

	public void Reset()
	{
	}

	/// <summary>
	/// The key is the quoted name, and comparison ignores case, so "hr"."emp" and "HR"."EMP" share
	/// one entry.
	/// </summary>
	private TableVersionInfo GetVersionInfo(string catalog, string schema, string table)
	{
		string text = QuoteTableName(catalog, schema, table);
		if (versionInfos != null && versionInfos.CountItems() > 0)
		{
			for (int i = 0; i < versionInfos.CountItems(); i++)
			{
				if (StringUtil.EqualsIgnoreCase(versionInfos.GetAt(i).QualifiedName, text))
				{
					return versionInfos.GetAt(i);
				}
			}
		}
		TableVersionInfo info = new TableVersionInfo();
		info.QualifiedName = text;
		// Only the bare table name is checked, not catalog or schema.
		info.IsFlashbackEnabled = CheckFlashbackEnabled(table);
		// Failures in either step are logged inside those methods, so the entry is still cached,
		// with flashback off or a zero range.
		LoadVersionRange(info);
		versionInfos.Add(info);
		return info;
	}

	private bool CheckFlashbackEnabled(string table)
	{
		DataReader reader = null;
		IResultCursor cursor = null;
		string text = "";
		try
		{
			ExecutionContext parameters = new ExecutionContext();
			parameters.Add(new IParameterItem("@p1", 16, table));
			parameters.Add(new IParameterItem("@p2", 16, "ENABLED"));
			ComparisonNode nameCondition = new ComparisonNode(new ColumnExpression("TABLE_NAME"), CompareOp.Equal, (Expr)new BoolConstant("@p1"));
			ComparisonNode statusCondition = new ComparisonNode(new ColumnExpression("STATUS"), CompareOp.Equal, (Expr)new BoolConstant("@p2"));
			BinaryNode condition = new BinaryNode(nameCondition, LogicalOperator.And, statusCondition);
			NodeList<Expression> selected = new NodeList<Expression>();
			selected.Add(new ColumnExpression("TABLE_NAME", "TABLE_NAME", (Expr)null));
			JoinStatement select = new JoinStatement((EmptyDialect)null);
			select.SetFrom(new TableInfo("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
			select.SetColumns(selected);
			select.SetWhere(condition);
			SqlDialect dialect = SqlDialect.Create();
			dialect.Append(select);
			cursor = metadata.OpenCursor(new DbRequest(CommandParameter.FromSql(dialect.Build()), 1));
			reader = metadata.ExecuteCursor(cursor, parameters, 0);
			if (reader.HasRows())
			{
				// Only the first row's first column is read, as type 16.
				text = (string)reader.GetMappedValue(0, 16);
			}
		}
		catch (Exception ex)
		{
			metadata.Log(StringUtil.GetErrorMessage(ex), 2);
		}
		finally
		{
			// Closing and resetting are each guarded so a failure there does not replace the
			// result.
			if (reader != null)
			{
				try
				{
					reader.Close();
				}
				catch (Exception)
				{
				}
			}
			if (cursor != null)
			{
				try
				{
					cursor.Reset();
				}
				catch (Exception)
				{
				}
			}
		}
		return StringUtil.EqualsIgnoreCase(text, table);
	}

	/// <summary>
	/// Reads the lowest and highest start version across the table's whole version history, finding
	/// the result columns by their aliases.
	/// </summary>
	private void LoadVersionRange(TableVersionInfo info)
	{
		DataReader reader = null;
		IResultCursor cursor = null;
		try
		{
			SqlBuilder builder = new SqlBuilder();
			builder.Append("SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");
			builder.Append(info.QualifiedName);
			builder.Append(" versions between SCN MINVALUE AND MAXVALUE");
			SqlDialect dialect = SqlDialect.Create();
			dialect.Append(new ParameterValue(new SqlText(builder.ToString()), (EmptyDialect)null));
			cursor = metadata.OpenCursor(new DbRequest(CommandParameter.FromSql(dialect.Build()), 1));
			reader = metadata.ExecuteCursor(cursor, null, 0);
			ColumnMetadataCollection columns = new ColumnMetadataCollection(reader.GetColumns());
			int minIndex = columns.IndexOfColumnByName("MINIMUM_VERSION", null);
			int maxIndex = columns.IndexOfColumnByName("CURRENT_VERSION", null);
			if (reader.HasRows())
			{
				if (minIndex > -1)
				{
					object obj = reader.GetMappedValue(minIndex, 12);
					if (obj != null)
					{
						// The mapped value is unboxed straight to long, so the mapping for type 12
						// must return a boxed long or the cast throws and is logged below.
						info.MinVersion = (long)obj;
					}
				}
				if (maxIndex > -1)
				{
					object obj = reader.GetMappedValue(maxIndex, 12);
					if (obj != null)
					{
						info.MaxVersion = (long)obj;
					}
				}
			}
		}
		catch (Exception ex)
		{
			metadata.Log(StringUtil.GetErrorMessage(ex), 2);
		}
		finally
		{
			if (reader != null)
			{
				try
				{
					reader.Close();
				}
				catch (Exception)
				{
				}
			}
			if (cursor != null)
			{
				try
				{
					cursor.Reset();
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// Wraps each non-empty part in double quotes. Example: catalog null, schema HR, table EMP
	/// gives "HR"."EMP".
	/// </summary>
	private string QuoteTableName(string catalog, string schema, string table)
	{
		SqlBuilder builder = new SqlBuilder();
		if (!StringUtil.IsNullOrEmpty(catalog))
		{
			builder.Append("\"").Append(catalog).Append("\".");
		}
		if (!StringUtil.IsNullOrEmpty(schema))
		{
			builder.Append("\"").Append(schema).Append("\".");
		}
		builder.Append("\"").Append(table).Append("\"");
		return builder.ToString();
	}

	/// <summary>
	/// Removes the entries whose quoted name matches, ignoring case.
	/// </summary>
	private void RemoveVersionInfo(string catalog, string schema, string table)
	{
		string text = QuoteTableName(catalog, schema, table);
		if (versionInfos == null || versionInfos.CountItems() <= 0)
		{
			return;
		}
		for (int i = 0; i < versionInfos.CountItems(); i++)
		{
			if (StringUtil.EqualsIgnoreCase(versionInfos.GetAt(i).QualifiedName, text))
			{
				versionInfos.DeleteAt(i);
			}
		}
	}
}
} // namespace QueryEngine
