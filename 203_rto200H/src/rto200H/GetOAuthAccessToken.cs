/*
 * Obtains OAuth tokens and writes them back to the context as access_token and secret_key. Unlike
 * the other operations it does not use TwitterOperationBase. It checks the client id, secret and
 * authmode on the context and configures a JKW. It then takes one of three routes to JKh.x: App
 * mode with a callback URL, Web mode with an authtoken, or app-only OAuth 2.0 client credentials
 * against oauth2/token.
 */
using System;

namespace rto200H{
    internal class GetOAuthAccessToken : TK{

        public string PG(){
            string result = "";
            return result;
        }

        public void PY(drp context){
            JKW oauth = new JKW(context);
            if(oA.GK(context.Ak("oauth_client_id")) || oA.GK(context.Ak("oauth_client_secret"))){
                throw JNA.s("Auth", "The OAuthClientId and OAuthClientSecret connection properties must be specified.", new object[0]);
            }
            // ToUpper makes the check case-insensitive, so "web" and "App" both pass; anything
            // other than APP or WEB is rejected before any request is made.
            string authMode = oA.Pw(context.Ak("authmode"), "Web").ToUpper();
            if(!(authMode.Equals("APP")) && !(authMode.Equals("WEB"))){
                throw JNA.s("Auth", "Invalid AuthMode. Set AuthMode to 'Web' or 'App'.", new object[0]);
            }
            oauth.TU("Twitter Authorization Successful!");
            oauth.Ts("Twitter Authorization Failed!");
            if(!(oA.PP(context.Ak("use_app_only_authentication"), false))){
                if(authMode.Equals("APP")){
                    if(!(oA.GK(context.Ak("callbackurl")))){
                        oauth.D(context.Ak("callbackurl"));
                    }else{
                        // This fixed local address is used when oA.GK returns true for
                        // callbackurl.
                        oauth.D("http://localhost:33333/");
                    }
                    try{
                        JKh.x(oauth, context, true, 1);
                    }catch(Kr){
                        if(oauth.Tg().StartsWith("<?xml")){
                            KN xmlReader = new KN(context);
                            xmlReader.m(oauth.Tg(), "/errors");
                            throw new Kr(xmlReader.O().uV(0).IB("error@code"), xmlReader.O().uV(0).IB("error"));
                        }else if(oA.CH(oauth.TD(), "text/plain", false)){
                            throw new Kr(oauth.TD(), oauth.Tg());
                        }else{
                            JG jsonReader = new JG(context);
                            jsonReader.i(oauth.Tg(), "/errors");
                            throw new Kr(jsonReader.j().uV(0).IB("code"), jsonReader.j().uV(0).IB("message"));
                        }
                    }
                }else{
                    // Web mode throws only when oA.GK returns true for authtoken, user and
                    // password alike.
                    if(oA.GK(context.Ak("authtoken"))){
                        if(oA.GK(context.Ak("user")) && oA.GK(context.Ak("password"))) {
                            throw JNA.s("Auth", "Oauth access token/secret must be specified.", new object[0]);
                        }
                    }
                    oauth.j(context.Ak("authtoken"));
                    JKh.x(oauth, context, true, 0);
                }
            }else{
                oauth.w("2.0");
                oauth.f("https://api.twitter.com/oauth2/token");
                dBA parameters = oauth.Tj();
                parameters.x("grant_type", "client_credentials");
                oauth.Tf(parameters);
                oauth.a("client");
                JKh.x(oauth, context, true, 0);
            }
            // The token from oauth.y() goes through oA.Gc only when oauth.Tw() equals
            // "client_credentials"; otherwise it is stored unchanged.
            if(oauth.Tw().Equals("client_credentials")){
                context.TS("access_token", oA.Gc(oauth.y()));
            }else{
                context.TS("access_token", oauth.y());
            }
            context.TS("secret_key", oauth.Z());
            context.du();
        }
    }
}//End of namespace
