/*
 * Describes a select-list item according to its kind. Expressions and function calls get a type
 * computed by an LH evaluator, literals get one from their value, and plain columns are looked up
 * in a shared map of lower-cased table names. The Pyk resolver used for computed types shares the
 * same map and default table, so column references inside expressions resolve the way plain
 * columns do. Every description built here, rather than found, uses the index -1.
 */
using System;
namespace dgp230B {
internal sealed class Pyv : LO {
      private PHR schema;
      private PcF defaultTable;
      private jsG<string, FH> columnsByTable;
      private LH evaluator;
      private ZO resolver;
      private bool allowUnknown;
      public Pyv(ML connection, PHR schema, jsG<string, FH> columnsByTable, bool allowUnknown) {
            this.schema = schema;
            this.columnsByTable = columnsByTable;
            evaluator = new LH();
            // schema must not be null, because AY() is called on it to get the default table.
            defaultTable = schema.AY();
            resolver = new Pyk(connection, schema, defaultTable, columnsByTable);
            this.allowUnknown = allowUnknown;
      }
      public override jWj wC(PcF table, PTG column) {
            // The first type check that matches decides the kind, and anything unmatched is
            // treated as a plain column.
            if (column is PLb) {
                  return DescribeExpression((PLb)column);
            }
            if (column is PTR) {
                  return DescribeLiteral((PTR)column);
            }
            if (column is PcI) {
                  return DescribeFunction((PcI)column);
            }
            return DescribeColumn(table, column);
      }
      private jWj DescribeLiteral(PTR column) {
            PNu value = column.su();
            // Size, precision and scale all come from the value's U() type, and the precision also
            // depends on the size.
            int size = cW.a(value.U());
            int precision = cW.n(value.U(), size);
            int scale = cW.h(value.U());
            return new jWj(-1, "", "", (string)null, (string)null, column.U(), column.X(), value.U(), 0, size, precision, scale, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null);
      }
      private jWj DescribeFunction(PcI column) {
            // HF's result is cast to PvX, and its type is computed with the shared resolver.
            PvX function = (PvX)evaluator.HF(column);
            PHL type = function.HY(resolver);
            return new jWj(-1, "", "", (string)null, (string)null, column.U(), column.X(), type.cfn, 0, type.c, type.D, type.s, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null);
      }
      private jWj DescribeExpression(PLb column) {
            // Same as DescribeFunction, but HF's result is cast to Qv.
            Qv expression = (Qv)evaluator.HF(column);
            PHL type = expression.HY(resolver);
            return new jWj(-1, "", "", (string)null, (string)null, column.U(), column.X(), type.cfn, 0, type.c, type.D, type.s, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null);
      }
      /// <summary>
      /// The table comes from the column's own reference, then the table passed in, then the
      /// schema's default. If schema.Tx returns null, null is returned.
      /// </summary>
      private jWj DescribeColumn(PcF table, PTG column) {
            PcF tableRef;
            if (column.sw() != null) {
                  tableRef = schema.Tx(column.sw().o());
            } else if (table != null) {
                  tableRef = schema.Tx(table.o());
            } else {
                  tableRef = defaultTable;
            }
            if (tableRef == null) {
                  return null;
            }
            string tableName = tableRef.t();
            // The key comes from t() of the table that Tx resolved, although the lookup passed
            // o(). This keeps the key aligned with how Pyk builds its keys.
            string key = tableName.ToLower();
            if (!columnsByTable.ContainsKey((object)key)) {
                  return null;
            }
            FH tableColumns = columnsByTable.X(key);
            string name = column.U();
            if (tableColumns != null && tableColumns.h(name)) {
                  jWj found = tableColumns.G(name);
                  // When schema.AV() is true, a new description copied from found with index -1 is
                  // returned, and the shared entry is left unchanged.
                  if (schema != null && schema.AV()) {
                        return new jWj(-1, found.m(), found.p(), found.L(), found.a(), found.R(), 0, found.D(), found.t(), found.h(), false, false, false, true, false, false, false, found.wD(), found.wt(), jWM.i(found));
                  }
                  return found;
            }
            if (allowUnknown) {
                  // allowUnknown turns an unknown name into a placeholder description that keeps
                  // the table and column names, instead of returning null.
                  return new jWj(-1, "", "", tableName, name, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null);
            }
            return null;
      }
}
}
