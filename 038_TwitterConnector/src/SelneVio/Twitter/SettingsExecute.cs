/*
 * Reads the authenticated account's settings with a GET and parses from the "/json" root,
 * following the same Ou pattern as the other operations: set item, authenticate, send, parse, and
 * wrap failures in vy.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace SelneVio.Twitter {
  internal class SettingsExecute : TwitterExecuteBase, Ry { 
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
      string url = "https://api.twitter.com/1.1/account/settings.json";
      SendRequest(rc, "GET", url, new JPR());
      ProcessResponse(rc.r(), "/json");
    }
    /// <summary>
    /// Assembles the info markup from the shared auth and connection inputs and the settings
    /// outputs with an empty prefix, so output names appear unprefixed, such as ScreenName.
    /// </summary>
    public String sc() {
      Jih sb = new Jih();
      sb.cq("<rsb:info desc='Shows general information about the currently authenticated user.'>");
      sb.cq(TwitterExecuteBase.AuthInputs);
      sb.cq(TwitterExecuteBase.ConnectionInputs);
      sb.cq(AccountSettingsOutputs(""));
      sb.cq("</rsb:info>");
      return sb.ToString();
    }
  }
}
