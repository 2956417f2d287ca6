/*
 * Builds a signed JWT from OAuth settings held in a UPt. The static u is the only non-private
 * entry: it wraps the settings and calls BuildToken. BuildToken checks the store settings, encodes
 * a header and a claim set with Uni.lH, signs the joined pair through Sign and appends the
 * signature encoded by Uni.lJ. BeginObject, AddField and EndObject write each JSON object into its
 * own Ull buffer.
 */
using MelmeTro;
using System;
using dorvaTor;
using dorvaTor.Ma160Q;
using System.Security.Cryptography;

namespace dorvaTor {
  internal class UPz {
    private UPt oauth = null;

    private UPz(UPt settings) {
      oauth = settings;
    }

    public static string u(UPt settings) {
      UPz builder = new UPz(settings);
      string token = builder.BuildToken();
			return token;
    }

    private byte[] Sign(string data, int storeType, string storePath, string storePassword, string subject) {
      byte[] ret = null;

      // Sign sets mode yn.jW.jx, selects the certificate through a Bn built from the store
      // arguments, feeds the data converted by Uni.lV, runs y and returns the bytes from H.
      yn objCert = new yn(null, new object());
      objCert.l((int) yn.jW.jx); 
      objCert.t(new Bn(storeType, storePath, storePassword, subject)); // select certificate
      objCert.g(Uni.lV(data));
      objCert.y();
      ret = objCert.H();
			return ret;
    }

    private string BuildHeader () { // for JWT
      Ull sb = new Ull();
      BeginObject(sb);
      AddField(sb, "typ", "JWT");
      AddField(sb, "alg", oauth.iB());
      EndObject(sb);
      
      string ret = sb.ToString();
			return ret;
    }

    private string BuildClaimSet() {
      Ull sb = new Ull();

      BeginObject(sb);

      int expireIn = oauth.iW(); // seconds

			System.DateTime d1 = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			System.DateTime d2 = System.DateTime.Now.ToUniversalTime();
			// Whole seconds since the Unix epoch in UTC. iat takes this value and exp adds the iW
			// lifetime, so ts 1000 and 3600 give exp 4600.
			long ts = (long) d2.Subtract(d1).TotalSeconds;

      // Issuer, scope and audience are required; sub may be empty because AddField drops empty
      // strings.
      if (Uni.MB(oauth.iN()) || Uni.MB(oauth.iK()) || Uni.MB(oauth.iq())) {
        throw UPA.v("OAuthException", "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.");
      }

      AddField(sb, "iss", oauth.iN());
      AddField(sb, "scope", oauth.iK()); // ex: "https://www.google.com/analytics/feeds https://www.google.com/m8/feeds"
      AddField(sb, "aud", oauth.iq()); // ex: "https://accounts.google.com/o/oauth2/token"
      AddField(sb, "iat", ts);
      AddField(sb, "exp", ts + expireIn);
      AddField(sb, "sub", oauth.iT());
      EndObject(sb);

      string ret = sb.ToString();
			return ret;
    }

    private void BeginObject (Ull sb) { // for JWT
      sb.SU("{");
    }

    private void AddField (Ull sb, string k, object v) {
      // An empty claim leaves no key. Strings are quoted, and other values such as the long
      // timestamps are written bare after passing through Uni.xF.
      if (v == null || v is string && Uni.MB(v.ToString()) ) return;

      sb.SU("\"" + k + "\":");
      if (v is string) {
        sb.SU("\"");
      }
      sb.SU(Uni.xF(v.ToString(), false));
      if (v is string) {
        sb.SU("\"");
      }
      sb.SU(",");
    }

    private string EndObject (Ull sb) { // for JWT
      // Each AddField ends with a comma, so the last one is cut before closing; {"typ":"JWT",
      // becomes {"typ":"JWT"}.
      if (UlQ.E(sb, sb.j() - 1).Equals(",")) { // remove ',' if necessary
        sb.g(sb.j() - 1, sb.j());
      }
      if (!UlQ.E(sb, sb.j() - 1).Equals("}")) {
        sb.SU("}");
      }

      string ret = sb.ToString();
			return ret;
    }

    // get token for jwt Google's default algorithm
    private string BuildToken() {
      int port = oauth.iR();
      string filePath = oauth.id();
      string password = oauth.ia();
      string alias = oauth.io();
      string alg = oauth.iB();

      // All store settings are checked before any JSON is built; the value read as port is passed
      // to Sign as the store type.
      if (Uni.MB(filePath) || Uni.MB(password) || Uni.MB(alias) || port <= 0) {
        throw UPA.v("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.");
      }

      string header = Uni.lH(BuildHeader());
      string claimSet = Uni.lH(BuildClaimSet());

      string signature;
      // Only RS256 is accepted. Header and claims are built before this check, so a claim error
      // surfaces before an algorithm error.
      if (!Uni.MB(alg) && alg.Equals("RS256")) {
        signature = Uni.lJ(Sign(header + "." + claimSet, port, filePath, password, alias));
      }
      else {
        throw UPA.v("OAuthException", "Unknown JWT signature algorithm.");
      }
      string ret = (header + "." + claimSet + "." + signature);
			return ret;
    }

  }

}
