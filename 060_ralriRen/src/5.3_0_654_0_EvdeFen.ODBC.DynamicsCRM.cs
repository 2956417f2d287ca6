/*
 * Removes one member from a list through a single 2007-style Execute SOAP request and reports one
 * success value. Qh keeps the input collection as output, calls x on it, finds the list id and
 * entity id among the propertyname and propertyvalue pairs and throws if either is empty; only
 * then does SendRequest format and send the body. While the reply is parsed, p forwards each
 * element end to OnElementEnd, which decides success from the element path alone.
 */
using System;
using System.Security;
using rsscm150I;
using ralriRen;

namespace ralriRen {
   internal class RemoveMemberList2007Operation: BPl, wT {
      /// <summary>
      /// Holds only the body and the closing envelope tag; the text from v in SendRequest is placed
      /// in front of it.
      /// </summary>
      private static string requestTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"RemoveMemberListRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <ListId>{0}</ListId>\n            <EntityId>{1}</EntityId>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
      /// <summary>
      /// Same object as the input collection given to Qh, so the success value lands beside the
      /// inputs.
      /// </summary>
      private BuM output;
      /// <summary>
      /// Stays true once an ExecuteResponse has ended, which keeps the later false value from being
      /// written.
      /// </summary>
      private bool succeeded = false;
      public string NV() {
         BEA info = new BEA();
         info.tD("<rsb:info                    desc='Remove memberlist in list.'>");
         info.tD(BPd.ciy);
         info.tD("<input name='listid'         desc='listid' />");
         info.tD("<input name='entityid'       desc='entityid' />");
         info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
         info.tD("");
         info.tD("</rsb:info>");
         string Set = info.ToString();
         return Set;
      }

      /// <summary>
      /// Example: propertyname values ListId_Id and EntityId_Id with propertyvalue values L and E
      /// give listId L and entityId E; names match case-insensitively, and a repeated name keeps
      /// its last value.
      /// </summary>
      public void Qh(BuM input) {
         output = input;
         ((BPd) this).x(input);
         int count = input.bN("propertyname");
         string listId = "";
         string entityId = "";
         for (int index = 0; index < count; ++index) {
            // Names and values are paired by index, so both lists must line up.
            if (input.mr("propertyname", index).ToLower().Equals("listid_id")) {
               listId = input.mr("propertyvalue", index);
               continue;
            }
            else {
               if (input.mr("propertyname", index).ToLower().Equals("entityid_id")) {
                  entityId = input.mr("propertyvalue", index);
               }
            }
         }
         // Both checks run before any request is built, so a missing id sends nothing.
         if (BYn.kj(listId)) {
            throw Bni.i("RemoveMemberListException", "The ListId_Id is null or empty");
         }
         if (BYn.kj(entityId)) {
            throw Bni.i("RemoveMemberListException", "The EntityId_Id is null or empty");
         }
         SendRequest(input, listId, entityId);
      }
      protected internal void SendRequest(BuM input, string listId, string entityId) {
         // The URL is formed by q from f and the action name Execute.
         string url = q(f, "Execute");
         // SecurityElement.Escape turns markup characters in the ids into entities so they cannot
         // alter the request.
         string body = string.Format(requestTemplate, SecurityElement.Escape(listId), SecurityElement.Escape(entityId));
         // The text v builds from the InputNames.Q input is prepended to the body before BPd.U
         // receives it.
         this.J(BPd.U(((BPd) this).I, null, url, ((BPd) this).v(input.bQ(InputNames.Q)) + body));
      }
      /// <summary>
      /// OnElementEnd gets h and cjg rather than the elementName argument, and runs before base.p.
      /// An exception becomes a parse message in cjd only while cjd is empty.
      /// </summary>
      public override void p(string source, string elementName, string value, bool flag) {
         try {
            OnElementEnd(h.ToString(), cjg, cjf.ToString());
            base.p(source, elementName, value, flag);
         }
         catch (Exception ex) {
            if (BYn.kj(cjd)) {
               RemoveMemberList2007Operation self = this;
               string format = "The XML could not be parsed: {0}";
               string[] args = new string[1];
               args[0] = BYn.On(ex);
               ((BPd) self).cjd = BYn.SJ(format, args);
            }
         }
      }
      /// <summary>
      /// Success sets the flag and flushes. The "false" at InputNames.WQ is written only if no
      /// ExecuteResponse closed before it.
      /// </summary>
      protected internal void OnElementEnd(string path, string elementName, string text) {
         // Paths are lowercased before comparing, so letter case in the reply's element names does
         // not matter.
         if (path.ToLower().Equals("/envelope/body/executeresponse")) {
            succeeded = true;
            output.mu("success", "true");
            output.YG();
         }
         else {
            if (path.ToLower().Equals(InputNames.WQ) && !succeeded) {
               output.mu("success", "false");
            }
         }
      }
   }
}
