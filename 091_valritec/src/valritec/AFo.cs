/*
 * Finds an organization's id through a discovery request that carries the user and password. It
 * then retrieves that organization's properties and passes each one to input.Mu. fT sets input,
 * and DescribeOrganization calls H, which checks both credentials, takes the id from
 * GetOrganizationId and sends the retrieve through j. The A and h overrides match response paths.
 * p, called from h, reads the property's Name entry into propertyName. j, called from A, writes
 * the value under that name.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Two methods are named j: j(Amj, string) sends the retrieve, and j(string, string, string)
    /// handles a response path, which is the one the A override calls.
    /// </summary>
    internal class AFo : AeF, VV
    {
        // describe
        public string wD()
        {
            // The descriptor text is the same as AFn's, including the shared AeV.b output block.
            AUm at = new AUm();

            at.gE("<rsb:info  desc='Returns information about a specific entity and its columns in MSCRM.'>");

            at.gE(AeV.f); //standard input settings 
            at.gE("<input name='organizationname'       />");
            at.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            at.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            at.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            at.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            at.gE("");

            at.gE(AeV.b); //standard output settings

            at.gE("</rsb:info>");
            
            string result = at.ToString();
            return result;
        }

        // invoke
        public void fT(Amj item)
        {
            // input must be set before the retrieve, because the path handler j writes values
            // through it.
            input = item;

            this.F(item);
            this.DescribeOrganization(item);



            item.Nb();
        }
        protected internal void j(Amj item, string id)
        {

            // Unlike AFn, the table name comes from base.j with the fixed name "Organization". The
            // request text is this.k's result followed directly by the filled template.
            string tableName = base.j(base.p, "Organization"); 
            this.t(AeV.k(cgq, null, tableName, this.k(item.Vf(AFi.N)) + this.BuildRetrieveOrganizationBody(id)));
        }

        /// <summary>
        /// Any exception from H, including the missing-credential and no-match errors, is rethrown
        /// as a DescribeOrgException carrying the original message.
        /// </summary>
        private void DescribeOrganization(Amj item)
        {

            try
            {
                this.H(item);
            }
            catch (Exception er)
            {
                throw AWp.a("DescribeOrgException", "An error ocurred during response XML parsing: {0}", new object[] { Any.Qa(er) });
            }
        }

        protected internal void H(Amj item)
        {
            // Both credentials are required before any request is sent; the user is checked first,
            // so a call missing both reports only the user.
            string user = item.Vf(AFi.J);
            if (Any.Rx(user))
            {
                throw AWp.a("CoreException", "The user attribute is null or empty", new object[0]);
            }
            string password = item.Vf(AFi.E);
            if (Any.Rx(password))
            {
                throw AWp.a("CoreException", "The password attribute is null or empty", new object[0]);
            }

            // The id has to be obtained first, because j places it in the retrieve body.
            string en = this.GetOrganizationId(user, password);

            this.j(item, en);

        }

        private string BuildRetrieveOrganizationBody(string id)
        {
            string text = string.Format(RetrieveOrganizationTemplate, id);

            return text;
        }


        private string GetOrganizationId(string user , string password)
        {
            string en = "";

            // Here orgName is built from the cgq attributes AFi.r and AFi.O, rather than from
            // base.p and the item as in AFn.
            string orgName = AWB.l(cgq.GetAttr(AFi.r), cgq.GetAttr(AFi.O));

            string describeUrl = this.GetDiscoveryUrl(base.p);

            // User and password are XML-escaped before they go into the template.
            string urlService = AeV.k(cgq, null, describeUrl, string.Format(DiscoveryRequestTemplate,
                System.Security.SecurityElement.Escape(user), System.Security.SecurityElement.Escape(password)));

            // Names and ids are read at parallel paths; the first name accepted by AUB.m gives the
            // id at the same index, and orgName then takes the response's spelling.
            string orgNameAttr = "/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationName";
            string orgIdAttr = "/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationId";
           
            AFD bk = new AFD();
            bk.a(orgNameAttr);
            bk.a(orgIdAttr);
            bk.U(urlService); //Send the result so we can search for the organization.

            int count = bk.B(orgNameAttr);

            for (int i = 0; i < count; ++i)
            {
                string currName = bk.n(orgNameAttr, i);
                if (AUB.m(orgName, currName))
                {
                    orgName = currName;
                    en = bk.n(orgIdAttr, i);
                    break;
                }
            }

            // An empty en means no name matched, so the error reports the requested organization
            // name.
            if (Any.Rx(en))
            {
                throw AWp.a("CoreException", "Unable to obtain an id for the organization '{0}'", new object[] { orgName });
            }

            return en;
        }



        /// <summary>
        /// When Any.Rx holds for the AFi.Yf attribute, the AD service path is used; otherwise the
        /// SPLA one is used. Both are relative to serverUrl.
        /// </summary>
        private string GetDiscoveryUrl(string serverUrl)
        {
            string text = cgq.GetAttr(AFi.Yf);
            string result;
            if (Any.Rx(text))
            {
                result = this.GetAdDiscoveryUrl(serverUrl);
            }
            else
            {
                result = this.GetSplaDiscoveryUrl(serverUrl);
            }
            return result;
        }

        private string GetSplaDiscoveryUrl(string serverUrl)
        {
            string result;
            // A slash is added only when missing, so a URL with or without a trailing slash ends
            // up with exactly one before the service path.
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }
            result = serverUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";

            return result;
        }
        /// <summary>
        /// Same slash handling as GetSplaDiscoveryUrl, differing only in the path segment.
        /// </summary>
        private string GetAdDiscoveryUrl(string serverUrl)
        {
            string result;
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }
            result = serverUrl + "mscrmservices/2007/AD/CrmDiscoveryService.asmx";

            return result;
        }

        public override void A(string ns, string name, string qname, bool empty)
        {
            try
            {
                // The path handler j runs before base.A in the same try; if it throws, base.A is
                // skipped, and the message reaches cgm only when cgm is still empty.
                j((cgn.ToString()), this.cgp, cgo.ToString());
                base.A(ns, name, qname, empty);
            }
            catch (Exception ex)
            {
                if (Any.Rx(cgm))
                {
                    this.cgm = Any.ky("The XML could not be parsed: {0}", new string[]
					{
						Any.Qa(ex)
					});
                }
            }
        }

        public override void h(string ns, string name, string qname, bool empty)
        {
            try
            {
                // base.h runs before p here, the same order as AFR's h.
                base.h(ns, name, qname, empty);
                this.p((cgn.ToString()), this.cgp);
            }
            catch (Exception ex)
            {
                if (Any.Rx(this.cgm))
                {
                    this.cgm = Any.ky("The XML could not be parsed: {0}", new string[]
					{
						Any.Qa(ex)
					});
                }
            }
        }

        protected internal void j(string path, string name, string text)
        {

            string key = path.ToLower();
            // Values are written only at the property value path, under the name that p recorded;
            // text at any other path is ignored.
            if (key.Equals(PropertyValuePath))
            {
                input.Mu(this.propertyName, text);
            }
            
        }

        protected internal void p(string path, string name)
        {
            string key = path.ToLower();
            if (key.Equals(PropertyPath))
            {
                // propertyName is cleared first, so a property without a Name entry cannot reuse
                // the previous property's name. The comparison with "Name" is case-sensitive, and
                // if several entries match, the last one wins.
                this.propertyName = "";
                int c = this.E.c();
                if (c > 0)
                {
                    for (int i = 0; i < c; i++)
                    {
                        if (this.E.d(i).Equals("Name"))
                        {
                            this.propertyName = this.E.Y(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by p from h and read by j from A, so each value lands under the property reported
        /// before it.
        /// </summary>
        private string propertyName = "";
        private Amj input = null;

        /// <summary>
        /// Lowercase so that the lowercased incoming path can match it.
        /// </summary>
        private static string PropertyPath = "/envelope/body/executeresponse/response/businessentity/properties/property";
        private static string PropertyValuePath = PropertyPath + "/value";
        /// <summary>
        /// {0} and {1} receive the escaped user and password. This template is a full envelope with
        /// its own header, while RetrieveOrganizationTemplate starts at the Body and relies on
        /// this.k's text to open the Envelope.
        /// </summary>
        private static string DiscoveryRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:crm=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n   <soap:Header/>\n   <soap:Body>\n      <crm:Execute>\n         <crm:Request xsi:type=\"crm:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <crm:UserId>{0}</crm:UserId>\n            <crm:Password>{1}</crm:Password>\n         </crm:Request>\n      </crm:Execute>\n   </soap:Body>\n</soap:Envelope>";
        /// <summary>
        /// {0} is the organization id from GetOrganizationId. The AllColumns column set requests
        /// every property, and j passes each one to input.Mu.
        /// </summary>
        private static string RetrieveOrganizationTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"RetrieveRequest\" ReturnDynamicEntities=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <Target xsi:type=\"TargetRetrieveOrganization\">\n               <EntityId>{0}</EntityId>\n            </Target>\n            <ColumnSet xsi:type=\"q1:AllColumns\" xmlns:q1=\"http://schemas.microsoft.com/crm/2006/Query\"/>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
    }
}
