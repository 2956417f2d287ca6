/*
 * Builds a notnull condition from an element's attributes. It reads 'attr', 'action' and 'item' in
 * one pass and throws Coy for any other name. Construction fails only when neither 'attr' nor
 * 'item' was given.
 */
using System;

namespace rpo150X {
  internal sealed class CSb : CSJ {

    public CSb (CyH e) {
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
          throw new Coy ("rsb:notnull", "Unknown attribute " + name + ".", M);
        }
      }

      r = "notnull";
      // Either 'attr' or 'item' alone is enough to pass this check.
      if (E == null && this.n == null) {
        throw new Coy ("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", M);
      }
    }
  }
}
