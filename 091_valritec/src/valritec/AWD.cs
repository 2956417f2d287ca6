/*
 * Logs in by sending a WS-Trust Issue request, built from the templates below, to a security token
 * service and passing the reply to s. fT checks the URL, user and password settings, sets p, and
 * takes cie from AeV.U(). It then calls Login, which resolves the service endpoint H and the
 * applies-to address w before calling RequestSecurityToken. With no separate auth URL, the request
 * carries a username token. Otherwise a federated token from AFB is obtained first and used as the
 * security header. Afterwards the fields y, i, cie, L and F are written back into the settings.
 */
using System;
using System.Security;

namespace valritec
{
	class AWD : AWB, VV
	{
		#region Declare messages for authentication
		private static string UsernameTokenTemplate = "\n            <o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n                <o:Username>{0}</o:Username>\n                <o:Password\n                    Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\n            </o:UsernameToken>";
		/// <summary>
		/// Placeholders: {0} and {1} are the Created and Expires times, {2} is the security header
		/// XML, {3} is the message GUID, {4} is the AppliesTo address and {5} is the To address.
		/// </summary>
		private static string SecurityTokenRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n    <soap:Header>\n        <a:Action soap:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue\n        </a:Action>\n        <a:MessageID>urn:uuid:{3}\n        </a:MessageID>\n        <a:ReplyTo>\n            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n        </a:ReplyTo>\n        <a:To soap:mustUnderstand=\"1\">{5}\n        </a:To>\n        <o:Security soap:mustUnderstand=\"1\"\n            xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n            <u:Timestamp u:Id=\"_0\">\n                <u:Created>{0}Z</u:Created>\n                <u:Expires>{1}Z</u:Expires>\n            </u:Timestamp>{2}\n        </o:Security>\n    </soap:Header>\n    <soap:Body>\n        <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">\n            <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n                <a:EndpointReference>\n                    <a:Address>{4}</a:Address>\n                </a:EndpointReference>\n            </wsp:AppliesTo>\n            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue\n            </t:RequestType>\n        </t:RequestSecurityToken>\n    </soap:Body>\n</soap:Envelope>";
		#endregion
		// Actual login procedure
		private  void RequestSecurityToken(String sUser, String sPassword, string sCrmURL, string sAuthURL)
		{
			string[] versionInfo;
			string additionalHeaders;
			
			// Element 0 fills Created and element 1 fills Expires; both get a literal Z appended
			// by the template.
			versionInfo = AeV.U();
			
			if (Any.Rx(sAuthURL))
			{
				// The values are escaped so that characters such as < or & in a user name or
				// password cannot break the XML.
				additionalHeaders = string.Format(AWD.UsernameTokenTemplate, SecurityElement.Escape(sUser), SecurityElement.Escape(sPassword));
			}
			else
			{
				AFB authRequest;
				
				authRequest = new AFB();
				
				string longRequest, shortRequest;
				
				// This builds a request for a token that applies to the federation URN and sends
				// it to the auth URL. The reply is fed back into the same AFB instance, and its X
				// value becomes the security header.
				longRequest = authRequest.G(sUser, sPassword, "urn:federation:MicrosoftOnline", sAuthURL);
				shortRequest = AeV.k(cgq, null, sAuthURL, longRequest);
				
				authRequest.G(shortRequest);
				
				additionalHeaders = authRequest.X;
			}
			
			// Despite its name, sCrmURL holds the token service endpoint in both calls from Login,
			// so it is used both as the To header and as the address that receives the post.
			string body = string.Format(AWD.SecurityTokenRequestTemplate, versionInfo[0], versionInfo[1], additionalHeaders, Guid.NewGuid().ToString(), w, sCrmURL);
			
			string response = AeV.k(cgq, null, sCrmURL, body);
			
			s(response);
		}
		
		private void Login(Amj inSettings, string sUserId, string sPassword)
		{

			H = inSettings.Vf(AFi.c);
			if(Any.Rx(H))
			{
				// A missing endpoint falls back to the default token service.
				H = "https://login.microsoftonline.com/RST2.srf";
			}
			if(Any.Rx(w))
			{
				// When no applies-to address is set, it is derived from p, so fT must set p before
				// Login runs.
				w = AWB.U(this.p);
			}
			if(Any.Rx(w) || Any.Rx(H))
			{
				throw AWp.a("CoreException", "The urnAddress or stsEndpoint could not be obtained.", new Object[] {});
			}
			
			// The comparison is case-insensitive. When H is the default service, the request goes
			// there with a username token. Any other H is treated as a federation auth URL, and
			// the final request still goes to the default service.
			if(H.ToLower().StartsWith("https://login.microsoftonline.com/RST2.srf".ToLower()))
			{
				RequestSecurityToken(
					sUserId,
					sPassword,
					H,
					""
					);
			
			}
			else {
				RequestSecurityToken(
					sUserId,
					sPassword,
					"https://login.microsoftonline.com/RST2.srf",
					H
				);
			}
		}
		
		//Execute the login process here
		public void fT(Amj inSettings)
		{
			this.F(inSettings);
			
			//parameters form the ss_connection string
			string sUrl = inSettings.Vf(AFi.r);
			string sUserId, sPassword;
			
			if (Any.Rx(sUrl))
			{
				throw AWp.a("CoreException", "The URL attribute is null or empty.", new Object[]{});
			}
			
			//set the url
			this.p = AWB.k(null, sUrl);
							
			sUserId = inSettings.Vf(AFi.J);
			sPassword = inSettings.Vf(AFi.E);
			
			if (Any.Rx(sUserId))
			{
				throw AWp.a("CoreException", "The user attribute is null or empty", new Object[] {});
			}
			if (Any.Rx(sPassword))
			{
				throw AWp.a("CoreException", "The password attribute is null or empty", new Object[] {});
			}
			
			string[] versionInfo;
			
			versionInfo = AeV.U();
			// cie takes the same value used as Expires.
			cie = versionInfo[1];
			
			//use the URN address passed in, if any
			if(Any.Rx(w) && Any.Rx(inSettings.Vf(AFi.U)) == false)
			{
				// The URN from the settings is used only when w is still empty.
				w = inSettings.Vf(AFi.U);
			}
			
			Login(inSettings, sUserId, sPassword);
			
			//store important details in connection settings
			inSettings.Mu(AFi.Yf, y);
			inSettings.Mu(AFi.YJ, i);
			inSettings.Mu(AFi.Yc, cie);
			inSettings.Mu(AFi.Yr, L);
			inSettings.Mu(AFi.YE, this.F);
			
			inSettings.Nb();
		}
	}
}
