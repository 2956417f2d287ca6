/*
 * Changes the state and status of one MSCRM record through an Execute request, with dedicated
 * close requests for opportunities that are won or lost, incidents that are resolved and quotes
 * that are closed. DoOperation checks the entity set, status and state inputs. InferEntityType
 * then matches the entity set against a fixed list of SetState request names, storing the request
 * name in setStateString and the properly cased entity name in entityName. The state code may then
 * replace entityName with a close action name, and GetUpdateXml picks the template for that name.
 * Response parsing forwards element paths to XMLEvent, which reports success and sends on
 * ExecuteResponse, or records failure on an earlier fault.
 */
using System;
using System.Data;
using System.Security;
using System.Threading;
using rsseldenu.utilities;
using rsseldenu;
using rsbin;

namespace ralriRen
{
	/// <summary>
	/// Fields carry state between DoOperation, InferEntityType and the response callbacks, so the
	/// order in which they are set matters.
	/// </summary>
	internal class OppWinSetState : OperationHandler, IOperation
	{
		/// <summary>
		/// Set on ExecuteResponse so that a later fault does not turn success into failure.
		/// </summary>
		private bool doneResult = false;
		/// <summary>
		/// Filled by InferEntityType with the matched request name, such as SetStateAccountRequest;
		/// it is used as xsi:type only in the generic set-state case.
		/// </summary>
		private string setStateString = "";
		/// <summary>
		/// Holds the entity set input, then the list's casing of it after InferEntityType, and then
		/// possibly a close action name such as WinOpportunity.
		/// </summary>
		private string entityName = "";

