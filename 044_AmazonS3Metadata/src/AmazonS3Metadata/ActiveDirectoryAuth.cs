/*
 * Exchanges a username and password for site cookies in two round trips over one shared vRw
 * request. GetFederatedCredentials rebuilds the site URL, RequestSecurityToken posts a WS-Trust
 * Issue envelope to the token service, and ParseSecurityTokenResponse checks the reply, posts the
 * token to the site's /_trust/ address as a WS-Federation sign-in form, and joins the returned
 * cookies. RequestSecurityToken must run first because ParseSecurityTokenResponse reconfigures and
 * reuses the same request object. The caller receives two strings: the cookie text, then the
 * expiry text.
 */
namespace AmazonS3Metadata
{
	using System;

	internal class ActiveDirectoryAuth
	{
		public static string[] GetFederatedCredentials(string username, string password, string siteUrl,
			IPropertyBag settings, string securityTokenServiceUrl, string realm)
		{
			vRw httpRequest = new vRw(settings);

			string value = ResponseDecoder.VJ(siteUrl);
			siteUrl = "https://" + value;
			httpRequest.eB(siteUrl);
			string response = RequestSecurityToken(httpRequest, securityTokenServiceUrl, realm, username, password);
			string[] array = ParseSecurityTokenResponse(httpRequest, siteUrl, response);
			string[] result;
			string[] array2 = new string[2];
			array2[0] = array[0];
			array2[1] = array[1];
			result = array2;
			return result;
		}

