/*
 * A visitor that gives field nodes (PTG) their missing entry, looked up by the field's name in a
 * scheme fetched for the field's own table if it names one, else for the schema and table passed
 * in; comparison nodes pass both sides on, and the other node kinds are ignored.
 */
using dgp230B;
using System.Data.SqlTypes;

namespace dgp230B {
  internal sealed class vNI : PHI {

    private readonly MH connection;

    private readonly string schema;

    private readonly string tableName;

    public vNI(MH connection, string schema, string tableName) {
      this.connection = connection;
      this.schema = schema;
      this.tableName = tableName;
    }

    public void TH(PcF v) {
    }

    public void TH(PHR tr) {
    }

    public void TH(PTG lv) {
      // Fields whose W() is already set are left as they are, so the scheme is only fetched for
      // fields not yet resolved.
      if (lv.W() != null) {
        return;
      }
      FH scheme = null;
      if (lv.sw() == null) {
        scheme = RW.b(connection, null, schema,
            tableName);
      } else {
        scheme = RW.b(connection, null, lv.sw().c(),
            lv.sw().D());
      }
      lv.G(new PTu(scheme.G(lv.U())));
    }

    public void TH(PTM ef) {
      // Only PTL nodes are handled, and each side is visited only when it is a PTG.
      if (!(ef is PTL)) {
        return;
      }
      PTL ec = (PTL)ef;
      if (ec.G() is PTG) {
        TH((PTG)ec.G());
      }
      if (ec.m() is PTG) {
        TH((PTG)ec.m());
      }
    }

    public void TH(PTs j) {
    }
  }
}
