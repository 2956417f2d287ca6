using System;
using System.Configuration;
using System.IO;
using System.Xml;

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

		/// <summary>
		/// Writes the settings into the file's appSettings. The file's other elements, such as the
		/// runtime's dllmap, which Mono's Configuration.Save leaves out, stay as they are.
		/// </summary>
		public void SaveSettings()
		{
			if (!File.Exists(_config.FilePath))
			{
				_config.Save(ConfigurationSaveMode.Modified);
				return;
			}
			XmlDocument file = new XmlDocument();
			file.Load(_config.FilePath);
			XmlElement settings = file.DocumentElement["appSettings"];
			if (settings == null)
				settings = (XmlElement)file.DocumentElement.AppendChild(file.CreateElement("appSettings"));
			settings.InnerXml = "";
			foreach (string key in _config.AppSettings.Settings.AllKeys)
			{
				XmlElement setting = file.CreateElement("add");
				setting.SetAttribute("key", key);
				setting.SetAttribute("value", _config.AppSettings.Settings[key].Value);
				settings.AppendChild(setting);
			}
			file.Save(_config.FilePath);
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
