/*
 * Holds what the Xero operations share: building the OAuth authorization value, turning Xero error
 * responses into exceptions, and the base URL and description fragments that each operation uses.
 * Subclasses set currentItem before calling GetOAuthAuthorization, which reads all credentials and
 * certificate settings from it. ThrowResponseError parses an error body with a WAZ parser given
 * this object. ua stores the row it receives in errorRow, and the error message is built from that
 * field.
 */
using System;

namespace dxo150r
{
	/// <summary>
	/// This class is the parent class for XeroOps.
	/// It contains methods and properties that are shared with the XeroOps subclasses.
	/// </summary>
	internal class XeroOperationBase : Wcd , Sd
	{
		#region Methods

		/// <summary>
		/// This method is to get OAuth Information
		/// url        - The URL that is going to be called.
		/// httpMethod - GET or POST
		/// </summary>
		public string GetOAuthAuthorization(string url, string httpMethod) {
			// currentItem must already be set by the subclass; if it is null, the first ig call
			// here fails with a NullReferenceException.
			string clientId = WdW.cc(this.currentItem.ig("OAuthClientId"), "");
			string clientSecret = WdW.cc(this.currentItem.ig("OAuthClientSecret"), "");
			string accessToken = WdW.cc(this.currentItem.ig("OAuthAccessToken"), "");
			string accessTokenSecret = WdW.cc(this.currentItem.ig("OAuthAccessTokenSecret"), "");
			// Any value that WvA.m does not match to PRIVATE, PUBLIC and PARTNER included, takes
			// the WAO.j path at the end.
			string appAuthentication = WdW.cc(this.currentItem.ig("XeroAppAuthentication"), "PUBLIC");
			if (WdW.UJ(clientId)) {
				throw new WEW("XeroOpsGetData", "OAuthClientId must be set.");
			}
			if (WdW.UJ(clientSecret)) {
				throw new WEW("XeroOpsGetData", "OAuthClientSecret must be set.");
			}
			if (WdW.UJ(accessToken)) {
				throw new WEW("XeroOpsGetData", "OAuthAccessToken must be set.");
			}
			// The token secret may be left empty only in PRIVATE mode, which signs with a
			// certificate instead.
			if (WdW.UJ(accessTokenSecret) && !WvA.m(appAuthentication, "PRIVATE")) {
				throw new WEW("XeroOpsGetData", "OAuthAccessTokenSecret must be set.");
			}
			// Each call builds a new WAL and stores it in oauth, replacing any earlier one.
			this.oauth = new WAL();
			this.oauth.A(clientId);
			this.oauth.W(clientSecret);
			this.oauth.e(accessToken);
			this.oauth.I(accessTokenSecret);
			if (WvA.m(appAuthentication, "PRIVATE")) {
				// In PRIVATE mode, the WAL values are copied into a WAE, the six oauth_ parameters
				// are added, and the text from signer.R(httpMethod, url) is signed by a qc.
				this.oauth.Z("RSA-SHA1");
				WAE signer = new WAE(this.currentItem);
				signer.o(this.oauth.N());
				signer.U(this.oauth.v());
				signer.c(this.oauth.Kr());
				signer.N(this.oauth.U());
				signer.G(this.oauth.e());
				signer.j(this.oauth.y());
				// The parameter values are read back from the signer, so the copies above must
				// come first.
				signer.v("oauth_consumer_key", signer.F());
				signer.v("oauth_nonce", signer.o());
				signer.v("oauth_signature_method", signer.k());
				signer.v("oauth_timestamp", String.Concat(signer.Q()));
				signer.v("oauth_token", signer.m());
				signer.v("oauth_version", signer.L());
				// qc receives its data first, then the store, store type, password and subject
				// from the item. CertificateSubject defaults to *, which the input description
				// says picks the first certificate in the store. y() runs after all the settings,
				// and X() passes its result to the signer.
				qc certificateSigner = new qc();
				certificateSigner.b(signer.R(httpMethod, url));
				certificateSigner.N(0);
				certificateSigner.m();
				certificateSigner.L(WdW.cc(this.currentItem.ig("CertificateStore"), ""));
				certificateSigner.p(WdW.cc(this.currentItem.ig("CertificateStoreType"), ""));
				certificateSigner.c(WdW.cc(this.currentItem.ig("CertificateStorePassword"), ""));
				certificateSigner.G(WdW.cc(this.currentItem.ig("CertificateSubject"), "*"));
				certificateSigner.y();
				signer.d(certificateSigner.X());
				// The header is built from the same method and URL that were signed.
				return signer.H(httpMethod, url);
			}
			return WAO.j(this.oauth, httpMethod, url);
		}

