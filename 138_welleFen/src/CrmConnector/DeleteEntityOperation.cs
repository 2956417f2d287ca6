/*
 * Deletes one entity through a SOAP Delete call and records the outcome in the connector context.
 * Execute saves the context, passes it to the inherited S, then calls BuildDeleteRequest.
 * BuildDeleteRequest reads the id and entity set name, fills the Delete body template and hands
 * the assembled request to G. Response elements come back through OnEndElement, which forwards the
 * current path to ProcessResponse. ProcessResponse writes its results through the context field,
 * so Execute must run before any response is parsed.
 */
using System;

namespace CrmConnector
{
	internal class DeleteEntityOperation : ConnectorBase2, IConnector
	{
		/// <summary>
		/// Holds only the Body and the closing Envelope tag. BuildDeleteRequest supplies the text
		/// that comes before it in each of its two send paths. {0} receives the entity set name and
		/// {1} the escaped id.
		/// </summary>
		private static string DeleteRequestTemplate = "\n  <soap:Body>\n      <Delete xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n        <entityName>{0}</entityName>\n        <id>{1}</id>\n      </Delete>\n   </soap:Body>\n</soap:Envelope>";
		/// <summary>
		/// Set once a DeleteResponse element has been seen, so the later end-of-response path does
		/// not also write success=false.
		/// </summary>
		private bool deleted = false;
		/// <summary>
		/// Kept from Execute because the response callbacks receive no context of their own.
		/// </summary>
		private ConnectorContext context;
		public DeleteEntityOperation()
		{
		}

		/// <summary>
		/// Builds the rsb:info description of inputs and outputs, inserting the shared
		/// ConnectorBase.H block right after the opening tag.
		/// </summary>
		public string GetConnectorMetadata()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.qD("<rsb:info             desc='Deletes a given entity.'>");
			builder.qD(ConnectorBase.H);
			builder.qD("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
			builder.qD("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
			builder.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			builder.qD("");
			builder.qD("<output name='success'  desc='Whether or not the entity was deleted.' />");
			builder.qD("<output name='id'       desc='Id of the deleted entity.' />");
			builder.qD("</rsb:info>");
			return builder.ToString();
		}

		public void Execute(ConnectorContext connectorContext)
		{
			// Store the context before anything is sent, since ProcessResponse writes its outputs
			// through this field. S runs on the context before the request is built, so keep this
			// order.
			this.context = connectorContext;
			this.S(connectorContext);
			this.BuildDeleteRequest(connectorContext);
		}

		protected internal void BuildDeleteRequest(ConnectorContext connectorContext)
		{
			string id = connectorContext.no(AttributeNames.jb);
			// A null or empty id aborts before any request text is built or sent.
			if (StringUtil.Na(id))
			{
				throw ExceptionFactory.u("CoreException", "The Id attribute is null or empty");
			}
			string text = ConnectorBase2.E(this.A);
			// The id is escaped with SecurityElement.Escape so markup characters cannot break the
			// body, for example a&b becomes a&amp;b. The entity set name goes through
			// ConnectorBase.P instead.
			string text2 = string.Format(DeleteEntityOperation.DeleteRequestTemplate, ConnectorBase.P(connectorContext.no(AttributeNames.d)), System.Security.SecurityElement.Escape(id));
			// With the inherited flag c set, the body goes as a separate argument to
			// ConnectorBase2.y, along with the text from r for "Delete". Otherwise the text that i
			// builds from the H attribute is put in front of the body and sent through
			// ConnectorBase.y with a null second argument.
			if (((ConnectorBase)this).c)
			{
				this.G(ConnectorBase2.y(this.cpc, text, ConnectorBase2.r("Delete", false), text2));
				return;
			}
			string endpoint = this.cpc;
			string str = this.i(connectorContext.no(AttributeNames.H), "Delete", text, false);
			this.G(ConnectorBase.y(endpoint, null, text, str + text2));
		}

		/// <summary>
		/// Runs for each closing element and hands the current path (coz), value (cpa) and text (l)
		/// to ProcessResponse before the base class sees the element. Exceptions are swallowed
		/// here. Only the first failure message is kept in coy, because an existing message is
		/// never overwritten.
		/// </summary>
		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				this.ProcessResponse(this.coz.ToString(), this.cpa, this.l.ToString());
				base.OnEndElement(namespaceUri, localName, qualifiedName, isEmpty);
			}
			catch (System.Exception ex)
			{
				if (StringUtil.Na(this.coy))
				{
					this.coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]
					{
						StringUtil.bU(ex)
					});
				}
			}
		}

		/// <summary>
		/// Paths are matched after ToLower, so case does not matter. A DeleteResponse element marks
		/// success and echoes the requested id as the output id. On the AttributeNames.TH path,
		/// success=false is written only if no DeleteResponse came first. Both branches end with Ks
		/// on the context.
		/// </summary>
		protected internal void ProcessResponse(string path, string value, string text)
		{
			if (path.ToLower().Equals("/envelope/body/deleteresponse"))
			{
				this.deleted = true;
				this.context.aR(AttributeNames.jb, this.context.no(AttributeNames.jb));
				this.context.aR("success", "true");
				this.context.Ks();
				return;
			}
			if (path.ToLower().Equals(AttributeNames.TH) && !this.deleted)
			{
				this.context.aR("success", "false");
				this.context.Ks();
			}
		}
	}
}
