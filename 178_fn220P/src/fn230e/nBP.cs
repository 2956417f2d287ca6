/*
 * Sends an XML document to the trip endpoint under the base URL, optionally for the LoginId user,
 * and returns the reply text as the Content output.
 */
namespace fn230e {
  internal class nBP : nBE, Cu {

    public void du(Ofn obj) {
      e(obj, true, "application/xml");

      string sFileLocation = obj.ir("FileLocation");
      OCS os = (OCS)obj.iW("stream:content");
      string loginid = obj.ir("LoginId");

      string url = this.D + "travel/trip/v1.1";

      if (!aB.yj(loginid))
        url += "?userid_type=login&user_id=" + loginid;

      this.o.br(url);

      // FileLocation wins over stream:content; with neither set, a 500 error is raised before any
      // request.
      if (!aB.yj(sFileLocation))
        this.n.X(HHI.f(obj, sFileLocation, 2));
      else if (os != null)
        this.n.X( aB.lA( aB.e(os )));
      else
        throw nBR.Y("500", "{0} must be set.", new object[] { "FileLocation or Content" });

      try {
        this.n.X();
      } finally {
        this.n.A();
      }

      c.pM("Content", m());
      c.ab();
    }
    public string Eo() { string rr = null; return rr; }
  }
}
