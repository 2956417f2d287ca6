/*
 * Extends the base Azure property building in two ways: it keeps the result of the AccountEndpoint
 * lookup on the built set, and it sets oauthendpointversion to 2.0. GetAccountEndpoint hands the
 * kept value back.
 */
namespace CosmosDb.Metadata {
	
    internal class AccountEndpointAuthenticator : AzureAuthenticationBase {
        private string accountEndpoint;
        public override ConnectionProperties BuildConnectionProperties(RequestContext _connection) {
			ConnectionProperties _properties = base.BuildConnectionProperties (_connection);
			accountEndpoint = _properties.rw("AccountEndpoint");
			_properties.UN("oauthendpointversion", "2.0");
			return _properties;
		}
        /// <summary>
        /// Returns null until BuildConnectionProperties has run on this instance.
        /// </summary>
        public override string GetAccountEndpoint () {
			string _OAuthAcceptorURL = accountEndpoint;
			return _OAuthAcceptorURL;
		}
    }
	
}
