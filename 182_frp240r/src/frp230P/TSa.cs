/*
 * Starts a bulk command from CA(), the quoted table name, an optional quoted column list and CL();
 * the columns come from target.sA().T().yv() at construction.
 */
using EvdeFen.ODBCm.Base;

namespace frp230P {
  internal abstract class TSa : TST {
    protected internal TSa(int batch, xdq<xdq<object>> rows, TSN options, Tpy target)
      : base(batch, rows, target.sA().T().yv(), options, target) {
    }

    /// <summary>
    /// With TSR's CA and CL and columns id and name, this yields COPY "orders" ("id","name") FROM;
    /// with no columns, the parentheses are left out.
    /// </summary>
    protected internal override TTK E(int batch, xdq<xdq<object>> rows, string tableName, xSq<xSv> columns, TSN options) {
      TTK builder = new TTK();
      builder.tA(this.CA()).tA(tableName);
      bool noColumns = columns.V() <= 0;
      if (!(noColumns)) {
        builder.tA(" (");
        bool separate = false;
        using (xSp<xSv> enumerator = columns.Y()) {
          while (enumerator.MoveNext()) {
            xSv column = enumerator.Current;
            if (separate) {
              builder.tA(",");
            }
            builder.tA('"').tA(TSI.p(column.Y())).tA('"');
            separate = true;
          }
        }
        builder.tA(")");
      }
      builder.tA(this.CL());
      TTK result = builder;
      return result;
    }

    /// <summary>
    /// Returns 1 whatever value is passed.
    /// </summary>
    public override int Ai(int value) {
      int result = 1;
      return result;
    }

    protected internal abstract string CA();

    protected internal abstract string CL();
  }
}
