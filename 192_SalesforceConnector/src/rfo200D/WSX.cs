/*
 * Logs a user in and records the resulting session on the input. WSX.HM chooses a path from the
 * identity provider name: basic login through m, nothing extra for oauth and azuread, or an SSO
 * provider class picked by name. Each provider's lw returns a form-encoded assertion grant, which
 * is passed to U, and the provider's csz and Y then fill h and csn. X writes sessionid, serverurl
 * and metadataserverurl back to the input. WSf posts a WS-Trust request, WSW calls the OneLogin
 * assertion API, WSk walks an Okta token and redirect chain, and WSg delegates to WUf.
 */
using System;
using fjX = rfo.jdbc.fjX;
using fRY = rfo.jdbc.fRY;
using fYC = rfo.jdbc.fYC;
using gv = rfo.jdbc.gv;
using fLN = rfo.jdbc.fLN;
using Xki = rfo.jdbc.Xki<string>;
using Xki1 = rfo.jdbc.Xki<rfo.jdbc.fYC>;
using Xki2 = rfo.jdbc.Xki<string[]>;
using rfo;

namespace rfo200D
{
	/************************************************
	 * Authenticate and create a session in Salesforce using basic login or single sign-on.
	*************************************************/
	internal class WSX : WtN, jM
	{
		public string HP()
		{
			string result = null;
			return result;
		}

		public void HM(fRY input)
		{
			this.agn = input;
			// These are cleared at the start, so each call begins from empty values; the oauth and
			// azuread branch leaves them as cleared here before X writes them out.
			this.h = "";
			this.csn = "";
			this.q = "";
			string tokenUrl = input.eq("ssotokenurl");
			string idpName = input.eq("");
			string loginUrl = input.eq("ssologinurl");
			// In auto mode a missing ssotokenurl means basic login. Otherwise IDPName is used, and
			// onelogin is chosen when IDPName is missing or the lowercased login URL contains
			// onelogin. For example, IDPName okta with a login URL on a onelogin host still ends
			// up as onelogin.
			if (Dz.ly("auto", idpName))
			{
				if (Dz.CT(tokenUrl))
				{
					idpName = "basic";
				}
				else
				{
					idpName = input.eq("IDPName");
					if (Dz.CT(idpName) || (!Dz.CT(loginUrl) && -1 != loginUrl.ToLower().IndexOf("onelogin")))
					{
						idpName = "onelogin";
					}
				}
			}

			if (Dz.ly(idpName, "basic"))
			{
				m(input);
			}
			else if (Dz.ly(idpName, "oauth") || Dz.ly(idpName, "azuread"))
			{
				// Nothing is done here; h and csn keep the cleared values when X runs.
				;
			}
			else
			{
				string user = input.eq("user");
				string password = input.eq("password");
				// Validation problems are collected in error and thrown together as a
				// LoginException at the end, while a missing ssologinurl or ADFS relyingParty
				// throws at once.
				string error = null;
				if (Dz.CT(user) || Dz.CT(password))
				{
					error = WSj.X("Login failed: You must provide a user and password to login.");
				}
				else if (Dz.CT(tokenUrl))
				{
					error = WSj.X("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.");
				}
				else
				{
					if (Dz.CT(loginUrl))
					{
						throw WSj.X("LoginException", "Login failed: You must provide a ssologinurl to login.");
					}

					WRB provider = null;
					if (Dz.ly("onelogin", idpName))
					{
						provider = new WSW(loginUrl, user, password, tokenUrl);
					}
					else if (Dz.ly("pingfederate", idpName))
					{
						provider = new WSf(loginUrl, user, password, tokenUrl);
					}
					else if (Dz.ly("okta", idpName))
					{
						string domain = input.eq("domain");
						string apiToken = input.eq("apiToken");
						provider = new WSk(loginUrl, user, password, tokenUrl, domain, apiToken);
					}
					else if (Dz.ly("adfs", idpName))
					{
						string relyingParty = input.eq("relyingParty");
						if (Dz.CT(relyingParty))
						{
							throw WSj.X("LoginException", "Login failed: You must provide a relyingParty for ADFS.");
						}

						provider = new WSg(loginUrl, user, password, tokenUrl, relyingParty);
					}

					// provider stays null only when idpName matched none of onelogin,
					// pingfederate, okta or adfs.
					if (provider != null)
					{
						try
						{
							// lw must run before U, because U receives the grant body that lw
							// builds; csz and Y are read only after U returns.
							string assertion = provider.lw(input);
							provider.U(input, assertion);
							this.h = provider.csz;
							this.csn = provider.Y;
						}
						catch (Exception ex)
						{
							// Any exception from the provider is turned into the error text, so it
							// surfaces as a LoginException below rather than in its own type.
							error = WSj.X("SSO Login failed: '{0}'.", Dz.GY(ex));
						}
					}
					else
					{
						error = WSj.X("You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs.");
					}
				}

				if (error != null)
				{
					throw WSj.X("LoginException", error);
				}
			}

			this.X(input);
		}

