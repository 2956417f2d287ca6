/*
 * Builds one batched Execute request that deletes a range of entities, then reads the batched
 * response through element start and end callbacks. fT stores the request as context, runs F, and
 * calls BuildRequest. BuildRequest wraps one delete item per index in an envelope and hands it to
 * t. As elements are parsed, h and A feed OnElementStart and OnElementEnd. These share three flags
 * that track the open response item and fault, and write success and error values into context.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using System.Resources;
using System.Management;
using valritec;

namespace valritec {
	class AWU : AeT, VV {
		/// <summary>
		/// Kept from fT so the parse callbacks, which receive no request, have somewhere to write
		/// their outputs.
		/// </summary>
		private Amj context;
		/// <summary>
		/// Assembles a descriptor of the accepted inputs and produced outputs by appending lines to
		/// an AUm and returning its string form; the request is not read here.
		/// </summary>
		public string wD() {
			AUm info = new AUm();
			info.gE("<rsb:info                         desc='Update given entities.'>");            
			info.gE(AeV.f);
			info.gE("<input name='entityset'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
			info.gE("<input name='entityid:*'         desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
			info.gE("<input name='entitycount'        desc='The number of entity id to delete' required='true' />");
			info.gE("<input name='entitystartIndex'   desc='The start index of entity to delete' required='true' />");
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server’s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server’s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("");			
			info.gE("<output name='success'             desc='Whether or not the entity was updated.' />");
			info.gE("<output name='id'                  desc='Id of the entity.' />");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void fT(Amj request) {
			// Set first because OnElementEnd writes every output through context, so it must refer
			// to this request before any response is parsed.
			context = request;
			this.F(request);
			this.BuildRequest(request);
		}
		protected internal void BuildRequest(Amj request) {
			// With entitystartIndex 5 and entitycount 3, end is 8 and the loop reads indexes 5, 6
			// and 7; a count of 0 or less leaves the loop unrun and the body empty.
			string target = AeT.k(this.p);
			int count = Any.kw(request.Vf("entitycount"), 0);
			int start = Any.kw(request.Vf("entitystartIndex"), 0);
			int end = start + count;
			string body = "";
			// The entity set is read once and shared by every delete item in the batch.
			string entitySet = request.Vf(AFi.v);
			for (int index = start; index < end; index++) {
				string id, deleteRequest;
				// entitySet does not change inside the loop, so this check throws on the first
				// pass or not at all; when the loop does not run, an empty entity set raises no
				// error.
				if (Any.Rx(entitySet))
  				throw AWp.a("CoreException", "The EntitySet attribute is null or empty");
  				// The id key is built from the index, so index 5 reads entityid:request5.
  				id = request.Vf("entityid:request" + index);
  				// entitySet fills {0}, the LogicalName, and id fills {1}, the Id; items are
  				// appended in index order.
  				deleteRequest = Any.ky(AWU.DeleteRequestTemplate, new string[] { entitySet, id });
  				body += deleteRequest;
			}
			// H wraps the concatenated items once; T then chooses which of two calls passes the
			// envelope to t.
			string envelope = this.H(body);
			if (! T) {
				this.t(AeT.G(cgq, target, AeT.m("Execute", false), envelope));
				return;
			}
			// When T holds, the output of v, given the AFi.N input and the Execute action, is
			// prepended to the envelope.
			this.t(AeV.k(cgq, null, target, this.v(request.Vf(AFi.N), "Execute", target, false) + envelope));
		}
		public override void A(string uri, string localName, string qualifiedName, bool empty) {
			try {
				// OnElementEnd runs before base.A, so it reads cgn and cgo as they stand before
				// the base end-tag handling.
				OnElementEnd(cgn.ToString(), localName, cgo.ToString(), empty);
				base.A(uri, localName, qualifiedName, empty);
			}
			catch (System.Exception ex) {
				// Only the first failure is kept in cgm; later exceptions are caught and dropped,
				// and parsing is not stopped.
				if (Any.Rx(cgm))
 				cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(ex));
 			}
		}
		public override void h(string uri, string localName, string qualifiedName, bool empty) {
			try {
				// Here base.h runs first, the reverse of A, and OnElementStart is given cgp rather
				// than the localName argument.
				base.h(uri, localName, qualifiedName, empty);
				this.OnElementStart(cgn.ToString(), cgp);
			} 
			catch (System.Exception ex) {
				if (Any.Rx(cgm))
 				cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(ex));
 			}
		}
		protected internal void OnElementStart(string uri, string localName) {
			// Names pass through x before comparison, and the string comparisons are exact and
			// case-sensitive.
			localName = this.x(localName);
			if (localName.Equals("ExecuteMultipleResponseItem")) {
				inResponseItem = true;
			}
			if (localName.Equals("Fault")) {
				this.inFault = true;
			}
		}
		protected internal void OnElementEnd(string uri, string localName, string text, bool empty) {
			localName = this.x(localName);
			if (inResponseItem) {
				// A Response that closes with content marks the item a success and commits it with
				// Nb.
				if (localName.Equals("Response") && !empty) {
					hasResponse = true;
					context.Mu("success", "true");
					context.Nb();
				}		
				if (localName.Equals("ExecuteMultipleResponseItem")) {
					// An item that closes without a non-empty Response still commits
					// success=false, so every item commits at least one output.
					if (!hasResponse) {
						context.Mu("success", "false");
						context.Nb();
					}
					// Both flags reset so the next item starts with no carried-over state.
					inResponseItem = false;
					hasResponse = false;
				}
				if (localName.Equals("Fault")) {
					this.inFault = false;
				}
			}
			// ErrorCode and Message are set with Mu but not committed here, so they go out with
			// the next Nb call.
			if (this.inFault) {
				if (localName.Equals("ErrorCode")) {
					context.Mu("errors_statuscode", text);
				}
		
				if (localName.Equals("Message")) {
					context.Mu("errors_message", text);
				}
			}
		}
		/// <summary>
		/// Parse state carried between the start and end callbacks for the item and fault currently
		/// open.
		/// </summary>
		private bool hasResponse = false;
		private bool inResponseItem = false;
		private bool inFault = false;
		/// <summary>
		/// {0} is the entity logical name and {1} the id, filled by ky in that order.
		/// </summary>
		private static string DeleteRequestTemplate = @"
  <c:OrganizationRequest i:type=""a:DeleteRequest"">
    <a:Parameters>
      <a:KeyValuePairOfstringanyType>
        <b:key>Target</b:key>
        <b:value i:type=""a:EntityReference"">
          <a:Id>{1}</a:Id>
          <a:LogicalName>{0}</a:LogicalName>
          <a:RelatedEntities xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
        </b:value>
      </a:KeyValuePairOfstringanyType>
    </a:Parameters>
    <a:RequestId i:nil=""true"" />
    <a:RequestName>Delete</a:RequestName>
  </c:OrganizationRequest>";
	}
}
