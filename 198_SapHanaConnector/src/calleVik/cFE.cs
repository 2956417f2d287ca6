/*
 * Reader-side part that reads evn integers from H through cFx.Y when ch runs, then calls C; b
 * hands back the integers that were read.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFE : cjx {
    private int[] rowsAffected = new int[0];
    
    public cFE(cdx reader) : base(12, reader) {
    }
    
    public override void cr() {
    }
    
    public override void ch() {
      // The array is sized from evn at read time, replacing the empty array set at construction.
      rowsAffected=new int[evn];
      for (int i = 0; i < evn; i++) {
        rowsAffected[i] = cFx.Y(H);
      }
      C();
    }
    
    public int[] b() {
      // Null or empty, as before ch runs or when evn was zero, yields {-1}, so callers always get
      // at least one element.
      if (rowsAffected == null || rowsAffected.Length == 0) {
        return new int[1] {
          -1
        };
      }
      else {
        return rowsAffected;
      }
    }
  }
}
