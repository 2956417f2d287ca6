/*
 * Three hooks adjust the OAuth flow for the Dropbox connection. Before authorization, when
 * StringUtil.tA matches AuthMode against APP, token_access_type=offline is added through the
 * signer's sx(). In every case a new HttpRequest2 that accepts application/json is handed to the
 * signer through fw. Before a redirect, only the offline parameter is added. Before a token
 * refresh, only the JSON-accepting request is supplied.
 */
namespace DataProvider {
   class OAuthAuthorizer2 : OAuthAuthorizer
   {
       public override void OnBeforeAuthorize(RequestContext ctx, RequestSigner oauthOperation)
       {
            string authMode = ctx.La("AuthMode");
            if (StringUtil.tA(authMode, "APP"))
            {
                oauthOperation.sx().U("token_access_type", "offline");
            }
            HttpRequest2 req = new HttpRequest2(ctx.OR(), ConnectionHelper.GetConnectionLogger(ctx));
            req.SetAccept("application/json");
            oauthOperation.fw(req);
       }
   }

   class OfflineAccessAuthorizer : OAuthRedirector
   {
       public override void OnBeforeRedirect(RequestContext ctx, RequestSigner gAuth)
       {
            gAuth.sx().U("token_access_type", "offline");
       }
   }

   class JsonAuthorizer : TokenRefresher
   {
       public override void OnBeforeRefresh(RequestContext ctx, RequestSigner oAuth)
       {
            HttpRequest2 request = new HttpRequest2(ctx.OR(), ConnectionHelper.GetConnectionLogger(ctx));
            request.SetAccept("application/json");
            oAuth.fw(request);
       }
   }
}
