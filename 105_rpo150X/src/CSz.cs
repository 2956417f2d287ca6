/*
 * Builds a condition with mode "null" from an element's attributes. It reads 'attr', 'action' and
 * 'item' and rejects any other name with Coy.
 */
using System;

namespace rpo150X {
  internal sealed class CSz : CSJ {

    public CSz (CyH e) {
      this.M = e;

      bsd = null; // start with null so that else actions aren't inherited

      CHi attrs = M.clg.g ();
      while (attrs.Do ()) {
        Cyv attr = (Cyv)attrs.DL ();
        string name = attr.B ();
        string value = attr.g ();

        if (CMo.N (name, "attr")) {
          E = new CSS (value, M);
        } else if (CMo.N (name, "action")) {
          d = value;
        } else if (CMo.N (name, "item")) {
          this.n = new CSS (value, M);
        } else {
          throw new Coy ("rsb:notexist", "Unknown attribute " + name + ".", M);
        }
      }

      r = "null";
      // Construction succeeds with either 'attr' or 'item'; only the absence of both is rejected.
      if (E == null && this.n == null) {
        throw new Coy ("rsb:null", "Attribute 'attr' must be specified for rsb:null.", M);
      }
    }
  }
}
