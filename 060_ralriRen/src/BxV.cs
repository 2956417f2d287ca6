/*
 * Fetches one organization record over the 2011 discovery and organization services and writes
 * every returned attribute to the item. Qh stores the item and calls DescribeOrganization, which
 * goes to d: GetOrganizationId sends a RetrieveOrganizations request to a discovery URL derived
 * from the organization URL and matches the unique name, then k sends a Retrieve for the
 * organization entity with that id and all columns. While the response is walked, s clears the key
 * at each key/value pair and v records the key text, then writes the value text under it.
 * Exceptions in the handlers land in cjd instead of being thrown.
 */
using System;

namespace ralriRen {
    using evdefen.util;

    using dai150I;


    internal class BxV : BPk , wT {

        /**
   * @exclude
   */
        public string NV() {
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
        /// Holds the key text of the attribute pair being read; set by v and cleared by s.
        /// </summary>
        private string organization_name = "";
        private static string detailsXPath = "/envelope/body/executeresponse/response/businessentity/properties/property";
        private static string detailsValueXPath = detailsXPath + "/value";

        /// <summary>
        /// Lower case because v and s lower-case the incoming path and compare exactly.
        /// </summary>
        private static string retrieveValuesXPath = "/envelope/body/retrieveresponse/retrieveresult/attributes/keyvaluepairofstringanytype";
        private static string retrieveValueKeysXPath = retrieveValuesXPath + "/key";
        private static string retrieveAttValuesXPath = retrieveValuesXPath + "/value";
        private BuM actionItem = null;


        /// <summary>
        /// actionItem is set first because v writes through it while the response is handled; j.YG
        /// follows only after the lookup completes.
        /// </summary>
        public void Qh(BuM j) {
            actionItem = j;
            x(j);
            DescribeOrganization(j);
            j.YG();
        }



        /// <summary>
        /// Starts at soap:Body and closes the envelope, so GetOrganizationId puts the string from w
        /// in front; it has no placeholders.
        /// </summary>
        private static string discOrgsBodyTemplate = "\n  <soap:Body>\n      <dis:Execute xmlns:dis=\"http://schemas.microsoft.com/xrm/2011/Contracts/Discovery\">\n         <dis:request xsi:type=\"dis:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <dis:AccessType>Default</dis:AccessType>\n            <dis:Release>Current</dis:Release>\n         </dis:request>\n      </dis:Execute>\n   </soap:Body>\n</soap:Envelope>";


        /// <summary>
        /// {0} gets the entity name and {1} the id; AllColumns true returns every attribute.
        /// </summary>
        private static string discRetrByIdBodyTemplate = "\n   <soap:Body>\n     <Retrieve xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n         <entityName>{0}</entityName>\n         <id>{1}</id>\n         <columnSet xmlns:con=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n            <con:AllColumns>true</con:AllColumns>\n         </columnSet>\n      </Retrieve>\n   </soap:Body>\n</soap:Envelope>";



        /// <summary>
        /// Two request forms chosen by R, both posting the Retrieve body to the endpoint from
        /// BPk.k; in d the entity is always organization.
        /// </summary>
        protected internal void k(BuM i, string entityName, string entKeys) {
            String uri = BPk.k(((BPd)this).f);
            String reqXml = BuildRetrieveBody(entityName, entKeys);
            if (((BPd)this).R) {
                this.J(BPk.x(((BPd)this).I, uri, BPk.U("Retrieve", false), reqXml));
            }
            else {
                this.J(BPd.U(((BPd)this).I, null, uri, w(i.bQ(InputNames.Q), "Retrieve", uri, false) + reqXml));
            }
        }


         private String BuildRetrieveBody(String entityName, string entKeys) {
             string body = string.Format(discRetrByIdBodyTemplate, entityName, entKeys);
             return body;
         }


        /// <summary>
        /// Any exception from d, including the CoreException for an unmatched name, is rewrapped as
        /// DescribeOrgException.
        /// </summary>
        private void DescribeOrganization(BuM i) {
            try {
                d(i);
            } catch (Exception e) {
                throw Bni.i("DescribeOrgException", "An error ocurred during response XML parsing: {0}", BYn.On(e));
            }
        }

        protected internal void d(BuM i) {
            string org_id = GetOrganizationId(i);
            k(i, "organization", org_id);
        }

        private string GetOrganizationId(BuM i) {


            string orgId = "";

            // The wanted name comes from Bxn.k with the organization URL and an item input, and is
            // matched against UniqueName with BEM.e.
            string orgName = Bxn.k(((BPd)this).f, i.bQ(InputNames.h));
            string uri = this.GetDiscoveryUrl(((BPd)this).f);




            string resp = BPd.U(((BPd)this).I, null, uri, w(i.bQ(InputNames.Q), "Execute", uri, true) + discOrgsBodyTemplate);



            // Names and ids are read by the same index, so the two lists must line up. Example:
            // unique names a and b with b wanted returns the id at index 1; no hit throws a
            // CoreException naming the sought organization.
            string nameP = "/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/UniqueName";
            string idP = "/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/OrganizationId";


            BxB _parser = new BxB();
            _parser.g(nameP);
            _parser.g(idP);
            _parser.d(resp);



            int count = _parser.f(nameP);
            for (int index = 0; index < count; index++) {
                string org_n = _parser.L(nameP, index);
                if (BEM.e(orgName, org_n)) {
                    orgName = org_n;
                    orgId = _parser.L(idP, index);
                    break;
                }
            }
            if (BYn.kj(orgId)) {
                throw Bni.i("CoreException", "Unable to obtain an id for the organization '{0}'", orgName);
            }
            return orgId;
        }



        private string GetDiscoveryUrl(string orgURL) {
            string authUrl = ((BPd)this).I.tY(InputNames.r);
            // The dev discovery hosts are picked only when the auth URL input passes the check and
            // starts with the login prefix tested here.
            bool useDev = !BYn.kj(authUrl) && authUrl.StartsWith("https://login.live.com");
            string discoveryUrl = ResolveDiscoveryUrl(orgURL, useDev);

            return discoveryUrl;
        }


        /// <summary>
        /// Checks run in order on the lower-cased URL: each of the three hosted regions gets its
        /// disco or dev endpoint, and any other URL gets /XRMServices/2011/Discovery.svc appended
        /// as given.
        /// </summary>
        private string ResolveDiscoveryUrl(string orgURL, bool useDev) {
            string discoveryUrl;
            if (orgURL.ToLower().IndexOf("crm.dynamics.com") != -1) {
                if (useDev) {
                    discoveryUrl = "https://dev.crm.dynamics.com/XRMServices/2011/Discovery.svc";
                }
                else {
                    discoveryUrl = "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";
                }
            }
            else if (orgURL.ToLower().IndexOf("crm4.dynamics.com") != -1) {
                if (useDev) {
                    discoveryUrl = "https://dev.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
                }
                else {
                    discoveryUrl = "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
                }
            }
            else if (orgURL.ToLower().IndexOf("crm5.dynamics.com") != -1) {
                if (useDev) {
                    discoveryUrl = "https://dev.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
                }
                else {
                    discoveryUrl = "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
                }
            }
            else {
                discoveryUrl = orgURL + "/XRMServices/2011/Discovery.svc";
            }


            return discoveryUrl;
        }



        public override void p(string uri, string sUA, string specificData, bool link) {
            try {
                // v sees the text before base.p; exceptions are not rethrown, and a message goes
                // to cjd only while BYn.kj(cjd) holds.
                v(h.ToString(), cjg, cjf.ToString());
                base.p(uri, sUA, specificData, link);
            }
            catch (Exception e) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(e));
                }
            }
        }



        public override void D(string uri, string sUA, string specificData, bool link) {
            try {
                // s runs before base.D here, unlike BxE where the local handler runs after the
                // base one.
                s(h.ToString(), cjg);
                base.D(uri, sUA, specificData, link);
            }
            catch (Exception e) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(e));
                }
            }
        }

        /// <summary>
        /// Relies on the key element coming before the value within a pair. Example: key name
        /// followed by value X writes X under name.
        /// </summary>
        protected internal void v(string opNS, string opStrRef, string text) {
            string opName = opNS.ToLower();
            if (opName.Equals(retrieveValueKeysXPath)) {
                organization_name = text;
            }
            else if (opName.Equals(retrieveAttValuesXPath)) {
                actionItem.mu(organization_name, text);
            }
        }

        /// <summary>
        /// Clearing at each pair element keeps a value from landing under the previous pair's key
        /// when a pair carries no key.
        /// </summary>
        protected internal void s(string opNS, string opStrRef) {
            string opName = opNS.ToLower();
            if (opName.Equals(retrieveValuesXPath)) {
                organization_name = "";
            }

        }
    }
}
