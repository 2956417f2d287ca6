using System;
using System.Configuration;
using System.IO;

namespace ZalroRex
{
	/// <summary>
	/// The server's settings: the appSettings of the program's XML configuration file,
	/// EvdeFenAPIServer.exe.config beside the program. Keys are matched without regard to case.
	/// Values set here are written to the file by SaveSettings.
	/// </summary>
	internal class XmlConfig
	{
		const string CONFIG_FILE = "EvdeFenAPIServer.exe.config";

		System.Configuration.Configuration _config;

		public XmlConfig()
		{
			ExeConfigurationFileMap map = new ExeConfigurationFileMap();
			map.ExeConfigFilename = Path.Combine(Path.GetDirectoryName(typeof(XmlConfig).Assembly.Location), CONFIG_FILE);
			_config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
		}

		/// <summary>The value of the setting, or null when it is not set.</summary>
		public string GetValue(string name)
		{
			KeyValueConfigurationElement setting = Find(name);
			return setting == null ? null : setting.Value;
		}

		public void SetValue(string name, string value)
		{
			KeyValueConfigurationElement setting = Find(name);
			if (setting == null)
				_config.AppSettings.Settings.Add(name, value);
			else
				setting.Value = value;
		}

		KeyValueConfigurationElement Find(string name)
		{
			foreach (string key in _config.AppSettings.Settings.AllKeys)
				if (String.Equals(key, name, StringComparison.InvariantCultureIgnoreCase))
					return _config.AppSettings.Settings[key];
			return null;
		}

		public void SaveSettings()
		{
			_config.Save(ConfigurationSaveMode.Modified);
		}

		public bool GetRunAsService()
		{
			return String.Equals(GetValue("RunAsService"), "true", StringComparison.InvariantCultureIgnoreCase);
		}

		public bool GetEnableSSHGateway()
		{
			return String.Equals(GetValue("EnableSSHGatway"), "true", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
