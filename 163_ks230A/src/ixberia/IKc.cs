/*
 * Runs a query under a lock on the instance. Before the base evaluation of a query with no
 * JC().If() value, it gathers all tables from the connection and asks ef for an IKL, which then
 * joins the VJ, VT and Ve checks. After evaluation, GBK values found among the replacements are
 * swapped for their y() value.
 */
namespace ixberia {
  using System;

  internal abstract class IKc : GWG {
    protected internal IKL i = null;
    protected internal BL n = null;
    protected internal Exception eah = null;

    public override GWW Vk(PN query) {
      GWW result;
      // The lock serializes calls, because i, n and eah are shared per instance and reset here; an
      // eah set during the base call is thrown after it.
      lock (this) {
        eah = null;
        i = null;
        n = null;
        result = base.Vk(query);
        if (eah != null) throw eah;
        return result;
      }
    }

    /// <summary>
    /// Returns null here, so only the base checks are used.
    /// </summary>
    protected internal virtual IKL ef(BL tables, GFH query) {
      IKL result = null;
      return result;
    }

    protected internal override GWW VV(GZP query) {
      // Failures while gathering tables or in ef are ignored, and evaluation goes on with whatever
      // i holds.
      try {
        if (query.JC().If() == null) {
          WNL<string, BL> found = ((jU)bpp).G(query, GYW.x("*=*"));
          n = new BL();
          for (IYK keys = found.d(); keys.Ds();) {
            string key = (string)keys.UZ();
            n.Q(found.u(key));
          }
          i = ef(n, query);
        }
      } catch (Exception) {
      }
      GWW result = base.VV(query);
      SubstituteValues();
      return result;
    }

    protected internal override bool VJ(GFF query) {
      if (i == null) return base.VJ(query);
      bool result;
      try {
        result = i.UN(query);
      } catch (Exception) {
        result = false;
      }
      // When UN returns false or fails, every Verb-kind entry of i is passed to S.
      if (!result) ApplyEntries(WIW.Verb);
      return result;
    }

    protected internal override bool VT(GZV query) {
      if (i == null) return base.VT(query);
      // Both the base check and the IKL check must pass, and an exception counts as false.
      try {
        if (base.VT(query)) return i.UA(query);
      } catch (Exception) {
        return false;
      }
      return false;
    }

    protected internal override bool Ve(GFB query) {
      if (i == null) return base.Ve(query);
      try {
        if (base.Ve(query)) return i.UP(query);
      } catch (Exception) {
        return false;
      }
      return false;
    }

    private void ApplyEntries(WIW kind) {
      using (IYX<IKB> entries = i.Dl().a()) {
        while (entries.MoveNext()) {
          IKB entry = entries.get_Current();
          if (entry.G == kind) S(entry.s, kind);
        }
      }
    }

    private void SubstituteValues() {
      WNL<object, object> replacements = i();
      if (replacements == null) return;
      GqI<object> values = bpu.u(WIW.Verb);
      if (values != null) {
        for (int index = 0; index < values.ek(); index++) {
          object value = values.fA(index);
          if ((value is GBK) && replacements.ContainsKey(value)) values.W(index, ((GBK)value).y());
        }
      }
      if (bpt != null) {
        for (int index = 0; index < bpt.ek(); index++) {
          object value = bpt.fA(index);
          if ((value is GBK) && replacements.ContainsKey(value)) bpt.W(index, ((GBK)value).y());
        }
      }
    }
  }
}
