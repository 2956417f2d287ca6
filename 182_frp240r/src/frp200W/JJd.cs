/*
 * Batching command whose columns are the statement's own dS() list. That list supplies both the
 * rows and the BX matching. Each batch is built as a plain Jba.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal class JJd : JJS<Jba> {
    protected internal JJd(UTl command, string commandText) : base(command, commandText, command.g().dS()) {}
    protected internal override Jba iR(UbV statement, string commandText, Uxx<Uxx<object>> rows, JxR connection) {
      Jba batch = new Jba(statement, commandText, rows, connection);
      return batch;
    }
    protected internal override UoP<Uoo> BX(UbV statement) {
      UoP<Uoo> columns = statement.dS();
      return columns;
    }
  }
}
