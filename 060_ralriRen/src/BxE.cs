/*
 * Looks up one organization's record over the older discovery and organization SOAP services. Qh
 * stores the item, then DescribeOrganization calls U, which checks the user and password inputs,
 * asks the discovery service for the organizations visible to those credentials, picks the id
 * whose name matches, and sends a retrieve for that id through L. The response is walked through
 * the overridden p and D handlers, where e takes a property's Name attribute into
 * organization_name and T writes the matching value text to actionItem under that name. Exceptions
 * inside those handlers end up as a message in cjd rather than being thrown.
 */
using System;
using System.Security;

namespace ralriRen {
    using evdefen.util;

    using dai150I;


    internal class BxE : BPl, wT {

        /**
   * @exclude
   */
        public string NV() {
            // Builds the descriptor text in fixed order: the opening info element, the shared
            // BPd.ciy block, the inputs, then BPd.k and the closing tag.
            BEA b = new BEA();
            b.tD("<rsb:info  desc='Returns information about a specific entity and its columns in MSCRM.'>");
            b.tD(BPd.ciy);
            b.tD("<input name='organizationname'       />");
            b.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            b.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            b.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            b.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            b.tD("");
            b.tD(BPd.k);
            b.tD("</rsb:info>");
            return b.ToString();
        }


        /// <summary>
        /// Holds the Name attribute of the property most recently seen by e; T uses it as the
        /// output key, and e resets it each time a property element is seen.
        /// </summary>
        private String organization_name = "";
        /// <summary>
        /// The path constants are all lower case because T and e lower-case the incoming path
        /// before an exact comparison, which makes the match case-insensitive.
        /// </summary>
        private static String detailsXPath = "/envelope/body/executeresponse/response/businessentity/properties/property";
        private static String detailsValueXPath = detailsXPath + "/value";
        /// <summary>
        /// Assigned by Qh before any request runs, since T writes through it while the response is
        /// handled.
        /// </summary>
        private BuM actionItem = null;


        /// <summary>
        /// Order matters: actionItem must be assigned before DescribeOrganization, and j.YG runs
        /// only after the whole lookup returns without throwing.
        /// </summary>
        public void Qh(BuM j) {
            actionItem = j;
            x(j);
            DescribeOrganization(j);
            j.YG();
        }

        /// <summary>
        /// Holds only the soap:Body part and the closing envelope tag, so L places the string from
        /// v in front of it; {0} is the organization id and AllColumns asks for every column.
        /// </summary>
        private static String discOrgsBodyTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"RetrieveRequest\" ReturnDynamicEntities=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <Target xsi:type=\"TargetRetrieveOrganization\">\n               <EntityId>{0}</EntityId>\n            </Target>\n            <ColumnSet xsi:type=\"q1:AllColumns\" xmlns:q1=\"http://schemas.microsoft.com/crm/2006/Query\"/>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";

        /// <summary>
        /// A complete envelope for the discovery call; {0} and {1} receive the user and password,
        /// which GetOrganizationId XML-escapes first.
        /// </summary>
        private static String discOrgsBodyAuthTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:crm=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n   <soap:Header/>\n   <soap:Body>\n      <crm:Execute>\n         <crm:Request xsi:type=\"crm:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <crm:UserId>{0}</crm:UserId>\n            <crm:Password>{1}</crm:Password>\n         </crm:Request>\n      </crm:Execute>\n   </soap:Body>\n</soap:Envelope>";

        private static String discRetrByIdBodyTemplate = "\n<soap:Body>\n      <web:Retrieve>\n         <web:entityName>{0}</web:entityName>\n         <web:id>{1}</web:id>\n         <web:columnSet xsi:type=\"ns2:AllColumns\" xmlns:ns2=\"http://schemas.microsoft.com/crm/2006/Query\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"/>\n      </web:Retrieve>\n   </soap:Body>\n</soap:Envelope>";




        /// <summary>
        /// The entityName argument here is the organization id from GetOrganizationId, not an
        /// entity type, and it lands in EntityId of discOrgsBodyTemplate; the endpoint comes from q
        /// with base.f and the Organization service name.
        /// </summary>
        protected internal void L(BuM i, String entityName) {
            string uri = q(base.f, "Organization");
            this.J(BPd.U(((BPd)this).I, null, uri, v(i.bQ(InputNames.Q)) + BuildRetrieveOrganizationBody(entityName)));

        }

        /// <summary>
        /// Every exception from U, including its own CoreException for missing credentials, is
        /// rethrown as a DescribeOrgException whose text says XML parsing failed.
        /// </summary>
        private void DescribeOrganization(BuM i) {
            try {
                U(i);
            } catch (Exception e) {
                throw Bni.i("DescribeOrgException", "An error ocurred during response XML parsing: {0}", BYn.On(e));
            }
        }

