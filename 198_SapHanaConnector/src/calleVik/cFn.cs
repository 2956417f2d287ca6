/*
 * Reader-only part: ch reads evn fields with x into a new row, appends that row to evp, then calls
 * C; cr does nothing.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFn : cjx {
    public cFn(cdx reader) : base(64, reader) {
    }
    
    public override void cr() {
    }
    
    public override void ch() {
      cjx.VV row = new cjx.VV();
      evp.Add(row);
      for (int i = 0; i < evn; i++) {
        cjx.Vs field = x();
        row.T.Add(field);
      }
      C();
    }
  }
}
