/*
 * Prepares a query by sending a JxW built from the request's K, Q and e values. A Jbx.r reply
 * keeps the exchange reading, and other replies go to JJl. What Oq chains depends on the
 * connection's bC(). When it is set, Jxa follows JbJ.F and Jxc follows JbJ.y. When it is not set,
 * only Jxc is chained, after JbJ.F.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJT : JJl<JcQ> {
    protected internal override JJy BR(JcQ request) {
      JJy first = new JxW(request.K(), request.Q(), request.e());
      return first;
    }
    protected internal override JJy yv(JcQ request, JJy message, JbI response) {
      JJy next;
      if (response.UX().t(Jbx.r)) {
        next = JJy.U;
      } else {
        next = base.yv(request, message, response);
      }
      return next;
    }
    protected internal override JJy Oq(JcQ request, JJy message) {
      if (request.b().bC()) {
        if (message.UX().t(JbJ.F)) {
          return new Jxa(false, request.e());
        }
        if (message.UX().t(JbJ.y)) {
          return new Jxc();
        }
      }
      else {
        if (message.UX().t(JbJ.F)) {
          return new Jxc();
        }
      }
      return base.Oq(request, message);
    }
    public override string ToString() {
      string g = "Prepare query";
      return g;
    }
  }
}
