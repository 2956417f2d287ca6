using System.Configuration;

namespace App.Items
{
	/// <summary>
	/// The provider's own settings (such as "HasDynamicProperty" or "UndocumentedProperties"),
	/// read from the appSettings of the running program's configuration file.
	/// </summary>
	internal sealed class ProviderSettings
	{
		public static readonly ProviderSettings p = new ProviderSettings();

		/// <summary>
		/// The setting's text, or null when it is not set.
		/// </summary>
		public string U(string name)
		{
			return ConfigurationManager.AppSettings[name];
		}

		/// <summary>
		/// True only when the setting is set to "true", in any case.
		/// </summary>
		public bool w(string name)
		{
			bool result;
			return bool.TryParse(U(name), out result) && result;
		}
	}
}
