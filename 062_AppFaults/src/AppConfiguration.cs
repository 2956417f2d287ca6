using System.Configuration;

namespace App.Faults
{
	/// <summary>
	/// The provider's own settings (such as "UndocumentedProperties"), read from the appSettings
	/// of the running program's configuration file.
	/// </summary>
	internal sealed class AppConfiguration
	{
		public static readonly AppConfiguration f = new AppConfiguration();

		/// <summary>
		/// The setting's text, or null when it is not set.
		/// </summary>
		public string j(string name)
		{
			return ConfigurationManager.AppSettings[name];
		}
	}
}
