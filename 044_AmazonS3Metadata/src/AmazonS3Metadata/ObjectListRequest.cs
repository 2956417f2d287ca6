/*
 * Lists the objects in a bucket. It passes the context and settings to ResponseDecoder.Jy, marks a
 * GET with XML rows at /ListBucketResult/Contents, and hands the bag to context.wt with a
 * PagedResponseHandler, whose XML parser is set up with the NextContinuationToken path.
 */
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class ObjectListRequest : ActionBase
	{
		public string GetObjectLabel()
		{
			string result = null;
			return result;
		}

		public void BuildRequest(IActionContext context)
		{
			IPropertyBag settings = context.OX();
			ResponseDecoder.Jy(context.OA(), settings, false);
			settings.LJ("repeatelementxpath", "/ListBucketResult/Contents");
			settings.LJ("requesttype", "get");
			settings.LJ("defaultcontenttype", "xml");
			context.wt((ActionBase)new PagedResponseHandler(), settings);
		}
	}

}
