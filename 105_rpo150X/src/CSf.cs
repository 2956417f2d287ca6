/*
 * Builds a notequals condition from an element's attributes. It accepts 'attr', 'value', 'item'
 * and 'action' and throws Coy for any other attribute name.
 */
using System;

namespace rpo150X {
  internal sealed class CSf : CSJ {

    public CSf (CyH e) {
      this.M = e;

      bsd = null; // start with null so that else actions aren't inherited

      CHi attrs = M.clg.g ();
      while (attrs.Do ()) {
        Cyv attr = (Cyv)attrs.DL ();
        string name = attr.B ();
        string value = attr.g ();

        if (CMo.N (name, "attr")) {
          E = new CSS (value, M);
        } else if (CMo.N (name, "value")) {
          G = new CSS (value, M);
        } else if (CMo.N (name, "item")) {
          this.n = new CSS (value, M);
        } else if (CMo.N (name, "action")) {
          d = value;
        } else {
          throw new Coy ("rsb:notequals", "Unknown attribute " + name + ".", M);
        }
      }

      r = "notequals";

      // Unlike the notnull form, 'item' cannot stand in for 'attr' here, so both 'attr' and
      // 'value' must be present.
      if (E == null || G == null) {
        throw new Coy ("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", M);
      }
    }
  }
}