		/// <summary>
		/// Publishes the session values on the input, where later calls such as WSD read sessionid
		/// and serverurl, and then calls r().
		/// </summary>
		internal void X(fRY input)
		{
			input.Mr("sessionid", this.h);
			input.Mr("serverurl", this.csn);
			input.Mr("metadataserverurl", this.q);
			this.r();
		}



	}

	/// <summary>
	/// PingFederate provider: sends a WS-Trust Issue request with the user's credentials to this.e
	/// and turns the returned BinarySecurityToken into an assertion grant body.
	/// </summary>
	internal sealed class WSf : WRB
	{
		public WSf(string loginUrl, string user, string password, string tokenUrl) : base(loginUrl, user, password, tokenUrl)
		{
		}

		public override string lw(fRY input)
		{
			string tokenType = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser";
			string[] times = WSf.p();
			// Placeholders map as follows: {0} and {1} are the created and expires times, {2} and
			// {3} are the UsernameToken user and password from P and w, {4} and {6} are the
			// AppliesTo address and wsa:To from t, {5} is a fresh message GUID, and {7} is the
			// token type.
			string envelope = string.Format(WSf.RequestTemplate, times[0], times[1], this.P, this.w, this.t, System.Guid.NewGuid().ToString(), this.t, tokenType);
			fYC settings = XkS.A();
			fYC connectionSettings = input.dH();
			// The connection settings are gathered into settings. Then user and password are
			// overwritten with null, and only the basic IdpSystemScheme puts credentials back from
			// IdpSystemUserName and IdpSystemPassword; any other value sets authscheme none.
			Dz.gE(connectionSettings, settings, false);
			settings.bu("user", null);
			settings.bu("password", null);
			string idpScheme = input.eq("IdpSystemScheme");
			if (Dz.ly("basic", idpScheme))
			{
				settings.bu("authscheme", "basic");
				settings.bu("user", input.eq("IdpSystemUserName"));
				settings.bu("password", input.eq("IdpSystemPassword"));
			}
			else
			{
				settings.bu("authscheme", "none");
			}

			string clientCert = input.eq("idpSystemSSLClientCert");
			// The client certificate settings are copied only when idpSystemSSLClientCert is set,
			// and the other three values go along with it even when they are empty.
			if (!Dz.CT(clientCert))
			{
				settings.bu("SSLClientCert", input.eq("idpSystemSSLClientCert"));
				settings.bu("SSLClientCertType", input.eq("idpSystemSSLClientCertType"));
				settings.bu("SSLClientCertPassword", input.eq("idpSystemSSLClientCertPassword"));
				settings.bu("SSLClientCertSubject", input.eq("idpSystemSSLClientCertSubject"));
			}

			string response = null;
			string assertion = "";
			try
			{
				settings.bu("contenttype", "application/soap+xml");
				settings.bu("url", this.e);
				response = this.B(envelope, settings);
				kvt document = new kvt();
				document.wJ(response);
				// If the token element is missing, assertion stays empty and the check after the
				// catch throws "Assertion is null."
				if (document.wh("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken"))
				{
					document.wq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken");
					assertion = document.v();
				}
			}
			catch (Exception ex)
			{
				string message = "";
				// With no response text the exception message is used. Otherwise the body is read
				// as a SOAP fault, giving "Code: ..., Message:..." from Code Value and Reason
				// Text; a body without that element leaves the message empty.
				if (Dz.CT(response))
				{
					message = Dz.GY(ex);
				}
				else
				{
					kvt faultDocument = new kvt();
					faultDocument.wJ(response);
					if (faultDocument.wh("/Envelope/Body/Fault/Code/Value"))
					{
						faultDocument.wq("/Envelope/Body/Fault/Code/Value");
						message = "Code: " + faultDocument.v();
						faultDocument.wq("/Envelope/Body/Fault/Reason/Text");
						message = message + ", Message:" + faultDocument.v();
					}
				}

				throw WSj.X("PingFederateException", WSj.X("Failed to get SAMLReponse Assertion: '{0}'", message));
			}

			if (Dz.CT(assertion))
			{
				throw WSj.X("PingFederateException", WSj.X("Failed to get SAMLReponse Assertion: '{0}'", "Assertion is null."));
			}

			fjL body = new fjL();
			// The prefix already carries grant_type and assertion_type; only the assertion value
			// is passed through Dz.Cu.
			body.dV("grant_type=assertion&assertion_type=urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser&assertion=");
			body.dV(Dz.Cu(assertion));
			string result = body.ToString();
			return result;
		}


