/*
 * Checks OAuth settings and then issues an access-token request. It throws for the cases its
 * messages name: a version-1.0 call without a request-token URL, no access-token URL, and no
 * client id or secret unless `StringUtil.F(grantType, "PASSWORD")` is true. Before the request it
 * may swap in the connection's refresh URL, rewrites a non-blank authmode to "Web" or "App", and
 * copies AuthToken, AuthSecret and CallbackUrl from `Engine.TJ` into `QueryParams`. It then clears
 * `EntityRecords` and passes `QueryParams` to `px.MO` with a new `OAuthAccessTokenRequest`.
 */
using System;
namespace ODataConnector{
	internal class GetOAuthAccessTokenCommand : ODataQueryBuilder, IAction { 
		public void Execute(ActionContext px) 
		{
			Initialize(px);
			RequestAccessToken(px);
		}

		public void RequestAccessToken(ActionContext px)
		{
			// A null GrantType becomes "", so the `Equals` call below cannot throw
			// `NullReferenceException`.
			String grantType = (QueryParams.WZ("GrantType") != null) ? QueryParams.WZ("GrantType") : "";

			if(!PayloadUtil.IB(QueryParams.WZ("version")) &&
				QueryParams.WZ("version") == "1.0" &&
				PayloadUtil.IB(QueryParams.WZ("OAuthRequestTokenUrl")))
			{
				throw LocalizedMessages.CreateException("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
			}
			if(PayloadUtil.IB(QueryParams.WZ("OAuthAccessTokenUrl")))
			{
				throw LocalizedMessages.CreateException("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
			}
			// This swap happens only after the OAuthAccessTokenUrl check has passed, so a Refresh
			// grant still needs that URL supplied. The match is case-sensitive, so "refresh" does
			// not take this branch.
			if(grantType.Equals("Refresh") && !PayloadUtil.IB(Connection.WZ("OAuthRefreshTokenURL")))
			{
				QueryParams.kg("OAuthAccessTokenUrl", Connection.WZ("OAuthRefreshTokenURL"));
			}
			if(!StringUtil.F(grantType, "PASSWORD") && 
			   (PayloadUtil.IB(QueryParams.WZ("OAuthClientId")) || PayloadUtil.IB(QueryParams.WZ("OAuthClientSecret"))) )
			{
				throw LocalizedMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
			}
			if(!PayloadUtil.IB(QueryParams.WZ("authmode")))
			{
				String mode = QueryParams.WZ("authmode");
				// Only a value whose lower-case form is "web" becomes "Web". Every other non-blank
				// value, for example "desktop", becomes "App".
				if(mode.ToLower().Equals("web"))
				{
					QueryParams.kg("authmode", "Web");
				}
				else
				{
					QueryParams.kg("authmode", "App");
				}
			}
			// These three copies overwrite same-named entries in `QueryParams`, and only when
			// `PayloadUtil.IB` is false for the `Engine.TJ` value.
			if(!PayloadUtil.IB(Engine.TJ("AuthToken")))
			{
				QueryParams.kg("AuthToken", Engine.TJ("AuthToken"));
			}
			if(!PayloadUtil.IB(Engine.TJ("AuthSecret")))
			{
				QueryParams.kg("AuthSecret", Engine.TJ("AuthSecret"));
			}
			if(!PayloadUtil.IB(Engine.TJ("CallbackUrl")))
			{
				QueryParams.kg("CallbackUrl", Engine.TJ("CallbackUrl"));
			}
			
			EntityRecords.Clear();
			// Validation and parameter rewriting must finish before this call, because
			// `QueryParams` is passed as it stands at this point.
			px.MO(new OAuthAccessTokenRequest(), QueryParams);
		}

		public string Describe() 
		{
			DescriptionBuilder lh = new DescriptionBuilder();
			lh.gL("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			lh.gL("<input name='*'               desc='Inputs may vary for various operations.' />");
			lh.gL("<output name='id'             desc='Id of the returned entity.' />");
			lh.gL("<output name='*'              desc='Entities may be returned with many values.' />");
			lh.gL("</rsb:info>");
			return lh.ToString();
		}
	}
}
