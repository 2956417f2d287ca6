/*
 * Parses a USE statement. After the USE keyword and CBW.H, a token's text becomes the database
 * name, and parsing fails with parser.J() in the message when the name is null or parser.r() is
 * false. kp visits nothing; WO and kl copy the name.
 */
namespace ljo230d {
  public class CoE : CQS { // UseStatement
    private string _database;

    public CoE(CoG parser, EF ctx) : base(ctx) {
      parser.T("USE");
      CBW.H(this, parser);
      _database = parser.F().m;
      bool valid;
      valid = parser.r() && _database != null;
      if (!valid) {
        throw parser.o(CWK.P("Syntax error near [{0}]", new object[] { parser.J() }));
      }
    }

    private CoE(EF ctx) : base(ctx) { }

    public override void kp(CED visitor) { }

    public string V() {
      string database;
      database = _database;
      return database;
    }

    public override object WO() {
      CoE clone;
      object result;
      clone = new CoE((EF)null);
      clone.kl(this);
      result = clone;
      return result;
    }

    protected override void kl(CQS source) {
      base.kl(source);
      CoE other;
      other = (CoE)source;
      this._database = other._database;
    }
  }
}
