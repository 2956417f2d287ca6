/*
 * Serves an in-memory result set as a bulk-copy provider. Column metadata is held as one TdsList
 * of string-keyed rows, and row data as a TdsList of per-row TdsLists. GetColumnMetaData parses
 * the strings back, and the fixed fallbacks fill in absent or unparsable values.
 * CreateTdsMetadataItem writes the same keys as strings, so the two methods round-trip one
 * column's metadata. Rows are walked with a cursor that MoveNext advances before each read.
 */
using System;

using EvdeFen.Core;
using EvdeFen.TDSConnector;

namespace EvdeFen.SqlServer
{
	internal sealed class SqlServerBulkCopyTdsResultSetRowProvider : SqlServerBulkCopyDataProvider
	{
		private TdsList metaData;

		private TdsList rows;

		private int position;

		public SqlServerBulkCopyTdsResultSetRowProvider(TdsList metaData, TdsList rows)
		{
			this.metaData = metaData;
			this.rows = rows;
			// The cursor starts before the first row, so the first MoveNext lands on index 0.
			this.position = -1;
		}

		public int GetColumnCount()
		{
			int num = this.metaData.Count();
			return num;
		}

		public void GetColumnMetaData(int index, BulkCopyColumnMetaData column)
		{
			TdsResultSetRow row = (TdsResultSetRow)this.metaData.GetItem(index);
			try
			{
				column.ColumnName = row.GetString("COLUMN_NAME");
				// Each field falls back to a fixed default: TDS type 231, size 2000, scale 0,
				// nullable true, read-only and key false. Precision falls back to the size already
				// parsed, so with no precision and no size it becomes 2000.
				column.TDSType = ValueConverter.ParseByte(row.GetString("TDS_TYPE"), 231);
				column.ColumnSize = ValueConverter.ParseInt32(row.GetString("COLUMN_SIZE"), 2000);
				column.Precision = ValueConverter.ParseInt32(row.GetString("NUMERICPRECISION"), column.ColumnSize);
				column.Scale = ValueConverter.ParseInt32(row.GetString("NUMERICSCALE"), 0);
				column.IsNullable = ValueConverter.ParseBoolean(row.GetString("NULLABLE"), true);
				column.IsReadOnly = ValueConverter.ParseBoolean(row.GetString("ISREADONLY"), false);
				column.IsKey = ValueConverter.ParseBoolean(row.GetString("ISKEY"), false);
			}
			catch (TdsException throwable)
			{
				throw new SqlServerException(20, ExceptionAdapter.ToString(throwable));
			}
		}

		public bool MoveNext()
		{
			this.position++;
			// A null row list reports no rows instead of throwing, and the cursor still advances.
			bool flag = this.rows != null && this.position < this.rows.Count();
			return flag;
		}

		public object GetColumnValue(int ordinal)
		{
			try
			{
				// The row comes from the cursor's current position, so this is only valid after
				// MoveNext has returned true.
				TdsList row = (TdsList)this.rows.GetItem(this.position);
				return row.GetItem(ordinal);
			}
			catch (Exception throwable)
			{
				throw new SqlServerException(20, ExceptionAdapter.ToString(throwable));
			}
		}

		public TableIdentifier GetTableIdentifier()
		{
			// Returns null, unlike the query-result provider, which returns an empty identifier
			// when it has no table.
			return null;
		}

		public static TdsResultSetRow CreateTdsMetadataItem(BulkCopyColumnMetaData column)
		{
			TdsResultSetRow item = new TdsMetadataRow();
			try
			{
				item.Add("COLUMN_NAME", column.ColumnName);
				// String.Concat turns each number or bool into its text form, which
				// GetColumnMetaData parses back with ValueConverter.
				item.Add("TDS_TYPE", String.Concat(column.TDSType));
				item.Add("COLUMN_SIZE", String.Concat(column.ColumnSize));
				item.Add("NUMERICPRECISION", String.Concat(column.Precision));
				item.Add("NUMERICSCALE", String.Concat(column.Scale));
				item.Add("NULLABLE", String.Concat(column.IsNullable));
				item.Add("ISREADONLY", String.Concat(column.IsReadOnly));
				item.Add("ISKEY", String.Concat(column.IsKey));
				return item;
			}
			catch (TdsException throwable)
			{
				throw new SqlServerException(20, ExceptionAdapter.ToString(throwable));
			}
		}
	}
}
