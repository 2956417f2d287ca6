/*
 * Sends an AddMemberList request in the 2007 CRM web-services SOAP format to add one entity to a
 * list, and reports a success output from the parsed response. Qh stores the input, collects the
 * list id and entity id from the propertyname/propertyvalue pairs, and once both are present hands
 * them to SendRequest, which escapes them into RequestTemplate. During response parsing, p
 * forwards each element path to HandleElement, which writes success into the stored input object.
 */
using System;
using System.Security;
namespace ralriRen {
    internal class AddMemberListLegacyOperation : BPl, wT {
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
            // Assigned first because HandleElement writes success into this object once the
            // response arrives.
            request = input;
            ((BPd)this).x (input);
            int count = input.bN ("propertyname");
            string listId = "";
            string entityId = "";
            int index = 0;
            // Walks the pairs by index, matching lowercased names against listid_id and
            // entityid_id. Other names are ignored, and for pairs (ListId_Id, A), (listid_id, B)
            // the last one wins, leaving listId as B.
            while (index < count) {
                if (input.mr ("propertyname", index).ToLower ().Equals ("listid_id")) {
                    listId = input.mr ("propertyvalue", index);
                } else if (input.mr ("propertyname", index).ToLower ().Equals ("entityid_id")) {
                    entityId = input.mr ("propertyvalue", index);
                }
                index += 1;
            }

            // Both ids are required. With zero pairs, listId is still empty and this throws first.
            if (BYn.kj (listId)) {
                throw Bni.i ("AddMemberListException", "The ListId_Id is null or empty");
            }

            if (BYn.kj (entityId)) {
                throw Bni.i ("AddMemberListExceptionn", "The EntityId is null or empty.");
            }
            SendRequest (input, listId, entityId);
        }
        protected internal void SendRequest(BuM input, string listId, string entityId) {
            var action = q(f, "Execute");
            // Only two placeholders are used: {0} is ListId and {1} is EntityId. Both are escaped,
            // so & or < in a value is sent as an entity.
            var body = string.Format (RequestTemplate, SecurityElement.Escape (listId), SecurityElement.Escape (entityId));
            // The template closes soap:Envelope without opening it, so the prefix built from the
            // InputNames.Q input must provide the opening.
            this.J (BPd.U (((BPd)this).I, null, action, v (input.bQ (InputNames.Q)) + body));
        }
        public override void p(string name, string prefix, string uri, bool flag) {
            try {
                // HandleElement runs before base.p. Any exception is caught here and not rethrown,
                // so base.p is skipped for that element when HandleElement fails.
                HandleElement (h.ToString (), cjg, cjf.ToString ());
                base.p (name, prefix, uri, flag);
            } catch (System.Exception ex) {
                // Records the exception text as a parse-error message, guarded by the same BYn.kj
                // test that Qh uses on the ids.
                if (BYn.kj (cjd)) {
                    cjd = BYn.SJ ("The XML could not be parsed: {0}", BYn.On (ex));
                }
            }
        }
        protected internal void HandleElement(string path, string text, string extra) {
            // The path is lowercased before comparing, so case differences in the response element
            // names do not matter.
            if (path.ToLower ().Equals ("/envelope/body/executeresponse")) {
                succeeded = true;
                request.mu ("success", "true");
                request.YG ();
            } else if (path.ToLower ().Equals (InputNames.WQ) && !succeeded) {
                // Runs only while succeeded is false, so once executeresponse has been seen,
                // success stays true.
                request.mu ("success", "false");
            }
        }
        /// <summary>
        /// Shared between HandleElement calls for the life of this instance and never reset.
        /// </summary>
        private bool succeeded = false;
        private static string RequestTemplate = @"
  <soap:Body>
      <Execute xmlns=""http://schemas.microsoft.com/crm/2007/WebServices"">
         <Request xsi:type=""AddMemberListRequest"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
            <ListId>{0}</ListId>
            <EntityId>{1}</EntityId>
         </Request>
      </Execute>
   </soap:Body>
</soap:Envelope>";
    }
}
