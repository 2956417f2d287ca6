using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFK : cjx {
    public cFK(cdx reader) : base(39, reader) {
    }
    
    public cFK(cdz writer) : base(39, writer) {
    }
    
    public void n(byte[] data) {
      I(1, 33, data);
    }
    
    public override void cr() {
      // Only the first row in evp is written, and evn is reset to its field count before the loop.
      cjx.VV row = evp.Tw(0);
      evn = row.T.ND();
      for (int i = 0; i < evn; i++) {
        cjx.Vs field = row.T.Tw(i);
        W(field);
      }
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
