/*
 * Post-processes a transformed search result. When Compare.yO is false for its other:search
 * property, the result is rebuilt with every property copied, other:search passed through
 * Compare.yz and other:staticfile set to true; otherwise it is returned unchanged.
 */
namespace QueryRewriting
{
	internal class SearchResultDecorator : TransformBase
	{
		protected internal override SearchResult Transform(string listURL, string metaDataURL, string query)
		{
			SearchResult searchResult = base.Transform(listURL, metaDataURL, query);
			string text = searchResult.BY("other:search");
			bool flag = !Compare.yO(text);
			SearchResult result;
			if (flag)
			{
				string[] array = searchResult.fT();
				ParameterMap parameterMap = new ParameterMap();
				foreach (string key in array)
				{
					parameterMap.F(key, searchResult.BY(key));
				}
				parameterMap.F("other:search", Compare.yz(text));
				parameterMap.F("other:staticfile", "true");
				// All positional values are carried over; only the property map is replaced.
				result = new SearchResult(searchResult.d(), searchResult.H(), searchResult.V(), searchResult.A(), searchResult.c(), searchResult.n(), searchResult.F(), ResultFactory.m(null, parameterMap));
			}
			else
			{
				result = searchResult;
			}
			return result;
		}

		public SearchResultDecorator() : base()
		{
		}
	}
}
