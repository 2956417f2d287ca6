/*
 * Maps a key to replacement text held in a shared singleton's override map. Only keys in the
 * Localizer category are looked up, and a missing or empty entry leaves the key unchanged.
 */
namespace SalesforceConnector
{
	internal class OverrideResolver : ResourceBase
	{
		public static OverrideResolver Instance = new OverrideResolver();
		private ConnectorTypeMap<string, string> overrides = null;
		protected internal OverrideResolver()
		{
			this.overrides = new ConnectorTypeMap<string, string>();
		}
		public string ResolveOverride(string category, string key)
		{
			string result = key;
			bool flag = category.Equals(Localizer.CategoryName);
			if (flag)
			{
				string text = this.overrides.Get(key);
				flag = !SafeStringUtil.IsNullOrEmpty(text);
				if (flag)
				{
					result = text;
				}
			}
			return result;
		}
	}
}
