using System;
using dgp230B;
using System.Data.SqlTypes;

namespace dgp230B {
  /// <summary>
  /// Checks that every table referenced by a statement exists.
  /// </summary>
  internal sealed class vNk : PHI {

    /// <summary>
    /// The lookup of tables by name.
    /// </summary>
    private readonly PsG tables;

    private readonly MH connection;

    /// <summary>
    /// A public constructor.
    /// </summary>
    /// <param name="tables">the lookup</param>
    /// <param name="connection">the cnn</param>
    public vNk(PsG tables, MH connection) {
      this.tables = tables;
      this.connection = connection;
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PcF)"/>
    public void TH(PcF table) {
      bool flag = false;
      try {
        // A missing or unreadable CreateTableOnInsert setting counts as false.
        flag = Ga.uF(connection.NN("CreateTableOnInsert"),
            false);
      } catch (Exception) {
      }
      // check if the table has already been created.
      if (flag) {
      } else if (vRT.U(table, connection) != null) {
      } else {
        // ensure the collection is existed.
        try {
          // A failed lookup is reported as a missing table, and the original exception is
          // discarded.
          tables.c(table.D());
        } catch (Exception) {
          throw Zc.q(null, "The table [{0}] does not exist.", table.D());
        }
      }
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PHR)"/>
    public void TH(PHR tr) {
      TH(tr.AY());
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PTG)"/>
    public void TH(PTG lv) {
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PTM)"/>
    public void TH(PTM ef) {
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PTs)"/>
    public void TH(PTs j) {
    }
  }
}
