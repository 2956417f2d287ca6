using System;
using System.Security;

namespace valritec
{
	//ASMX Discovery Authentication
	class AWm : AWB, VV
	{
		#region VV Members
		// Build the url of the discovery service
		private string BuildDiscoveryUrl(String url)
		{
			string discoveryRestURI;
			
			if(url.EndsWith("/") == false)
			{
				url = url + "/";
			}
			
			discoveryRestURI = url + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";

			return discoveryRestURI;
		}

		//Do the actual execution of the request and get the  response
		private void RetrieveTicket(string sUser, String sPassword, string sName)
		{
			string response = AeV.h(cgq, null, BuildDiscoveryUrl(this.p), string.Format(AWm.TicketRequest, SecurityElement.Escape(sUser), SecurityElement.Escape(sPassword), SecurityElement.Escape(sName)), "text/xml");

			AFD xDoc = new AFD();

			xDoc.a("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
			xDoc.U(response);

			//retrieve the CRM ticket from the authentication token to be used in further requests
			y = xDoc.t("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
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
			//strip url up to the root of the CRM server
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
			cie = versionInfo[1];
			
			RetrieveTicket(sUserId, sPassword, AWB.l(inSettings.Vf(AFi.r), inSettings.Vf(AFi.O)));
							
			//store important details in connection settings
			inSettings.Mu(AFi.Yf, y);
			inSettings.Mu(AFi.YJ, i);
			inSettings.Mu(AFi.Yc, cie);
			inSettings.Mu(AFi.Yr, L);
			inSettings.Mu(AFi.YE, this.F);

			inSettings.Nb();
		}
		#endregion

		//The request
		private static string TicketRequest = "\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n   <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n         <Request xsi:type=\"RetrieveCrmTicketRequest\">\n            <OrganizationName>{2}</OrganizationName>\n            <UserId>{0}</UserId>\n            <Password>{1}</Password>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
	}
}
