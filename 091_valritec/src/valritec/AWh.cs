/*
 * Builds one batched Execute request that creates a range of entities, each with its own entity
 * set, properties and key part, then reads the batched response through parse callbacks. fT saves
 * the request as context, runs F and calls BuildRequest. BuildRequest formats one create item per
 * index and passes the wrapped envelope to t. The h and A overrides feed OnElementStart and
 * OnElementEnd. These share flags for the open response item and fault, and write success, the
 * returned id and error details into context.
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
	class AWh : AeT, VV {
		/// <summary>
		/// Held so the parse callbacks, which get no request, can store their outputs on it.
		/// </summary>
		internal Amj context;
		/// <summary>
		/// Returns a descriptor of inputs and outputs built by appending lines to an AUm; the
		/// request is not consulted.
		/// </summary>
		public string wD() {
			AUm info = new AUm();
			info.gE("<rsb:info                          desc='Adds given entities.'>");            
			info.gE(AeV.f);
			info.gE("<input name='multiplerequestname#' desc='The name of each request in a multiple request.' required='true' />");
			info.gE("<input name='entityset:*'          desc='The entity set to add to, the attribute value must match to requestname,' required='true' />");
			info.gE("<input name='newid:*'              desc='The new key id of record.' />");
			info.gE("<input name='propertyname:*'       desc='The name of a property to insert, the attribute value must match to requestname.' />");
			info.gE("<input name='propertyvalue:*'      desc='The value of the property to insert. Use the index# to match the name and data, the attribute value must match to requestname.' />");
			info.gE("<input name='propertytype:*'       desc='The type of property you are inserting. For example, Edm.String, the attribute value must match to requestname.' />");
			info.gE("<input name='entitycount'          desc='The number of entity to add' required='true' />");
			info.gE("<input name='entitystartIndex'     desc='The start index of entity to add' required='true' />");
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server’s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server’s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("");			
			info.gE("<output name='success'             desc='Whether or not the entity was added.' />");
			info.gE("<output name='id'                  desc='Id of the new entity.' />");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void fT(Amj request) {
			// Assigned before F and BuildRequest, so that context refers to this request whenever
			// the response handlers run.
			context = request;
			this.F(request);
			this.BuildRequest(request);
		}
		protected internal void BuildRequest(Amj request) {
			string target = AeT.k(this.p);
			// Start 2 and count 2 give end 4, so items for indexes 2 and 3 are built; a count of 0
			// or less sends an envelope with no items.
			int count = Any.kw(request.Vf("entitycount"), 0);
			int start = Any.kw(request.Vf("entitystartIndex"), 0);
			int end = start + count;
			string body = "";
			for (int index = start; index < end; index++) {
				// Each index maps to a request name through Mr, and that name keys every other
				// per-item input.
				string requestName = request.Mr(AFi.b, index);
				// The key is AFi.v, a colon and the request name, so request name r1 reads the
				// input named AFi.v followed by :r1.
				string entitySet = request.Vf(AFi.v + ":" + requestName);
				// Checked on every pass because each item has its own entity set; the first empty
				// one throws before anything is sent.
				if (Any.Rx(entitySet))
  				throw AWp.a("CoreException", "The EntitySet attribute is null or empty");
  				// Properties and the key part are both derived from the same request name, so they
  				// line up with the entity set just read.
  				string properties = AeT.G(request, requestName);
  				string createRequest = FormatCreateRequest(entitySet, properties, AeT.H(request, requestName));
  				body += createRequest;
			}
			// H wraps all items once; T chooses whether the output of v is prepended before the
			// envelope goes to t.
			string envelope = this.H(body);
			if (! base.T) {
				this.t(AeT.G(cgq, target, AeT.m("Execute", false), envelope));
				return;
			}
			this.t(AeV.k(cgq, null, target, this.v(request.Vf(AFi.N), "Execute", target, false) + envelope));
		}
		private string FormatCreateRequest(string entitySet, string properties, string keyPart) {
			// In the cgr template, {0} is the entity set, {1} the properties, {2} the key part,
			// {3} the type CreateRequest and {4} the request name Create.
			string result = String.Format(AeT.cgr, entitySet, properties, keyPart, "CreateRequest", "Create");
			return result;
		}
		public override void A(string uri, string localName, string qualifiedName, bool empty) {
			try {
				// Called before base.A so cgn and cgo are read before the base end handling; the
				// empty flag is not passed on.
				this.OnElementEnd(cgn.ToString(), localName, cgo.ToString());
				base.A(uri, localName, qualifiedName, empty);
			} 
			catch (System.Exception ex) {
				// Only the first error message is kept; later exceptions are swallowed and parsing
				// continues.
				if (Any.Rx(cgm))
 				cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(ex));
 			}
		}
		public override void h(string uri, string localName, string qualifiedName, bool empty) {
			try {
				// Base start handling runs first, then OnElementStart sees cgp rather than the
				// localName argument.
				base.h(uri, localName, qualifiedName, empty);
				this.OnElementStart(cgn.ToString(), cgp);
			} 
			catch (System.Exception ex) {
				if (Any.Rx(cgm))
 				cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(ex));
 			}
		}
		protected internal void OnElementStart(string uri, string localName) {
			localName = this.x(localName);
			if (localName.Equals("ExecuteMultipleResponseItem")) {
				inResponseItem = true;
			}
			if (localName.Equals("Fault")) {
				this.inFault = true;
			}
		}
		protected internal void OnElementEnd(string uri, string localName, string text) {
			localName = this.x(localName);
			if (inResponseItem) {
				// Each value that closes inside an item commits success=true with its text stored
				// as the AFi.qb output.
				if (localName.Equals("value")) {
					hasValue = true;
					context.Mu("success", "true");
					context.Mu(AFi.qb, text);
					context.Nb();
				}		
				if (localName.Equals("ExecuteMultipleResponseItem")) {
					// An item that closed with no value still commits one output with
					// success=false, so each item is reported.
					if (!hasValue) {
						context.Mu("success", "false");
						context.Nb();
					}
					// Both flags reset so the next item is judged on its own elements.
					inResponseItem = false;
					hasValue = false;
				}
				if (localName.Equals("Fault")) {
					this.inFault = false;
				}
			}
			// Error code and message are stored with Mu only, so they join whichever output the
			// next Nb commits.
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
		/// Parse state for the open response item and fault, reset when the item closes.
		/// </summary>
		private bool hasValue = false;
		private bool inResponseItem = false;
		private bool inFault = false;
	}
}
