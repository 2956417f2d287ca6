/*
 * Builds a SOAP Delete request for one entity using prefixed element names, then reads the reply
 * into results. Execute stores the context, calls S, then BuildDeleteRequest, which fills the
 * web:-prefixed body and passes SoapHelper.Y's envelope to p. Reply elements reach
 * HandleResponseEnvelope through HandleEndElement. There a deleteresponse path yields success and
 * the id, and the AttributeName.qr path yields failure unless a deleteresponse was already seen.
 * Because the context field is set only in Execute, responses must not be parsed before Execute
 * runs.
 */
namespace CrmConnector {
    using System;
    using evdefen.lib;
    internal class DeleteEntityPrefixedHandler : OperationBase, IConnectorOperation {
        private IExecutionContext context;
        /// <summary>
        /// Returns the descriptor XML by handing the fragments below to the accumulator in order
        /// and returning its ToString text.
        /// </summary>
        public String GetInfoDescription() {
            StringAccumulator description = new StringAccumulator();
            description.OC("<rsb:info             desc='Deletes a given entity.'>");
            description.OC(SoapHelper.A);
            description.OC("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
            description.OC("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
            description.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            description.OC("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            description.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            description.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            description.OC("");
            description.OC("<output name='success'  desc='Whether or not the entity was deleted.' />");
            description.OC("<output name='id'       desc='Id of the deleted entity.' />");
            description.OC("</rsb:info>");
            String result = description.ToString();
            return result;
        }
        /// <summary>
        /// The context is kept for HandleResponseEnvelope, which is called later from the parser
        /// and receives no context argument.
        /// </summary>
        public void Execute(IExecutionContext executionContext) {
            context = executionContext;
            S(executionContext);
            BuildDeleteRequest(executionContext);
        }
        /// <summary>
        /// A failed dG check on the id raises an error before any header or body is built.
        /// </summary>
        protected internal void BuildDeleteRequest(IExecutionContext executionContext) {
            String id = executionContext.yJ(AttributeName.av);
            if (AttributeHelper.dG(id)) {
                throw ErrorFactory.j("CoreException", "The Id attribute is null or empty", new object[0]);
            }
            // The header comes from W with the Delete action, and it is placed before the body
            // inside SoapHelper.Y together with q's output.
            String header = this.W(cem, "Delete");
            // SecurityElement.Escape encodes <, >, &, " and ', so for example an id containing <x>
            // is sent as &lt;x&gt; and stays inside the web:id element.
            String body = String.Format(DeleteBodyTemplate, SoapHelper.g(executionContext.yJ(AttributeName.P)), System.Security.SecurityElement.Escape(id));
            p(SoapHelper.Y(cel, null, header, this.q(executionContext.yJ(AttributeName.r)) + body));
        }
        /// <summary>
        /// Exceptions from the envelope handler or the base handler are swallowed so they never
        /// leave the parser. The parse message is written to J under a dG check on J.
        /// </summary>
        public override void HandleEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            try {
                HandleResponseEnvelope(cej.ToString(), H, O.ToString());
                base.HandleEndElement(namespaceUri, localName, qualifiedName, isEmpty);
            }
            catch(Exception ex) {
                if (AttributeHelper.dG(J)) {
                    this.J = AttributeHelper.Sa("The XML could not be parsed: {0}", AttributeHelper.hB(ex));
                }
            }
        }
        /// <summary>
        /// The comparison is done in lower case, so the element names' case in the reply does not
        /// matter.
        /// </summary>
        protected internal void HandleResponseEnvelope(String path, String name, String text) {
            if (path.ToLower().Equals("/envelope/body/deleteresponse")) {
                // Raised before the outputs are written, so the AttributeName.qr branch cannot
                // later report success=false for the same reply.
                deleted = true;
                // The id output repeats the value from the request context, not anything read from
                // the reply.
                context.vf(AttributeName.av, context.yJ(AttributeName.av));
                context.vf("success", "true");
                context.UN();
            }
            else if (path.ToLower().Equals(AttributeName.qr) && !deleted) {
                context.vf("success", "false");
                context.UN();
            }
        }
        /// <summary>
        /// Never reset, so an instance is good for one delete.
        /// </summary>
        private bool deleted = false;
        public DeleteEntityPrefixedHandler() {
        }
        /// <summary>
        /// The web: prefix is not declared in this text, so the envelope and header placed before
        /// it must declare it for the XML to be well formed. The closing Body and Envelope tags
        /// mean the preceding text has to open both.
        /// </summary>
        private static string DeleteBodyTemplate = "\n   <soap:Body>\n      <web:Delete>\n         <web:entityName>{0}</web:entityName>\n         <web:id>{1}</web:id>\n      </web:Delete>\n   </soap:Body>\n</soap:Envelope>";
    }
}
