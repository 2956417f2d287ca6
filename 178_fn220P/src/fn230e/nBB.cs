/*
 * Runs an OAuth token step for the operation in obj, then publishes the access token, refresh
 * token, expiry and geolocation extra as outputs. For CompanyLevelAuth, a refresh token persisted
 * on the connection is tried first through nBy. Only a 'bad or expired refresh token' failure
 * falls back to company id and request-token credentials. Otherwise username and password are
 * used.
 */
namespace fn230e {
  internal class nBB : Cu {

    public void du(Ofn obj) {
      nMd auth = nMd.Yi(obj);

      if (aB.MC(obj.ir(""), "CompanyLevelAuth"))
      {
          string reoauthrefreshtoken = ((yx) obj.iW("connection")).kE("_persist_oauthrefreshtoken");
          if (!aB.yj(reoauthrefreshtoken)) {
            EP e1 = null;
            nVB workv = obj.ap();
            aB.Bn(obj.aT(), workv, false);
            workv.bb("oauthrefreshtoken", reoauthrefreshtoken);
            try
            {
              obj.px(new nBy(), workv);
            } catch (EP e) {
              if (aB.gn(aB.lt(e), "bad or expired refresh token", true))
                e1 = e;
              else
                throw;
            }
            // e1 is null here only when nBy succeeded, so du returns without the outputs below; a
            // swallowed expiry error goes on to company credentials.
            if( e1 == null) return;
          }
          auth.q(obj.ir("CompanyId"));
          auth.e(obj.ir("CompanyRequestToken"));
          auth.HR().H("credtype", "authtoken");

        } else {
          auth.q(obj.ir("username"));
          auth.e(obj.ir("password"));
        }

        if (!aB.yj(obj.ir("scope")))
          auth.HR().H("scope", obj.ir("scope"));

        string AuthMode = obj.ir("AuthMode");


        // The last argument to nME.f is 0 only for AuthMode WEB; an empty or any other mode passes
        // 1.
        if (!aB.yj(AuthMode) && aB.MC(AuthMode, "WEB"))
          nME.f(auth, obj, true, 0);
        else
          nME.f(auth, obj, true, 1);

        obj.pM("OAuthAccessToken", auth.HO()); 
        obj.pM("OAuthRefreshToken", auth.Oa()); 
        obj.pM("ExpiresIn", "" + auth.OR() );
        obj.pM("GeoLocation", "" + auth.HR().l("geolocation") );

        obj.ab();
    }
    public string Eo() { string rr = ""; return rr; }
  }
}
