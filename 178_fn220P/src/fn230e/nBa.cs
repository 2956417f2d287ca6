/*
 * Subscribes to or unsubscribes from company notifications, chosen by operationname, for one
 * NotificationType or, when none is given, for three types in turn.
 */
using System;

namespace fn230e {
  internal class nBa : nBE, Cu {

    public void du(Ofn obj) {
      e(obj, false, null);

      string type = obj.ir("NotificationType");
      string url = this.D + (aB.MC(obj.ir("operationname"), "SubscribeToCompanyNotifications") ? "company/v1.0/subscribe?type=" : "company/v1.0/unsubscribe?type=");
      
      try {
        if (!aB.yj(type)) {
          url += type.ToLower();
          this.o.br(url);
          this.n.X();
          U();
        } else {
          this.o.br(url + "fop");
          this.n.X();
          U();

          this.o.br(url + "profile");
          this.n.X();
          U();

          this.o.br(url + "itinerary");
          this.n.X();
          U();
        }
      } catch (Exception e) {
        throw new EP("", aB.lt(e));
      } finally {
        this.n.A();
      }

      c.pM("Success", "true");
      c.ab();
    }
    public string Eo() { string rr = null; return rr; }
  }
}
