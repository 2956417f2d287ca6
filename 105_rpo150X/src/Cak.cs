/*
 * Validates import attributes when built and forwards them when executed. The constructor calls
 * Cad.d on the element and requires 'lib', plus 'ns' whenever 'prefix' is given. DC evaluates the
 * expressions against the context and passes them to f.wK, using null for an absent ns or prefix.
 */
using System;

namespace rpo150X {
  internal sealed class Cak : Cql {

    private CSS lib = null;
    protected internal CyH bsf;
    private CSS ns = null;
    private CSS prefix = null;

    public Cak (CyH e) {
      bsf = e;
      Cad.d (e.a ());

      CHi attrs = bsf.clg.g ();
      while (attrs.Do ()) {
        Cyv attr = (Cyv)attrs.DL ();
        string en = attr.B ();
        string ev = attr.g ();

        if (CMo.N (en, "lib")) {
          lib = new CSS (ev, bsf);
        } else if (CMo.N (en, "prefix")) {
          prefix = new CSS (ev, bsf);
        } else if (CMo.N (en, "ns")) {
          ns = new CSS (ev, bsf);
        } else {
          throw new Coy ("rsb:import", "Unknown attribute " + en + ".", bsf);
        }
      }

      if (lib == null) {
        throw new Coy ("rsb:import", "Attribute 'lib' must be specified for rsb:import.", bsf);
      }

      // 'ns' may appear without 'prefix', but a 'prefix' without 'ns' is rejected.
      if (prefix != null && ns == null) {
        throw new Coy ("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", bsf);
      }
    }

    public void DC (Caa r) {
      Caf f = r.Q ();
      f.wK (lib.Q (r), ns != null ? ns.Q (r) : null, prefix != null ? prefix.Q (r) : null);
    }
  }
}