		/// <summary>
		/// Timestamp format with milliseconds; the template appends Z after each formatted value.
		/// </summary>
		protected internal static string D = "yyyy-MM-dd'T'HH:mm:ss.fff";

		/// <summary>
		/// The created time comes from gv.n(). The expiry adds a fixed offset to created.E() and
		/// then goes through Na(), and both are formatted with D.
		/// </summary>
		protected internal static string[] p()
		{
			string[] result = new string[2];
			gv created = gv.n();
			gv expires = new gv(created.E() + 3000000000L, false, false).Na();
			result[0] = created.Nr(D);
			result[1] = expires.Nr(D);
			string[] times = result;
			return times;
		}

		/// <summary>
		/// The only braces in this template are the numbered placeholders, which the string.Format
		/// call in lw fills; a literal brace added here would have to be doubled or Format throws.
		/// </summary>
		private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">\n" + "  <soap:Header>\n" + "    <wsa:Action xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iF2x9uA9W1rO8zVxnV_6X4bWGckk\">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</wsa:Action>\n" + "    <wsa:MessageID>urn:uuid:{5}</wsa:MessageID>\n" + "    <wsa:To s:mustUnderstand=\"1\">{6}</wsa:To>\n" + "    <wsse:Security xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" soap:mustUnderstand=\"1\">\n" + "      <wsu:Timestamp xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iHHqo9RfGQqZXBhuXUxTZGZoEvlc\">\n" + "        <wsu:Created>{0}Z</wsu:Created>\n" + "        <wsu:Expires>{1}Z</wsu:Expires>\n" + "      </wsu:Timestamp>\n" + "      <wsse:UsernameToken xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iA7TPCWEdE5l38Q0z1SNSU8z_zSg\">\n" + "        <wsse:Username>{2}</wsse:Username>\n" + "        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{3}</wsse:Password>\n" + "      </wsse:UsernameToken>\n" + "    </wsse:Security>\n" + "  </soap:Header>\n" + "  <soap:Body xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"i8ZlrxQI7mKby70RpUUoo6JDA8rk\">\n" + "    <wst:RequestSecurityToken xmlns:wst=\"http://docs.oasis-open.org/ws-sx/ws-trust/200512/\">\n" + "      <wst:TokenType>{7}</wst:TokenType>\n" + "      <wst:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</wst:RequestType>\n" + "      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n" + "        <wsa:EndpointReference xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">\n" + "          <wsa:Address>{4}</wsa:Address>\n" + "        </wsa:EndpointReference>\n" + "      </wsp:AppliesTo>\n" + "      <wst:OnBehalfOf>\n" + "        <wsse:SecurityTokenReference xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n" + "          <wsse:Reference URI=\"#iA7TPCWEdE5l38Q0z1SNSU8z_zSg\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#UsernameToken\" />\n" + "        </wsse:SecurityTokenReference>\n" + "      </wst:OnBehalfOf>\n" + "    </wst:RequestSecurityToken>\n" + "  </soap:Body>\n" + "</soap:Envelope>";
	}

	/// <summary>
	/// OneLogin provider: requests a SAML assertion from the OneLogin API with the user's
	/// credentials and an app id, then builds the grant body from it.
	/// </summary>
	internal sealed class WSW : WRB
	{
		public WSW(string loginUrl, string user, string password, string tokenUrl) : base(loginUrl, user, password, tokenUrl)
		{
		}

