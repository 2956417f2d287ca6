/*
 * Builds the LogMiner query for delete-aware change capture, which returns only the latest change
 * for each primary key. An inner subquery mines every INSERT, UPDATE and DELETE row of the table
 * after the start SCN, together with a deleted flag. A second subquery keeps, for each key, the
 * row with the highest SCN and SEQUENCE#. A right join on SCN and SEQUENCE# combines the two, and
 * the outer select returns the SCN, the flag and the requested columns.
 */
namespace Compression
{
	internal class LogMinerDeleteCdc : LogMinerCdcBase
	{
		public LogMinerDeleteCdc(IOracleSession session) : base(session)
		{
		}

		/// <summary>
		/// The SCN filter text is appended twice, once per subquery, so the query holds two
		/// placeholders and CreateReader binds the start SCN to both. schema and table are quoted
		/// and escaped for the MINE_VALUE column paths. rawSchema and rawTable are only escaped,
		/// for comparison with SEG_OWNER and TABLE_NAME.
		/// </summary>
		public override string BuildQuery(string schema, string table, RowList<string> columns, ForeignKeyInfo[] keys, ColumnInfo[] columnInfos, bool quoteColumns)
		{
			string rawSchema = schema;
			string rawTable = table;
			schema = EscapeLiteral(Session.QuoteIdentifier(schema));
			table = EscapeLiteral(Session.QuoteIdentifier(table));
			string filter = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND TABLE_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
			DecimalBuilder builder = new DecimalBuilder();
			builder.Append("SELECT ").Append(ScnColumn).Append(", ");
			builder.Append("_cdatasync_deleted").Append(", ");
			// Outer select list; names are quoted only when CreateReader expanded the request to
			// all columns.
			int index = 0;
			while (index < columns.GetCount())
			{
				builder.Append(quoteColumns ? Session.QuoteIdentifier(columns.Get(index)) : columns.Get(index));
				if (index != columns.GetCount() - 1)
				{
					builder.Append(", ");
				}
				index = checked(index + 1);
			}
			builder.Append(" FROM (");
			builder.Append("SELECT ").Append(ScnColumn);
			// A deleted row yields 1, and any insert or update yields 0.
			builder.Append(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
			builder.Append("_cdatasync_deleted").Append(", ");
			builder.Append("SEQUENCE#, ");
			int columnIndex = 0;
			while (columnIndex < columns.GetCount())
			{
				string name = quoteColumns ? Session.QuoteIdentifier(columns.Get(columnIndex)) : columns.Get(columnIndex);
				ColumnInfo column = FindColumn(columnInfos, columns.Get(columnIndex));
				string dataType = column == null ? null : column.GetProperty("SystemDataType");
				// Columns that are not found, or whose data type code is neither 5 nor 6, are
				// mined as raw values; the others are converted according to their datetime type.
				if (column == null || (column.GetDataType() != 6 && column.GetDataType() != 5))
				{
					// For a delete the row's values come from UNDO_VALUE; for other operations
					// they come from REDO_VALUE.
					builder.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
					builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ");
					builder.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
					builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ");
					builder.Append("END AS ").Append(name);
				}
				else
				{
					// GetDateTypeCode returns a value from 1 to 4, so one branch below always
					// emits the conversion; an unknown type name falls back to TimestampFormat.
					int typeCode = GetDateTypeCode(dataType);
					if (typeCode == 3)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ").Append(", '")
							.Append(Session.Settings.TimestampTzFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ").Append(", '")
							.Append(Session.Settings.TimestampTzFormat)
							.Append("')");
					}
					else if (typeCode == 1 || typeCode == 2)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ").Append(", '")
							.Append(Session.Settings.TimestampFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ").Append(", '")
							.Append(Session.Settings.TimestampFormat)
							.Append("')");
					}
					else if (typeCode == 4)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ").Append(", '")
							.Append(Session.Settings.DateFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ").Append(", '")
							.Append(Session.Settings.DateFormat)
							.Append("')");
					}
					builder.Append("END AS ").Append(name);
				}
				if (columnIndex != columns.GetCount() - 1)
				{
					builder.Append(", ");
				}
				columnIndex = checked(columnIndex + 1);
			}
			string[] array = new string[2] { EscapeLiteral(rawSchema), EscapeLiteral(rawTable) };
			builder.Append(StringUtil.FormatWith(filter, array));
			// The RIGHT JOIN pairs each latest-per-key row from subQuery2 with the change row
			// having the same SCN and SEQUENCE#.
			builder.Append(") subQuery1 RIGHT JOIN (");
			builder.Append("SELECT ").Append(ScnColumn).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
			builder.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
			// Rank 1 in each key partition is the newest change: highest SCN, then highest
			// SEQUENCE#. For key 7 inserted at SCN 100 and deleted at SCN 120, only the SCN 120
			// row survives, and the result reports it with _cdatasync_deleted = 1.
			builder.Append("ROW_NUMBER() OVER(PARTITION BY ");
			int keyIndex = 0;
			while (keyIndex < keys.Length)
			{
				builder.Append(quoteColumns ? Session.QuoteIdentifier(keys[keyIndex].GetColumnName()) : keys[keyIndex].GetColumnName());
				if (keyIndex != keys.Length - 1)
				{
					builder.Append(",");
				}
				keyIndex = checked(keyIndex + 1);
			}
			builder.Append(" ORDER BY ").Append(ScnColumn).Append(" desc, SEQUENCE# desc) AS _INDEX FROM (");
			builder.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
			int keyColumnIndex = 0;
			while (keyColumnIndex < keys.Length)
			{
				string keyName = (quoteColumns ? Session.QuoteIdentifier(keys[keyColumnIndex].GetColumnName()) : keys[keyColumnIndex].GetColumnName());
				// Key values are mined with the same undo/redo and datetime rules as the selected
				// columns, so a deleted key is read from its old values.
				ColumnInfo keyColumn = FindColumn(columnInfos, keys[keyColumnIndex].GetColumnName());
				string keyDataType = keyColumn == null ? null : keyColumn.GetProperty("SystemDataType");
				if (keyColumn == null || (keyColumn.GetDataType() != 6 && keyColumn.GetDataType() != 5))
				{
					builder.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
					builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ");
					builder.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
					builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ");
					builder.Append("END AS ").Append(keyName);
				}
				else
				{
					int keyTypeCode = GetDateTypeCode(keyDataType);
					if (keyTypeCode == 3)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampTzFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampTzFormat)
							.Append("')");
					}
					else if (keyTypeCode == 1 || keyTypeCode == 2)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampFormat)
							.Append("')");
					}
					else if (keyTypeCode == 4)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ")
							.Append(", '")
							.Append(Session.Settings.DateFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(keyName).Append("') ")
							.Append(", '")
							.Append(Session.Settings.DateFormat)
							.Append("')");
					}
					builder.Append("END AS ").Append(keyName);
				}
				if (keyColumnIndex != keys.Length - 1)
				{
					builder.Append(", ");
				}
				keyColumnIndex = checked(keyColumnIndex + 1);
			}
			string[] array2 = new string[2] { EscapeLiteral(rawSchema), EscapeLiteral(rawTable) };
			builder.Append(StringUtil.FormatWith(filter, array2));
			builder.Append(")) WHERE _INDEX = 1");
			builder.Append(") subQuery2 ON subQuery1.").Append(ScnColumn).Append("  = subQuery2.LAST_SCN");
			builder.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
			string result = builder.ToString();
			return result;
		}
	}
}
