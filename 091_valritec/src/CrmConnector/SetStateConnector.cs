/*
 * Changes the state and status of a CRM record through an Execute SOAP request and reports the
 * outcome as outputs. ProcessRequest checks the required inputs and hands them to ExecuteSetState.
 * That method requires the id, builds the body in BuildRequestBody, and posts it either to the SDK
 * endpoint or inside a full envelope carrying the caller id. BuildRequestBody picks a close
 * request for particular opportunity, incident and quote state codes and a generic SetState
 * request otherwise. ReadResponse routes each element to ApplyExecuteResponse, whose
 * responseReceived flag stops the body check from reporting failure once an ExecuteResponse has
 * been seen.
 */
using System;

namespace CrmConnector {
	internal class SetStateConnector : EntityOperationBase, IConnectorOperation{
		private IExecutionContext context;
		
		/// <summary>
		/// Passed as the prefix argument of ExecuteSetState.
		/// </summary>
		private string reserved 		= "";
		/// <summary>
		/// Set when the ExecuteResponse element is seen, after which the body check in
		/// ApplyExecuteResponse writes nothing.
		/// </summary>
		private bool responseReceived 		= false;
		private string entitySet 	= "";

		/// <summary>
		/// Generic request: {0} logical name, {1} record id, {2} state code, {3} status code. The
		/// envelope opening is not part of it, because ExecuteSetState puts a header in front.
		/// </summary>
		private static string 
		SetStateTemplate = "\n" +
			"<soap:Body>\n" +
			"  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n" +
			"    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
			"      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n" +
			"        <a:KeyValuePairOfstringanyType>\n" +
			"          <c:key>EntityMoniker</c:key>\n" +
			"          <c:value i:type=\"a:EntityReference\">\n" +
			"            <a:Id>{1}</a:Id>\n" +
			"            <a:LogicalName>{0}</a:LogicalName>\n" +
			"            <a:Name i:nil=\"true\" />\n" +
			"          </c:value>\n" +
			"        </a:KeyValuePairOfstringanyType>\n" +
			"        <a:KeyValuePairOfstringanyType>\n" +
			"          <c:key>State</c:key>\n" +
			"          <c:value i:type=\"a:OptionSetValue\">\n" +
			"            <a:Value>{2}</a:Value>\n" +
			"          </c:value>\n" +
			"        </a:KeyValuePairOfstringanyType>\n" +
			"        <a:KeyValuePairOfstringanyType>\n" +
			"          <c:key>Status</c:key>\n" +
			"          <c:value i:type=\"a:OptionSetValue\">\n" +
			"            <a:Value>{3}</a:Value>\n" +
			"          </c:value>\n" +
			"        </a:KeyValuePairOfstringanyType>\n" +
			"      </a:Parameters>\n" +
			"      <a:RequestId i:nil=\"true\" />\n" +
			"      <a:RequestName>SetState</a:RequestName>\n" +
			"    </request>\n" +
			"  </Execute>\n" +
			"</soap:Body>\n" +
			"</soap:Envelope>";
		
		/// <summary>
		/// Shared close skeleton: {0} parameter key, {1} reference attribute, {2} record id, {3}
		/// referenced entity, {4} subject, {5} close activity entity, {6} status code, {7} request
		/// name.
		/// </summary>
		private static string CloseTemplate = 
			"\n" +
			"<soap:Body>\n" +
			"  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n" +
			"    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
			"      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n" +
			"        <a:KeyValuePairOfstringanyType>\n" +
			"          <c:key>{0}</c:key>\n" +
			"          <c:value i:type=\"a:Entity\">\n" +
			"            <a:Attributes>\n" +
			"              <a:KeyValuePairOfstringanyType>\n" +
			"                <c:key>{1}</c:key>\n" +
			"                <c:value i:type=\"a:EntityReference\">\n" +
			"                  <a:Id>{2}</a:Id>\n" +
			"                  <a:LogicalName>{3}</a:LogicalName>\n" +
			"                  <a:Name i:nil=\"true\" />\n" +
			"                </c:value>\n" +
			"              </a:KeyValuePairOfstringanyType>\n" +
			"              <a:KeyValuePairOfstringanyType>\n" +
			"                <c:key>subject</c:key>\n" +
			"                <c:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{4}</c:value>\n" +
			"              </a:KeyValuePairOfstringanyType>\n" +
			"            </a:Attributes>\n" +
			"            <a:EntityState i:nil=\"true\" />\n" +
			"            <a:FormattedValues />\n" +
			"            <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n" +
			"            <a:LogicalName>{5}</a:LogicalName>\n" +
			"            <a:RelatedEntities />\n" +
			"          </c:value>\n" +
			"        </a:KeyValuePairOfstringanyType>\n" +
			"        <a:KeyValuePairOfstringanyType>\n" +
			"          <c:key>Status</c:key>\n" +
			"          <c:value i:type=\"a:OptionSetValue\">\n" +
			"            <a:Value>{6}</a:Value>\n" +
			"          </c:value>\n" +
			"        </a:KeyValuePairOfstringanyType>\n" +
			"      </a:Parameters>\n" +
			"      <a:RequestId i:nil=\"true\" />\n" +
			"      <a:RequestName>{7}</a:RequestName>\n" +
			"    </request>\n" +
			"  </Execute>\n" +
			"</soap:Body>\n" +
			"</soap:Envelope>";