		public override string lw(fRY input)
		{
			string apiKey = input.eq("oneloginapikey");
			string appId = "";
			string samlResponse = "";
			// The app id is the last "/"-separated segment of this.e, so "a/b/123" gives "123";
			// when e is empty the app id stays "".
			if (!Dz.CT(this.e))
			{
				string[] parts = Dz.hl(this.e, "/");
				if (parts != null && parts.Length > 0)
				{
					appId = parts[parts.Length - 1];
				}
			}

			fjL json = new fjL();
			json.dV("{");
			// Each key and value passes through Dz.XB before being placed in the JSON object.
			json.dV(Dz.XB("api_key")).dV(":").dV(Dz.XB(apiKey)).dV(",");
			json.dV(Dz.XB("username")).dV(":").dV(Dz.XB(this.P)).dV(",");
			json.dV(Dz.XB("password")).dV(":").dV(Dz.XB(this.w)).dV(",");
			json.dV(Dz.XB("app_id")).dV(":").dV(Dz.XB(appId));
			json.dV("}");
			fYC settings = XkS.A();
			fYC connectionSettings = input.dH();
			Dz.gE(connectionSettings, settings, false);
			// The user and password gathered from the connection settings are overwritten with
			// null; the OneLogin credentials travel in the JSON body instead.
			settings.bu("user", null);
			settings.bu("password", null);
			string response = null;
			try
			{
				settings.bu("url", "https://api.onelogin.com/api/v3/saml/assertion");
				settings.bu("contenttype", "application/json");
				response = this.B(json.ToString(), settings);
				We reader = new We(input);
				fjX mapping = new fjX();
				mapping.X("/data", "samlResponse");
				reader.J(mapping, new Xki(), false);
				reader.p(response);
				Xki1 rows = reader.n();
				// A missing data value leaves samlResponse empty; unlike WSf, no error is raised
				// here, and the grant is built with an empty assertion.
				if (rows != null && rows.kd() > 0)
				{
					samlResponse = Dz.lq(rows.Vj(0).eu("samlResponse"), "");
				}
			}
			catch (Exception ex)
			{
				// The response body is preferred as the error text, falling back to the exception
				// message when no response was read.
				string message = response;
				if (Dz.CT(message))
				{
					message = Dz.GY(ex);
				}

				throw WSj.X("OneLoginException", WSj.X("Failed to get SAMLReponse Assertion: '{0}'", message));
			}

			fjL body = new fjL();
			body.dV("grant_type").dV("=").dV("assertion");
			body.dV("&").dV("assertion_type").dV("=").dV(Dz.Cu("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser"));
			body.dV("&").dV("assertion").dV("=").dV(Dz.Cu(samlResponse));
			string result = body.ToString();
			return result;
		}
	}

	/// <summary>
	/// Okta provider: chains several Okta requests on one client to reach the HTML form for the
	/// Salesforce app, and extracts the SAMLResponse value from it.
	/// </summary>
	internal sealed class WSk : WRB
	{
		private string domain;
		private string apiToken;
		/// <summary>
		/// Set by GetSessionToken and read by OpenSessionRedirect and GetAppLinkUrl, so a session
		/// token must be fetched before either of them runs.
		/// </summary>
		private string userId;

		public WSk(string loginUrl, string user, string password, string tokenUrl, string domain, string apiToken) : base(loginUrl, user, password, tokenUrl)
		{
			this.domain = domain;
			this.apiToken = apiToken;
		}

