/*
 * Changes the state and status of one CRM record through a single SOAP Execute request, then reads
 * the reply to report success. Execute checks the inputs and normalizes the entity name against a
 * fixed request table. It then swaps in a dedicated close request for lost or won opportunities,
 * resolved incidents and closed quotes, and BuildRequestBody fills the matching template. The
 * context is kept in a field because the response callbacks that run after Post take no context
 * parameter. The succeeded flag links the two response checks, so a fault seen after a success
 * does not overwrite the output.
 */
using System;
using System.Security;

namespace CrmConnector {
	internal class SetStateConnector2 : OperationBase, IConnectorOperation	{
		private IExecutionContext executionContext;
		/// <summary>
		/// Layout shared by the close requests. {0} is the xsi type, {1} and {2} are the wrapper
		/// and id element names, {3} is the id and {4} is the status; the static constructor
		/// derives the close templates from it.
		/// </summary>
		private static string ExecuteTemplate;
		private static string OpportunityCloseTemplate;
		private static string SetStateTemplate;
		private static string CloseIncidentTemplate;
		private static string CloseQuoteTemplate;

		public string GetDescription()
		{
			StringAccumulator value = new StringAccumulator();
			value.Append("<rsb:info                    desc='State entity' statue and state.'>");
			value.Append(SoapHelper.CommonInputs);
			value.Append("<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
			value.Append("<input name='entityset'      desc='The entity set to add to.' required='true' />");
			value.Append("<input name='statuscode'     desc='statuecode' required='true'/>");
			value.Append("<input name='statecode'      desc='statecode'  required='true'/>");
			value.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			value.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			value.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			value.Append("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			value.Append("");
			value.Append("<output name='id'            desc='Id of the entity.' />");
			value.Append("</rsb:info>");
			return value.ToString();
		}

		public void Execute(IExecutionContext context)
		{
			executionContext = context;
			Initialize(context);
			entityName = context.GetInput(AttributeName.EntitySet);
			if (AttributeHelper.IsNullOrEmpty(entityName))
			{
				throw ErrorFactory.Create("SetStateException", "The EntitySet attribute is null or empty", new object[0]);
			}
			// The required inputs are checked in the order entityset, statuscode, statecode, so
			// the first missing one decides the error; the id is checked later in SendSetState.
			string statusCode = context.GetInput(AttributeName.StatusCode);
			if (AttributeHelper.IsNullOrEmpty(statusCode))
			{
				throw ErrorFactory.Create("SetStateException", "The StateCode is null or empty.", new object[0]);
			}
			string stateCode = context.GetInput(AttributeName.StateCode);
			if (AttributeHelper.IsNullOrEmpty(stateCode))
			{
				throw ErrorFactory.Create("SetStateException", "The StateCode is null or empty.", new object[0]);
			}
			string statusReason = context.GetInput(AttributeName.StatusReason);
			// Must run before the special cases below. It rewrites entityName in the table's
			// casing, so an input of "opportunity" becomes "Opportunity" and the case-sensitive
			// Equals tests can match. An entity outside the table throws here.
			ResolveRequestName();
			// The state code picks a dedicated close request. For example, entity "Opportunity"
			// with state "Lost" becomes "LostOpportunity", which BuildRequestBody turns into a
			// LoseOpportunityRequest; any other state keeps the generic SetState request.
			if (entityName.Equals("Opportunity"))
			{
				if (stateCode.Equals("Lost"))
				{
					entityName = "LostOpportunity";
				}
				else if (stateCode.Equals("Won"))
				{
					entityName = "WinOpportunity";
				}
			}
			else if (entityName.Equals("Incident"))
			{
				if (stateCode.Equals("Resolved"))
				{
					entityName = "CloseIncident";
				}
			}
			else if (entityName.Equals("Quote") && stateCode.Equals("Closed"))
			{
				entityName = "CloseQuote";
			}
			this.SendSetState(context, requestName, entityName, statusCode, stateCode, statusReason);
		}

		/// <summary>
		/// Checks the id and builds the Execute action. It posts the caller header followed by the
		/// body, and the body must come last because each template ends by closing the envelope.
		/// </summary>
		protected internal void SendSetState(IExecutionContext context, string request, string entity, string statusCode, string stateCode, string statusReason)
		{
			string id = context.GetInput(AttributeName.Id);
			if (AttributeHelper.IsNullOrEmpty(id))
			{
				throw ErrorFactory.Create("CoreException", "The Id attribute is null or empty", new object[0]);
			}
			string action = GetSoapAction(ServiceUrl, "Execute");
			string str = BuildRequestBody(request, entity, id, stateCode, statusCode, statusReason);
			Post(SoapHelper.BuildEnvelope(Connection, null, action, BuildHeader(context.GetInput(AttributeName.CallerId)) + str));
		}

		/// <summary>
		/// The id and both codes are XML-escaped before insertion, so "a&amp;b" becomes
		/// "a&amp;amp;b". Request and entity are inserted as they are, and they come from the
		/// request table or the literals set in Execute. The close templates take only the id and
		/// status code.
		/// </summary>
		private string BuildRequestBody(string request, string entity, string id, string stateCode, string statusCode, string statusReason)
		{
			id = SecurityElement.Escape(id);
			stateCode = SecurityElement.Escape(stateCode);
			statusCode = SecurityElement.Escape(statusCode);
			string result;
			if (entity.Equals("LostOpportunity"))
			{
				result = string.Format(OpportunityCloseTemplate, "LoseOpportunityRequest", id, statusCode);
			}
			else if (entity.Equals("WinOpportunity"))
			{
				result = string.Format(OpportunityCloseTemplate, "WinOpportunityRequest", id, statusCode);
			}
			else if (entity.Equals("CloseIncident"))
			{
				result = string.Format(CloseIncidentTemplate, id, statusCode);
			}
			else if (entity.Equals("CloseQuote"))
			{
				result = string.Format(CloseQuoteTemplate, id, statusCode);
			}
			else
			{
				// In the generic case the entity name prefixes the element names, so entity
				// "Account" yields AccountState and AccountStatus elements that hold the state and
				// status codes.
				result = string.Format(SetStateTemplate, request, entity, id, stateCode, statusCode);
			}
			return result;
		}

		/// <summary>
		/// Each parsed element is checked for the success or fault path before the base handles it.
		/// An exception is not rethrown; it becomes ErrorMessage only if no message is set yet, so
		/// the first error is kept.
		/// </summary>
		public override void ProcessResponse(string path, string name, string text, bool endElement)
		{
			try
			{
				CheckResponseEnvelope(ElementPath.ToString(), ElementName, ElementText.ToString());
				base.ProcessResponse(path, name, text, endElement);
			}
			catch (Exception e)
			{
				if (AttributeHelper.IsNullOrEmpty(ErrorMessage))
				{
					ErrorMessage = AttributeHelper.Format("The XML could not be parsed: {0}", AttributeHelper.GetMessage(e));
				}
			}
		}

		/// <summary>
		/// On the Execute response path this marks success, copies the input id to the id output
		/// and commits. On the fault path it sets success to false only if no success was seen
		/// before.
		/// </summary>
		protected internal void CheckResponseEnvelope(string path, string name, string text)
		{
			if (path.ToLower().Equals("/envelope/body/executeresponse"))
			{
				succeeded = true;
				executionContext.SetOutput(AttributeName.Id, executionContext.GetInput(AttributeName.Id));
				executionContext.SetOutput("success", "true");
				executionContext.Commit();
			}
			else if (path.ToLower().Equals(AttributeName.FaultPath) && !succeeded)
			{
				executionContext.SetOutput("success", "false");
			}
		}

		/// <summary>
		/// Looks for "SetState" + entity + "Request" among 39 names. On a match the full name
		/// becomes requestName, and entityName is cut back out of it. Because "SetState" is 8
		/// characters, input "contract" gives Substring(8, 8) = "Contract". No match throws a
		/// SetStateException.
		/// </summary>
		private void ResolveRequestName()
		{
			string[] requestNames = new string[39]
			{
				"SetStateAccountRequest",
				"SetStateAppointmentRequest",
				"SetStateBusinessUnitRequest",
				"SetStateCampaignActivityRequest",
				"SetStateCampaignRequest",
				"SetStateCampaignResponseRequest",
				"SetStateContactRequest",
				"SetStateContractDetailRequest",
				"SetStateContractRequest",
				"SetStateDiscountTypeRequest",
				"SetStateDynamicEntityRequest",
				"SetStateEmailRequest",
				"SetStateFaxRequest",
				"SetStateIncidentRequest",
				"SetStateIncidentResolutionRequest",
				"SetStateInvoiceRequest",
				"SetStateKbArticleRequest",
				"SetStateLeadRequest",
				"SetStateLetterRequest",
				"SetStateListRequest",
				"SetStateMailMergeTemplateRequest",
				"SetStateOpportunityCloseRequest",
				"SetStateOpportunityRequest",
				"SetStateOrderCloseRequest",
				"SetStatePhoneCallRequest",
				"SetStatePriceLevelRequest",
				"SetStateProductRequest",
				"SetStateQuoteCloseRequest",
				"SetStateQuoteRequest",
				"SetStateRelationshipRoleRequest",
				"SetStateSalesOrderRequest",
				"SetStateSdkMessageProcessingStepRequest",
				"SetStateServiceAppointmentRequest",
				"SetStateSystemUserRequest",
				"SetStateTaskRequest",
				"SetStateTransactionCurrencyRequest",
				"SetStateUserQueryRequest",
				"SetStateWFProcessInstanceRequest",
				"SetStateWorkflowRequest"
			};
			bool found = false;
			for (int i = 0; i < requestNames.Length; i++)
			{
				// Both sides are lowercased, so the comparison is case-insensitive.
				if (("setstate" + entityName.ToLower() + "request").Equals(requestNames[i].ToLower()))
				{
					requestName = requestNames[i];
					entityName = requestNames[i].Substring(8, entityName.Length);
					found = true;
				}
			}
			if (!found)
			{
				throw ErrorFactory.Create("SetStateException", "The entityname '{0}' cannot be used in a SetState operation.", entityName);
			}
		}

		/// <summary>
		/// Set on the first success element and never cleared.
		/// </summary>
		private bool succeeded = false;
		private string requestName = "";
		private string entityName = "";

		/// <summary>
		/// Runs once per type. Passing "{0}", "{1}" and "{2}" as format arguments writes those
		/// placeholders back into the text. OpportunityCloseTemplate therefore keeps three slots
		/// (request type, id, status), while CloseIncidentTemplate and CloseQuoteTemplate fix the
		/// type and keep two slots (id, status).
		/// </summary>
		static SetStateConnector2()
		{
			ExecuteTemplate = "\n  <soap:Body>\n    <web:Execute>\n      <Request xsi:type=\"{0}\" xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n        <{1}>\n          <{2}>{3}</{2}>\n        </{1}>\n        <Status>{4}</Status>\n      </Request>\n    </web:Execute>\n  </soap:Body>\n</soap:Envelope>";
			OpportunityCloseTemplate = string.Format(ExecuteTemplate, "{0}", "OpportunityClose", "opportunityid", "{1}", "{2}");
			SetStateTemplate = "\n   <soap:Body>\n      <web:Execute>\n         <Request xsi:type=\"{0}\" xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <EntityId>{2}</EntityId>\n            <{1}State>{3}</{1}State>\n            <{1}Status>{4}</{1}Status>\n         </Request>\n      </web:Execute>\n   </soap:Body>\n</soap:Envelope>";
			CloseIncidentTemplate = string.Format(ExecuteTemplate, "CloseIncidentRequest", "IncidentResolution", "incidentid", "{0}", "{1}");
			CloseQuoteTemplate = string.Format(ExecuteTemplate, "CloseQuoteRequest", "QuoteClose", "quoteid", "{0}", "{1}");
		}
	}
}
