/*
 * Fetches resource instances from the IBM Cloud resource controller as JSON through
 * PagedResponseHandler, one page per call.
 */
namespace DataProvider
{
	internal class ListResourceInstancesOperation : IIdentified
	{
		public string GetIdentifier()
		{
			string result = null;
			return result;
		}

		public void Accept(RequestContext context)
		{
			AttributeCollection2 settings = context.OQ();
			StringUtil.Uk(context.OR(), settings, foJ: false);
			// When the context has a rows@next value, the settings' rows@next replaces
			// /v2/resource_instances after the host.
			string text = "https://resource-controller.cloud.ibm.com" + ((context.La("rows@next") != null) ? settings.Lf("rows@next") : "/v2/resource_instances");
			settings.XP("url", text);
			settings.XP("defaultcontenttype", "json");
			settings.XP("requesttype", "get");
			context.Xu(new PagedResponseHandler(), settings);
		}
	}
}
