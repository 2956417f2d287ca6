/*
 * Gets a CRM ticket from a SOAP discovery service with a user, a password and an organization,
 * then stores the results on the connection. Qh checks its inputs, sets f and l, and calls
 * RetrieveCrmTicket with an organization derived by Bxn.k. The ticket is read into cld, which the
 * mu calls then copy onto the connection.
 */
using System;

using ralriRen;
	
namespace ralriRen {
  internal class Bng : Bxn, wT {
    /// <summary>
    /// {0} is the user, {1} the password and {2} the organization, all XML-escaped before
    /// formatting.
    /// </summary>
    private static string ticketRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n   <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n         <Request xsi:type=\"RetrieveCrmTicketRequest\">\n            <OrganizationName>{2}</OrganizationName>\n            <UserId>{0}</UserId>\n            <Password>{1}</Password>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
    private string GetDiscoveryServiceUrl(string baseUrl) {
      string result;
      if (!baseUrl.EndsWith("/")) {
        baseUrl = baseUrl + "/";
      }
      result = baseUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
      return result;
    }
    private void RetrieveCrmTicket(string user, string password, string organization) {
      // The text/xml content type matches the SOAP 1.1 envelope namespace in the template.
      string response = BPd.T(I, null, GetDiscoveryServiceUrl(f), string.Format(ticketRequestTemplate, System.Security.SecurityElement.Escape(user), System.Security.SecurityElement.Escape(password), System.Security.SecurityElement.Escape(organization)), "text/xml");
      BxB reader = new BxB();
      // The path is registered before d parses the response, and M then reads it back by the same
      // path.
      reader.g("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
      reader.d(response);
      cld = reader.M("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
    }
    public void Qh(BuM connection) {
      x(connection);
      string url = connection.bQ(InputNames.m);
      if (BYn.kj(url)) {
        throw Bni.i("CoreException", "The URL attribute is null or empty.");
      }
      f = Bxn.U(null, url);
      string user = connection.bQ(InputNames.A);
      string password = connection.bQ(InputNames.N);
      if (BYn.kj(user)) {
        throw Bni.i("CoreException", "The user attribute is null or empty");
      }
      if (BYn.kj(password)) {
        throw Bni.i("CoreException", "The password attribute is null or empty");
      }
      string[] timestamps = BPd.o();
      l = timestamps[1];
      RetrieveCrmTicket(user, password, Bxn.k(connection.bQ(InputNames.m), connection.bQ(InputNames.h)));
      connection.mu(InputNames.WB, cld);
      connection.mu(InputNames.WA, G);
      connection.mu(InputNames.Wr, l);
      connection.mu(InputNames.Wm, a);
      connection.mu(InputNames.WN, this.H);
      connection.YG();
    }
  }
}