		/// <summary>
		/// Describes the operation's inputs, with id, entityset, statuscode and statecode required,
		/// and its id output.
		/// </summary>
		public string StatusInformation()
		{
			UTL.UTLString ret = new UTL.UTLString();
			ret.Append("<rsb:info                    desc='State entity' statue and state.'>");
			ret.Append(StatusShared.CommonOps);
			ret.Append("<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
			ret.Append("<input name='entityset'      desc='The entity set to add to.' required='true' />");
			ret.Append("<input name='statuscode'     desc='statuecode' required='true'/>");
			ret.Append("<input name='statecode'      desc='statecode'  required='true'/>");
			ret.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			ret.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + 
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + 
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + 
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + 
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + 
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + 
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + 
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			ret.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + 
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + 
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + 
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + 
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			ret.Append("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			ret.Append("");
			ret.Append("<output name='id'            desc='Id of the entity.' />");
			ret.Append("</rsb:info>");
			string ad = ret.ToString();
			
			return ad;
		}

		/// <summary>
		/// Stored by DoOperation so that XMLEvent can write the results onto it and send it.
		/// </summary>
		private BInputUMessage user;

		public void DoOperation(BInputUMessage dinput)
		{
			user = dinput;

			// Common attributes are applied before the entity and code inputs are checked.
			DoCommonAttributes(dinput);
			
			// Get the attribute values needed to build the operation
			entityName = dinput.GetValue(SBA.EntitySet);
			// Each required input is checked in turn, so the first missing one is the one
			// reported.
			if (entityName.IsNullOrEmpty()) 
				throw util.BuildException("SetStateException", "The EntitySet attribute is null or empty");

			string statusCode = dinput.GetValue(SBA.Status);
			if (statusCode.IsNullOrEmpty())
				throw util.BuildException("SetStateException", "The StatusCode is null or empty.");
			
			string stateCode = dinput.GetValue(SBA.State);
			if (stateCode.IsNullOrEmpty())
				throw util.BuildException("SetStateException", "The StateCode is null or empty.");
			
			string closedWon = dinput.GetValue(SBA.ClosedWon);
			
			// Must run before the comparisons below. It rewrites entityName to the list's casing,
			// so an input of opportunity becomes Opportunity and matches the case-sensitive Equals
			// calls; an unknown entity throws here.
			InferEntityType();
			
			// State comparisons are case-sensitive: Won selects WinOpportunity, while won leaves
			// Opportunity and falls through to the generic SetStateOpportunityRequest.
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
			else if (entityName.Equals("Quote"))
			{
				if (stateCode.Equals("Closed"))
				{
					entityName = "CloseQuote";
				}
			}
			
			// setStateString is the field set by InferEntityType, and it becomes the requestType
			// parameter.
			InternalSetStateOpportunity(dinput, setStateString, entityName, statusCode, stateCode, closedWon);
		}


		protected internal void InternalSetStateOpportunity(BInputUMessage dinput, string requestType, string entityName, string statusCode, string stateCode, string closedWon)
		{
			// The id is checked after the other inputs and after InferEntityType, so errors found
			// there are reported first.
			string id = dinput.GetValue(SBA.Id);
			if (id.IsNullOrEmpty())
				throw util.BuildException("CoreException", "The Id attribute is null or empty");

			// Every variant goes through the Execute operation.
			string executeOp = GetNodeName(_operationExpr, "Execute");
		
			string credXmlNode = GetUpdateXml(requestType, entityName, id, stateCode, statusCode, closedWon);

			// The envelope header from the header input is prepended because the templates start
			// at soap:Body.
			DoHttpOperation(StatusShared.ConstructHttpOperation(_url, null, executeOp, GetEnvelopeHeader(dinput.GetValue(SBA.Header)) + credXmlNode));
		}

		/// <summary>
		/// Template for close requests: {0} is the request type, {1} the close entity element, {2}
		/// the id element inside it, {3} the id and {4} the status.
		/// </summary>
		private static string wonCodeFormat = @"
  <soap:Body>
    <web:Execute>
      <Request xsi:type=""{0}"" xmlns=""http://schemas.microsoft.com/crm/2007/WebServices"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
        <{1}>
          <{2}>{3}</{2}>
        </{1}>
        <Status>{4}</Status>
      </Request>
    </web:Execute>
  </soap:Body>
</soap:Envelope>";

		/// <summary>
		/// Formatting with the literal strings {0}, {1} and {2} as arguments fixes the opportunity
		/// elements and leaves fresh placeholders for request type, id and status, which
		/// GetUpdateXml fills later.
		/// </summary>
		private static string opportunityFormat = string.Format(wonCodeFormat, "{0}", "OpportunityClose", "opportunityid", "{1}", "{2}");

		/// <summary>
		/// Generic set-state body: {0} is the request name, {2} the id, and {1} the entity name
		/// that prefixes the State and Status elements, so Account gives &lt;AccountState&gt; and
		/// &lt;AccountStatus&gt;.
		/// </summary>
		private static string setStateCodeFormat = @"
   <soap:Body>
      <web:Execute>
         <Request xsi:type=""{0}"" xmlns=""http://schemas.microsoft.com/crm/2007/WebServices"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
            <EntityId>{2}</EntityId>
            <{1}State>{3}</{1}State>
            <{1}Status>{4}</{1}Status>
         </Request>
      </web:Execute>
   </soap:Body>
</soap:Envelope>";

		/// <summary>
		/// The same pre-formatting with the request type also fixed, leaving {0} for the id and {1}
		/// for the status; the quote template below follows the same pattern.
		/// </summary>
		private static string incidentFormat = string.Format(wonCodeFormat, "CloseIncidentRequest", "IncidentResolution", "incidentid", "{0}", "{1}");

		private static string quoteFormat = string.Format(wonCodeFormat, "CloseQuoteRequest", "QuoteClose", "quoteid", "{0}", "{1}");

		private string GetUpdateXml(string requestType, string entityName, string id, string stateCode, string statusCode, string closedWon)
		{
			string xml;

			// Escaping happens after the state comparisons in DoOperation, so those comparisons
			// saw the raw input.
			id = SecurityElement.Escape(id);
			stateCode = SecurityElement.Escape(stateCode);
			statusCode = SecurityElement.Escape(statusCode);

			// The close variants take only the id and status; the state code is used only in the
			// generic branch.
			if (entityName.Equals("LostOpportunity"))
			{
				// For example, id 42 and status 5 give a LoseOpportunityRequest containing
				// <OpportunityClose><opportunityid>42</opportunityid></OpportunityClose><Status>5</Status>.
				xml = string.Format(opportunityFormat, "LoseOpportunityRequest", id, statusCode);
			}
			else if (entityName.Equals("WinOpportunity"))
			{
				xml = string.Format(opportunityFormat, "WinOpportunityRequest", id, statusCode);
			}
			else if (entityName.Equals("CloseIncident"))
			{
				xml = string.Format(incidentFormat, id, statusCode);
			}
			else if (entityName.Equals("CloseQuote"))
			{
				xml = string.Format(quoteFormat, id, statusCode);
			}
			else
			{
				// Any entity not rewritten to a close action ends up here, for example Account
				// with state Active.
				xml = string.Format(setStateCodeFormat, requestType, entityName, id, stateCode, statusCode);
			}

			return xml;
		}

		public override void Update(string resource, string resp, string last, bool eos)
		{
			// XMLEvent runs first; if it throws, base.Update is skipped for that call.
			try
			{
				// currentElement accumulates xml elements as we descend down through them. When it equals
				// one of the values we are looking for, we will parse certain elements. We can parse
				// other elements such as just the soap element in the Update() method.
				XMLEvent(currentElement.ToString(), RequestResponse, RequestResponseNs.ToString());

				// Keep calling
				base.Update(resource, resp, last, eos);
			}
			catch (Exception xmle)
			{
				// Something went wrong with the parsing.
				if (parseException.IsNullOrEmpty())
				{
					// Only the first parse failure message is kept, and the exception is not
					// rethrown.
					parseException = UTL.UTLString.Format("The XML could not be parsed: {0}", util.ExceptionsMessages(xmle));
				}
			}
		}

		protected internal void XMLEvent(string resource, string arg, string ns)
		{
			// The success path here is ExecuteResponse, matched in lower case, and the id output
			// is the id that was sent.
			if (resource.ToLower().Equals("/envelope/body/executeresponse"))
			{
				doneResult = true;

				user.SetValue(SBA.Id, user.GetValue(SBA.Id));
				user.SetValue("success", "true");
				user.Send();
			}
			else if (resource.ToLower().Equals(SBA.FaultElement) && !doneResult)
			{
				// Failure is recorded only if no success came first; nothing is sent.
				user.SetValue("success", "false");
			}
		}

		/// <summary>
		/// Matches the entity set case-insensitively against the request names by building setstate
		/// + name + request.
		/// </summary>
		private void InferEntityType()
		{
			string[] values = new[]{ "SetStateAccountRequest", "SetStateAppointmentRequest", "SetStateBusinessUnitRequest", "SetStateCampaignActivityRequest", "SetStateCampaignRequest", "SetStateCampaignResponseRequest", "SetStateContactRequest", "SetStateContractDetailRequest", "SetStateContractRequest", "SetStateDiscountTypeRequest", "SetStateDynamicEntityRequest", "SetStateEmailRequest", "SetStateFaxRequest", "SetStateIncidentRequest", "SetStateIncidentResolutionRequest", "SetStateInvoiceRequest", "SetStateKbArticleRequest", "SetStateLeadRequest", "SetStateLetterRequest", "SetStateListRequest", "SetStateMailMergeTemplateRequest", "SetStateOpportunityCloseRequest", "SetStateOpportunityRequest", "SetStateOrderCloseRequest", "SetStatePhoneCallRequest", "SetStatePriceLevelRequest", "SetStateProductRequest", "SetStateQuoteCloseRequest", "SetStateQuoteRequest", "SetStateRelationshipRoleRequest", "SetStateSalesOrderRequest", "SetStateSdkMessageProcessingStepRequest", "SetStateServiceAppointmentRequest", "SetStateSystemUserRequest", "SetStateTaskRequest", "SetStateTransactionCurrencyRequest", "SetStateUserQueryRequest", "SetStateWFProcessInstanceRequest", "SetStateWorkflowRequest" };
			
			bool match = false;

			for (int i = 0; i < values.Length; i++)
			{
				// For example, an entityName of contact builds setstatecontactrequest, which
				// equals SetStateContactRequest in lower case.
				if (("setstate" + entityName.ToLower() + "request").Equals(values[i].ToLower()))
				{
					setStateString = values[i];
					// Skips the 8-character SetState prefix and takes as many characters as the
					// input name had, so contact becomes Contact in the list's casing.
					entityName = values[i].Substring(8, entityName.Length);
					match = true;
				}
			}
			
			// With no match, the original input name is reported in a SetStateException.
			if (!match)
				throw util.BuildException("SetStateException", "The entityname '{0}' cannot be used in a SetState operation.", entityName);
		}
	}
}
