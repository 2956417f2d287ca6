/*
 * Exposes sys_options as Name/Value rows, one per OptionKey member whose DialectSetup.Options.s
 * value is non-null and of a handled type. GetRows builds the full list first. It narrows the list
 * with FilterRows only when the filter's root is a JUt whose RY() is a JGV and both Rc() and Rd()
 * are set. Any other filter shape returns every row.
 */
using System;
using System.Data;
using System.Data.Common;



namespace App.Events {
  internal sealed class OptionsTable : JoA {
    public OptionsTable() : base("sys_options") {
    }

    public override void DefineColumns() {
      this.bsw = new ColumnDescriptor[2];
      this.bsw[OptionsTable.NameColumn] = i(OptionsTable.NameColumn, "Name", 255);
      this.bsw[OptionsTable.ValueColumn] = i(OptionsTable.ValueColumn, "Value", 2000);
      base.DefineColumns();
    }

    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      RecordList<qyA> list = this.GetOptionRows();

      JUn filterNode = filter.NN();
      if (filterNode is JUt) {
        JUt sqlFilterNode = (JUt)filterNode;
        if (sqlFilterNode.RY() is JGV && sqlFilterNode.Rc() != null && sqlFilterNode.Rd() != null) {
          try {
            // Ru(), Rc() and the text from Rd() feed FilterRows as column name, operator and
            // compared value. Any exception while filtering is wrapped in a HiveException.
            return FilterRows(sqlFilterNode.Ru(), sqlFilterNode.Rc(), sqlFilterNode.Rd().Nh().pq(null), list);
          } catch (Exception e) {
            throw new HiveException("", qVS.o(e), e);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Rows with a null value in colName are always dropped. For LIKE, matched through
    /// StringHelper.ct, the value and KeywordValidator.gj of the pattern go to VK.y. For =,
    /// StringHelper.ct compares value and compVal. Any other operator keeps nothing, so a &lt;&gt;
    /// filter yields an empty result.
    /// </summary>
    private static RecordList<qyA> FilterRows(string colName, string comp, string compVal, RecordList<qyA> list) {
      RecordList<qyA> ret = new RecordList<qyA>();
      foreach (qyA row in list) {
        string val = row.gq(colName);
        if (val != null) {
          bool matches = false;
          if (StringHelper.ct(comp, "LIKE")) {
            matches = VK.y(val, KeywordValidator.gj(compVal));
          } else if (comp.Equals("=")) {
            matches = StringHelper.ct(val, compVal);
          }
          if (matches) {
            ret.Add(row);
          }
        }
      }
      return ret;
    }

    private qyA CreateRow(UserInputStore sr, string key, string val) {
      qeK rec = new qeK(sr.m());
      rec.s(sr.m());
      rec.n(OptionsTable.NameColumn, key);
      rec.n(OptionsTable.ValueColumn, val);
      return new qyt(new qoy("", new qyn(false, sr, rec, null)), true);
    }

    private RecordList<qyA> GetOptionRows() {
      RecordList<qyA> list = new RecordList<qyA>();

      ColumnDescriptor[] cols = r(bsw, null);
      UserInputStore sr = T(cols);

      System.Array vals = System.Enum.GetValues(typeof (OptionKey));
      if (vals != null) {
        for (int i = 0; i < vals.Length; ++i) {
          OptionKey hv = (OptionKey) vals.GetValue(i);

          object val = DialectSetup.Options.s(hv);

          if (val != null) {
            // Strings, bools and ints go through ToString. String arrays are joined with commas
            // and no spaces, e.g. {a, b} gives a,b. Values of any other type produce no row.
            if (val is string || val is bool || val is int) {
              list.Add(this.CreateRow(sr, System.Enum.GetName(typeof (OptionKey), hv), val.ToString()));
            } else if (val is string[]) {
              qfn sb = new qfn();
              string[] arr = (string[]) val;
              for (int j = 0; j < arr.Length; ++j) {
                if (j != 0) {
                  sb.XY(",");
                }
                sb.XY(arr[j]);
              }
              list.Add(this.CreateRow(sr, System.Enum.GetName(typeof (OptionKey), hv), sb.ToString()));
            }
          }
        }
      }

      return list;
    }

    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;

  }
}
