/*
 * Updates one CRM record by its id through an Update request built on the entity schema. Execute
 * stores the context for the response callbacks and calls SendUpdate. SendUpdate checks the id,
 * renders the attribute inputs into the body, and chooses the request framing from IsCrm2011.
 * While the reply is parsed, HandleUpdateResponse sets success, copies the id to the output and
 * commits on the update response. It marks failure on a fault path only if success was not seen
 * first.
 */
using System;
using System.Data;
using System.Security;

namespace CrmConnector	{
	internal class UpdateEntityConnector : EntityOperationBase, IConnectorOperation	{
		/// <summary>
		/// Assigned in Execute; the response handlers read it, and they have no other access to the
		/// context.
		/// </summary>
		private IExecutionContext executionContext;
		private static string UpdateTemplate;

		public string GetDescription()
		{
			StringAccumulator value = new StringAccumulator();
			value.Append("<rsb:info                    desc='Updates a given entity in MSCRM.'>");
			value.Append(SoapHelper.CommonInputs);
			value.Append("<input name='entityset'      desc='The entity set to add to.' required='true' />");
			value.Append("<input name='id'             desc='Id or guid of the item that is being updated.' required='true' />");
			value.Append("<input name='primarykey'     desc='The primary key name for MSCRM V4.0' />");
			value.Append("<input name='propertyname#'  desc='The name of a property to insert.' />");
			value.Append("<input name='propertyvalue#' desc='The value of the property to insert. Use the index# to match the name and data.' />");
			value.Append("<input name='propertytype#'  desc='The type of property you are inserting. For example, Edm.String.' />");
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
			this.SendUpdate(context);
		}

		/// <summary>
		/// Both branches post the same body and differ only in framing. When IsCrm2011 is true,
		/// BuildRequest takes the header from GetActionHeader. Otherwise SoapHelper.BuildEnvelope
		/// wraps the caller-id action header followed by the body.
		/// </summary>
		protected internal void SendUpdate(IExecutionContext context)
		{
			string id = context.GetInput(AttributeName.Id);
			if (AttributeHelper.IsNullOrEmpty(id))
			{
				throw ErrorFactory.Create("CoreException", "The Id attribute is null or empty", new object[0]);
			}
			string action = GetServiceAction(ServiceUrl);
			string body = BuildUpdateBody(context, SoapHelper.ToEntityName(context.GetInput(AttributeName.EntitySet)), BuildAttributes(context), id);
			if (IsCrm2011)
			{
				Post(BuildRequest(Connection, action, GetActionHeader("Update", false), body));
			}
			else {
				Post(SoapHelper.BuildEnvelope(Connection, null, action, BuildActionHeader(context.GetInput(AttributeName.CallerId), "Update", action, false) + body));
			}
		}

		/// <summary>
		/// Unlike the key-based update, no primary key is needed, because the id goes into the Id
		/// element. Only the id is escaped here; the entity name and the attribute XML are inserted
		/// as given.
		/// </summary>
		private string BuildUpdateBody(IExecutionContext context, string entity, string attributes, string id)
		{
			string value = string.Format(UpdateTemplate, entity, attributes, SecurityElement.Escape(id));
			return value;
		}

		/// <summary>
		/// Each element is checked for success or fault before the base handles it. Exceptions are
		/// not rethrown, and only the first one becomes ErrorMessage.
		/// </summary>
		public override void ProcessResponse(string path, string name, string text, bool endElement)
		{
			try
			{
				HandleUpdateResponse(ElementPath.ToString(), ElementName, ElementText.ToString());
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
		/// Both the path and the response name are matched in lowercase. Outputs are written before
		/// Commit.
		/// </summary>
		protected internal void HandleUpdateResponse(string path, string name, string text)
		{
			if (path.ToLower().Equals("/envelope/body/updateresponse"))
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
		/// Once true it stays true, so a later fault path cannot change success to false.
		/// </summary>
		private bool succeeded = false;

		/// <summary>
		/// {1} is the attribute XML placed inside Attributes, {2} the escaped id, and {0} the
		/// logical name. EntityState is sent as nil, and FormattedValues and RelatedEntities are
		/// empty. The text ends the envelope, so it must follow the header.
		/// </summary>
		static UpdateEntityConnector()
		{
			UpdateTemplate = "\n  <soap:Body>\n      <Update xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n         <entity xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <b:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n{1}\n            </b:Attributes>\n            <b:EntityState i:nil=\"true\"/>\n            <b:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n            <b:Id>{2}</b:Id>\n            <b:LogicalName>{0}</b:LogicalName>\n            <b:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n         </entity>\n      </Update>\n   </soap:Body>\n</soap:Envelope>";
		}
	}
}
