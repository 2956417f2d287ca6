/*
 * Builds the quoted table name for bulk statements and stores the text that E makes from it. The
 * constructor gives TSI a null text and then sets the real one, so E runs during construction,
 * before any subclass constructor body; overrides must rely only on their arguments and base
 * state.
 */
using EvdeFen.ODBCm.Base;

namespace frp230P {
  internal abstract class TST : TSI {
    private int counter = 0;

    protected internal TST(int batch, xdq<xdq<object>> rows, xSq<xSv> columns, TSN options, Tpy target)
      : base((string)null, options, target) {
      this.e(BuildCommandText(batch, rows, target.sA().T(), columns, options));
    }

    /// <summary>
    /// Quotes the schema and the table separately, as in "sales"."orders", and leaves out the
    /// schema when NW.CL holds for it.
    /// </summary>
    private string BuildCommandText(int batch, xdq<xdq<object>> rows, xSK table, xSq<xSv> columns, TSN options) {
      xpW name = table.ys();
      TTK builder = new TTK();
      string tableName, text;
      bool noSchema = NW.CL(name.V());
      if (!(noSchema)) {
        builder.tA('"').tA(TSI.p(name.V())).tA("\".");
      }
      builder.tA('"').tA(TSI.p(name.p())).tA('"');
      tableName = builder.ToString();
      text = E(batch, rows, tableName, columns, options).ToString();
      return text;
    }

    protected internal override TvR Px(Tvv kind, bool first, bool second) {
            TvR result = new Tvc((Tvv)5, first, second, G(), m(), this, "");
      return result;
    }

    public void p(int value) {
      counter = value;
    }

    public int S() {
    int result = counter;
      return result;
    }

    public abstract int Ai(int p0);

    protected internal abstract TTK E(int p0, xdq<xdq<object>> p1, string p2, xSq<xSv> p3, TSN p4);
  }
}