		/// <summary>
		/// Each is CloseTemplate formatted once at type initialization. Passing the literal strings
		/// "{0}", "{1}" and so on leaves fresh placeholders, so a second string.Format supplies id,
		/// subject, status and, for opportunities, the request name. This works because
		/// CloseTemplate holds no other braces.
		/// </summary>
		private static string
		OpportunityCloseTemplate = string.Format (SetStateConnector.CloseTemplate, new object[] {
				"OpportunityClose",
				"opportunityid",
				"{0}",
				"opportunity",
				"{1}",
				"opportunityclose",
				"{2}",
				"{3}"
			}),
		IncidentResolutionTemplate = string.Format (SetStateConnector.CloseTemplate, new object[] {
				"IncidentResolution",
				"incidentid",
				"{0}",
				"incident",
				"{1}",
				"incidentresolution",
				"{2}",
				"CloseIncident"
			}),
		QuoteCloseTemplate = string.Format (SetStateConnector.CloseTemplate, new object[] {
				"QuoteClose",
				"quoteid",
				"{0}",
				"quote",
				"{1}",
				"quoteclose",
				"{2}",
				"CloseQuote"
			});

		/// <summary>
		/// Returns the rsb:info declaration of the inputs and the id output; no request state is
		/// used.
		/// </summary>
		public string GetDescription() {
			StringAccumulator stringBuilder = new StringAccumulator ();
			stringBuilder.Append( "<rsb:info                    desc='State entity' statue and state.'>" );
			stringBuilder.Append( SoapHelper.CommonInputs );
			stringBuilder.Append( "<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
			stringBuilder.Append( "<input name='entityset'      desc='The entity set to add to.' required='true' />" );
			stringBuilder.Append( "<input name='statuscode'     desc='statuecode' required='true'/>" );
			stringBuilder.Append( "<input name='statecode'      desc='statecode'  required='true'/>" );
			stringBuilder.Append( "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" );
			stringBuilder.Append( "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" );
			stringBuilder.Append( "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" );
			stringBuilder.Append( "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" );
			stringBuilder.Append( "" );
			stringBuilder.Append( "<output name='id'            desc='Id of the entity.' />" );
			stringBuilder.Append( "</rsb:info>" );
			string result = stringBuilder.ToString();
			return result;
		}
		
		/// <summary>
		/// Entityset, statuscode and statecode must be non-empty or a SetStateException is thrown
		/// before anything is posted; subject may be absent.
		/// </summary>
		public void ProcessRequest(IExecutionContext config){
			context = config;
			this.Initialize(config);
			entitySet = config.GetInput (AttributeName.EntitySet);
			bool flag = !AttributeHelper.IsNullOrEmpty (entitySet);
			if (!flag) {
				throw ErrorFactory.Create ("SetStateException", "The EntitySet attribute is null or empty", new object[0]);
			}
			string text = config.GetInput (AttributeName.StatusCode);
			flag = !AttributeHelper.IsNullOrEmpty (text);
			if (!flag) {
				throw ErrorFactory.Create ("SetStateException", "The StatusCode is null or empty.", new object[0]);
			}
			string text2 = config.GetInput (AttributeName.StateCode);
			flag = !AttributeHelper.IsNullOrEmpty (text2);
			if (!flag) {
				throw ErrorFactory.Create ("SetStateException", "The StateCode is null or empty.", new object[0]);
			}
			string text3 = config.GetInput (AttributeName.Subject);
			// Status comes before state here, matching ExecuteSetState's parameter order, which
			// BuildRequestBody then reverses.
			ExecuteSetState (config,reserved,entitySet, text, text2, text3);
		}

		/// <summary>
		/// The id is checked here, so any caller of this method gets the same CoreException for a
		/// missing id.
		/// </summary>
		protected internal void ExecuteSetState(IExecutionContext config,string prefix,string entityName,string statusCode,string stateCode,string subject){
			string text = config.GetInput (AttributeName.Id);
			bool flag = !AttributeHelper.IsNullOrEmpty (text);
			if (!flag) {
				throw ErrorFactory.Create ("CoreException", "The Id attribute is null or empty", new object[0]);
			}
			string a2 = EntityOperationBase.GetExecuteAction (ServiceNamespace);
			string b2 = BuildRequestBody(prefix, entityName, text, stateCode, statusCode, subject);
			// With UseSdkEndpoint set, the body goes through PostExecute with a header from
			// BuildExecuteHeader. Otherwise a full envelope with the CallerId input is posted
			// through SoapHelper.Post. Both use the action from GetExecuteAction.
			flag = !UseSdkEndpoint;
			if (!flag) {
				this.HandleResponse (EntityOperationBase.PostExecute (ServiceUrl, a2, EntityOperationBase.BuildExecuteHeader ("Execute", false), b2));
			} else {
				this.HandleResponse (SoapHelper.Post (ServiceUrl, null, a2, BuildExecuteEnvelope (config.GetInput (AttributeName.CallerId), "Execute", a2, false) + b2));
			}
		}
		
		/// <summary>
		/// Values are escaped before insertion; a null subject stays null and string.Format renders
		/// it as empty. Entity names and state codes are compared exactly and case-sensitively.
		/// </summary>
		private string BuildRequestBody(string prefix,string entityName,string id,string stateCode,string statusCode,string subject){
			string text = null;
			string entityNameXml = EscapeValue (entityName);
			string idXml = EscapeValue (id);
			string stateCodeXml = EscapeValue (stateCode);
			string statusCodeXml = EscapeValue (statusCode);
			string subjectXml = EscapeValue (subject);
			// Opportunity state 1 sends WinOpportunity and state 2 LoseOpportunity, both through
			// OpportunityClose; other states fall through to the generic request. In close
			// requests the state code only picks the template, and the status code alone is sent.
			bool flag = !entityName.Equals ("opportunity");
			if (!flag) {
				flag = !stateCode.Equals ("1");
				if (!flag) {
					text = string.Format (SetStateConnector.OpportunityCloseTemplate, new object[] {
						idXml,
						subjectXml,
						statusCodeXml,
						"WinOpportunity"
					});
				} else {
					flag = !stateCode.Equals ("2");
					if (!flag) {
						text = string.Format (SetStateConnector.OpportunityCloseTemplate, new object[] {
							idXml,
							subjectXml,
							statusCodeXml,
							"LoseOpportunity"
						});
					}
				}
			} else {
				flag = !entityName.Equals ("incident");
				if (!flag) {
					flag = !stateCode.Equals ("1");
					if (!flag) {
						// Incident state 1 becomes CloseIncident; other incident states use the
						// generic template.
						text = string.Format (SetStateConnector.IncidentResolutionTemplate, idXml, subjectXml, statusCodeXml);
					}
				} else {
					flag = !entityName.Equals ("quote");
					if (!flag) {
						flag = !stateCode.Equals ("3");
						if (!flag) {
							// Quote state 3 becomes CloseQuote.
							text = string.Format (SetStateConnector.QuoteCloseTemplate, idXml, subjectXml, statusCodeXml);
						}
					}
				}
			}
			// Every combination not matched above, including all other entities, produces the
			// generic SetState body.
			if (text == null) {
				text = string.Format (SetStateConnector.SetStateTemplate, new object[] {
					entityNameXml,
					idXml,
					stateCodeXml,
					statusCodeXml
				});
			}
			
			return text;
		}

		private static string EscapeValue (string value) {
			return value == null ? null : AttributeHelper.EscapeXml (value);
		}


		/// <summary>
		/// ApplyExecuteResponse runs before the base reader; an exception becomes a "could not be
		/// parsed" message only while ErrorMessage is still empty.
		/// </summary>
		public override void ReadResponse (string text, string text2, string text3, bool option) {
			try {
				this.ApplyExecuteResponse (CurrentPath.ToString (), CurrentElement, base.CurrentText.ToString ());
				base.ReadResponse (text, text2, text3, option);
			} catch (System.Exception ex) {
				bool flag = !AttributeHelper.IsNullOrEmpty (base.ErrorMessage);
				if (!flag) {
					this.ErrorMessage = AttributeHelper.Format ("The XML could not be parsed: {0}", new string[] {AttributeHelper.GetMessage (ex)});
				}
			}
		}

		protected internal void ApplyExecuteResponse (string text, string text2,string text3) { 
			// The path is lowercased before comparison, so tag case in the response does not
			// affect matching ExecuteResponse.
			bool flag = !text.ToLower ().Equals ("/envelope/body/executeresponse");
			if (!flag) {
				this.responseReceived = true;
				// The id output echoes the id input rather than a value read from the response;
				// one row is pushed per ExecuteResponse element.
				this.context.SetOutput (AttributeName.Id, this.context.GetInput (AttributeName.Id));
				this.context.SetOutput ("success", "true");
				this.context.PushRow ();
			} else {
				// success becomes false when the body path is seen while responseReceived is still
				// false.
				flag = (!text.ToLower ().Equals (AttributeName.BodyPath) || this.responseReceived);
				if (!flag) {
					this.context.SetOutput ("success", "false");
				}
			}
		}
	}
}
