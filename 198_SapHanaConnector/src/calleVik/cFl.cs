/*
 * Empty sealed class with only a parameterless constructor and no state.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFl {
    public cFl() {
    }
  }
}
