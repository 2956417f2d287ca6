/*
 * Finds the description of a query column by grouping the supplied descriptions into per-table
 * lists on first use, then searching the list for the column's table by alias or by name. The map
 * is built once and reused, and h switches matching to aliases for every column kind. The static
 * members work the other way round. L builds descriptions from schema rows through a POO resolver.
 * X and c turn descriptions into a one-table select query, and when a schema is given they take
 * table and source column names from it.
 */
using System;
namespace dgp230B {
/// <summary>
/// Matches query columns to known column descriptions, grouped by lower-cased table key. Columns
/// with no table name share the key "__no_table_ref_#evdefen", which is also the lookup key when a
/// query column has no table reference.
/// </summary>
internal sealed class Pyj : LO {
      /// <summary>
      /// Null until the first wC call builds it from columns; every later call reuses the same map.
      /// </summary>
      private jsG<string, FH> columnsByTable;
      private jWj[] columns;
      private bool useAliases;
      public Pyj(jWj[] columns) {
            this.columns = columns;
            useAliases = false;
      }
      public void h(bool value) {
            useAliases = value;
      }
      /// <summary>
      /// The table reference is the column's own when its o() is nonempty, else the table argument.
      /// Of that reference, o() is used and D() only when o() is empty. Returns null when no group
      /// exists for the key or no entry in the group matches.
      /// </summary>
      public override jWj wC(PcF table, PTG column) {
            if (columnsByTable == null) {
                  columnsByTable = BuildTableMap(columns);
            }
            PcF tableRef = column.sw();
            if (tableRef == null || Ga.UG(tableRef.o())) {
                  tableRef = table;
            }
            string key = null;
            if (tableRef != null) {
                  key = tableRef.o();
                  if (Ga.UG(key)) {
                        key = tableRef.D();
                  }
            }
            if (Ga.UG(key)) {
                  key = "__no_table_ref_#evdefen";
            }
            // Lower-cased to match the keys made by BuildTableMap, so "Orders" and "ORDERS" both
            // find the group stored under "orders".
            key = key.ToLower();
            FH tableColumns = null;
            if (columnsByTable.ContainsKey((object)key)) {
                  tableColumns = columnsByTable.X(key);
            }
            if (tableColumns == null) {
                  return null;
            }
            // A column that is not a PLX is matched by alias whenever it has one, and a PLX only
            // when useAliases is set. With an empty alias, matching falls back to the name from
            // U().
            bool byAlias = useAliases || !(column is PLX);
            string alias = column.X();
            int index;
            if (byAlias && !Ga.UG(alias)) {
                  index = tableColumns.D((string)null, alias);
            } else {
                  index = tableColumns.D(column.U(), (string)null);
            }
            // D signals no match with -1, which becomes a null result.
            return index > -1 ? tableColumns.U(index) : null;
      }
      /// <summary>
      /// Takes the table name from the "TableName" field of a schema row, else from defaultTable,
      /// resolves descriptions through POO.m and then wraps each one with its position.
      /// </summary>
      public static jWj[] L(MH connection, string defaultTable, Psk<vPy> schemaRows) {
            string tableName = null;
            for (int i = 0; i < schemaRows.Ar() && tableName == null; i++) {
                  tableName = schemaRows.xg(0).PH("TableName");
            }
            // When no row gives a nonempty name, defaultTable is used, and it may itself be null.
            if (Ga.UG(tableName)) {
                  tableName = defaultTable;
            }
            POO resolver = new POO(connection, null);
            jWj[] resolved = resolver.m(tableName, schemaRows, false);
            jWj[] result = new jWj[resolved.Length];
            for (int n = 0; n < resolved.Length; n++) {
                  jWj column = resolved[n];
                  // A column without a row, or whose row has no "BaseColumnName", uses the resolved
                  // column's a() value. Rows and resolved columns are matched by position.
                  string baseName = n < schemaRows.Ar() ? schemaRows.xg(n).PH("BaseColumnName") : null;
                  if (baseName == null) {
                        baseName = column.a();
                  }
                  // The position n is passed first and the resolved description last, so each
                  // result keeps both its index and its source.
                  result[n] = jWc.O(n, column.L(), column.L(), baseName, column.a(), column);
            }
            return result;
      }
      /// <summary>
      /// Throws when columns is null or empty. With restrict set, only columns whose wR() is true
      /// are added to the select list.
      /// </summary>
      public static PcH X(jWj[] columns, PcF table, bool restrict, PHR schema) {
            if (columns == null || columns.Length <= 0) {
                  throw Zc.q("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
            }
            PTk<PTG> selectList = new PTk<PTG>();
            for (int j = 0; j < columns.Length; j++) {
                  jWj column = columns[j];
                  if (restrict && !column.wR()) {
                        continue;
                  }
                  PcF tableRef = null;
                  PTG sourceColumn = null;
                  string alias = column.sO();
                  // Without a schema, every item has no table reference and is named from
                  // column.a().
                  if (schema != null) {
                        if (!Ga.UG(column.L())) {
                              PcF resolvedTable = schema.Tx(column.L());
                              if (resolvedTable != null) {
                                    tableRef = new PcF(resolvedTable.o());
                              }
                        }
                        if (!Ga.UG(alias)) {
                              sourceColumn = schema.c(column.L(), alias);
                        }
                  }
                  PLX item;
                  // A source column found through the schema supplies the item's name from U(),
                  // and the description's own alias is kept. Without one, the item uses a() alone.
                  if (sourceColumn != null) {
                        item = new PLX(tableRef, sourceColumn.U(), alias);
                  } else {
                        item = new PLX(tableRef, column.a());
                  }
                  selectList.Add(item);
            }
            // table must not be null, because o() is called on it without a check.
            string tableName = table.o();
            return new Pcc(selectList, (PTM)null, (PTM)null, (PTk<PcX>)null, (PTk<PTX>)null, false, new PcF(tableName), (PTk<PNe>)null, false, (PTX)null, (PTX)null, false, (Hs)null);
      }
      /// <summary>
      /// Same as c with no schema, so the items carry no table references and use the plain names
      /// from FH.c.
      /// </summary>
      public static Pcu v(FH tableColumns, string tableName, bool restrict) {
            return c(tableColumns, tableName, restrict, null);
      }
      /// <summary>
      /// Works like X, but reads each value by index from an FH and wraps the query in a Pcu.
      /// Throws when tableColumns.k() is true.
      /// </summary>
      public static Pcu c(FH tableColumns, string tableName, bool restrict, PHR schema) {
            if (tableColumns.k()) {
                  throw Zc.q("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
            }
            PTk<PTG> selectList = new PTk<PTG>();
            for (int j = 0; j < tableColumns.G(); j++) {
                  // With restrict set, only indices for which MG(j) is true are kept.
                  if (restrict && !tableColumns.MG(j)) {
                        continue;
                  }
                  PcF tableRef = null;
                  PTG sourceColumn = null;
                  string alias = tableColumns.D(j);
                  if (schema != null) {
                        if (!Ga.UG(tableColumns.q(j))) {
                              PcF resolvedTable = schema.Tx(tableColumns.q(j));
                              if (resolvedTable != null) {
                                    tableRef = new PcF(resolvedTable.o());
                              }
                        }
                        if (!Ga.UG(alias)) {
                              sourceColumn = schema.c(tableColumns.q(j), alias);
                        }
                  }
                  PLX item;
                  if (sourceColumn != null) {
                        item = new PLX(tableRef, sourceColumn.U(), alias);
                  } else {
                        item = new PLX(tableRef, tableColumns.c(j));
                  }
                  selectList.Add(item);
            }
            Pcc query = new Pcc(selectList, (PTM)null, (PTM)null, (PTk<PcX>)null, (PTk<PTX>)null, false, new PcF(tableName), (PTk<PNe>)null, false, (PTX)null, (PTX)null, false, (Hs)null);
            return new Pcu((PHR)query);
      }
      /// <summary>
      /// Returns an empty map for null input. When a group is first created, it is also stored
      /// under the lower-cased "InternalTableName" of that first column, so both keys share one FH.
      /// Later columns of the same table add no further keys.
      /// </summary>
      private static jsG<string, FH> BuildTableMap(jWj[] columns) {
            jsG<string, FH> map = new jsG<string, FH>();
            if (columns == null) {
                  return map;
            }
            foreach (jWj column in columns) {
                  string tableName = column.sP();
                  string key = Ga.UG(tableName) ? "__no_table_ref_#evdefen" : tableName.ToLower();
                  FH tableColumns;
                  if (map.ContainsKey((object)key)) {
                        tableColumns = map.X(key);
                  } else {
                        tableColumns = new FH();
                        map.J(key, tableColumns);
                        string internalName = column.TQ("InternalTableName");
                        if (!Ga.UG(internalName)) {
                              map.J(internalName.ToLower(), tableColumns);
                        }
                  }
                  // Entries are appended in array order, and FH indices within a group follow that
                  // order.
                  tableColumns.i(column);
            }
            return map;
      }
}
}