        protected internal void U(BuM i) {

            // obtain user name
            String su = i.bQ(InputNames.A);
            if (BYn.kj(su)) {
                throw Bni.i("CoreException", "The user attribute is null or empty");
            }

            // obtain password
            String pass = i.bQ(InputNames.N);
            if (BYn.kj(pass)) {
                throw Bni.i("CoreException", "The password attribute is null or empty");
            }

            // Both credentials are checked before any network call, so a missing password never
            // reaches the discovery service.
            String org_id = GetOrganizationId(su, pass);
            L(i, org_id);
        }


        private String BuildRetrieveOrganizationBody(string entityName) {
            string body = string.Format(discOrgsBodyTemplate, entityName);
            return body;
        }


        private String GetOrganizationId(string su, string pass) {
            String org_id = "";
            string orgName = Bxn.k(((BPd)this).I.tY(InputNames.m), ((BPd)this).I.tY(InputNames.h));

            // SecurityElement.Escape turns characters such as < and & into entities, so a password
            // containing them cannot break the envelope.
            String resp = BPd.U(((BPd)this).I, null, GetDiscoveryServiceUrl(base.f), string.Format(discOrgsBodyAuthTemplate, SecurityElement.Escape(su), SecurityElement.Escape(pass)));


            string nameP = "/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationName";
            string idP = "/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationId";


            // Both paths are handed to the parser before the response string; the loop then reads
            // names and ids by the same index, which assumes the two lists line up one-to-one.
            BxB parser = new BxB();
            parser.g(nameP);
            parser.g(idP);
            parser.d(resp);



            // First match wins. Example: names Sales and Ops, with BEM.e true only for Ops, stops
            // at index 1 and takes the id at index 1; with no match org_id stays as initialised
            // and the CoreException below names the sought organization.
            int count = parser.f(nameP);
            for (int index = 0; index < count; index++) {
                string org_n = parser.L(nameP, index);
                if (BEM.e(orgName, org_n)) {
                    orgName = org_n;
                    org_id = parser.L(idP, index);
                    break;
                }
            }
            if (BYn.kj(org_id)) {
                throw Bni.i("CoreException", "Unable to obtain an id for the organization '{0}'", orgName);
            }
            return org_id;

        }


        /// <summary>
        /// The SPLA path is used whenever the setting read through tY for InputNames.WB passes the
        /// check, otherwise the AD path. Example: a base of host/crm becomes
        /// host/crm/mscrmservices/2007/AD/CrmDiscoveryService.asmx.
        /// </summary>
        private String GetDiscoveryServiceUrl(String baseUrl) {
            String spla = ((BPd)this).I.tY(InputNames.WB);
            String serviceUrl;
            if (!BYn.kj(spla)) {
                serviceUrl = this.GetSplaDiscoveryUrl(baseUrl);
            }
            else {
                serviceUrl = this.GetAdDiscoveryUrl(baseUrl);
            }
            return serviceUrl;
        }

        private String GetSplaDiscoveryUrl(String baseUrl) {
            string serviceUrl;
            // A slash is added only when missing, so bases with and without a trailing slash give
            // the same URL.
            if (!baseUrl.EndsWith("/")) {
                baseUrl += "/";
            }

            serviceUrl = baseUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";

            return serviceUrl;
        }

        private String GetAdDiscoveryUrl(String baseUrl) {
            string serviceUrl;
            if (!baseUrl.EndsWith("/")) {
                baseUrl += "/";
            }

            serviceUrl = baseUrl + "mscrmservices/2007/AD/CrmDiscoveryService.asmx";
            return serviceUrl;
        }





        /// <summary>
        /// T sees the text before base.p does; any exception from either is swallowed, and a
        /// message is written to cjd only while BYn.kj(cjd) holds, so an earlier message is kept.
        /// </summary>
        public override void p(string uri, string sUA, string specificData, bool link) {
            try {
                T(h.ToString(), cjg, cjf.ToString());
                base.p(uri, sUA, specificData, link);
            }
            catch (Exception e) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(e));
                }
            }
        }



        /// <summary>
        /// Here the base handler runs first and e after it; failures are recorded the same way as
        /// in p.
        /// </summary>
        public override void D(string uri, string sUA, string specificData, bool link) {
            try {
                base.D(uri, sUA, specificData, link);
                e(h.ToString(), cjg);
            }
            catch (Exception e) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(e));
                }
            }
        }




        /// <summary>
        /// Writes only for the value under a property; the key is whatever e last stored, so a
        /// value seen before any Name attribute is written under the reset key.
        /// </summary>
        protected internal void T(string s5, string opStrRef, string text) {
            string opName = s5.ToLower();
            if (opName.Equals(detailsValueXPath)) {
                actionItem.mu(organization_name, text);
            }
        }

        /// <summary>
        /// On each property element the name is reset and all attributes are scanned; the
        /// comparison with Name is case-sensitive and, when several match, the last one wins.
        /// </summary>
        protected internal void e(string s5, string opStrRef) {
            string opName = s5.ToLower();
            if (opName.Equals(detailsXPath)) {
                organization_name = "";

                int len = cje.L();
                if (len > 0) {
                    for (int i = 0; i < len; i++) {
                        if (cje.g(i).Equals("Name")) {
                            organization_name = cje.H(i);
                        }
                    }
                }
            }
        }
    }
}
