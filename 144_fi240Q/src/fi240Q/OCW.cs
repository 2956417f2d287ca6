/*
 * Resolves select-item columns against descriptors grouped by table, and builds those descriptors
 * and matching select statements. qU groups the descriptor array on first use, picks a list by
 * lower-cased table name and searches it by alias or by name. o turns schema rows into descriptors
 * carrying base column names. A and T build an OZY select from descriptors or from an LK list,
 * mapping tables and aliases through an optional schema.
 */
using System;
namespace fi240Q
{
	internal sealed class OCW : eK
	{
		private FMP<string, LK> tableColumns;
		private FFt[] columns;
		private bool matchAlias;

		public OCW(FFt[] columns)
		{
			this.columns = columns;
			this.matchAlias = false;
		}
		public void k(bool matchAlias)
		{
			this.matchAlias = matchAlias;
		}
		public override FFt qU(FBO contextTable, OYZ column)
		{
			// Grouping is done once, on the first lookup, and kept for later calls.
			if (this.tableColumns == null)
			{
				this.tableColumns = OCW.GroupByTable(this.columns);
			}
			string tableName = null;
			FBO tableRef = column.bR();
			if (tableRef == null || jF.oI(tableRef.D()))
			{
				tableRef = contextTable;
			}
			if (tableRef != null)
			{
				tableName = tableRef.D();
				if (jF.oI(tableName))
				{
					tableName = tableRef.u();
				}
			}
			if (jF.oI(tableName))
			{
				// A column with no table falls back to the key that GroupByTable uses for
				// descriptors without a table, so the two still meet.
				tableName = "__no_table_ref_#evdefen";
			}
			tableName = tableName.ToLower();
			LK list = null;
			if (this.tableColumns.ContainsKey(tableName))
			{
				list = this.tableColumns.u(tableName);
			}
			if (list != null)
			{
				// OxG items go by name unless matchAlias is set, and other column kinds go by
				// alias; the name is used whenever jF.oI accepts the alias.
				bool byAlias = this.matchAlias || !(column is OxG);
				string alias = column.L();
				int index;
				if (!byAlias || jF.oI(alias))
				{
					index = list.h(column.C(), null);
				}
				else
				{
					index = list.h(null, alias);
				}
				if (index > -1)
				{
					return list.I(index);
				}
			}
			return null;
		}
		public static FFt[] o(RI connection, string defaultTableName, OGI<hIA> schemaRows)
		{
			string tableName = null;
			// The loop stops at the first pass where jF.oI rejects the name read so far, so the
			// name comes from an early row; defaultTableName is used if none qualifies.
			for (int i = 0; i < schemaRows.fU(); i++)
			{
				if (!jF.oI(tableName))
				{
					break;
				}
				tableName = schemaRows.US(i).OU("TableName");
			}
			if (jF.oI(tableName))
			{
				tableName = defaultTableName;
			}
			OdR reader = new OdR(connection, null);
			FFt[] described = reader.o(tableName, schemaRows, false);
			FFt[] result = new FFt[described.Length];
			for (int j = 0; j < described.Length; j++)
			{
				FFt column = described[j];
				// Rows and described columns are paired by index. The guard covers a described
				// array longer than the row list, and a missing BaseColumnName falls back to the
				// column's D().
				string baseColumnName = j < schemaRows.fU() ? schemaRows.US(j).OU("BaseColumnName") : null;
				if (baseColumnName == null)
				{
					baseColumnName = column.D();
				}
				result[j] = Fht.l(j, column.Q(), column.Q(), baseColumnName, column.D(), column);
			}
			return result;
		}
		public static OZA A(FFt[] columns, FBO table, bool restrict, OYN schema)
		{
			if (columns == null || columns.Length <= 0)
			{
				throw xG.C("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}
			OLd<OYZ> items = new OLd<OYZ>();
			for (int i = 0; i < columns.Length; i++)
			{
				FFt column = columns[i];
				// With restrict set, columns whose RL() is false are left out of the select.
				if (restrict && !column.RL())
				{
					continue;
				}
				FBO columnTable = null;
				OYZ mapped = null;
				string alias = column.tU();
				if (schema != null)
				{
					if (!jF.oI(column.Q()))
					{
						FBO found = schema.Xq(column.Q());
						if (found != null)
						{
							string foundName = found.D();
							columnTable = FBO.e(foundName).B();
						}
					}
					if (!jF.oI(alias))
					{
						// When the schema maps the alias, the item takes the mapped column's name
						// and keeps the alias; otherwise it uses the descriptor's D().
						mapped = schema.u(column.Q(), alias);
					}
				}
				OxG item;
				if (mapped != null)
				{
					item = new OxG(columnTable, mapped.C(), alias);
				}
				else
				{
					item = new OxG(columnTable, column.D());
				}
				items.Add(item);
			}
			string tableName = table.D();
			return new OZY(items, null, null, null, null, false, FBO.e(tableName).B(), null, false, null, null, false, null);
		}
		public static OZW u(LK columns, string tableName, bool restrict)
		{
			// No schema is passed, so the items get no table mapping and no alias mapping.
			return OCW.T(columns, tableName, restrict, null);
		}
		public static OZW T(LK columns, string tableName, bool restrict, OYN schema)
		{
			if (columns.D())
			{
				throw xG.C("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}
			OLd<OYZ> items = new OLd<OYZ>();
			for (int i = 0; i < columns.e(); i++)
			{
				if (restrict && !columns.DR(i))
				{
					continue;
				}
				FBO columnTable = null;
				OYZ mapped = null;
				string alias = columns.v(i);
				if (schema != null)
				{
					if (!jF.oI(columns.h(i)))
					{
						FBO found = schema.Xq(columns.h(i));
						if (found != null)
						{
							string foundName = found.D();
							columnTable = FBO.e(foundName).B();
						}
					}
					if (!jF.oI(alias))
					{
						mapped = schema.u(columns.h(i), alias);
					}
				}
				OxG item;
				if (mapped != null)
				{
					item = new OxG(columnTable, mapped.C(), alias);
				}
				else
				{
					item = new OxG(columnTable, columns.s(i));
				}
				items.Add(item);
			}
			OZY statement = new OZY(items, null, null, null, null, false, FBO.e(tableName).B(), null, false, null, null, false, null);
			return new OZW((OYN)statement);
		}
		private static FMP<string, LK> GroupByTable(FFt[] columns)
		{
			FMP<string, LK> groups = new FMP<string, LK>();
			if (columns == null)
			{
				return groups;
			}
			for (int i = 0; i < columns.Length; i++)
			{
				FFt column = columns[i];
				string tableName = column.tP();
				string key = jF.oI(tableName) ? "__no_table_ref_#evdefen" : tableName.ToLower();
				LK list;
				if (groups.ContainsKey(key))
				{
					list = groups.u(key);
				}
				else
				{
					list = new LK();
					groups.T(key, list);
					// The same list is also filed under the lower-cased InternalTableName, so
					// either name finds it.
					string internalName = column.XG("InternalTableName");
					if (!jF.oI(internalName))
					{
						string internalKey = internalName.ToLower();
						groups.T(internalKey, list);
					}
				}
				list.g(column);
			}
			return groups;
		}
	}
}
