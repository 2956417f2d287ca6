/*
 * Cancels the trip given by TripId, optionally for a LoginId user, by sending one JSON request and
 * checking the reply with U before reporting Success.
 */
using System;

namespace fn230e {
  internal class nBS : nBE, Cu {

    public void du(Ofn obj) {

      e(obj, false, null);

      string tripid = obj.ir("TripId");
      string loginid = obj.ir("LoginId");
      string url = D + "travel/trip/v1.1/cancel?tripid=" + tripid;

      if (!aB.yj(loginid))
        url += "&userid_type=login&userid_value=" + loginid;

      this.o.br(url);

      // Any failure, including an EP raised by U, is rethrown as an EP holding only its message.
      try {
        this.n.X();
        U();
      } catch (Exception e) {
        throw new EP("", aB.lt(e));
      } finally {
        this.n.A();
      }

      // set up the result here
      c.pM("Success", "true");
      c.ab();
    }
    public string Eo() { string rr = null; return rr; }
  }
}
