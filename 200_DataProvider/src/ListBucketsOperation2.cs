/*
 * Lists storage buckets for a region. Accept configures a GET of the regional endpoint with XML
 * parsing and runs it through PagedResponseHandler, passing this instance as the IEventSink. Track
 * reads the context saved by Accept and turns each row's LocationConstraint into a host through
 * RegionEndpoints.ResolveHost.
 */
namespace DataProvider
{
	internal class ListBucketsOperation2 : IIdentified, IEventSink
	{
		private RequestContext context;

		public string GetIdentifier()
		{
			string result = null;
			return result;
		}

		public void Accept(RequestContext context)
		{
			this.context = context;
			AttributeCollection2 settings = context.OQ();
			StringUtil.Uk(context.OR(), settings, foJ: false);
			string region = StringUtil.tQ(settings.Lf("Region"), "us-south");
			settings.XP("requesttype", "get");
			settings.XP("url", RegionEndpoints.BuildEndpointUrl(region, "", "", "?extended"));
			settings.XP("defaultcontenttype", "xml");
			settings.XP("repeatelementxpath", "/ListAllMyBucketsResult/Buckets/Bucket");
			// Each elementname# entry is set just before the elementpath# it pairs with.
			settings.XP("elementname#", "ownerid");
			settings.XP("elementpath#", "/ListAllMyBucketsResult/Owner/ID");
			settings.XP("elementname#", "ownerdisplayname");
			settings.XP("elementpath#", "/ListAllMyBucketsResult/Owner/DisplayName");
			context.Rf(new PagedResponseHandler(), settings, this);
		}

		public void Track(AttributeCollection2 row)
		{
			string text = row.Lf("LocationConstraint");
			if (text != null)
			{
				context.hS("LocationConstraint", RegionEndpoints.ResolveHost(text));
			}
			// Oh runs for every row, including rows without a LocationConstraint.
			context.Oh();
		}
	}
}
