/*
 * Supplies its base with a cursor that groups operand values by key. Each operand's element 0 is
 * converted by wCy.P into a key, and its element 1 is passed to IE on the wBi stored under that
 * key in the target's wBa.
 */
using System.Data.Common;
using EvdeFen.Raldebex.SolroLin;

namespace ProviderMetadata {
sealed class KeyedRecordSource : wnH {
  
  public KeyedRecordSource(xVM rsltLn, WrapperContext row)
  : base(rsltLn, row) {}

  protected override wnH.nY Tv(wnn cNd, wBK constructor) {
    wnH.nY rv = new KeyedRecordCursor(cNd.cJ(-1, 1), constructor);
    return rv;
  }

  private sealed class KeyedRecordCursor : wnH.nY {

    public KeyedRecordCursor(ResultColumn cNd, wBK constructor)
    : base(cNd, constructor) {}

    public override wqt sr(wnB r, int index, bool framed) {
      wqt rv = base.sr(r, index, framed);

      // When index reaches r.Count, a fresh wBa from d() is attached to the result (e.g. with
      // Count 2, index 2).
      bool map = (r.Count > index);
      if(!(map)) {
        wBa rc = new wBa(d());
        rv.Iw(rc);

        return rv; }

      return rv;

    }

    public override wnw To(wqt trgt, wnw op) {
      wdx oppr = (wdx)(op);

      wnw key = oppr.rL(0);
      wnw value = oppr.rL(1);

      wdi trgtKey = wCy.P(key);
      wBa trgtMap = (wBa)(trgt.bT());

      wBi trgtVs;

      // A key's first value creates and stores a new wBx, so later values with that key reach the
      // same entry.
      bool hsEntr = trgtMap.ContainsKey(trgtKey);
      if(!(hsEntr)) {
        trgtVs = new wBx(0, true, trgtKey);
        trgtMap.Ta(trgtKey, trgtVs); }
      else {
        trgtVs = trgtMap.ba(trgtKey); }

      trgtVs.IE(value);

      return trgt;
    }

    }

  }

}