		private static string RequestSecurityToken(vRw request, string endpoint, string appliesTo, string username,
			string password)
		{
			request.IP("application/soap+xml");
			DateParser timestamp = new DateParser();
			string text = "yyyy-MM-dd'T'HH:mm:sszzz";
			string text2 = timestamp.Ln(text);
			// Created is formatted before timestamp.y(5) and Expires after it, both with the
			// pattern in text, so reordering these lines changes which timestamp follows the call.
			timestamp.y(5);
			string text3 = timestamp.Ln(text);
			IntStack stringBuilder = new IntStack();
			stringBuilder.Oh("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			stringBuilder.Oh("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
			stringBuilder.Oh("\r\n  <s:Header>");
			stringBuilder.Oh("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
			stringBuilder.Oh("\r\n    <a:ReplyTo>");
			stringBuilder.Oh("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
			stringBuilder.Oh("\r\n    </a:ReplyTo>");
			// Caller values in the header pass through SecurityElement.Escape, so a password such
			// as a<b&c is written as a&lt;b&amp;c and keeps the envelope well-formed.
			stringBuilder.Oh("\r\n    <a:To s:mustUnderstand=\"1\">").Oh(System.Security.SecurityElement.Escape(endpoint)).Oh("</a:To>");
			stringBuilder.Oh("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
			stringBuilder.Oh("\r\n      <u:Timestamp Id=\"Timestamp\">");
			stringBuilder.Oh("\r\n        <u:Created>").Oh(text2).Oh("</u:Created>");
			stringBuilder.Oh("\r\n        <u:Expires>").Oh(text3).Oh("</u:Expires>");
			stringBuilder.Oh("\r\n      </u:Timestamp>");
			stringBuilder.Oh("\r\n      <o:UsernameToken>");
			stringBuilder.Oh("\r\n        <o:Username>").Oh(System.Security.SecurityElement.Escape(username)).Oh("</o:Username>");
			stringBuilder.Oh("\r\n        <o:Password>").Oh(System.Security.SecurityElement.Escape(password)).Oh("</o:Password>");
			stringBuilder.Oh("\r\n      </o:UsernameToken>");
			stringBuilder.Oh("\r\n    </o:Security>");
			stringBuilder.Oh("\r\n  </s:Header>");
			stringBuilder.Oh("\r\n  <s:Body>");
			stringBuilder.Oh("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
			stringBuilder.Oh("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
			stringBuilder.Oh("\r\n        <a:EndpointReference>");
			stringBuilder.Oh("\r\n          <a:Address>").Oh(appliesTo).Oh("</a:Address>");
			stringBuilder.Oh("\r\n        </a:EndpointReference>");
			stringBuilder.Oh("\r\n      </wsp:AppliesTo>");
			stringBuilder.Oh("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
			stringBuilder.Oh("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
			stringBuilder.Oh("\r\n    </t:RequestSecurityToken>");
			stringBuilder.Oh("\r\n  </s:Body>");
			stringBuilder.Oh("\r\n</s:Envelope>");
			// The envelope is written through vRj before the endpoint and IK(true) are applied to
			// the same request. vRQ.c then sends it with POST, and its string result is the reply
			// handed to ParseSecurityTokenResponse.
			vRj requestWriter = new vRj(request);

			requestWriter.P(stringBuilder.ToString());

			request.eB(endpoint);

			request.IK(true);

			vRQ httpStreamReader = new vRQ();

			string result = httpStreamReader.c(requestWriter, "POST");

			return result;
		}

		/// <summary>
		/// Checks the reply in two steps, Assertion and then Lifetime/Expires. On either failure it
		/// throws FlattenException with code 500, carrying the Fault Detail/Text content when Rs
		/// returns true for that path and a fixed credentials message otherwise.
		/// </summary>
		private static string[] ParseSecurityTokenResponse(vRw request, string siteUrl, string response)
		{

			XmlDocumentReader xMLParser = new XmlDocumentReader();

			xMLParser.RI(response);

			bool flag = xMLParser.Rs("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion");

			string[] result;

			if (!flag)
			{
				// flag is inverted here, so the throw carrying the fault text runs when Rs returns
				// true for the Fault Detail/Text path.
				flag = !xMLParser.Rs("/Envelope/Body/Fault/Detail/Text");

				if (!flag)
				{
					xMLParser.Re("/Envelope/Body/Fault/Detail/Text");

					throw new FlattenException("500", xMLParser.f());
				}

				throw new FlattenException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
			}

			flag = xMLParser.Rs("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");

			if (!flag)
			{
				flag = !xMLParser.Rs("/Envelope/Body/Fault/Detail/Text");

				if (!flag)
				{
					xMLParser.Re("/Envelope/Body/Fault/Detail/Text");

					throw new FlattenException("500", xMLParser.f());
				}

				throw new FlattenException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
			}

			xMLParser.Re("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");

			string expirationValue = xMLParser.f();

			// Re is moved to the RequestSecurityTokenResponse path only after Expires has been
			// read, and xMLParser.D() is taken after that as the wresult value.
			xMLParser.Re("/Envelope/Body/RequestSecurityTokenResponse");

			request.IP("application/x-www-form-urlencoded");

			request.eB(siteUrl + "/_trust/");

			vRj writer = new vRj(request);

			writer.D("wresult", xMLParser.D());

			writer.D("wctx", siteUrl);

			writer.D("wa", "wsignin1.0");

			// Any exception from writer.i() is discarded and writer.Z() still runs, so the cookie
			// loop works on whatever writer.WS() then returns.
			try
			{
				writer.i();
			}
			catch (Exception)
			{
			}
			finally
			{
				writer.Z();
			}

			IntStack cookieBuilder = new IntStack();

			KeyDictionary responseCookies = writer.WS();

			KeyEnumerator keys = responseCookies.N();

			int num = 0;

			// Names and values pass through ResponseDecoder.VM and are joined as name=value with
			// ";" and no space; num only skips the separator before the first pair. For example,
			// pairs n1/v1 and n2/v2 give n1=v1;n2=v2, and no cookies give an empty string.
			while (keys.zC())
			{
				flag = num > 0;

				if (flag)
				{
					cookieBuilder.Oh(";");
				}

				string name = ResponseDecoder.VM(keys.Oz());

				string value = ResponseDecoder.VM(responseCookies.B(name));

				cookieBuilder = cookieBuilder.Oh(name).Oh("=").Oh(value);

				num++;
			}

			string[] result2 = new string[2];
			result2[0] = cookieBuilder.ToString();
			result2[1] = expirationValue;
			result = result2;
			return result;
		}
	}
}
