using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFr : cjx {
    public cFr(cdz writer) : base(34, writer) {
    }
    
    public override void cr() {
      cjx.VV row = evp.Tw(0);
      // Only the first row of evp is sent, and evn becomes its field count.
      evn = row.T.ND();
      for (int i = 0; i < evn; i++) {
        cjx.Vs field = row.T.Tw(i);
        W(field);
      }
    }
    
    public override void ch() {
    }
    
    public void U(int value) {
      I(1, 3, value);
    }
    
    public void t(int value) {
      I(4, 3, value);
    }
    
    public void O(string value) {
      I(5, 29, value);
    }
    
    public void b(int value) {
      I(6, 3, value);
    }
  }
}
