/*
 * Finds a column's description for the Zs resolver by looking up its table's group in a shared map
 * of lower-cased table names and searching that group by alias or by name.
 */
using System;
namespace dgp230B {
internal sealed class Pyk : Zs {
      private jsG<string, FH> columnsByTable;
      private string defaultTableKey;
      public Pyk(ML connection, PHR schema, PcF defaultTable, jsG<string, FH> columnsByTable) : base(connection, schema, null) {
            // Lower-cased once here. When there is no default table the key is null, so a column
            // without its own table reference resolves to null.
            defaultTableKey = defaultTable != null ? defaultTable.t().ToLower() : null;
            this.columnsByTable = columnsByTable;
      }
      public override jWj CO(PTG column) {
            string key = defaultTableKey;
            PcF tableRef = column.sw();
            if (tableRef != null) {
                  // The column's own table reference takes precedence over the default.
                  key = tableRef.t().ToLower();
            }
            if (Ga.UG(key) || !columnsByTable.ContainsKey((object)key)) {
                  return null;
            }
            FH tableColumns = columnsByTable.X(key);
            int index;
            // sj() chooses the match: by alias X() when true, otherwise by name U().
            if (column.sj()) {
                  index = tableColumns.D((string)null, column.X());
            } else {
                  index = tableColumns.D(column.U(), (string)null);
            }
            return index > -1 ? tableColumns.U(index) : null;
      }
}
}
