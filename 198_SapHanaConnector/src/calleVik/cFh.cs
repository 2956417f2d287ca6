/*
 * Reader-side part that hands its rows to a cjy cursor. U builds a cjV from the cursor, the column
 * descriptions, H and evn, and gives it to the cursor. a steps the cursor and calls C once the
 * cursor reports false and H.Gf holds. b instead moves H to startPosition plus M, then makes the
 * same check.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFh : cjx {
    private readonly cFj[] columns;
    
    private cjy cursor;
    
    private int startPosition;
    
    public cFh(cdx reader, cFj[] columnInfo) : base(5, reader) {
      columns = columnInfo;
      // The position is captured at construction so that b can later move H relative to where this
      // part began.
      startPosition = H.Q();
    }
    
    public void U(cjy target) {
      cursor = target;
      cjV rows = new cjV(cursor.O(), columns);
      rows.a(H);
      rows.x(evn);
      cursor.U(rows);
    }
    
    public override void cr() {
    }
    
    public override void ch() {
    }
    
    public bool a() {
      bool result = cursor.t();
      if (!result) {
        if (H.Gf()) {
          C();
        }
      }
      return result;
    }
    
    public void b() {
      // For example, startPosition 40 with M of 100 moves H to 140.
      int endPosition = startPosition + this.M;
      H.yq(endPosition);
      if (H.Gf()) {
        C();
      }
    }
    
    public int g() {
      return evn;
    }
  }
}
