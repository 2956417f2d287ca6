/*
 * Chooses how to get an OAuth token. With the AzureAD auth scheme (compared ignoring case) it runs
 * AuthUrlAuthenticator, otherwise the base token flow. Its ExtendAuthParameters override hands cvb
 * to an AuthUrlCommand.
 */
namespace App.Connector.Metadata {
internal class AuthUrlOAuthConnector : OAuthConnectorBase, IOperation {
		
		public new string GetDefaultString() {
			string result = "";
			return result;
		}
		
		public void Execute(ConnectionContext context) {
			r(context);
			if ((string.Compare(cve.CC("AuthScheme"), "AzureAD", true) == 0)) {
				new AuthUrlAuthenticator().Execute(context);
			} else {
				this.GetOAuthAccessToken(context);
			}
		this.GetOAuthAccessToken(context);
		}
		
		protected internal override void ExtendAuthParameters() {
			cva.Tw(new AuthUrlCommand(), cvb);
		}
	}
}
