/*
 * The constructor does the setup. It resolves the scheme for the statement's schema and table and
 * runs a vNv check when sY().t() is set. vRW then fills the query, and the query's table is kept.
 * Yl rejects the PNH.UF case. It sends the table to vcF when its native type is ArrayObject (LAW)
 * and to vca otherwise, and chains vMb onto the result.
 */
using System.Management;
using System.Data.SqlTypes;
using System.Transactions;
using System.Resources;
using dgp230B;

namespace dgp230B {
  internal sealed class vcZ : vcQ {

    private readonly MH connection;

    private readonly vHR context;

    private readonly PHR table;

    private readonly jPW options;
    private readonly jPb statement;

    public vcZ(MH connection, vHR context, jPb statement, jPW options) {
      this.connection = connection;
      this.context = context;
      this.options = options;

      this.statement = statement;

      string collName = (string)statement.sQ().X("collection");
      PcF tableDef = statement.sY().X().AY();
      // vNW.o throws ArgumentException when the schema option is null, so construction fails
      // before any scheme lookup.
      string dbName = (string)vNW.o((object)statement.sQ().X("schema"), "schema");

      FH scheme = RW.b(connection, connection.NI(), dbName, tableDef.D());

      if (statement.sY().t() != null) {
        vNv retriever = new vNv(scheme);
        statement.sY().X().TN(retriever);
      }

      vRW builder = new vRW(scheme, collName, dbName);
      Pcu query = (Pcu)statement.sY().Ag();
      builder.wZ(query);
      this.table = query.X();
    }

    public vLD Yl() {
      if (statement.sY().h() == PNH.UF) {
        throw PFa.q(null, "The table [{0}] already exists.", statement.sY().X().G());
      }
      vMb vMb = new vMb(connection, context, connection.NI());
      // vNW.q looks up the object's NativeTableType through the connection; when the lookup fails
      // it returns AH, which falls to vca.
      if (vNW.q(connection, table.AY().c(), table.AY().D()) == vNb.LAW) {
        return new vcF(connection, context, table, options).Yl().a(vMb);
      } else {
        return new vca(connection, context, table, options, false).Yl().a(vMb);
      }
    }
  }
}
