/*
 * Builds the LogMiner query for full change capture, which returns every INSERT, UPDATE and DELETE
 * row of the table after the start SCN rather than only the latest per key. Each row carries an
 * active flag and a GMT commit time. When includeOperation or trackHistory is set, it also carries
 * a one-letter operation code. CreateReader wraps the base reader in a FullCdcReader that receives
 * both flags.
 */
namespace Compression
{
	internal sealed class LogMinerFullCdc : LogMinerCdcBase
	{
		private bool includeOperation;

		private bool trackHistory;

		public LogMinerFullCdc(IOracleSession session, bool includeOperation, bool trackHistory) : base(session)
		{
			this.includeOperation = includeOperation;
			this.trackHistory = trackHistory;
		}

		public override IResultReader CreateReader(IStatement statement, SchemaContext parameters)
		{
			// The cast holds because the base CreateReader returns a LogMinerReader on each of its
			// non-throwing paths.
			LogMinerReader reader = (LogMinerReader)base.CreateReader(statement, parameters);
			IResultReader result = new FullCdcReader(reader, includeOperation, trackHistory);
			return result;
		}

		public override string BuildQuery(string schema, string table, RowList<string> columns, ForeignKeyInfo[] keys, ColumnInfo[] columnInfos, bool quoteColumns)
		{
			string rawSchema = schema;
			string rawTable = table;
			schema = EscapeLiteral(Session.QuoteIdentifier(schema));
			table = EscapeLiteral(Session.QuoteIdentifier(table));
			string filter = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND TABLE_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
			DecimalBuilder builder = new DecimalBuilder();
			builder.Append("SELECT ").Append(ScnColumn).Append(", ");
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
			// The outer list must name the same extra columns that the inner select produces, so
			// the operation column is added under the same condition in both places.
			builder.Append(" ,").Append("_cdatasync_active").Append(", ");
			builder.Append("_cdatasync_start");
			if (includeOperation || trackHistory)
			{
				builder.Append(" ,").Append("_cdatasync_operation");
			}
			builder.Append(" FROM (");
			builder.Append("SELECT ").Append(ScnColumn);
			// The reverse of the delete query's flag: 0 for a deleted row, and 1 for inserts and
			// updates.
			builder.Append(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
			builder.Append("_cdatasync_active").Append(", ");
			if (includeOperation || trackHistory)
			{
				builder.Append("CASE OPERATION WHEN 'DELETE' THEN 'D' WHEN 'INSERT' THEN 'I' WHEN 'UPDATE' THEN 'U' END AS ").Append("_cdatasync_operation").Append(", ");
			}
			builder.Append("SEQUENCE#, ");
			// COMMIT_TIMESTAMP is formatted to whole seconds, parsed back and tagged as GMT, so
			// any fractional seconds are dropped.
			builder.Append("FROM_TZ(TO_TIMESTAMP(TO_CHAR(COMMIT_TIMESTAMP, 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'GMT') AS _cdatasync_start").Append(", ");
			int columnIndex = 0;
			while (columnIndex < columns.GetCount())
			{
				string name = (quoteColumns ? Session.QuoteIdentifier(columns.Get(columnIndex)) : columns.Get(columnIndex));
				ColumnInfo column = FindColumn(columnInfos, columns.Get(columnIndex));
				string dataType = column == null ? null : column.GetProperty("SystemDataType");
				// Only columns found in columnInfos with data type code 5 or 6 get a datetime
				// conversion; every other column is returned as mined.
				if (column != null && (column.GetDataType() == 6 || column.GetDataType() == 5))
				{
					int typeCode = GetDateTypeCode(dataType);
					if (typeCode == 3)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampTzFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampTzFormat)
							.Append("')");
					}
					else if (typeCode == 1 || typeCode == 2)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ")
							.Append(", '")
							.Append(Session.Settings.TimestampFormat)
							.Append("')");
					}
					else if (typeCode == 4)
					{
						builder.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ")
							.Append(", '")
							.Append(Session.Settings.DateFormat)
							.Append("')");
						builder.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
						builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ")
							.Append(", '")
							.Append(Session.Settings.DateFormat)
							.Append("')");
					}
					builder.Append("END AS ").Append(name);
				}
				else
				{
					builder.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
					builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ");
					builder.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
					builder.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(name).Append("') ");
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
			builder.Append(")");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Reports compact mode for this variant, where the base class returns false.
		/// </summary>
		public override bool IsCompactMode()
		{
			bool result = true;
			return result;
		}
	}
}
