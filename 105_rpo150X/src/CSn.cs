/*
 * Builds an equals condition from an element's attributes. It accepts 'attr', 'value', 'item',
 * 'action' and 'case' and throws Coy for any other name. The 'case' value picks between the
 * sensitive and case-ignoring comparison modes.
 */
using System;

namespace rpo150X {
  internal sealed class CSn : CSJ {

    // case sensitivity of the comparison (default=sensitive)
    private string caseMode = null;

    public CSn (CyH e) {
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
        } else if (CMo.N (name, "value")) {
          G = new CSS (value, M);
        } else if (CMo.N (name, "case")) {
          caseMode = value;
        } else {
          throw new Coy ("rsb:equals", "Unknown attribute " + name + ".", M);
        }
      }

      r = "equals";
      // 'case' is lowercased before matching, so 'Ignore' or 'INSENSITIVE' both select
      // equalsignorecase. Any other value, or no 'case' at all, keeps the plain equals mode.
      if (caseMode != null && (caseMode.ToLower ().Equals ("ignore") || caseMode.ToLower ().Equals ("insensitive"))) {
        r = "equalsignorecase";
      }

      // Both operands are required, whichever mode was chosen above.
      if (E == null || G == null) {
        throw new Coy ("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", M);
      }
    }
  }
}
