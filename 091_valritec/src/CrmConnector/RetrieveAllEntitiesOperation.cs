/*
 * Retrieves all CRM entity names with a SOAP Execute request for RetrieveAllEntities and writes
 * one row per supported entity. SendRequest picks one of two header builders depending on cen; the
 * base class parses the response and calls the overridden ProcessRequest and ProcessResponse for
 * each node. ProcessNode runs a small state machine. A result key of EntityMetadata opens a
 * metadata section and the result element closes it. Inside the section, the schema name, logical
 * name and label are collected until the entitymetadata element itself triggers a row. HandleEnd
 * records when the result element has been reported; ProcessNode uses this to flag an incomplete
 * response.
 */
namespace CrmConnector
{
	using System;
	
	internal class RetrieveAllEntitiesOperation : EntityOperationBase, IConnectorOperation
	{
		/// <summary>
		/// Per-entity buffers, reset after each written row.
		/// </summary>
		private String schemaName = "";
		private String logicalName = "";
		/// <summary>
		/// HandleEnd sets EndReached. InEntityMetadata gates ProcessNode so that only pairs keyed
		/// EntityMetadata are read.
		/// </summary>
		internal bool EndReached = false;
		internal bool InEntityMetadata = false;
		/// <summary>
		/// Requests entity-level metadata only, retrieved as if published; SendRequest prepends the
		/// envelope header.
		/// </summary>
		private static String RequestBody = "\n  <soap:Body>\n    <Execute\n    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"\n    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:RetrieveAllEntitiesRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>EntityFilters</b:key>\n            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Entity</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>RetrieveAsIfPublished</b:key>\n            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\"/>\n        <a:RequestName>RetrieveAllEntities</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
		/// <summary>
		/// Lowercase because ProcessNode lowercases paths before comparing.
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
		private static String[] ExcludedEntities = new String[]{"authorizationserver", "businessprocessflowinstance", "calendarrule", "complexcontrol", "imagedescriptor", "integrationstatus", "multientitysearch", "multientitysearchentities", "partnerapplication", "postregarding", "postrole", "sqlencryptionaudit", "systemapplicationmetadata", "traceassociation", "traceregarding", "userapplicationmetadata"};
		/// <summary>
		/// IsSupportedEntity excludes names from both this list and ExcludedEntities.
		/// </summary>
		private static String[] HiddenEntities = new String[]{"lookupmapping", "organizationui", "principalattributeaccessmap", "principalentitymap", "principalobjectaccessreadsnapshot", "recordcountsnapshot", "rollupjob", "subscription", "subscriptionclients", "subscriptionmanuallytrackedobject", "subscriptionsyncinfo", "subscriptiontrackingdeletedobject", "teamtemplate", "workflowwaitsubscription"};
		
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
			// F derives the service address from cem.
			String text = EntityOperationBase.F(cem);
			String text2 = RequestBody;
			// When cen is true, the request goes through EntityOperationBase.A with an Execute
			// header from q. Otherwise the header from R, built from attribute r, is joined to the
			// body and posted with SoapHelper.Y. In both cases base.p receives the response.
			if (cen)
			{
				base.p(EntityOperationBase.A(cel, text, EntityOperationBase.q("Execute", false), text2));
				return ;
			}
			base.p(SoapHelper.Y(cel, null, text, R(entity.yJ(AttributeName.r), "Execute", text, false) + text2));
		}
		
		public  override void ProcessRequest(String text, String text2, String text3, bool flag)
		{
			try
			{
				// The path from cej and the text from O reach ProcessNode before the base
				// callback.
				HandleNode(cej.ToString(), base.H, base.O.ToString());
				base.ProcessRequest(text, text2, text3, flag);
			}
			catch (System.Exception throwable)
			{
				// J records an error only while it is empty, so the first message wins, and
				// nothing is rethrown.
				if (AttributeHelper.dG(J))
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
				if (AttributeHelper.dG(J))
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
			// The key text is compared case-sensitively with "EntityMetadata", while the path
			// comparison uses the lowercased path.
			if (text4.Equals(KeyPath) && text3.Equals("EntityMetadata"))
			{
				InEntityMetadata = true;
			}
			else
			{
				// Each report of the result element clears the flag, so pairs whose key is not
				// EntityMetadata are skipped.
				if (text4.Equals(ResultPath))
				{
					InEntityMetadata = false;
				}
				else
				{
					if (InEntityMetadata)
					{
						if (text4.Equals(SchemaNamePath))
						{
							schemaName = text3;
						}
						else
						{
							if (text4.Equals(LogicalNamePath))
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
									// Example: schema "Account" with logical "account" writes
									// "Account", while a pair that differs beyond case writes the
									// logical name. The buffers reset only when a row is written.
									if (text4.Equals(EntityMetadataPath))
									{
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
				}
			}
			// Runs for every node after the branch above. If the qr path arrives before HandleEnd
			// has seen the result element, J records a parse failure.
			if (text4.Equals(AttributeName.qr) && !EndReached)
			{
				J = "Parse XML failed.";
			}
		}
		
		protected internal void HandleEnd(String text, String text2)
		{
			// Set once and never cleared in this class.
			if (text.ToLower().Equals(ResultPath))
			{
				EndReached = true;
			}
		}
		
		/// <summary>
		/// Returns false when TextHelper.V matches the name against any entry in ExcludedEntities
		/// or HiddenEntities.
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
			for (int i = 0; i < HiddenEntities.Length; i++)
			{
				if (TextHelper.V(text, HiddenEntities[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
