/*
 * Pairs an integer kind with a CQx column list; t and B give the values 1 and 2, though the
 * constructor accepts any int. The one-argument form starts with an empty list.
 */
namespace ljo230d {
  public class Cor {
    public static readonly int t = 1;
    public static readonly int B = 2;

    private readonly int _kind;
    private readonly CQa<CQx> _columns;

    public Cor(int kind) : this(kind, new CQa<CQx>()) { }

    public Cor(int kind, CQa<CQx> columns) {
      _kind = kind;
      _columns = columns;
    }

    public int V() {
      int kind;
      kind = _kind;
      return kind;
    }

    public CQa<CQx> e() {
      CQa<CQx> columns;
      columns = _columns;
      return columns;
    }
  }
}
