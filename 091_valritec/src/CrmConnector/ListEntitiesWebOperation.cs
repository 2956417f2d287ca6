/*
 * Lists CRM entity names through a SOAP RetrieveAllEntities request and writes one row per
 * accepted entity to the execution context. Execute keeps the context, sends the request and hands
 * the response to the base parser. The parser's calls to the overridden ProcessRequest and
 * ProcessResponse feed each path and its text to ProcessNode. ProcessNode collects the schema
 * name, logical name and display label under the crmmetadata element, and writes a row when that
 * element's own path is reported. Errors raised in these calls are stored in J instead of
 * escaping.
 */
namespace CrmConnector
{
	using System;
	
	internal class ListEntitiesWebOperation : OperationBase, IConnectorOperation
	{
		/// <summary>
		/// Names collected for the current entity; they are cleared only after a row is written.
		/// </summary>
		private String schemaName = "";
		private String logicalName = "";
		internal bool EndReached = false;
		internal bool InEntityMetadata = false;
		/// <summary>
		/// Holds only the SOAP body and closing envelope; SendRequest puts the header built by q in
		/// front of it.
		/// </summary>
		private static String RequestBody = "\n   <soap:Body>\n      <web:Execute>\n         <web:Request xsi:type=\"web:RetrieveAllEntitiesRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <web:MetadataItems>EntitiesOnly</web:MetadataItems>\n            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>\n         </web:Request>\n      </web:Execute>\n   </soap:Body>\n</soap:Envelope>";
		/// <summary>
		/// Every path is lowercase because ProcessNode lowercases the incoming path before
		/// comparing.
		/// </summary>
		private static String ResultPath = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype";
		private static String KeyPath = ResultPath + "/key";
		private static String EntityMetadataPath = ResultPath + "/value/entitymetadata";
		private static String SchemaNamePath = EntityMetadataPath + "/schemaname";
		private static String LogicalNamePath = EntityMetadataPath + "/logicalname";
		private static String CrmMetadataPath = "/envelope/body/executeresponse/response/crmmetadata/crmmetadata";
		private static String CrmSchemaNamePath = CrmMetadataPath + "/schemaname";
		private static String CrmLogicalNamePath = CrmMetadataPath + "/logicalname";
		private static String DisplayLabelPath = CrmMetadataPath + "/displayname/loclabels/loclabel/label";
		private IExecutionContext context;
		/// <summary>
		/// Logical names that IsSupportedEntity filters out of the listing.
		/// </summary>
		private static String[] ExcludedEntities = new String[]{"authorizationserver", "businessprocessflowinstance", "calendarrule", "complexcontrol", "imagedescriptor", "integrationstatus", "multientitysearch", "multientitysearchentities", "partnerapplication", "postregarding", "postrole", "sqlencryptionaudit", "systemapplicationmetadata", "traceassociation", "traceregarding", "userapplicationmetadata"};
		private static String[] HiddenEntities = new String[]{"lookupmapping", "organizationui", "principalattributeaccessmap", "principalentitymap", "principalobjectaccessreadsnapshot", "recordcountsnapshot", "subscription", "subscriptionclients", "subscriptionmanuallytrackedobject", "subscriptionsyncinfo", "subscriptiontrackingdeletedobject", "teamtemplate", "workflowwaitsubscription"};
		
		public virtual String GetDescription()
		{
			StringAccumulator stringBuilder = new StringAccumulator();
			stringBuilder.OC("<rsb:info                    desc='Returns the names of all entities in MSCRM.'>");
			stringBuilder.OC(SoapHelper.A);
			stringBuilder.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			stringBuilder.OC("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			stringBuilder.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			stringBuilder.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			stringBuilder.OC("");
			stringBuilder.OC("<output name=entityset        desc='The entity set that contains the entity.' />");
			stringBuilder.OC("</rsb:info>");
			
			System.String rsbuilder = stringBuilder.ToString();
			return rsbuilder;
		}
		
		public virtual void Execute(IExecutionContext entity)
		{
			context = entity;
			base.S(entity);
			SendRequest(entity);
			r("ListTablesException");
		}
		
		private void SendRequest(IExecutionContext entity)
		{
			String fileContents = W(cem, "ListEntities");
			String fileContents2 = RequestBody;
			// W builds the target from cem and the action name. The header built from attribute r
			// is joined to the body, posted with SoapHelper.Y, and the response goes to base.p.
			base.p(SoapHelper.Y(cel, null, fileContents, q(entity.yJ(AttributeName.r)) + fileContents2));
		}
		
		public  override void ProcessRequest(String text, String text2, String text3, bool flag)
		{
			try
			{
				// The current path in cej and the text in O go to HandleNode before the base
				// callback runs.
				HandleNode(cej.ToString(), base.H, O.ToString());
				base.ProcessRequest(text, text2, text3, flag);
			}
			catch (System.Exception throwable)
			{
				// Only the first error is kept: J is set only while it is still empty, and the
				// exception is not rethrown.
				if (AttributeHelper.dG(base.J))
				{
					((SoapHelper) this).J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[]{AttributeHelper.hB(throwable)});
				}
			}
		}
		
		public  override void ProcessResponse(String text, String text2, String text3, bool flag)
		{
			try
			{
				base.ProcessResponse(text, text2, text3, flag);
				HandleEnd(cej.ToString(), base.H);
			}
			catch (System.Exception throwable)
			{
				if (AttributeHelper.dG(base.J))
				{
					((SoapHelper) this).J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[]{AttributeHelper.hB(throwable)});
				}
			}
		}
		
		protected internal void HandleNode(String text, String text2, String text3)
		{
			ProcessNode(text, text2, text3);
		}
		
		private void ProcessNode(String text, String text2, String text3)
		{
			String text4 = text.ToLower();
			// Schema and logical names are held until the crmmetadata element itself is reported;
			// the display label is written at once as attribute i.
			if (text4.Equals(CrmSchemaNamePath))
			{
				schemaName = text3;
			}
			else
			{
				if (text4.Equals(CrmLogicalNamePath))
				{
					logicalName = text3;
				}
				else
				{
					if (text4.Equals(DisplayLabelPath))
					{
						context.vf(AttributeName.i, text3);
					}
					else
					{
						if (text4.Equals(CrmMetadataPath))
						{
							// Example: schema "Foo" with logical "foo" writes "Foo", while schema
							// "Foo" with logical "bar" writes "bar". UN then completes the row and
							// both names reset.
							if (IsSupportedEntity(logicalName))
							{
								if (schemaName.ToLower().Equals(logicalName.ToLower()))
								{
									context.vf(AttributeName.P, schemaName);
								}
								else
								{
									context.vf(AttributeName.P, logicalName);
								}
								context.UN();
								schemaName = "";
								logicalName = "";
							}
						}
					}
				}
			}
		}
		
		protected internal void HandleEnd(String text, String text2)
		{
			// EndReached is set once the result path reaches ProcessResponse, and nothing here
			// clears it again.
			if (text.ToLower().Equals(ResultPath))
			{
				EndReached = true;
			}
		}
		
		/// <summary>
		/// Matching follows TextHelper.V, and only ExcludedEntities is consulted.
		/// </summary>
		private bool IsSupportedEntity(String text)
		{
			for (int i = 0; i < ExcludedEntities.Length; i++)
			{
				if (TextHelper.V(text, ExcludedEntities[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
