/*
 * Lists the ads accounts of the authenticated user by a GET on the accounts endpoint and parses
 * the "/json/data" node without a callback; GetAccountId in TwitterExecuteBase also runs this
 * class and takes the first result's id when no accountId input is set.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace SelneVio.Twitter {
  internal class AdAccountsExecute : TwitterExecuteBase, Ry { 
    public void Ou(JJE jJE) {
      this.item = jJE;
      RC rc = new RC(this.item.Im());
      try {
        ExecuteRequest(rc);
      } catch (Exception ex) {
        throw new vy(vR.dL(ex));
      } finally {
        if (!rc.i())
          rc.t();
      }
    }

    private void ExecuteRequest(RC rc) {
      Authenticate();
      String url = "https://ads-api.twitter.com/2/accounts/";
      SendRequest(rc, "GET", url, new JPR());
      ProcessResponse(rc.r(), "/json/data");
    }
    public String sc() {
      String returnString;
      returnString = ""; 
      return returnString;
    }
  }
}
