/*
 * Prepares OAuth parameters. A configured Scope is applied first and TqH.b then runs; if the scope
 * is still empty, it falls back to the BigQuery and Drive scopes. When IsEvdeFenOAuth is true,
 * each space-separated scope must appear in AllowedScopes, or Bu is thrown.
 */
using System;

namespace dbo200c {
  internal class Tqf : Tce {
    static private string[] AllowedScopes = { "https://www.googleapis.com/auth/bigquery", "https://www.googleapis.com/auth/drive" };

    protected internal override void YZ(fvP parameters) {
      if (!DZ.Kn(base.M.DG("Scope"))) parameters.OY("scope", base.M.DG("Scope"));
      TqH.b(parameters);
      if (DZ.Kn(parameters.Kf("scope"))) parameters.OY("scope", "https://www.googleapis.com/auth/bigquery https://www.googleapis.com/auth/drive");
      bool embeddedApp = DZ.th(parameters.Kf("IsEvdeFenOAuth"), false);
      if (!embeddedApp) return;
      string[] scopes = DZ.hM(parameters.Kf("scope"), " ");
      foreach (string scope in scopes) {
        if (!DZ.iC(AllowedScopes, scope.Trim(), false)) throw new Bu("GoogleBigQuery", "Scope " + scope + " is not authorized for the embedded OAuth app. Please create your own app.");
      }
    }

    protected internal override void YW(fvP parameters) {
      TqH.a(parameters);
    }
  }
}
