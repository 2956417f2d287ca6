/*
 * Starts the interactive OAuth 2.0 sign-in for Xero and returns the values needed to finish it.
 * RunAuthorizationFlow rejects the CLIENT scheme and configures the builder with Xero's token and
 * authorize endpoints. It enables PKCE only for the PKCE scheme and adds the scope from GetScope.
 * It then submits one row with url, AuthToken, AuthKey and PKCEVerifier.
 */
using System;
using System.IO;

namespace ProviderSettings {
  internal class XeroOAuthAuthorizer : IOperation {

    public string GetDefaultValue() {
      return "";
    }

    public void RunAuthorizationFlow(OperationContext c) {
      string authScheme = c.Param("XeroAppAuthentication");
	    if(NameEncoder.AreEqual(authScheme, "CLIENT")) {
        throw new XeroException("Xero", "GetOAuthAuthorizationURL not supported with OAuthClient. This mode does not require interactive authorization.");
      } else {
          bool pkce = NameEncoder.AreEqual(authScheme, "PKCE");
          
          OAuthClientBuilder oAuthUtils = OAuthClientBuilder.Create(c);
          oAuthUtils.SetTokenURL("https://identity.xero.com/connect/token");
          oAuthUtils.SetVersion("2.0");
          oAuthUtils.SetAuthURL("https://login.xero.com/identity/connect/authorize");
          oAuthUtils.SetUsePKCE(pkce);
        
          if(pkce) {
            oAuthUtils.SetPKCEMethod("SHA256");
            // A non-empty FixedPKCENonce is passed to the builder as the PKCE value.
            string pkceValue = c.Param("FixedPKCENonce");
            if(!NameEncoder.IsNullOrEmpty(pkceValue)) {
              oAuthUtils.SetPKCEValue(pkceValue);
            }
          }
          oAuthUtils.GetOAuthParams().Add("scope", GetScope(c));
        
          string u;
          try {
            u = OAuthFlowRunner.GetAuthorizationUrl(oAuthUtils, c, true);
          } catch (XeroException) {
            throw;
          } catch (Exception e) {
            throw new XeroException("Xero", ErrorMessageFormatter.GetCustomErrorMessage(e), e);
          }
  
          c.SetParam("url", u);
          c.SetParam("AuthToken", oAuthUtils.GetOAuthToken());
          c.SetParam("AuthKey", oAuthUtils.GetAuthKey());
          c.SetParam("PKCEVerifier", oAuthUtils.GetPKCEVerifier());
          c.SubmitRow();
        }
    }

    /// <summary>
    /// An explicit Scope is returned as given. Otherwise a fixed list is used, with offline_access
    /// in front except in CLIENT mode.
    /// </summary>
    public static String GetScope(OperationContext c) {
        string scope = c.Param("Scope");
        if (!NameEncoder.IsNullOrEmpty(scope)) {
          return scope;
        } else {
          bool isOAuthClient = NameEncoder.AreEqual(c.Param("XeroAppAuthentication"), "CLIENT");
          return (!isOAuthClient ? "offline_access " : "")
              + "accounting.transactions accounting.journals.read accounting.reports.read accounting.settings accounting.contacts accounting.attachments accounting.budgets.read payroll.employees payroll.payruns payroll.payslip payroll.timesheets payroll.settings files assets projects";
        }
    }
  }
}
