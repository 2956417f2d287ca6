/*
 * Prepares BoB's handler for a JSON reply by mapping /json/isLast to islast and each elementpath
 * under /json/data/values to its lowercased elementname. Bv is chosen when columnMap.P() exceeds
 * 1, otherwise BG. dlh must be assigned before base.vB, which uses it at once.
 */
namespace dno220A {
  using System;

  internal class BoK : BoB, Wl, UK, UB {
    protected internal override void vB(UJv context) {
      this.I.Add("/json/data/values");
      UGq columnMap = new UGq();
      columnMap.P("/json/isLast", "islast");
      for (int elementIndex = 0; elementIndex < context.Jn("elementname"); elementIndex += 1) {
        columnMap.P("/json/data/values/" + context.nt("elementpath", elementIndex), context.nt("elementname", elementIndex).ToLower());
      }

      if (columnMap.P() > 1) {
        this.dlh = new Bv(context);
      } else {
        this.dlh = new BG(context);
      }

      this.dlh.lB(columnMap);
      this.dlh.V(Bp.akv);
      base.vB(context);
    }
  }
}
