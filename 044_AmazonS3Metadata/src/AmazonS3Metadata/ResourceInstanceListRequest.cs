/*
 * Lists resource instances. The URL is the controller host followed by either the first-page path
 * or the settings value under rows@next. The reply is marked as a JSON GET and the bag is handed
 * to context.wt with a PagedResponseHandler.
 */
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class ResourceInstanceListRequest : ActionBase
	{
		public string GetResourceLabel()
		{
			string result = null;
			return result;
		}

		public void BuildRequest(IActionContext context)
		{
			IPropertyBag settings = context.OX();
			ResponseDecoder.Jy(context.OA(), settings, false);
			// With no rows@next from context.pk, the URL ends in /v2/resource_instances. Otherwise
			// the rows@next value from settings is appended directly after the host, with no
			// separator added.
			string url = "https://resource-controller.cloud.ibm.com" + ((context.pk("rows@next") != null) ? settings.pz("rows@next") : "/v2/resource_instances");
			settings.LJ("url", url);
			settings.LJ("defaultcontenttype", "json");
			settings.LJ("requesttype", "get");
			context.wt((ActionBase)new PagedResponseHandler(), settings);
		}
	}

}
