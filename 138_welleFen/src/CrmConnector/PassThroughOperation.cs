/*
 * Initializes from the context, applies the security context to a deployment profile, and hands
 * the request parameters to the profile's cache writer through aF.
 */
namespace CrmConnector
{
	internal class PassThroughOperation : CrmRequestBuilder, IConnector
	{
		public string GetDescription()
		{
			string text = "";
			return text;
		}

		public void Execute(ConnectorContext rstaParentObject)
		{
			Initialize(rstaParentObject);
			DeploymentProfile bttHelper = DeploymentProfile.Create(deploymentType);
			ApplySecurityContext(bttHelper);
			((Dispatcher)(object)rstaParentObject).aF(bttHelper.CreateCacheWriter(), requestParams);
		}
	}
}
