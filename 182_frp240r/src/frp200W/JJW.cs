/*
 * Extended query run whose first message is a JxQ built from the request's a, e and Q values.
 */
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJW : JJo {
    protected internal override JJy BW(JcQ request) {
      JJy first = new JxQ(request.a(), request.e(), request.Q());
      return first;
    }
    public override string ToString() {
      string h = "Bind and exec with parameters";
      return h;
    }
  }
}
