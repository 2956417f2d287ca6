/*
 * Holds an endpoint's path, label, base URL and alias, joins base URL and path into one URL, and
 * tests a name against the alias, the path or that joined URL.
 */
namespace BigQueryConnector
{
	internal sealed class EndpointLocator
	{
		public string Path;
		public string Label;
		public string BaseUrl;
		public string Alias;
		public EndpointLocator()
		{
			Path = "";
			this.Label = "";
			BaseUrl = "";
			Alias = "";
		}
		public EndpointLocator(string path)
		{
			Path = path;
			this.Label = "";
			BaseUrl = "";
			// The alias defaults to the path, so Matches can find this locator by its path alone.
			Alias = path;
		}
		public EndpointLocator(string label, string path, string baseUrl, string alias)
		{
			Path = path;
			this.Label = label;
			BaseUrl = baseUrl;
			Alias = alias;
		}
		public string ResolveUrl()
		{
			var url = Path;
			string result;
			// A slash is added only when the base is non-empty and lacks one: base "api", path
			// "v2" gives "api/v2", while an empty base returns the path unchanged.
			bool hasSeparator = BaseUrl.Length <= 0 || BaseUrl.EndsWith("/");
			if (!hasSeparator)
			{
				url = '/' + url;
			}
			url = BaseUrl + url;
			result = url;
			return result;
		}
		public bool Matches(string name)
		{
			bool result =
				BigQueryConnector.StringHelper.I(Alias, name)
				|| BigQueryConnector.StringHelper.I(Path, name)
				|| BigQueryConnector.StringHelper.I(name, ResolveUrl());
			return result;
		}
	}
}