		/// <summary>
		/// This method evaluates the response from Xero and throws an
		/// informative error message if there is one.
		/// </summary>
		public void ThrowResponseError(WmT item, string message, string response) {
			// The response is parsed with /ApiException as the repeated path. errorRow, set by ua,
			// then selects the message, and every branch throws.
			WAZ parser = new WAZ(item);
			parser.c(this);
			parser.H(null, "/ApiException", true);
			parser.U(response);
			parser.R();
			// With no error row, the message is the caught text, a colon, and the response passed
			// through WdW.UR.
			if (this.errorRow == null) {
				throw new WEW("XeroReceiveData", message + ":" + WdW.UR(response));
			} else if (!WdW.UJ(this.errorRow.nr("Elements_DataContractBase_ValidationErrors_ValidationError_Message"))) {
				throw new WEW("XeroReceiveData", this.errorRow.nr("ErrorNumber") + ": " + this.errorRow.nr("Message") + ": " + this.errorRow.nr("Elements_DataContractBase_ValidationErrors_ValidationError_Message"));
			} else if (!WdW.UJ(this.errorRow.nr("Elements_DataContractBase_ValidationErrors_ValidationError_Message"))) {
				throw new WEW("XeroReceiveData", this.errorRow.nr("ErrorNumber") + ": " + this.errorRow.nr("Elements_DataContractBase_ValidationErrors_ValidationError_Message"));
			} else {
				throw new WEW("XeroReceiveData", message + ": " + WdW.UR(response));
			}
		}

		/// <summary>
		/// This method keeps the row of the error response.
		/// </summary>
		public void ua(WmT item) {
			// Keeps the row from item.ir() so that ThrowResponseError can read it after parsing.
			this.errorRow = item.ir();
		}
		#endregion

		#region Declarations
		protected internal string resource = null;
		protected internal WAL oauth = null;
		/// <summary>
		/// The input item of the running operation; GetOAuthAuthorization depends on it being set.
		/// </summary>
		protected internal WmT currentItem = null;
		protected internal WBW errorRow = null;
		#endregion

		#region Constants
		protected internal static string XmlNamespace = "<ns prefix='xero' name='http://www.connector.example/ns?XeroOps/v1/' />";

		/// <summary>
		/// Operations append a table or resource path directly, so the trailing slash is needed.
		/// </summary>
		protected internal static string BaseUrl = "https://api.xero.com/api.xro/2.0/";

		/// <summary>
		/// ConnectionInputs and OAuthInputs are description fragments that each operation's rw
		/// inserts into its own input list.
		/// </summary>
		protected internal static string ConnectionInputs = @"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/><input name='CertificateStore'         desc='The name of the certificate store for the client certificate. CertificateStoreType specifies the type of the certificate store specified by CertificateStore. If the store is password protected, specify the password in CertificateStorePassword.' /><input name='CertificateStoreType'     desc='The store type of the certificate store specified by the CertificateStore input.' /><input name='CertificateStorePassword' desc='The password of the certificate store specified by the CertificateStore input.' /><input name='CertificateSubject'       desc='The subject of the certificate store specified by the CertificateStore input. Using an asterix will find the first certificate in the store. />";

		protected internal static string OAuthInputs = "<input name='OAuthAccessToken'       desc='The access token returned after performing OAuth authentication.' /><input name='OAuthAccessTokenSecret' desc='The access token secret returned after performing OAuth authentication.' /><input name='OAuthClientId'          desc='The application Client Id provided by Xero.' /><input name='OAuthClientSecret'      desc='The application Client Secret provided by Xero.' />";
		#endregion
	}
}
