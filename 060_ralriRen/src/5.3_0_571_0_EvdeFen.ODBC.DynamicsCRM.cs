/*
 * Removes nothing and adds nothing locally: it turns a run of indexed request inputs into one
 * batched update call and turns the reply into one output row per reply item. Qh keeps the input
 * collection as output, calls x on it, then runs UpdateEntities, which formats one update request
 * per request name, joins them in index order, wraps them with q and sends the result along one of
 * two paths chosen by R. The parse callbacks p and D forward each element end and start to
 * OnElementEnd and OnElementStart, which share three flags to track where the reader is inside the
 * reply.
 */
using System;
using System.Security;

using rsscm150I;
using ralriRen;

namespace ralriRen {
   internal class UpdateEntitiesOperation: BPk, wT {
      /// <summary>
      /// Set when a Response element ends inside the current ExecuteMultipleResponseItem and
      /// cleared when that item ends, so each item starts unanswered.
      /// </summary>
      private bool responseFound = false;
      /// <summary>
      /// True between the start and end of an ExecuteMultipleResponseItem; only while it holds can
      /// OnElementEnd write success rows.
      /// </summary>
      private bool inResponseItem = false;
      /// <summary>
      /// Set at the start of a Fault element and cleared when that Fault ends inside a response
      /// item; while it holds, ErrorCode and Message text are copied into output.
      /// </summary>
      private bool inFault = false;
      /// <summary>
      /// Is the same object handed to Qh, so reply rows are written into the collection that
      /// carried the inputs.
      /// </summary>
      internal BuM output;
      /// <summary>
      /// Returns the description markup; the entitycount and entitystartIndex inputs declared here
      /// are the names UpdateEntities reads.
      /// </summary>
      public string NV() {
         BEA info = new BEA();
         info.tD("<rsb:info                         desc='Update given entities.'>");
         info.tD(BPd.ciy);
         info.tD("<input name='multiplerequestname#' desc='The name of each request in a multiple request.' required='true' />");
         info.tD("<input name='entityset:*'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
         info.tD("<input name='entityid:*'           desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
         info.tD("<input name='propertyname:*'       desc='The name of a property to update, the attribute value must match to requestname.' />");
         info.tD("<input name='propertyvalue:*'      desc='The value of the property to update. Use the index# to match the name and data, the attribute value must match to requestname.' />");
         info.tD("<input name='propertytype:*'       desc='The type of property you are updating. For example, Edm.String, the attribute value must match to requestname.' />");
         info.tD("<input name='entitycount'          desc='The number of entity to update' required='true' />");
         info.tD("<input name='entitystartIndex'     desc='The start index of entity to update' required='true' />");
         info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.tD("");
         info.tD("<output name='success'             desc='Whether or not the entity was updated.' />");
         info.tD("<output name='id'                  desc='Id of the entity.' />");
         info.tD("</rsb:info>");
         string e = info.ToString();
         return e;
      }

      public void Qh(BuM input) {
         // Assigned first because OnElementEnd writes every reply row through output.
         output = input;
         x(output);
         this.UpdateEntities(input);
      }

      protected internal void UpdateEntities(BuM input) {
         string url = k(((BPd) this).f);
         int count = BYn.T(input.bQ("entitycount"), 0);
         int start = BYn.T(input.bQ("entitystartIndex"), 0);
         // Exclusive upper bound: with entitystartIndex 2 and entitycount 3 the loop visits
         // indices 2, 3 and 4; a count of zero or less builds no requests, yet a wrapped empty
         // body is still sent.
         int end = start + count;
         string requests = "";
         for (int index = start; index < end; ++index) {
            // The name found at this index is the key suffix under which the entity set and the
            // other per-request inputs are looked up.
            string requestName = input.mr(InputNames.i, index);
            string entitySet = input.bQ(InputNames.c + ":" + requestName);
            // One request whose entity set BYn.kj rejects aborts the whole batch before anything
            // is sent.
            if (BYn.kj(entitySet)) {
               throw Bni.i("CoreException", "The EntitySet attribute is null or empty");
            }
            string entityId = input.bQ("entityId:" + requestName);
            // Property markup comes from T for this request name and is inserted unchanged; only
            // the entity set and id are escaped in BuildUpdateRequest.
            string properties = T(input, requestName);
            string request = this.BuildUpdateRequest(entitySet, properties, entityId);
            requests = requests + request;
         }
         // All requests are wrapped by q into one body, so the batch goes out as a single Execute
         // call.
         string body = this.q(requests);
         // R picks the path: one passes the body to BPk.x with an Execute header from BPk.U, the
         // other prepends the text w builds from the InputNames.Q input and passes it to BPd.U.
         if (((BPd) this).R) {
            J(BPk.x(((BPd) this).I, url, BPk.U("Execute", false), body));
         }
         else {
            J(BPd.U(((BPd) this).I, null, url, this.w(input.bQ(InputNames.Q), "Execute", url, false) + body));
         }
      }
      private string BuildUpdateRequest(string entitySet, string properties, string entityId) {
         string template = BPk.G;
         // Fills BPk.G placeholders 0 to 4 with the escaped entity set, the property markup, the
         // escaped id and the fixed names UpdateRequest and Update; SecurityElement.Escape turns
         // characters such as < and & into entities so values cannot break the markup.
         string request = string.Format(template, SecurityElement.Escape(entitySet), properties, SecurityElement.Escape(entityId), "UpdateRequest", "Update");
         return request;
      }
      /// <summary>
      /// OnElementEnd runs before base.p, so it sees h and cjf as they stand before the base class
      /// handles the end. An exception becomes a parse message in cjd only while cjd is still
      /// empty, so the first failure is kept.
      /// </summary>
      public override void p(string source, string elementName, string value, bool flag) {
         try {
            this.OnElementEnd(h.ToString(), elementName, cjf.ToString());
            base.p(source, elementName, value, flag);
         }
         catch (Exception ex) {
            if (BYn.kj(cjd)) {
               UpdateEntitiesOperation self = this;
               string format = "The XML could not be parsed: {0}";
               string[] args = new string[1];
               args[0] = BYn.On(ex);
               ((BPd) self).cjd = BYn.SJ(format, args);
            }
         }
      }
      public override void D(string source, string elementName, string value, bool flag) {
         try {
            base.D(source, elementName, value, flag);
            // Runs after base.D, so OnElementStart gets h and cjg as already updated for the new
            // element.
            this.OnElementStart(((BPd) this).h.ToString(), ((BPd) this).cjg);
         }
         catch (Exception ex) {
            if (BYn.kj(((BPd) this).cjd)) {
               UpdateEntitiesOperation self = this;
               string format = "The XML could not be parsed: {0}";
               string[] args = new string[1];
               args[0] = BYn.On(ex);
               ((BPd) self).cjd = BYn.SJ(format, args);
            }
         }
      }

      protected internal void OnElementStart(string path, string elementName) {
         // Both handlers pass names through q before comparing, so start and end checks compare
         // the same form.
         elementName = ((BPd) this).q(elementName);
         if (elementName.Equals("ExecuteMultipleResponseItem")) {
            inResponseItem = true;
         }
         if (elementName.Equals("Fault")) {
            inFault = true;
         }
      }

      /// <summary>
      /// Trace for two items, the first holding a Response and the second a Fault with ErrorCode
      /// and Message: success true is written when the first Response ends; errors_statuscode and
      /// errors_message are written while inFault holds; success false is written when the second
      /// item ends with no Response.
      /// </summary>
      protected internal void OnElementEnd(string path, string elementName, string text) {
         elementName = ((BPd) this).q(elementName);
         if (inResponseItem) {
            if (elementName.Equals("Response")) {
               responseFound = true;
               output.mu("success", "true");
               output.YG();
            }
            else {
               if (elementName.Equals("ExecuteMultipleResponseItem")) {
                  // Only an item that closes with no Response inside it yields the false row.
                  if (!responseFound) {
                     output.mu("success", "false");
                     output.YG();
                  }
                  // Resetting both flags here keeps one item's state from leaking into the next.
                  inResponseItem = false;
                  responseFound = false;
               }
               else {
                  if (elementName.Equals("Fault")) {
                     // This runs before the inFault block below, so the end of the Fault element
                     // itself writes no error field.
                     inFault = false;
                  }
               }
            }
         }
         // No YG call follows these values here; in the trace above the next YG is the one for the
         // false row at item end.
         if (inFault) {
            if (elementName.Equals("ErrorCode")) {
               output.mu("errors_statuscode", text);
            }
            if (elementName.Equals("Message")) {
               output.mu("errors_message", text);
            }
         }
      }
   }
}
