/*
 * Sends a state change for one CRM record and reports the outcome from the SOAP response. fT
 * checks that the entity set, status code and state code are present. SetState then checks the id,
 * builds the body and passes it to base.t with one of two header forms chosen by T.
 * BuildRequestBody sends a specialised close request for some entity/state pairs and a generic
 * SetState request otherwise. The close templates are derived once in the static constructor from
 * the shared closeTemplate.
 */
namespace valritec
{
    using System;
    using System.Security;
    using System.Windows.Forms;

    internal class AWV : AeT, VV
    {
        private bool succeeded = false;
        private Amj parameters;
        private string logicalName = "";
        private string entitySet = "";
        private static string setStateTemplate;
        private static string closeTemplate;
        private static string opportunityCloseTemplate;
        private static string incidentCloseTemplate;
        private static string quoteCloseTemplate;

        /// <summary>
        /// Pre-fills closeTemplate for each entity in two stages. Some arguments are the literal
        /// texts "{0}" to "{3}", so each result is again a format string with placeholders for id,
        /// subject, status and, for opportunities only, the request name. This works because
        /// closeTemplate contains no braces other than its placeholders.
        /// </summary>
        static AWV()
        {
            AWV.setStateTemplate = "\n<soap:Body>\n  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n        <a:KeyValuePairOfstringanyType>\n          <c:key>EntityMoniker</c:key>\n          <c:value i:type=\"a:EntityReference\">\n            <a:Id>{1}</a:Id>\n            <a:LogicalName>{0}</a:LogicalName>\n            <a:Name i:nil=\"true\" />\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>State</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{2}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>Status</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{3}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n      </a:Parameters>\n      <a:RequestId i:nil=\"true\" />\n      <a:RequestName>SetState</a:RequestName>\n    </request>\n  </Execute>\n</soap:Body>\n</soap:Envelope>";
            AWV.closeTemplate = "\n<soap:Body>\n  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n        <a:KeyValuePairOfstringanyType>\n          <c:key>{0}</c:key>\n          <c:value i:type=\"a:Entity\">\n            <a:Attributes>\n              <a:KeyValuePairOfstringanyType>\n                <c:key>{1}</c:key>\n                <c:value i:type=\"a:EntityReference\">\n                  <a:Id>{2}</a:Id>\n                  <a:LogicalName>{3}</a:LogicalName>\n                  <a:Name i:nil=\"true\" />\n                </c:value>\n              </a:KeyValuePairOfstringanyType>\n              <a:KeyValuePairOfstringanyType>\n                <c:key>subject</c:key>\n                <c:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{4}</c:value>\n              </a:KeyValuePairOfstringanyType>\n            </a:Attributes>\n            <a:EntityState i:nil=\"true\" />\n            <a:FormattedValues />\n            <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n            <a:LogicalName>{5}</a:LogicalName>\n            <a:RelatedEntities />\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>Status</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{6}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n      </a:Parameters>\n      <a:RequestId i:nil=\"true\" />\n      <a:RequestName>{7}</a:RequestName>\n    </request>\n  </Execute>\n</soap:Body>\n</soap:Envelope>";
            string format = AWV.closeTemplate;
            object[] args = new object[8];
            args[0] = "OpportunityClose";
            args[1] = "opportunityid";
            args[2] = "{0}";
            args[3] = "opportunity";
            args[4] = "{1}";
            args[5] = "opportunityclose";
            args[6] = "{2}";
            args[7] = "{3}";
            AWV.opportunityCloseTemplate = string.Format(format, args);
            string incidentFormat = AWV.closeTemplate;
            object[] incidentArgs = new object[8];
            incidentArgs[0] = "IncidentResolution";
            incidentArgs[1] = "incidentid";
            incidentArgs[2] = "{0}";
            incidentArgs[3] = "incident";
            incidentArgs[4] = "{1}";
            incidentArgs[5] = "incidentresolution";
            incidentArgs[6] = "{2}";
            // Incident and quote fix their request name here, so their templates take just three
            // arguments, while the opportunity template keeps {3} open.
            incidentArgs[7] = "CloseIncident";
            AWV.incidentCloseTemplate = string.Format(incidentFormat, incidentArgs);
            string quoteFormat = AWV.closeTemplate;
            object[] quoteArgs = new object[8];
            quoteArgs[0] = "QuoteClose";
            quoteArgs[1] = "quoteid";
            quoteArgs[2] = "{0}";
            quoteArgs[3] = "quote";
            quoteArgs[4] = "{1}";
            quoteArgs[5] = "quoteclose";
            quoteArgs[6] = "{2}";
            quoteArgs[7] = "CloseQuote";
            AWV.quoteCloseTemplate = string.Format(quoteFormat, quoteArgs);
        }

