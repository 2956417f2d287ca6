/*
 * Updates one CRM record addressed by a named primary key. Execute stores the context, then
 * SendUpdate checks the id and builds an Update body from the entity set, the numbered property
 * inputs and the key. It posts that body in a SOAP envelope after the caller header. While the
 * reply is parsed, HandleUpdateResponse reacts to the update response element by setting success,
 * copying the id to the output and committing. It reports failure on a fault path only if success
 * was not seen first.
 */
using System;
using System.Security;
using System.Xml;

namespace CrmConnector	{
	internal class UpdateByKeyConnector : OperationBase, IConnectorOperation	{
		/// <summary>
		/// Kept so the response callbacks, which receive no context, can write outputs.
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
		/// The id is checked here and the primary key in BuildUpdateBody, so both errors are raised
		/// before anything is posted.
		/// </summary>
		protected internal void SendUpdate(IExecutionContext context)
		{
			string id = context.GetInput(AttributeName.Id);
			if (AttributeHelper.IsNullOrEmpty(id))
			{
				throw ErrorFactory.Create("CoreException", "The Id attribute is null or empty", new object[0]);
			}
			string action = GetSoapAction(ServiceUrl, "Update");
			string str = this.BuildUpdateBody(context, SoapHelper.ToEntityName(context.GetInput(AttributeName.EntitySet)), OperationBase.BuildProperties(context), id);
			Post(SoapHelper.BuildEnvelope(Connection, null, action, BuildHeader(context.GetInput(AttributeName.CallerId)) + str));
		}

		/// <summary>
		/// The key name is lowercased and passed through XmlConvert.EncodeLocalName so that it is a
		/// valid element name. For example, "AccountId" becomes "accountid", and a space would
		/// become "_x0020_". The id is escaped as element text, while the entity and properties are
		/// inserted as given.
		/// </summary>
		private string BuildUpdateBody(IExecutionContext context, string entity, string properties, string id)
		{
			string primaryKey = context.GetInput(AttributeName.PrimaryKey);
			if (AttributeHelper.IsNullOrEmpty(primaryKey))
			{
				throw ErrorFactory.Create("CoreException", "The primary key of the table should be set in MSCRM 4.0.", new object[0]);
			}
			string value = string.Format(UpdateTemplate, entity, properties, XmlConvert.EncodeLocalName(primaryKey.ToLower()), SecurityElement.Escape(id));
			return value;
		}

		/// <summary>
		/// Exceptions are caught and not rethrown. Only the first one is recorded in ErrorMessage,
		/// and a later one is dropped if a message is already set.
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
		/// The path is compared in lowercase, so case does not matter. Outputs are set before
		/// Commit, so the committed record includes id and success.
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
		/// Never reset once true, so a fault path seen after a success leaves the success output in
		/// place.
		/// </summary>
		private bool succeeded = false;

		/// <summary>
		/// {0} is the entity type and {2}/{3} are the key element and the id, and the property XML
		/// {1} follows right after the key. The template closes the envelope, so it is appended
		/// after the header.
		/// </summary>
		static UpdateByKeyConnector()
		{
			UpdateTemplate = "\n   <soap:Body>\n      <web:Update>\n         <web:entity xsi:type=\"web:{0}\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <web:{2}>{3}</web:{2}>{1}\n         </web:entity>\n      </web:Update>\n   </soap:Body>\n</soap:Envelope>";
		}
	}
}
