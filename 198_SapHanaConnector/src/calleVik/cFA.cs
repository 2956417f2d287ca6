/*
 * Writer-side cjx part that sends a list of strings: cr passes each entry to cFp.t with evm, and
 * ch does nothing.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFA : cjx {
    private tQl<string> entries;
    
    public cFA(cdz writer, tQl<string> values) : base(57, writer) {
      this.entries = values;
    }
    
    public override void cr() {
      for (int i = 0; i < this.entries.ND(); i++) {
        // K sums every cFp.t result and evn grows by one per entry, so three entries raise evn by
        // three.
        K += cFp.t(evm, this.entries.Tw(i));
        evn++;
      }
    }
    
    public override void ch() {
    }
  }
}
