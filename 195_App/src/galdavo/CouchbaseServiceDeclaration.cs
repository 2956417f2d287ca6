/*
 * dEP.rs stores the connection and GETs "/pools" with a handler that keeps the response body. It
 * then feeds that body from path "$" back into itself through a uF reader. dEx carries k and F;
 * its Es fills both from the output's "user" and "pass" entries when either one is caught by
 * xF.xu.
 */
namespace galdavo
{
  //////////
  // Base //
  //////////

  internal class dEP : dEF, mW, SP {

    //////////////////
    // Query Launch //
    //////////////////
    public
    string mq() {
        string info = "<rsb:info><rsb:output name='*' desc='' /></rsb:info>";
        return info;
    }
    public
    void rs(ISW c) {
        w(c);

        dEy handler = new dEy (c);
        handler.H(true);
        P ("GET", "/pools", null, null, handler);

        uF reader = new uF (c);
        reader.A(true);
        reader.I((mW)this);
        reader.f(false);
        reader.j ("$");
        reader.k (handler.M());
        reader.c();
    }

  //////////////////////////
  // Execution Validation //
  //////////////////////////
    public
    void Es(ISW c) {
      c.xl("success", "true");
      c.ss();
    }
  } // dEP

  internal sealed
  class dEx : mW {
    ////////////
    // Fields //
    ////////////
    public
    string k;
    public
    string F;

    //////////////////////////
    // Execution Validation //
    //////////////////////////
    public
    void Es(ISW c) {
      bool missing = xF.xu(k) ||
               xF.xu(F);
      if (!missing) return;

      k = c.sq().WG("user");
      F = c.sq().WG("pass");
    }
  }
}
