/*
 * Resolves select-list items against a fixed uNu array and builds select queries from column
 * lists. On its first call, Cv groups the array into WW sets under lowercased table keys, then
 * picks the item's key and searches that set by alias or by name. The static members go the other
 * way: N turns column hints into a uNu array, while K, m and x turn a uNu array or a WW into a CoI
 * select list over one table, optionally resolving tables and aliases through a CQS.
 */
namespace ljo230d {
  using System;
  using System.Resources;
  using System.Security;
  using System.Security.Cryptography;
  using System.Web;
  using System.Windows.Forms;

  internal sealed class CFJ : tF {

    // Member fields
    private uav<string, WW> tableColumns;
    private uNu[] columns;
    /// <summary>
    /// Set through V. When false, only items that are not Ctt are looked up by alias, and Ctt items
    /// are looked up by L().
    /// </summary>
    private bool preferAlias;

    // Constructors
    public CFJ(uNu[] columns) {
      this.columns = columns;
      preferAlias = false;
    }

    // Member functions
    public void V(bool value) {
      preferAlias = value;
    }
    public override uNu Cv(Col defaultTable, CQx column) {
      bool skip = !(tableColumns == null);
      if (!skip) {
        tableColumns = BuildColumnMap(columns);
      }
      string tableKey = null;
      Col table = column.Xf();
      // The item's own table is kept only when vE.qq is false for its J(); otherwise defaultTable,
      // which may be null, is used.
      skip = table != null && !vE.qq(table.J());
      if (!skip) {
        table = defaultTable;
      }
      skip = table == null;
      if (!skip) {
        // The key falls back from J() to U() and then to the same placeholder BuildColumnMap uses,
        // and it is lowercased to match the map's keys.
        tableKey = table.J();
        skip = !vE.qq(tableKey);
        if (!skip) {
          tableKey = table.U();
        }
      }
      skip = !vE.qq(tableKey);
      if (!skip) {
        tableKey = "__no_table_ref_#evdefen";
      }
      tableKey = tableKey.ToLower();
      WW columnSet = null;
      skip = !tableColumns.ContainsKey(tableKey);
      if (!skip) {
        columnSet = tableColumns.o(tableKey);
      }
      skip = columnSet == null;
      if (!skip) {
        bool byAlias = preferAlias;
        skip = byAlias || column is Ctt;
        if (!skip) {
          byAlias = true;
        }
        string alias = column.N();
        int index;
        // If the alias fails the vE.qq test, the search falls back to L() with a null alias. A
        // negative index from Y means no match, and the method returns null.
        skip = !byAlias || vE.qq(alias);
        if (!skip) {
          index = columnSet.Y(null, alias);
        } else {
          index = columnSet.Y(column.L(), null);
        }
        skip = index <= -1;
        if (!skip) {
          uNu found = columnSet.g(index);
          return found;
        }
      }
      return null;
    }
    public static uNu[] N(Dv context, string defaultTable, Car<ICF> columnInfos) {
      string tableName = null;
      // Stops at the first hint with a non-null TableName; if none has one, or vE.qq holds for it,
      // the defaultTable argument is used.
      for (int index = 0; !(tableName != null) && (index <  columnInfos.WM()); index++ ) {
        tableName =  columnInfos.lO(index).OC("TableName");
      }
      bool skip = !vE.qq(tableName);
      if (!skip) {
        tableName = defaultTable;
      }
      CrB builder = new CrB(context, null);
      uNu[] baseColumns = builder.L(tableName, columnInfos, false);
      uNu[] result = new uNu[baseColumns.Length];
      for (int j = 0; j < baseColumns.Length; j++) {
        uNu baseColumn =  baseColumns[j];
        // When BaseColumnName is missing, or no hint exists at this index, the base column's own
        // c() value is used instead, so every result has a base name.
        string baseColumnName =  j < columnInfos.WM() ? columnInfos.lO(j).OC("BaseColumnName") : null;
        skip = !(baseColumnName == null);
        if (!skip) {
          baseColumnName =  baseColumn.c();
        }
        result[j] =  uNx.k(j,  baseColumn.L(),  baseColumn.L(), baseColumnName,  baseColumn.c(), baseColumn);
      }
      return result;
    }
    public static CoN K(uNu[] columns, Col table, bool filtered, CQS schema) {
      // A null or empty array throws the CNC.P error instead of producing an empty query.
      bool skip = columns == null || !(columns.Length >  0);
      CoN result;
      if (!skip) {
        CQa<CQx> selectList = new CQa<CQx>();
        for (int index = 0; index < columns.Length; index++) {
          uNu column = columns[index];
          // This reduces to filtered && !hA(), so with filtered true only columns whose hA() is
          // true are listed, and the list may end up empty.
          skip = filtered && (!filtered || !column.hA());
          if (!skip) {
            Col columnTable = null;
            CQx resolved = null;
            string columnAlias = column.XA();
            // Without a schema, nothing is resolved and each item is built from c() with a null
            // table.
            skip = schema == null;
            if (!skip) {
              skip = vE.qq(column.L());
              if (!skip) {
                Col sourceTable = schema.kv(column.L());
                skip = sourceTable == null;
                if (!skip) {
                  columnTable = new Col(sourceTable.J());
                }
              }
              skip = vE.qq(columnAlias);
              if (!skip) {
                resolved = schema.N(column.L(), columnAlias);
              }
            }
            // A resolved alias gives an item with the resolved L() plus the alias; otherwise the
            // item falls back to c() with no alias.
            skip = resolved != null;
            Ctt item;
            if (!skip) {
              item = new Ctt(columnTable,  column.c());
            } else {
              item = new Ctt(columnTable, resolved.L(), columnAlias);
            }
            selectList.Add(item);
          }
        }
        string tableName =  table.J();
        result = new CoI(selectList, null, null, null, null, false, new Col(tableName), null, false, null, null, false, null);
      } else {
        throw 
          CNC.P("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
      }
      return result;
    }
    public static CxH m(WW columnSet, string tableName, bool filtered) {
      // With a null schema, every item is built from d(index) with a null table.
      CxH result = x(columnSet, tableName, filtered, null);
      return result;
    }
    public static CxH x(WW columnSet, string tableName, bool filtered, CQS schema) {
      // Throws like K when r() is true; otherwise it mirrors K over WW positions, using BV to
      // filter, s for the alias, H for the table and d for the fallback name, and wraps the CoI in
      // a CxH.
      bool skip = columnSet.r();
      CxH result;
      if (!skip) {
        CQa<CQx> selectList = new CQa<CQx>();
        for (int index = 0; index <  columnSet.P(); index++) {
          skip = filtered && (!filtered || !columnSet.BV(index));
          if (!skip) {
            Col columnTable = null;
            CQx resolved = null;
            string columnAlias =  columnSet.s(index);
            skip = schema == null;
            if (!skip) {
              skip = vE.qq( columnSet.H(index));
              if (!skip) {
                Col sourceTable = schema.kv( columnSet.H(index));
                skip = sourceTable == null;
                if (!skip) {
                  columnTable = new Col(sourceTable.J());
                }
              }
              skip = vE.qq(columnAlias);
              if (!skip) {
                resolved = schema.N( columnSet.H(index), columnAlias);
              }
            }
            skip = resolved != null;
            Ctt item;
            if (!skip) {
              item = new Ctt(columnTable,  columnSet.d(index));
            } else {
              item = new Ctt(columnTable, resolved.L(), columnAlias);
            }
            selectList.Add(item);
          }
        }
        CoI query = new CoI(selectList, null, null, null, null, false, new Col(tableName), null, false, null, null, false, null);
        result = new CxH(query);
      } else {
        throw 
          CNC.P("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
      }
      return result;
    }
    private static uav<string, WW> BuildColumnMap(uNu[] columns) {
      uav<string, WW> map = new uav<string, WW>();
      // A null array gives an empty map, so every later Cv call returns null.
      bool skip = !(columns == null);
      uav<string, WW> result;
      if (!skip) {
        result = map;
      } else {
        for (int index = 0; index < columns.Length; index++) {
          uNu column = columns[index];
          string tableName = column.XS();
          string key = vE.qq(tableName) ? "__no_table_ref_#evdefen" : tableName.ToLower();
          WW columnSet;
          skip = !map.ContainsKey(key);
          if (!skip) {
            columnSet = map.o(key);
          } else {
            columnSet = new WW();
            map.K(key, columnSet);
            // The InternalTableName key is added only when a set is first created, so it comes
            // from that table's first column and points at the same WW object.
            string internalName = column.kb("InternalTableName");
            skip = vE.qq(internalName);
            if (!skip) {
              string internalKey = internalName.ToLower();
              map.K(internalKey, columnSet);
            }
          }
          columnSet.r(column);
        }
        result = map;
      }
      return result;
    }
  }
}