        /// <summary>
        /// Assembles the descriptor text by appending lines to an AUm and returning its string,
        /// with AeV.f inserted after the opening info element.
        /// </summary>
        public string wD()
        {
            AUm item = new AUm();
            item.gE("<rsb:info                    desc='State entity' statue and state.'>");
            item.gE(AeV.f);
            item.gE("<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
            item.gE("<input name='entityset'      desc='The entity set to add to.' required='true' />");
            item.gE("<input name='statuscode'     desc='statuecode' required='true'/>");
            item.gE("<input name='statecode'      desc='statecode'  required='true'/>");
            item.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            item.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            item.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            item.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            item.gE("");
            item.gE("<output name='id'            desc='Id of the entity.' />");
            item.gE("</rsb:info>");
            return item.ToString();
        }

        /// <summary>
        /// Checks run in order (entity set, status code, state code), and each failure raises
        /// SetStateException. The subject is optional and only the close requests place it.
        /// </summary>
        public void fT(Amj parameters)
        {
            this.parameters = parameters;
            base.F(parameters);
            this.entitySet = parameters.Vf(AFi.v);
            if (Any.Rx(this.entitySet))
            {
                throw AWp.a("SetStateException", "The EntitySet attribute is null or empty", new object[0]);
            }
            string statusCode = parameters.Vf(AFi.T);
            if (Any.Rx(statusCode))
            {
                throw AWp.a("SetStateException", "The StateCode is null or empty.", new object[0]);
            }
            string stateCode = parameters.Vf(AFi.K);
            if (Any.Rx(stateCode))
            {
                throw AWp.a("SetStateException", "The StateCode is null or empty.", new object[0]);
            }
            string subject = parameters.Vf(AFi.L);
            this.logicalName = this.entitySet;
            // logicalName is taken from the entity set name and lands in the LogicalName of a
            // generic SetState request.
            this.SetState(parameters, this.logicalName, this.entitySet, statusCode, stateCode, subject);
        }

        protected internal void SetState(Amj parameters, string logicalName, string entitySet, string statusCode, string stateCode, string subject)
        {
            // The id is checked only after fT's checks pass, and a missing id raises CoreException
            // rather than SetStateException.
            string entityId = parameters.Vf(AFi.qb);
            if (Any.Rx(entityId))
            {
                throw AWp.a("CoreException", "The Id attribute is null or empty", new object[0]);
            }
            string name = AeT.k(base.p);
            string body = this.BuildRequestBody(logicalName, entitySet, entityId, stateCode, statusCode, subject);
            // The body is the same either way; T only selects which header and wrapper calls
            // surround it.
            if (this.T)
            {
                base.t(AeT.G(cgq, name, AeT.m("Execute", false), body));
            }
            else
            {
                base.t(AeV.k(cgq, null, name, base.v(parameters.Vf(AFi.N), "Execute", name, false) + body));
            }
        }

        /// <summary>
        /// Entity set and state code are compared with exact case. For example, "opportunity" with
        /// state "2" gives LoseOpportunity, "incident" with "1" gives CloseIncident, and "quote"
        /// with "3" gives CloseQuote. Close requests carry the status but not the state. Any other
        /// combination, such as "incident" with "0", falls through to the generic SetState body.
        /// </summary>
        private string BuildRequestBody(string logicalName, string entitySet, string entityId, string stateCode, string statusCode, string subject)
        {
            string idText = SecurityElement.Escape(entityId);
            string subjectText = SecurityElement.Escape(subject);
            string statusText = SecurityElement.Escape(statusCode);
            if (entitySet.Equals("opportunity"))
            {
                if (stateCode.Equals("1"))
                {
                    return string.Format(AWV.opportunityCloseTemplate, new object[] { idText, subjectText, statusText, "WinOpportunity" });
                }
                if (stateCode.Equals("2"))
                {
                    return string.Format(AWV.opportunityCloseTemplate, new object[] { idText, subjectText, statusText, "LoseOpportunity" });
                }
            }
            else if (entitySet.Equals("incident"))
            {
                if (stateCode.Equals("1"))
                {
                    return string.Format(AWV.incidentCloseTemplate, idText, subjectText, statusText);
                }
            }
            else if (entitySet.Equals("quote"))
            {
                if (stateCode.Equals("3"))
                {
                    return string.Format(AWV.quoteCloseTemplate, idText, subjectText, statusText);
                }
            }
            // The generic body uses logicalName, which fT takes from the entity set, and places
            // the escaped state and status codes. The subject is not used here.
            return string.Format(AWV.setStateTemplate, new object[] { SecurityElement.Escape(logicalName), idText, SecurityElement.Escape(stateCode), statusText });
        }

        /// <summary>
        /// Same end-of-element handling as the query class: the hook runs before base.A, errors
        /// stay inside the handler, and cgm keeps an earlier message.
        /// </summary>
        public override void A(string localName, string namespaceUri, string qualifiedName, bool isEmpty)
        {
            try
            {
                this.OnElementEnd(cgn.ToString(), cgp, cgo.ToString());
                base.A(localName, namespaceUri, qualifiedName, isEmpty);
            }
            catch (Exception exception)
            {
                if (Any.Rx(cgm))
                {
                    cgm = Any.ky("The XML could not be parsed: {0}", new string[] { Any.Qa(exception) });
                }
            }
        }

        /// <summary>
        /// When the ExecuteResponse element closes, the input id is copied to the output under the
        /// same key, success is set to "true" and Nb is called. Because succeeded is never reset, a
        /// later AFi.YN element cannot turn this into "false".
        /// </summary>
        protected internal void OnElementEnd(string path, string name, string text)
        {
            if (path.ToLower().Equals("/envelope/body/executeresponse"))
            {
                this.succeeded = true;
                this.parameters.Mu(AFi.qb, this.parameters.Vf(AFi.qb));
                this.parameters.Mu("success", "true");
                this.parameters.Nb();
            }
            else if (path.ToLower().Equals(AFi.YN) && !this.succeeded)
            {
                this.parameters.Mu("success", "false");
            }
        }
    }
}
