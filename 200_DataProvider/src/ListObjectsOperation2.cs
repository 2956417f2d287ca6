/*
 * Lists a bucket's contents and common prefixes as a GET with XML parsing through
 * PagedResponseHandler, whose XML writer is given the NextContinuationToken path.
 */
namespace DataProvider
{
	internal class ListObjectsOperation2 : IIdentified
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
			settings.Xc("repeatelementxpath", "/ListBucketResult/Contents");
			settings.Xc("repeatelementxpath", "/ListBucketResult/CommonPrefixes");
			settings.XP("requesttype", "get");
			settings.XP("defaultcontenttype", "xml");
			context.Xu(new PagedResponseHandler(), settings);
		}
	}
}
