/*
 * Discovery step: validates the URL, user and password attributes, derives the service base URL
 * into cem, and authenticates over WS-Trust against the resolved endpoint. It then publishes the
 * token values on the context. cem must be set before ResolveEndpoint, because both the discovery
 * URL and the fallback endpoint are derived from it.
 */
namespace CrmConnector
{
	using System;
	
	internal class DiscoveryConnector : ConnectorBase, IConnectorOperation
	{
		public virtual void Execute(IExecutionContext entity)
		{
			S(entity);
			
			System.String EntityName = entity.yJ(AttributeName.b);
			if (AttributeHelper.dG(EntityName))
			{
				throw ErrorFactory.j("CoreException", "The URL attribute is null or empty.", new object[0]);
			}
			// GetOrganizationName reconciles the URL with attribute l, and its result is appended
			// to the URL's scheme and host.
			cem = ConnectorBase.BuildServiceUrl(ConnectorBase.GetOrganizationName(entity.yJ(AttributeName.b), entity.yJ(AttributeName.l)), EntityName);
			
			System.String EntityName2 = entity.yJ(AttributeName.U);
			
			System.String EntityName3 = entity.yJ(AttributeName.n);
			if (AttributeHelper.dG(EntityName2))
			{
				throw ErrorFactory.j("CoreException", "The user attribute is null or empty", new object[0]);
			}
			if (AttributeHelper.dG(EntityName3))
			{
				throw ErrorFactory.j("CoreException", "The password attribute is null or empty", new object[0]);
			}
			System.String[] pair = SoapHelper.c();
			
			// Only the second element of the pair from SoapHelper.c is kept.
			UserName = pair[1];
			
			ResolveEndpoint(cel, EntityName2, EntityName3);
			entity.vf(AttributeName.qj, ServiceId);
			entity.vf(AttributeName.qU, TokenSecret);
			entity.vf(AttributeName.qx, UserName);
			entity.vf(AttributeName.qb, EncryptedToken);
			entity.vf(AttributeName.qn, TokenValue);
			entity.UN();
		}
		
		private void Authenticate(String text, String text2)
		{
			WsTrustRequest trustRequest = new WsTrustRequest();
			System.String EntityName = GetDiscoveryUrl(cem);
			// The request is posted to EndpointUrl, and the parsed response supplies the three
			// token fields. The discovery URL only goes into the request body.
			System.String text3 = trustRequest.k(text, text2, EntityName, EndpointUrl, false);
			System.String text4 = SoapHelper.Y(cel, null, EndpointUrl, text3);
			trustRequest.p(text4, false);
			EncryptedToken = trustRequest.l;
			TokenSecret = trustRequest.j;
			TokenValue = trustRequest.f;
		}
		
		private System.String GetDiscoveryUrl(System.String text)
		{
			// Online hosts map to fixed discovery addresses; any other base gets the discovery
			// path appended.
			if (text.ToLower().IndexOf("crm.dynamics.com") != - 1)
			{
				return "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";
			}
			if (text.ToLower().IndexOf("crm4.dynamics.com") != - 1)
			{
				return "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
			}
			if (text.ToLower().IndexOf("crm5.dynamics.com") != - 1)
			{
				return "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
			}
			return text + "/XRMServices/2011/Discovery.svc";
		}
		
		private void ResolveEndpoint(AttributeContainer properties, String text, String text2)
		{
			// Attribute x takes priority; when it is empty the endpoint is derived from cem.
			EndpointUrl = properties.GetAttr(AttributeName.x);
			if (AttributeHelper.dG(EndpointUrl))
			{
				EndpointUrl = EntityOperationBase.t(properties, EntityOperationBase.F(cem));
			}
			Authenticate(text, text2);
		}
	}
}
