/*
 * Looks up an organization's id through a discovery request, then retrieves that organization's
 * record with all columns and passes each attribute key and value to input.Mu. fT sets input, and
 * DescribeOrganization calls x, which takes the id from GetOrganizationId and sends the retrieve
 * through Xb. The A and h overrides handle response paths. l, called from h, clears attributeName
 * at each key/value pair. XA, called from A, remembers a key and writes the following value under
 * it. fT ends with a single item.Nb call.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Exceptions inside the A and h overrides are caught rather than rethrown; cgm keeps only the
    /// first message.
    /// </summary>
    internal class AFn : AeT, VV
    {
        // describe
        public string wD()
        {
            // Unlike the fetch descriptor, the outputs come from the shared AeV.b block rather
            // than from a wildcard entry, and organizationname carries no description.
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
            // input must be set first, because XA writes every attribute value through it.
            input = item;

            this.F(item);
            this.DescribeOrganization(item);

            // Nb runs once, after DescribeOrganization returns, so all attribute values written to
            // item belong to one call.
            item.Nb();
        }

        /// <summary>
        /// Builds the retrieve body for entityName and id, then sends it the same way AFR sends a
        /// fetch. base.T chooses between the two helper calls, both given the "Retrieve" name and
        /// the table from AeT.k(base.p).
        /// </summary>
        protected internal void Xb(Amj item, string entityName, string id)
        {

            string tableName = AeT.k(base.p);
            string url = this.BuildRetrieveBody(entityName, id); 

            if (base.T)
            {
                this.t(AeT.G(cgq, tableName, AeT.m("Retrieve", false), url));                
            }
            else
            {
                this.t(AeV.k(cgq, null, tableName, this.v(item.Vf(AFi.N), "Retrieve", tableName, false) + url));
            }
        }

        private string BuildRetrieveBody(string entityName, string id)
        {
            // entityName and id go in unescaped; the template has no braces besides {0} and {1},
            // so String.Format fills only those two.
            string result = String.Format(RetrieveBody, entityName, id);

            return result;
        }

        /// <summary>
        /// Every exception from x, including the no-match error from GetOrganizationId, is rethrown
        /// as a DescribeOrgException carrying the original message text.
        /// </summary>
        private void DescribeOrganization(Amj item)
        {

            try
            {
                this.x(item);
            }
            catch (Exception er)
            {
                throw AWp.a("DescribeOrgException", "An error ocurred during response XML parsing: {0}", new object[] { Any.Qa(er) });
            }
        }

        protected internal void x(Amj item)
        {
            // The id lookup has to finish before Xb, because Xb puts the id into the request body.
            string id = this.GetOrganizationId(item);

            Xb(item, "organization", id);

        }

        private string GetOrganizationId(Amj item)
        {
            string en = "";

            // orgName comes from AWB.l applied to base.p and the AFi.O entry. It is only a search
            // key until a response name matches it.
            string orgName = AWB.l(base.p, item.Vf(AFi.O));

            string describeUrl = this.GetDiscoveryUrl(base.p);

            // DiscoveryRequestBody starts at the Body and closes the Envelope, so the text from
            // this.v placed before it must open the Envelope for the request to be well-formed.
            string urlService = AeV.k(cgq, null, describeUrl, this.v(item.Vf(AFi.N), "Execute", describeUrl, true) + DiscoveryRequestBody);

            // These paths keep their mixed case, unlike the lowercased keys that XA and l compare
            // against.
            string orgNameAttr = "/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/UniqueName";
            string orgIdAttr = "/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/OrganizationId";

            AFD ao = new AFD();
            ao.a(orgNameAttr);
            ao.a(orgIdAttr);
            ao.U(urlService); //Send the result so we can search for the organization.

            // Names and ids sit at parallel paths, and the first name accepted by AUB.m gives the
            // id at the same index. Example: names A, B, C where only B is accepted give i = 1, so
            // the second id is returned and orgName takes the response's spelling.
            int count = ao.B(orgNameAttr);
            for (int i = 0; i < count; ++i)
            {
                string currName = ao.n(orgNameAttr, i);
                if (AUB.m(orgName, currName))
                {
                    orgName = currName;
                    en = ao.n(orgIdAttr, i);
                    break;
                }
            }
            // When no name matches, en stays empty and the error reports the organization name as
            // requested.
            if (Any.Rx(en))
            {
                throw AWp.a("CoreException", "Unable to obtain an id for the organization '{0}'", new object[] { orgName });
            }

            return en;
        }

        /*
         * Gets the Url for the Discovery service based on the connector option locations 
         */
        private string GetDiscoveryUrl(string serverUrl)
        {
            // isLive is true only when the AFi.c attribute passes Any.Rx and starts with the fixed
            // login prefix. It affects only which of the fixed endpoints ResolveDiscoveryUrl
            // picks.
            string url = cgq.GetAttr(AFi.c);
            bool isLive = !Any.Rx(url) && url.StartsWith("https://login.live.com");

            string result = this.ResolveDiscoveryUrl(serverUrl, isLive);

            return result;
        }


        /// <summary>
        /// The lowercased server URL is used only for the host checks. A match on one of the three
        /// known domains yields a fixed endpoint, with isLive choosing between its two variants.
        /// </summary>
        private string ResolveDiscoveryUrl(string serverUrl, bool isLive)
        {
            string result;
            
            //US
            if (serverUrl.ToLower().IndexOf("crm.dynamics.com") != -1)
            {
                if (isLive)
                {
                    result = "https://dev.crm.dynamics.com/XRMServices/2011/Discovery.svc";
                }
                else
                {
                    result = "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";

                }
            }
            else if (serverUrl.ToLower().IndexOf("crm4.dynamics.com") != -1)
            {
                if (isLive)
                {
                    result = "https://dev.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
                }
                else
                {
                    result = "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";

                }
            }
            else if (serverUrl.ToLower().IndexOf("crm5.dynamics.com") != -1)
            {
                if (isLive)
                {
                    result = "https://dev.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
                }
                else
                {
                    result = "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";

                }
            }
            else
            {
                // For any other server, the service path is appended to serverUrl as given,
                // keeping its case and any trailing slash.
                result = serverUrl + "/XRMServices/2011/Discovery.svc";

            }

            return result;
        }

        /// <summary>
        /// XA runs before base.A in the same try, so if XA throws, base.A is skipped for this call.
        /// </summary>
        public override void A(string ns, string name, string qname, bool empty)
        {
            try
            {
                XA((cgn.ToString()), this.cgp, cgo.ToString());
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
                // l runs before base.h here, so attributeName is cleared at a pair path before the
                // base handling of that path.
                this.l(cgn.ToString(), this.cgp);
                base.h(ns, name, qname, empty);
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

        protected internal void XA(string path, string name, string text)
        {
            string key = path.ToLower();
            // Within a pair, the key has to be reported before its value. The value is written
            // under whatever attributeName holds at that moment, which is empty if l just cleared
            // it and no key followed.
            if (key.Equals(AttributeKeyPath))
            {
                this.attributeName = text;
            }
            else
            {
                if (key.Equals(AttributeValuePath))
                {
                    input.Mu(this.attributeName, text);
                }
            }
        }


        protected internal void l(string path, string name)
        {

            string key = path.ToLower();
            // Clearing at each pair stops a value from being written under the previous pair's key
            // when a pair has none.
            if (key.Equals(AttributePairPath))
            {
                this.attributeName = "";
            }
        }

        /// <summary>
        /// Shared by XA and l: set from a key, used for the value that follows, and cleared at the
        /// next pair.
        /// </summary>
        private string attributeName = "";
        private Amj input = null;

        /// <summary>
        /// Compared against lowercased paths, so these constants stay lowercase.
        /// </summary>
        private static string AttributePairPath = "/envelope/body/retrieveresponse/retrieveresult/attributes/keyvaluepairofstringanytype";
        private static string AttributeKeyPath = AttributePairPath + "/key";
        private static string AttributeValuePath = AttributePairPath + "/value";
        /// <summary>
        /// Has no placeholders, so the same text is sent on every call; only the prefix from this.v
        /// varies.
        /// </summary>
        private static string DiscoveryRequestBody = "\n  <soap:Body>\n      <dis:Execute xmlns:dis=\"http://schemas.microsoft.com/xrm/2011/Contracts/Discovery\">\n         <dis:request xsi:type=\"dis:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <dis:AccessType>Default</dis:AccessType>\n            <dis:Release>Current</dis:Release>\n         </dis:request>\n      </dis:Execute>\n   </soap:Body>\n</soap:Envelope>";
        /// <summary>
        /// {0} takes the entity name and {1} the id. AllColumns set to true requests every column,
        /// and XA turns each column into one output.
        /// </summary>
        private static string RetrieveBody = "\n   <soap:Body>\n     <Retrieve xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n         <entityName>{0}</entityName>\n         <id>{1}</id>\n         <columnSet xmlns:con=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n            <con:AllColumns>true</con:AllColumns>\n         </columnSet>\n      </Retrieve>\n   </soap:Body>\n</soap:Envelope>";
    }
}
