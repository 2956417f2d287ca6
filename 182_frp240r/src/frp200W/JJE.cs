/*
 * Batching command that keeps JJd's row and parameter handling unchanged. The only difference is
 * that each batch is created as a JbS rather than a Jba.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJE : JJd {
    protected internal JJE(UTl command, string commandText) : base(command, commandText) {}
    protected internal override void OT(UbV statement, UdT parameters) {
      base.OT(statement, parameters);
    }
    protected internal override Jba iR(UbV statement, string commandText, Uxx<Uxx<object>> rows, JxR connection) {
      Jba batch = new JbS(statement, commandText, rows, connection);
      return batch;
    }
  }
}
