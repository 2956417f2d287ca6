using System;

namespace rpo150X {
  /// <summary>
  /// Handles rsb:check. With 'attr' it defers to the shared "hasvalue" test; with 'value' it
  /// evaluates that expression itself and needs no attribute lookup.
  /// </summary>
  internal sealed class CSg : CSJ {

    // value whose truth decides whether the child elements run
    private CSS checkValue = null;

    public CSg (CyH e) {
      this.M = e;

      bsd = null; // start with null so that else actions aren't inherited

      CHi attrs = M.clg.g ();
      while (attrs.Do ()) {
        Cyv attr = (Cyv)attrs.DL ();
        string name = attr.B ();
        string value = attr.g ();

        if (CMo.N (name, "attr")) {
          E = new CSS (value, M);
        } else if (CMo.N (name, "item")) {
          this.n = new CSS (value, M);
        } else if (CMo.N (name, "action")) {
          d = value;
        } else if (CMo.N (name, "value")) {
          checkValue = new CSS (value, M);
        } else {
          throw new Coy ("rsb:check", "Unknown attribute " + name + ".", M);
        }
      }

      r = "hasvalue";

      if (E == null && checkValue == null) {
        throw new Coy ("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", M);
      }

      // The field 'a' is checked here too, so anything that set it before this point also rules
      // out 'value'.
      if (checkValue != null && (E != null || a != null)) {
        throw new Coy ("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", M);
      }
    }

    public override void DC (Caa m) {
      // Without 'value' the inherited "hasvalue" logic decides, using 'attr' and 'item'.
      if (checkValue == null) {
        base.DC (m);
      } else {
        // A result of "" or "false" (compared through CMo.N) counts as false; any other text, such
        // as "0" or "no", counts as true.
        string result = checkValue.Q (m);

        // If rsb:check has a value= set that is neither empty nor false,
        // run the child elements of this node.  Otherwise run the false
        // action.
        if (!result.Equals ("") && !CMo.N (result, "false")) {
          CHM children = M.r ();
          CHi it = children.g ();
          while (it.Do ()) {
            CyH child = (CyH)it.DL ();
            Cql handler = (Cql)child.b;
            // Child nodes with no handler attached are skipped rather than failing.
            if (handler != null) {
              handler.DC (m);
            }
          }
        } else { // the value attribute is false, so cause a false action
          // No false action was given, so a false check simply produces nothing.
          if (bsd != null) {
            bsd.DC (m);
          }
        }
      }
    }
  }
}
