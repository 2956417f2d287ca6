/*
 * Signs in with a user name and password through a security token service and returns session
 * cookies. L points one TQ request at the https host. RequestSecurityToken posts a SOAP token
 * request to stsUrl for appliesTo. SignIn checks the token response, posts it as a sign-in form to
 * the host's /_trust/ path and collects the cookies sent back. The request object is reused, so
 * its URL and content type change at each step. The result holds the joined cookies first and the
 * token expiry second.
 */
using System;
using System.IO;
using System.Web;
using sz282X;

namespace sx230X {
	class Wca {
		public static string[] L(string user, string password, string host, Txg settings, string stsUrl, string appliesTo, lY logger) {
			TQ request = new TQ(settings, logger);
			string hostName = Ba.ni(host);
			host = "https://" + hostName;
			request.xg(host);
			string response = RequestSecurityToken(request, stsUrl, appliesTo, user, password);
			string[] tokens = SignIn(request, host, response);
			string[] result = new string[2];
			result[0] = tokens[0];
			result[1] = tokens[1];
			return result;
		}

		private static string RequestSecurityToken(TQ request, string stsUrl, string appliesTo, string user, string password) {
			request.YI("application/soap+xml");
			la time = new la();
			// Created and Expires come from the same la value. Expires is formatted after
			// time.r(5) moves that value forward, and zzz adds the offset.
			string format = "yyyy-MM-dd'T'HH:mm:sszzz";
			string created = time.qT(format);
			time.r(5);
			string expires = time.qT(format);
			TTJ envelope = new TTJ();
			envelope.MG("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			envelope.MG("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
			envelope.MG("\r\n  <s:Header>");
			envelope.MG("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
			envelope.MG("\r\n    <a:ReplyTo>");
			envelope.MG("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
			envelope.MG("\r\n    </a:ReplyTo>");
			// The target URL, user and password are XML-escaped before they are inserted.
			envelope.MG("\r\n    <a:To s:mustUnderstand=\"1\">").MG(System.Security.SecurityElement.Escape(stsUrl)).MG("</a:To>");
			envelope.MG("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
			envelope.MG("\r\n      <u:Timestamp Id=\"Timestamp\">");
			envelope.MG("\r\n        <u:Created>").MG(created).MG("</u:Created>");
			envelope.MG("\r\n        <u:Expires>").MG(expires).MG("</u:Expires>");
			envelope.MG("\r\n      </u:Timestamp>");
			envelope.MG("\r\n      <o:UsernameToken>");
			envelope.MG("\r\n        <o:Username>").MG(System.Security.SecurityElement.Escape(user)).MG("</o:Username>");
			envelope.MG("\r\n        <o:Password>").MG(System.Security.SecurityElement.Escape(password)).MG("</o:Password>");
			envelope.MG("\r\n      </o:UsernameToken>");
			envelope.MG("\r\n    </o:Security>");
			envelope.MG("\r\n  </s:Header>");
			envelope.MG("\r\n  <s:Body>");
			envelope.MG("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
			envelope.MG("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
			envelope.MG("\r\n        <a:EndpointReference>");
			envelope.MG("\r\n          <a:Address>").MG(appliesTo).MG("</a:Address>");
			envelope.MG("\r\n        </a:EndpointReference>");
			envelope.MG("\r\n      </wsp:AppliesTo>");
			envelope.MG("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
			envelope.MG("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
			envelope.MG("\r\n    </t:RequestSecurityToken>");
			envelope.MG("\r\n  </s:Body>");
			envelope.MG("\r\n</s:Envelope>");
			TW post = new TW(request);
			post.Y(envelope.ToString());
			// The URL switches to stsUrl only after the envelope is written. The string returned
			// by sender.m is what SignIn parses.
			request.xg(stsUrl);
			request.Yv(true);
			Tv sender = new Tv();
			string response = sender.m(post, "POST");
			return response;
		}

		private static string[] SignIn(TQ request, string siteUrl, string response) {
			YmF xml = new YmF();
			xml.Ac(response);
			// If the token or the expiry is missing, lU is thrown with code 500. Its message is
			// the fault detail text when the response has one, and a fixed message otherwise.
			bool found = xml.AJ("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion");
			string expires;
			if (!found) {
				found = xml.AJ("/Envelope/Body/Fault/Detail/Text");
				if (found) {
					xml.At("/Envelope/Body/Fault/Detail/Text");
					throw new lU("500", xml.a());
				}
				throw new lU("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
			}
			found = xml.AJ("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
			if (!found) {
				found = xml.AJ("/Envelope/Body/Fault/Detail/Text");
				if (found) {
					xml.At("/Envelope/Body/Fault/Detail/Text");
					throw new lU("500", xml.a());
				}
				throw new lU("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
			}
			xml.At("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
			expires = xml.a();

			// wresult receives xml.d() read at the RequestSecurityTokenResponse element. wctx is
			// set to the site URL and wa to wsignin1.0.
			xml.At("/Envelope/Body/RequestSecurityTokenResponse");
			request.YI("application/x-www-form-urlencoded");
			request.xg(siteUrl + "/_trust/");
			TW form = new TW(request);
			form.u("wresult", xml.d());
			form.u("wctx", siteUrl);
			form.u("wa", "wsignin1.0");
			
			// Exceptions from form.f() are caught without being rethrown, and form.k() runs in
			// every case. The cookies below are therefore read whatever the send did.
			try {
				form.f();
			} catch (System.Exception){				
			} finally{
				form.k();			
			}

			TTJ cookies = new TTJ();
			TTd received = form.o();
			TdK names = received.f();
			int count = 0;
			// Cookies are joined as name=value, with ';' before each pair after the first.
			// Example: a=1 and b=2 give "a=1;b=2"; no cookies give an empty string.
			while (names.Fw()) {
				if (count > 0) {
					cookies.MG(";");
				}
				string name = Ba.nv(names.FN());
				string value = Ba.nv(received.g(name));
				cookies = cookies.MG(name).MG("=").MG(value);
				count++;
			}
			string[] result = new string[2];
			result[0] = cookies.ToString();
			result[1] = expires;
			return result;
		}
	}
}
