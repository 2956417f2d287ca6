/*
 * An UPSERT variant of Cto: both constructors set p to "UPSERT", and WO clones by copying state
 * through kl.
 */
namespace ljo230d {
  public class CoD : Cto { // UpsertStatement
    public CoD(EF ctx) : base(ctx) {
      p = "UPSERT";
    }
    public CoD(CoG parser, EF ctx) : base(parser, ctx) {
      p = "UPSERT";
    }

    public override object WO() {
      CoD s;
      object clone;
      s = new CoD((EF)null);
      s.kl(this);
      clone = s;
      return clone;
    }
  }
}