		public override string lw(fRY input)
		{
			fz client = new fz();
			string sessionToken;
			string cookieToken;
			string secondSessionToken;
			string samlResponse;
			try
			{
				// Order matters: the first session token feeds the cookie token and the redirect.
				// A second session token and the app link URL are fetched next, and
				// GetSamlResponse uses both tokens. client.u() runs between the requests on the
				// shared client.
				sessionToken = this.GetSessionToken(client, input);
				client.u();
				cookieToken = this.GetCookieToken(client, input, sessionToken);
				this.OpenSessionRedirect(sessionToken, cookieToken, input.dH());
				client.u();
				// This call also rewrites userId with the id from its own response.
				secondSessionToken = this.GetSessionToken(client, input);
				client.u();
				string appLinkUrl = this.GetAppLinkUrl(client, input);
				client.u();
				samlResponse = this.GetSamlResponse(client, sessionToken, secondSessionToken, cookieToken, appLinkUrl, input);
				// Dz.XO is applied to the extracted value before Dz.Cu encodes it into the grant
				// body.
				samlResponse = Dz.XO(samlResponse);
				fjL body = new fjL();
				body.dV("grant_type").dV("=").dV("assertion");
				body.dV("&").dV("assertion_type").dV("=").dV(Dz.Cu("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser"));
				body.dV("&").dV("assertion").dV("=").dV(Dz.Cu(samlResponse));
				return body.ToString();
			}
			catch (gS ex)
			{
				string message = client.E();
				if (Dz.CT(message))
				{
					message = Dz.GY(ex);
				}

				throw WSj.X("LoginExcepiton", WSj.X("Failed to get SAMLReponse Assertion: '{0}'", message));
			}
		}

		/// <summary>
		/// Posts the username and password to the authn endpoint, returns the response's
		/// sessionToken and stores _embedded/user/id in userId; both stay empty when no row is
		/// read.
		/// </summary>
		private string GetSessionToken(fz client, fRY input)
		{
			string requestBody = "{\"username\": \"" + this.P + "\",\"password\": \"" + this.w + "\",\"options\": {\"multiOptionalFactorEnroll\": true,\"warnBeforePasswordExpired\": true}}";
			WX request = new WX(input.dH());
			request.av(true);
			request.m("application/json");
			request.aK("application/json; charset=UTF-8");
			request.iB("https://" + this.domain + "/api/v1/authn");
			fL connection = new fL(request, false);
			connection.n(requestBody);
			string response = client.n(connection);
			We reader = new We(input);
			fjX mapping = new fjX();
			mapping.X("/sessionToken", "sessionToken");
			mapping.X("/_embedded/user/id", "userId");
			reader.J(mapping, new Xki(), false);
			reader.p(response);
			Xki1 rows = reader.n();
			string sessionToken = "";
			if (rows != null && rows.kd() > 0)
			{
				sessionToken = Dz.lq(rows.Vj(0).eu("sessionToken"), "");
				this.userId = Dz.lq(rows.Vj(0).eu("userId"), "");
			}

			string result = sessionToken;
			return result;
		}

		/// <summary>
		/// Exchanges the session token for a cookie token, authorizing with the SSWS api token; the
		/// result is empty when no row comes back.
		/// </summary>
		private string GetCookieToken(fz client, fRY input, string sessionToken)
		{
			string requestBody = "{\"sessionToken\": \"" + sessionToken + "\"}";
			WX request = new WX(input.dH());
			request.m("application/json");
			request.aK("application/json; charset=UTF-8");
			request.aa("SSWS " + this.apiToken);
			request.iB("https://" + this.domain + "/api/v1/sessions?additionalFields=cookieToken");
			fL connection = new fL(request, false);
			connection.n(requestBody);
			string response = client.n(connection);
			We reader = new We(input);
			fjX mapping = new fjX();
			mapping.X("/cookieToken", "cookieToken");
			reader.J(mapping, new Xki(), false);
			reader.p(response);
			Xki1 rows = reader.n();
			string cookieToken = "";
			if (rows != null && rows.kd() > 0)
			{
				cookieToken = Dz.lq(rows.Vj(0).eu("cookieToken"), "");
			}

			string result = cookieToken;
			return result;
		}

		/// <summary>
		/// Opens the session cookie redirect on its own connection rather than on client; the
		/// result of G() is not used.
		/// </summary>
		private void OpenSessionRedirect(string sessionToken, string cookieToken, fYC settings)
		{
			string url = "https://" + this.domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=https://" + this.domain + "/home/salesforce/" + this.userId + "/46?onetimetoken=" + cookieToken;
			WX request = new WX(settings);
			request.iB(url);
			request.m("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8");
			fL connection = new fL(request, false);
			connection.G();
		}

