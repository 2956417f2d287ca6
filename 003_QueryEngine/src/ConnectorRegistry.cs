using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// The connector's registry: provider-wide settings that the connector registers when it
	/// starts and that its parts, such as the connection-string builder, read.
	/// </summary>
	internal static class ConnectorRegistry
	{
		public static readonly ProviderSettingTable Settings = new ProviderSettingTable();
	}

	internal enum SettingKey
	{
		/// <summary>Comma-separated names that the connection-string builder accepts besides its own.</summary>
		ConnectionStringBuilderExtraUndocumentedProperties
	}

	internal sealed class ProviderSettingTable
	{
		private readonly Dictionary<SettingKey, string> values = new Dictionary<SettingKey, string>();

		/// <summary>The registered value, or null where none is registered.</summary>
		public string GetSetting(SettingKey key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : null;
		}
	}
}
