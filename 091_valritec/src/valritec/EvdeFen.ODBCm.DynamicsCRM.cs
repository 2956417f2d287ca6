/*
 * These classes each describe an operation's inputs and outputs, build a SOAP Execute request from
 * input values, send it, and write the response back as "success" and error values on the same Amj
 * object that supplied the input. fT stores the input in item and calls F. It then reads and
 * checks the values, and SendRequest (SendUpdateRequests for updates) fills a request template
 * with XML-escaped values and hands the text to t. The overrides A and h pass element events to
 * OnElementEnd and OnElementStart, which keep per-response state in private bool fields. The
 * AeT-based classes use the 2011 Contracts namespaces and choose between two send paths on T; the
 * AeF-based legacy classes use the 2007 WebServices namespace and have one path.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using System.Security;
namespace valritec
{
	/// <summary>
	/// Sends one batched Execute call that updates several entities, each named by a request name,
	/// and records one success value per response item.
	/// </summary>
	internal class UpdateEntitiesOperation: AeT, VV
	{
		/// <summary>
		/// Holds the input object so that the parse callbacks can write results into it; fT must
		/// set it before any response element is handled.
		/// </summary>
		internal Amj item;
		/// <summary>
		/// Passes each rsb:info fragment to gE in order and returns info.ToString(); the descriptor
		/// lists the inputs, including the shared proxy and firewall settings, and the success and
		/// id outputs.
		/// </summary>
		public string wD()
		{
			AUm info = new AUm();
			info.gE("<rsb:info                         desc='Update given entities.'>");
			info.gE(AeV.f);
			info.gE("<input name='multiplerequestname#' desc='The name of each request in a multiple request.' required='true' />");
			info.gE("<input name='entityset:*'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
			info.gE("<input name='entityid:*'           desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
			info.gE("<input name='propertyname:*'       desc='The name of a property to update, the attribute value must match to requestname.' />");
			info.gE("<input name='propertyvalue:*'      desc='The value of the property to update. Use the index#"+" to match the name and data, the attribute value must match to requestname.' />"
			);
			info.gE("<input name='propertytype:*'       desc='The type of property you are updating. For example"+", Edm.String, the attribute value must match to requestname.' />"
			);
			// entitycount and entitystartIndex together set the index range that
			// SendUpdateRequests loops over.
			info.gE("<input name='entitycount'          desc='The number of entity to update' required='true' />"
			);
			info.gE("<input name='entitystartIndex'     desc='The start index of entity to update' required='true'"+" />"
			);
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. "+"Zero (0) means no timeout.' default='60' />"
			);
			// The same proxy and firewall input blocks appear word for word in every descriptor in
			// this file.
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used fo"+"r the request.' source='proxy_server' /><input name='proxy_auto'"+"        desc='Whether or not Proxy should be detected from W"+"indows system settings. This takes precedence over other proxy "+"settings and is not available in Java.' source='proxy_auto' valu"+"e='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        des"+"c='Port number of the proxy server.' source='proxy_port' /><input "+"name='proxy_user'        desc='User ID used to authenticate with t"+"he proxy server.' source='proxy_user' /><input name='proxy_password'"+"    desc='Password used to authenticate with the proxy serv"+"er.' source='proxy_password' /><input name='proxy_authscheme'  desc='"+"The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PRO"+"PRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   "+"desc='The proxy authentication token.' /><input name='proxy_ssltype' "+"    desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEV"+"ER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' s"+"ource='firewall_host' /><input name='firewall_port'     desc='Port number"+" of the firewall.' source='firewall_port' /><input name='firewall_user'"+"     desc='User ID used to authenticate with the firewall.' source="+"'firewall_user' /><input name='firewall_password' desc='Password used "+"to authenticate with the firewall.' source='firewall_password' /><inp"+"ut name='firewall_type'     desc='The type of the firewall.' values='"+"NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("");
			info.gE("<output name='success'             desc='Whether or not the entity was updated.' />");
			info.gE("<output name='id'                  desc='Id of the entity.' />");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		/// <summary>
		/// The order matters: item is assigned first, then F runs on the input, and only then are
		/// the requests built and sent.
		/// </summary>
		public void fT(Amj input)
		{
			item = input;
			base.F(input);
			this.SendUpdateRequests(input);
		}
		/// <summary>
		/// Builds one request fragment per index from the start index up to the end index, and
		/// passes the joined fragments through H to form the body. The body is then sent over one
		/// of two paths. If any index lacks an entity set, it throws before anything is sent, so a
		/// batch never goes out partly built.
		/// </summary>
		protected internal void SendUpdateRequests(Amj input)
		{
			string serviceUrl = AeT.k(this.p);
			int entityCount = Any.kw(input.Vf("entitycount"), 0);
			int startIndex = Any.kw(input.Vf("entitystartIndex"), 0);
			// Example: entitystartIndex 2 and entitycount 3 give endIndex 5, so indexes 2, 3 and 4
			// are processed. With a count of 0, the loop does not run and an empty string goes to
			// H.
			int endIndex = startIndex + entityCount;
			string requests = "";
			for (int index = startIndex; index < endIndex; index++)
			{
				// The request name found at this index keys every per-request attribute below, as
				// in "<AFi.v>:<requestName>".
				string requestName = input.Mr(AFi.b, index);
				string entitySet = input.Vf(AFi.v + ":" + requestName);
				// Throws a CoreException when Any.Rx holds for the entity set.
				if (Any.Rx(entitySet))
				{
					throw AWp.a("CoreException", "The EntitySet attribute is null or empty", new object[0]);
				}
				// The key is built here as "entityId:" plus the request name, and the result is
				// escaped later in FormatUpdateRequest.
				string entityId = input.Vf("entityId:" + requestName);
				// AeT.G builds the attribute text for this request name; it is inserted into the
				// template unescaped.
				string attributes = AeT.G(input, requestName);
				// Fragments are joined in index order with no separator, so their order in the
				// batch follows the index range.
				requests += this.FormatUpdateRequest(entitySet, attributes, entityId);
			}
			string body = this.H(requests);
			// When T holds, the body is wrapped through AeT.G with AeT.m("Execute", false).
			// Otherwise the result of v for the input's AFi.N value is placed directly before the
			// body and passed to AeV.k. Either way, the result goes to t.
			if (T)
			{
				this.t(AeT.G(cgq, serviceUrl, AeT.m("Execute", false), body));
			}
			else
			{
				this.t(AeV.k(cgq, null, serviceUrl, this.v(input.Vf(AFi.N), "Execute", serviceUrl, false) + body));
			}
		}
		/// <summary>
		/// Fills AeT.cgr with five values in placeholder order: {0} entity set, {1} attributes, {2}
		/// entity id, {3} "UpdateRequest", {4} "Update".
		/// </summary>
		private string FormatUpdateRequest(string entitySet, string attributes, string entityId)
		{
			string template = AeT.cgr;
			object[] values = new object[5];
			// SecurityElement.Escape replaces the XML special characters, so an entity set of
			// "a&b" becomes "a&amp;b". The id is treated the same way, but the attributes are not.
			values[0] = SecurityElement.Escape(entitySet);
			values[1] = attributes;
			values[2] = SecurityElement.Escape(entityId);
			values[3] = "UpdateRequest";
			values[4] = "Update";
			return string.Format(template, values);
		}
		/// <summary>
		/// Handles an element-end event. OnElementEnd runs before base.A, so it reads cgn, cgo and
		/// the name argument as they stand when A is entered.
		/// </summary>
		public override void A(string scope, string name, string value, bool flag)
		{
			try
			{
				this.OnElementEnd(cgn.ToString(), name, cgo.ToString());
				base.A(scope, name, value, flag);
			}
			catch (System.Exception ex)
			{
				// Any exception from either call is swallowed here. A parse message is written to
				// cgm only when Any.Rx holds for cgm, so a later failure does not replace a
				// message already stored.
				if (Any.Rx(cgm))
				{
					string[] args = new string[1];
					args[0] = Any.Qa(ex);
					this.cgm = Any.ky("The XML could not be parsed: {0}", args);
				}
			}
		}
		/// <summary>
		/// Handles an element-start event. Unlike A, it calls base.h first and then OnElementStart,
		/// so OnElementStart sees cgn and cgp as they are after base.h returns.
		/// </summary>
		public override void h(string scope, string name, string value, bool flag)
		{
			try
			{
				base.h(scope, name, value, flag);
				OnElementStart(cgn.ToString(), cgp);
			}
			catch (System.Exception ex)
			{
				if (Any.Rx(cgm))
				{
					string[] args = new string[1];
					args[0] = Any.Qa(ex);
					this.cgm = Any.ky("The XML could not be parsed: {0}", args);
				}
			}
		}
		/// <summary>
		/// Sets the flags that OnElementEnd depends on: entering ExecuteMultipleResponseItem opens
		/// a response item, and entering Fault opens a fault. The name is compared only after
		/// passing through x.
		/// </summary>
		protected internal void OnElementStart(string path, string name)
		{
			name = this.x(name);
			if (name.Equals("ExecuteMultipleResponseItem"))
			{
				inResponseItem = true;
			}
			if (name.Equals("Fault"))
			{
				inFault = true;
			}
		}
		/// <summary>
		/// Turns element ends into results. Inside a response item, a closing Response writes
		/// success "true" and calls Nb. A closing ExecuteMultipleResponseItem with no Response seen
		/// writes success "false", calls Nb, and resets both item flags for the next item. While in
		/// a fault, ErrorCode and Message text go to the errors fields.
		/// </summary>
		protected internal void OnElementEnd(string path, string name, string text)
		{
			name = this.x(name);
			if (inResponseItem)
			{
				if (name.Equals("Response"))
				{
					responseReceived = true;
					item.Mu("success", "true");
					item.Nb();
				}
				else if (name.Equals("ExecuteMultipleResponseItem"))
				{
					// Example: an item that contains Fault with ErrorCode and Message but no
					// Response. Both error fields are written when those elements close, so they
					// are already set when success "false" is written and Nb is called here.
					if (!responseReceived)
					{
						item.Mu("success", "false");
						item.Nb();
					}
					inResponseItem = false;
					responseReceived = false;
				}
				else if (name.Equals("Fault"))
				{
					inFault = false;
				}
			}
			// inFault is cleared only inside the response-item block, so a Fault closing outside a
			// response item leaves it set.
			if (inFault)
			{
				if (name.Equals("ErrorCode"))
				{
					item.Mu("errors_statuscode", text);
				}
				if (name.Equals("Message"))
				{
					item.Mu("errors_message", text);
				}
			}
		}
		/// <summary>
		/// responseReceived and inResponseItem hold per-item state between element events and are
		/// reset at the end of each ExecuteMultipleResponseItem; this object carries them across
		/// the whole response.
		/// </summary>
		private bool responseReceived = false;
		private bool inResponseItem = false;
		private bool inFault = false;
	}

	/// <summary>
	/// Sends a single RemoveItemCampaign Execute request for one campaign id and one entity id,
	/// using the 2011 Contracts request shape.
	/// </summary>
	internal class RemoveCampaignItemOperation: AeT, VV
	{
		private Amj item;
		public string wD()
		{
			AUm info = new AUm();
			info.gE("<rsb:info                    desc='Remove campaignitem in list.'>");
			info.gE(AeV.f);
			info.gE("<input name='campaignid'         desc='campaignid' />");
			info.gE("<input name='entityid'       desc='entityid' />");
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. "+"Zero (0) means no timeout.' default='60' />");
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used fo"+"r the request.' source='proxy_server' /><input name='proxy_auto'"+"        desc='Whether or not Proxy should be detected from W"+"indows system settings. This takes precedence over other proxy "+"settings and is not available in Java.' source='proxy_auto' valu"+"e='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        des"+"c='Port number of the proxy server.' source='proxy_port' /><input "+"name='proxy_user'        desc='User ID used to authenticate with t"+"he proxy server.' source='proxy_user' /><input name='proxy_password'"+"    desc='Password used to authenticate with the proxy serv"+"er.' source='proxy_password' /><input name='proxy_authscheme'  desc='"+"The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PRO"+"PRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   "+"desc='The proxy authentication token.' /><input name='proxy_ssltype' "+"    desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEV"+"ER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' s"+"ource='firewall_host' /><input name='firewall_port'     desc='Port number"+" of the firewall.' source='firewall_port' /><input name='firewall_user'"+"     desc='User ID used to authenticate with the firewall.' source="+"'firewall_user' /><input name='firewall_password' desc='Password used "+"to authenticate with the firewall.' source='firewall_password' /><inp"+"ut name='firewall_type'     desc='The type of the firewall.' values='"+"NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred "+"data to this file.'/>");
			info.gE("");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		/// <summary>
		/// Finds the campaign and entity ids among the indexed propertyname and propertyvalue
		/// pairs, checks both, and sends one request.
		/// </summary>
		public void fT(Amj input)
		{
			this.item = input;
			this.F(input);
			// The loop reads propertyvalue at the same index as each matching propertyname, so the
			// two lists must line up by index.
			int count = input.Vw("propertyname");
			string campaignId = "";
			string entityId = "";
			for (int index = 0; index < count; index++)
			{
				// Names match without regard to case because of ToLower. If a name repeats, the
				// later index wins because each match overwrites the earlier value.
				if (input.Mr("propertyname", index).ToLower().Equals("campaignid_id"))
				{
					campaignId = input.Mr("propertyvalue", index);
				}
				else if (input.Mr("propertyname", index).ToLower().Equals("entityid"))
				{
					entityId = input.Mr("propertyvalue", index);
				}
			}
			// Both checks run before SendRequest, so a missing id throws a
			// RemoveCampaignItemException and no request is sent.
			if (Any.Rx(campaignId))
			{
				throw AWp.a("RemoveCampaignItemException", "The CampaignId"+"_Id is"+" null or e"+"mpty.", 
				new object[0]);
			}
			if (Any.Rx(entityId))
			{
				throw AWp.a("RemoveCampaignItemException", "The EntityId"+" is null"+" or empty.", 
				new object[0]);
			}
			this.SendRequest(input, campaignId, entityId, "");
		}
		/// <summary>
		/// The last parameter is not read in the body; the two ids are escaped and placed into {0}
		/// and {1} of RequestTemplate.
		/// </summary>
		protected internal void SendRequest(Amj input, string campaignId, string entityId, string unused)
		{
			string serviceUrl = AeT.k(this.p);
			string body = string.Format(RequestTemplate, (object)SecurityElement.Escape(campaignId), (object)SecurityElement.Escape(entityId));
			// Uses the same two send paths on T as the update operation.
			if (T)
			{
				this.t(AeT.G(cgq, serviceUrl, AeT.m("Execute", false), body));
			}
			else
			{
				this.t(AeV.k(cgq, null, serviceUrl, this.v(input.Vf(AFi.N), "Execute", serviceUrl, false) + body));
			}
		}
		/// <summary>
		/// Unlike the update operation, this passes cgp as the name, and OnElementEnd here decides
		/// by path alone; h is not overridden.
		/// </summary>
		public override void A(string scope, string name, string value, bool flag)
		{
			try
			{
				OnElementEnd(cgn.ToString(), cgp, cgo.ToString());
				base.A(scope, name, value, flag);
			}
			catch (System.Exception ex)
			{
				if (Any.Rx(cgm))
				{
					string[] args = new string[1];
					args[0] = Any.Qa(ex);
					this.cgm = Any.ky("The XML could not be parsed: {0}", args);
				}
			}
		}
		/// <summary>
		/// A closing /envelope/body/executeresponse, matched without regard to case, sets
		/// succeeded, writes success "true" and calls Nb. A closing AFi.YN path writes success
		/// "false" only if no execute response was seen, and does not call Nb.
		/// </summary>
		protected internal void OnElementEnd(string path, string name, string text)
		{
			if (path.ToLower().Equals("/envelope/body/executeresponse"))
			{
				succeeded = true;
				this.item.Mu("success", "true");
				this.item.Nb();
			}
			else if (path.ToLower().Equals(AFi.YN) && !succeeded)
			{
				this.item.Mu("success", "false");
			}
		}
		/// <summary>
		/// Only ever set to true in this class, so once an execute response has ended, the AFi.YN
		/// branch stops writing "false".
		/// </summary>
		private bool succeeded = false;
		/// <summary>
		/// Holds only the SOAP Body and the closing Envelope tag; the envelope's opening comes from
		/// the text placed before it when sending. {0} and {1} are typed as guid values keyed
		/// CampaignId and EntityId.
		/// </summary>
		private static string RequestTemplate = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.c"+"om/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XML"+"Schema-instance\">\n      <request i:type=\"b:RemoveItemCampaignRequest\" "+"xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\""+"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters "+"xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Gene"+"ric\">\n          <a:KeyValuePairOfstringanyType>\n            <c:key>"+"CampaignId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://"+"schemas.microsoft.com/2003/10/Serialization/\">{0}</c:value>\n          </"+"a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n"+"            <c:key>EntityId</c:key>\n            <c:value i:type=\"d"+":guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{"+"1}</c:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Par"+"ameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName"+">RemoveItemCampaign</a:RequestName>\n      </request>\n    </Execute>\n"+"  </soap:Body>\n</soap:Envelope>"
		;
	}

	/// <summary>
	/// Removes a campaign item in the same way as RemoveCampaignItemOperation, but through AeF and
	/// the 2007 request shape.
	/// </summary>
	internal class LegacyRemoveCampaignItemOperation: AeF, VV
	{
		private Amj item;
		public string wD()
		{
			AUm info = new AUm();
			info.gE("<rsb:info                    desc='Remove campaignitem in list.'>");
			info.gE(AeV.f);
			info.gE("<input name='campaignid'         desc='campaignid' />");
			info.gE("<input name='entityid'       desc='entityid' />");
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. "+"Zero (0) means no timeout.' default='60' />");
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used fo"+"r the request.' source='proxy_server' /><input name='proxy_auto'"+"        desc='Whether or not Proxy should be detected from W"+"indows system settings. This takes precedence over other proxy "+"settings and is not available in Java.' source='proxy_auto' valu"+"e='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        des"+"c='Port number of the proxy server.' source='proxy_port' /><input "+"name='proxy_user'        desc='User ID used to authenticate with t"+"he proxy server.' source='proxy_user' /><input name='proxy_password'"+"    desc='Password used to authenticate with the proxy serv"+"er.' source='proxy_password' /><input name='proxy_authscheme'  desc='"+"The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PRO"+"PRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   "+"desc='The proxy authentication token.' /><input name='proxy_ssltype' "+"    desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEV"+"ER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' s"+"ource='firewall_host' /><input name='firewall_port'     desc='Port number"+" of the firewall.' source='firewall_port' /><input name='firewall_user'"+"     desc='User ID used to authenticate with the firewall.' source="+"'firewall_user' /><input name='firewall_password' desc='Password used "+"to authenticate with the firewall.' source='firewall_password' /><inp"+"ut name='firewall_type'     desc='The type of the firewall.' values='"+"NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred "+"data to this file.'/>");
			info.gE("");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		/// <summary>
		/// Uses the same id lookup and checks as RemoveCampaignItemOperation.fT: case-insensitive
		/// names, the last duplicate wins, and it throws before sending if an id is missing.
		/// </summary>
		public void fT(Amj input)
		{
			item = input;
			this.F(input);
			int count = input.Vw("propertyname");
			string campaignId = "";
			string entityId = "";
			for (int index = 0; index < count; index++)
			{
				if (input.Mr("propertyname", index).ToLower().Equals("campaignid_id"))
				{
					campaignId = input.Mr("propertyvalue", index);
				}
				else if (input.Mr("propertyname", index).ToLower().Equals("entityid"))
				{
					entityId = input.Mr("propertyvalue", index);
				}
			}
			if (Any.Rx(campaignId))
			{
				throw AWp.a("RemoveCampaignItemException", "The CampaignId"+"_Id is"+" null or e"+"mpty.", 
				new object[0]);
			}
			if (Any.Rx(entityId))
			{
				throw AWp.a("RemoveCampaignItemException", "The EntityId"+" is null"+" or empty.", 
				new object[0]);
			}
			SendRequest(input, campaignId, entityId, "");
		}
		/// <summary>
		/// Has a single send path: the URL comes from j with "Execute", and the result of k for the
		/// input's AFi.N value is placed directly before the formatted body.
		/// </summary>
		protected internal void SendRequest(Amj input, string campaignId, string entityId, string unused)
		{
			string serviceUrl = j(this.p, "Execute");
			string body = string.Format(RequestTemplate, (object)SecurityElement.Escape(campaignId), (object)SecurityElement.Escape(entityId));
			this.t(AeV.k(cgq, null, serviceUrl, this.k(input.Vf(AFi.N)) + body));
		}
		public override void A(string scope, string name, string value, bool flag)
		{
			try
			{
				OnElementEnd(cgn.ToString(), cgp, cgo.ToString());
				base.A(scope, name, value, flag);
			}
			catch (System.Exception ex)
			{
				if (Any.Rx(cgm))
				{
					string[] args = new string[1];
					args[0] = Any.Qa(ex);
					this.cgm = Any.ky("The XML could not be parsed: {0}", args);
				}
			}
		}
		/// <summary>
		/// Applies the same path-based success rule as RemoveCampaignItemOperation.OnElementEnd.
		/// </summary>
		protected internal void OnElementEnd(string path, string name, string text)
		{
			if (path.ToLower().Equals("/envelope/body/executeresponse"))
			{
				succeeded = true;
				item.Mu("success", "true");
				item.Nb();
			}
			else if (path.ToLower().Equals(AFi.YN) && !succeeded)
			{
				item.Mu("success", "false");
			}
		}
		private bool succeeded = false;
		/// <summary>
		/// In the 2007 shape, the ids are plain CampaignId and EntityId child elements of Request
		/// rather than typed key-value pairs.
		/// </summary>
		private static string RequestTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.m"+"icrosoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"R"+"emoveItemCampaignRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema"+"-instance\">\n            <CampaignId>{0}</CampaignId>\n            <Entity"+"Id>{1}</EntityId>\n         </Request>\n      </Execute>\n   </soap:B"+"ody>\n</soap:Envelope>"
		;
	}

	/// <summary>
	/// Sends a single RemoveMemberList Execute request for one list id and one entity id, using the
	/// 2011 Contracts request shape.
	/// </summary>
	internal class RemoveMemberListOperation: AeT, VV
	{
		private Amj item;
		public string wD()
		{
			AUm info = new AUm();
			info.gE("<rsb:info                    desc='Remove memberlist in list.'>");
			info.gE(AeV.f);
			info.gE("<input name='listid'         desc='listid' />");
			info.gE("<input name='entityid'       desc='entityid' />");
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. "+"Zero (0) means no timeout.' default='60' />");
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used fo"+"r the request.' source='proxy_server' /><input name='proxy_auto'"+"        desc='Whether or not Proxy should be detected from W"+"indows system settings. This takes precedence over other proxy "+"settings and is not available in Java.' source='proxy_auto' valu"+"e='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        des"+"c='Port number of the proxy server.' source='proxy_port' /><input "+"name='proxy_user'        desc='User ID used to authenticate with t"+"he proxy server.' source='proxy_user' /><input name='proxy_password'"+"    desc='Password used to authenticate with the proxy serv"+"er.' source='proxy_password' /><input name='proxy_authscheme'  desc='"+"The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PRO"+"PRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   "+"desc='The proxy authentication token.' /><input name='proxy_ssltype' "+"    desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEV"+"ER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' s"+"ource='firewall_host' /><input name='firewall_port'     desc='Port number"+" of the firewall.' source='firewall_port' /><input name='firewall_user'"+"     desc='User ID used to authenticate with the firewall.' source="+"'firewall_user' /><input name='firewall_password' desc='Password used "+"to authenticate with the firewall.' source='firewall_password' /><inp"+"ut name='firewall_type'     desc='The type of the firewall.' values='"+"NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred "+"data to this file.'/>");
			info.gE("");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void fT(Amj input)
		{
			item = input;
			this.F(input);
			int count = input.Vw("propertyname");
			string listId = "";
			string entityId = "";
			for (int index = 0; index < count; index++)
			{
				// The names matched here are "listid_id" and "entityid_id", both compared in lower
				// case; as above, the later duplicate wins.
				if (input.Mr("propertyname", index).ToLower().Equals("listid_id"))
				{
					listId = input.Mr("propertyvalue", index);
				}
				else if (input.Mr("propertyname", index).ToLower().Equals("entityid_id"))
				{
					entityId = input.Mr("propertyvalue", index);
				}
			}
			if (Any.Rx(listId))
			{
				throw AWp.a("RemoveMemberListException", "The ListId_Id is"+" null or e"+"mpty", 
				new object[0]);
			}
			if (Any.Rx(entityId))
			{
				throw AWp.a("RemoveMemberListException", "The EntityId_Id"+" is null"+" or empty", 
				new object[0]);
			}
			this.SendRequest(input, listId, entityId);
		}
		/// <summary>
		/// Escapes both ids into RequestTemplate and sends the result over the path chosen by T.
		/// </summary>
		protected internal void SendRequest(Amj input, string listId, string entityId)
		{
			string serviceUrl = AeT.k(this.p);
			string body = string.Format(RequestTemplate, (object)SecurityElement.Escape(listId), (object)SecurityElement.Escape(entityId));
			if (base.T)
			{
				this.t(AeT.G(cgq, serviceUrl, AeT.m("Execute", false), body));
			}
			else
			{
				this.t(AeV.k(cgq, null, serviceUrl, this.v(input.Vf(AFi.N), "Execute", serviceUrl, false) + body));
			}
		}
		public override void A(string scope, string name, string value, bool flag)
		{
			try
			{
				OnElementEnd(cgn.ToString(), cgp, cgo.ToString());
				base.A(scope, name, value, flag);
			}
			catch (System.Exception ex)
			{
				if (Any.Rx(cgm))
				{
					string[] args = new string[1];
					args[0] = Any.Qa(ex);
					this.cgm = Any.ky("The XML could not be parsed: {0}", args);
				}
			}
		}
		protected internal void OnElementEnd(string path, string name, string text)
		{
			if (path.ToLower().Equals("/envelope/body/executeresponse"))
			{
				succeeded = true;
				item.Mu("success", "true");
				item.Nb();
			}
			else if (path.ToLower().Equals(AFi.YN) && !succeeded)
			{
				item.Mu("success", "false");
			}
		}
		private bool succeeded = false;
		/// <summary>
		/// ListId fills {0} and EntityId fills {1}; both are typed as guid values in the parameter
		/// collection.
		/// </summary>
		private static string RequestTemplate = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.c"+"om/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XML"+"Schema-instance\">\n      <request i:type=\"b:RemoveMemberListRequest\" xmlns"+":a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://"+"schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c"+"=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">"+"\n          <a:KeyValuePairOfstringanyType>\n            <c:key>ListId</c:k"+"ey>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft."+"com/2003/10/Serialization/\">{0}</c:value>\n          </a:KeyValuePairOfstring"+"anyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>Ent"+"ityId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.micros"+"oft.com/2003/10/Serialization/\">{1}</c:value>\n          </a:KeyValuePairOfst"+"ringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n "+"       <a:RequestName>RemoveMemberList</a:RequestName>\n      </request>\n    <"+"/Execute>\n  </soap:Body>\n</soap:Envelope>"
		;
	}

	/// <summary>
	/// Removes a list member through AeF with the 2007 request shape, using the same input rules as
	/// RemoveMemberListOperation.
	/// </summary>
	internal class LegacyRemoveMemberListOperation: AeF, VV
	{
		private Amj item;
		public string wD()
		{
			AUm info = new AUm();
			info.gE("<rsb:info                    desc='Remove memberlist in list.'>");
			info.gE(AeV.f);
			info.gE("<input name='listid'         desc='listid' />");
			info.gE("<input name='entityid'       desc='entityid' />");
			info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. "+"Zero (0) means no timeout.' default='60' />");
			info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used fo"+"r the request.' source='proxy_server' /><input name='proxy_auto'"+"        desc='Whether or not Proxy should be detected from W"+"indows system settings. This takes precedence over other proxy "+"settings and is not available in Java.' source='proxy_auto' valu"+"e='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        des"+"c='Port number of the proxy server.' source='proxy_port' /><input "+"name='proxy_user'        desc='User ID used to authenticate with t"+"he proxy server.' source='proxy_user' /><input name='proxy_password'"+"    desc='Password used to authenticate with the proxy serv"+"er.' source='proxy_password' /><input name='proxy_authscheme'  desc='"+"The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PRO"+"PRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   "+"desc='The proxy authentication token.' /><input name='proxy_ssltype' "+"    desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEV"+"ER, TUNNEL' def='AUTO'/>");
			info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' s"+"ource='firewall_host' /><input name='firewall_port'     desc='Port number"+" of the firewall.' source='firewall_port' /><input name='firewall_user'"+"     desc='User ID used to authenticate with the firewall.' source="+"'firewall_user' /><input name='firewall_password' desc='Password used "+"to authenticate with the firewall.' source='firewall_password' /><inp"+"ut name='firewall_type'     desc='The type of the firewall.' values='"+"NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred "+"data to this file.'/>");
			info.gE("");
			info.gE("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void fT(Amj input)
		{
			item = input;
			this.F(input);
			int count = input.Vw("propertyname");
			string listId = "";
			string entityId = "";
			for (int index = 0; index < count; index++)
			{
				if (input.Mr("propertyname", index).ToLower().Equals("listid_id"))
				{
					listId = input.Mr("propertyvalue", index);
				}
				else if (input.Mr("propertyname", index).ToLower().Equals("entityid_id"))
				{
					entityId = input.Mr("propertyvalue", index);
				}
			}
			if (Any.Rx(listId))
			{
				throw AWp.a("RemoveMemberListException", "The ListId_Id is"+" null or e"+"mpty", 
				new object[0]);
			}
			if (Any.Rx(entityId))
			{
				throw AWp.a("RemoveMemberListException", "The EntityId_Id"+" is null"+" or empty", 
				new object[0]);
			}
			this.SendRequest(input, listId, entityId);
		}
		/// <summary>
		/// Like the other legacy send, it uses the j URL and the k prefix, with no branch on T.
		/// </summary>
		protected internal void SendRequest(Amj input, string listId, string entityId)
		{
			string serviceUrl = j(this.p, "Execute");
			string body = string.Format(RequestTemplate, (object)SecurityElement.Escape(listId), (object)SecurityElement.Escape(entityId));
			this.t(AeV.k(cgq, null, serviceUrl, this.k(input.Vf(AFi.N)) + body));
		}
		public override void A(string scope, string name, string value, bool flag)
		{
			try
			{
				this.OnElementEnd(cgn.ToString(), cgp, cgo.ToString());
				base.A(scope, name, value, flag);
			}
			catch (System.Exception ex)
			{
				if (Any.Rx(cgm))
				{
					string[] args = new string[1];
					args[0] = Any.Qa(ex);
					this.cgm = Any.ky("The XML could not be parsed: {0}", args);
				}
			}
		}
		protected internal void OnElementEnd(string path, string name, string text)
		{
			if (path.ToLower().Equals("/envelope/body/executeresponse"))
			{
				succeeded = true;
				item.Mu("success", "true");
				item.Nb();
			}
			else if (path.ToLower().Equals(AFi.YN) && !succeeded)
			{
				item.Mu("success", "false");
			}
		}
		private bool succeeded = false;
		/// <summary>
		/// In the 2007 shape, the two ids are plain ListId and EntityId elements under Request.
		/// </summary>
		private static string RequestTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.mic"+"rosoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"Remo"+"veMemberListRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-inst"+"ance\">\n            <ListId>{0}</ListId>\n            <EntityId>{1}</Ent"+"ityId>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:E"+"nvelope>"
		;
	}
}