		/// <summary>
		/// Lists the user's app links and returns linkUrl of the last entry whose appName matches
		/// salesforce, since later matches overwrite earlier ones; the result is empty when none
		/// match.
		/// </summary>
		private string GetAppLinkUrl(fz client, fRY input)
		{
			string url = "https://" + this.domain + "/api/v1/users/" + this.userId + "/appLinks";
			WX request = new WX(input.dH());
			request.iB(url);
			request.m("application/json");
			request.aK("application/json");
			request.aa("SSWS " + this.apiToken);
			fL connection = new fL(request, false);
			string response = client.W(connection);
			We reader = new We(input);
			fjX mapping = new fjX();
			mapping.X("/appName", "appName");
			mapping.X("/linkUrl", "linkUrl");
			reader.J(mapping, new Xki(), false);
			reader.p(response);
			Xki1 rows = reader.n();
			string linkUrl = "";
			for (int i = 0; i < rows.kd(); i++)
			{
				if (Dz.ly("salesforce", rows.Vj(i).eu("appName")))
				{
					linkUrl = rows.Vj(i).eu("linkUrl");
				}
			}

			string result = linkUrl;
			return result;
		}

		private string GetSamlResponse(fz client, string sessionToken, string secondSessionToken, string cookieToken, string appLinkUrl, fRY input)
		{
			// The inner redirect, built from the first session token, the app link URL and the
			// cookie token, is encoded by Dz.Cu. It is then nested as redirectUrl inside an outer
			// redirect that uses the second session token.
			string redirectUrl = Dz.Cu("https://" + this.domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=" + appLinkUrl + "?onetimetoken=" + cookieToken);
			string url = "https://" + this.domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + secondSessionToken + "&redirectUrl=" + redirectUrl;
			WX request = new WX(input.dH());
			request.iB(url);
			request.m("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8, charset=UTF-8");
			fL connection = new fL(request, false);
			string html = client.W(connection);
			string result = this.ExtractSamlResponse(html);
			return result;
		}

		/// <summary>
		/// Collects each "&lt;input name" element up to its "/&gt;" from the HTML, then takes the
		/// value of the last one named SAMLResponse.
		/// </summary>
		private string ExtractSamlResponse(string html)
		{
			string remaining = html;
			Xki inputs = new Xki();
			int index = remaining.IndexOf("<input name");
			while (index != -1)
			{
				// After each element, scanning resumes at its "/>", so the next IndexOf finds the
				// following input; a "<input name" with no later "/>" ends the scan.
				remaining = fjR.g(remaining, index, remaining.Length);
				int end = remaining.IndexOf("/>");
				if (end != -1)
				{
					string element = fjR.g(remaining, 0, end + 2);
					inputs.Add(element);
					remaining = fjR.g(remaining, end, remaining.Length);
				}
				else
				{
					break;
				}

				index = remaining.IndexOf("<input name");
			}

			string samlResponse = "";
			for (int i = 0; i < inputs.kd(); i++)
			{
				string element = inputs.Vj(i);
				int nameIndex = element.IndexOf("name=\"SAMLResponse\"");
				if (nameIndex != -1)
				{
					// 7 is the length of value=" and length - 3 drops the closing quote and "/>",
					// so <input name="SAMLResponse" value="abc"/> yields abc.
					samlResponse = fjR.g(element, element.IndexOf("value=\"") + 7, element.Length - 3);
				}
			}

			string result = samlResponse;
			return result;
		}
	}

	/// <summary>
	/// ADFS provider: hands the user's credentials, this.e and the relying party to WUf, and uses
	/// the uO result as the assertion in the grant body.
	/// </summary>
	internal sealed class WSg : WRB
	{
		private string relyingParty;

		public WSg(string loginUrl, string user, string password, string tokenUrl, string relyingParty) : base(loginUrl, user, password, tokenUrl)
		{
			this.relyingParty = relyingParty;
		}

		public override string lw(fRY input)
		{
			try
			{
				WUf adfsClient = new WUf(this.P, this.w, this.e, this.relyingParty);
				fjL body = new fjL();
				body.dV("grant_type").dV("=").dV("assertion");
				body.dV("&").dV("assertion_type").dV("=").dV(Dz.Cu("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser"));
				body.dV("&").dV("assertion").dV("=").dV(adfsClient.uO(input));
				string result = body.ToString();
				return result;
			}
			catch (Exception ex)
			{
				// Any failure, including one from WUf, is rethrown as a LoginException that
				// carries the exception message.
				throw WSj.X("LoginException", "The login is failed with ADFS. Error:" + Dz.GY(ex));
			}
		}
	}
}
