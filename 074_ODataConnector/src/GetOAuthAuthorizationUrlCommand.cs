/*
 * Checks OAuth settings and then requests an authorization URL. It applies the same version-1.0
 * and access-token URL checks as the access-token command. Client id and secret are checked on
 * every call, with no grant-type exemption. Only CallbackUrl is copied from `Engine.TJ` into
 * `QueryParams` before `EntityRecords` is cleared and `px.MO` receives a new
 * `OAuthAuthorizationRequest` with the parameters.
 */
namespace ODataConnector{
	internal class GetOAuthAuthorizationUrlCommand : ODataQueryBuilder, IAction { 
		public void Execute(ActionContext px) {
			Initialize(px);
			this.RequestAuthorizationUrl(px);
		}

		public void RequestAuthorizationUrl(ActionContext px)
		{
			if(!PayloadUtil.IB(QueryParams.WZ("version")) &&
				QueryParams.WZ("version") == "1.0" &&
				PayloadUtil.IB(QueryParams.WZ("OAuthRequestTokenUrl")))
			{
				throw LocalizedMessages.CreateException("GetOAuthAuthorizationURL", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
			}
			if(PayloadUtil.IB(QueryParams.WZ("OAuthAccessTokenUrl")))
			{
				throw LocalizedMessages.CreateException("GetOAuthAuthorizationURL", "The OAuthAccessTokenURL must be specified.");
			}
			// This check runs regardless of GrantType; there is no PASSWORD case here.
			if(PayloadUtil.IB(QueryParams.WZ("OAuthClientID")) || PayloadUtil.IB(QueryParams.WZ("OAuthClientSecret")))
			{
				throw LocalizedMessages.CreateException("GetOAuthAuthorizationURL", "The OAuthClientId and OAuthClientSecret values must be specified.");
			}
			// AuthToken, AuthSecret and authmode are not touched here, unlike in the access-token
			// command.
			if(!PayloadUtil.IB(Engine.TJ("CallbackUrl")))
			{
				QueryParams.kg("CallbackUrl", Engine.TJ("CallbackUrl"));
			}

			EntityRecords.Clear();
			px.MO(new OAuthAuthorizationRequest(), QueryParams);
		}

		public string Describe() {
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
