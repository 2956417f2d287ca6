/*
 * Builds the interactive OAuth 2.0 authorization URL and returns it together with the token, the
 * key and the PKCE verifier. It rejects the CLIENT authentication mode, enables PKCE with SHA256
 * when the mode matches PKCE, and applies FixedPKCENonce when it is given. u supplies the scope,
 * which is either the Scope setting or a default list.
 */
using System;
using dxo230F;

namespace dxo230F {

internal class kHL : us
{

  public string UJ()
  {
    string returnThis = "";
    return returnThis;
  }

  public void ki(CGt context)
  {
    string authMode = context.Yf("XeroAppAuthentication");
    bool check;
    // The CLIENT mode has no interactive step, so no URL is produced for it.
    check = !AQ.Hb(authMode, "CLIENT");
    if (check) {
    } else {
      throw new yw("Xero", "GetOAuthAuthorizationURL not supported with " +
        "OAuthClient. This mode does not require interactive authorization.");
    }
    bool usePkce = AQ.Hb(authMode, "PKCE");
    kdx oauth = kdx.jt(context);
    oauth.j("https://identity.xero.com/connect/token");
    oauth.S("2.0");
    oauth.P("https://login.xero.com/identity/connect/authorize");
    oauth.eH(usePkce);
    check = !usePkce;
    if (check) {
    } else {
      oauth.em("SHA256");
      // FixedPKCENonce, when set, is passed to ee; when empty nothing is passed.
      String nonce = context.Yf("FixedPKCENonce");
      check = AQ.hL(nonce);
      if (check) {
      } else {
        oauth.ee(nonce);
      }
    }
    oauth.dF().v("scope", u(context));
    string url;
    try {
      url = ksG.O(oauth, context, true);
    } catch (yw) {
      throw;
    } catch (System.Exception error) {
      throw new yw("Xero", kxk.v(error), error);
    }
    context.@do("url", url);
    context.@do("AuthToken", oauth.ox());
    context.@do("AuthKey", oauth.oE());
    context.@do("PKCEVerifier", oauth.oB());
    context.pf();
  }

  public static string u(CGt context)
  {
    string scope = context.Yf("Scope");
    bool check;
    string returnThis;
    check = !AQ.hL(scope);
    if (check) {
      returnThis = scope;
    } else {
      // In CLIENT mode offline_access is left out of the default scope; any other mode starts the
      // list with it.
      bool clientCredentials = AQ.Hb(context.Yf("XeroAppAuthentication"), "CLIENT");
      returnThis = (clientCredentials ? "" : "offline_access ") +
        "accounting.transactions accounting.journals.read " +
        "accounting.reports.read accounting.settings " +
        "accounting.contacts accounting.attachments accounting.budgets.read " +
        "payroll.employees payroll.payruns payroll.payslip " +
        "payroll.timesheets payroll.settings files " +
        "assets projects";
    }
    return returnThis;
  }
}
}
