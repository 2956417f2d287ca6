namespace QueryEngine
{
	/// <summary>
	/// The connector's registry: provider-wide settings that its parts, such as the
	/// connection-string builder, read.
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

	/// <summary>Provider settings, read from the host application's appSettings under the key's name.</summary>
	internal sealed class ProviderSettingTable
	{
		/// <summary>The configured value, or null where the host sets none.</summary>
		public string GetSetting(SettingKey key)
		{
			return App.Items.ProviderSettings.p.U(key.ToString());
		}
	}
}
