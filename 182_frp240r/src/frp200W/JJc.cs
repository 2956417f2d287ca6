/*
 * Closes a prepared statement. When Jcd.h is set, BR logs at level 6, then sends a JxH carrying
 * the request's e() value. A JbJ.n message is followed by a Jxc in the same write. A Jbx.p reply
 * keeps reading, and any other reply ends the exchange.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJc : JPZ<JcW> {
    protected internal override JJy BR(JcW request) {
      if (Jcd.h) {
        Jcd.a(6, request.b(), "Closing statement: " + request.e());
      }
      JJy first = new JxH(false, request.e());
      return first;
    }
    protected internal override JJy yv(JcW request, JJy message, JbI response) {
      JJy next;
      if (response.UX().t(Jbx.p)) {
        next = JJy.U;
      }
      else {
        next = null;
      }
      return next;
    }
    protected internal override JJy Oq(JcW request, JJy message) {
      JJy next;
      if (message.UX().t(JbJ.n)) {
        next = new Jxc();
      }
      else {
        next = base.Oq(request, message);
      }
      return next;
    }
    public override string ToString() {
      string b = "Close statement";
      return b;
    }
  }
}
