using System;
using System.Configuration;

namespace TorreDex {
	/// <summary>
	/// The provider's application settings (such as "UndocumentedProperties"), read from the
	/// appSettings of the running program's configuration file.
	/// </summary>
	internal sealed class AppSettings {
		public static readonly AppSettings Current = new AppSettings();

		/// <summary>
		/// The setting's text, or null when it is not set.
		/// </summary>
		public string GetValue(string name) {
			return ConfigurationManager.AppSettings[name];
		}
	}
}
