/*
 * Produces uNu descriptions of select-list items from a shared uav map of lowercased table keys to
 * WW entries. Cv sends CtE, CtS and CxD items to helpers that build an unbound uNu, either from
 * the cast's own type or from the CQu result of evaluating the item. Every other item goes to
 * DescribeColumn, which looks it up in the map. Evaluation goes through a CFr built over the same
 * map and default table.
 */
namespace ljo230d {
  using System;
  using System.Collections.Generic;
  using System.Collections;
  using System.Resources;
  using System.Security;
  using System.Security.Cryptography;
  using System.Web;
  using System.Windows.Forms;

  internal sealed class CFG : tF {

    // Member fields
    private CQS schema;
    private Col defaultTable;
    /// <summary>
    /// Keys must be lowercase, because DescribeColumn lowercases the chosen table's H() before the
    /// lookup.
    /// </summary>
    private uav<string, WW> tableColumns;
    private tP evaluator;
    private zH resolver;
    /// <summary>
    /// When true, a name missing from a known table's WW yields a placeholder uNu instead of null,
    /// but an unknown table still yields null.
    /// </summary>
    private bool allowUnknownColumns;

    // Constructors
    public CFG(DJ context, CQS schema, uav<string, WW> tableColumns, bool allowUnknownColumns) {
      this.schema = schema;
      this.tableColumns = tableColumns;
      evaluator = new tP();
      defaultTable =  schema.Wn();
      resolver = new CFr(context, schema, defaultTable, tableColumns);
      this.allowUnknownColumns = allowUnknownColumns;
    }

    // Member functions
    public override uNu Cv(Col table, CQx column) {
      bool skip = !(column is CtE);
      uNu result;
      if (!skip) {
        result = DescribeFunction((CtE)column);
      } else {
        skip = !(column is CtS);
        if (!skip) {
          result =  DescribeCast((CtS)column);
        } else {
          skip = !(column is CxD);
          if (!skip) {
            result = this.DescribeExpression((CxD)column);
          } else {
            result = this.DescribeColumn(table, column);
          }
        }
      }
      return result;
    }
    private uNu  DescribeCast(CtS column) {
      CoH type =  column.Xy();
      // Precision is derived from the size already computed, so size has to be obtained first.
      int size =  to.o( type.Y());
      int precision =  to.H( type.Y(), size);
      int scale =  to.T( type.Y());
      uNu result = new uNu(-1, "", "", null, null,  column.L(),  column.N(),  type.Y(), 0, size, precision, scale, false, false, false, true, true, false, false, null, null, (Hashtable)null);
      return result;
    }
    private uNu DescribeExpression(CxD column) {
      CIE expression = (CIE)evaluator.tn(column);
      CQu info =  expression.tj(resolver);
      uNu result = new uNu(-1, "", "", null, null,  column.L(),  column.N(),  info.v, 0,  info.G,  info.clj,  info.C, false, false, false, true, true, false, false, null, null, (Hashtable)null);
      return result;
    }
    private uNu DescribeFunction(CtE column) {
      BJ function = (BJ)evaluator.tn(column);
      CQu info =  function.tj(resolver);
      uNu result = new uNu(-1, "", "", null, null,  column.L(),  column.N(),  info.v, 0,  info.G,  info.clj,  info.C, false, false, false, true, true, false, false, null, null, (Hashtable)null);
      return result;
    }
    private uNu DescribeColumn(Col table, CQx column) {
      Col source;
      // The source table comes from the item's own Xf() looked up in schema by J(), else from the
      // caller's table looked up the same way, else from defaultTable. A lookup miss gives null,
      // with no further fallback.
      bool skip =  column.Xf() == null;
      if (!skip) {
        source =  schema.kv( column.Xf().J());
      } else {
        skip = table == null;
        if (!skip) {
          source =  schema.kv( table.J());
        } else {
          source =  defaultTable;
        }
      }
      if (source == null) {
        return null;
      }
      string tableName =  source.H();
      string key =  tableName.ToLower();
      skip = ! tableColumns.ContainsKey(key);
      if (!skip) {
        WW columnSet =  tableColumns.o( key);
        string columnName =  column.L();
        skip = columnSet == null || !columnSet.P(columnName);
        if (!skip) {
          uNu found =  columnSet.U(columnName);
          // A new uNu built from found's values is returned only when schema is non-null and WG()
          // is true; otherwise the stored entry itself is returned.
          skip = schema == null || !schema.WG();
          if (!skip) {
            uNu copy = new uNu(-1, found.o(), found.Y(), found.L(), found.c(), found.r(), 0, found.V(), found.T(), found.z(), false, false, false, true, false, false, false, found.hG(), found.hY(), uND.m(found));
            return copy;
          } else {
              return found;
          }
        } else {
          // Reached when the key exists but its WW is null or lacks the name; with
          // allowUnknownColumns false the method returns null.
          skip = ! allowUnknownColumns;
          if (!skip) {
            uNu unknown = new uNu(-1, "", "", tableName, columnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, (IList<string>)null);
            return unknown;
          }
        }
      }
      return null;
    }
  }
}
