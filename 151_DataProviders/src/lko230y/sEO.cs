using System.Data.Common;

namespace lko230y {
  /// <summary>
  /// Statement handle that forwards calls to the client statement m, and releases any server-side
  /// result set still held in mnm before m.EYZ is called.
  /// </summary>
  internal sealed class sEO : sEJ, sEY {
    /// <summary>
    /// Sets whether the statement handle is prepared.
    /// </summary>
    /// <param name="isPrepared">Whether the statement handle is prepared.</param>
    public void EYQ(bool isPrepared) {
      this.m.EYQ(isPrepared);
    }

    /// <summary>
    /// Sets whether the statement handle is executed.
    /// </summary>
    /// <param name="isExecuted">Whether the statement handle is executed.</param>
    public void Epf(bool isExecuted) {
      this.m.Epf(isExecuted);
    }

    public override void Ess() {
      // The base state is reset before the client statement m.
      base.Ess();
      this.m.Ess();
    }

    public void EYZ(sEB value) {
      // mnm of 0 means no result set is held. The release runs in order, server first and client
      // last, and then mnm is cleared so a second call does not close the same id twice.
      if (mnm != 0) {
        //close resultset
        this.S.y(mnm);
        //close statementhandle
        this.r.m(mnm);
        //deActivate resultset in client
        this.m.Eps(mnm);
        //close client side resultset
        this.m.U();
        //dereference id
        mnm = 0;
      }

      this.m.EYZ(value);
    }

    public void JN(byte[] buffer, int offset, int length) {
      this.m.JN(buffer, offset, length);
    }

    public void Efg(int value) {
      this.m.Efg(value);
    }

    public void EYg(int value) {
      this.m.EYg(value);
    }

    public void ENr() {
      this.m.ENr();
    }

    public void ENV() {
      this.m.ENV();
    }

    public void EpE(string value) {
      this.m.EpE(value);
    }

    public void Eps(long id) {
      this.m.Eps(id);
    }
  }
}
