/*
 * Gets a CRM ticket from the 2007 SPLA discovery service by posting a SOAP RetrieveCrmTicket
 * request built from the escaped user, password and organization, then reading the CrmTicket
 * element of the reply into base.Q. Mq checks the URL, user and password settings and fails with a
 * CoreException when any is empty. It then stores the URL from HNo.L in K and the second timestamp
 * in G, requests the ticket, and writes Q, W, G, o and r back into settings before calling Fa.
 * RetrieveCrmTicket builds its address from K, so Mq must set K before calling it.
 */
using System.Security;

namespace dratenix {
    internal class HNQ : HNo, JC {
        private string GetDiscoveryServiceUrl(string baseUrl)
        {
            string serviceUrl;
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            serviceUrl = baseUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
            return serviceUrl;
        }

        private void RetrieveCrmTicket(string user, string password, string organization)
        {
            // SecurityElement.Escape turns characters such as < and & into XML entities, so
            // credentials cannot break the envelope; the template takes {0} as user, {1} as
            // password and {2} as organization.
            string response = HKC.v(cce, (HSW)null, this.GetDiscoveryServiceUrl(this.K), string.Format(CrmTicketRequestTemplate, SecurityElement.Escape(user), SecurityElement.Escape(password), SecurityElement.Escape(organization)), "text/xml");
            HSV reader = new HSV();
            // The same path is given to R before the response reaches x and to V afterwards, so
            // the three strings must stay identical.
            reader.R("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
            reader.x(response);
            base.Q = reader.V("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
        }

        public void Mq(HMb settings)
        {
            this.u(settings);
            string url = settings.NM(HSf.k);
            string user;
            string password;
            string[] timestamps;

            if (HWT.SK(url))
            {
                throw HNW.R("CoreException", "The URL attribute is null or empty.", new object[0]);
            }
            this.K = HNo.L(null, url);
            user = settings.NM(HSf.T);
            password = settings.NM(HSf.f);
            if (HWT.SK(user))
            {
                throw HNW.R("CoreException", "The user attribute is null or empty", new object[0]);
            }
            if (HWT.SK(password))
            {
                throw HNW.R("CoreException", "The password attribute is null or empty", new object[0]);
            }
            timestamps = HKC.x();
            // Only the second entry of the array from HKC.x is kept, so that array needs at least
            // two elements.
            G = timestamps[1];
            this.RetrieveCrmTicket(user, password, HNo.D(settings.NM(HSf.k), settings.NM(HSf.r)));
            settings.hO(HSf.Yx, base.Q);
            settings.hO(HSf.YT, this.W);
            settings.hO(HSf.YP, G);
            settings.hO(HSf.Yk, this.o);
            settings.hO(HSf.Yf, r);
            settings.Fa();
        }

        // Fields
        private static string CrmTicketRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n   <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n         <Request xsi:type=\"RetrieveCrmTicketRequest\">\n            <OrganizationName>{2}</OrganizationName>\n            <UserId>{0}</UserId>\n            <Password>{1}</Password>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
    }
}
