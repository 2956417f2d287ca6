/*
 * Lists the buckets for one region and passes each bucket row back through a callback.
 * BuildRequest keeps the context and fills the settings bag with a GET to the region endpoint, the
 * XML row path and the owner paths. It then gives a PagedResponseHandler, the bag and this object
 * to context.Xr. ProcessBucketLocation later rewrites a row's LocationConstraint using
 * CosEndpointResolver.
 */
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class BucketListRequest : ActionBase, IListCallback
	{
		private IActionContext actionContext;

		public string GetLabel()
		{
			string result = null;
			return result;
		}

		public void BuildRequest(IActionContext context)
		{
			// ProcessBucketLocation reads this field, so BuildRequest has to run first or that
			// method dereferences null.
			actionContext = context;
			IPropertyBag settings = context.OX();
			ResponseDecoder.Jy(context.OA(), settings, false);
			string region = ResponseDecoder.ke(settings.pz("Region"), "us-south");
			settings.LJ("requesttype", "get");
			settings.LJ("url", CosEndpointResolver.BuildEndpointUrl(region, "", "", "?extended"));
			settings.LJ("defaultcontenttype", "xml");
			settings.LJ("repeatelementxpath", "/ListAllMyBucketsResult/Buckets/Bucket");
			// The two pairs are each given name first, then path: ownerid goes with Owner/ID and
			// ownerdisplayname with Owner/DisplayName.
			settings.LJ("elementname#", "ownerid");
			settings.LJ("elementpath#", "/ListAllMyBucketsResult/Owner/ID");
			settings.LJ("elementname#", "ownerdisplayname");
			settings.LJ("elementpath#", "/ListAllMyBucketsResult/Owner/DisplayName");
			context.Xr((ActionBase)new PagedResponseHandler(), settings, (IListCallback)this);
		}

		public void ProcessBucketLocation(IPropertyBag row)
		{
			string location = row.pz("LocationConstraint");
			bool missing = location == null;
			if (!missing)
			{
				// A location with no table entry makes ResolveHostName return null, and that null
				// is what reaches wh. A row without LocationConstraint skips wh, but Ob still
				// runs.
				actionContext.wh("LocationConstraint", CosEndpointResolver.ResolveHostName(location));
			}

			actionContext.Ob();
		}
	}

}
