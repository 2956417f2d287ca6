/*
 * Looks up a column in per-table column lists keyed by lower-cased table name, using the column's
 * own table reference and otherwise the table given at construction.
 */
using System;
namespace fi240Q
{
	internal sealed class OCQ : xC
	{
		private FMP<string, LK> tableColumns;
		private string defaultTable;

		public OCQ(RK connection, OYN schema, FBO table, FMP<string, LK> tableColumns) : base(connection, schema, null)
		{
			this.defaultTable = ((table != null) ? table.m().ToLower() : null);
			this.tableColumns = tableColumns;
		}
		public override FFt lc(OYZ column)
		{
			string tableName = this.defaultTable;
			FBO tableRef = column.bR();
			if (tableRef != null)
			{
				tableName = tableRef.m().ToLower();
			}
			if (!jF.oI(tableName) && this.tableColumns.ContainsKey(tableName))
			{
				LK list = this.tableColumns.u(tableName);
				int index;
				// When column.k() holds, the search goes by L(); otherwise it goes by C(), with
				// null passed for the other key.
				if (column.k())
				{
					index = list.h(null, column.L());
				}
				else
				{
					index = list.h(column.C(), null);
				}
				if (index > -1)
				{
					return list.I(index);
				}
			}
			return null;
		}
	}
}
