/*
 * Builds and sends an AddItemCampaign request in the 2007 CRM web-services SOAP format, then turns
 * the parsed response into a success output. NV returns a markup description of the accepted
 * inputs. Qh keeps the input object, scans its propertyname/propertyvalue pairs for the campaign
 * id, entity id and entity type, rejects a missing campaign or entity id, and calls SendRequest,
 * which fills RequestTemplate. While the response is parsed, p passes each element path to
 * HandleElement, which writes success into the stored input, so Qh must run before any parsing.
 */
using System;
using System.Security;
namespace ralriRen {
    internal class AddCampaignItemOperation : BPl, wT {
        private BuM request;
        public string NV() {
            BEA info = new BEA ();
            info.tD ("<rsb:info                    desc='Add campaignitem in list.'>");
            info.tD (BPd.ciy);
            info.tD ("<input name='campaignid'         desc='campaignid' />");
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
            // Stored before anything else because HandleElement writes its success value into this
            // same object while the response is parsed.
            request = input;
            ((BPd)this).x (input);
            int count = input.bN ("propertyname");
            string campaignId = "";
            string entityId = "";
            // entityType is never checked, so when no entitytype pair is given the empty string
            // goes into EntityName.
            string entityType = "";
            int index = 0;
            // Each index pairs a propertyname entry with the propertyvalue entry at the same
            // index. Names are lowercased before comparing, so 'CampaignId_Id' matches, unknown
            // names are skipped, and a repeated name keeps the value from its last index.
            while (index < count) {
                if (input.mr ("propertyname", index).ToLower ().Equals ("campaignid_id")) {
                    campaignId = input.mr ("propertyvalue", index);
                } else if (input.mr ("propertyname", index).ToLower ().Equals ("entityid")) {
                    entityId = input.mr ("propertyvalue", index);
                } else if (input.mr ("propertyname", index).ToLower ().Equals ("entitytype")) {
                    entityType = input.mr ("propertyvalue", index);
                }
                index += 1;
            }

            // With no pairs at all, count is 0 and campaignId stays empty, so this throws before
            // any request is built.
            if (BYn.kj (campaignId)) {
                throw Bni.i ("AddCampaignItem", "The CampaignId_Id is null or empty.");
            }

            if (BYn.kj (entityId)) {
                throw Bni.i ("AddCampaignItem", "The EntityId is null or empty.");
            }
            SendRequest (input, campaignId, entityId, entityType);
        }
        protected internal void SendRequest (BuM input, string campaignId, string entityId, string entityType) {
            var action = q(f, "Execute");
            // Each value is passed through SecurityElement.Escape before formatting, so characters
            // such as < and & go out as entities, for example a<b becomes a&lt;b.
            var body = string.Format (RequestTemplate, SecurityElement.Escape (campaignId), SecurityElement.Escape (entityId), SecurityElement.Escape (entityType));
            // RequestTemplate starts at soap:Body but ends with the closing soap:Envelope tag, so
            // the text built from the InputNames.Q input and prepended here has to supply the
            // envelope opening.
            this.J (BPd.U (((BPd)this).I, null, action, v (input.bQ (InputNames.Q)) + body));
        }
        public override void p(string name, string prefix, string uri, bool flag) {
            try {
                // HandleElement runs before base.p. An exception from either is caught and not
                // rethrown, so a failure in HandleElement also skips base.p for this element.
                HandleElement (h.ToString (), cjg, cjf.ToString ());
                base.p (name, prefix, uri, flag);
            } catch (System.Exception ex) {
                // The exception becomes a formatted parse-error message in cjd, guarded by the
                // same BYn.kj test used on the required ids in Qh.
                if (BYn.kj (cjd)) {
                    cjd = BYn.SJ ("The XML could not be parsed: {0}", BYn.On (ex));
                }
            }
        }
        protected internal void HandleElement(string path, string text, string extra) {
            // Paths are compared lowercased. Reaching executeresponse sets succeeded, so a later
            // match on InputNames.WQ cannot overwrite success with false.
            if (path.ToLower ().Equals ("/envelope/body/executeresponse")) {
                succeeded = true;
                request.mu ("success", "true");
                request.YG ();
            } else if (path.ToLower ().Equals (InputNames.WQ) && !succeeded) {
                request.mu ("success", "false");
                request.YG ();
            }
        }
        /// <summary>
        /// Starts false per instance; only HandleElement sets it, and nothing resets it.
        /// </summary>
        private bool succeeded = false;
        private static string RequestTemplate = @"
  <soap:Body>
      <Execute xmlns=""http://schemas.microsoft.com/crm/2007/WebServices"">
         <Request xsi:type=""AddItemCampaignRequest"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
            <CampaignId>{0}</CampaignId>
            <EntityId>{1}</EntityId>
            <EntityName>{2}</EntityName>
         </Request>
      </Execute>
   </soap:Body>
</soap:Envelope>";
    }
}
