/*
 * Removes one item from a campaign through a 2011-style Execute SOAP request that carries
 * CampaignId and EntityId as typed parameters, and reports one success value. Qh keeps the input
 * collection as output, calls x on it, finds both ids among the propertyname and propertyvalue
 * pairs and throws if either is empty; SendRequest then formats the body and sends it along one of
 * two paths chosen by R. While the reply is parsed, p forwards each element end to OnElementEnd,
 * which decides success from the element path.
 */
using System;
using System.Security;
using rsscm150I;
using ralriRen;

namespace ralriRen {
   internal class RemoveCampaignItemOperation: BPk, wT {
      /// <summary>
      /// Both ids go into c:value elements typed as guid, and the request name RemoveItemCampaign
      /// is fixed. The template starts at soap:Body; on the second send path the text from w is
      /// placed before it.
      /// </summary>
      private static string requestTemplate = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"b:RemoveItemCampaignRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <c:key>CampaignId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{0}</c:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>EntityId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{1}</c:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>RemoveItemCampaign</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
      /// <summary>
      /// Same object as the input collection given to Qh, so the success value lands beside the
      /// inputs.
      /// </summary>
      private BuM output;
      /// <summary>
      /// Stays true once an ExecuteResponse has ended, which keeps the false value from being
      /// written.
      /// </summary>
      private bool succeeded = false;
      public string NV() {
         BEA info = new BEA();
         info.tD("<rsb:info                    desc='Remove campaignitem in list.'>");
         info.tD(BPd.ciy);
         info.tD("<input name='campaignid'         desc='campaignid' />");
         info.tD("<input name='entityid'       desc='entityid' />");
         info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
         info.tD("");
         info.tD("</rsb:info>");
         string KF = info.ToString();
         return KF;
      }

      /// <summary>
      /// Example: propertyname values campaignid_id and ENTITYID with propertyvalue values C and E
      /// give campaignId C and entityId E; only the campaign key carries the _id suffix, names
      /// match case-insensitively, and a repeated name keeps its last value.
      /// </summary>
      public void Qh(BuM input) {
         output = input;
         x(input);
         int count = input.bN("propertyname");
         string campaignId = "";
         string entityId = "";
         for (int index = 0; index < count; ++index) {
            // Names and values are paired by index, so both lists must line up.
            if (input.mr("propertyname", index).ToLower().Equals("campaignid_id")) {
               campaignId = input.mr("propertyvalue", index);
               continue;
            }
            else {
               if (input.mr("propertyname", index).ToLower().Equals("entityid")) {
                  entityId = input.mr("propertyvalue", index);
               }
            }
         }
         // Both checks run before any request is built, so a missing id sends nothing.
         if (BYn.kj(campaignId)) {
            throw Bni.i("RemoveCampaignItemException", "The CampaignId_Id is null or empty.");
         }
         if (BYn.kj(entityId)) {
            throw Bni.i("RemoveCampaignItemException", "The EntityId is null or empty.");
         }
         this.SendRequest(input, campaignId, entityId, "");
      }

      protected internal void SendRequest(BuM input, string campaignId, string entityId, string extra) {
         // The URL comes from k applied to f; unlike the 2007 form, no action name is joined into
         // it here.
         string url = k(((BPd) this).f);
         // Only the two ids fill the template, each passed through SecurityElement.Escape so
         // markup characters in them become entities.
         string body = string.Format(requestTemplate, SecurityElement.Escape(campaignId), SecurityElement.Escape(entityId));
         // R picks the path: one passes the body to BPk.x with an Execute header from BPk.U, the
         // other prepends the text w builds from the InputNames.Q input, the action and the URL,
         // and passes the result to BPd.U.
         if (((BPd) this).R) {
            this.J(BPk.x(((BPd) this).I, url, BPk.U("Execute", false), body));
         }
         else {
            this.J(BPd.U(((BPd) this).I, null, url, this.w(input.bQ(InputNames.Q), "Execute", url, false) + body));
         }
      }
      /// <summary>
      /// OnElementEnd gets h and cjg rather than the elementName argument, and runs before base.p.
      /// An exception becomes a parse message in cjd only while cjd is empty.
      /// </summary>
      public override void p(string source, string elementName, string value, bool flag) {
         try {
            this.OnElementEnd(h.ToString(), cjg, cjf.ToString());
            base.p(source, elementName, value, flag);
         }
         catch (Exception ex) {
            if (BYn.kj(((BPd) this).cjd)) {
               RemoveCampaignItemOperation self = this;
               string format = "The XML could not be parsed: {0}";
               string[] args = new string[1];
               args[0] = BYn.On(ex);
               ((BPd) self).cjd = BYn.SJ(format, args);
            }
         }
      }

      protected internal void OnElementEnd(String path, String elementName, String text) {
         // Paths are lowercased before comparing, so letter case in the reply's element names does
         // not matter.
         if (path.ToLower().Equals("/envelope/body/executeresponse")) {
            succeeded = true;
            output.mu("success", "true");
            output.YG();
            // Returning here makes the two cases exclusive, so a path that matches ExecuteResponse
            // never reaches the false check.
            return;
         }
         // When the element at path InputNames.WQ ends with no prior ExecuteResponse, "false" is set but
         // not flushed here.
         if (path.ToLower().Equals(InputNames.WQ) && !succeeded) {
            output.mu("success", "false");
         }
      }
   }
}
