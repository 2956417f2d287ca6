/*
 * Reads the organization record through the newer XRM services and writes each of its attributes
 * into the execution context as one row. Run stores the context and calls ProcessRequest, which
 * wraps RetrieveOrganization. RetrieveOrganization first gets the organization id from
 * GetOrganizationId, which sends a RetrieveOrganizations request to a discovery endpoint derived
 * from cem and matches UniqueName values. It then issues a Retrieve of the "organization" entity
 * with all columns. While the reply is parsed, w and B feed OnElementStart and OnElementText,
 * which share m_currentKey to pair each attribute's key element with the value that follows.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace CrmConnector {
    class SecureRawOperation : EntityOperationBase, IConnectorOperation {
        /// <summary>
        /// Builds the rsb:info text for this operation. The output section comes from SoapHelper.i,
        /// and organizationname carries no description.
        /// </summary>
        public string GetDescriptor()
        {
            StringAccumulator buffer = new StringAccumulator();
            buffer.OC("<rsb:info  desc='Returns information about a specific entity and its columns in MSCRM.'>");
            buffer.OC(SoapHelper.A);
            buffer.OC("<input name='organizationname'"
                    + "       />");
            buffer.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            buffer.OC("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
            + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
            + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
            + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
            + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
            + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
            + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
            + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            buffer.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
            + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
            + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
            + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
            + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            buffer.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            buffer.OC("");
            buffer.OC(SoapHelper.i);
            buffer.OC("</rsb:info>");
            string returnString = buffer.ToString();
            return returnString;
        }

        /// <summary>
        /// The context is stored before any request so OnElementText can write attribute values. UN
        /// is called once after ProcessRequest and is skipped when it throws.
        /// </summary>
        public void Run(IExecutionContext p_dynamicscrmRequest)
        {
            m_dynamicscrmResponse = p_dynamicscrmRequest;
            S(p_dynamicscrmRequest);
            ProcessRequest(p_dynamicscrmRequest);
            p_dynamicscrmRequest.UN();
        }

        /// <summary>
        /// The body is the filled Retrieve template. When cen is true it is sent with the header
        /// from EntityOperationBase.q for Retrieve; otherwise SoapHelper.Y gets a header from R,
        /// built from the request's r attribute, followed by the body.
        /// </summary>
        protected internal void RetrieveEntity(IExecutionContext dynamicscrmRequest, string pEntityName, string pEntityId)
        {
            string entityName = EntityOperationBase.F(cem);
            string _Body = BuildRetrieveBody(pEntityName, pEntityId);

            bool useBindingHeader = cen;
            if (useBindingHeader)
            {
                p(EntityOperationBase.A(cel, entityName, EntityOperationBase.q("Retrieve", false), _Body));
            }
            else
            {
                p(SoapHelper.Y(cel, null, entityName, R(dynamicscrmRequest.yJ(AttributeName.r), "Retrieve", entityName, false) + _Body));
            }
        }

        /// <summary>
        /// {0} takes the entity name and {1} the id. The template needs no other braces.
        /// </summary>
        private string BuildRetrieveBody(string pEntityName, string pEntityId)
        {
            string output = String.Format(f_retrieveRequest, pEntityName, pEntityId);
            return output;
        }

        /// <summary>
        /// Any exception from the discovery or retrieve call is rethrown as DescribeOrgException
        /// with AttributeHelper.hB(ex) in the message.
        /// </summary>
        private void ProcessRequest(IExecutionContext dynamicscrmRequest)
        {
            try
            {
                RetrieveOrganization(dynamicscrmRequest);
            }
            catch (Exception ex)
            {
                string errorCode = "DescribeOrgException";
                string errorMessage = "An error ocurred during response XML parsing: {0}";
                object[] errorArgs = new object[1];
                errorArgs[0] = AttributeHelper.hB(ex);
                throw ErrorFactory.j(errorCode, errorMessage, errorArgs);
            }
        }

        /// <summary>
        /// The two calls run in order: discovery for the id, then a Retrieve of the "organization"
        /// entity with that id.
        /// </summary>
        protected internal void RetrieveOrganization(IExecutionContext dynamicscrmRequest)
        {
            string organizationId = GetOrganizationId(dynamicscrmRequest);
            RetrieveEntity(dynamicscrmRequest, "organization", organizationId);
        }

        /// <summary>
        /// The name searched for comes from ConnectorBase.GetOrganizationName using cem and the
        /// request's l attribute. The header is built by R for "Execute" against the discovery URL
        /// with true as its last argument, and the body is the fixed f_organizationsRequest.
        /// </summary>
        private string GetOrganizationId(IExecutionContext dynamicscrmRequest)
        {
            string param_strUniqueName = "";
            string UniqueName = ConnectorBase.GetOrganizationName(cem, dynamicscrmRequest.yJ(AttributeName.l));
            string discoveryUrl = GetDiscoveryUrl(cem);
            string _Body = SoapHelper.Y(cel, null, discoveryUrl, R(dynamicscrmRequest.yJ(AttributeName.r), "Execute", discoveryUrl, true) + f_organizationsRequest);

            // The string SoapHelper.Y returns is read as the discovery reply. Here names are read
            // from UniqueName, and these mixed-case paths are registered with F before D reads the
            // text.
            string out_name = "/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/UniqueName";
            string out_id = "/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/OrganizationId";
            XPathSecurityReader xmlparse = new XPathSecurityReader();
            xmlparse.F(out_name);
            xmlparse.F(out_id);
            xmlparse.D(_Body);
            int cnt = xmlparse.r(out_name);
            // Names and ids share the index i. The first UniqueName TextHelper.V accepts ends the
            // loop and supplies the id at the same position.
            for (int i = 0; i < cnt; i++)
            {
                string tmp_name = xmlparse.m(out_name, i);
                bool b1 = TextHelper.V(UniqueName, tmp_name);
                if (b1)
                {
                    UniqueName = tmp_name;
                    param_strUniqueName = xmlparse.m(out_id, i);
                    break;
                }
            }

            // The error reports the searched name, or the reply's spelling when a match came with
            // an empty id.
            bool b = AttributeHelper.dG(param_strUniqueName);
            if (b)
            {
                string errorCode = "CoreException";
                string errorMessage = "Unable to obtain an id for the organization '{0}'";
                object[] errorArgs = new object[1];
                errorArgs[0] = UniqueName;
                throw ErrorFactory.j(errorCode, errorMessage, errorArgs);
            }
            else
            {
                return param_strUniqueName;
            }
        }

        /// <summary>
        /// The flag passed on is true only when the x attribute of cel is not flagged by dG and
        /// starts with the live.com sign-in prefix. Because of the short-circuit, StartsWith is not
        /// reached when dG flags the attribute.
        /// </summary>
        private string GetDiscoveryUrl(string pEndpoint)
        {
            string get_metadata = cel.GetAttr(AttributeName.x);
            bool useVERSION8SOAPENDPOINT = (!AttributeHelper.dG(get_metadata) && get_metadata.StartsWith("https://login.live.com"));

            string _ret = ResolveDiscoveryUrl(pEndpoint, useVERSION8SOAPENDPOINT);

            return _ret;
        }
        /// <summary>
        /// The endpoint is lowercased for matching and the host names are tested in order: crm,
        /// then crm4, then crm5. For example, an endpoint containing crm4.dynamics.com maps to the
        /// crm4 discovery host, under the disco prefix when pBCDSEndpoint is false and the dev
        /// prefix when it is true.
        /// </summary>
        private string ResolveDiscoveryUrl(string pEndpoint, bool pBCDSEndpoint)
        {
            string _endpoint;//BEST ESTIMATE FOR DISCOVERY ENDPOINT BASED ON API ENDPOINT.

            if (pEndpoint.ToLower().IndexOf("crm.dynamics.com") != -1)
            {
                if (pBCDSEndpoint)
                {
                    _endpoint = "https://dev.crm.dynamics.com/XRMServices/2011/Discovery.svc";

                } else
                {
                    _endpoint = "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";

                }
            }
            else if (pEndpoint.ToLower().IndexOf("crm4.dynamics.com") != -1)
            {

                if (pBCDSEndpoint)
                {
                    _endpoint = "https://dev.crm4.dynamics.com/XRMServices/2011/Discovery.svc";

                } else {
                    _endpoint = "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";

                }
            }
            else if (pEndpoint.ToLower().IndexOf("crm5.dynamics.com") != -1)
            {

                if (pBCDSEndpoint)
                {
                    _endpoint = "https://dev.crm5.dynamics.com/XRMServices/2011/Discovery.svc";

                } else {
                    _endpoint = "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";

                }
            } else {
                // Any other endpoint gets the discovery path appended as is, without adding or
                // removing a slash.
                _endpoint = pEndpoint + "/XRMServices/2011/Discovery.svc";

            }

            return _endpoint;
        }

        /// <summary>
        /// Key of the attribute pair being parsed. OnElementStart resets it and OnElementText sets
        /// it from the key element.
        /// </summary>
        private string m_currentKey = "";

        /// <summary>
        /// Text callback. OnElementText runs before base.B. Exceptions are swallowed so parsing
        /// continues, and J is assigned only when dG holds for it, so an earlier message stays.
        /// </summary>
        public override void B(string pEntity, string pID, string pColumns, bool pEnd)
        {
            try
            {
                OnElementText(cej.ToString(), H, O.ToString());
                base.B(pEntity, pID, pColumns, pEnd);
            }
            catch (Exception ex)
            {
                if (AttributeHelper.dG(J))
                {
                    J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[] { AttributeHelper.hB(ex) });
                }
            }
        }
        /// <summary>
        /// Start callback. Here OnElementStart runs before base.w, so the key is cleared as each
        /// pair begins. Failures are handled as in B.
        /// </summary>
        public override void w(string pEntity, string pID, string pColumns, bool pEnd)
        {

            try
            {
                OnElementStart(cej.ToString(), H);
                base.w(pEntity, pID, pColumns, pEnd);
            }
            catch (Exception ex)
            {
                if (AttributeHelper.dG(J))
                {
                    J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[] { AttributeHelper.hB(ex) });
                }
            }
        }
        /// <summary>
        /// Within one pair, the key text must arrive before the value text. A value with no key
        /// before it is written under an empty name.
        /// </summary>
        protected internal void OnElementText(string pElement, string pName, string pText)
        {
            string tmpElement = pElement.ToLower();
            if (tmpElement.Equals(m_keyPath))
            {
                m_currentKey = pText;
            }
            else if (tmpElement.Equals(m_valuePath))
            {
                m_dynamicscrmResponse.vf(m_currentKey, pText);
            }
        }
        /// <summary>
        /// Lowercase so they equal the ToLower of the element path. The key and value paths are
        /// built from this one.
        /// </summary>
        private static string m_attributePath = "/envelope/body/retrieveresponse/retrieveresult/attributes/keyvaluepairofstringanytype";
        private static string m_keyPath = m_attributePath + "/key";
        private static string m_valuePath = m_attributePath + "/value";
        /// <summary>
        /// Ends with the closing Envelope tag, so it must follow the envelope start built in
        /// RetrieveEntity. All columns are requested.
        /// </summary>
        private static string f_retrieveRequest = "\n   <soap:Body>\n     <Retrieve xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n         <entityName>{0}</entityName>\n         <id>{1}</id>\n         <columnSet xmlns:con=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n            <con:AllColumns>true</con:AllColumns>\n         </columnSet>\n      </Retrieve>\n   </soap:Body>\n</soap:Envelope>";

        /// <summary>
        /// Has no placeholders and is appended unchanged after the header from R. It asks for
        /// Default access and the Current release.
        /// </summary>
        private static string f_organizationsRequest = "\n  <soap:Body>\n      <dis:Execute xmlns:dis=\"http://schemas.microsoft.com/xrm/2011/Contracts/Discovery\">\n         <dis:request xsi:type=\"dis:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <dis:AccessType>Default</dis:AccessType>\n            <dis:Release>Current</dis:Release>\n         </dis:request>\n      </dis:Execute>\n   </soap:Body>\n</soap:Envelope>";

        /// <summary>
        /// Clearing the key at each pair start keeps a value from being stored under the previous
        /// pair's key.
        /// </summary>
        protected internal void OnElementStart(string pElement, string pName)
        {
            string tmpElement = pElement.ToLower();
            if (tmpElement.Equals(m_attributePath))
            {
                m_currentKey = "";
            }
        }

        /// <summary>
        /// The context given to Run, which OnElementText writes attribute values into.
        /// </summary>
        private IExecutionContext m_dynamicscrmResponse = null;
    }
}
