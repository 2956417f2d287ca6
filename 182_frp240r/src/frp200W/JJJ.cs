/*
 * Ends the session by sending a single Jxf. JPZ.e returns right after sending a Jxf, so no reply
 * is read and yv and Oq never chain anything further.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJJ : JPZ<Jcb> {
    protected internal override JJy yv(Jcb request, JJy message, JbI response) {
      JJy next = null;
      return next;
    }
    protected internal override JJy Oq(Jcb request, JJy message) {
      JJy next = null;
      return next;
    }
    protected internal override JJy BR(Jcb request) {
      JJy first = new Jxf();
      return first;
    }
    public override string ToString() {
      string b = "Terminate session";
      return b;
    }
  }
}
