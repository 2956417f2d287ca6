/*
 * Sends an AddMemberList request in the 2011 CRM organization-service SOAP format, where the list
 * and entity ids travel as typed guid values inside a Parameters key/value collection. Qh stores
 * the input, gathers both ids from the propertyname/propertyvalue pairs, throws if either is
 * missing, and calls SendRequest. SendRequest escapes the ids into RequestTemplate and wraps the
 * body in one of two ways depending on the base class's R flag. While the response is parsed, p
 * hands each element path to HandleElement, which records success on the stored input.
 */
using System;
using System.Security;
namespace ralriRen {
    internal class AddMemberListOperation : BPk, wT {
        private BuM request;
        public string NV() {
            BEA info = new BEA ();
            info.tD ("<rsb:info                    desc='Add memberlist in list.'>");
            info.tD (BPd.ciy);
            info.tD ("<input name='listid'         desc='listid' />");
            info.tD ("<input name='entityid'       desc='entityid' />");
            info.tD ("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.tD ("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.tD ("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.tD ("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.tD ("");
            info.tD ("</rsb:info>");
            string result = info.ToString ();
            return result;
        }
        public void Qh (BuM input) {
            // Set before anything else, because HandleElement later writes success into this
            // object during parsing.
            this.request = input;
            this.x (input);
            int count = input.bN ("propertyname");
            string listId = "";
            string entityId = "";
            int index = 0;
            // Pairs each propertyname with the propertyvalue at the same index. Names are matched
            // lowercased against listid_id and entityid_id, others are skipped, and a repeated
            // name keeps its last value.
            while (index < count) {
                if (input.mr ("propertyname", index).ToLower ().Equals ("listid_id")) {
                    listId = input.mr ("propertyvalue", index);
                } else if (input.mr ("propertyname", index).ToLower ().Equals ("entityid_id")) {
                    entityId = input.mr ("propertyvalue", index);
                }
                index += 1;
            }
            // Both checks run before any request text is built. No pairs at all (count 0) fails on
            // the list id first.
            if (BYn.kj (listId)) {
                throw Bni.i ("AddMemberListException", "The ListId_Id is null or empty");
            }
            if (BYn.kj (entityId)) {
                throw Bni.i ("AddMemberListExceptionn", "The EntityId is null or empty.");
            }
            SendRequest (input, listId, entityId);
        }
        protected internal void SendRequest(BuM input, string listId, string entityId) {
            // The action is computed once and used by both wrapping branches below.
            var action = BPk.k (((BPd)this).f);
            // Values are escaped but not checked for guid form here, so whatever non-empty text
            // was given is placed inside the d:guid typed c:value elements.
            var body = string.Format (RequestTemplate, SecurityElement.Escape (listId), SecurityElement.Escape (entityId));
            // Both branches give the same escaped body to this.J. When R is false, the wrapping
            // comes from BPk.x with the action and BPk.U("Execute", false); otherwise it is BPd.U
            // with a prefix from this.w built from the InputNames.Q input.
            if (!((BPd)this).R) {
                this.J (BPk.x (((BPd)this).I, action, BPk.U ("Execute", false), body));
            } else {
                this.J (BPd.U (((BPd)this).I, null, action, this.w (input.bQ (InputNames.Q),
                "Execute", action, false) + body));
            }
        }
        public override void p(string name, string prefix, string uri, bool flag) {
            try {
                // HandleElement runs before base.p. Either one throwing is caught here, so parsing
                // continues without rethrowing.
                HandleElement (base.h.ToString (), cjg, cjf.ToString ());
                base.p (name, prefix, uri, flag);
            } catch (System.Exception ex) {
                // Stores the exception text as a parse-error message, guarded by the same BYn.kj
                // test used on the ids in Qh.
                if (BYn.kj (this.cjd)) {
                    this.cjd = BYn.SJ ("The XML could not be parsed: {0}", BYn.On (ex));
                }
            }
        }
        protected internal void HandleElement(string path, string text, string extra) {
            // The lowercased path must equal executeresponse exactly. Reaching it sets succeeded
            // and writes true.
            if (path.ToLower ().Equals ("/envelope/body/executeresponse")) {
                succeeded = true;
                request.mu ("success", "true");
                request.YG ();
            } else if (path.ToLower ().Equals (InputNames.WQ) && !succeeded) {
                this.request.mu ("success", "false");
            }
        }
        private bool succeeded = false;
        /// <summary>
        /// Runs from soap:Body to the closing soap:Envelope tag, so the envelope opening has to
        /// come from whatever SendRequest places before it.
        /// </summary>
        private static string RequestTemplate = @"
  <soap:Body>
    <Execute xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <request i:type=""b:AddMemberListRequest"" xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:b=""http://schemas.microsoft.com/crm/2011/Contracts"">
        <a:Parameters xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
          <a:KeyValuePairOfstringanyType>
            <c:key>ListId</c:key>
            <c:value i:type=""d:guid"" xmlns:d=""http://schemas.microsoft.com/2003/10/Serialization/"">{0}</c:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <c:key>EntityId</c:key>
            <c:value i:type=""d:guid"" xmlns:d=""http://schemas.microsoft.com/2003/10/Serialization/"">{1}</c:value>
          </a:KeyValuePairOfstringanyType>
        </a:Parameters>
        <a:RequestId i:nil=""true"" />
        <a:RequestName>AddMemberList</a:RequestName>
      </request>
    </Execute>
  </soap:Body>
</soap:Envelope>";
    }
}
