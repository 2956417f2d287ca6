/*
 * Obtains OAuth 2.0 tokens by one of three routes chosen in Accept. A client grant is used when
 * the connection option or GrantType matches OAuthClient or client. A signed JWT assertion is used
 * when oauth_use_jwt is on. Otherwise the authorization-code flow runs in web or app mode.
 * BuildTokenRequest passes 2.0, the authorization_code grant and the success and failure texts to
 * a RequestSigner, each route adjusts the signer, and OAuthFlow performs the exchange. SaveTokens
 * then writes the access token and expires_in, plus the refresh token only on the
 * authorization-code route.
 */
using System;
using System.Net;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command GetOAuth.
    /// </summary>
    internal class OAuthTokenRequest : IIdentified, IPageLoader
    {

        /// <summary>
        /// The refresh token is read only when isRefreshToken is true; Accept passes true only for
        /// the authorization-code route.
        /// </summary>
        public static void SaveTokens(RequestContext context, RequestSigner oauth, bool isRefreshToken)
		{
            context.hS("OAuthAccessToken", oauth.OT());
            String expires_in = oauth.sx().Y("expires_in").ToString();
            context.hS("ExpiresIn", expires_in);
            if (isRefreshToken)
            {
                context.hS("OAuthRefreshToken", oauth.sx().Y("refresh_token").ToString());
            }
            context.Oh();
        }

        public RequestSigner BuildTokenRequest(RequestContext context)
        {
            RequestSigner oauth = RequestSigner.fi(context);
            oauth.n("2.0");
            oauth.qi("authorization_code");
            oauth.lj("Box Authorization Successful!");
            oauth.ln("Box Authorization Failed!");
            
            return oauth;
        }

        public void Accept(RequestContext context)
        {
            AttributeCollection2 settings = context.OQ();
            StringUtil.Uk(context.OR(), settings, false);
            RequestSigner oauth = BuildTokenRequest(context);
            
            CookieJar parameters = oauth.sx();

            // ADMIN impersonation adds scope=gcm to the signer's parameters before any route runs.
            if (StringUtil.tA(context.La("ImpersonateUserMode"), "ADMIN"))
			{
				parameters.U("scope", "gcm");
			}
            ConnectionContext connection = (ConnectionContext)context.Lk("connection");
            // The client route is tested first, so it wins when both it and oauth_use_jwt apply.
            bool isOAuthClient = (StringUtil.tA(connection.GetConnectionOption(""), "OAuthClient") || StringUtil.tA(context.La("GrantType"), "client"));
            bool useJWT = StringUtil.tX(context.La("oauth_use_jwt"), false);

            if (isOAuthClient)
            {
                // SubjectType and SubjectId from the context are combined with the connection
                // options of the same names through StringUtil.tQ; each is added as a box_subject
                // parameter only when the result passes the check.
                String str = StringUtil.tQ((String)context.Lk("SubjectType"), connection.GetConnectionOption("SubjectType"));
                if (!StringUtil.vO(str))
                {
                    parameters.U("box_subject_type", str);
                }
                String str2 = StringUtil.tQ((String)context.Lk("SubjectId"), connection.GetConnectionOption("SubjectId"));
                if (!StringUtil.vO(str2))
                {
                    parameters.U("box_subject_id", str2);
                }
                oauth.qs(false);
                // The grant passed to the signer switches from authorization_code to client before
                // the exchange.
                oauth.qi("client");
                OAuthFlow.ExchangeToken(oauth, context, true);
            }
            else if (useJWT)
            {
                oauth.qR(true);
                oauth.lq(30);
                oauth.q("https://api.box.com/oauth2/token");
                oauth.lw(context.La("jwt_cert_store_type"));
                oauth.lg(context.La("jwt_cert_subject"));
                oauth.qa(true);
                oauth.qK(context.La("client_id"));
                oauth.qv("https://api.box.com/oauth2/token");
                CookieJar claims = new CookieJar();
                CookieJar header = new CookieJar();
                claims.U("box_sub_type", StringUtil.tQ(context.La("OAuthJWTSubjectType"), ""));
                String jwtId = StringUtil.tQ(connection.GetConnectionOption("OAuthJWTID"), StringUtil.H());
                claims.U("jti", jwtId);
                String storePath = StringUtil.tQ(context.La("jwt_cert_store"), "");
                bool isJsonStore = StringUtil.tX(context.La("is_jwt_json"), false);
                // From a JSON settings file, the client id, secret, private key, key password and
                // key id are all read from the file. The enterprise id is used as the subject
                // unless jwt_subject passes the check.
                if (isJsonStore) { 
                    BoxJwtSettingsReader jsonStore = new BoxJwtSettingsReader(context, storePath);
                    ConnectionProperties<String, String> jsonData = jsonStore.ReadSettings();
                    oauth.p(jsonData.j("clientId"));
                    oauth.K(jsonData.j("clientSecret"));
                    oauth.lf(jsonData.j("privateKey"));
                    oauth.li(jsonData.j("privateKeyPassword"));
                    if (StringUtil.vO(context.La("jwt_subject")))
                    {
                        oauth.qu(jsonData.j("enterpriseId"));
                    }
                    else
                    {
                        oauth.qu(context.La("jwt_subject"));
                    }
                    oauth.qK(jsonData.j("clientId"));
                    header.U("kid", jsonData.j("publicKeyId"));
                }
				else
				{                 
					// Without a JSON file, the key store path, its password, the subject, the
					// client id and the key id each come from separate context values.
					oauth.lf(storePath);
					oauth.li(context.La("jwt_cert_store_password"));
					oauth.qu(context.La("jwt_subject"));
					oauth.qK(context.La("client_id"));
                    header.U("kid", StringUtil.tQ(context.La("OAuthJWTPublicKeyId"), ""));                  
				}
                oauth.qB(claims);
                oauth.qo(header);
                oauth.qZ("RS256");
                oauth.ll(StringUtil.tH(connection.GetConnectionOption("OAuthJWTIssuedAt"), 0L));
                OAuthFlow.ExchangeToken(oauth, context, true);
            }
            else{
                // authmode is uppercased, so app and APP both select mode 1 and every other value
                // selects mode 0.
                String text = StringUtil.tQ(context.La("authmode"), "WEB").ToUpper();
                if (StringUtil.vO(text) || !text.Equals("APP"))
                {
                    OAuthFlow.DispatchGrant(oauth, context, true, 0);
                }
                else
                {
                   OAuthFlow.DispatchGrant(oauth, context, true, 1);
                }
            }
            // Only the authorization-code route asks SaveTokens for a refresh token.
            SaveTokens(context, oauth, (!useJWT && !isOAuthClient));
        }



        public string GetIdentifier() { return default(String); }
        public void ConfigureSink(RecordList2<AttributeCollection2> records)
        {
        }

        public void Initialize(RequestContext context)
        {
            
        }
    }
}
