/*
 * Picks the executor for a target by its runtime type. A table first has a vNv retriever applied
 * to it and then runs through vLZ. A PLu select goes to vcG when U() is non-null, otherwise to
 * vcy. A vRv goes to vcI. Any other target throws.
 */
using dgp230B;
using System.Data.SqlTypes;

namespace dgp230B {
  internal sealed class vcF : vcQ {

    private readonly MH connection;

    private readonly vHR context;

    private readonly object target;

    private readonly jPW options;

    public vcF(MH connection, vHR context, object target, jPW options) {
      this.connection = connection;
      this.context = context;
      this.target = target;
      this.options = options;
    }

    public vLD Yl() {
      vLD result = null;
      if (target is PcH) {
        PcH table = (PcH)target;
        // vNW.c uses the table's own schema name, or the context's default when that is null.
        FH scheme = RW.b(connection, null, vNW.c(table.AY(), context.U()),
            table.AY().D());
        vNv retriever = null;
        // When AV() is true, a second scheme for the table reached through h().R() is passed in;
        // vNv uses it for fields whose sw() is set.
        if (table.AV()) {
          FH sourceScheme = RW.b(connection, null, vNW.c(table.AY().h().R(), context.U()),
              table.AY().h().R().D());
          retriever = new vNv(scheme, sourceScheme);
        } else {
          retriever = new vNv(scheme);
        }
        ((PcH)target).TN(retriever);
        result = new vLZ(connection, this.context, (PHR)target, options);
      } else if (target is PLu) {
        PLu select = (PLu)target;
        if (select.U() != null) {
          result = new vcG(connection, context, select);
        } else {
          result = new vcy(connection, context, select, options);
        }
      } else if (target is vRv) {
        result = new vcI(connection, context, (vRv)target);
      } else {
        throw vTO.G(null, "This feature has not yet been implemented.");
      }
      return result;
    }
  }
}
