/*
 * Adapts a live query result into the bulk-copy provider shape used to stream rows back over TDS.
 * The constructor reads the result's schema table once. Column count and per-column metadata are
 * then taken from that table's rows, and row values come straight from the result. Column types
 * are converted through TypeCodecs for the connection's TDS version. The table identifier is
 * parsed from the statement's table name when one exists.
 */
using System;
using System.Data;

using EvdeFen.Core;

namespace EvdeFen.SqlServer
{
	internal sealed class SqlServerBulkCopyRowProvider : SqlServerBulkCopyDataProvider
	{
		private SqlStatement statement;
		private IQueryResult result;

		private DataTable schemaTable;

		private long tdsVersion;

		public SqlServerBulkCopyRowProvider(SqlStatement statement, IQueryResult result, long tdsVersion)
		{
			this.statement = statement;
			this.result = result;
			// The schema table is fetched once here, so later metadata calls and the column count
			// all describe the same snapshot.
			this.schemaTable = this.result.GetSchemaTable();
			this.tdsVersion = tdsVersion;
		}

		public int GetColumnCount()
		{
			// Each schema-table row describes one result column, so the row count is the column
			// count.
			return this.schemaTable.Rows.Count;
		}

		public void GetColumnMetaData(int index, BulkCopyColumnMetaData column)
		{
			DataRow row = this.schemaTable.Rows[index];

			try
			{
				String baseColumnName = (String)row["BaseColumnName"];

				// For a function-named column, the name is blanked when the upper-cased column
				// name starts with the base name. For example, base "COUNT" and column "count(*)"
				// becomes "COUNT(*)", which matches, so the name is "". The base name itself is
				// not upper-cased, so the match is case-sensitive on that side.
				if (SqlServerFunction.IsFunction(baseColumnName)) {
					String columnName = ((String)row["ColumnName"]).ToUpper();
					if (columnName.StartsWith(baseColumnName)) {
						column.ColumnName = "";
					} else {
						column.ColumnName = (String)row["ColumnName"];
					}
				} else {
					column.ColumnName = (String)row["ColumnName"];
				}

				int size = (int)row["ColumnSize"];
				// Precision and scale are read as int and then narrowed to byte, so values above
				// 255 wrap.
				byte precision = (byte)((int)row["NumericPrecision"]);
				byte scale = (byte)((int)row["NumericScale"]);
				String type = SqlDbTypeToOdbcTypeConv.GetType((Type)row["DataType"]);
				bool nullable = (bool)row["IsNullable"];
				DataTypeUtility convert = TypeCodecs.Convert(type, this.tdsVersion, size, precision, scale, nullable);

				column.TDSType = convert.TDSType;
				column.ColumnSize = (int)convert.TDSTypeLength;
				column.Scale = convert.TDSScale;
				column.Precision = convert.TDSPrecision;
				column.IsNullable = nullable;
				column.IsReadOnly = (bool)row["IsReadOnly"];
				column.IsKey = (bool)row["IsKey"];
			}
			catch (Exception throwable)
			{
				// Any failure here, including an invalid cast when a schema cell holds DBNull, is
				// rethrown as SqlServerException code 4.
				throw new SqlServerException(4, ExceptionAdapter.ToString(throwable));
			}
		}

		public bool MoveNext()
		{
			bool hasRow = this.result.MoveNext();
			return hasRow;
		}

		public object GetColumnValue(int ordinal)
		{
			object value = this.result.GetValue(ordinal);
			return value;
		}

		public TableIdentifier GetTableIdentifier()
		{
			TableIdentifier table;

			// With no statement or no table name, an empty TableIdentifier is returned rather than
			// null.
			if (this.statement == null || this.statement.TableName == null) {
				table = new TableIdentifier();
			} else {
				try
				{
					table = Statement.ParseTableName(this.statement.TableName);
				}
				catch (Exception throwable)
				{
					throw new SqlServerException(20, ExceptionAdapter.ToString(throwable));
				}
			}
			return table;
		}
	}
}
