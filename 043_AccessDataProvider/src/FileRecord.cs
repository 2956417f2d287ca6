/*
 * Holds a long next-offset value, either in a local field when D is null or at position P+8
 * through D, and lets callers move P forward in steps of 12.
 */
using System.Windows.Forms;

namespace AccessDataProvider  {
  internal sealed class FileRecord : RecordBase {
    private long nextOffset;

    public FileRecord(RecordStore co, int dfv) : base(co, dfv) { }

    public FileRecord() { }

    public long NextOffset() {
      long c=(long)(
        (this.D==null) ? this.nextOffset : this.D.A(this.P+8)
      );
      return c;
    }

    public void NextOffset(long wee) {
      if (this.D==null)
        this.nextOffset=wee;
      else
        this.D.Y(this.P+8, wee);
    }

    public static RecordCursor CreateCursor(FileRecord vf) {
      RecordCursor d=new RecordCursor(vf.D, vf.P);
      return d;
    }

    /// <summary>
    /// For example, kl=2 moves P forward by 24 and returns the new P.
    /// </summary>
    public int Advance(int kl) {
      this.P+=(kl*12);
      int fgr=this.P;
      return fgr;
    }
  }

}
