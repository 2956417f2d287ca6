/*
 * Reads the organization record in two SOAP calls and writes its properties into the execution
 * context as one row. Run stores the context and calls ProcessRequest, which wraps
 * DescribeOrganization. DescribeOrganization requires user and password and passes them to
 * GetOrganizationId. That method posts a RetrieveOrganizations envelope to a discovery URL and
 * returns the id paired with the first OrganizationName accepted by TextHelper.V.
 * RetrieveOrganization then sends a RetrieveRequest for that id through p, and while the reply is
 * parsed, w and B feed OnElementStart and OnElementText. These pair each property's Name entry
 * with its value text. Run calls UN once at the end.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace CrmConnector
{
    class RawOperation : OperationBase, IConnectorOperation
    {
        /// <summary>
        /// Builds the rsb:info text for this operation. The organizationname input carries no
        /// description, and the output section is taken from SoapHelper.i.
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
        /// m_dynamicscrmResponse is set before any request so OnElementText can write values during
        /// parsing. UN is called once, after ProcessRequest returns, and is skipped when it throws.
        /// </summary>
        public void Run(IExecutionContext p_dynamicscrmRequest)
        {
            m_dynamicscrmResponse = p_dynamicscrmRequest;
            S(p_dynamicscrmRequest);
            ProcessRequest(p_dynamicscrmRequest);
            p_dynamicscrmRequest.UN();
        }
        /// <summary>
        /// The header comes from q, built from the request's r attribute, and the body from
        /// BuildRetrieveBody. entityName is obtained from W with cem and "Organization".
        /// </summary>
        protected internal void RetrieveOrganization(IExecutionContext dynamicscrmRequest, string pColumnList)
        {
            string entityName = W(cem, "Organization");
            p(SoapHelper.Y(cel, null, entityName, q(dynamicscrmRequest.yJ(AttributeName.r)) + BuildRetrieveBody(pColumnList)));
        }

        /// <summary>
        /// Every exception from DescribeOrganization is rethrown as DescribeOrgException with
        /// AttributeHelper.hB(ex) in the message. This includes the CoreExceptions for missing
        /// credentials and for an organization that is not found.
        /// </summary>
        private void ProcessRequest(IExecutionContext dynamicscrmRequest)
        {
            try
            {
                DescribeOrganization(dynamicscrmRequest);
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
        /// Both credentials are checked before the discovery call is made. The id GetOrganizationId
        /// returns is the value RetrieveOrganization receives as pColumnList.
        /// </summary>
        protected internal void DescribeOrganization(IExecutionContext dynamicscrmRequest)
        {

            string param_strUser = dynamicscrmRequest.yJ(AttributeName.U);
            bool b = AttributeHelper.dG(param_strUser);
            if (b)
            {
                throw ErrorFactory.j("CoreException", "The user attribute is null or empty", new object[0]);
            }

            string param_strPassword = dynamicscrmRequest.yJ(AttributeName.n);
            b = AttributeHelper.dG(param_strPassword);
            if (b)
            {
                throw ErrorFactory.j("CoreException", "The password attribute is null or empty", new object[0]);
            }

            string pColumnList = GetOrganizationId(param_strUser, param_strPassword);
            RetrieveOrganization(dynamicscrmRequest, pColumnList);
        }

        /// <summary>
        /// Fills the only placeholder of m_organizationRequest, {0}, with the value passed as
        /// pColumnList, which is the organization id.
        /// </summary>
        private string BuildRetrieveBody(string pColumnList)
        {
            string output = string.Format(m_organizationRequest, pColumnList);
            return output;

        }

        /// <summary>
        /// The name searched for comes from ConnectorBase.GetOrganizationName, using the b and l
        /// attributes of cel. It is compared against every OrganizationName in the discovery reply
        /// until one matches.
        /// </summary>
        private string GetOrganizationId(string pUser, string pPassword)
        {
            string param_strUniqueName = "";
            string UniqueName = ConnectorBase.GetOrganizationName(cel.GetAttr(AttributeName.b), cel.GetAttr(AttributeName.l));

            // The user name and password are XML-escaped before they go into the envelope
            // through String.Format.
            string _Body = SoapHelper.Y(cel, null, GetDiscoveryUrl(cem), String.Format(m_organizationsRequest,
                SecurityElement.Escape(pUser), SecurityElement.Escape(pPassword)));

            // The string SoapHelper.Y returns is read as the discovery reply. These paths keep
            // their mixed case, unlike the lowercased callback paths, and both are registered with
            // F before D reads the text.
            string out_name = "/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationName";
            string out_id = "/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationId";
            XPathSecurityReader xmlparse = new XPathSecurityReader();
            xmlparse.F(out_name);
            xmlparse.F(out_id);
            xmlparse.D(_Body);
            // Names and ids are read at the same index i, so the id paired with a name is the one
            // at the same position. The first name TextHelper.V accepts ends the loop and replaces
            // UniqueName with the reply's spelling.
            int cnt = xmlparse.r(out_name);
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

            // Without a match the error names the organization as it was searched for. After a
            // match with an empty id, it names the reply's spelling.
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
        /// The qj attribute of cel chooses the discovery path: the SPLA service when dG does not
        /// flag it, the AD service otherwise.
        /// </summary>
        private string GetDiscoveryUrl(string pEndpoint)
        {

            string get_metadata = this.cel.GetAttr(AttributeName.qj);

            string _getAttr;
            bool b1 = AttributeHelper.dG(get_metadata);
            if (!b1)
            {
                _getAttr = GetSplaDiscoveryUrl(pEndpoint);

            } else
            {
                _getAttr = GetAdDiscoveryUrl(pEndpoint);
            }

            return _getAttr;

        }

        /// <summary>
        /// A missing trailing slash is added first, so both "x" and "x/" give
        /// "x/mscrmservices/2007/SPLA/CrmDiscoveryService.asmx".
        /// </summary>
        private string GetSplaDiscoveryUrl(string pEndpoint)
        {
            if (!pEndpoint.EndsWith("/"))
            {
                pEndpoint += "/";
            }
            string output = pEndpoint + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
            return output;
        }

        /// <summary>
        /// Same slash handling as the SPLA form, with AD in the path.
        /// </summary>
        private string GetAdDiscoveryUrl(string pEndpoint)
        {
            if (!pEndpoint.EndsWith("/"))
            {
                pEndpoint += "/";
            }
            string output = pEndpoint + "mscrmservices/2007/AD/CrmDiscoveryService.asmx";
            return output;
        }

        /// <summary>
        /// Complete discovery envelope. {0} receives the escaped user and {1} the escaped password,
        /// and the result is handed whole to SoapHelper.Y together with the discovery URL.
        /// </summary>
        private static string m_organizationsRequest = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:crm=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n   <soap:Header/>\n   <soap:Body>\n      <crm:Execute>\n         <crm:Request xsi:type=\"crm:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <crm:UserId>{0}</crm:UserId>\n            <crm:Password>{1}</crm:Password>\n         </crm:Request>\n      </crm:Execute>\n   </soap:Body>\n</soap:Envelope>";

        /// <summary>
        /// Starts at soap:Body but ends with the closing Envelope tag, so it must follow the
        /// envelope start built by q. {0} takes the organization id, and all columns are requested.
        /// </summary>
        private static string m_organizationRequest = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"RetrieveRequest\" ReturnDynamicEntities=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <Target xsi:type=\"TargetRetrieveOrganization\">\n               <EntityId>{0}</EntityId>\n            </Target>\n            <ColumnSet xsi:type=\"q1:AllColumns\" xmlns:q1=\"http://schemas.microsoft.com/crm/2006/Query\"/>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";

        /// <summary>
        /// Text callback. OnElementText runs before base.B. Exceptions are swallowed so parsing
        /// goes on, and J is assigned only when dG holds for it, so an earlier message is kept.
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
        /// Start callback. base.w runs before OnElementStart. Failures are handled as in B.
        /// </summary>
        public override void w(string pEntity, string pID, string pColumns, bool pEnd)
        {

            try
            {
                base.w(pEntity, pID, pColumns, pEnd);
                OnElementStart(cej.ToString(), H);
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
        /// Name of the property currently being read. OnElementText uses it as the output key.
        /// </summary>
        private string m_organization = "";
        /// <summary>
        /// Writes the text of each property's value element to the context under the Name recorded
        /// at that property's start.
        /// </summary>
        protected internal void OnElementText(string pElement, string pName, string pText)
        {
            string tmpElement = pElement.ToLower();
            if (tmpElement.Equals(m_valuePath))
            {
                m_dynamicscrmResponse.vf(m_organization, pText);
            }
        }
        /// <summary>
        /// At each property start the name is reset, then every index of v whose L entry is "Name"
        /// is read. If several match, the last one wins; if none matches, the value is stored under
        /// an empty name.
        /// </summary>
        protected internal void OnElementStart(string pElement, string pName)
        {
            string tmpElement = pElement.ToLower();
            if (tmpElement.Equals(m_propertyPath))
            {
                m_organization = "";
                int l = v.q();
                if (l > 0)
                {
                    int i = 0;
                    while (i < l)
                    {
                        if (v.L(i).Equals("Name"))
                        {
                            m_organization = v.c(i);
                        }
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Lowercase so they equal the ToLower of the element path.
        /// </summary>
        private static string m_propertyPath = "/envelope/body/executeresponse/response/businessentity/properties/property";
        private static string m_valuePath = m_propertyPath + "/value";
        private IExecutionContext m_dynamicscrmResponse = null;
    }
}
