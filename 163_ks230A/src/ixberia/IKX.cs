/*
 * Runs the inner processor with FromRecordsAffected set to true and collects each row it passes to
 * Vg. It then emits an @affectedrows row, followed by copies of the collected rows.
 */
namespace ixberia {
  internal class IKX : FP, ZB {
    private readonly bool defaultsToOneRow;
    private FP innerProcessor;
    private GqI<IRT> results;

    public void Cg(IIG context) {
      IRT parameters = GVP.G();
      OG.lG(context.Ug(), parameters, false);
      parameters.fq("FromRecordsAffected", "true");
      context.BU(innerProcessor, parameters, this);
      // With defaultsToOneRow set and no rows collected, the count is reported as 1; otherwise it
      // is the number collected, such as 3 for three rows.
      if (!defaultsToOneRow || results.ek() != 0) y(context, results.ek()); else y(context, 1);
      S(context, results);
    }

    public static void S(IIG context, GqI<IRT> rows) {
      using (IYX<IRT> items = rows.a()) {
        while (items.MoveNext()) {
          IRT row = items.get_Current();
          IKP.G(row, context.Uh());
          context.Uk();
        }
      }
    }

    public static void y(IIG context, int count) {
      IRT row = context.Uh();
      row.fq("@affectedrows", count + "");
      context.Uk();
    }

    public string CB() {
      string result = null;
      return result;
    }

    public void Vg(IRT row) {
      results.Add(row);
    }
  }
}
