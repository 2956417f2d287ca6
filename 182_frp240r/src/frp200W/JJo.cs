/*
 * Extended-protocol query. BW sends a JxW with the query text and the request's Q and e values,
 * and Oq chains follow-up messages depending on the connection's bC(). When bC() is set, Jxa
 * follows JbJ.F, Jxc follows JbJ.y and JbJ.H, and JxS follows JbJ.M. The JxQ is sent only after a
 * Jbx.r reply and then a Jbx.j reply, tracked by parsed. When bC() is unset, JxQ, Jxa(true), JxS
 * and Jxc are chained after JbJ.F, M, y and H messages respectively, all in one write.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal class JJo : JJl<JcQ> {
    private bool parsed;
    protected internal override JJy BW(JcQ request) {
      JJy first = new JxW(request.K(), request.Q(), request.e());
      return first;
    }
    protected internal override JJy yv(JcQ request, JJy message, JbI response) {
      if (request.b().bC()) {
        if (response.UX().t(Jbx.r)) {
          parsed = true;
        } else if (response.UX().t(Jbx.j) && parsed) {
          parsed = false;
          return new JxQ(request.a(), request.e(), request.Q());
        }
      }
      // Jbx.r and Jbx.U replies keep reading, and every other reply falls back to JJl.
      bool handled = response.UX().t(Jbx.r) || response.UX().t(Jbx.U);
      return handled ? JJy.U : base.yv(request, message, response);
    }
    protected internal override JJy Oq(JcQ request, JJy message) {
      if (request.b().bC()) {
        if (message.UX().t(JbJ.F)) {
          return new Jxa(false, request.e());
        }
        if (message.UX().t(JbJ.y)) {
          return new Jxc();
        }
        if (message.UX().t(JbJ.M)) {
          return new JxS(request.a());
        }
        if (message.UX().t(JbJ.H)) {
          return new Jxc();
        }
      }
      else {
        if (message.UX().t(JbJ.F)) {
          return new JxQ(request.a(), request.e(), request.Q());
        }
        if (message.UX().t(JbJ.M)) {
          return new Jxa(true, request.a());
        }
        if (message.UX().t(JbJ.y)) {
          return new JxS(request.a());
        }
        if (message.UX().t(JbJ.H)) {
          return new Jxc();
        }
      }
      return base.Oq(request, message);
    }
    public override string ToString() {
      string h = "Run query (extended)";
      return h;
    }
  }
}
