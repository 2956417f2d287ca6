/*
 * A thin front over one Czt created from the SQL text and an escape character, which defaults to
 * backslash. Every instance method forwards straight to that single Czt, so all calls on the same
 * CoG act on shared state; the static c forwards to Czt.o.
 */
namespace ljo230d {
  /// The interface to the SQL tokenizer.
  public sealed class CoG { // Parser
    private readonly Czt coi;
    public CoG(string sql) : this(sql, '\\') { }

    public CoG(string sql, char escape) {
      coi = new Czt(sql, escape);
    }

    public bool r() {
      bool result;
      result = coi.mm();
      return result;
    }

    public CoJ x() {
      CoJ token;
      token = coi.d();
      return token;
    }

    public CoJ[] d(int count) {
      CoJ[] tokens;
      tokens = coi.e(count);
      return tokens;
    }

    public CoJ F() {
      CoJ token;
      token = coi.a();
      return token;
    }

    public CoJ H() {
      CoJ token;
      token = coi.B();
      return token;
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so callers write throw parser.o(...), as CoA
    /// and CoE do.
    /// </summary>
    public System.Exception o(string message) {
      System.Exception exception;
      exception = coi.a(message);
      return exception;
    }

    public void T(string expected) {
      coi.K(expected);
    }

    public void U(string expected) {
      coi.N(expected);
    }

    public int J() {
      int position;
      position = coi.x();
      return position;
    }

    public void B(int position) {
      coi.P(position);
    }

    public CoJ L() {
      CoJ token;
      token = coi.L();
      return token;
    }

    public string V() {
      string text;
      text = coi.N();
      return text;
    }

    public string N() {
      string text;
      text = coi.m();
      return text;
    }

    public void P() {
      coi.c();
    }

    public static string c(CoH type, CEW context) {
      string s;
      s = Czt.o(type, context);
      return s;
    }
  }
}
