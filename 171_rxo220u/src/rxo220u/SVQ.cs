/*
 * Builds an OAuth authorization URL from the context and emits it as the "url" attribute of a
 * single output row.
 */
namespace rxo220u
{
	internal class SVQ : fV
	{
		public SVQ()
		{
		}
		public string yg()
		{
			string a = "";
			return a;
		}
		public void HQ(cef context)
		{
			SlV oauth = SlV.Up(context);
			string url;
			// The "scope" option is copied into the oauth parameters only when it is not empty.
			if (!pO.YF(context.kc("scope")))
			{
				oauth.ii().E("scope", context.kc("scope"));
			}
			Nc(context, oauth);
			url = SlB.p(oauth, context, true);
			m(context, url);
		}
		/// <summary>
		/// Hook for subclasses to adjust the oauth object before the URL is built. It does nothing
		/// here.
		/// </summary>
		public virtual void Nc(cef a, SlV b)
		{
		}
		public virtual void m(cef context, string url)
		{
			context.aa("url", url);
			context.FL();
		}
	}
}
