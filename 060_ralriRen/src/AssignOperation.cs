/*
 * Sends an Assign request in the 2011 CRM organization-service SOAP format, handing one record (an
 * entity set plus an id) to a user or a team, and reports success from the parsed response. Qh
 * stores the input and calls SendRequest, which reads the record id, assignee id and assignee type
 * from named inputs and throws on any missing one. It then builds the body with BuildRequestBody
 * and chooses one of two wrappings by the R flag. BuildRequestBody maps the assignee type onto a
 * logical name and escapes the other values into RequestTemplate. During parsing, p forwards
 * element paths through HandleElement to UpdateSuccess, which writes success into the stored
 * input.
 */
using System;
using System.Security;
namespace ralriRen {
    internal class AssignOperation : BPk, wT {
        private BuM request;
        public string NV() {
            BEA info = new BEA ();
            info.tD ("<rsb:info                     desc='Adds a given entity.'>");
            info.tD (BPd.ciy);
            info.tD ("<input name='entityset'       desc='Which entity type be assigned' required='true' />");
            info.tD ("<input name='Id'              desc='Guid of the item that is being assigned.' required='true' />");
            info.tD ("<input name='assigneeId'      desc='Guid of the assignee.' required='true' />");
            info.tD ("<input name='assigneetype'    desc='Type of assignee.  Accepted types are: [user, Team]'  value='User, Team' required='true'/>");
            info.tD ("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.tD ("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.tD ("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.tD ("");

            // This declared output is the success value that UpdateSuccess writes during response
            // parsing.
            info.tD ("<output name='success'  desc='Whether or not the entity was deleted.' />");

            info.tD ("</rsb:info>");
            string result = info.ToString ();
            return result;
        }
        public void Qh (BuM input) {
            // Stored first so that UpdateSuccess can write success into it while the response is
            // parsed.
            request = input;

            x (input);

            SendRequest (input);
        }
        protected internal void SendRequest(BuM input) {
            // Inputs are checked in order: id, then assignee id, then assignee type. The first
            // empty one throws, so the values after it are not read.
            string id = input.bQ (InputNames.xi);
            if (BYn.kj (id)) {
                throw Bni.i ("CoreException", "The Id attribute is null or empty");
            }
            string assigneeId = input.bQ (InputNames.xf);
            if (BYn.kj (assigneeId)) {
                throw Bni.i ("CoreException", "The assignee Id attribute is null or empty");
            }
            string assigneeType = input.bQ (InputNames.xc);
            if (BYn.kj (assigneeType)) {
                throw Bni.i ("CoreException", "The assignee type attribute is null or empty");
            }
            // Computed once, then used by whichever wrapping branch runs below.
            var action = BPk.k (((BPd)this).f);
            // The entity set comes from BPd.y applied to the InputNames.c input. BuildRequestBody
            // can still throw here on an unknown assignee type, before anything is sent.
            var body = BuildRequestBody (BPd.y (input.bQ (InputNames.c)), id, assigneeType, assigneeId);
            // Both branches pass the same body to this.J. When R is false, the wrapping comes from
            // BPk.x with BPk.U("Execute", false); otherwise it is BPd.U with a prefix from this.w
            // built from the InputNames.Q input.
            if (!((BPd)this).R) {
                this.J (BPk.x (((BPd)this).I, action, BPk.U ("Execute", false), body));
            } else {
                this.J (BPd.U (((BPd)this).I, null, action, this.w (input.bQ (InputNames.Q),
                "Execute", action, false) + body));
            }
        }
        public override void p(string name, string prefix, string uri, bool flag) {
            try {
                // HandleElement runs before base.p. An exception from either is caught and not
                // rethrown, so a failure skips base.p for that element.
                HandleElement (h.ToString (), cjg, cjf.ToString ());
                base.p (name, prefix, uri, flag);
            } catch (System.Exception ex) {
                if (BYn.kj (cjd)) {
                    // Turns the exception into a parse-error message in cjd, guarded by the same
                    // BYn.kj test used on the inputs in SendRequest.
                    cjd = BYn.SJ ("The XML could not be parsed: {0}", BYn.On (ex));
                }
            }
        }
        protected internal void HandleElement(string path, string text, string extra) {
            UpdateSuccess (path, text, extra);
        }
        private void UpdateSuccess(string path, string text, string extra) {
            // Success requires the executeresult element directly under executeresponse, compared
            // on the lowercased path.
            if (path.ToLower ().Equals ("/envelope/body/executeresponse/executeresult")) {
                succeeded = true;
                request.mu ("success", "true");
                request.YG ();
            } else if (path.ToLower ().Equals (InputNames.WQ) && !succeeded) {
                request.mu ("success", "false");
                request.YG ();
            }
        }
        private string BuildRequestBody(string entitySet, string id, string assigneeType, string assigneeId) {
            // Matched case-insensitively: 'User' and 'USER' become systemuser, 'Team' becomes
            // team, and any other value such as 'Group' throws.
            string logicalName = assigneeType.ToLower ();
            if (logicalName.Equals ("user")) {
                logicalName = "systemuser";
            } else if (logicalName.Equals ("team")) {
                logicalName = "team";
            } else {
                throw Bni.i ("CoreException", "Input a value of User or Team for the assignee type.");
            }
            // logicalName goes in unescaped because it can only be one of two fixed strings. The
            // entity set is lowercased then escaped, so Account becomes account. Placeholders are
            // {0} entity set, {1} id, {2} logical name and {3} assignee id.
            var body = string.Format (RequestTemplate, SecurityElement.Escape (entitySet.ToLower ()), SecurityElement.Escape (id), logicalName, SecurityElement.Escape (assigneeId));
            return body;
        }
        /// <summary>
        /// Starts false for each instance and is only set by UpdateSuccess.
        /// </summary>
        private bool succeeded = false;
        /// <summary>
        /// Target is the record being assigned and Assignee is the user or team. The text opens at
        /// soap:Body but closes soap:Envelope, so the envelope opening comes from the wrapping in
        /// SendRequest.
        /// </summary>
        private static string RequestTemplate = @"
  <soap:Body>
    <Execute xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"" 
        xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <request i:type=""b:AssignRequest""
        xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts""
        xmlns:b=""http://schemas.microsoft.com/crm/2011/Contracts"">
      <a:Parameters xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
        <a:KeyValuePairOfstringanyType>
          <c:key>Target</c:key>
          <c:value i:type=""a:EntityReference"">
            <a:Id>{1}</a:Id>
            <a:LogicalName>{0}</a:LogicalName>
            <a:Name i:nil=""true"" />
          </c:value>
        </a:KeyValuePairOfstringanyType>
        <a:KeyValuePairOfstringanyType>
          <c:key>Assignee</c:key>
          <c:value i:type=""a:EntityReference"">
            <a:Id>{3}</a:Id>
            <a:LogicalName>{2}</a:LogicalName>
            <a:Name i:nil=""true"" />
          </c:value>
        </a:KeyValuePairOfstringanyType>
      </a:Parameters>
      <a:RequestId i:nil=""true"" />
      <a:RequestName>Assign</a:RequestName>
      </request>
    </Execute>
  </soap:Body>
</soap:Envelope>";
    }
}
