/*
 * Describes the result column for each select item according to its node kind. Expressions and
 * functions are turned by eG.dZ into OBA or OOW nodes and typed by Eq against an OCQ resolver.
 * Typed values are described from their type through ee. Anything else is looked up in per-table
 * column lists keyed by lower-cased table name, and allowUnknown decides whether an unlisted
 * column gets a placeholder or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace fi240Q
{
	internal sealed class OCU : eK
	{
		private OYN schema;
		private FBO defaultTable;
		private FMP<string, LK> tableColumns;
		private eG evaluator;
		private xh resolver;
		private bool allowUnknown;

		public OCU(RK connection, OYN schema, FMP<string, LK> tableColumns, bool allowUnknown)
		{
			this.schema = schema;
			this.tableColumns = tableColumns;
			this.evaluator = new eG();
			// The same default table is handed to OCQ, so both lookups fall back to one table.
			this.defaultTable = schema.bf();
			this.resolver = new OCQ(connection, schema, this.defaultTable, tableColumns);
			this.allowUnknown = allowUnknown;
		}
		public override FFt qU(FBO contextTable, OYZ column)
		{
			if (column is OLB)
			{
				return this.DescribeExpression((OLB)column);
			}
			if (column is OLL)
			{
				return this.DescribeTypedValue((OLL)column);
			}
			if (column is OZt)
			{
				return this.DescribeFunction((OZt)column);
			}
			return this.DescribeTableColumn(contextTable, column);
		}
		private FFt DescribeTypedValue(OLL column)
		{
			FBW type = column.bS();
			int size = ee.B(type.D());
			int precision = ee.y(type.D(), size);
			int scale = ee.F(type.D());
			return new FFt(-1, "", "", null, null, column.C(), column.L(), type.D(), 0, size, precision, scale, false, false, false, true, true, false, false, null, null, (Hashtable)null);
		}
		private FFt DescribeFunction(OZt column)
		{
			OOW function = (OOW)this.evaluator.dZ(column);
			OYA info = function.Eq(this.resolver);
			return new FFt(-1, "", "", null, null, column.C(), column.L(), FhZ.B(info.w), 0, info.e, info.b, info.r, false, false, false, true, true, false, false, null, null, (Hashtable)null);
		}
		private FFt DescribeExpression(OLB column)
		{
			OBA expression = (OBA)this.evaluator.dZ(column);
			OYA info = expression.Eq(this.resolver);
			return new FFt(-1, "", "", null, null, column.C(), column.L(), FhZ.B(info.w), 0, info.e, info.b, info.r, false, false, false, true, true, false, false, null, null, (Hashtable)null);
		}
		private FFt DescribeTableColumn(FBO contextTable, OYZ column)
		{
			// The table is chosen in this order: the column's own reference, then the context
			// table, each resolved through schema.Xq, and finally the default table.
			FBO table = (column.bR() != null) ? this.schema.Xq(column.bR().D()) : ((contextTable != null) ? this.schema.Xq(contextTable.D()) : this.defaultTable);
			if (table == null)
			{
				return null;
			}
			string tableName = table.m();
			string key = tableName.ToLower();
			if (this.tableColumns.ContainsKey(key))
			{
				LK list = this.tableColumns.u(key);
				string columnName = column.C();
				if (list != null && list.x(columnName))
				{
					FFt found = list.I(columnName);
					// When schema.bt() holds, a new descriptor is built from the found one instead
					// of returning it.
					if (this.schema != null && this.schema.bt())
					{
						return new FFt(-1, found.L(), found.A(), found.Q(), found.D(), found.k(), 0, found.j(), found.o(), found.h(), false, false, false, true, false, false, false, found.Rb(), found.RA(), Fhh.T((FFI)found));
					}
					return found;
				}
				if (this.allowUnknown)
				{
					// Placeholder for a column that the list lacks, with fixed type and size
					// values and the resolved table name.
					return new FFt(-1, "", "", tableName, columnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, (IList<string>)null);
				}
			}
			return null;
		}
	}
}
