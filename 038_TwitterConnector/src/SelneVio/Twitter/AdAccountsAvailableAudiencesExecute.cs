/*
 * Fetches the available audiences for one ads account. Ou stores the inputs, wraps any failure in
 * vy and runs the rc.i()/rc.t() check in finally. ExecuteRequest authenticates, resolves the
 * account id, then parses the "/json/data" node with this object as callback.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace SelneVio.Twitter {
  internal class AdAccountsAvailableAudiencesExecute : TwitterExecuteBase, Ry, Rd { 
    private String accountId;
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
      accountId = GetAccountId(this.item);
      String url = "https://ads-api.twitter.com/2/insights/accounts/" + accountId + "/available_audiences";
      SendRequest(rc, "GET", url, new JPR());
      ProcessResponse(rc.r(), "/json/data", this);
    }
    /// <summary>
    /// Uses the accountId field set by ExecuteRequest, which is null until that method has run.
    /// </summary>
    public void ll(JJE jJE) {
      jJE.KF("accountId", accountId);
      jJE.Ig();
    }
    public void lv(bfb<Jtq> bfb) {
    
    }
    public String sc() {
      String returnString;
      returnString = ""; 
      return returnString;
    }
  }
}
