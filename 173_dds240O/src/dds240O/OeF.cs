/*
 * Signs in through Crowd REST endpoints and then a SAML login page, and returns the value `eb`
 * produces from the page's SAML content. `eb` runs three steps in a fixed order: `CookieName`
 * fetches a cookie name, `SessionToken` fetches a session token for the SSO user, and
 * `SamlRequest` uses both to request the SAML page. All three steps share the one `request` field.
 * Each step sets its own URL and credential value on `request` before sending.
 */
using System;
namespace dds240O
{
	internal class OeF : OeI
	{
		private readonly nX context;
		private readonly OOg statement;
		private readonly OWV connection;

		/// <summary>
		/// This object is shared by all three steps. Each step sets the URL and the `g` argument
		/// again, so a step that skipped this would send with the previous step's settings.
		/// </summary>
		private Oy request;
		/// <summary>
		/// Holds the cookies read from the SAML login response, for use by a later request.
		/// </summary>
		private Oky cookies;
		/// <summary>
		/// Holds the `expiry-date` value from the session token response, parsed as a long.
		/// </summary>
		private long expiry;

		/// <summary>
		/// `pStatement` is not used. The order of the calls is fixed because `SamlRequest` needs
		/// the results of the first two.
		/// </summary>
		public string eb(OOg pStatement)
		{
			string lQTicket = CookieName();
			string lQTokenRequest = SessionToken();
			string lQUri = SamlRequest(lQTicket, lQTokenRequest);

			return jd.rH(lQUri);
		}

		private string SamlRequest(string pQTicket, string pQTokenRequest)
		{
			// The placeholders run from {1} to {4}: IssueInstant, Destination,
			// AssertionConsumerServiceURL and Issuer. The template has no {0}.
			string lQsamlAuthRequest = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
			// The timestamp pattern gives an ISO-style date and time with a numeric zone offset.
			string lQDateTimeString = kU.C().tA("yyyy-MM-dd'T'HH:mm:ssZ");

			lQDateTimeString = jd.WL(connection.WH("SamlInstant"), lQDateTimeString);

			// The five arguments fill {0} to {4} in order. Destination gets the SSO login URL, the
			// consumer URL comes from `SSOExchangeUrl` and `ACSUrl`, and Issuer gets the `url`
			// connection property.
			string lQAuthRequest = jd.Uv(lQsamlAuthRequest,
				jd.R(),
				lQDateTimeString,
				connection.WH("SSOLoginUrl"),
				jd.WL(context.LM("SSOExchangeUrl"), connection.WH("ACSUrl")),
				connection.WH("url"));
			IBk lQDeflater = new IBk();
			lQDeflater.i(0);
			lQDeflater.n(lQAuthRequest);
			lQDeflater.x();

			// encode it
			string lQEncreq = jd.ra(lQDeflater.R());
		
			// The encoded request is passed through `jd.tU` and added as the `SAMLRequest` query
			// parameter of the SSO login URL.
			string lQUri = connection.WH("SSOLoginUrl") + "?SAMLRequest=" + jd.tU(lQEncreq);

			// ~NT~ Set connection params
			this.request.Cg(lQUri);
			// Here `g` gets null, where the two earlier steps passed a Basic credential string.
			this.request.g(null);
			this.request.d(pQTicket, pQTokenRequest);

			// ~NT~ Response connection
			OI lQIn = new OI(this.request);
			string lQHtml = new Oe().Q(lQIn);

			// ~NT~ Save response cookies for following request
			this.cookies = lQIn.x();

			// ~NT~ Extract SAML value from response
			string lQSamlUri = Oem.T(lQHtml);
				
			return lQSamlUri;
		}

		private string SessionToken()
		{
			// build token request from current username/password
			WA lQTokenRequest = new WA();

			lQTokenRequest.k(
				"/json/username", this.connection.WH("SSOUser"),
				WC<WH>.aiv);

			lQTokenRequest.k(
				"/json/password", this.connection.WH("SSOPassword"),
				WC<WH>.aiv);

			// ~NT~ Setup connection parameters
			this.request.Cg(BaseUrl(this.connection.WH("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
			// The Basic value is `appName:appPassword` passed through `jd.ri`. Each part is taken
			// from the connection property or the context property.
			this.request.g("Basic " + jd.ri(jd.WL(this.connection.WH("AppName"), context.LM("SSOAppName")) +
					":" + jd.WL(this.connection.WH("AppPassword"), context.LM("SSOAppPassword"))));

			OI lQIn = new OI(this.request);
			lQIn.Q(lQTokenRequest.ToString());

			string lQHtml = new Oe().s(lQIn);

			// `long.Parse` throws when `expiry-date` is missing or not numeric, so the token is
			// not returned in that case.
			expiry = long.Parse(JsonValue(lQHtml, "expiry-date"));

			return JsonValue(lQHtml, "token");
		}

		private string CookieName()
		{
			string lQAppName = jd.WL(connection.WH("AppName"), context.LM("SSOAppName"));
			string lQAppPassword = jd.WL(connection.WH("AppPassword"), context.LM("SSOAppPassword"));

			// Both checks run before any request is sent, so a missing app name or password fails
			// at once.
			if (jd.tP(lQAppName))
			{
				throw OeB.Y("CROWD", "AppName is required in SSOProperties when using CROWD auth scheme!");
			}

			if (jd.tP(lQAppPassword))
			{
				throw OeB.Y("CROWD", "AppPassword is required in SSOProperties when using CROWD auth scheme!");
			}

			// ~NT~ Set connection params
			this.request.Cg(BaseUrl(this.connection.WH("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
			this.request.g("Basic " + jd.ri(lQAppName + ":" + lQAppPassword));

			OI lQIn = new OI(this.request);
			string lQHtml = new Oe().Q(lQIn);

			return JsonValue(lQHtml, "name");
		}

		/// <summary>
		/// Reads the response text with a `WI` reader rooted at `/json` and looks the key up on
		/// entry 0 of the result. The parameter named as XML receives the JSON text.
		/// </summary>
		private string JsonValue(string pQXML, string pQKey)
		{
			WI lQReader = new WI(statement);
			
			lQReader.E(true);
			lQReader.m(null, "/json", true);
			lQReader.a(pQXML);

			return lQReader.x().rc(0).WH(pQKey);
		}

		/// <summary>
		/// Joins three parts of the parsed URL with "://" and ":", which drops the path. If parsing
		/// throws, it returns "", so the REST path appended by the caller is used on its own.
		/// </summary>
		private static string BaseUrl(string pQUrlString)
		{
			string lQProtocol = "";
			try
			{
				jg lQUrl = new jg(pQUrlString);
				lQProtocol = lQUrl.T() + "://" + lQUrl.E() + ":" + lQUrl.Q();
			}
			catch (Exception)
			{
				// Ignore URI exceptions
			}

			return lQProtocol;
		}
	}
}
