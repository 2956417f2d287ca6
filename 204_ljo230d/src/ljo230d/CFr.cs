/*
 * Resolves a column reference by searching the WW stored under its Xf() table's lowercased H(), or
 * under the default table's key when Xf() is null. References with XR() true are matched by N(),
 * and others by L(). A vE.qq key, an absent key or a negative index gives null.
 */
namespace ljo230d {
  using System;
  using System.Resources;
  using System.Security;
  using System.Security.Cryptography;
  using System.Web;
  using System.Windows.Forms;

  internal sealed class CFr : zB {

    // Member fields
    private uav<string, WW> tableColumns;
    private string defaultTableKey;

    // Constructors
    public CFr(DJ context, CQS schema, Col defaultTable, uav<string, WW> tableColumns) : base(context, schema, null) {
      defaultTableKey = defaultTable != null ?  defaultTable.H().ToLower() : null;
      this.tableColumns = tableColumns;
    }

    // Member functions
    public override uNu Rb(CQx column) {
      string key = defaultTableKey;
      Col table =  column.Xf();
      bool skip = table == null;
      if (!skip) {
        key =  table.H().ToLower();
      }
      skip = vE.qq(key) || ! tableColumns.ContainsKey(key);
      if (!skip) {
        WW columnSet =  tableColumns.o(key);
        skip = ! column.XR();
        int index;
        if (!skip) {
          index =  columnSet.Y(null,  column.N());
        } else {
          index =  columnSet.Y( column.L(), null);
        }
        skip = index <= -1;
        if (!skip) {
          uNu found =  columnSet.g(index);
          return found;
        }
      }
      return null;
    }
  }
}
